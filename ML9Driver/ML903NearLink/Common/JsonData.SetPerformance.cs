/*
 * Pushes the mouse's performance settings to the device as two vendor-defined HID reports and
 * returns the names of any that failed. Set_Performance first runs Set_MouseSensity, then encodes
 * the DPI levels from mouseSensities with their colours in one hex string, and the lift-off
 * distance, debounce, report rate, battery LED and wake-up settings in a second. Each hex string
 * is turned into bytes and sent with HidMouseList.set_vendor_defined, with a
 * Config.intervalSetDevice pause between the two sends. The work holds lockobj and blocks on the
 * task result, so calls that take the same lock wait until both reports are sent.
 */
using ML9Driver;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ML903NearLink.Common
{
    public static partial class JsonData
    {
        public static string Set_Performance()
        {
            int deviceId = Config.CurrentDevice.mainDeviceInfo.deviceId;
            // A main-device id of 0 means there is none, so the dongle's id is used instead.
            if (deviceId == 0)
            {
                deviceId = Config.CurrentDevice.dongleDeviceInfo.deviceId;
            }
            lock (lockobj)
            {
                // The caller blocks on Result, so lockobj stays held through both sends and the
                // delay.
                Task<string> retMsg = Task.Run(async () =>
                {
                    Set_MouseSensity();
                    Config.SaveParam("mousesensitys", "");

                    string completeData = "";
                    int codeCount = 0;
                    byte[] ack = new byte[64];
                    List<string> errors = new List<string>();

                    codeCount++;
                    //DPI数量
                    string dpis = (Config.Configs.Param.dpiIndex + 1).ToString().PadLeft(2, '0');
                    string colorIndex = "";
                    string colors = "";
                    if (dpis == "00")
                    {
                        dpis = "02";
                    }
                    // levelIndex 0 gives two DPI levels; each step adds one.
                    int dpiTotal = Config.Configs.Param.levelIndex.ToObject<int>() + 2;
                    for (int i = 1; i <= dpiTotal; i++)
                    {
                        MouseSensity sensity = mouseSensities[i - 1];
                        // The value is clamped to 100..26000 and sent in units of 100, so 1600
                        // becomes 16.
                        int newValue = int.Parse(sensity.value);
                        if (newValue > 26000)
                        {
                            newValue = 26000;
                        }
                        if (newValue < 100)
                        {
                            newValue = 100;
                        }
                        int dpi = newValue / 100;
                        Console.WriteLine(dpi.ToString("X4"));
                        // The first four hex digits of the little-endian bytes are the low two
                        // bytes, low byte first: 16 gives "1000".
                        byte[] bytes = BitConverter.GetBytes(dpi);
                        if (!BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(bytes);
                        }
                        string hex = BitConverter.ToString(bytes).Replace("-", "");
                        Console.WriteLine(hex);
                        dpis += hex.Substring(0, 4);
                        colorIndex += String.Format("{0:X2}", i);
                        // Each colour is expected as six hex digits once "#" is removed.
                        colors += sensity.color.Replace("#", "");
                    }
                    // Unused slots up to seven are filled with zero DPI and black, keeping their
                    // slot numbers.
                    if(dpiTotal < 7)
                    {
                        for(int i = 0; i < 7 - dpiTotal; i++)
                        {
                            dpis += "0000";
                            colorIndex += String.Format("{0:X2}", dpiTotal + i + 1);
                            colors += "000000";
                        }
                    }
                    dpis += "00" + colorIndex + colors;
                    // Code 44, then one length byte counting the bytes that follow it.
                    completeData += "44" + (dpis.Length / 2).ToString("X2") + dpis;


                    //计算总长度
                    string dpimessage = codeCount.ToString("X2") + (completeData.Length / 2).ToString("X2") + completeData;
                    LogHelper.logInfo("performance - code: " + dpimessage);
                    byte[] sdData = new byte[dpimessage.Length / 2];
                    for (int i = 0; i < dpimessage.Length; i += 2)
                    {
                        // Each pair of hex digits becomes one byte.
                        sdData[i / 2] = Convert.ToByte(dpimessage.Substring(i, 2), 16);
                    }

                    int info = HidMouseList.set_vendor_defined(deviceId, (byte)sdData.Length, sdData);
                    if (info < 0)
                    {
                        // A negative result counts as failure, and the named setting is added to
                        // the returned list.
                        errors.Add("DPI");
                    }

                    LogHelper.logInfo(string.Format($"result = DPI_set: {info}"));
                    await Task.Delay(Config.intervalSetDevice);
                    // The second report starts a fresh code count and data string.
                    completeData = "";
                    codeCount = 0;
                    codeCount++;
                    string sLod = "01";
                    int lod = Config.Configs.Param.lodIndex;
                    if(lod > 0)
                    {
                        // Any positive lodIndex is sent as 02, and anything else as 01.
                        sLod = "02";
                    }
                    completeData += "4C03" + sLod;

                    codeCount++;
                    //防抖
                    int debounceId = Config.Configs.Param.debounceIndex;
                    if(debounceId < 0 || debounceId > 2)
                    {
                        // An index outside 0..2 falls back to 1, the middle entry of listDebounce.
                        debounceId = 1;
                    }
                    completeData += string.Format("4E03{0:X2}", listDebounce[debounceId]);

                    codeCount++;
                    //报告率
                    int rate = Config.Configs.Param.rateIndex;
                    if(rate == -1)
                    {
                        rate = 2;
                    }
                    // Rate index 0 stays 0, while 1 and above skip a value: 1 sends 2 and 2 sends
                    // 3. The -1 default becomes 2, then 3.
                    if(rate >= 1)
                    {
                        rate++;
                    }
                    completeData += string.Format("4003{0:X2}", rate);

                    codeCount++;
                    //灯光
                    int led = Config.Configs.Param.batteryLed;
                    // The LED flag is inverted: batteryLed 1 sends 0, and any other value sends 1.
                    int send = led == 1 ? 0 : 1;
                    completeData += "07050301" + send.ToString("X2");

                    codeCount++;
                    //唤醒方式
                    int wakeUp = Config.Configs.Param.wakeUp;
                    completeData += "42080000000000" + wakeUp.ToString("X2");

                    string hid = string.Format("{0}{1:X2}{2}", codeCount.ToString("X2"),( completeData.Length / 2), completeData);
                    LogHelper.logInfo("performance - code: " + hid);
                    sdData = new byte[hid.Length / 2];
                    for (int i = 0; i < hid.Length; i += 2)
                    {
                        sdData[i / 2] = Convert.ToByte(hid.Substring(i, 2), 16);
                    }
                    info = HidMouseList.set_vendor_defined(deviceId,(byte)sdData.Length, sdData);
                    if (info < 0)
                    {
                        errors.Add("性能");
                    }
                    LogHelper.logInfo(string.Format($"result = performance_set: {info}"));

                    // The result is an empty string when both reports succeed.
                    return string.Join(",", errors);
                });
                return retMsg.Result;
            }
        }
    }
}
