/*
 * Copies one group of settings, chosen by tag, from Configs.Param into the user object, then hands
 * the file and tag to SaveJson. A tag matching no case copies nothing but still reaches SaveJson.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Windows;
using static TorroBex.Common.Config;

namespace TorroBex.Common
{
    public partial class Config
    {
        public static void SaveParam(string tag, string file = "")
        {
            switch (tag)
            {
                // Button mapping group: both main buttons, wheel click and scroll, keys 4 and 5,
                // the DPI key and the interchange flag are copied together.
                case "pagebutton":
                    {
                        user.left = Configs.Param.left;
                        user.right = Configs.Param.right;
                        user.wheel_click = Configs.Param.wheel_click;
                        user.wheel_down = Configs.Param.wheel_down;
                        user.wheel_up = Configs.Param.wheel_up;
                        user.key_4 = Configs.Param.key_4;
                        user.key_5 = Configs.Param.key_5;
                        user.dpi_key = Configs.Param.dpi_key;
                        user.interchange = Configs.Param.interchange;
                    }
                    break;
                case "mousemacro":
                    {
                        user.mousemacro = Configs.Param.mousemacro;
                    }
                    break;
                // The sensitivity list travels with rateIndex, dpiIndex, lodIndex, debounceIndex,
                // levelIndex and the battery LED and wake-up values, so all of these are copied
                // whenever this tag is saved.
                case "mousesensitys":
                    {
                        user.mousesensitys = Configs.Param.mousesensitys;
                        user.rateIndex = Configs.Param.rateIndex;
                        user.dpiIndex = Configs.Param.dpiIndex;
                        user.lodIndex = Configs.Param.lodIndex;
                        user.batteryLed = Configs.Param.batteryLed;
                        user.wakeUp = Configs.Param.wakeUp;
                        user.debounceIndex = Configs.Param.debounceIndex;
                        user.levelIndex = Configs.Param.levelIndex;
                    }
                    break;
                case "presettext":
                    {
                        user.mousepresettext = Configs.Param.mousepresettext;
                    }
                    break;
            }
            // Called after the switch for every tag, so it runs even when no field was copied.
            SaveJson(file, tag);
        }
    }
}
