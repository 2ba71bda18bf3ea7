/*
 * Loads the current module's settings from its profile folder, using record.json as the base and
 * overlaying the user's saved values from user.json. The merged object becomes Configs.Param, and
 * the parsed user file is stored in the shared user field. The work runs on a pool task, but the
 * caller blocks until it finishes.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.IO;
using System.Windows;
using HandyControl;
using Application = System.Windows.Application;
using System.Windows.Controls;
using System.Runtime.Remoting.Messaging;
using System.Security.AccessControl;
#pragma warning disable CS8632
namespace IxmeNia.Common
{
    public partial class Config
    {
        public static bool ReadConfig()
        {
            string module = Configs.Module.module.ToString();
            // With module 3 this is targetPath\Profile3. The folder must already exist, because
            // File.Create does not create directories.
            string path = $@"{targetPath}\Profile{module}";
            string userPath = path + @"\user.json";
            //判断用户记录文件是否存在 不存在则创建一个空的json文件
            if (!File.Exists(userPath))
            {
                // Close frees the handle from File.Create before WriteAllText reopens the file.
                File.Create(userPath).Close();
                File.WriteAllText(userPath, "{}");
            }
            //创建一个任务来读取配置
            Task<bool> task = Task.Run(() =>
            {
                //初始化载入配置 
                var record = GetJson($@"{path}\record.json");
                user= GetJson(userPath);
                // Param is the record object itself, so the assignments below change that object
                // in place.
                Configs.Param = record;
                #region 鼠标配置
                Configs.Param.mousemacro = user.mousemacro;
                Configs.Param.mousepresettext = user.mousepresettext;
                // Missing numeric indices fall back to 0. mousemacro, mousepresettext and
                // mousesensitys are copied even when null.
                Configs.Param.rateIndex = user.rateIndex == null ? 0 : user.rateIndex;
                Configs.Param.dpiIndex = user.dpiIndex == null ? 0 : user.dpiIndex;
                Configs.Param.lodIndex = user.lodIndex == null ? 0 : user.lodIndex;
                Configs.Param.batteryLed = user.batteryLed == null ? 0 : user.batteryLed;
                Configs.Param.wakeUp = user.wakeUp == null ? 0 : user.wakeUp;
                Configs.Param.levelIndex = user.levelIndex == null ? 0 : user.levelIndex;
                Configs.Param.debounceIndex = user.debounceIndex == null ? 0 : user.debounceIndex;
                Configs.Param.mousesensitys = user.mousesensitys;
                // Button bindings keep the record.json value when user.json has none.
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
                return true;
            });
            // Result blocks the caller. An exception thrown inside the task arrives here wrapped
            // in an AggregateException.
            return task.Result;
        }
    }
}
