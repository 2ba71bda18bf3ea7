/*
 * Runs the macro editing page. It lists the stored macros from JsonData.mouseMacro and parses the
 * selected macro's space-separated step strings into MacroInfo rows, which are bound to list_info.
 * Button_Click handles each toolbar action by the button's Tag. record_mode decides whether page
 * key events become steps through ScanerHook_KeborderEvent: they are appended while recording and
 * inserted at insert_index while inserting. Edits stay in macroInfos until SaveCurMacro checks
 * that presses and releases pair up, writes the strings back and persists them with
 * JsonData.SaveMacro. buttonStatus holds the enable flags and is the page's DataContext.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ML9Driver;
using ML9MiniNearLink.Common;
using MessageBoxDemo.Components;
using MessageBoxDemo;
using Microsoft.Win32;
using System.IO;
using MessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using RadioButton = System.Windows.Controls.RadioButton;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using System.Globalization;
using System.Windows.Forms;
namespace ML9MiniNearLink
{
    /// <summary>
    /// PageMacro.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacro : System.Windows.Controls.Page
    {
        /// <summary>
        /// Backing field for instance; it is filled on first access only.
        /// </summary>
        private static PageMacro _instance;
        /// <summary>
        /// Replaced by a fresh MacroButtonStatus whenever the page becomes visible with no macro
        /// selected. It is assigned to this.DataContext, and its enable flags are toggled by nearly
        /// every handler below.
        /// </summary>
        public MacroButtonStatus buttonStatus { get; set; }
        /// <summary>
        /// Returns a single shared page: the first read constructs it and later reads return the
        /// same object.
        /// </summary>
        public static PageMacro instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new PageMacro();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Holds the selected macro's steps. This list is rebuilt from the stored strings on every
        /// macro selection.
        /// </summary>
        private ObservableCollection<MacroInfo> macroInfos;//当前宏列表
        private Macro selMacro;//当前选择的宏
        /// <summary>
        /// Position in macroInfos where the next step goes in insert mode.
        /// list_info_SelectionChanged sets it, and ScanerHook_KeborderEvent advances it after each
        /// insertion.
        /// </summary>
        private int insert_index;
        /// <summary>
        /// Invoked with true after SaveCurMacro has stored a macro successfully.
        /// </summary>
        public Action<bool> tip_action;
        /// <summary>
        /// Keys pressed but not yet released, rebuilt by each SaveCurMacro run to check pairing.
        /// </summary>
        private List<string> key_checks;
        /// <summary>
        /// Built lazily from escapes on the first key press in text_button. It maps a key name to
        /// the text shown for it.
        /// </summary>
        private Dictionary<string, string> dic_escapes;
        /// <summary>
        /// Modifier keys currently held while editing a step's key in text_button.
        /// </summary>
        private List<Key> listSystemKey;
        private int checkedCount;
        public PageMacro()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the culture name of the active input language, for example "zh-CN". Button_Click
        /// compares this against "zh-CN" to decide whether to restore the layout later.
        /// </summary>
        private static string GetCultureType()
        {
            var currentInputLanguage = InputLanguage.CurrentInputLanguage;
            var culture = currentInputLanguage.Culture;
            return culture.Name;
        }

        /// <summary>
        /// Subscribes to "ENABLE", which toggles the whole page, and to "MODULECHANGE", which drops
        /// the selected macro. MODULECHANGE marshals onto the UI thread before clearing the step
        /// list. It then fills the two edit combos with localized labels and sets the record/insert
        /// captions from the current record_mode.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            CZNotification.Add("ENABLE", (obj) =>
            {
                this.IsEnabled = (bool)obj;
            });
            // The handler may run off the UI thread, so only the binding change goes through
            // Dispatcher.Invoke.
            CZNotification.Add("MODULECHANGE", (obj) =>
            {
                selMacro = null;
                this.Dispatcher.Invoke(() =>
                {
                    list_info.DataContext = null;
                });
            });
            cb_operation.Items.Clear();
            cb_operation.Items.Add(Universal.LanguageString("macro_mouse_buttons"));
            cb_operation.Items.Add(Universal.LanguageString("macro_keyboard_keys"));
            cb_operation.SelectedIndex = 0;
            // cb_button_SelectionChanged looks each label up in dictMouseButton, so these
            // localized texts must appear as keys there. The order Left, Right, Middle, Forward,
            // Backward matches the first five values of that dictionary, which case "8" relies on.
            cb_button.Items.Clear();
            cb_button.Items.Add(Universal.LanguageString("button_left"));
            cb_button.Items.Add(Universal.LanguageString("button_right"));
            cb_button.Items.Add(Universal.LanguageString("button_middle"));
            cb_button.Items.Add(Universal.LanguageString("button_forward"));
            cb_button.Items.Add(Universal.LanguageString("button_backward"));
            cb_button.SelectedIndex = 0;
            Txt_StartRecord.Text = record_mode == 1 ? Universal.LanguageString("macro_record_stop") : Universal.LanguageString("macro_record_start");
            Txt_Insert.Text = record_mode == 2 ? Universal.LanguageString("macro_insert_stop") : Universal.LanguageString("macro_insert_key");
        }

        /// <summary>
        /// When shown, the page re-enables its lists and rebinds list_box and the DataContext. When
        /// hidden, it clears the selection, closes the rename and edit panels and ends any
        /// recording or inserting. This makes key events stop turning into steps while the page is
        /// not visible.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if((bool)e.NewValue)
            {
                InitUI();
                if(selMacro == null)
                {
                    buttonStatus = new MacroButtonStatus();
                    buttonStatus.nomacro_style();
                }
                else
                {
                    // With a macro already selected, the existing buttonStatus is reused so its
                    // flags follow the current steps.
                    buttonStatus.check_selmacro(macroInfos, true);
                }
                list_box.DataContext = JsonData.mouseMacro;

                this.DataContext = buttonStatus;
            }
            else
            {
                selMacro = null;
                list_box.SelectedIndex = -1;
                Grid_Rename.Visibility = Visibility.Collapsed;
                Grid_Edit.Visibility = Visibility.Hidden;
                if (record_mode == 1)
                {
                    // Reuses the record button's own click path to toggle recording off, so the
                    // buttons and images are reset exactly as a manual stop would do.
                    Button_Click(btn_record, null);
                    Txt_StartRecord.Text = Universal.LanguageString("macro_record_start");
                }
                if (record_mode == 2)
                {
                    Txt_Insert.Text = Universal.LanguageString("macro_insert_key");
                    Img_Insert.Visibility = Visibility.Visible;
                    Img_Insert_s.Visibility = Visibility.Collapsed;
                }
                // Back to idle so Page_PreviewKeyDown/Up stop capturing.
                record_mode = -1;
            }
        }

        /// <summary>
        /// Focusing the page first keeps key presses arriving at Page_PreviewKeyDown/Up during
        /// recording instead of at a focused text box or button.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            this.Focus();
            switch (btn.Tag.ToString())
            {
                case "1"://开始录制
                    // Toggles recording: a second press gives 3 (stopped), and any other state,
                    // including inserting, gives 1.
                    record_mode = record_mode == 1 ? 3 : 1;
                    Txt_StartRecord.Text = record_mode == 1 ? Universal.LanguageString("macro_record_stop") : Universal.LanguageString("macro_record_start");
                    if (record_mode == 1)
                    {
                        // enable21 is cleared while recording and set again when it stops.
                        buttonStatus.enable21 = false;
                        Img_StartRecord.Visibility = Visibility.Collapsed;
                        Img_StartRecord_s.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        buttonStatus.enable21 = true;
                        Img_StartRecord.Visibility = Visibility.Visible;
                        Img_StartRecord_s.Visibility = Visibility.Collapsed;
                    }
                    buttonStatus.record_style(record_mode, macroInfos);
                    list_box.IsEnabled = buttonStatus.enablelist;
                    // Resetting previous makes the first recorded step get a "0ms" interval.
                    previous = 0;
                    break;
                case "3"://插入按键
                    // Same toggle as recording: 2 while inserting, 3 after stopping.
                    record_mode = record_mode == 2 ? 3 : 2;
                    Txt_Insert.Text = record_mode == 2 ? Universal.LanguageString("macro_insert_stop") : Universal.LanguageString("macro_insert_key");
                    buttonStatus.insert_style(record_mode, macroInfos);
                    list_box.IsEnabled = buttonStatus.enablelist;
                    if (record_mode == 2)
                    {
                        Img_Insert.Visibility = Visibility.Collapsed;
                        Img_Insert_s.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Img_Insert.Visibility = Visibility.Visible;
                        Img_Insert_s.Visibility = Visibility.Collapsed;
                    }
                    // On starting insert mode, the code remembers whether the current input
                    // language is "zh-CN" and posts a layout change to the en layout. Stopping
                    // posts the cn layout back only when languageBack was set, so a user who
                    // started in another language keeps it.
                    if (record_mode == 2)
                    {
                        LogHelper.logInfo(GetCultureType());
                        if (GetCultureType() == "zh-CN")
                        {
                            languageBack = true;
                        }
                        else
                        {
                            languageBack = false;
                        }
                        PostMessage(hw_board, wm_in, IntPtr.Zero, LoadKeyboardLayout(en, klf));
                        LogHelper.logInfo(GetCultureType());
                        // Selecting the first step normally goes through
                        // list_info_SelectionChanged, which sets insert_index to that step's
                        // position.
                        list_info.SelectedIndex = 0;
                    }
                    else
                    {
                        if (languageBack)
                        {
                            PostMessage(hw_board, wm_in, IntPtr.Zero, LoadKeyboardLayout(cn, klf));
                        }

                    }
                    break;
                // Undo removes the step with the largest id, which is the newest timestamp, rather
                // than the last row. This matters in insert mode, where new steps sit in the
                // middle of the list. Because the comparison is strict, equal ids let the later
                // row win.
                case "4"://撤销上个操作
                    MacroInfo lastone = null;
                    foreach (MacroInfo item in macroInfos)
                    {
                        if (lastone == null)
                        {
                            lastone = item;
                        }
                        else
                        {
                            if (lastone.id > item.id)
                            {
                                continue;
                            }
                            lastone = item;
                        }
                    }
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    macroInfos.Remove(lastone);
                    break;
                case "5"://清空
                    record_mode = -1;
                    // Empties only the in-memory steps; the stored macro changes only when it is
                    // saved with case "6".
                    macroInfos.Clear();
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    break;
                case "6"://保存
                    record_mode = -1;
                    SaveCurMacro();
                    break;
                // Applies the edit panel: an empty interval box becomes "0", and the interval is
                // stored with an "ms" suffix. FindKeyPair then renames the selected step and its
                // matching press/release partner.
                case "7"://保存操作
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Length == 0)
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";
                        FindKeyPair();
                        Grid_Edit.Visibility = Visibility.Hidden;
                    }
                    break;
                // Opens the edit panel for the selected step. A step counts as a mouse step when
                // its key is a dictMouseButton key and its message is either a full button value
                // or ends with "0000", which is the release form FindKeyPair writes.
                case "8"://编辑
                    if (buttonStatus.selInfo != null)
                    {

                        if (text_interval.Text.Equals(""))
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";
                        // Seeds newKeyMessage with the step's current message, so saving without
                        // pressing a new key keeps it.
                        newKeyMessage = buttonStatus.selInfo.key_message;

                        bool ismouse = false;
                        string selMessage = buttonStatus.selInfo.key_message;
                        foreach (var item in dictMouseButton.Keys)
                        {
                            if (item == buttonStatus.selInfo.key && (dictMouseButtonValue.ContainsValue(selMessage) || selMessage.EndsWith("0000")))
                            {
                                ismouse = true;
                                break;
                            }
                        }
                        if (ismouse)
                        {
                            cb_operation.SelectedIndex = 0;
                            // IndexOf returns the first match, and the first five values are
                            // Left…Backward in combo order. For example, key "Middle" gives index
                            // 2, the third cb_button item.
                            int index = this.dictMouseButton.Values.ToList<string>().IndexOf(buttonStatus.selInfo.key);
                            cb_button.SelectedIndex = index;
                            cb_button.Visibility = Visibility.Visible;
                            text_button.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            cb_operation.SelectedIndex = 1;
                            text_button.Text = buttonStatus.selInfo.key;
                            cb_button.Visibility = Visibility.Collapsed;
                            text_button.Visibility = Visibility.Visible;
                        }
                        buttonStatus.enable6 = true;
                        buttonStatus.IsEdit = true;
                        Grid_Edit.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MessageBoxHelper.Info(Universal.LanguageString("macro_record_tips5"), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                    }
                    break;
                // Tag "0" on Grid_Rename tells SaveMacroName to create a macro; "1" tells it to
                // rename.
                case "10"://新建宏
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "0";
                    CreateMacro();
                    Txt_NewName.Focus();
                    buttonStatus.create_style(true, macroInfos);
                    break;
                case "11"://重命名宏
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "1";
                    RenameMacro();
                    buttonStatus.create_style(true, macroInfos);
                    break;
                case "12"://删除宏
                    if (selMacro != null)
                    {
                        DeleteSelectMacro();
                    }
                    break;
                case "13"://导入其他配置
                    // The macro list is saved right after the import attempt, whether or not a
                    // file was chosen.
                    ReadOtherConfig();
                    JsonData.SaveMacro();
                    break;
                case "14"://导出
                    SaveMacorFile();
                    break;
                // The rename panel's OK button: it applies the name and then restores the normal
                // button layout.
                case "20"://确定
                    SaveMacroName();
                    buttonStatus.create_style(false, macroInfos);
                    list_box.IsEnabled = true;
                    break;
                case "21"://取消
                    InitUI();
                    list_box.IsEnabled = true;
                    Grid_Rename.Visibility = Visibility.Collapsed;
                    buttonStatus.create_style(false, macroInfos);
                    break;
            }
        }

        /// <summary>
        /// Validates and applies the name typed in Txt_NewName, either creating an empty macro or
        /// renaming selMacro. The check is an exact, case-sensitive title comparison, so "Combo"
        /// and "combo" are treated as different names. The new title is then copied onto every
        /// configured button binding whose macro_id matches, so those buttons show the new name.
        /// </summary>
        private void SaveMacroName()
        {
            if (Txt_NewName.Text.Replace(" ", "").Equals(""))
            {
                //输入名字
                MessageBoxHelper.Info(Universal.LanguageString("macro_enter_name_tips"), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            // Checks for a duplicate against the raw text, before any trimming.
            Macro id = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(Txt_NewName.Text));
            if (id != null)
            {
                //名字存在
                MessageBoxHelper.Info(string.Format((string)System.Windows.Application.Current.Resources["macro_enter_name_tips2"], Txt_NewName.Text), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
            }
            else
            {
                switch (Grid_Rename.Tag.ToString())
                {
                    case "0"://新建
                        Macro macro = new Macro();
                        // The creation time in ticks becomes the macro's id, and that id is what
                        // the button bindings below compare against.
                        macro.id = DateTime.Now.Ticks.ToString();
                        macro.title = Txt_NewName.Text;
                        macro.MacroInfos = new string[0];
                        JsonData.mouseMacro.Add(macro);
                        // Selecting the new last row raises list_box_SelectionChanged, which makes
                        // the new macro selMacro before the binding checks below read selMacro.id.
                        list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                        break;
                    case "1"://重命名
                        selMacro.title = Txt_NewName.Text.Trim();
                        break;
                }
                JsonData.SaveMacro();
                if (Config.Configs.Param.left.macro_id == selMacro.id)
                {
                    Config.Configs.Param.left.title = selMacro.title;
                }
                if (Config.Configs.Param.right.macro_id == selMacro.id)
                {
                    Config.Configs.Param.right.title = selMacro.title;
                }
                if (Config.Configs.Param.wheel_click.macro_id == selMacro.id)
                {
                    Config.Configs.Param.wheel_click.title = selMacro.title;
                }
                if (Config.Configs.Param.wheel_down.macro_id == selMacro.id)
                {
                    Config.Configs.Param.wheel_down.title = selMacro.title;
                }
                if (Config.Configs.Param.wheel_up.macro_id == selMacro.id)
                {
                    Config.Configs.Param.wheel_up.title = selMacro.title;
                }
                if (Config.Configs.Param.key_4.macro_id == selMacro.id)
                {
                    Config.Configs.Param.key_4.title = selMacro.title;
                }
                if (Config.Configs.Param.key_5.macro_id == selMacro.id)
                {
                    Config.Configs.Param.key_5.title = selMacro.title;
                }
                if (Config.Configs.Param.dpi_key.macro_id == selMacro.id)
                {
                    Config.Configs.Param.dpi_key.title = selMacro.title;
                }
                Grid_Rename.Visibility = Visibility.Collapsed;
            }
            InitUI();
        }

        /// <summary>
        /// Locks the macro list and detail panel while the empty name box is shown; InitUI unlocks
        /// them afterwards.
        /// </summary>
        private void CreateMacro()
        {
            Stack_MacroList.IsEnabled = false;
            Grid_MacroDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            Txt_NewName.Text = "";
            list_box.IsEnabled = false;
        }

        /// <summary>
        /// Same lock as CreateMacro, but the box starts with the selected macro's title.
        /// </summary>
        private void RenameMacro()
        {
            Stack_MacroList.IsEnabled = false;
            Grid_MacroDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            Txt_NewName.Text = selMacro.title;
            list_box.IsEnabled = false;

        }

        /// <summary>
        /// After the user confirms, the macro with selMacro's id is removed. Calling
        /// list_box_SelectionChanged with null arguments takes its else branch: the id is no longer
        /// found, so the selection, step list and buttons reset to the no-macro state.
        /// </summary>
        private void DeleteSelectMacro()
        {
            MessageBoxHelper.Ask(string.Format((string)System.Windows.Application.Current.Resources["macro_delete_tips"], selMacro.title), Universal.LanguageString("tips"), (callback) =>
            {
                if (callback == MessageBoxResult.OK)
                {
                    foreach (Macro item in JsonData.mouseMacro)
                    {
                        if (item.id == selMacro.id)
                        {
                            JsonData.mouseMacro.Remove(item);
                            list_box.SelectedIndex = -1;
                            list_box_SelectionChanged(null, null);
                            // The break right after Remove stops the foreach before its enumerator
                            // advances over the changed list.
                            break;
                        }
                    }
                    JsonData.SaveMacro();
                    InitUI();
                }
            }, MessageBoxWindow.ButtonType.OKCancel);
        }
        /// <summary>
        /// 导出
        /// </summary>
        private void SaveMacorFile()
        {
            // Writes the stored strings in selMacro.MacroInfos, not macroInfos, so step edits not
            // yet saved with case "6" are not in the file. The file is the title followed by each
            // step, all joined with '↖'. For example, a macro "A" with steps s1 and s2 is written
            // as "A↖s1↖s2".
            if (selMacro != null)
            {
                // The emptiness check looks at the loaded rows; an empty macro shows a tip instead
                // of opening the dialog.
                if (macroInfos.Count == 0)
                {
                    MessageBoxHelper.Info(Universal.LanguageString("tips_macro_export_tips"), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                    return;
                }
                SaveFileDialog ofd = new Microsoft.Win32.SaveFileDialog()
                {
                    Title = Universal.LanguageString("macro_save_other"),
                    DefaultExt = "macro",
                    Filter = "macro files (*.macro)|*.macro"
                };
                if (ofd.ShowDialog() == true)
                {
                    string data = String.Join("↖", selMacro.MacroInfos);

                    data = selMacro.title + "↖" + data;
                    File.WriteAllText(ofd.FileName, data);
                }
            }
        }
        /// <summary>
        /// 导入其他配置
        /// </summary>
        private void ReadOtherConfig()
        {
            // Reads the format SaveMacorFile writes. The first '↖'-separated field is the title
            // and the rest become the new macro's step strings, unchanged. A title already in use
            // gets the first free suffix: if "Combo" and "Combo(1)" both exist, the import is
            // named "Combo(2)".
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Title = Universal.LanguageString("macro_select_file");
            openFileDialog.Filter = "macro files (*.macro)|*.macro";
            if (openFileDialog.ShowDialog() == true)
            {
                string text = File.ReadAllText(openFileDialog.FileName);
                if (!string.IsNullOrEmpty(text))
                {
                    string[] vs = text.Split('↖');
                    // Split always returns at least one element, so vs[0] exists. A file holding
                    // only a title gives a macro with zero steps.
                    if (vs.Length > 0)
                    {
                        string title = vs[0];
                        Macro title2 = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(title));
                        if (title2 != null)
                        {
                            //名字存在
                            for (int i = 1; i < 10000; i++)
                            {
                                title2 = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(string.Format("{0}({1})", title, i)));
                                if (title2 == null)
                                {
                                    title = string.Format("{0}({1})", title, i);
                                    break;
                                }
                            }
                        }

                        Macro macro = new Macro
                        {
                            id = DateTime.Now.Ticks.ToString(),
                            title = title,
                            MacroInfos = new string[vs.Length - 1]
                        };
                        // Copies the fields after the title, for example three fields giving two
                        // steps.
                        Array.Copy(vs, 1, macro.MacroInfos, 0, macro.MacroInfos.Length);

                        JsonData.mouseMacro.Add(macro);
                        // Selecting the new last row loads the imported steps through
                        // list_box_SelectionChanged.
                        list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    }
                }
            }
        }
        /// <summary>
        /// 保存
        /// 包括按下,松开成对儿，没有未知的键名 两个条件
        /// </summary>
        private void SaveCurMacro()
        {
            try
            {
                // A new array of the same length replaces the stored steps once every step passes
                // the checks; entries are filled in list order.
                string[] infos = new string[macroInfos.Count];
                key_checks = new List<string>();
                for (int i = 0; i < macroInfos.Count; i++)
                {
                    MacroInfo macroInfo = macroInfos[i];
                    if (macroInfo.flag.Equals("↓"))
                    {
                        key_checks.Add(macroInfo.key);
                    }
                    else
                    {
                        if (key_checks.Contains(macroInfo.key))
                        {
                            key_checks.Remove(macroInfo.key);
                        }
                        else
                        {
                            MessageBoxHelper.Info(string.Format((string)System.Windows.Application.Current.Resources["macro_record_tips2"], macroInfo.key), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                            return;
                        }
                    }

                    // Copying the shown interval into interval_orginal makes the "normal" delay
                    // option restore these values from now on.
                    macroInfo.interval_orginal = macroInfo.interval;
                    if(macroInfo.key_message == "")
                    {
                        MessageBoxHelper.Info(string.Format((string)System.Windows.Application.Current.Resources["macro_record_tips3"], macroInfo.key), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                        return;
                    }
                    // Each step is stored as "id interval device flag key key_message". device is
                    // empty for recorded steps, so the string has two adjacent spaces, and
                    // list_box_SelectionChanged's Split(' ') still yields six fields, with an
                    // empty one at index 2.
                    infos[i] = string.Format("{0} {1} {2} {3} {4} {5}", macroInfo.id, macroInfo.interval, macroInfo.device, macroInfo.flag, macroInfo.key, macroInfo.key_message);

                }
                if (key_checks.Count > 0)
                {
                    MessageBoxHelper.Info(string.Format((string)System.Windows.Application.Current.Resources["macro_record_tips1"], string.Join(",", key_checks)), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                    return;
                }
                // curStatus is the delay mode last chosen with the radios, stored so it is
                // restored on the next load.
                selMacro.status = curStatus;
                selMacro.MacroInfos = infos;
                bool hasChange = false;
                // Replaces the entry with the same id in place, keeping its position in the list;
                // if none is found, the macro is added at the end.
                for (int i = 0; i < JsonData.mouseMacro.Count; i++)
                {
                    Macro macro = JsonData.mouseMacro[i];
                    if(macro.id == selMacro.id)
                    {
                        JsonData.mouseMacro[i] = selMacro;
                        hasChange = true;
                        break;
                    }
                }
                if (!hasChange)
                {
                    JsonData.mouseMacro.Add(selMacro);
                }

                tip_action?.Invoke(true);
                JsonData.SaveMacro();
                InitUI();
            }
            catch (Exception ex)
            {
                LogHelper.logInfo(ex.Message);
            }
        }

        /// <summary>
        /// Re-enables the lists and panels that creating or renaming locked, and re-selects
        /// selMacro so list_box shows it.
        /// </summary>
        private void InitUI()
        {
            Stack_MacroList.IsEnabled = true;
            list_box.IsEnabled = true;
            if (selMacro != null)
            {
                list_box.SelectedItem = selMacro;
            }
            Grid_MacroDetails.IsEnabled = true;
        }

        /// <summary>
        /// 获取按键值
        /// F1-F11、Esc等
        /// 左右 Alt、Shift、Ctrl、Win区分
        /// Home、Pgup、Pgdn、End、Ins、Del等区分
        /// 不支持单按下不抬起的方案，因为按下再抬起，不会被全局禁用，所以调用改驱动接口，无法实现禁用的作用
        /// 录制界面只支持按下和抬起的方案，和软件设置那里对宏支持的定义有区别。
        /// </summary>
        private void ScanerHook_KeborderEvent(System.Windows.Input.KeyEventArgs keyEvent)
        {
            // Alt combinations arrive as Key.System, so the real key is taken from SystemKey.
            Key key = keyEvent.Key == System.Windows.Input.Key.System ? keyEvent.SystemKey : keyEvent.Key;
            string k = string.Format("{0} {1}", key, keyEvent.IsDown);
            buttonStatus.IsEdit = true;
            // k_event remembers the last key and state pair. A repeated event with the same pair,
            // such as auto-repeat while a key is held, is ignored, so each press and release is
            // recorded once.
            if (k_event == null)
            {
                k_event = k;
            }
            else
            {
                if (k_event.Equals(k))
                {
                    return;
                }
                else
                {
                    k_event = k;
                }
            }
            // A macro holds at most 50 steps; further keys only show the limit tip.
            if (macroInfos.Count >= 50)
            {
                MessageBoxHelper.Info(Universal.LanguageString("macro_record_tips4"), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
            }
            else
            {
                MacroInfo macroInfo = new MacroInfo();
                // Ticks divided by 10000 gives milliseconds, and the value doubles as the step's
                // id and its timestamp.
                macroInfo.id = (DateTime.Now.Ticks / 10000);
                macroInfo.key = key.ToString();
                // Digit keys such as "D5" become "5", and "NumPad3" becomes "3". The length-2 test
                // keeps longer names that start with D, such as "Delete", unchanged.
                if (macroInfo.key.Length == 2 && macroInfo.key.StartsWith("D"))
                {
                    macroInfo.key = macroInfo.key.Replace("D", "");
                }
                macroInfo.key = macroInfo.key.Replace("NumPad", "");
                macroInfo.key_message = KeyInterop.VirtualKeyFromKey(key).ToString();
                macroInfo.flag = keyEvent.IsDown ? "↓" : "↑";
                if (previous == 0)
                {
                    macroInfo.interval_orginal = "0ms";
                }
                else
                {
                    // The gap to the previous step in milliseconds; for example, previous 1000 and
                    // id 1250 give "250ms".
                    macroInfo.interval_orginal = String.Format("{0}ms", macroInfo.id - previous);
                }

                // The recorded gap is always kept in interval_orginal. The shown interval follows
                // the selected delay mode: the real gap, the fixed text_lock value, or zero.
                if ((bool)radio_normal.IsChecked)
                {
                    macroInfo.interval = macroInfo.interval_orginal;
                }
                else if ((bool)radio_lock.IsChecked)
                {
                    macroInfo.interval = text_lock.Text + "ms";
                }
                else
                {
                    macroInfo.interval = "0ms";
                }
                previous = macroInfo.id;
                macroInfo.device = string.Format("");
                if (record_mode == 2)
                {
                    // Incrementing after each insert keeps successive keys in the order they were
                    // typed, all placed before the row that was selected.
                    macroInfos.Insert(insert_index, macroInfo);
                    insert_index++;
                }
                else
                {
                    macroInfos.Add(macroInfo);
                }
            }
        }
        /// <summary>
        /// Loading a macro parses each stored step string into a MacroInfo by position. A string
        /// with fewer than six fields or a non-numeric id stops the load at that point, leaving
        /// list_info unbound. A missing status is treated as "0", the normal delay mode.
        /// </summary>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e != null && e.AddedItems.Count > 0)
            {
                string last_interval = "";
                selMacro = new Macro();
                selMacro = (Macro)e.AddedItems[0];
                list_info.DataContext = null;
                buttonStatus.IsEdit = false;
                buttonStatus.enable22 = false;
                macroInfos = new ObservableCollection<MacroInfo>();
                for (int i = 0; i < selMacro.MacroInfos.Length; i++)
                {
                    string info = selMacro.MacroInfos[i];
                    string[] vs = info.Split(' ');
                    if (vs.Length < 6 || !long.TryParse(vs[0], out long stepId))
                    {
                        return;
                    }
                    MacroInfo macroInfo = new MacroInfo()
                    {
                        id = stepId,
                        interval = vs[1],
                        interval_orginal = vs[1],
                        device = vs[2],
                        flag = vs[3],
                        key = vs[4],
                        key_message = vs[5]
                    };
                    macroInfos.Add(macroInfo);
                    last_interval = macroInfo.interval;

                }
                buttonStatus.enable21 = true;
                if (selMacro.status == null)
                {
                    selMacro.status = "0";
                }
                // macroInfos is already the new list here, so the radio handlers fired by the
                // switch rewrite the new macro's intervals. MarkStatus then sees curStatus equal
                // to the stored status and leaves enable6 off.
                curStatus = selMacro.status;
                switch (curStatus)
                {
                    default:
                        radio_normal.IsChecked = true;
                        text_lock.Text = "50";
                        break;
                    case "1":
                        radio_lock.IsChecked = true;
                        // Lock mode takes its fixed delay from the last step; for example, "120ms"
                        // puts "120" in text_lock.
                        text_lock.Text = last_interval.Replace("ms", "");
                        break;
                    case "2":
                        radio_zero.IsChecked = true;
                        text_lock.Text = "50";
                        break;
                }
                list_info.DataContext = macroInfos;
                buttonStatus.check_selmacro(macroInfos, true);
            }
            else
            {
                Macro macro = null;
                if (selMacro != null)
                {
                    //如果异常删掉，会为null
                    macro = JsonData.mouseMacro.FirstOrDefault(m => m.id.Equals(selMacro.id));
                }
                if (macro == null)
                {
                    selMacro = null;
                    list_info.DataContext = null;
                    buttonStatus.selInfo = null;
                    buttonStatus.nomacro_style();
                }
            }
        }

        /// <summary>
        /// Tracks the selected step for editing and points insert_index at it, so insert mode
        /// places new steps before that row. The edit-related flags turn on only outside recording
        /// and inserting.
        /// </summary>
        private void list_info_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                buttonStatus.selInfo = (MacroInfo)e.AddedItems[0];
                text_interval.Text = buttonStatus.selInfo.interval.Replace("ms", "");
                insert_index = macroInfos.IndexOf(buttonStatus.selInfo);
                if (record_mode != 1 && record_mode != 2)
                {
                    buttonStatus.enable7 = true;
                    buttonStatus.enable22 = true;
                }
            }
            else
            {
                buttonStatus.selInfo = null;
                buttonStatus.enable7 = false;
            }
        }

        /// <summary>
        /// Keeps the step being written visible. While recording, the last row is selected and
        /// scrolled to; while inserting, the row at insert_index is. When idle with no steps, three
        /// edit flags are disabled.
        /// </summary>
        private void list_info_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (record_mode == 1)
            {
                list_info.SelectedIndex = list_info.Items.Count - 1;
                list_info.ScrollIntoView(list_info.SelectedItem);
            }
            else if (record_mode == 2)
            {
                list_info.SelectedIndex = insert_index;
                list_info.ScrollIntoView(list_info.SelectedItem);
            }
            else
            {
                if (list_info.Items.Count == 0)
                {
                    if (buttonStatus != null)
                    {
                        buttonStatus.enable3 = false;
                        buttonStatus.enable4 = false;
                        buttonStatus.enable22 = false;
                    }
                }
            }
        }

        /// <summary>
        /// Key events are captured only while recording or inserting. Marking them handled stops
        /// the keys from also acting on the page's controls.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (record_mode == 1 || record_mode == 2)
            {
                ScanerHook_KeborderEvent(e);
                e.Handled = true;
            }

        }

        private void Page_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (record_mode == 1 || record_mode == 2)
            {
                ScanerHook_KeborderEvent(e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rejects any typed text that does not parse as a 16-bit integer. For example, "7" passes
        /// and "-" or "a" is blocked.
        /// </summary>
        private void text_interval_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!Int16.TryParse(e.Text, out _))
                e.Handled = true;
        }

        /// <summary>
        /// Only Back, Delete and the two Key enum ranges 34–43 and 74–83 reach the interval box;
        /// everything else is swallowed.
        /// </summary>
        private void text_interval_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int key = (int)e.Key;
            if(e.Key == Key.Back || e.Key == Key.Delete)
            {
                e.Handled = false;
            }
            else if((key >= 34 && key <= 43) || (key >= 74 && key <= 83))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Switches the edit panel between the mouse-button combo and the key text box. Choosing
        /// mouse fills text_button from the current combo item, then resets the combo to its first
        /// entry.
        /// </summary>
        private void cb_operation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0].ToString() == Universal.LanguageString("macro_mouse_buttons"))
                {
                    text_button.Visibility = Visibility.Collapsed;
                    if (cb_button.SelectedItem != null)
                    {
                        text_button.Text = this.dictMouseButton[cb_button.SelectedItem.ToString()];
                    }
                    cb_button.SelectedIndex = 0;
                    cb_button.Visibility = Visibility.Visible;
                }
                else
                {
                    cb_button.Visibility = Visibility.Collapsed;
                    text_button.Visibility = Visibility.Visible;
                }
            }
        }

        private void cb_button_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Converts the localized label to its canonical name, for example the Russian
                // right-button label to "Right". FindKeyPair later uses that name with
                // dictMouseButtonValue.
                text_button.Text = this.dictMouseButton[e.AddedItems[0].ToString()];
                LogHelper.logInfo(text_button.Text);
            }
        }

        /// <summary>
        /// Captures a replacement key for the edited step and sets newKeyMessage to its virtual-key
        /// code. For modifiers, listSystemKey tracks what is held and the box shows the key name,
        /// and the event is left unhandled. Other keys show a friendly text from dic_escapes, a
        /// digit, or the key name without "NumPad". These events are marked handled so the key
        /// itself is not typed into the box.
        /// </summary>
        private void text_button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.dic_escapes == null)
            {
                this.dic_escapes = new Dictionary<string, string>();
                foreach (string escape in this.escapes)
                {
                    string[] vs = escape.Split(' ');
                    if (vs.Length == 2)
                    {
                        this.dic_escapes.Add(vs[0], vs[1]);
                    }
                }
            }

            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }
            if (systemKeys.Contains(key))
            {
                if (e.IsDown)
                {
                    bool isHave = false;
                    foreach (var item in listSystemKey)
                    {
                        // Held modifiers are matched by the last three letters of their names, so
                        // "LeftCtrl" and "RightCtrl" both give "trl", and "LWin" and "RWin" both
                        // give "win". Pressing the right-hand key while the left one is held adds
                        // nothing.
                        string suffix = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (item.ToString().ToLower().Contains(suffix))
                        {
                            isHave = true;
                            break;
                        }
                    }
                    if (!isHave)
                    {
                        listSystemKey.Add(key);
                    }
                }
                else
                {
                    if (listSystemKey.Contains(key))
                    {
                        listSystemKey.Remove(key);
                    }
                }
                text_button.Text = key.ToString();
                newKeyMessage = KeyInterop.VirtualKeyFromKey(key).ToString();
            }
            else
            {
                var textBox = (TextBox)sender;

                int x = (int)key;
                string addTxt = "";
                if (this.dic_escapes.ContainsKey(key.ToString()))
                {
                    addTxt = this.dic_escapes[key.ToString()];
                }
                else
                {
                    //处理数字
                    if (x >= 34 && x <= 43)
                    {
                        // Values 34–43 are turned into a digit by subtracting 34; for example, 37
                        // gives "3".
                        addTxt = (x - 34).ToString();
                    }
                    else
                    {

                        //处理小键盘的数字
                        addTxt = key.ToString();
                    }
                    addTxt = addTxt.Replace("NumPad", "");
                }
                textBox.Text = addTxt;
                newKeyMessage = KeyInterop.VirtualKeyFromKey(key).ToString();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Applies the edited key to the selected step and to its partner. The partner is the
        /// nearest earlier step with the same key and opposite flag when the selection is a
        /// release, or the nearest later one when it is a press. The partner search uses the old
        /// key, so it must run before selInfo.key is overwritten at the end. For mouse buttons, the
        /// press gets the full dictMouseButtonValue string and the release gets its first two
        /// characters plus "0000". For example, "040200" gives "040000".
        /// </summary>
        private void FindKeyPair()
        {
            MacroInfo macroInfo = new MacroInfo();
            LogHelper.logInfo(buttonStatus.selInfo.key);
            int index = -1;
            string flag = "";
            for (int i = 0; i < macroInfos.Count; i++)
            {
                MacroInfo m = macroInfos[i];
                if (m.id == buttonStatus.selInfo.id)
                {
                    index = i;
                    flag = m.flag;
                    break;
                }
            }
            if (flag == "↑")
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    macroInfo = macroInfos[i];
                    if (macroInfo.key == buttonStatus.selInfo.key && macroInfo.flag != flag)
                    {
                        macroInfos[i].key = text_button.Text;
                        if (cb_button.Visibility == Visibility.Visible)
                        {
                            macroInfos[i].key_message = dictMouseButtonValue[text_button.Text];
                        }
                        else
                        {
                            macroInfos[i].key_message = newKeyMessage;
                        }
                        break;
                    }
                }

            }
            else
            {
                for (int i = index + 1; i < macroInfos.Count; i++)
                {
                    macroInfo = macroInfos[i];
                    if (macroInfo.key == buttonStatus.selInfo.key && macroInfo.flag != flag)
                    {
                        macroInfos[i].key = text_button.Text;
                        if (cb_button.Visibility == Visibility.Visible)
                        {
                            macroInfos[i].key_message = dictMouseButtonValue[text_button.Text].Substring(0, 2) + "0000";
                        }
                        else
                        {
                            macroInfos[i].key_message = newKeyMessage;
                        }
                        break;
                    }
                }
            }
            // Only the first space-separated word of the box text is kept as the key.
            buttonStatus.selInfo.key = text_button.Text.Split(' ')[0];
            if (cb_button.Visibility == Visibility.Visible)
            {
                if (buttonStatus.selInfo.flag == "↑")
                {
                    buttonStatus.selInfo.key_message = dictMouseButtonValue[text_button.Text].Substring(0, 2) + "0000";
                }
                else
                {
                    buttonStatus.selInfo.key_message = dictMouseButtonValue[text_button.Text];
                }
            }
            else
            {
                buttonStatus.selInfo.key_message = newKeyMessage;
            }
        }

        /// <summary>
        /// Applies a delay mode to every step. "0" restores the recorded intervals, "1" uses
        /// text_lock (defaulting to "50" when empty), and "2" sets zero. Each radio clears the
        /// other two by hand, and the mode is recorded through MarkStatus only when the macro has
        /// steps.
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radio = (RadioButton)sender;
            switch (radio.Tag as string)//切换延时时间
            {
                case "0"://正常
                    radio_lock.IsChecked = false;
                    radio_zero.IsChecked = false;
                    foreach (MacroInfo item in macroInfos)
                    {
                        item.interval = item.interval_orginal;
                    }
                    break;
                case "1"://锁定
                    radio_normal.IsChecked = false;
                    radio_zero.IsChecked = false;
                    if (text_lock.Text.Length == 0)
                    {
                        text_lock.Text = "50";
                    }
                    foreach (MacroInfo item in macroInfos)
                    {
                        item.interval = text_lock.Text + "ms";
                    }
                    break;
                case "2"://无延迟
                    radio_normal.IsChecked = false;
                    radio_lock.IsChecked = false;
                    foreach (MacroInfo item in macroInfos)
                    {
                        item.interval = "0ms";
                    }
                    break;
            }
            if (macroInfos.Count != 0)
            {
                MarkStatus(radio.Tag.ToString());
            }
        }
        /// <summary>
        /// 配置发生变化
        /// </summary>
        /// <param name="tag"></param>
        private void MarkStatus(string tag)
        {
            if (selMacro == null)
            {
                //不在此页面不保存状态
                return;
            }
            curStatus = tag;
            //模式发生变化就修改
            if (curStatus != selMacro.status)
            {
                buttonStatus.enable6 = true;
            }
            else
            {
                buttonStatus.enable6 = false;
            }
        }

        /// <summary>
        /// Strips spaces from the lock value and, in lock mode, applies it to every step at once,
        /// enabling save when there are steps. macroInfos is null before the first macro is loaded,
        /// hence the early return.
        /// </summary>
        private void text_lock_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox text = (TextBox)sender;

            text.Text = text.Text.Replace(" ", "");
            if (macroInfos == null || !(bool)radio_lock.IsChecked)
            {
                return;
            }
            foreach (MacroInfo item in macroInfos)
            {
                item.interval = text.Text + "ms";
            }
            if (macroInfos.Count != 0)
            {
                buttonStatus.enable6 = true;
            }
        }
        /// <summary>
        /// Switches the input language only when a language with that culture name is installed;
        /// otherwise the current one is left unchanged.
        /// </summary>
        private static void SwitchToLanguageMode(string cultureType)
        {
            InputLanguageCollection installedInputLanguages = InputLanguage.InstalledInputLanguages;
            //要切换的输入法类型是否存在于当前已安装的輸入法列表中
            if (installedInputLanguages.Cast<InputLanguage>().Any(i => i.Culture.Name == cultureType))
            {
                InputLanguage.CurrentInputLanguage = InputLanguage.FromCulture(CultureInfo.GetCultureInfo(cultureType));
            }
        }

        /// <summary>
        /// Posts the message asynchronously, without waiting for it to be processed; used to change
        /// the keyboard layout in insert mode.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern bool PostMessage(int hwnd, uint msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// Loads the layout named by a KLID string and returns its handle, which is passed as the
        /// lparam to PostMessage.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "LoadKeyboardLayout")]
        private static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint flags);

        /// <summary>
        /// Constants passed to PostMessage and LoadKeyboardLayout by the insert-key case of
        /// Button_Click.
        /// </summary>
        private static uint wm_in = 0x0050;
        private static int hw_board = 0xffff;
        private static string en = "00000409";
        private static string cn = "00000804";
        private static uint klf = 1;
        /// <summary>
        /// Millisecond timestamp of the last recorded step; 0 means the next step is the first one.
        /// </summary>
        private long previous = 0;//用于记录延时时间
        private int record_mode = -1;//-1未录制，1录制，2插入，3录制和插入都是按停止按钮
        /// <summary>
        /// Maps each combo label, in Chinese, English or Russian, and each canonical name to the
        /// canonical button name used in steps.
        /// </summary>
        private Dictionary<string, string> dictMouseButton = new Dictionary<string, string>()
        {
            { "鼠标左键", "Left" },
            { "鼠标右键", "Right" },
            { "鼠标中键", "Middle" },
            { "前进键", "Forward" },
            { "后退键", "Backward" },
            { "Left", "Left" },
            { "Right", "Right" },
            { "Middle", "Middle" },
            { "Forward", "Forward" },
            { "Backward", "Backward" },


             { "Левая кнопка", "Left" },
            { "Правая кнопка", "Right" },
            { "Колесико", "Middle" },
            { "Вперед", "Forward" },
            { "Назад", "Backward" },
        };
        /// <summary>
        /// The key_message written for a pressed mouse button; releases use the first two
        /// characters followed by "0000".
        /// </summary>
        private Dictionary<string, string> dictMouseButtonValue = new Dictionary<string, string>()
        {
            { "Left", "040100" },
            { "Right", "040200" },
            { "Middle", "040400" },
            { "Forward", "040800" },
            { "Backward", "041000" }
        };
        private bool languageBack = false;//在插入结束是否恢复输入法
        /// <summary>
        /// Last "key state" pair seen by ScanerHook_KeborderEvent, used to drop repeats.
        /// </summary>
        private string k_event;
        /// <summary>
        /// Virtual-key code, as text, of the key last captured in the edit panel.
        /// </summary>
        private string newKeyMessage = "";
        /// <summary>
        /// Pairs of key name and display text separated by one space; text_button_PreviewKeyDown
        /// keeps only entries with exactly two parts.
        /// </summary>
        private string[] escapes = new string[]
        {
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

        /// <summary>
        /// Modifier keys tracked in listSystemKey instead of being mapped to display text.
        /// </summary>
        private Key[] systemKeys = new Key[]
        {
        Key.LeftAlt,
        Key.RightAlt,
        Key.LeftCtrl,
        Key.RightCtrl,
        Key.LeftShift,
        Key.RightShift,
        Key.LWin,
        Key.RWin,
        };
        /// <summary>
        /// Delay mode "0", "1" or "2" chosen for the current macro, saved into Macro.status by
        /// SaveCurMacro.
        /// </summary>
        private string curStatus = "";
    }

}
