/*
 * Keeps two lists as JSON strings in Config.Configs.Param: mouse sensitivity levels and mouse
 * macros. Before serializing, each object becomes a dictionary of its public property names and
 * values. The GetObject extension reads them back by matching keys to property names.
 * Init_MouseSensity first seeds the sensitivity JSON from Config.DpiAndColor when none is stored,
 * and Set_MouseSensity writes the list back. Init_MouseMacro and SaveMacro do the same round trip
 * for macros.
 */
using ML9Driver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace TorroBex.Common
{
    public static partial class JsonData
    {
        /// <summary>
        /// Filled by Init_MouseSensity; Set_MouseSensity does nothing while this is null.
        /// </summary>
        public static ObservableCollection<MouseSensity> mouseSensities;

        /// <summary>
        /// Filled by Init_MouseMacro and left empty when no macro JSON is stored; SaveMacro does
        /// nothing while this is null.
        /// </summary>
        public static ObservableCollection<Macro> mouseMacro;

        public static void Init_MouseSensity()
        {
            mouseSensities = new ObservableCollection<MouseSensity>();
            string mousesensitys = Config.Configs.Param.mousesensitys;
            ObservableCollection<Dictionary<string, object>> observableCollection;
            if (mousesensitys == null)
            {
                // Entries are '|'-separated, each "value,color": "800,FF0000|1600,00FF00" gives
                // level 1 with value "800" and color "#FF0000", and level 2 with "1600" and
                // "#00FF00". An entry without a comma throws on parms[1].
                string[] array = Config.DpiAndColor.Split('|');
                observableCollection = new ObservableCollection<Dictionary<string, object>>();
                for (int i = 0; i < array.Length; i++)
                {
                    string[] parms = array[i].Split(',');
                    MouseSensity mouseSensity = new MouseSensity();
                    mouseSensity.lv = (i + 1).ToString();
                    mouseSensity.title = Universal.LanguageString("performance_level") + " " + mouseSensity.lv;
                    mouseSensity.value = parms[0];
                    mouseSensity.color = "#" + parms[1];
                    // Takes every public property as name and value, the same shape GetObject
                    // reads back.
                    Dictionary<string, object> item = mouseSensity.GetType().GetProperties().ToDictionary((PropertyInfo q) => q.Name, (PropertyInfo q) => q.GetValue(mouseSensity));
                    observableCollection.Add(item);
                }
                Config.Configs.Param.mousesensitys = JsonConvert.SerializeObject(observableCollection);
                Config.SaveParam("mousesensitys", "");
            }
            // Reads the JSON back whether it was just seeded or already stored, so both paths
            // build the list the same way.
            observableCollection = JsonConvert.DeserializeObject<ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousesensitys.ToString());

            for (int j = 0; j < observableCollection.Count; j++)
            {
                MouseSensity mouseSensity2;
                MouseSensity mouseSensity3 = observableCollection[j].GetObject<MouseSensity>();
                // The last entry is rebuilt: lv and title come from its position and the language
                // string, and only value and color are copied, so its other stored properties are
                // dropped. With three entries, index 2 gets lv "3" and the title ends in " 3".
                if (j >= observableCollection.Count - 1)
                {
                    mouseSensity2 = new MouseSensity();
                    mouseSensity2.lv = (j + 1).ToString();
                    mouseSensity2.title = Universal.LanguageString("performance_level") + " " + mouseSensity2.lv;
                    mouseSensity2.value = mouseSensity3.value;
                    mouseSensity2.color = mouseSensity3.color;
                }
                else
                {
                    mouseSensity2 = observableCollection[j].GetObject<MouseSensity>();
                    mouseSensity2.color = mouseSensity3.color;
                }
                mouseSensities.Add(mouseSensity2);
            }
        }

        private static void Set_MouseSensity()
        {
            if (mouseSensities != null)
            {
                ObservableCollection<Dictionary<string, object>> observableCollection = new ObservableCollection<Dictionary<string, object>>();
                foreach (MouseSensity mouseSensity in mouseSensities)
                {
                    Dictionary<string, object> item = mouseSensity.GetType().GetProperties().ToDictionary((PropertyInfo q) => q.Name, (PropertyInfo q) => q.GetValue(mouseSensity));
                    observableCollection.Add(item);
                }
                // Only the in-memory configuration is updated here; unlike SaveMacro,
                // nothing is saved.
                Config.Configs.Param.mousesensitys = JsonConvert.SerializeObject(observableCollection);
            }
        }

        public static T GetObject<T>(this Dictionary<string, object> dict)
        {
            return (T)dict.GetObject(typeof(T));
        }

        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor. Keys with no matching
        /// property are skipped, and properties with no key keep their defaults.
        /// </summary>
        public static object GetObject(this Dictionary<string, object> dict, Type type)
        {
            object obj = Activator.CreateInstance(type);
            foreach (KeyValuePair<string, object> item in dict)
            {
                PropertyInfo property = type.GetProperty(item.Key);
                if (property == null)
                {
                    continue;
                }
                object value;
                // Json.NET gives JSON arrays as JArray; each token's ToString builds a string[],
                // so array properties must accept string[].
                if (item.Value?.GetType() == typeof(JArray))
                {
                    List<string> list = new List<string>();
                    foreach (JToken token in (JArray)item.Value)
                    {
                        list.Add(token.ToString());
                    }
                    value = list.ToArray();
                }
                else
                {
                    value = item.Value;
                }
                // A nested dictionary is rebuilt recursively as the property's own type.
                if (value is Dictionary<string, object>)
                {
                    value = ((Dictionary<string, object>)value).GetObject(property.PropertyType);
                }
                // Values are assigned without conversion, so each property must accept the value's
                // runtime type; Json.NET yields long for integers, which an int property rejects.
                property.SetValue(obj, value, (object[])null);
            }
            return obj;
        }

        private static void Init_MouseMacro()
        {
            mouseMacro = new ObservableCollection<Macro>();
            string mousemacro = Config.Configs.Param.mousemacro;
            if (mousemacro != null)
            {
                ObservableCollection<Dictionary<string, object>> observableCollection = JsonConvert.DeserializeObject<ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousemacro.ToString());
                for (int i = 0; i < observableCollection.Count; i++)
                {
                    Macro item = observableCollection[i].GetObject<Macro>();
                    mouseMacro.Add(item);
                }
            }
        }

        /// <summary>
        /// Writes each macro's public properties in the dictionary form Init_MouseMacro reads, then
        /// saves under the "mousemacro" key.
        /// </summary>
        public static void SaveMacro()
        {
            if (mouseMacro != null)
            {
                ObservableCollection<Dictionary<string, object>> observableCollection = new ObservableCollection<Dictionary<string, object>>();
                foreach (Macro item in mouseMacro)
                {
                    Dictionary<string, object> dict = item.GetType().GetProperties().ToDictionary((PropertyInfo q) => q.Name, (PropertyInfo q) => q.GetValue(item));
                    observableCollection.Add(dict);
                }
                Config.Configs.Param.mousemacro = JsonConvert.SerializeObject(observableCollection);
                Config.SaveParam("mousemacro", "");
            }
        }
    }
}
