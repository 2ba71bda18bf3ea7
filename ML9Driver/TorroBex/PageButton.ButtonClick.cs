/*
 * Handles a click on one of the page's mapping buttons. It makes the clicked button the current
 * selection and resets the previous one through the mouse-leave handler. It then shows the tab
 * view, rebuilds the predefined-key names and selects the list entry matching the button's
 * caption. It refills the macro and preset combo boxes. When that entry is the custom one, it
 * loads the button's stored title, code, message and loop count from the configuration and opens
 * the tab that the code's prefix selects.
 */
using TorroBex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TorroBex
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The previous selection is kept before button_select is overwritten so that it can
            // still be reset afterwards.
            Button b = null;
            if (button_select != null)
            {
                b = button_select;
            }
            button_select = (Button)(sender);
            curMacroTitle = null;
            if (b != null)
            {
                // The mouse-leave handler is called directly with null event args to put the old
                // button back to its normal look.
                Button_MouseLeave(b, null);
            }
            // The Tag must hold an integer string: a tag of "6" gives 6, and a non-numeric tag
            // throws FormatException.
            curSelectKeyTag = int.Parse(button_select.Tag.ToString());
            tabview.Visibility = Visibility.Visible;
            TextBlock tb = (TextBlock)(button_select.Content);

            // Every predefined name except "Left" and "Right" is kept, and "DPI" is appended last.
            listPredefine = new List<string>();
            foreach (ML9Driver.PredefinedKey p in JsonData.predefinedKeys)
            {
                if (p.name != "Left" && p.name != "Right")
                    listPredefine.Add(p.name);
            }
            listPredefine.Add("DPI");

            // The caption is compared with predefined key names, but the localized DPI caption is
            // first swapped for the localized default name, so a DPI button selects the default
            // entry.
            ML9Driver.PredefinedKey item = JsonData.predefinedKeys.FirstOrDefault(p => {
                string key = ((TextBlock)(button_select.Content)).Text;
                if (key == ML9Driver.Universal.LanguageString("button_dpi"))
                {
                    key = ML9Driver.Universal.LanguageString("button_default");
                }
                return p.name == key;
            });
            // When no name matches, the last predefined key is used, so the list must not be
            // empty.
            if (item == null)
                item = JsonData.predefinedKeys[JsonData.predefinedKeys.Count - 1];

            list_box.SelectedItem = item;
            list_box.ScrollIntoView(item);

            combo_Macros.Items.Clear();
            foreach (Macro macro in JsonData.mouseMacro)
            {
                combo_Macros.Items.Add(macro.title);
            }
            combo_Preset.Items.Clear();
            foreach (PresetText presetText in JsonData.mousePresetText)
            {
                combo_Preset.Items.Add(presetText.title);
            }
            // Reset here so that a stale macro code does not survive when the button is not bound
            // to a macro.
            curMacroCode = "";
            string code = "";
            string title = "";
            string message = "";
            string loopCount = "";
            if (item.name == ML9Driver.Universal.LanguageString("button_custom"))
            {
                object tag = button_select.Tag;
                // The tag is matched against string constants, and tags "4" and "5" have no case.
                // For such a tag the code stays "", no prefix matches, and the final else opens
                // tab 0 and calls MatchCustomKey.
                switch (tag)
                {
                    case "1":
                        title = Config.Configs.Param.left.title;
                        code = Config.Configs.Param.left.code;
                        message = Config.Configs.Param.left.message;
                        loopCount = Config.Configs.Param.left.macro_loop_count;
                        break;
                    case "2":
                        title = Config.Configs.Param.right.title;
                        code = Config.Configs.Param.right.code;
                        message = Config.Configs.Param.right.message;
                        loopCount = Config.Configs.Param.right.macro_loop_count;
                        break;
                    case "3":
                        title = Config.Configs.Param.wheel_click.title;
                        code = Config.Configs.Param.wheel_click.code;
                        message = Config.Configs.Param.wheel_click.message;
                        loopCount = Config.Configs.Param.wheel_click.macro_loop_count;
                        break;
                    case "6":
                        title = Config.Configs.Param.key_5.title;
                        code = Config.Configs.Param.key_5.code;
                        message = Config.Configs.Param.key_5.message;
                        loopCount = Config.Configs.Param.key_5.macro_loop_count;
                        break;
                    case "7":
                        title = Config.Configs.Param.key_4.title;
                        code = Config.Configs.Param.key_4.code;
                        message = Config.Configs.Param.key_4.message;
                        loopCount = Config.Configs.Param.key_4.macro_loop_count;
                        break;
                    case "8":
                        title = Config.Configs.Param.dpi_key.title;
                        code = Config.Configs.Param.dpi_key.code;
                        message = Config.Configs.Param.dpi_key.message;
                        loopCount = Config.Configs.Param.dpi_key.macro_loop_count;
                        break;
                }
                // Order matters: "062" is tested before "06" because every "062…" code also starts
                // with "06". For example, "0621" opens the preset tab 3, not tab 2.
                if (code.StartsWith("10"))
                {
                    curMacroCode = code;
                    InitTabStartup();
                    text_custom.Text = "";
                    Tab_Default.SelectedIndex = 1;
                    combo_Macros.SelectedItem = title;
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    // "3" is the count shown unless the stored loop count is an explicit count.
                    text_count.Text = "3";
                    // An empty loop count is treated as 0, the default mode.
                    if (loopCount == "")
                    {
                        loopCount = "0";
                    }
                    // 0 selects default, 10001 press, 10002 release, and any other number is a
                    // repeat count. For example, "5" checks radio_count and shows "5". A
                    // non-numeric value throws here.
                    switch (int.Parse(loopCount))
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
                            text_count.Text = loopCount.ToString();
                            break;
                    }
                }
                else if (code.StartsWith("062"))
                {
                    InitTabStartup();
                    Tab_Default.SelectedIndex = 3;
                    combo_Preset.SelectedItem = title;
                }
                else if (code.StartsWith("06"))
                {
                    Tab_Default.SelectedIndex = 2;
                    // The title may be a language key or literal text. If the lookup returns null,
                    // the raw title is compared with the localized run-program string.
                    if ((ML9Driver.Universal.LanguageString(title) ?? title) == ML9Driver.Universal.LanguageString("button_run_program"))
                    {
                        radio_cmd.IsChecked = true;
                        text_exe.IsEnabled = true;
                        button_exe.IsEnabled = true;
                        text_exe.Text = message;
                        radio_url.IsChecked = false;
                        text_url.IsEnabled = false;
                        // txtInit is true only in the program branch and false in the URL branch.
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
                        text_url.Text = message;
                    }

                }
                else
                {
                    // Codes without a macro, launch or preset prefix open tab 0 and let
                    // MatchCustomKey resolve the key.
                    Tab_Default.SelectedIndex = 0;
                    InitTabStartup();
                    MatchCustomKey();
                }
            }
            else
            {
                // A non-custom entry opens tab 0 with the custom panel collapsed.
                Tab_Default.SelectedIndex = 0;
                custom.Visibility = Visibility.Collapsed;
                InitTabStartup();
            }
        }

    }
}
