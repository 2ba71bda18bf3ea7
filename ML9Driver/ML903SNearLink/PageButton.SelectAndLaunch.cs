/*
 * Highlights key buttons under the mouse, resets the radio options when the tab control is
 * clicked, and saves launch-program or open-URL settings for a key. The mouse handlers call
 * ChangeButtonSelect, which sets a button's text color and swaps a pair of images picked by the
 * button's Tag; the shared field button_select keeps its highlight when the mouse leaves it.
 * Choosing a radio option, typing a URL and picking a file each call KeySet with a localized name
 * and a code ("061000" for a program, "063000" for a URL) plus the path or address.
 */
using ML9Driver;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using HandyControl.Controls;
using Microsoft.Win32;

namespace ML903SNearLink
{
    public partial class PageButton
    {
        //鼠标移入按键
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Clears the highlight on the button held in button_select first, so it does not stay
            // lit while another button is hovered.
            if (button_select != null) ChangeButtonSelect(button_select, false);
            var button = (System.Windows.Controls.Button)sender;
            // Buttons without a Tag get no highlight; ChangeButtonSelect calls Tag.ToString() and
            // would throw on a null Tag.
            if (button.Tag == null) return;
            ChangeButtonSelect(button);
        }

        //鼠标移出按键
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            var button = (System.Windows.Controls.Button)sender;
            // The button held in button_select keeps its highlight after the mouse leaves it.
            if (button == button_select) return;
            if (button.Tag == null) return;
            ChangeButtonSelect(button, false);
        }

        private void TabControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marks the mouse-up as handled so it does not travel further up the element tree.
            e.Handled = true;
            var item = (System.Windows.Controls.TabItem)Tab_Default.SelectedItem;
            if(button_select != null)
            {
                // With a button selected, the options reset to default with a count of 3 unless
                // the current macro code starts with "10", which keeps the user's settings.
                if (!curMacroCode.StartsWith("10"))
                {
                    radio_default.IsChecked = true;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    text_count.Text = "3";
                }
            }
            // The tab whose Tag is "666" closes the tab view instead of showing content.
            if (item.Tag.ToString() == "666")
            {
                tabviewClose();
            }
        }

        /// <summary>
        /// isSelect true sets blue text (30,156,254) and shows the key's "_s" image, while false
        /// sets light grey text (230,230,230) and shows the plain image. Tags other than 1, 2, 3,
        /// 6, 7 and 8 only change the text color.
        /// </summary>
        private void ChangeButtonSelect(System.Windows.Controls.Button button, bool isSelect = true)
        {
            if (isSelect)
            {
                System.Windows.Media.Color color = System.Windows.Media.Color.FromRgb(30, 156, 254);
                SolidColorBrush brush = new SolidColorBrush(color);
                button.Foreground = brush;
                // For example, Tag "2" hides key2 and shows key2_s; the else branch reverses the
                // swap.
                switch (button.Tag.ToString())
                {
                case "1":
                    key1.Visibility = Visibility.Hidden;
                    key1_s.Visibility = Visibility.Visible;
                    break;
                case "2":
                    key2.Visibility = Visibility.Hidden;
                    key2_s.Visibility = Visibility.Visible;
                    break;
                case "3":
                    key3.Visibility = Visibility.Hidden;
                    key3_s.Visibility = Visibility.Visible;
                    break;
                case "6":
                    key6.Visibility = Visibility.Hidden;
                    key6_s.Visibility = Visibility.Visible;
                    break;

                case "7":
                    key7.Visibility = Visibility.Hidden;
                    key7_s.Visibility = Visibility.Visible;
                    break;
                case "8":
                    key8.Visibility = Visibility.Hidden;
                    key8_s.Visibility = Visibility.Visible;
                    break;
                }
            }
            else
            {
                System.Windows.Media.Color color = System.Windows.Media.Color.FromRgb(230, 230, 230);
                SolidColorBrush brush = new SolidColorBrush(color);
                button.Foreground = brush;
                switch (button.Tag.ToString())
                {
                case "1":
                    key1.Visibility = Visibility.Visible;
                    key1_s.Visibility = Visibility.Hidden;
                    break;
                case "2":
                    key2.Visibility = Visibility.Visible;
                    key2_s.Visibility = Visibility.Hidden;
                    break;
                case "3":
                    key3.Visibility = Visibility.Visible;
                    key3_s.Visibility = Visibility.Hidden;
                    break;
                case "6":
                    key6.Visibility = Visibility.Visible;
                    key6_s.Visibility = Visibility.Hidden;
                    break;

                case "7":
                    key7.Visibility = Visibility.Visible;
                    key7_s.Visibility = Visibility.Hidden;
                    break;
                case "8":
                    key8.Visibility = Visibility.Visible;
                    key8_s.Visibility = Visibility.Hidden;
                    break;

                }
            }

        }


        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var button = (System.Windows.Controls.RadioButton)sender;
            // The radio is identified by comparing its Content with the localized run-program
            // label, so any other radio is treated as the URL option.
            if (button.Content.ToString().Equals(ML9Driver.Universal.LanguageString("button_run_program")))
            {
                text_exe.IsEnabled = true;
                button_exe.IsEnabled = true;
                text_url.IsEnabled = false;
                // Saves at once only when a path is already entered; an empty box leaves the key
                // unchanged.
                if (text_exe.Text.Length > 0) KeySet(ML9Driver.Universal.LanguageString("button_run_program"), "061000", "", text_exe.Text, "", "", "");
            }
            else
            {
                // Only the URL branch sets isKeyNameEqualsOpenUrl; the program branch leaves it as
                // it was.
                isKeyNameEqualsOpenUrl = true;
                text_exe.IsEnabled = false;
                button_exe.IsEnabled = false;
                text_url.IsEnabled = true;
                // Gives the box focus so that later typing passes the focus check in
                // text_url_TextChanged and gets saved.
                text_url.Focus();
                if (text_url.Text.Length > 0) KeySet(ML9Driver.Universal.LanguageString("button_open_url"), "063000", "", text_url.Text, "", "", "");
            }
        }

        private void text_url_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Saves on every keystroke by the user, including one that empties the field. Text set
            // from code, while the box has no keyboard focus, is ignored here.
            if (!text_url.IsKeyboardFocused) return;
            KeySet(ML9Driver.Universal.LanguageString("button_open_url"), "063000", "", text_url.Text, "", "", "");
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Multiselect is on, but only FileName, the first selected file, is shown and saved.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = true;//可选择多个文件
            ofd.Title = ML9Driver.Universal.LanguageString("macro_select_file");//窗口的标题文本
            ofd.Filter = "可执行程序(*.exe)|*.exe";
            // Cancelling makes ShowDialog return false, so the text box and the key keep their
            // values.
            if (ofd.ShowDialog() == true)//返回结果
            {
                text_exe.Text = ofd.FileName;
                // Saves with the same code, "061000", that the run-program radio uses.
                KeySet(ML9Driver.Universal.LanguageString("button_run_program"), "061000", "", ofd.FileName, "", "", "");//保存程序数据
            }
        }
    }



}
