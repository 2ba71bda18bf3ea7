/*
 * Fills six button title labels on the page with each button's configured title, using the
 * language lookup's result when it has one and the raw configured title text otherwise.
 */
using System.Windows.Controls;

namespace TorroBex
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private void RefreshButtonTitle()
        {
            // Dispatcher.Invoke runs the body synchronously on the page's UI thread, so callers on
            // other threads can still update the labels.
            this.Dispatcher.Invoke(() =>
            {
                // A null lookup result falls back to the configured title itself, so a title
                // missing from the language table shows unchanged.
                string kName = (string)ML9Driver.Universal.LanguageString(Common.Config.Configs.Param.left.title.ToString()) ?? (string)Common.Config.Configs.Param.left.title.ToString();

                btn_left_title.Text = kName;

                kName = (string)ML9Driver.Universal.LanguageString(Common.Config.Configs.Param.right.title.ToString()) ?? (string)Common.Config.Configs.Param.right.title.ToString();

                btn_right_title.Text = kName;

                kName = (string)ML9Driver.Universal.LanguageString(Common.Config.Configs.Param.wheel_click.title.ToString()) ?? (string)Common.Config.Configs.Param.wheel_click.title.ToString();

                btn_wheel_click_title.Text = kName;

                kName = (string)ML9Driver.Universal.LanguageString(Common.Config.Configs.Param.dpi_key.title.ToString()) ?? (string)Common.Config.Configs.Param.dpi_key.title.ToString();

                btn_dpi_key_title.Text = kName;

                // The side keys follow the same lookup-or-fallback rule.
                kName = (string)ML9Driver.Universal.LanguageString(Common.Config.Configs.Param.key_5.title.ToString()) ?? (string)Common.Config.Configs.Param.key_5.title.ToString();

                btn_key_5_title.Text = kName;

                kName = (string)ML9Driver.Universal.LanguageString(Common.Config.Configs.Param.key_4.title.ToString()) ?? (string)Common.Config.Configs.Param.key_4.title.ToString();

                btn_key_4_title.Text = kName;
            });
        }
    }
}
