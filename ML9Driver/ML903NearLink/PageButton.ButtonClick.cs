/*
 * Handles a click on one of the page's mouse-button tiles. It makes that tile the current
 * selection, restores the previously selected tile through Button_MouseLeave, and refills the key
 * list and the macro and preset combo boxes from JsonData. It then finds the predefined key whose
 * name matches the tile's caption and selects it in list_box. When that key is the custom entry,
 * the tile's Tag picks which button slot of Config.Configs.Param to read, and the prefix of the
 * stored code decides which Tab_Default tab is shown and how its controls are filled.
 */
using ML903NearLink.Common;
using ML9Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
namespace ML903NearLink
{
    public partial class PageButton : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector
    {
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The old selection is kept so that its appearance can be reset after button_select
            // moves to the new tile.
            System.Windows.Controls.Button btnOld = null;
            if(button_select != null) {
                btnOld = button_select;
            }
            button_select = ((System.Windows.Controls.Button)sender);
            curMacroTitle = null;
            // The leave handler runs on the old tile only after button_select has changed, so that
            // tile is no longer the selection when its hover state is undone.
            if(btnOld != null) {
                this.Button_MouseLeave(btnOld, null);
            }
            // Tag must hold an integer string; otherwise int.Parse throws and nothing below runs.
            this.curSelectKeyTag = int.Parse(button_select.Tag.ToString());
            this.tabview.Visibility = System.Windows.Visibility.Visible;
            TextBlock curTBK = (TextBlock)button_select.Content;
            // The list is rebuilt on every click: each predefined key name except Left and Right,
            // followed by an extra DPI entry.
            this.listPredefine = new System.Collections.Generic.List<string>();
            foreach(PredefinedKey predef in JsonData.predefinedKeys) {
                if(predef.name != "Left" && predef.name != "Right") {
                    this.listPredefine.Add(predef.name);
                }
            }
            this.listPredefine.Add("DPI");
            // The tile caption is compared with each key name, and a caption equal to the
            // localized DPI label is looked up under the localized default label instead.
            PredefinedKey predefinedKey = System.Linq.Enumerable.FirstOrDefault<PredefinedKey>(JsonData.predefinedKeys, (PredefinedKey p) => {
                string str = ((TextBlock)button_select.Content).Text;
                if(str == Universal.LanguageString("button_dpi"))
                    str = Universal.LanguageString("button_default");
                return p.name == str;
            });
            // With no match, the last predefined key is used as the fallback selection.
            if(predefinedKey == null) {
                predefinedKey = JsonData.predefinedKeys[JsonData.predefinedKeys.Count - 1];
            }
            this.list_box.SelectedItem = predefinedKey;
            this.list_box.ScrollIntoView(predefinedKey);
            // Both combo boxes are cleared before refilling so that repeated clicks do not
            // duplicate titles. They hold only titles, which the branches below select by name.
            combo_Macros.Items.Clear();
            foreach(Macro macro in JsonData.mouseMacro) {
                combo_Macros.Items.Add(macro.title);
            }
            combo_Preset.Items.Clear();
            foreach(PresetText dbItem in JsonData.mousePresetText) {
                combo_Preset.Items.Add(dbItem.title);
            }
            // The field is reset here and set again only in the macro branch, so for every other
            // code it stays empty.
            this.curMacroCode = "";
            string curMacroCode = "";
            string curMacroName = "";
            string curRun = "";
            string curScript = "";
            if(predefinedKey.name == Universal.LanguageString("button_custom")) {
                // Tag is read with as string, so only string tags match. Tags 4 and 5 have no
                // case, and for them all four locals stay empty, which leads to the last else
                // branch below.
                switch(button_select.Tag as string) {
                    case "1":
                    curMacroName = (string)Config.Configs.Param.left.title;
                    curMacroCode = (string)Config.Configs.Param.left.code;
                    curRun = (string)Config.Configs.Param.left.macro_loop_count;
                    curScript = (string)Config.Configs.Param.left.message;
                    break;
                    case "2":
                    curMacroName = (string)Config.Configs.Param.right.title;
                    curMacroCode = (string)Config.Configs.Param.right.code;
                    curRun = (string)Config.Configs.Param.right.macro_loop_count;
                    curScript = (string)Config.Configs.Param.right.message;
                    break;
                    case "3":
                    curMacroName = (string)Config.Configs.Param.wheel_click.title;
                    curMacroCode = (string)Config.Configs.Param.wheel_click.code;
                    curRun = (string)Config.Configs.Param.wheel_click.macro_loop_count;
                    curScript = (string)Config.Configs.Param.wheel_click.message;
                    break;
                    case "6":
                    curMacroName = (string)Config.Configs.Param.key_5.title;
                    curMacroCode = (string)Config.Configs.Param.key_5.code;
                    curRun = (string)Config.Configs.Param.key_5.macro_loop_count;
                    curScript = (string)Config.Configs.Param.key_5.message;
                    break;
                    case "7":
                    curMacroName = (string)Config.Configs.Param.key_4.title;
                    curMacroCode = (string)Config.Configs.Param.key_4.code;
                    curRun = (string)Config.Configs.Param.key_4.macro_loop_count;
                    curScript = (string)Config.Configs.Param.key_4.message;
                    break;
                    case "8":
                    curMacroName = (string)Config.Configs.Param.dpi_key.title;
                    curMacroCode = (string)Config.Configs.Param.dpi_key.code;
                    curRun = (string)Config.Configs.Param.dpi_key.macro_loop_count;
                    curScript = (string)Config.Configs.Param.dpi_key.message;
                    break;
                }
                // The prefix chooses the tab: 10 opens the macro tab, 062 the preset tab, 06 the
                // program or URL tab, and anything else, including an empty code, the default tab.
                // 062 is tested before 06 because every 062 code also starts with 06.
                if(curMacroCode.StartsWith("10")) {
                    this.curMacroCode = curMacroCode;
                    this.InitTabStartup();
                    this.text_custom.Text = "";
                    this.Tab_Default.SelectedIndex = 1;
                    this.combo_Macros.SelectedItem = curMacroName;
                    this.radio_default.IsChecked = new System.Nullable<bool>(false);
                    this.radio_release.IsChecked = new System.Nullable<bool>(false);
                    this.radio_press.IsChecked = new System.Nullable<bool>(false);
                    this.radio_count.IsChecked = new System.Nullable<bool>(false);
                    // All four radios are cleared and the count box is set to 3, so exactly one
                    // radio ends up checked and the box shows 3 unless a count is stored.
                    this.text_count.Text = "3";
                    if(curRun == "")
                        curRun = "0";
                    // The loop value maps to a mode: 0 is default, 10001 is press, 10002 is
                    // release, and any other integer is a repeat count. For example, 5 checks
                    // radio_count and shows 5. A non-numeric value makes int.Parse throw.
                    switch(int.Parse(curRun)) {
                        case 0:
                        this.radio_default.IsChecked = new System.Nullable<bool>(true);
                        break;
                        case 10001:
                        this.radio_press.IsChecked = new System.Nullable<bool>(true);
                        break;
                        case 10002:
                        this.radio_release.IsChecked = new System.Nullable<bool>(true);
                        break;
                        default:
                        this.radio_count.IsChecked = new System.Nullable<bool>(true);
                        this.text_count.Text = curRun.ToString();
                        break;
                    }
                } else if(curMacroCode.StartsWith("062")) {
                    this.InitTabStartup();
                    this.Tab_Default.SelectedIndex = 3;
                    combo_Preset.SelectedItem = curMacroName;
                } else if(curMacroCode.StartsWith("06")) {
                    this.Tab_Default.SelectedIndex = 2;
                    // The localized run-program title selects the executable fields and puts the
                    // stored message into text_exe. Any other title is treated as a URL and fills
                    // text_url instead, and txtInit records which of the two was chosen.
                    if(curMacroName == Universal.LanguageString("button_run_program")) {
                        this.radio_cmd.IsChecked = new System.Nullable<bool>(true);
                        this.text_exe.IsEnabled = true;
                        this.button_exe.IsEnabled = true;
                        this.text_exe.Text = curScript;
                        this.radio_url.IsChecked = new System.Nullable<bool>(false);
                        this.text_url.IsEnabled = false;
                        this.txtInit = true;
                        this.text_url.Text = "";
                    } else {
                        this.radio_cmd.IsChecked = new System.Nullable<bool>(false);
                        this.text_exe.IsEnabled = false;
                        this.button_exe.IsEnabled = false;
                        this.text_exe.Text = "";
                        this.radio_url.IsChecked = new System.Nullable<bool>(true);
                        this.text_url.IsEnabled = true;
                        this.txtInit = false;
                        this.text_url.Text = curScript;
                    }
                } else {
                    // Codes with no recognized prefix are shown on the default tab and matched
                    // back to a key by MatchCustomKey.
                    this.Tab_Default.SelectedIndex = 0;
                    this.InitTabStartup();
                    this.MatchCustomKey();
                }
            } else {
                // A non-custom key needs no stored slot data, so the custom panel is hidden and
                // the default tab is shown.
                this.Tab_Default.SelectedIndex = 0;
                this.custom.Visibility = System.Windows.Visibility.Hidden;
                this.InitTabStartup();
            }
        }
    }
}
