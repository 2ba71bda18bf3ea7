/*
 * Drives a WPF page for recording, editing, importing and exporting keyboard and mouse macros held
 * in JsonData.mouseMacro. Picking a macro in list_box parses its space-separated step strings into
 * the macroInfos collection shown in list_info. While recording or inserting, page key events flow
 * through ScanerHook_KeborderEvent into that collection, and SaveCurMacro checks down/up pairing
 * and writes the steps back as strings. record_mode is the state most handlers consult: it decides
 * whether key events are captured, where new steps go and how the step list scrolls. Button_Click
 * dispatches toolbar actions by the button's Tag string, and buttonStatus carries the enable flags
 * the page updates as the state changes.
 */
using TorroBex.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ML9Driver;
using Microsoft.Win32;
using MessageBoxDemo.Components;

namespace TorroBex
{
    /// <summary>
    /// PageMacro.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacro : Page
    {
        /// <summary>
        /// Backing field for the shared page returned by instance.
        /// </summary>
        private static PageMacro _instance;

        /// <summary>
        /// 获取窗口实例
        /// </summary>
        public static PageMacro instance
        {
            get
            {
                // Creates the page on first access and hands back that same object on every later
                // access.
                if (_instance == null)
                {
                    _instance = new PageMacro();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 按钮状态
        /// </summary>
        public MacroButtonStatus buttonStatus { get; set; }

        /// <summary>
        /// 数据列表
        /// </summary>
        private ObservableCollection<MacroInfo> macroInfos;

        /// <summary>
        /// 选中的数据
        /// </summary>
        private Macro selMacro;
        /// <summary>
        /// 录制宏
        /// </summary>

        private long previous = 0;
        // -1：无 1：录制 2：插入 3：停止
        private int record_mode = -1;

        // 宏插入位置
        private int insert_index = 0;
        /// <summary>
        /// 保存后的提示回调
        /// </summary>
        public Action<bool> tip_action;

        /// <summary>
        /// Keys whose down step has not yet been matched by an up step while SaveCurMacro walks the
        /// steps; a new list is built on each save.
        /// </summary>
        private List<string> key_checks;

        /// <summary>
        /// Maps the button labels shown in cb_button (Chinese, English or Russian) and the
        /// canonical names themselves to a canonical button name. The first five values are in the
        /// same order as the items Page_Loaded adds to cb_button, and case 8 relies on that order
        /// to turn a step's key back into a combo index.
        /// </summary>
        Dictionary<string, string> dictMouseButton = new Dictionary<string, string>()
        {
            {"鼠标左键","Left"},
            {"鼠标右键","Right"},
            {"鼠标中键","Middle"},
            {"前进键","Forward"},
            {"后退键","Backward"},
            {"Left","Left"},
            {"Right","Right"},
            {"Middle","Middle"},
            {"Forward","Forward"},
            {"Backward","Backward"},
            {"Левая кнопка","Left"},
            {"Правая кнопка","Right"},
            {"Колесико","Middle"},
            {"Вперед","Forward"},
            {"Назад","Backward"}
        };

        /// <summary>
        /// Canonical mouse button name to the key_message stored for its press step. A release step
        /// stores the first two characters followed by "0000", so "040200" becomes "040000";
        /// FindKeyPair and case 8 both build or recognise that form.
        /// </summary>
        Dictionary<string, string> dictMouseButtonValue = new Dictionary<string, string>()
        {
            {"Left","040100"},
            {"Right","040200"},
            {"Middle","040400"},
            {"Forward","040800"},
            {"Backward","041000"}
        };

        /// <summary>
        /// Message, target and layout identifiers passed to PostMessage and LoadKeyboardLayout when
        /// insert mode switches the input layout and later switches it back.
        /// </summary>
        private static uint wm_in = 0x0050;
        private static int hw_board = 0xFFFF;
        private static string en = "00000409";
        private static string cn = "00000804";
        private static uint klf = 1;

        /// <summary>
        /// Win32 imports used to load a keyboard layout from its identifier string and post the
        /// resulting handle as a message.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool PostMessage(int hwnd, uint msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32.dll")]
        private static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint flags);
        /// <summary>
        /// Returns the culture name of the current input language, for example "zh-CN", which case
        /// 3 compares to decide whether the layout must be restored later.
        /// </summary>
        private static string GetCultureType()
        {
            System.Windows.Forms.InputLanguage inputLanguage = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
            return (inputLanguage.Culture).Name;
        }

        /// <summary>
        /// Set when insert mode starts while the input language is zh-CN, so that leaving insert
        /// mode loads the cn layout again.
        /// </summary>
        private bool languageBack = false;

        // 解决按快捷键导致重复问题
        string k_event = null;

        /// <summary>
        /// Virtual-key code, as a decimal string, of the key last captured in text_button or of the
        /// step opened in the editor; FindKeyPair writes it into keyboard steps when the edit is
        /// confirmed.
        /// </summary>
        private string newKeyMessage = "";

        // 特殊按键序列
        string[] escapes = { "LeftCtrl Ctrl", "RightCtrl Ctrl", "LeftShift Shift", "RightShift Shift", "LeftAlt Alt", "RightAlt Alt","LWin Win","RWin Win","Oem3 `","OemMinus -","OemPlus =","Subtract -" , "Add +" , "Decimal ." , "OemQuestion /" , "OemPeriod ." , "OemComma ," , "OemQuotes '" , "Oem1 ;" , "Oem5 \\" , "Oem6 ]" , "OemOpenBrackets [" , "Divide /" , "Multiply *" };
        /// <summary>
        /// Lookup from WPF key names to the character shown for them, built on first use from
        /// escapes by splitting each entry on its single space.
        /// </summary>
        Dictionary<string, string> dic_escapes;

        // 作为组合键的key集合
        List<Key> listSystemKey;

        /// <summary>
        /// Modifier keys that text_button treats as parts of a combination; they are tracked in
        /// listSystemKey instead of being turned into display text.
        /// </summary>
        Key[] systemKeys = new Key[] { Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift,Key.LWin,Key.RWin };
        private int checkedCount;
        /// <summary>
        /// Interval mode chosen on the page ("0" keep recorded gaps, "1" fixed value, "2" zero);
        /// SaveCurMacro copies it to selMacro.status.
        /// </summary>
        private string curStatus = "";

        public PageMacro()
        {
            InitializeComponent();
        }
        /// <summary>
        /// On load, registers handlers for the ENABLE and MODULECHANGE notifications, fills the two
        /// step-editor combo boxes with localized labels and sets the record and insert captions
        /// from record_mode.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            CZNotification.Add("ENABLE", (obj) =>
            {
                // ENABLE carries a bool that enables or disables the whole page.
                this.IsEnabled = (bool)(obj);
            });

            CZNotification.Add("MODULECHANGE", (obj) =>
            {
                // MODULECHANGE drops the selected macro; clearing list_info goes through the
                // Dispatcher so the list is touched on the UI thread.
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

            // Item order here must match the first five values of dictMouseButton, because case 8
            // maps a step's button name to a combo index in that order.
            cb_button.Items.Clear();
            cb_button.Items.Add(Universal.LanguageString("button_left"));
            cb_button.Items.Add(Universal.LanguageString("button_right"));
            cb_button.Items.Add(Universal.LanguageString("button_middle"));
            cb_button.Items.Add(Universal.LanguageString("button_forward"));
            cb_button.Items.Add(Universal.LanguageString("button_backward"));
            cb_button.SelectedIndex = 0;

            // Captions follow record_mode, so they match whatever mode is current when the page
            // loads.
            Txt_StartRecord.Text = record_mode == 1
                ? Universal.LanguageString("macro_record_stop")
                : Universal.LanguageString("macro_record_start");
            Txt_Insert.Text = record_mode == 2
                ? Universal.LanguageString("macro_insert_stop")
                : Universal.LanguageString("macro_insert_key");
        }

        /// <summary>
        /// Showing the page restores enablement and rebinds list_box and the button state; hiding
        /// it clears the selection, closes the rename and edit panels and ends any recording or
        /// insert session so no mode carries over.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                InitUI();
                if (selMacro == null)
                {
                    // With no macro selected a fresh MacroButtonStatus is created in its no-macro
                    // style; otherwise the existing one is refreshed against the loaded steps.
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
                Grid_Rename.Visibility = Visibility.Collapsed;
                Grid_Edit.Visibility = Visibility.Hidden;

                // Stops an active recording through the same handler the record button uses, which
                // moves record_mode from 1 to 3 and restores the record icons and list state.
                if (record_mode == 1)
                {
                    Button_Click(btn_record, null);
                    Txt_StartRecord.Text = Universal.LanguageString("macro_record_start");
                }
                // Insert mode only has its caption and icons reset here; record_mode is then set
                // to -1 for both cases.
                if (record_mode == 2)
                {
                    Txt_Insert.Text = Universal.LanguageString("macro_insert_key");
                    Img_Insert.Visibility = Visibility.Visible;
                    Img_Insert_s.Visibility = Visibility.Collapsed;

                }
                record_mode = -1;
            }
        }

        /// <summary>
        /// Handles toolbar buttons by Tag: 1 record, 3 insert, 4 undo, 5 clear, 6 save steps, 7
        /// confirm step edit, 8 open step edit, 10 new, 11 rename, 12 delete, 13 import, 14 export,
        /// 20 and 21 confirm or cancel the name panel.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            // 按钮响应后再获取焦点
            Focus();
            // Focus is taken before dispatch so the page's preview key handlers, which feed
            // recording, receive the following keystrokes. Every button routed here needs a Tag,
            // since it is read with ToString.
            switch (button.Tag.ToString())
            {
                // Toggle: from -1 or 3 it becomes 1, from 1 it becomes 3. Example: first click
                // sets 1, second sets 3, third sets 1 again.
                case "1":
                    // 录制宏
                    record_mode = record_mode == 1 ? 3 : 1;
                    Txt_StartRecord.Text = record_mode == 1
                        ? Universal.LanguageString("macro_record_stop")
                        : Universal.LanguageString("macro_record_start");

                    if (record_mode == 1)
                    {
                        // enable21 is turned off while recording and back on when it stops.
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
                    // 两条记录的间隔时间为0
                    previous = 0;
                    break;
                // Insert mode toggles between 2 and 3 the same way; new steps go in at
                // insert_index, which list_info_SelectionChanged sets from the selected step.
                case "3":
                    // 插入宏录制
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
                    


                    // Entering insert mode remembers whether the language was zh-CN, posts a
                    // request to load the en layout, and selects the first step so insert_index
                    // starts from that row.
                    if (record_mode == 2)
                    {
                        // 按下插入钮时，强制改为英文模式
                        LogHelper.logInfo(GetCultureType());

                        if (GetCultureType() == "zh-CN")
                        {
                            languageBack = true;
                        }
                        else
                        {
                            languageBack = false;
                        }
                        // LoadKeyboardLayout returns the layout handle, which is passed as the
                        // lparam of the posted message.
                        PostMessage(hw_board, wm_in, IntPtr.Zero, LoadKeyboardLayout(en, klf));
                        LogHelper.logInfo(GetCultureType());
                        // 插入时有明确位置
                        list_info.SelectedIndex = 0;
                    }
                    else
                    {
                        // Leaving insert mode restores the cn layout only if zh-CN was active when
                        // insert mode began.
                        if (languageBack)
                        {
                            PostMessage(hw_board, wm_in, IntPtr.Zero, LoadKeyboardLayout(cn, klf));
                        }
                    }
                    break;
                // Undo removes the step with the largest id, that is, the latest timestamp; on
                // ties the later one in the list wins because of <=. This is the most recently
                // captured step even when insert mode placed it in the middle of the list.
                case "4":
                    // 撤销操作
                    MacroInfo last = null;
                    foreach (MacroInfo item in macroInfos)
                    {
                        if (last == null)
                        {
                            last = item;
                        }
                        else
                        {
                            if (last.id <= item.id)
                            {
                                last = item;
                            }
                        }
                    }
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);

                    // Remove leaves the collection unchanged when no step was found.
                    macroInfos.Remove(last);
                    break;
                // Clearing drops every step and ends any record or insert mode by setting
                // record_mode to -1.
                case "5":
                    // 清空操作
                    record_mode = -1;
                    macroInfos.Clear();
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    break;
                // Saving ends recording first; SaveCurMacro can still refuse if steps are unpaired
                // or lack a key_message.
                case "6":
                    // 储存按键
                    record_mode = -1;
                    SaveCurMacro();
                    break;
                // Confirms the step editor: an empty interval becomes "0", so the step gets "0ms";
                // FindKeyPair then updates this step and its matching down or up partner.
                case "7":
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Length == 0)
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";

                        FindKeyPair();
                        // 隐藏编辑页面
                        Grid_Edit.Visibility = Visibility.Hidden;
                    }
                    break;

                // Opens the step editor for the selected step, or shows a tip when no step is
                // selected.
                case "8":
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Equals(""))
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";
                        newKeyMessage = buttonStatus.selInfo.key_message;

