/*
 * Handles WPF startup: it reads a "-minimize" argument into a static flag and uses a named mutex
 * to keep one instance. A second copy sends a custom message to the running copy's window and
 * exits. The first instance adds a tray icon with show and exit actions, then reads
 * systemsetting.ini from the base directory twice: once to choose a language resource dictionary,
 * and once to decide whether a Startup-folder shortcut to the running executable should exist.
 * Shortcuts are read and written through the Windows Script Host COM object, and an update check
 * runs last on a thread-pool task.
 */
using IWshRuntimeLibrary;
using ML9Driver.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using File = System.IO.File;

namespace ML9Driver
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private const string TitleName = "ML903-NearLink Driver";
        /// <summary>
        /// Serves as both the shortcut's base name and its description, so the file created in the
        /// Startup folder is named "ML903-NearLink Driver.exe.lnk".
        /// </summary>
        private string QuickName = "ML903-NearLink Driver.exe";

        /// <summary>
        /// Kept in a field so the named mutex stays alive and owned for the life of the
        /// application; its name is TitleName.
        /// </summary>
        private Mutex mutex;
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowThreadProcessId(IntPtr hwnd, out int ID);

        private static System.Windows.Forms.NotifyIcon trayIcon = null;

        /// <summary>
        /// Custom window message that HandleRunningInstance sends to the window of the copy that is
        /// already running.
        /// </summary>
        public const int WM_PROCESSISRUNNING = 0x0465;

        /// <summary>
        /// Set when "-minimize" appears on the command line; nothing here resets it.
        /// </summary>
        public static bool toTray;

        private Process process;

        private void ApplicationStartup(object sender, StartupEventArgs e)
        {

            for (int i = 0; i != e.Args.Length; i++)
            {
                // Exact, case-sensitive match against each argument.
                if (e.Args[i] == "-minimize")
                {
                    toTray = true;
                }
            }

            // 单例检测
            this.mutex = new Mutex(true, TitleName, out bool createdNew);
            // createdNew is false when another process already holds the mutex with this name.
            if (!createdNew)
            {
                var process = Process.GetCurrentProcess();

                //得到进程句柄组
                var ps = Process.GetProcessesByName(process.ProcessName);
                // Every other process with the same executable name is signalled; the current
                // process is skipped by comparing Ids.
                foreach (var p in ps)
                {
                    if (p.Id != process.Id)
                    {
                        HandleRunningInstance(p);
                    }
                }

                // Ends the process before the tray icon, language, startup-shortcut and update
                // steps run.
                Environment.Exit(-1);
            }
            else
            {
                // 托盘右键菜单
                AddTrayIcon();
            }

            // ChangeLanguage and AutoStartup both use File.ReadAllText, which throws if
            // systemsetting.ini is absent, and no exception is caught here.
            ChangeLanguage();

            AutoStartup();

            // Not awaited, so startup finishes without waiting for the update check.
            Task.Run(() => { Config.CheckUpdate(); });
        }

        private void ApplicationExit(object sender, ExitEventArgs e)
        {
            // 原顶栏托盘右键删除
            RemoveTrayIcon();
        }

        /// <summary>
        /// 事件处理
        /// </summary>
        /// <param name="process"></param>
        public static void HandleRunningInstance(Process process)
        {

            var mWinPtr = process.MainWindowHandle;
            // MainWindowHandle is zero when the other instance's window is hidden, for example
            // after being sent to the tray, so the window is found by its title instead.
            if(mWinPtr == IntPtr.Zero)
            {
                mWinPtr = FindWindow(null, TitleName);
                var id = -1;
                GetWindowThreadProcessId(mWinPtr, out id);
                // Sends the message only if the titled window belongs to the target process, so an
                // unrelated window with the same title is left alone.
                if (id == process.Id)
                {
                    SendMessage(mWinPtr, WM_PROCESSISRUNNING, 0, 0);
                }
            }
            else
            {
                SendMessage(mWinPtr, WM_PROCESSISRUNNING, 0, 0);
            }
        }
        

        public static void AddTrayIcon()
        {
            // 点击右键菜单
            if (trayIcon != null)
            {
                // Makes repeated calls no-ops while an icon exists.
                return;
            }
            trayIcon = new System.Windows.Forms.NotifyIcon
            {
                //窗口图标, 这里需要指向包含该图标的文件，提取出图标文件

                Icon = new System.Drawing.Icon(AppDomain.CurrentDomain.BaseDirectory + "\\Image\\icon.ico"),

                //鼠标移动到图标上的时候的文本
                Text = TitleName

            };
            trayIcon.Visible = true;
            // 双击显示主界面
            trayIcon.DoubleClick += (object sender, EventArgs e) =>
            {
                // Show makes a hidden window visible again, and setting Normal restores it if it
                // was minimized.
                Application.Current.MainWindow.Show();
                Application.Current.MainWindow.WindowState = WindowState.Normal;
            };

            var cMenu = new System.Windows.Forms.ContextMenu();
            var exit = new System.Windows.Forms.MenuItem();
            exit.Text = "Exit";
            exit.Click += (object sender, EventArgs e) =>
            {
                // 退出程序
                Application.Current.Shutdown();
            };
            var show = new System.Windows.Forms.MenuItem();
            show.Text = TitleName;
            show.Click += (object sender, EventArgs e) =>
            {
                Application.Current.MainWindow.Show();
                Application.Current.MainWindow.WindowState = WindowState.Normal;
            };
            cMenu.MenuItems.Add(show);
            // The "-" text produces a separator, giving the menu order: title item, separator,
            // Exit.
            cMenu.MenuItems.Add("-");
            // 在菜单里边添加菜单项
            cMenu.MenuItems.Add(exit);
            // 设置图标的菜单
            trayIcon.ContextMenu = cMenu;
        }

        public static void RemoveTrayIcon()
        {
            if (trayIcon != null)

            {

                // Hiding before Dispose removes the icon from the notification area right away.
                // Resetting the field to null lets AddTrayIcon create a new one.
                trayIcon.Visible = false;

                trayIcon.Dispose();

                trayIcon = null;

            }
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        private void ChangeLanguage()
        {

            var defaultLang = "en-us";

            var fileName = AppDomain.CurrentDomain.BaseDirectory + "\\systemsetting.ini";

            var fileContent = System.IO.File.ReadAllText(fileName).ToLower();

            var language = "language=";
            if (fileContent.Contains(language))
            {
                var idx = fileContent.IndexOf(language);
                // Takes exactly five characters after the first "language=" in the lower-cased
                // text, e.g. "Language=ZH-CN" gives "zh-cn". Fewer than five remaining characters
                // make Substring throw.
                defaultLang = fileContent.Substring(idx + language.Length, 5);
            }
            Config.language = defaultLang;
            // Pack URI of a Languages/{code}.xaml resource in the assembly named "ML903-NearLink
            // Driver".
            var requestedCulture = $"pack://application:,,,/ML903-NearLink Driver;component/Languages/{defaultLang}.xaml";

            // 切换语言 先查找移除已经添加的语言资源  再新添加语言资源
            var dictionaryList = new System.Collections.Generic.List<ResourceDictionary>();
            foreach (ResourceDictionary dictionary in Application.Current.Resources.MergedDictionaries)
            {
                // Collects the merged dictionaries whose source mentions one of the three
                // supported language codes.
                if (dictionary.Source.ToString().Contains("en-us") || dictionary.Source.ToString().Contains("zh-cn") || dictionary.Source.ToString().Contains("ru-ru"))
                {
                    dictionaryList.Add(dictionary);
                }
            }

            //Search for this name in dictionaries(this is another way to set dictionary)

            var requestedLanguage = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));

            // Removing and re-adding moves the matching dictionary to the end of
            // MergedDictionaries, where WPF lookup gives it precedence over earlier ones. This
            // relies on a dictionary with that exact source already being merged.
            Application.Current.Resources.MergedDictionaries.Remove(requestedLanguage);
            Application.Current.Resources.MergedDictionaries.Add(requestedLanguage);

        }

        /// <summary>
        /// 设置是否开机自动启动
        /// </summary>
        private void AutoStartup()
        {
            // If "startup=" is missing, this stays false and SetMeAutoStart is not called, so
            // existing shortcuts are left as they are.
            Config.isStartup = false;

            var fileName = AppDomain.CurrentDomain.BaseDirectory + "\\systemsetting.ini";

            var fileContent = System.IO.File.ReadAllText(fileName).ToLower();

            var language = "startup=";

            if (fileContent.Contains(language))
            {
                var idx = fileContent.IndexOf(language);
                // Reads only the single character after the key: "startup=1" gives true, and any
                // other character, e.g. "startup=0", gives false.
                Config.isStartup = fileContent.Substring(idx + language.Length, 1) == "1" ? true : false;

                SetMeAutoStart(Config.isStartup);
            }
        }

        /// <summary>
        /// 获取系统开机启动文件夹
        /// </summary>
        private string sysStartPath
        {
            //可使用Environment.SpecialFolder.Startup或"shell:startup"
            get { return Environment.GetFolderPath(Environment.SpecialFolder.Startup); }
        }

        /// <summary>
        /// 获取当前程序在系统中的启动项(进程)路径
        /// </summary>
        private string appAllPath
        {
            //如果用System.Reflection.Assembly.GetExecutingAssembly().Location,
            //引用COM组件的程序将会无法获取路径
            get { return Process.GetCurrentProcess().MainModule.FileName; }
        }

        /// <summary>
        /// 获取桌面文件夹路径
        /// </summary>
        private string desktopPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory); }
        }

        /// <summary>
        /// 设置自启动状态
        /// </summary>
        /// <param name="onOff">true:开机自动启动;false:开机不自动启动</param>
        public void SetMeAutoStart(bool onOff = true)
        {
            // When enabling, it keeps the first shortcut in the Startup folder that targets this
            // executable and deletes any extras, or creates one if none exist. When disabling, it
            // deletes every matching shortcut.
            if (onOff)
            {
                var up = GetQuickFromFolder(sysStartPath, appAllPath);
                if (up.Count >= 2)
                {
                    // Starts at index 1 so the first match found is the one kept.
                    for (int i = 1; i < up.Count; i++)
                        DeleteFile(up[i]);
                }
                else if (up.Count < 1)
                {
                    // The boolean result is ignored; a failed creation leaves no shortcut and
                    // reports nothing.
                    var r = this.CreateShortcut(sysStartPath, QuickName, appAllPath, QuickName, null);
                }
            }
            else
            {
                var up = this.GetQuickFromFolder(sysStartPath, appAllPath);
                if (up.Count > 0)
                {
                    for (int i = 0; i < up.Count; i++)
                        DeleteFile(up[i]);
                }
            }
        }

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="directory">快捷方式创建路径</param>
        /// <param name="shortcutName">快捷方式名称</param>
        /// <param name="targetPath">所链接应用的路径</param>
        /// <param name="description">(可选)Shortcut对象的描述</param>
        /// <param name="iconLocation">(可选)Shortcut对象的图标路径，默认为所链接应用的ico</param>
        /// <returns></returns>
        private bool CreateShortcut(string directory, string shortcutName, string targetPath, string description = null, string iconLocation = null)
        {
            try
            {
                // Creates the folder if absent so that Save has a place to write the .lnk file.
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                string shortcutPath = Path.Combine(directory, string.Format("{0}.lnk", shortcutName));
                WshShell shell = new WshShell();
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);
                shortcut.TargetPath = targetPath;
                shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
                // In Windows Script Host, 1 means the target opens in a normal window.
                shortcut.WindowStyle = 1;
                shortcut.Description = description;
                // With no icon given, the icon is taken from the target executable itself.
                shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;
                shortcut.Save();

                return true;
            }
            catch (Exception)
            {
                // Any COM or IO failure is reported as false instead of being thrown.
                return false;
            }
        }

        /// <summary>
        /// 遍历路径获取快捷方式集合
        /// </summary>
        /// <param name="directory">指定文件夹路径</param>
        /// <param name="targetPath">所链接应用的路径</param>
        /// <returns></returns>
        private List<string> GetQuickFromFolder(string directory, string targetPath)
        {
            List<string> _targetPath = new List<string>();
            _targetPath.Clear();
            string _path = null;
            // Non-recursive, so only .lnk files directly in the folder are considered.
            var files = Directory.GetFiles(directory, "*.lnk");
            if (files == null || files.Length < 1)
            {
                return _targetPath;
            }
            for (int i = 0; i < files.Length; i++)
            {
                _path = GetAppPathFromQuick(files[i]);
                // Exact, case-sensitive string comparison, so a shortcut whose target differs from
                // the running path only in letter case is not counted.
                if (_path == targetPath)
                {
                    _targetPath.Add(files[i]);
                }
            }

            return _targetPath;
        }

        /// <summary>
        /// 获取快捷方式指向的应用路径
        /// </summary>
        /// <param name="shortcutPath">快捷方式路径</param>
        /// <returns></returns>
        private string GetAppPathFromQuick(string shortcutPath)
        {
            if (File.Exists(shortcutPath))
            {
                WshShell shell = new WshShell();
                // For an existing path, CreateShortcut loads that shortcut instead of making a new
                // one, so its TargetPath can be read.
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);
                return shortcut.TargetPath;
            }

            // The empty string never equals a real executable path, so a missing file never counts
            // as a match.
            return "";
        }

        /// <summary>
        /// 强制删除某个路径下的指定文件(夹)
        /// </summary>
        /// <param name="path">文件(夹)的路径</param>
        private void DeleteFile(string path)
        {
            FileAttributes attr = File.GetAttributes(path);
            // Directory.Delete with true removes a folder and everything in it; any other path
            // goes to File.Delete.
            if (attr == FileAttributes.Directory)
                Directory.Delete(path, true);
            else
                File.Delete(path);
        }
    }
}
