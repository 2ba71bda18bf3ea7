/*
 * Copies one named group of settings from Config.Configs.Param into Config.user, then passes the
 * file and tag to Config.SaveJson. The tag picks which fields are copied, and all other fields of
 * Config.user keep their earlier values.
 */
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace ML9MiniNearLink.Common
{
	public partial class Config
    {
        /// <summary>
        /// Tags are matched by exact, case-sensitive comparison; a tag that matches none of the
        /// branches copies nothing but still reaches SaveJson.
        /// </summary>
        public static void SaveParam(string tag, string file = "")
        {
            // Button assignments, including dpi_key and the interchange setting, are copied
            // together as one group.
            if (tag == "pagebutton")
            {
                Config.user.left = Config.Configs.Param.left;
                Config.user.right = Config.Configs.Param.right;
                Config.user.wheel_click = Config.Configs.Param.wheel_click;
                Config.user.wheel_down = Config.Configs.Param.wheel_down;
                Config.user.wheel_up = Config.Configs.Param.wheel_up;
                Config.user.key_4 = Config.Configs.Param.key_4;
                Config.user.key_5 = Config.Configs.Param.key_5;
                Config.user.dpi_key = Config.Configs.Param.dpi_key;
                Config.user.interchange = Config.Configs.Param.interchange;
            }
            else
            {
                if (tag == "mousemacro")
                {
                    Config.user.mousemacro = Config.Configs.Param.mousemacro;
                }
                else
                {
                    if (tag == "mousesensitys")
                    {
                        // Besides the sensitivity list, this group carries the rate, DPI, lod,
                        // debounce and level indices and the battery LED value.
                        Config.user.mousesensitys = Config.Configs.Param.mousesensitys;
                        Config.user.rateIndex = Config.Configs.Param.rateIndex;
                        Config.user.dpiIndex = Config.Configs.Param.dpiIndex;
                        Config.user.lodIndex = Config.Configs.Param.lodIndex;
                        Config.user.batteryLed = Config.Configs.Param.batteryLed;
                        Config.user.debounceIndex = Config.Configs.Param.debounceIndex;
                        Config.user.levelIndex = Config.Configs.Param.levelIndex;
                    }
                    else
                    {
                        if (tag == "presettext")
                        {
                            Config.user.mousepresettext = Config.Configs.Param.mousepresettext;
                        }
                    }
                }
            }
            // Runs after the copy for every tag, so SaveJson sees the updated user values; file is
            // an empty string when the caller gives no path.
            Config.SaveJson(file, tag);
        }
    }
}
