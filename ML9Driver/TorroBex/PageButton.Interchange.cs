/*
 * Swaps the left and right button settings held in the shared Config.Configs.Param object,
 * exchanging title, code, enable flag, macro, message and preset fields in place. Codes starting
 * with "06" are rewritten as they cross sides: everything after the third character becomes "100"
 * on the left and "200" on the right.
 */
using HandyControl.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Drawing;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using TorroBex.Common;


namespace TorroBex
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private void interchange()
        {
            // Left values go into locals first, because the left fields are overwritten below
            // before the right side receives them.
            var title = Config.Configs.Param.left.title;
            string leftCode = Config.Configs.Param.left.code;
            if (leftCode.StartsWith("06"))
            {
                // Example: "061500" becomes "061200". A code of exactly "06" would make Substring
                // throw, and a null code fails at StartsWith.
                leftCode = leftCode.Substring(0, 3) + "200";
            }
            var enable = Config.Configs.Param.left.enable;
            var macro_id = Config.Configs.Param.left.macro_id;
            var macro_loop_count = Config.Configs.Param.left.macro_loop_count;
            var message = Config.Configs.Param.left.message;
            var preset_id = Config.Configs.Param.left.preset_id;
            var preset_txt = Config.Configs.Param.left.preset_txt;

            Config.Configs.Param.left.title = Config.Configs.Param.right.title;
            string rightCode = Config.Configs.Param.right.code;
            if (rightCode.StartsWith("06"))
            {
                // Mirrors the rewrite above for the other direction: "062300" becomes "062100".
                rightCode = rightCode.Substring(0, 3) + "100";
            }
            Config.Configs.Param.left.code = rightCode;
            Config.Configs.Param.left.enable = Config.Configs.Param.right.enable;
            Config.Configs.Param.left.macro_id = Config.Configs.Param.right.macro_id;
            Config.Configs.Param.left.macro_loop_count = Config.Configs.Param.right.macro_loop_count;
            Config.Configs.Param.left.message = Config.Configs.Param.right.message;
            Config.Configs.Param.left.preset_id = Config.Configs.Param.right.preset_id;
            Config.Configs.Param.left.preset_txt = Config.Configs.Param.right.preset_txt;

            // A second call swaps the fields back, but a code like "061500" returns as "061100".
            Config.Configs.Param.right.title = title;
            Config.Configs.Param.right.code = leftCode;
            Config.Configs.Param.right.enable = enable;
            Config.Configs.Param.right.macro_id = macro_id;
            Config.Configs.Param.right.macro_loop_count = macro_loop_count;
            Config.Configs.Param.right.message = message;
            Config.Configs.Param.right.preset_id = preset_id;
            Config.Configs.Param.right.preset_txt = preset_txt;
        }
    }
}
