/*
 * Resets the button slot selected on this page to its default binding. It reads the selected
 * button's Tag to choose a slot in Config.Configs.Param. It restores that slot's title from
 * default_title, sets its code to "ffffff" and empties its macro, message and preset fields. It
 * then passes the title and the same reset values to KeySet.
 */
using ML903NearLink.Common;
using System.Windows.Controls;

namespace ML903NearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// 键设置界面，设置默认内容
        /// </summary>
        private void KeySet_Default()
        {
            // Without a Tag there is no slot to reset, so nothing changes and KeySet is not
            // called.
            if(button_select.Tag == null) { return; }
            string param1 = button_select.Tag.ToString();
            // The cast expects the button's Content to be a TextBlock; anything else throws
            // InvalidCastException. This caption survives only when the Tag matches no case below.
            string title = ((TextBlock)button_select.Content).Text;

            // Tags such as "4" or "5" match no case, so no config slot changes, but KeySet is
            // still called with the button's current caption.
            switch (param1)
            {
                case "1": // 左键
                    // The default title goes into both the local title and the slot, so KeySet
                    // shows the same text that is stored. For example, Tag "1" puts
                    // left.default_title in both places.
                    title = Config.Configs.Param.left.default_title;
                    Config.Configs.Param.left.title = Config.Configs.Param.left.default_title;
                    Config.Configs.Param.left.code = "ffffff";
                    Config.Configs.Param.left.macro_id = "";
                    Config.Configs.Param.left.message = "";
                    Config.Configs.Param.left.macro_loop_count = "";
                    Config.Configs.Param.left.preset_id = "";
                    Config.Configs.Param.left.preset_txt = "";
                    break;
                case "2": // 右键
                    title = Config.Configs.Param.right.default_title;
                    Config.Configs.Param.right.title = Config.Configs.Param.right.default_title;
                    Config.Configs.Param.right.code = "ffffff";
                    Config.Configs.Param.right.macro_id = "";
                    Config.Configs.Param.right.macro_loop_count = "";
                    Config.Configs.Param.right.message = "";
                    Config.Configs.Param.right.preset_id = "";
                    Config.Configs.Param.right.preset_txt = "";
                    break;
                case "3": // 中键
                    title = Config.Configs.Param.wheel_click.default_title;
                    Config.Configs.Param.wheel_click.title = Config.Configs.Param.wheel_click.default_title;
                    Config.Configs.Param.wheel_click.code = "ffffff";
                    Config.Configs.Param.wheel_click.macro_id = "";
                    Config.Configs.Param.wheel_click.macro_loop_count = "";
                    Config.Configs.Param.wheel_click.message = "";
                    Config.Configs.Param.wheel_click.preset_id = "";
                    Config.Configs.Param.wheel_click.preset_txt = "";
                    break;

                // Tag "6" selects key_5 and Tag "7" selects key_4, so the Tag numbers do not
                // follow the key numbers.
                case "6": // 键5
                    title = Config.Configs.Param.key_5.default_title;
                    Config.Configs.Param.key_5.title = Config.Configs.Param.key_5.default_title;
                    Config.Configs.Param.key_5.code = "ffffff";
                    Config.Configs.Param.key_5.macro_id = "";
                    Config.Configs.Param.key_5.macro_loop_count = "";
                    Config.Configs.Param.key_5.message = "";
                    Config.Configs.Param.key_5.preset_id = "";
                    Config.Configs.Param.key_5.preset_txt = "";
                    break;

                case "7": // 键4
                    title = Config.Configs.Param.key_4.default_title;
                    Config.Configs.Param.key_4.title = Config.Configs.Param.key_4.default_title;
                    Config.Configs.Param.key_4.code = "ffffff";
                    Config.Configs.Param.key_4.macro_id = "";
                    Config.Configs.Param.key_4.macro_loop_count = "";
                    Config.Configs.Param.key_4.message = "";
                    Config.Configs.Param.key_4.preset_id = "";
                    Config.Configs.Param.key_4.preset_txt = "";
                    break;

                case "8": // DPI键
                    title = Config.Configs.Param.dpi_key.default_title;
                    Config.Configs.Param.dpi_key.title = Config.Configs.Param.dpi_key.default_title;
                    Config.Configs.Param.dpi_key.code = "ffffff";
                    Config.Configs.Param.dpi_key.macro_id = "";
                    Config.Configs.Param.dpi_key.macro_loop_count = "";
                    Config.Configs.Param.dpi_key.message = "";
                    Config.Configs.Param.dpi_key.preset_id = "";
                    Config.Configs.Param.dpi_key.preset_txt = "";
                    break;
            }

            // The code and the five empty strings match the values just written to the slot, so
            // KeySet gets the same reset state that is now in the config.
            KeySet(title, "ffffff", "", "", "", "", "");
        }
    }
}
