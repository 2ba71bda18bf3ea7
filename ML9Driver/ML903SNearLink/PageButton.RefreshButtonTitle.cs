/*
 * Sets the captions of six button labels on the page from the title values stored for each button
 * in Config.Configs.Param. Each title string is passed through Universal.LanguageString, and the
 * raw title text is used whenever that call returns null.
 */
using HandyControl.Controls;
using ML903SNearLink.Common;
using ML9Driver;
using System.Windows;
using System.Windows.Controls;

namespace ML903SNearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// Can be called from any thread, because the label writes are marshalled onto the page's
        /// dispatcher thread.
        /// </summary>
        private void RefreshButtonTitle()
        {
            // Invoke runs synchronously, so the labels are updated by the time this method
            // returns.
            this.Dispatcher.Invoke(() =>
            {
                string leftTitle = Universal.LanguageString(ML903SNearLink.Common.Config.Configs.Param.left.title.ToString());
                // If the lookup returns null, the stored title itself is displayed, so a missing
                // mapping still leaves readable text on the button.
                if (leftTitle == null) leftTitle = ML903SNearLink.Common.Config.Configs.Param.left.title.ToString();
                btn_left_title.Text = leftTitle;

                string rightTitle = Universal.LanguageString(ML903SNearLink.Common.Config.Configs.Param.right.title.ToString());
                if (rightTitle == null) rightTitle = ML903SNearLink.Common.Config.Configs.Param.right.title.ToString();
                btn_right_title.Text = rightTitle;

                string wheelTitle = Universal.LanguageString(ML903SNearLink.Common.Config.Configs.Param.wheel_click.title.ToString());
                if (wheelTitle == null) wheelTitle = ML903SNearLink.Common.Config.Configs.Param.wheel_click.title.ToString();
                btn_wheel_click_title.Text = wheelTitle;
                
                string dpiKeyTitle = Universal.LanguageString(ML903SNearLink.Common.Config.Configs.Param.dpi_key.title.ToString());
                if (dpiKeyTitle == null) dpiKeyTitle = ML903SNearLink.Common.Config.Configs.Param.dpi_key.title.ToString();
                btn_dpi_key_title.Text = dpiKeyTitle;

                string key5Title = Universal.LanguageString(ML903SNearLink.Common.Config.Configs.Param.key_5.title.ToString());
                if (key5Title == null) key5Title = ML903SNearLink.Common.Config.Configs.Param.key_5.title.ToString();
                btn_key_5_title.Text = key5Title;

                // Each button repeats the same lookup-then-fallback block, so a new button needs
                // its own block here.
                string key4Title = Universal.LanguageString(ML903SNearLink.Common.Config.Configs.Param.key_4.title.ToString());
                if (key4Title == null) key4Title = ML903SNearLink.Common.Config.Configs.Param.key_4.title.ToString();
                btn_key_4_title.Text = key4Title;
            });
        }
    }
}
