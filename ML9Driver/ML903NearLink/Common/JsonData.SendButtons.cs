/*
 * Writes the button configuration to a mouse over HID and returns an empty string on success, an
 * error tip, or a list of failed parts. It first checks that every macro key has a macro with
 * steps. Each macro key's steps are then uploaded to the next numbered slot, and the key is bound
 * to that slot through its own SetKeymap call. All other keys are packed into one buffer of
 * records, with an optional left/right swap record at its head, and sent in a single
 * set_vendor_defined call. It reads the shared keys, mouseMacro and Config.Configs.Param state.
 */
using ML9Driver;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace ML903NearLink.Common
{
    public static partial class JsonData
    {

        /// <summary>
        /// The deviceId is passed to SetKeymap and set_vendor_defined, but SetMacroToDevice is
        /// called without it.
        /// </summary>
        public async static Task<string> WriteKeyConfig(int deviceId)
        {
            string result = string.Empty;

            string buf = string.Empty;
            // Counts the records packed into buf; it becomes the first header byte.
            ushort offset = 0;
            // Next macro slot index, advanced once per uploaded macro.
            ushort cur = 0;
            int ret;

            List<string> errorKeys = new List<string>();

            byte[] data = new byte[64];

            // Validation pass: nothing is sent to the device if any bound macro has no steps.
            foreach (string x in keys)
            {
                result = Config.Configs.Param[x].code;
                if (result.StartsWith("10"))
                {
                    Init_MouseMacro();
                    foreach (var r in mouseMacro)
                    {
                        if (r.title == Config.Configs.Param[x].title.ToString())
                        {
                            if (r.MacroInfos.Length == 0)
                            {
                                // Returns the localized tip with the macro title, so the caller
                                // gets text rather than an empty string.
                                return string.Format((string)Application.Current.Resources["button_macro_tips4"], r.title);
                            }
                        }
                    }
                }
            }

            // 清空多轮宏编码
            Config.SaveParam("pagebutton", "");
            buf = string.Empty;

            offset = 0;
            cur = 0;

            string record;
            byte[] record_byte;

            int intervalTime;

            bool isMacroQR = false;
            bool interchange = Config.Configs.Param.interchange.ToObject<bool>();
            // A title is a language key or the text shown, as RefreshButtonTitle reads it.
            string leftTitle = ML9Driver.Universal.LanguageString(Config.Configs.Param.left.title.ToString()) ?? Config.Configs.Param.left.title.ToString();
            string rightTitle = ML9Driver.Universal.LanguageString(Config.Configs.Param.right.title.ToString()) ?? Config.Configs.Param.right.title.ToString();

            // The swap record and the two left/right records are only written when both titles
            // agree with the swap setting; a mixed state adds nothing and leaves isMacroQR false.
            if (interchange)
            {
                bool isLeftSwapped;
                bool isRightSwapped;
                if (leftTitle == ML9Driver.Universal.LanguageString("button_right"))
                {
                    isLeftSwapped = true;
                }
                else
                {
                    isLeftSwapped = false;
                }

                if (rightTitle == ML9Driver.Universal.LanguageString("button_left"))
                {
                    isRightSwapped = true;
                }
                else
                {
                    isRightSwapped = false;
                }

                if (isLeftSwapped && isRightSwapped)
                {
                    // Three records were added: the swap record (payload 01 here) and one disabled
                    // "ffffff0000" entry each for key indexes 01 and 02.
                    offset = (ushort)(offset + 3 * 1);
                    buf += "460301";
                    buf += "480801ffffff0000";
                    buf += "480802ffffff0000";
                    isMacroQR = true;
                }
            }
            else if (leftTitle == ML9Driver.Universal.LanguageString("button_left") && rightTitle == ML9Driver.Universal.LanguageString("button_right"))
            {
                // Same three records as the swapped case, but the swap payload is 00.
                offset = (ushort)(offset + 3 * 1);
                buf += "460300";
                buf += "480801ffffff0000";
                buf += "480802ffffff0000";
                isMacroQR = true;
            }

            // The key index sent to the device is i + 1, so the order of keys decides which
            // physical button each entry addresses.
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i] == "")
                {
                    continue;
                }

                result = Config.Configs.Param[keys[i]].code;

                // Codes starting with "10" are macro bindings and are never packed into buf.
                if (result.StartsWith("10"))
                {
                    Init_MouseMacro();

                    foreach (var r in mouseMacro)
                    {
                        if (r.title != Config.Configs.Param[keys[i]].title.ToString()) continue;

                        string[] array = r.MacroInfos;
                        StringBuilder macroCode = new StringBuilder();

                        foreach (string mm in r.MacroInfos)
                        {
                            array = mm.Split(' ');
                            // 持续时间居多，暂时没想到更好的区分方式
                            if (array[5].Length == 6)
                            {
                                // The interval has "ms" stripped and becomes four hex digits in
                                // swapped byte order, e.g. 300 gives "012c" and then the record
                                // ends in "2c01".
                                intervalTime = int.Parse(array[1].Replace("ms", ""));
                                string intervalHex = Convert.ToString(intervalTime, 16).PadLeft((4), '0');
                                record = array[5].Trim() + intervalHex.Substring(2, 2) + intervalHex.Substring(0, 2);
                            }
                            else if (array[5] == "")
                            {
                                continue;
                            }
                            else
                            {
                                // Any other code is given as an integer and encoded by
                                // GetMacroCode, with "↓" in the fourth field meaning a press.
                                record = HidMouseList.GetMacroCode(int.Parse(array[5]), array[3] == "↓", int.Parse(array[1].Replace("ms", "")));
                            }

                            macroCode.Append(record);
                        }

                        LogHelper.logInfo(macroCode.ToString().PadLeft(2, '0'));

                        // Slot numbers come from cur in upload order, not from the key index.
                        await SetMacroToDevice((byte)cur, macroCode.ToString());

                        // Builds the binding as "10" + slot + "77", so slot 3 gives "100377"; it
                        // replaces the configured code only if a macro with a matching title was
                        // found.
                        result = "10" + cur.ToString().PadLeft(2, '0') + "77";
                        await Task.Delay(Config.intervalSetDevice);
                        cur++;
                    }

                    switch (keys[i].ToString())
                    {
                        case "left":
                        case "right":
                        case "wheel_click":
                        case "key_4":
                        case "key_5":
                        case "dpi_key":
                            // For these keys, a loop count is appended as four hex digits (5 gives
                            // "0005"), or "0000" if it is empty.
                            string loopCount = Config.Configs.Param[keys[i]].macro_loop_count.ToString();
                            if (loopCount == "")
                            {
                                result += "0000";
                            }
                            else
                            {
                                result += Convert.ToString(int.Parse(loopCount), 16).PadLeft(4, '0');
                            }
                            break;
                    }

                    if (result == "")
                    {
                        continue;
                    }
                    // Pads a bare 3-byte code to the 5-byte record body.
                    if (result.Length == 6)
                    {
                        result += "0000";
                    }

                    record_byte = new byte[result.Length / 2];
                    for (int j = 0; j < result.Length; j += 2)
                    {
                        record_byte[j / 2] = Convert.ToByte(result.Substring(j, 2), 16);
                    }
                    // Each macro binding is its own write, and its result is only logged, never
                    // added to errorKeys.
                    ret = HidMouseList.SetKeymap(deviceId, (byte)(i + 1), (byte)record_byte.Length, record_byte);
                    LogHelper.logInfo(string.Format("宏 - result = key_set: {0}", ret));
                    await Task.Delay(Config.intervalSetDevice);
                    record_byte = null;
                    continue;
                }

                // 无极性连击不需要配置源键
                if (isMacroQR && (keys[i].Equals("left") || keys[i].Equals("right"))) continue;

                offset++;

                // A key left at its default is sent as "ffffff" plus padding.
                if (Config.Configs.Param[keys[i]].code == Config.Configs.Param[keys[i]].default_code)
                {
                    result = "ffffff";
                }
                if (result.Length == 6)
                {
                    result += "0000";
                }

                // Record layout: type 48, length 08, key index, then 5 bytes of code, 8 bytes in
                // all.
                buf = buf + "4808" + (i + 1).ToString("X2") + result;
            }

            //设置按键
            buf = offset.ToString("X2") + (buf.Length / 2).ToString("X2") + buf;
            // buf now starts with the record count and the body length in bytes, e.g. two records
            // of 8 bytes give "0210".
            LogHelper.logInfo("key - code: " + buf);
            String str = buf;

            byte[] record_byte2 = new byte[str.Length / 2];

            for (
            int j = 0;
            j < str.Length;
            j += 2
            )
            {
                record_byte2[j / 2] =
                    Convert.ToByte(str.Substring(j, 2), 16);
            }
            // A negative return marks the whole button write as failed.
            ret = HidMouseList.set_vendor_defined(deviceId, (byte)record_byte2.Length, record_byte2);
            if (ret < 0)
            {
                errorKeys.Add("按键");
            }
            LogHelper.logInfo(string.Format("result = key_set: {0}", ret));

            // Empty when the write succeeded, so callers can test for an empty result.
            result = string.Join(",", errorKeys);



            return result;
        }
    }
}
