using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Tests
{
    static class Setup
    {
        /// <summary>The object store of the tests in this process (OSS_ENDPOINT).</summary>
        public static readonly string StoreRoot = Mono.NewFolder();

        /// <summary>Where the HID library's stand-in writes each call that reaches the mouse.</summary>
        public static readonly string HidLog = Path.Combine(Mono.NewFolder(), "hid.log");

        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        [ModuleInitializer]
        internal static void Init()
        {
            Environment.SetEnvironmentVariable("OSS_ENDPOINT", StoreRoot);
            // read by native code, which does not see Environment.SetEnvironmentVariable
            setenv("HIDMOU_LOG", HidLog, 1);
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                switch (new AssemblyName(e.Name).Name)
                {
                    // HidMouseList's key tables name WinForms types: take them from Mono's assembly.
                    case "System.Windows.Forms": return Assembly.LoadFrom("/usr/lib/mono/4.5/System.Windows.Forms.dll");
                    case "PresentationFramework": return Assembly.LoadFrom(Mono.Exe("WpfShim"));
                    default: return null;
                }
            };
        }
    }
}
