/*
 * Backs a WPF page that binds predefined keys, recorded files and configuration parameters to its
 * controls, and exposes one lazily created shared instance. On load it subscribes to the
 * "UNCHECK", "ENABLE" and "REFRESHKEY" notifications, then fills its controls from JsonData and
 * Config. Each time the page becomes visible it rebuilds the macro and preset combo boxes from
 * JsonData. Each time it is hidden it collapses the unavailable label and hides the tab view.
 */
using Microsoft.Win32;
using ML9Driver;
using ML903NearLink.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Button = System.Windows.Controls.Button;
using DialogResult = System.Windows.Forms.DialogResult;
using Key = System.Windows.Input.Key;
using Keyboard = System.Windows.Input.Keyboard;
using Page = System.Windows.Controls.Page;
using TextBox = System.Windows.Controls.TextBox;

namespace ML903NearLink
{
    /// <summary>
    /// Interaction logic for PageButton.xaml
    /// </summary>
    public partial class PageButton : Page
    {
        private bool isKeyNameEqualsOpenUrl = false;
        /// <summary>
        /// Each entry holds a key name and its display text, separated by one space; for example
        /// "OemPlus =" pairs the OemPlus key with "=".
        /// </summary>
        private string[] escapes = new string[] {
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
        private bool txtInit = true;
        /// <summary>
        /// systemKeys lists both the left and right Alt, Ctrl, Shift and Windows keys, while
        /// checkKeys holds only the four left-hand variants.
        /// </summary>
        private Key[] systemKeys = { Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin };
        private Key[] checkKeys = { Key.LeftCtrl, Key.LeftAlt, Key.LeftShift, Key.LWin };
        /// <summary>
        /// The page is created on the first read and the same object is returned afterwards;
        /// calling the public constructor directly builds a separate page.
        /// </summary>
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
        private static PageButton _instance;
        public Action<bool, bool> jump_action = null;
        private Button button_select;
        private Dictionary<string, string> dic_escapes;
        private List<String> listPredefine = new List<string>();
        private int curSelectKeyTag = 0;
        private List<System.Windows.Input.Key> listSystemKey = new List<System.Windows.Input.Key>();
        private int checkedCount = 0;
        private Key selKey;
        private Macro curMacro = new Macro();
        private string curMacroTitle = "";
        private string curMacroCode = "";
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

            // The payload is assigned straight to IsEnabled, so this notification must carry a
            // bool.
            CZNotification.Add("ENABLE", obj =>
            {
                lblUnable.Visibility = System.Windows.Visibility.Collapsed;
                tabview.Visibility = System.Windows.Visibility.Hidden;
                this.IsEnabled = obj;
            });

            CZNotification.Add("REFRESHKEY", obj =>
            {
                RefreshButtonTitle();
            });

            LoadUI();

        }
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Both combo boxes are cleared before refilling, so showing the page again does
                // not duplicate titles.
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
                lblUnable.Visibility = System.Windows.Visibility.Collapsed;
                tabview.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        private void LoadUI()
        {
            // The handler is detached while the data contexts and selection are set, so the
            // initial selection does not run list_record_SelectionChanged; it is attached again at
            // the end.
            list_record.SelectionChanged -= list_record_SelectionChanged;
            RefreshButtonTitle();
            list_box.DataContext = JsonData.predefinedKeys;
            this.DataContext = Config.Configs.Param;
            list_record.DataContext = JsonData.recordFiles;
            // This matches a record whose title ends with the current module number as text; for
            // example, module 3 selects a title ending in "3".
            var selRecord = JsonData.recordFiles.FirstOrDefault(r => r.title.Substring(r.title.Length - 1).Equals(Config.Configs.Module.module.ToString()));
            if (selRecord == null)
            {
                // If no title matches, the first record is used, so recordFiles must not be empty
                // here.
                selRecord = JsonData.recordFiles[0];
            }
            list_record.SelectedItem = selRecord;
            // An empty interchange value leaves the checkbox unchecked; any other value is
            // converted to a bool with ToObject.
            if (Config.Configs.Param.interchange.ToString() != "")
            {
                checkbox.IsChecked = Config.Configs.Param.interchange.ToObject<bool>();
            }
            else
            {
                checkbox.IsChecked = false;
            }
            list_record.SelectionChanged += list_record_SelectionChanged;

        }
    }
}
