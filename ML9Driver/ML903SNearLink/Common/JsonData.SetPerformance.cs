/*
 * Builds two vendor-defined HID reports from Config.Configs.Param and mouseSensities and sends
 * them to one device with HidMouseList.set_vendor_defined. The first report holds the DPI level
 * table with a colour for each level; the second bundles lift-off, debounce, polling rate, battery
 * LED and wake-up settings. Each report is a hex string framed as a command count, then a byte
 * length, then the commands, and is converted to bytes before sending. The whole sequence runs on
 * a task inside lockobj, and the caller blocks until it returns the comma-joined names of the
 * failed reports.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ML9Driver;
using System.Threading.Tasks;
using ML903SNearLink.Common;

namespace ML903SNearLink.Common
{
    public static partial class JsonData
    {

        public static string Set_Performance()
        {
            // A main device id of zero falls back to the dongle's id.
            int deviceId = Config.CurrentDevice.mainDeviceInfo.deviceId;
            if (deviceId == 0)
            {
                deviceId = Config.CurrentDevice.dongleDeviceInfo.deviceId;
            }
            lock (lockobj)
            {
                // Blocking on task.Result while still inside the lock means the lock covers both
                // writes and the delay between them, so concurrent calls run one after another.
                Task<string> task = Task.Run(async () => {
                    Set_MouseSensity();
                    Config.SaveParam("mousesensitys", "");
                    string completeData = "";
                    int codeCount = 0;
                    List<string> errors = new List<string>();
                    codeCount++;
                    // The zero-based index becomes a two-digit, one-based string; for example, a
                    // dpiIndex of 2 gives "03".
                    string dpis = (Config.Configs.Param.dpiIndex + 1).ToString().PadLeft(2, '0');
                    string colorIndex = "";
                    string colors = "";
                    // "00" only arises from a dpiIndex of -1, which is sent as "02".
                    if (dpis == "00")
                    {
                        dpis = "02";
                    }
                    // For example, a levelIndex of 3 gives 5 levels, read from
                    // mouseSensities[0..4].
                    int dpiTotal = Config.Configs.Param.levelIndex.ToObject<int>() + 2;
                    for (int i = 1; i <= dpiTotal; i++)
                    {
                        var index = i - 1;
                        var sensity = mouseSensities[index];
                        var newValue = int.Parse(sensity.value);
                        // Values are clamped to 100..30000 and then divided by 100. For example,
                        // 1600 becomes 16, whose bytes give "10000000", and the first four
                        // characters, "1000", are its low two bytes in little-endian order.
                        if (newValue > 30000)
                        {
                            newValue = 30000;
                        }else if(newValue < 100)
                        {
                            newValue = 100;
                        }
                        var v = newValue / 100;
                        Console.WriteLine(v.ToString("X4"));
                        byte[] bytes = BitConverter.GetBytes(v);
                        if (!BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(bytes);
                        }
                        string hexString = BitConverter.ToString(bytes).Replace("-", "");
                        Console.WriteLine(hexString);
                        dpis += hexString.Substring(0, 4);
                        colorIndex += string.Format(@"{0:X2}", i);
                        // Each colour is expected as "#RRGGBB", which yields six hex characters.
                        colors += sensity.color.Replace("#", "");
                    }
                    // The table always has seven slots. For example, with 5 levels, two zero
                    // entries are added with indices 06 and 07.
                    if (dpiTotal < 7)
                    {
                        for (int i = 0; i < (7 - dpiTotal); i++)
                        {
                            dpis += "0000";
                            colorIndex += string.Format(@"{0:X2}", dpiTotal + i + 1);
                            colors += "000000";
                        }
                    }

                    dpis = dpis + "00" + colorIndex + colors;
                    // Command 0x44 is followed by its payload length in bytes, which is half the
                    // hex length.
                    completeData += "44" + (dpis.Length / 2).ToString("X2") + dpis;
                    string data = codeCount.ToString("X2") + (completeData.Length / 2).ToString("X2") + completeData;
                    ML9Driver.LogHelper.logInfo("performance - code: " + data);
                    byte[] datas = new byte[data.Length / 2];
                    for (int i = 0; i < data.Length; i += 2)
                    {
                        datas[i / 2] = Convert.ToByte(data.Substring(i, 2), 16);
                    }
                    // A negative result marks the report as failed, but the second report is still
                    // sent.
                    Int32 result = HidMouseList.set_vendor_defined(deviceId, (byte)datas.Length, datas);
                    if (result < 0)
                    {
                        errors.Add("DPI");
                    }
                    ML9Driver.LogHelper.logInfo($"result = DPI_set: {result}");

                    await Task.Delay(Config.intervalSetDevice);

                    completeData = "";
                    codeCount = 0;
                    codeCount++;
                    string sLod = "01";
                    int lod = Config.Configs.Param.lodIndex;
                    if (lod > 0)
                    {
                        sLod = "02";
                    }
                    completeData += "4C03" + sLod;
                    codeCount++;
                    int debounceId = Config.Configs.Param.debounceIndex;
                    if (debounceId < 0 || debounceId > 2)
                    {
                        debounceId = 1;
                    }
                    completeData += string.Format(@"4E03{0:X2}", listDebounce[debounceId]);
                    codeCount++;
                    int rate = Config.Configs.Param.rateIndex;
                    // An unset rate (-1) becomes 2, and indices of 1 or more are shifted up by
                    // one. So 0 sends 00, 1 sends 02, and -1 sends 03.
                    if (rate == -1)
                    {
                        rate = 2;
                    }
                    if (rate >= 1)
                    {
                        rate++;
                    }
                    completeData += string.Format(@"4003{0:X2}", rate);
                    codeCount++;
                    int led = Config.Configs.Param.batteryLed;
                    int send;
                    // The LED value is inverted: a batteryLed of 1 sends 00, and any other value
                    // sends 01.
                    if (led == 1)
                    {
                        send = 0;
                    }
                    else
                    {
                        send = 1;
                    }
                    completeData += @"07050301" + send.ToString("X2");
                    codeCount++;
                    int wakeUp = Config.Configs.Param.wakeUp;
                    completeData += @"42080000000000" + wakeUp.ToString("X2");
                    // The count here is 5, one for each command appended above.
                    data = string.Format(@"{0}{1:X2}{2}", codeCount.ToString("X2"), completeData.Length / 2, completeData);
                    ML9Driver.LogHelper.logInfo("performance - code: " + data);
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
                    ML9Driver.LogHelper.logInfo($"result = performance_set: {result}");
                    // An empty string means both writes succeeded.
                    return  string.Join(",",errors);
                });
                return task.Result;
            }
        }
    }
}
