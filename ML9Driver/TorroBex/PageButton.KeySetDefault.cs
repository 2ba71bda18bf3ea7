/*
 * Resets the button currently selected on the page back to its default binding. The selected
 * button's Tag string picks one entry of the shared Common.Config.Configs.Param settings. That
 * entry's title is restored from its default_title, and its code, macro, message, loop-count and
 * preset fields are overwritten. The resulting caption and the same code value are then passed to
 * KeySet, so the stored settings are already changed when KeySet runs.
 */
using System.Windows.Controls;

namespace TorroBex
{
    /// <summary>
    /// Interaction logic for PageButton.xaml
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// Does nothing when button_select has no Tag. Otherwise the caption starts as the button's
        /// current text, so a Tag outside the six handled values (for example "4" or "5") changes
        /// no settings and passes that unchanged text to KeySet along with the reset values.
        /// </summary>
        private void KeySet_Default()
        {
            if (this.button_select.Tag != null)
            {
                string tag = this.button_select.Tag.ToString();
                // The cast assumes the button's Content is a TextBlock; any other content type
                // throws here, before any setting is touched.
                string caption = ((TextBlock)this.button_select.Content).Text;
                // Tags map to settings entries as "1" left, "2" right, "3" wheel_click, "6" key_5,
                // "7" key_4 and "8" dpi_key, compared by exact string equality.
                if (tag == "1")
                {
                    // The caption and the stored title are both taken from default_title, so the
                    // text KeySet receives matches the title that is saved.
                    caption = (string)Common.Config.Configs.Param.left.default_title;
                    Common.Config.Configs.Param.left.title = Common.Config.Configs.Param.left.default_title;
                    Common.Config.Configs.Param.left.code = "ffffff";
                    // Macro, message, loop-count and preset fields are set to empty strings rather
                    // than null; every branch below clears the same six fields, some in a
                    // different order.
                    Common.Config.Configs.Param.left.macro_id = "";
                    Common.Config.Configs.Param.left.message = "";
                    Common.Config.Configs.Param.left.macro_loop_count = "";
                    Common.Config.Configs.Param.left.preset_id = "";
                    Common.Config.Configs.Param.left.preset_txt = "";
                }
                else
                {
                    if (tag == "2")
                    {
                        caption = (string)Common.Config.Configs.Param.right.default_title;
                        Common.Config.Configs.Param.right.title = Common.Config.Configs.Param.right.default_title;
                        Common.Config.Configs.Param.right.code = "ffffff";
                        Common.Config.Configs.Param.right.macro_id = "";
                        Common.Config.Configs.Param.right.macro_loop_count = "";
                        Common.Config.Configs.Param.right.message = "";
                        Common.Config.Configs.Param.right.preset_id = "";
                        Common.Config.Configs.Param.right.preset_txt = "";
                    }
                    else
                    {
                        if (tag == "3")
                        {
                            caption = (string)Common.Config.Configs.Param.wheel_click.default_title;
                            Common.Config.Configs.Param.wheel_click.title = Common.Config.Configs.Param.wheel_click.default_title;
                            Common.Config.Configs.Param.wheel_click.code = "ffffff";
                            Common.Config.Configs.Param.wheel_click.macro_id = "";
                            Common.Config.Configs.Param.wheel_click.macro_loop_count = "";
                            Common.Config.Configs.Param.wheel_click.message = "";
                            Common.Config.Configs.Param.wheel_click.preset_id = "";
                            Common.Config.Configs.Param.wheel_click.preset_txt = "";
                        }
                        else
                        {
                            // As written, tag "6" resets key_5 and tag "7" resets key_4.
                            if (tag == "6")
                            {
                                caption = (string)Common.Config.Configs.Param.key_5.default_title;
                                Common.Config.Configs.Param.key_5.title = Common.Config.Configs.Param.key_5.default_title;
                                Common.Config.Configs.Param.key_5.code = "ffffff";
                                Common.Config.Configs.Param.key_5.macro_id = "";
                                Common.Config.Configs.Param.key_5.macro_loop_count = "";
                                Common.Config.Configs.Param.key_5.message = "";
                                Common.Config.Configs.Param.key_5.preset_id = "";
                                Common.Config.Configs.Param.key_5.preset_txt = "";
                            }
                            else
                            {
                                if (tag == "7")
                                {
                                    caption = (string)Common.Config.Configs.Param.key_4.default_title;
                                    Common.Config.Configs.Param.key_4.title = Common.Config.Configs.Param.key_4.default_title;
                                    Common.Config.Configs.Param.key_4.code = "ffffff";
                                    Common.Config.Configs.Param.key_4.macro_id = "";
                                    Common.Config.Configs.Param.key_4.macro_loop_count = "";
                                    Common.Config.Configs.Param.key_4.message = "";
                                    Common.Config.Configs.Param.key_4.preset_id = "";
                                    Common.Config.Configs.Param.key_4.preset_txt = "";
                                }
                                else
                                {
                                    if (tag == "8")
                                    {
                                        caption = (string)Common.Config.Configs.Param.dpi_key.default_title;
                                        Common.Config.Configs.Param.dpi_key.title = Common.Config.Configs.Param.dpi_key.default_title;
                                        Common.Config.Configs.Param.dpi_key.code = "ffffff";
                                        Common.Config.Configs.Param.dpi_key.macro_id = "";
                                        Common.Config.Configs.Param.dpi_key.macro_loop_count = "";
                                        Common.Config.Configs.Param.dpi_key.message = "";
                                        Common.Config.Configs.Param.dpi_key.preset_id = "";
                                        Common.Config.Configs.Param.dpi_key.preset_txt = "";
                                    }
                                }
                            }
                        }
                    }
                }
                // Runs for every non-null Tag, including unmatched ones, and passes the same
                // "ffffff" code and five empty strings that each branch wrote into the settings.
                this.KeySet(caption, "ffffff", "", "", "", "", "");
            }
        }
    }
}
