/*
 * Hosts the device settings page. It keeps the connection and battery indicators in step with
 * device-refresh notifications, and carries out preset button actions that the device reports:
 * opening a link or pasting stored text into the focused window. A side list swaps the frame
 * between singleton sub-pages. The save and reset buttons write settings through JsonData on a
 * worker thread, while a timer watches for a stalled save. State is shared through the static
 * Config flags, which GetCurrentDeviceStatus must set before either Refresh method reads them.
 */
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using Microsoft.Win32;
using ML9Driver;
using ML903NearLink.Common;
using MessageBoxDemo.Components;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace ML903NearLink
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : Page
    {
        public MainPage(ML9Driver.Common.Config.Device d)
        {
            // The device goes into static shared config before the XAML loads, because every
            // handler and refresh method on this page reads it from there.
            Common.Config.CurrentDevice = d;
            InitializeComponent();
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);
        /// <summary>
        /// Flag values passed as dwFlags to keybd_event.
        /// </summary>
        private static class KEYEVENTF
        {
            public const uint EXTENDEDKEY = 0x0001;
            public const uint KEYUP = 0x0002;
        }
        /// <summary>
        /// lastSelectIndex is the selected menu id minus one, and Button_Click uses it to choose
        /// which settings group to save or reset.
        /// </summary>
        SideMenuItem sideMenuItem = null;
        int lastSelectIndex = 0;
        /// <summary>
        /// isSetComplete is false only while a save is running; timer_Manual_Tick checks it to tell
        /// a finished save from a stalled one.
        /// </summary>
        private bool isSetComplete = true;
        private DispatcherTimer timerout;
        private DateTime startTime;
        /// <summary>
        /// This lock is static, so preset-text pastes are serialized across all instances of the
        /// page.
        /// </summary>
        private static readonly object lockTxt = new object();
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The payload is used as a bool that enables or disables the menu and both action
            // buttons together; it is marshalled to the UI thread because notifications may arrive
            // from elsewhere.
            CZNotification.Add("UPDATEENABLE", (obj) =>
            {
                Dispatcher.Invoke(() =>
                {
                    list_box.IsEnabled = obj;
                    Btn_OK.IsEnabled = obj;
                    Btn_Default.IsEnabled = obj;
                });
            });

            CZNotification.Add("DEVICEREFRESH", (obj) =>
            {
                if (obj == null)
                {
                    return;
                }
                ML9Driver.LogHelper.logInfo($"DEVICEREFRESH NOTI: {obj.devicePID}");
                // Notifications for any PID other than this device's main or dongle PID are
                // ignored, so one page only reacts to its own hardware.
                if (obj.devicePID != ML903NearLink.Common.Config.CurrentDevice.mainDeviceInfo.pid)
                {
                    if (obj.devicePID != ML903NearLink.Common.Config.CurrentDevice.dongleDeviceInfo.pid)
                    {
                        return;
                    }
                }

                GetCurrentDeviceStatus();

                // Once neither the wired link nor the wireless link is active, the page leaves as
                // if Back were pressed, which also unregisters these handlers.
                if (!Config.isOpenMouse && !Config.isWirelessConnect)
                {
                    Dispatcher.Invoke(() =>
                    {
                        Btn_Back_Click(Btn_Back, null);
                    });
                }
                else
                {
                    RefreshConnectStatus();
                    RefreshBattery(true);
                }
            });

            /// 预置文本
            CZNotification.Add("PRESETTEXT", (obj) =>
            {
                ML9Driver.LogHelper.logInfo($"PRESETTEXT NOTI - notiDeviceId:{obj.deviceId}");
                ML9Driver.LogHelper.logInfo($"PRESETTEXT NOTI - keycode:{obj.keycode}");
                // Presets are matched by deviceId rather than PID, and against either the main
                // device or the dongle.
                if (obj.deviceId != Common.Config.CurrentDevice.mainDeviceInfo.deviceId)
                {
                    if (obj.deviceId != Common.Config.CurrentDevice.dongleDeviceInfo.deviceId)
                    {
                        return;
                    }
                }
                
                PrintPresetText(obj.keycode);
            });

            // Menu data is loaded off the UI thread and then bound on the dispatcher. Selecting
            // item 0 raises SelectionChanged, so the first sub-page opens without a click; the
            // list must not be empty.
            Task.Run(async () =>
            {
                JsonData.Init();
                Dispatcher.Invoke(() =>
                {
                    list_box.DataContext = JsonData.menuInfos;
                    list_box.SelectedItem = JsonData.menuInfos[0];
                });
            });
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The status is read again each time the page becomes visible, so the indicators are
            // correct after returning from another page.
            if ((bool)e.NewValue)
            {
                GetCurrentDeviceStatus();
                RefreshConnectStatus();
                RefreshBattery(true);
            }
        }

        /// <summary>
        /// All three flags are cleared first, then set from workmode values. A nonzero main
        /// workmode means wired, which takes priority. Otherwise a nonzero dongle workmode sets
        /// both dongle and wireless. If both are zero, all flags stay false.
        /// </summary>
        private void GetCurrentDeviceStatus()
        {
            Config.isOpenMouse = false;
            Config.isOpenDongle = false;
            Config.isWirelessConnect = false;
            if (Config.CurrentDevice.mainDeviceInfo.workmode != 0)
            {
                Config.isOpenMouse = true;
            }
            else
            {
                if (Config.CurrentDevice.dongleDeviceInfo.workmode != 0)
                {
                    Config.isOpenDongle = true;
                    Config.isWirelessConnect = true;
                }
            }
        }

        /// <summary>
        /// Sends one key-down (up false) or key-up (up true) event; a full key press needs both
        /// calls in that order.
        /// </summary>
        public static void PressKey(System.Windows.Forms.Keys key, bool up)
        {
            if (up)
                keybd_event((byte)key, 0x45, KEYEVENTF.EXTENDEDKEY | KEYEVENTF.KEYUP, (UIntPtr)0);
            else
                keybd_event((byte)key, 0x45, KEYEVENTF.EXTENDEDKEY | 0, (UIntPtr)0);
        }

        /// <summary>
        /// 打印预置文本
        /// </summary>
        /// <param name="keycode"></param>
        private void PrintPresetText(string keycode)
        {
            try
            {
                // Cases group by keycode. The 0611xx–0618xx codes start the stored message string
                // as given. The 0631xx–0638xx codes pass it through OpenUrl, which adds a scheme
                // and warns when it is empty. The 0621xx–0628xx codes paste preset_txt. Within
                // each group the digits select left, right, wheel_click, key_5, key_4 or dpi_key.
                // Any other keycode does nothing.
                LogHelper.logInfo("keycode:" + keycode);

                string url = "";
                string str = "";
                switch (keycode)
                {
                    case "061100":
                        // If the configured value is null, Length throws and the outer catch only
                        // logs it; an empty string is skipped silently.
                        url = (string)Config.Configs.Param.left.message;
                        if (url.Length > 0)
                        {
                            System.Diagnostics.Process.Start(url);
                        }
                        break;
                    case "061200":
                        url = (string)Config.Configs.Param.right.message;
                        if (url.Length > 0)
                        {
                            System.Diagnostics.Process.Start(url);
                        }
                        break;
                    case "061300":
                        url = (string)Config.Configs.Param.wheel_click.message;
                        if (url.Length > 0)
                        {
                            System.Diagnostics.Process.Start(url);
                        }
                        break;
                    case "061600":
                        url = (string)Config.Configs.Param.key_5.message;
                        if (url.Length > 0)
                        {
                            System.Diagnostics.Process.Start(url);
                        }
                        break;
                    case "061700":
                        url = (string)Config.Configs.Param.key_4.message;
                        if (url.Length > 0)
                        {
                            System.Diagnostics.Process.Start(url);
                        }
                        break;
                    case "061800":
                        url = (string)Config.Configs.Param.dpi_key.message;
                        if (url.Length > 0)
                        {
                            System.Diagnostics.Process.Start(url);
                        }
                        break;
                    case "063100":
                        url = (string)Config.Configs.Param.left.message;
                        OpenUrl(url);
                        break;
                    case "063200":
                        url = (string)Config.Configs.Param.right.message;
                        OpenUrl(url);
                        break;
                    case "063300":
                        url = (string)Config.Configs.Param.wheel_click.message;
                        OpenUrl(url);
                        break;
                    case "063600":
                        url = (string)Config.Configs.Param.key_5.message;
                        OpenUrl(url);
                        break;
                    case "063700":
                        url = (string)Config.Configs.Param.key_4.message;
                        OpenUrl(url);
                        break;
                    case "063800":
                        url = (string)Config.Configs.Param.dpi_key.message;
                        OpenUrl(url);
                        break;
                    case "062100":
                        str = (string)Config.Configs.Param.left.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062200":
                        str = (string)Config.Configs.Param.right.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062300":
                        str = (string)Config.Configs.Param.wheel_click.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062600":
                        str = (string)Config.Configs.Param.key_5.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062700":
                        str = (string)Config.Configs.Param.key_4.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062800":
                        str = (string)Config.Configs.Param.dpi_key.preset_txt;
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
                    System.Diagnostics.Process.Start(url);
                }
                else
                {
                    // An empty link shows an info box instead. It goes through the dispatcher
                    // because this method is reached from notification callbacks.
                    Dispatcher.Invoke(() =>
                    {
                        MessageBoxDemo.Components.MessageBoxHelper.Info(Universal.LanguageString("button_open_url_tips2"), Universal.LanguageString("tips"), (callback) =>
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

        /// <summary>
        /// 输入预置文本
        /// </summary>
        /// <param name="str"></param>
        private void EnterPresetText(string str)
        {
            // The lock is held only while the thread starts and for the 300 ms sleep, not until
            // the paste finishes. Back-to-back presets are therefore spaced at least 300 ms apart,
            // but a slow paste can still overlap the next one.
            lock (lockTxt)
            {
                Thread thread = new Thread(new ThreadStart(() =>//另起线程,粘贴操作需在线程内
                {
                    try
                    {
                        // Clipboard access and SendKeys need an STA thread, which is why a
                        // dedicated thread is created. The text is put on the clipboard and Ctrl+V
                        // is sent to whatever window has focus.
                        Clipboard.Clear();
                        Clipboard.Flush();
                        Clipboard.SetText(str);
                        Clipboard.Flush();
                        System.Windows.Forms.SendKeys.SendWait("^{v}");
                    }
                    catch (Exception e)
                    {
                        LogHelper.logInfo(e.Message);
                    }

                }));
                thread.TrySetApartmentState(ApartmentState.STA);
                thread.Start();
                Thread.Sleep(300);
            }
        }

        private void Navigation_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back navigation in the frame is cancelled, so the sub-page only changes through the
            // side list.
            if (e.NavigationMode == NavigationMode.Back)
            {
                e.Cancel = true;
            }
        }

        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                MenuInfo i = (MenuInfo)e.AddedItems[0];
                // For example, a menu id of "2" gives lastSelectIndex 1, which opens the
                // performance page and makes Button_Click save or reset performance settings.
                // int.Parse throws if id is not numeric.
                lastSelectIndex = int.Parse(i.id) - 1;
                switch (int.Parse(i.id))
                {
                    case 1:
                        Navigation.Navigate(PageButton.instance);
                        // canvas_button is shown only for ids 1 and 2, the two pages whose
                        // settings Button_Click can save or reset.
                        canvas_button.Visibility = Visibility.Visible;
                        // The button page receives jump as a callback so it can switch the menu to
                        // another page.
                        PageButton.instance.jump_action = new Action<bool, bool>(jump);
                        break;
                    case 2:
                        Navigation.Navigate(PagePerformance.instance);
                        canvas_button.Visibility = Visibility.Visible;
                        break;
                    case 3:
                        Navigation.Navigate(PageMacro.instance);
                        PageMacro.instance.tip_action = new Action<bool>(tips);
                        canvas_button.Visibility = Visibility.Collapsed;
                        break;
                    case 4:
                        Navigation.Navigate(PagePresetText.instance);
                        PagePresetText.instance.tip_action = new Action<bool>(tips);
                        canvas_button.Visibility = Visibility.Collapsed;
                        break;
                    case 5:
                        Navigation.Navigate(PageSetText.instance);
                        canvas_button.Visibility = Visibility.Collapsed;
                        break;
                    case 6:
                        Navigation.Navigate(PageAbout.instance);
                        canvas_button.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }
        /// <summary>
        /// Shows the saving tip for about one second, then hides it from a background delay; the
        /// bool argument is not read.
        /// </summary>
        private void tips(bool b)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Lbl_Tips_Details.Content = Universal.LanguageString("tips_saving");
                Border_Tips.Visibility = Visibility.Visible;
                Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Border_Tips.Visibility = Visibility.Hidden;
                    });
                });
            });
        }
        /// <summary>
        /// Setting SelectedIndex raises SelectionChanged, which does the navigation. Index 2 or 3
        /// reaches the macro or preset-text page only if the list items are ordered by id.
        /// </summary>
        private void jump(bool b, bool macro)
        {
            Application.Current.Dispatcher.Invoke(() =>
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

        //读取及保存数据
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            // Any Tag other than "111" takes the reset path.
            if (b.Tag.ToString() == "111")
            {
                // The save runs on a worker. UI changes and the watchdog timer are set up through
                // the dispatcher, while the JsonData setter runs on the worker itself.
                Task.Run(() =>
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        SetButtonEnable(false);
                        timerout = new DispatcherTimer();
                        timerout.Interval = TimeSpan.FromSeconds(5);
                        timerout.Tick += new EventHandler(timer_Manual_Tick);
                        startTime = DateTime.Now;
                        timerout.Start();
                    });
                    // Only indices 0 and 1 call a setter, and strLog is not inspected. The
                    // completion message therefore appears whenever the setter returns without
                    // throwing.
                    string strLog = "";
                    switch (lastSelectIndex)
                    {
                        case 0:
                            strLog = JsonData.Set_MouseButton();
                            break;
                        case 1:
                            strLog = JsonData.Set_Performance();
                            break;
                    }

                    this.Dispatcher.Invoke(() =>
                    {
                        SetButtonEnable(true);
                        string message = Universal.LanguageString("tips_setting_complete");
                        MessageBoxDemo.Components.MessageBoxHelper.Info(message, Universal.LanguageString("tips"), (callback) =>
                        {
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    });
                });
            }
            else
            {
                switch (lastSelectIndex)
                {
                    case 0:
                        JsonData.Default_MouseButton();
                        break;
                    case 1:
                        JsonData.Default_Performance();
                        break;
                }
                // After resetting to defaults, this handler is entered again with Btn_OK as
                // sender. The defaults are saved only if that button's Tag is "111".
                Button_Click(Btn_OK, null);
            }
        }

        // 计时器事件
        private void timer_Manual_Tick(object sender, EventArgs e)
        {
            // Ticks come every 5 seconds. After a normal save, SetButtonEnable(true) has already
            // set isSetComplete, so the next tick just stops the timer. If the save is still
            // pending after 60 seconds or more, the controls are re-enabled and a failure message
            // is shown.
            if (!isSetComplete)
            {
                if ((DateTime.Now - startTime).TotalSeconds >= 60)
                {
                    timerout.Stop();
                    this.Dispatcher.Invoke(() =>
                    {
                        SetButtonEnable(true);
                        string message = Universal.LanguageString("tips_setting_failed");
                        MessageBoxDemo.Components.MessageBoxHelper.Info(message, Universal.LanguageString("tips"), (callback) =>
                        {
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    });
                }
            }
            else
                timerout.Stop();
        }

        private void SetButtonEnable(bool enable = true)
        {
            // The completion flag follows the enable state: disabling marks a save as in progress,
            // and enabling marks it as done.
            isSetComplete = enable;
            if (enable)
            {
                Border_Tips.Visibility = Visibility.Hidden;
                Btn_OK.IsEnabled = true;
                Btn_Default.IsEnabled = true;
                list_box.IsEnabled = true;
                // "ENABLE" is posted so that other subscribers can lock or unlock their own
                // controls alongside this page.
                CZNotification.Post("ENABLE", true);
            }
            else
            {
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
            this.Dispatcher.Invoke(() => //刷新UI界面
            {
                // Because GetCurrentDeviceStatus sets the dongle and wireless flags together, the
                // icons are hidden exactly when both workmodes were zero. Wired shows the USB
                // icon; otherwise the wireless icon is shown.
                if (!Config.isOpenMouse && (!Config.isWirelessConnect || !Config.isOpenDongle))
                {
                    Img_Connect.Visibility = Visibility.Hidden;
                    Img_Battery.Visibility = Visibility.Hidden;
                    Lbl_BatteryValue.Visibility = Visibility.Hidden;
                }
                else
                {
                    Img_Connect.Visibility = Visibility.Visible;

                    if (Config.isOpenMouse)
                    {
                        Img_Connect.Source = new BitmapImage(new Uri("pack://application:,,,/Image/connect_usb.png"));
                    }
                    else
                    {
                        Img_Connect.Source = new BitmapImage(new Uri("pack://application:,,,/Image/connect_wifi.png"));
                    }
                }
            });
        }
        public void RefreshBattery(bool read=true)
        {
            this.Dispatcher.Invoke(() => //刷新UI界面
            {
                if (!Config.isOpenMouse && (!Config.isWirelessConnect || !Config.isOpenDongle))
                {
                    Img_Connect.Visibility = Visibility.Hidden;
                    Img_Battery.Visibility = Visibility.Hidden;
                    Lbl_BatteryValue.Visibility = Visibility.Hidden;
                }
                else
                {
                    Img_Battery.Visibility = Visibility.Visible;

                    // On a wired link only a fixed battery image is shown, and the percentage
                    // label's visibility is left unchanged.
                    if (Config.isOpenMouse)
                    {
                        Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery0.png"));
                    }
                    else
                    {
                        // The level is copied into config and shown as text. For example, 42
                        // displays "42%" and picks battery3 (25 to 59); 10 or less picks battery1,
                        // 11 to 24 battery2, and 60 or more battery4.
                        Config.batteryLevel = Config.CurrentDevice.battery;
                        Lbl_BatteryValue.Visibility = Visibility.Visible;
                        Lbl_BatteryValue.Content = string.Format("{0}%", Config.batteryLevel);
                        if (Config.batteryLevel <= 10)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery1.png"));
                        }
                        else if (Config.batteryLevel > 10 && Config.batteryLevel < 25)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery2.png"));
                        }
                        else if (Config.batteryLevel >= 25 && Config.batteryLevel < 60)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery3.png"));
                        }
                        else if (Config.batteryLevel >= 60)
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
            // Open message boxes are closed first, then the three handlers from Page_Loaded are
            // removed. This stops a hidden page from acting on device events, and lets the next
            // load register them again without duplicates. The owner is told to go back only after
            // the page is hidden.
            CZNotification.Post("MESSAGEBOXCLOSE", true);
            CZNotification.RemoveAll("UPDATEENABLE");
            CZNotification.RemoveAll("PRESETTEXT");
            CZNotification.RemoveAll("DEVICEREFRESH");
            this.Hide();
            CZNotification.Post("GOBACK", true);
        }
    }
}
