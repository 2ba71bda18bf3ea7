// Left out of the build (see README): JsonData.Set_MouseButton as it stood in
// JsonData.DefaultPerformanceAndSetButtons.cs. Its body drives another program's NearLink protocol
// (NearLinkApi, JsonTool, Binding_Key, Key, Empty, MchPage20, Communication, Configs.MouseButton),
// whose classes exist nowhere in this tree; that file now hands the buttons to this folder's own
// sender, SetKey.
using IxmeNia.Base;
using IxmeNia.Core.Models;
using IxmeNia.Core.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IxmeNia.Common
{
    public static partial class JsonData
    {
        #region 编辑键鼠模式参数
        /// <summary>
        /// 设置鼠标按键
        /// </summary>
        public static string Set_MouseButton()
        {
            // Every outcome comes back as a string: null when a write to the device succeeds,
            // otherwise a message. Exceptions are not rethrown; the catch at the end turns them
            // into their message.
            try
            {

                // A main device id of 0 sends the write to the receiver's id instead. deviceId is
                // read only by the write at the end.
                var deviceId = Config.CurrentDevice.mainDeviceInfo.deviceId;
                if (deviceId == 0)//当前连接的是2.4G
                {
                    deviceId = Config.CurrentDevice.dongleDeviceInfo.deviceId;
                }
                // lockobj is held for the whole call, including the wait on the task below, so two
                // callers on lockobj never build or send button data at the same time.
                lock (lockobj)
                {
                    // The body runs on the thread pool and the caller blocks on its Result, so
                    // callers see a synchronous method. An exception inside surfaces through
                    // Result as an AggregateException and reaches the catch below.
                    var cc = Task.Run(async delegate
                    {

                        // A settingid must be exactly 16 characters. When it is null or any other
                        // length it is fetched here and saved, so later calls skip the lookup.
                        if (Config.Configs.MouseButton.settingid == null || Config.Configs.MouseButton.settingid.Length != 16)
                        {
                            // The entry is matched on the receiver's deviceId, whichever id
                            // deviceId took above. No match ends the call with an error text, and
                            // nothing is sent.
                            var rr = NearLinkApi.Getdevsettingindex().FirstOrDefault(m => m.deviceid == Config.CurrentDevice.dongleDeviceInfo.deviceId);
                            if (rr == null)
                            {
                                return "设备找不到";
                            }
                            Config.Configs.MouseButton.settingid = rr.settingid;
                            // The new settingid is persisted at once, before any write is tried,
                            // so it is kept even if the write then fails.
                            JsonTool.SaveJson();
                        }
                        // Twenty slots. The configured bindings then replace slots 0–11 and 17–19,
                        // so only slots 12–16 keep these initial values.
                        Binding_Key[] binding_Keys = new Binding_Key[20] { Key.Mouse_Left, Key.Mouse_Right, Key.Mouse_Center, Key.Mouse_Back, Key.Mouse_ForWard,
                    Key.Scroll_Up, Key.Scroll_Down, Key.Performance_Switch, Key.DPI_plus, Key.DPI_minus,
                    Key.Nolight, Key.Compatible, Empty.empty, Empty.empty, Empty.empty,
                    Empty.empty, Empty.empty, Key.Scroll_Free, Key.Wireless_Pairing, Key.Backlight_brightness };

                        binding_Keys[0] = Config.Configs.MouseButton.Left;
                        binding_Keys[1] = Config.Configs.MouseButton.Right;
                        binding_Keys[2] = Config.Configs.MouseButton.Center;
                        binding_Keys[3] = Config.Configs.MouseButton.Back;
                        binding_Keys[4] = Config.Configs.MouseButton.ForWard;
                        binding_Keys[5] = Config.Configs.MouseButton.ScrollUp;
                        binding_Keys[6] = Config.Configs.MouseButton.ScrollDown;
                        binding_Keys[7] = Config.Configs.MouseButton.PerfSelect;
                        binding_Keys[8] = Config.Configs.MouseButton.DpiUp;
                        binding_Keys[9] = Config.Configs.MouseButton.DpiDown;
                        binding_Keys[10] = Config.Configs.MouseButton.Nolight;
                        binding_Keys[11] = Config.Configs.MouseButton.Compatible;
                        binding_Keys[17] = Config.Configs.MouseButton.ScrollFree;
                        binding_Keys[18] = Config.Configs.MouseButton.Pair2Dongle;
                        binding_Keys[19] = Config.Configs.MouseButton.Brightness;
                        // Each slot is normalised in place. A Type of 0 is resolved from the first
                        // characters of its Mapping, and any other Type is kept as it is.
                        for (var i = 0; i < 20; i++)
                        {
                            if (binding_Keys[i].Type == 0)//修改为自定义界面，按键变为key类型
                            {
                                // The prefixes decide the Type: "8000" gives 3, "04", "07" or "09"
                                // give 1, and anything else gives 2. A Type 0 slot needs a
                                // non-null Mapping; a null one throws here, and the caught
                                // exception's message becomes the result.
                                if (binding_Keys[i].Mapping.StartsWith("8000"))
                                {
                                    binding_Keys[i].Type = 3;
                                }
                                else
                                {
                                    if (binding_Keys[i].Mapping.StartsWith("04")
                                    || binding_Keys[i].Mapping.StartsWith("07")
                                    || binding_Keys[i].Mapping.StartsWith("09"))
                                    {
                                        binding_Keys[i].Type = 1;
                                        // A Type 1 slot takes its Mapping from nLkey, cut or
                                        // padded to exactly 16 characters. "ABC" becomes
                                        // "0000000000000ABC", and a 20-character nLkey keeps its
                                        // last 16.
                                        binding_Keys[i].Mapping = binding_Keys[i].nLkey.Length >= 16
                                            ? binding_Keys[i].nLkey.Substring(binding_Keys[i].nLkey.Length - 16)
                                            : binding_Keys[i].nLkey.PadLeft(16, '0');

                                    }
                                    else
                                    {
                                        binding_Keys[i].Type = 2;
                                    }
                                }


                            }
                            // Runs for every slot, after that slot's type is settled. A main
                            // button that still has its default mapping gets its own value bytes
                            // (left 01/00, right 02/00, ...); the other slots keep theirs.
                            if (binding_Keys[0].Mapping == "0000000000000001" && i == 0)//左键强制
                            {
                                binding_Keys[i].Value_0 = "01";
                                binding_Keys[i].Value_1 = "00";
                            }
                            if (binding_Keys[1].Mapping == "0000000000000002" && i == 1)//右键强制
                            {
                                binding_Keys[i].Value_0 = "02";
                                binding_Keys[i].Value_1 = "00";
                            }
                            if (binding_Keys[2].Mapping == "0000000000000004" && i == 2)//中键强制
                            {
                                binding_Keys[i].Value_0 = "04";
                                binding_Keys[i].Value_1 = "00";
                            }
                            if (binding_Keys[3].Mapping == "0000000000000008" && i == 3)//后退强制
                            {
                                binding_Keys[i].Value_0 = "08";
                                binding_Keys[i].Value_1 = "00";
                            }
                            if (binding_Keys[4].Mapping == "0000000000000010" && i == 4)//前进强制
                            {
                                binding_Keys[i].Value_0 = "10";
                                binding_Keys[i].Value_1 = "00";
                            }
                        }
                        // The packet is 65 bytes long. It starts with 0x05, then holds Type,
                        // Value_0 and Value_1 for slots 0–10, four fixed bytes, the same three
                        // fields for slots 11, 18, 19 and 12–16, and three fixed bytes at the end.
                        // Each Value string is read as hexadecimal, so "1A" gives 26. Text that is
                        // not hex, or is above FF, throws and ends the call through the catch.
                        var byt = new byte[] { 0x05,
                        binding_Keys[0].Type, Convert.ToByte(binding_Keys[0].Value_0, 16),Convert.ToByte(binding_Keys[0].Value_1, 16),
                        binding_Keys[1].Type, Convert.ToByte(binding_Keys[1].Value_0, 16),Convert.ToByte(binding_Keys[1].Value_1, 16),
                        binding_Keys[2].Type, Convert.ToByte(binding_Keys[2].Value_0, 16),Convert.ToByte(binding_Keys[2].Value_1, 16),
                        binding_Keys[3].Type, Convert.ToByte(binding_Keys[3].Value_0, 16),Convert.ToByte(binding_Keys[3].Value_1, 16),
                        binding_Keys[4].Type, Convert.ToByte(binding_Keys[4].Value_0, 16),Convert.ToByte(binding_Keys[4].Value_1, 16),
                        binding_Keys[5].Type, Convert.ToByte(binding_Keys[5].Value_0, 16),Convert.ToByte(binding_Keys[5].Value_1, 16),
                        binding_Keys[6].Type, Convert.ToByte(binding_Keys[6].Value_0, 16),Convert.ToByte(binding_Keys[6].Value_1, 16),
                        binding_Keys[7].Type, Convert.ToByte(binding_Keys[7].Value_0, 16),Convert.ToByte(binding_Keys[7].Value_1, 16),
                        binding_Keys[8].Type, Convert.ToByte(binding_Keys[8].Value_0, 16),Convert.ToByte(binding_Keys[8].Value_1, 16),
                        binding_Keys[9].Type, Convert.ToByte(binding_Keys[9].Value_0, 16),Convert.ToByte(binding_Keys[9].Value_1, 16),
                        binding_Keys[10].Type, Convert.ToByte(binding_Keys[10].Value_0, 16),Convert.ToByte(binding_Keys[10].Value_1, 16),
                        0,16,0,0,//兼容
                        binding_Keys[11].Type, Convert.ToByte(binding_Keys[11].Value_0, 16),Convert.ToByte(binding_Keys[11].Value_1, 16),
                        binding_Keys[18].Type, Convert.ToByte(binding_Keys[18].Value_0, 16),Convert.ToByte(binding_Keys[18].Value_1, 16),//配对桌面
                        binding_Keys[19].Type, Convert.ToByte(binding_Keys[19].Value_0, 16),Convert.ToByte(binding_Keys[19].Value_1, 16),//灯光亮度
                        binding_Keys[12].Type, Convert.ToByte(binding_Keys[12].Value_0, 16),Convert.ToByte(binding_Keys[12].Value_1, 16),//留空三个按键
                        binding_Keys[13].Type, Convert.ToByte(binding_Keys[13].Value_0, 16),Convert.ToByte(binding_Keys[13].Value_1, 16),
                        binding_Keys[14].Type, Convert.ToByte(binding_Keys[14].Value_0, 16),Convert.ToByte(binding_Keys[14].Value_1, 16),
                        binding_Keys[15].Type, Convert.ToByte(binding_Keys[15].Value_0, 16),Convert.ToByte(binding_Keys[15].Value_1, 16),
                        binding_Keys[16].Type, Convert.ToByte(binding_Keys[16].Value_0, 16),Convert.ToByte(binding_Keys[16].Value_1, 16),
                        3,0,1 //滚轮方向正常
                        };
                        // A fetched settingid is stored without a length check, so this is where a
                        // wrong length stops the write.
                        if (Config.Configs.MouseButton.settingid == null ||Config.Configs.MouseButton.settingid.Length != 16)
                        {
                            return "错误，没有settingid";
                        }
                        Array.Resize(ref binding_Keys, 20);

                        // The whole slot array goes out with the settingid. ChangeMch20 runs
                        // first, then ChangeMch20Once; the raw packet is sent only when
                        // ChangeMch20Once returns null.
                        var chaneMch = new MchPage20() { settingbuff = binding_Keys, settingid = Config.Configs.MouseButton.settingid };
                        chaneMch.ChangeMch20();
                        if (chaneMch.ChangeMch20Once() == null)
                        {
                            // Up to three attempts. The first write whose result has no HasError
                            // returns null at once, so no further tries follow a success.
                            for (var i = 0; i < 3; i++)
                            {

                                var r = Communication.WriteBuff(deviceId, byt);
                                if (r.HasError is false)
                                {
                                    return null;
                                }
                            }
                        }
                        // All three attempts failed, or the page change did not succeed.
                        return "写入失败";
                    });
                    // Blocks this thread until the task ends. MainPage calls this method from a
                    // thread-pool task, so the UI thread is not the one that waits.
                    return cc.Result;
                }
            }
            catch (Exception ex)
            {
                // Covers errors thrown before the task starts and those rethrown by Result. For
                // the latter the text is the AggregateException's own message.
                return ex.Message;
            }
        }
        #endregion
    }
}
