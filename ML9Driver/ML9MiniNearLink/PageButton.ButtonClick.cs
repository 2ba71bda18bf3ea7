/*
 * Handles a click on one of the mouse-button tiles by making it the selected button, restoring the
 * previously selected tile's look, and filling the editing panel for it. It picks the predefined
 * key whose name matches the tile's text, falling back to the last predefined key, and reloads the
 * macro and preset combo boxes from JsonData. When that key is the custom entry, the code saved in
 * Config for the button's tag decides by its prefix which tab opens and which controls are filled.
 */
using ML9Driver;
using ML9MiniNearLink.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ML9MiniNearLink
{
    public partial class PageButton : Page
    {
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The previous selection is captured before button_select is overwritten, so
            // Button_MouseLeave can still be applied to the old tile.
            Button btn = null;
            if (button_select != null)
            {
                btn = button_select;
            }
            button_select = (Button)sender;
            curMacroTitle = null;
            if (btn != null)
            {
                Button_MouseLeave(btn, null);
            }
            // Tag must hold integer text, or int.Parse throws a FormatException.
            curSelectKeyTag = int.Parse(button_select.Tag.ToString());
            tabview.Visibility = Visibility.Visible;
            var txtblock = (TextBlock)button_select.Content;
            // The picker list leaves out the entries named "Left" and "Right" and always ends with
            // an extra "DPI" entry.
            listPredefine = new List<string>();
            foreach (var item in JsonData.predefinedKeys)
            {
                if (item.name != "Left" && item.name != "Right")
                {
                    listPredefine.Add(item.name);
                }
            }
            listPredefine.Add("DPI");
            // A tile showing the localized "button_dpi" text is matched against the predefined key
            // named by "button_default" instead.
            var pdk = JsonData.predefinedKeys.FirstOrDefault(p => {
                string v = ((TextBlock)button_select.Content).Text;
                if (v == ML9Driver.Universal.LanguageString("button_dpi"))
                {
                    v = ML9Driver.Universal.LanguageString("button_default");
                }
                return p.name == v;
            });
            if (pdk == null)
            {
                // With no match the last predefined key is used, so predefinedKeys must not be
                // empty here or the index is -1 and throws.
                pdk = JsonData.predefinedKeys[JsonData.predefinedKeys.Count - 1];
            }
            list_box.SelectedItem = pdk;
            list_box.ScrollIntoView(pdk);
            combo_Macros.Items.Clear();
            foreach (var m in JsonData.mouseMacro)
            {
                combo_Macros.Items.Add(m.title);
            }
            combo_Preset.Items.Clear();
            foreach (var m in JsonData.mousePresetText)
            {
                combo_Preset.Items.Add(m.title);
            }
            curMacroCode = "";
            bool ret = false;
            string macro_code = "", macro_title = "", macro_message = "", macro_data = "";
            if (pdk.name == ML9Driver.Universal.LanguageString("button_custom"))
            {
                // The as-cast gives null for a non-string Tag, and tags other than 1, 2, 3, 6, 7
                // and 8 match no case, so the macro fields stay "" and the final else branch runs.
                switch (button_select.Tag as string)
                {
                    case "1":
                        macro_title = Config.Configs.Param.left.title;
                        macro_code = Config.Configs.Param.left.code;
                        macro_message = Config.Configs.Param.left.message;
                        macro_data = Config.Configs.Param.left.macro_loop_count;
                        break;
                    case "2":
                        macro_title = Config.Configs.Param.right.title;
                        macro_code = Config.Configs.Param.right.code;
                        macro_message = Config.Configs.Param.right.message;
                        macro_data = Config.Configs.Param.right.macro_loop_count;
                        break;
                    case "3":
                        macro_title = Config.Configs.Param.wheel_click.title;
                        macro_code = Config.Configs.Param.wheel_click.code;
                        macro_message = Config.Configs.Param.wheel_click.message;
                        macro_data = Config.Configs.Param.wheel_click.macro_loop_count;
                        break;
                    case "6":
                        macro_title = Config.Configs.Param.key_5.title;
                        macro_code = Config.Configs.Param.key_5.code;
                        macro_message = Config.Configs.Param.key_5.message;
                        macro_data = Config.Configs.Param.key_5.macro_loop_count;
                        break;
                    case "7":
                        macro_title = Config.Configs.Param.key_4.title;
                        macro_code = Config.Configs.Param.key_4.code;
                        macro_message = Config.Configs.Param.key_4.message;
                        macro_data = Config.Configs.Param.key_4.macro_loop_count;
                        break;
                    case "8":
                        macro_title = Config.Configs.Param.dpi_key.title;
                        macro_code = Config.Configs.Param.dpi_key.code;
                        macro_message = Config.Configs.Param.dpi_key.message;
                        macro_data = Config.Configs.Param.dpi_key.macro_loop_count;
                        break;
                }
                // The prefix checks run in order, and "062" is tested before "06" because any code
                // starting with "062" also starts with "06".
                if (macro_code.StartsWith("10"))
                {
                    curMacroCode = macro_code;
                    InitTabStartup();
                    text_custom.Text = ""; Tab_Default.SelectedIndex = 1;
                    combo_Macros.SelectedItem = macro_title;
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    // The count box is reset to "3" and only overwritten when a stored loop count
                    // is shown.
                    text_count.Text = "3";
                    // An empty loop count is read as 0, the default mode.
                    if (macro_data == "")
                    {
                        macro_data = "0";
                    }
                    // 0 selects default, 10001 press and 10002 release; any other number selects
                    // the count radio and shows it, so "5" gives radio_count checked and
                    // text_count "5". Non-numeric text throws.
                    switch (int.Parse(macro_data))
                    {
                        case 0: radio_default.IsChecked = true; break;
                        case 10001: radio_press.IsChecked = true; break;
                        case 10002: radio_release.IsChecked = true; break;
                        default: radio_count.IsChecked = true; text_count.Text = macro_data.ToString(); break;
                    }
                }
                else if (macro_code.StartsWith("062"))
                {
                    InitTabStartup();
                    Tab_Default.SelectedIndex = 3;
                    // Selecting by title only works if the saved title is still among the preset
                    // titles just added to combo_Preset.
                    combo_Preset.SelectedItem = macro_title;
                }
                else if (macro_code.StartsWith("06"))
                {
                    Tab_Default.SelectedIndex = 2;
                    // The saved title alone separates the run-program case from the URL case, and
                    // the matching text box receives the stored message while the other is cleared
                    // and disabled.
                    if (macro_title == ML9Driver.Universal.LanguageString("button_run_program"))
                    {
                        radio_cmd.IsChecked = true;
                        text_exe.IsEnabled = true;
                        button_exe.IsEnabled = true;
                        text_exe.Text = macro_message;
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
                        text_url.Text = macro_message;
                    }
                }
                else
                {
                    // Codes without a known prefix open the first tab and are handed to
                    // MatchCustomKey after the startup reset.
                    Tab_Default.SelectedIndex = 0;
                    InitTabStartup();
                    MatchCustomKey();
                }
            }
            else
            {
                Tab_Default.SelectedIndex = 0;
                // For any non-custom key the custom panel is hidden and the first tab is shown.
                custom.Visibility = Visibility.Collapsed;
                InitTabStartup();
            }
        }
    }
}
