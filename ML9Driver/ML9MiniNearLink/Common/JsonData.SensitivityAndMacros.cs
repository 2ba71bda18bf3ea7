/*
 * Loads, stores and converts the mouse sensitivity levels and the mouse macro list, both kept as
 * JSON strings in Config.Configs.Param. Each list is written by turning every object's public
 * properties into a name/value dictionary through reflection and serializing the list of
 * dictionaries. Each list is read back by deserializing that JSON and rebuilding typed objects
 * through GetObject. Sensitivity falls back to seven built-in levels when nothing is stored;
 * macros start empty instead. The Init methods must run before the Set/Save methods, which do
 * nothing while their list is null.
 */
using HandyControl.Tools.Extension;
using ML9Driver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ML9MiniNearLink.Common
{
    public static partial class JsonData
    {
        #region 鼠标灵敏度
        /// <summary>
        /// 鼠标灵敏度
        /// </summary>
        public static ObservableCollection<MouseSensity> mouseSensities;
        /// <summary>
        /// 初始化鼠标灵敏度
        /// </summary>
        public static void Init_MouseSensity()
        {
            // Rebuilt on every call, so any earlier list instance is replaced rather than cleared.
            mouseSensities = new ObservableCollection<MouseSensity>();
            MouseSensity add;
            string mouse = Config.Configs.Param.mousesensitys;
            if (mouse == null)
            {
                // Seven default levels written as "value,RRGGBB" pairs separated by '|'; e.g.
                // "1200,19ABFF" becomes level 2 with value "1200" and color "#19ABFF".
                var lvs = "800,FF0000|1200,19ABFF|1600,FFFF00|3200,FF9BB4|8000,92D050|12000,7030A0|24000,FFFFFF";
                string[] arr = lvs.Split('|');
                ObservableCollection<Dictionary<string, object>> dats = new ObservableCollection<Dictionary<string, object>>();
                for (var i = 0; i < arr.Length; i++)
                {
                    string[] brr = arr[i].Split(',');
                    MouseSensity sen = new MouseSensity();
                    sen.lv = (i + 1).ToString();
                    sen.title = Universal.LanguageString("performance_level") + " " + sen.lv; 
                    sen.value = brr[0];
                    sen.color = "#" + brr[1];

                    // Snapshots every public property into name/value pairs, the same shape
                    // Set_MouseSensity writes, so defaults and saved data are read back the same
                    // way.
                    var dict = sen.GetType().GetProperties()
                        .ToDictionary(q => q.Name, q => q.GetValue(sen));
                    dats.Add(dict);
                }
                Config.Configs.Param.mousesensitys = JsonConvert.SerializeObject(dats);
                // The defaults are placed into Param and persisted first, so the deserialization
                // below reads them exactly like stored data.
                Config.SaveParam("mousesensitys", "");
            }
            ObservableCollection<Dictionary<string, object>> sensitys = JsonConvert.DeserializeObject<ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousesensitys.ToString());
            for (var i = 0; i < sensitys.Count; i++)
            {
                // Only the final entry has its lv and title regenerated from its position, keeping
                // its stored value and color. With 7 entries, i = 6 gives lv "7" and the localized
                // performance-level text followed by " 7". Earlier entries are used as stored.
                if (i >= sensitys.Count - 1)
                {
                    var talv = GetObject<MouseSensity>(sensitys[i]);
                    add = new MouseSensity();
                    add.lv = (i + 1).ToString();
                    add.title = Universal.LanguageString("performance_level") + " " + add.lv;
                    add.value = talv.value;
                    add.color = talv.color;
                }
                else
                {
                    add = GetObject<MouseSensity>(sensitys[i]);
                }
                mouseSensities.Add(add);
            }
        }
        /// <summary>
        /// 设置鼠标灵敏度
        /// </summary>

        private static void Set_MouseSensity()
        {
            // Does nothing until Init_MouseSensity has created the list. Only updates
            // Param.mousesensitys; unlike Save_MouseMacro it does not call Config.SaveParam.
            if (mouseSensities != null)
            {
                ObservableCollection<Dictionary<string, object>> sensitys = new ObservableCollection<Dictionary<string, object>>();
                foreach (var sensity in mouseSensities)
                {
                    var dict = sensity.GetType().GetProperties()
                        .ToDictionary(q => q.Name, q => q.GetValue(sensity));
                    sensitys.Add(dict);
                }
                Config.Configs.Param.mousesensitys = JsonConvert.SerializeObject(sensitys);
            }
        }

        #endregion

        #region 反序列化对象转换
        public static T GetObject<T>(this Dictionary<string, object> dict)
        {
            return (T)GetObject(dict, typeof(T));
        }
        public static object GetObject(this Dictionary<string, object> dict, Type type)
        {
            // The target type needs a public parameterless constructor.
            var obj = Activator.CreateInstance(type);

            foreach (var item in dict)
            {
                // Keys are matched to public property names. Keys with no such property are
                // skipped, and properties missing from the dictionary keep their default values.
                var info = type.GetProperty(item.Key);
                if (info == null)
                    continue;
                object value;
                Type value_type = item.Value.GetType();
                // JSON arrays become a string[] of each token's text, so array properties must be
                // string[].
                if (value_type == typeof(JArray))
                {
                    var jarray = (JArray)item.Value;
                    var values = new List<string>();
                    foreach (JToken tok in jarray)
                    {
                        values.Add(tok.ToString());
                    }
                    value = values.ToArray();
                }
                else
                {
                    // Other values are assigned as they are, with no conversion, so their runtime
                    // type must already fit the property or SetValue throws.
                    value = item.Value;
                }

                if (value is Dictionary<string, object>)
                {
                    // Nested dictionaries are converted recursively into the property's own type.
                    value = GetObject((Dictionary<string, object>)value, info.PropertyType);
                }
                info.SetValue(obj, value, null);
            }
            return obj;
        }
        #endregion

        #region 鼠标宏设置
        /// <summary>
        /// 鼠标宏命令
        /// </summary>
        public static ObservableCollection<Macro> mouseMacro;
        /// <summary>
        /// 初始化鼠标宏命令
        /// </summary>
        private static void Init_MouseMacro()
        {
            mouseMacro = new ObservableCollection<Macro>();
            string json = Config.Configs.Param.mousemacro;

            // Without stored JSON the list stays empty; unlike sensitivity, no defaults are
            // created.
            if (json != null)
            {
                ObservableCollection<Dictionary<string, object>> menus = JsonConvert.DeserializeObject<ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousemacro.ToString());
                for (var i = 0; i < menus.Count; i++)
                {
                    var dict = GetObject<Macro>(menus[i]);
                    mouseMacro.Add(dict);
                }
            }
        }
        /// <summary>
        /// 保存鼠标宏命令
        /// </summary>
        private static void Save_MouseMacro()
        {
            if (mouseMacro != null)
            {
                ObservableCollection<Dictionary<string, object>> macros = new ObservableCollection<Dictionary<string, object>>();
                foreach (var mac in mouseMacro)
                {
                    // Uses the same property snapshot as sensitivity, which Init_MouseMacro reads
                    // back through GetObject.
                    var dict = mac.GetType().GetProperties()
                        .ToDictionary(q => q.Name, q => q.GetValue(mac));
                    macros.Add(dict);
                }
                Config.Configs.Param.mousemacro = JsonConvert.SerializeObject(macros);
                Config.SaveParam("mousemacro", "");
            }
        }
        #endregion
    }
}
