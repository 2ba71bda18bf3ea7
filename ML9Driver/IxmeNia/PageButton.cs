/*
 * Fills the six button caption text blocks on this page with the configured button titles,
 * translated when a lookup result exists.
 */
using System.Windows;
using System.Windows.Controls;
using IxmeNia.Common;
using ML9Driver;

namespace IxmeNia
{
    /// <summary>
    /// 使用页面
    /// </summary>
    public partial class PageButton : Page
    {
        private void RefreshButtonTitle()
        {
            // Dispatcher.Invoke runs the updates synchronously on the page's UI thread, so callers
            // on other threads can use this and wait until the texts are set.
            this.Dispatcher.Invoke(() =>
            {
                // If the language lookup returns null, the raw title text is shown instead; each
                // button below follows this pattern.
                btn_left_title.Text = Universal.LanguageString(Config.Configs.Param.left.title.ToString()) ?? Config.Configs.Param.left.title.ToString();
                btn_right_title.Text = Universal.LanguageString(Config.Configs.Param.right.title.ToString()) ?? Config.Configs.Param.right.title.ToString();
                btn_wheel_click_title.Text = Universal.LanguageString(Config.Configs.Param.wheel_click.title.ToString()) ?? Config.Configs.Param.wheel_click.title.ToString();
                btn_dpi_key_title.Text = Universal.LanguageString(Config.Configs.Param.dpi_key.title.ToString()) ?? Config.Configs.Param.dpi_key.title.ToString();
                btn_key_5_title.Text = Universal.LanguageString(Config.Configs.Param.key_5.title.ToString()) ?? Config.Configs.Param.key_5.title.ToString();
                btn_key_4_title.Text = Universal.LanguageString(Config.Configs.Param.key_4.title.ToString()) ?? Config.Configs.Param.key_4.title.ToString();
            });
        }
    }
}
