/*
 * Runs the setup of the shared static data: the six initializers run in the listed order, and only
 * when both reads return true.
 */
using ML9Driver;
using System.Collections.ObjectModel;

namespace ML9MiniNearLink.Common
{
    /// <summary>
    /// 全局数据，保存菜单、录制文件、预定义按键、灵敏度、宏和预设文本
    /// </summary>
    public static partial class JsonData
    {
        /// <summary>
        /// 读取模块名和配置成功后，初始化各项数据
        /// </summary>
        public static void Init()
        {
            if (Config.ReadModuleName())
            {
                // Nested under the module-name check, so the config is never read if that read
                // fails.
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
