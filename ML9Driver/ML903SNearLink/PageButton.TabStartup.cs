/*
 * Handles the button page's startup tab: it resets the command and URL controls to unchecked,
 * disabled and empty, passes label clicks to the jump callback, and writes a checkbox state into
 * the shared config before refreshing the button titles.
 */
using ML903SNearLink.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;

namespace ML903SNearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {

        // Reset the startup options: command/exe selection and url
        private void InitTabStartup()
        {
            // command radio & exe selection
            radio_cmd.IsChecked = false;
            text_exe.IsEnabled = false;
            button_exe.IsEnabled = false;
            text_exe.Text = "";
            // url radio & url text
            radio_url.IsChecked = false;
            text_url.IsEnabled = false;
            txtInit = true;
            text_url.Text = "";
        }

        private void Label_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Label target = (Label)sender;
            // The Tag is compared as text, so a Tag of "1" passes true as the second argument and
            // any other Tag passes false.
            if (target.Tag.ToString() == "1")
            {
                jump_action?.Invoke(true, true);
            }
            else
            {
                jump_action?.Invoke(true, false);
            }
        }

        private void CheckBoxChange_Click(object sender, RoutedEventArgs e)
        {
            CheckBox check = (CheckBox)sender;
            // The shared config is updated first, so interchange() and RefreshButtonTitle() run
            // after the new value is stored.
            ML903SNearLink.Common.Config.Configs.Param.interchange = check.IsChecked.Value;
            interchange();
            // 根据当前前缀重新计算按钮标题
            RefreshButtonTitle();
        }
    }
}
