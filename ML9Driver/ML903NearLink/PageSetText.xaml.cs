/*
 * Lets the user export a profile's user settings to a JSON file, import a JSON file over a
 * profile, save the current parameters, or switch the active profile, all chosen through two combo
 * boxes filled from JsonData.recordFiles. Button_Click reads each button's Tag and sends the
 * export path through cb1 and SaveOtherFile, and the import path through cb2 and ReadOtherConfig.
 * Switching or importing into the active profile ends with JsonData.Init so the loaded data
 * matches the saved configuration. A registered "ENABLE" notification turns the whole page on or
 * off.
 */
using Microsoft.Win32;
using ML9Driver;
using MessageBoxDemo.Components;
using ML903NearLink.Common;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace ML903NearLink
{
    /// <summary>
    /// 预设文字类
    /// </summary>
    public class PresetText : Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// Each setter goes through Prism's SetProperty, which stores the value and raises
        /// PropertyChanged only when it differs, so bound controls refresh on real changes.
        /// </summary>
        private string _id;
        public string id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }
        private string _title;
        public string title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        private string _content;
        public string content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }
    }

    /// <summary>
    /// PageSetText.xaml 的交互逻辑
    /// </summary>
    public partial class PageSetText : Page
    {
        /// <summary>
        /// Created on the first read of instance and reused afterwards; the constructor stays
        /// public, so pages built with new are separate from this shared one.
        /// </summary>
        private static PageSetText _instance = null;
        public static PageSetText instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PageSetText();
                return _instance;
            }
        }
        #region -- 构造函数 --
        public PageSetText()
        {
            InitializeComponent();
        }
        #endregion


        #region -- 初始化 --
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // 使用连动功能后配置窗口不可用
            CZNotification.Add($"ENABLE", p => IsEnabled = (bool)p);

            // Both lists are cleared before refilling so a second Loaded event does not duplicate
            // entries; both show the same titles in recordFiles order.
            cb1.Items.Clear();
            foreach (RecordFiles row in JsonData.recordFiles)
            {
                cb1.Items.Add(row.title);
            }
            cb2.Items.Clear();
            foreach (RecordFiles row in JsonData.recordFiles)
            {
                cb2.Items.Add(row.title);
            }
        }
        #endregion

        #region -- BTN事件 --
        /// <summary>
        /// 按钮统一回调 Tag：1=导出配置 2=导入并覆盖 3=保存当前 4=关联配置文件
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            // The Tag is compared as a string; a tag outside "1" to "4" matches no case and the
            // click does nothing.
            switch (btn.Tag.ToString())
            {
                #region -- 导出配置 --
                case "1":
                    if (cb1.SelectedItem == null)
                    {
                        MessageBoxHelper.Info(Universal.LanguageString("set_text_save_other_tips"), Universal.LanguageString("tips"), callback => { }, MessageBoxWindow.ButtonType.OK);
                        return;
                    }
                    SaveOtherFile(cb1.SelectedItem.ToString());
                    break;
                #endregion

                #region -- 导入并覆盖 --
                case "2":
                    if (cb2.SelectedItem == null)
                    {
                        MessageBoxHelper.Info(Universal.LanguageString("set_text_read_other_tips"), Universal.LanguageString("tips"), callback => { }, MessageBoxWindow.ButtonType.OK);
                        return;
                    }
                    ReadOtherConfig();
                    break;
                #endregion

                #region -- 保存当前 --
                case "3":
                    // Unlike export, a missing selection here shows no message and simply saves
                    // nothing; the second argument is passed as an empty string.
                    if (cb1.SelectedValue != null)
                    {
                        Config.SaveParam(cb1.SelectedValue.ToString(), "");
                    }
                    break;
                #endregion

                #region -- 关联配置文件 --
                case "4":
                    if (cb2.SelectedValue == null)
                        return;
                    // The full selected title is stored as the module, persisted, and then the
                    // JSON data is reloaded so the page works on the newly linked profile.
                    Config.Configs.Module.module = cb2.SelectedValue.ToString();
                    Config.SaveModule();
                    JsonData.Init();
                    break;
                    #endregion
            }
        }

        /// <summary>
        /// 保存预设
        /// </summary>
        private void SaveOtherFile(string configName)
        {
            SaveFileDialog dialog = new SaveFileDialog
            {
                Title = Universal.LanguageString("set_text_save_other"),
                DefaultExt = "json",
                Filter = "Json files (*.json)|*.json"
            };
            if (dialog.ShowDialog() == true)
            {
                // Config里目前的user是选中的预设文件，但没导入没保存，需要单独读取下个对应配置下的原始user
                string path = string.Format("{0}\\Profile{1}\\user.json", Config.targetPath, configName[configName.Length - 1]);
                dynamic user = Config.GetJson(path);

                // Exports the user settings just read from disk, not the in-memory copy of the
                // active profile, which stays as it was.
                System.IO.File.WriteAllText(dialog.FileName, user.ToString());
            }
        }

        /// <summary>
        /// 读取预设
        /// </summary>
        private void ReadOtherConfig()
        {
            //Microsoft.Win32.OpenFileDialog定义对象
            OpenFileDialog dialog = new OpenFileDialog();
            //设置可以多选
            dialog.Multiselect = true;
            dialog.Title = Universal.LanguageString("macro_select_file");
            //设置文件类型
            dialog.Filter = "Json文件(*.json)|*.json";
            if (dialog.ShowDialog() == true)
            {
                // The localized resource is used as a format string, with the cb2 selection
                // filling its first placeholder.
                MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["set_text_read_other_confirm"], cb2.SelectedValue), Universal.LanguageString("tips"), callback =>
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        // Only dialog.FileName is read, even though the dialog allows several
                        // files to be picked.
                        Config.ReadConfig(dialog.FileName, cb2.SelectedValue.ToString());
                        // The reload runs only when the active module equals the last character of
                        // the selected title, that is, when the import overwrote the profile
                        // currently in use.
                        if (Config.Configs.Module.module.ToString() == cb2.SelectedValue.ToString().Substring(cb2.SelectedValue.ToString().Length - 1))
                        {
                            JsonData.Init();
                        }
                    }
                }, MessageBoxWindow.ButtonType.OKCancel);
            }
        }
        #endregion
    }
}
