/*
 * Swaps every setting between the left and right button entries of the shared
 * Common.Config.Configs.Param object, in place. The left values are saved to locals first, then
 * left is overwritten from right, and finally right receives the saved values. Codes beginning
 * with "06" keep their first three characters and get a new suffix that matches the side they move
 * to.
 */
using HandyControl.Controls;
using System;
using System.Windows.Media.Animation;
using Window = System.Windows.Window;

namespace ML903SNearLink
{
    /// <summary>
    /// Interaction logic for PageButton.xaml
    /// </summary>
    public partial class PageButton : System.Windows.Controls.Page
    {
        // Swap the left and right button configurations
        private void interchange()
        {
            // Left's fields are snapshotted here because the following block overwrites them;
            // without these locals, right would just get its own values back.
            var title = Common.Config.Configs.Param.left.title;
            string leftCode = Common.Config.Configs.Param.left.code;
            if (leftCode.StartsWith("06"))
            {
                // For example, "06A123" becomes "06A200" before it is stored into right at the
                // end.
                leftCode = leftCode.Substring(0, 3) + "200";
            }
            var enable = Common.Config.Configs.Param.left.enable;
            var macro_id = Common.Config.Configs.Param.left.macro_id;
            var macro_loop_count = Common.Config.Configs.Param.left.macro_loop_count;
            var message = Common.Config.Configs.Param.left.message;
            var preset_id = Common.Config.Configs.Param.left.preset_id;
            var preset_txt = Common.Config.Configs.Param.left.preset_txt;

            Common.Config.Configs.Param.left.title = Common.Config.Configs.Param.right.title;
            string rightCode = Common.Config.Configs.Param.right.code;
            if (rightCode.StartsWith("06"))
            {
                // The mirror rule: a right code such as "06A200" becomes "06A100" when it moves
                // into left.
                rightCode = rightCode.Substring(0, 3) + "100";
            }
            Common.Config.Configs.Param.left.code = rightCode;
            Common.Config.Configs.Param.left.enable = Common.Config.Configs.Param.right.enable;
            Common.Config.Configs.Param.left.macro_id = Common.Config.Configs.Param.right.macro_id;
            Common.Config.Configs.Param.left.macro_loop_count = Common.Config.Configs.Param.right.macro_loop_count;
            Common.Config.Configs.Param.left.message = Common.Config.Configs.Param.right.message;
            Common.Config.Configs.Param.left.preset_id = Common.Config.Configs.Param.right.preset_id;
            Common.Config.Configs.Param.left.preset_txt = Common.Config.Configs.Param.right.preset_txt;

            // The saved left values go into right, which finishes the swap.
            Common.Config.Configs.Param.right.title = title;
            Common.Config.Configs.Param.right.code = leftCode;
            Common.Config.Configs.Param.right.enable = enable;
            Common.Config.Configs.Param.right.macro_id = macro_id;
            Common.Config.Configs.Param.right.macro_loop_count = macro_loop_count;
            Common.Config.Configs.Param.right.message = message;
            Common.Config.Configs.Param.right.preset_id = preset_id;
            Common.Config.Configs.Param.right.preset_txt = preset_txt;
        }
    }
}
