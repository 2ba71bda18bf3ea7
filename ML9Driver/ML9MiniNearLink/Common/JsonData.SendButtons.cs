/*
 * Builds the mouse's button map from the per-key settings named in keys and sends it to the
 * device. A first pass looks at each key whose code starts with "10" (a macro binding) and returns
 * a localized message for a matching macro that has no steps, before anything is saved or written.
 * A second pass uploads each matching macro with SetMacroToDevice into a numbered slot. It then
 * writes that key's mapping on its own with HidMouseList.SetKeymap, waiting
 * Config.intervalSetDevice after each write. The other keys, plus an optional left/right swap
 * entry, are joined as hex entries into one vendor-defined packet sent at the end; the result is
 * empty on success or a comma-joined list of failed parts.
 */
using ML9Driver;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace ML9MiniNearLink.Common
{
    public static partial class JsonData
    {
        // 设置按键表
        public static async Task<string> SetButtonsToDevice(int deviceId)
        {
            // Validation pass: nothing is sent to the device in this loop, so a bad macro stops
            // the whole upload.
            for (int i = 0; i < keys.Length; i++)
            {
                string code = Config.Configs.Param[keys[i]].code;

                if (code.StartsWith("10"))
                {
                    Init_MouseMacro();
                    foreach (var item in mouseMacro)
                    {
                        if (item.title == Config.Configs.Param[keys[i]].title.ToString())
                        {
                            string[] macroInfos = item.MacroInfos;
                            if (macroInfos.Length == 0)
                            {
                                // The resource text is a format string whose placeholder receives
                                // the macro's title, and that text is returned as the method's
                                // result.
                                return string.Format((string)Application.Current.Resources["button_macro_tips4"], item.title);
                            }
                        }
                    }
                }
            }
            // Runs only after every macro key passed the check above.
            Config.SaveParam("pagebutton", "");

            int result;
            string tempStr = "";
            int timeInterval = 0;
            // timeInterval counts the entries appended to tempStr, and buttonCount is the next
            // macro slot; it grows by one per uploaded macro, across all keys.
            int buttonCount = 0;
            List<string> failList = new List<string>();

            byte[] button_param = new byte[64];
            // Set when left and right are already queued below as reset entries, so the main loop
            // skips those two keys.
            bool isOkClick = false;
            //如果为传输相反那么为左键在1键平替右键
            bool interchange = Config.Configs.Param.interchange.ToObject<bool>();
            // A title is a language key or the text shown, as RefreshButtonTitle reads it.
            string leftTitle = ML9Driver.Universal.LanguageString(Config.Configs.Param.left.title.ToString()) ?? Config.Configs.Param.left.title.ToString();
            string rightTitle = ML9Driver.Universal.LanguageString(Config.Configs.Param.right.title.ToString()) ?? Config.Configs.Param.right.title.ToString();
            // Titles are compared as localized text, so a swapped pair is recognised by left
            // showing the right-button name and right showing the left-button name.
            if (interchange)
            {
                bool isRight = false;
                bool isLeft = false;

                if (leftTitle == ML9Driver.Universal.LanguageString("button_right"))
                {
                    isRight = true;
                }
                else
                {
                    isRight = false;
                }

                if (rightTitle == ML9Driver.Universal.LanguageString("button_left"))
                {
                    isLeft = true;
                }
                else
                {
                    isLeft = false;
                }

                // Both swapped: one 3-byte entry 46 03 01 and two 8-byte entries resetting keys 1
                // and 2 to ffffff, so three entries are counted.
                if (isRight && isLeft)
                {
                    timeInterval += 3;
                    tempStr += "460301";
                    tempStr += "480801ffffff0000";
                    tempStr += "480802ffffff0000";
                    isOkClick = true;
                }
            }
            else
            {
                // Plain left/right layout: the same two reset entries, but the 0x46 entry carries
                // 00 instead of 01.
                var temp = leftTitle == ML9Driver.Universal.LanguageString("button_left");
                if (temp && rightTitle == ML9Driver.Universal.LanguageString("button_right"))
                {
                    timeInterval += 3;
                    tempStr += "460300";
                    tempStr += "480801ffffff0000";
                    tempStr += "480802ffffff0000";
                    isOkClick = true;
                }
            }

            // keys[i] fixes the device key number: index i is sent as key i+1.
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i] == "")
                    continue;

                string code = Config.Configs.Param[keys[i]].code;

                // Macro keys are written one at a time here and never go into tempStr or
                // timeInterval.
                if (code.StartsWith("10"))
                {
                    Init_MouseMacro();
                    foreach (var item in mouseMacro)
                    {
                        if (item.title == Config.Configs.Param[keys[i]].title.ToString())
                        {
                            #region  获取并拼接宏

                            string[] macro_codeArray = item.MacroInfos;

                            //拼接宏指令
                            System.Text.StringBuilder macro_code = new System.Text.StringBuilder();
                            foreach (string macro in item.MacroInfos)
                            {
                                // Each step is space-separated: field 1 is the delay with an "ms"
                                // suffix, field 3 is "↓" for a press, and field 5 is the code.
                                macro_codeArray = macro.Split(' ');

                                // A 6-character code is copied as is and followed by the delay in
                                // little-endian order: 300 ms gives "012c", so "2c01" is appended.
                                if (macro_codeArray[5].Length == 6)
                                {
                                    int x = int.Parse(macro_codeArray[1].Replace("ms", ""));
                                    string macro_code_temp = Convert.ToString(x, 16).PadLeft(4, '0');

                                    string macro_code_temp_String = macro_codeArray[5].Trim();
                                    macro_code_temp = macro_code_temp_String + macro_code_temp.Substring(2, 2) + macro_code_temp.Substring(0, 2);

                                    macro_code.Append(macro_code_temp);
                                    continue;
                                }

                                //当时间格式为 00 00 01 时跳过拼接
                                if (macro_codeArray[5] == "")
                                    continue;

                                // Other codes are parsed as decimal and encoded by
                                // HidMouseList.GetMacroCode from the code, the press flag and the
                                // delay.
                                macro_code.Append(HidMouseList.GetMacroCode(int.Parse(macro_codeArray[5]),
                                    macro_codeArray[3] == "↓",
                                    int.Parse(macro_codeArray[1].Replace("ms", ""))));

                            }

                            //写日志
                            LogHelper.logInfo(macro_code.ToString());

                            await SetMacroToDevice(buttonCount, macro_code.ToString());
                            // The key is rebound to the uploaded slot using the decimal slot
                            // number: slot 3 gives "100377", which is bytes 10 03 77.
                            code = "10" + buttonCount.ToString().PadLeft(2, '0') + "77";

                            #endregion

                            await Task.Delay(Config.intervalSetDevice);
                            // Advanced once per uploaded macro, so each macro gets its own slot
                            // even when keys share a title.
                            buttonCount++;
                        }
                    }

                    #region 写入对应标准键

                    // Appends the loop count as four hex digits, with "0000" when it is empty: a
                    // count of 20 becomes "0014". Keys not listed here get no count.
                    switch (keys[i])
                    {
                        case "left":
                            if (Config.Configs.Param.left.macro_loop_count.ToString() == "")
                            {
                                code += "0000";
                            }
                            else
                            {
                                code += Convert.ToString(int.Parse(Config.Configs.Param.left.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                            }
                            break;
                        case "right":
                            if (Config.Configs.Param.right.macro_loop_count.ToString() == "")
                            {
                                code += "0000";
                            }
                            else
                            {
                                code += Convert.ToString(int.Parse(Config.Configs.Param.right.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                            }
                            break;
                        case "wheel_click":
                            if (Config.Configs.Param.wheel_click.macro_loop_count.ToString() == "")
                            {
                                code += "0000";
                            }
                            else
                            {
                                code += Convert.ToString(int.Parse(Config.Configs.Param.wheel_click.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                            }
                            break;
                        case "key_4":
                            if (Config.Configs.Param.key_4.macro_loop_count.ToString() == "")
                            {
                                code += "0000";
                            }
                            else
                            {
                                code += Convert.ToString(int.Parse(Config.Configs.Param.key_4.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                            }
                            break;
                        case "key_5":
                            if (Config.Configs.Param.key_5.macro_loop_count.ToString() == "")
                            {
                                code += "0000";
                            }
                            else
                            {
                                code += Convert.ToString(int.Parse(Config.Configs.Param.key_5.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                            }
                            break;
                        case "dpi_key":
                            if (Config.Configs.Param.dpi_key.macro_loop_count.ToString() == "")
                            {
                                code += "0000";
                            }
                            else
                            {
                                code += Convert.ToString(int.Parse(Config.Configs.Param.dpi_key.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                            }
                            break;
                    }

                    #endregion 写入对应标准键

                    #region 写设备

                    if (code == "") continue;

                    // A 6-digit code is padded to 10 digits, so every mapping sent is 5 bytes.
                    if (code.Length == 6) code += "0000"; // 适配部分按键为6位, 其他为8位

                    // Each pair of hex digits becomes one byte: "1003770014" gives 10 03 77 00 14.
                    byte[] bytes = new byte[code.Length / 2];
                    for (int ii = 0; ii < code.Length; ii += 2)
                    {
                        bytes[ii / 2] = System.Convert.ToByte(code.Substring(ii, 2), 16);
                    }

                    // The result is only logged, so a failed macro key mapping does not appear in
                    // the returned list.
                    result = HidMouseList.SetKeymap(deviceId, (byte)(i + 1), (byte)bytes.Length, bytes);
                    LogHelper.logInfo($"宏 - result = key_set: {result}");

                    await Task.Delay(Config.intervalSetDevice);

                    continue;

                    #endregion 写设备
                }

                // Left and right were already added as reset entries by the swap check.
                if (isOkClick && (keys[i].Equals("left") || keys[i].Equals("right")))
                    continue;

                timeInterval++;
                // A key still on its default code is sent as ffffff rather than its code.
                if (Config.Configs.Param[keys[i]].code == Config.Configs.Param[keys[i]].default_code)
                {
                    code = "ffffff";
                }

                if (code.Length == 6) code += "0000";

                // Each entry is 48 08, the key number in hex, and 5 code bytes; 08 is the entry's
                // own length of 8 bytes.
                tempStr += "4808" + (i + 1).ToString("X2") + code;
            }

            #region 推送设备

            // 0x48 指令
            // 设置自定义按键
            tempStr = timeInterval.ToString("X2") + (tempStr.Length / 2).ToString("X2") + tempStr;

            // The packet now begins with the entry count and the payload byte length, each as two
            // hex digits: three entries of 3+8+8 bytes give "0313".
            LogHelper.logInfo($"key - code: " + tempStr);

            button_param = new byte[tempStr.Length / 2];
            for (int ii = 0; ii < tempStr.Length; ii += 2)
            {
                button_param[ii / 2] = System.Convert.ToByte(tempStr.Substring(ii, 2), 16);
            }

            // The whole packet is sent in one call, and a negative result is the only failure this
            // method reports back.
            result = HidMouseList.set_vendor_defined(deviceId, (byte)button_param.Length, button_param);
            if (result >= 0)
            {

            }
            else
            {
                failList.Add("按键");
            }
            LogHelper.logInfo($"result = key_set: {result}");

            // Only "按键" can be added here, so success returns an empty string.
            return string.Join(",", failList);

            #endregion 推送设备
        }
    }
}
