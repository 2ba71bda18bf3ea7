/*
 * Lets the user create, rename, delete, import, export, record and edit keyboard and mouse macros,
 * each stored as a title plus an array of space-separated step strings in JsonData.mouseMacro.
 * Picking a macro in list_box parses its steps into macroInfos, which list_info shows and which
 * the record, insert, delete, edit and interval-mode actions change in memory. Nothing is written
 * back to the macro and persisted until SaveCurMacro checks that every key press has a release and
 * serializes the steps again. While recording or inserting, the page's preview key handlers turn
 * each key change into a step. Button state is kept in a MacroButtonStatus object that the page
 * binds as its DataContext.
 */
using MessageBoxDemo.Components;
using Microsoft.Win32;
using ML903SNearLink.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using ML9Driver;
using System.Data;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Windows.Interop;

namespace ML903SNearLink
{
    /// <summary>
    /// PageMacro.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacro : System.Windows.Controls.Page
    {
        /// <summary>
        /// Created on first use of the instance getter. The public constructor can still make
        /// separate pages that do not share this one's state.
        /// </summary>
        private static PageMacro _instance;

        public static PageMacro instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PageMacro();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Working copy of the selected macro's steps, bound to list_info. It is rebuilt from
        /// selMacro.MacroInfos on every macro selection and only copied back by SaveCurMacro.
        /// </summary>
        private ObservableCollection<MacroInfo> macroInfos;

        private Macro selMacro = null; // record current selected macro

        private int record_mode = -1; // record current mode, -1 not start 1 start record 2 insert key

        /// <summary>
        /// Position in macroInfos where the next step recorded in insert mode goes. It follows the
        /// list_info selection and moves up by one after each insertion.
        /// </summary>
        private int insert_index = 0;

        /// <summary>
        /// Timestamp in milliseconds of the last recorded step, used to work out the next step's
        /// interval. Zero means no step yet, and the record button resets it.
        /// </summary>
        private long previous = 0;

        private int checkedCount;

        private static uint wm_in = 0x0050; // PostMessage message ID
        private static int hw_board = 0xFFFF; // current window Handle parameter HWND_BROADCAST 广播到所有窗体

        /// <summary>
        /// Maps every mouse button label that cb_button may show, in each UI language, and also the
        /// canonical names themselves, to the canonical name. The canonical name is the key into
        /// dictMouseButtonValue and the text stored in a step.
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
        /// Keyboard layout identifier strings passed to LoadKeyboardLayout when insert mode starts
        /// (en) and when it ends (cn). klf is the flags argument.
        /// </summary>
        private static string en = "00000409";
        private static string cn = "00000804";
        private static uint klf = 1;

        /// <summary>
        /// Returns the culture name of the current Windows Forms input language, such as "zh-CN",
        /// which the insert toggle uses to decide whether to restore the layout afterwards.
        /// </summary>
        private static string GetCultureType()
        {
            var clt = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
            var cult = clt.Culture;
            return cult.Name;
        }

        /// <summary>
        /// Set when insert mode starts under the "zh-CN" input culture, so that leaving insert mode
        /// switches the layout back.
        /// </summary>
        private bool languageBack = false;

        /// <summary>
        /// Last key change seen while recording, as "Key IsDown". Holding a key repeats the same
        /// key-down event, so it would give the same string and is ignored, so one press records a
        /// single ↓ step.
        /// </summary>
        private string k_event = null;


        /// <summary>
        /// Virtual key code, as a decimal string, of the key picked in the step editor. FindKeyPair
        /// writes it into the edited step and into its paired step.
        /// </summary>
        private string newKeyMessage = "";

        /// <summary>
        /// Pairs of a WPF key name and the label shown for it, split on the first space. "Oem5 \\"
        /// gives Oem5 → "\". They are parsed lazily into dic_escapes.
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
            "Multiply *",
        };

        /// <summary>
        /// Modifier keys. In the step editor they are shown by their raw key name and tracked in
        /// listSystemKey instead of going through dic_escapes.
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

        public PageMacro()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The payload of "ENABLE" must be a bool, because the cast throws for anything else.
            CZNotification.Add("ENABLE", (obj) =>
            {
                this.IsEnabled = (bool)obj;
            });

