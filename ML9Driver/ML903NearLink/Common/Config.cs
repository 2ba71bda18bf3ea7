/*
 * Loads the mouse profile for the current module into Configs.Param, with record.json giving the
 * base settings and user.json overriding some of them. The profile folder is targetPath plus
 * "\Profile" and the module name, and user.json is created holding "{}" when absent. Loading runs
 * on a task, but the method waits for its result, so Configs.Param is filled when it returns.
 */
using System.IO;
using System.Threading.Tasks;

namespace ML903NearLink.Common
{
    public partial class Config
    {
        #region 读取配置文件
        /// <summary>
        /// 读取配置文件
        /// </summary>
        /// <returns></returns>
        public static bool ReadConfig()
        {
            string module = Configs.Module.module.ToString();
            string path = targetPath + "\\Profile" + module;
            string userPath = path + "\\user.json";
            // Close releases the handle from File.Create before WriteAllText opens the same file
            // again.
            if (!File.Exists(userPath)) { File.Create(userPath).Close(); File.WriteAllText(userPath, "{}"); }
            // 启用异步执行
            var task = Task<bool>.Run(() =>
            {
                dynamic record = GetJson(path + "\\record.json");
                user = GetJson(userPath);

                #region 配置文件同步到内存
                Configs.Param = record;
                // Macro settings are copied as they are, with no fallback to record.json.
                Configs.Param.mousemacro = user.mousemacro;
                Configs.Param.mousepresettext = user.mousepresettext;

                #region ---------------------------7294---------------------------
                // Missing index settings fall back to 0; with user.json holding "{}", rateIndex
                // becomes 0.
                Configs.Param.rateIndex = user.rateIndex == null ? 0 : user.rateIndex;
                Configs.Param.dpiIndex = user.dpiIndex == null ? 0 : user.dpiIndex;
                Configs.Param.lodIndex = user.lodIndex == null ? 0 : user.lodIndex;
                Configs.Param.batteryLed = user.batteryLed == null ? 0 : user.batteryLed;
                Configs.Param.wakeUp = user.wakeUp == null ? 0 : user.wakeUp;
                Configs.Param.levelIndex = user.levelIndex == null ? 0 : user.levelIndex;
                Configs.Param.debounceIndex = user.debounceIndex == null ? 0 : user.debounceIndex;

                Configs.Param.mousesensitys = user.mousesensitys;
                // A missing button binding keeps the value that record.json loaded.
                Configs.Param.left = user.left == null ? Configs.Param.left : user.left;
                Configs.Param.right = user.right == null ? Configs.Param.right : user.right;
                Configs.Param.wheel_click = user.wheel_click == null ? Configs.Param.wheel_click : user.wheel_click;
                Configs.Param.wheel_down = user.wheel_down == null ? Configs.Param.wheel_down : user.wheel_down;
                Configs.Param.wheel_up = user.wheel_up == null ? Configs.Param.wheel_up : user.wheel_up;
                Configs.Param.key_4 = user.key_4 == null ? Configs.Param.key_4 : user.key_4;
                Configs.Param.key_5 = user.key_5 == null ? Configs.Param.key_5 : user.key_5;

                Configs.Param.dpi_key = user.dpi_key == null ? Configs.Param.dpi_key : user.dpi_key;
                Configs.Param.interchange = user.interchange == null ? Configs.Param.interchange : user.interchange;
                #endregion

                #endregion
                return true;
            });
            // Result blocks the caller, and an exception thrown inside the task comes out here
            // wrapped in an AggregateException.
            return task.Result;
        }
        #endregion
    }
}
