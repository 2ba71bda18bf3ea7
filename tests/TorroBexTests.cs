/*
 * These tests set fields on the static Config.Configs.Param or JsonData, call one of JsonData's
 * send, default or save methods, and then check the result in three places: the returned message,
 * the HID calls recorded for the device by Models.HidCalls, and the profile's user.json on disk.
 * Config is static state that every test shares. The Collection attribute keeps these tests from
 * running in parallel with each other.
 */
using System.Collections.ObjectModel;
using System.IO;
using Newtonsoft.Json.Linq;
using TorroBex;
using TorroBex.Common;
using Xunit;

namespace Tests
{
    /// <summary>ML903se NearLink (TorroBex, tag 05): what its pages hand to JsonData and Config.</summary>
    [Collection("TorroBex")]
    public class TorroBexTests
    {
        /// <summary>
        /// Mouse is the device id of the device built in the constructor. It is passed to
        /// Models.HidCalls, and it is the number that follows the command name in every expected
        /// call line.
        /// </summary>
        readonly int Mouse;

        public TorroBexTests()
        {
            // xUnit builds a new instance for each test, so this runs before every fact and lays
            // the files out again before Config reads them. The two Assert.True checks fail the
            // test here if that read fails.
            Models.LayOut("TorroBex", Config.targetPath);
            Config.CurrentDevice = Models.Device();
            Mouse = Config.CurrentDevice.mainDeviceInfo.deviceId;
            Assert.True(Config.ReadModuleName());
            Assert.True(Config.ReadConfig());
        }

        /// <summary>
        /// Reads Profile1 back from disk with a backslash separator, to check that a send also
        /// saved the settings.
        /// </summary>
        static JObject User(int profile) => JObject.Parse(File.ReadAllText(Config.targetPath + "\\Profile" + profile + "\\user.json"));

        [Fact]
        public void PerformanceOk_SendsTheShippedSettingsAndSavesThem()
        {
            Config.Configs.Param.rateIndex = 3;
            Config.Configs.Param.batteryLed = 1;
            JsonData.Init_MouseSensity();

            // An empty string means the send succeeded; a refused send returns a message instead,
            // as the later empty-macro check shows.
            Assert.Equal("", JsonData.Set_Performance());

            var calls = Models.HidCalls(Mouse);
            // DPI is sent in steps of 50
            Assert.Equal($"set_vendor_defined {Mouse} " + Models.Bytes("012E 442C 01 1000 1800 0000 0000 0000 0000 0000 00 01020304050607"
                + "FF0000 19ABFF 000000 000000 000000 000000 000000"), calls[0]);
            // Checking calls[0] and calls[1] by index also checks the order of the two
            // vendor-defined packets.
            Assert.Equal($"set_vendor_defined {Mouse} " + Models.Bytes("0516 4C0301 4E0302 400303 0705030101 4208000000000000"), calls[1]);
            Assert.Equal(3, (int)User(1)["rateIndex"]);
        }

        [Fact]
        public void ButtonsOk_SendsMacrosAndTheButtonTableAndSavesThem()
        {
            Config.Configs.Param.mousemacro = "[{\"id\":\"7\",\"title\":\"M1\",\"MacroInfos\":[\"1 20ms  ↓ A 65\",\"2 30ms  ↑ A 65\"],\"status\":\"0\"}]";
            Config.Configs.Param.key_4.title = "M1";
            Config.Configs.Param.key_4.code = "100777";
            Config.Configs.Param.key_4.macro_loop_count = "10002";
            Config.Configs.Param.wheel_click.code = "000800";

            // The macro is linked to key_4 only by its title, "M1".
            Assert.Equal("", JsonData.Set_MouseButton());

            // Comparing whole arrays checks the call count and the order: macro, then keymap, then
            // the button table.
            Assert.Equal(new[]
            {
                $"set_macro {Mouse} 0 0 10 00840014000004001e00",
                $"set_keymap {Mouse} 4 " + Models.Bytes("1000772712"),
                $"set_vendor_defined {Mouse} " + Models.Bytes("062B 460300 480801ffffff0000 480802ffffff0000 4808030008000000 480805ffffff0000 480806ffffff0000"),
            }, Models.HidCalls(Mouse));
            Assert.Equal("100777", (string)User(1)["key_4"]["code"]);
        }

        [Fact]
        public void ButtonsOk_SendsTheLeftRightSwapAndRefusesAnEmptyMacro()
        {
            Config.Configs.Param.interchange = true;
            Config.Configs.Param.left.title = "button_right";
            Config.Configs.Param.right.title = "button_left";
            Assert.Equal("", JsonData.Set_MouseButton());
            Assert.StartsWith($"set_vendor_defined {Mouse} " + Models.Bytes("0733 460301"), Models.HidCalls(Mouse)[0]);

            // This second send reuses the state left by the first, swap included.
            Config.Configs.Param.mousemacro = "[{\"id\":\"7\",\"title\":\"M1\",\"MacroInfos\":[],\"status\":\"0\"}]";
            Config.Configs.Param.dpi_key.title = "M1";
            Config.Configs.Param.dpi_key.code = "100877";
            Assert.Equal("The macro M1 has no steps.", JsonData.Set_MouseButton());
            // Assert.Single shows that the refused send added no call, so only the swap packet
            // from the first send remains.
            Assert.Single(Models.HidCalls(Mouse));
        }

        [Fact]
        public void Defaults_ResetTheButtonsAndThePerformanceSettings()
        {
            Config.Configs.Param.left.title = "B";
            Config.Configs.Param.left.code = "000500";
            JsonData.Init_MouseSensity();
            // Changing one entry makes the reset by Default_Performance visible at index 2.
            JsonData.mouseSensities[2].value = "400";

            JsonData.Default_MouseButton();
            JsonData.Default_Performance();

            Assert.Equal("button_left", (string)Config.Configs.Param.left.title);
            Assert.Equal("ffffff", (string)Config.Configs.Param.left.code);
            Assert.Equal("1600", JsonData.mouseSensities[2].value);
            Assert.Equal(3, (int)Config.Configs.Param.rateIndex);
        }

        [Fact]
        public void SaveMacro_IsReadBackWhenTheButtonsAreSent()
        {
            // a macro just created has no status yet
            JsonData.mouseMacro = new ObservableCollection<Macro>
            {
                new Macro { id = "5", title = "M5", MacroInfos = new[] { "1 10ms  ↓ B 66", "2 10ms  ↑ B 66" } }
            };

            JsonData.SaveMacro();
            // Reloading Config means the macro can reach Set_MouseButton only through what
            // SaveMacro saved.
            Assert.True(Config.ReadConfig());
            Config.Configs.Param.key_5.title = "M5";
            Config.Configs.Param.key_5.code = "100677";
            Assert.Equal("", JsonData.Set_MouseButton());

            // The macro is sent even though it had no status when it was saved.
            Assert.Equal($"set_macro {Mouse} 0 0 10 0085000a000005000a00", Models.HidCalls(Mouse)[0]);
        }
    }
}
