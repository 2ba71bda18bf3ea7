/*
 * Handles the key buttons' hover highlight, resets the macro radio options when a tab is clicked,
 * and binds a program path or web address to the current key through KeySet. Mouse enter and leave
 * swap each key's normal image for its selected image through ChangeButtonSelect, and the button
 * held in button_select keeps its highlight. The radio buttons choose between program and address
 * entry and enable the matching inputs. The file dialog, the radio buttons and address edits send
 * the value with code "061000" for a program or "063000" for an address.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ML9Driver;
using Microsoft.Win32;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Interop;
using System.Windows.Markup;
using WinForms = System.Windows.Forms;


namespace ML9MiniNearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // The stored selection loses its highlight on every enter, even when the hovered
            // button has no Tag; hovering the selected button itself clears it and then sets it
            // again.
            if (button_select != null) ChangeButtonSelect(button_select, false);
            var b = (Button)sender;
            // Buttons without a Tag are skipped, since ChangeButtonSelect calls Tag.ToString().
            if (b.Tag == null) return;
            ChangeButtonSelect(b, true);
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            var b = (Button)sender;
            // The selected button keeps its highlight after the pointer leaves it.
            if (b == button_select) return;
            if (b.Tag == null) return;
            ChangeButtonSelect(b, false);
        }

        private void TabControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the mouse-up handled stops it from bubbling to parent elements.
            e.Handled = true;
            var b = Tab_Default.SelectedItem as TabItem;
            if (button_select != null)
            {
                // With a key selected and curMacroCode not starting with "10", the radio options
                // go back to the default choice and the count box to "3".
                if (!curMacroCode.StartsWith("10"))
                {
                    radio_default.IsChecked = true;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    text_count.Text = "3";
                }
            }
            // Clicking the tab whose Tag is "666" calls tabviewClose.
            if (b.Tag.ToString() == "666")
            {
                tabviewClose();
            }

        }

        // 改变选中按键
        private void ChangeButtonSelect(Button button, bool isSelect = true)
        {
            // Selecting sets the text colour to RGB(30,156,254) and shows the key's "_s" image;
            // deselecting sets RGB(230,230,230) and restores the plain image. Only Tags "1", "2",
            // "3", "6", "7" and "8" have image pairs, so other Tags change only the colour.
            if (isSelect)
            {
                Color c = Color.FromRgb(30, 156, 254);
                SolidColorBrush scb = new SolidColorBrush(c);
                button.Foreground = scb;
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
                    default:
                        break;
                }
            }
            else
            {
                Color c = Color.FromRgb(230, 230, 230);
                SolidColorBrush scb = new SolidColorBrush(c);
                button.Foreground = scb;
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
                    default:
                        break;
                }
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var r = (RadioButton)sender;

            // The option is identified by its localized caption, so any radio button whose text
            // differs from the "button_run_program" string is treated as the address option.
            if (r.Content.ToString().Equals(Universal.LanguageString("button_run_program")))
            {
                text_exe.IsEnabled = true;
                button_exe.IsEnabled = true;
                text_url.IsEnabled = false;
                // A path is sent only when the box has text; an empty box leaves the key's binding
                // as it was.
                if (text_exe.Text.Length > 0)
                {
                    KeySet(Universal.LanguageString("button_run_program"), "061000", "", text_exe.Text, "", "", "");
                }
            }
            else
            {
                isKeyNameEqualsOpenUrl = true;
                text_exe.IsEnabled = false;
                button_exe.IsEnabled = false;
                text_url.IsEnabled = true;
                // Focusing the address box lets later typing pass the keyboard-focus check in
                // text_url_TextChanged.
                text_url.Focus();
                // As with the program path, an address is sent only when the box is not empty.
                if (text_url.Text.Length > 0)
                {
                    KeySet(Universal.LanguageString("button_open_url"), "063000", "", text_url.Text, "", "", "");
                }
            }
        }

        private void text_url_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every edit by the user sends the current address again, including one that leaves the
            // box empty. Text set from code, while the box has no keyboard focus, is ignored here.
            if (!text_url.IsKeyboardFocused) return;
            KeySet(Universal.LanguageString("button_open_url"), "063000", "", text_url.Text, "", "", "");
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            // Several files can be picked, but only FileName, the first selected file, is used.
            fileDialog.Multiselect = true;
            fileDialog.Title = Universal.LanguageString("macro_select_file");
            fileDialog.Filter = "可执行程序(*.exe)|*.exe";

            // ShowDialog returns a nullable bool; only true continues, so cancelling leaves the
            // text box and binding unchanged.
            if (fileDialog.ShowDialog() == true)
            {
                text_exe.Text = fileDialog.FileName;
                // The chosen path is shown in text_exe and sent at once, without waiting for the
                // radio button.
                KeySet(Universal.LanguageString("button_run_program"), "061000", "", fileDialog.FileName, "", "", "");
            }
        }
    }
}
