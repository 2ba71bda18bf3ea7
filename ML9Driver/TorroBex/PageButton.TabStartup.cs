/*
 * Resets the startup tab's command and URL options to unchecked, disabled and empty, forwards
 * clicks on labels to jump_action, and stores the interchange checkbox state in the shared
 * configuration before calling interchange() and refreshing button titles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xaml;
using HandyControl.Controls;
using TorroBex.Common;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using Image = System.Windows.Controls.Image;
using Label = System.Windows.Controls.Label;
using Page = System.Windows.Controls.Page;
using RadioButton = System.Windows.Controls.RadioButton;
using TextBox = HandyControl.Controls.TextBox;

namespace TorroBex
{
    public partial class PageButton : Page
    {
        #region 初始化
        /// <summary>
        /// Both options start cleared, with their text boxes and the browse button disabled.
        /// </summary>
        private void InitTabStartup()
        {
            radio_cmd.IsChecked = false;
            text_exe.IsEnabled = false;
            button_exe.IsEnabled = false;
            text_exe.Text = "";
            radio_url.IsChecked = false;
            text_url.IsEnabled = false;
            txtInit = true;
            text_url.Text = "";
        }
        private void Label_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Label label = (Label)sender;
            // A label tagged "1" invokes jump_action with (true, true); any other tag gives (true,
            // false).
            if (label.Tag.ToString() == "1")
            {
                jump_action?.Invoke(true, true);
            }
            else
            {
                jump_action?.Invoke(true, false);
            }
        }
        #endregion
        private void CheckBoxChange_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            // The setting is saved first, then interchange() and RefreshButtonTitle() run.
            Config.Configs.Param.interchange = checkBox.IsChecked.Value;
            interchange();
            RefreshButtonTitle();
        }
    }
}
