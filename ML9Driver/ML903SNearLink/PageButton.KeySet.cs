/*
 * Assigns a chosen function to the mouse button currently selected on the page by storing its
 * title, code, macro, message and preset values in the shared Config.Configs.Param slot. The slot
 * is picked from the selected control's Tag, and the button titles are refreshed afterwards so the
 * page shows the new assignment.
 */
using HandyControl.Controls;
using ML903SNearLink.Common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.IO;
using ML903SNearLink;
using System.Windows.Shapes;
using Path = System.IO.Path;
namespace ML903SNearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {

        #region 按键赋值
        /// <summary>
        /// Optional arguments default to empty strings, so a plain key assignment overwrites and
        /// clears any macro, message or preset left from an earlier assignment to the same button.
        /// </summary>
        private void KeySet(string name, string code, string macroId = "", string msg = "", string presetid = "", string presettxt = "", string macroloopcount = "")
        {
            // With no button selected there is no slot to write, so nothing is stored or
            // refreshed.
            if (button_select.Tag == null) return;

            // A name containing the localized open-URL label is stored only while
            // isKeyNameEqualsOpenUrl is true; otherwise the call returns without changing
            // anything.
            if (name.Contains(ML9Driver.Universal.LanguageString("button_open_url")) && !isKeyNameEqualsOpenUrl) return;

            var select_index = button_select.Tag.ToString();
            // The log is written before the null check, so a call with a null code is still logged
            // but stores nothing.
            ML9Driver.LogHelper.logInfo("KeySet: " + select_index + " == " + code);
            if (code == null) return;
            // Codes starting with "06" get the selected button's index built in: the first three
            // characters are kept and followed by the Tag and "00", e.g. code "06A12" with Tag "7"
            // becomes "06A700". Such a code needs at least three characters.
            if (code.StartsWith("06"))
                code = code.Substring(0, 3) + select_index + "00";

            // Only Tags "1", "2", "3", "6", "7" and "8" map to a slot; any other Tag stores
            // nothing but still reaches the title refresh below.
            switch (select_index)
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
            // Runs after the config is written so the titles shown are read from the updated
            // values.
            RefreshButtonTitle();
        }
        #endregion
    }
}
