/*
 * Shared static collections for menus, record files, predefined keys, mouse sensitivity, macros
 * and preset text, filled by Init for the rest of the program to read. Init loads them only when
 * the module name and then the configuration read back true; otherwise every field is left
 * untouched.
 */
using ML9Driver;
using System.Collections.ObjectModel;

namespace ML903NearLink.Common
{
    public static partial class JsonData
    {
        public static ObservableCollection<MenuInfo> menuInfos;

        public static ObservableCollection<RecordFiles> recordFiles;

        public static bool interchange;

        public static ObservableCollection<PredefinedKey> predefinedKeys;

        public static ObservableCollection<MouseSensity> mouseSensities;

        public static ObservableCollection<Macro> mouseMacro;

        public static ObservableCollection<PresetText> mousePresetText;
        
        public static void Init()
        {
            if (Config.ReadModuleName())
            {
                // ReadConfig is only attempted after ReadModuleName succeeds.
                if (Config.ReadConfig()) 
                {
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
