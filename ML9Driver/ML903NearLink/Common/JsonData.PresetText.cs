/*
 * Keeps the mouse preset-text list in a shared collection, loaded from and saved to a JSON string
 * in the config parameters. Each entry passes through a dictionary of property names to values in
 * both directions. The file also holds fixed lookup tables for rates, key names and debounce
 * values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace ML903NearLink.Common
{
    public static partial class JsonData
    {
        private static void Init_MousePresetText()
        {
            // The collection is replaced first, so a missing config string leaves it empty rather
            // than null.
            mousePresetText = new ObservableCollection<PresetText>();
            string s = Config.Configs.Param.mousepresettext;
            if (s != null)
            {
                // Each element of the JSON array becomes one name-to-value dictionary, which is
                // then turned into an entry.
                ObservableCollection<Dictionary<string, object>> ss = JsonConvert.DeserializeObject<ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousepresettext.ToString());
                for (int i = 0; i < ss.Count; i++)
                {
                    PresetText temp = GetObject<PresetText>(ss[i]);
                    mousePresetText.Add(temp);
                }
            }
        }

        public static void Save_MousePresetText()
        {
            // Before any load, the collection is null and nothing is written.
            if (mousePresetText != null)
            {
                ObservableCollection<Dictionary<string, object>> temp = new ObservableCollection<Dictionary<string, object>>();
                foreach (var presettext in mousePresetText)
                {
                    // Each public property of the entry's runtime type becomes a key, so the JSON
                    // field names match the property names.
                    var dict = presettext.GetType().GetProperties()
                                  .ToDictionary(q => q.Name, q => q.GetValue(presettext));
                    temp.Add(dict);
                }
                Config.Configs.Param.mousepresettext = JsonConvert.SerializeObject(temp);
                // This runs after the string is assigned, so the updated JSON is what gets
                // persisted.
                Config.SaveParam("presettext", "");
            }
        }

        public static string sn = "";
        
        private static List<int> ListRate = new List<int>()
        {
            125,250,500,1000,2000,4000,8000
        };

        private static object lockobj = new object();
        private static string[] keys = new string[]
        {
            "left","right","wheel_click","key_4","key_5","dpi_key"
        };

        private static int[] listDebounce = new int[]
        {
            2,4,8
        };
    }
}
