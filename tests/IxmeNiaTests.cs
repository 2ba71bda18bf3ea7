/*
 * Runs the ML4 pages' JsonData and Config calls against a freshly laid-out IxmeNia data folder and
 * a model device. Each test then checks the exact HID calls recorded for the mouse and what was
 * written to a profile's user.json. xUnit builds a new instance per test, so the constructor's
 * layout, module read and config read give every test the shipped settings.
 */
using System.Collections.ObjectModel;
using System.IO;
using IxmeNia;
using IxmeNia.Common;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>ML4 NearLink (IxmeNia, tag 04): what its pages hand to JsonData and Config.</summary>
    [Collection("IxmeNia")]
    public class IxmeNiaTests
    {
        readonly int Mouse;

        public IxmeNiaTests()
        {
            Models.LayOut("IxmeNia", Config.targetPath);
            Config.CurrentDevice = Models.Device();
            Mouse = Config.CurrentDevice.mainDeviceInfo.deviceId;
            Assert.True(Config.ReadModuleName());
            Assert.True(Config.ReadConfig());
        }

        static JObject User(int profile) => JObject.Parse(File.ReadAllText(Config.targetPath + "\\Profile" + profile + "\\user.json"));

        [Fact]
        public void PerformanceOk_SendsTheShippedSettingsAndSavesThem()
        {
            JsonData.Init_MouseSensity();
            JsonData.mouseSensities[1].value = "20000";

            Assert.Equal("", JsonData.Set_Performance());

            var calls = Models.HidCalls(Mouse);
            // DPI is sent in hundreds, at most 12000
            Assert.Equal($"set_vendor_defined {Mouse} " + Models.Bytes("012E 442C 01 0800 7800 0000 0000 0000 0000 0000 00 01020304050607"
                + "FF0000 19ABFF 000000 000000 000000 000000 000000"), calls[0]);
            Assert.Equal($"set_vendor_defined {Mouse} " + Models.Bytes("0516 4C0301 4E0302 400300 0705030101 4208000000000000"), calls[1]);
            // The saved value stays 20000 though the device gets 12000.
            Assert.Equal("20000", JArray.Parse((string)User(1)["mousesensitys"])[1]["value"]);
        }

        [Fact]
        public void ButtonsOk_SendsMacrosAndTheButtonTableAndSavesThem()
        {
            // Both key_messages are six characters, so they are sent as given with delays 20 and
            // 30, giving ten bytes.
            Config.Configs.Param.mousemacro = "[{\"id\":\"7\",\"title\":\"M1\",\"MacroInfos\":[\"1 20ms  ↓ Right 040200\",\"2 30ms  ↑ Right 040000\"],\"status\":\"0\"}]";
            Config.Configs.Param.left.title = "M1";
            // A code starting with 10 makes left a macro key; it is rewritten to slot 0 as 100077
            // with loop count 0000.
            Config.Configs.Param.left.code = "100177";
            Config.Configs.Param.key_4.code = "000700";

            Assert.Equal("", JsonData.Set_MouseButton());

            // Left goes out as a macro, so there is no 46 header: five buttons of eight bytes give
            // 0528, and key_4 keeps its padded code.
            Assert.Equal(new[]
            {
                $"set_macro {Mouse} 0 0 10 04020014000400001e00",
                $"set_keymap {Mouse} 1 " + Models.Bytes("1000770000"),
                $"set_vendor_defined {Mouse} " + Models.Bytes("0528 480802ffffff0000 480803ffffff0000 4808040007000000 480805ffffff0000 480806ffffff0000"),
            }, Models.HidCalls(Mouse));
            Assert.Equal("M1", (string)User(1)["left"]["title"]);
        }

        [Fact]
        public void ButtonsOk_SendsTheLeftRightSwap()
        {
            // Swapped titles with interchange on send the header first: 460301, seven entries, 51
            // bytes.
            Config.Configs.Param.interchange = true;
            Config.Configs.Param.left.title = "button_right";
            Config.Configs.Param.right.title = "button_left";

            Assert.Equal("", JsonData.Set_MouseButton());

            Assert.StartsWith($"set_vendor_defined {Mouse} " + Models.Bytes("0733 460301"), Models.HidCalls(Mouse)[0]);
        }

        [Fact]
        public void Defaults_ResetTheButtonsAndThePerformanceSettings()
        {
            Config.Configs.Param.dpi_key.title = "B";
            Config.Configs.Param.dpi_key.code = "000500";
            JsonData.Init_MouseSensity();
            JsonData.mouseSensities[0].value = "400";

            JsonData.Default_MouseButton();
            JsonData.Default_Performance();

            Assert.Equal("button_dpi", (string)Config.Configs.Param.dpi_key.title);
            Assert.Equal("ffffff", (string)Config.Configs.Param.dpi_key.code);
            Assert.Equal("800", JsonData.mouseSensities[0].value);
            Assert.Equal(3, (int)Config.Configs.Param.levelIndex);
        }

        [Fact]
        public void ProfileSettings_SavedToOneProfileAreLoadedWithIt()
        {
            var file = Path.Combine(Mono.NewFolder(), "saved.json");
            File.WriteAllText(file, "{\"wakeUp\":1,\"right\":{\"title\":\"C\",\"code\":\"000600\"}}");

            // The settings go to Profile 3; selecting module 3 and reading again must load them.
            Assert.True(Config.ReadConfig(file, "Profile 3"));
            Config.Configs.Module.module = "3";
            Assert.True(Config.SaveModule());
            Assert.True(Config.ReadModuleName());
            Assert.True(Config.ReadConfig());

            Assert.Equal(1, (int)Config.Configs.Param.wakeUp);
            Assert.Equal("000600", (string)Config.Configs.Param.right.code);
        }

        [Fact]
        public void SaveMacro_IsReadBackWhenTheButtonsAreSent()
        {
            JsonData.mouseMacro = new ObservableCollection<Macro>
            {
                new Macro { id = "5", title = "M5", MacroInfos = new[] { "1 10ms  ↓ B 66", "2 10ms  ↑ B 66" }, status = "1" }
            };

            JsonData.SaveMacro();
            Assert.True(Config.ReadConfig());
            Config.Configs.Param.wheel_click.title = "M5";
            Config.Configs.Param.wheel_click.code = "100377";
            Assert.Equal("", JsonData.Set_MouseButton());

            // "66" is B: pressed at 10ms it gives 0085000a00, released 0005000a00.
            Assert.Equal($"set_macro {Mouse} 0 0 10 0085000a000005000a00", Models.HidCalls(Mouse)[0]);
        }
    }
}
