/*
 * Pushes the stored mouse performance settings to the device as two vendor-defined HID reports.
 * The first carries DPI levels and their colors; the second bundles light board, debounce, polling
 * rate, battery light and wake-up settings. Each report is built as a hex string of sub-commands,
 * framed with a sub-command count and byte length, turned into bytes and sent through
 * HidMouseList.set_vendor_defined. Failed sends are collected as labels and returned joined by
 * commas.
 */
using ML9Driver;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace IxmeNia.Common
{
    public static partial class JsonData
    {
        #region 设置性能
        /// <summary>
        /// Blocks the caller until both reports are sent, holding lockobj throughout so other code
        /// locking on it cannot interleave. Returns an empty string on success, otherwise "DPI",
        /// "性能" or "DPI,性能".
        /// </summary>
        public static string Set_Performance()
        {
            int deviceId = Config.CurrentDevice.mainDeviceInfo.deviceId;
            // When the main device id is 0, the dongle's id is used instead.
            if (deviceId == 0)
            {
                deviceId = Config.CurrentDevice.dongleDeviceInfo.deviceId;
            }
            lock (lockobj)
            {
                Task<string> hidDetectionTask = Task.Run(async () => {
                    Set_MouseSensity();
                    //删除性能配置项
                    Config.SaveParam("mousesensitys", "");
                    string completeData = "";
                    int codeCount = 0;
                    List<string> errors = new List<string>();
                    #region dpi设置

                    // The first DPI byte is the active level as a 1-based decimal number in two
                    // digits; a dpiIndex of -1 gives "00", which is replaced by "02".
                    string dpis = $"{(Config.Configs.Param.dpiIndex + 1).ToString().PadLeft(2, '0')}";
                    string colorIndex = "";
                    string colors = "";
                    if (dpis == "00")
                    {
                        dpis = "02";
                    }
                    // A levelIndex of 0 means two levels; mouseSensities must hold at least
                    // dpiTotal entries.
                    int dpiTotal = Config.Configs.Param.levelIndex.ToObject<int>() + 2;
                    for (int i = 1; i <= dpiTotal; i++)
                    {
                        var sesnsity = mouseSensities[i - 1];
                        int newValue = int.Parse(sesnsity.value);

                        // Values are clamped to 100..12000 and sent in units of 100. For example,
                        // 1600 becomes 16, written as "1000": the two low bytes in little-endian
                        // order, whatever the machine's byte order.
                        if (newValue > 12000)
                        {
                            newValue = 12000;
                        }
                        else if (newValue < 100)
                        {
                            newValue = 100;
                        }
                        int shiftValue = newValue / 100;
                        Console.WriteLine(shiftValue.ToString("X4"));
                        byte[] bytes = BitConverter.GetBytes(shiftValue);
                        if (!BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(bytes);
                        }
                        string hexString2 = BitConverter.ToString(bytes).Replace("-", "");
                        Console.WriteLine(hexString2);
                        dpis += hexString2.Substring(0, 4);
                        colorIndex += $"{i.ToString("X2")}";
                        colors += sesnsity.color.Replace("#", "");
                    }
                    // Slots up to seven are zero-filled but still get sequential indexes, so with
                    // three levels, indexes 04 to 07 follow.
                    if (dpiTotal < 7)
                    {
                        for (int i = 0; i < (7 - dpiTotal); i++)
                        {
                            dpis += "0000";
                            colorIndex += $"{(dpiTotal + 1 + i).ToString("X2")}";
                            colors += "000000";
                        }
                    }
                    dpis += $"00{colorIndex}{colors}";
                    // Sub-command 44 is followed by its payload length only. With seven levels and
                    // six-digit colors the payload is 88 hex characters, so the length byte is 2C.
                    completeData += $"44{(dpis.Length / 2).ToString("X2")}{dpis}";
                    codeCount++;
                    // Frame: sub-command count, total sub-command bytes, then the sub-commands.
                    string data = $"{codeCount.ToString("X2")}{(completeData.Length / 2).ToString("X2")}{completeData}";
                    LogHelper.logInfo("performance - code: " + data);
                    // Each pair of hex characters becomes one byte.
                    byte[] datas = new byte[data.Length / 2];
                    for (int i = 0; i < data.Length; i += 2)
                    {
                        datas[i / 2] = Convert.ToByte(data.Substring(i, 2), 16);
                    }
                    int result = HidMouseList.set_vendor_defined(deviceId, (byte)datas.Length, datas);
                    if (result < 0)
                    {
                        errors.Add("DPI");
                    }
                    LogHelper.logInfo($"result = DPI_set: {result}");
                    // Pauses between the two reports.
                    await Task.Delay(Config.intervalSetDevice);
                    #endregion
                    #region 灯板、刷新率、电池灯、唤醒心跳设置
                    completeData = "";
                    codeCount = 0;
                    codeCount++;

                    //灯板
                    string sLod = "01";
                    int lod = Config.Configs.Param.lodIndex;
                    if (lod > 0)
                    {
                        sLod = "02";
                    }
                    // In this report each sub-command's second byte counts its whole length,
                    // including the id and length bytes, e.g. 4C 03 xx is three bytes. The light
                    // board sends 01 when lodIndex is 0 or below, else 02.
                    completeData += $"4C03{sLod}";

                    //防抖
                    codeCount++;
                    int debounceId = Config.Configs.Param.debounceIndex;
                    // An out-of-range debounce index falls back to entry 1 of listDebounce.
                    if (debounceId < 0 || debounceId > 2)
                    {
                        debounceId = 1;
                    }
                    int debounceNum = listDebounce[debounceId];

                    completeData += $"4E03{debounceNum:X2}";

                    //刷新率
                    codeCount++;
                    int rate = Config.Configs.Param.rateIndex;
                    // Rate index -1 becomes 2, and any index from 1 up is shifted by one, so the
                    // value 1 is never sent: 0→0, 1→2, 2→3, -1→3.
                    if (rate == -1)
                    {
                        rate = 2;
                    }
                    if (rate >= 1)
                    {
                        rate++;
                    }
                    completeData += $"4003{rate:X2}";

                    //电池灯


                    codeCount++;
                    int led = Config.Configs.Param.batteryLed;
                    int send = 0;
                    // The battery light is sent inverted: setting 1 sends 0, anything else sends
                    // 1.
                    if (led == 1)
                    {
                        send = 0;

                    }
                    else
                    {
                        send = 1;
                    }
                    completeData += $"07050301{send:X2}";

                    //唤醒心跳
                    codeCount++;
                    int wakeUp = Config.Configs.Param.wakeUp;
                    completeData += $"42080000000000{wakeUp:X2}";

                    // This report carries five sub-commands, matching codeCount.
                    data = $"{codeCount.ToString("X2")}{(completeData.Length / 2).ToString("X2")}{completeData}";


                    #endregion

                    LogHelper.logInfo("performance - code: " + data);
                    datas = new byte[data.Length / 2];
                    for (int i = 0; i < data.Length; i += 2)
                    {
                        datas[i / 2] = Convert.ToByte(data.Substring(i, 2), 16);
                    }
                    result = HidMouseList.set_vendor_defined(deviceId, (byte)datas.Length, datas);
                    if (result < 0)
                    {
                        errors.Add("性能");
                    }
                    LogHelper.logInfo($"result = performance_set: {result}");
                    // Empty when both sends returned non-negative results.
                    return string.Join(",", errors);
                });
                return hidDetectionTask.Result;
            }
        }
        #endregion
    }
}
