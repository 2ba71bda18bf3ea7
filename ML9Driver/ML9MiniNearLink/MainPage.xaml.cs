/*
 * Hosts the settings screen for one connected mouse: a side list picks a sub-page shown in the
 * inner Navigation frame, and OK/Default buttons push or reset that sub-page's settings through
 * JsonData on a worker thread. Page_Loaded subscribes to CZNotification messages that enable or
 * disable controls, refresh device state, or act on a button keycode sent by the device. The
 * connection flags in Common.Config are recomputed by GetCurrentDeviceStatus and then read by
 * RefreshConnectStatus and RefreshBattery, so that call must come first. Btn_Back_Click removes
 * the subscriptions and hands control back with a GOBACK post.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Threading;
using HandyControl.Tools.Extension;
using ML9Driver;
using ML9MiniNearLink.Common;
using Button = System.Windows.Controls.Button;
using Ellipse = System.Windows.Shapes.Ellipse;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace ML9MiniNearLink
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// Static, so every MainPage instance shares it; it makes EnterPresetText calls take turns,
        /// one clipboard-and-paste at a time.
        /// </summary>
        static readonly object lockTxt = new object();



        /// <summary>
        /// Win32 keyboard input call, used by PressKey to inject a key down or key up event.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        HandyControl.Controls.SideMenuItem sideMenuItem = null;
        /// <summary>
        /// Zero-based index of the sub-page picked in list_box; Button_Click reads it to choose
        /// which settings to save or reset.
        /// </summary>
        int lastSelectIndex = 0;
        /// <summary>
        /// Created anew on each OK click and ticks every 5 seconds to watch for a setting that
        /// never completes.
        /// </summary>
        DispatcherTimer timerout;
        DateTime startTime;
        /// <summary>
        /// Set by SetButtonEnable: false while a save runs, true once controls are enabled again;
        /// the timeout tick reads it.
        /// </summary>
        bool isSetComplete = true;

        public MainPage(ML9Driver.Common.Config.Device d)
        {
            // Stored before InitializeComponent so every handler set up afterwards reads the
            // device this page was opened for.
            Common.Config.CurrentDevice = d;
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The payload is used as a bool: false locks the list and both buttons, true unlocks
            // them; Invoke moves the change to the UI thread.
            CZNotification.Add("UPDATEENABLE", (obj) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    list_box.IsEnabled = obj;
                    Btn_OK.IsEnabled = obj;
                    Btn_Default.IsEnabled = obj;
                });
            });

            CZNotification.Add("DEVICEREFRESH", (obj) =>
            {
                // A null payload is ignored, as is a refresh for a pid that matches neither the
                // main device nor its dongle.
                if (obj == null)
                    return;
                LogHelper.logInfo(string.Format("DEVICEREFRESH NOTI: {0}",obj.devicePID));
                if (obj.devicePID != Common.Config.CurrentDevice.mainDeviceInfo.pid &&
                    obj.devicePID != Common.Config.CurrentDevice.dongleDeviceInfo.pid)
                    return;
                // Recomputes the flags first; if neither the wired mouse nor the wireless link is
                // active, the page closes itself through the Back handler.
                GetCurrentDeviceStatus();
                if (Common.Config.isOpenMouse || Common.Config.isWirelessConnect)
                {
                    RefreshConnectStatus();
                    RefreshBattery(true);
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Btn_Back_Click(Btn_Back,null);
                    });
                }
            });

            CZNotification.Add("PRESETTEXT", (obj) =>
            {
                LogHelper.logInfo(string.Format("PRESETTEXT NOTI - notiDeviceId:{0}",obj.deviceId));
                LogHelper.logInfo(string.Format("PRESETTEXT NOTI - keycode:{0}",obj.keycode));
                // Keycodes from other devices are dropped, so only buttons of the current mouse or
                // its dongle trigger an action.
                if (obj.deviceId != Common.Config.CurrentDevice.mainDeviceInfo.deviceId &&
                    obj.deviceId != Common.Config.CurrentDevice.dongleDeviceInfo.deviceId)
                    return;

                PrintPresetText(obj.keycode);
            });

            // JsonData.Init runs off the UI thread; then binding the menu and selecting its first
            // item raises list_box_SelectionChanged, which opens the first sub-page.
            Task.Run(async () =>
            {
                JsonData.Init();
                this.Dispatcher.Invoke(() =>
                {
                    list_box.DataContext = JsonData.menuInfos;
                    list_box.SelectedItem = JsonData.menuInfos[0];
                });
            });


        }
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible matters; it refreshes the flags, the connection icon and
            // the battery view in that order.
            if ((bool)e.NewValue)
            {
                GetCurrentDeviceStatus();
                RefreshConnectStatus();
                RefreshBattery(true);
            }
        }

        /// <summary>
        /// All three flags are cleared first so no earlier state survives. The main device wins: if
        /// its workmode is not kTemporary the page counts as wired, and the dongle is only checked
        /// otherwise, in which case both dongle flags are set together.
        /// </summary>
        private void GetCurrentDeviceStatus()
        {
            Common.Config.isOpenMouse = false;
            Common.Config.isOpenDongle = false;
            Common.Config.isWirelessConnect = false;
            if (Common.Config.CurrentDevice.mainDeviceInfo.workmode != global::ML9Driver.Common.Config.MouseWorkMode.kTemporary)
            {
                Common.Config.isOpenMouse = true;
            }
            else if (Common.Config.CurrentDevice.dongleDeviceInfo.workmode != global::ML9Driver.Common.Config.MouseWorkMode.kTemporary)
            {
                Common.Config.isOpenDongle = true;
                Common.Config.isWirelessConnect = true;
            }
        }

        /// <summary>
        /// The value 0x1 is KEYEVENTF_EXTENDEDKEY and 0x2 is KEYEVENTF_KEYUP, so up=true sends a
        /// key release and up=false a key press for the same virtual key.
        /// </summary>
        public static void PressKey(Keys key, bool up)
        {
            if (up)
            {
                keybd_event((byte)key, 0x45, 0x1 | 0x2, UIntPtr.Zero);
            }
            else
            {
                keybd_event((byte)key, 0x45, 0x1, UIntPtr.Zero);
            }
        }

        /// <summary>
        /// Maps a keycode from the device to an action on one button's stored settings: the first
        /// six cases start the stored message with Process.Start, the next six open it as a URL,
        /// and the last six paste the preset text. An unknown keycode matches no case and does
        /// nothing. A null setting or a failing Process.Start throws, and the catch below only logs
        /// it.
        /// </summary>
        private void PrintPresetText(string keycode)
        {
            try
            {
                LogHelper.logInfo("keycode:" + keycode);
                string link = "";
                string url = "";
                string str = "";
                switch(keycode)
                {
                    case "061100":
                        link = Common.Config.Configs.Param.left.message;
                        // An empty message means nothing was assigned, so no process is started.
                        if (link.Length > 0)
                        {
                            Process.Start(link);
                        }
                        break;
                    case "061200":
                        link = Common.Config.Configs.Param.right.message;
                        if (link.Length > 0)
                        {
                            Process.Start(link);
                        }
                        break;
                    case "061300":
                        link = Common.Config.Configs.Param.wheel_click.message;
                        if (link.Length > 0)
                        {
                            Process.Start(link);
                        }
                        break;
                    case "061600":
                        link = Common.Config.Configs.Param.key_5.message;
                        if (link.Length > 0)
                        {
                            Process.Start(link);
                        }
                        break;
                    case "061700":
                        link = Common.Config.Configs.Param.key_4.message;
                        if (link.Length > 0)
                        {
                            Process.Start(link);
                        }
                        break;
                    case "061800":
                        link = Common.Config.Configs.Param.dpi_key.message;
                        if (link.Length > 0)
                        {
                            Process.Start(link);
                        }
                        break;
                    // Unlike the launch cases, an empty value here reaches OpenUrl, which shows a
                    // tip instead.
                    case "063100":
                        url = Common.Config.Configs.Param.left.message;
                        OpenUrl(url);
                        break;
                    case "063200":
                        url = Common.Config.Configs.Param.right.message;
                        OpenUrl(url);
                        break;
                    case "063300":
                        url = Common.Config.Configs.Param.wheel_click.message;
                        OpenUrl(url);
                        break;
                    case "063600":
                        url = Common.Config.Configs.Param.key_5.message;
                        OpenUrl(url);
                        break;
                    case "063700":
                        url = Common.Config.Configs.Param.key_4.message;
                        OpenUrl(url);
                        break;
                    case "063800":
                        url = Common.Config.Configs.Param.dpi_key.message;
                        OpenUrl(url);
                        break;
                    // Text is pasted into whatever window has focus, not into this page.
                    case "062100":
                        str = Common.Config.Configs.Param.left.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062200":
                        str = Common.Config.Configs.Param.right.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062300":
                        str = Common.Config.Configs.Param.wheel_click.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062600":
                        str = Common.Config.Configs.Param.key_5.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062700":
                        str = Common.Config.Configs.Param.key_4.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062800":
                        str = Common.Config.Configs.Param.dpi_key.preset_txt;
                        EnterPresetText(str);
                        break;
                }
            }
            catch (Exception e)
            {
                LogHelper.logInfo("PrintPresetText:" + e.Message);
            }
        }

        private void OpenUrl(string url)
        {
            try
            {
                if (url.Length > 0)
                {
                    if (!(url.ToLower().StartsWith("http://") || url.ToLower().StartsWith("https://")))
                    {
                        url = "http://" + url;
                    }
                    Process.Start(url);
                }
                else
                {
                    // Called from a notification handler, so the message box is shown through the
                    // Dispatcher on the UI thread.
                    this.Dispatcher.Invoke(() =>
                    {
                        MessageBoxDemo.Components.MessageBoxHelper.Info(Universal.LanguageString("button_open_url_tips2"), Universal.LanguageString("tips"), (i) =>
                        {

                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    });
                }
            }
            catch (Exception e)
            {
                LogHelper.logInfo("OpenUrl:" + e.Message);
            }
        }

        private void EnterPresetText(string str)
        {
            // The lock covers starting the thread and the 300 ms sleep, not the paste itself, so
            // two calls in a row start at least 300 ms apart.
            lock (lockTxt)
            {
                // The clipboard needs an STA thread, so the work runs on a new thread set to STA
                // rather than on the caller's thread.
                Thread thread = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        System.Windows.Clipboard.Clear();
                        System.Windows.Clipboard.Flush();
                        System.Windows.Clipboard.SetText(str);
                        System.Windows.Clipboard.Flush();
                        //重点是使用Winform的SendKeys的SendWait方法，不是WPF里面的Key
                        System.Windows.Forms.SendKeys.SendWait("^{v}");
                    }
                    catch (Exception e)
                    {
                        LogHelper.logInfo(e.Message);
                    }
                }));
                // Must be set before Start; after the thread starts the apartment state can no
                // longer change.
                thread.TrySetApartmentState(ApartmentState.STA);
                thread.Start();
                Thread.Sleep(300);
            }
        }

        private void Navigation_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back navigation inside the inner frame is cancelled, so sub-pages change only
            // through list_box.
            if (e.NavigationMode == NavigationMode.Back)
            {
                e.Cancel = true;
            }
        }

        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var menuInfo = (MenuInfo)e.AddedItems[0];
                // Menu ids start at 1, so id "1" gives index 0 (PageButton) and id "6" gives 5
                // (PageAbout); an id that is not a number makes int.Parse throw.
                lastSelectIndex = int.Parse(menuInfo.id) - 1;

                switch (lastSelectIndex)
                {
                    case 0:
                        Navigation.Navigate(PageButton.instance);
                        // The OK/Default canvas is shown only for the first two pages, the only
                        // ones Button_Click saves or resets.
                        canvas_button.Visibility = Visibility.Visible;
                        // PageButton gets the jump callback so it can switch this list to the
                        // macro or preset text page.
                        PageButton.instance.jump_action = jump;
                        break;
                    case 1:
                        Navigation.Navigate(PagePerformance.instance);
                        canvas_button.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        Navigation.Navigate(PageMacro.instance);
                        PageMacro.instance.tip_action = tips;
                        canvas_button.Visibility = Visibility.Hidden;
                        break;
                    case 3:
                        Navigation.Navigate(PagePresetText.instance);
                        PagePresetText.instance.tip_action = tips;
                        canvas_button.Visibility = Visibility.Hidden;
                        break;
                    case 4:
                        Navigation.Navigate(PageSetText.instance);
                        canvas_button.Visibility = Visibility.Hidden;
                        break;
                    case 5:
                        Navigation.Navigate(PageAbout.instance);
                        canvas_button.Visibility = Visibility.Hidden;
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the "saving" banner for about one second, then hides it from a background delay;
        /// sub-pages call it through tip_action.
        /// </summary>
        private void tips(bool b)
        {
            this.Dispatcher.Invoke(()=> {
                Lbl_Tips_Details.Content = Universal.LanguageString("tips_saving");
                Border_Tips.Visibility = Visibility.Visible;
                Task.Run(async () => {
                    await Task.Delay(1000);
                    this.Dispatcher.Invoke(() => {
                        Border_Tips.Visibility = Visibility.Hidden;
                    });
                  });
                });
        }

        /// <summary>
        /// Changing SelectedIndex raises list_box_SelectionChanged, which navigates: macro=true
        /// opens index 2 (PageMacro), otherwise index 3 (PagePresetText).
        /// </summary>
        private void jump(bool b, bool macro)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (macro)
                {
                    list_box.SelectedIndex = 2;
                }
                else 
                {
                    list_box.SelectedIndex = 3;
                }
            });
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            // Tag "111" marks the OK button; any other tag is treated as Default.
            if (b.Tag.ToString() == "111")
            {
                // The save runs on a worker thread so the UI stays live; each Dispatcher.Invoke
                // blocks that thread until the UI step is done, so the controls are locked and the
                // timer started before JsonData is called.
                Task.Run(() => {
                    this.Dispatcher.Invoke(() => {
                        SetButtonEnable(false);
                        // Each click makes a fresh timer and hooks timer_Manual_Tick to it, with
                        // startTime as the reference for the 60 second limit.
                        timerout = new DispatcherTimer();
                        timerout.Interval = TimeSpan.FromSeconds(5);
                        timerout.Tick += new System.EventHandler(timer_Manual_Tick);
                        startTime = DateTime.Now;
                        timerout.Start();
                    });
                    string str = "";
                    switch (this.lastSelectIndex)
                    {
                        case 0:
                            str = JsonData.Set_MouseButton();
                            break;
                        case 1:
                            str = JsonData.Set_Performance();
                            break;
                        // Pages 2 to 5 send nothing here, yet the "setting complete" box is still
                        // shown.
                        case 2: break;
                        case 3: break;
                        case 4: break;
                        case 5: break;
                    }

                    // Unlocking the controls sets isSetComplete to true, so the timer stops on its
                    // next tick.
                    this.Dispatcher.Invoke(() => {
                        SetButtonEnable(true);
                        string tips = Universal.LanguageString("tips_setting_complete");
                        MessageBoxDemo.Components.MessageBoxHelper.Info(tips, Universal.LanguageString("tips"), (i) =>
                        {

                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    });
                });
            }
            else
            {
                // Default first resets the stored values of the current page and then runs the OK
                // path to send them.
                switch (this.lastSelectIndex)
                {
                    case 0:
                        JsonData.Default_MouseButton();
                        break;
                    case 1:
                        JsonData.Default_Performance();
                        break;
                    case 2: break;
                    case 3: break;
                    case 4: break;
                    case 5: break;
                }

                // Btn_OK must carry Tag "111"; otherwise this call lands in this branch again.
                Button_Click(Btn_OK, null);
            }
        }

        /// <summary>
        /// With a 5 second interval and a 60 second limit, a save still running raises the failure
        /// box on about the twelfth tick; a finished save just stops the timer.
        /// </summary>
        void timer_Manual_Tick(object sender, EventArgs e)
        {
            if (!isSetComplete)
            {
                if ((DateTime.Now - startTime).TotalSeconds >= 60)
                {
                    timerout.Stop();
                    this.Dispatcher.Invoke(() =>
                    {
                        SetButtonEnable(true);
                        MessageBoxDemo.Components.MessageBoxHelper.Info(Universal.LanguageString("tips_setting_failed"), Universal.LanguageString("tips"), (i) =>
                        {

                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    });
                }
            }
            else
            {
                timerout.Stop();
            }
        }

        void SetButtonEnable(bool enable = true)
        {
            // This flag is what the timeout tick checks, so it changes together with the controls.
            isSetComplete = enable;

            if (enable)
            {
                Border_Tips.Visibility = Visibility.Hidden;
                Btn_OK.IsEnabled = true;
                Btn_Default.IsEnabled = true;
                list_box.IsEnabled = true;
                // Posts ENABLE so other listeners follow the same locked or unlocked state.
                CZNotification.Post("ENABLE", true);
            }
            else
            {
                // The banner text is set before the banner is shown, so the saving message never
                // appears here.
                Lbl_Tips_Details.Content = Universal.LanguageString("tips_setting");
                Border_Tips.Visibility = Visibility.Visible;
                Btn_Default.IsEnabled = false;
                Btn_OK.IsEnabled = false;
                list_box.IsEnabled = false;
                CZNotification.Post("ENABLE", false);
            }
        }

        public void RefreshConnectStatus()
        {
            this.Dispatcher.Invoke(() => {
                // Counted as disconnected when there is no wired mouse and the dongle link is
                // incomplete; because GetCurrentDeviceStatus sets both dongle flags together,
                // either wired or dongle mode is enough to count as connected.
                if (Common.Config.isOpenMouse == false && (Common.Config.isWirelessConnect == false || Common.Config.isOpenDongle == false))//没连接
                {
                    Img_Connect.Visibility = Visibility.Hidden;
                    Img_Battery.Visibility = Visibility.Hidden;
                    Lbl_BatteryValue.Visibility = Visibility.Hidden;
                }
                else
                {
                    Img_Connect.Visibility = Visibility.Visible;
                    if (Common.Config.isOpenMouse)
                    {
                        // A wired mouse shows the USB icon and a dongle link the wireless icon.
                        Img_Connect.Source = new BitmapImage(new Uri("pack://application:,,,/Image/connect_usb.png"));
                    }
                    else
                    {
                        Img_Connect.Source = new BitmapImage(new Uri("pack://application:,,,/Image/connect_wifi.png"));
                    }
                }
            });
        }

        public void RefreshBattery(bool read = true)
        {
            this.Dispatcher.Invoke(() => {
                // Uses the same disconnected test as RefreshConnectStatus and hides the same three
                // controls.
                if (Common.Config.isOpenMouse == false && (Common.Config.isWirelessConnect == false || Common.Config.isOpenDongle == false))//没连接
                {
                    Img_Connect.Visibility = Visibility.Hidden;
                    Img_Battery.Visibility = Visibility.Hidden;
                    Lbl_BatteryValue.Visibility = Visibility.Hidden;
                }
                else
                {
                    Img_Battery.Visibility = Visibility.Visible;
                    if (Common.Config.isOpenMouse)
                    {
                        // In wired mode a fixed battery image is shown and the percent label is
                        // left as it was.
                        Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery0.png"));
                    }
                    else
                    {
                        // Copies the device's battery into the shared config before the label and
                        // icon are built from it.
                        Common.Config.batteryLevel = Common.Config.CurrentDevice.battery;
                        Lbl_BatteryValue.Visibility = Visibility.Visible;
                        Lbl_BatteryValue.Content = string.Format("{0}%", Common.Config.batteryLevel);
                        // Thresholds: up to 10 gives battery1, 11 to 24 battery2, 25 to 59
                        // battery3, 60 and above battery4; for example a level of 30 shows "30%"
                        // with battery3.
                        if (Common.Config.batteryLevel <= 10)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery1.png"));
                        }
                        else if (Common.Config.batteryLevel > 10 && Common.Config.batteryLevel < 25)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery2.png"));
                        }
                        else if (Common.Config.batteryLevel >= 25 && Common.Config.batteryLevel < 60)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery3.png"));
                        }
                        else if (Common.Config.batteryLevel >= 60)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery4.png"));
                        }
                        else
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery0.png"));
                            Lbl_BatteryValue.Visibility = Visibility.Hidden;
                        }
                    }
                }
            });
        }

        private void Btn_Back_Click(object sender, RoutedEventArgs e)
        {
            // Subscriptions added in Page_Loaded are removed before the page hides, so later posts
            // no longer reach this page; GOBACK is posted last, once the page is hidden.
            CZNotification.Post("MESSAGEBOXCLOSE", true);
            CZNotification.RemoveAll("UPDATEENABLE");
            CZNotification.RemoveAll("PRESETTEXT");
            CZNotification.RemoveAll("DEVICEREFRESH");
            this.Hide();
            CZNotification.Post("GOBACK", true);
        }
    }
}
