using HandyControl.Controls;
using ML9Driver;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;

namespace ML903SNearLink.Common
{
    public static partial class JsonData
    {
        /// <summary>
        /// 发送按键数据包
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public static Task<string> Send_MouseButton(int deviceId)
        {
            // The whole upload runs on a thread pool task. It returns an empty string on success,
            // the empty-macro warning, or the joined failure names.
            return Task.Run(async () =>
            {
                // This first pass checks every assigned macro before anything is written, so an
                // empty macro stops the run with no change on the device.
                for (int i = 0; i < keys.Length; i++)
                {
                    string code;
                    code = Config.Configs.Param[keys[i]].code;
                    
                    // A code starting with "10" marks the key as a macro key.
                    if (code.StartsWith(string.Concat('1', '0')))  // 宏按键
                    {
                        Init_MouseMacro();

                        foreach (Macro data in mouseMacro)
                        {
                            if (data.title == Config.Configs.Param[keys[i]].title.ToString())
                            {
                                string[] datas = data.MacroInfos;
                                if (datas.Length == 0)
                                {
                                    // 当宏数据为空时返回提示信息
                                    return string.Format((string)Application.Current.Resources["button_macro_tips4"], data.title);
                                }

                            }

                        }

                    }

                }

                // The pagebutton setting is cleared before any packet is built.
                Config.SaveParam("pagebutton", "");

                string keyResult = "";
                ushort num2 = 0;
                byte set_mt_index = 0;

                List<string> errors = new List<string>();

                byte[] key_items = new byte[64];
                bool flag = false;

                string text = "";
                ushort key_items_length = 0;

                // A title is a language key or the text shown, as RefreshButtonTitle reads it.
                string leftTitle = ML9Driver.Universal.LanguageString(Config.Configs.Param.left.title.ToString()) ?? Config.Configs.Param.left.title.ToString();
                string rightTitle = ML9Driver.Universal.LanguageString(Config.Configs.Param.right.title.ToString()) ?? Config.Configs.Param.right.title.ToString();

                // With swap enabled, only a full swap (left shows right, right shows left) writes
                // the swap on entry plus left/right reset entries. num2 counts these as 3 entries.
                if ((bool)Config.Configs.Param.interchange.ToObject<bool>())
                {
                    bool rightswap = leftTitle == ML9Driver.Universal.LanguageString("button_right");
                    bool leftswap = rightTitle == ML9Driver.Universal.LanguageString("button_left");

                    if (rightswap & leftswap)
                    {
                        num2 += (ushort)3;
                        keyResult += "460301";

                        keyResult += "480801ffffff0000"; // 按键1交换，高亮部分必须重复
                        keyResult += "480802ffffff0000";
                        // left and right are already in the packet, so the main loop skips them
                        // when this is set.
                        flag = true;
                    }
                }
                else
                {
                    // Without swap, the swap off entry is written only when both buttons keep
                    // their normal titles.
                    if (leftTitle == ML9Driver.Universal.LanguageString("button_left")
                    && rightTitle == ML9Driver.Universal.LanguageString("button_right")
                    )
                    {
                        num2 += (ushort)3;
                        keyResult += "460300";  // 按键1交换，高亮部分必须重复

                        keyResult += "480801ffffff0000"; // 按键1交换，高亮部分必须重复
                        keyResult += "480802ffffff0000";
                        // Same as the swap branch: the main loop will skip left and right.
                        flag = true;
                    }
                }


                // Keys with an empty name are skipped. Macro keys are written one at a time, and
                // all other keys are collected into keyResult.
                for (int j = 0; j < keys.Length; j++)
                {
                    if (keys[j] == "")
                    {
                        continue;
                    }

                    string code = Config.Configs.Param[keys[j]].code;

                    if (code.StartsWith(string.Concat('1', '0')))  // 宏按键
                    {
                        Init_MouseMacro();

                        foreach (Macro data in mouseMacro)
                        {
                            if (data.title == Config.Configs.Param[keys[j]].title.ToString())
                            {
                                /// 获取宏存储的 MacroInfos 赋值给  datas
                                string[] datas = data.MacroInfos;

                                StringBuilder macro_item = new StringBuilder();

                                foreach (string macro_data in data.MacroInfos)
                                {
                                    datas = macro_data.Split(' ');

                                    // A 6-character code is used as-is, followed by the delay as
                                    // two bytes, low byte first. For example, 300 ms gives "012c",
                                    // which is appended as "2c01". This assumes the delay fits in
                                    // 16 bits.
                                    if (datas[5].Length == 6)
                                    {
                                        // num4 为延迟时间
                                        int num4 = int.Parse(datas[1].Replace("ms", ""));

                                        String text5 = Convert.ToString(num4, 16).PadLeft(4, '0');

                                        string text2 = datas[5].Trim();

                                        string keycodeorfunc_text = text2 + text5.Substring(2, 2) + text5.Substring(0, 2);

                                        macro_item.Append(keycodeorfunc_text);
                                    }
                                    else
                                    {
                                        // Steps with no code contribute nothing.
                                        if (datas[5] == "")
                                        {
                                            continue;
                                        }
                                        int num3 = 0;

                                        // num3 为延迟时间
                                        num3 = int.Parse(datas[1].Replace("ms", ""));

                                        // Otherwise the code is numeric, and "↓" marks a press
                                        // rather than a release.
                                        string macrocodeorfunc_text = ML9Driver.HidMouseList.GetMacroCode(int.Parse(datas[5]), datas[3] == "↓", num3);

                                        macro_item.Append(macrocodeorfunc_text);
                                    }
                                }

                                ML9Driver.LogHelper.logInfo(macro_item.ToString());

                                // Each uploaded macro takes the next slot, starting at 0 for this
                                // run.
                                await SetMacroToDevice((byte)set_mt_index, macro_item.ToString());

                                // The key then points at that slot. For example, slot 3 gives
                                // "100377".
                                code = "10" + set_mt_index.ToString().PadLeft(2, '0') + "77";

                                await System.Threading.Tasks.Task.Delay(Config.intervalSetDevice);

                                set_mt_index++;
                            }
                        }

                        // The loop count is appended as four hex digits. For example, 10 gives
                        // "000a", and an empty count gives "0000". Keys not listed here get no
                        // count.
                        switch (keys[j].ToString())
                        {
                            case ("left"):
                                {
                                    if (Config.Configs.Param.left.macro_loop_count.ToString() == "")
                                    {
                                        code += "0000";
                                    }
                                    else
                                    {
                                        code += Convert.ToString(int.Parse(Config.Configs.Param.left.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                                    }
                                }
                                break;

                            case ("right"):
                                {
                                    if (Config.Configs.Param.right.macro_loop_count.ToString() == "")
                                    {
                                        code += "0000";
                                    }
                                    else
                                    {
                                        code += Convert.ToString(int.Parse(Config.Configs.Param.right.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                                    }
                                }
                                break;

                            case ("wheel_click"):
                                {
                                    if (Config.Configs.Param.wheel_click.macro_loop_count.ToString() == "")
                                    {
                                        code += "0000";
                                    }
                                    else
                                    {
                                        code += Convert.ToString(int.Parse(Config.Configs.Param.wheel_click.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                                    }
                                }
                                break;

                            case ("key_4"):
                                {
                                    if (Config.Configs.Param.key_4.macro_loop_count.ToString() == "")
                                    {
                                        code += "0000";
                                    }
                                    else
                                    {
                                        code += Convert.ToString(int.Parse(Config.Configs.Param.key_4.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                                    }
                                }
                                break;

                            case ("key_5"):
                                {
                                    if (Config.Configs.Param.key_5.macro_loop_count.ToString() == "")
                                    {
                                        code += "0000";
                                    }
                                    else
                                    {
                                        code += Convert.ToString(int.Parse(Config.Configs.Param.key_5.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                                    }
                                }
                                break;

                            case ("dpi_key"):
                                {
                                    if (Config.Configs.Param.dpi_key.macro_loop_count.ToString() == "")
                                    {
                                        code += "0000";
                                    }
                                    else
                                    {
                                        code += Convert.ToString(int.Parse(Config.Configs.Param.dpi_key.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                                    }
                                }
                                break;
                        }

                        if (code == "")
                        {
                            continue;
                        }
                        // A bare 6-character code is padded to 5 bytes.
                        if (code.Length == 6)
                        {
                            code += "0000";
                        }

                        // Hex pairs become bytes. For example, "100377000a" becomes 5 bytes.
                        byte[] array = new byte[code.Length / 2];
                        for (int i = 0; i < code.Length; i += 2)
                        {
                            array[i / 2] = Convert.ToByte(code.Substring(i, 2), 16);
                        }
                        // Key numbers on the device are one-based, so index j is sent as j + 1.
                        int num9 = ML9Driver.HidMouseList.SetKeymap(deviceId, (byte)(j + 1), (byte)array.Length, array);

                        ML9Driver.LogHelper.logInfo(string.Format("宏 - result = key_set: {0}", num9));

                        await System.Threading.Tasks.Task.Delay(Config.intervalSetDevice);

                        continue;
                    }

                    // Skips left and right because they were already added by the swap block.
                    if (flag && (keys[j].Equals("left") || keys[j].Equals("right")))
                    {
                        continue;
                    }
                    // num2 counts the entries in the combined packet.
                    num2++;

                    // A key left at its default code is sent as "ffffff", the same value the swap
                    // block uses for reset entries.
                    if (Config.Configs.Param[keys[j]].code == Config.Configs.Param[keys[j]].default_code)
                    {
                        code = "ffffff";
                    }
                    if (code.Length == 6)
                    {
                        code += "0000";
                    }

                    // Each entry is 8 bytes: 48, length 08, key number, and a 5-byte code.
                    keyResult += "4808" + (j + 1).ToString("X2") + code;
                }

                // The header holds the entry count and then the byte length. Each fits in two hex
                // digits only while it is below 256.
                key_items_length = (ushort)(keyResult.Length / 2);

                // For example, a full swap alone gives 3 bytes plus two 8-byte entries, which is
                // 19 bytes, so the packet starts "0313".
                text = num2.ToString("X2") + key_items_length.ToString("X2") + keyResult;

                ML9Driver.LogHelper.logInfo("key - code: " + text);

                byte[] sendkeydata3 = new byte[text.Length / 2];
                for (int i = 0; i < text.Length; i += 2)
                {
                    sendkeydata3[i / 2] = Convert.ToByte(text.Substring(i, 2), 16);
                }

                int num10 = ML9Driver.HidMouseList.set_vendor_defined(deviceId, (byte)sendkeydata3.Length, sendkeydata3);
                // A negative result means the combined packet failed. Individual macro key writes
                // are only logged.
                if (num10 < 0)
                {
                    errors.Add("按键");
                }

                ML9Driver.LogHelper.logInfo(string.Format("result = key_set: {0}", num10));

                return $"{string.Join(",",errors)}";
            });
        }
    }
}
