/*
 * Copies one named group of settings from Configs.Param into user, then passes the file and tag to
 * SaveJson.
 */
namespace ML903SNearLink.Common
{
    public partial class Config
    {
        public static void SaveParam(string tag, string file = "")
        {
            // An unrecognised tag matches no case, so nothing is copied, but SaveJson still runs
            // with the current user values.
            switch (tag)
            {
                // Fields are copied one by one, so a new button field on Param is not saved until
                // a line is added here.
                case "pagebutton":
                    user.left = Configs.Param.left;
                    user.right = Configs.Param.right;
                    user.wheel_click = Configs.Param.wheel_click;
                    user.wheel_down = Configs.Param.wheel_down;
                    user.wheel_up = Configs.Param.wheel_up;
                    user.key_4 = Configs.Param.key_4;
                    user.key_5 = Configs.Param.key_5;
                    user.dpi_key = Configs.Param.dpi_key;
                    user.interchange = Configs.Param.interchange;
                    break;
                case "mousemacro":
                    user.mousemacro = Configs.Param.mousemacro;
                    break;
                // This tag also carries the rate, DPI, LOD, battery LED, wake-up, debounce and
                // level settings, not just sensitivities.
                case "mousesensitys":
                    user.mousesensitys = Configs.Param.mousesensitys;
                    user.rateIndex = Configs.Param.rateIndex;
                    user.dpiIndex = Configs.Param.dpiIndex;
                    user.lodIndex = Configs.Param.lodIndex;
                    user.batteryLed = Configs.Param.batteryLed;
                    user.wakeUp = Configs.Param.wakeUp;
                    user.debounceIndex = Configs.Param.debounceIndex;
                    user.levelIndex = Configs.Param.levelIndex;
                    break;
                case "presettext":
                    user.mousepresettext = Configs.Param.mousepresettext;
                    break;
            }
            // The arguments go in the order file, then tag, which is the reverse of this method's
            // parameters.
            SaveJson(file, tag);
        }
    }
}
