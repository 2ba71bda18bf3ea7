/*
 * Runs the MlupdExe program under Mono against a local folder given as the object store through
 * OSS_ENDPOINT. It checks the program's version check and its installer download. Store lays out a
 * bucket holding two installer versions, of which 1.0.4 is the newest.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    // the programs run under Mono share one virtual display at a time
    [Collection("Mono")]
    public class MlupdTests
    {
        static string Store(out string bucket)
        {
            var root = Mono.NewFolder();
            bucket = "driver";
            var dir = Directory.CreateDirectory(Path.Combine(root, bucket)).FullName;
            File.WriteAllBytes(Path.Combine(dir, "ML903-NearLink Install 1.0.3.exe"), new byte[] { 3, 3, 3 });
            // The 1.0.4 file is 20000 bytes of a repeating pattern, so the download comparison
            // covers more than a trivial file.
            File.WriteAllBytes(Path.Combine(dir, "ML903-NearLink Install 1.0.4.exe"), Enumerable.Range(0, 20000).Select(i => (byte)(i * 7)).ToArray());
            return root;
        }

        /// <summary>
        /// Single throws unless the output has exactly one CheckVersion line. Trimming \r allows
        /// either line ending.
        /// </summary>
        static string CheckVersionLine(string output) => output.Split('\n').Select(l => l.TrimEnd('\r')).Single(l => l.StartsWith("CheckVersion:"));

        [Fact]
        public void CheckVersion_PrintsTheNewestStoredInstallerOnlyWhenNewer()
        {
            var root = Store(out var bucket);
            var env = new[] { ("OSS_ENDPOINT", root) };

            // Arguments are the bucket, the current installer name, the command and the language.
            var older = Mono.Run(Mono.Exe("MlupdExe"), env, bucket, "ML903-NearLink Install 1.0.2.exe", "CheckVersion", "en-us");
            var newest = Mono.Run(Mono.Exe("MlupdExe"), env, bucket, "ML903-NearLink Install 1.0.4.exe", "CheckVersion", "en-us");

            // An older current version gets True plus the newest name. The newest version itself
            // gets False, with nothing after the comma.
            Assert.Equal("CheckVersion:True,ML903-NearLink Install 1.0.4.exe", CheckVersionLine(older.output));
            Assert.Equal("CheckVersion:False,", CheckVersionLine(newest.output));
        }

        [Fact]
        public void InstallVersion_DownloadsTheInstallerIntoTempAndEnds()
        {
            var root = Store(out var bucket);
            var temp = Mono.NewFolder();

            // TMPDIR sets the temp folder the installer is downloaded into.
            var run = Mono.Run(Mono.Exe("MlupdExe"), new[] { ("OSS_ENDPOINT", root), ("TMPDIR", temp) },
                bucket, "ML903-NearLink Install 1.0.4.exe", "InstallVersion", "en-us");

            // The run must end with exit code 0 and a file byte-for-byte equal to the stored one.
            Assert.Equal(0, run.exit);
            Assert.Equal(File.ReadAllBytes(Path.Combine(root, bucket, "ML903-NearLink Install 1.0.4.exe")),
                File.ReadAllBytes(Path.Combine(temp, "ML903-NearLink Install 1.0.4.exe")));
        }
    }
}
