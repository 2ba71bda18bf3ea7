/*
 * Loads and stores the mouse sensitivity levels and mouse macros, each kept in the shared config
 * as a JSON array of property-name-to-value dictionaries. Objects become those dictionaries by
 * reflecting over their public properties, and the GetObject extension rebuilds them by matching
 * dictionary keys to property names. Init_MouseSensity first seeds and saves defaults when no
 * sensitivity JSON exists, then fills the shared mouseSensities collection, which Set_MouseSensity
 * writes back into the config value. Init_MouseMacro and Save_MouseMacro do the same for
 * mouseMacro.
 */
using HandyControl.Controls;
using ML9Driver;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace ML903NearLink.Common
{
    public static partial class JsonData
    {
        #region -init
        public static void Init_MouseSensity()
        {
            mouseSensities = new ObservableCollection<MouseSensity>();
            string sMouseSensity = Config.Configs.Param.mousesensitys;
            if (sMouseSensity == null)
            {
                // Each '|'-separated entry is 'value,hex color'; for example, entry 0 '800,FF0000'
                // becomes lv "1", value "800", color "#FF0000", and its title is the localized
                // performance_level text plus " 1".
                string df = "800,FF0000|1200,19ABFF|1600,FFFF00|3200,FF9BB4|8000,92D050|12000,7030A0|24000,FFFFFF";
                string[] dtt = df.Split('|');
                ObservableCollection<Dictionary<string, object>> type1 = new ObservableCollection<Dictionary<string, object>>();
                for (int i = 0; i < dtt.Length; i++)
                {
                    string[] dt = dtt[i].Split(',');
                    MouseSensity sensity = new MouseSensity();
                    sensity.lv = (i + 1).ToString();
                    sensity.title = Universal.LanguageString("performance_level") + " " + sensity.lv;
                    sensity.value = dt[0];
                    sensity.color = "#" + dt[1];
                    // Flattens every public property into a name/value pair, the shape that
                    // GetObject reads back.
                    Dictionary<string, object> obj = sensity.GetType().GetProperties().ToDictionary(
                        q => q.Name, q => q.GetValue(sensity));
                    type1.Add(obj);
                }
                // The defaults are written into the config value before the parsing below, so
                // first runs and later runs go through the same loading path.
                Config.Configs.Param.mousesensitys = Newtonsoft.Json.JsonConvert.SerializeObject(type1);
                Config.SaveParam("mousesensitys", "");
            }
            ObservableCollection<Dictionary<string, object>> obs = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousesensitys.ToString());
            for (int i = 0; i < obs.Count; i++)
            {
                MouseSensity saved = obs[i].GetObject<MouseSensity>();
                MouseSensity sensity;
                // Only the last entry is rebuilt with its level and title regenerated from its
                // position in the current language. Every other entry keeps the title stored in
                // the JSON.
                if (i >= obs.Count - 1)
                {
                    sensity = new MouseSensity();
                    sensity.lv = (i + 1).ToString();
                    sensity.title = Universal.LanguageString("performance_level") + " " + sensity.lv;
                    sensity.value = saved.value;
                    sensity.color = saved.color;
                }
                else
                {
                    sensity = obs[i].GetObject<MouseSensity>();
                    sensity.color = saved.color;
                }
                mouseSensities.Add(sensity);
            }
        }
        private static void Set_MouseSensity()
        {
            // Does nothing until Init_MouseSensity has created the collection. This sets only the
            // config value; Config.SaveParam is not called here.
            if (mouseSensities != null)
            {
                ObservableCollection<Dictionary<string, object>> type1 = new ObservableCollection<Dictionary<string, object>>();
                foreach (var item in mouseSensities)
                {
                    Dictionary<string, object> dict = item.GetType().GetProperties().ToDictionary(
                        q => q.Name, q => q.GetValue(item));
                    type1.Add(dict);
                }
                Config.Configs.Param.mousesensitys = Newtonsoft.Json.JsonConvert.SerializeObject(type1);
            }
        }

        public static T GetObject<T>(this Dictionary<string, object> dict)
        {
            return (T)dict.GetObject(typeof(T));
        }
        public static object GetObject(this Dictionary<string, object> dict, Type type)
        {
            // The target type needs a parameterless constructor. Keys with no matching public
            // property (matched case-sensitively) are skipped. Properties with no key keep their
            // constructor defaults.
            var obj = Activator.CreateInstance(type);
            foreach (var item in dict)
            {
                PropertyInfo pi = type.GetProperty(item.Key);
                if (pi == null)
                {
                    continue;
                }
                object value;

                Type tp = item.Value?.GetType();
                // JSON arrays arrive as JArray. The ToString() of each element is collected into a
                // string[], so the property must accept a string array. A null value leaves tp
                // null and is assigned as null.
                if (tp == typeof(Newtonsoft.Json.Linq.JArray))
                {
                    List<string> array = new List<string>();
                    foreach (var it in item.Value as Newtonsoft.Json.Linq.JArray)
                    {
                        array.Add(it.ToString());
                    }
                    value = array.ToArray();
                }
                else
                {
                    value = item.Value;
                }
                // A nested dictionary is converted recursively into the property's own type.
                if (value is Dictionary<string, object>)
                {
                    value = ((Dictionary<string, object>)value).GetObject(pi.PropertyType);
                }
                // Any other value is assigned unchanged, so its runtime type must fit the property
                // type or SetValue throws.
                pi.SetValue(obj, value, null);
            }
            return obj;
        }
        #endregion


        #region 宏参数

        private static void Init_MouseMacro()
        {
            mouseMacro = new ObservableCollection<Macro>();
            string sMouseMacro = Config.Configs.Param.mousemacro;
            // With no stored macros the collection stays empty rather than null, so a later
            // Save_MouseMacro writes an empty array.
            if (sMouseMacro == null)
            {
                return;
            }
            ObservableCollection<Dictionary<string, object>> dict = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousemacro.ToString());

            for (int i = 0; i < dict.Count; i++)
            {
                Macro macro = dict[i].GetObject<Macro>();

                mouseMacro.Add(macro);
            }
        }
        private static void Save_MouseMacro()
        {
            if (mouseMacro != null)
            {
                // This is the same property-dictionary shape that Init_MouseMacro reads back
                // through GetObject<Macro>.
                ObservableCollection<Dictionary<string, object>> md = new ObservableCollection<Dictionary<string, object>>();
                foreach (var item in mouseMacro)
                {
                    Dictionary<string, object> dict = item.GetType().GetProperties().ToDictionary(
                                q => q.Name, q => q.GetValue(item));
                    md.Add(dict);
                }
                Config.Configs.Param.mousemacro = Newtonsoft.Json.JsonConvert.SerializeObject(md);
                Config.SaveParam("mousemacro", "");
            }
        }

        #endregion
    }
}
