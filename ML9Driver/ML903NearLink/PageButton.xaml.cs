/*
 * Shows the configured titles of the six mouse buttons (left, right, wheel click, DPI key, key 5
 * and key 4) in their labels, translated into the current language where a translation exists.
 */
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using ML903NearLink.Common;
using ML9Driver;
using Newtonsoft.Json.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace ML903NearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        // 刷新按键标题显示
        private void RefreshButtonTitle()
        {
            // Invoke runs the block on the page's UI thread and waits for it to finish, so the
            // labels can be set even when the caller is on another thread.
            Dispatcher.Invoke(() =>
            {
                // The stored title is used as the lookup key for its translation.
                string text = Universal.LanguageString(Config.Configs.Param.left.title.ToString());
                // A null lookup result falls back to the raw configured title, so the label shows
                // the stored text rather than being left blank.
                if (text == null)
                {
                    text = Config.Configs.Param.left.title.ToString();
                }
                btn_left_title.Text = text;
                // The remaining buttons repeat the same lookup-then-fallback step, and the text
                // variable is reused for each one.
                text = Universal.LanguageString(Config.Configs.Param.right.title.ToString());
                if (text == null)
                {
                    text = Config.Configs.Param.right.title.ToString();
                }
                btn_right_title.Text = text;
                text = Universal.LanguageString(Config.Configs.Param.wheel_click.title.ToString());
                if (text == null)
                {
                    text = Config.Configs.Param.wheel_click.title.ToString();
                }
                btn_wheel_click_title.Text = text;
                text = Universal.LanguageString(Config.Configs.Param.dpi_key.title.ToString());
                if (text == null)
                {
                    text = Config.Configs.Param.dpi_key.title.ToString();
                }
                btn_dpi_key_title.Text = text;
                text = Universal.LanguageString(Config.Configs.Param.key_5.title.ToString());
                if (text == null)
                {
                    text = Config.Configs.Param.key_5.title.ToString();
                }
                btn_key_5_title.Text = text;
                text = Universal.LanguageString(Config.Configs.Param.key_4.title.ToString());
                if (text == null)
                {
                    text = Config.Configs.Param.key_4.title.ToString();
                }
                // Key 4 is the last of the six labels.
                btn_key_4_title.Text = text;
            });
        }
    }
}
