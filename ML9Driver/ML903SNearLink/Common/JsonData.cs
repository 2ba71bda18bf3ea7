/*
 * Holds static observable collections that the UI binds to, and fills them once settings load:
 * Init reads the module name, then the configuration, and populates the collections only when both
 * reads succeed.
 */
using Newtonsoft.Json;

using ML9Driver;

using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Security.Policy;

namespace ML903SNearLink.Common
{
    public static partial class JsonData
    {
        // 记录菜单名称列表的可观察集合，界面绑定使用。
        public static ObservableCollection<MenuInfo> menuInfos;
        // 记录文件列表的可观察集合，界面绑定使用。
        public static ObservableCollection<RecordFiles> recordFiles;
        public static bool interchange;
        // 预定义键列表集合
        public static ObservableCollection<PredefinedKey> predefinedKeys;
        // 速度比率可观察集合
        public static ObservableCollection<MouseSensity> mouseSensities;
        // 宏可观察集合，用于将宏实例数据绑定到UI上
        public static ObservableCollection<Macro> mouseMacro;
        // 预置文本可观察集合
        public static ObservableCollection<PresetText> mousePresetText;
        /// <summary>
        /// 初始化所有的全局数据，必须先读取模块名称，然后读取各分类设置
        /// </summary>
        public static void Init()
        {
            // If the module name cannot be read, nothing further runs and every collection field
            // keeps its default null.
            if (Config.ReadModuleName())
            {
                // The configuration is read only after a successful module-name read; a failed
                // read here also leaves all collections unset.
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
