/*
 * Shows the firmware versions of the connected device and its dongle, runs firmware upgrades
 * through an external BurnTool process, and turns start-up with Windows on or off. At construction
 * the page scans the fw and dongle folders under Config.rootPath for .fwpkg packages and takes
 * each package's version from its file name. An upgrade click compares that version with the
 * device's reported version and asks for confirmation. It then starts BurnTool, switches the
 * device into DFU mode, and parses the tool's console output to drive the progress bar and the
 * final message. The auto-start checkbox rewrites the startup= line in systemsetting.ini and adds
 * or removes the matching shortcut in the user's Startup folder.
 */
using ML9Driver;
using TorroBex.Common;
using MessageBoxDemo.Components;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace TorroBex
{
    /// <summary>
    /// PageAbout.xaml 的交互逻辑
    /// </summary>
    public partial class PageAbout : Page
    {
        /// <summary>
        /// Used as the shortcut name, the shortcut description, and the executable name started
        /// from the current directory after a successful upgrade.
        /// </summary>
        private const string QuickName = "ML903-NearLink Driver.exe";
        /// <summary>
        /// Created on the first access and then reused, so every caller that goes through this
        /// property shares one page and its upgrade state.
        /// </summary>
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
        private static PageAbout _instance;

        /// <summary>
        /// The fw and dongle file names and paths are filled once by InitFwFileDatas; the versions
        /// built from them stay fixed for the page's lifetime.
        /// </summary>
        private string mouseFileName = "";
        private string dongleFileName = "";
        private string mouseFilePath = "";
        private string mouseFileFwVer = "";
        private string dongleFilePath = "";
        private string dongleFileFwVer = "";
        /// <summary>
        /// Replaced each time BurnTool prints "done!"; the older timer is stopped and closed first.
        /// </summary>
        private System.Timers.Timer timerDone = null;
        /// <summary>
        /// Set to false when "done!" is seen and back to true by any later non-empty output line,
        /// so timerDone_Tick reports success only after the output has gone quiet.
        /// </summary>
        private bool logContinue = true;
        public PageAbout()
        {
            InitializeComponent();
            // Runs in the constructor, so the package folders are scanned only once per page
            // instance.
            InitFwFileDatas();
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // ENABLE enables or disables the whole page; DEVICEREFRESH redraws both version labels
            // on the UI thread, because the labels are WPF controls.
            CZNotification.Add("ENABLE", (x) => IsEnabled = ((bool)x));
            CZNotification.Add("DEVICEREFRESH", (x) =>
            {
                Dispatcher.Invoke(() =>
                {
                    InitMouseFwData();
                    InitDongleFwData();
                });
            });
            // The progress bar and tip label stay hidden until ShowUpdateUI shows them.
            Progress_FW.Visibility = Visibility.Hidden;
            Lbl_Tips.Visibility = Visibility.Hidden;
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Refreshes everything only when the page becomes visible, so switching devices
            // elsewhere is picked up when the user returns here.
            if ((bool)e.NewValue)
            {
                label_device_name.Content = Universal.LanguageString("about_device_name") + " " + Config.CurrentDevice.name;
                InitMouseFwData();
                InitDongleFwData();
                Check_AutoStartup.IsChecked = ML9Driver.Common.Config.isStartup;
            }
        }
        private void InitMouseFwData()
        {
            label_fw.Content = Universal.LanguageString("about_fw_ver") + " " + Config.CurrentDevice.mainDeviceInfo.ver;
            // A version made only of zeros and dots means no usable version, e.g. "0.0.0" becomes
            // "" and the button is disabled, while "1.0.2" becomes "12" and it stays enabled.
            if (Config.CurrentDevice.mainDeviceInfo.ver.Replace("0", "").Replace(".", "").Length == 0)
            {
                Btn_FwUpgrade.IsEnabled = false;
            }
            else
            {
                Btn_FwUpgrade.IsEnabled = true;
            }
        }
        private void InitDongleFwData()
        {
            label_dongle_fw.Content = Universal.LanguageString("about_dongle_fw_ver") + " " + Config.CurrentDevice.dongleDeviceInfo.ver;
            // Same zero-version test as InitMouseFwData, applied to the dongle's version and
            // button.
            if (Config.CurrentDevice.dongleDeviceInfo.ver.Replace("0", "").Replace(".", "").Length == 0)
            {
                Btn_DongleUpgrade.IsEnabled = false;
            }
            else
            {
                Btn_DongleUpgrade.IsEnabled = true;
            }
        }
        private void InitFwFileDatas()
        {
            // FindFilePath must run before GetFwVerFromFwpkg, because it is what sets
            // mouseFileName and dongleFileName.
            mouseFilePath = FindFilePath();
            mouseFileFwVer = GetFwVerFromFwpkg(mouseFileName);
            dongleFilePath = FindFilePath(false);
            dongleFileFwVer = GetFwVerFromFwpkg(dongleFileName, false);
        }

        /// <summary>
        /// 文件夹下查找固件
        /// </summary>
        /// <param name="isMouse"></param>
        /// <returns></returns>
        private string FindFilePath(bool isMouse = true)
        {
            string filePath = "";
            if (isMouse)
            {
                // The folder path is the starting value; if the folder holds no .fwpkg file, the
                // folder path itself is returned and used as the file name below.
                filePath = Config.rootPath + "\\fw";
                string[] files = Directory.GetFiles(filePath, "*.fwpkg");
                // Each non-null entry overwrites filePath, so the last path returned by GetFiles
                // is the one used.
                foreach (string s in files)
                {
                    if (s != null)
                    {
                        filePath = s;
                    }
                }
                // Strips the folder prefix to leave the bare file name, e.g.
                // rootPath\fw\ABC_V1.23.fwpkg gives ABC_V1.23.fwpkg; with no package found nothing
                // matches and the full folder path remains.
                mouseFileName = filePath.Replace(Config.rootPath + "\\fw\\", "");
            }
            else
            {
                filePath = Config.rootPath + "\\dongle";
                string[] files = Directory.GetFiles(filePath, "*.fwpkg");
                foreach (string s in files)
                {
                    if (s != null)
                    {
                        filePath = s;
                    }
                }
                dongleFileName = filePath.Replace(Config.rootPath + "\\dongle\\", "");
            }
            return filePath;
        }

        /// <summary>
        /// 从文件名里读取固件版本
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        private string GetFwVerFromFwpkg(string FileName,bool isMouse = true)
        {
            // An empty result means no version was found, and both upgrade clicks refuse to
            // upgrade in that case.
            string fwVer = "";
            // Takes the first "V" followed by two dot-separated numbers, e.g. ABC_V1.23.fwpkg
            // captures 1.23; only major.minor comes from the name.
            string pattern = @"V(\d+\.\d+)";
            string input = FileName;
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(input, pattern);
            if (match.Success)
            {
                fwVer = match.Groups[1].Value;
                // Pads the value to four parts so System.Version can parse it and compare it with
                // the device version, e.g. 1.23 becomes 1.23.0.0.
                fwVer = fwVer + ".0.0";
            }
            return fwVer;
        }
        #region 点击事件
        /// <summary>
        /// 固件升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_FwUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // The main device upgrade needs Config.isOpenMouse; otherwise the user only gets an
            // information box.
            if (!Config.isOpenMouse)
            {
                MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["about_fw_upgrade_unable1"],"\r\n"), Universal.LanguageString("tips"), (a) => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            if(mouseFileFwVer=="" || new Version(mouseFileFwVer) <= new Version(Config.CurrentDevice.mainDeviceInfo.ver))
            {
                MessageBoxHelper.Info((string)Application.Current.Resources["about_fw_upgrade_unable3"], Universal.LanguageString("tips"), (a) => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            // The OTA starts only from the OK branch of the confirmation callback, and
            // ShowUpdateUI runs first so the buttons are locked before BurnTool starts.
            MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_fw_upgrade_confirm"], mouseFileFwVer), Universal.LanguageString("tips"), (MessageBoxResult callback) => {
                if (callback == MessageBoxResult.OK)
                {
                    ShowUpdateUI(string.Format((string)Application.Current.Resources["about_fw_updating"], "\r\n"));
                    StartOTA(true);
                }
            }, MessageBoxWindow.ButtonType.OKCancel);
        }
        /// <summary>
        /// dongle固件升级
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_DongleUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // Same package-versus-device check as the main upgrade, but against the dongle's
            // reported version.
            if (dongleFileFwVer == "" || new Version(dongleFileFwVer) <= new Version(Config.CurrentDevice.dongleDeviceInfo.ver))
            {
                MessageBoxHelper.Info(Universal.LanguageString("about_fw_upgrade_unable3"), Universal.LanguageString("tips"), (a) => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_dongle_fw_upgrade_confirm"], dongleFileFwVer), Universal.LanguageString("tips"), (MessageBoxResult callback) => {
                if (callback == MessageBoxResult.OK)
                {
                    ShowUpdateUI(string.Format((string)Application.Current.Resources["about_dongle_fw_updating"], "\r\n"));
                    StartOTA(false);
                }
            }, MessageBoxWindow.ButtonType.OKCancel);
        }

        /// <summary>
        /// 开始OTA
        /// </summary>
        private void StartOTA(bool isMouse = true)
        {
            LogHelper.logInfo("StartOTA");
            // Resets the bar so a second upgrade in the same session starts from zero.
            Progress_FW.Value = 0;
            string vid;
            string pid;
            string filePath;
            vid = "0x1111";
            // The package path and PID come from the target chosen by isMouse; the VID is the same
            // for both targets.
            filePath = isMouse ? mouseFilePath : dongleFilePath;
            // PIDs are formatted as four uppercase hex digits with a 0x prefix, e.g. 418 becomes
            // 0x01A2.
            string mousePid = "0x" + Config.CurrentDevice.mainDeviceInfo.pid.ToString("X4");
            string donglePid = "0x" + Config.CurrentDevice.dongleDeviceInfo.pid.ToString("X4");
            pid = isMouse ? mousePid : donglePid;

            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\BurnTool\\BurnTool.exe";
            // Passes the HID DFU mode, the device IDs, the usage and usage page, the quoted
            // package path, and console mode on the command line, so the tool's progress can be
            // read from standard output.
            info.Arguments = "-hiddfu -vid:" + vid + " -pid:" + pid + " -usage:0x01 -usagepage:0xffb2 -bin:\"" + filePath + "\" -console";
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.RedirectStandardInput = true;
            info.WindowStyle = ProcessWindowStyle.Hidden;//隐藏运行
            info.UseShellExecute = false;
            info.Verb = "RunAs";

            Process p = new Process();
            p.StartInfo = info;
            // Both handlers run on thread-pool threads, so anything they do to controls goes
            // through the Dispatcher.
            p.OutputDataReceived += new DataReceivedEventHandler(P_OutputDataReceived);
            p.ErrorDataReceived += new DataReceivedEventHandler(P_ErrorDataReceived);
            p.EnableRaisingEvents = true;
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            // Blocks the calling (UI) thread for half a second after BurnTool starts, before
            // set_DFU_function is sent, so the command goes out only after the tool has been
            // started.
            System.Threading.Thread.Sleep(500);

            // The device ID passed to set_DFU_function selects which unit, the main device or the
            // dongle, is switched into DFU mode.
            if (isMouse)
            {
                int deviceId = Config.CurrentDevice.mainDeviceInfo.deviceId;
                LogHelper.logInfo("set_DFU_function:Mouse");
                HidMouseList.set_DFU_function(deviceId);
            }
            else
            {
                int deviceId = Config.CurrentDevice.dongleDeviceInfo.deviceId;
                LogHelper.logInfo("set_DFU_function:Dongle");
                HidMouseList.set_DFU_function(deviceId);
            }

        }


        private void P_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null Data marks the end of the stream and is not logged.
            if(e.Data!=null)
                LogHelper.logInfo(e.Data);
        }

        private async void P_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {

            // Blank lines and the separator line of equals signs are dropped before any checks.
            if (e.Data != null && e.Data.ToString() != "" && e.Data.ToString()!= "======================================================")
            {
                string logInfo = e.Data.ToString().ToLower();
                LogHelper.logInfo(e.Data.ToString());
                if (logInfo.Length != 0)
                {
                    // Any real output after "done!" marks the tool as still active, which stops
                    // the pending timer tick from reporting success.
                    logContinue = true;
                }
                // Matching is case-insensitive on the lowered line, and any line containing
                // failed, error or no dfu ends with the failure box.
                if(logInfo.Contains("failed") || logInfo.Contains("error") || logInfo.Contains("no dfu"))
                {
                    ShowMsgBox(Universal.LanguageString("about_upgrade_failed"));
                    return;
                }
                if (logInfo.Contains("download") && e.Data.Contains("%") && e.Data.Contains("bytes"))
                {
                    // Parses percentage lines by removing spaces, taking the text after the first
                    // ']' and the text before '%', e.g. "[dl] 45% 1000 bytes" becomes
                    // "45%1000bytes" and then 45.
                    string[] values = e.Data.Replace(" ", "").Split(']');
                    string[] progress = values[1].Split('%');
                    Dispatcher.Invoke(() =>
                    {
                        Progress_FW.Value = int.Parse(progress[0]);
                    });
                }
                else if (logInfo.Contains("done!"))
                {
                    // A repeated "done!" replaces the pending timer rather than adding a second
                    // one.
                    if (timerDone != null)
                    {
                        timerDone.Stop();
                        timerDone.Close();
                    }
                    logContinue = false;
                    timerDone = new System.Timers.Timer();
                    // Waits 2.5 seconds after "done!"; the success box appears only if no further
                    // output has set logContinue back to true by then.
                    timerDone.Interval = 2500;
                    timerDone.Elapsed += new System.Timers.ElapsedEventHandler(timerDone_Tick);
                    timerDone.Enabled = true;
                    timerDone.Start();
                }
                else if (logInfo.ToLower().Contains("all images") && logInfo.ToLower().Contains("successfully"))
                {
                    // An explicit all-images success line cancels the timer path and shows the
                    // success box directly after a short delay.
                    timerDone?.Dispose();
                    await Task.Delay(500);
                    ShowMsgBox(Universal.LanguageString("about_upgrade_success") + Universal.LanguageString("about_restart"));
                }
            }
        }

        private void timerDone_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            LogHelper.logInfo("timerDone_Tick");
            // Runs on a timer thread; if output resumed, the timer keeps running and the check
            // repeats on the next interval.
            if (!logContinue)
            {
                LogHelper.logInfo("!logContinue");
                ((System.Timers.Timer)sender).Stop();
                ShowMsgBox(Universal.LanguageString("about_upgrade_success") + Universal.LanguageString("about_restart"));
            }
        }
        private void ShowMsgBox(string details)
        {
            // Marshals to the UI thread because callers include process output handlers and timer
            // callbacks.
            Dispatcher.Invoke(() =>
            {
                MessageBoxHelper.Ask(details, Universal.LanguageString("tips"), (MessageBoxResult callback) => {
                    if (callback == MessageBoxResult.OK)
                    {
                        // A message containing the restart text counts as a success: OK starts a
                        // new copy of the executable from the current directory and shuts this one
                        // down.
                        if(details.Contains(Universal.LanguageString("about_restart")))
                        {
                            Assembly asb = Assembly.GetEntryAssembly();
                            string directory = System.IO.Directory.GetCurrentDirectory();
                            Process.Start(directory + "\\" + QuickName);
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            // After a failure, only the main upgrade button is re-enabled here;
                            // the dongle button regains its state when InitDongleFwData runs on
                            // refresh or when the page becomes visible.
                            Btn_FwUpgrade.IsEnabled = true;
                            Progress_FW.Visibility = Visibility.Hidden;
                            Lbl_Tips.Visibility = Visibility.Hidden;
                            ML9Driver.Common.Config.isFwUpdating = false;
                            CZNotification.Post("UPDATEENABLE", true);
                        }
                    }
                }, MessageBoxWindow.ButtonType.OK);
            });
        }
        private void ShowUpdateUI(string details)
        {
            // Sets the global updating flag and posts UPDATEENABLE false so other parts of the app
            // can lock themselves during the upgrade; ShowMsgBox reverses both on failure.
            ML9Driver.Common.Config.isFwUpdating = true;
            CZNotification.Post("UPDATEENABLE", false);
            Btn_FwUpgrade.IsEnabled = false;
            Btn_DongleUpgrade.IsEnabled = false;
            Progress_FW.Visibility = Visibility.Visible;
            Lbl_Tips.Visibility = Visibility.Visible;
            Lbl_Tips.Content = details;
        }
        #endregion

        private void Check_AutoStartup_Click(object sender, RoutedEventArgs e)
        {
            // The config flag is updated first, and both the ini rewrite and the shortcut change
            // read it.
            ML9Driver.Common.Config.isStartup = (bool)Check_AutoStartup.IsChecked;
            string path = AppDomain.CurrentDomain.BaseDirectory + "\\systemsetting.ini";
            // The whole file is lowercased before processing, so every line is written back in
            // lowercase.
            string originalString = File.ReadAllText(path).ToLower();
            // Removes "\n" and splits on "\r", so CRLF files split cleanly; empty entries are
            // skipped below and the file is rewritten with CRLF endings.
            string[] splits = originalString.Replace("\n","").Split('\r');
            string keyWord = "startup=";
            string modifiedString = "";
            foreach (string split in splits)
            {
                if(split == "")
                {
                    continue;
                }
                if(!split.Contains(keyWord))
                {
                    modifiedString = modifiedString + split + "\r\n";
                }
                else
                {
                    // Every line containing startup= is replaced whole, e.g. "startup=0" becomes
                    // "startup=1" when the box is checked; if no such line exists, none is added.
                    modifiedString = modifiedString + keyWord + (ML9Driver.Common.Config.isStartup ? "1" : "0") + "\r\n";
                }
            }
            LogHelper.logInfo("原始字符串: \n" + originalString);
            LogHelper.logInfo("替换后字符串: \n" + modifiedString);
            File.WriteAllText(path, modifiedString);
            // The shortcut update follows the ini write, so both end up matching the checkbox.
            SetMeAutoStart(ML9Driver.Common.Config.isStartup);
        }

        /*开机自启*/
        #region 使镜像程序开机自动启动
        /// <summary>
        /// 获取开机自启动文件夹路径
        /// </summary>
        private string sysStartPath
        {
            //获取系统启动文件夹目录
            get { return Environment.GetFolderPath(Environment.SpecialFolder.Startup); }
        }
        /// <summary>
        /// 获取本程序的路径
        /// </summary>
        private string appAllPath
        {
            // Full path of the running executable, compared exactly with shortcut targets in
            // GetQuickFromFolder.
            get { return Process.GetCurrentProcess().MainModule.FileName; }
        }
        /// <summary>
        /// 获取桌面路径
        /// </summary>
        private string desktopPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory); }
        }
        /// <summary>
        /// 配置程序自身开机启动或者不开机启动
        /// </summary>
        /// <param name="onOff">开机自启则为true</param>
        public void SetMeAutoStart(bool onOff = true)
        {
            //在启动文件夹中创建快捷方式
            if (onOff)
            {
                // With one matching shortcut nothing changes; with several, the first is kept and
                // the rest are deleted; with none, a new one is created.
                var allQuick = GetQuickFromFolder(sysStartPath, appAllPath);
                if (allQuick.Count >= 2)
                {
                    for (int p = 1; p < allQuick.Count; p++)
                    {
                        DeleteFile(allQuick[p]);
                    }
                }
                else if (allQuick.Count < 1)
                {
                    CreateShortcut(sysStartPath, QuickName, appAllPath, QuickName);
                }
            }
            else
            {
                // Turning auto-start off deletes every shortcut in the Startup folder that points
                // to this executable.
                var allQuick = GetQuickFromFolder(sysStartPath, appAllPath);
                if (allQuick.Count > 0)
                {
                    for (int i = 0; i < allQuick.Count; i++)
                    {
                        DeleteFile(allQuick[i]);
                    }
                }
            }
        }
        /// <summary>
        /// 在指定文件夹创建快捷方式
        /// (自动覆盖同名快捷方式)
        /// </summary>
        /// <param name="directory">快捷方式存放文件夹</param>
        /// <param name="shortcutName">快捷方式名称</param>
        /// <param name="targetPath">快捷方式指向的程序路径</param>
        /// <param name="description">快捷方式备注</param>
        /// <param name="iconLocation">快捷方式图片位置(格式：程序路径, 图片索引)</param>
        /// <returns>成功返回true,失败返回false</returns>
        private bool CreateShortcut(string directory, string shortcutName, string targetPath,
            string description = null, string iconLocation = null)
        {
            try
            {
                // Creates the target folder if it is missing, so the shortcut can be saved there.
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                string shortcutPath = Path.Combine(directory, string.Format("{0}.lnk", shortcutName));
                // Builds a COM shell object from the CLSID; its CreateShortcut returns an
                // IWshShortcut that is filled in and saved to the .lnk path.
                dynamic shell = Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                var shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);
                shortcut.TargetPath = targetPath;
                shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
                shortcut.WindowStyle = 1;
                shortcut.Description = description;
                // With no icon given, the shortcut takes its icon from the target program.
                shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;
                shortcut.Save();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure ends in the false return; the exception text is not kept.
                string msg = ex.Message;
                msg = "";
            }
            return false;
        }
        /// <summary>
        /// 获取指定文件夹中指向指定程序路径的快捷方式,
        /// 返回其路径
        /// </summary>
        /// <param name="directory">文件夹路径</param>
        /// <param name="targetPath">所指向的程序路径</param>
        /// <returns></returns>
        private List<string> GetQuickFromFolder(string directory, string targetPath)
        {
            List<string> retList = new List<string>();
            retList.Clear();
            string tPath = null;
            // Only .lnk files directly in the folder are checked; subfolders are not searched.
            var quicks = System.IO.Directory.GetFiles(directory, "*.lnk");
            if (quicks == null || quicks.Length < 1)
            {
                //文件夹中没有快捷方式
                return retList;
            }
            for (int i = 0; i < quicks.Length; i++)
            {
                tPath = GetAppPathFromQuick(quicks[i]);
                // Exact string comparison, so a target that differs only in letter case or
                // formatting is not counted as a match.
                if (tPath == targetPath)
                {
                    retList.Add(quicks[i]);
                }
            }
            return retList;
        }
        /// <summary>
        /// 获取快捷方式所指向的程序路径
        /// </summary>
        /// <param name="shortcutPath">快捷方式路径</param>
        /// <returns></returns>
        private string GetAppPathFromQuick(string shortcutPath)
        {
            // A missing file gives an empty string, which never matches a real executable path.
            if (System.IO.File.Exists(shortcutPath))
            {
                dynamic shell = Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                var shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);
                return shortcut.TargetPath;
            }
            return "";
        }
        /// <summary>
        /// 删除文件或者文件夹
        /// </summary>
        /// <param name="path"></param>
        private void DeleteFile(string path)
        {
            var type = System.IO.File.GetAttributes(path);
            // Treats the path as a folder only when its attributes equal Directory exactly; any
            // other value, including a folder with more flags set, goes to File.Delete.
            if (type == System.IO.FileAttributes.Directory)
            {
                System.IO.Directory.Delete(path, true);
            }
            else
            {
                System.IO.File.Delete(path);
            }
        }
        /// <summary>
        /// 创建快捷图标到桌面，
        /// 仅当桌面上没有指向appPath的快捷方式时,
        /// 会在桌面创建对应快捷方式
        /// </summary>
        /// <param name="desktopPath">传入桌面路径</param>
        /// <param name="quickName">快捷方式的名字</param>
        /// <param name="appPath">本程序的全路径</param>
        public void CreateDesktopQuick(string desktopPath = "", string quickName = "", string appPath = "")
        {
            // Creates a desktop shortcut only when none in desktopPath already points to appPath,
            // so repeated calls do not make duplicates.
            var allQuick = GetQuickFromFolder(desktopPath, appPath);
            if (allQuick.Count < 1)
            {
                CreateShortcut(desktopPath, quickName, appPath, QuickName);
            }
        }
        #endregion
    }
}