                        // A step counts as a mouse button when its key is a known button label and
                        // its key_message equals a press value or a release form built from its
                        // first two characters plus "0000". Example: key "Right" with key_message
                        // "040000" matches through the release form of "040100".
                        if (dictMouseButton.Keys.Any(m => { return m == buttonStatus.selInfo.key; }) && dictMouseButtonValue.Values.Any(v => v == buttonStatus.selInfo.key_message || v.Substring(0, 2) + "0000" == buttonStatus.selInfo.key_message))
                        {
                            cb_operation.SelectedIndex = 0;
                            // IndexOf finds the first occurrence among the dictionary values, so
                            // "Middle" gives 2, the index of the middle-button item in cb_button.
                            int index = dictMouseButton.Values.ToList().IndexOf(buttonStatus.selInfo.key);
                            cb_button.SelectedIndex = index;
                            cb_button.Visibility = Visibility.Visible;
                            text_button.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            // Any other step is edited as a keyboard key, with its name shown in
                            // the free text box.
                            cb_operation.SelectedIndex = 1;
                            text_button.Text = buttonStatus.selInfo.key;
                            cb_button.Visibility = Visibility.Collapsed;
                            text_button.Visibility = Visibility.Visible;
                        }
                        // enable6 and IsEdit are raised as soon as the editor opens.
                        buttonStatus.enable6 = true;
                        buttonStatus.IsEdit = true;
                        Grid_Edit.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MessageBoxHelper.Info(Universal.LanguageString("macro_record_tips5"), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                    }
                    break;
                // New macro: Tag "0" on Grid_Rename tells SaveMacroName to create rather than
                // rename.
                case "10":
                    // 新建宏
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "0";
                    CreateMacro();
                    Txt_NewName.Focus();

