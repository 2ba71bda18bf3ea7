/*
 * Drives the look and settings of the key-assignment page: hovering highlights a key button, and
 * clicking the tabs resets the trigger options. It also offers a run-program or open-URL choice
 * that sends the chosen path or URL to KeySet. The handlers share page state: button_select is the
 * button that stays highlighted, curMacroCode affects whether the tab click resets the options,
 * and isKeyNameEqualsOpenUrl is set when the URL option is checked. ChangeButtonSelect is the
 * single place that sets a button's colour and its paired key images.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ML903NearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// 按钮进入事件
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering any button first restores the selected button to its normal look.
            // button_select itself is not reassigned here, so it still counts as selected in
            // Button_MouseLeave.
            if (button_select != null)
            {
                this.ChangeButtonSelect(button_select, false);
            }
            Button button = (Button)sender;

            // ChangeButtonSelect calls Tag.ToString(), so a button with a null Tag must stop here
            // or it would throw a NullReferenceException.
            if (button.Tag == null) //按钮Tag等于null阻止响应
            {
                return;
            }
            this.ChangeButtonSelect(button);
        }
        /// <summary>
        /// 按钮离开事件
        /// </summary>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Button button = (Button)sender;
            
            // The selected button keeps its highlight when the pointer leaves it; only other
            // hovered buttons revert.
            if (button == button_select)
            {
                return;
            }
            if (button.Tag == null) //按钮Tag等于null阻止响应
            {
                return;
            }
            this.ChangeButtonSelect(button,false);
        }
        /// <summary>
        /// tabBtn按键点击事件
        /// </summary>
        private void TabControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the mouse-up as handled stops it from routing further up the element tree.
            e.Handled = true;
            
            TabItem tabItem = Tab_Default.SelectedItem as TabItem;
            if (button_select != null)
            {
                // With a button selected and a macro code not starting with "10", the options are
                // reset: the default radio is checked, the others are cleared and the count text
                // is set to "3".
                if (!curMacroCode.StartsWith("10"))
                {
                    this.radio_default.IsChecked = true;
                    this.radio_release.IsChecked = false;
                    this.radio_press.IsChecked = false;
                    this.radio_count.IsChecked = false;
                    this.text_count.Text = "3";
                }
            }
            // Selecting the tab whose Tag is "666" closes the tab view through tabviewClose.
            if (tabItem.Tag.ToString() == "666") { this.tabviewClose(); }
        }
        /// <summary>
        /// 按键选中状态
        /// </summary>
        private void ChangeButtonSelect(Button button, bool isSelect=true)
        {
            // Selecting sets the foreground to RGB(30,156,254) and swaps keyN for its keyN_s
            // image. Tags other than 1, 2, 3, 6, 7 and 8 only change the colour.
            if (isSelect)
            {
                System.Windows.Media.Color color = System.Windows.Media.Color.FromRgb(30, 156, 254);
                System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(color);
                button.Foreground = brush;

                switch (button.Tag.ToString())
                {
                    case "1":
                        this.key1.Visibility = System.Windows.Visibility.Collapsed;
                        this.key1_s.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case "2":
                        this.key2.Visibility = System.Windows.Visibility.Collapsed;
                        this.key2_s.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case "3":
                        this.key3.Visibility = System.Windows.Visibility.Collapsed;
                        this.key3_s.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case "6":
                        this.key6.Visibility = System.Windows.Visibility.Collapsed;
                        this.key6_s.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case "7":
                        this.key7.Visibility = System.Windows.Visibility.Collapsed;
                        this.key7_s.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case "8":
                        this.key8.Visibility = System.Windows.Visibility.Collapsed;
                        this.key8_s.Visibility = System.Windows.Visibility.Visible;
                        break;
                }
            }
            else
            {
                // Deselecting sets the foreground to light grey RGB(230,230,230) and shows the
                // plain keyN image again.
                System.Windows.Media.Color color = System.Windows.Media.Color.FromRgb(230, 230, 230);
                System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(color);
                button.Foreground = brush;

                switch (button.Tag.ToString())
                {
                    case "1":
                        this.key1.Visibility = System.Windows.Visibility.Visible;
                        this.key1_s.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case "2":
                        this.key2.Visibility = System.Windows.Visibility.Visible;
                        this.key2_s.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case "3":
                        this.key3.Visibility = System.Windows.Visibility.Visible;
                        this.key3_s.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case "6":
                        this.key6.Visibility = System.Windows.Visibility.Visible;
                        this.key6_s.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case "7":
                        this.key7.Visibility = System.Windows.Visibility.Visible;
                        this.key7_s.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case "8":
                        this.key8.Visibility = System.Windows.Visibility.Visible;
                        this.key8_s.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                }
            }
        }
        #region 运行程序/打开URL
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            // The branch is chosen by comparing the radio's content with the localized string. The
            // radio text and the lookup must therefore come from the same language table.
            if (rb.Content.ToString().Equals(ML9Driver.Universal.LanguageString("button_run_program"))) //运行程序
            {
                this.text_exe.IsEnabled = true;
                this.button_exe.IsEnabled = true;
                this.text_url.IsEnabled = false;
                
                if (this.text_exe.Text.Length > 0)
                {
                    // KeySet is only called if a path is already present; otherwise the setting
                    // waits for the file dialog in Button_Click_1.
                    this.KeySet(ML9Driver.Universal.LanguageString("button_run_program"), "061000", "", this.text_exe.Text, "", "", "");
                }
            }
            else //打开URL
            {
                // The run-program branch leaves isKeyNameEqualsOpenUrl unchanged.
                isKeyNameEqualsOpenUrl = true;
                this.text_exe.IsEnabled = false;
                this.button_exe.IsEnabled = false;
                this.text_url.IsEnabled = true;
                // Focus matters here because text_url_TextChanged ignores edits while the box is
                // not keyboard-focused.
                this.text_url.Focus();

                if (this.text_url.Text.Length > 0)
                {
                    this.KeySet(ML9Driver.Universal.LanguageString("button_open_url"), "063000", "", this.text_url.Text, "", "", "");
                }
            }
        }
        private void text_url_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text set from code while the box lacks focus is ignored. Each typed character calls
            // KeySet again with the whole current URL; for example, typing "ab" makes two calls,
            // with "a" and then "ab".
            if (!this.text_url.IsKeyboardFocused) return;
            this.KeySet(ML9Driver.Universal.LanguageString("button_open_url"), "063000", "", this.text_url.Text, "", "", "");
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // Several files may be chosen, but only FileName, the first selection, is used below.
            openFileDialog.Multiselect = true;
            openFileDialog.Title = ML9Driver.Universal.LanguageString("macro_select_file");
            openFileDialog.Filter = "可执行程序(*.exe)|*.exe";
            if (openFileDialog.ShowDialog() == true)
            {
                // The path is stored in text_exe, so checking the run-program radio again later
                // reuses it through the non-empty check in RadioButton_Checked.
                this.text_exe.Text = openFileDialog.FileName;
                this.KeySet(ML9Driver.Universal.LanguageString("button_run_program"), "061000", "", openFileDialog.FileName, "", "", "");
            }
        }
        #endregion
    }
}
