// Left out of the build (see README): the rest of PageButton.xaml.cs, moved unchanged. It is
// another program's buttons page (ConfigHelper, FileIO, ControlSelectKey, CommWords, FinalExecute,
// ImeIntegrationHelper, ...), whose classes exist nowhere in this tree; the members it shares with
// the other PageButton pieces are kept there, and no job calls the others.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using HandyControl.Controls;
using ML9Driver;
using ML9MiniNearLink.Common;
using TextBox = System.Windows.Controls.TextBox;

namespace ML9MiniNearLink;

public partial class PageButton : Page {
    #region UI Events

    private void Page_Unloaded(object sender, RoutedEventArgs e) { }

    /// <summary>
    /// Adds the box's Tag to interchange, a ';'-separated list. Trim drops the separator left in
    /// front when the list was empty, so "" with tag 1 gives "1", and "1" with tag 2 gives "1;2".
    /// The button titles are then redrawn and the config is stored.
    /// </summary>
    private void checkbox_Checked(object sender, RoutedEventArgs e) {
        var cb = e.OriginalSource as System.Windows.Controls.CheckBox;
        Config.Configs.interchange = ($"{Config.Configs.interchange};{cb.Tag}").Trim(';');
        RefreshButtonTitle();
        ConfigHelper.Instance.SetConfig(Config.Configs);
    }

    /// <summary>
    /// Rebuilds interchange from every entry that differs from the box's Tag, then trims the
    /// trailing ';': "1;2;3" with tag 2 gives "1;3;" and then "1;3". Every equal entry is removed,
    /// duplicates included.
    /// </summary>
    private void checkbox_Unchecked(object sender, RoutedEventArgs e) {
        var cb = e.OriginalSource as System.Windows.Controls.CheckBox;
        var str = Config.Configs.interchange.Split(';').ToArray();
        var rStr = "";
        for (var i = 0; i < str.Length; i++) {
            if (str[i].Equals(Convert.ToString(cb.Tag))) continue;
            rStr += $"{str[i]};";
        }

        Config.Configs.interchange = rStr.TrimEnd(';');
        RefreshButtonTitle();
        ConfigHelper.Instance.SetConfig(Config.Configs);
    }

    /// <summary>
    /// The radio's Tag becomes Param.FunctionType, which SaveFuncList writes into each func suffix.
    /// Clearing text_custom raises text_custom_TextChanged, which stores and saves only when
    /// txtInit is false and checkbox is unchecked.
    /// </summary>
    private void RadioButton_Checked(object sender, RoutedEventArgs e) {
        var rb = e.OriginalSource as System.Windows.Controls.RadioButton;
        Config.Configs.Param.FunctionType = Convert.ToInt32(rb.Tag);
        ConfigHelper.Instance.SetConfig(Config.Configs);

        text_custom.Text = "";
    }

    private void list_record_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        var rf = list_record.SelectedItem as RecordFiles;
        if (rf == null) return;

        // The profile number is the title's last character, e.g. "Profile 3" gives 3, so a title
        // must end in a digit or Convert throws. That number names the record file read next, e.g.
        // recordPath\3.json.
        var module = Convert.ToInt32(rf.title.Substring(rf.title.Length - 1));
        Config.Configs.Module = module;
        var rcPath = @$"{Extend.recordPath}\{module}.json";
        JsonData.buttonFuncList = FileIO.ReadFile<List<ButtonFucOne>>(rcPath);
        ClearRadioFunction();
        RefreshButtonTitle();
        // Setting txtInit makes the next text_custom change skip saving, because
        // text_custom_TextChanged only clears the flag.
        txtInit = true;
        tabview.Visibility = Visibility.Visible;

