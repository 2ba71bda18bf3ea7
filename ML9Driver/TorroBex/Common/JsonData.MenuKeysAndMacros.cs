/*
 * Builds the menu, profile and predefined-key lists that the pages bind to, and sends the buttons
 * page to the mouse through HidMouseList. jo.ReadJson refuses the page if a macro key names a
 * macro with no steps, then saves the page. It then streams each matching macro to the next device
 * slot through SetMacroToDevice and points that button at the slot. Finally it packs the remaining
 * buttons into one vendor-defined table.
 */
using ML9Driver;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace TorroBex.Common
{
    public static partial class JsonData
    {
        #region 初始化
        /// <summary>
        /// 菜单: ids "1".."6" open the buttons, performance, macro, preset text, profiles and about pages
        /// </summary>
        private static void Init_Menu()
        {
            // Titles and icons are paired by index and the loop runs over titles, so icons needs
            // at least as many entries; ids come from the position, so macro_definition gets id
            // "3".
            menuInfos = new ObservableCollection<MenuInfo>();
            string[] titles = new string[] { "button", "performance", "macro_definition", "preset_text", "set_text", "about" };
            string[] icons = new string[] { "button", "performance", "macro", "preset", "settext", "about" };
            for (int i = 0; i < titles.Length; i++)
            {
                MenuInfo menuInfo = new MenuInfo();
                menuInfo.id = (i + 1).ToString();
                menuInfo.title = Universal.LanguageString(titles[i]);
                // icon2 is the picture of the selected entry
                menuInfo.icon = ML9Driver.Common.Config.GetImageSource(new Uri(Environment.CurrentDirectory + "/Image/" + icons[i] + ".png", UriKind.Relative));
                menuInfo.icon2 = ML9Driver.Common.Config.GetImageSource(new Uri(Environment.CurrentDirectory + "/Image/" + icons[i] + "_s.png", UriKind.Relative));
                menuInfos.Add(menuInfo);
            }
        }

        /// <summary>
        /// 配置文件: one entry a profile folder, titled button_profile + its number
        /// </summary>
        private static void Init_RecordFile()
        {
            // One entry for each item in Config.records, numbered from 1. If the language lookup
            // gives null, the concatenation leaves just the number.
            recordFiles = new ObservableCollection<RecordFiles>();
            for (int i = 0; i < Config.records.Count; i++)
            {
                RecordFiles recordFile = new RecordFiles();
                recordFile.id = (i + 1).ToString();
                recordFile.title = Universal.LanguageString("button_profile") + recordFile.id;
                recordFiles.Add(recordFile);
            }
        }

        /// <summary>
        /// 预定义按键: name is shown, key is the language key that a button keeps as its title
        /// </summary>
        private static void Init_PredefinedKey()
        {
            predefinedKeys = new ObservableCollection<PredefinedKey>();
            // Each field goes through ToString on the dynamic config value, so numbers and strings
            // in the JSON both end up as text.
            foreach (var item in Config.Configs.Param.predefined_key)
            {
                PredefinedKey predefinedKey = new PredefinedKey();
                predefinedKey.id = item.id.ToString();
                predefinedKey.key = item.name.ToString();
                predefinedKey.name = Universal.LanguageString(predefinedKey.key);
                predefinedKey.code = item.code.ToString();
                predefinedKeys.Add(predefinedKey);
            }
        }
        #endregion

        /// <summary>
        /// Writes a macro (hex text, at most 500 characters) to the mouse's slot index in pieces of
        /// 55 bytes, each with its byte offset and the macro's whole length.
        /// </summary>
        private static async Task SetMacroToDevice(int deviceId, int index, string str)
        {
            // len counts hex characters, so a piece is 110 characters, or 55 bytes; the
            // 500-character cap below limits a macro to 250 bytes.
            int len = 110;
            string data = str.Length > 500 ? str.Substring(0, 500) : str;
            // total is in bytes: a 340-character macro gives total 170 and pieces of 110, 110, 110
            // and 10 characters sent at offsets 0, 55, 110 and 165.
            int total = data.Length / 2;
            // The check follows the send, so an empty macro still sends one empty piece with total
            // 0.
            for (int i = 0; ; i++)
            {
                string part = data.Length > len ? data.Substring(0, len) : data;
                data = data.Substring(part.Length);
                int result = HidMouseList.set_macro(deviceId, index, i * (len / 2), total, part);
                LogHelper.logInfo(string.Format("setmacro_mus({0}:{1}):{2}", part, part.Length / 2, result));
                if (data.Length == 0)
                {
                    break;
                }
                // The pause comes only between pieces, since the break skips it after the last
                // one.
                await Task.Delay(Config.intervalSetDevice);
            }
        }

        /// <summary>
        /// 按键表: sends the buttons page to the mouse and saves it. Macro keys get their macro and
        /// then their own key map; the other keys go in one table. Returns "", the empty-macro
        /// tip, or the parts that failed.
        /// </summary>
        public class jo
        {
            public int deviceId { get; set; }

            public async Task<string> ReadJson()
            {
                Init_MouseMacro();
                // This pass sends nothing: a macro key (code starting "10") naming a stepless
                // macro returns the tip before the page is saved.
                foreach (string key in keys)
                {
                    if (Config.Configs.Param[key].code.ToString().StartsWith("10"))
                    {
                        foreach (Macro macro in mouseMacro)
                        {
                            if (macro.title == Config.Configs.Param[key].title.ToString() && macro.MacroInfos.Length == 0)
                            {
                                return string.Format((string)Application.Current.Resources["button_macro_tips4"], macro.title);
                            }
                        }
                    }
                }
                // Saving comes before any device call, so the page stays saved even when a send
                // below fails.
                Config.SaveParam("pagebutton", "");

                // count is the number of entries in table; slot is the next device macro slot, so
                // macros take slots 0, 1, 2 in key order.
                List<string> errors = new List<string>();
                string table = "";
                int count = 0;
                int slot = 0;
                // Left and right go first: swapped, or both on their own functions. A title is a
                // language key or the text shown.
                string leftTitle = Universal.LanguageString(Config.Configs.Param.left.title.ToString()) ?? Config.Configs.Param.left.title.ToString();
                string rightTitle = Universal.LanguageString(Config.Configs.Param.right.title.ToString()) ?? Config.Configs.Param.right.title.ToString();
                bool swapped = leftTitle == Universal.LanguageString("button_right") && rightTitle == Universal.LanguageString("button_left");
                bool normal = leftTitle == Universal.LanguageString("button_left") && rightTitle == Universal.LanguageString("button_right");
                // With interchange on, the header needs swapped titles; with it off, each side on
                // its own function. Otherwise left and right go through the loop.
                bool leftRightSent = Config.Configs.Param.interchange.ToObject<bool>() ? swapped : normal;
                if (leftRightSent)
                {
                    count += 3;
                    table += swapped ? "460301" : "460300";
                    table += "480801ffffff0000";
                    table += "480802ffffff0000";
                }

                for (int i = 0; i < keys.Length; i++)
                {
                    dynamic button = Config.Configs.Param[keys[i]];
                    string code = button.code.ToString();
                    if (code.StartsWith("10"))
                    {
                        // Each macro with a matching title gets its own slot and rewrites code, so
                        // with duplicate titles the last wins; with no match the stored code
                        // stays.
                        foreach (Macro macro in mouseMacro)
                        {
                            if (macro.title != button.title.ToString())
                            {
                                continue;
                            }
                            // each step: "id interval device flag key key_message"
                            StringBuilder macroCode = new StringBuilder();
                            foreach (string step in macro.MacroInfos)
                            {
                                // Single-space splitting keeps the empty device field: "1 20ms  ↓
                                // Right 040200" gives 1, 20ms, empty, ↓, Right, 040200.
                                string[] fields = step.Split(' ');
                                int interval = int.Parse(fields[1].Replace("ms", ""));
                                // "040200" at 20ms becomes 040200 followed by 1400.
                                if (fields[5].Length == 6)
                                {
                                    // a mouse button: its code and the delay, low byte first
                                    string delay = Convert.ToString(interval, 16).PadLeft(4, '0');
                                    macroCode.Append(fields[5] + delay.Substring(2, 2) + delay.Substring(0, 2));
                                }
                                else if (fields[5] != "")
                                {
                                    macroCode.Append(HidMouseList.GetMacroCode(int.Parse(fields[5]), fields[3] == "↓", interval));
                                }
                            }
                            LogHelper.logInfo(macroCode.ToString());
                            await SetMacroToDevice(deviceId, slot, macroCode.ToString());
                            // Slot 0 gives 100077, slot 12 gives 101277.
                            code = "10" + slot.ToString().PadLeft(2, '0') + "77";
                            await Task.Delay(Config.intervalSetDevice);
                            slot++;
                        }
                        // the loop count, four hex digits
                        string loopCount = button.macro_loop_count.ToString();
                        // An empty count gives 0000, so a slot-0 macro is sent as 1000770000;
                        // non-numeric text makes int.Parse throw.
                        code += loopCount == "" ? "0000" : Convert.ToString(int.Parse(loopCount), 16).PadLeft(4, '0');
                        byte[] keymap = Universal.HexStringToBytes(code);
                        int keymapResult = HidMouseList.SetKeymap(deviceId, (byte)(i + 1), (byte)keymap.Length, keymap);
                        LogHelper.logInfo(string.Format("宏 - result = key_set: {0}", keymapResult));
                        await Task.Delay(Config.intervalSetDevice);
                        // Macro keys never enter table or count.
                        continue;
                    }
                    if (leftRightSent && (keys[i] == "left" || keys[i] == "right"))
                    {
                        continue;
                    }
                    count++;
                    // A key on its own function is sent as ffffff.
                    if (code == button.default_code.ToString())
                    {
                        code = "ffffff";
                    }
                    // Padding to five bytes makes every entry eight: key 4 with 000700 gives
                    // 4808040007000000. Longer codes are left as they are.
                    if (code.Length == 6)
                    {
                        code += "0000";
                    }
                    table += "4808" + (i + 1).ToString("X2") + code;
                }

                // Five entries of eight bytes give 0528; the three-entry header plus four keys
                // gives 0733.
                table = count.ToString("X2") + (table.Length / 2).ToString("X2") + table;
                LogHelper.logInfo("key - code: " + table);
                byte[] data = Universal.HexStringToBytes(table);
                int result = HidMouseList.set_vendor_defined(deviceId, (byte)data.Length, data);
                // Only this call's result reaches errors; the macro and keymap results are only
                // logged.
                if (result < 0)
                {
                    errors.Add("按键");
                }
                LogHelper.logInfo(string.Format("result = key_set: {0}", result));
                return string.Join(",", errors);
            }
        }
    }
}
