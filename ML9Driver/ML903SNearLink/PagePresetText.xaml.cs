/*
 * Lets the user create, rename, delete, edit, import and export named preset texts kept in
 * JsonData.mousePresetText, shown in list_box. Button clicks are routed by their Tag through
 * Button_Click to the handlers, and selPresetText holds the entry currently being edited. After a
 * change, the handlers write back to the shared list, persist it with
 * JsonData.Save_MousePresetText, and refresh the controls with InitUI. Name and content changes
 * are also copied into any mouse button binding in Config.Configs.Param whose preset_id matches
 * the entry. The create and rename actions first open Grid_Rename, and a second click (tag 20 or
 * 21) confirms or cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ML903SNearLink.Common;
using Microsoft.Win32;
using ML9Driver;
using MessageBoxDemo.Components;

namespace ML903SNearLink
{
    /// <summary>
    /// PagePresetText.xaml 的交互逻辑
    /// </summary>
    public partial class PagePresetText : Page
    {
        #region 变量
        /// <summary>
        /// Backing field for the lazily created page returned by instance.
        /// </summary>
        private static PagePresetText _instance;
        /// <summary>
        /// The preset entry being edited. It is set from list_box_SelectionChanged and cleared when
        /// the page hides or the entry is deleted. Most handlers read it, and CheckMouseButton
        /// expects it to be non-null.
        /// </summary>
        private PresetText selPresetText;
        #endregion

        #region 属性
        public static PagePresetText instance
        {
            get
            {
                // The page is built on the first read of instance, and later reads return that
                // same object.
                if (_instance == null)
                {
                    _instance = new PagePresetText();
                }
                return _instance;
            }
        }
        #endregion

        public PagePresetText()
        {
            InitializeComponent();
        }

        #region 页面事件
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers a handler for the "ENABLE" notification, which lets other code enable or
            // disable the whole page. The payload must be a bool, or the cast throws.
            CZNotification.Add("ENABLE", (obj) =>
            {
                this.IsEnabled = (bool)obj;
            });
        }
        
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool visable = (bool)e.NewValue;
            // Showing the page rebinds the list to the current preset collection and refreshes the
            // buttons. Hiding it drops the selection and closes the name panel, so the next visit
            // starts with nothing selected.
            if (visable)
            {
                list_box.DataContext = JsonData.mousePresetText;
                InitUI();
            }
            else
            {
                selPresetText = null;
                // Setting the index to -1 raises SelectionChanged with no added items. With
                // selPresetText already null, that handler empties txt_content.
                list_box.SelectedIndex = -1;
                Grid_Rename.Visibility = Visibility.Collapsed;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            this.Focus();
            // Tags map to actions: 5 clears the editor, 6 saves content, 10 and 11 open the name
            // panel for create or rename, 12 deletes, 13 imports, 14 exports, 20 confirms the
            // name, and 21 cancels it. Grid_Rename.Tag records "0" for create or "1" for rename,
            // and SavePresetTextName reads it later.
            switch (btn.Tag.ToString())
            {
                case "5":
                    txt_content.Text = "";
                    break;
                case "6":
                    SaveCurPesetText();
                    break;
                case "10":
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "0";
                    CreatePresetText();
                    Txt_NewName.Focus();
                    break;
                case "11":
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "1";
                    RenamePresetText();
                    break;
                case "12":
                    if (selPresetText != null)
                    {
                        DeleteSelectPresetText();
                    }
                    break;
                case "13"://导入
                    ReadOtherConfig();
                    // Persists after import whether or not a file was actually read.
                    JsonData.Save_MousePresetText();
                    break;
                case "14":
                    SavePresetTextFile();
                    break;
                case "20":
                    SavePresetTextName();
                    list_box.IsEnabled = true;
                    break;
                case "21":
                    // Cancel discards the name panel and restores the enabled states that
                    // CreatePresetText or RenamePresetText turned off.
                    InitUI();
                    list_box.IsEnabled = true;
                    Grid_Rename.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        #endregion

        #region 预设文本

        private void SavePresetTextName()
        {
            // A name made only of spaces counts as empty. Removing the spaces, "  " becomes "", so
            // the prompt is shown and nothing changes.
            if (Txt_NewName.Text.Replace(" ", "").Equals(""))
            {
                MessageBoxHelper.Info(string.Format(Application.Current.Resources["preset_text_enter_name_tips"].ToString(), Txt_NewName.Text), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            // Titles must be unique. The comparison uses the untrimmed text, while the rename
            // branch below stores the trimmed text.
            PresetText item = JsonData.mousePresetText.FirstOrDefault(ma => ma.title.Equals(Txt_NewName.Text));
            if (item != null)
            {
                MessageBoxHelper.Info(string.Format(Application.Current.Resources["preset_text_enter_name_tips2"].ToString(), Txt_NewName.Text), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                InitUI();
                return;
            }
            switch (Grid_Rename.Tag.ToString())
            {
                case "0":
                    // The id comes from the current tick count, so entries made at different
                    // moments get distinct ids. Selecting the last index picks the new entry,
                    // which was just appended.
                    PresetText mtext = new PresetText()
                    {
                        id = DateTime.Now.Ticks.ToString(),
                        title = Txt_NewName.Text,
                        content = ""
                    };
                    JsonData.mousePresetText.Add(mtext);
                    list_box.SelectedIndex = JsonData.mousePresetText.Count - 1;
                    break;
                case "1":
                    selPresetText.title = Txt_NewName.Text.Trim();
                    break;
            }
            JsonData.Save_MousePresetText();
            // Pushes the new title into every button binding that uses this preset, so the mouse
            // assignment shows the renamed text.
            CheckMouseButton();
            Grid_Rename.Visibility = Visibility.Collapsed;
            InitUI();
        }

        private void CreatePresetText()
        {
            // Locks the list and the detail area while a name is being typed. InitUI or the cancel
            // path unlocks them again.
            Stack_PresetTextList.IsEnabled = false;
            Grid_PresetDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            Txt_NewName.Text = "";
            list_box.IsEnabled = false;
        }

        private void RenamePresetText()
        {
            Stack_PresetTextList.IsEnabled = false;
            Grid_PresetDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            // Starts the name box with the current title. The caller guarantees selPresetText here
            // only if a selection exists.
            Txt_NewName.Text = selPresetText.title;
            list_box.IsEnabled = false;
        }

        private void DeleteSelectPresetText()
        {
            // Removal happens only after the user confirms, inside the dialog callback.
            MessageBoxHelper.Ask(string.Format(Application.Current.Resources["preset_text_delete_tips"].ToString(), selPresetText.title), Universal.LanguageString("tips"), (callback) =>
            {
                if (callback == MessageBoxResult.OK)
                {
                    foreach (PresetText item in JsonData.mousePresetText)
                    {
                        if (item.id == selPresetText.id)
                        {
                            // The loop breaks right after Remove, so the modified collection is
                            // never enumerated further.
                            JsonData.mousePresetText.Remove(item);
                            list_box.SelectedIndex = -1;
                            // Called with null arguments to take the "nothing added" branch.
                            // Because the removed entry's id is no longer in the list, that branch
                            // clears selPresetText and empties the editor.
                            list_box_SelectionChanged(null, null);
                            break;
                        }
                    }
                    JsonData.Save_MousePresetText();
                    InitUI();
                }

            }, MessageBoxWindow.ButtonType.OKCancel);
        }

        //导出文本
        private void SavePresetTextFile()
        {
            if (selPresetText != null)
            {
                // Exporting an empty content is refused with a message instead of writing a file
                // with only a title.
                if (selPresetText.content == "")
                {
                    MessageBoxHelper.Info(Universal.LanguageString("tips_preset_text_export_tips"), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                    return;
                }
                SaveFileDialog saveFile = new SaveFileDialog();
                saveFile.Title = Universal.LanguageString("macro_save_other");
                saveFile.DefaultExt = "preset";
                saveFile.Filter = "txt files (*.txt)|*.txt";
                if (saveFile.ShowDialog() == true)
                {
                    // Join over a one-element array returns the content unchanged. The file ends
                    // up as title, then '↖', then content; for example "Greeting↖Hello" for title
                    // Greeting and content Hello.
                    string content = string.Join("↖", new string[] { selPresetText.content });
                    content = selPresetText.title + "↖" + content;
                    System.IO.File.WriteAllText(saveFile.FileName, content);
                }
            }
        }

        //导入文本
        private void ReadOtherConfig()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Title = Universal.LanguageString("macro_select_file");
            dialog.Filter = "txt files (*.txt)|*.txt";
            if (dialog.ShowDialog() == true)
            {
                // Reads the file chosen in the dialog and expects the export format of title,
                // separator and content.
                string contenttxt = System.IO.File.ReadAllText(dialog.FileName);
                if (!string.IsNullOrEmpty(contenttxt) && contenttxt.Contains("↖"))
                {
                    // The separator check above guarantees at least two parts, so sArray[1]
                    // exists. Only the text between the first and second separator becomes the
                    // content; for "A↖b↖c" the content is "b".
                    string[] sArray = contenttxt.Split('↖');
                    if (sArray.Length >= 1)
                    {
                        string title = sArray[0];
                        PresetText has_item = JsonData.mousePresetText.FirstOrDefault(ma => ma.title.Equals(title));
                        if (has_item != null)
                        {
                            // Resolves a clashing title by appending the first free counter. If
                            // "Note" and "Note(1)" exist, the import becomes "Note(2)". If every
                            // candidate up to (9999) is taken, the loop ends and the original
                            // title is kept.
                            for (int i = 1; i < 10000; i++)
                            {
                                has_item = JsonData.mousePresetText.FirstOrDefault(ma => ma.title.Equals($"{title}({i})"));
                                if (has_item == null)
                                {
                                    title = $"{title}({i})";
                                    break;
                                }
                            }
                        }
                        PresetText mtext = new PresetText()
                        {
                            id = DateTime.Now.Ticks.ToString(),
                            title = title,
                            content = sArray[1]
                        };
                        JsonData.mousePresetText.Add(mtext);
                        list_box.SelectedIndex = JsonData.mousePresetText.Count - 1;
                    }

                }
                else
                {

                    MessageBoxHelper.Info(Universal.LanguageString("preset_text_tips"), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                }

            }
        }

        //保存当前预设文本
        private void SaveCurPesetText()
        {
            try
            {
                if (selPresetText == null)
                    return;
                // Copies the editor text into the selected entry, then makes sure the shared list
                // holds that entry by id. It replaces the matching slot or appends the entry when
                // no id matches.
                selPresetText.content = txt_content.Text;
                bool has_item = false;
                for (int i = 0; i < JsonData.mousePresetText.Count; i++)
                {
                    PresetText mtext = JsonData.mousePresetText[i];
                    if (mtext.id == selPresetText.id)
                    {
                        JsonData.mousePresetText[i] = selPresetText;
                        has_item = true;
                        break;
                    }
                }
                if (!has_item)
                {
                    JsonData.mousePresetText.Add(selPresetText);
                }
                // Signals success to whoever set tip_action. This runs before the button bindings
                // and the file are updated.
                tip_action?.Invoke(true);
                CheckMouseButton();
                JsonData.Save_MousePresetText();
                InitUI();

            }
            catch (Exception ex)
            {
                // Any exception during saving is only logged by its message, and the UI is left as
                // it was.
                LogHelper.logInfo(ex.Message);
            }
        }
        /// <summary>
        /// Optional callback raised with true after SaveCurPesetText stores content. Null is
        /// allowed because the call uses the null-conditional operator.
        /// </summary>
        public Action<bool> tip_action;

        //设置UI
        private void InitUI()
        {
            // Re-enables the list and details, reselects the remembered entry, and then disables
            // the entry-specific buttons when the list is empty or nothing is selected. Save and
            // clear are never enabled here; SelectionChanged and TextChanged control them.
            Stack_PresetTextList.IsEnabled = true;
            list_box.IsEnabled = true;
            if (list_box.Items.Count == 0)
            {
                selPresetText = null;
            }

            if (selPresetText != null)
            {
                list_box.SelectedItem = selPresetText;
                txt_content.IsEnabled = true;
            }
            Grid_PresetDetails.IsEnabled = true;
            if (list_box.Items.Count == 0 || selPresetText == null)
            {
                btn_rename.IsEnabled = false;
                btn_delete.IsEnabled = false;
                btn_export.IsEnabled = false;
                btn_save.IsEnabled = false;
                btn_clear.IsEnabled = false;
                txt_content.IsEnabled = false;
            }
        }

        //检查鼠标按键
        private void CheckMouseButton()
        {
            // Each of the eight bindings below (left, right, wheel_click, wheel_down, wheel_up,
            // key_4, key_5, dpi_key) gets the entry's title and content when its preset_id equals
            // the selected id. This method does not persist Config itself.
            if (Config.Configs.Param.left.preset_id == selPresetText.id)
            {
                Config.Configs.Param.left.title = selPresetText.title;
                Config.Configs.Param.left.preset_txt = selPresetText.content;
            }
            if (Config.Configs.Param.right.preset_id == selPresetText.id)
            {
                Config.Configs.Param.right.title = selPresetText.title;
                Config.Configs.Param.right.preset_txt = selPresetText.content;
            }
            if (Config.Configs.Param.wheel_click.preset_id == selPresetText.id)
            {
                Config.Configs.Param.wheel_click.title = selPresetText.title;
                Config.Configs.Param.wheel_click.preset_txt = selPresetText.content;
            }
            if (Config.Configs.Param.wheel_down.preset_id == selPresetText.id)
            {
                Config.Configs.Param.wheel_down.title = selPresetText.title;
                Config.Configs.Param.wheel_down.preset_txt = selPresetText.content;
            }
            if (Config.Configs.Param.wheel_up.preset_id == selPresetText.id)
            {
                Config.Configs.Param.wheel_up.title = selPresetText.title;
                Config.Configs.Param.wheel_up.preset_txt = selPresetText.content;
            }
            if (Config.Configs.Param.key_4.preset_id == selPresetText.id)
            {
                Config.Configs.Param.key_4.title = selPresetText.title;
                Config.Configs.Param.key_4.preset_txt = selPresetText.content;
            }
            if (Config.Configs.Param.key_5.preset_id == selPresetText.id)
            {
                Config.Configs.Param.key_5.title = selPresetText.title;
                Config.Configs.Param.key_5.preset_txt = selPresetText.content;
            }
            if (Config.Configs.Param.dpi_key.preset_id == selPresetText.id)
            {
                Config.Configs.Param.dpi_key.title = selPresetText.title;
                Config.Configs.Param.dpi_key.preset_txt = selPresetText.content;
            }
        }

        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A real selection loads that entry into the editor and enables the entry actions.
            if (e != null && e.AddedItems.Count > 0)
            {
                btn_rename.IsEnabled = true;
                btn_delete.IsEnabled = true;
                btn_export.IsEnabled = true;
                txt_content.IsEnabled = true;
                selPresetText = new PresetText();
                selPresetText = (PresetText)e.AddedItems[0];
                txt_content.Text = selPresetText.content;
                // Assigning txt_content.Text above raises TextChanged, which enables btn_save.
                // Disabling save afterwards makes a freshly loaded entry start in the unchanged
                // state.
                btn_save.IsEnabled = false;
                btn_clear.IsEnabled = false;
                if (txt_content.Text.Length > 0)
                {
                    btn_clear.IsEnabled = true;
                }
            }
            else
            {
                if (selPresetText != null)
                {
                    // With no new selection, the editor is cleared only when the remembered entry
                    // has left the list, as after a delete. Otherwise it is kept, so it can be
                    // reselected by InitUI.
                    if (JsonData.mousePresetText.FirstOrDefault(m => m.id.Equals(selPresetText.id)) == null)
                    {
                        selPresetText = null;
                        txt_content.Text = "";
                    }
                }
                else
                {
                    selPresetText = null;
                    txt_content.Text = "";
                }
            }
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void Page_PreviewKeyUp(object sender, KeyEventArgs e)
        {
        }

        private void txt_content_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any text change, typed or assigned, marks the entry as savable. Clear is offered
            // only while the editor holds text.
            btn_save.IsEnabled = true;
            if (txt_content.Text.Length == 0)
            {
                btn_clear.IsEnabled = false;
            }
            else
            {
                btn_clear.IsEnabled = true;
            }
        }
        #endregion
    }
}
