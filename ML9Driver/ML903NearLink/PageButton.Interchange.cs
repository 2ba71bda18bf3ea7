/*
 * Swaps every setting of the left and right entries in the shared Config parameters, so the two
 * buttons trade their assignments. Left's values are copied into locals first, then left is
 * overwritten from right, then right is filled from the copies; this order is what keeps left's
 * originals from being lost. Codes beginning "06" keep their first three characters and get a new
 * ending as they move: "100" going to left, "200" going to right.
 */
using ML903NearLink.Common;
using Prism.Mvvm;
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ML903NearLink
{
    public partial class PageButton : Page, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Only changes the shared parameter object in place; it does not itself save the config or
        /// refresh the page.
        /// </summary>
        private void interchange()
        {
            {
                dynamic title = Common.Config.Configs.Param.left.title;
                string leftCode = Common.Config.Configs.Param.left.code;
                if (leftCode.StartsWith("06"))
                {
                    // Example: a left code "061234" becomes "061200" before it is written to
                    // right.
                    leftCode = leftCode.Substring(0, 3) + "200";
                }
                dynamic enable = Common.Config.Configs.Param.left.enable;
                dynamic macro_id = Common.Config.Configs.Param.left.macro_id;
                dynamic macro_loop_count = Common.Config.Configs.Param.left.macro_loop_count;
                dynamic message = Common.Config.Configs.Param.left.message;
                dynamic preset_id = Common.Config.Configs.Param.left.preset_id;
                dynamic preset_txt = Common.Config.Configs.Param.left.preset_txt;

                Common.Config.Configs.Param.left.title = Common.Config.Configs.Param.right.title;
                string rightCode = Common.Config.Configs.Param.right.code;
                if (rightCode.StartsWith("06"))
                {
                    // Example: a right code "062345" becomes "062100" before it is written to
                    // left.
                    rightCode = rightCode.Substring(0, 3) + "100";
                }
                Common.Config.Configs.Param.left.code = rightCode;
                Common.Config.Configs.Param.left.enable = Common.Config.Configs.Param.right.enable;
                Common.Config.Configs.Param.left.macro_id = Common.Config.Configs.Param.right.macro_id;
                Common.Config.Configs.Param.left.macro_loop_count = Common.Config.Configs.Param.right.macro_loop_count;
                Common.Config.Configs.Param.left.message = Common.Config.Configs.Param.right.message;
                Common.Config.Configs.Param.left.preset_id = Common.Config.Configs.Param.right.preset_id;
                Common.Config.Configs.Param.left.preset_txt = Common.Config.Configs.Param.right.preset_txt;

                // Right takes left's earlier values from the locals, because left now holds
                // right's.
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
}