        ConfigHelper.Instance.SetConfig(Config.Configs);
    }

    private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        // A cleared selection only blanks the text box; nothing is stored.
        if (list_box.SelectedIndex < 0) {
            text_custom.Text = "";
            return;
        }

        var curKey = listSystemKey[curSelectKeyTag];
        if (JsonData.predefinedKeys[list_box.SelectedIndex] == "NONE")
            text_custom.Text = "";
        else {
            // hasCheck becomes true as soon as any key of checkKeys is already in listSystemKey.
            var hasCheck = false;
            foreach (var key in checkKeys)
                if (listSystemKey.Contains(key)) {
                    hasCheck = true;
                    break;
                }

            if (hasCheck) {
                radio_cmd.IsChecked = false;
                radio_url.IsChecked = false;

                // Numbers are shown as they are. Other values lose the span from the first '{' to
                // the last '}', so "Copy{5_1*2}" shows as "Copy", which removes the suffix that
                // SaveFuncList appends.
                if (FuncExtends.IsNumber((string)list_box.SelectedValue)) text_custom.Text = $"{(string)list_box.SelectedValue}";
                else text_custom.Text = Regex.Replace((string)list_box.SelectedValue, @"\{.*\}", "", RegexOptions.IgnoreCase);
                // For the preset-text function, combo_Preset is shown and the last preset whose
                // title or content appears in the value is selected, since the loop does not stop
                // at the first match.
                if (FuncExtends.CompareString(CommWords.PRESET_TEXT, JsonData.predefinedKeys[list_box.SelectedIndex])) {
                    combo_Preset.Visibility = Visibility.Visible;
                    for (var i = 0; i < JsonData.mousePresetText.Count; i++) {
                        var title = JsonData.mousePresetText[i].title;
                        var content = JsonData.mousePresetText[i].content;

                        if (((string)list_box.SelectedValue)!.Contains(title) || ((string)list_box.SelectedValue)!.Contains(content)) combo_Preset.SelectedIndex = i;
                    }
                }
                else combo_Preset.Visibility = Visibility.Hidden;
            }
            else {
                // Run-command and open-website entries clear both radios, then put their value
                // into text_custom or text_url and check the matching radio.
                if (FuncExtends.CompareString(CommWords.RUN_CMD_COMMAND, JsonData.predefinedKeys[list_box.SelectedIndex])
                    || FuncExtends.CompareString(CommWords.OPEN_GAMING_WEBSITE, JsonData.predefinedKeys[list_box.SelectedIndex])) {
                    radio_cmd.IsChecked = false;
                    radio_url.IsChecked = false;

                    if (FuncExtends.CompareString(CommWords.RUN_CMD_COMMAND, JsonData.predefinedKeys[list_box.SelectedIndex])) {
                        text_custom.Text = (string)list_box.SelectedValue;
                        radio_cmd.IsChecked = true;
                    }
                    else {
                        text_url.Text = (string)list_box.SelectedValue;
                        radio_url.IsChecked = true;
                    }
                }
                else if (((string)list_box.SelectedValue).Contains("{") && FuncExtends.CompareString(CommWords.RUN_EXE, FuncExtends.ArrayToString(Param.functionString))) {
                    radio_cmd.IsChecked = false;
                    radio_url.IsChecked = false;
                    if (list_box.SelectedValue.ToString().Contains("cmdexe:")) {
                        var str = FuncExtends.RemovePrefix(list_box.SelectedValue.ToString());
                        var exe = new RunExe(str);

                        text_count.Text = $"{exe.count}";
                        text_exe.Text = $"{exe.strExe}";
                    }
                    else {
                        var str = FuncExtends.RemovePrefix(list_box.SelectedValue.ToString());
                        var urlexe = new UrlExe(str);

                        text_count.Text = $"{urlexe.count}";
                        text_exe.Text = $"{urlexe.strUrlExe}";
                    }

                    // The count picks the radio: 0 for default, 1 for press, 2 for release, and
                    // anything else for the custom count.
                    if (text_count.Text == "0") radio_default.IsChecked = true;
                    else if (text_count.Text == "1") radio_press.IsChecked = true;
                    else if (text_count.Text == "2") radio_release.IsChecked = true;
                    else radio_count.IsChecked = true;
                }
                else {
                    // Any other entry shows the stored functionString[0] and moves curSelectKeyTag
                    // on by two.
                    text_custom.Text = Config.Configs.Param.functionString[0];
                    curSelectKeyTag += 2;
                }
            }
        }

        // Focusing raises text_custom_GotFocus, which sets txtInit so that the next text change is
        // not saved.
        text_custom.Focus();

        // With no button chosen, the selection is only shown. Otherwise func gets the first
        // character of the predefined key's name. With modifiers, fnkey and fnkey1 also get the
        // first and second keys of listSystemKey as integer text, and fnkey1 is "0" when there is
        // only one.
        if (selKey == Key.None) return;
        if (listSystemKey.Count == 0)
            JsonData.buttonFuncList.FirstOrDefault(b => b.key == (int)selKey).func = JsonData.predefinedKeys[list_box.SelectedIndex][0].ToString();
        else {
            JsonData.buttonFuncList.FirstOrDefault(b => b.key == (int)selKey).fnkey = $"{(int)listSystemKey[0]}";
            JsonData.buttonFuncList.FirstOrDefault(b => b.key == (int)selKey).fnkey1 = listSystemKey.Count > 1 ? $"{(int)listSystemKey[1]}" : "0";
            JsonData.buttonFuncList.FirstOrDefault(b => b.key == (int)selKey).func = JsonData.predefinedKeys[list_box.SelectedIndex][0].ToString();
        }

        // Without a selected profile nothing is written and the config is not stored. Otherwise
        // the whole list goes to the record file named by the profile title's last character.
        var rFiles = list_record.SelectedItem as RecordFiles;
        if (rFiles == null) return;

        FileIO.SaveFile(JsonData.buttonFuncList, $"{Extend.recordPath}\\{rFiles.title.Substring(rFiles.title.Length - 1)}.json");

        ConfigHelper.Instance.SetConfig(Config.Configs);
    }

    private void list_box_KeyUp(object sender, KeyEventArgs e) {
        // Enter replays the selection handler, which reads neither sender nor e, so the null
        // arguments change nothing.
        if (e.Key == Key.Enter) list_box_SelectionChanged(null, null);
    }

    /// <summary>
    /// Unlike the selection handler, this copies the raw value, '{...}' suffix included, and stores
    /// nothing.
    /// </summary>
    private void list_box_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
        if (list_box.SelectedIndex < 0) {
            text_custom.Text = "";
            return;
        }

        if (JsonData.predefinedKeys[list_box.SelectedIndex] == "NONE")
            text_custom.Text = "";
        else
            text_custom.Text = (string)list_box.SelectedValue;
    }

    /// <summary>
    /// Set while SaveFuncList runs; a call made meanwhile returns without saving.
    /// </summary>
    private bool isSaving = false;

    /// <summary>
    /// Stores the typed text as functionString[0] and saves the button, but only when txtInit is
    /// clear and checkbox is unchecked; an empty text is stored as "LeftCtrl V". selKey is
    /// refreshed from button_select's Tag first, because SaveFuncList looks the button up by
    /// selKey.
    /// </summary>
    private void text_custom_TextChanged(object sender, TextChangedEventArgs e) {
        if (!txtInit) {
            if (checkbox.IsChecked == false) {
                Config.Configs.Param.functionString[0] = text_custom.Text;

                if (Config.Configs.Param.functionString[0] == "") Config.Configs.Param.functionString[0] = "LeftCtrl V";

                selKey = (Key)((string)button_select.Tag).ToEnumInt(typeof(Key));
                SaveFuncList();
            }
        }

        // Cleared on every change, so txtInit suppresses exactly one save.
        txtInit = false;
    }

    /// <summary>
    /// Sets txtInit so the first change after focusing is not saved, and switches the box's input
    /// method to code entry.
    /// </summary>
    private void text_custom_GotFocus(object sender, RoutedEventArgs e) {
        txtInit = true;
        if (sender is TextBox currentTextBox) ImeIntegrationHelper.SetTextBoxType(currentTextBox, TextBoxType.Code);
    }

    /// <summary>
    /// Leaving the box writes the whole button list to the selected profile's record file.
    /// </summary>
    private void text_custom_LostFocus(object sender, RoutedEventArgs e) {
        var rFiles = list_record.SelectedItem as RecordFiles;
        if (rFiles == null) return;

        FileIO.SaveFile(JsonData.buttonFuncList, $"{Extend.recordPath}\\{rFiles.title.Substring(rFiles.title.Length - 1)}.json");
        if (sender is TextBox currentTextBox) ImeIntegrationHelper.ResetTextBoxType(currentTextBox);
    }

    private void text_exe_TextChanged(object sender, TextChangedEventArgs e) {
        if (!txtInit) {
            // An empty text returns before txtInit is cleared, so a pending skip carries over to
            // the next change.
            if (text_exe.Text.CompareTo(string.Empty) == 0) return;

            string strCount;
            // The count text is 0, 1 or 2 from the radios; otherwise it is text_count, or "0" when
            // that is empty.
            if (radio_default.IsChecked == true) strCount = "0";
            else if (radio_press.IsChecked == true) strCount = "1";
            else if (radio_release.IsChecked == true) strCount = "2";
            else {
                if (text_count.Text.CompareTo(string.Empty) != 0) strCount = text_count.Text;
                else strCount = "0";
            }


            // The stored value is padded with a space on each side. For the open-URL key, count 1,
            // text_exe "app.exe" and text_url "page" give " cmdexe:1|||app.exe page ".
            if (isKeyNameEqualsOpenUrl) {
                var strUrl = $"cmdexe:{strCount}|||{(text_exe.Text != "" ? text_exe.Text : "explorer.exe")} {text_url.Text}";
                Config.Configs.Param.functionString[0] = " " + strUrl + " ";
            }
            else {
                // Otherwise the program goes into a urlexe form: count 0 and text_exe "app.exe"
                // give " urlexe:0{-- app.exe} ".
                var strUrl = $"urlexe:{strCount}{{--{(text_exe.Text.CompareTo(string.Empty) != 0 ? $" {text_exe.Text}" : "")}}}";
                Config.Configs.Param.functionString[0] = " " + strUrl + " ";
            }

            selKey = (Key)((string)button_select.Tag).ToEnumInt(typeof(Key));

            SaveFuncList();
        }

        txtInit = false;
    }

    private void button_exe_Click(object sender, RoutedEventArgs e) {
        HandyControl.Controls.Dialog.Show(new ControlSelectKey());
    }

    private void text_url_TextChanged(object sender, TextChangedEventArgs e) {
        // Needs a chosen button with a non-empty Tag. Unlike text_exe_TextChanged, the custom
        // count goes straight through Convert.ToInt32, so text_count must hold a number while the
        // custom radio is checked.
        if (!txtInit && button_select != null && !button_select.Tag.Equals("")) {
            if (isKeyNameEqualsOpenUrl) {
                var strUrl = $"cmdexe:{(radio_default.IsChecked == true ? 0 : radio_press.IsChecked == true ? 1 : radio_release.IsChecked == true ? 2 : Convert.ToInt32(text_count.Text))}|||{(text_exe.Text.CompareTo(string.Empty) != 0 ? text_exe.Text : "explorer.exe")} {text_url.Text}";
                Config.Configs.Param.functionString[0] = " " + strUrl + " ";
            }
            else {
                // Without the open-URL key, the link is opened through PowerShell: count 0 and
                // text_url "page" give " cmdexe:0|||powershell.exe Start-Process "page" ".
                var strUrl = $"cmdexe:{(radio_default.IsChecked == true ? 0 : radio_press.IsChecked == true ? 1 : radio_release.IsChecked == true ? 2 : Convert.ToInt32(text_count.Text))}|||powershell.exe Start-Process \"{text_url.Text}\"";
                Config.Configs.Param.functionString[0] = " " + strUrl + " ";
            }

            selKey = (Key)((string)button_select.Tag).ToEnumInt(typeof(Key));

            SaveFuncList();
        }

        txtInit = false;
    }

    private void combo_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        // Ignored while the preset list is hidden, before any button is chosen, with no selection,
        // or for a preset with empty content. Setting text_custom raises text_custom_TextChanged,
        // which does the storing.
        if (combo_Preset.Visibility == Visibility.Hidden || button_select == null) return;

        var selectIndex = combo_Preset.SelectedIndex;
        if (selectIndex == -1 || JsonData.mousePresetText[selectIndex].content.Length == 0) return;

        selKey = (Key)((string)button_select.Tag).ToEnumInt(typeof(Key));
        text_custom.Text = JsonData.mousePresetText[selectIndex].content;
    }

    #endregion

    #region Button Event

    private void Button_Click(object sender, RoutedEventArgs e) {
        // button_select is kept even when its Tag is empty; the other handlers read the chosen key
        // from its Tag.
        button_select = e.OriginalSource as Button;
        var btnName = (string)(e.OriginalSource as Button)!.Tag;
        if (btnName.Length == 0) return;
        selKey = (Key)btnName.ToEnumInt(typeof(Key));
        var keyNames = JsonData.buttonFuncList.FirstOrDefault(b => b.key == (int)selKey);

        listSystemKey = new List<Key>();
        // For a button other than the left Ctrl, Alt, Shift or Win key, listSystemKey is rebuilt
        // from the stored fnkey and fnkey1, skipping any that equal Key.None as integer text. A
        // modifier button starts with an empty list.
        if (!string.IsNullOrEmpty(keyNames.fnkey) && selKey != Key.LeftCtrl && selKey != Key.LeftAlt && selKey != Key.LeftShift && selKey != Key.LWin) {
            //如果是键盘按键并且不是左侧Ctrl Alt Shift Win键
            if (!keyNames.fnkey.Equals($"{(int)Key.None}")) listSystemKey.Add((Key)Convert.ToInt32(keyNames.fnkey));

            if (!keyNames.fnkey1.Equals($"{(int)Key.None}")) listSystemKey.Add((Key)Convert.ToInt32(keyNames.fnkey1));
        }

        // The combination editor starts over on every button press: the cursor tag, the radios and
        // the key dialog's state are all reset.
        curSelectKeyTag = 0;
        ClearRadioFunction();
        ControlSelectKey.Refresh();
        // Ordinary buttons open the ControlSelectKey dialog; the modifier buttons instead show
        // their stored func in text_custom.
        if (selKey != Key.LeftCtrl && selKey != Key.LeftAlt && selKey != Key.LeftShift && selKey != Key.LWin)
            HandyControl.Controls.Dialog.Show(new ControlSelectKey()); //按下分配按钮,弹窗显示选择按键分配功能
        else if (keyNames.func.Length > 0) {
            var indexT = 0;
            for (var i = 0; i < checkKeys.Length; i++) {
                if (!listSystemKey.Contains(checkKeys[i])) continue;

                var cb = FindCheckBox(checkKeys[i]);
                cb.IsChecked = true;
                indexT++;
            }

            // func carries one trailing character, which is cut off before showing. With func "51"
            // the text is "5", unless "5" equals the Copy, Paste or Save code, in which case the
            // matching CommWords name is shown.
            if (listSystemKey.Count == 0 && keyNames.func.Length >= 2) {
                if (keyNames.func.Substring(0, keyNames.func.Length - 1).Equals($"{(int)MouseFunction.Copy}")) text_custom.Text = CommWords.Copy_C;
                else if (keyNames.func.Substring(0, keyNames.func.Length - 1).Equals($"{(int)MouseFunction.Paste}")) text_custom.Text = CommWords.Paste_V;
                else if (keyNames.func.Substring(0, keyNames.func.Length - 1).Equals($"{(int)MouseFunction.Save}")) text_custom.Text = CommWords.Save_S;
                else text_custom.Text = $"{keyNames.func.Substring(0, keyNames.func.Length - 1)}";
            }
            else if (indexT == 1 && keyNames.func.Length >= 2) text_custom.Text = $"{keyNames.func.Substring(0, keyNames.func.Length - 1)}";
            else if (indexT > 0 && keyNames.func.Length >= 4) text_custom.Text = $"{keyNames.func.Substring(0, keyNames.func.Length - 1)}";
            else if (selKey == Key.LWin && indexT == 0) {
                text_custom.Text = keyNames.func;
            }
            else if (indexT == 0) {
                // The key's low byte is appended, e.g. func "A" on a key of value 20 shows "A20".
                text_custom.Text = $"{keyNames.func}{(byte)selKey}";
            }
            else text_custom.Text = keyNames.func;
        }
        else {
            // With a modifier button and no stored func, the box of each stored modifier is
            // checked, and the text becomes the key's byte value when every stored key had a box.
            var indexT = 0;
            for (var i = 0; i < checkKeys.Length; i++) {
                if (!listSystemKey.Contains(checkKeys[i])) continue;

                var cb = FindCheckBox(checkKeys[i]);
                cb.IsChecked = true;
                indexT++;
            }

            if (indexT == listSystemKey.Count) text_custom.Text = $"{(byte)selKey}";
            else if (listSystemKey.Count == 0) text_custom.Text = "";
            else if (indexT == 0) {
                text_custom.Text = $"{(byte)selKey}";
            }
            else {
                if (keyNames.fnkey.Length >= 4) text_custom.Text = $"{1}";
                else text_custom.Text = "";
            }
        }
    }

    /// <summary>
    ///     只能输入数字
    /// </summary>
    private void NumberValidationTextBox(object sender, System.Windows.Input.TextCompositionEventArgs e) {
        // Typed text is rejected unless it matches the pattern from
        // CommWords.NumberValidationTextBox.
        e.Handled = !CommWords.NumberValidationTextBox().IsMatch(e.Text);
    }

    private void IntegerUpDown_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
        // Wheel turns are marked handled unless they come from a Decorator or an
        // AdornedElementPlaceholder, so the event goes no further.
        if (e.OriginalSource as Decorator == null && e.OriginalSource as AdornedElementPlaceholder == null) e.Handled = true;
    }

    private void CTRL_Checked(object sender, RoutedEventArgs e) {
        // A modifier needs a chosen button first. Clearing the box raises CTRL_Unchecked, which
        // lowers checkedCount, never below 0, and removes LeftCtrl from listSystemKey.
        if (selKey == Key.None) {
            System.Windows.MessageBox.Show(Universal.LanguageString(CommWords.common_msgbox_require_assign_button));

            Check_Ctrl.IsChecked = false;
            return;
        }

        // checkedCount counts the checked modifier boxes; btn_key1_Click then rebuilds text_custom
        // from the new combination.
        checkedCount++;
        listSystemKey.Add(Key.LeftCtrl);
        btn_key1_Click(null, null);
    }

    private void CTRL_Unchecked(object sender, RoutedEventArgs e) {
        // The clamp matters because this handler also runs when CTRL_Checked clears a refused box,
        // which never raised the count.
        checkedCount--;
        if (checkedCount < 0) checkedCount = 0;

        listSystemKey.Remove(Key.LeftCtrl);
        btn_key1_Click(null, null);
    }

    private void ALT_Checked(object sender, RoutedEventArgs e) {
        // Same check as CTRL_Checked, for Alt.
        if (selKey == Key.None) {
            System.Windows.MessageBox.Show(Universal.LanguageString(CommWords.common_msgbox_require_assign_button));

            Check_Alt.IsChecked = false;
            return;
        }

        checkedCount++;
        listSystemKey.Add(Key.LeftAlt);
        btn_key1_Click(null, null);
    }

    private void ALT_Unchecked(object sender, RoutedEventArgs e) {
        checkedCount--;
        if (checkedCount < 0) checkedCount = 0;

        listSystemKey.Remove(Key.LeftAlt);
        btn_key1_Click(null, null);
    }

    private void Shift_Checked(object sender, RoutedEventArgs e) {
        if (selKey == Key.None) {
            System.Windows.MessageBox.Show(Universal.LanguageString(CommWords.common_msgbox_require_assign_button));

            Check_Shift.IsChecked = false;
            return;
        }

        checkedCount++;
        listSystemKey.Add(Key.LeftShift);
        btn_key1_Click(null, null);
    }

    private void Shift_Unchecked(object sender, RoutedEventArgs e) {
        checkedCount--;
        if (checkedCount < 0) checkedCount = 0;

        listSystemKey.Remove(Key.LeftShift);
        btn_key1_Click(null, null);
    }

    private void Win_Checked(object sender, RoutedEventArgs e) {
        if (selKey == Key.None) {
            System.Windows.MessageBox.Show(Universal.LanguageString(CommWords.common_msgbox_require_assign_button));

            Check_Win.IsChecked = false;
            return;
        }

        checkedCount++;
        listSystemKey.Add(Key.LWin);
        btn_key1_Click(null, null);
    }

    private void Win_Unchecked(object sender, RoutedEventArgs e) {
        checkedCount--;
        if (checkedCount < 0) checkedCount = 0;

        listSystemKey.Remove(Key.LWin);
        btn_key1_Click(null, null);
    }

    /// <summary>
    /// Rebuilds text_custom for the chosen button and the checked modifiers. For a modifier button
    /// with one box checked, the text is that box's label without '+', e.g. "Ctrl+" gives "Ctrl",
    /// or empty when the box is focused and unchecked. With more boxes checked the text is left as
    /// it is, and with none it is the full label.
    /// </summary>
    private void btn_key1_Click(object sender, RoutedEventArgs e) {
        if (selKey == Key.LeftCtrl) {
            //ctrl
            if (checkedCount == 1) {
                if (Check_Ctrl.IsChecked == false && Check_Ctrl.IsFocused) text_custom.Text = "";
                else text_custom.Text = Check_Ctrl.Content.ToString().Replace("+", "");
            }
            else if (checkedCount > 1) { text_custom.Text = $"{text_custom.Text}";}
            else {
                text_custom.Text = Check_Ctrl.Content.ToString();
            }
        }
        else if (selKey == Key.LeftAlt) {
            //alt
            if (checkedCount == 1)
                if (Check_Alt.IsChecked == false && Check_Alt.IsFocused) text_custom.Text = "";
                else text_custom.Text = Check_Alt.Content.ToString().Replace("+", "");
            else if (checkedCount > 1) text_custom.Text = $"{text_custom.Text}";
            else text_custom.Text = Check_Alt.Content.ToString();
        }
        else if (selKey == Key.LeftShift) {
            //shift
            if (checkedCount == 1)
                if (Check_Shift.IsChecked == false && Check_Shift.IsFocused) text_custom.Text = "";
                else text_custom.Text = Check_Shift.Content.ToString().Replace("+", "");
            else if (checkedCount > 1) text_custom.Text = $"{text_custom.Text}";
            else text_custom.Text = Check_Shift.Content.ToString();
        }
        else if (selKey == Key.LWin) {
            //win
            if (checkedCount == 1) {
                if (Check_Win.IsChecked == false && Check_Win.IsFocused) text_custom.Text = "";
                else text_custom.Text = Check_Win.Content.ToString().Replace("+", "");
            }
            else if (checkedCount > 1) text_custom.Text = $"{text_custom.Text}";
            else text_custom.Text = Check_Win.Content.ToString();
        }
        else {
            // For other buttons, the text is the key's integer value when no modifier is held.
            // Otherwise it is the key's low byte, prefixed by PRESS_POINTER or RELEASE_POINTER
            // when the press or release radio is checked and Win is not.
            if (listSystemKey.Count == 0) {
                text_custom.Text = ((int)selKey).ToString();
            }
            else if (radio_press.IsChecked == true && Functions.CheckAllInCollection(listSystemKey) && !Check_Win.IsChecked == true) {
                text_custom.Text = CommWords.PRESS_POINTER + $"{(byte)selKey}";
            }
            else if (radio_release.IsChecked == true && Functions.CheckAllInCollection(listSystemKey) && !Check_Win.IsChecked == true) {
                text_custom.Text = CommWords.RELEASE_POINTER + $"{(byte)selKey}";
            }
            else text_custom.Text = $"{(byte)selKey}";

            // This second choice sets the final text: Checkplus accepts 2 to 4 checked boxes, and
            // every other case gives the bare byte value.
            if (radio_press.IsChecked == true && Checkplus(checkedCount) && selKey != Key.LWin && !Check_Win.IsChecked == true) {
                text_custom.Text = CommWords.PRESS_POINTER + $"{(byte)selKey}";
            }
            else if (radio_release.IsChecked == true && Checkplus(checkedCount) && selKey != Key.LWin && !Check_Win.IsChecked == true) {
                text_custom.Text = CommWords.RELEASE_POINTER + $"{(byte)selKey}";
            }
            else {
                if (Check_Ctrl.IsChecked == true && Check_Alt.IsChecked == true) text_custom.Text = $"{(byte)selKey}";
                else if (Check_Win.IsChecked == true) {
                    text_custom.Text = $"{(byte)selKey}";
                }
                else text_custom.Text = $"{(byte)selKey}";
            }
        }
    }

    /// <summary>
    ///     赋值按键
    /// </summary>
    private void SaveFuncList() {
        // The work runs on a pool thread while the caller waits on it, and isSaving turns a nested
        // call into a no-op.
        if (!isSaving) {
            isSaving = true;
            Task.Run(() =>
                     {
                         var strCurModule = $"{Extend.recordPath}\\{Config.Configs.Module}.json";
                         var buttonFun = JsonData.buttonFuncList.FirstOrDefault(f => f.key == (int)selKey);
                         // func becomes the text plus a "{key_FunctionType*2}" suffix: text "65",
                         // key 5 and FunctionType 1 give "65{5_1*2}". list_box_SelectionChanged
                         // strips this suffix again for display.
                         var str = $@"{{{buttonFun.key}_{Config.Configs.Param.FunctionType}*2}}";
                         buttonFun.func = text_custom.Text + str;
                         var fnkey = "";
                         var fnkey1 = "";
                         // count is 1 for press, 2 for release, text_count for the custom count
                         // (which must be a number), and 0 otherwise.
                         if (radio_press.IsChecked == true) {
                             buttonFun.count = 1;
                         }
                         else if (radio_release.IsChecked == true) {
                             buttonFun.count = 2;
                         }
                         else if (radio_count.IsChecked == true) buttonFun.count = Convert.ToInt32(text_count.Text);
                         else buttonFun.count = 0;

                         // fnkey takes the last of Ctrl, Alt and Shift found in listSystemKey,
                         // checked in that order. It gets that key's value when its box is checked
                         // and Key.None's value when not; fnkey1 takes Win the same way.
                         if (listSystemKey.Count > 0) {
                             if (listSystemKey.Contains(Key.LeftCtrl)) {
                                 if (Check_Ctrl.IsChecked == true) fnkey = $"{(int)Key.LeftCtrl}";
                                 else fnkey = $"{(int)Key.None}";
                             }

                             if (listSystemKey.Contains(Key.LeftAlt)) {
                                 if (Check_Alt.IsChecked == true) fnkey = $"{(int)Key.LeftAlt}";
                                 else fnkey = $"{(int)Key.None}";
                             }

                             if (listSystemKey.Contains(Key.LeftShift)) {
                                 if (Check_Shift.IsChecked == true) fnkey = $"{(int)Key.LeftShift}";
                                 else fnkey = $"{(int)Key.None}";
                             }

                             if (listSystemKey.Contains(Key.LWin)) {
                                 if (Check_Win.IsChecked == true) fnkey1 = $"{(int)Key.LWin}";
                                 else fnkey1 = $"{(int)Key.None}";
                             }
                             else if (listSystemKey.Count > 1) {
                                 // Without Win and with more than one key, a fnkey still at
                                 // Key.None's value takes the second key of the list. With a
                                 // single key, fnkey1 gets Key.None's value.
                                 if (fnkey.CompareTo($"{(int)Key.None}") == 0) fnkey = $"{(int)listSystemKey[1]}";
                             }
                             else {
                                 fnkey1 = $"{(int)Key.None}";
                             }
                         }
                         else {
                             fnkey = $"{(int)Key.None}";
                             fnkey1 = $"{(int)Key.None}";
                         }

                         // Ctrl together with the Copy, Paste or Save text always gets count 0,
                         // whichever radio was chosen.
                         if (Convert.ToInt32(fnkey) == (int)Key.LeftCtrl && buttonFun.func.Contains(CommWords.Copy_C)) buttonFun.count = 0;

                         if (Convert.ToInt32(fnkey) == (int)Key.LeftCtrl && buttonFun.func.Contains(CommWords.Paste_V)) buttonFun.count = 0;

                         if (Convert.ToInt32(fnkey) == (int)Key.LeftCtrl && buttonFun.func.Contains(CommWords.Save_S)) buttonFun.count = 0;

                         buttonFun.fnkey = fnkey;
                         buttonFun.fnkey1 = fnkey1;

                         // The file is named by Config.Configs.Module, which
                         // list_record_SelectionChanged sets to the profile number, whereas the
                         // other handlers name it by the profile title.
                         FileIO.SaveFile(JsonData.buttonFuncList, strCurModule);
                         return; //不对当前按键进行热键绑定
                     }).Wait();

            isSaving = false;
        }
    }

    #endregion

    #region Global Functions

    private void ClearRadioFunction() {
        radio_cmd.IsChecked = false;
        radio_url.IsChecked = false;
    }

    /// <summary>
    /// The left and right titles swap when interchange contains the other button's value, and the
    /// DPI title then shows the name of C1Key. Contains tests the whole string, not its ';'
    /// entries.
    /// </summary>
    private void RefreshButtonTitle() {
        var rf = list_record.SelectedItem as RecordFiles;
        // Titles are looked up per profile title, so nothing is redrawn without a selected
        // profile.
        if (rf == null) return;
        //鼠标左键
        if (Config.Configs.interchange.Equals(string.Empty) || !Config.Configs.interchange.Contains(((byte)Key.LeftButton).ToString()))
            btn_left_title.Text = Functions.NiceGetButtonFunctionString(((byte)Key.LeftButton).ToString(), rf.title);
        else btn_left_title.Text = Functions.NiceGetButtonFunctionString(((byte)Key.RightButton).ToString(), rf.title);
        //鼠标右键
        if (Config.Configs.interchange.Equals(string.Empty) || !Config.Configs.interchange.Contains(((byte)Key.RightButton).ToString()))
            btn_right_title.Text = Functions.NiceGetButtonFunctionString(((byte)Key.RightButton).ToString(), rf.title);
        else btn_right_title.Text = Functions.NiceGetButtonFunctionString(((byte)Key.LeftButton).ToString(), rf.title);
        //滚轮点击键
        btn_wheel_click_title.Text = Functions.NiceGetButtonFunctionString(((byte)Key.MButton).ToString(), rf.title);
        //DPI调整
        if (Config.Configs.interchange.Equals(string.Empty) || !Config.Configs.interchange.Contains(((byte)Key.DPIKey).ToString()))
            btn_dpi_key_title.Text = Functions.NiceGetButtonFunctionString(((byte)Key.DPIKey).ToString(), rf.title);
        else btn_dpi_key_title.Text = UniversalHelper.GetErgodicKeyForValue((int)Key.C1Key);
        btn_key_4_title.Text = Functions.NiceGetButtonFunctionString(((byte)Key.XButton1).ToString(), rf.title);
        btn_key_5_title.Text = Functions.NiceGetButtonFunctionString(((byte)Key.XButton2).ToString(), rf.title);

        // When interchange holds CZMode.OPEN's value, the count radios and count box are disabled,
        // and the mouse picture's tooltip says macros are not supported.
        if (Config.Configs.interchange.Contains($"{(int)CZMode.OPEN}")) {
            //鼠标宏录制提示
            UniversalHelper.SetToolTip(img_mouse, UniversalHelper.GetLocalizedString(CommWords.mouse_not_support_macro_file));
            radio_default.IsEnabled = false;
            radio_press.IsEnabled = false;
            radio_release.IsEnabled = false;
            radio_count.IsEnabled = false;
            text_count.IsEnabled = false;
        }
        else {
            //鼠标宏录制提示
            UniversalHelper.SetToolTip(img_mouse, UniversalHelper.GetLocalizedString(CommWords.mouse_macro_files));
            radio_default.IsEnabled = true;
            radio_press.IsEnabled = true;
            radio_release.IsEnabled = true;
            radio_count.IsEnabled = true;
            text_count.IsEnabled = true;
        }
    }

    /// <summary>
    ///     按下自定义时设置listSystem的值
    /// </summary>
    private void UpdateCheckButtonState() {
        // Only checks boxes, never clears them. Checking a box that was unchecked raises its
        // Checked handler, which adds the key to listSystemKey again and raises checkedCount.
        if (listSystemKey.Contains(Key.LeftCtrl)) Check_Ctrl.IsChecked = true;
        if (listSystemKey.Contains(Key.LeftAlt)) Check_Alt.IsChecked = true;
        if (listSystemKey.Contains(Key.LeftShift)) Check_Shift.IsChecked = true;
        if (listSystemKey.Contains(Key.LWin)) Check_Win.IsChecked = true;
    }

    /// <summary>
    /// True for 2, 3 or 4, the numbers of checked modifiers for which btn_key1_Click adds the press
    /// or release prefix.
    /// </summary>
    private bool Checkplus(int n) {
        switch (n) {
            case 2:
                return true;
            case 3:
                return true;
            case 4:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Any key other than Ctrl, Alt and Win gets the Shift box.
    /// </summary>
    private System.Windows.Controls.CheckBox FindCheckBox(Key key) {
        if (key == Key.LeftCtrl) return Check_Ctrl;

        if (key == Key.LeftAlt) return Check_Alt;

        if (key == Key.LWin) return Check_Win;

        return Check_Shift;
    }

    public class PreExe {
        /// <summary>
        /// Reads the first {...} group, then the count in [...] and the program in &lt;...&gt; with
        /// all spaces removed: "x{[3]&lt;my app.exe&gt;}" gives count 3 and strExe "myapp.exe".
        /// Convert throws when no [number] is found.
        /// </summary>
        public PreExe(string str) {
            var regx = new Regex(@"\{(.+?)\}");
            var match = regx.Match(str);

            var value = match.Groups[1].Value;

            regx = new Regex(@"\[(.+?)\]");
            match = regx.Match(value);

            count = Convert.ToInt32(match.Groups[1].Value);

            regx = new Regex(@"(?<=<)(.+?)(?=>)");
            match = regx.Match(value);
            strExe = match.Groups[1].Value.Trim().Replace(" ", "");
        }

        /// <summary>
        /// Leaves the default values below, which the subclasses' constructors also start from.
        /// </summary>
        public PreExe() { }

        public string strExe { get; set; } = " https://www.bing.com/";
        public int count { get; set; } = 1;
    }

    public class RunExe : PreExe {
        /// <summary>
        /// Expects "|||" followed by the count digit, with "|||" before the program:
        /// "|||2|||calc.exe" gives count 2 and strExe "calc.exe". Only one count digit is read.
        /// </summary>
        public RunExe(string str) {
            var count = new Regex(@"^\|\|\|\d").Match(str).ToString();
            this.count = Convert.ToInt32(count.Replace("|||", ""));
            strExe = new Regex(@"\d\|\|\|(.+?)$", RegexOptions.Multiline).Matches(str)[0].ToString().Replace($"{this.count}|||", "");
        }
    }

    public class UrlExe : PreExe {
        /// <summary>
        /// Reads a one-digit count in leading brackets and, inside the {...} group, takes the text
        /// after "--" as strUrlExe: "[1]{ app.exe --page}" gives count 1 and strUrlExe "page".
        /// </summary>
        public UrlExe(string str) {
            var regx = new Regex(@"^\[\d\]");
            var match = regx.Match(str);
            count = Convert.ToInt32(match.ToString().Replace("[", "").Replace("]", ""));

            regx = new Regex(@"\{(.+?)\}");
            match = regx.Match(str);
            var arrStr = match.Groups[1].Value;

            regx = new Regex(@"^( |).*(\s+|)(?=--)");
            match = regx.Match(arrStr);
            strExe = match.Groups[1].Value.Trim().Replace(" ", "");

            regx = new Regex(@"(?<=--)(.+?)(?=$)");
            match = regx.Match(arrStr);
            strUrlExe = match.Groups[1].Value;
        }

        public string strUrlExe { get; set; } = " https://www.bing.com/";
    }

    #endregion

    /// <summary>
    /// Remembers the chosen macro with its title and content for Save_Click; button_select must
    /// already be set.
    /// </summary>
    private void combo_Macros_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        var selectIndex = combo_Macros.SelectedIndex;
        if (selectIndex < 0) return;
        selKey = (Key)((string)button_select.Tag).ToEnumInt(typeof(Key));
        curMacro = JsonData.mouseMacro[selectIndex];
        curMacroTitle = JsonData.mouseMacro[selectIndex].title;
        curMacroCode = JsonData.mouseMacro[selectIndex].content;
    }

    /// <summary>
    /// Needs a chosen macro. A button Tag of "" stops here, while a null Tag keeps the previous
    /// selKey. The button's func becomes the macro title, the list is saved to the profile file,
    /// and then the macro is played. Without a selected profile, func is changed in memory but
    /// nothing is saved or played.
    /// </summary>
    private void Save_Click(object sender, RoutedEventArgs e) {
        if (curMacro == null) return;
        if (combo_Macros.SelectedIndex < 0) return;
        if (button_select?.Tag is string { Length: 0 }) return;
        if (button_select?.Tag != null) selKey = ((string)button_select.Tag).ToEnumKey();

        JsonData.buttonFuncList.FirstOrDefault(b => b.key == (int)selKey).func = $"{curMacroTitle}";
        var rFiles = list_record.SelectedItem as RecordFiles;
        if (rFiles == null) return;

        FileIO.SaveFile(JsonData.buttonFuncList, $"{Extend.recordPath}\\{rFiles.title.Substring(rFiles.title.Length - 1)}.json");
        var final = new FinalExecute();
        final.PlayMacro(curMacro);
    }
}
