/*
 * Loads the current module's mouse profile into Configs.Param, with record.json as the base and
 * user.json values laid over it. Missing numeric indices in user data become 0, while missing
 * button bindings keep the record value. The work runs as a task, but the caller blocks until
 * Configs.Param and user are set.
 */
using System.IO;
using System.Threading.Tasks;

namespace ML903SNearLink.Common
{
    public partial class Config
    {
        public static bool ReadConfig()
        {
            string module = Configs.Module.module.ToString();
            // The module text is appended directly, so a module printing as 3 gives
            // targetPath\Profile3.
            string path = targetPath + "\\Profile" + module;
            string userPath = path + "\\user.json";
            if (!File.Exists(userPath))
            {
                // Closing releases the handle before WriteAllText reopens the file; "{}" makes
                // every user field read as null.
                File.Create(userPath).Close();
                File.WriteAllText(userPath, "{}");
            }
            var task = Task.Run(() =>
            {
                var record = GetJson(path + "\\record.json");
                user = GetJson(userPath);
                // Param now refers to the record object, so the assignments below change it in
                // place.
                Configs.Param = record;
                // The macro, preset text and sensitivity values are copied even when null, which
                // replaces the record value.
                Configs.Param.mousemacro = user.mousemacro;
                Configs.Param.mousepresettext = user.mousepresettext;
                Configs.Param.rateIndex = user.rateIndex == null ? 0 : user.rateIndex;
                Configs.Param.dpiIndex = user.dpiIndex == null ? 0 : user.dpiIndex;
                Configs.Param.lodIndex = user.lodIndex == null ? 0 : user.lodIndex;
                Configs.Param.batteryLed = user.batteryLed == null ? 0 : user.batteryLed;
                Configs.Param.wakeUp = user.wakeUp == null ? 0 : user.wakeUp;
                Configs.Param.levelIndex = user.levelIndex == null ? 0 : user.levelIndex;
                Configs.Param.debounceIndex = user.debounceIndex == null ? 0 : user.debounceIndex;
                Configs.Param.mousesensitys = user.mousesensitys;
                Configs.Param.left = user.left == null ? Configs.Param.left : user.left;
                Configs.Param.right = user.right == null ? Configs.Param.right : user.right;
                Configs.Param.wheel_click = user.wheel_click == null ? Configs.Param.wheel_click : user.wheel_click;
                Configs.Param.wheel_down = user.wheel_down == null ? Configs.Param.wheel_down : user.wheel_down;
                Configs.Param.wheel_up = user.wheel_up == null ? Configs.Param.wheel_up : user.wheel_up;
                Configs.Param.key_4 = user.key_4 == null ? Configs.Param.key_4 : user.key_4;
                Configs.Param.key_5 = user.key_5 == null ? Configs.Param.key_5 : user.key_5;
                Configs.Param.dpi_key = user.dpi_key == null ? Configs.Param.dpi_key : user.dpi_key;
                Configs.Param.interchange = user.interchange == null ? Configs.Param.interchange : user.interchange;
                return true;
            });
            // Blocking on Result makes a GetJson failure surface here, wrapped in an
            // AggregateException.
            return task.Result;
        }
    }
}
