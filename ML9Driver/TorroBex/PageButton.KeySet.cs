/*
 * Records a key assignment for the mouse button currently selected on the page. The button is
 * identified by the string in button_select.Tag. The incoming code is matched against
 * Common.JsonData.predefinedKeys to find the key name used as the title. The title, code, macro,
 * message and preset values are then written into the matching slot of the shared
 * Common.Config.Configs.Param object, and RefreshButtonTitle is called afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using TorroBex.Common;
using ML9Driver;
using static TorroBex.Common.RegDriver;
using System;


namespace TorroBex
{
    public partial class PageButton : Page
    {
        /// <summary>
        /// The optional parameters default to empty strings, so a call with only name and code
        /// clears the macro, loop count, message and preset fields of the target slot.
        /// </summary>
        private void KeySet(string name, string code, string macroId = "",
                                  string msg = "", string presetid = "",
                                  string presettxt = "", string macroloopcount = "")
        {
            if (button_select.Tag == null) return;

            // Entries whose name contains button_open_url are dropped unless
            // isKeyNameEqualsOpenUrl is set elsewhere in this partial class.
            if (name.Contains("button_open_url") && !isKeyNameEqualsOpenUrl)
            {
                return;
            }
            string cf = button_select.Tag.ToString(); LogHelper.logInfo("KeySet: " + cf + " == " + code);




            string key;

            // The key falls back to name when no predefined entry matches. The loop does not
            // break, so if several entries share the code, the last match wins.
            key = name;
            foreach (PredefinedKey p in Common.JsonData.predefinedKeys)
            {
                Console.WriteLine(p.code);
                if (p.code == code)
                {
                    key = p.key;
                }
            }
            // The localized text falls back to the raw name when LanguageString returns null.
            string str = key.LanguageString();
            if (str == null)
            {
                str = name;
            }


            // A null code ends the method here, after the lookup, so nothing is stored. The string
            // comparison in the loop accepts null without failing.
            if (code == null) return;
            if (code.StartsWith("06"))
            {
                // For codes starting with 06, the first three characters are kept and everything
                // after them is replaced by the button's Tag plus "00". For example, "06512" with
                // Tag "2" becomes "065200". A code shorter than three characters makes Substring
                // throw.
                code = code.Substring(0, 3) + cf + "00";
            }
            // Tag "1" maps to left, "2" to right, "3" to wheel_click, "6" to key_5, "7" to key_4
            // and "8" to dpi_key. Any other Tag matches no case and stores nothing.
            switch (cf)
            {
                case "1":
                    // The title holds the predefined key name or the raw name, not the localized
                    // text.
                    Common.Config.Configs.Param.left.title = key;
                    Common.Config.Configs.Param.left.code = code;
                    Common.Config.Configs.Param.left.macro_id = macroId;
                    Common.Config.Configs.Param.left.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.left.message = msg;
                    Common.Config.Configs.Param.left.preset_id = presetid;
                    Common.Config.Configs.Param.left.preset_txt = presettxt;
                    break;

                case "2":
                    Common.Config.Configs.Param.right.title = key;
                    Common.Config.Configs.Param.right.code = code;
                    Common.Config.Configs.Param.right.macro_id = macroId;
                    Common.Config.Configs.Param.right.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.right.message = msg;
                    Common.Config.Configs.Param.right.preset_id = presetid;
                    Common.Config.Configs.Param.right.preset_txt = presettxt;
                    break;

                case "3":
                    Common.Config.Configs.Param.wheel_click.title = key;
                    Common.Config.Configs.Param.wheel_click.code = code;
                    Common.Config.Configs.Param.wheel_click.macro_id = macroId;
                    Common.Config.Configs.Param.wheel_click.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.wheel_click.message = msg;
                    Common.Config.Configs.Param.wheel_click.preset_id = presetid;
                    Common.Config.Configs.Param.wheel_click.preset_txt = presettxt;
                    break;

                case "6":
                    Common.Config.Configs.Param.key_5.title = key;
                    Common.Config.Configs.Param.key_5.code = code;
                    Common.Config.Configs.Param.key_5.macro_id = macroId;
                    Common.Config.Configs.Param.key_5.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.key_5.message = msg;
                    Common.Config.Configs.Param.key_5.preset_id = presetid;
                    Common.Config.Configs.Param.key_5.preset_txt = presettxt;
                    break;

                case "7":
                    Common.Config.Configs.Param.key_4.title = key;
                    Common.Config.Configs.Param.key_4.code = code;
                    Common.Config.Configs.Param.key_4.macro_id = macroId;
                    Common.Config.Configs.Param.key_4.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.key_4.message = msg;
                    Common.Config.Configs.Param.key_4.preset_id = presetid;
                    Common.Config.Configs.Param.key_4.preset_txt = presettxt;
                    break;

                case "8":
                    Common.Config.Configs.Param.dpi_key.title = key;
                    Common.Config.Configs.Param.dpi_key.code = code;
                    Common.Config.Configs.Param.dpi_key.macro_id = macroId;
                    Common.Config.Configs.Param.dpi_key.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.dpi_key.message = msg;
                    Common.Config.Configs.Param.dpi_key.preset_id = presetid;
                    Common.Config.Configs.Param.dpi_key.preset_txt = presettxt;
                    break;
            }
            // This runs even when the Tag matched no case, so the titles are redrawn from the
            // stored configuration either way.
            RefreshButtonTitle();
        }

    }
}
