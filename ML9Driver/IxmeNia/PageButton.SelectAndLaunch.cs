/*
 * Handles the key-editing page's interactive parts. Hovering over a key button recolours it and
 * swaps its plain image for a highlighted one. The tab control, the run-program and open-URL radio
 * buttons, the address box and the file picker each pass the chosen action to KeySet. The hover
 * and tab handlers share the button_select field, which this code reads but never assigns. Each
 * run-program path sends KeySet the same label and code, and each open-URL path shares its own
 * pair, so the radio branch, typing and file picking all produce the same setting.
 */
using HandyControl.Controls;
using ML9Driver;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using MessageBox = HandyControl.Controls.MessageBox;
using Button = System.Windows.Controls.Button;
using ComboBox = HandyControl.Controls.ComboBox;
using TextBox = HandyControl.Controls.TextBox;
using TabControl = System.Windows.Controls.TabControl;
using TabItem = System.Windows.Controls.TabItem;

namespace IxmeNia
{
    public partial class PageButton : Page
    {
        /// <summary>
        /// The selected button is dimmed before the entered one is lit, so its highlight gives way
        /// to the hovered button; button_select itself is not reassigned here.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)//鼠标经过按钮事件
        {
            if (button_select != null)//选择到按钮
            {
                ChangeButtonSelect(button_select, false);//其他按钮恢复初始状态
            }
            Button button = (Button)sender;
            // The null check must come before ChangeButtonSelect, because that method calls
            // Tag.ToString() and would throw on a missing tag.
            if (button.Tag == null) return;//避免主界面传来的错误数据
            ChangeButtonSelect(button, true);//标注当前选中按钮
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)//鼠标离开按钮事件
        {
            Button button = (Button)sender;
            // Leaving the selected button is ignored, so its state only changes when another
            // button is entered.
            if (button == button_select)//正选中的按钮，返回
                return;
            if (button.Tag == null) return;//避免主界面传来的错误数据
            ChangeButtonSelect(button, false);//按钮恢复原始状态
        }

        //TabControl响应事件，鼠标抬起
        private void TabControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;//阻止继续冒泡
            TabItem tabItem = Tab_Default.SelectedItem as TabItem;//获取当前选中项

            //选择到了按钮
            if (button_select != null)
            {
                //禁止更换非长按类型按键的底层逻辑
                if (!curMacroCode.StartsWith("10"))
                {
                    // When a button is selected and its macro code doesn't begin with "10", the
                    // trigger options are forced back to the default radio and the count box to 3.
                    // A code such as "061000" is reset this way, while a code starting "10" keeps
                    // the user's choice.
                    radio_default.IsChecked = true;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    text_count.Text = "3";
                }
            }
            //关闭
            if (tabItem.Tag.ToString() == "666")
            {
                // Only the tab whose Tag reads "666" closes the view; any other tab leaves it
                // open.
                tabviewClose();
            }
        }

        /// <summary>
        /// 改变按键选中状态
        /// </summary>
        /// <param name="button"></param>
        /// <param name="isSelect"></param>
        private void ChangeButtonSelect(Button button, bool isSelect = true)
        {
            //按键文字颜色
            if (isSelect)//选中颜色
            {
                Color color = Color.FromRgb(30, 156, 254);
                SolidColorBrush brush = new SolidColorBrush(color);
                button.Foreground = brush;
                // Only tags 1, 2, 3, 6, 7 and 8 have an image pair to swap; any other tag gets
                // just the colour change.
                switch (button.Tag.ToString())
                {
                    case "1": key1.Visibility = Visibility.Collapsed; key1_s.Visibility = Visibility.Visible; break;
                    case "2": key2.Visibility = Visibility.Collapsed; key2_s.Visibility = Visibility.Visible; break;
                    case "3": key3.Visibility = Visibility.Collapsed; key3_s.Visibility = Visibility.Visible; break;
                    case "6": key6.Visibility = Visibility.Collapsed; key6_s.Visibility = Visibility.Visible; break;
                    case "7": key7.Visibility = Visibility.Collapsed; key7_s.Visibility = Visibility.Visible; break;
                    case "8": key8.Visibility = Visibility.Collapsed; key8_s.Visibility = Visibility.Visible; break;
                }
            }
            else//未选中颜色
            {//230,230,230
                Color color = Color.FromRgb(230, 230, 230);
                SolidColorBrush brush = new SolidColorBrush(color);
                button.Foreground = brush;
                // Mirrors the selected branch: the plain image is shown again and the highlighted
                // one is collapsed for the same six tags.
                switch (button.Tag.ToString())
                {
                    case "1": key1.Visibility = Visibility.Visible; key1_s.Visibility = Visibility.Collapsed; break;
                    case "2": key2.Visibility = Visibility.Visible; key2_s.Visibility = Visibility.Collapsed; break;
                    case "3": key3.Visibility = Visibility.Visible; key3_s.Visibility = Visibility.Collapsed; break;
                    case "6": key6.Visibility = Visibility.Visible; key6_s.Visibility = Visibility.Collapsed; break;
                    case "7": key7.Visibility = Visibility.Visible; key7_s.Visibility = Visibility.Collapsed; break;
                    case "8": key8.Visibility = Visibility.Visible; key8_s.Visibility = Visibility.Collapsed; break;
                }
            }
        }

        //运行程序/打开网址切换
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            // The branch is chosen by comparing the radio's displayed text with the localized
            // run-program string, so every other radio falls into the open-URL branch.
            if (radioButton.Content.ToString().Equals(Universal.LanguageString("button_run_program")))//运行程序
            {
                text_exe.IsEnabled = true;
                button_exe.IsEnabled = true;
                text_url.IsEnabled = false;
                // With an empty path nothing is sent; the key is only set once a program has been
                // chosen.
                if (text_exe.Text.Length > 0)
                {
                    KeySet(Universal.LanguageString("button_run_program"), "061000", "", text_exe.Text, "", "", "");
                }
            }
            else//打开网址
            {
                isKeyNameEqualsOpenUrl = true;
                text_exe.IsEnabled = false;
                button_exe.IsEnabled = false;
                text_url.IsEnabled = true;
                // Focus goes to the address box so that the TextChanged handler, which ignores
                // unfocused edits, passes on what the user types next.
                text_url.Focus();
                if (text_url.Text.Length > 0)
                {
                    KeySet(Universal.LanguageString("button_open_url"),"063000", "", text_url.Text, "", "", "");
                }
            }
        }

        private void text_url_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Fires on every keystroke, so each partial address typed is sent through KeySet. Text
            // set from code, while the box has no keyboard focus, is ignored here.
            if (!text_url.IsKeyboardFocused) return;
            KeySet(Universal.LanguageString("button_open_url"), "063000", "", text_url.Text, "", "", "");
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            //启用多选
            dialog.Multiselect = true;
            dialog.Title = Universal.LanguageString("macro_select_file");
            dialog.Filter = "可执行程序(*.exe)|*.exe";

            //获取文件
            if (dialog.ShowDialog() == true)
            {
                // With several files picked, FileName holds the first one, so only that path is
                // shown and sent to KeySet.
                text_exe.Text = dialog.FileName;
                KeySet(Universal.LanguageString("button_run_program"), "061000", "", dialog.FileName, "", "", "");
            }
        }
    }
}
