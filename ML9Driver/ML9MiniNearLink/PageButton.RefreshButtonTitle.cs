/*
 * Sets the six button title labels on this page from the configured button titles, passing each
 * title through the language lookup on the UI thread.
 */
using ML9Driver;
using ML9MiniNearLink.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ML9MiniNearLink
{
    public partial class PageButton : Page
    {
        private void RefreshButtonTitle()
        {
            // Invoke runs the updates on the page's UI thread and blocks the caller until they
            // finish, so this method can be called from a background thread without cross-thread
            // errors on the controls.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // If the lookup returns null, the raw configured title text is shown instead.
                btn_left_title.Text = Universal.LanguageString(Config.Configs.Param.left.title.ToString()) ?? Config.Configs.Param.left.title.ToString();
                btn_right_title.Text = Universal.LanguageString(Config.Configs.Param.right.title.ToString()) ?? Config.Configs.Param.right.title.ToString();
                btn_wheel_click_title.Text = Universal.LanguageString(Config.Configs.Param.wheel_click.title.ToString()) ?? Config.Configs.Param.wheel_click.title.ToString();
                btn_dpi_key_title.Text = Universal.LanguageString(Config.Configs.Param.dpi_key.title.ToString()) ?? Config.Configs.Param.dpi_key.title.ToString();
                btn_key_5_title.Text = Universal.LanguageString(Config.Configs.Param.key_5.title.ToString()) ?? Config.Configs.Param.key_5.title.ToString();
                btn_key_4_title.Text = Universal.LanguageString(Config.Configs.Param.key_4.title.ToString()) ?? Config.Configs.Param.key_4.title.ToString();
            }));

        }
    }
}
