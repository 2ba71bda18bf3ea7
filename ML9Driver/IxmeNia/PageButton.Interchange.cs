/*
 * Swaps the left and right button settings held in the shared Config.Configs.Param object, field
 * by field. Codes starting with "06" are renumbered to match the side they move to. The left side
 * is read into locals first, because the left fields are overwritten before the right side
 * receives them.
 */
using IxmeNia.Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxmeNia
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : System.Windows.Controls.Page
    {
        private void interchange()
        {
            dynamic title = Config.Configs.Param.left.title;
            string leftCode = Config.Configs.Param.left.code;
            // A left code moving right keeps its first three characters and ends in "200", so
            // "061100" becomes "061200".
            if (leftCode.StartsWith("06"))
            {
                leftCode = leftCode.Substring(0, 3) + "200";
            }
            dynamic enable = Config.Configs.Param.left.enable;
            dynamic macro_id = Config.Configs.Param.left.macro_id;
            dynamic macro_loop_count = Config.Configs.Param.left.macro_loop_count;
            dynamic message = Config.Configs.Param.left.message;
            dynamic preset_id = Config.Configs.Param.left.preset_id;
            dynamic preset_txt = Config.Configs.Param.left.preset_txt;

            Config.Configs.Param.left.title = Config.Configs.Param.right.title;
            string rightCode = Config.Configs.Param.right.code;
            // A right code moving left ends in "100" instead, so "061200" becomes "061100".
            if (rightCode.StartsWith("06"))
            {
                rightCode = rightCode.Substring(0, 3) + "100";
            }
            Config.Configs.Param.left.code = rightCode;
            Config.Configs.Param.left.enable = Config.Configs.Param.right.enable;
            Config.Configs.Param.left.macro_id = Config.Configs.Param.right.macro_id;
            Config.Configs.Param.left.macro_loop_count = Config.Configs.Param.right.macro_loop_count;
            Config.Configs.Param.left.message = Config.Configs.Param.right.message;
            Config.Configs.Param.left.preset_id = Config.Configs.Param.right.preset_id;
            Config.Configs.Param.left.preset_txt = Config.Configs.Param.right.preset_txt;

            // The right side is filled only from the saved locals, never from the left fields,
            // which now hold the old right values.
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
