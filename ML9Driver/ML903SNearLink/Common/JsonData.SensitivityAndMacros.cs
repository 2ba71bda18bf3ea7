/*
 * Loads and saves the mouse sensitivity levels and mouse macros, which are kept as JSON strings in
 * Config.Configs.Param. Each item is converted to and from a dictionary keyed by property name
 * using reflection. Init_MouseSensity seeds a default list when none is stored, saves it, and then
 * rebuilds the shared mouseSensities collection from the stored string. Set_MouseSensity and
 * Save_MouseMacro write the shared collections back, and Init_MouseMacro restores mouseMacro.
 * GetObject turns each deserialized dictionary back into a typed object.
 */
using ML9Driver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ML903SNearLink.Common
{
    public static partial class JsonData
    {
        public static void Init_MouseSensity()
        {
            mouseSensities = new ObservableCollection<MouseSensity>();
            string temp_MouseSensity = Config.Configs.Param.mousesensitys;
            if (temp_MouseSensity == null)
            {
                // Entries are separated by "|" and each holds "value,color". For example,
                // "1200,19ABFF" becomes level 2 with value "1200" and color "#19ABFF". The seven
                // entries give levels 1 to 7.
                string param = "800,FF0000|1200,19ABFF|1600,FFFF00|3200,FF9BB4|8000,92D050|12000,7030A0|24000,FFFFFF";
                string[] ps = param.Split('|');
                ObservableCollection<Dictionary<string, object>> mousesensitys2 = new ObservableCollection<Dictionary<string, object>>();
                for (int x = 0; x < ps.Length; x++)
                {
                    string[] tmp = ps[x].Split(',');

                    MouseSensity ms = new MouseSensity();
                    ms.lv = (x + 1).ToString();
                    ms.title = Universal.LanguageString("performance_level") + " " + ms.lv;
                    ms.value = tmp[0];
                    ms.color = "#" + tmp[1];

                    // Every public property of MouseSensity becomes a key, so the stored JSON uses
                    // the property names that GetObject later matches.
                    Dictionary<string, object> dict = ms.GetType().GetProperties().ToDictionary(q => q.Name, q => q.GetValue(ms));
                    mousesensitys2.Add(dict);
                }
                // The defaults are persisted first, so the loop below reads the same stored string
                // whether or not it was just seeded.
                Config.Configs.Param.mousesensitys = JsonConvert.SerializeObject(mousesensitys2);
                Config.SaveParam("mousesensitys");
            }
            ObservableCollection<Dictionary<string, object>> mousesensitys = JsonConvert.DeserializeObject<ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousesensitys.ToString());

            for (int x = 0; x < mousesensitys.Count; x++)
            {
                MouseSensity ms;
                MouseSensity ms1 = GetObject<MouseSensity>(mousesensitys[x]);
                // The last level is rebuilt with a fresh lv and a title in the current language,
                // and only its stored value and color are kept. Every other level keeps its stored
                // fields as they are.
                if (x == mousesensitys.Count - 1)
                {
                    ms = new MouseSensity();
                    ms.lv = (x + 1).ToString();
                    ms.title = Universal.LanguageString("performance_level") + " " + ms.lv;
                    ms.value = ms1.value;
                    ms.color = ms1.color;
                }
                else
                {
                    ms = GetObject<MouseSensity>(mousesensitys[x]);
                    ms.color = ms1.color;
                }
                mouseSensities.Add(ms);
            }
        }

        /// <summary>
        /// Updates only the in-memory parameter string; no Config.SaveParam call is made here.
        /// </summary>
        private static void Set_MouseSensity()
        {
            if (mouseSensities != null)
            {
                ObservableCollection<Dictionary<string, object>> dlist = new ObservableCollection<Dictionary<string, object>>();
                foreach (var item in mouseSensities)
                {
                    Dictionary<string, object> dict = item.GetType().GetProperties().ToDictionary(q => q.Name, q => q.GetValue(item));
                    dlist.Add(dict);
                }
                Config.Configs.Param.mousesensitys = JsonConvert.SerializeObject(dlist);
            }
        }
        public static T GetObject<T>(this Dictionary<string, object> dict)
        {
            return (T)GetObject(dict, typeof(T));
        }
        /// <summary>
        /// Creates the object through its parameterless constructor, then copies each entry into
        /// the property of the same name. Keys with no matching property are skipped. A JArray
        /// value becomes a string array, with each token taken through ToString, so the target
        /// property must accept a string[]. A value that is a Dictionary is converted recursively
        /// to the property's type.
        /// </summary>
        public static object GetObject(this Dictionary<string, object> dict, Type type)
        {
            var obj = Activator.CreateInstance(type);

            foreach (var kv in dict)
            {
                var info = type.GetProperty(kv.Key);
                if (info == null)
                    continue;
                object v;
                var t = kv.Value.GetType();
                if (t == typeof(JArray))
                {
                    List<string> t1 = new List<string>();
                    var jarr = (JArray)kv.Value;
                    foreach (JToken j in jarr)
                    {
                        t1.Add(j.ToString());
                    }
                    v = t1.ToArray();
                }
                else
                {
                    v = kv.Value;
                }

                if (v is Dictionary<string, object>)
                    v = ((Dictionary<string, object>)v).GetObject(info.PropertyType);

                info.SetValue(obj, v, null);
            }
            return obj;
        }
        private static void Init_MouseMacro()
        {
            mouseMacro = new ObservableCollection<Macro>();
            string temp_MouseMacro = Config.Configs.Param.mousemacro;
            // When nothing is stored, mouseMacro stays an empty collection instead of being null.
            if (temp_MouseMacro == null) return;
            ObservableCollection<Dictionary<string, object>> mousesensitys = JsonConvert.DeserializeObject<ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousemacro.ToString());
            for (int x = 0; x < mousesensitys.Count; x++)
            {
                Macro ms = GetObject<Macro>(mousesensitys[x]);
                mouseMacro.Add(ms);
            }
        }
        private static void Save_MouseMacro()
        {
            if (mouseMacro != null)
            {
                ObservableCollection<Dictionary<string, object>> dlist = new ObservableCollection<Dictionary<string, object>>();
                foreach (Macro item in mouseMacro)
                {
                    Dictionary<string, object> dict = item.GetType().GetProperties().ToDictionary(q => q.Name, q => q.GetValue(item));  //遍历键值对 添加键值对
                    dlist.Add(dict);
                }
                Config.Configs.Param.mousemacro = JsonConvert.SerializeObject(dlist);
                // Persists only the "mousemacro" parameter after the string has been replaced.
                Config.SaveParam("mousemacro");
            }
        }
    }
}
