/*
 * Checks the ML9 Mini NearLink program's JsonData and Config calls, as its pages make them. They
 * are checked against the HID calls logged for the test's own device and against the settings
 * saved in each profile's user.json. Its settings frame is shorter than the ML903 models', and one
 * test walks every polling rate the page offers. Each test begins with freshly copied shipped
 * configs and a new device id.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ML9MiniNearLink;
using ML9MiniNearLink.Common;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Zero ML9 (tag 03): what its pages hand to JsonData and Config.</summary>
    [Collection("ML9MiniNearLink")]
    public class ML9MiniNearLinkTests
    {
        /// <summary>
        /// Id of the device made for this test; HidCalls filters the shared log by it.
        /// </summary>
        readonly int Mouse;

        /// <summary>
        /// Runs before every test, resetting the files and the static Config state.
        /// </summary>
        public ML9MiniNearLinkTests()
        {
            Models.LayOut("ML9MiniNearLink", Config.targetPath);
            Config.CurrentDevice = Models.Device();
            Mouse = Config.CurrentDevice.mainDeviceInfo.deviceId;
            Assert.True(Config.ReadModuleName());
            Assert.True(Config.ReadConfig());
        }

        /// <summary>
        /// Reads a profile's saved user.json from disk.
        /// </summary>
        static JObject User(int profile) => JObject.Parse(File.ReadAllText(Config.targetPath + "\\Profile" + profile + "\\user.json"));

        [Fact]
        public void PerformanceOk_SendsTheShippedSettingsAndSavesThem()
        {
            // With no edits made, the frames sent come from the shipped settings.
            JsonData.Init_MouseSensity();

            Assert.Equal("", JsonData.Set_Performance());

            var calls = Models.HidCalls(Mouse);
            Assert.Equal($"set_vendor_defined {Mouse} " + Models.Bytes("012E 442C 01 0800 0C00 0000 0000 0000 0000 0000 00 01020304050607"
                + "FF0000 19ABFF 000000 000000 000000 000000 000000"), calls[0]);
            // This model's second frame is shorter than the ML903 models' second frame.
            Assert.Equal($"set_vendor_defined {Mouse} " + Models.Bytes("040E 4C0301 4E0302 400300 0705030101"), calls[1]);
            // levelIndex is saved at its shipped value, 0.
            Assert.Equal(0, (int)User(1)["levelIndex"]);
        }

        [Fact]
        public void PerformanceOk_SendsEachShownRateAsItsFirmwareCode()
        {
            // the firmware's polling rates, codes 00..06, and the list the page shows from grades
            var firmware = new[] { "125", "250", "500", "1000", "2000", "4000", "8000" };
            // Builds the page's list from grades. Each grade's string form must appear in
            // firmware, or the expected byte will not match.
            var shown = new System.Collections.Generic.List<string>();
            foreach (var grade in Config.Configs.Param.grades)
                shown.Add(grade.ToString());
            JsonData.Init_MouseSensity();

            foreach (var rate in shown)
            {
                // rateIndex is a position in the shown list, not a firmware code.
                Config.Configs.Param.rateIndex = shown.IndexOf(rate);
                Assert.Equal("", JsonData.Set_Performance());
                // The expected byte is the rate's position in firmware. For example, 1000 is at
                // index 3, giving 03. Last takes the settings frame this iteration sent.
                Assert.Equal($"set_vendor_defined {Mouse} " + Models.Bytes($"040E 4C0301 4E0302 4003{System.Array.IndexOf(firmware, rate):X2} 0705030101"),
                    Models.HidCalls(Mouse).Last());
            }
        }

        [Fact]
        public void ButtonsOk_SendsMacrosAndTheButtonTableAndSavesThem()
        {
            Config.Configs.Param.mousemacro = "[{\"id\":\"7\",\"title\":\"M1\",\"MacroInfos\":[\"1 20ms  ↓ A 65\",\"2 30ms  ↑ A 65\"],\"status\":\"0\"}]";
            // dpi_key gets the macro, while key_5 gets a plain code.
            Config.Configs.Param.dpi_key.title = "M1";
            Config.Configs.Param.dpi_key.code = "100877";
            Config.Configs.Param.dpi_key.macro_loop_count = "2";
            Config.Configs.Param.key_5.code = "000600";

            Assert.Equal("", JsonData.Set_MouseButton());

            // The macro, then the keymap for slot 6 with the loop count, then a five-entry table.
            // In that table the last entry alone differs from ffffff.
            Assert.Equal(new[]
            {
                $"set_macro {Mouse} 0 0 10 00840014000004001e00",
                $"set_keymap {Mouse} 6 " + Models.Bytes("1000770002"),
                $"set_vendor_defined {Mouse} " + Models.Bytes("062B 460300 480801ffffff0000 480802ffffff0000 480803ffffff0000 480804ffffff0000 4808050006000000"),
            }, Models.HidCalls(Mouse));
            // The saved dpi_key keeps the macro's button code.
            Assert.Equal("100877", (string)User(1)["dpi_key"]["code"]);
        }

        [Fact]
        public void ButtonsOk_SendsTheLeftRightSwap()
        {
            Config.Configs.Param.interchange = true;
            Config.Configs.Param.left.title = "button_right";
            Config.Configs.Param.right.title = "button_left";

            Assert.Equal("", JsonData.Set_MouseButton());

            // The swap opens the frame with the same bytes as on the other models.
            Assert.StartsWith($"set_vendor_defined {Mouse} " + Models.Bytes("0733 460301"), Models.HidCalls(Mouse).Single());
        }

        [Fact]
        public void SaveMacro_IsReadBackWhenTheButtonsAreSent()
        {
            JsonData.mouseMacro = new ObservableCollection<Macro>
            {
                new Macro { id = "5", title = "M5", MacroInfos = new[] { "1 10ms  ↓ B 66", "2 10ms  ↑ B 66" }, status = "1" }
            };

            // SaveMacro writes M5 into Profile1, and ReadConfig reloads it before right is pointed
            // at the macro.
            JsonData.SaveMacro();
            Assert.True(Config.ReadConfig());
            Config.Configs.Param.right.title = "M5";
            Config.Configs.Param.right.code = "100277";
            Assert.Equal("", JsonData.Set_MouseButton());

            // The saved macro is the first call to reach the device.
            Assert.Equal($"set_macro {Mouse} 0 0 10 0085000a000005000a00", Models.HidCalls(Mouse)[0]);
        }

        [Fact]
        public void ProfileSettings_SavedToOneProfileAreLoadedWithIt()
        {
            var file = Path.Combine(Mono.NewFolder(), "saved.json");
            File.WriteAllText(file, "{\"debounceIndex\":2,\"key_4\":{\"title\":\"B\",\"code\":\"000500\"}}");

            // Only Profile2's user.json receives the import; module 2 is then saved and loaded.
            Assert.True(Config.ReadConfig(file, "Profile 2"));
            Config.Configs.Module.module = "2";
            Assert.True(Config.SaveModule());
            Assert.True(Config.ReadModuleName());
            Assert.True(Config.ReadConfig());

            Assert.Equal(2, (int)Config.Configs.Param.debounceIndex);
            Assert.Equal("000500", (string)Config.Configs.Param.key_4.code);
            // key_5, absent from the imported file, reads back as ffffff.
            Assert.Equal("ffffff", (string)Config.Configs.Param.key_5.code);
        }

        [Fact]
        public void Defaults_ResetTheButtonsAndThePerformanceSettings()
        {
            Config.Configs.Param.key_4.title = "B";
            Config.Configs.Param.key_4.code = "000500";
            JsonData.Init_MouseSensity();
            JsonData.mouseSensities[0].value = "400";

            // Both defaults run with no Set call, and the checks read Config and mouseSensities
            // directly.
            JsonData.Default_MouseButton();
            JsonData.Default_Performance();

            Assert.Equal("button_backward", (string)Config.Configs.Param.key_4.title);
            Assert.Equal("ffffff", (string)Config.Configs.Param.key_4.code);
            // The first level returns to 800 and rateIndex to 2.
            Assert.Equal("800", JsonData.mouseSensities[0].value);
            Assert.Equal(2, (int)Config.Configs.Param.rateIndex);
        }

        [Fact]
        public void PresetTextSave_WritesTheTextsIntoTheActiveProfile()
        {
            JsonData.mousePresetText = new ObservableCollection<PresetText> { new PresetText { id = "3", title = "Hi", content = "Hi there" } };

            // The text lands in Profile1, the active profile.
            JsonData.Save_MousePresetText();

            Assert.Equal("Hi there", (string)JArray.Parse((string)User(1)["mousepresettext"]).Single()["content"]);
        }
    }
}
