/*
 * Shows a window listing five supported mouse models and their receivers, and keeps the shared
 * Config.MouseDevices collection in sync with what the native HidMouseList library reports.
 * Window_Loaded first registers the notification handlers and the native JSON and hotplug
 * callbacks, then builds the model list, then opens the devices. Replies arrive in JsonCallBack,
 * which is marshalled to the UI thread and fills in device ids, versions, link mode, battery and
 * DPI, then tells model pages about changes through CZNotification messages. Clicking a model card
 * opens that model's page in MainFrame. Closing the window only hides it to the tray. Changing the
 * language swaps the merged resource dictionary and rewrites the language line of
 * systemsetting.ini.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ML9Driver.Common;

namespace ML9Driver
{
    /// <summary>
    /// DeviceListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceListWindow : HandyControl.Controls.Window
    {
        /// <summary>
        /// Counter that InitDevice increments before use and formats as "00", so the five
        /// InitMouseList calls produce tags "01" to "05" in call order; JumpToTarget relies on
        /// exactly those strings.
        /// </summary>
        private int deviceTag = 0;

        /// <summary>
        /// Kept in a field so the delegate stays referenced for as long as the window lives,
        /// because the native library holds a pointer to it after set_recv_callback_json.
        /// </summary>
        HidMouseList.callback_json jsonCallBack;

        /// <summary>
        /// Held in a field for the same reason as jsonCallBack, since set_hotplug_cb keeps a
        /// pointer to this delegate.
        /// </summary>
        HidMouseList.HotplugCallback hotplugCallBack;

        /// <summary>
        /// Shared ExpandoObject carrying devicePID and remove. HotplugCallBack and ReportDataBack
        /// each replace it, and ChangeDeviceStatus posts whatever it holds last as the
        /// DEVICEREFRESH payload.
        /// </summary>
        dynamic hotplugObj;

        /// <summary>
        /// Filled by InitDevice with each model's mouse PID, in the same order as
        /// Config.MouseDevices.
        /// </summary>
        private List<int> ListMousePID = new List<int>();

        /// <summary>
        /// Filled by InitDevice with each model's receiver PID, parallel to ListMousePID.
        /// </summary>
        private List<int> ListDonglePID = new List<int>();

        public DeviceListWindow()
        {
            InitializeComponent();

            // When the app starts for the tray, the window opens minimized; Window_Loaded then
            // hides it and puts it back to Normal, so a later Show opens at full size.
            if(App.toTray)
            {
                this.WindowState = WindowState.Minimized;
            }
            else
            {
                this.WindowState = WindowState.Normal;
            }

            // The WndProc hook needs a window handle, which only exists once SourceInitialized has
            // fired.
            this.SourceInitialized += win_SourceInitialized;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var Interop = new WindowInteropHelper(this);
            var HWND = Interop.Handle;

            this.lbl_ver.Content = Config.SelfVer;

            // Order matters: handlers and callbacks must exist before GetOpenMouseList triggers
            // replies, and InitLanguaue's CHANGELANGUAUE post needs the handler added here.
            AddNotifications();

            AddDeviceCallBack();

            InitMainView();

            // Config.MouseDevices must be rebuilt before GetOpenMouseList, because the replies it
            // triggers are matched against that collection by PID.
            InitMouseList();

            GetOpenMouseList();

            InitLanguaue();

            if (App.toTray)
            {
                // Calls the close handler directly with a fresh CancelEventArgs, which adds the
                // tray icon and hides the window without closing it.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    System.ComponentModel.CancelEventArgs args = new System.ComponentModel.CancelEventArgs();
                    Window_Closing(this, args);   
                }));

                this.WindowState = WindowState.Normal;

                // Cleared so that later Loaded events or app logic no longer treat the window as
                // tray-started.
                App.toTray = false;
            }
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when the window becomes visible; a non-empty Config.LatestVer is taken to
            // mean a newer version is known, so the update icon is shown.
            if((bool)e.NewValue)
            {
                if(Config.LatestVer.Length!=0)
                {
                    this.Img_Update.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Img_Update.Visibility = Visibility.Collapsed;
                }
            }
        }

        #region CZNotification

        private void AddNotifications()
        {
            // GOBACK can be posted from any thread, so the switch from the model page back to the
            // device list goes through the dispatcher.
            CZNotification.Add("GOBACK", new Action<object>((obj) =>
            {
                this.Dispatcher.Invoke(new Action(() => {
                    this.MainFrame.Visibility = Visibility.Collapsed;

                    this.Grid_DeviceList.Visibility = Visibility.Visible;
                }));
            }));

            // Reposted by InitLanguaue and by the language combo box; each post reloads the
            // resource dictionary and rewrites the ini file in ChangeLanguaue.
            CZNotification.Add("CHANGELANGUAUE", new Action<object>((obj) =>
            {
                this.ChangeLanguaue();
            }));
        }

        #endregion

        #region init

        private void InitMainView()
        {
            this.MainFrame.Visibility = Visibility.Collapsed;
            this.Grid_DeviceList.Visibility = Visibility.Visible;

            // The no-device panel starts visible; GetOpenMouseList hides it only if at least one
            // device opens.
            this.grid_NoDevice.Visibility = Visibility.Visible;
        }

        private void InitMouseList()
        {
            // A new collection is created on every call, so a second call would also add five more
            // PIDs to the PID lists and continue the tags from "06".
            Config.MouseDevices = new ObservableCollection<Config.Device>();
            // Each call passes the model name, the wired mouse PID, the receiver PID and the
            // vendor id; for example the first entry becomes tag "01" with mouse PID 0x23 and
            // receiver PID 0x24.
            Config.MouseDevices.Add(InitDevice("ML903 NearLink", 0x23, 0x24, Config.DeviceSolution.HISILICON, 0x369B));
            Config.MouseDevices.Add(InitDevice("ML903 S NearLink", 0x113, 0x134, Config.DeviceSolution.HISILICON, 0x369B));
            Config.MouseDevices.Add(InitDevice("Zero ML9", 0xF3, 0x114, Config.DeviceSolution.HISILICON, 0x369B));
            Config.MouseDevices.Add(InitDevice("ML4 NearLink", 0xC1, 0x1C4, Config.DeviceSolution.HISILICON, 0x369B));
            Config.MouseDevices.Add(InitDevice("ML903se NearLink", 0x1E3, 0x234, Config.DeviceSolution.HISILICON, 0x369B));
            // Binding the list to the shared collection lets later property changes on each
            // Config.Device appear on the cards without rebinding.
            this.items_Mouse.ItemsSource = Config.MouseDevices;
        }

        private Config.Device InitDevice(string name, int mousepid, int donglepid, Config.DeviceSolution solution, int vid)
        {
            // Incremented before formatting, so the first device is "01", not "00".
            deviceTag++;

            ListMousePID.Add(mousepid);

            ListDonglePID.Add(donglepid);

            Config.Device device = new Config.Device();
            device.deviceTag = deviceTag.ToString("00");
            device.name = name;
            device.solution = solution;
            device.vid = vid;

            Config.DeviceInfo mousedeviceinfo = new Config.DeviceInfo();
            mousedeviceinfo.type = Config.DeviceType.Mouse;
            mousedeviceinfo.pid = mousepid;
            // Workmode 0 and deviceId 0 are the "not present" values that HotplugCallBack and
            // ReportDataBack test for.
            mousedeviceinfo.workmode = 0;
            mousedeviceinfo.ver = "";
            device.mainDeviceInfo = mousedeviceinfo;

            Config.DeviceInfo donglediviceinfo = new Config.DeviceInfo();
            donglediviceinfo.type = Config.DeviceType.Dongle;
            donglediviceinfo.pid = donglepid;
            donglediviceinfo.workmode = 0;
            donglediviceinfo.ver = "";
            device.dongleDeviceInfo = donglediviceinfo;

            device.battery = 0;

            device.isConnect = false;

            // A device starts disconnected and disabled until RefreshMouseList or ReportDataBack
            // sees it.
            device.isEnable = false;
            // The image is chosen by exact name; "ML4 NearLink" and any unknown name share the
            // ML903 picture.
            switch (name)
            {
                case "ML903 NearLink":
                    device.imgPath = Config.GetImageSource(new Uri(System.Environment.CurrentDirectory + @"/Image/mouse_ML903.png", UriKind.Relative));                   
                    break;
                case "ML903 S NearLink":
                    device.imgPath = Config.GetImageSource(new Uri(System.Environment.CurrentDirectory + @"/Image/mouse_ML903S.png", UriKind.Relative));
                    break;
                case "Zero ML9":
                    device.imgPath = Config.GetImageSource(new Uri(System.Environment.CurrentDirectory + @"/Image/mouse_ML9Mini.png", UriKind.Relative));
                    break;
                case "ML4 NearLink":
                    device.imgPath = Config.GetImageSource(new Uri(System.Environment.CurrentDirectory + @"/Image/mouse_ML903.png", UriKind.Relative));
                    break;
                case "ML903se NearLink":
                    device.imgPath = Config.GetImageSource(new Uri(System.Environment.CurrentDirectory + @"/Image/mouse_ML903SE.png", UriKind.Relative));
                    break;
                default:
                    device.imgPath = Config.GetImageSource(new Uri(System.Environment.CurrentDirectory + @"/Image/mouse_ML903.png", UriKind.Relative));
                    break;
            }
            return device;
        }

        #endregion

        #region Device Phase

        private void AddDeviceCallBack()
        {
            // Both registrations run on the UI thread from Window_Loaded, so the 300 ms sleeps
            // here delay the first display of the window.
            this.jsonCallBack = new HidMouseList.callback_json(JsonCallBack);

            Thread.Sleep(300);

            HidMouseList.set_recv_callback_json(this.jsonCallBack);

            GC.KeepAlive(jsonCallBack);

            this.hotplugCallBack = new HidMouseList.HotplugCallback(HotplugCallBack);

            Thread.Sleep(300);

            // The hotplug filter holds one value, 0x369B, the same number InitDevice stores as vid
            // for every model.
            int[] _pids = new int[] {
                0x369B,
            };
            HidMouseList.set_hotplug_cb(_pids, _pids.Length, this.hotplugCallBack);

            GC.KeepAlive(this.hotplugCallBack);
        }

        /// <summary>
        /// 设备插拔回调
        /// </summary>
        /// <param name="data"></param>
        public void HotplugCallBack(StringBuilder data)
        {
            // Handles plug and unplug events from the native library. The last four characters of
            // the text are read as a hex PID. A removal clears that half of the matching model
            // entry and posts DEVICEREFRESH. Any other event reopens all devices through
            // GetOpenMouseList. Config.MouseDevices is changed here without going through the
            // dispatcher.
            Thread.Sleep(300);

            LogHelper.logInfo(string.Format("HotplugCallBack: {0}", data));

            // While firmware is being updated every hotplug event is dropped, so the model entries
            // are not changed under the updater.
            if (Config.isFwUpdating)
                return;

            //检测903Mini是否进入FW模式
            if (data.ToString().ToUpper().Contains("369B_0114"))
            {
                // The text for PID 0x114, the Zero ML9 receiver in GetOpenMouseList's table, sets
                // or clears is903MiniDongleConnect on add or remove; other text leaves the flag
                // untouched.
                if (data.ToString().ToUpper().Contains("ADDING"))
                {
                    Config.is903MiniDongleConnect = true;
                }
                else if(data.ToString().ToUpper().Contains("REMOVING"))
                {
                    Config.is903MiniDongleConnect = false;
                }
            }
            // For example, text ending in "0134" gives pid 0x134 = 308, the ML903 S receiver. Text
            // shorter than four characters throws ArgumentOutOfRangeException, and non-hex text
            // throws FormatException.
            string pidString = data.ToString().Substring(data.ToString().Length - 4, 4);
            int pid= Convert.ToInt32(pidString, 16);

            this.hotplugObj = new ExpandoObject();
            this.hotplugObj.devicePID = pid;

            if (data.ToString().ToUpper().StartsWith("REMOVING"))
            {
                // Setting the flag false here means the ChangeDeviceStatus call below always posts
                // DEVICEREFRESH on a removal.
                Config.isUsbConnect = false;
                foreach (Config.Device item in Config.MouseDevices)
                {
                    // Only the first model whose mouse or receiver PID matches is changed. The
                    // device stays enabled while the other half still has a non-zero workmode, and
                    // stays connected while the other half still has a deviceId. For example, if
                    // the receiver is removed while the mouse reports workmode 2, isEnable is
                    // kept.
                    if (item.mainDeviceInfo.pid == pid)
                    {
                        item.mainDeviceInfo.deviceId = 0;
                        item.mainDeviceInfo.workmode = 0;
                        if (item.dongleDeviceInfo.workmode == 0)
                        {
                            item.isEnable = false;
                        }
                        if (item.dongleDeviceInfo.deviceId == 0)
                        {
                            item.isConnect = false;
                        }
                        break;
                    }
                    else if (item.dongleDeviceInfo.pid == pid)
                    {
                        item.dongleDeviceInfo.deviceId = 0;
                        item.dongleDeviceInfo.ver = "";
                        item.dongleDeviceInfo.workmode = 0;
                        if (item.mainDeviceInfo.workmode == 0)
                        {
                            item.isEnable = false;
                        }
                        if (item.mainDeviceInfo.deviceId == 0)
                        {
                            item.isConnect = false;
                        }
                        break;
                    }
                }
                this.hotplugObj.remove = true;
                ChangeDeviceStatus();
            }
            else
            {
                this.hotplugObj.remove = false;
                // Anything that does not start with REMOVING causes a full reopen; the resulting
                // list is processed later in JsonCallBack.
                GetOpenMouseList();
            }
        }

        /// <summary>
        /// 设备数据回调
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public void JsonCallBack(StringBuilder s)
        {
            // Handles every JSON message from the library. The text is first read only as
            // CommandText to get the command name, then read again as the type that command needs.
            // All work runs inside Dispatcher.Invoke, so the calling thread waits until the UI
            // thread has finished.
            if (Config.isFwUpdating)
                return;

            Thread.Sleep(300);

            this.Dispatcher.Invoke(new Action(() =>
            {
                string data = s.ToString();

                LogHelper.logInfo(data);
                CommandText commandText = Newtonsoft.Json.JsonConvert.DeserializeObject<CommandText>(data);
                switch (commandText.CommandName)
                {
                    case "get_opened_devlist":
                        DeviceRevision deviceRevision = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceRevision>(data);
                        if (deviceRevision.OpenedDevList != null)
                        {
                            foreach (DeviceInfo item in deviceRevision.OpenedDevList)
                            {
                                // For the ML903 receiver (0x0024), a revision like "0x0105" gives
                                // "01" from the two characters before the last two, and "05" = 5
                                // from the last two; 5 < 6 sets is903MiniDongleConnect. "0x0106"
                                // leaves the flag as it was.
                                if (item.PID.Contains("0x0024"))
                                {
                                    string version = item.Revision.Substring(item.Revision.Length - 4, 2);
                                    if (version == "01")
                                    {
                                        string currVersions = item.Revision.Substring(item.Revision.Length - 2);
                                        int currVersionsHex = Convert.ToInt32(currVersions, 16);
                                        if (currVersionsHex < 6)
                                        {
                                            Config.is903MiniDongleConnect = true;
                                        }
                                    }
                                }
                                // Mouse PIDs count as a USB cable connection and any other PID
                                // does not. The flag is overwritten for each item, so the last
                                // item decides; for example a list of 0x0023 then 0x0024 ends with
                                // isUsbConnect false.
                                switch (item.PID)
                                {
                                    case "0x0023":
                                    case "0x00f3":
                                    case "0x0113":
                                    case "0x00c1":
                                    case "0x01e3":
                                        Config.isUsbConnect = true;
                                        break;
                                    default:
                                        Config.isUsbConnect = false;
                                        break;
                                }
                            }
                        }
                        LogHelper.logInfo("get_opened_devlist");
                        // The same text is parsed a third time as DeviceList; empty or missing
                        // lists skip the update, so entries from earlier replies keep their
                        // values.
                        DeviceList deviceList = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceList>(data);
                        if (deviceList.OpenedDevices != null && deviceList.OpenedDevices.Count > 0)
                        {
                            LogHelper.logInfo(string.Format("{0}个设备", deviceList.OpenedDevices.Count));
                            OpenedMouseDataBack(deviceList);
                        }
                        break;
                    case "report_device_status":
                        LogHelper.logInfo("ReportWorkMode");
                        DeviceNearLinkWorkMode deviceWorkmode = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceNearLinkWorkMode>(data);
                        // Link-mode reports are used only while no mouse is on USB, and only then
                        // do they update the entries and post DEVICEREFRESH.
                        if (deviceWorkmode != null && Config.isUsbConnect == false)
                        {
                            ReportDataBack(deviceWorkmode);
                            ChangeDeviceStatus();
                        }
                        break;
                    case "Special_key_report":
                        LogHelper.logInfo("Special_key_report");
                        PresetText presetText = Newtonsoft.Json.JsonConvert.DeserializeObject<PresetText>(data);
                        if (presetText != null)
                        {
                            // Only key type 0x06 is forwarded; the return leaves the whole
                            // dispatched action, so nothing else runs for this message.
                            if (presetText.KeyType != "0x06")
                            {
                                return;
                            }
                            dynamic PresetTextObj = new ExpandoObject();
                            PresetTextObj.deviceId = Convert.ToInt32(presetText.DeviceId,16);
                            // Both values drop their "0x" prefix and "00" is appended; for example
                            // KeyType "0x06" and KeyCode "0x1A" give "061A00".
                            PresetTextObj.keycode = presetText.KeyType.Substring(2)+presetText.KeyCode.Substring(2)+"00";
                            CZNotification.Post("PRESETTEXT", PresetTextObj);
                        }                                               
                        break;
                }
            }));
        }

        /// <summary>
        /// 获取当前打开的设备
        /// </summary>
        private void GetOpenMouseList()
        {
            // Opens every known mouse and receiver through the native library and switches between
            // the no-device panel and the device list. Its contents come back later as a
            // get_opened_devlist JSON message. It is called on the UI thread from Window_Loaded
            // and from the hotplug callback, so all UI changes go through Dispatcher.Invoke, which
            // runs inline when already on the UI thread. Each row pairs with an InitMouseList
            // entry: the mouse PID is followed by its receiver PID.
            int[,] pidArray = new int[10, 6] {
                //nearLink(VID+PID+Usage_page+Usage+usb_polling+nearlink_polling)
                {0x369B, 0x113, 0xFFA0, 0x02, 0xA1, 0xA0},//ML903S
                {0x369B, 0x134, 0xFFA0, 0x02, 0xA1, 0xA0},//ML903S接收器
                {0x369B, 0x23, 0xFFA0, 0x02, 0xA1, 0xA0},//ML903
                {0x369B, 0x24, 0xFFA0, 0x02, 0xA1, 0xA0},//ML903接收器
                {0x369B, 0xF3, 0xFFA0, 0x02, 0xA1, 0xA0},//Mini
                {0x369B, 0x114, 0xFFA0, 0x02, 0xA1, 0xA0},//Mini接收器
                {0x369B, 0xC1, 0xFFA0, 0x02, 0xA1, 0xA0},//ML4
                {0x369B, 0x1C4, 0xFFA0, 0x02, 0xA1, 0xA0},//ML4接收器
                {0x369B, 0x1E3, 0xFFA0, 0x02, 0xA1, 0xA0},//ML903SE
                {0x369B, 0x234, 0xFFA0, 0x02, 0xA1, 0xA0},//ML903SE接收器
            };
            // GetUpperBound(0) is the last row index, so adding one gives the row count, 10 here.
            int pidCount = pidArray.GetUpperBound(0) + 1;

            Thread.Sleep(300);

            int result = HidMouseList.devices_open(pidArray, pidCount);
            Thread.Sleep(300);
            LogHelper.logInfo(string.Format("devices_open result: {0}", result));
            //判断无设备,获取打开设备列表
            int devicecount = HidMouseList.get_opened_dev_count();
            LogHelper.logInfo(string.Format("get_opened_dev_count: {0}", devicecount));

            this.Dispatcher.Invoke(new Action(() =>
            {
                // The no-device state is shown first on every call, so a reopen that finds nothing
                // leaves the no-device panel visible.
                this.grid_NoDevice.Visibility = Visibility.Visible;
                this.stack_deviceList.Visibility = Visibility.Collapsed;
                this.img_logo.Visibility = Visibility.Collapsed;
            }));
            if (devicecount == 0)
            {
                return;
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                this.grid_NoDevice.Visibility = Visibility.Collapsed;
                this.stack_deviceList.Visibility = Visibility.Visible;
                this.img_logo.Visibility = Visibility.Visible;
            }));
            // Asks the library to report the opened devices; the list itself is handled in
            // JsonCallBack's get_opened_devlist case, not from this return value.
            int devicelist = HidMouseList.get_opened_devlist();
            LogHelper.logInfo(string.Format("get_opened_devlist: {0}", devicelist));
        }

        /// <summary>
        /// 解析设备数据
        /// </summary>
        /// <param name="deviceList"></param>
        private void OpenedMouseDataBack(DeviceList deviceList)
        {
            // Reached from JsonCallBack, which already runs on the UI thread, so this Invoke runs
            // inline. For each opened device it reads the PID and id as hex, builds a four-part
            // version string, and updates the matching entry. It then calls get_tlv for that
            // device id.
            this.Dispatcher.Invoke(new Action(() =>
                {
                    foreach (DeviceInfo item in deviceList.OpenedDevices)
                    {
                        if (item.PID == null)
                            continue;
                        
                        int pid = Convert.ToInt32(item.PID, 16);
                        // DeviceId is trimmed and its first two characters, the "0x" prefix, are
                        // dropped before hex parsing.
                        int deviceId = Convert.ToInt32(item.DeviceId.Trim().Substring(2), 16);
                        string ver;
                        if (item.PID.EndsWith("4"))
                        {
                            byte[] firware = new byte[4];
                            if (item.PID.ToLower().Contains("01c4"))
                            {
                                firware[0] = Convert.ToByte(item.Revision.Substring(0x02, 0x02), 16);
                                firware[1] = 0;
                                firware[2] = Convert.ToByte(item.Revision.Substring(0x04), 16);
                                firware[3] = 0;
                            }
                            else
                            {
                                firware[0] = Convert.ToByte(item.Revision.Substring(0x02, 0x02), 16);
                                firware[1] = Convert.ToByte(item.Revision.Substring(0x04), 16);
                                firware[2] = 0;
                                firware[3] = 0;
                            }
                            ver = string.Join(".", firware);
                        }
                        else if(item.PID.Contains("01e3"))
                        {
                            byte[] firware = new byte[4];

                            firware[0] = Convert.ToByte(item.Revision.Substring(0x02, 0x02), 16);
                            firware[1] = Convert.ToByte(item.Revision.Substring(0x04), 16);
                            firware[2] = 0;
                            firware[3] = 0;

                            ver = string.Join(".", firware);
                        }
                        else
                        {
                            byte[] firware = new byte[4];

                            firware[0] = Convert.ToByte(item.Revision.Substring(2, 1), 16);
                            firware[1] = Convert.ToByte(item.Revision.Substring(3, 1), 16);
                            firware[2] = Convert.ToByte(item.Revision.Substring(4), 16);
                            firware[3] = 0;

                            ver = string.Join(".", firware);
                        }
                        // The same "ends in 4" rule decides whether the mouse half or the receiver
                        // half of an entry is updated.
                        bool isMain = item.PID.EndsWith("4") ? false : true;

                        RefreshMouseList(isMain, pid, deviceId, ver);

                        int tlvResult = HidMouseList.get_tlv(deviceId);
                        System.Console.WriteLine(string.Format("get_tlv result:{0}", tlvResult));
                    }
                }));
        }

        /// <summary>
        /// 获取deviceray数据返回
        /// </summary>
        /// <param name="deviceWorkmode"></param>
        private void ReportDataBack(DeviceNearLinkWorkMode deviceWorkmode)
        {
            // Applies a link status report to every entry whose mouse or receiver device id
            // matches. It sets workmode, enabled state, version, battery and the last hotplugObj.
            // It posts RATE and CURRENTDPILEVEL for the model pages. devicePID starts at 0, so it
            // stays 0 if nothing matches.
            this.hotplugObj = new ExpandoObject();
            this.hotplugObj.devicePID = 0;
            int intDeviceId = Convert.ToInt32(deviceWorkmode.DeviceId.TrimStart(' ').TrimEnd(' '), 16);
            foreach (Config.Device item in Config.MouseDevices)
            {
                if (item.mainDeviceInfo.deviceId != intDeviceId && item.dongleDeviceInfo.deviceId != intDeviceId)
                {
                    continue;
                }

                byte[] dataString = new byte[deviceWorkmode.ReportData.Count];
                for (int c = 0; c < deviceWorkmode.ReportData.Count; c++)
                {
                    // Each report entry is a hex string turned into one byte. The reads below go
                    // up to index 17, so a shorter report throws IndexOutOfRangeException.
                    dataString[c] = Convert.ToByte(deviceWorkmode.ReportData[c], 16);
                }
                int hostLinkModeIndex = dataString[1];

                //索引1为主机连接状态，为0时表示主机收不到数据
                if (item.mainDeviceInfo.deviceId == intDeviceId)
                {
                    // If the mouse and the receiver share the id, both workmodes are set and the
                    // receiver PID ends up in hotplugObj, because it is written last.
                    item.mainDeviceInfo.workmode = hostLinkModeIndex;
                    this.hotplugObj.devicePID = item.mainDeviceInfo.pid;
                }
                if (item.dongleDeviceInfo.deviceId == intDeviceId)
                {
                    item.dongleDeviceInfo.workmode = hostLinkModeIndex;
                    this.hotplugObj.devicePID = item.dongleDeviceInfo.pid;
                }
                if (hostLinkModeIndex != 0)
                {
                    item.isEnable = true;
                    byte[] deviceVer = new byte[4];
                    for (int ver = 14; ver <= 17; ver++)
                    {
                        deviceVer[ver - 14] = dataString[ver];
                    }
                    if (deviceVer[1] != 0)
                    {
                        deviceVer[2] = 0;
                        deviceVer[3] = 0;
                    }
                    else if (deviceVer[2] != 0)
                    {
                        deviceVer[3] = 0;
                    }
                    // The version is always stored on the mouse half, even when the report came
                    // through the receiver's id.
                    item.mainDeviceInfo.ver = string.Join(".", deviceVer);
                    //设备deviceID
                    dynamic deviceInfoObj = new ExpandoObject();
                    deviceInfoObj.deviceId = intDeviceId;

                    //判断2.4G/wifi模式
                    if (hostLinkModeIndex == 2)
                    {
                        // Link mode 2 is reported as not wifi, and every other non-zero mode as
                        // wifi; the same deviceInfoObj is posted in both cases.
                        deviceInfoObj.isWifi = false;
                        CZNotification.Post("RATE", deviceInfoObj);
                    }
                    else
                    {
                        deviceInfoObj.isWifi = true;
                        CZNotification.Post("RATE", deviceInfoObj);
                    }
                    //电池电量
                    if (dataString[7] != 0)
                    {
                        // A zero battery byte is ignored, so the last non-zero level is kept.
                        item.battery = dataString[7];
                    }
                    this.hotplugObj.remove = false;
                }
                else
                {
                    item.isEnable = false;
                    this.hotplugObj.remove = true;
                }
                //dpi
                if (dataString[10] != 0)
                {
                    // A zero DPI byte means no level is posted; otherwise the level is made
                    // zero-based, so byte 3 posts curDPI 2.
                    dynamic DPIObj = new ExpandoObject();
                    DPIObj.deviceId = intDeviceId;
                    DPIObj.curDPI = dataString[10] - 1;
                    CZNotification.Post("CURRENTDPILEVEL", DPIObj);
                }
            }
        }

        /// <summary>
        /// 刷新鼠标列表
        /// </summary>
        /// <param name="isMain"></param>
        /// <param name="pid"></param>
        /// <param name="deviceId"></param>
        /// <param name="sVer"></param>
        private void RefreshMouseList(bool isMain, int pid, int deviceId, string sVer)
        {
            // Updates only the first entry whose mouse or receiver PID matches. A mouse gets
            // workmode 2 and is enabled at once. A receiver only gets its id, version and the
            // connected flag, and stays disabled until a report sets isEnable.
            foreach (Config.Device item in Config.MouseDevices)
            {
                if (isMain)
                {
                    if (item.mainDeviceInfo.pid == pid)
                    {
                        item.mainDeviceInfo.deviceId = deviceId;
                        item.mainDeviceInfo.ver = sVer;
                        item.mainDeviceInfo.workmode = 2;
                        item.isConnect = true;
                        item.isEnable = true;
                        break;
                    }
                }
                else
                {
                    if (item.dongleDeviceInfo.pid == pid)
                    {
                        item.dongleDeviceInfo.deviceId = deviceId;
                        item.dongleDeviceInfo.ver = sVer;
                        item.isConnect = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 检测数据有线和无线状态
        /// </summary>
        private void ChangeDeviceStatus()
        {
            // DEVICEREFRESH carries hotplugObj and is posted only when no mouse is on USB;
            // JsonCallBack reaches this only in that case anyway.
            if(Config.isUsbConnect == false)//主机
            {
                //刷新数据
                CZNotification.Post("DEVICEREFRESH", hotplugObj);
            }
        }

        #endregion

        #region device status

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Border border = (Border)sender;
            // The card's Tag must hold the device's deviceTag string ("01" to "05") for
            // JumpToTarget to find it.
            JumpToTarget(border.Tag.ToString());
        }

        private void JumpToTarget(string tag)
        {
            this.MainFrame.Visibility = Visibility.Visible;
            this.img_logo.Visibility = Visibility.Visible;
            this.Grid_DeviceList.Visibility = Visibility.Collapsed;
            // Find returns null if no entry has this tag; the page constructors then receive null.
            Config.Device device = Config.MouseDevices.ToList<Config.Device>().Find(delegate (Config.Device d)
            {
                return d.deviceTag == tag;
            });
            // Tags follow InitMouseList's order: "04" is the ML4 entry and "05" the ML903se entry.
            // An unknown tag shows the empty frame without navigating.
            switch (tag)
            {
                case "01":
                    MainFrame.NavigationService.Navigate(new ML903NearLink.MainPage(device));
                    break;
                case "02":
                    MainFrame.NavigationService.Navigate(new ML903SNearLink.MainPage(device));
                    break;
                case "03":
                    MainFrame.NavigationService.Navigate(new ML9MiniNearLink.MainPage(device));
                    break;
                case "04":
                    MainFrame.NavigationService.Navigate(new IxmeNia.MainPage(device));
                    break;
                case "05":
                    MainFrame.NavigationService.Navigate(new TorroBex.MainPage(device));
                    break;
            }
        }

        private void Navigation_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back) 
            {
                // Back navigation in the frame is always cancelled; returning to the list happens
                // only through the GOBACK notification.
                e.Cancel = true;
            }
        }

        #endregion

        private void cb_languaue_change_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {                
                // Display names map to culture codes, and anything unrecognised falls back to
                // "en-us".
                switch (e.AddedItems[0])
                {
                    case "English":
                        Config.language = "en-us";
                        break;
                    case "中文":
                        Config.language = "zh-cn";
                        break;
                    case "Русский":
                        Config.language = "ru-ru";
                        break;
                    default:
                        Config.language = "en-us";
                        break;
                }

                // CHANGELANGUAUE reloads the dictionary and rewrites the ini file; the following
                // posts let pages redraw their device data and preset key names with the new
                // strings.
                CZNotification.Post("CHANGELANGUAUE", true);

                CZNotification.Post("DEVICEREFRESH", true);

                #region 宏自定义键名称刷新

                CZNotification.Post("PRESETTEXT", true);

                #endregion
            }
        }

        private void InitLanguaue()
        {
            this.cb_languaue_change.Items.Clear();
            this.cb_languaue_change.Items.Add("English");
            this.cb_languaue_change.Items.Add("中文");
            this.cb_languaue_change.Items.Add("Русский");
            // An unknown stored language leaves nothing selected (index -1), but CHANGELANGUAUE is
            // still posted so the stored language's dictionary is loaded.
            switch (Config.language)
            {
                case "en-us":
                    this.cb_languaue_change.SelectedIndex = 0;
                    break;
                case "zh-cn":
                    this.cb_languaue_change.SelectedIndex = 1;
                    break;
                case "ru-ru":
                    this.cb_languaue_change.SelectedIndex = 2;
                    break;
                default:
                    this.cb_languaue_change.SelectedIndex = -1;
                    break;
            }

            CZNotification.Post("CHANGELANGUAUE", true);
        }

        private void Lbl_CheckVer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The update check's callback may run off the UI thread, so the UI work is queued with
            // BeginInvoke.
            Config.CheckUpdate((result) => {

                if (result)
                {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        this.Img_Update.Visibility = Visibility.Visible;

                        // The version shown is LatestVer with its installer prefix and ".exe"
                        // removed; for example "ML903-NearLink Install 1.2.3.exe" shows "1.2.3".
                        // Choosing OK starts the download and then ends the process.
                        MessageBoxDemo.Components.MessageBoxHelper.Ask(string.Format(Application.Current.Resources["about_update_confirm"] as string, Config.LatestVer.Replace("ML903-NearLink Install ","").Replace(".exe","")), Universal.LanguageString("tips"), (MessageBoxResult callback) =>
                        {
                            if (callback == MessageBoxResult.OK)
                            {                               
                                Config.DownloadLatest();
                                System.Environment.Exit(0);
                            }
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OKCancel);
                    }));
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() => {

                        this.Img_Update.Visibility = Visibility.Collapsed;

                        MessageBoxDemo.Components.MessageBoxHelper.Info(Universal.LanguageString("about_latest"), Universal.LanguageString("tips"), (MessageBoxResult callback) =>
                        {
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }));
                }
            });
        }

        private void win_SourceInitialized(object sender, EventArgs e)
        {
            System.Windows.Interop.HwndSource source = PresentationSource.FromVisual((System.Windows.Media.Visual)this) as HwndSource;
            if (source != null)
            {
                // The hook is added once, after the native window exists, and lets the window
                // react to WM_PROCESSISRUNNING.
                source.AddHook(WndProc);
            }
        }

        public const int WM_PROCESSISRUNNING = 0x465;

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_PROCESSISRUNNING:
                    // On this message the hidden or minimized window is shown and restored.
                    // handled is not set, so the message also goes on to default processing.
                    this.Show();
                    this.WindowState = WindowState.Normal;
                    break;
                default:
                    break;
            }

            return IntPtr.Zero;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every close request is cancelled and turned into hide-to-tray, so this window never
            // closes through the normal close path.
            App.AddTrayIcon();
            this.Hide();
            e.Cancel = true;
        }

        private void ChangeLanguaue()
        {
            // The pack URI is built from Config.language and must equal the Source.OriginalString
            // of a merged dictionary exactly to be found below.
            var requestedCulture = @"pack://application:,,,/ML903-NearLink Driver;component/Languages/" + Config.language + ".xaml";

            List<ResourceDictionary> dictionaryList = new List<ResourceDictionary>();
            foreach (ResourceDictionary dictionary in System.Windows.Application.Current.Resources.MergedDictionaries)
            {
                // Only dictionaries whose source names one of the three culture codes are
                // candidates.
                if (dictionary.Source.ToString().Contains("en-us") || dictionary.Source.ToString().Contains("zh-cn") || dictionary.Source.ToString().Contains("ru-ru"))
                {
                    dictionaryList.Add(dictionary);
                }
            }

            Config.resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            Application.Current.Resources.MergedDictionaries.Remove(Config.resourceDictionary);
            // Removing and re-adding moves the chosen dictionary to the end of MergedDictionaries,
            // where WPF looks first, so its strings override the other languages.
            Application.Current.Resources.MergedDictionaries.Add(Config.resourceDictionary);


            string app_path = AppDomain.CurrentDomain.BaseDirectory + @"\systemsetting.ini";            
            // The whole file is lowercased and rewritten, so every line loses its original casing,
            // not only the language line.
            string strs = System.IO.File.ReadAllText(app_path).ToLower();
            // Newlines are dropped and the text split on carriage returns; for example
            // "[setting]\r\nlanguage=en-us\r\n" becomes "[setting]", "language=en-us" and a final
            // empty string.
            string[] str = strs.Replace("\n","").Split('\r');
            string filter = "language=";
            string iniInfo = "";
            foreach (string i in str)
            {
                // Every line containing "language=" is replaced by the current code; the others
                // are kept with "\r\n". In the example the output is
                // "[setting]\r\nlanguage=zh-cn\r\n\r\n", one line longer than the input.
                if (!i.Contains(filter))
                {
                    iniInfo += (i + "\r\n");
                }
                else
                {
                    iniInfo += (filter + Config.language + "\r\n");
                }
            }
            System.IO.File.WriteAllText(app_path, iniInfo);
        }
    }
}
