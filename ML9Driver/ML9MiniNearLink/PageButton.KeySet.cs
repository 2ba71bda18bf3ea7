/*
 * Assigns a chosen action (display name, code string and optional macro, message and preset data)
 * to whichever button is currently selected on the page. It writes the values into that button's
 * slot in the shared Config.Configs.Param object and then calls RefreshButtonTitle so the page
 * shows the new title.
 */
using HandyControl.Controls;
using ML9Driver;
using ML9MiniNearLink.Common;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using ListView = System.Windows.Controls.ListView;
using MessageBox = HandyControl.Controls.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
namespace ML9MiniNearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// KeySet 组合按键名， 组合按键
        /// </summary>
        /// <param name="name">组合按键名</param>
        /// <param name="code">组合按键</param>
        private void KeySet(string name, string code, string macroId = "", string msg = "", string presetid = "", string presettxt = "", string macroloopcount = "")
        {
            // With no selected button there is no slot to write to, so the call does nothing.
            if (button_select.Tag == null) return;
            // A name containing the localized "button_open_url" text is only stored when
            // isKeyNameEqualsOpenUrl is true; otherwise the method returns before logging or
            // changing anything.
            if (name.Contains(Universal.LanguageString("button_open_url")))
            {
                if (!isKeyNameEqualsOpenUrl) return;
            }

            string buttonTag = button_select.Tag.ToString();
            LogHelper.logInfo("KeySet: " + buttonTag + " == " + code);
            // The log line above runs even when code is null, but a null code stops the method
            // before any slot is touched.
            if (code == null) return;

            if (code.StartsWith("06"))
            {
                // For codes starting with "06", only the first three characters are kept, followed
                // by the button tag and "00". For example, with code "06A99" and tag "6", the
                // stored code becomes "06A600".
                code = code.Substring(0, 3) + buttonTag + "00";
            }

            // Only tags "1", "2", "3", "6", "7" and "8" map to a slot. Any other tag matches no
            // case, so nothing is written, although the title refresh below still runs.
            switch (buttonTag)
            {
                case "1":
                    // Every field of the slot is overwritten, including the optional ones. A call
                    // that leaves macroId, msg or the preset arguments at their default empty
                    // string clears whatever that slot held before.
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
            // This runs after the switch whether or not a slot was written.
            RefreshButtonTitle();
        }

    }
}
