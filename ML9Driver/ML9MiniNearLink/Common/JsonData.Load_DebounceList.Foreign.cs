// Left out of the build (see README): Load_DebounceList, moved unchanged from JsonData.PresetText.cs. It
// talks another program's serial protocol (listDevices, Compile, Command, SetRoCog, lightMode,
// SwitchLight, Log, NativeMethods), whose classes exist nowhere in this tree, and no job calls it:
// Set_Performance sends the debounce time through listDebounce.
using HandyControl.Properties.Langs;
using Prism.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static ML9MiniNearLink.Common.NativeMethods;

namespace ML9MiniNearLink.Common
{
    public static partial class JsonData
    {
        /// <summary>
        /// Runs the whole exchange on a worker thread. It returns a JSON-like text with one modeN
        /// entry per listDebounce value, or null when listDebounce is empty or anything throws.
        /// </summary>
        public static async Task<string> Load_DebounceList(int deviceId)
        {
            var debounceResult = await Task.Run(() =>
            {

                try
                {
                    StringBuilder sbResult  = new StringBuilder();
                    // Each listDebounce entry is one mode, numbered i+1, and its time comes
                    // straight from listDebounce: with {4, 8} the builder holds
                    // ",mode1:{"key":"all","time":4},mode2:{"key":"all","time":8}".
                    for (int i = 0; i < listDebounce.Length; i++)
                    {
                        sbResult.Append(",mode").Append(i+1)
                            .Append(":{" +
                            "\"key\":\"all\"," +
                            "\"time\":" + listDebounce[i] + "}");

                        // These are reset for every mode, so the two setup commands below go out
                        // once per mode, before its first key.
                        List<string> listJson = new List<string>();
                        byte[] temp = new byte[32];
                        bool isTouching = false;
                        bool inDebounce = false;
                        string value;
                        byte[] commands;

                        // One round per entry of keys; the lock keeps each key's write-and-read
                        // sequence from interleaving with other code that locks lockobj.
                        for (int ii = 0; ii < keys.Length; ii++)
                        {
                            //进入自定义模式设置单独按键的值为16
                            lock (lockobj)
                            {
                                if (!isTouching)
                                {
                                    // Setup command with code 0000; HexSocd and ScrollMode are
                                    // read from listDevices[deviceId].mouse, so deviceId must
                                    // index an entry there.
                                    value = "{\"protocol\":3,\"buttons\":&1;0000," + listDevices[deviceId].mouse.HexSocd + ",1,-1,2,0,1," + listDevices[deviceId].mouse.ScrollMode + ",0}";
                                    commands = Compile(value);
                                    listDevices[deviceId].conn.Write(commands);
                                    isTouching = true;
                                }

                                //进入消抖状态
                                if (!inDebounce)
                                {
                                    // The second setup command, code 0014, carries the mode number
                                    // i+1 where the command above carries 1.
                                    value = "{\"protocol\":3,\"buttons\":&1;0014," + listDevices[deviceId].mouse.HexSocd + "," + (i + 1) + ",-1,2,0,1," + listDevices[deviceId].mouse.ScrollMode + ",0}";
                                    commands = Compile(value);
                                    listDevices[deviceId].conn.Write(commands);
                                    inDebounce = true;
                                }

                                //按键超时，修改值为5ms的时间（上面设置成了固件的15ms最大值）
                                value = "{\"protocol\":3,\"buttons\":&1;" + "0016" + ",0000," + "000" + (ii+1) + ",-1,2,4,0,0,0,1,0}";//5
                                // The key number is "000" followed by ii+1, so the first key is
                                // sent as 0001 and the third as 0003.
                                commands = Compile(value);
                                listDevices[deviceId].conn.Write(commands);

                                //读取数据
                                //松开
                                value = "{\"protocol\":3,\"buttons\":&1;0015," + listDevices[deviceId].mouse.HexSocd
                                    + "," + (i + 1) + ",-1,0," + (Command.IsStart && !SetRoCog.IsSpeedRunMode ? 1 : 0) + ",1," + listDevices[deviceId].mouse.ScrollMode + ",0}";
                                // The release command (code 0015) also carries the mode number;
                                // its sixth field is 1 only while Command.IsStart is set and
                                // SetRoCog.IsSpeedRunMode is not.
                                commands = Compile(value);
                                listDevices[deviceId].conn.Write(commands);
                                Thread.Sleep(1);
                                try
                                {
                                    Stopwatch stopwatch = Stopwatch.StartNew();
                                    Task<int> Read = listDevices[deviceId].conn.ReadAsync(temp, 0, temp.Length);
                                    // Waits up to 180 ms for the reply. On timeout the elapsed
                                    // time is logged and the remaining keys of this mode are
                                    // skipped, while the outer loop goes on with the next mode.
                                    if (Read.Wait(180))
                                    {
                                        // Only replies longer than 4 bytes count, and just their
                                        // last four bytes are kept as two-digit hex strings: a
                                        // reply ending 01 0A 00 FF adds "01", "0A", "00", "FF".
                                        if (Read.Result > 4)
                                        {
                                            var hexList = BitConverter.ToString(temp, 0, Read.Result);
                                            string[] arry = hexList.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                                            List<string> resultList = arry.Skip(arry.Length - 4).ToList();
                                            listJson.AddRange(resultList);
                                        }
                                    }
                                    else
                                    {//超时
                                        Log.Info("消抖读取超时 mode", i+"key "+ii+" (ms) ", stopwatch.ElapsedMilliseconds);
                                        break;
                                    }
                                }
                                catch (Exception)
                                {
                                    // A failed read also ends this mode's key loop without failing
                                    // the whole call.
                                    break;
                                }
                            }
                        }
                    }
                    //恢复原始模式
                    byte[] rar = new byte[16];
                    // After all modes, the first 16 bytes of the mouse's all_rgb are sent back
                    // through SwitchLight, with lightMode set to -1.
                    Array.Copy(listDevices[deviceId].mouse.all_rgb, rar, 16);
                    lightMode = -1;
                    SwitchLight(deviceId, rar);

                    if (sbResult.Length > 0)
                    {
                        // The builder starts with a comma, which the opening brace overwrites:
                        // ",mode1:{...}" becomes "{mode1:{...}}".
                        sbResult[0]='{';
                        sbResult.Append('}');
                        return sbResult.ToString();
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception e)
                {
                    // Any exception outside the per-key reads is logged and turns the result into
                    // null.
                    Log.Info("Load_DebounceList报错：", e);
                    return null;
                }
            });
            return debounceResult;
         }
    }
}
