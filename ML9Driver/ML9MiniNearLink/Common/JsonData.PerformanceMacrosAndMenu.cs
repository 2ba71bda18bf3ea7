/*
 * Builds the mouse performance settings and macro bytes as hex strings and sends them to the
 * device through HidMouseList vendor calls, and builds the side menu entries. Set_Performance
 * sends two packets in order with a delay between them: first the DPI table, then the grouped
 * remaining settings. Each packet is a record-count byte, a byte-length byte, then the
 * concatenated records, all written as two hex characters per byte before conversion. Both senders
 * use the main device id, or the dongle's when the main one is 0.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ML9Driver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ML9MiniNearLink.Common
{
    public static partial class JsonData
    {
        /// <summary>
        /// Replaced with a new collection each time Init_Menu runs, so anything bound to the old
        /// instance stops getting updates.
        /// </summary>
        public static ObservableCollection<MenuInfo> menuInfos;

        #region 鼠标性能

        /// <summary>
        /// Returns a comma-joined list of the setting groups whose send returned a negative result,
        /// or an empty string when both sends succeed.
        /// </summary>
        public static string Set_Performance()
        {
            int deviceId = Config.CurrentDevice.mainDeviceInfo.deviceId;
            if(deviceId == 0)
                deviceId = Config.CurrentDevice.dongleDeviceInfo.deviceId;

            // The lock together with the blocking wait on task.Result means the caller's thread
            // waits until both packets and the delay between them have finished.
            lock(lockobj)
            {
                var task = Task.Run<string>(async () =>
                {
                    //配置参数
                    Set_MouseSensity();
                    Config.SaveParam("mousesensitys", "");
                    string completeData = "";
                    int codeCount = 0;

                    byte[] ack = new byte[64];
                    List<string> errors = new List<string>();

                    //DPI参数区域
                    codeCount++;
                    // The selected DPI level is stored one-based as two hex-looking digits; a
                    // dpiIndex of -1 gives "00", which is then replaced by "02".
                    string dpis = (Config.Configs.Param.dpiIndex + 1).ToString().PadLeft(2, '0');
                    string colorIndex = "";
                    string colors = "";
                    if(dpis == "00")
                    {
                        dpis = "02";
                    }

                    // The level count is levelIndex plus 2, and mouseSensities must hold at least
                    // that many entries or the indexing below throws.
                    int dpiTotal = (int)(Config.Configs.Param.levelIndex.ToObject<int>() + 2);
                    for(int i = 1; i <= dpiTotal; i++)
                    {
                        MouseSensity mouseSensity = mouseSensities[i - 1];
                        int value = int.Parse(mouseSensity.value);
                        if(value > 30000)
                            value = 30000;
                        else if(value < 100)
                            value = 100;
                        // The value is clamped to 100..30000 and sent in units of 100, as two
                        // little-endian bytes; for example 1600 gives 16, bytes 10 00 00 00, hex
                        // "10000000", and the first four characters "1000" are appended, while
                        // 50000 clamps to 300 and gives "2C01".
                        int v = value / 100;
                        Console.WriteLine(v.ToString("X4"));
                        byte[] bytes = BitConverter.GetBytes(v);
                        // GetBytes follows the machine's byte order, so the reversal makes the low
                        // two bytes come first on any platform.
                        if(!BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(bytes);
                        }
                        string hexString = BitConverter.ToString(bytes).Replace("-", "");
                        Console.WriteLine(hexString);
                        dpis += hexString.Substring(0, 4);
                        colorIndex += string.Format("{0:X2}", i);
                        colors += mouseSensity.color.Replace("#", "");
                    }
                    //填充
                    if(dpiTotal < 7)
                    {
                        // Pads the table to seven slots with zero values and black colours while
                        // continuing the slot numbering; with 4 levels the indexes end "05", "06",
                        // "07". More than seven levels are sent without padding.
                        for(int i = 0; i < 7 - dpiTotal; i++)
                        {
                            dpis += "0000";
                            colorIndex += string.Format("{0:X2}", dpiTotal + i + 1);
                            colors += "000000";
                        }
                    }
                    dpis = dpis + "00" + colorIndex + colors;
                    completeData += "44" + (dpis.Length / 2).ToString("X2") + dpis;

                    // The count and length are single hex bytes, so a payload over 255 bytes would
                    // not fit this header.
                    string data = codeCount.ToString("X2") + (completeData.Length / 2).ToString("X2") + completeData;
                    LogHelper.logInfo("performance - code: " + data);
                    byte[] datas = new byte[data.Length / 2];
                    for(int i = 0; i < data.Length; i += 2)
                    {
                        datas[i / 2] = Convert.ToByte(data.Substring(i, 2), 16);
                    }
                    // The length is cast to a byte, and the result is only checked for a negative
                    // value.
                    int result = HidMouseList.set_vendor_defined(deviceId, (byte)datas.Length, datas);
                    if(result < 0)
                    {
                        errors.Add("DPI");
                    }
                    LogHelper.logInfo(string.Format("result = DPI_set: {0}", result));
                    // Waits before the second packet so the device is not sent two commands back
                    // to back.
                    await Task.Delay(Config.intervalSetDevice);


                    completeData = "";
                    codeCount = 0;

                    //升降/风火降低
                    codeCount++;
                    string sLod = "01";
                    // Any positive lodIndex selects "02"; zero or negative keeps "01".
                    int lod = (int)Config.Configs.Param.lodIndex;
                    if(lod > 0)
                        sLod = "02";
                    completeData = completeData + "4C03" + sLod;


                    //防抖
                    codeCount++;
                    int debounceId = (int)Config.Configs.Param.debounceIndex;
                    // An out-of-range debounce index falls back to entry 1 of listDebounce.
                    if(debounceId < 0 || debounceId > 2)
                    {
                        debounceId = 1;
                    }
                    completeData += string.Format("4E03{0:X2}", listDebounce[debounceId]);


                    //回报率
                    codeCount++;
                    // Maps the stored index to the sent value: 0 stays 0, 1 becomes 2, 2 becomes
                    // 3, and -1 is first set to 2 and then also becomes 3.
                    int rate = (int)Config.Configs.Param.rateIndex;
                    if(rate == -1) rate = 2;
                    if(rate >= 1)
                        rate += 1;

                    completeData += string.Format("4003{0:X2}", rate);
                    //灯光
                    codeCount++;
                    int led = (int)Config.Configs.Param.batteryLed;
                    int send = 0;
                    // The flag is inverted, so a stored 1 sends 0 and any other value sends 1.
                    if(led == 1)
                        send = 0;
                    else
                        send = 1;

                    completeData = completeData + "07050301" + send.ToString("X2");

                    // The four records above share one packet, so codeCount is 4 here.
                    data = codeCount.ToString("X2") + (completeData.Length / 2).ToString("X2") + completeData;
                    LogHelper.logInfo("performance - code: " + data);
                    datas = new byte[data.Length / 2];
                    for(int i = 0; i < data.Length; i += 2)
                    {
                        datas[i / 2] = Convert.ToByte(data.Substring(i, 2), 16);
                    }
                    result = HidMouseList.set_vendor_defined(deviceId, (byte)datas.Length, datas);
                    if(result < 0)
                    {
                        errors.Add("性能");
                    }
                    LogHelper.logInfo(string.Format("result = performance_set: {0}", result));

                    return string.Join(",", errors);
                });
                return task.Result;
            }
        }
        #endregion
        #region 其他
        /// <summary>
        /// Sends a macro's hex string in chunks of 110 characters (55 bytes), each tagged with its
        /// byte offset and the total byte count. Results are only logged.
        /// </summary>
        private static async Task SetMacroToDevice(int index, string str)
        {
            int deviceId = Config.CurrentDevice.mainDeviceInfo.deviceId;
            if(deviceId == 0)
                deviceId = Config.CurrentDevice.dongleDeviceInfo.deviceId;

            byte[] ack = new byte[64];

            int len = 110;
            string s = "";
            string tmp = "";
            // Input is capped at 500 hex characters, which is 250 bytes, and anything beyond that
            // is dropped.
            if(str.Length > 500)
            {
                s = str.Substring(0, 500);
            }
            else
            {
                s = str;
            }

            // An odd-length string rounds down, and an empty string still sends one empty chunk
            // with a total of 0.
            int total = s.Length / 2;
            int offset = 0;
            for(int i = 0; ; i++)
            {
                // For a 300-character string, total is 150 and chunks of 110, 110 and 80
                // characters go out at offsets 0, 55 and 110.
                offset = i * (len / 2);
                if(s.Length > len)
                {
                    tmp = s.Substring(0, len);
                    s = s.Remove(0, len);
                    int result = HidMouseList.set_macro(deviceId, index, offset, total, tmp);
                    LogHelper.logInfo(string.Format("setmacro_mus({0}:{1}):{2}", tmp, tmp.Length / 2, result));
                }
                else
                {
                    int result = HidMouseList.set_macro(deviceId, index, offset, total, s);
                    LogHelper.logInfo(string.Format("setmacro_mus({0}:{1}):{2}", s, s.Length / 2, result));
                    break;
                }
                // The delay runs only between chunks, because the last chunk breaks out of the
                // loop first.
                await Task.Delay(Config.intervalSetDevice);
            }
        }
        #endregion

        public static void SaveMacro()
        {
            Save_MouseMacro();
        }

        #region 初始化配置
        /// <summary>
        /// Builds six menu entries with ids "1" to "6", localized titles, and a normal and a "_s"
        /// icon loaded from the Image folder under the current directory.
        /// </summary>
        static void Init_Menu()
        {
            menuInfos = new ObservableCollection<MenuInfo>();
            string[] names = new string[]
            {
                ML9Driver.Universal.LanguageString("button"),
                ML9Driver.Universal.LanguageString("performance"),
                ML9Driver.Universal.LanguageString("macro_definition"),
                ML9Driver.Universal.LanguageString("preset_text"),
                ML9Driver.Universal.LanguageString("set_text"),
                ML9Driver.Universal.LanguageString("about")
            };
            string[] icons = new string[]
            {
                "button",
                "performance",
                "macro",
                "preset",
                "settext",
                "about"
            };

            // The loop runs over names but also indexes icons, so both arrays must keep the same
            // length and order.
            for(int i = 0; i < names.Length; i++)
            {
                MenuInfo menuInfo = new MenuInfo();
                menuInfo.id = (i + 1).ToString();
                menuInfo.title = names[i];
                menuInfo.icon = GetImageSource(new Uri(Environment.CurrentDirectory + "/Image/" + icons[i] + ".png", UriKind.Absolute));
                menuInfo.icon2 = GetImageSource(new Uri(Environment.CurrentDirectory + "/Image/" + icons[i] + "_s.png", UriKind.Absolute));
                menuInfos.Add(menuInfo);
            }
        }
        #endregion
    }
}
