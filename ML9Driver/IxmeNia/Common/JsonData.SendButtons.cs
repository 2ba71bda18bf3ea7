/*
 * Builds the mouse's button mapping from the saved configuration and writes it to the device
 * identified by deviceId. Macro buttons are checked first, and an empty macro aborts before
 * anything is sent. For each macro button, the matching entry in the shared mouseMacro list
 * (looked up by title) is encoded step by step and uploaded to a numbered slot with
 * SetMacroToDevice, and the button is bound to that slot through its own SetKeymap call. Every
 * other button, plus a combined left/right block, is collected into one hex string and sent in a
 * single set_vendor_defined call. The result is a comma-joined list of failed parts, or the empty
 * string when that call succeeds.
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
        async public static Task<string> SetKey(int deviceId)
        {
            // 先检查宏循环设置
            foreach (string key in keys)
            {
                // Validation pass: the first macro button whose matching macro has no steps
                // returns a formatted message, so no device write and no keymap reset happen.
                string code = Config.Configs.Param[key].code;
                if (code.StartsWith("10"))
                {
                    Init_MouseMacro();
                    foreach (var Mouse_down in mouseMacro)
                    {
                        if (Mouse_down.title == Config.Configs.Param[key].title.ToString())
                        {
                            var MacroInfos = Mouse_down.MacroInfos;
                            if (MacroInfos.Length == 0)
                            {
                                return string.Format((string)Application.Current.Resources["button_macro_tips4"], Mouse_down.title);
                            }
                        }
                    }
                }
            }

            //清空keymap
            Config.SaveParam("pagebutton", "");
            // key_data collects hex text for the single vendor call; usb_code counts the records
            // in it.
            string key_data = "";
            int usb_code = 0;
            // Device macro slot number, advanced once per uploaded macro across all buttons.
            int macro_idx = 0;
            List<string> errIdx = new List<string>();
            byte[] usb_data = new byte[64];
            // Set when the left/right block below is written, so the loop later skips plain left
            // and right entries.
            bool hasDisableRightLeftLimited = false;

            bool interchange = Config.Configs.Param.interchange.ToObject<bool>();
            // A title is a language key or the text shown, as RefreshButtonTitle reads it.
            string leftTitle = ML9Driver.Universal.LanguageString(Config.Configs.Param.left.title.ToString()) ?? Config.Configs.Param.left.title.ToString();
            string rightTitle = ML9Driver.Universal.LanguageString(Config.Configs.Param.right.title.ToString()) ?? Config.Configs.Param.right.title.ToString();
            if (interchange)
            {
                // 交换左右键
                bool hasRight = leftTitle == ML9Driver.Universal.LanguageString("button_right");
                // The swap block is written only when left shows the right-button text and right
                // shows the left-button text; any other assignment falls through to the per-key
                // loop.
                bool hasLeft = rightTitle == ML9Driver.Universal.LanguageString("button_left");
                if (hasRight && hasLeft)
                {
                    // Three is added because three records follow: the 46 record and two 48
                    // records.
                    usb_code += 3;
                    key_data += "460301"; // 左键交换右键
                    key_data += "480801ffffff0000";
                    key_data += "480802ffffff0000";
                    hasDisableRightLeftLimited = true;
                }
            }
            else
            {
                // 普通分配
                var value_left = leftTitle == ML9Driver.Universal.LanguageString("button_left");
                // Without swapping, the block is written only when both buttons keep their own
                // function; its last byte is 00 instead of 01.
                if (value_left
                    && rightTitle == ML9Driver.Universal.LanguageString("button_right"))
                {
                    usb_code += 3;
                    key_data += "460300";
                    key_data += "480801ffffff0000";
                    key_data += "480802ffffff0000";
                    hasDisableRightLeftLimited = true;
                }
            }
            // A key's position in keys decides its device id (i + 1), so the array order must
            // match the device's key numbering.
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i] == "")
                {
                    // 无配置跳过
                    continue;
                }

                String key_code = Config.Configs.Param[keys[i]].code;
                // Macro buttons skip key_data entirely and are written with their own SetKeymap
                // call below.
                if (key_code.StartsWith("10"))
                {
                    Init_MouseMacro();
                    foreach (var Mouse_down in mouseMacro)
                    {
                        if (Mouse_down.title != Config.Configs.Param[keys[i]].title.ToString())
                        {
                            continue;
                        }
                        var MacroInfos = Mouse_down.MacroInfos;
                        StringBuilder stringBuilder = new StringBuilder();
                        foreach (var macro_key in MacroInfos)
                        {
                            string macro_code;
                            // Each macro step is space-separated: field 1 is the delay with an
                            // "ms" suffix, field 3 the direction arrow, field 5 the code.
                            var split = macro_key.Split(' ');
                            if (split[5].Length == 6)
                            {
                                // mouse
                                int ts_value = int.Parse(split[1].Replace("ms", ""));
                                string ts = Convert.ToString(ts_value, 16).PadLeft(4, '0');
                                string code = split[5].Trim();
                                // Delay is four hex digits with the bytes swapped, e.g. "120ms" is
                                // 0x0078, so the code is followed by "7800".
                                macro_code = code + ts.Substring(2, 2) + ts.Substring(0, 2);
                            }
                            else if (split[5] == "")
                            {
                                // ignore mouse
                                continue;
                            }
                            else
                            {
                                // keyboard
                                macro_code = ML9Driver.HidMouseList.GetMacroCode(Int32.Parse(split[5]), (split[3] == "↓"), Int32.Parse(split[1].Replace("ms", "")));
                            }
                            stringBuilder.Append(macro_code);
                        }
                        ML9Driver.LogHelper.logInfo(stringBuilder.ToString().PadLeft(2, '0'));
                        await SetMacroToDevice(macro_idx, stringBuilder.ToString());
                        // Binds the key to the just-uploaded slot, e.g. slot 3 gives "100377"; if
                        // several macros share the title, the last one wins.
                        key_code = "10" + macro_idx.ToString().PadLeft(2, '0') + "77";
                        // The wait is there so consecutive device writes are spaced by
                        // Config.intervalSetDevice.
                        await Task.Delay(Config.intervalSetDevice);
                        macro_idx++;
                    }

                    // Appends the loop count as four hex digits, e.g. "300" gives "012c"; an empty
                    // setting gives "0000". Keys not listed here get no count.
                    switch (keys[i].ToString())
                    {
                        case "left":
                            if (Config.Configs.Param.left.macro_loop_count.ToString() == "")
                            {
                                key_code += "0000";
                            }
                            else
                            {
                                key_code += Convert.ToString(int.Parse(Config.Configs.Param.left.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                            }
                            break;
                        case "right":
                            if (Config.Configs.Param.right.macro_loop_count.ToString() == "")
                            {
                                key_code += "0000";
                            }
                            else
                            {
                                key_code += Convert.ToString(int.Parse(Config.Configs.Param.right.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                            }
                            break;
                        case "wheel_click":
                            if (Config.Configs.Param.wheel_click.macro_loop_count.ToString() == "")
                            {
                                key_code += "0000";
                            }
                            else
                            {
                                key_code += Convert.ToString(int.Parse(Config.Configs.Param.wheel_click.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                            }
                            break;
                        case "key_4":
                            if (Config.Configs.Param.key_4.macro_loop_count.ToString() == "")
                            {
                                key_code += "0000";
                            }
                            else
                            {
                                key_code += Convert.ToString(int.Parse(Config.Configs.Param.key_4.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                            }
                            break;
                        case "key_5":
                            if (Config.Configs.Param.key_5.macro_loop_count.ToString() == "")
                            {
                                key_code += "0000";
                            }
                            else
                            {
                                key_code += Convert.ToString(int.Parse(Config.Configs.Param.key_5.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                            }
                            break;
                        case "dpi_key":
                            if (Config.Configs.Param.dpi_key.macro_loop_count.ToString() == "")
                            {
                                key_code += "0000";
                            }
                            else
                            {
                                key_code += Convert.ToString(int.Parse(Config.Configs.Param.dpi_key.macro_loop_count.ToString()), 16).PadLeft(4, '0');
                            }
                            break;
                    }

                    if (key_code == "")
                    {
                        continue;
                    }
                    // A six-character code is padded to five bytes, matching the width used for
                    // ordinary keys.
                    if (key_code.Length == 6)
                    {
                        key_code += "0000";
                    }
                    byte[] macro_s_data = new byte[key_code.Length / 2];
                    for (int j = 0; j < key_code.Length; j += 2)
                    {
                        // Each hex pair becomes one byte, so key_code must have even length and
                        // hold only hex digits.
                        macro_s_data[j / 2] = Convert.ToByte(key_code.Substring(j, 2), 16);
                    }
                    // Only logged; a failure here is not added to errIdx.
                    int macro_result = HidMouseList.SetKeymap(
                        deviceId,
                        (byte)(i + 1),
                        (byte)macro_s_data.Length,
                        macro_s_data);
                    ML9Driver.LogHelper.logInfo(string.Format("宏 - result = key_set: {0}", macro_result));
                    await Task.Delay(Config.intervalSetDevice);
                    continue;
                }

                // After the left/right block both buttons are already in key_data, so writing them
                // again is avoided.
                if (hasDisableRightLeftLimited && (keys[i].Equals("left") || keys[i].Equals("right")))
                {
                    // 禁止 交换左右键 后 两个都被禁用
                    continue;
                }

                usb_code++;
                // A button still on its default code is written as "ffffff" rather than its own
                // code.
                if (Config.Configs.Param[keys[i]].code == Config.Configs.Param[keys[i]].default_code)
                {
                    key_code = "ffffff";
                }
                if (key_code.Length == 6)
                {
                    key_code += "0000";
                }
                key_data += "4808"; // 系统参数
                // Key id as two hex digits, e.g. index 3 gives "04".
                key_data += (i + 1).ToString("X2");// keymap key id
                key_data += key_code;
            }
            // Prefixes record count and payload byte length. With only the left/right block: 3
            // records, 3 + 8 + 8 = 19 bytes, so "0313".
            key_data = usb_code.ToString("X2") + (key_data.Length / 2).ToString("X2") + key_data;

            ML9Driver.LogHelper.logInfo("key - code: " + key_data);

            // Same hex-to-byte conversion as for macro keys, now over the whole prefixed string.
            byte[] key_s_data = new byte[key_data.Length / 2];
            for (int i = 0; i < key_data.Length; i += 2)
            {
                key_s_data[i / 2] = Convert.ToByte(key_data.Substring(i, 2), 16);
            }
            int result = HidMouseList.set_vendor_defined(
                deviceId,
                (byte)key_s_data.Length,
                key_s_data);
            // Only a negative result from this combined call counts as failure and is reported
            // under the label "按键".
            if (result < 0)
            {
                errIdx.Add("按键");
            }
            ML9Driver.LogHelper.logInfo(string.Format("result = key_set: {0}", result));

            // Empty string means the vendor call succeeded; callers receive either this list or
            // the macro message from the first pass.
            string reslt_error = string.Join(",", errIdx);
            return reslt_error;
        }
    }
}
