/*
 * Sends the mouse button assignments in Config.Configs.Param to the device with the given id,
 * doing the work inside a thread-pool task. It first checks every macro-coded key (code starting
 * with "10"). If a matched macro has no steps, it returns a localized tip naming that macro before
 * anything is saved or sent. Macro keys are then uploaded one at a time: each matching macro's
 * steps go to SetMacroToDevice under a running index, the key is mapped with SetKeymap, and the
 * code waits Config.intervalSetDevice after each device call. All other keys, plus an optional
 * left/right swap block, are gathered into one hex packet sent with set_vendor_defined, and the
 * result is an empty string or a comma-joined list of failed parts.
 */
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
            // Task.Run keeps the waits and HID calls off the calling thread; the returned string
            // is either the empty-macro tip or the error list.
            return Task.Run(async () =>
            {
                // This validation pass runs over every entry in keys before any write, so one
                // macro with no steps stops the whole send with nothing saved or sent.
                for (int i = 0; i < keys.Length; i++)
                {
                    string code;
                    code = Config.Configs.Param[keys[i]].code;
                    
                    if (code.StartsWith(string.Concat('1', '0')))  // 宏按键
                    {
                        // Reloads mouseMacro so titles are matched against the current macro list.
                        Init_MouseMacro();

                        foreach (Macro data in mouseMacro)
                        {
                            // Macros are matched to a key by title, not by code.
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

                // Reached only when every macro-coded key passed the check above.
                Config.SaveParam("pagebutton", "");

                // keyResult collects the hex text of each packet entry, entryCount counts those
                // entries, and set_mt_index numbers the macros written to the device, starting at
                // 0.
                string keyResult = "";
                ushort entryCount = 0;
                byte set_mt_index = 0;

                List<string> errors = new List<string>();

                byte[] key_items = new byte[64];
                bool leftRightWritten = false;

                string text = "";
                ushort key_items_length = 0;

                // A title is a language key or the text shown, as RefreshButtonTitle reads it.
                string leftTitle = ML9Driver.Universal.LanguageString(Config.Configs.Param.left.title.ToString()) ?? Config.Configs.Param.left.title.ToString();
                string rightTitle = ML9Driver.Universal.LanguageString(Config.Configs.Param.right.title.ToString()) ?? Config.Configs.Param.right.title.ToString();

                // With swap enabled, only a full swap (left shows right, right shows left) writes
                // the swap on entry plus left/right reset entries, counted as 3 entries.
                if ((bool)Config.Configs.Param.interchange.ToObject<bool>())
                {
                    // Compares against the localized default names, so the swap is written only
                    // when left now carries the right-button title and right carries the
                    // left-button title.
                    bool rightswap = leftTitle == ML9Driver.Universal.LanguageString("button_right");
                    bool leftswap = rightTitle == ML9Driver.Universal.LanguageString("button_left");

                    if (rightswap & leftswap)
                    {
                        // Three entries: the 3-byte swap entry with flag 01, then two 8-byte
                        // entries for keys 1 and 2 whose ffffff code is the same form used below
                        // for keys left at their default code.
                        entryCount += 3;
                        keyResult += "460301";

                        keyResult += "480801ffffff0000"; // 按键1交换，高亮部分必须重复
                        keyResult += "480802ffffff0000";
                        // Makes the main loop skip non-macro left and right, since their entries
                        // are already in keyResult.
                        leftRightWritten = true;
                    }
                }
                else
                {
                    // With swap off, the swap entry with flag 00 and the same two resets are
                    // written only while both buttons still show their default names; otherwise
                    // left and right go out as ordinary entries below.
                    if (leftTitle == ML9Driver.Universal.LanguageString("button_left")
                    && rightTitle == ML9Driver.Universal.LanguageString("button_right")
                    )
                    {
                        entryCount += 3;
                        keyResult += "460300";  // 按键1交换，高亮部分必须重复

                        keyResult += "480801ffffff0000"; // 按键1交换，高亮部分必须重复
                        keyResult += "480802ffffff0000";
                        leftRightWritten = true;
                    }
                }


                // The key number sent to the device is the 1-based position j + 1 in keys, so the
                // order of keys decides which button each entry targets.
                for (int j = 0; j < keys.Length; j++)
                {
                    if (keys[j] == "")
                    {
                        continue;
                    }

                    string code = Config.Configs.Param[keys[j]].code;

                    // Macro keys are written to the device with their own calls and never add to
                    // keyResult or entryCount.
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
                                    // Each step is split on spaces: field 1 holds the delay such
                                    // as "300ms", field 3 the direction arrow and field 5 the
                                    // code.
                                    datas = macro_data.Split(' ');

                                    // A 6-character code is taken as raw hex and followed by the
                                    // delay as two bytes, low byte first: 300 ms is hex 012c and
                                    // is appended as 2c01.
                                    if (datas[5].Length == 6)
                                    {
                                        // delay 为延迟时间
                                        int delay = int.Parse(datas[1].Replace("ms", ""));

                                        String delayHex = Convert.ToString(delay, 16).PadLeft(4, '0');

                                        string keyCode = datas[5].Trim();

                                        string keycodeorfunc_text = keyCode + delayHex.Substring(2, 2) + delayHex.Substring(0, 2);

                                        macro_item.Append(keycodeorfunc_text);
                                    }
                                    else
                                    {
                                        // Steps with an empty code field add nothing to the macro.
                                        if (datas[5] == "")
                                        {
                                            continue;
                                        }
                                        // delay 为延迟时间
                                        int delay = int.Parse(datas[1].Replace("ms", ""));

                                        // Other codes are parsed as decimal and turned into step
                                        // text by GetMacroCode, with ↓ marking a press.
                                        string macrocodeorfunc_text = ML9Driver.HidMouseList.GetMacroCode(int.Parse(datas[5]), datas[3] == "↓", delay);

                                        macro_item.Append(macrocodeorfunc_text);
                                    }
                                }

                                ML9Driver.LogHelper.logInfo(macro_item.ToString());

                                // The macro body is stored under the current index before the key
                                // is pointed at it.
                                await SetMacroToDevice((byte)set_mt_index, macro_item.ToString());

                                // The key's code becomes 10, then the index as two digits, then
                                // 77: index 2 gives 100277.
                                code = "10" + set_mt_index.ToString().PadLeft(2, '0') + "77";

                                await System.Threading.Tasks.Task.Delay(Config.intervalSetDevice);

                                // Each matched macro takes the next index, so macros are numbered
                                // in the order their keys appear in keys.
                                set_mt_index++;
                            }
                        }

                        // Appends the key's repeat count as four hex digits, high byte first: a
                        // count of 5 gives 0005 and an empty count gives 0000, so 100277 becomes
                        // 1002770005.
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
                        // A 6-character code is padded with 0000 to the 10-character form, the
                        // same length as a macro code with its loop count.
                        if (code.Length == 6)
                        {
                            code += "0000";
                        }

                        // Each pair of hex characters becomes one byte, so a 10-character code
                        // gives a 5-byte keymap.
                        byte[] array = new byte[code.Length / 2];
                        for (int i = 0; i < code.Length; i += 2)
                        {
                            array[i / 2] = Convert.ToByte(code.Substring(i, 2), 16);
                        }
                        // The result is only logged; a failed macro keymap is not added to errors.
                        int keymapResult = ML9Driver.HidMouseList.SetKeymap(deviceId, (byte)(j + 1), (byte)array.Length, array);

                        ML9Driver.LogHelper.logInfo(string.Format("宏 - result = key_set: {0}", keymapResult));

                        await System.Threading.Tasks.Task.Delay(Config.intervalSetDevice);

                        continue;
                    }

                    if (leftRightWritten && (keys[j].Equals("left") || keys[j].Equals("right")))
                    {
                        continue;
                    }
                    // entryCount counts the entries in the combined packet.
                    entryCount++;

                    // A code equal to the key's default is sent as ffffff, the same reset form
                    // written for left and right in the swap block.
                    if (Config.Configs.Param[keys[j]].code == Config.Configs.Param[keys[j]].default_code)
                    {
                        code = "ffffff";
                    }
                    if (code.Length == 6)
                    {
                        code += "0000";
                    }

                    // Each entry is 4808, then the key number as two hex digits, then the 5-byte
                    // code, 8 bytes in all, which matches the 08 in its second byte; a default key
                    // at j = 4 gives 480805ffffff0000.
                    keyResult += "4808" + (j + 1).ToString("X2") + code;
                }

                // Byte length of all entries, which is half the length of the hex text.
                key_items_length = (ushort)(keyResult.Length / 2);

                // The packet starts with the entry count and the byte length, each as two hex
                // digits. For example, swap on plus three more default keys gives 6 entries and 3
                // + 8 + 8 + 24 = 43 bytes, so the packet begins 062B before the entries.
                text = entryCount.ToString("X2") + key_items_length.ToString("X2") + keyResult;

                ML9Driver.LogHelper.logInfo("key - code: " + text);

                byte[] sendData = new byte[text.Length / 2];
                for (int i = 0; i < text.Length; i += 2)
                {
                    sendData[i / 2] = Convert.ToByte(text.Substring(i, 2), 16);
                }

                // The packet is sent once for all non-macro keys; a negative return marks the
                // button part as failed.
                int sendResult = ML9Driver.HidMouseList.set_vendor_defined(deviceId, (byte)sendData.Length, sendData);
                if (sendResult < 0)
                {
                    errors.Add("按键");
                }

                ML9Driver.LogHelper.logInfo(string.Format("result = key_set: {0}", sendResult));

                // Returns an empty string when set_vendor_defined did not fail.
                return $"{string.Join(",",errors)}";
            });
        }
    }
}
