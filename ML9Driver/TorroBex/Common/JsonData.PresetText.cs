/*
 * Keeps the mouse preset text list in step with the configuration. Loading parses a JSON array of
 * name-value maps from a config parameter into PresetText items. Saving turns each item's public
 * properties back into such maps, serializes them, stores the string and asks Config to save.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.IO.Compression;

namespace TorroBex.Common
{
    public static partial class JsonData
    {
        #region 指令(默认文本指令)
        public static ObservableCollection<PresetText> mousePresetText;
        private static void Init_MousePresetText()
        {
            // The list is rebuilt on each call, so earlier items are dropped, and it stays empty
            // when nothing is stored.
            mousePresetText = new ObservableCollection<PresetText>();
            if ((string)Config.Configs.Param.mousepresettext != null)
            {

                ObservableCollection<Dictionary<string, object>> param = JsonConvert.DeserializeObject<ObservableCollection<Dictionary<string, object>>>(Config.Configs.Param.mousepresettext.ToString());
                for (int i = 0; i < param.Count; i++)
                {
                    PresetText item = GetObject<PresetText>(param[i]);
                   
                    mousePresetText.Add(item);
                }
            }
        }


        public static void Save_MousePresetText()
        {
            if (mousePresetText != null)
            {
                ObservableCollection<Dictionary<string, object>> param = new ObservableCollection<Dictionary<string, object>>();
                foreach (var presettext in mousePresetText)
                {

                    // Each public property of the item's runtime type becomes one key, so the
                    // saved JSON follows whatever properties the item exposes.
                    var dic = presettext.GetType().GetProperties()
                        .ToDictionary(q => q.Name, q => q.GetValue(presettext));


                    param.Add(dic);
                }



                // The list is stored as one JSON string in the same shape that loading reads back.
                Config.Configs.Param.mousepresettext = JsonConvert.SerializeObject(param);
                Config.SaveParam("presettext", "");


            }

        }
        #endregion



        #region 初始化
        
        //添加boot key 的宏速率
        private static List<int> ListRate = new List<int>() { 125, 250, 500, 1000, 2000, 4000, 8000 };
        private static object lockobj = new object();
        private static string[] keys = new string[] { "left", "right", "wheel_click", "key_4", "key_5", "dpi_key", };
        private static int[] listDebounce = new int[] { 2, 4, 8 };
        public static string sn = "";
        #endregion
    }
}
