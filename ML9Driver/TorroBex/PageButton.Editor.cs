/*
 * Event handlers for the button-mapping editor turn keyboard presses, modifier checkboxes, the
 * predefined-key list, macro and preset-text dropdowns and repeat-mode radio buttons into one
 * assignment, and pass it to KeySet. They share state: listSystemKey holds the chosen modifiers,
 * selKey the main key, checkedCount the number of ticked modifier boxes, and curMacro,
 * curMacroTitle and curMacroCode the chosen macro. dic_escapes is built lazily from escapes in the
 * keyboard and checkbox handlers, and must exist before SendKeyGroup or CheckSelectedSystemKey
 * index into it. tabviewClose clears selKey and curMacroTitle, so later radio or count changes
 * send nothing until a macro is picked again.
 */
using TorroBex.Common;
using ML9Driver;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace TorroBex
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// Captures one key press in the custom TextBox. Modifier keys update listSystemKey; any
        /// other key replaces the box text, becomes selKey, and is sent with the held modifiers
        /// through SendKeyGroup.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each escapes entry is split on a single space into a key name and a display label.
            // Entries that do not split into exactly two parts are skipped, and a repeated key
            // name makes Dictionary.Add throw.
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string s in escapes)
                {
                    string[] ss = s.Split(' ');
                    if (ss.Length == 2)
                    {
                        dic_escapes.Add(ss[0], ss[1]);
                    }
                }
            }


            // While Alt is involved, WPF reports Key.System and puts the real key in SystemKey.
            // Pressing Alt alone therefore yields LeftAlt or RightAlt here instead of System.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }

            //如果是系统键
            if (systemKeys.Contains(key))
            {
                // On key down, the modifier is added only if no key of the same kind is already
                // listed. Otherwise it is removed from the list.
                if (e.IsDown)
                {
                    bool isExist = false;
                    foreach (Key k in listSystemKey)
                    {
                        // The kind is the last three lowercase letters of the name, so LeftCtrl
                        // and RightCtrl both give "trl". Pressing RightCtrl while LeftCtrl is
                        // listed therefore adds nothing. LWin gives "win" and LeftAlt gives "alt".
                        string hander = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (k.ToString().ToLower().Contains(hander))
                        {
                            isExist = true;
                            break;
                        }
                    }
                    if (!isExist)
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

                // A Win key clears the main key and the text and sends the modifiers with
                // Key.None. Win itself may still be in listSystemKey from the step above, so it
                // stays in the sent label.
                if (key == Key.LWin || key == Key.RWin)
                {
                    text_custom.Text = "";
                    selKey = Key.None;
                    SendKeyGroup(Key.None);
                }
            }
            else
            {
                TextBox txt = (TextBox)sender;
                int ikey = (int)key;
                string keyValue = "";
                //如果为特殊字符，需要转换
                if (dic_escapes.ContainsKey(key.ToString()))
                {
                    // Keys with an escapes entry are shown by their label rather than their enum
                    // name.
                    keyValue = dic_escapes[key.ToString()];
                }
                else
                {
                    //34-43为主键盘数字
                    if (ikey >= 34 && ikey <= 43)
                    {
                        // In the WPF Key enum, D0 to D9 are 34 to 43, so Key.D7 (41) becomes "7".
                        keyValue = (ikey - 34).ToString();
                    }
                    else
                    {
                        keyValue = key.ToString();
                    }
                    // Strips the prefix from number-pad names, so NumPad5 shows as "5". Names
                    // without the prefix are unchanged.
                    keyValue = keyValue.Replace("NumPad", "");
                }

                // CheckSelectedSystemKey trims the list to three entries and re-ticks the
                // checkboxes to match the modifiers that came from the keyboard.
                if (listSystemKey.Count > 0)
                {
                    CheckSelectedSystemKey();
                }
                // Text is replaced, not appended, so only one main key is kept at a time.
                txt.Text = keyValue;
                selKey = key;

                SendKeyGroup(key);
            }
            // Marks the key as handled, so the TextBox does not insert the typed character itself.
            e.Handled = true;
        }

        /// <summary>
        /// 点击command组合键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Checkbox_Click(object sender, RoutedEventArgs e)
        {
            // The handler can run before any key press, so it creates both lazy structures itself.
            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string s in escapes)
                {
                    string[] ss = s.Split(' ');
                    if (ss.Length == 2)
                    {
                        dic_escapes.Add(ss[0], ss[1]);
                    }
                }
            }

            // The checkbox Tag holds a 1-based index into checkKeys. Tag "2" selects checkKeys[1],
            // the key that MatchCustomKey pairs with Alt.
            CheckBox cb = (CheckBox)sender;

            //如果点击的复选框已选中
            if (cb.IsChecked.Value)
            {
                // With three modifiers already listed, nothing is added or sent.
                // Checkbox_SystemKey_Checked also unticks a box once checkedCount reaches three.
                if (listSystemKey.Count >= 3)
                {
                    return;
                }
                listSystemKey.Add(checkKeys[int.Parse(cb.Tag.ToString()) - 1]);
            }
            else
            {
                // Unchecking rebuilds the list without every entry of the same kind, matched by
                // the last three letters as in the key handler. This removes a RightCtrl pressed
                // on the keyboard when the Ctrl box is cleared.
                Key k = checkKeys[int.Parse(cb.Tag.ToString()) - 1];
                List<Key> keys = new List<Key>();

                foreach (var item in listSystemKey)
                {
                    string hander = k.ToString().ToLower().Substring(k.ToString().Length - 3, 3);
                    if (!item.ToString().ToLower().Contains(hander))
                    {
                        keys.Add(item);
                    }
                }
                listSystemKey = keys;
            }

            // Resends with the current main key, so toggling a box updates the assignment without
            // retyping it.
            checkedCount = listSystemKey.Count;
            SendKeyGroup(selKey);
        }

        /// <summary>
        /// 达到点击command组合键最大上限数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Checkbox_SystemKey_Checked(object sender, RoutedEventArgs e)
        {
            // checkedCount is reset together with the list, so the first check sees zero.
            if (listSystemKey == null)
            {
                checkedCount = 0;
                listSystemKey = new List<Key>();
            }
            // Once three modifier boxes are counted, the newly ticked box is unticked again and
            // the event is marked handled.
            if (checkedCount >= 3)
            {
                CheckBox cb = (CheckBox)sender;
                cb.IsChecked = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// 检查控件是否被隐形选中
        /// </summary>
        private void CheckSelectedSystemKey()
        {
            string selString = "";
            // Recomputes checkedCount from scratch, based on the modifiers kept below.
            checkedCount = 0;

            List<Key> keys = listSystemKey;
            // Keeps only the first three modifiers in insertion order. For example, [LeftCtrl,
            // LeftShift, LeftAlt, LWin] keeps the first three.
            if (keys.Count > 3)
            {
                listSystemKey = new List<Key>();
                for (int i = 0; i < 3; i++)
                {
                    Key k = keys[i];
                    listSystemKey.Add(k);
                }
            }

            // Unticks all four boxes first, so a box stays ticked only if a kept modifier matches
            // it.
            InitCustomKeyGroup();

            foreach (Key k in listSystemKey)
            {
                // Each listed key must have an escapes entry, or the indexer throws
                // KeyNotFoundException. The box to tick is chosen by the label text, not by the
                // enum value.
                selString += dic_escapes[k.ToString()] + "+";
                if (dic_escapes[k.ToString()].ToLower().Contains("ctrl"))
                {
                    Check_Ctrl.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[k.ToString()].ToLower().Contains("shift"))
                {
                    Check_Shift.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[k.ToString()].ToLower().Contains("alt"))
                {
                    Check_Alt.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[k.ToString()].ToLower().Contains("win"))
                {
                    Check_Win.IsChecked = true;
                    checkedCount++;
                }
            }
        }

        /// <summary>
        /// 设置组合键（初始化系统键+所选键）
        /// </summary>
        /// <param name="curKey"></param>
        private void SendKeyGroup(Key curKey)
        {
            // Joins the modifier labels with '+', appends the box text and trims trailing '+'.
            // With modifiers labelled Ctrl and Shift and text "A", this gives "Ctrl+Shift+A"; with
            // empty text it gives "Ctrl+Shift".
            string selString = "";
            foreach (Key k in listSystemKey)
            {
                selString += dic_escapes[k.ToString()] + "+";
            }
            // The code comes from the virtual-key of curKey and eight flags, one for each left or
            // right modifier. KeySet's remaining arguments are macro id, an unused slot, preset
            // id, preset content and repeat mode, all left empty here.
            KeySet((selString + text_custom.Text).TrimEnd('+'), HidMouseList.GetHidCode((int)KeyInterop.VirtualKeyFromKey(curKey),
                false,
                listSystemKey.Contains(Key.LeftCtrl),
                listSystemKey.Contains(Key.LeftShift),
                listSystemKey.Contains(Key.LeftAlt),
                listSystemKey.Contains(Key.LWin),
                listSystemKey.Contains(Key.RightCtrl),
                listSystemKey.Contains(Key.RightShift),
                listSystemKey.Contains(Key.RightAlt),
                listSystemKey.Contains(Key.RWin)), "", "", "", "", "");
        }

        /// <summary>
        /// 单键、组合键初始化
        /// </summary>
        private void InitCustomKeyGroup()
        {
            // Resets only the checkboxes and the counter. listSystemKey is left to the caller.
            checkedCount = 0;
            Check_Ctrl.IsChecked = false;
            Check_Shift.IsChecked = false;
            Check_Win.IsChecked = false;
            Check_Alt.IsChecked = false;
        }

        /// <summary>
        /// 匹配选中的键
        /// </summary>
        private void MatchCustomKey()
        {
            // Rebuilds the editor state from the selected button's label, clearing the modifiers,
            // text and main key first.
            listSystemKey = new List<Key>();
            InitCustomKeyGroup();
            text_custom.Text = "";
            selKey = Key.None;

            // The label is split on '+'. For example, "Ctrl+Shift+A" ticks Ctrl and Shift, adds
            // their checkKeys entries in label order, and puts "A" in the text box.
            string cbString = ((TextBlock)button_select.Content).Text;

            string[] cbs = cbString.Split('+');

            for (int i = 0; i < cbs.Length; i++)
            {
                string item = cbs[i];
                switch (item.Trim().ToLower())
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
                        // Tokens containing Chinese text or matching a predefined entry are
                        // skipped. If several plain tokens appear, the last one sets the text and
                        // selKey.
                        if (!Universal.isChinese(item) && !listPredefine.Contains(item))
                        {
                            text_custom.Text = item;
                            // The name is converted back to a Key, using the escape table for
                            // display labels. Unknown names give Key.None.
                            if (text_custom.Text.Length >= 1)
                            {
                                try
                                {
                                    // Looks up the escapes entry whose label equals the token and
                                    // uses its key name, so a display label converts back to the
                                    // enum name KeyConverter expects. With no match, the token
                                    // itself is converted.
                                    string escName = escapes.Select(entry => entry.Split(' ')).FirstOrDefault(pair => pair.Length == 2 && pair[1] == item)?[0];
                                    KeyConverter kc = new KeyConverter();
                                    selKey = (Key)kc.ConvertFromString(escName ?? item);
                                }
                                catch (Exception)
                                {
                                    // Any conversion exception is swallowed here.
                                    selKey = Key.None;
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Selecting a record switches the active module to the last character of its title. For
        /// example, a title ending in "3" sets the module to "3".
        /// </summary>
        private void list_record_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                RecordFiles item = (RecordFiles)e.AddedItems[0];

                // The module is saved, then JsonData is reloaded and the page is re-initialised
                // through Page_Loaded with null arguments. Finally, MODULECHANGE is posted to
                // listeners, in that order.
                Config.Configs.Module.module = item.title.Substring(item.title.Length - 1);
                Config.SaveModule();

                JsonData.Init();
                Page_Loaded(null, null);

                CZNotification.Post("MODULECHANGE", true);
            }
        }

        /// <summary>
        /// 下拉选择键盘键值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // The choice is made by comparing the item name with localised strings: Custom
                // opens the editor, Default restores the default mapping, and anything else is
                // sent directly.
                PredefinedKey item = (PredefinedKey)e.AddedItems[0];

                //如果选择自定义，显示编辑框
                if (item.name.Equals(Universal.LanguageString("button_custom")))
                {
                    //判断如果只有一个单键已选中，那么把它移入自定义框
                    custom.Visibility = Visibility.Visible;

                    // Loads the button's current assignment into the checkboxes and text box so it
                    // can be edited.
                    MatchCustomKey();
                }
                //如果选择鼠标默认映射，要求把所有点击的组合键全部置为false
                else if (item.name.Equals(Universal.LanguageString("button_default")))
                {
                    custom.Visibility = Visibility.Collapsed;
                    KeySet_Default();
                }
                else
                {
                    custom.Visibility = Visibility.Collapsed;
                    text_custom.Focus();
                    if (item.name.Contains(Universal.LanguageString("button_open_url")))
                    {
                        // Records whether the chosen item is the open-URL action, based on its
                        // name containing the localised label.
                        isKeyNameEqualsOpenUrl = true;
                    }
                    else
                    {
                        isKeyNameEqualsOpenUrl = false;
                    }
                    KeySet(item.name, item.code, "", "", "", "", "");
                }
            }
        }

        /// <summary>
        /// 下拉选择宏命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void combo_Macros_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Starts from an empty Macro, and the loop keeps the last macro whose title
                // matches.
                curMacro = new Macro();
                curMacroTitle = (string)e.AddedItems[0];
                foreach (var item in JsonData.mouseMacro)
                {
                    if (item.title == curMacroTitle)
                    {
                        curMacro = item;
                    }
                }
                // A macro with no steps shows the tips4 message, formatted with its title, but is
                // still sent.
                if (curMacro.MacroInfos.Length == 0)
                {
                    lblUnable.Content = string.Format((string)Application.Current.Resources["button_macro_tips4"], curMacro.title);
                    lblUnable.Visibility = Visibility.Visible;
                }
                else
                {
                    lblUnable.Visibility = Visibility.Collapsed;
                }

                // Repeat modes are "0" for default, "10001" for the press radio, "10002" for the
                // release radio, or the count text itself.
                string repeatMode = "0";
                if (radio_press.IsChecked.Value)
                {
                    repeatMode = "10001";
                }
                else if (radio_release.IsChecked.Value)
                {
                    repeatMode = "10002";
                }
                else if (radio_count.IsChecked.Value)
                {
                    repeatMode = text_count.Text.Trim();
                }

                // The code is "10", then the button Tag padded to two digits, then "77". Tag 3
                // gives "100377". It is stored for the radio and count handlers.
                curMacroCode = "10" + button_select.Tag.ToString().PadLeft(2, '0') + "77";

                KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", repeatMode);
            }
        }

        /// <summary>
        /// 下拉选择预设文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void combo_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PresetText presetText = new PresetText();

                string selectedString = (string)e.AddedItems[0];

                foreach (var item in JsonData.mousePresetText)
                {
                    if (item.title == selectedString)
                    {
                        presetText = item;
                    }
                }

                // The code is "062" plus the Tag unpadded plus "00". Tag 4 gives "062400" and Tag
                // 12 gives "0621200". If no preset matches, the empty PresetText's id and content
                // are sent.
                KeySet(selectedString, string.Format("062{0}00", button_select.Tag), "", "", presetText.id, presetText.content, "");
            }
        }

        /// <summary>
        /// 重复操作方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            // Tags "0" to "3" are default, press, release and count. Each case unticks the other
            // three by hand and picks the matching repeat mode.
            string repeatMode = "0";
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
                    repeatMode = "10001";
                    break;
                case "2":
                    radio_count.IsChecked = false;
                    radio_default.IsChecked = false;
                    radio_press.IsChecked = false;
                    repeatMode = "10002";
                    break;
                case "3":
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    repeatMode = text_count.Text.Trim();
                    break;
            }

            // Without a chosen macro there is nothing to resend. tabviewClose sets this to null.
            if (curMacroTitle == null)
            {
                return;
            }

            KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", repeatMode);
        }

        /// <summary>
        /// 输入按键循环次数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void text_count_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing a count selects count mode and clears the other three radios.
            radio_count.IsChecked = true;
            radio_default.IsChecked = false;
            radio_release.IsChecked = false;
            radio_press.IsChecked = false;

            int count;
            // Clamps the count to 1..10000, so "25000" becomes "10000" and "0" becomes "1".
            // Setting Text raises this handler again with the clamped value.
            if (int.TryParse(text_count.Text, out count) && count > 10000)
            {
                text_count.Text = "10000";
                // Moves the caret to the end after the text is replaced. Text that does not parse
                // as an int is left as is and sent unchanged.
                text_count.CaretIndex = text_count.Text.Length;
            }else if (int.TryParse(text_count.Text, out count) && count <= 0)
            {
                text_count.Text = "1";
                text_count.CaretIndex = text_count.Text.Length;
            }

            if (curMacroTitle == null)
            {
                return;
            }

            KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", text_count.Text.Trim());
        }
        
        private void text_count_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed input that contains a character other than 0 to 9.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        /// <summary>
        /// Clicking elsewhere on the page closes the editor panel.
        /// </summary>
        private void Page_MouseUp(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }

        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }

        /// <summary>
        /// Returns at once if no button is selected. Otherwise it deselects the button, hides the
        /// panel and message, and clears selKey and curMacroTitle.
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
    }
}
