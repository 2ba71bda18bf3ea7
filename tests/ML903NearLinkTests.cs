/*
 * Drives the ML903 NearLink program's JsonData and Config the way its pages do. Each test checks
 * two results: the HID calls logged for the test's own mouse, and the settings written to each
 * profile's user.json. HID calls are compared byte for byte after Models.Bytes spaces the hex. The
 * constructor lays out fresh shipped configs and a new device before every test, so static Config
 * state starts from the shipped files and the shared log shows only this test's calls. The Set_
 * methods return an empty string on success and a message when they refuse.
 */
using System.IO;
using System.Linq;
using ML903NearLink;
using ML903NearLink.Common;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>ML903 NearLink (tag 01): what its pages hand to JsonData and Config.</summary>
    [Collection("ML903NearLink")]
    public class ML903NearLinkTests
    {
        /// <summary>
        /// Device id of the mouse made for this test. HidCalls filters the shared log by it, so
        /// calls logged by earlier tests never match.
        /// </summary>
        readonly int Mouse;

        /// <summary>
        /// xUnit builds a new instance for every fact, so this runs before each one. Configs are
        /// copied back over any earlier test's writes, and both reads must succeed before
        /// Config.Configs is usable.
        /// </summary>
        public ML903NearLinkTests()
        {
            Models.LayOut("ML903NearLink", Config.targetPath);
            Config.CurrentDevice = Models.Device();
            Mouse = Config.CurrentDevice.mainDeviceInfo.deviceId;
            // The same pair of reads is made, in this order, after a profile switch in the tests
            // below.
            Assert.True(Config.ReadModuleName());
            Assert.True(Config.ReadConfig());
        }

        /// <summary>
        /// Reads a profile's user.json from disk, so assertions see what was saved rather than what
        /// is held in memory. The path uses backslashes, as the program's own path expressions do.
        /// </summary>
        static JObject User(int profile) => JObject.Parse(File.ReadAllText(Config.targetPath + "\\Profile" + profile + "\\user.json"));

        [Fact]
        public void ButtonsOk_SendsTheButtonTableAndSavesIt()
        {
            Config.Configs.Param.key_4.title = "A";
            Config.Configs.Param.key_4.code = "000400";

            // An empty return means the buttons were accepted and sent.
            Assert.Equal("", JsonData.Set_MouseButton());

            // Exactly one call is expected. Compared with the table in
            // DefaultButtons_ResetEveryKeyAndSendTheDefaultTable, only the fourth entry differs.
            Assert.Equal(new[] { $"set_vendor_defined {Mouse} " + Models.Bytes("0733 460300 480801ffffff0000 480802ffffff0000 480803ffffff0000 4808040004000000 480805ffffff0000 480806ffffff0000") },
                Models.HidCalls(Mouse));
            // key_4's code also reaches Profile1's user.json, which is the active profile after
            // LayOut.
            Assert.Equal("000400", (string)User(1)["key_4"]["code"]);
        }

        [Fact]
        public void ButtonsOk_SendsTheLeftRightSwap()
        {
            // The interchange flag and the swapped titles are set together, as the page leaves
            // them.
            Config.Configs.Param.interchange = true;
            Config.Configs.Param.left.title = "button_right";
            Config.Configs.Param.right.title = "button_left";

            Assert.Equal("", JsonData.Set_MouseButton());

            // StartsWith checks only the frame's opening bytes, where the swap shows. Single
            // asserts that just one call was sent.
            Assert.StartsWith($"set_vendor_defined {Mouse} " + Models.Bytes("0733 460301"), Models.HidCalls(Mouse).Single());
        }

        [Fact]
        public void ButtonsOk_WritesAMacroAndPointsTheButtonAtIt()
        {
            // A macro list in the form mousemacro stores: one macro titled M1, with a key-down
            // step after 20 ms and a key-up step after 30 ms.
            Config.Configs.Param.mousemacro = "[{\"id\":\"7\",\"title\":\"M1\",\"MacroInfos\":[\"1 20ms  ↓ A 65\",\"2 30ms  ↑ A 65\"],\"status\":\"0\"}]";
            // The button points at the macro by its title.
            Config.Configs.Param.key_5.title = "M1";
            Config.Configs.Param.key_5.code = "100077";
            Config.Configs.Param.key_5.macro_loop_count = "3";

            Assert.Equal("", JsonData.Set_MouseButton());

            var calls = Models.HidCalls(Mouse);
            // The macro is written first, then the keymap for button 5 with the loop count. The
            // order of the calls is part of what is checked.
            Assert.Equal($"set_macro {Mouse} 0 0 10 00840014000004001e00", calls[0]);
            Assert.Equal($"set_keymap {Mouse} 5 " + Models.Bytes("1000770003"), calls[1]);
        }

        [Fact]
        public void ButtonsOk_RefusesAnEmptyMacro()
        {
            // Same macro as above, but with no steps.
            Config.Configs.Param.mousemacro = "[{\"id\":\"7\",\"title\":\"M1\",\"MacroInfos\":[],\"status\":\"0\"}]";
            Config.Configs.Param.key_5.title = "M1";
            Config.Configs.Param.key_5.code = "100077";

            // The refusal names the macro by its title, and nothing at all is sent to the device.
            Assert.Equal("The macro M1 has no steps.", JsonData.Set_MouseButton());
            Assert.Empty(Models.HidCalls(Mouse));
        }

        [Fact]
        public void PerformanceOk_SendsDpiLevelsAndSettingsAndSavesThem()
        {
            // Indices into the page's lists. Together with the lowered first DPI level, they make
            // both frames differ from the shipped ones.
            Config.Configs.Param.levelIndex = 2;
            Config.Configs.Param.dpiIndex = 1;
            Config.Configs.Param.rateIndex = 3;
            Config.Configs.Param.debounceIndex = 2;
            // Init_MouseSensity fills mouseSensities, which must exist before a level's value can
            // be changed.
            JsonData.Init_MouseSensity();
            JsonData.mouseSensities[0].value = "400";

            Assert.Equal("", JsonData.Set_Performance());

            var calls = Models.HidCalls(Mouse);
            // Two frames are sent: the levels first, then the other settings.
            Assert.Equal($"set_vendor_defined {Mouse} " + Models.Bytes("012E 442C 02 0400 0C00 1000 2000 0000 0000 0000 00 01020304050607"
                + "FF0000 19ABFF FFFF00 FF9BB4 000000 000000 000000"), calls[0]);
            Assert.Equal($"set_vendor_defined {Mouse} " + Models.Bytes("0516 4C0301 4E0308 400304 0705030101 4208000000000000"), calls[1]);
            var user = User(1);
            // mousesensitys is stored as a JSON string, so it is parsed a second time to read the
            // edited level.
            Assert.Equal(2, (int)user["levelIndex"]);
            Assert.Equal("400", JArray.Parse((string)user["mousesensitys"])[0]["value"]);
        }

        [Fact]
        public void SwitchProfile_SavesTheModuleAndLoadsThatProfilesUserSettings()
        {
            // Profile2 gets a user.json that holds only left and rateIndex.
            File.WriteAllText(Config.targetPath + "\\Profile2\\user.json", "{\"left\":{\"title\":\"M2\",\"code\":\"100177\"},\"rateIndex\":1}");

            // Switching profiles means SaveModule with the new module, then the same two reads the
            // constructor makes.
            Config.Configs.Module.module = "2";
            Assert.True(Config.SaveModule());
            Assert.True(Config.ReadModuleName());
            Assert.True(Config.ReadConfig());

            // records lists the three profile folders. OrderBy removes any dependence on directory
            // listing order.
            Assert.Equal(new[] { "Profile1", "Profile2", "Profile3" }, Config.records.OrderBy(r => r));
            Assert.Equal("100177", (string)Config.Configs.Param.left.code);
            // Keys that Profile2's file leaves out read back as ffffff and 0.
            Assert.Equal("ffffff", (string)Config.Configs.Param.right.code);
            Assert.Equal(1, (int)Config.Configs.Param.rateIndex);
            Assert.Equal(0, (int)Config.Configs.Param.dpiIndex);
        }

        [Fact]
        public void DefaultButtons_ResetEveryKeyAndSendTheDefaultTable()
        {
            Config.Configs.Param.key_4.title = "A";
            Config.Configs.Param.key_4.code = "000400";
            // A macro id on left checks that the reset clears more than titles and codes.
            Config.Configs.Param.left.macro_id = "7";

            // Set_MouseButton is called afterwards to send and save the reset table.
            JsonData.Default_MouseButton();
            Assert.Equal("", JsonData.Set_MouseButton());

            // key_4 returns to its default title and left's macro id is emptied. The table sent
            // has every entry at ffffff.
            Assert.Equal("button_backward", (string)Config.Configs.Param.key_4.title);
            Assert.Equal("", (string)Config.Configs.Param.left.macro_id);
            Assert.Equal(new[] { $"set_vendor_defined {Mouse} " + Models.Bytes("0733 460300 480801ffffff0000 480802ffffff0000 480803ffffff0000 480804ffffff0000 480805ffffff0000 480806ffffff0000") },
                Models.HidCalls(Mouse));
        }

        [Fact]
        public void DefaultPerformance_RestoresTheDpiLevelsAndSettings()
        {
            // A saved level of 400 gives Default_Performance something to undo.
            JsonData.Init_MouseSensity();
            JsonData.mouseSensities[0].value = "400";
            JsonData.Set_Performance();

            JsonData.Default_Performance();

            Assert.Equal("800", JsonData.mouseSensities[0].value);
            Assert.Equal(2, (int)Config.Configs.Param.rateIndex);
            // No Set call follows, yet the restored 800 is already in user.json, so
            // Default_Performance saves as well.
            Assert.Equal("800", JArray.Parse((string)User(1)["mousesensitys"])[0]["value"]);
        }

        [Fact]
        public void PresetTextSave_WritesTheTextsIntoTheActiveProfile()
        {
            // The page's preset text collection is replaced outright.
            JsonData.mousePresetText = new System.Collections.ObjectModel.ObservableCollection<PresetText>
            {
                new PresetText { id = "3", title = "Hello", content = "Hello, world" }
            };

            JsonData.Save_MousePresetText();

            // mousepresettext is saved as a JSON string holding an array. Single asserts that
            // exactly one text was saved.
            var saved = JArray.Parse((string)User(1)["mousepresettext"]).Single();
            Assert.Equal("Hello, world", (string)saved["content"]);
        }

        [Fact]
        public void ImportProfile_ReplacesThatProfilesUserSettingsOnly()
        {
            // The imported file lies outside targetPath, in a fresh temp folder.
            var file = Path.Combine(Mono.NewFolder(), "saved.json");
            File.WriteAllText(file, "{\"left\":{\"title\":\"X\",\"code\":\"000400\"},\"rateIndex\":5}");

            // The profile is named as the page shows it, with a space.
            Assert.True(Config.ReadConfig(file, "Profile 2"));
            // Profile1, the active profile, still holds an empty object after the import.
            Assert.Equal("{}", File.ReadAllText(Config.targetPath + "\\Profile1\\user.json").Trim());
            // the active profile's next save (performance OK) writes its own settings only
            JsonData.Init_MouseSensity();
            // Saving performance on the active profile must not copy the imported values into it.
            Assert.Equal("", JsonData.Set_Performance());

            // Profile2 keeps the imported rateIndex and left button, while Profile1 gains neither.
            Assert.Equal(5, (int)User(2)["rateIndex"]);
            Assert.Equal("X", (string)User(2)["left"]["title"]);
            Assert.Null(User(1)["left"]);
            Assert.Equal(0, (int)User(1)["rateIndex"]);
        }

        [Fact]
        public void SaveMacro_WritesTheMacrosIntoTheActiveProfile()
        {
            JsonData.Init_MouseSensity();
            // An empty stored list, so the saved array holds only the macro below.
            Config.Configs.Param.mousemacro = "[]";
            var macros = new System.Collections.ObjectModel.ObservableCollection<Macro>
            {
                new Macro { id = "5", title = "M5", MacroInfos = new[] { "1 10ms  ↓ B 66" }, status = "1" }
            };
            JsonData.mouseMacro = macros;

            JsonData.SaveMacro();

            var saved = JArray.Parse((string)User(1)["mousemacro"]).Single();
            // The property order is asserted as well as the names.
            Assert.Equal(new[] { "id", "title", "MacroInfos", "status" }, ((JObject)saved).Properties().Select(p => p.Name));
            // Steps are saved as the same text they were given.
            Assert.Equal("1 10ms  ↓ B 66", (string)saved["MacroInfos"][0]);
        }
    }
}
