/*
 * Writes a chosen key assignment (title, code, macro, loop count, message and preset) into the
 * configuration entry of the currently selected button, then refreshes the button titles. The
 * selected button's Tag carries its id, which picks the entry that receives the values. It reads
 * page state shared with the rest of the class: the button_select control and the
 * isKeyNameEqualsOpenUrl flag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxmeNia.Common;
using ML9Driver;

namespace IxmeNia
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// Optional arguments default to empty strings, so a caller that omits them overwrites the
        /// stored macro, loop count, message and preset fields of the target entry with empty
        /// values.
        /// </summary>
        private void KeySet(string name, string code, string macroId = "", string msg = "", string presetid = "", string presettxt = "", string macroloopcount = "")
        {
            // Without a selected button there is no target entry, so nothing is logged or changed.
            if (button_select.Tag == null)
            {
                return;
            }
            // Names containing the localized open-URL label are applied only while
            // isKeyNameEqualsOpenUrl is true; otherwise the call returns without touching the
            // configuration.
            if (name.Contains(Universal.LanguageString("button_open_url")))
            {
                if (isKeyNameEqualsOpenUrl == false)
                {
                    return;
                }
            }
            string id = button_select.Tag.ToString();
            LogHelper.logInfo("KeySet: " + id + " == " + code);
            // A null code is rejected only after the log line, so it still appears in the log but
            // leaves the configuration unchanged.
            if (code == null)
            {
                return;
            }
            // Codes starting with "06" keep their first three characters and then take the button
            // id followed by "00". For example, "0612345" with id "2" becomes "061" + "2" + "00" =
            // "061200".
            if (code.StartsWith("06"))
            {
                code = code.Substring(0, 3) + id + "00";
            }
            // Ids 1, 2, 3, 6, 7 and 8 map to left, right, wheel_click, key_5, key_4 and dpi_key.
            // Any other id falls to default and stores nothing.
            switch (id)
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
                default:
                    break;
            }
            // Runs even when the id matched no case, so the titles are redrawn regardless of
            // whether the configuration changed.
            RefreshButtonTitle();
        }
    }
}
