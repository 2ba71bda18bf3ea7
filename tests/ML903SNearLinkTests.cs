/*
 * Exercises the ML903 S NearLink program through the same JsonData and Config calls its pages
 * make. Results are checked through the HID calls logged under the test's own device id and
 * through each profile's user.json. Each test starts from freshly laid out shipped configs and a
 * new device. Macros saved by SaveMacro and profiles imported by ReadConfig are checked by reading
 * them back through the normal load path, then sending buttons or switching profiles.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ML903SNearLink;
using ML903SNearLink.Common;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>ML903 S NearLink (tag 02): what its pages hand to JsonData and Config.</summary>
    [Collection("ML903SNearLink")]
    public class ML903SNearLinkTests
    {
        /// <summary>
        /// Id of this test's new device. HidCalls keeps only the log lines that carry it.
        /// </summary>
        readonly int Mouse;

        /// <summary>
        /// Runs before each test: shipped configs overwrite earlier writes, then the module and
        /// profile are read.
        /// </summary>
        public ML903SNearLinkTests()
        {
            Models.LayOut("ML903SNearLink", Config.targetPath);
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
            // With no edits made, the frames sent are built from the shipped settings alone.
            JsonData.Init_MouseSensity();

            Assert.Equal("", JsonData.Set_Performance());

            var calls = Models.HidCalls(Mouse);
            // Indexed from the end, so the check holds whatever calls come before the two frames.
            Assert.Equal($"set_vendor_defined {Mouse} " + Models.Bytes("012E 442C 01 0800 0C00 0000 0000 0000 0000 0000 00 01020304050607"
                + "FF0000 19ABFF 000000 000000 000000 000000 000000"), calls[^2]);
            Assert.Equal($"set_vendor_defined {Mouse} " + Models.Bytes("0516 4C0301 4E0302 400300 0705030101 4208000000000000"), calls[^1]);
            // The second level's colour is saved with a leading #.
            Assert.Equal("#19ABFF", JArray.Parse((string)User(1)["mousesensitys"])[1]["color"]);
        }

        [Fact]
        public void ButtonsOk_SendsMacrosAndTheButtonTableAndSavesThem()
        {
            // The first step names Left with a three-byte code instead of a key number.
            Config.Configs.Param.mousemacro = "[{\"id\":\"7\",\"title\":\"M1\",\"MacroInfos\":[\"1 20ms  ↓ Left 040100\",\"2 30ms  ↑ A 65\"],\"status\":\"0\"}]";
            Config.Configs.Param.wheel_click.title = "M1";
            Config.Configs.Param.wheel_click.code = "100377";
            // A five-digit loop count is accepted and sent in the keymap call.
            Config.Configs.Param.wheel_click.macro_loop_count = "10001";
            Config.Configs.Param.dpi_key.code = "000500";

            Assert.Equal("", JsonData.Set_MouseButton());

            var calls = Models.HidCalls(Mouse);
            // Three calls, in this order: the macro, the keymap for slot 3, then the button table.
            // In that table the last entry is the only one not at ffffff.
            Assert.Equal(new[]
            {
                $"set_macro {Mouse} 0 0 10 0401001400" + "000400" + "1e00",
                $"set_keymap {Mouse} 3 " + Models.Bytes("1000772711"),
                $"set_vendor_defined {Mouse} " + Models.Bytes("062B 460300 480801ffffff0000 480802ffffff0000 480804ffffff0000 480805ffffff0000 4808060005000000"),
            }, calls);
            // The saved wheel_click keeps the macro's button code.
            Assert.Equal("100377", (string)User(1)["wheel_click"]["code"]);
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
        public void DefaultButtons_ResetEveryKeyBeforeTheTableIsSent()
        {
            Config.Configs.Param.key_5.title = "B";
            Config.Configs.Param.key_5.code = "000500";
            // A preset text id on key_5 checks that Default_MouseButton clears it along with the
            // title and code.
            Config.Configs.Param.key_5.preset_id = "3";

            JsonData.Default_MouseButton();
            Assert.Equal("", JsonData.Set_MouseButton());

            Assert.Equal("button_forward", (string)Config.Configs.Param.key_5.title);
            Assert.Equal("", (string)Config.Configs.Param.key_5.preset_id);
            // The saved code is ffffff, so the reset reached user.json through Set_MouseButton.
            Assert.Equal("ffffff", (string)User(1)["key_5"]["code"]);
        }

        [Fact]
        public void PresetTextSave_WritesTheTextsIntoTheActiveProfile()
        {
            JsonData.mousePresetText = new ObservableCollection<PresetText> { new PresetText { id = "3", title = "Hi", content = "Hi there" } };

            JsonData.Save_MousePresetText();

            Assert.Equal("Hi there", (string)JArray.Parse((string)User(1)["mousepresettext"]).Single()["content"]);
        }

        [Fact]
        public void SaveMacro_IsReadBackWhenTheButtonsAreSent()
        {
            JsonData.Init_MouseSensity();
            JsonData.mouseMacro = new ObservableCollection<Macro>
            {
                new Macro { id = "5", title = "M5", MacroInfos = new[] { "1 10ms  ↓ B 66", "2 10ms  ↑ B 66" }, status = "1" }
            };

            // SaveMacro writes to the active profile. ReadConfig then reloads it, so
            // Set_MouseButton finds M5 in mousemacro.
            JsonData.SaveMacro();
            Assert.True(Config.ReadConfig());
            // key_4 points at the macro by its title.
            Config.Configs.Param.key_4.title = "M5";
            Config.Configs.Param.key_4.code = "100777";
            Assert.Equal("", JsonData.Set_MouseButton());

            // The first call is the saved macro with its two 10 ms steps.
            Assert.Equal($"set_macro {Mouse} 0 0 10 0085000a000005000a00", Models.HidCalls(Mouse)[0]);
        }

        [Fact]
        public void ProfileSettings_SavedToOneProfileAreLoadedWithIt()
        {
            var file = Path.Combine(Mono.NewFolder(), "saved.json");
            File.WriteAllText(file, "{\"dpiIndex\":3,\"key_4\":{\"title\":\"B\",\"code\":\"000500\"}}");

            // the set text page's import into "Profile 3"
            Assert.True(Config.ReadConfig(file, "Profile 3"));
            // Switching to module 3 and loading it shows the imported dpiIndex and key_4.
            Config.Configs.Module.module = "3";
            Assert.True(Config.SaveModule());
            Assert.True(Config.ReadModuleName());
            Assert.True(Config.ReadConfig());

            Assert.Equal(3, (int)Config.Configs.Param.dpiIndex);
            Assert.Equal("000500", (string)Config.Configs.Param.key_4.code);
            // module.json holds exactly the module number as a string, with no other keys and no
            // whitespace.
            Assert.Equal("{\"module\":\"3\"}", File.ReadAllText(Config.targetPath + "\\module.json"));
        }
    }
}
