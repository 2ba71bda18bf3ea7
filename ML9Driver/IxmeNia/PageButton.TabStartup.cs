/*
 * Handles the startup tab of the button page by clearing and disabling its command and URL inputs,
 * forwarding label clicks to jump_action with a flag taken from the label's Tag, and writing a
 * checkbox value into the shared config before calling interchange and RefreshButtonTitle.
 */
using HandyControl.Controls;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Binding = System.Windows.Data.Binding;
using Button = System.Windows.Controls.Button;
using Clipboard = System.Windows.Clipboard;
using ComboBox = System.Windows.Controls.ComboBox;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using File = System.IO.File;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using ListView = System.Windows.Controls.ListView;
using MessageBox = HandyControl.Controls.MessageBox;
using PingReply = System.Net.NetworkInformation.PingReply;
using TextBox = HandyControl.Controls.TextBox;

namespace IxmeNia
{
    public partial class PageButton : Page
    {
        /// <summary>
        /// Leaves radio_cmd and radio_url unchecked, text_exe, button_exe and text_url disabled,
        /// and both text boxes empty; txtInit is set to true just before text_url is cleared.
        /// </summary>
        private void InitTabStartup()
        {
            this.radio_cmd.IsChecked = false;
            this.text_exe.IsEnabled = false;
            this.button_exe.IsEnabled = false;
            this.text_exe.Text = "";
            radio_url.IsChecked = false;
            text_url.IsEnabled = false;
            txtInit = true;
            text_url.Text = "";
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Label lb= (Label)sender;
            // A Tag of "1" passes true as the second argument and any other Tag passes false,
            // while the first argument is always true; nothing is invoked when jump_action is
            // null.
            if (lb.Tag.ToString() == "1")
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
            CheckBox cbox = (CheckBox)sender;
            // The new checkbox state is stored in the config first, so it is already in place when
            // interchange() and then RefreshButtonTitle() are called.
            Common.Config.Configs.Param.interchange = cbox.IsChecked.Value;
            interchange();
            RefreshButtonTitle();
        }
    }
}
