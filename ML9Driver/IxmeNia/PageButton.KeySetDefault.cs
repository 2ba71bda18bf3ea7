/*
 * Restores the button currently held in button_select to its default binding. It does this by
 * rewriting one entry under Config.Configs.Param and then passing the same values to KeySet. The
 * entry is chosen from the button's Tag. Its title goes back to default_title, code becomes
 * "ffffff", and its macro, message and preset fields are emptied.
 */
using IxmeNia.Common;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace IxmeNia
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// Reads button_select, so a button must already be selected. Its Content must be a
        /// TextBlock, or the cast below throws InvalidCastException.
        /// </summary>
        private void KeySet_Default()
        {

            // With no Tag, nothing is reset and KeySet is not called.
            if (button_select.Tag != null)
            {
                string tag = button_select.Tag.ToString();
                // The label currently shown on the button is the fallback title. It is kept when
                // the tag matches no case below, so such a button still goes through KeySet with
                // its current label.
                string str = ((TextBlock)button_select.Content).Text;
                // Tags map to config entries: 1 is left, 2 is right, 3 is wheel_click, 6 is key_5,
                // 7 is key_4 and 8 is dpi_key. Tags 6 and 7 map to keys numbered in the opposite
                // order. Any other tag, 4 for example, skips the switch and changes no config
                // entry.
                switch (tag)
                {
                    case "1":
                        // The label comes from default_title, and the next line writes the same
                        // value into title, so the on-screen text and the stored title match after
                        // the reset.
                        str = (string)Config.Configs.Param.left.default_title;
                        Config.Configs.Param.left.title = Config.Configs.Param.left.default_title;
                        // "ffffff" is also the code passed to KeySet at the end. If it is changed
                        // here, change it in every case and in that call so they stay in step.
                        Config.Configs.Param.left.code = "ffffff";
                        Config.Configs.Param.left.macro_id = "";
                        Config.Configs.Param.left.message = "";
                        Config.Configs.Param.left.macro_loop_count = "";
                        Config.Configs.Param.left.preset_id = "";
                        Config.Configs.Param.left.preset_txt = "";
                        break;
                    case "2":
                        str = (string)Config.Configs.Param.right.default_title;
                        Config.Configs.Param.right.title = Config.Configs.Param.right.default_title;
                        Config.Configs.Param.right.code = "ffffff";
                        Config.Configs.Param.right.macro_id = "";
                        Config.Configs.Param.right.macro_loop_count = "";
                        Config.Configs.Param.right.message = "";
                        Config.Configs.Param.right.preset_id = "";
                        Config.Configs.Param.right.preset_txt = "";
                        break;
                    case "3":
                        str = (string)Config.Configs.Param.wheel_click.default_title;
                        Config.Configs.Param.wheel_click.title = Config.Configs.Param.wheel_click.default_title;
                        Config.Configs.Param.wheel_click.code = "ffffff";
                        Config.Configs.Param.wheel_click.macro_id = "";
                        Config.Configs.Param.wheel_click.macro_loop_count = "";
                        Config.Configs.Param.wheel_click.message = "";
                        Config.Configs.Param.wheel_click.preset_id = "";
                        Config.Configs.Param.wheel_click.preset_txt = "";
                        break;
                    case "6":
                        str = (string)Config.Configs.Param.key_5.default_title;
                        Config.Configs.Param.key_5.title = Config.Configs.Param.key_5.default_title;
                        Config.Configs.Param.key_5.code = "ffffff";
                        Config.Configs.Param.key_5.macro_id = "";
                        Config.Configs.Param.key_5.macro_loop_count = "";
                        Config.Configs.Param.key_5.message = "";
                        Config.Configs.Param.key_5.preset_id = "";
                        Config.Configs.Param.key_5.preset_txt = "";
                        break;
                    case "7":
                        str = (string)Config.Configs.Param.key_4.default_title;
                        Config.Configs.Param.key_4.title = Config.Configs.Param.key_4.default_title;
                        Config.Configs.Param.key_4.code = "ffffff";
                        Config.Configs.Param.key_4.macro_id = "";
                        Config.Configs.Param.key_4.macro_loop_count = "";
                        Config.Configs.Param.key_4.message = "";
                        Config.Configs.Param.key_4.preset_id = "";
                        Config.Configs.Param.key_4.preset_txt = "";
                        break;
                    case "8":
                        str = (string)Config.Configs.Param.dpi_key.default_title;
                        Config.Configs.Param.dpi_key.title = Config.Configs.Param.dpi_key.default_title;
                        Config.Configs.Param.dpi_key.code = "ffffff";
                        Config.Configs.Param.dpi_key.macro_id = "";
                        Config.Configs.Param.dpi_key.macro_loop_count = "";
                        Config.Configs.Param.dpi_key.message = "";
                        Config.Configs.Param.dpi_key.preset_id = "";
                        Config.Configs.Param.dpi_key.preset_txt = "";
                        break;
                }
                // Runs after the switch for every tagged button, matched or not. It uses the
                // literal reset values rather than reading them back from the config entry.
                KeySet(str, "ffffff", "", "", "", "", "");
            }
        }
    }
}
