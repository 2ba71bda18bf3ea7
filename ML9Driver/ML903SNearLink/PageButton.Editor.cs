/*
 * Turns user input on the button-editing page into key assignments and passes each one to KeySet.
 * The assignment can be a custom key combination, a predefined function, a recorded module, a
 * macro with a repeat mode, or a preset text. The shared fields listSystemKey, selKey,
 * checkedCount and dic_escapes hold the combination being edited. The key handler, the modifier
 * checkboxes and MatchCustomKey each update that state, and every change ends in SendKeyGroup,
 * which builds a display label and a HID code from it. Macro selection stores curMacroTitle,
 * curMacro and curMacroCode so that the repeat radios and the count box can resend the macro with
 * a new repeat value.
 */
namespace ML903SNearLink
{
    using ML903SNearLink.Common;
    using ML9Driver;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class PageButton : System.Windows.Controls.Page
    {
        private void TextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The escape table is built lazily on first use. Each entry of escapes is split on a
            // single space, and only entries with exactly two parts are kept, as key name to
            // display label. A repeated key name would make Add throw.
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string item in escapes)
                {
                    string[] sList = item.Split(new[] { ' ' });
                    if (sList.Length == 2)
                    {
                        dic_escapes.Add(sList[0], sList[1]);
                    }
                }
            }

            // Alt-modified keystrokes arrive as Key.System, so the real key is taken from
            // SystemKey.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }
            // Modifiers are tracked by the last three letters of their lowercased name, so left
            // and right variants count as one. For example, LeftCtrl and RightCtrl both give
            // "trl", so holding LeftCtrl and then pressing RightCtrl adds nothing.
            if (systemKeys.Contains(key))
            {
                if (e.IsDown)
                {
                    bool isHave = false;
                    foreach (Key i in listSystemKey)
                    {
                        string s = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (i.ToString().ToLower().Contains(s))
                        {
                            //存在了相同的键，不添加，并且退出循环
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
                    if (listSystemKey.Contains(key))
                    {
                        listSystemKey.Remove(key);
                    }
                }
                // Pressing either Windows key clears the chosen main key and resends the group
                // with only the modifiers.
                if (key == Key.LWin || key == Key.RWin)
                {
                    text_custom.Text = "";
                    selKey = Key.None;
                    SendKeyGroup(Key.None);
                }
            }
            else
            {
                TextBox tBox = (TextBox)sender;
                int num = (int)key;
                string s = "";
                // The display text comes from the escape table first. Otherwise Key values 34 to
                // 43, the top-row digits D0 to D9, become "0" to "9", so D5 (39) gives "5". Any
                // other name loses a "NumPad" prefix, so NumPad7 gives "7".
                if (dic_escapes.ContainsKey(key.ToString()))
                {
                    s = dic_escapes[key.ToString()];
                }
                else
                {
                    if (num >= 34 && num <= 43)
                    {
                        s = (num - 34).ToString();
                    }
                    else
                    {
                        s = key.ToString();
                    }
                    s = s.Replace("NumPad", "");
                }
                // When modifiers are held, the checkboxes are synced to them and the list is
                // capped at three before the group is sent.
                if (listSystemKey.Count > 0)
                {
                    CheckSelectedSystemKey();
                }
                tBox.Text = s;
                selKey = key;

                SendKeyGroup(key);
            }
            // Marking the event handled keeps the raw keystroke out of the TextBox, which shows
            // only the computed label.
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
                // This is the same lazy escape-table build as in the key handler, because either
                // handler may run first.
                dic_escapes = new Dictionary<string, string>();
                foreach (string item in escapes)
                {
                    string[] sList = item.Split(new[] { ' ' });
                    if (sList.Length == 2)
                    {
                        dic_escapes.Add(sList[0], sList[1]);
                    }
                }
            }
            CheckBox check = (CheckBox)sender;
            // The checkbox Tag is a 1-based index into checkKeys. WPF raises Checked before Click,
            // so Checkbox_SystemKey_Checked may already have cleared IsChecked when the limit was
            // reached, and control then goes to the removal branch.
            if (check.IsChecked.Value)
            {
                if (listSystemKey.Count >= 3)
                {
                    return;
                }
                listSystemKey.Add(checkKeys[int.Parse(check.Tag.ToString()) - 1]);
            }
            else
            {
                Key key = checkKeys[int.Parse(check.Tag.ToString()) - 1];

                // Unchecking drops every entry with the same three-letter suffix, so both the left
                // and right variants of that modifier are removed.
                List<Key> newList = new List<Key>();
                foreach (Key i in listSystemKey)
                {
                    string s = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                    if (!i.ToString().ToLower().Contains(s))
                    {
                        newList.Add(i);
                    }
                }
                listSystemKey = newList;
            }
            // checkedCount is kept equal to the list size so that the Checked handler can enforce
            // the limit of three.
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
            // A fourth modifier is refused by reverting the checkbox right away.
            if (checkedCount >= 3)
            {
                CheckBox check = (CheckBox)sender;
                check.IsChecked = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// 当输入自定义功能键组合的时候，被选中的功能键会反馈出来
        /// </summary>
        private void CheckSelectedSystemKey()
        {
            string strKeyName = "";
            checkedCount = 0;
            List<Key> listSystemKeyTmp = listSystemKey;
            // Only the first three modifiers are kept. The list is rebuilt rather than trimmed in
            // place.
            if (listSystemKeyTmp.Count > 3)
            {
                listSystemKey = new List<Key>();
                for (var i = 0; i < 3; i++)
                {
                    Key key = listSystemKeyTmp[i];
                    listSystemKey.Add(key);
                }
            }
            InitCustomKeyGroup();
            // Every key in listSystemKey must have an entry in dic_escapes, or the indexer throws.
            // The checkbox to tick is chosen by the label text, which is matched for ctrl, shift,
            // alt, then win, in that order.
            foreach (Key key in listSystemKey)
            {
                strKeyName += dic_escapes[key.ToString()] + "+";
                if (dic_escapes[key.ToString()].ToLower().Contains("ctrl"))
                {
                    Check_Ctrl.IsChecked = true;
                    checkedCount += 1;
                }
                else if (dic_escapes[key.ToString()].ToLower().Contains("shift"))
                {
                    Check_Shift.IsChecked = true;
                    checkedCount += 1;
                }
                else if (dic_escapes[key.ToString()].ToLower().Contains("alt"))
                {
                    Check_Alt.IsChecked = true;
                    checkedCount += 1;
                }
                else if (dic_escapes[key.ToString()].ToLower().Contains("win"))
                {
                    Check_Win.IsChecked = true;
                    checkedCount += 1;
                }
            }
        }

        private void SendKeyGroup(Key curKey)
        {
            string strKeyName = "";
            // The label is the modifier labels joined with "+" followed by the custom text.
            // TrimEnd removes the trailing "+" when no main key is set. For example, if LeftCtrl's
            // label is "Ctrl", the text "A" gives "Ctrl+A" and an empty text gives "Ctrl".
            foreach (Key key in listSystemKey)
            {
                strKeyName += dic_escapes[key.ToString()] + "+";
            }
            // Each of the eight left and right modifier flags is tested separately, so the HID
            // code tells left from right even though the label does not.
            string strCode = ML9Driver.HidMouseList.GetHidCode(KeyInterop.VirtualKeyFromKey(curKey), false,
                 listSystemKey.Contains(Key.LeftCtrl),
                 listSystemKey.Contains(Key.LeftShift),
                 listSystemKey.Contains(Key.LeftAlt),
                 listSystemKey.Contains(Key.LWin),
                 listSystemKey.Contains(Key.RightCtrl),
                 listSystemKey.Contains(Key.RightShift),
                 listSystemKey.Contains(Key.RightAlt),
                 listSystemKey.Contains(Key.RWin));
            KeySet((strKeyName + text_custom.Text).TrimEnd('+'), strCode, "", "", "", "", "");
        }

        private void InitCustomKeyGroup()
        {
            checkedCount = 0;
            Check_Ctrl.IsChecked = false;
            Check_Shift.IsChecked = false;
            Check_Win.IsChecked = false;
            Check_Alt.IsChecked = false;
        }

        private void MatchCustomKey()
        {
            // The editor state is rebuilt from the selected button's current label, such as
            // "Ctrl+Shift+A". Modifier parts tick their checkbox and add the matching checkKeys
            // entry: index 0 Ctrl, 1 Alt, 2 Shift, 3 Win.
            listSystemKey = new List<Key>();
            InitCustomKeyGroup();
            text_custom.Text = "";
            selKey = Key.None;
            string key = ((TextBlock)button_select.Content).Text;
            string[] listKey = key.Split(new[] { '+' });
            for (var i = 0; i < listKey.Length; i++)
            {
                string subKey = listKey[i];
                switch (subKey.Trim().ToLower())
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
                        // A non-modifier part is taken as the main key only when it is not Chinese
                        // and not a predefined function name. If several parts qualify, the last
                        // one wins.
                        if (!ML9Driver.Universal.isChinese(subKey) && !listPredefine.Contains(subKey))
                        {
                            text_custom.Text = subKey;
                            // The name is converted back to a Key, using the escape table for
                            // display labels. Unknown names give Key.None.
                            if (text_custom.Text.Length >= 1)
                            {
                                try
                                {
                                    // The part is first looked up as a display label in the escape
                                    // table and mapped back to its key name. Otherwise it is
                                    // parsed directly as a Key name.
                                    string escName = escapes.Select(entry => entry.Split(' ')).FirstOrDefault(pair => pair.Length == 2 && pair[1] == subKey)?[0];
                                    KeyConverter converter = new KeyConverter();
                                    selKey = (Key)converter.ConvertFromString(escName ?? subKey);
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


        #region 录制按键
        private void list_record_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // The module is the last character of the record title, so a title ending in "3"
                // stores "3". It is saved before JsonData.Init and the page reload run, and other
                // listeners are notified afterwards.
                RecordFiles files = (RecordFiles)e.AddedItems[0];
                dynamic config = Config.Configs;
                config.Module.module = files.title.Substring(files.title.Length - 1);
                Config.SaveModule();
                JsonData.Init();
                Page_Loaded(null, null);

                CZNotification.Post("MODULECHANGE", true);
            }
        }
        #endregion

        #region 功能键列表
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PredefinedKey predefine = (PredefinedKey)e.AddedItems[0];
                // Entries are matched by their localized names. "Custom" opens the custom panel
                // and loads the current combination, and "default" restores the default
                // assignment.
                if (predefine.name.Equals(Universal.LanguageString("button_custom")))
                {
                    custom.Visibility = Visibility.Visible;
                    MatchCustomKey();
                }
                else if (predefine.name.Equals(Universal.LanguageString("button_default")))
                {
                    custom.Visibility = Visibility.Collapsed;
                    KeySet_Default();
                }
                else
                {
                    custom.Visibility = Visibility.Collapsed;
                    text_custom.Focus();
                    // The open-URL flag is set by a substring match on the localized name, then
                    // the predefined code is sent as is.
                    if (predefine.name.Contains(Universal.LanguageString("button_open_url")))
                    {
                        isKeyNameEqualsOpenUrl = true;
                    }
                    else
                    {
                        isKeyNameEqualsOpenUrl = false;
                    }
                    KeySet(predefine.name, predefine.code, "", "", "", "", "");
                }
            }
        }
        #endregion

        #region 宏列表
        private void combo_Macros_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                curMacro = new Macro();
                curMacroTitle = (string)e.AddedItems[0];
                // The loop does not stop at the first match, so with duplicate titles the last
                // macro wins. If there is no match, curMacro stays a new Macro.
                foreach (Macro item in JsonData.mouseMacro)
                {
                    if (item.title == curMacroTitle)
                    {
                        curMacro = item;
                    }
                }
                if (curMacro.MacroInfos.Length == 0)
                {
                    lblUnable.Content = string.Format((string)Application.Current.Resources["button_macro_tips4"], curMacro.title);
                    lblUnable.Visibility = Visibility.Visible;
                }
                else
                {
                    lblUnable.Visibility = Visibility.Collapsed;
                }
                // The repeat value comes from the radios: default "0", press "10001", release
                // "10002", or the count text.
                string curTimes = "0";
                if (radio_press.IsChecked.Value)
                {
                    curTimes = "10001";
                }
                else if (radio_release.IsChecked.Value)
                {
                    curTimes = "10002";
                }
                else if (radio_count.IsChecked.Value)
                {
                    curTimes = text_count.Text.Trim();
                }
                // The macro code embeds the button Tag padded to two digits. For example, Tag 5
                // gives "100577".
                curMacroCode = "10" + button_select.Tag.ToString().PadLeft(2, '0') + "77";
                KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", curTimes);
            }
        }
        #endregion

        #region 文字预设
        private void combo_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PresetText curPresetText = new PresetText();
                string title = (string)e.AddedItems[0];
                foreach (PresetText item in JsonData.mousePresetText)
                {
                    if (item.title == title)
                    {
                        curPresetText = item;
                    }
                }
                // The preset code embeds the Tag without padding. For example, Tag 3 gives
                // "062300" and Tag 12 gives "0621200".
                KeySet((string)title, string.Format("062{0}00", button_select.Tag), "", "", curPresetText.id, curPresetText.content, "");
            }
        }
        #endregion

        #region 宏次数单选
        /// <summary>
        /// The four radios are made mutually exclusive by hand, keyed on their Tag. Tag "0" leaves
        /// curTimes at "0".
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            string curTimes = "0";
            RadioButton radio = (RadioButton)sender;
            radio.IsChecked = true;
            switch (radio.Tag.ToString())
            {
                case "0":
                    {
                        //连续执行
                        radio_count.IsChecked = false;
                        radio_release.IsChecked = false;
                        radio_press.IsChecked = false;
                        break;
                    }
                case "1":
                    {
                        //按下重复
                        radio_count.IsChecked = false;
                        radio_release.IsChecked = false;
                        radio_default.IsChecked = false;
                        curTimes = "10001";
                        break;
                    }
                case "2":
                    {
                        //释放重复
                        radio_count.IsChecked = false;
                        radio_default.IsChecked = false;
                        radio_press.IsChecked = false;
                        curTimes = "10002";
                        break;
                    }
                case "3":
                    {
                        radio_default.IsChecked = false;
                        radio_release.IsChecked = false;
                        radio_press.IsChecked = false;
                        curTimes = text_count.Text.Trim();//次数
                        break;
                    }
            }

            // With no macro selected, which is also the state after tabviewClose, only the radio
            // state changes.
            if (curMacroTitle == null) return;

            KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", curTimes);
        }

        private void text_count_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit to the count selects the count mode.
            radio_count.IsChecked = true;
            radio_default.IsChecked = false;
            radio_release.IsChecked = false;
            radio_press.IsChecked = false;
            // Values are clamped to the range 1 to 10000. Setting Text raises this handler again
            // with the clamped value, so KeySet runs for that value before the outer call sends it
            // as well. Text that is not a number, such as an empty box, is left as it is.
            if (int.TryParse(text_count.Text, out int curTimes))
            {
                if (curTimes >= 10001)
                {
                    text_count.Text = "10000";
                    text_count.CaretIndex = text_count.Text.Length;
                }
                else if (curTimes <= 0)
                {
                    text_count.Text = "1";
                    text_count.CaretIndex = text_count.Text.Length;
                }
            }
            if (curMacroTitle == null) return;

            KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", text_count.Text.Trim());
        }

        private void text_count_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed input with any non-digit character is rejected before it reaches the box.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        #endregion

        #region other
        private void Page_MouseUp(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }

        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }

        /// <summary>
        /// Closing the editor clears selKey and curMacroTitle, so later radio or count events no
        /// longer resend a macro.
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
