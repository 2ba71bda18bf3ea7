using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ML9Driver.Common
{
    public partial class Config
    {
        /// <summary>
        /// One mouse model of the device list: the mouse and its receiver.
        /// </summary>
        public class Device
        {
            public string deviceTag { get; set; }
            public string name { get; set; }
            public DeviceSolution solution { get; set; }
            public int vid { get; set; }
            public DeviceInfo mainDeviceInfo { get; set; }
            public DeviceInfo dongleDeviceInfo { get; set; }
            public int battery { get; set; }
            public bool isConnect { get; set; }
            public bool isEnable { get; set; }
            public ImageSource imgPath { get; set; }
        }

        public class DeviceInfo
        {
            public DeviceType type { get; set; }
            public int pid { get; set; }
            // 0 while the device is not opened
            public int deviceId { get; set; }
            // 0 while the device has no link to the host
            public int workmode { get; set; }
            public string ver { get; set; } = "";
        }

        public enum DeviceType
        {
            Mouse,
            Dongle
        }

        public enum DeviceSolution
        {
            HISILICON
        }

        public static class MouseWorkMode
        {
            public const int kTemporary = 0;
        }

        public static ObservableCollection<Device> MouseDevices = new ObservableCollection<Device>();

        public static string language = "en-us";

        public static bool isStartup;

        // Set while a firmware update runs; read on the native library's threads.
        public static volatile bool isFwUpdating;

        public static bool is903MiniDongleConnect;

        public static bool isUsbConnect;

        public static ResourceDictionary resourceDictionary;

        #region update

        // The updater ships beside the program; it looks for installers in this bucket.
        public const string UpdaterPath = "mlupd.exe";
        public const string UpdateBucket = "ml903-nearlink-driver";
        public const string InstallerName = "ML903-NearLink Install ";

        public static string SelfVer = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

        // The newest installer's name in the bucket when it is newer than this program, else "".
        public static string LatestVer = "";

        private static string UpdaterLanguage
        {
            // mlupd takes the culture name, e.g. "zh-CN"
            get { return language.Substring(0, 3) + language.Substring(3).ToUpper(); }
        }

        private static Process StartUpdater(string file, string cmdType, bool readOutput)
        {
            ProcessStartInfo info = new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + UpdaterPath,
                string.Format("{0} \"{1}\" {2} {3}", UpdateBucket, file, cmdType, UpdaterLanguage));
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = readOutput;
            return Process.Start(info);
        }

        /// <summary>
        /// Asks mlupd whether the bucket holds a newer installer and keeps its name in LatestVer.
        /// </summary>
        public static void CheckUpdate()
        {
            string latest = "";
            try
            {
                using (Process process = StartUpdater(InstallerName + SelfVer + ".exe", "CheckVersion", true))
                {
                    string line;
                    while ((line = process.StandardOutput.ReadLine()) != null)
                    {
                        if (line.StartsWith("CheckVersion:True,"))
                        {
                            latest = line.Substring("CheckVersion:True,".Length);
                        }
                    }
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                LogHelper.logError("CheckUpdate: " + ex.Message);
            }
            LatestVer = latest;
        }

        /// <summary>
        /// Checks without blocking the caller; callback gets true when a newer installer exists.
        /// </summary>
        public static void CheckUpdate(Action<bool> callback)
        {
            Task.Run(() =>
            {
                CheckUpdate();
                callback(LatestVer.Length != 0);
            });
        }

        /// <summary>
        /// Starts mlupd to download and run the newest installer; returns once it has started.
        /// </summary>
        public static void DownloadLatest()
        {
            try
            {
                StartUpdater(LatestVer, "InstallVersion", false).Dispose();
            }
            catch (Exception ex)
            {
                LogHelper.logError("DownloadLatest: " + ex.Message);
            }
        }

        #endregion

        public static ImageSource GetImageSource(Uri uri)
        {
            // Callers pass a full path as a relative Uri.
            if (!uri.IsAbsoluteUri && Path.IsPathRooted(uri.OriginalString))
            {
                uri = new Uri(uri.OriginalString, UriKind.Absolute);
            }
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = uri;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }
    }
}
