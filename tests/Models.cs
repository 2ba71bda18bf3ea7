using System;
using System.IO;
using System.Linq;
using DeviceConfig = ML9Driver.Common.Config;

namespace Tests
{
    /// <summary>Lays out a model's data as the program finds it, and reads what reached the mouse.</summary>
    static class Models
    {
        /// <summary>
        /// Copies the model's shipped configs (built beside the tests) to where its Config reads
        /// them, with the code's own path expressions: targetPath + "\\Profile1\\record.json".
        /// </summary>
        public static void LayOut(string folder, string targetPath)
        {
            foreach (var old in Directory.GetFiles(AppContext.BaseDirectory, Path.GetFileName(targetPath) + "*"))
                File.Delete(old);
            if (Directory.Exists(targetPath))
                Directory.Delete(targetPath, true);
            var source = Path.Combine(AppContext.BaseDirectory, folder, "configs");
            // the profile folders that Directory.GetDirectories(targetPath) lists
            foreach (var dir in Directory.GetDirectories(source))
                Directory.CreateDirectory(Path.Combine(targetPath, Path.GetFileName(dir)));
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                File.Copy(file, targetPath + "\\" + Path.GetRelativePath(source, file).Replace('/', '\\'));
        }

        private static int lastId = 10;

        /// <summary>A wired mouse with an id of its own, so that its calls stand apart in the log.</summary>
        public static DeviceConfig.Device Device() => new DeviceConfig.Device
        {
            name = "test mouse",
            mainDeviceInfo = new DeviceConfig.DeviceInfo { deviceId = System.Threading.Interlocked.Increment(ref lastId), workmode = 2, ver = "1.0.6.0" },
            dongleDeviceInfo = new DeviceConfig.DeviceInfo()
        };

        /// <summary>The calls the HID library got for this device, as "function id bytes...".</summary>
        public static string[] HidCalls(int deviceId) => File.Exists(Setup.HidLog)
            ? File.ReadAllLines(Setup.HidLog).Where(l => l.Split(' ')[1] == deviceId.ToString()).ToArray()
            : new string[0];

        /// <summary>"0733 46" as the HID log writes bytes: "07 33 46".</summary>
        public static string Bytes(string hex)
        {
            hex = hex.Replace(" ", "").ToUpper();
            return string.Join(" ", Enumerable.Range(0, hex.Length / 2).Select(i => hex.Substring(i * 2, 2)));
        }
    }
}
