/*
 * Restores the six mouse button bindings held in Config.Configs.Param to their defaults and
 * announces the change through CZNotification. Default_MouseButton posts "UNCHECK" first and
 * clears the interchange flag. For each button it then copies default_title and default_code into
 * title and code and blanks the macro, loop count, message and preset strings. "REFRESHKEY" is
 * posted last, after every field has been written. The method only changes the shared in-memory
 * Config and does not save it.
 */
using Newtonsoft.Json;

using ML9Driver;

namespace TorroBex.Common
{
    /** 保存预设恢复默认键值
     */
    public static partial class JsonData
    {
        /// <summary>
        /// Works entirely on shared static state, so it takes no arguments, returns nothing, and
        /// calling it twice gives the same result.
        /// </summary>
        public static void Default_MouseButton()
        {
            ML9Driver.CZNotification.Post("UNCHECK", (object)true);

            // Cleared as part of the reset, so a restored config never keeps interchange set.
            Config.Configs.Param.interchange = false;

            #region 左键恢复默认
            Config.Configs.Param.left.title = Config.Configs.Param.left.default_title;
            Config.Configs.Param.left.code = Config.Configs.Param.left.default_code;
            // Empty strings, not null, are what each button's macro and preset slots are reset to.
            Config.Configs.Param.left.macro_id = "";
            Config.Configs.Param.left.macro_loop_count = "";
            Config.Configs.Param.left.message = "";
            Config.Configs.Param.left.preset_id = "";
            Config.Configs.Param.left.preset_txt = "";
            // Only left and right get an enable value: left ends false and right ends true, while
            // the wheel, side and DPI buttons keep whatever enable they had.
            Config.Configs.Param.left.enable = false;
            #endregion

            #region 右键恢复默认
            Config.Configs.Param.right.title = Config.Configs.Param.right.default_title;
            Config.Configs.Param.right.code = Config.Configs.Param.right.default_code;
            Config.Configs.Param.right.macro_id = "";
            Config.Configs.Param.right.macro_loop_count = "";
            Config.Configs.Param.right.message = "";
            Config.Configs.Param.right.preset_id = "";
            Config.Configs.Param.right.preset_txt = "";
            Config.Configs.Param.right.enable = true;
            #endregion

            #region 中键恢复默认
            Config.Configs.Param.wheel_click.title = Config.Configs.Param.wheel_click.default_title;
            Config.Configs.Param.wheel_click.code = Config.Configs.Param.wheel_click.default_code;
            Config.Configs.Param.wheel_click.macro_id = "";
            Config.Configs.Param.wheel_click.macro_loop_count = "";
            Config.Configs.Param.wheel_click.message = "";
            Config.Configs.Param.wheel_click.preset_id = "";
            Config.Configs.Param.wheel_click.preset_txt = "";
            #endregion

            #region 侧键5恢复默认
            Config.Configs.Param.key_5.title = Config.Configs.Param.key_5.default_title;
            Config.Configs.Param.key_5.code = Config.Configs.Param.key_5.default_code;
            Config.Configs.Param.key_5.macro_id = "";
            Config.Configs.Param.key_5.macro_loop_count = "";
            Config.Configs.Param.key_5.message = "";
            Config.Configs.Param.key_5.preset_id = "";
            Config.Configs.Param.key_5.preset_txt = "";
            #endregion

            #region 侧键4恢复默认
            Config.Configs.Param.key_4.title = Config.Configs.Param.key_4.default_title;
            Config.Configs.Param.key_4.code = Config.Configs.Param.key_4.default_code;
            Config.Configs.Param.key_4.macro_id = "";
            Config.Configs.Param.key_4.macro_loop_count = "";
            Config.Configs.Param.key_4.message = "";
            Config.Configs.Param.key_4.preset_id = "";
            Config.Configs.Param.key_4.preset_txt = "";
            #endregion

            #region DPI键恢复默认
            Config.Configs.Param.dpi_key.title = Config.Configs.Param.dpi_key.default_title;
            Config.Configs.Param.dpi_key.code = Config.Configs.Param.dpi_key.default_code;
            Config.Configs.Param.dpi_key.macro_id = "";
            Config.Configs.Param.dpi_key.macro_loop_count = "";
            Config.Configs.Param.dpi_key.message = "";
            Config.Configs.Param.dpi_key.preset_id = "";
            Config.Configs.Param.dpi_key.preset_txt = "";
            #endregion

            // Posted after all six buttons are reset, so a handler that reads Config sees the
            // finished values rather than a partly reset set.
            ML9Driver.CZNotification.Post("REFRESHKEY", (object)true);
        }
    }
}
