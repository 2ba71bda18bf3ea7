/*
 * Builds two vendor-defined HID packets from the saved configuration and sends them to the current
 * device: first a DPI table with a color for each level, then one packet that combines lift-off
 * distance, debounce, report rate, battery LED and wake-up time. Each packet is a hex string of
 * sub-commands, prefixed by the sub-command count and the payload byte length, then converted to
 * bytes. The work runs in a task inside a lock on lockobj, and the caller blocks until it
 * finishes. Returns the comma-joined names of the packets whose send returned a negative result,
 * or an empty string.
 */
using ML9Driver;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
#pragma warning disable CS8602

namespace TorroBex.Common
{
    public static partial class JsonData
    {
        #region 设置


        public static string Set_Performance()
        {
            // A main device id of 0 falls back to the dongle's id.
            var deviceId = Config.CurrentDevice.mainDeviceInfo.deviceId;
            if (deviceId == 0)
            {
                deviceId = Config.CurrentDevice.dongleDeviceInfo.deviceId;
            }
            // The lock is held while blocking on task.Result below, so concurrent calls send their
            // packets one after another.
            lock (lockobj)
            {
                var task = Task.Run(async () =>
                {
                    Set_MouseSensity();
                    Config.SaveParam("mousesensitys", "");
                    string completeData = "";
                    int codeCount = 0;
                    var ack = new byte[64];

                    List<string> errors = new List<string>();

                    // 1.dpi
                    codeCount++;
                    // The active level is sent one-based as two digits, so dpiIndex 0 becomes
                    // "01"; an index of -1 gives "00", which is replaced by "02".
                    string dpis = (Config.Configs.Param.dpiIndex + 1).ToString().PadLeft(2, '0');
                    var colorIndex = "";
                    var colors = "";

                    if (dpis == "00")
                    {
                        dpis = "02";
                    }
                    // Number of configured levels; mouseSensities must hold at least this many
                    // entries.
                    int dpiTotal = Config.Configs.Param.levelIndex.ToObject<int>() + Config.MinDpiIndex;

                    for (var i = 1; i <= dpiTotal; i++)
                    {
                        MouseSensity mouseSensity = mouseSensities[i - 1];
                        // 进来检查并修正数值
                        int value = int.Parse(mouseSensity.value);
                        // Out-of-range DPI values are clamped into [MinNumOfDpi, MaxNumOfDpi]
                        // before encoding.
                        if (value > Config.MaxNumOfDpi)
                        {
                            value = Config.MaxNumOfDpi;
                        }
                        else if (value < Config.MinNumOfDpi)
                        {
                            value = Config.MinNumOfDpi;
                        }

                        // The device takes DPI in ticks; for example, 1600 with a tick of 50 gives
                        // 32, which is sent as "2000".
                        int intValue = value / Config.DpiTickFrequency;

                        Console.WriteLine(intValue.ToString("X4"));
                        // Reversing on big-endian hosts keeps the bytes little-endian, so the
                        // first four hex digits are the low two bytes with the low byte first.
                        byte[] bytes = BitConverter.GetBytes(intValue);

                        // 检查机器是否使用大端字节序，如果是，则反转字节顺序
                        if (!BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(bytes);
                        }

                        // 将字节数组转换为十六进制格式并去掉分隔符
                        string hexString = BitConverter.ToString(bytes).Replace("-", "");
                        Console.WriteLine(hexString);

                        dpis += hexString.Substring(0, 4);
                        colorIndex += $"{i:X2}";
                        // Each color is expected to be six hex digits once "#" is stripped.
                        colors += mouseSensity.color.Replace("#", "");
                    }

                    // The table always has seven slots: unused ones get zero DPI, the next
                    // one-based index and black. No padding is added above seven levels.
                    if (dpiTotal < 7)
                    {
                        for (var i = 0; i < (7 - dpiTotal); i++)
                        {
                            dpis += "0000";
                            colorIndex += $"{dpiTotal + i + 1:X2}";
                            colors += "000000";
                        }
                    }
                    dpis += "00" + (colorIndex) + (colors);
                    // Sub-command 0x44; its length byte counts only the DPI payload.
                    completeData += "44" + (dpis.Length / 2).ToString("X2") + dpis;

                    // 执行命令
                    var data = codeCount.ToString("X2") + (completeData.Length / 2).ToString("X2") + completeData;
                    LogHelper.logInfo("performance - code: " + data);

                    byte[] datas = new byte[data.Length / 2];
                    for (int i = 0; i < data.Length; i += 2)
                    {
                        datas[i / 2] = Convert.ToByte(data.Substring(i, 2), 16);
                    }
                    // The length is cast to a byte, so it only holds for packets up to 255 bytes.
                    var result = HidMouseList.set_vendor_defined(deviceId, (byte)(datas.Length), datas);
                    if (result < 0)
                    {
                        errors.Add("DPI");
                    }
                    LogHelper.logInfo($"result = DPI_set: {result}");
                    // Waits between the DPI packet and the second packet.
                    await Task.Delay(Config.intervalSetDevice);
                    // The count and data are reset so the second packet carries its own header.
                    completeData = "";
                    codeCount = 0;
                    // 2.lod
                    codeCount++;
                    var sLod = "01";
                    var lod = Config.Configs.Param.lodIndex.ToObject<int>();
                    if (lod > 0)
                    {
                        sLod = "02";
                    }
                    // In these sub-commands the length byte 03 covers the id, the length byte and
                    // one value byte.
                    completeData += "4C03" + sLod;

                    // 3.防抖
                    codeCount++;
                    int debounceId = Config.Configs.Param.debounceIndex.ToObject<int>();
                    // Debounce indexes outside 0–2 fall back to 1 before the listDebounce lookup.
                    if (debounceId < 0 || debounceId > 2)
                    {
                        debounceId = 1;
                    }
                    completeData += $"4E03{listDebounce[debounceId]:X2}";

                    // 4.回报率
                    codeCount++;
                    int rate = Config.Configs.Param.rateIndex.ToObject<int>();
                    // An unset rate index of -1 defaults to 3.
                    if (rate == -1)
                    {
                        rate = 3;
                    }
                    completeData += $"4003{rate:X2}";

                    // 5.电量灯
                    codeCount++;
                    int led = Config.Configs.Param.batteryLed.ToObject<int>();
                    int send;
                    // Only a stored value of 1 turns the battery LED on; any other value sends 0.
                    if (led == 1)
                    {
                        send = 1;
                    }
                    else
                    {
                        send = 0;
                    }
                    completeData += $"07050301" + $"{send:X2}";

                    // 6.唤醒时间
                    codeCount++;
                    int wakeUp = Config.Configs.Param.wakeUp.ToObject<int>();
                    // Eight bytes in all: the wake-up value occupies the last byte, after five
                    // zero bytes.
                    completeData += "42080000000000" + $"{wakeUp:X2}";

                    data = $"{codeCount:X2}{completeData.Length / 2:X2}{completeData}";
                    LogHelper.logInfo("performance - code: " + data);

                    datas = new byte[data.Length / 2];
                    for (int i = 0; i < data.Length; i += 2)
                    {
                        datas[i / 2] = Convert.ToByte(data.Substring(i, 2), 16);
                    }
                    result = HidMouseList.set_vendor_defined(deviceId, (byte)(datas.Length), datas);
                    if (result < 0)
                    {
                        errors.Add("性能");
                    }
                    LogHelper.logInfo($"result = performance_set: {result}");
                    // Failures are reported by name and not thrown, so an empty string means both
                    // sends succeeded.
                    return string.Join(",", errors);
                });
                return task.Result;
            }
        }


    }
    #endregion
}
