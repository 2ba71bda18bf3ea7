/*
 * Exports a stored profile's user.json to a file the user picks and imports a picked JSON file
 * into a profile. Both combo boxes list the titles from JsonData.recordFiles: cb1 chooses the
 * profile for export and for the Tag "3" button, and cb2 chooses the import target and the module
 * to switch to. A profile's folder is found from the last character of its title. JsonData.Init
 * runs again after a module switch, or after an import into the active module.
 */
using ML9Driver;
using ML9MiniNearLink.Common;
using MessageBoxDemo.Components;
using Microsoft.Win32;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ML9MiniNearLink
{
    /// <summary>
    /// PageSetText.xaml 的交互逻辑
    /// </summary>
    public partial class PageSetText : Page
    {
        private static PageSetText _instance;
        /// <summary>
        /// Created on first read and reused after that; the constructor is still public, so a page
        /// built with new is a separate instance.
        /// </summary>
        public static PageSetText instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new PageSetText();
                }
                return _instance;
            }
        }


        public PageSetText()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers a handler under the "ENABLE" key, so a notification can enable or disable
            // the whole page with the value it carries.
            CZNotification.Add("ENABLE", (obj)=> {
                IsEnabled = obj;
            });

            // Both lists are cleared before filling, so loading the page again does not append the
            // titles twice.
            cb1.Items.Clear();
            foreach (RecordFiles r in JsonData.recordFiles)
            {
                cb1.Items.Add(r.title);
            }

            cb2.Items.Clear();
            foreach (RecordFiles r in JsonData.recordFiles)
            {
                cb2.Items.Add(r.title);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            // Each button's Tag selects the action; a Tag other than "1" to "4" does nothing.
            switch (b.Tag.ToString())
            {
                case "1":
                    if(cb1.SelectedItem == null)
                    {
                        MessageBoxHelper.Info(Universal.LanguageString("set_text_save_other_tips"), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                        return;
                    }
                    SaveOtherFile(cb1.SelectedItem.ToString());
                    break;
                case "2":
                    if (cb2.SelectedItem == null)
                    {
                        MessageBoxHelper.Info(Universal.LanguageString("set_text_read_other_tips"), Universal.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                        return;
                    }
                    ReadOtherConfig();
                    break;
                case "3":
                    if(cb1.SelectedValue != null)
                        Config.SaveParam(cb1.SelectedValue.ToString(), "");
                    break;
                case "4":
                    if (cb2.SelectedValue != null)
                    {
                        Config.Configs.Module.module = cb2.SelectedValue.ToString();
                        Config.SaveModule();
                        JsonData.Init();
                    }
                    break;
            }
        }

        private void SaveOtherFile(string configName)
        {
            SaveFileDialog op = new SaveFileDialog
            {
                Title = Universal.LanguageString("set_text_save_other"),
                DefaultExt = "json",
                Filter = "Json files (*.json)|*.json"
            };
            if (op.ShowDialog() == true)
            {
                string path = string.Format("{0}\\Profile{1}\\user.json", Config.targetPath, configName.Last());
                // Reads the profile from disk so the export holds what is stored; Config.user stays
                // the active profile's.
                dynamic user = Config.GetJson(path);
                File.WriteAllText(op.FileName, user.ToString());
            }
        }


        /// <summary>
        /// 从外部读取预设文本
        /// </summary>
        private void ReadOtherConfig()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Title = Universal.LanguageString("macro_select_file");
            dialog.Filter = "Json文件(*.json)|*.json";

            if (dialog.ShowDialog() == true)
            {
                // The confirmation is a resource format string whose placeholder receives the
                // selected target title; the import runs only when OK is chosen.
                MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["set_text_read_other_confirm"], cb2.SelectedValue), Universal.LanguageString("tips"), (callback) => {
                    if (callback == MessageBoxResult.OK)
                    {
                        Config.ReadConfig(dialog.FileName, cb2.SelectedValue.ToString());
                        // Compares the active module with the target title's last character, the
                        // same key the export path uses, so JsonData is reloaded only when the
                        // imported profile is the active one.
                        if(Config.Configs.Module.module.ToString() == cb2.SelectedValue.ToString().Substring(cb2.SelectedValue.ToString().Length - 1))
                        {
                            JsonData.Init();
                        }
                    }
                }, MessageBoxWindow.ButtonType.OKCancel);
            }
        }
    }
}
