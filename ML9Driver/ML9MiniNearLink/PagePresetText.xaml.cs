/*
 * Lets the user keep a list of named text snippets (preset texts) that can be assigned to mouse
 * buttons: create, rename, edit, delete, import from and export to text files. The list box shows
 * the shared collection JsonData.mousePresetText, and selPresetText tracks the entry being edited.
 * Buttons route through Button_Click by their Tag string. Each change writes the collection back
 * with JsonData.Save_MousePresetText. Renames and content saves are also copied into any button
 * slot of Config.Configs.Param whose preset_id matches, so buttons showing that preset stay
 * current.
 */
using HandyControl.Controls;
using Microsoft.Win32;
using ML9Driver;
using ML9MiniNearLink.Common;
using MessageBoxDemo.Components;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ML9MiniNearLink
{
    /// <summary>
    /// PagePresetText.xaml 的交互逻辑
    /// </summary>
    public partial class PagePresetText : Page
    {
        /// <summary>
        /// Created lazily on the first read of instance and reused after that; the public
        /// constructor still allows separate instances.
        /// </summary>
        private static PagePresetText _instance;
        public static PagePresetText instance
        {
            get
            {
                if (_instance == null) _instance = new PagePresetText();
                return _instance;
            }
        }

        /// <summary>
        /// The entry currently being edited; null when nothing is selected. It normally refers to
        /// the same object held in JsonData.mousePresetText, so edits to it change the stored entry
        /// directly.
        /// </summary>
        private PresetText selPresetText;
        /// <summary>
        /// Called with true after SaveCurPesetText succeeds, so the host can react to a finished
        /// save.
        /// </summary>
        public Action<bool> tip_action;

        public PagePresetText()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
           
                     
            // Subscribes to the "ENABLE" notification so that other code can enable or disable the
            // whole page by sending a bool.
            CZNotification.Add("ENABLE",obj =>
            {
                IsEnabled = obj;
            });
     
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On show the list is rebound to the current collection. On hide the selection and the
            // rename panel are reset, so the page always reopens with nothing selected.
            if ((bool)e.NewValue)
            {
                list_box.DataContext = JsonData.mousePresetText;
                InitUI();
            }
            else
            {
                this.selPresetText = null;
                list_box.SelectedIndex = -1;
                this.Grid_Rename.Visibility = Visibility.Collapsed;             
            }
         
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;   
            // Moving focus to the page first takes it away from whichever text box was being
            // edited.
            this.Focus();
            // Tag values pick the action: 5 clear, 6 save, 10 new, 11 rename, 12 delete, 13
            // import, 14 export, 20 confirm the name panel, 21 cancel it.
            switch (button.Tag.ToString())
            {
                case "5":  //清空
                    this.txt_content.Text = "";
                    break;
                case "6": //保存内容
                    this.SaveCurPesetText();                
                    break;
                case "10":  //新建
                    {
                        Grid_Rename.Visibility = Visibility.Visible;
                        // Grid_Rename.Tag records the mode for SavePresetTextName: "0" adds a new
                        // entry, "1" renames the selected one.
                        Grid_Rename.Tag = "0";
                        this.CreatePresetText();
                        this.Txt_NewName.Focus();
                    }
                    break;
                case "11": //重命名
                    {
                        Grid_Rename.Visibility = Visibility.Visible;
                        Grid_Rename.Tag = "1";
                        RenamePresetText();
                    }
                    break;
                case "12":  //删除
                    if(this.selPresetText != null)
                    {
                        this.DeleteSelectPresetText();
                    }
                    break;
                case "13":  //导入
                    this.ReadOtherConfig();
                    // The collection is saved even when the import dialog is cancelled or the file
                    // is rejected.
                    JsonData.Save_MousePresetText();
                    break;
                case "14":  //导出
                    this.SavePresetTextFile();
                    break;
                case "20":
                    SavePresetTextName();
                    this.list_box.IsEnabled = true;
                    break;
                case "21":
                    // Cancelling restores the list and button states without changing any data.
                    this.InitUI();
                    this.list_box.IsEnabled = true;
                    this.Grid_Rename.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        //保存预置文本名称
        private void SavePresetTextName()
        {
            // Only space characters are removed before the empty check, so "   " counts as empty
            // and gets a prompt.
            if(this.Txt_NewName.Text.Replace(" ", "").Equals(""))
            {
                MessageBoxHelper.Info(string.Format(App.Current.Resources["preset_text_enter_name_tips"].ToString(), this.Txt_NewName.Text), Universal.LanguageString("tips"), callback => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            // Titles must be unique. The comparison is exact and case-sensitive against the whole
            // collection, which includes the entry being renamed, so keeping the same name counts
            // as a duplicate.
            PresetText pt = JsonData.mousePresetText.FirstOrDefault(ma => ma.title.Equals(this.Txt_NewName.Text));
            if (pt != null)
            {              
                MessageBoxHelper.Info(string.Format(App.Current.Resources["preset_text_enter_name_tips2"].ToString(), this.Txt_NewName.Text), Universal.LanguageString("tips"), callback => { }, MessageBoxWindow.ButtonType.OK);
                InitUI();
                return;
            }

            string tag = Grid_Rename.Tag.ToString();
            switch (tag)
            {
                case "0":  //新建
                    PresetText pt_n = new PresetText();
                    // The id is the current tick count as a string. It is what CheckMouseButton
                    // and the delete and save paths match on, so it must stay stable for the life
                    // of the entry.
                    pt_n.id = DateTime.Now.Ticks.ToString();
                    pt_n.title = this.Txt_NewName.Text;
                    pt_n.content = "";
                    JsonData.mousePresetText.Add(pt_n);
                    // The new entry is appended, so the last index selects it.
                    this.list_box.SelectedIndex = JsonData.mousePresetText.Count - 1;
                    break;
                case "1": //重命名
                    this.selPresetText.title = this.Txt_NewName.Text.Trim();
                    break;
            }
            JsonData.Save_MousePresetText();
            // Copies the new title into every button slot that references this preset's id, before
            // the changes are saved.
            CheckMouseButton();
            this.Grid_Rename.Visibility = Visibility.Collapsed;        
            InitUI();
        }

        //新建
        private void CreatePresetText()
        {
            // Locks the list and detail areas while the name panel is open. InitUI, which runs on
            // confirm or cancel, unlocks them again.
            this.Stack_PresetTextList.IsEnabled = false;
            this.Grid_PresetDetails.IsEnabled = false;
            this.Grid_Rename.Visibility = Visibility.Visible;         
            this.Txt_NewName.Text = "";
            this.list_box.IsEnabled = false;
        }

        //修改名称
        private void RenamePresetText()
        {
            this.Stack_PresetTextList.IsEnabled = false;
            this.Grid_PresetDetails.IsEnabled = false;
            this.Grid_Rename.Visibility = Visibility.Visible;
            // Fills the box with the current title so the user edits it rather than retyping it.
            this.Txt_NewName.Text = this.selPresetText.title;
            this.list_box.IsEnabled = false;
        }
       

        ///删除指定预置文本
        private void DeleteSelectPresetText()
        {
            MessageBoxHelper.Ask( 
                        string.Format(App.Current.Resources["preset_text_delete_tips"].ToString(), this.selPresetText.title),
                        Universal.LanguageString("tips"), callback =>
                        {
                            if (callback == MessageBoxResult.OK)
                            {
                                // Matches by id rather than by reference. Breaking straight after
                                // Remove is needed, because carrying on with a foreach over a
                                // changed List would throw.
                                foreach (PresetText g in JsonData.mousePresetText)
                                {
                                    if (g.id == this.selPresetText.id)
                                    {
                                        JsonData.mousePresetText.Remove(g);
                                        this.list_box.SelectedIndex = -1;
                                        // Passing null arguments goes to the deselect branch,
                                        // which clears selPresetText and the text box because the
                                        // entry is no longer in the collection.
                                        list_box_SelectionChanged(null, null);
                                        break;
                                    }
                                }

                                JsonData.Save_MousePresetText();
                                InitUI();
                            }
                        }, MessageBoxWindow.ButtonType.OKCancel);
        }


        private void SavePresetTextFile()
        {
            if (this.selPresetText != null)
            {
                // Entries with empty content are not exported; an info message is shown instead.
                if(this.selPresetText.content == "")
                {
                    MessageBoxHelper.Info(Universal.LanguageString("tips_preset_text_export_tips"), Universal.LanguageString("tips"), callback => { }, MessageBoxWindow.ButtonType.OK);
                    return;
                }
                SaveFileDialog o = new SaveFileDialog
                {
                    Title = Universal.LanguageString("macro_save_other"),
                    DefaultExt = "preset",
                    Filter = "txt files (*.txt)|*.txt"
                };


                if (o.ShowDialog() == true)
                {
                    // Export format is the title, then the separator "↖", then the content. For
                    // example, title "Hi" and content "abc" produce "Hi↖abc". ReadOtherConfig
                    // splits on the same character.
                    string content = String.Join("↖", new string[] {this.selPresetText.content});
                    content = this.selPresetText.title + "↖"  + content;
                    File.WriteAllText(o.FileName, content);
                }
            }
        }
      

        private void ReadOtherConfig()
        {
            OpenFileDialog opf = new OpenFileDialog();
            opf.Multiselect = true;
            opf.Title =  Universal.LanguageString("macro_select_file");
            opf.Filter = "txt files (*.txt)|*.txt";
            if (opf.ShowDialog() == true)
            {
                string content = File.ReadAllText(opf.FileName);
                // Files without the separator are rejected with a tip, because without it there is
                // no title to read.
                if (!string.IsNullOrEmpty(content) && content.Contains("↖"))
                {
                    // With at least one separator, Split returns two or more parts. That makes
                    // str[1] safe to read: part 0 is the title and part 1 is the content.
                    string[] str = content.Split("↖".ToCharArray());
                    if(str.Length>0)
                    {
                        string title = str[0];
                        PresetText pt = JsonData.mousePresetText.FirstOrDefault(ma => ma.title.Equals(title));
                        if (pt != null)
                        {
                            // If the title is already taken, the first free suffixed form is used.
                            // For example, with "A" and "A(1)" present, an import titled "A"
                            // becomes "A(2)".
                            for (int i = 1; i < 10000; i++)
                            {
                                PresetText pt2 = JsonData.mousePresetText.FirstOrDefault(ma => ma.title.Equals(string.Format("{0}({1})", title, i)));
                                if(pt2 == null)
                                {               
                                    title = string.Format("{0}({1})", title,i);
                                    break;
                                }
                            }                            
                        }
                        PresetText pt_n = new PresetText();
                        pt_n.id = DateTime.Now.Ticks.ToString();
                        pt_n.title = title;
                        pt_n.content = str[1];
                        JsonData.mousePresetText.Add(pt_n);
                        this.list_box.SelectedIndex = JsonData.mousePresetText.Count - 1;
                    }
                }
                else
                {
                    MessageBoxHelper.Info(Universal.LanguageString("preset_text_tips"), Universal.LanguageString("tips"), callback => { }, MessageBoxWindow.ButtonType.OK);
                }
            }
        }

        private void SaveCurPesetText()
        {
            try
            {
                if (this.selPresetText == null)
                    return;            
                // Copies the edit box into the selected entry before it is stored.
                this.selPresetText.content = this.txt_content.Text;
                bool b = false;
                // Finds the slot with the same id and puts the selected object there. If no slot
                // matches, for example after the entry was removed elsewhere, the object is
                // appended instead.
                for (int i = 0; i < JsonData.mousePresetText.Count; i++)
                {
                    PresetText pt = JsonData.mousePresetText[i];
                    if (pt.id == this.selPresetText.id)
                    {
                        JsonData.mousePresetText[i] = this.selPresetText;
                        b = true;
                        break;
                    }
                }

                if (!b)
                {
                    JsonData.mousePresetText.Add(this.selPresetText);
                }

                tip_action?.Invoke(true);
                // Pushes the saved content into any mouse button slots bound to this preset, so
                // they are updated before the collection is written.
                CheckMouseButton();
                JsonData.Save_MousePresetText();
                InitUI();
            }
            catch (Exception ex)
            {
                // Any failure is only logged, by message. The UI stays as it was, and the save
                // confirmation is not raised.
                LogHelper.logInfo(ex.Message);
            }
        }

        private void InitUI()
        {
            this.Stack_PresetTextList.IsEnabled = true;
            this.list_box.IsEnabled = true;

            // An empty list cannot have a selection, so any leftover reference is dropped.
            if (this.list_box.Items.Count == 0)
            {               
                selPresetText = null;
            }

            if (this.selPresetText != null)
            {
                // Reselects the tracked entry after rebinding or editing, so the list and editor
                // stay together.
                this.list_box.SelectedItem = this.selPresetText;
                this.txt_content.IsEnabled = true;
            }

            this.Grid_PresetDetails.IsEnabled = true;
            // With nothing selected, every action that needs an entry is disabled. When an entry
            // is selected, these buttons keep their current state.
            if (this.list_box.Items.Count == 0 || this.selPresetText == null)
            {
                this.btn_rename.IsEnabled = false;
                this.btn_delete.IsEnabled = false;
                this.btn_export.IsEnabled = false;
              
                this.btn_save.IsEnabled = false;
                this.btn_clear.IsEnabled   = false;
                this.txt_content.IsEnabled = false;
            }
        }

        #region 检测按键是否设置预制文本
        //检测鼠标按键是否设置预置文本
        private void CheckMouseButton()
        {
            //鼠标
            if (Config.Configs.Param.left.preset_id == this.selPresetText.id)
            {
                 // Each of the eight slots (left, right, wheel click, wheel down, wheel up, key 4,
                 // key 5, DPI key) is checked on its own, so one preset may update several
                 // buttons. This needs selPresetText to be non-null.
                 Config.Configs.Param.left.title = this.selPresetText.title;
                 Config.Configs.Param.left.preset_txt = this.selPresetText.content;
            }

            if (Config.Configs.Param.right.preset_id == this.selPresetText.id)
            {
                Config.Configs.Param.right.title = this.selPresetText.title;
                Config.Configs.Param.right.preset_txt = this.selPresetText.content;
            }

            if (Config.Configs.Param.wheel_click.preset_id == this.selPresetText.id)
            {
                Config.Configs.Param.wheel_click.title = this.selPresetText.title;
                Config.Configs.Param.wheel_click.preset_txt = this.selPresetText.content;
            }

            if (Config.Configs.Param.wheel_down.preset_id == this.selPresetText.id)
            {
                Config.Configs.Param.wheel_down.title = this.selPresetText.title;
                Config.Configs.Param.wheel_down.preset_txt = this.selPresetText.content;
            }

            if (Config.Configs.Param.wheel_up.preset_id == this.selPresetText.id)
            {
                Config.Configs.Param.wheel_up.title = this.selPresetText.title;
                Config.Configs.Param.wheel_up.preset_txt = this.selPresetText.content;
            }

            if (Config.Configs.Param.key_4.preset_id == this.selPresetText.id)
            {
                Config.Configs.Param.key_4.title = this.selPresetText.title;
                Config.Configs.Param.key_4.preset_txt = this.selPresetText.content;
            }

            if (Config.Configs.Param.key_5.preset_id == this.selPresetText.id)
            {
                Config.Configs.Param.key_5.title = this.selPresetText.title;
                Config.Configs.Param.key_5.preset_txt = this.selPresetText.content;
            }

            if (Config.Configs.Param.dpi_key.preset_id == this.selPresetText.id)
            {
                Config.Configs.Param.dpi_key.title = this.selPresetText.title;
                Config.Configs.Param.dpi_key.preset_txt = this.selPresetText.content;
            }
        }


        #endregion
        //列表 选中值改变
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {


            // A null argument, as passed from the delete path, or a change with nothing added, is
            // treated as a deselection.
            if (e != null && e.AddedItems.Count > 0)
            {
                this.btn_rename.IsEnabled = true;
                this.btn_delete.IsEnabled = true;
                this.btn_export.IsEnabled = true;
                this.txt_content.IsEnabled = true;
                this.selPresetText = new PresetText();
                this.selPresetText = (PresetText)e.AddedItems[0];
                // Setting Text raises txt_content_TextChanged, which turns save on. Save and clear
                // are set after that line, so a freshly loaded entry starts with save disabled,
                // and clear is enabled only if there is content.
                txt_content.Text = this.selPresetText.content;
                btn_save.IsEnabled = false;
                btn_clear.IsEnabled = false;
                if (txt_content.Text.Length > 0)
                {
                    btn_clear.IsEnabled = true;
                }
            }
            else
            {
                //没有选中时
                PresetText pt;
                if (selPresetText != null)
                {
                    // When the list loses its selection, the tracked entry is kept if it still
                    // exists in the collection by id. It is dropped, and the editor cleared, only
                    // when it has been removed.
                    pt = JsonData.mousePresetText.FirstOrDefault(m => m.id.Equals(this.selPresetText.id));
                }
                else
                {
                    pt = null;
                }

                if (pt == null)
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
            // Any edit, including clearing the box, allows saving. Clear is available only while
            // there is text to remove.
            this.btn_save.IsEnabled = true;
            if(this.txt_content.Text.Length ==0)
            {
                this.btn_clear.IsEnabled = false;
            }
            else
            {
                this.btn_clear.IsEnabled = true;
            }
        }
    }




}
