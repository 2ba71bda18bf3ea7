/*
 * Drives a WPF page for building keyboard and mouse macros. Picking a saved macro in list_box
 * expands its stored step strings into MacroInfo rows bound to list_info. The record, insert,
 * edit, delay-mode and save actions change those rows, and SaveCurMacro checks them and writes
 * them back as step strings into JsonData.mouseMacro. Button_Click dispatches each toolbar action
 * by the clicked button's Tag, and record_mode decides whether the page's preview key handlers
 * turn keystrokes into new steps. Handlers share state through fields such as selMacro,
 * macroInfos, insert_index, curStatus and buttonStatus, which is also the page DataContext. Macros
 * can be exported to and imported from text files that join the title and steps with the ↖
 * character.
 */
using ML9Driver;
using ML903NearLink.Common;
using MessageBoxDemo.Components;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Globalization;

namespace ML903NearLink
{
    /// <summary>
    /// PageMacro.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacro : Page
    {
        /// <summary>
        /// Arguments for the two Win32 calls below: wm_in is the message and hw_board the target
        /// window handle value passed to PostMessage, while en and cn are layout identifier strings
        /// and klf the flags passed to LoadKeyboardLayout.
        /// </summary>
        static uint wm_in = 0x0050u;
        static int hw_board = 0XFFFF;
        static string en = "00000409";
        static string cn = "00000804";
        static uint klf = 0x00000001;

        /// <summary>
        /// LoadKeyboardLayout returns a layout handle, which Button_Click passes straight through
        /// as the lparam of the posted message.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "LoadKeyboardLayout")]
        private static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint flags);
        [DllImport("user32.dll")]//使用user32.dll下的PostMessage函数
        private static extern bool PostMessage(int hwnd, uint msg, IntPtr wparam, IntPtr lparam);


        /// <summary>
        /// Holds the enable flags and styles the XAML binds to. Page_IsVisibleChanged replaces it
        /// only when no macro is selected, so a selected macro keeps its existing status object
        /// across visibility changes.
        /// </summary>
        public MacroButtonStatus buttonStatus { get; set; }
       
        private static PageMacro _instance;
        /// <summary>
        /// Lazily creates one shared page on first access. The public constructor still allows
        /// further independent instances.
        /// </summary>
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

        public PageMacro()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Editable rows of the selected macro. It is rebuilt from selMacro.MacroInfos on each
        /// list_box selection and is written back to selMacro only by SaveCurMacro.
        /// </summary>
        ObservableCollection<MacroInfo> macroInfos;
        /// <summary>
        /// Macro currently chosen in list_box. Null means no macro is selected, and most actions
        /// that read it depend on that selection existing.
        /// </summary>
        Macro selMacro;
        private List<string> key_checks;


        /// <summary>
        /// Millisecond timestamp of the last recorded key event. Zero marks the start of a
        /// recording, so the next captured step gets a "0ms" gap instead of a difference.
        /// </summary>
        private long previous = 0;
        private int record_mode = -1; //-1 非录制状态; 0 按键禁用状态; 1 录制状态; 2 插入按键状态, 3 编辑状态

        /// <summary>
        /// Position in macroInfos where insert mode places the next captured step.
        /// list_info_SelectionChanged sets it to the selected row, and each insertion advances it
        /// by one.
        /// </summary>
        private int insert_index = 0;

        /// <summary>
        /// Invoked with true after a macro passes every check in SaveCurMacro and is stored.
        /// </summary>
        public Action<bool> tip_action;

        #region 键盘映射
        /// <summary>
        /// Maps combo-box labels in several languages, and the English names themselves, to the
        /// English button name that the step rows store.
        /// </summary>
        Dictionary<string, string> dictMouseButton = new Dictionary<string, string>()
        {
            {"鼠标左键","Left" },
            {"鼠标右键","Right" },
            {"鼠标中键","Middle" },
            {"前进键","Forward" },
            {"后退键","Backward" },
            {"Left","Left" },
            {"Right","Right" },
            {"Middle","Middle" },
            {"Forward","Forward" },
            {"Backward","Backward" },
            {"Левая кнопка","Left" },
            {"Правая кнопка","Right" },
            {"Колесико","Middle" },
            {"Вперед","Forward" },
            {"Назад","Backward" },
        };

        /// <summary>
        /// Press codes stored as key_message for mouse steps. A release step uses the first two
        /// characters followed by "0000", so "040200" for Right is released as "040000".
        /// </summary>
        Dictionary<string, string> dictMouseButtonValue = new Dictionary<string, string>()
        {
            {"Left","040100" },
            {"Right","040200" },
            {"Middle","040400" },
            {"Forward","040800" },
            {"Backward","041000" },
        };

        #endregion
        #region 录制宏
        /// <summary>
        /// Each entry is a WPF key name and the text shown for it, separated by one space.
        /// text_button_PreviewKeyDown splits them into dic_escapes on first use, so "OemMinus -"
        /// displays as "-" and both Ctrl keys display as "Ctrl".
        /// </summary>
        string[] escapes = { 
            //按键字符，对应的proto显示字符，防止按键按下， 抬起状态下类型不一致 
            "LeftCtrl Ctrl","RightCtrl Ctrl" ,
            "LeftShift Shift","RightShift Shift",
            "LeftAlt Alt" ,"RightAlt Alt" ,
            "LWin Win","RWin Win",
            "Oem3 `" , "OemMinus -" , "OemPlus =" ,
            "Subtract -", "Add +" , "Decimal ." , 
            "OemQuestion /" ,"OemPeriod ." , "OemComma ,",
            "OemQuotes '" , "Oem1 ;" ,
            "Oem5 \\" , "Oem6 ]" , "OemOpenBrackets [",
            "Divide /", "Multiply *"
        };
        Dictionary<string, string> dic_escapes;
        /// <summary>
        /// Modifier keys that text_button_PreviewKeyDown tracks in listSystemKey instead of
        /// translating through dic_escapes.
        /// </summary>
        Key[] systemKeys = new Key[] {  //系统按键，系统会自动判断左右是哪个键
            Key.LeftAlt ,Key.RightAlt , Key.LeftCtrl , Key.RightCtrl, 
            Key.LeftShift , Key.RightShift , Key.LWin , Key.RWin
        };
        List<Key> listSystemKey;

