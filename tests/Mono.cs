/*
 * Starts a program under mono inside xvfb-run and returns its exit code and standard output. Exe
 * looks up a program's path in assembly metadata keyed by name, and NewFolder hands out unique
 * temp folders.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Tests
{
    /// <summary>Runs the net48 programs as their users run them here: under Mono, with a virtual X display.</summary>
    static class Mono
    {
        public static string Exe(string name) =>
            typeof(Mono).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == name).Value;

        public static string NewFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "ml-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static (int exit, string output) Run(string exe, (string, string)[] env, params string[] args)
        {
            // The -a option lets xvfb-run pick a free display number.
            var info = new ProcessStartInfo("xvfb-run") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (var a in new[] { "-a", "mono", exe }.Concat(args))
                info.ArgumentList.Add(a);
            foreach (var (key, value) in env)
                info.Environment[key] = value;
            using var process = Process.Start(info);
            // Reading the output starts before the wait, so a full pipe cannot stall the process.
            var output = process.StandardOutput.ReadToEndAsync();
            if (!process.WaitForExit(60000))
            {
                // Kill(true) ends the whole process tree started by xvfb-run, not just the top
                // process.
                process.Kill(true);
                throw new TimeoutException(exe + " did not end by itself");
            }
            return (process.ExitCode, output.Result);
        }
    }
}
