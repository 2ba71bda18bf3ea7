/*
 * Holds the parts of the static JsonData class that fill its shared navigation-menu, profile-list
 * and predefined-key collections from localized strings and Config data, and that push macro
 * strings to the device. Each Init_ method replaces its collection with a new one and then adds
 * items in source order. SetMacroToDevice sends a macro string in pieces, with a configured pause
 * between pieces. SaveMacro only hands off to Save_MouseMacro.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ML9Driver;
namespace ML903NearLink.Common
{
    /// <summary>
    /// 菜单数据
    /// </summary>
    public static partial class JsonData
    {
        //导航菜单显示数据
        public static int MyProperty { get; set; }
        private static async Task SetMacroToDevice(int index, string str)
        {
            // Uses the main device id, falling back to the dongle's id when the main id is 0.
            int dID = Config.CurrentDevice.mainDeviceInfo.deviceId;

            if (dID == 0)
            {
                dID = Config.CurrentDevice.dongleDeviceInfo.deviceId;
            }

            byte[] revBuf = new byte[64];

            int max_len = 110;
            string full_str = "";
            string sendStr = "";

            // Input longer than 500 characters is cut to its first 500 before sending.
            if (str.Length > 500)
            {
                full_str = str.Substring(0, 500);
            }
            else
            {
                full_str = str;
            }

            // total counts character pairs, matching the Length / 2 used in the log lines. For
            // example, 500 characters give a total of 250.
            int total = full_str.Length / 2;
            int offset = 0;
            // Each pass sends up to 110 characters, and offset advances by 55 pairs per pass. For
            // 500 characters, the passes send 110, 110, 110, 110 and then 60 at offsets 0, 55,
            // 110, 165 and 220, which covers all 250 pairs.
            for (int i = 0; ; i++)
            {
                offset = i * (max_len / 2);

                if (full_str.Length > max_len)
                {
                    sendStr = full_str.Substring(0, max_len);
                    full_str = full_str.Remove(0, max_len);
                    int len = HidMouseList.set_macro(dID, index, offset, total, sendStr);
                    LogHelper.logInfo($"setmacro_mus({sendStr}:{sendStr.Length / 2}):{len}");
                }
                else
                {
                    // The final piece, or the whole string if it is 110 characters or fewer, ends
                    // the loop. An empty string is still sent once, with a total of 0.
                    int len = HidMouseList.set_macro(dID, index, offset, total, full_str);
                    LogHelper.logInfo($"setmacro_mus({full_str}:{full_str.Length / 2}):{len}");
                    break;
                }
                // The delay runs only between pieces, never after the last one.
                await Task.Delay(Config.intervalSetDevice);
            }
        }
        public static void SaveMacro()
        {
            Save_MouseMacro();
        }
        /// <summary>
        ///初始化菜单项
        /// </summary>
        private static void Init_Menu()
        {
            //初始化菜单集合
            menuInfos = new ObservableCollection<MenuInfo>();

            //菜单名称
            string[] strs = new string[] { Universal.LanguageString("button"), Universal.LanguageString("performance"), Universal.LanguageString("macro_definition"), Universal.LanguageString("preset_text"), Universal.LanguageString("set_text"), Universal.LanguageString("about") };
            //菜单图标
            string[] icon = new string[] { "button", "performance", "macro", "preset", "settext", "about" };
            for (int i = 0; i < strs.Length; i++)
            {
                //循环添加菜单项
                MenuInfo menuInfo = new MenuInfo();
                // Ids are 1-based strings. Each item gets a normal icon and an "_s" variant, both
                // loaded from the Image folder under the current directory.
                menuInfo.id = (i + 1).ToString();
                menuInfo.title = strs[i];
                menuInfo.icon = GetImageSource(new Uri(Environment.CurrentDirectory + "/Image/" + icon[i] + ".png", UriKind.Absolute));
                menuInfo.icon2 = GetImageSource(new Uri(Environment.CurrentDirectory + "/Image/" + icon[i] + "_s.png", UriKind.Absolute));
                menuInfos.Add(menuInfo);
            }
        }
        //获取图片
        private static ImageSource GetImageSource(Uri uri)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad reads the whole file during EndInit. Freeze then makes the bitmap immutable
            // so it can be shared across threads.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = uri;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }

        //配置文件
        private static void Init_RecordFile()
        {
            //初始化配置文件集合
            recordFiles = new ObservableCollection<RecordFiles>();
            for (int i = 0; i < Config.records.Count; i++)
            {
                // This local variable shadows the static field, so the Add call below names
                // JsonData.recordFiles explicitly.
                RecordFiles recordFiles = new RecordFiles();
                recordFiles.id = (i + 1).ToString();
                // The title is the localized "button_profile" text followed by the 1-based id, for
                // example the prefix plus "1" for the first record.
                recordFiles.title = Universal.LanguageString("button_profile") + recordFiles.id;
                JsonData.recordFiles.Add(recordFiles);
            }
        }

        private static void KeySetInfo()
        {
            interchange = Config.Configs.Param.interchange.ToObject<bool>();
        }
        /// <summary>
        /// 预定义按键
        /// </summary>
        private static void Init_PredefinedKey()
        {
            predefinedKeys = new ObservableCollection<PredefinedKey>();
            foreach (var currentValue in Config.Configs.Param.predefined_key)
            {
                PredefinedKey predefinedKey = new PredefinedKey();
                predefinedKey.id = currentValue.id.ToString();

                // The configured name is used as a localization key, not shown as it is.
                predefinedKey.name = Universal.LanguageString(currentValue.name.ToString());
                predefinedKey.code = currentValue.code.ToString();

                predefinedKeys.Add(predefinedKey);
            }
        }
    }
}
