/*
 * Restores the mouse button selected on the page to its default binding. The key code held in the
 * selected button's Tag picks one entry of the shared Configs.Param settings. That entry gets its
 * default title back, the code "ffffff", and empty macro, message and preset fields. KeySet is
 * then called with the resulting title and the same code string, so the shared settings are
 * already rewritten when that call runs.
 */
using ML9MiniNearLink.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace ML9MiniNearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        
        /// <summary>
        /// Expects button_select to hold the button being edited, with a TextBlock as its Content;
        /// the cast below throws if the Content is anything else.
        /// </summary>
        private void KeySet_Default()
        {
            // Without a Tag there is no key code to map, so nothing is reset and KeySet is never
            // reached.
            if (button_select.Tag == null)
            {
                return;
            }
            // The Tag is compared as a string, so it must format exactly as "1", "2", "3", "6",
            // "7" or "8" to match a case.
            var key_code = button_select.Tag.ToString();
            // This is the starting title. If the Tag matches no case below, this current text is
            // passed unchanged to KeySet and no settings entry is modified.
            var title_name = ((TextBlock)button_select.Content).Text;
            // Tags map to entries as "1" left, "2" right, "3" wheel_click, "6" key_5, "7" key_4
            // and "8" dpi_key.
            switch (key_code)
            {
                //鼠标左键
                case "1":
                    // Every case follows the same pattern. The local title and the stored title
                    // both take default_title, so the value handed to KeySet and the saved
                    // settings agree. Then the code and all macro, message and preset fields are
                    // overwritten. For example, Tag "2" leaves right.title equal to
                    // right.default_title, right.code equal to "ffffff", and right.macro_id empty.
                    title_name = ML9MiniNearLink.Common.Config.Configs.Param.left.default_title;
                    ML9MiniNearLink.Common.Config.Configs.Param.left.title = ML9MiniNearLink.Common.Config.Configs.Param.left.default_title;
                    ML9MiniNearLink.Common.Config.Configs.Param.left.code = "ffffff";
                    ML9MiniNearLink.Common.Config.Configs.Param.left.macro_id = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.left.message = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.left.macro_loop_count = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.left.preset_id = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.left.preset_txt = "";
                    break;
                //鼠标右键
                case "2":
                    title_name = ML9MiniNearLink.Common.Config.Configs.Param.right.default_title;
                    ML9MiniNearLink.Common.Config.Configs.Param.right.title = ML9MiniNearLink.Common.Config.Configs.Param.right.default_title;
                    ML9MiniNearLink.Common.Config.Configs.Param.right.code = "ffffff";
                    ML9MiniNearLink.Common.Config.Configs.Param.right.macro_id = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.right.macro_loop_count = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.right.message = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.right.preset_id = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.right.preset_txt = "";
                    break;
                //鼠标中间滚轮
                case "3":
                    title_name = ML9MiniNearLink.Common.Config.Configs.Param.wheel_click.default_title;
                    ML9MiniNearLink.Common.Config.Configs.Param.wheel_click.title = ML9MiniNearLink.Common.Config.Configs.Param.wheel_click.default_title;
                    ML9MiniNearLink.Common.Config.Configs.Param.wheel_click.code = "ffffff";
                    ML9MiniNearLink.Common.Config.Configs.Param.wheel_click.macro_id = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.wheel_click.macro_loop_count = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.wheel_click.message = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.wheel_click.preset_id = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.wheel_click.preset_txt = "";
                    break;
                //扩展
                case "6":
                    // Tag "6" resets key_5 and not key_4; the next case handles key_4.
                    title_name = ML9MiniNearLink.Common.Config.Configs.Param.key_5.default_title;
                    ML9MiniNearLink.Common.Config.Configs.Param.key_5.title = ML9MiniNearLink.Common.Config.Configs.Param.key_5.default_title;
                    ML9MiniNearLink.Common.Config.Configs.Param.key_5.code = "ffffff";
                    ML9MiniNearLink.Common.Config.Configs.Param.key_5.macro_id = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.key_5.macro_loop_count = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.key_5.message = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.key_5.preset_id = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.key_5.preset_txt = "";
                    break;
                case "7":
                    title_name = ML9MiniNearLink.Common.Config.Configs.Param.key_4.default_title;
                    ML9MiniNearLink.Common.Config.Configs.Param.key_4.title = ML9MiniNearLink.Common.Config.Configs.Param.key_4.default_title;
                    ML9MiniNearLink.Common.Config.Configs.Param.key_4.code = "ffffff";
                    ML9MiniNearLink.Common.Config.Configs.Param.key_4.macro_id = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.key_4.macro_loop_count = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.key_4.message = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.key_4.preset_id = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.key_4.preset_txt = "";
                    break;
                //DPI
                case "8":
                    title_name = ML9MiniNearLink.Common.Config.Configs.Param.dpi_key.default_title;
                    ML9MiniNearLink.Common.Config.Configs.Param.dpi_key.title = ML9MiniNearLink.Common.Config.Configs.Param.dpi_key.default_title;
                    ML9MiniNearLink.Common.Config.Configs.Param.dpi_key.code = "ffffff";
                    ML9MiniNearLink.Common.Config.Configs.Param.dpi_key.macro_id = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.dpi_key.macro_loop_count = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.dpi_key.message = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.dpi_key.preset_id = "";
                    ML9MiniNearLink.Common.Config.Configs.Param.dpi_key.preset_txt = "";
                    break;
            }
            // Passes the code string and five empty strings, the same values just stored in the
            // matching entry, so whatever KeySet applies agrees with the reset settings.
            KeySet(title_name, "ffffff", "", "", "", "", "");
        }
    }
}
