/*
 * Manages a WPF page for creating, recording, editing, importing and exporting keyboard and mouse
 * macros kept in JsonData.mouseMacro. Selecting a macro parses its space-separated step strings
 * into the macroInfos working collection shown in list_info. Record and insert modes feed the
 * page's key events into that collection, and the edit dialog rewrites a step together with its
 * matching press or release. Saving checks that every press is later released, writes the steps
 * back as six-field strings on the selected macro and persists them through JsonData.SaveMacro.
 * record_mode (1 recording, 2 inserting, -1 or 3 neither) and buttonStatus, the page's
 * DataContext, are shared by all handlers, and one Button_Click dispatcher picks each action from
 * the button's Tag.
 */
using IxmeNia.Common;
using ML9Driver;
using MessageBoxDemo.Components;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace IxmeNia
{
    /// <summary>
    /// PageMacro.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacro : Page
    {
        #region KeyInput
        /// <summary>
        /// Window message posted by the insert-mode handler to switch the input layout; it is sent
        /// together with hw_board as the target handle.
        /// </summary>
        private static uint wm_in = 0x0050;
        private static int hw_board = 0xFFFF;
        /// <summary>
        /// Keyboard-layout identifier strings for LoadKeyboardLayout: en is loaded when insert mode
        /// starts, and cn is loaded when it ends, but only if languageBack is set.
        /// </summary>
        private static string en = "00000409";
        private static string cn = "00000804";
        /// <summary>
        /// Flags argument passed to every LoadKeyboardLayout call.
        /// </summary>
        private static uint klf = 0x00000001;
        /// <summary>
        /// Native PostMessage; the handle of the loaded layout is passed as its lparam.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern bool PostMessage(int hwnd, uint msg, IntPtr wparam, IntPtr lparam);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "LoadKeyboardLayout",
            CallingConvention = CallingConvention.Winapi)]
        private static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint flags);
        #endregion
        /// <summary>
        /// Backing field for instance; it is filled on the first read of instance.
        /// </summary>
        private static PageMacro _instance;
        /// <summary>
        /// Creates one shared page lazily on the first access and returns it after that; the public
        /// constructor still allows separate instances.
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

        /// <summary>
        /// Holds the enable flags and styles bound by the page's controls. It is replaced by a
        /// fresh one when the page is shown with no macro selected.
        /// </summary>
        public MacroButtonStatus buttonStatus { get; set; }

        /// <summary>
        /// Working copy of the selected macro's steps, rebuilt on every list_box selection.
        /// Recording, inserting, deleting and editing change only this collection until
        /// SaveCurMacro serializes it back into selMacro.MacroInfos.
        /// </summary>
        ObservableCollection<MacroInfo> macroInfos;

        /// <summary>
        /// The macro currently selected in list_box, or null. Most actions that touch a macro read
        /// it.
        /// </summary>
        Macro selMacro;

        /// <summary>
        /// Stack of keys that are pressed but not yet released, used only during SaveCurMacro's
        /// pairing check.
        /// </summary>
        List<string> key_checks;

        /// <summary>
        /// Set when insert mode starts and the input language is "zh-CN"; it tells the insert-mode
        /// exit to reload the cn layout.
        /// </summary>
        bool languageBack = false;
        public PageMacro()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribes to the driver notifications and fills the two combo boxes with localized
        /// labels. The order of the cb_button labels (left, right, middle, forward, backward) must
        /// match the first-seen order of values in dictMouseButton, because the edit dialog selects
        /// a row by that index.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The "ENABLE" payload must be a bool; it enables or disables the whole page.
            ML9Driver.CZNotification.Add("ENABLE", (object obj) =>
            {
                this.IsEnabled = (bool)obj;
            });
            // On a module change the selection is dropped. The detail list is cleared through
            // Dispatcher.Invoke so that the control is touched on its own thread.
            ML9Driver.CZNotification.Add("MODULECHANGE", (object obj) =>
            {
                selMacro = null;
                Dispatcher.Invoke(() =>
                {
                    list_info.DataContext = null;
                });

            });
            cb_operation.Items.Clear();
            cb_operation.Items.Add(ML9Driver.Universal.LanguageString("macro_mouse_buttons"));
            cb_operation.Items.Add(ML9Driver.Universal.LanguageString("macro_keyboard_keys"));

            cb_operation.SelectedIndex = 0;


            cb_button.Items.Clear();
            cb_button.Items.Add(ML9Driver.Universal.LanguageString("button_left"));
            cb_button.Items.Add(ML9Driver.Universal.LanguageString("button_right"));
            cb_button.Items.Add(ML9Driver.Universal.LanguageString("button_middle"));
            cb_button.Items.Add(ML9Driver.Universal.LanguageString("button_forward"));
            cb_button.Items.Add(ML9Driver.Universal.LanguageString("button_backward"));
            cb_button.SelectedIndex = 0;

            // Restores the record and insert captions so they match a mode still active from
            // before a reload.
            Txt_StartRecord.Text = record_mode == 1 ? ML9Driver.Universal.LanguageString("macro_record_stop") : ML9Driver.Universal.LanguageString("macro_record_start");

            Txt_Insert.Text = record_mode == 2 ? ML9Driver.Universal.LanguageString("macro_insert_stop") : ML9Driver.Universal.LanguageString("macro_insert_key");
        }

        /// <summary>
        /// Callback run with true after SaveCurMacro stores a macro successfully.
        /// </summary>
        public Action<bool> tip_action;
        /// <summary>
        /// Showing the page re-enables the lists and rebinds list_box and buttonStatus. Hiding it
        /// cancels any selection and overlay and ends record or insert mode.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                InitUI();
                // With no macro selected, a new MacroButtonStatus is created in its "no macro"
                // style; otherwise the existing one is updated from the current steps.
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
                DataContext = buttonStatus;
            }
            else
            {
                selMacro = null;
                list_box.SelectedIndex = -1;
                Grid_Rename.Visibility = Visibility.Hidden;
                // Hiding the page closes the rename and edit overlays.
                Grid_Edit.Visibility = Visibility.Hidden;
                // Simulates a click on the record button so that case "1" toggles recording off (1
                // to 3) and restores the button state before the mode is reset.
                if (record_mode == 1)
                {
                    Button_Click(btn_record, null);
                    Txt_StartRecord.Text = ML9Driver.Universal.LanguageString("macro_record_start");
                }
                // Insert mode only needs its caption and icons reset; the layout switch back in
                // case "3" does not run on this path.
                if (record_mode == 2)
                {
                    Txt_Insert.Text = ML9Driver.Universal.LanguageString("macro_insert_key");
                    Img_Insert.Visibility = Visibility.Visible;
                    Img_Insert_s.Visibility = Visibility.Hidden;
                }
                // Leaves neither mode active, so Page_PreviewKeyDown and Page_PreviewKeyUp stop
                // capturing keys.
                record_mode = -1;
            }
        }

        /// <summary>
        /// Central dispatcher for the page's buttons, keyed by each button's Tag string. Focus()
        /// moves keyboard focus onto the page so that later key presses reach the page-level
        /// preview handlers used for recording.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            Focus();
            switch (b.Tag.ToString())
            {
                case "1":
                    // Toggles recording: -1 or 3 becomes 1 (start), and 1 becomes 3 (stop).
                    // Entering from insert mode (2) also starts recording.
                    record_mode = record_mode != 1 ? 1 : 3;
                    Txt_StartRecord.Text = record_mode == 1 ? ML9Driver.Universal.LanguageString("macro_record_stop") : ML9Driver.Universal.LanguageString("macro_record_start");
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
                    // list_box is locked or unlocked from buttonStatus.enablelist, so the user
                    // cannot switch macros in the middle of a recording.
                    buttonStatus.record_style(record_mode, macroInfos);
                    list_box.IsEnabled = buttonStatus.enablelist;
                    // Resetting the previous timestamp makes the first step captured after this
                    // toggle get "0ms".
                    previous = 0;
                    break;
                case "3":
                    // Toggles insert mode between 2 and 3. New keys are then inserted at
                    // insert_index instead of being appended.
                    record_mode = record_mode != 2 ? 2 : 3;
                    Txt_Insert.Text = record_mode == 2 ? ML9Driver.Universal.LanguageString("macro_insert_stop") : ML9Driver.Universal.LanguageString("macro_insert_key");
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
                    if (record_mode == 2)
                    {

                        //切换为英文输入
                        LogHelper.logInfo(PageMacro.GetCultureType());
                        // The current input language is remembered before the layout is switched,
                        // so leaving insert mode restores cn only when it was active.
                        if (GetCultureType() == "zh-CN")
                        {
                            languageBack = true;
                        }
                        else
                        {
                            languageBack = false;
                        }
                        PostMessage(hw_board, wm_in, IntPtr.Zero, LoadKeyboardLayout(en, klf));
                        LogHelper.logInfo(PageMacro.GetCultureType());
                        // Selecting the first row sets insert_index through
                        // list_info_SelectionChanged, so insertion starts at the top of the list.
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
                case "4":
                    // Removes the step with the largest id. Because the comparison is <=, the
                    // later of two equal ids wins. With an empty list withMaxValue stays null and
                    // nothing is removed.
                    MacroInfo withMaxValue = null;
                    foreach (MacroInfo macroInfo in macroInfos)
                    {
                        if (withMaxValue == null)
                        {
                            withMaxValue = macroInfo;
                        }
                        else
                        {
                            if (withMaxValue.id <= macroInfo.id)
                            {
                                withMaxValue = macroInfo;
                            }
                        }
                    }
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    macroInfos.Remove(withMaxValue);
                    break;
                // Clears every step of the working list; the stored macro is unchanged until it is
                // saved.
                case "5":
                    record_mode = -1;
                    macroInfos.Clear();
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    break;
                case "6":
                    record_mode = -1;
                    SaveCurMacro();
                    break;
                // Confirms the edit dialog. An empty interval becomes "0", so the step reads
                // "0ms". FindKeyPair then rewrites the step and its matching press or release.
                case "7":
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
                // Opens the edit dialog for the selected step. newKeyMessage is preset to the
                // step's current code, so confirming without pressing a new key keeps that code.
                case "8":
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Equals(""))
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";
                        newKeyMessage = buttonStatus.selInfo.key_message;

                        bool flag = false;
                        // A step counts as a mouse step when its key is a dictMouseButton key and
                        // its code equals the button's press code or its release form. For
                        // example, "040100" gives "04" + "0000" = "040000".
                        foreach(String value in dictMouseButton.Keys)
                        {
                            string pressCode = dictMouseButtonValue[dictMouseButton[value]];
                            string code = buttonStatus.selInfo.key_message;
                            if(value == buttonStatus.selInfo.key && (code == pressCode || code == pressCode.Substring(0, 2) + "0000"))
                            {
                                flag = true;
                                break;
                            }
                        }
                        if (flag)
                        {
                            // cb_operation is set first, because its change handler resets
                            // cb_button to index 0; cb_button is then set to the real index.
                            cb_operation.SelectedIndex = 0;
                            // Index of the canonical name among the dictionary values. "Left"
                            // first appears at 0 and "Middle" at 2, which matches cb_button's
                            // label order.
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
                        MessageBoxHelper.Info(ML9Driver.Universal.LanguageString("macro_record_tips5"), ML9Driver.Universal.LanguageString("tips"), callback =>
                        {

                        }, MessageBoxWindow.ButtonType.OK);
                    }
                    break;

                // Tag "0" on Grid_Rename tells SaveMacroName to create a new macro; "1" in case
                // "11" means rename.
                case "10":
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "0";
                    CreateMacro();
                    Txt_NewName.Focus();
                    buttonStatus.create_style(true, macroInfos);
                    break;

                case "11":
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "1";
                    RenameMacro();
                    buttonStatus.create_style(true, macroInfos);
                    break;

                case "12":
                    if (selMacro != null)
                    {
                        DeleteSelectMacro();
                    }
                    break;

                // Imports a .macro file into JsonData.mouseMacro and persists the whole macro list
                // at once.
                case "13":
                    ReadOtherConfig();
                    JsonData.SaveMacro();
                    break;

                case "14":
                    SaveMacorFile();
                    break;

                // Tag 20 confirms the name overlay and tag 21 cancels it; both re-enable the macro
                // list.
                case "20":
                    SaveMacroName();
                    buttonStatus.create_style(false, macroInfos);
                    list_box.IsEnabled = true;
                    break;
                case "21":
                    InitUI();
                    list_box.IsEnabled = true;
                    Grid_Rename.Visibility = Visibility.Hidden;
                    buttonStatus.create_style(false, macroInfos);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Validates the typed name, then creates or renames a macro as set by Grid_Rename.Tag,
        /// persists it, and copies the new title into every button binding that uses this macro.
        /// </summary>
        private void SaveMacroName()
        {
            // A name made only of spaces is rejected, the same as an empty one.
            if (Txt_NewName.Text.Replace(" ", "").Equals(""))
            {
                MessageBoxHelper.Info(Universal.LanguageString("macro_enter_name_tips"), Universal.LanguageString("tips"), callback =>
                {

                }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            // Exact, case-sensitive title match. If a duplicate is found, the method shows a
            // message and returns without changing anything.
            Macro existing = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(Txt_NewName.Text));
            if (existing != null)
            {
                MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_enter_name_tips2"], Txt_NewName.Text), Universal.LanguageString("tips"), callback =>
                {

                }, MessageBoxWindow.ButtonType.OK);
                InitUI();
                return;
            }
            switch (Grid_Rename.Tag.ToString())
            {
                case "0":
                    Macro macro = new Macro();
                    // The creation time in ticks serves as the id, which the title propagation and
                    // the delete match against.
                    macro.id = DateTime.Now.Ticks.ToString();
                    macro.title = Txt_NewName.Text;
                    macro.MacroInfos = new string[] { };
                    JsonData.mouseMacro.Add(macro);
                    // Selecting the new last row lets the list selection load it as the current
                    // macro.
                    list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    break;

                case "1":
                    // A rename stores the trimmed text, while the duplicate check above used the
                    // untrimmed text.
                    selMacro.title = Txt_NewName.Text.Trim();
                    break;
                default:
                    break;
            }
            JsonData.SaveMacro();

            // Each configured button that points at this macro by id gets the new title. selMacro
            // is the renamed macro here, or for a creation, the one selected above.
            if (IxmeNia.Common.Config.Configs.Param.left.macro_id == selMacro.id)
            {
                IxmeNia.Common.Config.Configs.Param.left.title = selMacro.title;
            }
            if (IxmeNia.Common.Config.Configs.Param.right.macro_id == selMacro.id)
            {
                IxmeNia.Common.Config.Configs.Param.right.title = selMacro.title;
            }
            if (IxmeNia.Common.Config.Configs.Param.wheel_click.macro_id == selMacro.id)
            {
                IxmeNia.Common.Config.Configs.Param.wheel_click.title = selMacro.title;
            }
            if (IxmeNia.Common.Config.Configs.Param.wheel_down.macro_id == selMacro.id)
            {
                IxmeNia.Common.Config.Configs.Param.wheel_down.title = selMacro.title;
            }
            if (IxmeNia.Common.Config.Configs.Param.wheel_up.macro_id == selMacro.id)
            {
                IxmeNia.Common.Config.Configs.Param.wheel_up.title = selMacro.title;
            }
            if (IxmeNia.Common.Config.Configs.Param.key_4.macro_id == selMacro.id)
            {
                IxmeNia.Common.Config.Configs.Param.key_4.title = selMacro.title;
            }
            if (IxmeNia.Common.Config.Configs.Param.key_5.macro_id == selMacro.id)
            {
                IxmeNia.Common.Config.Configs.Param.key_5.title = selMacro.title;
            }
            if (IxmeNia.Common.Config.Configs.Param.dpi_key.macro_id == selMacro.id)
            {
                IxmeNia.Common.Config.Configs.Param.dpi_key.title = selMacro.title;
            }
            Grid_Rename.Visibility = Visibility.Hidden;
            InitUI();
        }

        /// <summary>
        /// Puts the page into naming mode: the lists are disabled and the name box is emptied until
        /// case "20" or case "21" ends it.
        /// </summary>
        void CreateMacro()
        {
            Stack_MacroList.IsEnabled = false;
            Grid_MacroDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            Txt_NewName.Text = "";
            list_box.IsEnabled = false;
        }

        /// <summary>
        /// Same naming mode as CreateMacro, but the box is prefilled with the current title.
        /// </summary>
        void RenameMacro()
        {
            Stack_MacroList.IsEnabled = false;
            Grid_MacroDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            Txt_NewName.Text = selMacro.title;
            list_box.IsEnabled = false;
        }

        /// <summary>
        /// Asks for confirmation and, on OK, removes the macro whose id matches selMacro, then
        /// persists the list and refreshes the page.
        /// </summary>
        void DeleteSelectMacro()
        {
            MessageBoxHelper.Ask(String.Format((string)Application.Current.Resources["macro_delete_tips"], selMacro.title), Universal.LanguageString("tips"), callback =>
            {
                if (callback == MessageBoxResult.OK)
                {
                    foreach (Macro item in JsonData.mouseMacro)
                    {
                        if (item.id == selMacro.id)
                        {
                            // The loop breaks right after Remove, because changing the list would
                            // end the foreach enumeration on its next step.
                            JsonData.mouseMacro.Remove(item);
                            list_box.SelectedIndex = -1;
                            // Calling the handler with null arguments takes its else branch, which
                            // finds the macro gone and clears the detail list and buttonStatus.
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
        /// Exports the selected macro's stored steps, not unsaved edits, as one text line: the
        /// title and then each step string, joined by "↖". An empty working list is refused with a
        /// message.
        /// </summary>
        void SaveMacorFile()
        {
            if (selMacro != null)
            {
                if (macroInfos.Count == 0)
                {
                    MessageBoxHelper.Info(Universal.LanguageString("tips_macro_export_tips"), Universal.LanguageString("tips"), callback =>
                    {

                    }, MessageBoxWindow.ButtonType.OK);
                    return;
                }
                SaveFileDialog saveFileDialog = new SaveFileDialog()
                {
                    Title = Universal.LanguageString("macro_save_other"),
                    DefaultExt = "macro",
                    Filter = "macro files (*.macro)|*.macro"
                };
                if (saveFileDialog.ShowDialog() == true)
                {
                    var str = string.Join("↖", selMacro.MacroInfos);
                    str = selMacro.title + "↖" + str;
                    System.IO.File.WriteAllText(saveFileDialog.FileName, str);
                }
            }
        }

        /// <summary>
        /// Reads the first chosen .macro file. The text before the first "↖" is the title and every
        /// later piece becomes a step string, the inverse of SaveMacorFile.
        /// </summary>
        void ReadOtherConfig()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Title = Universal.LanguageString("macro_select_file");
            openFileDialog.Filter = "macro files (*.macro)|*.macro";
            if (openFileDialog.ShowDialog() == true)
            {
                var text = System.IO.File.ReadAllText(openFileDialog.FileName);
                if (!string.IsNullOrEmpty(text))
                {
                    //本地数据
                    var infos = text.Split('↖');
                    if (infos.Length > 0)
                    {
                        var title = infos[0];

                        Macro macro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(title));
                        // A clashing title gets the first free numeric suffix. For example, with
                        // "Combo" and "Combo(1)" both present, the import becomes "Combo(2)".
                        // Suffixes are tried up to 9999.
                        if (macro != null)
                        {
                            for (int i = 1; i < 10000; i++)
                            {
                                macro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(string.Format("{0}({1})", title, i)));
                                if (macro == null)
                                {
                                    title = string.Format("{0}({1})", title, i);
                                    break;
                                }
                            }
                        }
                        Macro mou = new Macro();
                        mou.id = DateTime.Now.Ticks.ToString();
                        mou.title = title;
                        // The step array is one shorter than the split result because the title is
                        // skipped. A file holding only a title gives a macro with no steps.
                        mou.MacroInfos = new string[infos.Length - 1];
                        Array.Copy(infos, 1, mou.MacroInfos, 0, mou.MacroInfos.Length);
                        JsonData.mouseMacro.Add(mou);
                        list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Validates and stores the working steps into selMacro, then persists them. Any validation
        /// failure shows a message and returns before selMacro is changed.
        /// </summary>
        void SaveCurMacro()
        {
            try
            {
                string[] newInfos = new string[macroInfos.Count];
                key_checks = new List<string>();
                for (int i = 0; i < macroInfos.Count; i++)
                {
                    MacroInfo macroInfo = macroInfos[i];
                    // Pairing check: each press "↓" pushes its key, and each release must pop an
                    // earlier press of the same key. A release with no open press stops the save.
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
                            MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips2"], (object)macroInfo.key), Universal.LanguageString("tips"), callback =>
                            {

                            }, MessageBoxWindow.ButtonType.OK);
                            return;
                        }
                    }
                    // The displayed interval becomes the new original, so after a locked or zero
                    // save, "normal" mode brings back these saved values.
                    macroInfo.interval_orginal = macroInfo.interval;

                    if (macroInfo.key_message == "")
                    {
                        MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips3"], (object)macroInfo.key), Universal.LanguageString("tips"), callback =>
                        {

                        }, MessageBoxWindow.ButtonType.OK);
                        return;
                    }
                    //保存
                    newInfos[i] = string.Format("{0} {1} {2} {3} {4} {5}", macroInfo.id, macroInfo.interval, macroInfo.device, macroInfo.flag, macroInfo.key, macroInfo.key_message);
                }
                // Keys still pressed at the end (presses with no release) are listed, separated by
                // commas, and the save is refused.
                if (key_checks.Count > 0)
                {
                    MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips1"], (object)string.Join(",", key_checks)), Universal.LanguageString("tips"), callback =>
                    {

                    }, MessageBoxWindow.ButtonType.OK);
                    return;
                }
                // The timing mode chosen with the radio buttons is stored with the steps.
                selMacro.status = curStatus;
                selMacro.MacroInfos = newInfos;
                bool isMarco = false;
                // An existing entry with the same id is replaced in place; otherwise selMacro is
                // appended.
                for (int i = 0; i < JsonData.mouseMacro.Count; i++)
                {
                    Macro macro = JsonData.mouseMacro[i];
                    if (macro.id == selMacro.id)
                    {
                        JsonData.mouseMacro[i] = selMacro;
                        isMarco = true;
                        break;
                    }
                }
                if (!isMarco)
                {
                    JsonData.mouseMacro.Add(selMacro);
                }
                tip_action?.Invoke(true);
                JsonData.SaveMacro();

                //更新宏信息
                InitUI();
            }
            catch (Exception e)
            {
                LogHelper.logInfo(e.Message);
            }
        }

        /// <summary>
        /// Re-enables the macro list and detail panel, and reselects selMacro so its steps stay
        /// shown.
        /// </summary>
        void InitUI()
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
        /// Millisecond timestamp of the last captured step; 0 means none yet, so the next step gets
        /// "0ms".
        /// </summary>
        long previous = 0;
        /// <summary>
        /// Turns one captured key event into a step and adds it to macroInfos, or inserts it at
        /// insert_index in insert mode.
        /// </summary>
        private void ScanerHook_KeborderEvent(KeyEventArgs keyEvent)
        {
            // With Alt held, WPF reports Key.System and the real key is in SystemKey.
            Key innerKey = keyEvent.Key == Key.System ? keyEvent.SystemKey : keyEvent.Key;
            string value = string.Format("{0} {1}", innerKey, keyEvent.IsDown);
            buttonStatus.IsEdit = true;
            // Repeated identical events, such as the auto-repeat of a held key ("A True" again and
            // again), are dropped. Only a change of key or of up/down state records a step.
            if (k_event == null)
            {
                k_event = value;
            }
            else
            {
                if (k_event.Equals(value))
                {
                    return;
                }
                else
                {
                    k_event = value;
                }
            }
            // Each macro is capped at 50 steps; further keys only show a message.
            if (macroInfos.Count >= 50)
            {
                MessageBoxHelper.Info(Universal.LanguageString("macro_record_tips4"), Universal.LanguageString("tips"), callback =>
                {

                }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            MacroInfo macroInfo = new MacroInfo();
            // Ticks divided by 10000 gives milliseconds, so differences between ids are intervals
            // in ms.
            macroInfo.id = DateTime.Now.Ticks / 10000;
            macroInfo.key = innerKey.ToString();
            /*! Why ? 多次切换语言后出现按键D2 */

            if (macroInfo.key.Length == 2 && macroInfo.key.StartsWith("D"))
                macroInfo.key = macroInfo.key.Replace("D", "");
            /*! Why ? 区分小键盘与主键盘 */
            macroInfo.key = macroInfo.key.Replace("NumPad", "");

            //获取按键对应的值
            macroInfo.key_message = KeyInterop.VirtualKeyFromKey(innerKey).ToString();
            // The flag is "↓" for a press and "↑" for a release; SaveCurMacro's pairing check and
            // FindKeyPair rely on these two strings.
            macroInfo.flag = keyEvent.IsDown ? "↓" : "↑";
            if (previous == 0)
            {
                macroInfo.interval_orginal = "0ms";
            }
            else
            {
                // Example: a previous step at 1000 and this one at 1250 give "250ms".
                macroInfo.interval_orginal = string.Format("{0}ms", macroInfo.id - previous);
            }
            // The interval shown follows the timing mode: the recorded gap, the locked value from
            // text_lock, or zero. The recorded gap is kept in interval_orginal either way.
            if (radio_normal.IsChecked.Value)
            {
                macroInfo.interval = macroInfo.interval_orginal;
            }
            else if (radio_lock.IsChecked.Value)
            {
                macroInfo.interval = text_lock.Text + "ms";
            }
            else
            {
                macroInfo.interval = "0ms";
            }
            previous = macroInfo.id;
            macroInfo.device = "";
            // In insert mode, advancing insert_index keeps several inserted keys in the order they
            // were typed.
            if (record_mode == 2)
            {
                macroInfos.Insert(insert_index, macroInfo);
                insert_index++;
            }
            else
            {
                macroInfos.Add(macroInfo);
            }
        }

        /// <summary>
        /// Capture state shared by all handlers: 1 recording, 2 inserting; -1 and 3 capture
        /// nothing.
        /// </summary>
        int record_mode = -1;
        /// <summary>
        /// A new selection parses the macro's stored strings into a fresh macroInfos and restores
        /// its timing mode. A cleared selection resets the details only if selMacro no longer
        /// exists in JsonData.mouseMacro.
        /// </summary>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e != null && e.AddedItems.Count > 0)
            {
                var interval = "";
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
                    // A step with fewer than six fields or a non-numeric id stops the load. The
                    // steps parsed so far stay in macroInfos, but list_info remains unbound and
                    // the status is not restored.
                    if (vs.Length < 6 || !long.TryParse(vs[0], out long stepId))
                    {
                        return;
                    }
                    MacroInfo macroInfo = new MacroInfo();
                    macroInfo.id = stepId;
                    macroInfo.interval = vs[1];
                    macroInfo.interval_orginal = vs[1];
                    macroInfo.device = vs[2];
                    macroInfo.flag = vs[3];
                    macroInfo.key = vs[4];
                    macroInfo.key_message = vs[5];
                    macroInfos.Add(macroInfo);
                    // Remembers the last step's interval; in locked mode every step shares it, so
                    // it refills text_lock.
                    interval = macroInfo.interval;
                }
                buttonStatus.enable21 = true;
                if (selMacro.status == null)
                {
                    selMacro.status = "0";
                }
                curStatus = selMacro.status;
                switch (curStatus)
                {
                    case "1":

                        radio_lock.IsChecked = true;
                        // For example, "120ms" becomes "120". A macro with no steps leaves the box
                        // empty.
                        text_lock.Text = interval.Replace("ms", "");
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
                Macro macro = null;
                if (selMacro != null)
                {
                    // Deselection from a delete or a module change is told apart from a plain
                    // reselect by whether the id still exists.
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
        /// Tracks the selected step for editing and sets insert_index to its position, so insert
        /// mode adds steps before it. Edit buttons are enabled only outside record and insert
        /// modes.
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

        private void text_interval_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects typed text that does not parse as a short integer, so letters and symbols
            // never enter the interval box.
            if (!short.TryParse(e.Text, out _))
                e.Handled = true;   // 短整型
        }

        /// <summary>
        /// Lets only Back, Delete and the main-row or keypad digit keys through; arrows, Tab and
        /// all other keys are swallowed.
        /// </summary>
        private void text_interval_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int key = (int)e.Key;
            if (e.Key == Key.Back || e.Key == Key.Delete)  // 删除控制键
            {
                e.Handled = false;
            }
            else if ((key >= (int)Key.D0 && key <= (int)Key.D9) || (key >= (int)Key.NumPad0 && key <= (int)Key.NumPad9))  // 数值
            {
                e.Handled = false;
            }
            else  // 其它控制键
            {
                e.Handled = true;
            }
        }

        string k_event = null;

        /// <summary>
        /// When the list resizes, the row in focus is kept selected and visible: the last row while
        /// recording, the insertion point while inserting. Selecting the insert_index row sets
        /// insert_index to the same value through list_info_SelectionChanged.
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
                // An empty list outside the capture modes turns off the buttons that act on
                // existing steps.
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
        /// While capturing, every key press is recorded and marked handled so that it does not also
        /// act on the page's controls.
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

        int insert_index = 0;

        /// <summary>
        /// Shows the button picker for mouse steps or the key box for keyboard steps, choosing by
        /// comparing the chosen label with the localized mouse label.
        /// </summary>
        private void cb_operation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0].ToString() == ML9Driver.Universal.LanguageString("macro_mouse_buttons"))
                {
                    text_button.Visibility = Visibility.Hidden;
                    if (cb_button.SelectedItem != null)
                    {
                        text_button.Text = dictMouseButton[cb_button.SelectedItem.ToString()];
                    }
                    // Resetting to index 0 raises cb_button_SelectionChanged when the index
                    // changes, which refills text_button with a canonical name.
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
        /// Maps each localized mouse-button label to a canonical name, and each canonical name to
        /// itself. Every label that LanguageString returns for the five buttons must be listed
        /// here, or the indexer lookups throw.
        /// </summary>
        Dictionary<string, string> dictMouseButton = new Dictionary<string, string>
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
        /// Press codes per canonical button. The release code is formed from the first two
        /// characters followed by "0000".
        /// </summary>
        Dictionary<string, string> dictMouseButtonValue = new Dictionary<string, string>
        {
            {"Left", "040100" },
            {"Right", "040200"},
            {"Middle", "040400" },
            {"Forward", "040800" },
            {"Backward", "041000" }
        };

        /// <summary>
        /// Writes the canonical name of the chosen button into text_button, which FindKeyPair then
        /// stores as the step's key.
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
        /// Captures a new key for the edited step: it shows a readable name in the box and keeps
        /// the virtual-key code in newKeyMessage for FindKeyPair.
        /// </summary>
        private void text_button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The escape table is built once, on first use, from the space-separated pairs in
            // escapes.
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string item in escapes)
                {
                    string[] value = item.Split(' ');
                    if (value.Length == 2)
                    {
                        dic_escapes.Add(value[0], value[1]);
                    }
                }
            }

            Key innerKey = e.Key == Key.System ? e.SystemKey : e.Key;
            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }
            // Modifier keys keep their full enum name (for example "LeftCtrl") and are not marked
            // handled.
            if (systemKeys.Contains(innerKey))
            {
                if (e.IsDown)
                {
                    bool isAdd = false;
                    foreach (Key key in listSystemKey)
                    {
                        // Matches by the last three letters. "LeftCtrl" gives "trl", which
                        // "RightCtrl" also contains, so only one Ctrl is kept in listSystemKey.
                        string value = innerKey.ToString().ToLower().Substring(innerKey.ToString().Length - 3, 3);
                        if (key.ToString().ToLower().Contains(value))
                        {
                            isAdd = true;
                            break;
                        }
                    }
                    if (!isAdd)
                    {
                        listSystemKey.Add(innerKey);
                    }
                }
                else
                {
                    if (listSystemKey.Contains(innerKey))
                    {
                        listSystemKey.Remove(innerKey);

                    }
                }
                text_button.Text = innerKey.ToString();

                newKeyMessage = KeyInterop.VirtualKeyFromKey(innerKey).ToString();
            }
            else
            {
                TextBox textBox = (TextBox)sender;
                int innerK = (int)innerKey;
                string value = "";
                // Other keys show their escaped symbol if one exists. For example, OemMinus shows
                // "-".
                if (dic_escapes.ContainsKey(innerKey.ToString()))
                {
                    value = dic_escapes[innerKey.ToString()];
                }
                else
                {
                    if (innerK >= (int)Key.D0 && innerK <= (int)Key.D9)
                    {
                        // Main-row digits become their numeral. For example, D7 minus D0 is 7.
                        value = (innerK - (int)Key.D0).ToString();
                    }
                    else
                    {
                        value = innerKey.ToString();
                    }
                    value = value.Replace("NumPad", "");
                }
                textBox.Text = value;
                newKeyMessage = KeyInterop.VirtualKeyFromKey(innerKey).ToString();

                // Marking the key handled keeps the TextBox from inserting its own character, so
                // only the mapped name remains.
                e.Handled = true;
            }
        }
        /// <summary>
        /// Modifier keys currently held while typing in text_button.
        /// </summary>
        List<Key> listSystemKey;
        Key[] systemKeys = new Key[]
        {
            Key.LeftAlt,
            Key.RightAlt,
            Key.LeftCtrl,
            Key.RightCtrl,
            Key.LeftShift,
            Key.RightShift,
            Key.LWin,
            Key.RWin
        };

        /// <summary>
        /// Lookup from a WPF key name to the symbol shown in text_button; it is built from escapes
        /// on first use.
        /// </summary>
        Dictionary<string, string> dic_escapes;
        /// <summary>
        /// Each entry is "KeyName Display", separated by one space. Entries that do not split into
        /// exactly two parts are skipped.
        /// </summary>
        String[] escapes = new String[]
        {
            "LeftCtrl Ctrl","RightCtrl Ctrl","LeftShift Shift","RightShift Shift","LeftAlt Alt","RightAlt Alt","LWin Win","RWin Win","Oem3 `"
            ,"OemMinus -","OemPlus =","Subtract -","Add +","Decimal .","OemQuestion /","OemPeriod .","OemComma ,","OemQuotes '","Oem1 ;","Oem5 \\","Oem6 ]"
            ,"OemOpenBrackets [","Divide /","Multiply *"
        };

        //找到对应的成对的按键
        void FindKeyPair()
        {
            // Edits the selected step and also the nearest step with the same old key and opposite
            // flag: it searches back from a release, or forward from a press. Updating both keeps
            // the pair valid for SaveCurMacro. The partner is found by the key before the edit, so
            // the selected step is rewritten last. If the selected id is not found, the state
            // stays empty and the forward search starts at index 0.
            MacroInfo macroInfo3 = new MacroInfo();
            // 当前修改的按键索引
            int videoIndex = -1;
            // 当前修改按键的状态
            String state = "";
            LogHelper.logInfo(buttonStatus.selInfo.key);
            for (int i = 0; i < macroInfos.Count; i++)
            {
                MacroInfo macroInfo = this.macroInfos[i];
                if (macroInfo.id == buttonStatus.selInfo.id)
                {
                    videoIndex = i;
                    state = macroInfo.flag;
                    break;
                }
            }
            //快进行前查找
            if (state == "↑")
            {
                for (int i = videoIndex - 1; i >= 0; i--)
                {
                    macroInfo3 = macroInfos[i];
                    if (macroInfo3.key == buttonStatus.selInfo.key && macroInfo3.flag != state)
                    {
                        macroInfos[i].key = text_button.Text;
                        // 对应的是否是按键
                        if (cb_button.Visibility == Visibility.Visible)
                        {

                            // For a mouse button, the press gets the full code and the release
                            // gets the "xx0000" form.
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
                for (int i = videoIndex + 1; i < macroInfos.Count; i++)
                {
                    macroInfo3 = macroInfos[i];
                    if (macroInfo3.key == buttonStatus.selInfo.key && macroInfo3.flag != state)
                    {
                        macroInfos[i].key = text_button.Text;
                        if (cb_button.Visibility == Visibility.Visible)
                        {
                            macroInfos[i].key_message = dictMouseButtonValue[text_button.Text].Substring(0, 2) + "0000";
                        }
                        else
                        {
                            // 对应的是否是按键
                            macroInfos[i].key_message = newKeyMessage;
                        }
                        break;
                    }
                }
            }
            // 设置当前修改的按键
            buttonStatus.selInfo.key = text_button.Text.Split(' ')[0];
            // The same press/release split of mouse codes applies to the selected step, chosen by
            // its own flag.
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
        //按键的值
        string newKeyMessage = "";

        /// <summary>
        /// The three timing radios (Tag "0" recorded, "1" locked, "2" zero) are made mutually
        /// exclusive by hand, and each one rewrites every working step's interval.
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            switch (radioButton.Tag)
            {
                case "0":
                    radio_lock.IsChecked = false;
                    radio_zero.IsChecked = false;
                    foreach (var item in macroInfos)
                    {
                        item.interval = item.interval_orginal;
                    }
                    break;
                case "1":
                    radio_normal.IsChecked = false;
                    radio_zero.IsChecked = false;
                    if (text_lock.Text.Length == 0)
                    {
                        // An empty lock value defaults to 50 ms.
                        text_lock.Text = "50";
                    }
                    foreach (var item in macroInfos)
                    {
                        item.interval = text_lock.Text + "ms";
                    }
                    break;
                case "2":
                    radio_normal.IsChecked = false;
                    radio_lock.IsChecked = false;
                    foreach (var item in macroInfos)
                    {
                        item.interval = "0ms";
                    }
                    break;
                default:
                    break;
            }
            // Marks the status only when there are steps, so an empty macro never shows a change.
            if (macroInfos.Count != 0)
                MarkStatus(radioButton.Tag.ToString());
        }
        /// <summary>
        /// Timing mode chosen in the UI ("0", "1" or "2"); SaveCurMacro stores it as
        /// selMacro.status.
        /// </summary>
        string curStatus = "";
        /// <summary>
        /// Sets buttonStatus.enable6 only when the chosen mode differs from the macro's saved
        /// status. Picking the saved mode again turns it off.
        /// </summary>
        void MarkStatus(string tag)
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
        /// Strips spaces, then applies the value to every step live while the locked mode is
        /// active.
        /// </summary>
        private void text_lock_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Setting Text raises this handler again. The second pass finds no spaces and sets the
            // same text, so the recursion stops.
            textBox.Text = textBox.Text.Replace(" ", "");
            if (macroInfos == null)
                return;
            if (radio_lock.IsChecked.Value)
            {
                foreach (var item in macroInfos)
                {
                    item.interval = textBox.Text + "ms";
                }
                if (macroInfos.Count != 0)
                {
                    buttonStatus.enable6 = true;
                }
            }
        }
        /// <summary>
        /// Returns the culture name of the current input language, for example "zh-CN", by reading
        /// it through Windows Forms' InputLanguage.
        /// </summary>
        private static string GetCultureType()
        {
            var culture = System.Windows.Forms.InputLanguage.CurrentInputLanguage.Culture;
            return culture.Name;
        }
    }
}
