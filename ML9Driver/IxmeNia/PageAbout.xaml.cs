/*
 * Shows the device's name and firmware versions, updates the mouse or receiver firmware from a
 * .bin file in the application's folders, and stores the start-with-Windows choice. The
 * constructor picks one firmware file per folder along with its version. Each upgrade button
 * compares that version with the device's and asks for confirmation. It then locks the UI through
 * ShowUpdateUI and UPDATEENABLE and runs an external flashing tool, whose output lines drive the
 * progress bar and the final message. Success restarts the application; failure unlocks the UI
 * again.
 */
using IxmeNia.Common;
using MessageBoxDemo.Components;
using ML9Driver;
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace IxmeNia
{
    /// <summary>
    /// 关于: the device, its firmware versions and updates, and starting with Windows
    /// </summary>
    public partial class PageAbout : Page
    {
        /// <summary>
        /// One shared page. MainPage navigates to this same object on each visit, so the fields
        /// below keep their values between visits.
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

        /// <summary>
        /// Path and version of the firmware file found at construction. Both stay empty when the
        /// folder has no matching file.
        /// </summary>
        private string mouseFilePath;
        private string mouseFileFwVer;
        private string dongleFilePath;
        private string dongleFileFwVer;

        public PageAbout()
        {
            InitializeComponent();
            // Both folders must exist under rootPath, because Directory.GetFiles throws on a
            // missing folder and the page then cannot be built.
            mouseFilePath = FindFwFile(Config.rootPath + "\\fw", out mouseFileFwVer);
            dongleFilePath = FindFwFile(Config.rootPath + "\\dongle", out dongleFileFwVer);
        }

        /// <summary>
        /// The last *.bin in folder whose name holds its version, e.g. "ML4 V1.0.7.bin" gives 1.0.7.0.
        /// </summary>
        private static string FindFwFile(string folder, out string fwVer)
        {
            string file = "";
            fwVer = "";
            // Each matching file overwrites the one before, so the result is the final match in
            // GetFiles order, not necessarily the highest version.
            foreach (string bin in Directory.GetFiles(folder, "*.bin"))
            {
                Match match = Regex.Match(Path.GetFileName(bin), @"V(\d+\.\d+\.\d+)");
                if (match.Success)
                {
                    file = bin;
                    fwVer = match.Groups[1].Value + ".0";
                }
            }
            return file;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // ENABLE is posted by MainPage's SetButtonEnable and locks this page while a setting
            // is sent.
            CZNotification.Add("ENABLE", obj => { IsEnabled = (bool)obj; });
            // A device refresh redraws the versions and the enabled state of the buttons on the UI
            // thread.
            CZNotification.Add("DEVICEREFRESH", obj => Dispatcher.Invoke(InitFwData));
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                label_device_name.Content = Universal.LanguageString("about_device_name") + " " + Config.CurrentDevice.name;
                InitFwData();
                Check_AutoStartup.IsChecked = ML9Driver.Common.Config.isStartup;
            }
        }

        private void InitFwData()
        {
            // A part with no version (not connected) cannot be updated.
            label_fw.Content = Universal.LanguageString("about_fw_ver") + " " + Config.CurrentDevice.mainDeviceInfo.ver;
            // A version made only of zeros and dots counts as absent. "0.0.0" leaves nothing and
            // disables the button, while "1.0.2" leaves "12" and enables it.
            Btn_FwUpgrade.IsEnabled = Config.CurrentDevice.mainDeviceInfo.ver.Replace("0", "").Replace(".", "").Length != 0;
            label_dongle_fw.Content = Universal.LanguageString("about_dongle_fw_ver") + " " + Config.CurrentDevice.dongleDeviceInfo.ver;
            Btn_DongleUpgrade.IsEnabled = Config.CurrentDevice.dongleDeviceInfo.ver.Replace("0", "").Replace(".", "").Length != 0;
        }

        private static bool IsNewer(string fileVer, string deviceVer)
        {
            return fileVer != "" && new Version(fileVer) > new Version(deviceVer);
        }

        private void Btn_FwUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // The mouse firmware is flashed only over a wired link. The receiver path below has no
            // such check.
            if (!Config.isOpenMouse)
            {
                MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["about_fw_upgrade_unable1"], "\r\n"), Universal.LanguageString("tips"), r => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            if (!IsNewer(mouseFileFwVer, Config.CurrentDevice.mainDeviceInfo.ver))
            {
                MessageBoxHelper.Info(Universal.LanguageString("about_fw_upgrade_unable3"), Universal.LanguageString("tips"), r => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_fw_upgrade_confirm"], mouseFileFwVer), Universal.LanguageString("tips"), r =>
            {
                if (r == MessageBoxResult.OK)
                {
                    ShowUpdateUI(string.Format((string)Application.Current.Resources["about_fw_updating"], "\r\n"));
                    StartOTA(mouseFilePath, Config.CurrentDevice.mainDeviceInfo.pid);
                }
            }, MessageBoxWindow.ButtonType.OKCancel);
        }

        private void Btn_DongleUpgrade_Click(object sender, RoutedEventArgs e)
        {
            if (!IsNewer(dongleFileFwVer, Config.CurrentDevice.dongleDeviceInfo.ver))
            {
                MessageBoxHelper.Info(Universal.LanguageString("about_fw_upgrade_unable3"), Universal.LanguageString("tips"), r => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_dongle_fw_upgrade_confirm"], dongleFileFwVer), Universal.LanguageString("tips"), r =>
            {
                if (r == MessageBoxResult.OK)
                {
                    ShowUpdateUI(string.Format((string)Application.Current.Resources["about_dongle_fw_updating"], "\r\n"));
                    StartOTA(dongleFilePath, Config.CurrentDevice.dongleDeviceInfo.pid);
                }
            }, MessageBoxWindow.ButtonType.OKCancel);
        }

        /// <summary>
        /// Flashes file into the device with this pid through BurnTool, which reports its progress
        /// on its output.
        /// </summary>
        private void StartOTA(string file, int pid)
        {
            Progress_FW.Value = 0;
            // The pid is written as four upper-case hex digits, so 26 becomes 001A.
            ProcessStartInfo info = new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + "\\BurnTool\\BurnTool.exe",
                "-bs25dfu -vid:0x369b -pid:0x" + pid.ToString("X4") + " -usage:0x01 -usagepage:0xffb1 -bin:\"" + file + "\"");
            info.CreateNoWindow = true;
            info.UseShellExecute = false;
            // Output and errors are read asynchronously, line by line. The process is not awaited,
            // so this returns as soon as the tool starts.
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            Process p = new Process();
            p.StartInfo = info;
            p.OutputDataReceived += P_OutputDataReceived;
            p.ErrorDataReceived += (s, e) => { if (e.Data != null) LogHelper.logInfo(e.Data); };
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
        }

        private void P_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null line marks the end of the stream.
            if (e.Data == null)
            {
                return;
            }
            LogHelper.logInfo(e.Data);
            // Failure text is checked first, so a line that also looks like progress still counts
            // as a failure.
            if (e.Data.Contains("failed") || e.Data.Contains("Error during download"))
            {
                ShowMsgBox(Universal.LanguageString("about_upgrade_failed"));
            }
            else if (e.Data.Contains("Download") && e.Data.Contains("%") && e.Data.Contains("bytes"))
            {
                // "[Download] 45% 1024 bytes": the number between ']' and '%'; 100 waits for "download done".
                int progress = int.Parse(e.Data.Replace(" ", "").Split(']')[1].Split('%')[0]);
                // Set through the Dispatcher, because this handler runs on a process output
                // thread.
                Dispatcher.Invoke(() => Progress_FW.Value = Math.Min(progress, 99));
            }
            else if (e.Data.ToLower().Contains("download done"))
            {
                ShowMsgBox(Universal.LanguageString("about_upgrade_success") + Universal.LanguageString("about_restart"));
            }
        }

        private void ShowMsgBox(string details)
        {
            Dispatcher.Invoke(() => MessageBoxHelper.Ask(details, Universal.LanguageString("tips"), r =>
            {
                if (r != MessageBoxResult.OK)
                {
                    return;
                }
                // Only the success text has the restart string appended, so only a successful
                // flash restarts the application. A failure resets the controls instead.
                if (details.Contains(Universal.LanguageString("about_restart")))
                {
                    // the new firmware is read again by a new instance
                    Process.Start(AppDomain.CurrentDomain.BaseDirectory + "ML903-NearLink Driver.exe");
                    Application.Current.Shutdown();
                }
                else
                {
                    Btn_FwUpgrade.IsEnabled = true;
                    Btn_DongleUpgrade.IsEnabled = true;
                    Progress_FW.Visibility = Visibility.Hidden;
                    Lbl_Tips.Visibility = Visibility.Hidden;
                    // Undoes what ShowUpdateUI set, including the UPDATEENABLE lock on the main
                    // page.
                    ML9Driver.Common.Config.isFwUpdating = false;
                    CZNotification.Post("UPDATEENABLE", true);
                }
            }, MessageBoxWindow.ButtonType.OK));
        }

        /// <summary>
        /// Stays in force until ShowMsgBox resets it; until then both upgrade buttons remain
        /// disabled.
        /// </summary>
        private void ShowUpdateUI(string details)
        {
            // The device list ignores the mouse while it is flashed, and the main page locks.
            ML9Driver.Common.Config.isFwUpdating = true;
            CZNotification.Post("UPDATEENABLE", false);
            Btn_FwUpgrade.IsEnabled = false;
            Btn_DongleUpgrade.IsEnabled = false;
            Progress_FW.Visibility = Visibility.Visible;
            Lbl_Tips.Visibility = Visibility.Visible;
            Lbl_Tips.Content = details;
        }

        private void Check_AutoStartup_Click(object sender, RoutedEventArgs e)
        {
            ML9Driver.Common.Config.isStartup = Check_AutoStartup.IsChecked.Value;
            // The startup= line of systemsetting.ini keeps the choice for the next start.
            string iniPath = AppDomain.CurrentDomain.BaseDirectory + "\\systemsetting.ini";
            string ini = "";
            // The whole file is lowercased and split into lines, and blank lines are dropped.
            // Every line containing startup= is rewritten, so "Startup=0\r\nLang=EN\r\n" with the
            // box checked becomes "startup=1\r\nlang=en\r\n". A file without such a line gets none
            // added.
            foreach (string line in File.ReadAllText(iniPath).ToLower().Replace("\n", "").Split('\r'))
            {
                if (line != "")
                {
                    ini += (line.Contains("startup=") ? "startup=" + (ML9Driver.Common.Config.isStartup ? "1" : "0") : line) + "\r\n";
                }
            }
            // The file is rewritten before the App updates the system's start entry.
            File.WriteAllText(iniPath, ini);
            ((App)Application.Current).SetMeAutoStart(ML9Driver.Common.Config.isStartup);
        }
    }
}