                    buttonStatus.create_style(true, macroInfos);
                    break;
                // Rename: Tag "1" makes SaveMacroName change selMacro's title.
                case "11":
                    // 重命名宏
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "1";
                    RenameMacro();
                    buttonStatus.create_style(true, macroInfos);
                    break;
                case "12":
                    // 删除宏
                    if (selMacro != null)
                    {
                        DeleteSelectMacro();
                    }
                    break;
                // Deletes only when a macro is selected; DeleteSelectMacro asks for confirmation
                // first.
                case "13":
                    // 导入宏
                    ReadOtherConfig();
                    // JsonData.SaveMacro runs after ReadOtherConfig whether or not a file was
                    // chosen.
                    JsonData.SaveMacro();
                    break;
                case "14":
                    // 导出宏
                    SaveMacorFile();
                    break;
                // SaveMacroName can return early on a blank or duplicate name, but the create
                // style is cleared and list_box re-enabled either way.
                case "20":
                    // 宏名称确定
                    SaveMacroName();
                    buttonStatus.create_style(false, macroInfos);
                    list_box.IsEnabled = true;
                    break;
                case "21":
                    // 宏名称取消
                    InitUI();
                    list_box.IsEnabled = true;
                    Grid_Rename.Visibility = Visibility.Collapsed;
                    buttonStatus.create_style(false, macroInfos);
                    break;
            }
        }

        /// <summary>
        /// 保存宏名称
        /// </summary>
        private void SaveMacroName()
        {
            // Spaces are removed before the emptiness check, so a name made only of spaces is
            // rejected.
            if (Txt_NewName.Text.Replace(" ", "").Equals(""))
            {
                MessageBoxHelper.Info(Universal.LanguageString("macro_enter_name_tips"), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            // Titles must be unique; the comparison is exact and case-sensitive against the text
            // as typed.
            Macro macro = JsonData.mouseMacro.FirstOrDefault(ma => { return ma.title.Equals(Txt_NewName.Text); });
            if (macro != null)
            {
                MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_enter_name_tips2"], Txt_NewName.Text), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                InitUI();
                return;
            }

            // Tag set by case 10 or 11 picks create ("0") or rename ("1").
            string tag = Grid_Rename.Tag.ToString();

            switch (tag)
            {
                case "0":
                    Macro macroNode = new Macro();
                    // The new id is the current tick count as text. Selecting the last row raises
                    // list_box_SelectionChanged, which makes the new macro selMacro before the
                    // title updates below read it.
                    macroNode.id = DateTime.Now.Ticks.ToString();
                    macroNode.title = Txt_NewName.Text;
                    macroNode.MacroInfos = new string[0];
                    JsonData.mouseMacro.Add(macroNode);
                    list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    break;
                case "1":
                    selMacro.title = Txt_NewName.Text.Trim();
                    break;
            }
            // After the list goes to JsonData.SaveMacro, each of the eight button bindings whose
            // macro_id equals the selected macro's id gets the new title, so labels on bound
            // buttons follow a rename.
            JsonData.SaveMacro();
            // 更新按键绑定的宏名称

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
            // Closes the name panel and unlocks the list and details.
            Grid_Rename.Visibility = Visibility.Collapsed;
            InitUI();
        }

        /// <summary>
        /// 创建宏
        /// </summary>
        private void CreateMacro()
        {
            // Locks the macro list and details while the name panel is open; InitUI, called by
            // SaveMacroName or the cancel case, unlocks them.
            Stack_MacroList.IsEnabled = false;
            Grid_MacroDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            Txt_NewName.Text = "";
            list_box.IsEnabled = false;
        }

        /// <summary>
        /// 重命名
        /// </summary>
        private void RenameMacro()
        {
            // Same lock as CreateMacro but pre-fills the current title, so selMacro must be set.
            Stack_MacroList.IsEnabled = false;
            Grid_MacroDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            Txt_NewName.Text = selMacro.title;
            list_box.IsEnabled = false;
        }

        /// <summary>
        /// 删除选中的宏命令
        /// </summary>
        private void DeleteSelectMacro()
        {
            // Removal runs only when the user answers OK. The macro is found by id and removed,
            // and the loop ends at once because the collection changed; calling
            // list_box_SelectionChanged with null then sees selMacro is gone and resets the detail
            // view.
            MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["macro_delete_tips"], selMacro.title), Universal.LanguageString("tips"), (callback) =>
            {
                if (callback == System.Windows.MessageBoxResult.OK)
                {
                    foreach (Macro item in JsonData.mouseMacro)
                    {
                        if (item.id == selMacro.id)
                        {
                            JsonData.mouseMacro.Remove(item);
                            list_box.SelectedIndex = -1;
                            list_box_SelectionChanged(null, null);
                            break;
                        }
                    }
                    JsonData.SaveMacro();
                    InitUI();
                }
            }, MessageBoxWindow.ButtonType.OKCancel);
        }

        /// <summary>
        /// 保存宏文件
        /// </summary>
        private void SaveMacorFile()
        {
            // Export writes one text file: the title, then each stored step string, joined by ↖.
            // Example: title "A" with steps s1 and s2 gives "A↖s1↖s2". It reads
            // selMacro.MacroInfos, so only steps already stored by case 6 go out, while an empty
            // step list in view blocks the export.
            if (selMacro != null)
            {
                if (macroInfos.Count == 0)
                {
                    MessageBoxHelper.Info(Universal.LanguageString("tips_macro_export_tips"), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                    return;
                }

                SaveFileDialog sfd = new SaveFileDialog()
                {
                    Title = Universal.LanguageString("macro_save_other"),
                    DefaultExt = "macro",
                    Filter = "macro files (*.macro)|*.macro",

                };

                // 点击了保存确认
                if (sfd.ShowDialog() == true)
                {
                    string newline = string.Join("↖", selMacro.MacroInfos);
                    newline = selMacro.title + "↖" + newline;
                    File.WriteAllText(sfd.FileName, newline);
                }
            }
        }

        /// <summary>
        /// 读取配置
        /// </summary>
        private void ReadOtherConfig()
        {
            // Reads a .macro file in the export layout: the text before the first ↖ is the title
            // and each later piece is one step string. Only openFileDialog.FileName is read.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Title = Universal.LanguageString("macro_select_file");
            openFileDialog.Filter = "macro files (*.macro)|*.macro";
            if (openFileDialog.ShowDialog() == true)
            {
                string content = File.ReadAllText(openFileDialog.FileName);
                if (string.IsNullOrEmpty(content))
                    return;
                string[] temp = content.Split('↖');
                if (temp.Length == 0)
                    return;
                string title = temp[0];
                Macro macro = JsonData.mouseMacro.FirstOrDefault(ma => { return ma.title.Equals(title); });
                // A taken title gets the first free numbered suffix from 1 to 9999. Example: with
                // "Fire" and "Fire(1)" present, the import is named "Fire(2)".
                if (macro != null)
                {
                    for (int i = 1; i < 10000; i++)
                    {
                        macro = JsonData.mouseMacro.FirstOrDefault(ma => { return ma.title.Equals(string.Format("{0}({1})", title, i)); });
                        if (macro == null)
                        {
                            title = string.Format("{0}({1})", title, i);
                            break;
                        }
                    }
                }
                Macro macroNode = new Macro();
                // A fresh tick-based id and a copy of every piece after the title form the new
                // macro; selecting the last row then loads it into the step list.
                macroNode.id = DateTime.Now.Ticks.ToString();
                macroNode.title = title;
                macroNode.MacroInfos = new string[temp.Length - 1];
                Array.Copy(temp, 1, macroNode.MacroInfos, 0, macroNode.MacroInfos.Length);

                JsonData.mouseMacro.Add(macroNode);
                list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
            }
        }

        /// <summary>
        /// 储存按键
        /// </summary>

        private void SaveCurMacro()
        {
            // Checks the steps in macroInfos, stores them as strings in selMacro, then replaces
            // the macro with the same id in JsonData.mouseMacro or appends it. Any exception is
            // only logged.
            try
            {
                // 添加数据 	MacroInfos,可以为0个或多个
                string[] infos = new string[macroInfos.Count];

                key_checks = new List<string>();
                // Each up step must close an earlier unmatched down step of the same key. Example:
                // A↓ B↓ A↑ leaves B in key_checks and the save is refused naming B; an A↑ with no
                // earlier A↓ is refused at once.
                for (var n = 0; n < macroInfos.Count; n++)
                {
                    MacroInfo item = macroInfos[n];
                    if (item.flag.Equals("↓"))
                    {
                        key_checks.Add(item.key);
                    }
                    else
                    {
                        if (key_checks.Contains(item.key))
                        {
                            key_checks.Remove(item.key);
                        }
                        else
                        {
                            MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips2"], item.key), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                            return;
                        }
                    }

                    // The interval currently applied, whatever the mode, becomes the step's
                    // baseline timing for later mode switches.
                    item.interval_orginal = item.interval;

                    // key_message为空时无法保存
                    if (item.key_message == "")
                    {
                        MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips3"], item.key), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                        return;
                    }

                    // Stored form is six space-separated fields: id, interval, device, flag, key,
                    // key_message. Recorded steps have an empty device, giving "1234 50ms  ↓ A 65"
                    // with a double space, which list_box_SelectionChanged still splits into six
                    // fields.
                    infos[n] = string.Format("{0} {1} {2} {3} {4} {5}", item.id, item.interval, item.device, item.flag, item.key, item.key_message);
                }

                // Down steps left in key_checks are keys never released; all of them are listed in
                // the tip.
                if (key_checks.Count > 0)
                {
                    MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips1"], string.Join(",", key_checks)), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                    return;
                }
                // 保存间隔模式
                selMacro.status = curStatus;
                selMacro.MacroInfos = infos;

                // Replacing by id keeps the macro's position in the list; a macro not found there
                // is appended.
                bool isExist = false;
                for (var i = 0; i < JsonData.mouseMacro.Count; i++)
                {
                    Macro item = JsonData.mouseMacro[i];
                    if (item.id == selMacro.id)
                    {
                        JsonData.mouseMacro[i] = selMacro;
                        isExist = true;
                        break;
                    }
                }
                if (!isExist)
                {
                    JsonData.mouseMacro.Add(selMacro);
                }

                // tip_action is told of a successful save before the list is handed to
                // JsonData.SaveMacro.
                tip_action?.Invoke(true);
                // 保存到文件
                JsonData.SaveMacro();
                InitUI();

            }
            catch (Exception e)
            {
                LogHelper.logInfo(e.Message);
            }

        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitUI()
        {
            // Re-enables the list and details and reselects selMacro in list_box; changing
            // SelectedItem raises list_box_SelectionChanged, which reloads the steps from the
            // stored strings.
            Stack_MacroList.IsEnabled = true;
            list_box.IsEnabled = true;
            if (selMacro != null)
            {
                list_box.SelectedItem = selMacro;
            }
            Grid_MacroDetails.IsEnabled = true;
        }

        /// <summary>
        /// 输入监听
        /// </summary>
        /// <param name="keyEvent"></param>
        private void ScanerHook_KeborderEvent(KeyEventArgs keyEvent)
        {
            // Alt combinations arrive as Key.System with the real key in SystemKey, so both forms
            // give the same key name.
            Key key = keyEvent.Key == Key.System ? keyEvent.SystemKey : keyEvent.Key;
            string t = string.Format("{0} {1}", key, keyEvent.IsDown);
            buttonStatus.IsEdit = true;

            // k_event holds the last key name with its down state, such as "A True"; an identical
            // event in a row, like auto-repeat of a held key, is dropped so each press records one
            // down step.
            if (k_event == null)
            {
                k_event = t;
            }
            else
            {
                if (!k_event.Equals(t))
                {
                    k_event = t;
                } else
                {
                    return;
                }
            }

            // Once 50 steps exist a tip is shown instead of recording.
            if (macroInfos.Count >= 50)
            {
                // 宏最多50条指令
                MessageBoxHelper.Info(Universal.LanguageString("macro_record_tips4"), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
            }
            else
            {
                // 记录
                MacroInfo item = new MacroInfo();
                // Ticks divided by 10000 is milliseconds, so ids double as timestamps for
                // intervals and for undo.
                item.id = DateTime.Now.Ticks / 10000;
                item.key = key.ToString();
                // Digit keys are stored as the bare digit and numeric-pad keys lose their NumPad
                // prefix, so "D5" and "NumPad5" both become "5".
                if (item.key.Length == 2 && item.key.StartsWith("D"))
                {
                    item.key = item.key.Replace("D", "");
                }
                item.key = item.key.Replace("NumPad", "");
                // key_message is the Win32 virtual-key code as a decimal string.
                item.key_message = KeyInterop.VirtualKeyFromKey(key).ToString();
                item.flag = keyEvent.IsDown ? "↓" : "↑";
                // previous is 0 for the first step after recording starts, giving "0ms"; otherwise
                // the gap to the last step. Example: previous 1000 and id 1250 give "250ms".
                if (previous == 0)
                {
                    item.interval_orginal = "0ms";
                }
                else
                {
                    item.interval_orginal = string.Format("{0}ms", item.id - previous);
                }

                // The applied interval follows the selected mode: recorded gap, the fixed
                // text_lock value, or zero; interval_orginal keeps the recorded gap for switching
                // back.
                if (radio_normal.IsChecked.Value)
                {
                    item.interval = item.interval_orginal;
                }
                else if (radio_lock.IsChecked.Value)
                {
                    item.interval = text_lock.Text + "ms";
                }
                else
                {
                    item.interval = "0ms";
                }

                previous = item.id;
                item.device = "";
                // Insert mode puts the step at insert_index and moves the index past it, so
                // consecutive keys stay in typing order; otherwise the step is appended.
                if (record_mode == 2)
                {
                    macroInfos.Insert(insert_index, item);
                    insert_index++;
                }
                else
                {
                    macroInfos.Add(item);
                }
            }
        }

        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // For a newly selected macro, each stored string is split on spaces into a MacroInfo;
            // a string with fewer than six fields or a non-numeric id stops loading there and
            // leaves list_info unbound. A null or empty event means the selection was cleared.
            if (e != null && e.AddedItems.Count > 0)
            {
                string interval_max = "";
                selMacro = (Macro)e.AddedItems[0];
                list_info.DataContext = null;
                buttonStatus.IsEdit = false;
                buttonStatus.enable22 = false;
                macroInfos = new ObservableCollection<MacroInfo>();
                for (var i = 0; i < selMacro.MacroInfos.Length; i++)
                {
                    string info = selMacro.MacroInfos[i];
                    string[] infos = info.Split(' ');
                    if (infos.Length < 6 || !long.TryParse(infos[0], out long stepId))
                    {
                        return;
                    }
                    MacroInfo item = new MacroInfo();
                    item.id = stepId;
                    item.interval = infos[1];
                    item.interval_orginal = infos[1];
                    item.device = infos[2];
                    item.flag = infos[3];
                    item.key = infos[4];
                    item.key_message = infos[5];
                    macroInfos.Add(item);
                    // interval_max ends up holding the last step's interval, which fixed mode
                    // shows as its value.
                    interval_max = item.interval;
                }

                buttonStatus.enable21 = true;
                // A missing status counts as "0", keep-recorded timing.
                if (selMacro.status == null)
                {
                    selMacro.status = "0";
                }
                curStatus = selMacro.status;
                switch (curStatus)
                {
                    // Example: status "1" with the last step at 30ms puts "30" into text_lock.
                    case "1":
                        radio_lock.IsChecked = true;
                        text_lock.Text = interval_max.Replace("ms", "");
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
                Macro macro;
                // For a cleared selection the detail view is reset only when selMacro no longer
                // exists in JsonData.mouseMacro, as after a delete.
                if (selMacro == null)
                {
                    macro = null;
                }
                else
                {
                    macro = JsonData.mouseMacro.FirstOrDefault(m => { return m.id.Equals(selMacro.id); });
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
        /// Selecting a step loads its interval without the ms suffix into the editor and sets
        /// insert_index to its position, so insert mode places new steps before it. Example:
        /// selecting the third step sets insert_index to 2.
        /// </summary>
        private void list_info_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                buttonStatus.selInfo = (MacroInfo)e.AddedItems[0];
                text_interval.Text = buttonStatus.selInfo.interval.Replace("ms", "");

                insert_index = macroInfos.IndexOf(buttonStatus.selInfo);

                // Edit actions are enabled only while neither recording nor inserting.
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
        /// The list resizes as steps are added; while recording it follows the last step, while
        /// inserting it follows the insertion point.
        /// </summary>
        private void list_info_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // 录制状态自动滚动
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
                // With no steps and no recording, enable3, enable4 and enable22 are turned off;
                // buttonStatus is null until the page is first shown, hence the check.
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
        /// Captures key presses as steps only while recording or inserting, and marks them handled
        /// so they do not also act on controls.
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
        /// Key releases take the same path, producing the up steps that SaveCurMacro pairs with
        /// down steps.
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
        /// Only typed text that parses as a short is let through; each chunk is checked alone, so
        /// "7" passes while "-" or "a" is blocked.
        /// </summary>
        private void text_interval_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!short.TryParse(e.Text, out short result))
                e.Handled = true;
        }

        /// <summary>
        /// Allows Backspace, Delete and the two digit-key ranges of the WPF Key enum (D0 to D9 and
        /// NumPad0 to NumPad9); every other key is swallowed.
        /// </summary>
        private void text_interval_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int k = (int)e.Key;

            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                e.Handled = false;
            }
            else if ((k >= 34 && k <= 43) || (k >= 74 && k <= 83))
            {

                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Switching to mouse shows the button combo, copies the canonical name of its current item
        /// into text_button and resets it to the first item; switching to keyboard shows the free
        /// text box instead.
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

        /// <summary>
        /// Keeps text_button holding the canonical name for the chosen button, which FindKeyPair
        /// looks up in dictMouseButtonValue.
        /// </summary>
        private void cb_button_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                text_button.Text = this.dictMouseButton[e.AddedItems[0].ToString()];
                LogHelper.logInfo(text_button.Text);
            }
        }

        /// <summary>
        /// Captures one key for the step editor: shows a display name in text_button and keeps its
        /// virtual-key code in newKeyMessage.
        /// </summary>
        private void text_button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string item in escapes)
                {
                    string[] temps = item.Split(' ');
                    if (temps.Length == 2)
                    {
                        dic_escapes.Add(temps[0], temps[1]);
                    }
                }
            }

            Key key = e.Key == Key.System ? e.SystemKey : e.Key;

            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }

            // Modifiers are tracked in listSystemKey: a press is added unless a key with the same
            // last three letters is there, so LeftCtrl and RightCtrl (both "trl") count once; a
            // release removes that exact key. The modifier's name is still shown and its code
            // kept, and the event is not marked handled.
            if (systemKeys.Contains(key))
            {
                // 如果按下组合键，暂时不显示文字
                if (e.IsDown)
                {
                    bool isExist = false;
                    foreach (Key item in listSystemKey)
                    {
                        string temp = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);

                        if (item.ToString().ToLower().Contains(temp))
                        {
                            isExist = true;
                            break;
                        }
                    }

                    if (!isExist)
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
                TextBox textBox = (TextBox)sender;

                int k = (int)key;
                string text = "";
                // Other keys use the escapes text when listed (OemPlus shows "="), digits D0 to D9
                // become "0" to "9" through k - 34, and anything else shows its key name without a
                // NumPad prefix.
                if (dic_escapes.ContainsKey(key.ToString()))
                {
                    text = dic_escapes[key.ToString()];
                }
                else
                {
                    if (k >= 34 && k <= 43)
                    {
                        text = (k - 34).ToString();
                    }
                    else
                    {
                        text = key.ToString();
                    }

                    text = text.Replace("NumPad", "");
                }


                textBox.Text = text;

                newKeyMessage = KeyInterop.VirtualKeyFromKey(key).ToString();
                // Marking the event handled stops the TextBox from also inserting the typed
                // character.
                e.Handled = true;
            }
        }

        /// <summary>
        /// 修改了间隔时间，将配对的修改
        /// </summary>
        private void FindKeyPair()
        {
            // Finds the selected step's partner before its own key changes: an up step searches
            // back for the nearest earlier step with the same key and opposite flag, a down step
            // searches forward. Both then get the new key and key_message, so the pair stays
            // matched for SaveCurMacro.
            MacroInfo item = new MacroInfo();
            LogHelper.logInfo(buttonStatus.selInfo.key);
            int index = -1;
            string flag = "";
            for (var i = 0; i < macroInfos.Count; i++)
            {
                item = macroInfos[i];
                if (item.id == buttonStatus.selInfo.id)
                {
                    index = i;
                    flag = item.flag;
                    break;
                }
            }

            // Example: editing A↑ at index 4 checks indexes 3, 2 and so on until it meets an A↓.
            if (flag == "↑")
            {
                for (var i = index - 1; i >= 0; i--)
                {
                    item = macroInfos[i];
                    if (item.key == buttonStatus.selInfo.key && item.flag != flag)
                    {
                        macroInfos[i].key = text_button.Text;
                        if (cb_button.Visibility == Visibility.Visible)
                        {
                            // The partner of an up step is a press, so it gets the full press
                            // value; the partner of a down step below gets the release form.
                            macroInfos[i].key_message = this.dictMouseButtonValue[text_button.Text];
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
                for (var i = index + 1; i < macroInfos.Count; i++)
                {
                    item = macroInfos[i];
                    if (item.key == buttonStatus.selInfo.key && item.flag != flag)
                    {
                        macroInfos[i].key = text_button.Text;
                        if (cb_button.Visibility == Visibility.Visible)
                        {
                            macroInfos[i].key_message = this.dictMouseButtonValue[text_button.Text].Substring(0, 2) + "0000";
                        }
                        else
                        {
                            macroInfos[i].key_message = newKeyMessage;
                        }
                        break;
                    }
                }
            }

            // This runs after the searches because they match on the step's old key; only the
            // first space-separated word of the text is kept.
            buttonStatus.selInfo.key = text_button.Text.Split(' ')[0];
            if (cb_button.Visibility == Visibility.Visible)
            {
                // Mouse steps get the release form when they are up steps and the press value
                // otherwise.
                if (buttonStatus.selInfo.flag == "↑")
                {
                    buttonStatus.selInfo.key_message = this.dictMouseButtonValue[text_button.Text].Substring(0, 2) + "0000";
                }
                else
                {
                    buttonStatus.selInfo.key_message = this.dictMouseButtonValue[text_button.Text];
                }
            }
            else
            {
                buttonStatus.selInfo.key_message = newKeyMessage;
            }
        }

        /// <summary>
        /// 不同类型的间隔
        /// 0保持
        /// 1等于自定义
        /// 2等于0
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            // Makes the three interval radios exclusive by hand and rewrites every step's applied
            // interval for the chosen mode; fixed mode falls back to 50 when text_lock is empty.
            RadioButton radio = (RadioButton)sender;
            switch (radio.Tag as string)
            {
                case "0":
                    radio_lock.IsChecked = false;
                    radio_zero.IsChecked = false;
                    foreach (MacroInfo item in macroInfos)
                    {
                        item.interval = item.interval_orginal;
                    }
                    break;
                case "1":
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
                case "2":
                    radio_normal.IsChecked = false;
                    radio_lock.IsChecked = false;

                    foreach (MacroInfo item in macroInfos)
                    {
                        item.interval = "0ms";
                    }
                    break;
            }

            // The mode is only recorded when steps exist.
            if (macroInfos.Count != 0)
            {
                MarkStatus(radio.Tag.ToString());
            }
        }
        /// <summary>
        /// Stores the chosen mode and enables saving through enable6 only when it differs from the
        /// macro's saved status; does nothing when no macro is selected.
        /// </summary>
        private void MarkStatus(string tag)
        {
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

        /// <summary>
        /// Spaces are removed first, so " 5 0" becomes "50"; in fixed mode the value then becomes
        /// every step's interval and saving is enabled when steps exist.
        /// </summary>
        private void text_lock_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            textBox.Text = textBox.Text.Replace(" ", "");
            if (macroInfos == null || !radio_lock.IsChecked.Value)
            {
                return;
            }

            foreach (MacroInfo item in macroInfos)
            {
                item.interval = textBox.Text + "ms";
            }

            if (macroInfos.Count != 0)
            {
                buttonStatus.enable6 = true;
            }
        }

        // 切换输入法语言
        private static void SwitchToLanguageMode(string cultureType)
        {
            // Switches the current input language to the named culture only when that culture is
            // among the installed input languages; otherwise nothing changes.
            System.Windows.Forms.InputLanguageCollection inputCollection = System.Windows.Forms.InputLanguage.InstalledInputLanguages;
            if (inputCollection.Cast<System.Windows.Forms.InputLanguage>().Any(i => i.Culture.Name == cultureType))
            {
                System.Windows.Forms.InputLanguage.CurrentInputLanguage = System.Windows.Forms.InputLanguage.FromCulture(System.Globalization.CultureInfo.GetCultureInfo(cultureType));
            }
        }
    }
}
