/*
 * Sets up the startup tab by clearing, unchecking and disabling the command and URL inputs, sends
 * label clicks to jump_action with a flag taken from the label's Tag, and stores the interchange
 * checkbox state in the shared config before calling interchange and refreshing the button titles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using Microsoft.Win32;
using ML903NearLink.Common;
using MsgBox = System.Windows.MessageBox;

namespace ML903NearLink;

/// <summary>
/// PageButton.xaml 的交互逻辑
/// </summary>
public partial class PageButton : Page
{
        private void InitTabStartup() {
        radio_cmd.IsChecked = false;
        text_exe.IsEnabled = false;
        button_exe.IsEnabled = false;
        text_exe.Text = "";

        radio_url.IsChecked = false;
        text_url.IsEnabled = false;
        txtInit = true;
        text_url.Text = "";
    }
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
    {
        Label temp = (Label)sender;
        // A Tag of "1" passes true as the second argument; any other Tag passes false.
        if (temp.Tag.ToString() == "1")
        {
            jump_action?.Invoke(true, true);
        }
        else
        {
            jump_action?.Invoke(true, false);
        }
    }
    
        private void CheckBoxChange_Click(object sender, RoutedEventArgs e) {
        CheckBox checkBox = (CheckBox) sender;
        // The new state is stored in Config before interchange() and RefreshButtonTitle() are
        // called.
        Config.Configs.Param.interchange = (bool) checkBox.IsChecked;
        interchange();
        RefreshButtonTitle();
    }
}
