/*
 * Lets the user export a profile's user settings to a JSON file, import a JSON file into a
 * profile, and act on a profile picked from one of two combo boxes. PresetText is a bindable
 * id/title/content record whose setters go through SetProperty, so bound views hear about changes.
 * PageSetText is reached through a lazily built shared instance. On load it ties IsEnabled to the
 * "ENABLE" notification and fills both combo boxes with the titles from JsonData.recordFiles. Each
 * button's Tag, "1" to "4", picks which action a click runs.
 */
using HandyControl.Tools.Extension;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Win32;
using ML9Driver;
using Prism.Mvvm;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using ML903SNearLink.Common;
using MessageBoxDemo.Components;

namespace ML903SNearLink
{
    public class PresetText : BindableBase
    {
        private string _id;

        private string _title;

        private string _content;

        public string id
        {
            get
            {
                return this._id;
            }
            set
            {
                base.SetProperty<string>(ref this._id, value, "id");
            }
        }

        public string title
        {
            get
            {
                return this._title;
            }
            set
            {
                base.SetProperty<string>(ref this._title, value, "title");
            }
        }

        public string content
        {
            get
            {
                return this._content;
            }
            set
            {
                base.SetProperty<string>(ref this._content, value, "content");
            }
        }
    }

    public partial class PageSetText : Page
    {
        /// <summary>
        /// Built on the first read of instance and reused after that, though the public constructor
        /// can still create separate pages.
        /// </summary>
        private static PageSetText _instance;

        public static PageSetText instance
        {
            get
            {
                if (PageSetText._instance == null)
                {
                    PageSetText._instance = new PageSetText();
                }

                return PageSetText._instance;
            }
        }

        public PageSetText()
        {
            this.InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The payload is bound at run time, so it must convert to bool, or the assignment
            // throws a RuntimeBinderException.
            CZNotification.Add("ENABLE", delegate(object obj)
            {
                this.IsEnabled = (dynamic)obj;
            });
            // Clearing before refilling keeps items from doubling when the page loads again. Both
            // lists get the same titles in the same order.
            this.cb1.Items.Clear();
            foreach (RecordFiles recordFiles in JsonData.recordFiles)
            {
                this.cb1.Items.Add(recordFiles.title);
            }

            this.cb2.Items.Clear();
            foreach (RecordFiles recordFiles2 in JsonData.recordFiles)
            {
                this.cb2.Items.Add(recordFiles2.title);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            // The Tag is read as text, so any value other than "1" to "4" falls through the switch
            // and does nothing.
            string text = button.Tag.ToString();
            switch (text)
            {
                case "1":
                    // With no profile picked, only an informational OK box is shown and nothing is
                    // exported.
                    if (this.cb1.SelectedItem == null)
                    {
                        MessageBoxHelper.Info(Universal.LanguageString("set_text_save_other_tips"), Universal.LanguageString("tips"), delegate(MessageBoxResult callback)
                        {
                        }, MessageBoxWindow.ButtonType.OK);
                    }
                    else
                    {
                        this.SaveOtherFile(this.cb1.SelectedItem.ToString());
                    }

                    break;
                case "2":
                    if (this.cb2.SelectedItem == null)
                    {
                        MessageBoxHelper.Info(Universal.LanguageString("set_text_read_other_tips"), Universal.LanguageString("tips"), delegate(MessageBoxResult callback)
                        {
                        }, MessageBoxWindow.ButtonType.OK);
                    }
                    else
                    {
                        this.ReadOtherConfig();
                    }

                    break;
                case "3":
                    // Without a SelectedValuePath, SelectedValue is the same title string as
                    // SelectedItem. The title is passed to Config.SaveParam with an empty second
                    // argument.
                    if (this.cb1.SelectedValue != null)
                    {
                        Config.SaveParam(this.cb1.SelectedValue.ToString(), "");
                    }

                    break;
                case "4":
                    if (this.cb2.SelectedValue != null)
                    {
                        // Config.Configs is dynamic, so Module and module are resolved only at run
                        // time. The selected title is stored as module before SaveModule and
                        // JsonData.Init are called.
                        dynamic obj;
                        object module;
                        obj = Config.Configs;
                        module = obj.Module;
                        obj = module;

                        obj.module = this.cb2.SelectedValue.ToString();
                        Config.SaveModule();
                        JsonData.Init();
                    }

                    break;
            }
        }

        private void SaveOtherFile(string configName)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = Universal.LanguageString("set_text_save_other");
            saveFileDialog.DefaultExt = "json";
            saveFileDialog.Filter = "Json files (*.json)|*.json";
            if (saveFileDialog.ShowDialog() == true)
            {
                dynamic user = Config.GetJson(string.Format("{0}\\Profile{1}\\user.json", Config.targetPath, configName[configName.Length - 1]));
                // Overwrites the chosen file with the profile's user settings; the shared
                // Config.user stays the active profile's.
                File.WriteAllText(saveFileDialog.FileName, user.ToString());
            }
        }

        private void ReadOtherConfig()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Title = Universal.LanguageString("macro_select_file");
            // A picked file does nothing on its own; the confirmation box below must return OK
            // before anything is read.
            openFileDialog.Filter = "Json文件(*.json)|*.json";
            if (openFileDialog.ShowDialog() == true)
            {
                // The confirm text is a resource format string that gets the target profile title
                // as its {0}.
                MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["set_text_read_other_confirm"],
                    this.cb2.SelectedValue), Universal.LanguageString("tips"), delegate(MessageBoxResult callback)
                {
                    if (callback == System.Windows.MessageBoxResult.OK)
                    {
                        Config.ReadConfig(openFileDialog.FileName, this.cb2.SelectedValue.ToString());
                        dynamic dynamic;
                        object module;
                        dynamic = Config.Configs;
                        module = dynamic.Module;
                        dynamic = module;
                        // The active module is compared with the last character of the selected
                        // title. If module is "2" and the title ends in "2", the imported profile
                        // is the live one, so JsonData is reinitialised. Importing into any other
                        // profile leaves the loaded data as it is.
                        if (dynamic.module.ToString() == this.cb2.SelectedValue.ToString().Substring(this.cb2.SelectedValue.ToString().Length - 1))
                        {
                            JsonData.Init();
                        }
                    }
                }, MessageBoxWindow.ButtonType.OKCancel);
            }
        }
    }
}
