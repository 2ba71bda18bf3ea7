/*
 * Restores the shared mouse button settings under Config.Configs.Param to their defaults. Six
 * buttons each get their title and code copied back from their own default_title and default_code,
 * and their macro, loop count, message and preset fields emptied. The interchange flag and the
 * enable flags of the left and right buttons are also reset, while the enable flags of the other
 * four buttons are left as they are. Two notifications frame the work: one posted before any field
 * changes and one after all of them.
 */
using ML903SNearLink;
using ML9Driver;
using System.Windows;

namespace ML903SNearLink.Common
{
    public static partial class JsonData
    {
        /// <summary>
        /// Works directly on the static configuration object and returns nothing, so callers see
        /// the result only through Config.Configs.Param and the notifications.
        /// </summary>
        public static void Default_MouseButton() 
        {
            // Posted first, ahead of every assignment below; its counterpart REFRESHKEY is posted
            // only at the very end.
            CZNotification.Post("UNCHECK", true);
            Config.Configs.Param.interchange = false;

            Config.Configs.Param.left.title = Config.Configs.Param.left.default_title;
            Config.Configs.Param.left.code = Config.Configs.Param.left.default_code;
            // Empty strings rather than null are written to the macro, loop count, message and
            // preset fields of every button.
            Config.Configs.Param.left.macro_id = "";
            Config.Configs.Param.left.macro_loop_count = "";
            Config.Configs.Param.left.message = "";
            Config.Configs.Param.left.preset_id = "";
            Config.Configs.Param.left.preset_txt = "";
            // Left ends disabled and right ends enabled; these two are the only buttons whose
            // enable flag this method sets.
            Config.Configs.Param.left.enable = false;

            Config.Configs.Param.right.title = Config.Configs.Param.right.default_title;
            Config.Configs.Param.right.code = Config.Configs.Param.right.default_code;
            Config.Configs.Param.right.macro_id = "";
            Config.Configs.Param.right.macro_loop_count = "";
            Config.Configs.Param.right.message = "";
            Config.Configs.Param.right.preset_id = "";
            Config.Configs.Param.right.preset_txt = "";
            Config.Configs.Param.right.enable = true;

            // From here on, each button keeps its current enable value, and only its text and code
            // fields are reset.
            Config.Configs.Param.wheel_click.title = Config.Configs.Param.wheel_click.default_title;
            Config.Configs.Param.wheel_click.code = Config.Configs.Param.wheel_click.default_code;
            Config.Configs.Param.wheel_click.macro_id = "";
            Config.Configs.Param.wheel_click.macro_loop_count = "";
            Config.Configs.Param.wheel_click.message = "";
            Config.Configs.Param.wheel_click.preset_id = "";
            Config.Configs.Param.wheel_click.preset_txt = "";

            Config.Configs.Param.key_5.title = Config.Configs.Param.key_5.default_title;
            Config.Configs.Param.key_5.code = Config.Configs.Param.key_5.default_code;
            Config.Configs.Param.key_5.macro_id = "";
            Config.Configs.Param.key_5.macro_loop_count = "";
            Config.Configs.Param.key_5.message = "";
            Config.Configs.Param.key_5.preset_id = "";
            Config.Configs.Param.key_5.preset_txt = "";

            Config.Configs.Param.key_4.title = Config.Configs.Param.key_4.default_title;
            Config.Configs.Param.key_4.code = Config.Configs.Param.key_4.default_code;
            Config.Configs.Param.key_4.macro_id = "";
            Config.Configs.Param.key_4.macro_loop_count = "";
            Config.Configs.Param.key_4.message = "";
            Config.Configs.Param.key_4.preset_id = "";
            Config.Configs.Param.key_4.preset_txt = "";

            Config.Configs.Param.dpi_key.title = Config.Configs.Param.dpi_key.default_title;
            Config.Configs.Param.dpi_key.code = Config.Configs.Param.dpi_key.default_code;
            Config.Configs.Param.dpi_key.macro_id = "";
            Config.Configs.Param.dpi_key.macro_loop_count = "";
            Config.Configs.Param.dpi_key.message = "";
            Config.Configs.Param.dpi_key.preset_id = "";
            Config.Configs.Param.dpi_key.preset_txt = "";
            // Posted only after all six buttons are reset, so whatever handles it reads the
            // complete default state.
            CZNotification.Post("REFRESHKEY", true);
        }
    }
}