            // When another module is chosen, the macro selection is dropped and the details list
            // is unbound. Dispatcher.Invoke runs the unbinding on the page's UI thread whichever
            // thread raises the notification.
            CZNotification.Add("MODULECHANGE", (obj)=> {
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
        /// Showing the page rebinds the macro list and sets the button state. Hiding it clears the
        /// selection, closes the rename and edit panels and ends any recording or inserting, so the
        /// page always comes back idle.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                // 页面显示
                InitUI();
                // With no macro selected a fresh MacroButtonStatus is created. Otherwise the
                // existing one is refreshed against the current steps.
                if (selMacro == null)
                {
                    buttonStatus = new MacroButtonStatus();
                    buttonStatus.nomacro_style();
                }
                else
                {
                    buttonStatus.check_selmacro(macroInfos, true);
                }

                list_box.DataContext = JsonData.mouseMacro;
                this.DataContext = buttonStatus;
            }
            else
            {
                selMacro = null;
                list_box.SelectedIndex = -1;
                Grid_Rename.Visibility = Visibility.Hidden;
                Grid_Edit.Visibility = Visibility.Collapsed;

                // Stops recording through the same path as the record button: that toggles
                // record_mode from 1 to 3 and restores the button state, and then mode -1 is set
                // below.
                if (record_mode == 1)
                {
                    Button_Click(btn_record, null);
                    Txt_StartRecord.Text = Universal.LanguageString("macro_record_start");
                }
               
                // Insert mode only resets its label and images here. The keyboard layout switch
                // back is done only by the insert button itself.
                if (record_mode == 2)
                {
                    Txt_Insert.Text = Universal.LanguageString("macro_insert_key");
                    Img_Insert.Visibility = Visibility.Visible;
                    Img_Insert_s.Visibility = Visibility.Hidden;
                }
                record_mode = -1;
            }
        }

        /// <summary>
        /// View model bound as the page's DataContext. Its flags drive which buttons and lists are
        /// enabled. It is null until the page has been shown once.
        /// </summary>
        public MacroButtonStatus buttonStatus { get; set; }

