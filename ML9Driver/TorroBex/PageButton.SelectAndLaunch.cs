/*
 * Drives hover highlighting for the page's key buttons, resets the key-action options when the tab
 * control is clicked, and records program-launch and URL-open actions. Mouse enter and leave both
 * go through ChangeButtonSelect, which swaps a button's plain image for its "_s" image and back,
 * while the shared button_select field marks the button that should stay highlighted. The radio
 * choice, URL typing and file browsing each end in KeySet with a fixed code, "061000" for a
 * program and "063000" for a URL, plus the path or URL text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TorroBex
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// Clears the highlight on the current button_select first, so only the hovered button
        /// appears highlighted. Buttons without a Tag are skipped, because ChangeButtonSelect
        /// switches on Tag.ToString().
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            if (button_select != null)
            {
                ChangeButtonSelect(button_select,false);
            }

            Button button = (Button)sender;
            if (button.Tag == null) return;
            ChangeButtonSelect(button);
        }
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Button button = (Button)sender;
            // The selected button keeps its highlight when the pointer leaves it; only other
            // tagged buttons revert.
            if (button == button_select) return;
            if (button.Tag == null) return;

            ChangeButtonSelect(button,false);
        }
        private void TabControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marks the mouse-up as handled so it does not keep routing to parent elements.
            e.Handled = true;

            TabItem tabIndex = Tab_Default.SelectedItem as TabItem;
            if (button_select != null)
            {
                // Unless the current macro code starts with "10", the action options go back to
                // the default radio with a count of "3".
                if (!curMacroCode.StartsWith("10"))
                {
                    radio_default.IsChecked = true;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    text_count.Text = "3";
                }
            }

            // A tab whose Tag is "666" closes the tab view instead of staying selected.
            if (tabIndex.Tag.ToString() == "666")
            {
                tabviewClose();
            }
        }

        /// <summary>
        /// With isSelect true, paints the foreground RGB(30,156,254) and shows the "_s" image for
        /// tags "1", "2", "3", "6", "7" and "8". With false, it paints RGB(230,230,230) and
        /// restores the plain image. Any other tag changes only the color.
        /// </summary>
        private void ChangeButtonSelect(Button button, bool isSelect = true)
        {

            if (isSelect)
            {
                System.Windows.Media.Color color = new System.Windows.Media.Color();
                color = Color.FromRgb(30, 156, 254); //使用RGB数组来设置颜色
                System.Windows.Media.SolidColorBrush mybrush = new System.Windows.Media.SolidColorBrush(color);
                button.Foreground = mybrush;

                switch (button.Tag.ToString())
                {
                    case "1":
                        key1.Visibility = Visibility.Collapsed;
                        key1_s.Visibility = Visibility.Visible;
                        break;
                    case "2":
                        key2.Visibility = Visibility.Collapsed;
                        key2_s.Visibility = Visibility.Visible;
                        break;
                    case "3":
                        key3.Visibility = Visibility.Collapsed;
                        key3_s.Visibility = Visibility.Visible;
                        break;
                    case "6":
                        key6.Visibility = Visibility.Collapsed;
                        key6_s.Visibility = Visibility.Visible;
                        break;
                    case "7":
                        key7.Visibility = Visibility.Collapsed;
                        key7_s.Visibility = Visibility.Visible;
                        break;
                    case "8":
                        key8.Visibility = Visibility.Collapsed;
                        key8_s.Visibility = Visibility.Visible;
                        break;
                }
            }
            else
            {
                System.Windows.Media.Color color = new System.Windows.Media.Color();
                color = Color.FromRgb(230, 230, 230); //使用RGB数组来设置颜色
                System.Windows.Media.SolidColorBrush mybrush = new System.Windows.Media.SolidColorBrush(color);
                button.Foreground = mybrush;

                switch (button.Tag.ToString())
                {
                    case "1":
                        key1.Visibility = Visibility.Visible;
                        key1_s.Visibility = Visibility.Collapsed;
                        break;
                    case "2":
                        key2.Visibility = Visibility.Visible;
                        key2_s.Visibility = Visibility.Collapsed;
                        break;
                    case "3":
                        key3.Visibility = Visibility.Visible;
                        key3_s.Visibility = Visibility.Collapsed;
                        break;
                    case "6":
                        key6.Visibility = Visibility.Visible;
                        key6_s.Visibility = Visibility.Collapsed;
                        break;
                    case "7":
                        key7.Visibility = Visibility.Visible;
                        key7_s.Visibility = Visibility.Collapsed;
                        break;
                    case "8":
                        key8.Visibility = Visibility.Visible;
                        key8_s.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }
        /// <summary>
        /// Picks the mode by comparing the radio's content with the localized "button_run_program"
        /// text, so the comparison follows the current language; any other radio is treated as the
        /// URL option. KeySet is called only when the matching box already holds text, so an empty
        /// path or URL is never recorded.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {

            RadioButton radiobutton = (RadioButton)sender;
            if (radiobutton.Content.ToString().Equals(ML9Driver.Universal.LanguageString("button_run_program")))
            {
                text_exe.IsEnabled = true;
                button_exe.IsEnabled = true;
                text_url.IsEnabled = false;
                if (text_exe.Text.Length > 0)
                {
                    KeySet("button_run_program", "061000", "", text_exe.Text, "", "", "");
                }
            }
            else
            {
                // Sets isKeyNameEqualsOpenUrl before focusing the URL box.
                isKeyNameEqualsOpenUrl = true;
                text_exe.IsEnabled = false;
                button_exe.IsEnabled = false;
                text_url.IsEnabled = true;
                text_url.Focus();
                if (text_url.Text.Length > 0)
                {
                    KeySet("button_open_url", "063000", "", text_url.Text, "", "", "");
                }
            }
        }
        private void text_url_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Changes made while the box lacks keyboard focus, such as setting Text from code, do
            // not call KeySet; only typing into the focused box records the URL.
            if (!text_url.IsKeyboardFocused) return;

            KeySet("button_open_url", "063000", "", text_url.Text, "", "", "");
        }

        /// <summary>
        /// Opens a file dialog filtered to .exe files. Multiselect is on, but only dialog.FileName,
        /// the first chosen file, is shown and passed to KeySet.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Title = ML9Driver.Universal.LanguageString("macro_select_file");
            dialog.Filter = "可执行程序(*.exe)|*.exe";
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and
            // null as no selection.
            if (dialog.ShowDialog() == true)//点击弹出打开文件对话框
            {
                text_exe.Text = dialog.FileName;
                KeySet("button_run_program", "061000", "", dialog.FileName, "", "", "");
            }
        }
    }
}
