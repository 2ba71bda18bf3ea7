// Stand-in for the Windows Script Host shortcut library (COM "IWshRuntimeLibrary"), which
// can't be had here. It keeps the members the driver uses to make and read its start-up
// shortcut; a shortcut is saved as "name=value" lines that CreateShortcut reads back.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShell
    {
        /// <summary>Opens the shortcut saved at path, or a new one that Save writes there.</summary>
        public object CreateShortcut(string path)
        {
            return new Shortcut(path);
        }

        private class Shortcut : IWshShortcut
        {
            private readonly string path;
            private readonly Dictionary<string, string> values;

            public Shortcut(string path)
            {
                this.path = path;
                values = File.Exists(path)
                    ? File.ReadAllLines(path).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
                    : new Dictionary<string, string>();
            }

            private string Get(string name) => values.TryGetValue(name, out var value) ? value : "";

            public string TargetPath { get => Get(nameof(TargetPath)); set => values[nameof(TargetPath)] = value; }
            public string WorkingDirectory { get => Get(nameof(WorkingDirectory)); set => values[nameof(WorkingDirectory)] = value; }
            public int WindowStyle { get => int.TryParse(Get(nameof(WindowStyle)), out var style) ? style : 1; set => values[nameof(WindowStyle)] = value.ToString(); }
            public string Description { get => Get(nameof(Description)); set => values[nameof(Description)] = value; }
            public string IconLocation { get => Get(nameof(IconLocation)); set => values[nameof(IconLocation)] = value; }

            public void Save()
            {
                File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
            }
        }
    }
}
