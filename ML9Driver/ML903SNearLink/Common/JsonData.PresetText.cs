/*
 * Moves the mouse preset text list between a JSON string in the config parameters and an
 * observable collection of PresetText. Loading parses the string into name-to-value dictionaries
 * and builds one PresetText from each; saving turns each item's public properties into such a
 * dictionary, then serializes the list back into that parameter.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace ML903SNearLink.Common
{
    public static partial class JsonData
    {
        private static void Init_MousePresetText()
        {
            // The collection is replaced even when no text is stored, so callers get an empty list
            // rather than null.
            mousePresetText = new ObservableCollection<PresetText>();
            string text = Config.Configs.Param.mousepresettext;
            if (text != null)
            {
                ObservableCollection<Dictionary<string, object>> source = JsonConvert.DeserializeObject<ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousepresettext.ToString());
                for (int i = 0; i < source.Count; i++)
                {
                    PresetText item = GetObject<PresetText>(source[i]);
                    mousePresetText.Add(item);
                }
            }
        }

        public static void Save_MousePresetText()
        {
            // Skipped when the list was never loaded, so the stored parameter stays untouched.
            if (mousePresetText != null)
            {
                ObservableCollection<Dictionary<string, object>> observableCollection = new ObservableCollection<Dictionary<string, object>>();
                foreach (PresetText presetText in mousePresetText)
                {
                    // Reflection keys each entry by property name, so the JSON shape follows
                    // whatever public properties PresetText has.
                    Dictionary<string, object> item = presetText.GetType().GetProperties().ToDictionary((PropertyInfo q) => q.Name, (PropertyInfo q) => q.GetValue(presetText));
                    observableCollection.Add(item);
                }

                Config.Configs.Param.mousepresettext = JsonConvert.SerializeObject(observableCollection);
                Config.SaveParam("presettext", "");
            }
        }
        public static string sn = "";
        private static List<int> ListRate = new List<int> { 125, 250, 500, 1000, 2000, 4000, 8000 };
        private static object lockobj = new object();
        private static string[] keys = new string[6] { "left", "right", "wheel_click", "key_4", "key_5", "dpi_key" };
        private static int[] listDebounce = new int[3] { 2, 4, 8 };
    }
}
