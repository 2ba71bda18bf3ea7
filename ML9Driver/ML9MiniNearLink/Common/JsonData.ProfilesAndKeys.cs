/*
 * Builds static collections and a flag from the loaded Config: one numbered profile entry per
 * stored record, the predefined keys with localized names, and the left/right button swap setting.
 * Config must already be populated before the Init methods and KeySetInfo run.
 */
using ML9Driver;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ML9MiniNearLink.Common
{
    public static partial class JsonData
    {
        /// <summary>记录</summary>
        public static ObservableCollection<RecordFiles> recordFiles;
        /// <summary>//左右键互换</summary>
        public static bool interchange;
        public static ObservableCollection<PredefinedKey> predefinedKeys;
        static ImageSource GetImageSource(Uri uri)
        {
            BitmapImage src = new BitmapImage();
            src.BeginInit();
            // OnLoad decodes the whole image during EndInit, and Freeze makes it read-only so it
            // can be shared across threads.
            src.CacheOption = BitmapCacheOption.OnLoad;
            src.UriSource = uri;
            src.EndInit();
            src.Freeze();
            return src;
        }
        static void Init_RecordFile()
        {
            recordFiles = new ObservableCollection<RecordFiles>();
            for (int i = 0; i < Config.records.Count; i++)
            {
                RecordFiles record = new RecordFiles();
                // Ids are 1-based, so the first record gets "1".
                record.id = (i + 1).ToString();
                record.title = Config.records[i];
                // This replaces the stored title: the third record shows the localized
                // "button_profile" text followed by "3".
                record.title = Universal.LanguageString("button_profile") + record.id;
                recordFiles.Add(record);
            }
        }
        public static int MyProperty { get; set; }
        static void KeySetInfo()
        {
            interchange = Config.Configs.Param.interchange.ToObject<bool>();
        }
        /// <summary> 预定义按键 </summary>
        static void Init_PredefinedKey()
        {
            predefinedKeys = new ObservableCollection<PredefinedKey>();
            foreach (var item in Config.Configs.Param.predefined_key)
            {
                PredefinedKey info = new PredefinedKey();
                info.id = item.id.ToString();
                // The config holds a language key, which is resolved to display text here.
                info.name = Universal.LanguageString(item.name.ToString());
                info.code = item.code.ToString();
                predefinedKeys.Add(info);
            }
        }
    }
}
