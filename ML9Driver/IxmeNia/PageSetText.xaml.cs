/*
 * Exports one profile's user.json to a file the user picks, imports a JSON file into a chosen
 * profile, and saves or switches profile choices. Two combo boxes list the titles from
 * JsonData.recordFiles. Button_Click dispatches on each button's Tag: "1" exports through
 * SaveOtherFile, "2" imports through ReadOtherConfig, "3" saves cb1's choice with
 * Config.SaveParam, and "4" makes cb2's choice the active module and reloads JsonData. Page_Loaded
 * fills the boxes and links the page's IsEnabled to an "ENABLE" notification.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using IxmeNia.Common;
using MessageBoxDemo.Components;
using ML9Driver;

namespace IxmeNia
{
    /// <summary>
    /// Bindable model whose setters raise change notifications through SetProperty only when a
    /// value changes.
    /// </summary>
    public class PresetText : Prism.Mvvm.BindableBase
    {
        private string _id;
        private string _title;
        private string _content;

        public string id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public string title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public string content
        {
            get { return _content; }
            set { SetProperty(ref _content, value); }
        }
    }

    /// <summary>
    /// PageSetText.xaml 的交互逻辑
    /// </summary>
    public partial class PageSetText : System.Windows.Controls.Page
    {
        static PageSetText _instance;
        /// <summary>
        /// Created on first read and reused afterwards, though the public constructor still allows
        /// other instances.
        /// </summary>
        public static PageSetText instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PageSetText();
                return _instance;
            }
        }

        public PageSetText()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

            // The notification payload is assigned straight to IsEnabled, so other code can lock
            // or unlock the whole page.
            CZNotification.Add("ENABLE", (o) =>
            {
                this.IsEnabled = o;

            });

            // Clearing first stops repeated loads from duplicating entries; both boxes list the
            // same titles in recordFiles order.
            cb1.Items.Clear();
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


            Button btn = (Button)sender;
            // The button's Tag string picks the action; any other tag does nothing.
            switch (btn.Tag.ToString())
            {
                case "1":
                    // Export needs a source profile, so an empty selection only shows an OK-only
                    // notice with an empty callback.
                    if (this.cb1.SelectedItem == null)
                    {
                        MessageBoxHelper.Info(Universal.LanguageString("set_text_save_other_tips"), Universal.LanguageString("tips"), (callback) =>
                        {

                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }
                    else
                    {
                        SaveOtherFile(this.cb1.SelectedItem.ToString());
                    }
                    break;
                case "2":
                    if (this.cb2.SelectedItem == null)
                    {
                        MessageBoxHelper.Info(Universal.LanguageString("set_text_read_other_tips"), Universal.LanguageString("tips"), (callback) =>
                         {

                         }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }
                    else
                    {
                        ReadOtherConfig();
                    }
                    break;
                case "3":
                    // Items were added as plain strings, so SelectedValue here is the title text
                    // itself.
                    if (this.cb1.SelectedValue != null)
                    {
                        Config.SaveParam(this.cb1.SelectedValue.ToString(), "");
                    }
                    break;
                case "4":
                    if (this.cb2.SelectedValue != null)
                    {
                        // The module is set before SaveModule persists it, and JsonData.Init then
                        // reloads data for the newly active module.
                        Config.Configs.Module.module = this.cb2.SelectedValue.ToString();
                        Config.SaveModule();

                        JsonData.Init(); //重新加载
                    }
                    break;
                default:
                    break;
            }





        }


        private void SaveOtherFile(string configName)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Title = ML9Driver.Universal.LanguageString("set_text_save_other"); // 标题
            dlg.DefaultExt = "json"; // 默认文件后缀
            dlg.Filter = "Json files (*.json)|*.json"; // 文件后缀列表
            if (dlg.ShowDialog() == true)
            {

                string path = string.Format(@"{0}\Profile{1}\user.json", Config.targetPath, configName[configName.Length - 1]);
                // The profile is read from disk; the shared Config.user stays the active profile's.
                dynamic user = Config.GetJson(path);

                // The profile JSON is written as text to the chosen file, replacing any existing
                // content.
                File.WriteAllText(dlg.FileName, user.ToString());
            }
        }

        private void ReadOtherConfig()
        {

            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            // Only dialog.FileName, the first selected file, is imported below.
            dialog.Multiselect = true;//该值确定是否可以选择多个文件
            dialog.Title = Universal.LanguageString("macro_select_file");
            dialog.Filter = "Json文件(*.json)|*.json";
            if (dialog.ShowDialog() == true)
            {
                // Nothing is imported until the user confirms with OK.
                MessageBoxHelper.Ask(string.Format((String)App.Current.Resources["set_text_read_other_confirm"], this.cb2.SelectedValue), Universal.LanguageString("tips"), (callback) =>
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        Config.ReadConfig(dialog.FileName, this.cb2.SelectedValue.ToString());
                        // Reload only when the imported profile is the active one: a module of "2"
                        // matches a title ending in '2'.
                        if (Config.Configs.Module.module.ToString() == this.cb2.SelectedValue.ToString().Substring(this.cb2.SelectedValue.ToString().Length - 1))
                        {
                            JsonData.Init();//重新加载
                        }
                    }
                }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OKCancel);
            }
        }


    }
}
