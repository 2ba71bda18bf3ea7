/*
 * Turns a page's key-capture TextBox and modifier CheckBoxes into a key-combination binding, and
 * also handles macro, preset-text, predefined-function and send-mode choices for the selected
 * button. Modifier keys go into the shared listSystemKey (capped at three), and the chosen main
 * key goes into selKey. SendKeyGroup builds a "+"-joined label and a HID code from both and passes
 * them to KeySet. MatchCustomKey runs the other way, parsing the selected button's label back into
 * checkboxes, listSystemKey, text_custom and selKey. The escape table dic_escapes is built on
 * first use by whichever key handler runs first, and SendKeyGroup and CheckSelectedSystemKey read
 * it.
 */
using HandyControl.Controls;
using ML9Driver;
using ML9MiniNearLink.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ComboBox = HandyControl.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;

namespace ML9MiniNearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        // 选中的系统按键
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each escapes entry is "KeyName Label" separated by one space; entries that do not
            // split into exactly two parts are skipped.
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string esc in escapes)
                {
                    string[] arrs = esc.Split(' ');
                    if (arrs.Length == 2)
                    {
                        dic_escapes.Add(arrs[0], arrs[1]);
                    }
                }
            }

            // Alt combinations arrive as Key.System with the real key in SystemKey, so the real
            // key is used from here on.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;

            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }

            if (systemKeys.Contains(key))
            {
                if (e.IsDown)
                {
                    bool isHave = false;
                    foreach (Key item in listSystemKey)
                    {
                        // Only the last three letters of the key name are compared, so left and
                        // right variants count as one modifier: "LeftCtrl" gives "trl", which
                        // "RightCtrl" also contains, and "LWin" gives "win", which "RWin"
                        // contains. A second key of a modifier already held is therefore not
                        // added.
                        string key_windows = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);   //例 win
                        if (item.ToString().ToLower().Contains(key_windows.ToLower()))   //左右都得判断
                        {
                            isHave = true;
                            break;
                        }
                    }

                    if (!isHave)
                    { 
                        listSystemKey.Add(key);
                    }   
                }
                else
                {
                    // When the event is not a key-down, the modifier is dropped from the held
                    // list.
                    if (listSystemKey.Contains(key))
                    {
                        listSystemKey.Remove(key);
                    }

                }
                // Pressing a Win key clears the main key and resends the combination with
                // modifiers only.
                if (key == Key.LWin || key == Key.RWin)  //win键
                {
                    text_custom.Text = "";
                    selKey = Key.None;
                    SendKeyGroup(Key.None);
                }
            }
            else
            {
                TextBox textbox = (TextBox)sender;
                int key_code = (int)key;
                string str = "";
                // The label comes from the escape table first, then digit keys D0–D9 become
                // "0"–"9", and otherwise the Key name is used. For example, NumPad7 becomes "7"
                // after the NumPad prefix is stripped, unless the table lists it.
                if (dic_escapes.ContainsKey(key.ToString()))
                {
                    str = dic_escapes[key.ToString()];
                }
                else if (key_code >= (int)Key.D0 && key_code <= (int)Key.D9)
                {
                    str = (key_code - (int)Key.D0).ToString();
                }
                else
                {
                    str = key.ToString();
                }

                str = str.Replace("NumPad", "");

                // Held modifiers are shown on the checkboxes before the main key is stored and
                // sent.
                if (listSystemKey.Count > 0)
                {
                    CheckSelectedSystemKey();
                }

                textbox.Text = str;
                selKey = key;

                SendKeyGroup(key);
            }

            // Marking the event handled stops the TextBox from inserting the typed character, so
            // it shows only the label set above.
            e.Handled = true;
        }

        private void Checkbox_Click(object sender, RoutedEventArgs e)
        {
            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }

            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string esc in escapes)
                {
                    string[] arrs = esc.Split(' ');
                    if (arrs.Length == 2)
                    {
                        dic_escapes.Add(arrs[0], arrs[1]);
                    }
                }
            }

            CheckBox checkBox = (CheckBox)sender;
            if ((bool)checkBox.IsChecked)
            {
                // When three modifiers are already listed, a further check adds nothing.
                if (listSystemKey.Count >= 3)  //只能选中三个 
                {
                    return;
                }

                // Tag is 1-based into checkKeys. MatchCustomKey's use of that array implies the
                // order Ctrl, Alt, Shift, Win.
                listSystemKey.Add(checkKeys[int.Parse(checkBox.Tag.ToString()) - 1]);
            }
            else
            {

                Key key = checkKeys[int.Parse(checkBox.Tag.ToString()) - 1];

                // The list is rebuilt without every key that shares the last three letters, so
                // unchecking Ctrl removes both LeftCtrl and RightCtrl.
                List<Key> lst = new List<Key>();

                foreach (Key item in listSystemKey)
                {
                    string key_windows = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);   //例 win

                    if (!item.ToString().ToLower().Contains(key_windows))   //左右都得判断
                    {
                        lst.Add(item);
                    }
                }

                listSystemKey = lst;
            }

            // checkedCount is kept in step with the list so that Checkbox_SystemKey_Checked can
            // enforce the limit of three.
            checkedCount = listSystemKey.Count;  
            SendKeyGroup(selKey);
        }

        private void Checkbox_SystemKey_Checked(object sender, RoutedEventArgs e)
        {
            if (listSystemKey == null)
            {
                checkedCount = 0;
                listSystemKey = new List<Key>();
            }

            // With three modifiers already counted, the newly checked box is reverted at once.
            if (checkedCount >= 3)
            {
                CheckBox checkBox = (CheckBox)sender;
                checkBox.IsChecked = false;
                e.Handled = true;
            }
        }

        // 选中的系统按键
        void CheckSelectedSystemKey()
        {
            string strTitle = "";
            checkedCount = 0;

            // 只显示三个
            List < Key> lst = listSystemKey;
            // Only the first three keys, in the order they were added, are kept.
            if (lst.Count > 3)
            {
                listSystemKey = new List<Key>();
                for (int i = 0; i < 3; i++)
                {
                    Key key = lst[i];
                    listSystemKey.Add(key);
                }
            }
            // All boxes are cleared first so that a modifier no longer in the list ends up
            // unchecked.
            InitCustomKeyGroup();

            foreach (Key item in listSystemKey)
            {
                // Every key in the list needs an entry in dic_escapes, because the lookup uses the
                // indexer. The box to tick is chosen by substring of the label, tested in the
                // order ctrl, shift, alt, win.
                strTitle = strTitle + dic_escapes[item.ToString()] + "+";
                if (dic_escapes[item.ToString()].ToLower().Contains("ctrl"))
                {
                    Check_Ctrl.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[item.ToString()].ToLower().Contains("shift"))
                {
                    Check_Shift.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[item.ToString()].ToLower().Contains("alt"))
                {
                    Check_Alt.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[item.ToString()].ToLower().Contains("win"))
                {
                    Check_Win.IsChecked = true;
                    checkedCount++;
                }
            }
        }

        // 按键合成
        void SendKeyGroup(Key curKey)
        {
            string strTitle = "";
            foreach (Key item in listSystemKey)
            {
                strTitle = strTitle + dic_escapes[item.ToString()] + "+";
            }
            // Modifier labels each end with "+", and the main key text is appended. If the labels
            // are "Ctrl" and "Shift" and text_custom is "A", this gives "Ctrl+Shift+A". With an
            // empty text_custom, the trailing "+" is trimmed to give "Ctrl+Shift".
            strTitle = (strTitle + text_custom.Text).TrimEnd('+');
            // Left and right modifiers are passed as separate flags, so LeftCtrl and RightCtrl
            // produce different codes. Key.None is converted to a virtual key like any other key.
            String code = HidMouseList.GetHidCode(KeyInterop.VirtualKeyFromKey(curKey), false, listSystemKey.Contains(Key.LeftCtrl), listSystemKey.Contains(Key.LeftShift), listSystemKey.Contains(Key.LeftAlt), listSystemKey.Contains(Key.LWin), listSystemKey.Contains(Key.RightCtrl), listSystemKey.Contains(Key.RightShift), listSystemKey.Contains(Key.RightAlt), listSystemKey.Contains(Key.RWin));

            // Only the title and code are filled in; the other KeySet fields are sent empty for a
            // key combination.
            KeySet(strTitle, code, "", "", "", "", "");
        }

        void InitCustomKeyGroup()
        {
            checkedCount = 0;
            Check_Ctrl.IsChecked = false;
            Check_Shift.IsChecked = false;
            Check_Win.IsChecked = false;
            Check_Alt.IsChecked = false;
        }

        void MatchCustomKey()
        {
            // All custom-key state is reset before the button's current label is parsed, so
            // nothing from the previous button remains.
            listSystemKey = new List<Key>();
            InitCustomKeyGroup();
            text_custom.Text = "";
            selKey = Key.None;

            // The label is split on "+". For "Ctrl+A", Ctrl is ticked, checkKeys[0] is listed,
            // text_custom becomes "A" and selKey becomes Key.A.
            string strTitle = ((TextBlock)button_select.Content).Text;
            string[] arrs = strTitle.Split('+');
            for (int i = 0; i < arrs.Length; i++)
            {
                string item = arrs[i];
                switch (item.Trim().ToLower())
                {
                    case "win":
                        Check_Win.IsChecked = true;
                        // These indices follow the checkKeys order Ctrl=0, Alt=1, Shift=2, Win=3.
                        listSystemKey.Add(checkKeys[3]);
                        break;
                    case "ctrl":
                        Check_Ctrl.IsChecked = true;
                        listSystemKey.Add(checkKeys[0]);
                        break;
                    case "alt":
                        Check_Alt.IsChecked = true;
                        listSystemKey.Add(checkKeys[1]);
                        break;
                    case "shift":
                        Check_Shift.IsChecked = true;
                        listSystemKey.Add(checkKeys[2]);
                        break;
                    default:
                        // The leftover is turned back into selKey, using the escape table for
                        // display labels. Unknown names give Key.None.
                        if (!Universal.isChinese(item) && !listPredefine.Contains(item)) // 不能为中文或者预定义的鼠标按键名称
                        {
                            // Each non-modifier segment overwrites text_custom, so if there are
                            // several, the last one wins.
                            text_custom.Text = item;
                            if (text_custom.Text.Length >= 1)
                            {
                                try
                                {
                                    string escName = escapes.Select(entry => entry.Split(' ')).FirstOrDefault(pair => pair.Length == 2 && pair[1] == item)?[0];
                                    KeyConverter keyConverter = new KeyConverter();
                                    selKey = (Key)keyConverter.ConvertFromString(escName ?? item);
                                }
                                catch (Exception)
                                {
                                    selKey = Key.None;
                                }
                            }
                        }
                        break;
                }
            }
        }

        // 宏录的切换
        private void list_record_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                RecordFiles item = (RecordFiles)e.AddedItems[0];

                // Only the last character of the record title is used as the module, so a title
                // ending in "2" selects module "2".
                Config.Configs.Module.module = item.title.Substring(item.title.Length - 1);

                // The new module is saved before JsonData is reloaded and the page re-runs its
                // load handler. Other listeners are then told through the MODULECHANGE
                // notification.
                Config.SaveModule();
                JsonData.Init();
                Page_Loaded(null, null);
                CZNotification.Post("MODULECHANGE", true);
            }
        }

        // 功能的切换
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PredefinedKey key = (PredefinedKey)e.AddedItems[0];
                // Function names are compared with the localized strings, so the custom and
                // default entries are matched in the current UI language.
                if (key.name.Equals(Universal.LanguageString("button_custom")))   // 自定义按键
                {
                    custom.Visibility = Visibility.Visible;
                    MatchCustomKey();
                }
                else if (key.name.Equals(Universal.LanguageString("button_default")))   // 默认
                {
                    custom.Visibility = Visibility.Collapsed;
                    KeySet_Default();
                }
                else
                {
                    custom.Visibility = Visibility.Collapsed;
                    text_custom.Focus();
                    if (key.name.Contains(Universal.LanguageString("button_open_url")))
                    {
                        // The flag records whether the chosen function's name contains the
                        // localized open-URL text.
                        isKeyNameEqualsOpenUrl = true;
                    }
                    else
                    {
                        isKeyNameEqualsOpenUrl = false;
                    }
                    // Other predefined functions send their own name and code directly.
                    KeySet(key.name, key.code, "", "", "", "", "");
                }
            }
        }

        // 宏定义的切换
        private void combo_Macros_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // An empty Macro is the fallback when no title matches. If several macros share a
                // title, the last match is used.
                curMacro = new Macro();
                curMacroTitle = (string)e.AddedItems[0];
                foreach (Macro item in JsonData.mouseMacro)
                {
                    if (item.title == curMacroTitle)
                    {
                        curMacro = item;
                    }
                }

                // 如果宏是空的，提示条件不足无法配置
                if (curMacro.MacroInfos.Length == 0)
                {
                    lblUnable.Content = string.Format((string)Application.Current.Resources["button_macro_tips4"], curMacro.title);
                    lblUnable.Visibility = Visibility.Visible;
                }
                else
                {
                    lblUnable.Visibility = Visibility.Collapsed;
                }


                //设置发送方式
                string strTitle = "0";
                // The send mode is "0" by default, "10001" for press, "10002" for release, or the
                // typed repeat count.
                if ((bool)radio_press.IsChecked)
                {
                    strTitle = "10001";
                }
                else if ((bool)radio_release.IsChecked)
                {
                    strTitle = "10002";
                }
                else if ((bool)radio_count.IsChecked)
                {
                    strTitle = text_count.Text.Trim();
                }

                // The macro code is "10", then the button tag padded to two digits, then "77". Tag
                // 3 gives "100377".
                curMacroCode = "10" + button_select.Tag.ToString().PadLeft(2, '0') + "77";
                KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", strTitle);
            }
        }

        private void combo_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PresetText selTxt = new PresetText();
                string title = (string)e.AddedItems[0];
                
                foreach (PresetText item in JsonData.mousePresetText)
                {
                    if (item.title == title)
                    {
                        selTxt = item;
                    }
                }

                // Unlike the macro code, the tag is not padded here, so tag 3 gives "062300" and
                // tag 12 gives "0621200".
                KeySet(title, string.Format("062{0}00", button_select.Tag), "", "", selTxt.id, selTxt.content, "");
            }
        }

        #region 发送方式

        /// <summary>
        /// Keeps the four send-mode radios mutually exclusive by Tag (0 default, 1 press, 2
        /// release, 3 count) and produces the same codes as combo_Macros_SelectionChanged.
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            //更新显示内容
            string strCode = "0";
            RadioButton radioButton = (RadioButton)sender;
            radioButton.IsChecked = true;
            switch (radioButton.Tag.ToString())
            {
                case "0":
                    radio_count.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    break;
                case "1":
                    radio_count.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_default.IsChecked = false;
                    strCode = "10001";
                    break;
                case "2":
                    radio_count.IsChecked = false;
                    radio_default.IsChecked = false;
                    radio_press.IsChecked = false;
                    strCode = "10002";
                    break;
                case "3":
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    strCode = text_count.Text.Trim();
                    break;
            }

            // If no macro is selected, the mode change only updates the radios and nothing is
            // sent.
            if (curMacroTitle == null)
                return;

            KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", strCode);
        }

        private void text_count_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing a count switches the send mode to count.
            radio_count.IsChecked = true;
            radio_default.IsChecked = false;
            radio_release.IsChecked = false;
            radio_press.IsChecked = false;

            // The count is clamped to 1–10000, which keeps it apart from the press and release
            // codes 10001 and 10002. Setting Text raises this handler again, and the second pass
            // is in range. Text that is not a number is left unchanged, and the caret is moved to
            // the end after a clamp.
            if (int.TryParse(text_count.Text, out _) && int.Parse(text_count.Text) >= 10001)
            {
                text_count.Text = "10000";
                text_count.CaretIndex = text_count.Text.Length;
            }
            else if (int.TryParse(text_count.Text, out _) && int.Parse(text_count.Text) <= 0)
            {
                text_count.Text = "1";
                text_count.CaretIndex = text_count.Text.Length;
            }

            if (curMacroTitle == null)
                return;

            KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", text_count.Text.Trim());
        }

        private void text_count_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]+"); //正则表达式
            // Typed input that contains any non-digit character is rejected.
            e.Handled = re.IsMatch(e.Text);
        }

        #endregion

        private void Page_MouseUp(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }

        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }

        void tabviewClose()
        {
            // Nothing happens until a button has been selected.
            if (button_select == null) return;
            ChangeButtonSelect(button_select, false);
            lblUnable.Visibility = Visibility.Collapsed;
            tabview.Visibility = Visibility.Collapsed;
            selKey = Key.None;
            // Clearing curMacroTitle stops the send-mode handlers from sending for the closed
            // button.
            curMacroTitle = null;
        }
    }
}
