/*
 * A WPF page for button and key settings, reached through a lazily created shared instance. When
 * loaded, it subscribes handlers for the "UNCHECK", "ENABLE" and "REFRESHKEY" notifications, then
 * binds its lists to JsonData and its own context to Config. Each time it becomes visible it
 * refills the macro and preset combo boxes; when hidden it collapses the label and hides the tab
 * view.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorroBex.Common;
using ML9Driver;
using System.Linq;

namespace TorroBex
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private static PageButton _instance;
        /// <summary>
        /// The page is created on the first read of this property and the same object is returned
        /// afterwards.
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

        public System.Action<bool, bool> jump_action;
        private bool isKeyNameEqualsOpenUrl = false;
        /// <summary>
        /// Each entry pairs a Key enum name with shorter display text, separated by a single space.
        /// </summary>
        string[] escapes = new string[]{
            "LeftCtrl Ctrl", "RightCtrl Ctrl", "LeftShift Shift", "RightShift Shift","LeftAlt Alt",
            "RightAlt Alt","LWin Win", "RWin Win", "Oem3 `", "OemMinus -", "OemPlus =", "Subtract -", "Add +", "Decimal .",
            "OemQuestion /", "OemPeriod .","OemComma ,", "OemQuotes \'", "Oem1 ;", "Oem5 \\", "Oem6 ]", "OemOpenBrackets [", "Divide /", "Multiply *"};
        private Button button_select;
        private Dictionary<string, string> dic_escapes;
        private bool txtInit = true;
        private List<string> listPredefine;
        private int curSelectKeyTag;
        Key[] systemKeys = new Key[] { Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin };
        private List<Key> listSystemKey;
        private int checkedCount;
        Key[] checkKeys = new Key[] { Key.LeftCtrl, Key.LeftAlt, Key.LeftShift, Key.LWin };
        private Key selKey;
        private Macro curMacro;
        private string curMacroTitle;
        private string curMacroCode;

        public PageButton()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

            CZNotification.Add("UNCHECK", o =>
            {
                this.checkbox.IsChecked = false;
            });

            CZNotification.Add("ENABLE", o =>
            {
                lblUnable.Visibility = Visibility.Collapsed;
                tabview.Visibility = Visibility.Hidden;
                // The notification payload must be a bool, or this cast throws.
                this.IsEnabled = (bool)o;
            });

            CZNotification.Add("REFRESHKEY", o =>
            {
                RefreshButtonTitle();
            });
            LoadUI();
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Clearing first stops repeated visibility changes from adding the same titles
                // again.
                this.combo_Macros.Items.Clear();
                foreach (Macro m in JsonData.mouseMacro)
                {
                    this.combo_Macros.Items.Add(m.title);
                }

                this.combo_Preset.Items.Clear();
                foreach (var i in JsonData.mousePresetText)
                {
                    this.combo_Preset.Items.Add(i.title);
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
            // The handler is detached so that setting SelectedItem below does not run it during
            // setup; it is attached again at the end.
            list_record.SelectionChanged -= list_record_SelectionChanged;
            RefreshButtonTitle();
            this.list_box.DataContext = JsonData.predefinedKeys;
            this.DataContext = Config.Configs.Param;
            this.list_record.DataContext = JsonData.recordFiles;
            // Picks the record file whose title ends with the module number, so module 2 selects a
            // title ending in "2".
            RecordFiles selSceneFiles = JsonData.recordFiles.FirstOrDefault(r => r.title.Substring(r.title.Length - 1).Equals(Config.Configs.Module.module.ToString()));
            // If no title matches, the first record file is selected.
            selSceneFiles = selSceneFiles == null ? JsonData.recordFiles[0] : selSceneFiles;
            this.list_record.SelectedItem = selSceneFiles;

            // An empty interchange value is treated as unset, so the checkbox starts unchecked;
            // otherwise the stored value is converted to bool.
            if (Config.Configs.Param.interchange.ToString() == "")
                checkbox.IsChecked = false;
            else
                checkbox.IsChecked = Config.Configs.Param.interchange.ToObject<bool>();

            list_record.SelectionChanged += list_record_SelectionChanged;

        }

    }
}
