/*
 * A WPF page reached through a lazily created shared instance. It binds its lists to data held in
 * JsonData and to the settings in Config.Configs.Param. When loaded, it registers handlers for the
 * "UNCHECK", "ENABLE" and "REFRESHKEY" notifications and then runs LoadUI to fill in its bindings
 * and selections. Each time the page becomes visible, it rebuilds the macro and preset combo boxes
 * from JsonData.
 */
using IxmeNia.Common;
using ML9Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxmeNia
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// Backing field for instance; it is filled on first access, and every later access returns
        /// the same page.
        /// </summary>
        private static PageButton _instance;
        public static PageButton instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PageButton();
                }
                return _instance;
            }
        }
        public Action<bool, bool> jump_action;
        Button button_select;
        Dictionary<string, string> dic_escapes;
        List<string> listPredefine;
        int curSelectKeyTag = 0;
        List<Key> listSystemKey;
        int checkedCount = 0;
        Key selKey;
        Macro curMacro;
        string curMacroTitle, curMacroCode;

        private bool isKeyNameEqualsOpenUrl = false;

        /// <summary>
        /// Each entry is a Key enum name and a display text, split by one space; for example
        /// "OemMinus -" pairs Key.OemMinus with "-".
        /// </summary>
        string[] escapes = { "LeftCtrl Ctrl", "RightCtrl Ctrl", "LeftShift Shift",
                "RightShift Shift", "LeftAlt Alt", "RightAlt Alt", "LWin Win", "RWin Win",
                "Oem3 `", "OemMinus -", "OemPlus =", "Subtract -", "Add +",
                "Decimal .", "OemQuestion /", "OemPeriod .", "OemComma ,", "OemQuotes '",
                "Oem1 ;", "Oem5 \\", "Oem6 ]", "OemOpenBrackets [", "Divide /",
                "Multiply *"};

        public PageButton()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            CZNotification.Add("UNCHECK", obj =>
            {
                checkbox.IsChecked = false;
            });
            // The payload sets IsEnabled for the whole page, and the label and tab view are hidden
            // at the same time.
            CZNotification.Add("ENABLE", obj =>
            {
                lblUnable.Visibility = Visibility.Collapsed;
                tabview.Visibility = Visibility.Hidden;
                IsEnabled = obj;
            });
            CZNotification.Add("REFRESHKEY", obj => { RefreshButtonTitle(); });
            LoadUI();
        }

        bool txtInit = true;
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The combos are cleared and refilled on every show, so titles added or removed since
            // the last visit appear.
            if ((bool)e.NewValue)
            {
                combo_Macros.Items.Clear();
                foreach (Macro value in JsonData.mouseMacro)
                {
                    combo_Macros.Items.Add(value.title);
                }
                combo_Preset.Items.Clear();
                foreach (PresetText value in JsonData.mousePresetText)
                {
                    combo_Preset.Items.Add(value.title);
                }
            }
            else
            {
                // Hiding the page puts both elements back into the same hidden state that "ENABLE"
                // uses.
                lblUnable.Visibility = Visibility.Collapsed;
                tabview.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Holds all eight left and right modifier keys, while checkKeys below keeps only the four
        /// left-side ones.
        /// </summary>
        Key[] systemKeys = new Key[]
        {
                Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift,
                Key.RightShift, Key.LWin, Key.RWin
        };
        Key[] checkKeys = new Key[]
        {
                Key.LeftCtrl, Key.LeftAlt, Key.LeftShift, Key.LWin
        };

        private void LoadUI()
        {
            // Detached so that setting SelectedItem by code at the end of LoadUI does not run the
            // selection handler; it is attached again at the end.
            list_record.SelectionChanged -= list_record_SelectionChanged;
            RefreshButtonTitle();

            list_box.DataContext = JsonData.predefinedKeys;

            DataContext = Config.Configs.Param;
            list_record.DataContext = JsonData.recordFiles;

            // Matches a record whose title ends with the module number, so module 2 picks a title
            // such as "...2"; with no match, the first record is used.
            RecordFiles curRecord = JsonData.recordFiles.FirstOrDefault(
                r => r.title.Substring(r.title.Length - 1).Equals(Config.Configs.Module.module.ToString()));
            curRecord = curRecord == null ? JsonData.recordFiles[0] : curRecord;
            this.list_record.SelectedItem = curRecord;
            // An empty interchange value means unchecked; any other value is converted to bool.
            if (Config.Configs.Param.interchange.ToString() == "")
            {
                checkbox.IsChecked = false;
            }
            else
            {
                checkbox.IsChecked = Config.Configs.Param.interchange.ToObject<bool>();
            }
            list_record.SelectionChanged += list_record_SelectionChanged;
        }
    }
}
