/*
 * Loads the current module's profile by laying the user's saved settings from user.json over the
 * base settings in record.json, storing the merged result in the shared Configs.Param. If
 * user.json does not exist, it is first created containing an empty JSON object. Both files are
 * then read on a worker task, and the caller waits for that task to finish.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using HandyControl.Controls;
using Newtonsoft.Json;

namespace ML9MiniNearLink.Common
{
    public partial class Config
    {
        public static bool ReadConfig()
        {
            string Module = Configs.Module.module.ToString();
            // The module's ToString text is appended to the folder name, so each module reads its
            // own pair of files.
            var path = targetPath + "\\Profile" + Module;

            string userPath = path + "\\user.json";
            if (!File.Exists(userPath))
            {
                // Close releases the handle from Create before WriteAllText opens the file again.
                File.Create(userPath).Close();
                File.WriteAllText(userPath, "{}");
            }
            var task = Task.Run(() =>
            {
                var record = GetJson(path + "\\record.json");

                user = GetJson(userPath);

                // The record object replaces Configs.Param, so every line below overwrites its
                // fields with user values.
                Configs.Param = record;
                // Macros, preset text and sensitivities are copied even when null, unlike the
                // guarded fields below.
                Configs.Param.mousemacro = user.mousemacro;
                Configs.Param.mousepresettext = user.mousepresettext;
                // A missing index becomes 0; for example, a user.json without rateIndex gives
                // rateIndex 0.
                Configs.Param.rateIndex = user.rateIndex != null ? user.rateIndex : 0;
                Configs.Param.dpiIndex = user.dpiIndex != null ? user.dpiIndex : 0;
                Configs.Param.lodIndex = user.lodIndex != null ? user.lodIndex : 0;
                Configs.Param.batteryLed = user.batteryLed != null ? user.batteryLed : 0;
                Configs.Param.levelIndex = user.levelIndex != null ? user.levelIndex : 0;
                Configs.Param.debounceIndex = user.debounceIndex != null ? user.debounceIndex : 0;

                Configs.Param.mousesensitys = user.mousesensitys;

                // Button bindings keep the record's value when user.json leaves them null.
                Configs.Param.left = user.left != null ? user.left : Configs.Param.left;
                Configs.Param.right = user.right != null ? user.right : Configs.Param.right;
                Configs.Param.wheel_click = user.wheel_click != null ? user.wheel_click : Configs.Param.wheel_click;
                Configs.Param.wheel_down = user.wheel_down != null ? user.wheel_down : Configs.Param.wheel_down;
                Configs.Param.wheel_up = user.wheel_up != null ? user.wheel_up : Configs.Param.wheel_up;
                Configs.Param.key_4 = user.key_4 != null ? user.key_4 : Configs.Param.key_4;
                Configs.Param.key_5 = user.key_5 != null ? user.key_5 : Configs.Param.key_5;
                Configs.Param.dpi_key = user.dpi_key != null ? user.dpi_key : Configs.Param.dpi_key;
                Configs.Param.interchange = user.interchange != null ? user.interchange : Configs.Param.interchange;

                return true;
            });
            // Result blocks the calling thread; any exception from the task is rethrown wrapped in
            // an AggregateException.
            return task.Result;
        }
    }
}
