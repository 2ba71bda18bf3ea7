/*
 * Backs the about page of the device driver UI. It shows the device and dongle firmware versions,
 * offers firmware upgrades from .bin files kept beside the application, and toggles starting with
 * Windows. The constructor scans the fw and dongle folders once and takes a version from each file
 * name. Each time the page becomes visible it refreshes the versions from Config.CurrentDevice and
 * enables an upgrade button only for a non-zero version. An upgrade click compares file and device
 * versions, asks for confirmation, locks the UI through ShowUpdateUI and runs an external burn
 * tool whose output lines drive the progress bar and a final dialog that either restarts the
 * application or unlocks the UI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using ML903NearLink.Common;
using ML9Driver;
using MessageBoxDemo.Components;

namespace ML903NearLink
{
    /// <summary>
    /// 关于
    /// </summary>
    public partial class PageAbout : Page
    {
        private static PageAbout _instance = null;
        /// <summary>
        /// Returns the shared page, constructing it on first access, which also runs the one-time
        /// firmware file scan.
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
        /// <summary>
        /// Paths of the chosen bin files and the four-part versions parsed from their names;
        /// InitFwFileDatas fills them once in the constructor, and the upgrade handlers and
        /// StartOTA read them.
        /// </summary>
        private string mouseFileName = "";
        private string dongleFileName = "";
        private string mouseFilePath = "";
        private string mouseFileFwVer = "";
        private string dongleFilePath = "";
        private string dongleFileFwVer = "";

        /// <summary>
        /// Leaves the Startup folder with exactly one shortcut to this executable when onOff is
        /// true, and none when false. Shortcuts are matched by target path, so shortcuts to other
        /// programs are left alone.
        /// </summary>
        public void SetMeAutoStart(bool onOff = true)
        {
            if (onOff)
            {
                List<string> quicks1 = GetQuickFromFolder(sysStartPath, appAllPath);
                if (quicks1.Count >= 2)//数量不为1时，删除后重建
                {
                    // Index 0 is the shortcut that is kept, so deletion starts at 1.
                    for (int r = 1; r < quicks1.Count; r++)
                    {
                        DeleteFile(quicks1[r]);
                    }
                }
                else if (quicks1.Count < 1)
                {
                    CreateShortcut(sysStartPath, QuickName, appAllPath, QuickName);
                }
                else
                {
                    //文件存在路径与程序当前路径一致，不进行修改操作
                }
            }
            else
            {
                List<string> quicks2 = GetQuickFromFolder(sysStartPath, appAllPath);
                if (quicks2.Count > 0)
                {
                    for (int r = 0; r < quicks2.Count; r++)
                    {
                        DeleteFile(quicks2[r]);
                    }
                }
            }
        }
        /// <summary>
        /// Creates or overwrites directory\shortcutName.lnk pointing at targetPath, creating the
        /// folder first if needed. The working directory is the target's folder and the icon
        /// defaults to the target itself. Any exception makes it return false instead of
        /// propagating.
        /// </summary>
        private bool CreateShortcut(
                string directory,
                string shortcutName,
                string targetPath,
                string description = null,
                string iconLocation = null)
        {
            // The WshShell object is created from its COM class ID at run time. CreateShortcut
            // loads an existing .lnk at that path or starts a new one, so Save replaces a shortcut
            // with the same name.
            try
            {
                //检查文件夹是否存在
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);
                //快捷方式文件全名
                string shortcutPath = Path.Combine(directory, $"{shortcutName}.lnk");
                //创建Wsh对象
                IWshRuntimeLibrary.WshShell shell = (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                //通过Wsh对象加载快捷方式文件，如果没有则新建
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);
                //目标路径，即快捷方式指向的程序。
                shortcut.TargetPath = targetPath;
                //起始位置
                shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
                //运行方式:隐藏、最小化、正常
                shortcut.WindowStyle = 1;
                //快捷方式的说明
                shortcut.Description = description;
                //快捷方式使用的图标，可以使用应用程序或其它图标文件。
                shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;
                //保存
                shortcut.Save();
                return true;
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                error = "";
            }
            // Reached only when an exception was caught above.
            return false;
        }
        /// <summary>
        /// Returns each .lnk directly in directory whose target equals targetPath, in the order
        /// Directory.GetFiles returns them. The match is exact, case-sensitive string equality.
        /// Directory.GetFiles throws if the folder does not exist.
        /// </summary>
        private List<string> GetQuickFromFolder(string directory, string targetPath)
        {
            List<string> rs = new List<string>();
            rs.Clear();
            //根据文件夹获取其中所有快捷方式
            string quickPath = null;
            string[] files = Directory.GetFiles(directory, "*.lnk");
            if (files == null || files.Length < 1)
                return rs;
            for (int i = 0; i < files.Length; i++)
            {
                quickPath = GetAppPathFromQuick(files[i]);
                if (quickPath == targetPath)
                {
                    rs.Add(files[i]);
                }
            }
            return rs;
        }
        /// <summary>
        /// Reads a shortcut's target through WshShell; a missing file gives an empty string, which
        /// GetQuickFromFolder matches only against an empty targetPath.
        /// </summary>
        private string GetAppPathFromQuick(string shortcutPath)
        {
            if (File.Exists(shortcutPath))
            {
                IWshRuntimeLibrary.WshShell shell = (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);
                return shortcut.TargetPath;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Deletes a file, or a whole directory tree when the attributes equal Directory exactly;
        /// File.GetAttributes throws for a path that does not exist.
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
        /// Creates a shortcut only when desktopPath holds none pointing at appPath; its description
        /// is always QuickName rather than quickName.
        /// </summary>
        public void CreateDesktopQuick(string desktopPath = "", string quickName = "", string appPath = "")
        {
            List<string> rs = GetQuickFromFolder(desktopPath, appPath);
            if (rs.Count < 1)
                CreateShortcut(desktopPath, quickName, appPath, QuickName);
        }

        /// <summary>
        /// 获取开机自启动文件目录
        /// </summary>
        private string sysStartPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            }
        }
        /// <summary>
        /// 获取当前程序全名
        /// </summary>
        private string appAllPath
        {
            get
            {
                return Process.GetCurrentProcess().MainModule.FileName;
            }
        }
        /// <summary>
        /// 获取桌面目录
        /// </summary>
        private string desktopPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            }
        }
        /// <summary>
        /// SetMeAutoStart uses this as both the shortcut name, which gives "ML903-NearLink
        /// Driver.exe.lnk", and the description. CreateDesktopQuick uses it only as the
        /// description.
        /// </summary>
        private const string QuickName = "ML903-NearLink Driver.exe";

        /// <summary>
        /// Firmware files are scanned only here, so bin files added later are seen only by a newly
        /// built page.
        /// </summary>
        public PageAbout()
        {
            InitializeComponent();
            InitFwFileDatas();
        }

        /// <summary>
        /// ENABLE switches the whole page on or off. DEVICEREFRESH re-reads both firmware versions,
        /// marshalled onto the UI thread with Dispatcher.Invoke. The progress controls stay hidden
        /// until ShowUpdateUI.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            CZNotification.Add("ENABLE", (obj) => { this.IsEnabled = (bool)obj; });
            CZNotification.Add("DEVICEREFRESH", (obj) =>
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    InitMouseFwData();
                    InitDongleFwData();
                }));
            });
            Progress_FW.Visibility = Visibility.Hidden;
            Lbl_Tips.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// On each change to visible, this refreshes the device name, both firmware labels and
        /// buttons, and the autostart checkbox from Config.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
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
            // Applies the same zero-version rule as InitMouseFwData to the dongle.
            if (Config.CurrentDevice.dongleDeviceInfo.ver.Replace("0", "").Replace(".", "").Length == 0)
            {
                Btn_DongleUpgrade.IsEnabled = false;
            }
            else
            {
                Btn_DongleUpgrade.IsEnabled = true;
            }
        }

        /// <summary>
        /// FindFilePath also stores the chosen name in mouseFileName or dongleFileName, so each
        /// FindFilePath call must run before the GetFwVerFromBin call that reads that field.
        /// </summary>
        private void InitFwFileDatas()
        {
            mouseFilePath = FindFilePath(true);
            mouseFileFwVer = GetFwVerFromBin(mouseFileName, true);
            dongleFilePath = FindFilePath(false);
            dongleFileFwVer = GetFwVerFromBin(dongleFileName, false);
        }

        /// <summary>
        /// For the mouse, this keeps the last .bin in rootPath\fw, in GetFiles order, whose path
        /// contains V and three dot-separated numbers. For the dongle, it keeps the last .bin in
        /// rootPath\dongle with no name check. The result also goes into the matching file-name
        /// field. If no file is picked, the folder path itself is returned.
        /// </summary>
        private string FindFilePath(bool isMouse = true)
        {
            string fw = "";
            if (isMouse)
            {
                fw = Config.rootPath + "\\fw";
                string[] binFiles = Directory.GetFiles(fw, "*.bin");
                string pattern = @"V(\d+\.\d+\.\d+)";
                foreach (var file in binFiles)
                {
                    Match match = Regex.Match(file, pattern);
                    if (file != null && match.Success)
                    {
                        fw = file;
                    }

                }
                mouseFileName = fw;
            }
            else
            {
                fw = Config.rootPath + "\\dongle";
                string[] binFiles = Directory.GetFiles(fw, "*.bin");
                foreach (var file in binFiles)
                {
                    if (file != null)
                    {
                        fw = file;
                    }
                }
                dongleFileName = fw;
            }

            return fw;
        }

        private string GetFwVerFromBin(string FileName, bool isMouse = true)
        {
            string fwVer = "";
            string pattern = @"V(\d+\.\d+\.\d+)";
            string fileName = FileName;
            Match fileMatch = Regex.Match(fileName, pattern);
            if (fileMatch.Success)
            {
                fwVer = fileMatch.Groups[1].Value;
                fwVer += ".0";
            }
            return fwVer;
        }

        private void Btn_FwUpgrade_Click(object sender, RoutedEventArgs e)
        {
            if (!Config.isOpenMouse)
            {
                MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["about_fw_upgrade_unable1"], "\r\n"),
                                      Universal.LanguageString("tips"), r => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            // The empty check comes first so that new Version never receives an empty file
            // version.
            bool hasFileNewFw = mouseFileFwVer != "" && new Version(mouseFileFwVer) > new Version(Config.CurrentDevice.mainDeviceInfo.ver);
            if (!hasFileNewFw)
            {
                MessageBoxHelper.Info((string)Application.Current.Resources["about_fw_upgrade_unable3"],
                                      Universal.LanguageString("tips"), r => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_fw_upgrade_confirm"], mouseFileFwVer),
                                 Universal.LanguageString("tips"), r =>
                                 {
                                     if (r == MessageBoxResult.OK)
                                     {
                                         // ShowUpdateUI runs before StartOTA, so the buttons are
                                         // locked and the progress bar is visible before any
                                         // burn-tool output arrives.
                                         ShowUpdateUI(string.Format((string)Application.Current.Resources["about_fw_updating"], "\r\n"));
                                         StartOTA();
                                     }
                                 }, MessageBoxWindow.ButtonType.OKCancel);
        }

        /// <summary>
        /// The dongle counterpart of Btn_FwUpgrade_Click, with no isOpenMouse check; it compares
        /// against dongleDeviceInfo.ver and flashes dongleFilePath.
        /// </summary>
        private void Btn_DongleUpgrade_Click(object sender, RoutedEventArgs e)
        {
            bool hasFileNewFw = dongleFileFwVer != "" && new Version(dongleFileFwVer) > new Version(Config.CurrentDevice.dongleDeviceInfo.ver);
            if (!hasFileNewFw)
            {
                MessageBoxHelper.Info(Universal.LanguageString("about_fw_upgrade_unable3"),
                                      Universal.LanguageString("tips"), r => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_dongle_fw_upgrade_confirm"], dongleFileFwVer),
                                 Universal.LanguageString("tips"), r =>
                                 {
                                     if (r == MessageBoxResult.OK)
                                     {
                                         ShowUpdateUI(string.Format((string)Application.Current.Resources["about_dongle_fw_updating"], "\r\n"));
                                         StartOTA(false);
                                     }
                                 }, MessageBoxWindow.ButtonType.OKCancel);
        }

        /// <summary>
        /// Launches BurnTool.exe from the application folder without a window. It passes a fixed
        /// vid, the target pid as 0x plus four uppercase hex digits (pid 418 becomes "0x01A2"),
        /// fixed usage values and the quoted bin path. The method returns right after starting, and
        /// results arrive only through the output and error handlers, which run off the UI thread.
        /// </summary>
        private void StartOTA(bool isMouse = true)
        {
            LogHelper.logInfo("StartOTA");
            Progress_FW.Value = 0;
            string filepath = isMouse ? mouseFilePath : dongleFilePath;
            string vid = "0x369b";
            string pid = Config.CurrentDevice.mainDeviceInfo.pid.ToString("X4");
            string pidHex = "0x" + pid;
            // The dongle's pid, formatted the same way, is the target when isMouse is false.
            string dongleVid = Config.CurrentDevice.dongleDeviceInfo.pid.ToString("X4");
            string dongleVidHex = "0x" + dongleVid;
            string dstPidHex = isMouse ? pidHex : dongleVidHex;
            ProcessStartInfo ffmpeg = new ProcessStartInfo();
            ffmpeg.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\BurnTool\\BurnTool.exe";
            ffmpeg.Arguments = "-bs25dfu -vid:" + vid + " -pid:" + dstPidHex + " -usage:0x01 -usagepage:0xffb1 -bin:\"" + filepath + "\"";
            ffmpeg.CreateNoWindow = true;
            ffmpeg.RedirectStandardOutput = true;
            ffmpeg.RedirectStandardError = true;
            ffmpeg.RedirectStandardInput = true;
            ffmpeg.WindowStyle = ProcessWindowStyle.Hidden;
            ffmpeg.UseShellExecute = false;
            ffmpeg.Verb = "RunAs";
            Process p = new Process();
            p.StartInfo = ffmpeg;
            p.OutputDataReceived += new DataReceivedEventHandler(P_OutputDataReceived);
            p.ErrorDataReceived += new DataReceivedEventHandler(P_ErrorDataReceived);
            p.EnableRaisingEvents = true;
            p.Start();
            // Asynchronous line reading can begin only after Start; from then on the two handlers
            // fire once per line.
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
        }

        /// <summary>
        /// Error-stream lines are only logged; they neither move the progress bar nor end the
        /// update.
        /// </summary>
        private void P_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                LogHelper.logInfo(e.Data);
            }
        }

        /// <summary>
        /// Checks each output line in order. "failed" or "Error during download" leads to the
        /// failure dialog. A line with "Download", "%" and "bytes" moves the bar. "download done",
        /// in any case, leads to the success dialog. Because the failure check comes first, a line
        /// matching both failure and progress counts as failure.
        /// </summary>
        private void P_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                LogHelper.logInfo(e.Data.ToString());
                if (e.Data.Contains("failed") || e.Data.Contains("Error during download"))
                {
                    ShowMsgBox(Universal.LanguageString("about_upgrade_failed"));
                } 
                else if (e.Data.Contains("Download") && e.Data.Contains("%") && e.Data.Contains("bytes"))
                {
                    // For a line such as "[x] 45% of N bytes", removing spaces gives
                    // "[x]45%ofNbytes", so pd[1] is "45%ofNbytes" and progress[0] is "45".
                    string[] pd = e.Data.Replace(" ", "").Split(']');
                    string[] progress = pd[1].Split('%');
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // 100 is shown as 99, so the bar never reaches 100 here; completion is
                        // reported by the separate done line.
                        if (int.Parse(progress[0]) == 100)
                        {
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
                    ShowMsgBox(Universal.LanguageString("about_upgrade_success") + Universal.LanguageString("about_restart"));
                }
            }
        }
        /// <summary>
        /// Shows a one-button dialog on the UI thread. After OK, a message containing the restart
        /// text, as the success message does, starts the executable from the current working
        /// directory and shuts the application down. Any other message undoes ShowUpdateUI: it
        /// unlocks the buttons, hides the progress controls, clears isFwUpdating and posts
        /// UPDATEENABLE true.
        /// </summary>
        private void ShowMsgBox(string details)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                MessageBoxHelper.Ask(details, Universal.LanguageString("tips"), r =>
                {
                    if (r == MessageBoxResult.OK)
                    {
                        if (details.Contains(Universal.LanguageString("about_restart")))
                        {
                            Assembly ass = Assembly.GetEntryAssembly();
                            string startPath = Directory.GetCurrentDirectory();
                            Process.Start(startPath + "\\ML903-NearLink Driver.exe");
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            Btn_FwUpgrade.IsEnabled = true;
                            Btn_DongleUpgrade.IsEnabled = true;
                            Progress_FW.Visibility = Visibility.Hidden;
                            Lbl_Tips.Visibility = Visibility.Hidden;
                            ML9Driver.Common.Config.isFwUpdating = false;
                            CZNotification.Post("UPDATEENABLE", true);
                        }
                    }
                }, MessageBoxWindow.ButtonType.OK);
            }));
        }
        /// <summary>
        /// Sets the global isFwUpdating flag and posts UPDATEENABLE false. It then locks both
        /// upgrade buttons and shows the progress bar and label with details; ShowMsgBox's
        /// non-restart path reverses each of these steps.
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
        /// Rewrites systemsetting.ini. The whole file is lower-cased and empty lines are dropped.
        /// Each line containing "startup=" becomes startup=1 or startup=0 from the checkbox, and
        /// other lines are kept and written back with CRLF endings. An exception while reading or
        /// writing stops the handler before SetMeAutoStart runs.
        /// </summary>
        private void Check_AutoStartup_Click(object sender, RoutedEventArgs e)
        {
            ML9Driver.Common.Config.isStartup = Check_AutoStartup.IsChecked.Value;
            string sysconfigPath = AppDomain.CurrentDomain.BaseDirectory + "\\systemsetting.ini";
            string text = File.ReadAllText(sysconfigPath).ToLower();
            // Dropping LF and splitting on CR turns "A=1\r\nStartup=0\r\n" into "a=1", "startup=0"
            // and a trailing empty entry that the loop skips.
            string[] lines = text.Replace("\n", "").Split('\r');
            string pattern = "startup=";//正则表达式规则
            string replacement = "";//替换内容
            foreach (string line in lines)
            {
                if (line == "") { continue; }
                bool isMatch = line.Contains(pattern);
                if (!isMatch)
                {
                    replacement += line + "\r\n";
                }
                else
                {
                    replacement += pattern + (ML9Driver.Common.Config.isStartup ? "1" : "0") + "\r\n";
                }
            }
            LogHelper.logInfo("原始字符串: \n" + text);
            LogHelper.logInfo("替换后字符串: \n" + replacement);

            File.WriteAllText(sysconfigPath, replacement);
            SetMeAutoStart(ML9Driver.Common.Config.isStartup);
        }
    }
}
