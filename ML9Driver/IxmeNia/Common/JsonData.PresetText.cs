/*
 * Keeps the mouse preset text list in step with stored configuration: Init_MousePresetText
 * rebuilds the shared mousePresetText collection from a JSON array of property-name dictionaries,
 * and Save_MousePresetText turns each item's public properties back into that shape, writes the
 * JSON to the same config field and asks Config to persist it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace IxmeNia.Common
{
    /// <summary>
    /// 通用JSON数据类
    /// </summary>
    public static partial class JsonData
    {     
        private static void Init_MousePresetText()
        {
            // The collection is replaced before the null check, so after this call the list exists
            // even when no JSON is stored, just empty.
            mousePresetText = new System.Collections.ObjectModel.ObservableCollection<PresetText>();
            string jsonResult = Config.Configs.Param.mousepresettext;
            if (jsonResult != null)
            {
                System.Collections.ObjectModel.ObservableCollection<Dictionary<string, object>> observableCollections = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.ObjectModel.ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousepresettext.ToString());
                for (int i = 0; i < observableCollections.Count; i++)
                {
                    // Each dictionary maps property names to values and becomes a PresetText
                    // through GetObject.
                    PresetText presettext = GetObject<PresetText>(observableCollections[i]);
                    mousePresetText.Add(presettext);
                }
            }
        }
        public static void Save_MousePresetText()
        {
            // Nothing is written if the list was never initialised.
            if (mousePresetText != null)
            {
                System.Collections.ObjectModel.ObservableCollection<Dictionary<string, Object>> lists = new System.Collections.ObjectModel.ObservableCollection<Dictionary<string, Object>>();
                foreach (PresetText presettext in mousePresetText)
                {
                    // Values are read by reflection, so a public property added to PresetText is
                    // saved under its own name with no change here.
                    var list = presettext.GetType().GetProperties().ToDictionary(q => q.Name, q => q.GetValue(presettext));
                    lists.Add(list);
                }
                // The new JSON replaces the stored string whole.
                Config.Configs.Param.mousepresettext = Newtonsoft.Json.JsonConvert.SerializeObject(lists);
                Config.SaveParam("presettext", "");
            }
        }
        /// <summary>
        /// 发送数据缓存记录
        /// </summary>
        public static string sn = "";
        /// <summary>
        /// 回报率集合
        /// </summary>
        private static List<int> ListRate = new List<int> { 125, 250, 500, 1000, 2000, 4000, 8000 };

        /// <summary>
        /// 锁定操作
        /// </summary>
        private static object lockobj = new object();

        /// <summary>
        /// 按键键
        /// </summary>
        private static string[] keys = { "left", "right", "wheel_click", "key_4", "key_5", "dpi_key" };

        //鼠标防抖配置
        private static int[] listDebounce = { 2, 4, 8 };
    }
}