        /// <summary>
        /// Each button's Tag string picks the action. Changes to steps stay in macroInfos until Tag
        /// "6" runs SaveCurMacro.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            this.Focus();
            switch (b.Tag.ToString())
            {
                case "1":
                    // Toggles recording. Leaving it sets mode 3, not -1, so record_style and
                    // insert_style get the "just stopped" value. For example, -1 → 1 on the first
                    // click and 1 → 3 on the second.
                    record_mode = record_mode != 1 ? 1 : 3;
                    Txt_StartRecord.Text = record_mode == 1 ? Universal.LanguageString("macro_record_stop") : Universal.LanguageString("macro_record_start");
                    if (record_mode == 1)
                    {
                        //状态2 报错提示
                        buttonStatus.enable21 = false;
                        Img_StartRecord.Visibility = Visibility.Hidden;
                        Img_StartRecord_s.Visibility = Visibility.Visible;
                    }
                    else 
                    { 
                        //状态2 执行按钮能点击出录制宏提示
                        buttonStatus.enable21 = true;
                        Img_StartRecord.Visibility = Visibility.Visible;
                        Img_StartRecord_s.Visibility = Visibility.Hidden;
                    }
                    buttonStatus.record_style(record_mode, macroInfos);
                    list_box.IsEnabled = buttonStatus.enablelist;
                    // Resets the interval clock so the first step after the toggle gets "0ms".
                    previous = 0L;
                    break;
                case "3":
                    // Insert toggles the same way: any mode other than 2 becomes 2, and 2 becomes
                    // 3.
                    record_mode = record_mode != 2 ? 2 : 3;
                    Txt_Insert.Text = record_mode == 2 ? Universal.LanguageString("macro_insert_stop") : Universal.LanguageString("macro_insert_key");
                    //状态8 插入
                    buttonStatus.insert_style(record_mode, macroInfos);
                    list_box.IsEnabled = buttonStatus.enablelist;
                    if (record_mode == 2)
                    {
                        Img_Insert.Visibility = Visibility.Hidden;
                        Img_Insert_s.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Img_Insert.Visibility = Visibility.Visible;
                        Img_Insert_s.Visibility = Visibility.Hidden;
                    }
                    // Entering insert mode remembers whether the input culture is "zh-CN" and then
                    // broadcasts the layout loaded from en, so inserted keys are read under that
                    // layout. Selecting step 0 sets insert_index to 0 through
                    // list_info_SelectionChanged.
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
                        PostMessage(hw_board, wm_in, new IntPtr(0), LoadKeyboardLayout(en, klf));
                        LogHelper.logInfo(GetCultureType());
                        list_info.SelectedIndex = 0;
                    }
                    else
                    {
                        // Only restores the layout loaded from cn if insert mode started under
                        // "zh-CN". Otherwise the current layout is left as it is.
                        if (languageBack)
                        {
                            PostMessage(hw_board, wm_in, new IntPtr(0), LoadKeyboardLayout(cn, klf));
                        }
                    }
                    break;
                case "4":
                    // Finds the step with the largest id. With <=, the later of two equal ids
                    // wins. Recorded ids are millisecond timestamps, so this removes the most
                    // recently recorded step, which need not be the last one in the list after
                    // inserts.
                    MacroInfo minfo = null;
                    foreach (MacroInfo info in macroInfos)
                    {
                        if (minfo == null)
                        {
                            minfo = info;
                        }
                        else
                        {
                            if (minfo.id <= info.id)
                            {
                                minfo = info;
                            }
                        }
                    }
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    macroInfos.Remove(minfo);
                    break;
                case "5":
                    record_mode = -1;
                    macroInfos.Clear();
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    break;
                // Saving puts the page back into mode -1 before checking and storing the steps.
                case "6"://保存按钮
                    record_mode = -1;
                    SaveCurMacro();
                    break;
                // Applies the step editor: an empty interval is stored as "0ms". FindKeyPair then
                // rewrites the key of this step and of its matching press or release.
                case "7":
                    //修改默认间隔
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Length == 0)
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";
                        FindKeyPair();
                        Grid_Edit.Visibility = Visibility.Collapsed;
                    }
                    break;
                // Opens the step editor for the selected step. It is set up as a mouse step only
                // if the key is a known button name and the code matches a button code from
                // dictMouseButtonValue in either its press form or its release form.
                case "8":
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Equals(""))
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";
                        newKeyMessage = buttonStatus.selInfo.key_message;
                        bool isMouse = false;
                        foreach (string mc in dictMouseButton.Keys)
                        {
                            // A release stores only the first two characters of the press code
                            // followed by "0000". For example, "Right" with "040200" or "040000"
                            // both count as a mouse step.
                            if (mc == buttonStatus.selInfo.key && dictMouseButtonValue.Values.Any(v => v == buttonStatus.selInfo.key_message || v.Substring(0, 2) + "0000" == buttonStatus.selInfo.key_message))
                            {
                                isMouse = true;
                                break;
                            }
                        }
                        if (isMouse)
                        {
                            cb_operation.SelectedIndex = 0;
                            // IndexOf finds the first occurrence among the dictionary values, and
                            // those begin Left, Right, Middle, Forward, Backward. So Right gives
                            // index 1, which matches the order of the items that Page_Loaded adds
                            // to cb_button.
                            int index = dictMouseButton.Values.ToList().IndexOf(buttonStatus.selInfo.key);
                            cb_button.SelectedIndex = index;
                            cb_button.Visibility = Visibility.Visible;
                            text_button.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            cb_operation.SelectedIndex = 1;
                            text_button.Text = buttonStatus.selInfo.key;
                            cb_button.Visibility = Visibility.Hidden;
                            text_button.Visibility = Visibility.Visible;
                        }
                        buttonStatus.enable6 = true;
                        buttonStatus.IsEdit = true;
                        Grid_Edit.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MessageBoxHelper.Info(Universal.LanguageString("macro_record_tips5"), Universal.LanguageString("tips"), (callback) =>
                        {

                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }
                    break;
                // Tag "0" on Grid_Rename tells SaveMacroName to create a macro, and "1" tells it
                // to rename selMacro.
                case "10": // create new macro
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "0";
                    CreateMacro();
                    Txt_NewName.Focus();
                    buttonStatus.create_style(true, macroInfos);
                    break;
                case "11": // rename macro
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "1";
                    RenameMacro();
                    buttonStatus.create_style(true, macroInfos);
                    break;
                case "12": // delete macro
                    if (selMacro != null)
                    {
                        DeleteSelectMacro();
                    }
                    break;
                // Imports a macro file and then persists the macro list right away, even when the
                // dialog is cancelled.
                case "13": // open other macro
                    ReadOtherConfig();
                    JsonData.SaveMacro();
                    break;
                case "14":// export save macro
                    SaveMacorFile();
                    break;
                // Confirming the name panel saves the title and hands control back to the macro
                // list.
                case "20": // save macro title new or edit
                    SaveMacroName();
                    buttonStatus.create_style(false, macroInfos);
                    list_box.IsEnabled = true;
                    break;
                // Cancel only closes the panel and re-enables the lists. No title is changed.
                case "21": // cancle new or edit macro
                    InitUI();
                    list_box.IsEnabled = true;
                    Grid_Rename.Visibility = Visibility.Hidden;
                    buttonStatus.create_style(false, macroInfos);
                    break;
            }
        }

        // save new title
        private void SaveMacroName()
        {
            // A name made only of spaces counts as empty. For example, "   " gives "" and shows
            // the enter-name message.
            if (Txt_NewName.Text.Replace(" ", "").Equals(""))
            {
                MessageBoxHelper.Info(Universal.LanguageString("macro_enter_name_tips"), Universal.LanguageString("tips"), (callback) =>
                {

                }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                return;
            }
            // The duplicate check compares titles exactly and against the untrimmed text.
            Macro macro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(Txt_NewName.Text));
            if (macro != null)
            {
                MessageBoxHelper.Info(string.Format(Application.Current.Resources["macro_enter_name_tips2"].ToString(), Txt_NewName.Text), Universal.LanguageString("tips"), (callback) =>
                {

                }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                InitUI();
                return;
            }

            // The Tag set by the new or rename button picks the branch.
            switch (Grid_Rename.Tag.ToString())
            {
                case "0":
                    // The id is the current tick count as a string. The new macro starts with no
                    // steps.
                    Macro m = new Macro()
                    {
                        id = DateTime.Now.Ticks.ToString(),
                        title = Txt_NewName.Text,
                        MacroInfos = new string[] { }
                    };
                    JsonData.mouseMacro.Add(m);
                    // Selecting the appended macro raises list_box_SelectionChanged, which makes
                    // it selMacro before the title checks below.
                    list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    break;
                case "1":
                    // Only the rename path trims the entered title.
                    selMacro.title = Txt_NewName.Text.Trim();
                    break;
            }
            // Persists first, then copies the new title onto every button binding whose macro_id
            // matches, so assigned buttons show the renamed title.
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
            Grid_Rename.Visibility = Visibility.Hidden;
            InitUI();
        }

        /// <summary>
        /// Locks the macro list and details while the name panel is open. InitUI unlocks them.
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
        /// Same lock as for creating, but the name box starts with the current title.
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
        /// Deletion happens only after the user confirms with OK. Then the list is persisted and
        /// the UI refreshed.
        /// </summary>
        private void DeleteSelectMacro()
        {
            MessageBoxHelper.Ask(string.Format(Application.Current.Resources["macro_delete_tips"].ToString(), selMacro.title), Universal.LanguageString("tips"), (callback) =>
            {
                if (callback == MessageBoxResult.OK)
                {
                    // The break ends the loop right after the removal, so the enumeration never
                    // continues over the changed collection.
                    foreach (Macro m in JsonData.mouseMacro)
                    {
                        if (m.id == selMacro.id)
                        {
                            JsonData.mouseMacro.Remove(m);
                            list_box.SelectedIndex = -1;
                            // With null arguments the handler takes its else branch. The deleted
                            // id is no longer found, so selMacro, the details list and selInfo are
                            // cleared and the no-macro style is applied.
                            list_box_SelectionChanged(null, null);
                            break;
                        }
                    }
                    JsonData.SaveMacro();
                    InitUI();
                }
            }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OKCancel);
        }

        // save macro file
        private void SaveMacorFile()
        {
            // Export needs a selected macro with at least one step in the details list, but it
            // writes selMacro.MacroInfos, the last saved steps, not unsaved edits.
            if (selMacro != null)
            {
                if (macroInfos.Count == 0)
                {
                    MessageBoxHelper.Info(Universal.LanguageString("tips_macro_export_tips"), Universal.LanguageString("tips"), (callback) =>
                    {

                    }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    return;
                }
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    Title = Universal.LanguageString("macro_save_other"),
                    DefaultExt = "macro",
                    Filter = "macro files (*.macro)|*.macro",
                };
                // The file is the title and the step strings joined by "↖". For example, a macro
                // "Fire" with steps s1 and s2 becomes "Fire↖s1↖s2".
                if (saveFileDialog.ShowDialog() == true)
                {
                    string contents = string.Join("↖", selMacro.MacroInfos);
                    contents = selMacro.title + "↖" + contents;
                    System.IO.File.WriteAllText(saveFileDialog.FileName, contents);
                }
            }
        }

        // read other file config
        private void ReadOtherConfig()
        {
            // Several files can be picked, but only FileName, the first selection, is read.
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Multiselect = true,
                Title = Universal.LanguageString("macro_select_file"),
                Filter = "macro files (*.macro)|*.macro"
            };
            if (openFileDialog.ShowDialog() == true)
            {
                string json = System.IO.File.ReadAllText(openFileDialog.FileName);
                if (!string.IsNullOrEmpty(json))
                {
                    // Split always returns at least one element, so the first part is taken as the
                    // title and the rest as steps. A file with only a title gives a macro with no
                    // steps.
                    string[] strs = json.Split('↖');
                    if (strs.Length > 0)
                    {
                        string title = strs[0];
                        Macro macro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(title));
                        if (macro != null)
                        {
                            // A title that is already used gets the first free suffix from (1) up
                            // to (9999). For example, if "Fire" and "Fire(1)" exist, the import
                            // becomes "Fire(2)".
                            for (int index = 1; index < 10000; index++)
                            {
                                macro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(string.Format("{0}({1})", title, index)));
                                if (macro == null)
                                {
                                    title = string.Format("{0}({1})", title, index);
                                    break;
                                }
                            }
                        }
                        // A new tick-based id keeps the import apart from any macro it was
                        // exported from.
                        Macro newMacro = new Macro()
                        {
                            id = DateTime.Now.Ticks.ToString(),
                            title = title,
                            MacroInfos = new string[strs.Length - 1]
                        };
                        Array.Copy(strs, 1, newMacro.MacroInfos, 0, newMacro.MacroInfos.Length);
                        JsonData.mouseMacro.Add(newMacro);
                        // Selecting the new macro loads its steps through
                        // list_box_SelectionChanged.
                        list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    }
                }
            }
        }

        // save current macro
        private void SaveCurMacro()
        {
            try
            {
                // Validates the steps in order: every ↑ needs an earlier unmatched ↓ of the same
                // key, and every step needs a key code. A failure shows a message and returns
                // before anything is stored or selMacro is changed.
                string[] newInfos = new string[macroInfos.Count];
                key_checks = new List<String>();
                for (int i = 0; i < macroInfos.Count; i++)
                {
                    MacroInfo info = macroInfos[i];
                    if (info.flag.Equals("↓"))
                    {
                        key_checks.Add(info.key);
                    }
                    else
                    {
                        // For example, A↓ B↓ A↑ B↑ passes. A↑ with no earlier A↓ stops the save
                        // with the tips2 message naming A.
                        if (key_checks.Contains(info.key))
                        {
                            key_checks.Remove(info.key);
                        }
                        else
                        {
                            MessageBoxHelper.Info(string.Format(Application.Current.Resources["macro_record_tips2"].ToString(), info.key), Universal.LanguageString("tips"), (callback) =>
                            {

                            }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                            return;
                        }
                    }
                    // The current interval becomes the step's base interval. Switching back to the
                    // normal option later restores the intervals as saved rather than as first
                    // recorded.
                    info.interval_orginal = info.interval;
                    if (info.key_message == "")
                    {
                        MessageBoxHelper.Info(string.Format(Application.Current.Resources["macro_record_tips3"].ToString(), info.key), Universal.LanguageString("tips"), (callback) =>
                        {

                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                        return;
                    }
                    // Six fields separated by spaces: id, interval, device, flag, key, key code. A
                    // recorded step has an empty device, so "1234 0ms  ↓ A 65" still splits into
                    // six parts.
                    newInfos[i] = string.Format("{0} {1} {2} {3} {4} {5}", info.id, info.interval, info.device, info.flag, info.key, info.key_message);
                }
                // Presses still left in key_checks have no release, and they are listed
                // comma-separated in the tips1 message.
                if (key_checks.Count > 0)
                {
                    MessageBoxHelper.Info(string.Format(Application.Current.Resources["macro_record_tips1"].ToString(), string.Join(",", key_checks)), Universal.LanguageString("tips"), (callback) =>
                    {

                    }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    return;
                }
                // Stores the interval mode picked by the radio buttons together with the steps.
                selMacro.status = curStatus;
                selMacro.MacroInfos = newInfos;
                bool isFind = false;
                // Replaces the stored macro that has the same id, or appends selMacro if none
                // does.
                for (int i = 0; i < JsonData.mouseMacro.Count; i++)
                {
                    Macro macro = JsonData.mouseMacro[i];
                    if (macro.id == selMacro.id)// 宏定义的唯一ID
                    {
                        JsonData.mouseMacro[i] = selMacro;
                        isFind = true;
                        break;
                    }
                }
                if (!isFind)
                {
                    JsonData.mouseMacro.Add(selMacro);
                }
                // Tells a subscriber, if one is set, that a save went through. It is reached only
                // after validation passed.
                tip_action?.Invoke(true);
                JsonData.SaveMacro();
                InitUI();
            }
            catch (Exception ex)
            {
                // Any exception during the save is only logged, and the macro list is left as it
                // stood when it was thrown.
                LogHelper.logInfo(ex.Message);
            }
        }

        /// <summary>
        /// Unmatched key presses collected while SaveCurMacro checks the steps.
        /// </summary>
        private List<string> key_checks;

        /// <summary>
        /// Optional callback that SaveCurMacro calls with true after a successful save.
        /// </summary>
        public System.Action<bool> tip_action;


        /// <summary>
        /// Built from escapes the first time the step editor's key box gets a key.
        /// </summary>
        private Dictionary<string, string> dic_escapes;
        /// <summary>
        /// Modifier keys currently held in the step editor, with at most one key from each
        /// left/right pair.
        /// </summary>
        private List<Key> listSystemKey;

        /// <summary>
        /// Re-enables the list and details panels and reselects selMacro in list_box.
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
        /// Turns one key change into a step while recording or inserting. The tail of the list
        /// shows the latest step.
        /// </summary>
        private void ScanerHook_KeborderEvent(KeyEventArgs keyEvent)
        {
            //普通键处理
            Key key = keyEvent.Key == Key.System ? keyEvent.SystemKey : keyEvent.Key;

            // Alt combinations arrive as Key.System with the real key in SystemKey, so that key is
            // used instead.
            string keymsg = string.Format("{0} {1}", key, keyEvent.IsDown);
            buttonStatus.IsEdit = true;
            // A repeat of the same key and direction is dropped. A press followed by its release
            // differs in IsDown and is kept.
            if (k_event == null)
            {
                k_event = keymsg;
            }
            else
            {
                if (!k_event.Equals(keymsg))
                {
                    k_event = keymsg;
                }
                else
                {
                    return;
                }
            }
            // Recording stops adding steps once 50 are in the list.
            if (macroInfos.Count >= 50)
            {
                MessageBoxHelper.Info(Universal.LanguageString("macro_record_tips4"), Universal.LanguageString("tips"), (callback) =>
                {

                }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                return;
            }
            MacroInfo info = new MacroInfo();
            // Ticks are 100 ns, so dividing by 10000 gives milliseconds. This doubles as the step
            // id and as the time used for intervals.
            info.id = DateTime.Now.Ticks / 10000;
            info.key = key.ToString();

            // d 1~9key to 1~9
            if (info.key.Length == 2 && info.key.StartsWith("D"))
            {
                // Number-row keys lose their "D": "D5" becomes "5". Longer names that start with
                // D, such as "Down", keep it.
                info.key = info.key.Replace("D", "");
            }

            // Numpad keys lose the prefix too: "NumPad5" becomes "5", so both 5 keys show the same
            // label.
            info.key = info.key.Replace("NumPad", "");

            // The key code stored is the Win32 virtual key as a decimal string.
            info.key_message = KeyInterop.VirtualKeyFromKey(key).ToString();
            info.flag = keyEvent.IsDown ? "↓" : "↑";
            // The interval is the time since the previous step. For example, previous 1000 and id
            // 1250 give "250ms".
            if (previous == 0)
            {
                info.interval_orginal = "0ms";
            }
            else
            {
                info.interval_orginal = string.Format("{0}ms", info.id - previous);
            }
            // The interval actually used follows the selected mode: recorded time, the fixed
            // text_lock value, or "0ms".
            if (radio_normal.IsChecked.Value)
            {
                info.interval = info.interval_orginal;
            }
            else if (radio_lock.IsChecked.Value)
            {
                info.interval = text_lock.Text + "ms";
            }
            else
            {
                info.interval = "0ms";
            }
            previous = info.id;
            info.device = "";
            //刷新macro_details列表，使其插入操作在对应的位置
            if (record_mode == 2)
            {
                // Consecutive inserts go in order. With steps [a,b,c] and insert_index 2, X↓ then
                // X↑ give [a,b,X↓,X↑,c].
                macroInfos.Insert(insert_index, info);
                insert_index++;
            }
            else
            {
                macroInfos.Add(info);
            }
        }


        /// <summary>
        /// A real selection loads the macro's steps and interval mode. A call with null or an empty
        /// selection only resets the page when selMacro no longer exists in JsonData.
        /// </summary>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e != null && e.AddedItems.Count > 0)
            {
                string lastInterval = "";
                selMacro = new Macro();
                selMacro = (Macro)e.AddedItems[0];

                list_info.DataContext = null;
                buttonStatus.IsEdit = false;
                buttonStatus.enable22 = false;
                // A fresh collection means edits left unsaved on the previous macro are dropped.
                macroInfos = new ObservableCollection<MacroInfo>();
                for (int i = 0; i < selMacro.MacroInfos.Length; i++)
                {
                    string json = selMacro.MacroInfos[i];
                    string[] vs = json.Split(' ');
                    // A step with fewer than six fields or a non-numeric id stops the parse and
                    // returns, leaving the details list unbound.
                    if (vs.Length < 6 || !long.TryParse(vs[0], out long stepId))
                    {
                        return;
                    }
                    MacroInfo info = new MacroInfo()
                    {
                        id = stepId,
                        interval = vs[1],
                        interval_orginal = vs[1],
                        device = vs[2],
                        flag = vs[3],
                        key = vs[4],
                        key_message = vs[5]
                    };
                    macroInfos.Add(info);
                    lastInterval = info.interval;
                }

                buttonStatus.enable21 = true;
                // Macros without a stored status are treated as mode "0", recorded intervals.
                if (selMacro.status == null)
                {
                    selMacro.status = "0";
                }
                curStatus = selMacro.status;
                // Restores the radio buttons from the status. In lock mode the text box takes the
                // last step's interval, so "80ms" shows as 80.
                switch (curStatus)
                {
                    case "1":
                        radio_lock.IsChecked = true;
                        // Setting the radio buttons can raise radio_Checked, which rewrites
                        // intervals and updates curStatus.
                        text_lock.Text = lastInterval.Replace("ms", "");
                        break;
                    case "2":
                        radio_zero.IsChecked = true;
                        text_lock.Text = "50";
                        break;
                    default:
                        radio_normal.IsChecked = true;
                        text_lock.Text = "50";
                        break;
                }

                list_info.DataContext = macroInfos;
                buttonStatus.check_selmacro(macroInfos, true);

            }
            else
            {
                // Runs after a deletion or a cleared selection. It resets only if the selected
                // macro is gone.
                Macro m = null;
                if (selMacro != null)
                {
                    m = JsonData.mouseMacro.FirstOrDefault(ma => ma.id.Equals(selMacro.id));
                }

                if (m == null)
                {
                    //删除宏后处理
                    selMacro = null;
                    list_info.DataContext = null;
                    buttonStatus.selInfo = null;
                    buttonStatus.nomacro_style();
                }
            }
        }

        /// <summary>
        /// Tracks the selected step for the editor and sets insert_index to its position. Recording
        /// and inserting leave the edit buttons as they are.
        /// </summary>
        private void list_info_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                buttonStatus.selInfo = (MacroInfo)e.AddedItems[0];
                text_interval.Text = buttonStatus.selInfo.interval.Replace("ms", "");
                insert_index = macroInfos.IndexOf(buttonStatus.selInfo);
                if (record_mode == 1 || record_mode == 2)
                {
                    //插入、录制状态
                }
                else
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
        /// As steps are added while recording, the last step stays selected and scrolled into view.
        /// While inserting, the step at insert_index stays selected, which through
        /// list_info_SelectionChanged leaves insert_index unchanged.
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
                //禁用按钮状态处理
                if (list_info.Items.Count == 0)
                {
                    // An empty details list outside recording disables the step buttons, once
                    // buttonStatus exists.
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
        /// Only in record or insert mode is every key press turned into a step. It is marked
        /// handled so focused controls do not act on it.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (record_mode == 1 || record_mode == 2)
            {
                ScanerHook_KeborderEvent(e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Key releases are captured the same way, giving the ↑ steps.
        /// </summary>
        private void Page_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (record_mode == 1 || record_mode == 2)
            {
                ScanerHook_KeborderEvent(e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Lets through only typed text that parses as a 16-bit integer, so letters and a lone "-"
        /// are rejected.
        /// </summary>
        private void text_interval_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!short.TryParse(e.Text, out short a))
                e.Handled = true;
        }



        /// <summary>
        /// Besides Back and Delete, only digit keys pass. In WPF's Key enumeration, 34 to 43 are D0
        /// to D9 and 74 to 83 are NumPad0 to NumPad9, so arrows and Tab are blocked too.
        /// </summary>
        private void text_interval_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int key = (int)e.Key;
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                e.Handled = false;
            }
            else
            {
                if ((key >= 34 && key <= 43) || (key >= 74 && key <= 83))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Switching the step type shows either the mouse button list or the free key box. For
        /// mouse steps the key box text is set to the canonical button name and the list goes back
        /// to its first button.
        /// </summary>
        private void cb_operation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0].ToString() == Universal.LanguageString("macro_mouse_buttons"))
                {
                    text_button.Visibility = Visibility.Hidden;
                    if (cb_button.SelectedItem != null)
                    {
                        text_button.Text = dictMouseButton[cb_button.SelectedItem.ToString()];
                    }
                    cb_button.SelectedIndex = 0;
                    cb_button.Visibility = Visibility.Visible;
                }
                else
                {
                    cb_button.Visibility = Visibility.Hidden;
                    text_button.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Press codes for each button. A release uses the first two characters followed by "0000",
        /// so "040800" gives "040000".
        /// </summary>
        private Dictionary<string, string> dictMouseButtonValue = new Dictionary<string, string>()
        {
            { "Left", "040100" },
            { "Right", "040200" },
            { "Middle", "040400" },
            { "Forward", "040800" },
            { "Backward", "041000" },
        };

        /// <summary>
        /// Mirrors the selected button label into text_button as its canonical name, which
        /// FindKeyPair later reads.
        /// </summary>
        private void cb_button_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                text_button.Text = dictMouseButton[e.AddedItems[0].ToString()];
                LogHelper.logInfo(text_button.Text);
            }
        }

        /// <summary>
        /// Shows the key pressed in the editor's key box as its step label and records its virtual
        /// key code in newKeyMessage.
        /// </summary>
        private void text_button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string str in escapes)
                {
                    string[] vs = str.Split(' ');
                    if (vs.Length == 2)
                    {
                        dic_escapes.Add(vs[0], vs[1]);
                    }
                }
            }

            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }
            // Modifier keys keep their raw name, such as "LeftCtrl", and are not marked handled.
            if (systemKeys.Contains(key))
            {
                if (e.IsDown)
                {
                    bool isLock = false;
                    foreach (Key k in listSystemKey)
                    {
                        // The last three letters of the name identify the modifier family. For
                        // example, "LeftShift" and "RightShift" both end in "ift", so a second
                        // shift key is not added while one is held.
                        string substring = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (k.ToString().ToLower().Contains(substring))
                        {
                            isLock = true;
                            break;
                        }
                    }
                    if (!isLock)
                    {
                        listSystemKey.Add(key);
                    }
                }
                else
                {
                    // A release takes the modifier out of the held list.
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
                TextBox tb = (TextBox)sender;
                int k = (int)key;
                string newKey = "";
                // Keys listed in escapes show their label: OemComma shows ",".
                if (dic_escapes.ContainsKey(key.ToString()))
                {
                    newKey = dic_escapes[key.ToString()];
                }
                else
                {
                    // Number-row keys show their digit: D7 (41) gives 41 − 34 = "7".
                    if (k >= 34 && k <= 43)
                    {
                        newKey = (k - 34).ToString();
                    }
                    else
                    {
                        newKey = key.ToString();
                    }
                    // Numpad keys drop the prefix: NumPad3 shows "3".
                    newKey = newKey.Replace("NumPad", "");
                }
                tb.Text = newKey;
                newKeyMessage = KeyInterop.VirtualKeyFromKey(key).ToString();
                // Marked handled so the text box shows only the label, not the typed character.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Applies the edited key to the selected step and to its partner, so the press and its
        /// release stay matched for SaveCurMacro.
        /// </summary>
        private void FindKeyPair()
        {
            MacroInfo info = new MacroInfo();
            LogHelper.logInfo(buttonStatus.selInfo.key);
            int index = -1;
            string flag = "";
            // The selected step is found by id. An id that is not found leaves index −1 and flag
            // empty.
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
            // For a release, the search goes backwards to the nearest earlier press of the same
            // key, which gets the full press code for mouse buttons.
            if (flag == "↑")
            {
                // Only the first match is changed, so with repeated presses of one key only the
                // closest one is paired.
                for (int i = index - 1; i >= 0; i--)
                {
                    info = macroInfos[i];
                    if (info.key == buttonStatus.selInfo.key && info.flag != flag)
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
                // For a press, or when the step is not found, the search goes forward to the
                // nearest later step of the same key with another flag, which gets the release
                // form of the code.
                for (int i = index + 1; i < macroInfos.Count; i++)
                {
                    info = macroInfos[i];
                    if (info.key == buttonStatus.selInfo.key && info.flag != flag)
                    {
                        macroInfos[i].key = text_button.Text;
                        if (cb_button.Visibility == Visibility.Visible)
                        {
                            // Release form, for example "040100" → "040000".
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
            // Only the first space-separated word of the key box becomes the step's key.
            buttonStatus.selInfo.key = text_button.Text.Split(' ')[0];
            if (cb_button.Visibility == Visibility.Visible)
            {
                //鼠标修改
                if(buttonStatus.selInfo.flag == "↑")
                {
                    // The step's own code follows its direction: release form for ↑ and full press
                    // code for ↓.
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

        // chang interval time radio
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            // The Tag picks the interval mode: "0" restores each step's base interval, "1" sets
            // every step to the text_lock value (50 if empty), and "2" sets every step to zero.
            // The other two radio buttons are unchecked by hand.
            RadioButton r = (RadioButton)sender;
            switch (r.Tag)
            {
                case "0":
                    radio_lock.IsChecked = false;
                    radio_zero.IsChecked = false;
                    foreach (MacroInfo info in macroInfos)
                    {
                        info.interval = info.interval_orginal;
                    }
                    break;
                case "1":
                    radio_normal.IsChecked = false;
                    radio_zero.IsChecked = false;
                    if (text_lock.Text.Length == 0)
                    {
                        text_lock.Text = "50";
                    }
                    foreach (MacroInfo info in macroInfos)
                    {
                        info.interval = text_lock.Text + "ms";
                    }
                    break;
                case "2":
                    radio_normal.IsChecked = false;
                    radio_lock.IsChecked = false;
                    foreach (MacroInfo info in macroInfos)
                    {
                        info.interval = "0ms";
                    }
                    break;
            }

            // A mode change only counts for saving when there are steps.
            if (macroInfos.Count > 0)
            {
                MarkStatus(r.Tag.ToString());
            }
        }

        /// <summary>
        /// Records the chosen mode and turns the save button on only when it differs from the
        /// stored status. Switching back to the saved mode turns it off again.
        /// </summary>
        private void MarkStatus(string tag)
        {
            if (selMacro == null)
            {

            }
            else
            {
                curStatus = tag;
                if (curStatus != selMacro.status)
                {
                    buttonStatus.enable6 = true;
                }
                else
                {
                    buttonStatus.enable6 = false;
                }
            }
        }

        /// <summary>
        /// Interval mode tag, "0", "1" or "2", that SaveCurMacro stores as the macro's status.
        /// </summary>
        private string curStatus = "";

        private void text_lock_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // Removing spaces and writing the text back raises this handler again only when the
            // text actually changed.
            tb.Text = tb.Text.Replace(" ", "");
            // Typed values apply only in lock mode and once steps are loaded.
            if (macroInfos == null || radio_lock.IsChecked == false)
            {
                return;
            }
            // Every step takes the locked value. For example, "120" gives "120ms", and the save
            // button turns on.
            foreach (MacroInfo info in macroInfos)
            {
                info.interval = tb.Text + "ms";
            }
            if (macroInfos.Count > 0)
            {
                buttonStatus.enable6 = true;
            }
        }

        private static void SwitchToLanguageMode(string cultureType)
        {
            var installedLanguages = System.Windows.Forms.InputLanguage.InstalledInputLanguages;

            if (installedLanguages.Cast<System.Windows.Forms.InputLanguage>().Any(i => i.Culture.Name == cultureType))
            {
                //NOTE:It happens that the default language is not included in the InputLanguageCollection.
                System.Windows.Forms.InputLanguage.CurrentInputLanguage = System.Windows.Forms.InputLanguage.FromCulture(CultureInfo.GetCultureInfo(cultureType));
            }
        }


        /// <summary>
        /// Posts a message without waiting. The insert toggle passes the broadcast handle with the
        /// layout handle from LoadKeyboardLayout as lparam.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool PostMessage(int hwnd, uint msg, IntPtr wparam, IntPtr lparam); // 指定处理消息的窗口句柄，要发送的消息，附加的消息指定信息，附加的消息指定信息
        /// <summary>
        /// Loads the keyboard layout named by the identifier string and returns its handle, which
        /// PostMessage passes on.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint flags);
    }
}
