/*
 * Lets the user assign an action to the selected button: a key combination typed or ticked on
 * screen, a predefined key, a macro with a repeat mode, a preset text, or a different record
 * module. Typed and ticked modifiers collect in listSystemKey, at most three of them, and the four
 * modifier checkboxes mirror that list. The one non-modifier key goes into selKey and text_custom.
 * SendKeyGroup joins the modifier labels with the main key text using '+', then passes that label
 * and a HID code to KeySet. The macro handlers reuse curMacro, curMacroTitle and curMacroCode,
 * which are set by macro selection and cleared by tabviewClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using IxmeNia.Common;
using ML9Driver;

namespace IxmeNia
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        #region 打通上位机专用

        /// <summary>
        /// Modifier keys found in systemKeys only update listSystemKey, apart from the Win keys,
        /// which send at once. Any other key becomes the main key: its label is written to the box
        /// and the combination is sent. Setting e.Handled at the end stops the raw character from
        /// reaching the TextBox.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Alt等系统键
            if (dic_escapes == null)
            {
                // Each escapes entry is split on a single space into key name and display label,
                // and entries that do not give exactly two parts are skipped. Dictionary.Add
                // throws if a key name appears twice.
                dic_escapes = new Dictionary<string, string>();
                foreach (var item in escapes)
                {
                    var array = item.Split(' ');
                    if (array.Length == 2) { dic_escapes.Add(array[0], array[1]); }
                }
            }

            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so the
            // real key is taken from there.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;

            if (listSystemKey == null) { listSystemKey = new List<Key>(); }

            if (systemKeys.Contains(key))
            {
                if (e.IsDown)
                {
                    bool isConn = false;
                    foreach (var k in listSystemKey)
                    {
                        // Keys are matched on their last three letters, so LeftCtrl and RightCtrl
                        // both give "trl". A RightCtrl press is therefore ignored while LeftCtrl
                        // is already in the list, which keeps one entry per modifier kind.
                        string s = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (k.ToString().ToLower().Contains(s))
                        {
                            isConn = true;
                            break;
                        }
                    }
                    if (!isConn) { listSystemKey.Add(key); }
                }
                else
                {
                    // This branch runs only for key-up events, and it removes the released
                    // modifier.
                    if (listSystemKey.Contains(key)) { listSystemKey.Remove(key); }
                }

                //主动起效Win系统组合键
                if (key == Key.LWin || key == Key.RWin)
                {
                    // A Win press clears the main key and sends the modifiers alone, with Key.None
                    // as the key.
                    text_custom.Text = "";
                    selKey = Key.None;
                    SendKeyGroup(Key.None);
                }
            }
            else
            {
                TextBox textBox = (TextBox)sender;
                // In the WPF Key enum, D0 to D9 are 34 to 43. For example, D7 is 41, and 41 - 34
                // gives "7".
                var id = (int)key;
                string text = "";
                if (dic_escapes.ContainsKey(key.ToString()))
                {
                    text = dic_escapes[key.ToString()];
                }
                else
                {
                    if (id >= 34 && id <= 43) //0123456789
                    {
                        text = (id - 34).ToString();
                    }
                    else text = key.ToString();
                    // Keys that are not in the escape table lose the "NumPad" prefix, so NumPad5
                    // is shown as "5".
                    text = text.Replace("NumPad", "");
                }

                //系统按键组合
                if (listSystemKey.Count > 0) CheckSelectedSystemKey();

                textBox.Text = text;
                selKey = key;
                SendKeyGroup(key);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The checkbox Tag is a 1-based index into checkKeys. Ticking a box adds that key unless
        /// three modifiers are already held. Unticking removes every entry with the same last three
        /// letters, so a right-side variant captured from the keyboard is removed as well.
        /// </summary>
        private void Checkbox_Click(object sender, RoutedEventArgs e)
        {
            if (listSystemKey == null) { listSystemKey = new List<Key>(); }

            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (var item in escapes)
                {
                    var array = item.Split(' ');
                    if (array.Length == 2) { dic_escapes.Add(array[0], array[1]); }
                }
            }

            CheckBox checkBox = (CheckBox)sender;

            if (checkBox.IsChecked.Value)//选中系统预定义键
            {
                // With three modifiers already held, the list is left unchanged and nothing is
                // sent.
                if (listSystemKey.Count >= 3) return;
                listSystemKey.Add(checkKeys[int.Parse(checkBox.Tag.ToString()) - 1]);
            }
            else//取消
            {
                System.Windows.Input.Key key = checkKeys[int.Parse(checkBox.Tag.ToString()) - 1];
                var list = new List<Key>();
                foreach (Key k in listSystemKey)
                {
                    string s = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                    if (!k.ToString().ToLower().Contains(s)) { list.Add(k); }
                }
                listSystemKey = list;
            }
            // checkedCount is kept equal to the list size because Checkbox_SystemKey_Checked reads
            // it to enforce the limit.
            checkedCount = listSystemKey.Count;

            SendKeyGroup(selKey);
        }

        /// <summary>
        /// If three options are already selected, the box being ticked is unticked again and the
        /// event is marked handled.
        /// </summary>
        private void Checkbox_SystemKey_Checked(object sender, RoutedEventArgs e)
        {
            if (listSystemKey == null) 
            {
                checkedCount = 0;
                listSystemKey = new List<Key>();
            }
            if (checkedCount >= 3)//最多只能选中三个选项
            {
                CheckBox checkBox = (CheckBox)sender;
                checkBox.IsChecked = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// 组合按键选中
        /// </summary>
        private void CheckSelectedSystemKey()
        {
            string s = "";
            checkedCount = 0;
            var list = listSystemKey;
            //按压限制三个按键组合
            if (list.Count > 3)
            {
                listSystemKey = new List<Key>();
                for (int i = 0; i < 3; i++)
                {
                    Key key = list[i];
                    listSystemKey.Add(key);
                }
            }
            
            // The checkboxes are cleared first and then re-ticked from the list, so a box stays
            // ticked only if its modifier is still present. checkedCount is recounted in the same
            // pass.
            InitCustomKeyGroup();
            foreach (Key key in listSystemKey)
            {
                // The dic_escapes indexer throws if a key has no entry in the escape table. Labels
                // are tested for ctrl, then shift, then alt, then win, and a label can tick only
                // the first of these boxes it matches.
                s += dic_escapes[key.ToString()] + "+";
                if (dic_escapes[key.ToString()].ToLower().Contains("ctrl"))
                {
                    Check_Ctrl.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[key.ToString()].ToLower().Contains("shift"))
                {
                    Check_Shift.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[key.ToString()].ToLower().Contains("alt"))
                {
                    Check_Alt.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[key.ToString()].ToLower().Contains("win"))
                {
                    Check_Win.IsChecked = true;
                    checkedCount++;
                }
            }
        }

        /// <summary>
        /// 发送类型键组
        /// </summary>
        /// <param name="curKey"></param>
        private void SendKeyGroup(Key curKey)
        {
            // Builds the display string by appending each modifier label followed by '+', then the
            // main text, then trimming any trailing '+'. With two modifiers and text "A" the
            // result is "label1+label2+A". With empty text it is "label1+label2".
            string key = "";
            foreach (Key k in listSystemKey)
            {
                key += dic_escapes[k.ToString()] + "+";
            }
            key = (key += text_custom.Text).TrimEnd('+');
            // The HID code is built from the main key's virtual-key code and eight flags, one each
            // for left and right Ctrl, Shift, Alt and Win.
            KeySet(key, HidMouseList.GetHidCode(KeyInterop.VirtualKeyFromKey(curKey),
                false, listSystemKey.Contains(Key.LeftCtrl),
                listSystemKey.Contains(Key.LeftShift), listSystemKey.Contains(Key.LeftAlt),
                listSystemKey.Contains(Key.LWin), listSystemKey.Contains(Key.RightCtrl),
                listSystemKey.Contains(Key.RightShift), listSystemKey.Contains(Key.RightAlt),
                listSystemKey.Contains(Key.RWin)));
        }

        /// <summary>
        /// 初始化自定义按键组合
        /// </summary>
        private void InitCustomKeyGroup()
        {
            // Resets the modifier counter and unticks all four modifier boxes.
            checkedCount = 0;
            Check_Ctrl.IsChecked = false;
            Check_Shift.IsChecked = false;
            Check_Win.IsChecked = false;
            Check_Alt.IsChecked = false;
        }

        /// <summary>
        /// 组合按键处理
        /// </summary>
        private void MatchCustomKey()
        {
            // Rebuilds the editor state from the text shown on the selected button by splitting it
            // on '+'. Win, Ctrl, Alt and Shift map to checkKeys indexes 3, 0, 1 and 2. The
            // remaining part, unless it is Chinese text or a predefined key name, becomes the main
            // key.
            listSystemKey = new List<Key>();
            InitCustomKeyGroup();
            text_custom.Text = "";
            selKey = Key.None;
            string val = ((TextBlock)button_select.Content).Text;
            string[] s = val.Split('+');

            for (int i = 0; i < s.Length; i++)
            {
                string key = s[i];
                switch (key.Trim().ToLower())
                {
                    case "win":
                        Check_Win.IsChecked = true;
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
                        if (!Universal.isChinese(key) && !listPredefine.Contains(key))
                        {
                            text_custom.Text = key;
                            // The name is turned back into a Key, using the escape table for
                            // display labels. If the conversion fails, selKey falls back to Key.None.
                            if (text_custom.Text.Length >= 1)
                            {
                                //用KeyConverter类型转换键值字符串->Keys
                                KeyConverter kc = new KeyConverter();
                                try
                                {
                                    // Converts a display label back to its key name by searching
                                    // the escape table in reverse. For an entry "X Y" and the part
                                    // "Y", the result is "X". If no entry matches, the part itself
                                    // is given to KeyConverter.
                                    string escName = escapes.Select(entry => entry.Split(' ')).FirstOrDefault(pair => pair.Length == 2 && pair[1] == key)?[0];
                                    selKey = (Key)kc.ConvertFromString(escName ?? key);
                                }
                                catch (Exception) { selKey = Key.None; }
                            }
                        }
                        break;
                }
            }
        }
        #endregion

        #region 宏

        private void list_record_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // The module is the last character of the record title. It is saved, the JSON data
                // is reloaded and the page is reloaded, then a MODULECHANGE notification is
                // posted.
                RecordFiles info = (RecordFiles)e.AddedItems[0];
                Config.Configs.Module.module = info.title.Substring(info.title.Length - 1);
                Config.SaveModule();
                JsonData.Init();
                Page_Loaded(null, null);

                CZNotification.Post("MODULECHANGE", true);
            }
        }
        #endregion

        #region 预定义按键

        /// <summary>
        /// 列表选择更改
        /// </summary>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PredefinedKey key = (PredefinedKey)e.AddedItems[0];
                // Items are told apart by comparing their names with the localized strings of the
                // current language.
                if (key.name.Equals(Universal.LanguageString("button_custom")))
                {
                    custom.Visibility = Visibility.Visible;
                    MatchCustomKey();
                }
                else if (key.name.Equals(Universal.LanguageString("button_default")))
                {
                    custom.Visibility = Visibility.Collapsed;
                    KeySet_Default();
                }
                else
                {
                    custom.Visibility = Visibility.Collapsed;
                    text_custom.Focus();
                    // Names are checked for the open-URL label with Contains rather than equality,
                    // so any name containing that label sets the flag.
                    if (key.name.Contains(Universal.LanguageString("button_open_url")))
                    {
                        isKeyNameEqualsOpenUrl = true;
                    }
                    else
                    {
                        isKeyNameEqualsOpenUrl = false;
                    }
                    KeySet(key.name, key.code);
                }
            }
        }

        #endregion

        #region 宏选择

        /// <summary>
        /// 选择宏
        /// </summary>
        private void combo_Macros_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                curMacro = new Macro();
                curMacroTitle = (string)e.AddedItems[0];
                // If no macro has the chosen title, curMacro stays a newly created Macro. If
                // several share the title, the last one wins.
                foreach (Macro macro in JsonData.mouseMacro)
                {
                    if (macro.title == curMacroTitle)
                    {
                        curMacro = macro;
                    }
                }

                // A macro with no steps shows a warning that includes its title, but it is still
                // assigned.
                if (curMacro.MacroInfos.Length == 0)
                {
                    lblUnable.Content = string.Format((string)App.Current.Resources["button_macro_tips4"], curMacro.title);
                    lblUnable.Visibility = Visibility.Visible;
                }
                else
                {
                    lblUnable.Visibility = Visibility.Collapsed;
                }

                // Sets the repeat mode value: "0" for default, "10001" for while pressed, "10002"
                // for until released, and otherwise the count text.
                string val = "0";
                if (radio_press.IsChecked.Value)
                {
                    val = "10001";
                }
                else if (radio_release.IsChecked.Value)
                {
                    val = "10002";
                }
                else if (radio_count.IsChecked.Value)
                {
                    val = text_count.Text.Trim();
                }

                // The button Tag is padded to two digits, so Tag 3 gives "10" + "03" + "77" =
                // "100377".
                curMacroCode = "10" + button_select.Tag.ToString().PadLeft(2, '0') + "77";
                KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", val);
            }
        }

        /// <summary>
        /// 选择预设文本
        /// </summary>
        private void combo_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PresetText text = new PresetText();
                string item = (string)e.AddedItems[0];

                foreach (PresetText t in JsonData.mousePresetText)
                {
                    if (t.title == item)
                    {
                        text = t;
                    }
                }

                // The Tag is not padded here, so Tag 3 gives "062300" and Tag 12 gives "0621200".
                KeySet(item, string.Format("062{0}00", button_select.Tag), "", "", text.id, text.content, "");
            }
        }

        /// <summary>
        /// The radio buttons are made mutually exclusive by hand using their Tag values from "0" to
        /// "3". The matching repeat value is then resent for the current macro.
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            string val = "0";
            RadioButton rb = (RadioButton)sender;
            rb.IsChecked = true;

            switch (rb.Tag.ToString())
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
                    val = "10001";
                    break;
                case "2":
                    radio_count.IsChecked = false;
                    radio_default.IsChecked = false;
                    radio_press.IsChecked = false;
                    val = "10002";
                    break;
                case "3":
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    val = text_count.Text.Trim();
                    break;
            }

            // No macro has been chosen since the panel was last closed, so there is nothing to
            // update.
            if (curMacroTitle == null) return;
            KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", val);
        }

        private void text_count_TextChanged(object sender, TextChangedEventArgs e)
        {
            radio_count.IsChecked = true;
            radio_default.IsChecked = false;
            radio_release.IsChecked = false;
            radio_press.IsChecked = false;

            int count = 0;
            // Keeps the count between 1 and 10000, so 20000 becomes "10000" and 0 becomes "1",
            // with the caret moved to the end. Setting Text raises this handler again, and the new
            // value is then in range. Empty or non-numeric text is sent unchanged.
            if (int.TryParse(text_count.Text, out count) && count >= 10001)
            {
                text_count.Text = "10000";
                text_count.CaretIndex = text_count.Text.Length;
            }
            else if (int.TryParse(text_count.Text, out count) && count <= 0)
            {
                text_count.Text = "1";
                text_count.CaretIndex = text_count.Text.Length;
            }

            if (curMacroTitle == null) return;
            KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", text_count.Text.Trim());
        }

        private void text_count_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed characters that are not digits are rejected before they reach the box.
            e.Handled = new System.Text.RegularExpressions.Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void Page_MouseUp(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }

        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }

        /// <summary>
        /// Closing the panel deselects the button and hides the warning and the tab view. It also
        /// clears selKey and curMacroTitle, so later radio or count changes do not resend a macro.
        /// </summary>
        private void tabviewClose()
        {
            if (button_select == null) return;
            ChangeButtonSelect(button_select, false);
            lblUnable.Visibility = Visibility.Collapsed;
            tabview.Visibility = Visibility.Collapsed;
            selKey = Key.None;
            curMacroTitle = null;
        }

        #endregion
    }
}
