using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Tests
{
    static class Setup
    {
        /// <summary>The object store of the tests in this process (OSS_ENDPOINT).</summary>
        public static readonly string StoreRoot = Mono.NewFolder();

        [ModuleInitializer]
        internal static void Init()
        {
            Environment.SetEnvironmentVariable("OSS_ENDPOINT", StoreRoot);
            // HidMouseList's key tables name WinForms types: take them from Mono's assembly.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                new AssemblyName(e.Name).Name == "System.Windows.Forms" ? Assembly.LoadFrom("/usr/lib/mono/4.5/System.Windows.Forms.dll") : null;
        }
    }
}
