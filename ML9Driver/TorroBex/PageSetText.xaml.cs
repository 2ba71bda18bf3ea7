/*
 * A WPF page that moves profile settings between profile folders and standalone JSON files, plus a
 * bindable preset-text record. On load, both combo boxes are filled with the same record titles.
 * Each button's Tag picks one action: export a profile's user.json, import a file into a profile,
 * save a parameter, or switch the active module. Profiles are identified by the last character of
 * the selected title. Changes are shared with the rest of the program through the static Config
 * and JsonData classes.
 */
using ML9Driver;
using TorroBex.Common;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using HandyControl.Controls;

namespace TorroBex
{
    /// <summary>
    /// 预置文本
    /// </summary>
    public class PresetText: Prism.Mvvm.BindableBase
    {
        private string _id;
        
        private string _title;
        
        private string _content;
        /// <summary>
        /// Prism's SetProperty stores the value and raises PropertyChanged only when the new value
        /// differs from the stored one, so bound views update without redundant notifications.
        /// </summary>
        public string id { get => _id; set => SetProperty(ref _id, value); } 
        public string title { get => _title; set => SetProperty(ref _title, value); }
        public string content { get => _content; set => SetProperty(ref _content, value); }
        public PresetText()
        {
            
        }
    }

    /// <summary>
    /// PageSetText.xaml 的交互逻辑
    /// </summary>
    public partial class PageSetText : Page
    {
        private static PageSetText _instance;
        /// <summary>
        /// Created lazily on first access. The public constructor can still make further instances,
        /// which are separate from this one.
        /// </summary>
        public static PageSetText instance
        {
            get
            {
                if (_instance == null)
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
            // Registered each time the page loads; the notification payload is assigned directly
            // to IsEnabled so other code can lock the whole page.
            CZNotification.Add("ENABLE", (obj) =>
            {
                this.IsEnabled = obj;
            });
            //初始化数据页
            cb1.Items.Clear();
            // cb1 names the profile to export or save, and cb2 names the profile to import into or
            // activate.
            foreach (var item in JsonData.recordFiles)
            {
                cb1.Items.Add(item.title);
            }
            
            cb2.Items.Clear();
            foreach (var item in JsonData.recordFiles)
            {
                cb2.Items.Add(item.title);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            // The Tag string set in XAML selects the action, and unknown tags do nothing.
            switch (btn.Tag.ToString())
            {
                case "1":
                    {
                        if (cb1.SelectedItem == null)
                        {
                            // The callback is empty because the prompt only informs the user and
                            // offers a single OK button.
                            MessageBoxDemo.Components.MessageBoxHelper.Info(ML9Driver.Universal.LanguageString("set_text_save_other_tips"), ML9Driver.Universal.LanguageString("tips"), (callback) =>
                            {   }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                        }
                        else
                        {
                            SaveOtherFile(cb1.SelectedItem.ToString());
                        }
                    }
                    break;
                case "2":
                    {
                        if (cb2.SelectedItem == null)
                        {
                            MessageBoxDemo.Components.MessageBoxHelper.Info(ML9Driver.Universal.LanguageString("set_text_read_other_tips"), ML9Driver.Universal.LanguageString("tips"), (callback) =>
                            {   }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                        }
                        else
                        {
                            ReadOtherConfig();
                        }
                    }
                    break;
                case "3":
                    if(cb1.SelectedValue != null)
                    {
                        // With no SelectedValuePath set, SelectedValue is the selected title
                        // string itself.
                        Config.SaveParam(cb1.SelectedValue.ToString(), "");
                    }
                    break;
                case "4":
                    if (cb2.SelectedValue != null)
                    {
                        // Only the final character of the title is kept, so a title ending in "3"
                        // sets module "3". Likewise, a title ending in "13" also yields "3".
                        Config.Configs.Module.module = cb2.SelectedValue.ToString().Substring(cb2.SelectedValue.ToString().Length - 1);
                        Config.SaveModule();
                        // Runs after SaveModule so that JsonData is rebuilt from the newly active
                        // module.
                        JsonData.Init();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 保存其他方案的配置
        /// </summary>
        /// <param name="configName"></param>
        private void SaveOtherFile(string configName)
        {
            // The single trailing character of the title selects the Profile folder, matching how
            // case "4" derives the module.
            string subPath = configName.Substring(configName.Length - 1, 1);
            Microsoft.Win32.SaveFileDialog openFileDialog = new Microsoft.Win32.SaveFileDialog();
            openFileDialog.Title = ML9Driver.Universal.LanguageString("set_text_save_other");
            openFileDialog.DefaultExt = "json";
            openFileDialog.Filter = "Json files (*.json)|*.json";  // Filter files by extension
            bool? result = openFileDialog.ShowDialog();
            if (result == true)
            {
                string path = string.Format("{0}\\Profile{1}\\user.json", Config.targetPath, subPath);
                
                // The exported text is re-read from the profile's user.json on disk, so unsaved
                // in-memory changes are not exported, and Config.user stays the active profile's.
                object user = Config.GetJson(path);

                // WriteAllText replaces any existing file at the chosen path, which is safe here
                // because the save dialog asks before overwriting.
                File.WriteAllText(openFileDialog.FileName, user.ToString());
            }
        }

        /// <summary>
        /// 读取其他方案的配置
        /// </summary>
        private void ReadOtherConfig()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Title = ML9Driver.Universal.LanguageString("macro_select_file");
            dialog.Filter = "Json文件(*.json)|*.json";
            if (dialog.ShowDialog() == true)
            {
                // The confirmation text is a resource format string whose placeholder receives the
                // title of the target profile.
                MessageBoxDemo.Components.MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["set_text_read_other_confirm"], cb2.SelectedValue), ML9Driver.Universal.LanguageString("tips"), (callback) =>
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        // The file is read only after the user presses OK, and it is applied to
                        // the profile named by cb2.
                        Config.ReadConfig(dialog.FileName, cb2.SelectedValue.ToString());
                        // JsonData is reloaded only when the target profile is the active module,
                        // because only the active module's data is held in JsonData.
                        if (Config.Configs.Module.module.ToString() == cb2.SelectedValue.ToString().Substring(cb2.SelectedValue.ToString().Length - 1))
                        {
                            JsonData.Init();
                        }
                    }
                }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OKCancel);
            }
        }
    }
}
