/*
 * Keeps two shared static lists, mouse sensitivity levels and mouse macros, in step with JSON
 * strings stored in Config.Configs.Param. Saving turns each object into a dictionary of its public
 * property names and values, then serializes the list. Loading parses the JSON back into
 * dictionaries, and GetObject rebuilds typed objects from them by reflection. Set_MouseSensity
 * only updates the in-memory parameter, while Save_MouseMacro and the default-seeding branch of
 * Init_MouseSensity also call Config.SaveParam.
 */
using ML9Driver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace IxmeNia.Common
{
    public static partial class JsonData
    {

        public static void Init_MouseSensity()
        {
            mouseSensities = new ObservableCollection<MouseSensity>();
            string str = Config.Configs.Param.mousesensitys;
            if (str == null)
            {
                // With no stored setting, seven "value,hexcolor" pairs are seeded. For example,
                // "800,FF0000" becomes lv "1", value "800" and color "#FF0000". Levels are
                // numbered from 1 by their position in the string.
                str = "800,FF0000|1200,19ABFF|1600,92D050|3200,FFFF00|4000,FF9BB4|12000,7030A0|24000,FFFFFF";
                var sensitys = str.Split('|');
                var data = new ObservableCollection<Dictionary<string, object>>();
                for (int i = 0; i < sensitys.Length; i++)
                {
                    var parms = sensitys[i].Split(',');
                    var sensity = new MouseSensity();
                    sensity.lv = (i + 1) + "";
                    sensity.title = Universal.LanguageString("performance_level") + " " + sensity.lv;
                    sensity.value = parms[0];
                    sensity.color = "#" + parms[1];
                    // The dictionary keys are exactly MouseSensity's property names, which is what
                    // lets GetObject match them back to properties on load.
                    var item = sensity.GetType().GetProperties().ToDictionary(q => q.Name, q => q.GetValue(sensity));
                    data.Add(item);
                }
                Config.Configs.Param.mousesensitys = JsonConvert.SerializeObject(data);
                Config.SaveParam("mousesensitys", "");
            }
            ObservableCollection<Dictionary<string, object>> sensitys1 = JsonConvert.DeserializeObject<ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousesensitys.ToString());
            for (var i = 0; i < sensitys1.Count; i++)
            {
                MouseSensity sensity;
                var sensity1 = GetObject<MouseSensity>(sensitys1[i]);
                // Every entry but the last is restored as stored. The last is rebuilt with lv and
                // title regenerated from its position and the current language, keeping only its
                // value and color.
                if (i < sensitys1.Count - 1)
                {
                    sensity = GetObject<MouseSensity>(sensitys1[i]);
                    sensity.color = sensity1.color;
                }
                else
                {
                    sensity = new MouseSensity();
                    sensity.lv = (i + 1) + "";
                    sensity.title = Universal.LanguageString("performance_level") + " " + sensity.lv;
                    sensity.value = sensity1.value;
                    sensity.color = sensity1.color;
                }
                mouseSensities.Add(sensity);
            }
        }

        static void Set_MouseSensity()
        {
            if (mouseSensities != null)
            {
                // The list is written in collection order, so a level's position on reload is its
                // index here.
                var data = new ObservableCollection<Dictionary<string, object>>();
                foreach (var sensity in mouseSensities)
                {
                    var item = sensity.GetType().GetProperties().ToDictionary(q => q.Name, q => q.GetValue(sensity));
                    data.Add(item);
                }
                Config.Configs.Param.mousesensitys = JsonConvert.SerializeObject(data);
            }
        }

        public static T GetObject<T>(this Dictionary<string, object> dict)
        {
            return (T)GetObject(dict, typeof(T));
        }

        /// <summary>
        /// Creates an instance with the type's parameterless constructor and copies each entry onto
        /// the property of the same name. Keys with no matching property are skipped.
        /// </summary>
        public static object GetObject(this Dictionary<string, object> dict, System.Type type)
        {
            object obj = System.Activator.CreateInstance(type);

            foreach (var item in dict)
            {
                var info = type.GetProperty(item.Key);
                if (info == null) continue;

                object value;
                var t = item.Value.GetType();
                // JSON arrays arrive as JArray and are converted to string arrays, each element
                // taken as its string form.
                if (t == typeof(JArray))
                {
                    List<string> nullList = new List<string>();
                    foreach (var val in (JArray)item.Value)
                    {
                        nullList.Add(val.ToString());
                    }
                    value = nullList.ToArray();
                }
                else
                {
                    value = item.Value;
                }

                // A nested dictionary is converted recursively into the property's own type before
                // it is assigned.
                if (value is Dictionary<string, object>)
                    value = ((Dictionary<string, object>)value).GetObject(info.PropertyType);

                info.SetValue(obj, value, null);
            }

            return obj;
        }

        static void Init_MouseMacro()
        {
            mouseMacro = new ObservableCollection<Macro>();
            string str = Config.Configs.Param.mousemacro;
            // Without stored macros the collection stays empty, and no defaults are seeded.
            if (str == null) { return; }
            ObservableCollection<Dictionary<string, object>> sensitys = JsonConvert.DeserializeObject<ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousemacro.ToString());
            for (var i = 0; i < sensitys.Count; i++)
            {
                var macro = GetObject<Macro>(sensitys[i]);
                mouseMacro.Add(macro);
            }
        }

        static void Save_MouseMacro()
        {
            if (mouseMacro != null)
            {
                var data = new ObservableCollection<Dictionary<string, object>>();
                foreach (var macro in mouseMacro)
                {
                    var item = macro.GetType().GetProperties().ToDictionary(q => q.Name, q => q.GetValue(macro));
                    data.Add(item);
                }
                Config.Configs.Param.mousemacro = JsonConvert.SerializeObject(data);
                // Unlike Set_MouseSensity, this writes the parameter out through Config.SaveParam
                // immediately.
                Config.SaveParam("mousemacro", "");
            }
        }
    }
}
