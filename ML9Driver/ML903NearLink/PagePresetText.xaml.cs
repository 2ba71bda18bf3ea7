/*
 * Code-behind for a WPF page that manages a list of named preset texts stored in
 * JsonData.mousePresetText: create, rename, edit, delete, import and export. Button_Click
 * dispatches on each button's Tag string to private helpers, which change the shared list, persist
 * it with JsonData.Save_MousePresetText and then call InitUI to reset which controls are enabled.
 * The selPresetText field holds the current preset. list_box_SelectionChanged sets or clears it,
 * and most helpers read it. When a preset is saved or renamed, CheckMouseButton copies its title
 * and text into every mouse button config that refers to its id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBoxDemo.Components;
using Microsoft.Win32;
using ML903NearLink.Common;
using ML9Driver;

namespace ML903NearLink {
    /// <summary>
    /// PagePresetText.xaml 的交互逻辑
    /// </summary>
    public partial class PagePresetText {
        /// <summary>
        /// Backing field for the lazily created shared page returned by instance. The first read of
        /// instance creates it, and later reads return the same object.
        /// </summary>
        private static PagePresetText _instance;

        /// <summary>
        /// Currently selected preset, or null when nothing is selected. It is the same object as
        /// the list entry, so editing its fields changes the stored list directly.
        /// </summary>
        PresetText selPresetText;
        public static PagePresetText instance {
            get {
                if (_instance == null) {
                    _instance = new PagePresetText();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Called with true after a successful save in SaveCurPesetText. It is null-checked, so it
        /// may be left unset.
        /// </summary>
        public Action<Boolean> tip_action;

        public PagePresetText() {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e) {
            // Subscribes to the "ENABLE" notification so that outside code can enable or disable
            // the whole page with a bool.
            CZNotification.Add("ENABLE", obj => { this.IsEnabled = obj; });
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // On show, the list is bound again to the stored presets and the controls are
            // refreshed. On hide, the selection and the rename panel are reset, so a half-finished
            // new or rename does not remain when the page is shown again.
            if ((bool)e.NewValue == true) {
                list_box.DataContext = JsonData.mousePresetText;
                InitUI();
            } else {
                selPresetText = null;
                list_box.SelectedIndex = -1;
                Grid_Rename.Visibility = Visibility.Hidden;
            }
        }


        private void Button_Click(object sender, RoutedEventArgs e) {
            Button b = (Button)sender;
            // Takes focus from the current control before the action runs.
            this.Focus();
            switch (b.Tag.ToString()) {
                case "5": //清空
                    txt_content.Text = "";
                    break;
                case "6": //保存
                    SaveCurPesetText();
                    break;
                case "10": //新建
                    Grid_Rename.Visibility = Visibility.Visible;
                    // Tag "0" marks the rename panel as creating a new preset. SavePresetTextName
                    // reads this Tag to pick its branch.
                    Grid_Rename.Tag = "0";
                    CreatePresetText();
                    Txt_NewName.Focus();
                    break;
                case "11": //重命名
                    Grid_Rename.Visibility = Visibility.Visible;
                    // Tag "1" marks the panel as renaming selPresetText. Only the rename button is
                    // disabled when nothing is selected, so this relies on a selection existing.
                    Grid_Rename.Tag = "1";
                    RenamePresetText();
                    break;
                case "12": //删除
                    if (selPresetText != null) {
                        DeleteSelectPresetText();
                    }

                    break;
                case "13": //导入
                    ReadOtherConfig();
                    // The list is saved after the import attempt even when the dialog was
                    // cancelled or the file was rejected.
                    JsonData.Save_MousePresetText();
                    break;

                case "14": //导出
                    SavePresetTextFile();
                    break;
                case "20": //重命名
                    SavePresetTextName();
                    // The list is re-enabled here because CreatePresetText and RenamePresetText
                    // disabled it while the name panel was open.
                    list_box.IsEnabled = true;
                    break;
                case "21": //取消
                    InitUI();
                    list_box.IsEnabled = true;
                    Grid_Rename.Visibility = Visibility.Hidden;
                    break;
            }
        }



        #region 首页事件

        /// <summary>
        /// Confirms the name panel. A name that is empty or only spaces is rejected, and so is a
        /// title already used by another preset. Otherwise it adds a new empty preset or renames
        /// the selected one, depending on Grid_Rename.Tag, and then saves.
        /// </summary>
        void SavePresetTextName() {
            if (this.Txt_NewName.Text.Replace(" ", "").Equals("")) {
                MessageBoxHelper.Info(
                    string.Format((string)(Application.Current.Resources["preset_text_enter_name_tips"]),
                        Txt_NewName.Text), Universal.LanguageString("tips"), callback => { },
                    MessageBoxWindow.ButtonType.OK);
                return;
            }

            // Titles are compared exactly and case-sensitively, so "Note" and "note" can both
            // exist.
            PresetText o = JsonData.mousePresetText.FirstOrDefault(ma => ma.title.Equals(Txt_NewName.Text));
            if (o != null) {
                MessageBoxHelper.Info(
                    string.Format((string)(Application.Current.Resources["preset_text_enter_name_tips2"]),
                        Txt_NewName.Text), Universal.LanguageString("tips"), callback => { },
                    MessageBoxWindow.ButtonType.OK);
                // On a duplicate name the panel stays open: InitUI re-enables the list but does
                // not hide Grid_Rename.
                InitUI();
                return;
            }

            string tag = Grid_Rename.Tag.ToString();
            switch (tag) {
                case "0":
                    PresetText newPresetText = new PresetText();
                    // The id comes from the current clock ticks. The mouse button configs use this
                    // id, not the title, to refer to a preset.
                    newPresetText.id = DateTime.Now.Ticks.ToString();
                    newPresetText.title = Txt_NewName.Text;
                    newPresetText.content = "";
                    JsonData.mousePresetText.Add(newPresetText);
                    // Selecting the new last item raises list_box_SelectionChanged, which makes it
                    // the current preset.
                    list_box.SelectedIndex = JsonData.mousePresetText.Count - 1;
                    break;
                case "1":
                    selPresetText.title = Txt_NewName.Text.Trim();
                    break;
            }

            JsonData.Save_MousePresetText();
            // Called after the switch so that buttons using a renamed preset pick up its new
            // title. It reads selPresetText, so that field must already be set for both branches.
            CheckMouseButton();
            Grid_Rename.Visibility = Visibility.Hidden;
            InitUI();
        }

        /// <summary>
        /// Opens the name panel with an empty name and locks the list and details panel until
        /// confirm or cancel.
        /// </summary>
        void CreatePresetText() {
            Stack_PresetTextList.IsEnabled = false;
            Grid_PresetDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            Txt_NewName.Text = "";
            list_box.IsEnabled = false;
        }

        /// <summary>
        /// Opens the name panel filled with the current title. It needs selPresetText to be
        /// non-null.
        /// </summary>
        void RenamePresetText() {
            Stack_PresetTextList.IsEnabled = false;
            Grid_PresetDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            Txt_NewName.Text = selPresetText.title;
            list_box.IsEnabled = false;
        }

        void DeleteSelectPresetText() {
            // Asks for confirmation with the preset title inserted into the localized message.
            // Only the OK result removes anything.
            MessageBoxHelper.Ask(
                string.Format((string)(Application.Current.Resources["preset_text_delete_tips"]),
                    selPresetText.title), Universal.LanguageString("tips"), callback => {
                    if (callback == MessageBoxResult.OK) {
                        foreach (var mouseMacroConfig in JsonData.mousePresetText) {
                            if (mouseMacroConfig.id == selPresetText.id) {
                                // Removing inside foreach is followed straight away by break, so
                                // the enumeration never continues over the changed list.
                                JsonData.mousePresetText.Remove(mouseMacroConfig);

                                list_box.SelectedIndex = -1;
                                // Called with null arguments so that it takes its else branch. The
                                // preset's id is no longer in the list, so the selection and the
                                // text box are cleared.
                                list_box_SelectionChanged(null, null);

                                break;
                            }
                        }

                        JsonData.Save_MousePresetText();
                        InitUI();
                    }
                }, MessageBoxWindow.ButtonType.OKCancel);
        }

        /// <summary>
        /// Exports the selected preset as a text file of the form title, then the '↖' separator,
        /// then the content. ReadOtherConfig reads this same layout back. A preset with empty
        /// content is refused with a message.
        /// </summary>
        void SavePresetTextFile() {
            if (selPresetText != null) {
                if (selPresetText.content == "") {
                    MessageBoxHelper.Info(Universal.LanguageString("tips_preset_text_export_tips"),
                        Universal.LanguageString("tips"), callback => { }, MessageBoxWindow.ButtonType.OK);
                    return;
                }

                var ofd = new SaveFileDialog();
                ofd.Title = Universal.LanguageString("macro_save_other"); // 选择
                ofd.DefaultExt = "preset";
                ofd.Filter = "txt files (*.txt)|*.txt";
                if (ofd.ShowDialog() == true) {
                    // With a single string argument, Join returns the content itself, so the file
                    // holds exactly one separator between title and content.
                    string txt = string.Join("↖", selPresetText.content);
                    txt = selPresetText.title + "↖" + txt;
                    File.WriteAllText(ofd.FileName, txt);
                }
            }
        }



        /// <summary>
        /// Imports one file. The part before the first '↖' becomes the title, and the part after
        /// it, up to any next '↖', becomes the content. Files with no '↖' show a hint message.
        /// </summary>
        void ReadOtherConfig() {
            var ofd = new OpenFileDialog();
            ofd.Multiselect = true;
            ofd.Title = Universal.LanguageString("macro_select_file");
            ofd.Filter = "txt files (*.txt)|*.txt";
            if (ofd.ShowDialog() == true) {
                string txt = File.ReadAllText(ofd.FileName);
                // Checking for '↖' first guarantees that Split returns at least two parts, so
                // txts[1] below exists.
                if (!string.IsNullOrEmpty(txt) && txt.Contains("↖")) {
                    var txts = txt.Split('↖');
                    if (txts.Length > 0) {
                        string name = txts[0];

                        PresetText o = JsonData.mousePresetText.FirstOrDefault(ma => ma.title.Equals(name));
                        if (o != null) {
                            // Finds a free title by adding a counter. For example, if "Hello" and
                            // "Hello(1)" both exist, the import is named "Hello(2)". If every
                            // counter up to 9999 is taken, the name stays unchanged.
                            for (int i = 1; i < 10000; i++) {
                                o = JsonData.mousePresetText.FirstOrDefault(ma =>
                                    ma.title.Equals(string.Format("{0}({1})", name, i)));
                                if (o == null) {
                                    name = string.Format("{0}({1})", name, i);
                                    break;
                                }
                            }
                        }

                        PresetText newPresetText = new PresetText();
                        newPresetText.id = DateTime.Now.Ticks.ToString();
                        newPresetText.title = name;
                        newPresetText.content = txts[1];
                        JsonData.mousePresetText.Add(newPresetText);
                        list_box.SelectedIndex = JsonData.mousePresetText.Count - 1;
                    }
                } else {
                    MessageBoxHelper.Info(Universal.LanguageString("preset_text_tips"),
                        Universal.LanguageString("tips"), callback => { }, MessageBoxWindow.ButtonType.OK);
                }
            }
        }

        /// <summary>
        /// Copies the text box into the selected preset and writes it back to the list by id. It
        /// adds the preset if its id is missing, then updates the linked buttons and saves.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        void SaveCurPesetText() {
            try {
                if (selPresetText == null) {
                    return;
                }

                selPresetText.content = this.txt_content.Text;

                bool isExist = false;
                for (var i = 0; i < JsonData.mousePresetText.Count; i++) {
                    var mouseMacroConfig = JsonData.mousePresetText[i];
                    if (mouseMacroConfig.id == selPresetText.id) {
                        // selPresetText is usually this same list entry, so this assignment mainly
                        // covers the case where the ids match but the objects differ.
                        JsonData.mousePresetText[i] = selPresetText;
                        isExist = true;
                        break;
                    }
                }

                if (isExist == false) {
                    JsonData.mousePresetText.Add(selPresetText);
                }

                tip_action?.Invoke(true);

                CheckMouseButton();
                JsonData.Save_MousePresetText();
                InitUI();
            } catch (Exception e) {
                LogHelper.logInfo(e.Message);
            }
        }

        /// <summary>
        /// Re-enables the list and details panel after an edit mode and reselects the current
        /// preset. The action buttons and the text box are disabled when the list is empty or
        /// nothing is selected. It never re-enables those buttons; list_box_SelectionChanged and
        /// txt_content_TextChanged do that.
        /// </summary>
        void InitUI() {
            this.Stack_PresetTextList.IsEnabled = true;
            list_box.IsEnabled = true;
            if (list_box.Items.Count == 0) {
                selPresetText = null;
            }

            if (selPresetText != null) {
                list_box.SelectedItem = selPresetText;
                this.txt_content.IsEnabled = true;
            }

            this.Grid_PresetDetails.IsEnabled = true;

            if (list_box.Items.Count == 0 || selPresetText == null) {
                this.btn_rename.IsEnabled = false;
                this.btn_delete.IsEnabled = false;
                this.btn_export.IsEnabled = false;
                this.btn_save.IsEnabled = false;
                this.btn_clear.IsEnabled = false;
                this.txt_content.IsEnabled = false;
            }
        }

        /// <summary>
        /// Pushes the selected preset's title and content into each of the eight button slots whose
        /// preset_id matches its id. Slots linked to other presets are left alone.
        /// </summary>
        void CheckMouseButton() {
            if (Config.Configs.Param.left.preset_id == selPresetText.id) {
                Config.Configs.Param.left.title = selPresetText.title;
                Config.Configs.Param.left.preset_txt = selPresetText.content;
            }

            if (Config.Configs.Param.right.preset_id == selPresetText.id) {
                Config.Configs.Param.right.title = selPresetText.title;
                Config.Configs.Param.right.preset_txt = selPresetText.content;
            }

            if (Config.Configs.Param.wheel_click.preset_id == selPresetText.id) {
                Config.Configs.Param.wheel_click.title = selPresetText.title;
                Config.Configs.Param.wheel_click.preset_txt = selPresetText.content;
            }

            if (Config.Configs.Param.wheel_down.preset_id == selPresetText.id) {
                Config.Configs.Param.wheel_down.title = selPresetText.title;
                Config.Configs.Param.wheel_down.preset_txt = selPresetText.content;
            }

            if (Config.Configs.Param.wheel_up.preset_id == selPresetText.id) {
                Config.Configs.Param.wheel_up.title = selPresetText.title;
                Config.Configs.Param.wheel_up.preset_txt = selPresetText.content;
            }

            if (Config.Configs.Param.key_4.preset_id == selPresetText.id) {
                Config.Configs.Param.key_4.title = selPresetText.title;
                Config.Configs.Param.key_4.preset_txt = selPresetText.content;
            }

            if (Config.Configs.Param.key_5.preset_id == selPresetText.id) {
                Config.Configs.Param.key_5.title = selPresetText.title;
                Config.Configs.Param.key_5.preset_txt = selPresetText.content;
            }

            if (Config.Configs.Param.dpi_key.preset_id == selPresetText.id) {
                Config.Configs.Param.dpi_key.title = selPresetText.title;
                Config.Configs.Param.dpi_key.preset_txt = selPresetText.content;
            }
        }

        #endregion

        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // A real selection makes the added item current and loads its content. An empty or
            // null event only clears the current preset when its id is no longer in the stored
            // list.
            if(e != null && e.AddedItems.Count > 0) {
                btn_rename.IsEnabled = true;
                btn_delete.IsEnabled = true;
                btn_export.IsEnabled = true;
                txt_content.IsEnabled = true;
                selPresetText = new PresetText();
                selPresetText = (PresetText)e.AddedItems[0];
                // Setting Text raises txt_content_TextChanged, which enables Save. That is why
                // btn_save and btn_clear are set again after this line.
                txt_content.Text = selPresetText.content;
                btn_save.IsEnabled = false;

                this.btn_clear.IsEnabled = false;
                if (txt_content.Text.Length > 0) {
                    this.btn_clear.IsEnabled = true;
                }
            }else{
                PresetText macro;
                if (selPresetText != null) {
                    macro = JsonData.mousePresetText.FirstOrDefault(m => m.id.Equals(selPresetText.id));
                }else{
                    macro = null;
                }
                if (macro == null) {
                    selPresetText = null;
                    txt_content.Text = "" ;
                }
            }
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e) {
           
        }

        private void Page_PreviewKeyUp(object sender, KeyEventArgs e) {
           
        }

        /// <summary>
        /// Any edit, including loading text on a selection change, enables Save. Clear is enabled
        /// only while there is text.
        /// </summary>
        private void txt_content_TextChanged(object sender, TextChangedEventArgs e) {
            btn_save.IsEnabled = true;

            if (txt_content.Text.Length == 0) {
                this.btn_clear.IsEnabled = false;
            }else{this.btn_clear.IsEnabled = true;}

        }
    }
}
