/*
 * Shows the connected device's firmware and dongle versions, upgrades either one by running an
 * external BurnTool process, and manages the program's auto-start shortcut. The constructor scans
 * the fw and dongle folders once for a .bin file and takes its version from the file name. Each
 * time the page becomes visible, the labels and upgrade buttons are refreshed from
 * Config.CurrentDevice. An upgrade click compares the file version with the device version and
 * asks for confirmation, then ShowUpdateUI locks the UI and StartOTA launches BurnTool, whose
 * output lines drive the progress bar and a result dialog. Other parts of the app are told about
 * upgrades through Config.isFwUpdating and the UPDATEENABLE notification, and the auto-start
 * checkbox rewrites systemsetting.ini and adds or removes a shortcut in the Startup folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Media;
using IWshRuntimeLibrary;
using System.Windows.Markup;
using System.Windows.Threading;
using ML903SNearLink.Common;
using ML9Driver;
using MessageBoxDemo;
using MessageBoxDemo.Components;

namespace ML903SNearLink
{
    /// <summary>
    /// PageAbout.xaml 的交互逻辑
    /// </summary>
    public partial class PageAbout : Page
    {
        private static PageAbout _instance;
        public static PageAbout instance
        {
            get
            {
                // Created on first access; later accesses return the same page. The constructor is
                // public, so other instances can still be made directly.
                _instance = _instance != null ? _instance : new PageAbout();
                return _instance;
            }
        }

        #region 固件升级
        /// <summary>
        /// Set by FindFilePath, which also returns the same value into mouseFilePath; the two
        /// fields end up holding the same full path.
        /// </summary>
        string mouseFileName = "";
        string dongleFileName = "";
        string mouseFilePath = "";
        string mouseFileFwVer = "";

        string dongleFilePath = "";
        string dongleFileFwVer = "";
        #endregion

        #region 开机启动相关
        /// <summary>
        /// CreateShortcut appends ".lnk", so the shortcut file is named "ML903-NearLink
        /// Driver.exe.lnk". The same text is also used as the shortcut description.
        /// </summary>
        const string QuickName = "ML903-NearLink Driver.exe";
        /// <summary>
        /// These properties are re-evaluated on every access rather than cached.
        /// </summary>
        private string sysStartPath => Environment.GetFolderPath(Environment.SpecialFolder.Startup);
        private string appAllPath => Process.GetCurrentProcess().MainModule.FileName;
        private string desktopPath => Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        #endregion

        public PageAbout()
        {
            // The firmware files are scanned only here, so .bin files added to the folders later
            // are not seen by this instance.
            InitializeComponent();

            // 初始化固件方法调用
            InitFwFileDatas();
        }

        #region 界面事件
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The ENABLE notification carries a bool that enables or disables the whole page, for
            // example while another operation runs.
            CZNotification.Add("ENABLE", delegate (object obj)
            {
                IsEnabled = ((bool)obj);
            });
            // Rebuilds both version labels and upgrade button states whenever the device list
            // changes.
            CZNotification.Add("DEVICEREFRESH", delegate (object obj)
            {
                // 在主线程中实行更新，否则pageDpi&Key界面会卡住
                this.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        InitMouseFwData();
                        InitDongleFwData();
                    }));
            });
            // 升级等相关控件初始化
            Progress_FW.Visibility = Visibility.Hidden;
            Lbl_Tips.Visibility = Visibility.Hidden;
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when the page becomes visible, not when it is hidden.
            if ((bool)e.NewValue)
            {
                label_device_name.Content = Universal.LanguageString("about_device_name") + " " + Config.CurrentDevice.name;
                InitMouseFwData();
                InitDongleFwData();
                Check_AutoStartup.IsChecked = ML9Driver.Common.Config.isStartup;
            }
        }
        #endregion

        #region 设备固件相关操作
        void InitMouseFwData()
        {
            label_fw.Content = Universal.LanguageString("about_fw_ver") + " " + Config.CurrentDevice.mainDeviceInfo.ver;
            //检查固件版本是否可用
            if (Config.CurrentDevice.mainDeviceInfo.ver.Replace("0", "").Replace(".", "").Length == 0)
            {
                Btn_FwUpgrade.IsEnabled = false;
            }
            else
            {
                Btn_FwUpgrade.IsEnabled = true;
            }
        }
        void InitDongleFwData()
        {
            label_dongle_fw.Content = Universal.LanguageString("about_dongle_fw_ver") + " " + Config.CurrentDevice.dongleDeviceInfo.ver;
            //检查适配器版本是否可用
            if (Config.CurrentDevice.dongleDeviceInfo.ver.Replace("0", "").Replace(".", "").Length == 0)
            {
                // Same zero-and-dot test as for the mouse, applied to the dongle version.
                Btn_DongleUpgrade.IsEnabled = false;
            }
            else
            {
                Btn_DongleUpgrade.IsEnabled = true;
            }
        }

        #region 固件升级操作
        //获取固件文件，目前固件升级方式 手动放入固件目录
        //V+二个.X
        void InitFwFileDatas()
        {
            // Order matters: FindFilePath fills mouseFileName and dongleFileName, which the
            // GetFwVerFromBin calls read next.
            mouseFilePath = FindFilePath();
            mouseFileFwVer = GetFwVerFromBin(mouseFileName);
            dongleFilePath = FindFilePath(false);
            dongleFileFwVer = GetFwVerFromBin(dongleFileName, false);
        }

        /// <summary>
        /// Returns the full path of the chosen .bin file. If no file qualifies, it returns the
        /// folder path itself. Directory.GetFiles throws if the folder does not exist.
        /// </summary>
        string FindFilePath(bool isMouse = true)
        {
            string filePath = "";
            if (isMouse)
            {
                filePath = Config.rootPath + "\\fw";
                string[] strs = Directory.GetFiles(filePath, "*.bin");
                string regex = @"V(\d+\.\d+\.\d+)";
                foreach (string item in strs)
                {
                    if (item != null)
                    {
                        // The regex is tested against the full path, so a V-number in a folder
                        // name also matches. When several files match, the last one in enumeration
                        // order wins, e.g. "fw\ML903_V1.2.3.bin".
                        Match matchs = Regex.Match(item, regex);
                        if (item != null && matchs.Success)
                        {
                            filePath = item;
                        }
                    }
                }
                mouseFileName = filePath;
            }
            else
            {
                filePath = Config.rootPath + "\\dongle";
                string[] strs = Directory.GetFiles(filePath, "*.bin");
                foreach (string item in strs)
                {
                    if (item != null)
                    {
                        // For the dongle, the last .bin file is taken with no check on its name.
                        filePath = item;
                    }
                }
                dongleFileName = filePath;
            }
            return filePath;
        }

        string GetFwVerFromBin(string FileName, bool isMouse = true)
        {
            string fwInfoVer = "";
            string regex = @"V(\d+\.\d+\.\d+)";
            string y = FileName;
            Match match = Regex.Match(y, regex);
            if (match.Success)
            {
                fwInfoVer = match.Groups[1].Value;
                fwInfoVer += ".0";
            }
            return fwInfoVer;
        }

        void UpdateMouseFwBtnData()
        {
            bool version_if = false;
            if (mouseFileFwVer != "")
            {
                version_if = new Version(mouseFileFwVer) > new Version(Config.CurrentDevice.mainDeviceInfo.ver);
            }
            // Reached when no versioned file was found or when the file is not newer; only an
            // informational dialog is shown.
            if (!version_if)
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info((string)Application.Current.Resources["about_fw_upgrade_unable3"], Universal.LanguageString("tips"), delegate (MessageBoxResult callback)
                {
                }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            MessageBoxDemo.Components.MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_fw_upgrade_confirm"], mouseFileFwVer), Universal.LanguageString("tips"), delegate (MessageBoxResult callback)
            {
                if (callback == MessageBoxResult.OK)
                {
                    // The "\r\n" fills the resource's placeholder to break the tip text onto two
                    // lines.
                    ShowUpdateUI(string.Format((string)Application.Current.Resources["about_fw_updating"], "\r\n"));
                    // ShowUpdateUI runs first so the buttons are disabled and isFwUpdating is set
                    // before BurnTool starts.
                    StartOTA();
                }
                else
                {
                    return;
                }
            }, MessageBoxWindow.ButtonType.OKCancel);
        }

        void UpdateDongleFwBtnData()
        {
            bool version_if = false;
            if (dongleFileFwVer != "")
            {
                // Same comparison as the mouse path, against the dongle's reported version.
                version_if = new Version(dongleFileFwVer) > new Version(Config.CurrentDevice.dongleDeviceInfo.ver);
            }
            if (!version_if)
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info(Universal.LanguageString("about_fw_upgrade_unable3"), Universal.LanguageString("tips"), delegate (MessageBoxResult callback)
                {
                }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            MessageBoxDemo.Components.MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_dongle_fw_upgrade_confirm"], dongleFileFwVer), Universal.LanguageString("tips"), delegate (MessageBoxResult callback)
            {
                if (callback == MessageBoxResult.OK)
                {
                    ShowUpdateUI(string.Format((string)Application.Current.Resources["about_dongle_fw_updating"], "\r\n"));
                    // false selects dongleFilePath and the dongle PID in StartOTA.
                    StartOTA(false);
                }
                else
                {
                    return;
                }
            }, MessageBoxWindow.ButtonType.OKCancel);
        }
        #endregion

        #endregion

        #region 自动更新
        //使用BurnTool升级
        void StartOTA(bool isMouse = true)
        {
            // Starts BurnTool and returns at once; progress and the result come back only through
            // the output events attached below.
            LogHelper.logInfo("StartOTA");

            Progress_FW.Value = 0;
            string fwFilepath = isMouse ? mouseFilePath : dongleFilePath;
            string VID = "0x369b";
            // "X4" gives four uppercase hex digits, so a PID of 0x1A2 becomes "01A2" and then
            // "0x01A2" on the command line.
            string pid = Config.CurrentDevice.mainDeviceInfo.pid.ToString("X4");
            string mouse_pid = "0x" + pid;
            string pid_d = Config.CurrentDevice.dongleDeviceInfo.pid.ToString("X4");
            string dongle_pid = "0x" + pid_d;
            string ota_pid = isMouse ? mouse_pid : dongle_pid;

            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
            info.FileName = AppDomain.CurrentDomain.BaseDirectory + @"\BurnTool\BurnTool.exe";
            //RF 设备固件升级
            info.Arguments = "-bs25dfu -vid:" + VID + " -pid:" + ota_pid + " -usage:0x01 -usagepage:0xffb1 -bin:" + "\"" + fwFilepath + "\"";
            info.CreateNoWindow = true;
            // Redirecting the standard streams requires UseShellExecute to be false, which is set
            // below.
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.RedirectStandardInput = true;
            info.WindowStyle = ProcessWindowStyle.Hidden;
            info.UseShellExecute = false;
            info.Verb = "RunAs";
            Process p = new Process();
            p.StartInfo = info;
            p.OutputDataReceived += P_OutputDataReceived;
            p.ErrorDataReceived += P_ErrorDataReceived;
            p.EnableRaisingEvents = true;
            p.Start();
            // The asynchronous reads can only begin after Start. Their callbacks run on background
            // threads, which is why the handlers go through the Dispatcher.
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
        }

        /// <summary>
        /// Error output is only logged; it never changes the UI or ends the upgrade.
        /// </summary>
        private void P_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                LogHelper.logInfo(e.Data);
            }
        }

        private void P_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                LogHelper.logInfo(e.Data.ToString());
                // Checked in this order: failure text first, then progress lines, then completion.
                // The "failed" match is case-sensitive, while "download done" is compared in lower
                // case.
                if (e.Data.Contains("failed") || e.Data.Contains("Error during download"))
                {
                    ShowMsgBox(Universal.LanguageString("about_upgrade_failed"));
                }
                else if (e.Data.Contains("Download") && e.Data.Contains("%") && e.Data.Contains("bytes"))
                {
                    // Spaces are removed, and the text between the first ']' and the first '%' is
                    // read as the percentage. For example, "[Download] 45% (1024 bytes)" becomes
                    // "45%(1024bytes)" after the bracket, giving 45. int.Parse throws if that text
                    // is not only digits.
                    string[] str = e.Data.Replace(" ", "").Split(new char[] { ']' });
                    string[] progress = str[1].Split('%');
                    //刷新界面上文件传输进度
                    this.Dispatcher.Invoke(
                        // 在主线程中实行更新，否则pageDpi&Key界面会卡住
                    new Action(() =>
                    {
                        if (int.Parse(progress[0]) == 100)
                        {
                            // 100% is held at 99 so that completion is shown only by the "download
                            // done" dialog.
                            Progress_FW.Value = 99;
                        }
                        else
                        {
                            Progress_FW.Value = int.Parse(progress[0]);
                        }
                    }));
                }
                else if (e.Data.ToLower().Contains("download done"))
                {
                    // The restart text is appended on purpose: ShowMsgBox looks for it to choose
                    // between relaunching the app and restoring the UI.
                    ShowMsgBox(Universal.LanguageString("about_upgrade_success") + Universal.LanguageString("about_restart"));
                }
            }
        }

        private void ShowMsgBox(string details)
        {
            // Called from BurnTool output threads, so the dialog is marshalled to the UI thread.
            this.Dispatcher.Invoke(
                        // 在主线程中实行更新，否则pageDpi&Key界面会卡住
            new Action(() =>
            {
                MessageBoxHelper.Ask(details, Universal.LanguageString("tips"), delegate (MessageBoxResult callback)
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        if (details.Contains(Universal.LanguageString("about_restart")))
                        {
                            // The executable path is resolved against the process working
                            // directory, not the application folder.
                            string allPath = Directory.GetCurrentDirectory() + "\\ML903-NearLink Driver.exe";
                            Process.Start(allPath);
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            // Only the mouse upgrade button is re-enabled here; the dongle button
                            // stays disabled until InitDongleFwData runs again.
                            Btn_FwUpgrade.IsEnabled = true;
                            Progress_FW.Visibility = Visibility.Hidden;
                            Lbl_Tips.Visibility = Visibility.Hidden;
                            ML9Driver.Common.Config.isFwUpdating = false;
                            // Clears the upgrade lock posted by ShowUpdateUI. This runs only when
                            // the dialog returns OK.
                            CZNotification.Post("UPDATEENABLE", true);
                        }
                    }
                }, MessageBoxWindow.ButtonType.OK);
            }));
        }

        //升级时ui上的相关操作
        private void ShowUpdateUI(string details)
        {
            //固件正在升级
            ML9Driver.Common.Config.isFwUpdating = true;
            // Must run on the UI thread because it touches controls; both callers invoke it from a
            // dialog callback.
            CZNotification.Post("UPDATEENABLE", false);
            Btn_FwUpgrade.IsEnabled = false;
            Btn_DongleUpgrade.IsEnabled = false;
            Progress_FW.Visibility = Visibility.Visible;
            Lbl_Tips.Visibility = Visibility.Visible;
            Lbl_Tips.Content = details;
        }
        #endregion

        #region 按钮事件
        private void Btn_FwUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // Only the mouse upgrade requires Config.isOpenMouse; the dongle button has no such
            // check.
            if (!Config.isOpenMouse)
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["about_fw_upgrade_unable1"], "\r\n"), Universal.LanguageString("tips"), delegate (MessageBoxResult callback)
                {
                }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            else
            {
                UpdateMouseFwBtnData();
            }
        }
        private void Btn_DongleUpgrade_Click(object sender, RoutedEventArgs e)
        {
            UpdateDongleFwBtnData();
        }

        private void Check_AutoStartup_Click(object sender, RoutedEventArgs e)
        {
            ML9Driver.Common.Config.isStartup = Check_AutoStartup.IsChecked.Value;
            string settingPath = AppDomain.CurrentDomain.BaseDirectory + @"\systemsetting.ini";

            // The whole file is lowercased, so every line is written back in lower case. Blank
            // lines are dropped, and each line containing "startup=" is replaced entirely. For
            // example, "Language=EN\r\nStartup=0\r\n" becomes "language=en\r\nstartup=1\r\n". If
            // no such line exists, none is added.
            string str = System.IO.File.ReadAllText(settingPath).ToLower();
            string[] strArray = str.Replace("\n", "").Split('\r');
            string aimStr = "startup=";
            string result = "";

            foreach (var item in strArray)
            {
                if (item == string.Empty)
                {
                    continue;
                }

                if (!item.Contains(aimStr))
                {
                    result += item + "\r\n";
                }
                else
                {
                    result += aimStr + (ML9Driver.Common.Config.isStartup ? "1" : "0") + "\r\n";
                }
            }

            LogHelper.logInfo("原始字符串: \n" + str);
            LogHelper.logInfo("替换后字符串: \n" + result);

            // The ini file is saved before the shortcut is changed, so a failure while changing
            // the shortcut leaves the setting already saved.
            System.IO.File.WriteAllText(settingPath, result);
            SetMeAutoStart(ML9Driver.Common.Config.isStartup);
        }

        #endregion

        #region 自动开机

        /// <summary>
        /// 设置程序开机自启动
        /// </summary>
        /// <param name="onOff">是否设置开机启动</param>
        public void SetMeAutoStart(bool onOff = true)
        {
            // Matches shortcuts in the Startup folder by exact target path. When turned on, it
            // keeps the first of several matches and deletes the rest, creates one if none exist,
            // and leaves a single match untouched. When turned off, it deletes every match.
            if (onOff)
            {
                #region 快捷方式操作模式 此方式不会修改我硬盘中面的文件夹下面的内容
                List<string> desktopQuickList = GetQuickFromFolder(sysStartPath, appAllPath);
                if (desktopQuickList.Count >= 2)
                {
                    for (int i = 1; i < desktopQuickList.Count; i++)
                    {
                        DeleteFile(desktopQuickList[i]);
                    }
                }
                else if (desktopQuickList.Count < 1)
                {
                    //创建常用软件的快捷方式
                    CreateShortcut(sysStartPath, QuickName, appAllPath, QuickName);
                }
                #endregion
            }
            else
            {
                #region 快捷方式操作模式 此方式不会修改我硬盘中面的文件夹下面的内容
                List<string> desktopQuickList = GetQuickFromFolder(sysStartPath, appAllPath);
                if (desktopQuickList.Count > 0)
                {
                    for (int i = 0; i < desktopQuickList.Count; i++)
                    {
                        DeleteFile(desktopQuickList[i]);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="directory">需要你将快捷方式创建后要保存到的路径</param>
        /// <param name="shortcutName">快捷中的名字，如不修改Shortcut默认为快捷方式名字</param>
        /// <param name="targetPath">需要创建快捷方式的程序路径</param>
        /// <param name="description">在快捷方式中可显示为备注 默认为targetPath</param>
        /// <param name="iconLocation">快捷方式的新图标的位置。 可以是文件路径或完全限定路径</param>
        /// <returns>创建成功返回true 失败返回false</returns>
        private bool CreateShortcut(string directory, string shortcutName, string targetPath,
            string description = null, string iconLocation = null)
        {
            // Any exception, including COM errors from WSH, leads to a false return and the error
            // message is discarded.
            try
            {
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                string shortcutPath = Path.Combine(directory, string.Format("{0}.lnk", shortcutName));
                WshShell shell = new WshShell();
                // For a path that does not exist yet, this creates an in-memory shortcut; nothing
                // is written until Save.
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);
                shortcut.TargetPath = targetPath;                                              //目标路径
                shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);                    //工作路径
                shortcut.WindowStyle = 1;                                                         //目标应用程序的窗口状态 分为普通[1]、最大化[2]、最小化[7]
                shortcut.Description = description;                                              //描述
                // With no icon given, the target executable's own icon is used.
                shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;                  //快捷方式图标                                    
                shortcut.Save(); //必须调用Save方法 该快捷方式才会被保存成功
                return true;
            }
            catch (Exception ex)
            {
                string strErrorMsg = ex.Message;
                strErrorMsg = "";
                //创建快捷方式失败
                return false;
            }
        }

        /// <summary>
        /// 在指定的文件夹中查找指向目标程序的快捷方式
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        private List<string> GetQuickFromFolder(string directory, string targetPath)
        {
            // Only .lnk files directly in the folder are checked. The target comparison is an
            // exact, case-sensitive string match.
            List<string> fileList = new List<string>();
            fileList.Clear();
            string appPath = null;

            //在指定目录下查找快捷方式
            string[] files = Directory.GetFiles(directory, "*.lnk");

            if (files == null || files.Length < 1)
            {
                return fileList;
            }

            for (int i = 0; i < files.Length; i++)
            {
                appPath = GetAppPathFromQuick(files[i]);
                if (appPath == targetPath)
                {
                    fileList.Add(files[i]);
                }
            }

            return fileList;
        }

        /// <summary>
        /// 从快捷方式中返回快捷方式所指向的应用程序的地址
        /// </summary>
        /// <param name="shortcutPath">快捷方式文件地址</param>
        /// <returns>快捷方式所指向的应用程序的地址</returns>
        private string GetAppPathFromQuick(string shortcutPath)
        {
            // Opening an existing .lnk through WshShell reads it without changing it. A missing
            // file yields "", which never equals a real target path.
            if (System.IO.File.Exists(shortcutPath))
            {
                WshShell shell = new WshShell();
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);
                return shortcut.TargetPath;
            }
            else
            {
                //快捷方式不存在 
                return "";
            }
        }

        /// <summary>
        /// 删除文件或文件夹
        /// </summary>
        /// <param name="path"></param>
        private void DeleteFile(string path) //此方法可以自动判断是文件还是文件夹
        {
            // The equality test is true only when Directory is the sole attribute; any other
            // combination takes the File.Delete branch. The callers here always pass .lnk files.
            FileAttributes attr = System.IO.File.GetAttributes(path);
            if (attr == FileAttributes.Directory)
            {
                Directory.Delete(path, true);
            }
            else
            {
                System.IO.File.Delete(path);
            }
        }

        /// <summary>
        /// 创建指定快捷方式
        /// </summary>
        /// <param name="desktopPath">快捷方式保存的位置</param>
        /// <param name="quickName">快捷方式的名称    软件名称</param>
        /// <param name="appPath">打开应用程序的位置    程序绝对路径</param>
        public void CreateDesktopQuick(string desktopPath = "", string quickName = "", string appPath = "")
        {
            // A shortcut is created only if none in the folder already points at appPath.
            // QuickName is always used as the description, whatever quickName is. The empty-string
            // defaults cannot be used as they are, because Directory.GetFiles rejects an empty
            // path.
            List<string> desktopQuickList = GetQuickFromFolder(desktopPath, appPath);
            if (desktopQuickList.Count < 1)
            {
                //创建常用软件的快捷方式
                CreateShortcut(desktopPath, quickName, appPath, QuickName);
            }
        }
        #endregion
    }
}
