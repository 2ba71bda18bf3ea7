/*
 * Keeps the mouse preset texts in a shared observable collection and converts them to and from a
 * JSON string held in the configuration parameters. Loading parses that string into a list of
 * dictionaries and turns each one into a PresetText. Saving reverses this: it reflects each item's
 * public properties into a dictionary, serializes the list, stores it and calls the config save.
 * Save does nothing until loading has created the collection.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ML9MiniNearLink.Common
{
    public static partial class JsonData
    {
        #region 预设文字

        //临时空间--鼠标预设文字
        public static ObservableCollection<PresetText> mousePresetText;

        //临时空间--按下
        public static string sn = "";


        /// <summary>
        /// 初始化MouseText对象
        /// </summary>
        private static void Init_MousePresetText()
        {
            mousePresetText = new ObservableCollection<PresetText>();
            string json = Config.Configs.Param.mousepresettext;
            // A null stored string leaves the collection empty but not null, so a later save
            // writes an empty JSON array.
            if (json != null)
            {
                ObservableCollection<Dictionary<string, object>> JsonValue = JsonConvert.DeserializeObject<ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousepresettext.ToString());
                for (int i = 0; i < JsonValue.Count; i++)
                {
                    // Items are added in stored order, so list positions survive a load and save
                    // round trip.
                    PresetText presetText = GetObject<PresetText>(JsonValue[i]);
                    mousePresetText.Add(presetText);
                }
            }
        }


        public static void Save_MousePresetText()
        {
            if (mousePresetText != null)
            {
                ObservableCollection<Dictionary<string, object>> listJson = new ObservableCollection<Dictionary<string, object>>();
                foreach (var item in mousePresetText)
                {
                    PresetText m = item;
                    // Each public property becomes one key holding its current value, so adding a
                    // property to PresetText changes the saved JSON.
                    Dictionary<string, object> dic = m.GetType()
                        .GetProperties()
                        .ToDictionary(q => q.Name, q => q.GetValue(m));
                    listJson.Add(dic);
                }
                Config.Configs.Param.mousepresettext = JsonConvert.SerializeObject(listJson);
                Config.SaveParam("presettext", "");
            }
        }


        #endregion


        private static List<int> ListRate = new List<int> { 125, 250, 500, 1000, 2000,4000,8000};//固件返回的数值，光行HID回报速率

        private static object lockobj = new object();

        private static string[] keys = new string[] { "left", "right", "wheel_click", "key_4", "key_5", "dpi_key" };

        private static int[] listDebounce = new int[] { 2,4,8};
    }
}
