/*
 * Restores the button bindings held in the shared Config.Configs.Param object to their defaults,
 * in place. It posts UNCHECK, turns off the interchange flag, then resets six entries (left,
 * right, wheel_click, key_5, key_4, dpi_key), and posts REFRESHKEY once every field is written.
 */
using System.Windows;

namespace IxmeNia.Common
{
    public static partial class JsonData
    {
        /// <summary>
        /// Each entry is reset the same way: title and code are copied from that entry's own
        /// default_title and default_code, and the macro, message and preset fields become empty
        /// strings.
        /// </summary>
        public static void Default_MouseButton()
        {
            // Posted before any field changes, so listeners receive it while the old bindings are
            // still in place.
            ML9Driver.CZNotification.Post("UNCHECK", true);

            // 关闭左右键互换
            Config.Configs.Param.interchange = false;

            // 1. 左键恢复默认
            Config.Configs.Param.left.title = Config.Configs.Param.left.default_title;
            Config.Configs.Param.left.code = Config.Configs.Param.left.default_code;
            // The loop count is a string here, so it is cleared to empty rather than set to zero.
            Config.Configs.Param.left.macro_id = "";
            Config.Configs.Param.left.macro_loop_count = "";
            Config.Configs.Param.left.message = "";
            Config.Configs.Param.left.preset_id = "";
            Config.Configs.Param.left.preset_txt = "";
            // Left ends disabled while right ends enabled; these are the only two enable values
            // this method writes.
            Config.Configs.Param.left.enable = false;

            // 2. 右键恢复默认
            Config.Configs.Param.right.title = Config.Configs.Param.right.default_title;
            Config.Configs.Param.right.code = Config.Configs.Param.right.default_code;
            Config.Configs.Param.right.macro_id = "";
            Config.Configs.Param.right.macro_loop_count = "";
            Config.Configs.Param.right.message = "";
            Config.Configs.Param.right.preset_id = "";
            Config.Configs.Param.right.preset_txt = "";
            Config.Configs.Param.right.enable = true;

            // 3. 中键恢复默认
            Config.Configs.Param.wheel_click.title = Config.Configs.Param.wheel_click.default_title;
            // Neither this entry nor key_5, key_4 or dpi_key gets an enable assignment, so each
            // keeps the enable value it had before the reset.
            Config.Configs.Param.wheel_click.code = Config.Configs.Param.wheel_click.default_code;
            Config.Configs.Param.wheel_click.macro_id = "";
            Config.Configs.Param.wheel_click.macro_loop_count = "";
            Config.Configs.Param.wheel_click.message = "";
            Config.Configs.Param.wheel_click.preset_id = "";
            Config.Configs.Param.wheel_click.preset_txt = "";

            // 4. 第5个功能按钮恢复默认
            Config.Configs.Param.key_5.title = Config.Configs.Param.key_5.default_title;
            Config.Configs.Param.key_5.code = Config.Configs.Param.key_5.default_code;
            Config.Configs.Param.key_5.macro_id = "";
            Config.Configs.Param.key_5.macro_loop_count = "";
            Config.Configs.Param.key_5.message = "";
            Config.Configs.Param.key_5.preset_id = "";
            Config.Configs.Param.key_5.preset_txt = "";

            // 5. 第4个功能按钮恢复默认
            Config.Configs.Param.key_4.title = Config.Configs.Param.key_4.default_title;
            Config.Configs.Param.key_4.code = Config.Configs.Param.key_4.default_code;
            Config.Configs.Param.key_4.macro_id = "";
            Config.Configs.Param.key_4.macro_loop_count = "";
            Config.Configs.Param.key_4.message = "";
            Config.Configs.Param.key_4.preset_id = "";
            Config.Configs.Param.key_4.preset_txt = "";

            // 6. DPI按键恢复默认
            Config.Configs.Param.dpi_key.title = Config.Configs.Param.dpi_key.default_title;
            Config.Configs.Param.dpi_key.code = Config.Configs.Param.dpi_key.default_code;
            Config.Configs.Param.dpi_key.macro_id = "";
            Config.Configs.Param.dpi_key.macro_loop_count = "";
            Config.Configs.Param.dpi_key.message = "";
            Config.Configs.Param.dpi_key.preset_id = "";
            Config.Configs.Param.dpi_key.preset_txt = "";

            // 通知界面刷新按键
            ML9Driver.CZNotification.Post("REFRESHKEY", true);
        }
    }
}
