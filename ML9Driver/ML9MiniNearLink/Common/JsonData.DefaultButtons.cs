/*
 * Restores the mouse button assignments held in Config.Configs.Param to their defaults. A single
 * static method rewrites the left, right, wheel_click, key_5, key_4 and dpi_key entries in place:
 * each one gets its default title and code back, and its macro, message and preset fields are set
 * to empty strings. The notifications "UNCHECK" and "REFRESHKEY" are posted before and after the
 * rewrite, so listeners hear about the change on both sides of the edits. Only the in-memory Param
 * object changes; nothing is written out here.
 */
using Microsoft.CSharp.RuntimeBinder;
using ML9Driver;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Prism.Mvvm;
using System.Security.Cryptography;
using System.Windows;

namespace ML9MiniNearLink.Common
{
    public static partial class JsonData
    {
        /// <summary>
        /// Config.Configs.Param and all six button entries must be non-null, because every line
        /// dereferences them directly.
        /// </summary>
        public static void Default_MouseButton()
        {
            // This is posted before any field changes, so a handler reacting to it still sees the
            // old assignments.
            ML9Driver.CZNotification.Post("UNCHECK", true);
            // The interchange flag is reset to false together with the per-button values.
            Config.Configs.Param.interchange = false;
            Config.Configs.Param.left.title = Config.Configs.Param.left.default_title;
            Config.Configs.Param.left.code = Config.Configs.Param.left.default_code;
            Config.Configs.Param.left.macro_id = "";
            Config.Configs.Param.left.macro_loop_count = "";
            Config.Configs.Param.left.message = "";
            Config.Configs.Param.left.preset_id = "";
            Config.Configs.Param.left.preset_txt = "";
            // Left ends with enable false and right with enable true, and these are the only two
            // entries whose enable is set.
            Config.Configs.Param.left.enable = false;
            Config.Configs.Param.right.title = Config.Configs.Param.right.default_title;
            Config.Configs.Param.right.code = Config.Configs.Param.right.default_code;
            Config.Configs.Param.right.macro_id = "";
            Config.Configs.Param.right.macro_loop_count = "";
            Config.Configs.Param.right.message = "";
            Config.Configs.Param.right.preset_id = "";
            Config.Configs.Param.right.preset_txt = "";
            Config.Configs.Param.right.enable = true;
            // The same seven-field reset repeats for wheel_click, key_5, key_4 and dpi_key, which
            // keep their existing enable values.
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
            // This is posted only after every field is rewritten, so a handler that reads Param
            // sees the complete default set.
            ML9Driver.CZNotification.Post("REFRESHKEY", true);
        }
    }
}
