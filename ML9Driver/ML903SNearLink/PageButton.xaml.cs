/*
 * A WPF page for button settings, reached through a lazily created shared instance. When loaded,
 * it subscribes to three named notifications: one unchecks the checkbox, one toggles IsEnabled and
 * hides the tab view, and one refreshes button titles. It then binds predefined keys, config
 * params and record files through LoadUI. Each time the page becomes visible it refills the macro
 * and preset combo boxes from JsonData. When it is hidden, it collapses the unable label and hides
 * the tab view.
 */
using HandyControl.Controls;
using ML903SNearLink.Common;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Reflection;
using Button = System.Windows.Controls.Button;
using System;
using TextBox = System.Windows.Controls.TextBox;
using System.Windows.Input;
using System.Windows.Forms;
using System.Linq;
using ML9Driver;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using Brush = System.Windows.Media.Brush;
using Key = System.Windows.Input.Key;
using Brushes = System.Windows.Media.Brushes;

namespace ML903SNearLink
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : System.Windows.Controls.Page
    {
        /// <summary>
        /// Set on the first read of instance; the public constructor can still create separate
        /// pages that do not share this field.
        /// </summary>
        private static PageButton _instance;
        private Button button_select;
        private Dictionary<string, string> dic_escapes;
        private List<string> listPredefine;
        public Action<bool,bool> jump_action;
        private int curSelectKeyTag;
        /// <summary>
        /// Each entry is a WPF Key name and its display text, separated by one space; for example,
        /// OemMinus shows as "-".
        /// </summary>
        private string[] escapes = new[] { "LeftCtrl Ctrl", "RightCtrl Ctrl", "LeftShift Shift", "RightShift Shift", "LeftAlt Alt", "RightAlt Alt", "LWin Win", "RWin Win",
            "Oem3 `", "OemMinus -", "OemPlus =", "Subtract -", "Add +","Decimal .","OemQuestion /","OemPeriod .", "OemComma ,", "OemQuotes '", "Oem1 ;", "Oem5 \\", "Oem6 ]","OemOpenBrackets [",
            "Divide /","Multiply *"};
        private bool isKeyNameEqualsOpenUrl = false;
        private bool txtInit = true;
        private List<Key> listSystemKey;
        private int checkedCount;
        /// <summary>
        /// systemKeys holds all eight modifiers, left and right, while checkKeys holds only the
        /// left Ctrl, Alt, Shift and the left Windows key.
        /// </summary>
        private Key[] systemKeys = new[] { Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin };
        private Key[] checkKeys = new[] { Key.LeftCtrl, Key.LeftAlt, Key.LeftShift, Key.LWin };
        private Key selKey;
        private Macro curMacro;
        private string curMacroTitle;
        private string curMacroCode;
        public PageButton()
        {
            InitializeComponent();
        }

        public static PageButton instance
        {
            get
            {
                if (_instance is null)
                    _instance = new PageButton();
                return _instance;
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            CZNotification.Add("UNCHECK", (obj) =>
            {
                checkbox.IsChecked = false;
            });
            CZNotification.Add("ENABLE", (obj) =>
            {
                lblUnable.Visibility = Visibility.Collapsed;
                tabview.Visibility = Visibility.Hidden;
                // The notification payload must be a boxed bool; any other value makes this cast
                // throw InvalidCastException.
                IsEnabled = (bool)obj;
            });
            CZNotification.Add("REFRESHKEY", (obj) =>
            {
                RefreshButtonTitle();
            });

            LoadUI();
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the new IsVisible value. Clearing first keeps repeated shows from adding
            // duplicate titles.
            if ((bool)e.NewValue)
            {
                combo_Macros.Items.Clear();
                foreach (var item in JsonData.mouseMacro)
                {
                    combo_Macros.Items.Add(item.title);
                }
                combo_Preset.Items.Clear();
                foreach (var item in JsonData.mousePresetText)
                {
                    combo_Preset.Items.Add(item.title);
                }
            }
            else
            {
                lblUnable.Visibility = Visibility.Collapsed;
                tabview.Visibility = Visibility.Hidden;
            }

        }

        private void LoadUI()
        {
            list_record.SelectionChanged -= list_record_SelectionChanged;//取消选择事件，防止代码加载数据源的时候执行选择事件
            RefreshButtonTitle();
            list_box.DataContext = JsonData.predefinedKeys;

            DataContext = Config.Configs.Param;
            list_record.DataContext = JsonData.recordFiles;
            // Compares only the last character of each title with the module number as text, so
            // module 2 matches a title ending in "2". A module of 10 or more has two characters
            // and never matches.
            var recordFile = JsonData.recordFiles.Where(r => r.title.Substring(r.title.Length - 1).Equals(Config.Configs.Module.module.ToString())).FirstOrDefault();
            // With no match, the first record file is used, so recordFiles must hold at least one
            // entry or the indexer throws.
            recordFile = recordFile == null ? JsonData.recordFiles[0] : recordFile;
            list_record.SelectedItem = recordFile;
            // An empty interchange value means unchecked; any other value is converted to bool.
            if (Config.Configs.Param.interchange.ToString() == "")
                checkbox.IsChecked = false;
            else
                checkbox.IsChecked = Config.Configs.Param.interchange.ToObject<bool>();

            // Reattached only after the initial selection is set. Because it was removed at the
            // start, the handler stays attached exactly once even if LoadUI runs again.
            list_record.SelectionChanged += list_record_SelectionChanged;
        }
    }
}
