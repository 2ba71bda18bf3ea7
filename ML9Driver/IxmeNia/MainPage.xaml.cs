/*
 * Hosts the device's settings screen. A menu list picks one of six pages shown in a frame, and OK
 * or Default sends the button or performance settings of the selected page to the device.
 * Page_Loaded subscribes to notifications for firmware-update locking, device refresh and
 * preset-key presses, then fills the menu from a worker thread. GetCurrentDeviceStatus sets shared
 * Config link flags, which RefreshConnectStatus reads to draw the connection and battery icons.
 * While a setting is sent, SetButtonEnable locks this page and posts ENABLE to the other pages,
 * and a timer reports failure after 60 s. Back clears the subscriptions and posts GOBACK.
 */
using HandyControl.Tools.Extension;
using IxmeNia.Common;
using MessageBoxDemo.Components;
using ML9Driver;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using WinForms = System.Windows.Forms;

namespace IxmeNia
{
    /// <summary>
    /// 设备配置主界面
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// A new timer is created on each OK. Its Tick reads isSetComplete and the time elapsed
        /// since startTime.
        /// </summary>
        private DispatcherTimer timerout;
        private DateTime startTime;
        /// <summary>
        /// Zero-based index of the selected menu entry, which is the menu id minus 1. Index 0 is
        /// the buttons page and 1 the performance page, and this decides what OK and Default send.
        /// </summary>
        private int lastSelectIndex = 0;
        /// <summary>
        /// True while no setting is being sent. SetButtonEnable keeps it in step with the enabled
        /// state of the buttons.
        /// </summary>
        private bool isSetComplete = true;

        /// <summary>
        /// CurrentDevice is set before InitializeComponent, so the page and everything it creates
        /// read the chosen device from the start.
        /// </summary>
        public MainPage(ML9Driver.Common.Config.Device d)
        {
            Config.CurrentDevice = d;
            InitializeComponent();
        }

        /// <summary>
        /// The three subscriptions added here are the ones Btn_Back_Click clears when the page is
        /// left.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // A firmware update locks the menu and the OK/Default buttons.
            CZNotification.Add("UPDATEENABLE", obj =>
            {
                // Notifications can arrive off the UI thread, so the controls are changed through
                // the Dispatcher.
                Dispatcher.Invoke(() =>
                {
                    list_box.IsEnabled = obj;
                    Btn_OK.IsEnabled = obj;
                    Btn_Default.IsEnabled = obj;
                });
            });

            CZNotification.Add("DEVICEREFRESH", obj =>
            {
                // Only events for this device count: the event's PID must equal the mouse's PID or
                // the receiver's PID. A null event is ignored.
                if (obj == null || (obj.devicePID != Config.CurrentDevice.mainDeviceInfo.pid && obj.devicePID != Config.CurrentDevice.dongleDeviceInfo.pid))
                {
                    return;
                }
                GetCurrentDeviceStatus();
                // With neither the mouse nor the wireless link left, the page goes back.
                if (!Config.isOpenMouse && !Config.isWirelessConnect)
                {
                    Dispatcher.Invoke(() => Btn_Back_Click(Btn_Back, null));
                }
                else
                {
                    RefreshConnectStatus();
                }
            });

            // A key set to run a program, open a link or type a preset text was pressed.
            CZNotification.Add("PRESETTEXT", obj =>
            {
                // Presses from other devices are ignored. The id may be the mouse's or the
                // receiver's.
                if (obj.deviceId == Config.CurrentDevice.mainDeviceInfo.deviceId || obj.deviceId == Config.CurrentDevice.dongleDeviceInfo.deviceId)
                {
                    PrintPresetText(obj.keycode);
                }
            });

