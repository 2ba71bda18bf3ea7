/*
 * Sets up the page for configuring mouse buttons and fills it from shared data. The page is used
 * as a lazily created singleton. On load, it subscribes to notifications that can uncheck the
 * checkbox, set whether the page is enabled, or refresh the button titles, and then it builds the
 * UI. Each time the page becomes visible, the macro and preset combo boxes are refilled from
 * JsonData.
 */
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

/// <summary>
///     PageButton.xaml 的交互逻辑
/// </summary>
public partial class PageButton : Page {
    private static PageButton _instance;
    public Action<bool, bool> jump_action;

    private Button button_select;

    private Dictionary<string, string> dic_escapes;
    private List<string> listPredefine;

    private string[] escapes = new[] {
        "LeftCtrl Ctrl",
        "RightCtrl Ctrl",
        "LeftShift Shift",
        "RightShift Shift",
        "LeftAlt Alt",
        "RightAlt Alt",
        "LWin Win",
        "RWin Win",
        "Oem3 `",
        "OemMinus -",
        "OemPlus =",
        "Subtract -",
        "Add +",
        "Decimal .",
        "OemQuestion /",
        "OemPeriod .",
        "OemComma ,",
        "OemQuotes '",
        "Oem1 ;",
        "Oem5 \\",
        "Oem6 ]",
        "OemOpenBrackets [",
        "Divide /",
        "Multiply *"
    };

    private int   curSelectKeyTag;
    private bool  isKeyNameEqualsOpenUrl = false;
    private Macro curMacro;
    private string curMacroTitle;
    private string curMacroCode;

    private Key[] checkKeys = new[] {
        Key.LeftCtrl,
        Key.LeftAlt,
        Key.LeftShift,
        Key.LWin
    };

    private          int         checkedCount;
    private          List<Key>   listSystemKey;
    private          Key         selKey;
    private          bool        txtInit = true;
    private Key[] systemKeys = {Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin};

    public PageButton() {
        InitializeComponent();
    }

    /// <summary>
    /// Creates the page on first access and returns that same page afterwards, but the public
    /// constructor can still make other instances.
    /// </summary>
    public static PageButton instance => _instance ?? (_instance = new PageButton());

    private void Page_Loaded(object sender, RoutedEventArgs e) {
        CZNotification.Add("UNCHECK", obj => { checkbox.IsChecked = false; });
        CZNotification.Add("ENABLE",
                           obj => {
                               lblUnable.Visibility = Visibility.Collapsed;
                               tabview.Visibility = Visibility.Hidden;
                               // The payload is unboxed straight to bool, so any other payload
                               // type throws.
                               IsEnabled = (bool)obj;
                           });
        CZNotification.Add("REFRESHKEY",
                           obj => {
                               RefreshButtonTitle();
                           });

        LoadUI();
    }

    private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
        if ((bool)e.NewValue) {
            // Clearing before adding keeps the titles from piling up over repeated visibility
            // changes and picks up macros or presets edited elsewhere.
            combo_Macros.Items.Clear();
            foreach (var macro in JsonData.mouseMacro)
                combo_Macros.Items.Add(macro.title);

            combo_Preset.Items.Clear();
            foreach (var presetText in JsonData.mousePresetText)
                combo_Preset.Items.Add(presetText.title);
        }
        else {
            // On hide, the label is collapsed and the tab view hidden, as the ENABLE handler also
            // does.
            lblUnable.Visibility = Visibility.Collapsed;
            tabview.Visibility = Visibility.Hidden;
        }
    }

    #region UI

    private void LoadUI() {
        // Detaching here stops the SelectedItem assignment below from running the selection
        // handler during setup; it is reattached at the end.
        list_record.SelectionChanged -= list_record_SelectionChanged;

        RefreshButtonTitle();
        list_box.DataContext = JsonData.predefinedKeys;
        DataContext = Config.Configs.Param;

        list_record.DataContext = JsonData.recordFiles;
        var record = JsonData.recordFiles.FirstOrDefault(r =>
                                                             {
                                                                 // Matches on the title's last character only, so
                                                                 // module 3 selects a title ending in "3". An empty
                                                                 // title would make Substring throw.
                                                                 return r.title.Substring(r.title.Length - 1).Equals(Config.Configs.Module.module.ToString());
                                                             });
        // Falls back to the first record, which requires recordFiles to be non-empty.
        record = record == null ? JsonData.recordFiles[0] : record;
        list_record.SelectedItem = record;

        // An empty interchange value counts as unset and leaves the box unchecked; otherwise it is
        // converted to bool.
        if (Config.Configs.Param.interchange.ToString() == "") checkbox.IsChecked = false;
        else checkbox.IsChecked = Config.Configs.Param.interchange.ToObject<bool>();

        list_record.SelectionChanged += list_record_SelectionChanged;
    }

    #endregion
}
