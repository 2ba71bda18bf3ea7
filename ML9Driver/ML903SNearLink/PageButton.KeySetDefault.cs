/*
 * Restores one mouse button's binding to its default. The button is chosen by the Tag of the
 * currently selected button, button_select. The matching entry in Config.Configs.Param gets its
 * title set back to its default_title, its code set to "ffffff", and its macro, message and preset
 * fields cleared. KeySet is then called with the resulting caption and the same reset values.
 */
using ML903SNearLink.Common;
using System.Windows.Controls;

namespace ML903SNearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton
    {
        /// <summary>
        /// Does nothing when no button is selected or the selected button has no Tag. Otherwise the
        /// Tag string picks the config entry to reset.
        /// </summary>
        private void KeySet_Default()
        {
            if (button_select.Tag is null) return;
            string tag = button_select.Tag.ToString();
            // Starts with the caption already shown on the button. For a tag that no case matches,
            // this caption is what gets passed to KeySet.
            string text = ((TextBlock)button_select.Content).Text;

            // Maps tags to config entries: "1" is left, "2" is right, "3" is wheel_click, "6" is
            // key_5, "7" is key_4 and "8" is dpi_key. Each case writes the same set of fields.
            switch (tag)
            {
            case "1":
                {
                    // The caption handed to KeySet and the stored title both come from
                    // default_title. This keeps the display and the config in agreement.
                    text = Config.Configs.Param.left.default_title;
                    Config.Configs.Param.left.title = Config.Configs.Param.left.default_title;

                    // Gives code the same "ffffff" value that is later passed to KeySet. The five
                    // blank strings that follow clear any macro, message and preset settings
                    // attached to this button.
                    Config.Configs.Param.left.code = "ffffff";
                    Config.Configs.Param.left.macro_id = "";
                    Config.Configs.Param.left.message = "";
                    Config.Configs.Param.left.macro_loop_count = "";
                    Config.Configs.Param.left.preset_id = "";
                    Config.Configs.Param.left.preset_txt = "";
                }
                break;
            case "2":
                {
                    text = Config.Configs.Param.right.default_title;
                    Config.Configs.Param.right.title = Config.Configs.Param.right.default_title;

                    Config.Configs.Param.right.code = "ffffff";
                    Config.Configs.Param.right.macro_id = "";
                    Config.Configs.Param.right.macro_loop_count = "";
                    Config.Configs.Param.right.message = "";
                    Config.Configs.Param.right.preset_id = "";
                    Config.Configs.Param.right.preset_txt = "";
                }
                break;
            case "3":
                {
                    text = Config.Configs.Param.wheel_click.default_title;
                    Config.Configs.Param.wheel_click.title = Config.Configs.Param.wheel_click.default_title;

                    Config.Configs.Param.wheel_click.code = "ffffff";
                    Config.Configs.Param.wheel_click.macro_id = "";
                    Config.Configs.Param.wheel_click.macro_loop_count = "";
                    Config.Configs.Param.wheel_click.message = "";
                    Config.Configs.Param.wheel_click.preset_id = "";
                    Config.Configs.Param.wheel_click.preset_txt = "";
                }
                break;
            case "6":
                {
                    text = Config.Configs.Param.key_5.default_title;
                    Config.Configs.Param.key_5.title = Config.Configs.Param.key_5.default_title;

                    Config.Configs.Param.key_5.code = "ffffff";
                    Config.Configs.Param.key_5.macro_id = "";
                    Config.Configs.Param.key_5.macro_loop_count = "";
                    Config.Configs.Param.key_5.message = "";
                    Config.Configs.Param.key_5.preset_id = "";
                    Config.Configs.Param.key_5.preset_txt = "";
                }
                break;
            case "7":
                {
                    text = Config.Configs.Param.key_4.default_title;
                    Config.Configs.Param.key_4.title = Config.Configs.Param.key_4.default_title;

                    Config.Configs.Param.key_4.code = "ffffff";
                    Config.Configs.Param.key_4.macro_id = "";
                    Config.Configs.Param.key_4.macro_loop_count = "";
                    Config.Configs.Param.key_4.message = "";
                    Config.Configs.Param.key_4.preset_id = "";
                    Config.Configs.Param.key_4.preset_txt = "";
                }
                break;
            case "8":
                {
                    text = Config.Configs.Param.dpi_key.default_title;
                    Config.Configs.Param.dpi_key.title = Config.Configs.Param.dpi_key.default_title;
                    Config.Configs.Param.dpi_key.code = "ffffff";
                    Config.Configs.Param.dpi_key.macro_id = "";
                    Config.Configs.Param.dpi_key.macro_loop_count = "";
                    Config.Configs.Param.dpi_key.message = "";
                    Config.Configs.Param.dpi_key.preset_id = "";
                    Config.Configs.Param.dpi_key.preset_txt = "";
                }
                break;

            // Any other tag, including "4" and "5", changes no config entry. Execution still falls
            // through to the KeySet call below.
            default:
                break;
            }

            // Runs for every non-null tag, whether or not a case matched. It passes the caption
            // chosen above, "ffffff", and five empty strings.
            KeySet(text, "ffffff", "", "", "", "", "");
        }
    }
}
