/*
 * Runs a WPF page for managing named preset texts held in JsonData.mousePresetText. The list box
 * shows that collection, selecting an entry loads its content into an editor, and tagged buttons
 * create, rename, delete, save, import or export entries. The field selPresetText is the current
 * entry: selection changes set it, and most actions read it. Changes are written with
 * JsonData.Save_MousePresetText, and CheckMouseButton copies the current entry's title and content
 * into each mouse binding that refers to its id. InitUI runs after most actions to re-enable the
 * list, and it disables the entry buttons when nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using IxmeNia.Common;
using ML9Driver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxmeNia
{
    /// <summary>
    /// PagePresetText.xaml 的交互逻辑
    /// </summary>
    public partial class PagePresetText : Page
    {
        /// <summary>
        /// Backing field for instance; the page is created on the first read of the property and
        /// then reused, so every caller shares one page.
        /// </summary>
        private static PagePresetText _instance;

        /// <summary>
        /// 单例实例
        /// </summary>
        public static PagePresetText instance 
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PagePresetText();
                }
    
                return _instance;
            }
        }
        /// <summary>
        /// The entry being edited, or null when nothing is selected. It is taken from the bound
        /// collection, so setting its title or content changes the stored entry itself.
        /// </summary>
        PresetText selPresetText = null;
        /// <summary>
        /// Optional callback; SaveCurPesetText invokes it with true after a save.
        /// </summary>
        public Action<bool> tip_action;
        public PagePresetText()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

            // Lets other code enable or disable the whole page by posting ENABLE. The payload is
            // cast directly, so it must be a bool.
            CZNotification.Add("ENABLE", delegate (object obj)
            {
                this.IsEnabled = (bool) obj;
            });
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Rebinding each time the page is shown picks up the current collection. Hiding drops
            // the selection and closes the rename panel, so the page reopens with nothing
            // selected.
            if ((bool)e.NewValue)
            {
                list_box.DataContext = JsonData.mousePresetText;
                InitUI();
            }
            else
            {
                selPresetText = null;
                list_box.SelectedIndex = -1;
                Grid_Rename.Visibility = Visibility.Hidden;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag picks the action: 5 clears the editor, 6 saves, 10 creates, 11
            // renames, 12 deletes, 13 imports, 14 exports, 20 confirms the name panel and 21
            // cancels it.
            var btn = (Button)sender;
            this.Focus();
            switch (btn.Tag.ToString())
            {
                case "5":
                    txt_content.Text = "";
                    break;
                case "6":
                    {
                        SaveCurPesetText();
                        break;
                    }
                case "10":
                    {
                        //新增
                        Grid_Rename.Visibility = Visibility.Visible;
                        // Grid_Rename.Tag records the mode (0 for new, 1 for rename), which
                        // SavePresetTextName reads when the name is confirmed.
                        Grid_Rename.Tag = "0";
                        CreatePresetText();
                    }
                    Txt_NewName.Focus();
                    break;
                case "11":
                    {
                        //重命名
                        Grid_Rename.Visibility = Visibility.Visible;
                        Grid_Rename.Tag = "1";
                        // RenamePresetText reads selPresetText.title, so this depends on InitUI
                        // having disabled btn_rename while nothing is selected.
                        RenamePresetText();
                    }
                    break;
                case "12":
                    if (selPresetText != null)
                    {
                        DeleteSelectPresetText();
                    }
                    break;
                case "13":
                    {
                        //导入
                        ReadOtherConfig();
                        // The collection is saved after the import dialog even when it was
                        // cancelled or the file was rejected.
                        JsonData.Save_MousePresetText();
                    }
                    break;
                case "14":
                    {
                        SavePresetTextFile();
                    }
                    break;
                case "20":
                    {
                        SavePresetTextName();
                        list_box.IsEnabled = true;
                    }
                    break;
                case "21":
                    // Cancel restores the enabled state without saving, and the typed name is
                    // discarded.
                    InitUI();
                    list_box.IsEnabled = true;
                    Grid_Rename.Visibility = Visibility.Hidden;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// 保存预设文本名称
        /// </summary>
        private void SavePresetTextName()
        {
            // Only spaces are stripped for this check, so a name made of nothing but spaces is
            // rejected.
            if (Txt_NewName.Text.Replace(" ", "").Equals(""))
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format(App.Current.Resources["preset_text_enter_name_tips"].ToString(), Txt_NewName.Text), Universal.LanguageString("tips"), callback: e =>
                {

                }, button: MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);

                return;
            }
            // The duplicate check is an exact, case-sensitive match on the text as typed. On a
            // clash the name panel stays open, and InitUI re-enables the list and details.
            var m = JsonData.mousePresetText.FirstOrDefault(ma => ma.title.Equals(Txt_NewName.Text));
            if (m != null)
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format(App.Current.Resources["preset_text_enter_name_tips2"].ToString(), Txt_NewName.Text), Universal.LanguageString("tips"), callback: e =>
                {

                }, button: MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                InitUI();
                return;
            }
            var tag = Grid_Rename.Tag.ToString();
            switch (tag)
            {
                case "0":
                    {
                        //新建
                        var mmode = new PresetText(); ;
                        // The id is the current tick count as a string; ids are later compared as
                        // strings.
                        mmode.id = DateTime.Now.Ticks.ToString();
                        mmode.title = Txt_NewName.Text;
                        mmode.content = "";
                        JsonData.mousePresetText.Add(mmode);
                        // Selecting the appended last item raises list_box_SelectionChanged, which
                        // makes it selPresetText; CheckMouseButton below reads that field. This
                        // relies on the bound list already showing the new item.
                        list_box.SelectedIndex = JsonData.mousePresetText.Count - 1;
                    }
                    break;
                case "1":
                    {
                        //重命名
                        selPresetText.title = Txt_NewName.Text.Trim();


                        break;
                    }
            }
            JsonData.Save_MousePresetText();
            // After a rename, mouse bindings that point at this id receive the new title.
            CheckMouseButton();
            Grid_Rename.Visibility = Visibility.Hidden;
            InitUI();



        }

        private void CreatePresetText()
        {
            // The list and details are disabled while the name panel is open, so the selection
            // cannot change mid-edit. InitUI enables them again.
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
            Txt_NewName.Text = selPresetText.title;
            list_box.IsEnabled = false;
        }

        private void DeleteSelectPresetText()
        {
            // Nothing is removed until the user confirms with OK.
            MessageBoxDemo.Components.MessageBoxHelper.Ask(string.Format(App.Current.Resources["preset_text_delete_tips"].ToString(), selPresetText.title), Universal.LanguageString("tips"), callback: e =>
            {
                if (e == MessageBoxResult.OK)
                {
                    foreach (PresetText m in JsonData.mousePresetText)
                    {
                        if (m.id == selPresetText.id)
                        {
                            // Removing from the collection inside foreach works only because the
                            // loop breaks right after, before the enumerator advances again.
                            JsonData.mousePresetText.Remove(m);
                            list_box.SelectedIndex = -1;
                            // Calling the handler with null takes its else branch. The removed id
                            // is no longer in the collection, so selPresetText and the editor are
                            // cleared.
                            this.list_box_SelectionChanged(null, null);
                            break;
                        }
                    }
                    JsonData.Save_MousePresetText();
                    InitUI();
                }
            }, button: MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OKCancel);

        }

        private void SavePresetTextFile()
        {
            if (selPresetText != null)
            {
                // An entry with empty content is not exported.
                if (selPresetText.content == "")
                {
                    MessageBoxDemo.Components.MessageBoxHelper.Info(Universal.LanguageString("tips_preset_text_export_tips"), Universal.LanguageString("tips"), callback: e =>
                    {
                    }, button: MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    return;
                }

                var dia = new Microsoft.Win32.SaveFileDialog
                {
                    Title = Universal.LanguageString("macro_save_other"),
                    DefaultExt = "preset",
                    Filter = "txt files (*.txt)|*.txt"
                };

                if (dia.ShowDialog() == true)
                {

                    // Joining a single element yields just the content, so the file holds the
                    // title, the marker and the content. For example, title Hi with content abc is
                    // written as Hi↖abc.
                    var DataInfo = string.Join("↖", new string[]
                       {
                                        selPresetText.content
                       });
                    DataInfo = selPresetText.title + "↖" + DataInfo;

                    File.WriteAllText(dia.FileName, DataInfo);
                }
            }
        }

        private void ReadOtherConfig()
        {
            var fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Multiselect = true;
            fileDialog.Title = Universal.LanguageString("macro_select_file");
            fileDialog.Filter = "txt files (*.txt)|*.txt";
            if (fileDialog.ShowDialog() == true)
            {
                // Multiselect is on, but only FileName, the first selected file, is read.
                var tmpstr = File.ReadAllText(fileDialog.FileName);
                if (!string.IsNullOrEmpty(tmpstr) && tmpstr.Contains("↖"))
                {
                    // The Contains check guarantees at least two parts, so dataArray[1] exists.
                    // Any text after a second marker in the file is dropped.
                    var dataArray = tmpstr.Split('↖');
                    if (dataArray.Length > 0)
                    {
                        var title = dataArray[0];
                        var m = JsonData.mousePresetText.FirstOrDefault(ma => ma.title.Equals(title));

                        if (m != null)
                        {
                            // Appends the first free numbered suffix: if Hi and Hi(1) already
                            // exist, the import becomes Hi(2). If every suffix up to 9999 is
                            // taken, the original title is kept.
                            for (int i = 1; i < 10000; i++)
                            {
                                m = JsonData.mousePresetText.FirstOrDefault(ma => ma.title.Equals(string.Format("{0}({1})", title, i)));
                                if (m == null)
                                {
                                    title = string.Format("{0}({1})", title, i);
                                    break;
                                }
                            }
                        }

                        //新建
                        var mmode = new PresetText(); ;
                        mmode.id = DateTime.Now.Ticks.ToString();
                        mmode.title = title;
                        mmode.content = dataArray[1];
                        JsonData.mousePresetText.Add(mmode);
                        // Selects the imported entry; the caller saves the collection afterwards.
                        list_box.SelectedIndex = JsonData.mousePresetText.Count - 1;
                    }
                }
                else
                {
                    MessageBoxDemo.Components.MessageBoxHelper.Info(Universal.LanguageString("preset_text_tips"), Universal.LanguageString("tips"), callback: e =>
                    {
                    }, button: MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                }
            }


        }

        private void SaveCurPesetText()
        {
            try
            {
                if (selPresetText == null)
                {
                    return;
                }
                // The editor text is copied to the entry before the id lookup, so both the replace
                // path and the append path store it.
                selPresetText.content = txt_content.Text;

                var flag = false;
                // Replaces the entry that has the same id, or appends it when no entry matches, so
                // an entry missing from the collection is added back.
                for (int i = 0; i < JsonData.mousePresetText.Count; i++)
                {
                    PresetText m = JsonData.mousePresetText[i];
                    if (m.id == selPresetText.id)
                    {
                        JsonData.mousePresetText[i] = selPresetText;
                        flag = true;
                        break;
                    }
                }

                if (!flag)
                {
                    JsonData.mousePresetText.Add(selPresetText);
                }
                tip_action?.Invoke(true);


                //操作鼠标设置
                CheckMouseButton();
                // Mouse bindings are refreshed before the preset collection is written.
                JsonData.Save_MousePresetText();

                InitUI();
            }
            catch (Exception ex)
            {
                // Only the message is logged; any steps already done before the exception stay as
                // they were.
                LogHelper.logInfo(ex.Message);
            }
        }

        private void InitUI()
        {
            Stack_PresetTextList.IsEnabled = true;
            list_box.IsEnabled = true;
            // An empty list means any remembered entry is stale, so it is dropped.
            if (list_box.Items.Count == 0)
            {
                selPresetText = null;
            }
            if (selPresetText != null)
            {
                // Reselecting restores the highlight after the list was rebound or re-enabled.
                list_box.SelectedItem = selPresetText;
                txt_content.IsEnabled = true;
            }
            Grid_PresetDetails.IsEnabled = true;
            // Buttons are only disabled here. Enabling them again is left to
            // list_box_SelectionChanged and txt_content_TextChanged.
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

        private void CheckMouseButton()
        {
            // Dereferences selPresetText, so callers must have a selection. Each of the eight
            // bindings whose preset_id equals the current id gets a copy of the title and content,
            // and bindings with other ids are untouched.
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
            // A null e comes from the delete path. A real event with no added items is a
            // deselection.
            if (e != null && e.AddedItems.Count > 0)
            {
                btn_rename.IsEnabled = true;
                btn_delete.IsEnabled = true;
                btn_export.IsEnabled = true;
                txt_content.IsEnabled = true;
                selPresetText = new PresetText();
                selPresetText = (PresetText)e.AddedItems[0];
                txt_content.Text = selPresetText.content;
                // Assigning Text above fires txt_content_TextChanged, which enables save.
                // Resetting save here keeps it off until the user actually edits. Clear is then
                // enabled only if the loaded content is non-empty.
                btn_save.IsEnabled = false;
                btn_clear.IsEnabled = false;
                if (txt_content.Text.Length > 0)
                {
                    btn_clear.IsEnabled = true;
                }
            }
            else
            {
                // On deselection the current entry is kept unless it has been removed from the
                // collection.
                if (selPresetText == null || JsonData.mousePresetText.FirstOrDefault(m => m.id.Equals(selPresetText.id)) == null)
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
            // Any change enables saving, including text set by code. Clear is enabled only while
            // the editor holds text.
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
    }
}
