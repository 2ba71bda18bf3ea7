/*
 * Handles a click on one of the page's mouse-button selectors. It makes the clicked button the
 * current selection, restores the previous button's look and rebuilds the editor panel for the new
 * one. The predefined-key list, macro combo and preset-text combo are refilled from JsonData, and
 * the list entry matching the button's label is selected. If that entry is the custom one, the
 * prefix of the button's stored config code picks the tab and fills its controls; otherwise the
 * first tab opens with the custom area collapsed.
 */
using ML9Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using IxmeNia.Common;
using static ML9Driver.Universal;

namespace IxmeNia
{
    public partial class PageButton : Page
    {
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The previous selection is kept so its visual state can be reset after button_select
            // is replaced.
            Button button_select_last = null;
            if (button_select != null)
                button_select_last = button_select;
            button_select = (Button)sender;
            curMacroTitle = null;
            // Button_MouseLeave is called directly with null event args to undo the old button's
            // highlight.
            if (button_select_last != null) Button_MouseLeave(button_select_last, null);
            // Tag must hold integer text, or int.Parse throws.
            curSelectKeyTag = int.Parse(button_select.Tag.ToString());
            tabview.Visibility = Visibility.Visible;
            TextBlock tag = (TextBlock)button_select.Content;
            // The list is rebuilt on every click. It skips the entries named "Left" and "Right"
            // and always ends with "DPI".
            listPredefine = new List<string>();
            foreach (PredefinedKey predefinedKey in JsonData.predefinedKeys)
            {
                if (predefinedKey.name != "Left" && predefinedKey.name != "Right") listPredefine.Add(predefinedKey.name);
            }
            listPredefine.Add("DPI");
            // A label equal to the localized DPI text is looked up as the localized default entry.
            // Any other label is matched by its own text.
            PredefinedKey predefined = JsonData.predefinedKeys.FirstOrDefault(p => p.name == (((TextBlock)button_select.Content).Text == LanguageString("button_dpi") ? LanguageString("button_default") : ((TextBlock)button_select.Content).Text));
            // With no match, the last entry of predefinedKeys is selected instead.
            if (predefined == null) { predefined = JsonData.predefinedKeys[JsonData.predefinedKeys.Count - 1]; }
            list_box.SelectedItem = predefined;
            list_box.ScrollIntoView(predefined);
            combo_Macros.Items.Clear();
            foreach (Macro macro in JsonData.mouseMacro)
            {
                combo_Macros.Items.Add(macro.title);
            }
            combo_Preset.Items.Clear();
            foreach (PresetText macro in JsonData.mousePresetText)
            {
                combo_Preset.Items.Add(macro.title);
            }
            // Cleared here so that only the macro branch below leaves a code in curMacroCode.
            curMacroCode = "";
            bool bIsRunProg = false;
            String mKey = "";
            String mMark = "";
            String mKeyCmd = "";
            String repeatNum = "";
            if (predefined.name == LanguageString("button_custom"))
            {
                // Tags "1", "2", "3", "6", "7" and "8" map to config entries. Any other tag, for
                // example "4", leaves mKey empty, so no prefix test matches and the final else
                // branch runs.
                switch (button_select.Tag)
                {
                    case "1":
                        mKey = Config.Configs.Param.left.code;
                        mMark = Config.Configs.Param.left.message;
                        mKeyCmd = Config.Configs.Param.left.title;
                        repeatNum = Config.Configs.Param.left.macro_loop_count;
                        break;
                    case "2":
                        mKey = Config.Configs.Param.right.code;
                        mMark = Config.Configs.Param.right.message;
                        mKeyCmd = Config.Configs.Param.right.title;
                        repeatNum = Config.Configs.Param.right.macro_loop_count;
                        break;
                    case "3":
                        mKey = Config.Configs.Param.wheel_click.code;
                        mMark = Config.Configs.Param.wheel_click.message;
                        mKeyCmd = Config.Configs.Param.wheel_click.title;
                        repeatNum = Config.Configs.Param.wheel_click.macro_loop_count;
                        break;
                    case "6":
                        mKey = Config.Configs.Param.key_5.code;
                        mMark = Config.Configs.Param.key_5.message;
                        mKeyCmd = Config.Configs.Param.key_5.title;
                        repeatNum = Config.Configs.Param.key_5.macro_loop_count;
                        break;
                    case "7":
                        mKey = Config.Configs.Param.key_4.code;
                        mMark = Config.Configs.Param.key_4.message;
                        mKeyCmd = Config.Configs.Param.key_4.title;
                        repeatNum = Config.Configs.Param.key_4.macro_loop_count;
                        break;
                    case "8":
                        mKey = Config.Configs.Param.dpi_key.code;
                        mMark = Config.Configs.Param.dpi_key.message;
                        mKeyCmd = Config.Configs.Param.dpi_key.title;
                        repeatNum = Config.Configs.Param.dpi_key.macro_loop_count;
                        break;
                }
                // A "10" prefix marks a macro: the full code becomes curMacroCode and the macro
                // tab (index 1) opens.
                if (mKey.StartsWith("10"))
                {
                    curMacroCode = mKey;
                    InitTabStartup();
                    text_custom.Text = "";
                    Tab_Default.SelectedIndex = 1;
                    combo_Macros.SelectedItem = mKeyCmd;
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    // All radios are cleared and the count box is reset to "3" before the switch,
                    // so only the count case overrides it.
                    text_count.Text = "3";
                    // An empty loop count is treated as 0, which selects the default radio.
                    if (repeatNum == "")
                    {
                        repeatNum = "0";
                    }
                    // 0 selects default, 10001 press and 10002 release. Any other number selects
                    // count and shows it, so "5" checks radio_count and sets text_count to "5".
                    // Non-numeric text makes int.Parse throw.
                    switch (int.Parse(repeatNum))
                    {
                        case 0:
                            radio_default.IsChecked = true;
                            break;
                        case 10001:
                            radio_press.IsChecked = true;
                            break;
                        case 10002:
                            radio_release.IsChecked = true;
                            break;
                        default:
                            radio_count.IsChecked = true;
                            text_count.Text = repeatNum.ToString();
                            break;
                    }
                }
                else if (mKey.StartsWith("062"))
                {
                    // The "062" test must come before the "06" test, because every "062" code also
                    // starts with "06". These codes open the preset-text tab (index 3).
                    InitTabStartup();
                    Tab_Default.SelectedIndex = 3;
                    combo_Preset.SelectedItem = mKeyCmd;
                }
                else if (mKey.StartsWith("06"))
                {
                    // The remaining "06" codes open tab 2, in either run-program or URL mode.
                    Tab_Default.SelectedIndex = 2;
                    // A title equal to the localized run-program text enables the exe controls and
                    // shows the stored message as the path. Any other title enables the URL
                    // controls and shows the message as the URL.
                    if (mKeyCmd == LanguageString("button_run_program"))
                    {
                        radio_cmd.IsChecked = true;
                        text_exe.IsEnabled = true;
                        button_exe.IsEnabled = true;
                        text_exe.Text = mMark;
                        radio_url.IsChecked = false;
                        text_url.IsEnabled = false;
                        txtInit = true;
                        text_url.Text = "";
                    }
                    else
                    {
                        radio_cmd.IsChecked = false;
                        text_exe.IsEnabled = false;
                        button_exe.IsEnabled = false;
                        text_exe.Text = "";
                        radio_url.IsChecked = true;
                        text_url.IsEnabled = true;
                        txtInit = false;
                        text_url.Text = mMark;
                    }
                }
                else
                {
                    // Any other code, including the empty one from an unmapped tag, opens tab 0
                    // and lets MatchCustomKey fill it.
                    Tab_Default.SelectedIndex = 0;
                    InitTabStartup();
                    MatchCustomKey();
                }
            }
            else
            {
                // For a predefined entry, only tab 0 is shown and the custom editor stays hidden.
                Tab_Default.SelectedIndex = 0;
                custom.Visibility = Visibility.Collapsed;
                InitTabStartup();
            }
        }
    }
}
