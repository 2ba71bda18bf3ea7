/*
 * Command-line entry for the updater. With at least four arguments (bucket, file, command,
 * language), it either checks the file version and prints the result to the console, or opens
 * MainForm to download and run the update. The check passes CompareFile to OSSHelper.CheckVersion
 * as its comparison callback. If the check throws, a false result is printed with the same
 * CheckVersion: prefix. Fewer than four arguments, or an unknown command, end the program without
 * doing anything.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace mlupd
{
    static class Program
    {


        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Arguments after the fourth are ignored.
            if (args.Length > 3)
            {
                StartCheck(args[0],args[1], args[2], args[3]);
            }

        }

        static void StartCheck(string bucketName, string file, string cmdType, string lan)
        {
            try
            {
                switch (cmdType)
                {
                    case "CheckVersion":
                        {
                            var v = osshelper.OSSHelper.CheckVersion(bucketName, file, CompareFile, out var u);
                            Console.WriteLine($"CheckVersion:{v},{u}");
                        }

                        break;
                    case "InstallVersion":
                        Application.Run(new MainForm(bucketName, file, lan));
                        break;

                    default:
                        break;
                }

                
            }
            catch (Exception)
            {
                // Interpolating false prints CheckVersion:False, with only one value after the
                // prefix.
                if(cmdType== "CheckVersion")
                    Console.WriteLine($"CheckVersion:{false}");
            }

    
        }

        /// <summary>
        /// Returns true when the local file's version is lower than the server file's. The version
        /// is the last space-separated token of the name without its extension, zero-padded to four
        /// characters, e.g. App 12.exe and App 105.exe give 0012 and 0105, so the result is true.
        /// </summary>
        static bool CompareFile(string file,string lastFile)
        {
            file = Path.GetFileNameWithoutExtension(file);
            lastFile = Path.GetFileNameWithoutExtension(lastFile);
            var fileArr = file.Split(' ');
            var serverFileArr = lastFile.Split(' ');

            // A name with no space uses the whole name as its token; tokens of four or more
            // characters are not padded.
            var versionFormat = fileArr[fileArr.Length - 1].PadLeft(4, '0');
            var lastVersionFormat = serverFileArr[serverFileArr.Length - 1].PadLeft(4, '0');
            Console.WriteLine("versionFormat:" + versionFormat + ",lastVersionFormat:" + lastVersionFormat);
            if (string.Compare(versionFormat, lastVersionFormat) < 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a mutex named by the product name and reports whether this call created it; the
        /// using block disposes it before returning.
        /// </summary>
        static bool CanRunning()
        {
            using (Mutex mutex = new Mutex(true, Application.ProductName, out bool canRunning))
            {
                return canRunning;
            }
        }

        /// <summary>
        /// Returns true only when lastVersion is higher; a differing part count returns false. Each
        /// dotted part is padded to four digits, e.g. 1.2.9 and 1.2.10 become 0001.0002.0009 and
        /// 0001.0002.0010, so the result is true.
        /// </summary>
        static bool CompareVersion(string version, string lastVersion)
        {
            var versionArr = version.Split('.');
            var lastVersionArr = lastVersion.Split('.');
            if (versionArr.Length != lastVersionArr.Length)
            {
                return false;
            }

            for (int i = 0; i < versionArr.Length; i++)
            {
                versionArr[i] = versionArr[i].PadLeft(4, '0');
                lastVersionArr[i] = lastVersionArr[i].PadLeft(4, '0');
            }

            var versionFormat = string.Join(".", versionArr);
            var lastVersionFormat = string.Join(".", lastVersionArr);
            Console.WriteLine("versionFormat:" + versionFormat + ",lastVersionFormat:" + lastVersionFormat);
            if (string.Compare(lastVersionFormat,versionFormat) > 0)
            {
                return true;
            }

            return false;
        }
    }
}
