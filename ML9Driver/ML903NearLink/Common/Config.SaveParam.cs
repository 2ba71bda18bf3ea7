/*
 * Copies one group of settings, picked by a tag, from Configs.Param into user, then passes the
 * file and tag to SaveJson.
 */
using Newtonsoft.Json;

namespace ML903NearLink.Common
{
    public partial class Config
    {
        public static void SaveParam(string tag, string file = "")
        {
            // Tags match exactly and case-sensitively; an unmatched tag copies nothing, but
            // SaveJson below still runs with it.
            switch (tag)
            {
                // The interchange flag travels with the button assignments under this tag.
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

                // Besides mousesensitys, seven index and flag fields are copied under this one
                // tag.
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

            // Runs after the copy for every tag, so SaveJson sees the updated user values; file
            // stays empty unless the caller gives one.
            SaveJson(file, tag);
        }
    }
}
