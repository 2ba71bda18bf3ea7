/*
 * Loads the current module's settings: it makes sure a per-module user.json exists, then on a
 * worker thread reads record.json as the base for the shared Configs.Param and overlays values
 * from user.json, which is also kept in the shared user field. The caller blocks until the load
 * finishes.
 */
using HandyControl.Controls;
using Newtonsoft.Json;
using System.IO;
using System.Threading.Tasks;

namespace TorroBex.Common
{
    public partial class Config
    {
        /// <summary>
        /// 读取配置文件
        /// </summary>
        /// <returns></returns>
        public static bool ReadConfig()
        {
            string key = Configs.Module.module.ToString();
            // No separator is added between "Profile" and the key, so a module text of "A" gives
            // targetPath\ProfileA. This folder must already exist for the file calls below.
            string path = targetPath + "\\Profile" + key;

            string userPath = path + "\\user.json";

            if (!File.Exists(userPath))
            {
                File.Create(userPath).Close();
                // Writing "{}" means GetJson later sees an empty object, so every user field reads
                // as null and falls to the defaults below.
                File.WriteAllText(userPath, "{}");
            }

            Task<bool> task = Task.Run(() =>
            {
                string recordPath = path + "\\record.json";

                dynamic dynamic = GetJson(recordPath);
                user = GetJson(userPath);
                Configs.Param = dynamic;
                // These fields, and mousesensitys, are copied even when absent, so they can become
                // null.
                Configs.Param.mousemacro = user.mousemacro;

                Configs.Param.mousepresettext = user.mousepresettext;
                // Index-style settings missing from user.json become 0.
                Configs.Param.rateIndex = (user.rateIndex == null) ? 0 : user.rateIndex;
                Configs.Param.dpiIndex = (user.dpiIndex == null) ? 0 : user.dpiIndex;
                Configs.Param.lodIndex = (user.lodIndex == null) ? 0 : user.lodIndex;
                Configs.Param.batteryLed = (user.batteryLed == null) ? 0 : user.batteryLed;
                Configs.Param.wakeUp = (user.wakeUp == null) ? 0 : user.wakeUp;
                Configs.Param.levelIndex = (user.levelIndex == null) ? 0 : user.levelIndex;
                Configs.Param.debounceIndex = (user.debounceIndex == null) ? 0 : user.debounceIndex;

                Configs.Param.mousesensitys = user.mousesensitys;

                // Button mappings missing from user.json keep the value loaded from record.json.
                Configs.Param.left = (user.left == null) ? Configs.Param.left : user.left;
                Configs.Param.right = (user.right == null) ? Configs.Param.right : user.right;
                Configs.Param.wheel_click = (user.wheel_click == null) ? Configs.Param.wheel_click : user.wheel_click;
                Configs.Param.wheel_down = (user.wheel_down == null) ? Configs.Param.wheel_down : user.wheel_down;
                Configs.Param.wheel_up = (user.wheel_up == null) ? Configs.Param.wheel_up : user.wheel_up;
                Configs.Param.key_4 = (user.key_4 == null) ? Configs.Param.key_4 : user.key_4;
                Configs.Param.key_5 = (user.key_5 == null) ? Configs.Param.key_5 : user.key_5;
                Configs.Param.dpi_key = (user.dpi_key == null) ? Configs.Param.dpi_key : user.dpi_key;

                Configs.Param.interchange = (user.interchange == null) ? Configs.Param.interchange : user.interchange;
                return true;
            });

            // Blocks until the worker finishes; any exception it throws is rethrown here wrapped
            // in an AggregateException.
            return task.Result;
        }
    }
}
