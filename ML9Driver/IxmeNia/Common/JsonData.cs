/*
 * Holds shared static collections and a flag for menus, recordings, preset keys, mouse
 * sensitivity, macros and preset text, and gates their setup on configuration. Init reads the
 * module name first, then the config, and runs the six setup steps only when both reads report
 * success.
 */
using ML9Driver;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Forms;

namespace IxmeNia.Common
{
    public static partial class JsonData
    {
        /// <summary>
        /// 菜单信息
        /// </summary>
        public static ObservableCollection<MenuInfo> menuInfos;
        /// <summary>
        /// 录制文件
        /// </summary>
        public static ObservableCollection<RecordFiles> recordFiles;
        /// <summary>
        /// 字母数字统一
        /// </summary>
        public static bool interchange;
        /// <summary>
        /// 预制按键
        /// </summary>
        public static ObservableCollection<PredefinedKey> predefinedKeys;
        /// <summary>
        /// 鼠标灵敏度
        /// </summary>
        public static ObservableCollection<MouseSensity> mouseSensities;
        /// <summary>
        /// 鼠标宏
        /// </summary>
        public static ObservableCollection<Macro> mouseMacro;
        /// <summary>
        /// 预设文本
        /// </summary>
        public static ObservableCollection<PresetText> mousePresetText;

        /// <summary>
        /// If either config read returns false, Init returns without running any setup step.
        /// </summary>
        public static void Init()
        {
            if (Config.ReadModuleName())
            {
                // The config read is attempted only after the module name read succeeds.
                if (Config.ReadConfig())
                {
                    // The setup steps run in this fixed order.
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
