/*
 * Swaps the left and right button settings of the shared dynamic Config.Configs object in place,
 * field by field under Param.left and Param.right, and gives codes starting with "06" a new
 * three-character ending on the way to the other side.
 */
#pragma warning disable 1591

namespace ML9MiniNearLink {
    using System;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using  ML9MiniNearLink.Common;
    
    /// <summary>
    /// PageButton
    /// </summary>
    public partial class PageButton : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector {
        private void interchange()
        {
            // Config.Configs is read and written through dynamic dispatch, so the member names
            // below are only checked at run time.
            dynamic button =Config.Configs;

            // The left values are saved before any left field is overwritten, because otherwise
            // the right side would get its own values back.
            object title = button.Param.left.title;
            string leftCode = button.Param.left.code;

            if (leftCode.StartsWith("06"))
            {
                // Keeps the first three characters and appends "200", so "061abc" becomes "061200"
                // before it moves to the right side.
                leftCode = leftCode.Substring(0, 3) + "200";
            }

            object enable = button.Param.left.enable;
            object macroId = button.Param.left.macro_id;
            object macroLoopCount = button.Param.left.macro_loop_count;
            object message = button.Param.left.message;
            object presetId = button.Param.left.preset_id;
            object presetTxt = button.Param.left.preset_txt;

//左键对应配置文件
            button.Param.left.title = button.Param.right.title;

            string rightCode = button.Param.right.code;

            if (rightCode.StartsWith("06"))
            {
                // Mirrors the left rule with "100" as the ending, so "062xyz" becomes "062100"
                // when it moves to the left.
                rightCode = rightCode.Substring(0, 3) + "100";
            }

            button.Param.left.code = rightCode;
            button.Param.left.enable = button.Param.right.enable; //是否启用 
            button.Param.left.macro_id = button.Param.right.macro_id;
            button.Param.left.macro_loop_count = button.Param.right.macro_loop_count;
            button.Param.left.message = button.Param.right.message;
            button.Param.left.preset_id = button.Param.right.preset_id;
            button.Param.left.preset_txt = button.Param.right.preset_txt;

//右键对应配置文件
            button.Param.right.title = title;
            // The right side takes the saved left code, already rewritten above.
            button.Param.right.code = leftCode;
            button.Param.right.enable = enable; //是否启用 
            button.Param.right.macro_id = macroId;
            button.Param.right.macro_loop_count = macroLoopCount;
            button.Param.right.message = message;
            button.Param.right.preset_id = presetId;
            button.Param.right.preset_txt = presetTxt;
        }

   


    }
}

#pragma warning restore 1591
