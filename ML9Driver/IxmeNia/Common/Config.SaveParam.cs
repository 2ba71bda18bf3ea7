/*
 * Copies one group of settings, chosen by a tag string, from the working parameters in
 * Config.Configs.Param into Config.user, then passes the file name and tag to SaveJson.
 * Config.Configs.Param must hold the new values before the call, because only the fields of the
 * named group are copied and all other user fields keep their old values.
 */
namespace IxmeNia.Common
{
    public partial class Config
    {

        /// <summary>
        /// Tag matching is exact and case-sensitive, so "PageButton" falls to the default branch;
        /// file defaults to an empty string and is passed on unchanged.
        /// </summary>
        public static void SaveParam(string tag, string file = "")
        {
            switch (tag)
            {
                // Button mapping group: both buttons, the three wheel actions, keys 4 and 5,
                // dpi_key and interchange are copied together.
                case "pagebutton":
                    Config.user.left = Config.Configs.Param.left;
                    Config.user.right = Config.Configs.Param.right;
                    Config.user.wheel_click = Config.Configs.Param.wheel_click;
                    Config.user.wheel_down = Config.Configs.Param.wheel_down;
                    Config.user.wheel_up = Config.Configs.Param.wheel_up;
                    Config.user.key_4 = Config.Configs.Param.key_4;
                    Config.user.key_5 = Config.Configs.Param.key_5;
                    Config.user.dpi_key = Config.Configs.Param.dpi_key;
                    Config.user.interchange = Config.Configs.Param.interchange;
                    break;
                case "mousemacro":
                    Config.user.mousemacro = Config.Configs.Param.mousemacro;
                    break;
                // Sensitivity group also carries the rate, DPI, lod, debounce and level indexes
                // plus the batteryLed and wakeUp fields.
                case "mousesensitys":
                    Config.user.mousesensitys = Config.Configs.Param.mousesensitys;
                    Config.user.rateIndex = Config.Configs.Param.rateIndex;
                    Config.user.dpiIndex = Config.Configs.Param.dpiIndex;
                    Config.user.lodIndex = Config.Configs.Param.lodIndex;
                    Config.user.batteryLed = Config.Configs.Param.batteryLed;
                    Config.user.wakeUp = Config.Configs.Param.wakeUp;
                    Config.user.debounceIndex = Config.Configs.Param.debounceIndex;
                    Config.user.levelIndex = Config.Configs.Param.levelIndex;
                    break;
                case "presettext":
                    Config.user.mousepresettext = Config.Configs.Param.mousepresettext;
                    break;
                // An unrecognized tag copies nothing but still reaches SaveJson below.
                default:
                    break;
            }
            // Runs for every tag after any copy, so the save sees the fields just updated.
            SaveJson(file, tag);
        }

    }
}