            // JsonData.Init runs on the thread pool. The menu is then bound and its first entry
            // selected on the UI thread, which fires list_box_SelectionChanged for that entry.
            Task.Run(() =>
            {
                JsonData.Init();
                Dispatcher.Invoke(() =>
                {
                    list_box.DataContext = JsonData.menuInfos;
                    list_box.SelectedItem = JsonData.menuInfos[0];
                });
            });
        }

        /// <summary>
        /// Each time the page becomes visible again, the link flags are recomputed from the work
        /// modes and the indicators are redrawn.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                GetCurrentDeviceStatus();
                RefreshConnectStatus();
            }
        }

        private void GetCurrentDeviceStatus()
        {
            // A wired mouse wins; the receiver counts only while the mouse has no link.
            Config.isOpenMouse = false;
            Config.isOpenDongle = false;
            Config.isWirelessConnect = false;
            // A workmode of 0 means that part is not active. For example, mouse 0 and receiver 2
            // sets isOpenDongle and isWirelessConnect to true and leaves isOpenMouse false.
            if (Config.CurrentDevice.mainDeviceInfo.workmode != 0)
            {
                Config.isOpenMouse = true;
            }
            else if (Config.CurrentDevice.dongleDeviceInfo.workmode != 0)
            {
                Config.isOpenDongle = true;
                Config.isWirelessConnect = true;
            }
        }

        /// <summary>
        /// keycode is "06" + action (1 program, 2 preset text, 3 link) + button tag + "00".
        /// </summary>
        private void PrintPresetText(string keycode)
        {
            try
            {
                // Indexed by the digit at keycode[3]. For "061200", the digit 2 picks "right" and
                // the prefix "061" picks action 1, so Param["right"].message is started as a
                // program.
                string[] buttons = { "", "left", "right", "wheel_click", "", "", "key_5", "key_4", "dpi_key" };
                // A digit past the end of the table throws IndexOutOfRangeException, and the catch
                // only logs it.
                dynamic button = Config.Configs.Param[buttons[keycode[3] - '0']];
                switch (keycode.Substring(0, 3))
                {
                    case "061":
                        string program = button.message;
                        // An empty program text starts nothing.
                        if (program.Length > 0)
                        {
                            Process.Start(program);
                        }
                        break;
                    case "063":
                        OpenUrl((string)button.message);
                        break;
                    case "062":
                        EnterPresetText((string)button.preset_txt);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.logInfo("PrintPresetText:" + ex.Message);
            }
        }

        private void OpenUrl(string url)
        {
            if (url.Length == 0)
            {
                Dispatcher.Invoke(() => MessageBoxHelper.Info(Universal.LanguageString("button_open_url_tips2"), Universal.LanguageString("tips"), r => { }, MessageBoxWindow.ButtonType.OK));
                return;
            }
            if (!url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://"))
            {
                url = "http://" + url;
            }
            Process.Start(url);
        }

        /// <summary>
        /// The thread is not joined, so this returns before the text is pasted.
        /// </summary>
        private void EnterPresetText(string str)
        {
            // The clipboard needs an STA thread; Ctrl+V pastes into the window that has focus.
            Thread thread = new Thread(() =>
            {
                try
                {
                    Clipboard.SetText(str);
                    WinForms.SendKeys.SendWait("^{v}");
                }
                catch (Exception ex)
                {
                    LogHelper.logInfo(ex.Message);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Cancelling Back keeps the frame on the page chosen in the menu.
        /// </summary>
        private void Navigation_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode == NavigationMode.Back)
            {
                e.Cancel = true;
            }
        }

        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Menu ids are 1-based strings. A non-numeric id makes int.Parse throw.
                lastSelectIndex = int.Parse(((MenuInfo)e.AddedItems[0]).id) - 1;
                // OK and Default act on the buttons and performance pages only.
                canvas_button.Visibility = lastSelectIndex < 2 ? Visibility.Visible : Visibility.Collapsed;
                switch (lastSelectIndex)
                {
                    case 0:
                        Navigation.Navigate(PageButton.instance);
                        // The jump and tips callbacks are assigned after each navigation, which
                        // ties those pages back to this one.
                        PageButton.instance.jump_action = jump;
                        break;
                    case 1:
                        Navigation.Navigate(PagePerformance.instance);
                        break;
                    case 2:
                        Navigation.Navigate(PageMacro.instance);
                        PageMacro.instance.tip_action = tips;
                        break;
                    case 3:
                        Navigation.Navigate(PagePresetText.instance);
                        PagePresetText.instance.tip_action = tips;
                        break;
                    case 4:
                        Navigation.Navigate(PageSetText.instance);
                        break;
                    case 5:
                        Navigation.Navigate(PageAbout.instance);
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the saving tip, then hides it about one second later from a continuation that goes
        /// back through the Dispatcher.
        /// </summary>
        private void tips(bool b)
        {
            Dispatcher.Invoke(() =>
            {
                Lbl_Tips_Details.Content = Universal.LanguageString("tips_saving");
                Border_Tips.Visibility = Visibility.Visible;
            });
            Task.Delay(1000).ContinueWith(t => Dispatcher.Invoke(() => Border_Tips.Visibility = Visibility.Hidden));
        }

        // The buttons page's labels jump to the macro (2) or the preset text (3) page.
        private void jump(bool b, bool macro)
        {
            // Setting SelectedIndex runs list_box_SelectionChanged, so the target page opens as if
            // it were picked in the menu.
            Dispatcher.Invoke(() => list_box.SelectedIndex = macro ? 2 : 3);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            // Tag "111" marks OK. Any other button is handled as Default.
            if (button.Tag.ToString() == "111")
            {
                SetButtonEnable(false);
                timerout = new DispatcherTimer();
                // The timer ticks every 5 s, so the failure notice comes on the first tick at or
                // after 60 s.
                timerout.Interval = TimeSpan.FromSeconds(5);
                timerout.Tick += timer_Manual_Tick;
                startTime = DateTime.Now;
                timerout.Start();
                // The page index is copied before the task starts, so a later menu change cannot
                // alter what this run sends.
                int page = lastSelectIndex;
                Task.Run(() =>
                {
                    // Index 0 sends the buttons and any other index the performance settings. The
                    // returned text is only logged; the completion box is shown either way.
                    string re = page == 0 ? JsonData.Set_MouseButton() : JsonData.Set_Performance();
                    LogHelper.logInfo("OK: " + re);
                    Dispatcher.Invoke(() =>
                    {
                        SetButtonEnable(true);
                        MessageBoxHelper.Info(Universal.LanguageString("tips_setting_complete"), Universal.LanguageString("tips"), r => { }, MessageBoxWindow.ButtonType.OK);
                    });
                });
            }
            else
            {
                // Default restores the page's values, then sends them as OK does.
                if (lastSelectIndex == 0)
                {
                    JsonData.Default_MouseButton();
                }
                else
                {
                    JsonData.Default_Performance();
                }
                // Calls itself again with Btn_OK as sender, which takes the OK branch only if
                // Btn_OK's Tag is "111". The default values are set on the UI thread before the
                // send starts.
                Button_Click(Btn_OK, null);
            }
        }

        // A setting that has not finished after 60 s is reported as failed.
        private void timer_Manual_Tick(object sender, EventArgs e)
        {
            // Once SetButtonEnable(true) has run, the next tick stops the timer without a message.
            if (isSetComplete)
            {
                timerout.Stop();
            }
            else if ((DateTime.Now - startTime).TotalSeconds >= 60)
            {
                timerout.Stop();
                SetButtonEnable(true);
                MessageBoxHelper.Info(Universal.LanguageString("tips_setting_failed"), Universal.LanguageString("tips"), r => { }, MessageBoxWindow.ButtonType.OK);
            }
        }

        /// <summary>
        /// false locks the page and true unlocks it. While locked, the tip border shows the
        /// "tips_setting" text.
        /// </summary>
        private void SetButtonEnable(bool enable)
        {
            // The other pages lock and unlock with this one through ENABLE.
            isSetComplete = enable;
            Lbl_Tips_Details.Content = Universal.LanguageString("tips_setting");
            Border_Tips.Visibility = enable ? Visibility.Hidden : Visibility.Visible;
            Btn_OK.IsEnabled = enable;
            Btn_Default.IsEnabled = enable;
            list_box.IsEnabled = enable;
            CZNotification.Post("ENABLE", enable);
        }

        public void RefreshConnectStatus()
        {
            Dispatcher.Invoke(() =>
            {
                // Connected means a wired mouse, or the receiver together with a wireless link, as
                // set by GetCurrentDeviceStatus.
                bool connected = Config.isOpenMouse || (Config.isOpenDongle && Config.isWirelessConnect);
                Img_Connect.Visibility = connected ? Visibility.Visible : Visibility.Hidden;
                Img_Battery.Visibility = connected ? Visibility.Visible : Visibility.Hidden;
                // The percentage label is shown only on the wireless link.
                Lbl_BatteryValue.Visibility = connected && !Config.isOpenMouse ? Visibility.Visible : Visibility.Hidden;
                if (!connected)
                {
                    return;
                }
                Img_Connect.Source = new BitmapImage(new Uri(Config.isOpenMouse ? "pack://application:,,,/Image/connect_usb.png" : "pack://application:,,,/Image/connect_wifi.png"));
                // A wired mouse shows no battery level.
                Config.batteryLevel = Config.isOpenMouse ? 0 : Config.CurrentDevice.battery;
                // Bars from level: 10 or less gives 1, 11–24 gives 2, 25–59 gives 3, and 60 or
                // more gives 4. A wired mouse always gives 0, which loads battery0.png.
                int bars = Config.isOpenMouse ? 0 : Config.batteryLevel <= 10 ? 1 : Config.batteryLevel < 25 ? 2 : Config.batteryLevel < 60 ? 3 : 4;
                Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery" + bars + ".png"));
                Lbl_BatteryValue.Content = string.Format("{0}%", Config.batteryLevel);
            });
        }

        /// <summary>
        /// DEVICEREFRESH also calls this with null event args once the device is gone.
        /// </summary>
        private void Btn_Back_Click(object sender, RoutedEventArgs e)
        {
            // Open message boxes are closed
            CZNotification.Post("MESSAGEBOXCLOSE", true);
            // Clears the names Page_Loaded subscribed to before the page hides, so the next
            // Page_Loaded adds them again from none.
            CZNotification.RemoveAll("UPDATEENABLE");
            CZNotification.RemoveAll("PRESETTEXT");
            CZNotification.RemoveAll("DEVICEREFRESH");
            this.Hide();
            CZNotification.Post("GOBACK", true);
        }
    }
}