        /// <summary>
        /// Records whether the input language was zh-CN when insert mode started. Leaving insert
        /// mode posts the cn layout only when this flag is set.
        /// </summary>
        private bool languageBack = false;
        /// <summary>
        /// Last captured event as "Key IsDown". It lets ScanerHook_KeborderEvent drop auto-repeated
        /// presses of a held key.
        /// </summary>
        private string k_event = null;
        /// <summary>
        /// Delay-mode tag ("0" normal, "1" lock, "2" zero) chosen on the page. SaveCurMacro copies
        /// it into selMacro.status.
        /// </summary>
        private string curStatus = "";
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The MODULECHANGE handler uses Dispatcher.Invoke so that clearing the list binding
            // runs on the UI thread even if the notification comes from another thread.
            CZNotification.Add("ENABLE", (obj) => { IsEnabled = (bool)obj; });
            CZNotification.Add("MODULECHANGE", (obj) => { selMacro = null; Dispatcher.Invoke(() => { list_info.DataContext = null; }); });
            cb_operation.Items.Clear();
            cb_operation.Items.Add(Universal.LanguageString("macro_mouse_buttons"));
            cb_operation.Items.Add(Universal.LanguageString("macro_keyboard_keys"));
            cb_operation.SelectedIndex = 0;
            // The button labels are added in the same order as the English values in
            // dictMouseButton (Left, Right, Middle, Forward, Backward), and Button_Click case "8"
            // relies on that order when it maps a stored key back to an index.
            cb_button.Items.Clear();
            cb_button.Items.Add(Universal.LanguageString("button_left"));
            cb_button.Items.Add(Universal.LanguageString("button_right"));
            cb_button.Items.Add(Universal.LanguageString("button_middle"));
            cb_button.Items.Add(Universal.LanguageString("button_forward"));
            cb_button.Items.Add(Universal.LanguageString("button_backward"));
            cb_button.SelectedIndex = 0;
            // The captions follow record_mode, so a page that is reloaded during recording or
            // insertion still shows the matching stop caption.
            Txt_StartRecord.Text = record_mode == 1 ? Universal.LanguageString("macro_record_stop") : Universal.LanguageString("macro_record_start");
            Txt_Insert.Text = record_mode == 2 ? Universal.LanguageString("macro_insert_stop") : Universal.LanguageString("macro_insert_key");
        }


        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On becoming visible, the page restores enablement and the list selection, then
            // rebinds list_box to the stored macros.
            if ((bool)e.NewValue)
            {
                InitUI();
                if (selMacro == null)
                {
                    buttonStatus = new MacroButtonStatus();
                    buttonStatus.nomacro_style();
                }
                else
                {
                    // A macro is still selected, so the existing buttonStatus is restyled against
                    // the current rows instead of being replaced.
                    buttonStatus.check_selmacro(macroInfos, true);
                }
                list_box.DataContext = JsonData.mouseMacro;
                DataContext = buttonStatus;
            }
            else
            {
                // Hiding the page drops the selection and closes both overlays, so the page
                // reopens with no macro and no pending edit.
                selMacro = null;
                list_box.SelectedIndex = -1;
                Grid_Rename.Visibility = Visibility.Hidden;
                Grid_Edit.Visibility = Visibility.Hidden;
                if (record_mode == 1)
                {
                    // Runs the normal Button_Click path for btn_record to leave recording. The
                    // null event args are never read by that handler.
                    Button_Click(btn_record, null);
                    Txt_StartRecord.Text = Universal.LanguageString("macro_record_start");
                }
                if (record_mode == 2)
                {
                    Txt_Insert.Text = Universal.LanguageString("macro_insert_key");
                    Img_Insert.Visibility = Visibility.Visible;
                    Img_Insert_s.Visibility = Visibility.Hidden;
                }
                // This assignment overrides the mode 3 that Button_Click sets when toggling, so a
                // hidden page is never recording or inserting.
                record_mode = -1;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            Button btn = (Button)sender;
            // Moves focus back to the page so the button keeps no focus while later keystrokes are
            // captured.
            Focus();
            switch (btn.Tag.ToString())
            {
                //录制按键
                case "1":
                    // Toggles recording: any other mode starts recording (1), and recording again
                    // ends it in edit mode (3) rather than idle (-1).
                    record_mode = record_mode != 1 ? 1 : 3;
                    Txt_StartRecord.Text = record_mode == 1 ? Universal.LanguageString("macro_record_stop") : Universal.LanguageString("macro_record_start");
                    if (record_mode == 1)
                    {
                        buttonStatus.enable21 = false;
                        Img_StartRecord.Visibility = Visibility.Hidden;
                        Img_StartRecord_s.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        buttonStatus.enable21 = true;
                        Img_StartRecord.Visibility = Visibility.Visible;
                        Img_StartRecord_s.Visibility = Visibility.Hidden;
                    }
                    buttonStatus.record_style(record_mode, macroInfos);
                    list_box.IsEnabled = buttonStatus.enablelist;
                    // Resetting previous makes the first step of a new recording start with a
                    // "0ms" gap.
                    previous = 0;
                    break;
                //插入按键
                case "3":
                    // Toggles insert mode the same way: entering sets 2, and pressing again
                    // returns to edit mode 3.
                    record_mode = record_mode != 2 ? 2 : 3;
                    Txt_Insert.Text = record_mode == 2 ? Universal.LanguageString("macro_insert_stop") : Universal.LanguageString("macro_insert_key");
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

                    #region "插入按键后，输入法改回英文"
                    if (record_mode == 2)
                    {
                        // When insert mode starts, the current input language is checked first.
                        // The keyboard layout from en is then posted, presumably so that captured
                        // keys are not turned into input-method text.
                        LogHelper.logInfo(GetCultureType());
                        if(GetCultureType() == "zh-CN")
                        {
                            languageBack = true;
                        }
                        else
                        {
                            languageBack = false;
                        }
                        PostMessage(hw_board, wm_in, IntPtr.Zero, LoadKeyboardLayout(en, klf));
                        LogHelper.logInfo(GetCultureType());
                        // Selecting the first row sets insert_index to 0 through
                        // list_info_SelectionChanged, so insertion starts before the first step
                        // unless another row is picked.
                        list_info.SelectedIndex = 0;
                    }
                    else//离开插入按键时，输入法改回中文
                    {
                        if(languageBack)
                        {
                            PostMessage(hw_board, wm_in, IntPtr.Zero, LoadKeyboardLayout(cn, klf));
                        }
                    }
                    #endregion 
                    break;
                //取消上一个
                case "4":
                    // Finds the step with the largest id, which for recorded steps is the newest
                    // timestamp. On equal ids the later row wins because of the <= test. With no
                    // rows, markinfo stays null.
                    MacroInfo markinfo = null;
                    foreach (MacroInfo item in macroInfos)
                    {
                        if (markinfo == null)
                        {
                            markinfo = item;
                        }
                        else
                        {
                            if (markinfo.id <= item.id)
                            {
                                markinfo = item;
                            }
                            else
                                continue;
                        }
                    }
                    // The flag and style are updated before removal, so the status object is
                    // styled against the list while the step is still in it.
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    macroInfos.Remove(markinfo);
                    break;
                //重录
                case "5":
                    record_mode = -1;
                    // Re-recording discards every step but leaves selMacro untouched until a save.
                    macroInfos.Clear();
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    break;
                //保存
                case "6":
                    record_mode = -1;
                    SaveCurMacro();
                    break;
                //确认编辑
                case "7":
                    if (buttonStatus.selInfo != null)
                    {
                        // An empty box is stored as "0ms" rather than as a bare "ms".
                        if (text_interval.Text.Length == 0)
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = $"{text_interval.Text}ms";
                        // FindKeyPair reads text_button and newKeyMessage, which the edit panel
                        // filled in, to rewrite this step and its matching press or release.
                        FindKeyPair();
                        Grid_Edit.Visibility = Visibility.Hidden;
                    }
                    break;
                //按键编辑
                case "8":
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Equals(""))
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = $"{text_interval.Text}ms";
                        // Seeding newKeyMessage with the current code keeps it unchanged if the
                        // user confirms without pressing a new key in text_button.
                        newKeyMessage = buttonStatus.selInfo.key_message;
                        bool isMouse = false;
                        foreach (string key in dictMouseButton.Keys)
                        {
                            // A step counts as a mouse step only if its key is a dictMouseButton
                            // key and its key_message is one of the press codes or the shared
                            // release form. For example, key "Right" with "040000" qualifies.
                            if (key == buttonStatus.selInfo.key && dictMouseButtonValue.Values.Any(v => v == buttonStatus.selInfo.key_message || v.Substring(0, 2) + "0000" == buttonStatus.selInfo.key_message))
                            {
                                isMouse = true;
                                break;
                            }
                        }
                        if (isMouse)
                        {
                            cb_operation.SelectedIndex = (0);
                            // Values lists the English names first and in combo order, so "Left"
                            // gives 0 and "Backward" gives 4. A key that is not among the values
                            // gives -1, which clears the combo selection.
                            int index = dictMouseButton.Values.ToList().IndexOf(buttonStatus.selInfo.key);
                            cb_button.SelectedIndex = index;
                            cb_button.Visibility = Visibility.Visible;
                            text_button.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            cb_operation.SelectedIndex = (1);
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
                        MessageBoxHelper.Info(Universal.LanguageString("macro_record_tips5"), Universal.LanguageString("tips"),
                            (MessageBoxResult callback) =>
                            {
                            },
                            MessageBoxWindow.ButtonType.OK);
                    }
                    break;
                //创建
                case "10":
                    Grid_Rename.Visibility = Visibility.Visible;
                    // The Tag tells SaveMacroName whether to add a new macro or retitle selMacro.
                    Grid_Rename.Tag = "0"; //0:创建; 1:重命名
                    CreateMacro();
                    Txt_NewName.Focus();
                    buttonStatus.create_style(true, macroInfos);
                    break;
                //重命名
                case "11":
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "1"; //0:创建; 1:重命名
                    RenameMacro();
                    buttonStatus.create_style(true, macroInfos);
                    break;
                //删除
                case "12":
                    if (selMacro != null)
                        DeleteSelectMacro();
                    break;
                //读取其他配置
                case "13":
                    ReadOtherConfig();
                    // Saves the macro store even when the import dialog is cancelled or the file
                    // is empty.
                    JsonData.SaveMacro();
                    break;
                //保存配置
                case "14":
                    SaveMacorFile();
                    break;
                //宏创建、重改名
                case "20":
                    // SaveMacroName can return early after a validation message, yet the panel
                    // styles are still reset here.
                    SaveMacroName();
                    buttonStatus.create_style(false, macroInfos);
                    list_box.IsEnabled = true;
                    break;
                //宏创建、重改名 取消
                case "21":
                    InitUI();
                    list_box.IsEnabled = true;
                    Grid_Rename.Visibility = Visibility.Hidden;
                    buttonStatus.create_style(false, macroInfos);
                    break;
            }
        }

        /// <summary>
        /// 保存按键名字
        /// </summary>
        private void SaveMacroName()
        {
            // A name made only of spaces counts as empty. Only spaces are removed for this check,
            // so tabs still count as text.
            if (Txt_NewName.Text.Replace(" ", "").Equals(""))
            {
                MessageBoxHelper.Info(Universal.LanguageString("macro_enter_name_tips"), Universal.LanguageString("tips"),
                    (MessageBoxResult callback) =>
                    {
                    },
                    MessageBoxWindow.ButtonType.OK);
                return;
            }
            // Duplicate check compares the untyped text exactly, including leading or trailing
            // spaces and letter case.
            Macro nameMacro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(Txt_NewName.Text));
            if (nameMacro != null)
            {
                MessageBoxHelper.Info(string.Format((string)System.Windows.Application.Current.Resources["macro_enter_name_tips2"], Txt_NewName.Text), Universal.LanguageString("tips"),
                    (MessageBoxResult callback) =>
                    {
                    },
                    MessageBoxWindow.ButtonType.OK);
                InitUI();
                return;
            }
            string rename_tag = Grid_Rename.Tag.ToString();//0:创建 1:重命名
            switch (rename_tag)
            {
                case "0":
                    Macro mm = new Macro();
                    // The tick count at creation serves as the macro id. Config entries are
                    // matched to macros by this id.
                    mm.id = DateTime.Now.Ticks.ToString();
                    mm.title = Txt_NewName.Text;
                    mm.MacroInfos = new string[0];
                    JsonData.mouseMacro.Add(mm);
                    // Selecting the new last entry in list_box is meant to make it selMacro, which
                    // the title updates below read.
                    list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    break;
                case "1":
                    // Rename stores the trimmed text, while the duplicate check above used the
                    // untrimmed text.
                    selMacro.title = Txt_NewName.Text.Trim();
                    break;
            }
            JsonData.SaveMacro();

            // Every config button slot bound to this macro id gets the new title, so the
            // assignment labels match the renamed macro.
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
        /// 创建按键
        /// </summary>
        private void CreateMacro()
        {
            // Disables the list and detail areas so the macro cannot change while the name overlay
            // is open. InitUI re-enables them.
            Stack_MacroList.IsEnabled = false;
            Grid_MacroDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            Txt_NewName.Text = "";
            list_box.IsEnabled = false;
        }
        /// <summary>
        /// 重命名按键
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
        /// 删除选中按键
        /// </summary>
        private void DeleteSelectMacro()
        {
            // Deletion happens only in the OK callback, so cancelling leaves the store and
            // selection intact.
            MessageBoxHelper.Ask(string.Format((string)System.Windows.Application.Current.Resources["macro_delete_tips"],selMacro.title), Universal.LanguageString("tips"),
                (MessageBoxResult callback) =>
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        foreach (var m in JsonData.mouseMacro)
                        {
                            if (m.id == selMacro.id)
                            {
                                // Break right after Remove, because continuing to enumerate a
                                // collection it has just changed makes foreach throw
                                // InvalidOperationException.
                                JsonData.mouseMacro.Remove(m);
                                list_box.SelectedIndex = -1;
                                // Calling the handler with null args takes its deselection branch.
                                // Since the macro is gone from JsonData.mouseMacro, that branch
                                // clears selMacro and the step list.
                                list_box_SelectionChanged(null, null);
                                break;
                            }
                        }
                        JsonData.SaveMacro();
                        InitUI();
                    }

                },
                MessageBoxWindow.ButtonType.OKCancel);
        }
        /// <summary>
        /// 保存文本类型按键列表
        /// </summary>
        private void SaveMacorFile()
        {
            if (selMacro != null)
            {
                // An empty macro is only reported, not exported.
                if (macroInfos.Count == 0)
                {
                    MessageBoxHelper.Info(Universal.LanguageString("tips_macro_export_tips"), Universal.LanguageString("tips"),
                        (MessageBoxResult callback) =>
                        {
                        },
                        MessageBoxWindow.ButtonType.OK);
                }
                else
                {
                    SaveFileDialog openFileDialog = new SaveFileDialog()
                    {
                        Title = Universal.LanguageString("macro_save_other"),
                        DefaultExt = "macro",
                        Filter = @"macro files (*.macro)|*.macro",
                    };
                    if (openFileDialog.ShowDialog() == true)
                    {
                        // Export writes the saved steps, not the unsaved rows in macroInfos. The
                        // layout is the title followed by each step string, all joined by ↖, which
                        // ReadOtherConfig splits back apart.
                        string str = string.Join("↖", selMacro.MacroInfos);
                        str = selMacro.title + "↖" + str;
                        System.IO.File.WriteAllText(openFileDialog.FileName, str);
                    }
                }
            }

        }

        /// <summary>
        /// 读取其他配置
        /// </summary>
        private void ReadOtherConfig()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Title = Universal.LanguageString("macro_select_file");
            openFileDialog.Filter = @"macro files (*.macro)|*.macro";
            if (openFileDialog.ShowDialog() == true)
            {
                // Only the file named by FileName is read, even though several files may be
                // selected.
                string str = System.IO.File.ReadAllText(openFileDialog.FileName);
                if (string.IsNullOrEmpty(str))
                {
                    return;
                }
                else
                {
                    // Index 0 is the title and the remaining parts are step strings. A file with
                    // only a title yields a macro with no steps.
                    string[] strs = str.Split('↖');
                    if (strs.Length > 0)
                    {
                        string title = strs[0];
                        Macro nameMacro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(title));
                        if (nameMacro != null)
                        {
                            // Finds the first free suffix: if "Walk" and "Walk(1)" exist, the
                            // import becomes "Walk(2)". If all 9999 suffixes are taken, the
                            // duplicate title is kept.
                            for (int i = 1; i < 10000; i++)
                            {
                                nameMacro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals($"{title}({i})"));
                                if (nameMacro == null)
                                {
                                    title = $"{title}({i})";
                                    break;
                                }
                            };
                        }
                        //新建文本
                        Macro mz = new Macro();
                        // The import gets a fresh tick-based id, so it never overwrites an
                        // existing macro. It is stored only when Button_Click case "13" saves
                        // afterwards.
                        mz.id = DateTime.Now.Ticks.ToString();
                        mz.title = title;
                        mz.MacroInfos = new string[strs.Length - 1];
                        Array.Copy(strs, 1, mz.MacroInfos, 0, mz.MacroInfos.Length);
                        JsonData.mouseMacro.Add(mz);
                        list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// 保存配置列表
        /// </summary>
        private void SaveCurMacro()
        {
            try
            {
                // Each row becomes one string; list_box_SelectionChanged parses these strings back
                // when the macro is selected again.
                string[] infos = new string[macroInfos.Count];
                key_checks = new List<string>();
                // Each ↑ must match an earlier ↓ of the same key, and no ↓ may be left open at the
                // end. When a check fails, the save stops and selMacro keeps its previous status
                // and steps.
                for (int i = 0; i < macroInfos.Count; i++)
                {
                    MacroInfo m = macroInfos[i];
                    if (m.flag.Equals("↓"))
                    {
                        key_checks.Add(m.key);
                    }
                    else
                    {
                        if (key_checks.Contains(m.key))
                        {
                            key_checks.Remove(m.key);
                        }
                        else
                        {
                            MessageBoxHelper.Info(string.Format((string)System.Windows.Application.Current.Resources["macro_record_tips2"], m.key), Universal.LanguageString("tips"),
                                (MessageBoxResult callback) =>
                                {
                                },
                                MessageBoxWindow.ButtonType.OK);
                            return;
                        }
                    }
                    // The saved interval becomes the new baseline that normal delay mode restores.
                    // This happens for each row as the loop reaches it, before later rows are
                    // checked.
                    m.interval_orginal = m.interval;
                    if (m.key_message == "")
                    {
                        MessageBoxHelper.Info(string.Format((string)System.Windows.Application.Current.Resources["macro_record_tips3"], m.key), Universal.LanguageString("tips"),
                            (MessageBoxResult callback) =>
                            {

                            },
                            MessageBoxWindow.ButtonType.OK);
                        return;
                    }
                    // Fields are joined by single spaces, so an empty device leaves two adjacent
                    // spaces. For example, id 1000, "120ms", "", "↓", "A", "65" gives "1000 120ms
                    // ↓ A 65", which splits back into six parts.
                    infos[i] = string.Format("{0} {1} {2} {3} {4} {5}", m.id, m.interval, m.device,
                        m.flag, m.key, m.key_message);
                }
                if (key_checks.Count > 0)
                {
                    MessageBoxHelper.Info(string.Format((string)System.Windows.Application.Current.Resources["macro_record_tips1"], string.Join(",", key_checks)), Universal.LanguageString("tips"),
                        (MessageBoxResult callback) =>
                        {
                        },
                        MessageBoxWindow.ButtonType.OK);
                    return;
                }
                // Status and steps are assigned only after every check passes, so a rejected save
                // leaves selMacro as it was.
                selMacro.status = curStatus;
                selMacro.MacroInfos = infos;
                bool isHaved = false;
                for (int j = 0; j < JsonData.mouseMacro.Count; j++)
                {
                    Macro m = JsonData.mouseMacro[j];
                    if (m.id == selMacro.id)
                    {
                        // Replacing by id keeps the macro's position in the list, and a macro that
                        // is not yet in the store is appended.
                        JsonData.mouseMacro[j] = selMacro;
                        isHaved = true;
                        break;
                    }
                }
                if (!isHaved)
                {
                    JsonData.mouseMacro.Add(selMacro);
                }
                tip_action?.Invoke(true);
                JsonData.SaveMacro();
                InitUI();

            }
            catch (Exception exp)
            {
                // Any exception during saving is only logged, and no message is shown.
                LogHelper.logInfo(exp.Message);
            }
        }


        private void InitUI()
        {
            Stack_MacroList.IsEnabled = true;
            list_box.IsEnabled = true;
            // Re-selecting selMacro restores the highlight after overlays or list reloads cleared
            // it.
            if (selMacro != null)
            {
                list_box.SelectedItem = selMacro;
            }
            Grid_MacroDetails.IsEnabled = true;

        }
        /// <summary>
        /// 按键事件
        /// </summary>
        /// <param name="keyEvent"></param>
        private void ScanerHook_KeborderEvent(KeyEventArgs keyEvent)
        {
            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so Alt
            // combinations are recorded under their actual key.
            Key key = keyEvent.Key == Key.System ? keyEvent.SystemKey : keyEvent.Key;
            string newEvent = $"{key} {keyEvent.IsDown}";
            buttonStatus.IsEdit = true;
            if (k_event == null)
            {
                k_event = newEvent;
            }
            else
            {
                //如果两次操作一致，则不重复操作
                if (k_event.Equals(newEvent))
                {
                    return;
                }
                else
                {
                    k_event = newEvent;
                }
            }
            // Recording stops adding steps at 50 rows and shows a message for each further key
            // event.
            if (macroInfos.Count >= 50)
            {
                MessageBoxHelper.Info(Universal.LanguageString("macro_record_tips4"), Universal.LanguageString("tips"),
                (MessageBoxResult callback) =>
                {
                },
                MessageBoxWindow.ButtonType.OK);
                return;
            }
            else
            {
                MacroInfo minfo = new MacroInfo();
                // DateTime ticks are 100-nanosecond units, so dividing by 10000 gives
                // milliseconds. This value serves both as the step id and as the clock for gaps.
                minfo.id = DateTime.Now.Ticks / 10000;
                minfo.key = key.ToString();
                // Digit keys are named D0–D9, so "D5" is stored as "5". Longer names starting with
                // D, such as "Down", are left alone.
                if (minfo.key.Length == 2 && minfo.key.StartsWith("D"))
                {
                    minfo.key = minfo.key.Replace("D", "");
                }
                minfo.key = minfo.key.Replace("NumPad", "");
                // key_message is the Win32 virtual-key code in decimal, for example "65" for
                // Key.A.
                minfo.key_message = KeyInterop.VirtualKeyFromKey(key).ToString();
                minfo.flag = keyEvent.IsDown ? "↓" : "↑";

                if (previous == 0)
                {
                    minfo.interval_orginal = "0ms";
                }
                else
                {
                    // The gap is the time since the previous event: previous 1000 and id 1250 give
                    // "250ms". It is always kept as the original, even when a delay mode overrides
                    // the interval that plays back.
                    minfo.interval_orginal = string.Format("{0}ms", minfo.id - previous);
                }
                if (radio_normal.IsChecked.Value)
                {
                    minfo.interval = minfo.interval_orginal;
                }
                else if (radio_lock.IsChecked.Value)
                {
                    minfo.interval = text_lock.Text + "ms";
                }
                else
                {
                    minfo.interval = "0ms";
                }

                previous = minfo.id;

                minfo.device = "";
                // Insert mode places the step at insert_index and advances it, so consecutive
                // inserted steps keep their order ahead of the selected row.
                if (record_mode == 2)
                {
                    macroInfos.Insert(insert_index, minfo);
                    insert_index++;
                }
                else
                {

                    macroInfos.Add(minfo);
                }
            }
        }

        /// <summary>
        /// 选择按键设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A real selection rebuilds the rows from the stored strings. A null or empty event
            // falls to the deselection branch below.
            if (e != null && e.AddedItems.Count > 0)
            {
                string cur_interval = "";
                selMacro = new Macro();
                selMacro = (Macro)e.AddedItems[0];
                list_info.DataContext = null;
                buttonStatus.IsEdit = false;
                buttonStatus.enable22 = false;
                macroInfos = new ObservableCollection<MacroInfo>();
                for (int i = 0; i < selMacro.MacroInfos.Length; i++)
                {
                    string sinfo = selMacro.MacroInfos[i];
                    string[] temp = sinfo.Split(' ');
                    // Parsing stops at the first malformed step, leaving the rows read so far
                    // unbound, because list_info.DataContext was already cleared and is not set
                    // again.
                    if (temp.Length < 6 || !long.TryParse(temp[0], out long stepId))
                    {
                        return;
                    }
                    MacroInfo m = new MacroInfo();
                    m.id = stepId;
                    m.interval = temp[1];
                    m.interval_orginal = temp[1];
                    m.device = temp[2];
                    m.flag = temp[3];
                    m.key = temp[4];
                    m.key_message = temp[5];
                    macroInfos.Add(m);
                    // Keeps the last step's interval, which lock mode shows as the locked value.
                    cur_interval = m.interval;
                }
                buttonStatus.enable21 = true;
                // Macros stored without a status are treated as normal mode "0".
                if (selMacro.status == null)
                {
                    selMacro.status = "0";
                }
                curStatus = selMacro.status;
                switch (curStatus)
                {
                    case "0":
                        {
                            radio_normal.IsChecked = true;
                            text_lock.Text = "50";
                            break;
                        }
                    case "1":
                        {
                            radio_lock.IsChecked = true;
                            // Lock mode shows the saved per-step value, for example "80ms" becomes
                            // "80".
                            text_lock.Text = cur_interval.Replace("ms", "");
                            break;
                        }
                    case "2":
                        {
                            radio_zero.IsChecked = true;
                            text_lock.Text = "50";
                            break;
                        }
                    default:
                        {
                            radio_normal.IsChecked = true;
                            text_lock.Text = "50";
                            break;
                        }
                }
                list_info.DataContext = macroInfos;
                buttonStatus.check_selmacro(macroInfos, true);
            }
            else
            {
                Macro slmacro = null;
                if (selMacro != null)
                {
                    // The old selection is kept only if its id still exists in the store.
                    // Otherwise the page falls back to the no-macro state.
                    slmacro = JsonData.mouseMacro.FirstOrDefault(m => m.id.Equals(selMacro.id));
                }
                if (slmacro == null)
                {
                    selMacro = null;
                    list_info.DataContext = null;
                    buttonStatus.selInfo = null;
                    buttonStatus.nomacro_style();
                }
            }
        }

        /// <summary>
        /// 选择按键触发事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void list_info_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                buttonStatus.selInfo = (MacroInfo)e.AddedItems[0];
                text_interval.Text = buttonStatus.selInfo.interval.Replace("ms", "");
                // The selected row's position becomes the insertion point, so inserted keys land
                // in front of it.
                insert_index = macroInfos.IndexOf(buttonStatus.selInfo);
                // Edit and delete stay off while recording or inserting, when selection follows
                // the capture instead of the user.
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
        /// 按键列表变化触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void list_info_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // While capturing, the selection follows the newest row or the insertion point, and
            // that row is scrolled into view.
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
                // With no rows left outside capture modes, the row-dependent actions are disabled.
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
        /// 按键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Capture happens only in record or insert mode. Marking the event handled keeps the
            // keystroke from reaching page controls.
            if (record_mode == 1 || record_mode == 2)
            {
                ScanerHook_KeborderEvent(e);
                e.Handled = true;
            }
        }
        /// <summary>
        /// 按键抬起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (record_mode == 1 || record_mode == 2)
            {
                ScanerHook_KeborderEvent(e);
                e.Handled = true;
            }
        }
        /// <summary>
        /// 文本变化后是否符合条件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void text_interval_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text that is not a 16-bit integer, so letters and a lone "-" are
            // blocked while digits pass.
            if (!short.TryParse(e.Text, out short scroe))
                e.Handled = true;
        }

        private void text_interval_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Back, Delete and digit keys get through. Arrows, Tab and Space are swallowed as
            // well.
            int keyValue = (int)e.Key;
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                e.Handled = false;
            }
            else if ((keyValue >= 34 && keyValue <= 43) || (keyValue >= 74 && keyValue <= 83))//数字键 D0-D9 及小键盘 0-9
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        private void cb_operation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // The selected text is compared with the localized label, so this works only when
                // the combo holds the strings added in Page_Loaded.
                if (e.AddedItems[0].ToString() == Universal.LanguageString("macro_mouse_buttons"))
                {
                    text_button.Visibility = Visibility.Hidden;
                    if (cb_button.SelectedItem != null)
                    {
                        // The label must be a dictMouseButton key; otherwise the indexer throws
                        // KeyNotFoundException. Resetting the index right after may raise
                        // cb_button_SelectionChanged, which overwrites this text again.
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

        private void cb_button_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Stores the English button name, for example "鼠标右键" becomes "Right". FindKeyPair
                // looks this name up in dictMouseButtonValue.
                text_button.Text = dictMouseButton[e.AddedItems[0].ToString()];
                LogHelper.logInfo(text_button.Text);
            }
        }

        /// <summary>
        /// Virtual-key code of the key last pressed in text_button. FindKeyPair writes it as
        /// key_message for keyboard steps.
        /// </summary>
        private string newKeyMessage = "";
        private void text_button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Built once on first use from escapes. Entries that do not split into exactly two
            // parts are skipped.
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string escape in escapes)
                {
                    string[] info = escape.Split(' ');
                    if (info.Length == 2)
                    {
                        dic_escapes.Add(info[0], info[1]);
                    }
                }
            }

            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }
            if (systemKeys.Contains(key))//判断变化的是系统按键
            {
                if (e.IsDown)//当前按键是按下操作，将按键记录到数组中(左右shift共用名字， 左右alt共同名字，所以需要判断一下是否已经存在相同相似的按键)
                {
                    bool hased = false;
                    foreach (var sky in listSystemKey)
                    {
                        // Compares the last three letters in lower case, so LeftShift and
                        // RightShift both give "ift" and LWin and RWin both give "win". A modifier
                        // is therefore listed once, whichever side is pressed.
                        string s = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (sky.ToString().ToLower().Contains(s))
                        {
                            hased = true;
                            break;
                        }
                    }
                    if (!hased)
                    {
                        listSystemKey.Add(key);
                    }
                }
                else//当前按键是抬起操作 将按键从数组中移除
                {
                    // A release removes only the exact key that was listed, so releasing the other
                    // side of the same modifier leaves the entry in place.
                    if (listSystemKey.Contains(key))
                    {
                        listSystemKey.Remove(key);
                    }
                }
                // The modifier event is not marked handled, and the box shows the raw WPF name
                // such as "LeftCtrl".
                text_button.Text = key.ToString();
                newKeyMessage = KeyInterop.VirtualKeyFromKey(key).ToString();
            }
            else//不是系统按键
            {
                TextBox text = (TextBox)sender;//作用：搜索框中存储快捷键结果
                int k = (int)key;
                string valueKey = "";

                if (dic_escapes.ContainsKey(key.ToString()))
                {
                    valueKey = dic_escapes[key.ToString()];
                }
                else
                {
                    // Digit keys D0–D9 are the Key values 34–43, so subtracting 34 gives the
                    // digit: D7 (41) shows "7".
                    if (k >= 34 && k <= 43)
                    {
                        valueKey = (k - 34).ToString();
                    }
                    else
                    {
                        valueKey = key.ToString();
                    }

                    // Strips the prefix so numeric-pad keys show as digits, for example "NumPad3"
                    // becomes "3".
                    valueKey = valueKey.Replace("NumPad", "");
                }

                text.Text = valueKey;
                newKeyMessage = KeyInterop.VirtualKeyFromKey(key).ToString();
                // Handled stops the key from also typing into the box, so the text stays exactly
                // the chosen name.
                e.Handled = true;
            }
        }
        #endregion
        /// <summary>
        /// 编辑后寻找按下抬起的另一个键
        /// </summary>
        private void FindKeyPair()
        {
            MacroInfo editInfo = new MacroInfo();
            LogHelper.logInfo(buttonStatus.selInfo.key);
            // Finds the edited step's position and direction by id. If the id is not found, index
            // stays -1 and the forward search below starts at row 0.
            int index = -1;
            string direct = "";
            for (int i = 0; i < macroInfos.Count; i++)
            {
                MacroInfo tinfo = macroInfos[i];
                if (tinfo.id == buttonStatus.selInfo.id)
                {
                    index = i;
                    direct = tinfo.flag;
                    break;
                }
            }
            // A release is matched with the nearest earlier press of the same old key, and a press
            // with the nearest later release. This happens before selInfo.key changes, because the
            // search uses the old name.
            if (direct == "↑")
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    editInfo = macroInfos[i];
                    if (editInfo.key == buttonStatus.selInfo.key && editInfo.flag != direct)
                    {
                        macroInfos[i].key = text_button.Text;
                        if (cb_button.Visibility == Visibility.Visible)
                        {
                            // Mouse partners get codes by direction: the earlier press gets the
                            // full code, for example "040100". The later release gets the prefix
                            // plus "0000", for example "040000".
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
                    editInfo = macroInfos[i];
                    if (editInfo.key == buttonStatus.selInfo.key && editInfo.flag != direct)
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
            // Only the text before the first space is stored on the edited step, while its partner
            // received the full text.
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

#region  延时模式切换
        private void radio_Checked(object sender, RoutedEventArgs e)
        {

            #region 延时模式改变时更新各按键的延时
            // Rewrites every row's interval for the chosen mode. Normal restores the recorded or
            // last saved gaps, lock applies text_lock (default 50), and zero applies "0ms". The
            // other two radios are unchecked explicitly.
            RadioButton rad = (RadioButton)sender;
            switch (rad.Tag)
            {
                case "0":
                    {
                        radio_lock.IsChecked = false;
                        radio_zero.IsChecked = false;

                        foreach (MacroInfo macroInfo in macroInfos)
                        {
                            macroInfo.interval = macroInfo.interval_orginal;
                        }
                        break;
                    }
                case "1":
                    {
                        radio_normal.IsChecked = false;
                        radio_zero.IsChecked = false;
                        if (text_lock.Text.Length == 0)
                        {
                            text_lock.Text = "50";
                        }
                        foreach (MacroInfo macroInfo in macroInfos)
                        {
                            macroInfo.interval = text_lock.Text + "ms";
                        }
                        break;
                    }
                case "2":
                    {
                        radio_normal.IsChecked = false;
                        radio_lock.IsChecked = false;
                        foreach (MacroInfo macroInfo in macroInfos)
                        {
                            macroInfo.interval = "0ms";
                        }
                        break;
                    }
            }
            #endregion
            // With no rows, the mode does not count as a change and save is not enabled.
            if (macroInfos.Count == 0)
            {
                return;
            }
            MarkStatus(rad.Tag.ToString());
        }

        private void MarkStatus(string tag)
        {
            // Enables save only when the chosen mode differs from the stored status. For example,
            // stored "0" and picking lock gives "1", which enables save; returning to normal
            // disables it again.
            if (selMacro == null)
            {
                return;
            }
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

        private void text_lock_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox text = (TextBox)sender;
            // Removing spaces may raise TextChanged again, but the second pass finds no spaces, so
            // it changes nothing.
            text.Text = text.Text.Replace(" ", "");
            // Intervals follow the box only in lock mode; in other modes typing just edits the
            // text.
            if (macroInfos == null || !radio_lock.IsChecked.Value)
            {
                return;
            }
            foreach (MacroInfo macroInfo in macroInfos)
            {
                macroInfo.interval = text.Text + "ms";

            }
            if (macroInfos.Count != 0)
            {
                buttonStatus.enable6 = true;
            }
        }
#endregion

        #region 插入按键后，输入法改回英文
        private static string GetCultureType()
        {
            // Returns the culture name of the active input language, for example "zh-CN".
            // Button_Click uses this to decide whether to restore the cn layout later.
            System.Windows.Forms.InputLanguage CurrentInputLanguage = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
            CultureInfo culture = CurrentInputLanguage.Culture;
            return culture.Name;
        }

        // 指定输入语言.
        private static void SwitchToLanguageMode(string cultureType)
        {
            var inputLanguageList = System.Windows.Forms.InputLanguage.InstalledInputLanguages;
            // Switches only when a layout for that culture is installed; otherwise the current
            // input language stays.
            if (inputLanguageList.Cast<System.Windows.Forms.InputLanguage>().Any(i => i.Culture.Name == cultureType))
            {
                System.Windows.Forms.InputLanguage.CurrentInputLanguage = System.Windows.Forms.InputLanguage.FromCulture(
                      CultureInfo.GetCultureInfo(cultureType));
            }
        }

        #endregion
    }
}
