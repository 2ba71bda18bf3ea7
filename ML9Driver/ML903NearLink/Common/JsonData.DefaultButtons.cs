/*
 * Restores the mouse button mappings held in the shared Config.Configs.Param object to their
 * defaults. Default_MouseButton posts an UNCHECK notification and clears interchange. It then
 * copies each button's default title and code back and empties its macro, message and preset
 * fields. Last, it posts REFRESHKEY, after every field has been reset.
 */
using System.Windows.Controls;

namespace ML903NearLink.Common
{
    public static partial class JsonData
    {
        /// <summary>
        /// Works in place on the single shared Param object, so every reader of
        /// Config.Configs.Param sees the reset at once; calling it again gives the same result.
        /// </summary>
        public static void Default_MouseButton()
        {
            // Posted before any field is reset; the true payload is boxed to object to match
            // Post's parameter.
            ML9Driver.CZNotification.Post("UNCHECK", (object)true);
            Config.Configs.Param.interchange = false;

            // Title and code are restored from each button's stored defaults, while macro, message
            // and preset fields are set to empty strings rather than null.
            Config.Configs.Param.left.title = Config.Configs.Param.left.default_title;
            Config.Configs.Param.left.code = Config.Configs.Param.left.default_code;
            Config.Configs.Param.left.macro_id = "";
            Config.Configs.Param.left.macro_loop_count = "";
            Config.Configs.Param.left.message = "";
            Config.Configs.Param.left.preset_id = "";
            Config.Configs.Param.left.preset_txt = "";
            // Left ends up disabled and right enabled; only these two buttons have enable set in
            // this method.
            Config.Configs.Param.left.enable = false;

            Config.Configs.Param.right.title = Config.Configs.Param.right.default_title;
            Config.Configs.Param.right.code = Config.Configs.Param.right.default_code;
            Config.Configs.Param.right.macro_id = "";
            Config.Configs.Param.right.macro_loop_count = "";
            Config.Configs.Param.right.message = "";
            Config.Configs.Param.right.preset_id = "";
            Config.Configs.Param.right.preset_txt = "";
            Config.Configs.Param.right.enable = true;

            // From here on enable is not touched, so wheel_click, key_5, key_4 and dpi_key keep
            // whatever enable value they already had.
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
            // Posted only after every button has been reset, so anything that handles it reads the
            // default mapping.
            ML9Driver.CZNotification.Post("REFRESHKEY", (object)true);
        }
    }
}
