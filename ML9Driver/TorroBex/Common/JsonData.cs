/*
 * Holds shared static collections and runs six Init_ steps, only after Config.ReadModuleName and
 * then Config.ReadConfig both return true.
 */
namespace TorroBex.Common
{
    public static partial class JsonData
    {
        public static System.Collections.ObjectModel.ObservableCollection<ML9Driver.MenuInfo> menuInfos;
        public static System.Collections.ObjectModel.ObservableCollection<ML9Driver.RecordFiles> recordFiles;
        public static bool interchange;
        public static System.Collections.ObjectModel.ObservableCollection<ML9Driver.PredefinedKey> predefinedKeys;
        public static void Init()
        {
            // If either read returns false, Init returns without running any step and leaves these
            // fields unchanged.
            if (Config.ReadModuleName())
            {
                if (Config.ReadConfig())
                {
                    // The steps run in this fixed order.
                    Init_Menu();
                    Init_RecordFile();
                    Init_PredefinedKey();
                    Init_MouseSensity();
                    Init_MouseMacro();
                    Init_MousePresetText();
                }
            }
        }
    }
}
