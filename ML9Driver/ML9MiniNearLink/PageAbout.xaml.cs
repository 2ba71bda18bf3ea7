/*
 * Shows the connected mouse and dongle firmware versions, runs firmware upgrades through an
 * external flashing process, and manages the auto-start setting. At construction the page finds
 * one firmware .bin file per device and reads its version from the file name. The upgrade buttons
 * compare that version with the device-reported one before asking for confirmation. ShowUpdateUI
 * then sets the global updating flag, and the process output handlers drive the progress bar until
 * ShowMsgBox either restarts the application or restores the page. The auto-start checkbox
 * rewrites the startup key in systemsetting.ini and keeps one matching shortcut in the user's
 * Startup folder.
 */
using ML9Driver;
using ML9MiniNearLink.Common;
using MessageBoxDemo.Components;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace ML9MiniNearLink
{
    /// <summary>
    /// PageAbout.xaml 的交互逻辑
    /// </summary>
    public partial class PageAbout : Page
    {
        /// <summary>
        /// Backing field for the shared instance; the getter creates it on first access, but the
        /// public constructor can still create other instances.
        /// </summary>
        private static PageAbout _instance = null;
        public static PageAbout instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PageAbout();
                }
                return _instance;
            }
        }

        public PageAbout()
        {
            InitializeComponent();
            // Firmware files are scanned only here, so a .bin file added after this instance is
            // built is not seen by the upgrade buttons.
            InitFwFileDatas();
        }



        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The ENABLE payload is cast straight to bool, and DEVICEREFRESH re-reads both
            // versions through Dispatcher.Invoke so the labels and buttons are updated on the UI
            // thread whatever thread posts the notification.
            CZNotification.Add("ENABLE", (obj) => this.IsEnabled = (bool)obj);
            CZNotification.Add("DEVICEREFRESH", (obj) => {
                this.Dispatcher.Invoke(() =>
                {
                    InitMouseFwData();
                    InitDongleFwData();
                });
            });

            // The progress bar and tip label stay hidden until ShowUpdateUI makes them visible.
            Progress_FW.Visibility = Visibility.Hidden;
            Lbl_Tips.Visibility = Visibility.Hidden;
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is true when the page becomes visible, so the device name, both versions
            // and the checkbox are re-read every time the page is shown.
            if ((bool)e.NewValue)
            {
                label_device_name.Content = ML9Driver.Universal.LanguageString("about_device_name") + " " + Config.CurrentDevice.name;

                InitMouseFwData();
                InitDongleFwData();

                Check_AutoStartup.IsChecked = ML9Driver.Common.Config.isStartup;
            }
        }
        private void InitMouseFwData()
        {
            label_fw.Content = ML9Driver.Universal.LanguageString("about_fw_ver") + " " + Config.CurrentDevice.mainDeviceInfo.ver;

            if (Config.CurrentDevice.mainDeviceInfo.ver.Replace("0", "").Replace(".","").Length == 0)
            {
                Btn_FwUpgrade.IsEnabled = false;
            }
            else
            {
                Btn_FwUpgrade.IsEnabled= true;
            }
        }
        private void InitDongleFwData()
        {
            label_dongle_fw.Content = ML9Driver.Universal.LanguageString("about_dongle_fw_ver") + " " + Config.CurrentDevice.dongleDeviceInfo.ver;

            // Uses the same emptiness test as the mouse; a non-empty dongle version always enables
            // the button.
            if (Config.CurrentDevice.dongleDeviceInfo.ver.Replace("0", "").Replace(".", "").Length == 0)
            {
                // The dongle reports no version, but the button stays enabled when the 903 mini
                // dongle flag is set and the mouse version is at least 1.0.6.0.
                if (ML9Driver.Common.Config.is903MiniDongleConnect && new Version(Config.CurrentDevice.mainDeviceInfo.ver) >= new Version("1.0.6.0"))
                {
                    Btn_DongleUpgrade.IsEnabled = true;
                }
                else
                {
                    Btn_DongleUpgrade.IsEnabled = false;
                }
            }
            else
            {
                Btn_DongleUpgrade.IsEnabled = true;
            }
        }


        /// <summary>
        /// Set by InitFwFileDatas: the *FileName fields are written as a side effect of
        /// FindFilePath, the *FilePath fields hold its return value, and the *FwVer fields hold ""
        /// when no version could be parsed.
        /// </summary>
        string mouseFileName = "";
        string dongleFileName = "";
        string mouseFilePath = "";
        string mouseFileFwVer = "";
        string dongleFilePath = "";
        string dongleFileFwVer = "";
        private void InitFwFileDatas()
        {
            // FindFilePath must run before GetFwVerFromBin, because it fills mouseFileName and
            // dongleFileName, which GetFwVerFromBin then reads.
            mouseFilePath = FindFilePath(true);
            mouseFileFwVer = GetFwVerFromBin(mouseFileName,true);

            dongleFilePath = FindFilePath(false);
            dongleFileFwVer = GetFwVerFromBin(dongleFileName,false);
        }

        /// <summary>
        /// Lists the *.bin files under rootPath\fw or rootPath\dongle and keeps the last one in the
        /// returned order. Mouse files must match V&lt;n&gt;.&lt;n&gt;.&lt;n&gt;, while any dongle
        /// .bin is accepted. When nothing is kept, the folder path itself is returned.
        /// </summary>
        private string FindFilePath(bool isMouse=true)
        {
            string targetFolder = "";
            if (isMouse)
            {
                targetFolder = Config.rootPath + "\\fw";
                string[] files = System.IO.Directory.GetFiles(targetFolder, "*.bin");

                string pattern = @"V(\d+\.\d+\.\d+)";
                foreach (var file in files)
                {
                    // 使用正则表达式匹配文件名中的固件版本信息
                    Match match = Regex.Match(file, pattern);
                    // The pattern is tested against the full path, so a version-like segment in a
                    // folder name also counts as a match.
                    if (file != null && match.Success)
                    {
                        targetFolder = file;
                    }
                }

                this.mouseFileName = targetFolder;
            }
            else
            {

                targetFolder = Config.rootPath + "\\dongle";
                string[] files = System.IO.Directory.GetFiles(targetFolder, "*.bin");

                foreach (var file in files)
                {
                    if (file != null)
                    {
                        targetFolder = file;
                    }
                }

                this.dongleFileName = targetFolder;
            }

            return targetFolder;
        }



        private string GetFwVerFromBin(string FileName,bool isMouse=true)
        {
            string fwVer = "";
            string pattern = @"V(\d+\.\d+\.\d+)";
            string input = FileName;
            Match match = Regex.Match(input, pattern);
            if (match.Success)
            {
                fwVer = match.Groups[1].Value;
                fwVer = fwVer + ".0";
            }
            return fwVer;
        }

        private void Btn_FwUpgrade_Click(object sender, RoutedEventArgs e)
        {
            if (!Config.isOpenMouse)
            {
 
                MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["about_fw_upgrade_unable1"], "\r\n"), ML9Driver.Universal.LanguageString("tips"), (callback) =>
                {
                }, MessageBoxWindow.ButtonType.OK);

                return;
            }

            if (new Version(Config.CurrentDevice.mainDeviceInfo.ver) < new Version("1.6.0.0") && ML9Driver.Common.Config.is903MiniDongleConnect)
            {
               
                MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["about_fw_upgrade_unable5"], "\r\n"), ML9Driver.Universal.LanguageString("tips"), (callback) =>
                {
                }, MessageBoxWindow.ButtonType.OK);

                return;
            }

            if (!(mouseFileFwVer != "" && new Version(mouseFileFwVer) > new Version(Config.CurrentDevice.mainDeviceInfo.ver)))
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info((string)Application.Current.Resources["about_fw_upgrade_unable3"], ML9Driver.Universal.LanguageString("tips"), (callback) =>
                {
                }, MessageBoxWindow.ButtonType.OK);

                return;
            }

            // Only the OK result switches the page to the updating state and starts the flash;
            // Cancel leaves everything unchanged.
            MessageBoxDemo.Components.MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_fw_upgrade_confirm"], mouseFileFwVer),
                ML9Driver.Universal.LanguageString("tips"),
                (callback) => {
                    if (callback == MessageBoxResult.OK)
                    {
                        ShowUpdateUI(string.Format((string)Application.Current.Resources["about_fw_updating"], "\r\n"));
                        StartOTA();
                    }
                },
                MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OKCancel);
        }



        private void Btn_DongleUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // Same strictly-newer test as the mouse button, this time against the dongle-reported
            // version; no connection check runs first.
            if (!(dongleFileFwVer != "" && new Version(dongleFileFwVer) > new Version(Config.CurrentDevice.dongleDeviceInfo.ver)))
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info(ML9Driver.Universal.LanguageString("about_fw_upgrade_unable3"), ML9Driver.Universal.LanguageString("tips"), (callback) =>
                {
                }, MessageBoxWindow.ButtonType.OK);

                return;
            }

            MessageBoxDemo.Components.MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_dongle_fw_upgrade_confirm"], dongleFileFwVer),
                ML9Driver.Universal.LanguageString("tips"),
                (callback) => {
                    if (callback == MessageBoxResult.OK)
                    {
                        ShowUpdateUI(string.Format((string)Application.Current.Resources["about_dongle_fw_updating"], "\r\n"));
                        StartOTA(false);
                    }
                },
                MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OKCancel);
        }


        /// <summary>
        /// Builds a command line with the vendor id, the product id of the chosen device and the
        /// .bin path, then starts the flashing process without a window and returns at once.
        /// Progress and completion are only learned from the process output lines.
        /// </summary>
        private void StartOTA(bool isMouse=true)
        {
            LogHelper.logInfo("StartOTA");

            Progress_FW.Value = 0;

            string burnPath = isMouse ? mouseFilePath : dongleFilePath;

            string vid = "0x369b";

            // The pid is formatted as four uppercase hex digits with a 0x prefix; for example, 418
            // becomes "0x01A2".
            string mousePid = Config.CurrentDevice.mainDeviceInfo.pid.ToString("X4");
            string mousePidStr = "0x" + mousePid;

            string donglePid = Config.CurrentDevice.dongleDeviceInfo.pid.ToString("X4");
            string donglePidStr = "0x" + donglePid;

            //填写正确的PID
            string pid = isMouse? mousePidStr: donglePidStr;

            var startInfo = new ProcessStartInfo();
            startInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + @"\BurnTool\BurnTool.exe";
            // The bin path is wrapped in quotes so a path containing spaces stays one argument.
            startInfo.Arguments = @"-bs25dfu -vid:" + vid + "" + " -pid:" + pid + "" + " -usage:0x01" + "" + " -usagepage:0xffb1" + "" + " -bin:" + "\"" + burnPath + "\"";
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true; //重定向输出
            startInfo.RedirectStandardError = true;
            startInfo.RedirectStandardInput = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.UseShellExecute = false;
            startInfo.Verb = "RunAs";

            Process p = new Process();
            p.StartInfo = startInfo;
            // The handlers are attached before Start, and the asynchronous reads begin after it;
            // they run off the UI thread, which is why the handlers use the Dispatcher to touch
            // controls.
            p.OutputDataReceived += P_OutputDataReceived;//输出
            p.ErrorDataReceived += P_ErrorDataReceived;//错误

            p.EnableRaisingEvents = true;
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
        }


        /// <summary>
        /// Error-stream lines are only logged and never change the progress bar or the result
        /// shown.
        /// </summary>
        private void P_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // 处理错误输出
            if (e.Data != null)
            {
                LogHelper.logInfo(e.Data);

            }
        }

        /// <summary>
        /// Each stdout line is logged, then checked in order: failure text first, then a progress
        /// line, then the done line. A line containing "failed" is therefore reported as a failure
        /// even if it also looks like progress.
        /// </summary>
        private void P_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // 处理标准输出
            if (e.Data != null)
            {
                LogHelper.logInfo(e.Data.ToString());

                if (e.Data.Contains("failed")|| e.Data.Contains("Error during download"))
                {
                    ShowMsgBox(ML9Driver.Universal.LanguageString("about_upgrade_failed"));
                }

                else if (e.Data.Contains("Download") && e.Data.Contains("%") && e.Data.Contains("bytes"))
                {
                    // After spaces are removed, the text between the first ']' and the first '%'
                    // is the percentage. For example, "[Download] 45% 1024 bytes" becomes
                    // "[Download]45%1024bytes", then fw[1] is "45%1024bytes" and progress[0] is
                    // "45". int.Parse throws if that text is not an integer.
                    string[] fw = e.Data.Replace(" ", "").Split(']');

                    string[] progress = fw[1].Split('%');

                     this.Dispatcher.Invoke(() =>
                     {
                         // A reported 100 is shown as 99, so the bar never looks finished;
                         // completion is announced only by the separate done line.
                         if (int.Parse(progress[0])==100)
                         {
                             Progress_FW.Value = 99;
                         }
                         else
                         {
                             Progress_FW.Value = int.Parse(progress[0]);
                         }
                     });

                }

                else if (e.Data.ToLower().Contains("download done"))
                {
                    ShowMsgBox(ML9Driver.Universal.LanguageString("about_upgrade_success") + ML9Driver.Universal.LanguageString("about_restart"));
                }

            }
        }

        /// <summary>
        /// Shows an OK-only box on the UI thread. The outcome is told apart by whether the text
        /// contains the restart string: success relaunches the app and shuts down this instance,
        /// and failure restores the page.
        /// </summary>
        private void ShowMsgBox(string details)
        {
            this.Dispatcher.Invoke(() =>
            {
                MessageBoxDemo.Components.MessageBoxHelper.Ask(details, ML9Driver.Universal.LanguageString("tips"),
                    (callback) =>
                    {
                        if (callback == MessageBoxResult.OK)
                        {
                            if (details.Contains(ML9Driver.Universal.LanguageString("about_restart")))
                            {
                                Assembly assem = Assembly.GetEntryAssembly();
                                var path = Directory.GetCurrentDirectory();
                                // The relaunch uses the current working directory plus QuickName,
                                // not the application base directory used elsewhere.
                                Process p = Process.Start(path + "\\" + QuickName);
                                Application.Current.Shutdown();
                            }
                            else
                            {
                                // Only the mouse button is re-enabled here; the dongle button
                                // stays disabled until InitDongleFwData runs again on a visibility
                                // change or DEVICEREFRESH.
                                Btn_FwUpgrade.IsEnabled = true;

                                Progress_FW.Visibility = Visibility.Hidden;
                                Lbl_Tips.Visibility = Visibility.Hidden;

                                ML9Driver.Common.Config.isFwUpdating = false;
                                CZNotification.Post("UPDATEENABLE", true);
                            }

                        }
                    },
                    MessageBoxWindow.ButtonType.OK);
            });


        }


        /// <summary>
        /// Sets the global updating flag and posts UPDATEENABLE false before disabling both upgrade
        /// buttons, so a second flash cannot be started from this page while one is running.
        /// </summary>
        private void ShowUpdateUI(string details)
        {
            ML9Driver.Common.Config.isFwUpdating = true;
            CZNotification.Post("UPDATEENABLE", false);

            Btn_FwUpgrade.IsEnabled = false;
            Btn_DongleUpgrade.IsEnabled = false;

            Progress_FW.Visibility = Visibility.Visible;
            Lbl_Tips.Visibility = Visibility.Visible;

            Lbl_Tips.Content = details;
        }

        /// <summary>
        /// Stores the checkbox state, rewrites every line containing "startup=" in
        /// systemsetting.ini as startup=1 or startup=0, and then syncs the Startup-folder shortcut.
        /// </summary>
        private void Check_AutoStartup_Click(object sender, RoutedEventArgs e)
        {
            ML9Driver.Common.Config.isStartup = Check_AutoStartup.IsChecked.Value;

            string targetPath = AppDomain.CurrentDomain.BaseDirectory + "\\systemsetting.ini";
            // The whole file is lowercased and written back that way, and empty lines are dropped.
            // For example, "[Setting]\r\nStartup=0\r\n" becomes "[setting]\r\nstartup=1\r\n" when
            // the box is checked. If the file has no startup line, none is added.
            string str = File.ReadAllText(targetPath).ToLower();
            string[] strs = str.Replace("\n", "").Split('\r');

            string startUpStr = "startup=";
            string dstStr = "";
            foreach (var item in strs)
            {
                if (item == "")
                    continue;
                if (item.Contains(startUpStr))
                {
                    dstStr += startUpStr + (ML9Driver.Common.Config.isStartup ? "1" : "0") + "\r\n";
                }
                else
                {
                    dstStr += item + "\r\n";
                }
            }
            LogHelper.logInfo("原始字符串: \n" + str);
            LogHelper.logInfo("替换后字符串: \n" + dstStr);

            // The file is rewritten before the shortcut is changed, so an exception from the
            // shortcut step leaves the ini already updated.
            File.WriteAllText(targetPath, dstStr);

            SetMeAutoStart(ML9Driver.Common.Config.isStartup);
        }

        /// <summary>
        /// These properties are evaluated on each access, so they always reflect the current user
        /// folders and the running executable.
        /// </summary>
        private string sysStartPath => Environment.GetFolderPath(Environment.SpecialFolder.Startup);
        private const string QuickName = "ML903-NearLink Driver.exe";
        private string appAllPath => System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
        private string desktopPath => Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

        /// <summary>
        /// Turning auto-start on leaves exactly one Startup shortcut whose target is the running
        /// executable: extras after the first are deleted, and one named QuickName is created if
        /// none exists. Turning it off deletes every matching shortcut.
        /// </summary>
        public void SetMeAutoStart(bool onOff = true)
        {
            if (onOff)
            {
                List<string> filePaths = GetQuickFromFolder(sysStartPath, appAllPath);
                if (filePaths.Count >= 2)
                {
                    for (int i = 1; i < filePaths.Count; i++)
                    {
                        DeleteFile(filePaths[i]);
                    }
                }
                else if (filePaths.Count < 1)
                    CreateShortcut(sysStartPath, QuickName, appAllPath, QuickName);
            }
            else
            {
                List<string> filePaths = GetQuickFromFolder(sysStartPath, appAllPath);
                if (filePaths.Count > 0)
                {
                    for (int i = 0; i < filePaths.Count; i++)
                    {
                        DeleteFile(filePaths[i]);
                    }
                }
            }
        }

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="directory">快捷方式目录</param>
        /// <param name="shortcutName">快捷方式名称</param>
        /// <param name="targetPath">目标路径</param>
        /// <param name="description">描述</param>
        /// <param name="iconLocation">图标路径，格式为"可执行文件或DLL路径, 图标索引号"</param>
        private bool CreateShortcut(string directory, string shortcutName, string targetPath,
           string description = null, string iconLocation = null)
        {
            // Creates the directory if needed, then builds the .lnk through the Windows Script
            // Host COM object. The working directory is the target's folder, and the icon defaults
            // to the target itself. Any exception makes the method return false instead of
            // throwing.
            try
            {
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                string shortcutPath = Path.Combine(directory, $"{shortcutName}.lnk");
                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);//创建快捷方式对象
                shortcut.TargetPath = targetPath;//指定目标路径
                shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);//设置起始位置
                shortcut.WindowStyle = 1;//设置运行方式，默认为常规窗口
                shortcut.Description = description;//设置备注
                shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;//设置图标路径
                shortcut.Save();//保存快捷方式

                return true;
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                str = "";
            }
            return false;
        }

        /// <summary>
        /// 从文件路径快捷方式获取
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        private List<string> GetQuickFromFolder(string directory, string targetPath)
        {
            List<string> ss = new List<string>();

            ss.Clear();

            string tarPath = null;

            // Directory.GetFiles throws if the directory does not exist, so callers need an
            // existing folder.
            string[] files = Directory.GetFiles(directory, "*.lnk");
            if (files == null || files.Length < 1)
                return ss;

            for (int i = 0; i < files.Length; i++)
            {
                tarPath = GetAppPathFromQuick(files[i]);
                if (tarPath == targetPath)
                {
                    ss.Add(files[i]);
                }

            }

            return ss;
        }

        /// <summary>
        /// 快捷方式路径提取应用路径
        /// </summary>
        /// <param name="shortcutPath"></param>
        /// <returns></returns>
        private string GetAppPathFromQuick(string shortcutPath)
        {
            if (File.Exists(shortcutPath))
            {
                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);//创建快捷方式对象

                return shortcut.TargetPath;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Deletes the path recursively as a directory only when its attributes are exactly
        /// Directory; any other value is deleted as a file.
        /// </summary>
        private void DeleteFile(string path)
        {
            FileAttributes attr = File.GetAttributes(path);
            if (attr == FileAttributes.Directory)
            {
                Directory.Delete(path, true);
            }
            else
            {
                File.Delete(path);
            }
        }


        /// <summary>
        /// Creates a desktop shortcut to appPath only when desktopPath has no shortcut targeting it
        /// yet; the description is always QuickName.
        /// </summary>
        public void CreateDesktopQuick(string desktopPath = "", string quickName = "", string appPath = "")
        {

            List<string> appPaths = GetQuickFromFolder(desktopPath, appPath);
            if (appPaths.Count < 1)
            {
                // 创建桌面快捷方式
                CreateShortcut(desktopPath, quickName, appPath, QuickName);

            }
        }
    }

}
