/*
 * When a mouse-button tile is clicked, the handler makes it the current selection, rebuilds the
 * predefined-function list and the macro and preset combo boxes from Common.JsonData, and then
 * restores the editor's tabs and inputs from what is stored for that button. It first resets the
 * previously selected tile, then matches the clicked tile's caption to a predefined key. If that
 * key is the custom entry, it reads code, title, message and loop count from the config slot
 * picked by the tile's Tag and branches on the code's prefix to choose a tab. Fields such as
 * button_select, curSelectKeyTag, curMacroCode, curMacroTitle, listPredefine and txtInit are
 * shared with the page's other handlers.
 */
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace ML903SNearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton
    {
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button oldButton = null;
            // Keep the old selection before overwriting button_select, so it can still be reset
            // below.
            if (button_select != null) oldButton = button_select;
            button_select = (Button)sender;
            curMacroTitle = null;
            // The mouse-leave handler is invoked on the previous tile with null event args, after
            // button_select already points at the new tile.
            if (oldButton != null) Button_MouseLeave(oldButton, null);
            // Tag must hold an integer string, or int.Parse throws here.
            curSelectKeyTag = int.Parse(button_select.Tag.ToString());
            tabview.Visibility = Visibility.Visible;
            TextBlock txt = (TextBlock)button_select.Content;
            listPredefine = new System.Collections.Generic.List<string>();
            // Entries named "Left" and "Right" are skipped, and "DPI" is appended after the loop,
            // so the list ends with DPI.
            foreach (ML9Driver.PredefinedKey key in Common.JsonData.predefinedKeys)
            {
                if (key.name != "Left" && key.name != "Right")
                {
                    listPredefine.Add(key.name);
                }
            }
            listPredefine.Add("DPI");
            // The tile's caption is matched by name; a caption equal to the localized button_dpi
            // text is looked up as button_default instead.
            ML9Driver.PredefinedKey select_key = Common.JsonData.predefinedKeys.FirstOrDefault(p => {
                string btn = ((TextBlock)button_select.Content).Text;
                if (btn == ML9Driver.Universal.LanguageString("button_dpi")) btn = ML9Driver.Universal.LanguageString("button_default");
                return p.name == btn;
            });
            // With no match, the last predefined key is used; this indexing throws if
            // predefinedKeys is empty.
            if (select_key == null) select_key = Common.JsonData.predefinedKeys[Common.JsonData.predefinedKeys.Count-1];
            list_box.SelectedItem = select_key;
            list_box.ScrollIntoView(select_key);
            combo_Macros.Items.Clear();
            foreach (Macro macro in Common.JsonData.mouseMacro)
            {
                combo_Macros.Items.Add(macro.title);
            }
            combo_Preset.Items.Clear();
            foreach (PresetText preset in Common.JsonData.mousePresetText)
            {
                combo_Preset.Items.Add(preset.title);
            }
            // Cleared here so that only the macro branch (code prefix "10") leaves a value in
            // curMacroCode.
            curMacroCode = "";
            string keyCode = string.Empty;
            string keyMacro = string.Empty;
            string exeLink = string.Empty;
            string pressType = string.Empty;
            if (select_key.name == ML9Driver.Universal.LanguageString("button_custom"))
            {
                // Tags map to config slots: "1" left, "2" right, "3" wheel_click, "6" key_5, "7"
                // key_4, "8" dpi_key. Any other tag leaves all four strings empty, so keyCode ""
                // matches no prefix and falls to the last else.
                switch (button_select.Tag as string)
                {
                    case "1":
                        keyCode = Common.Config.Configs.Param.left.code;
                        keyMacro = Common.Config.Configs.Param.left.title;
                        exeLink = Common.Config.Configs.Param.left.message;
                        pressType = Common.Config.Configs.Param.left.macro_loop_count;
                        break;
                    case "2":
                        keyCode = Common.Config.Configs.Param.right.code;
                        keyMacro = Common.Config.Configs.Param.right.title;
                        exeLink = Common.Config.Configs.Param.right.message;
                        pressType = Common.Config.Configs.Param.right.macro_loop_count;
                        break;
                    case "3":
                        keyCode = Common.Config.Configs.Param.wheel_click.code;
                        keyMacro = Common.Config.Configs.Param.wheel_click.title;
                        exeLink = Common.Config.Configs.Param.wheel_click.message;
                        pressType = Common.Config.Configs.Param.wheel_click.macro_loop_count;
                        break;
                    case "6":
                        keyCode = Common.Config.Configs.Param.key_5.code;
                        keyMacro = Common.Config.Configs.Param.key_5.title;
                        exeLink = Common.Config.Configs.Param.key_5.message;
                        pressType = Common.Config.Configs.Param.key_5.macro_loop_count;
                        break;
                    case "7":
                        keyCode = Common.Config.Configs.Param.key_4.code;
                        keyMacro = Common.Config.Configs.Param.key_4.title;
                        exeLink = Common.Config.Configs.Param.key_4.message;
                        pressType = Common.Config.Configs.Param.key_4.macro_loop_count;
                        break;
                    case "8":
                        keyCode = Common.Config.Configs.Param.dpi_key.code;
                        keyMacro = Common.Config.Configs.Param.dpi_key.title;
                        exeLink = Common.Config.Configs.Param.dpi_key.message;
                        pressType = Common.Config.Configs.Param.dpi_key.macro_loop_count;
                        break;
                }
                // Prefix "10" selects the macro tab (index 1); the stored title selects the macro
                // in combo_Macros.
                if (keyCode.StartsWith("10"))
                {
                    curMacroCode = keyCode;
                    InitTabStartup();
                    text_custom.Text = "";
                    Tab_Default.SelectedIndex = 1;
                    combo_Macros.SelectedItem = keyMacro;
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    // The count box is reset to "3" first, so it shows 3 unless the stored loop
                    // count is a plain repeat count.
                    text_count.Text = "3";
                    // An empty loop count is read as 0; a non-numeric value would make int.Parse
                    // throw.
                    if (pressType == "") pressType = "0";
                    // 0 means default, 10001 press, 10002 release; any other value, e.g. "5",
                    // checks the count radio and shows 5.
                    switch (int.Parse(pressType))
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
                            text_count.Text = pressType.ToString();
                            break;
                    }
                }
                else if (keyCode.StartsWith("062"))
                {
                    InitTabStartup();
                    Tab_Default.SelectedIndex = 3;
                    combo_Preset.SelectedItem = keyMacro;
                }
                else if (keyCode.StartsWith("06"))
                {
                    Tab_Default.SelectedIndex = 2;
                    // A title equal to the localized run-program text means the message is an
                    // executable path; any other title treats the message as a URL. The inactive
                    // input is disabled and emptied.
                    if (keyMacro == ML9Driver.Universal.LanguageString("button_run_program"))
                    {
                        radio_cmd.IsChecked = true;
                        text_exe.IsEnabled = true;
                        button_exe.IsEnabled = true;
                        text_exe.Text = exeLink;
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
                        text_url.Text = exeLink;
                    }
                }
                else
                {
                    // Any other custom code opens tab 0, and MatchCustomKey runs after
                    // InitTabStartup.
                    Tab_Default.SelectedIndex = 0;
                    InitTabStartup();
                    MatchCustomKey();
                }
            }
            else
            {
                // A non-custom predefined key also opens tab 0 but collapses the custom panel.
                Tab_Default.SelectedIndex = 0;
                custom.Visibility = Visibility.Collapsed;
                InitTabStartup();
            }
        }
    }
}
