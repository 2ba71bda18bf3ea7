/*
 * Startup-tab handlers of the button page: clearing and disabling the command and URL inputs,
 * turning label clicks into jump_action calls, and storing the interchange checkbox state before
 * calling interchange() and RefreshButtonTitle().
 */
using HandyControl.Controls;
using Microsoft.Win32;
using ML9MiniNearLink.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json;
using System.IO.Ports;
using MessageBox = HandyControl.Controls.MessageBox;
using System.Windows.Threading;
using WinForms = System.Windows.Forms;
using Button = System.Windows.Controls.Button;
using Key = System.Windows.Input.Key;
using DrawingPoint = System.Drawing.Point;

namespace ML9MiniNearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {

        /// <summary>
        /// Both radio options end unchecked with their text boxes empty and disabled, and txtInit
        /// is set to true.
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

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Label lab = (Label)sender;

            // The Tag is compared as text: "1" passes true as the second argument, any other value
            // passes false, and a null Tag throws.
            if (lab.Tag.ToString() == "1")
            {
                jump_action?.Invoke(true,true);
            }
            else
            {
                jump_action?.Invoke(true, false);
            }

        }

        private void CheckBoxChange_Click(object sender, RoutedEventArgs e)
        {
            var box = (CheckBox)sender;

            // The cast needs a two-state box, because a null IsChecked throws.
            Config.Configs.Param.interchange= (bool)box.IsChecked;
            interchange();
            RefreshButtonTitle();
        }
    }
}
