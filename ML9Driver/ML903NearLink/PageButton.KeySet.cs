/*
 * Stores a chosen key assignment on the config entry of the button selected in the page, then
 * refreshes the shown button titles. The selected button is identified by the string form of the
 * `button_select` tag, which both picks the config entry and is spliced into codes that begin with
 * "06".
 */
using HandyControl.Controls;
using ML903NearLink.Common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ML903NearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// Optional arguments default to empty strings, so a call with only a name and a code also
        /// clears the macro, loop count, message and preset fields of the chosen entry.
        /// </summary>
        private void KeySet(string name, string code, string macroId = "", string msg = "", string presetid = "", string presettxt = "", string macroloopcount = "")
        {
            // With no button selected, nothing is stored and the titles are not refreshed.
            if (button_select.Tag == null)
                return;

            // A name containing the localized "button_open_url" text is rejected unless
            // `isKeyNameEqualsOpenUrl` is set.
            if (name.Contains(ML9Driver.Universal.LanguageString("button_open_url")) && !isKeyNameEqualsOpenUrl)
                return;

            string button_select_tag = button_select.Tag.ToString();
            // Logging comes before the null check, so a null code is still logged and only then
            // ignored.
            ML9Driver.LogHelper.logInfo("KeySet: " + button_select_tag + " == " + code);

            if (code == null)
                return;

            // Keeps the first three characters, then appends the button tag and "00". For example,
            // a code "06A55" with tag "2" becomes "06A" + "2" + "00" = "06A200". Such a code must
            // be at least three characters long, or Substring throws.
            if (code.StartsWith("06"))
                code = code.Substring(0, 3) + button_select_tag + "00";

            // Tags "1", "2", "3", "6", "7" and "8" map to left, right, wheel_click, key_5, key_4
            // and dpi_key. Note that "6" goes to key_5 and "7" to key_4. Any other tag writes
            // nothing.
            switch (button_select_tag)
            {
                case "1":
                    Config.Configs.Param.left.title = name;
                    Config.Configs.Param.left.code = code;
                    Config.Configs.Param.left.macro_id = macroId;
                    Config.Configs.Param.left.macro_loop_count = macroloopcount;
                    Config.Configs.Param.left.message = msg;
                    Config.Configs.Param.left.preset_id = presetid;
                    Config.Configs.Param.left.preset_txt = presettxt;
                    break;
                case "2":
                    Config.Configs.Param.right.title = name;
                    Config.Configs.Param.right.code = code;
                    Config.Configs.Param.right.macro_id = macroId;
                    Config.Configs.Param.right.macro_loop_count = macroloopcount;
                    Config.Configs.Param.right.message = msg;
                    Config.Configs.Param.right.preset_id = presetid;
                    Config.Configs.Param.right.preset_txt = presettxt;
                    break;
                case "3":
                    Config.Configs.Param.wheel_click.title = name;
                    Config.Configs.Param.wheel_click.code = code;
                    Config.Configs.Param.wheel_click.macro_id = macroId;
                    Config.Configs.Param.wheel_click.macro_loop_count = macroloopcount;
                    Config.Configs.Param.wheel_click.message = msg;
                    Config.Configs.Param.wheel_click.preset_id = presetid;
                    Config.Configs.Param.wheel_click.preset_txt = presettxt;
                    break;
                case "6":
                    Config.Configs.Param.key_5.title = name;
                    Config.Configs.Param.key_5.code = code;
                    Config.Configs.Param.key_5.macro_id = macroId;
                    Config.Configs.Param.key_5.macro_loop_count = macroloopcount;
                    Config.Configs.Param.key_5.message = msg;
                    Config.Configs.Param.key_5.preset_id = presetid;
                    Config.Configs.Param.key_5.preset_txt = presettxt;
                    break;
                case "7":
                    Config.Configs.Param.key_4.title = name;
                    Config.Configs.Param.key_4.code = code;
                    Config.Configs.Param.key_4.macro_id = macroId;
                    Config.Configs.Param.key_4.macro_loop_count = macroloopcount;
                    Config.Configs.Param.key_4.message = msg;
                    Config.Configs.Param.key_4.preset_id = presetid;
                    Config.Configs.Param.key_4.preset_txt = presettxt;
                    break;
                case "8":
                    Config.Configs.Param.dpi_key.title = name;
                    Config.Configs.Param.dpi_key.code = code;
                    Config.Configs.Param.dpi_key.macro_id = macroId;
                    Config.Configs.Param.dpi_key.macro_loop_count = macroloopcount;
                    Config.Configs.Param.dpi_key.message = msg;
                    Config.Configs.Param.dpi_key.preset_id = presetid;
                    Config.Configs.Param.dpi_key.preset_txt = presettxt;
                    break;
            }
            // Runs for every tag that reaches the switch, including tags that matched no case.
            RefreshButtonTitle();
        }
    }
}
