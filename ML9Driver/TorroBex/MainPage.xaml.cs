/*
 * Runs the device settings page. A left menu picks which sub-page is shown in the frame, and two
 * buttons apply or reset the button and performance settings. Page_Loaded subscribes to named
 * notifications and keeps the wired and wireless flags in the shared Config up to date. When a
 * device refreshes, the page either leaves or repaints its connection and battery indicators.
 * Preset-key notifications from the device become an action on the PC: starting a program, opening
 * a web address or pasting text. Saving runs off the UI thread while SetButtonEnable locks the
 * controls and a DispatcherTimer watches for a timeout.
 */
using HandyControl.Tools.Extension;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace TorroBex
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : Page
    {
        HandyControl.Controls.SideMenuItem sideMenuItem = null;
        /// <summary>
        /// Zero-based menu index, set by list_box_SelectionChanged and read by Button_Click to
        /// choose which settings to write or reset.
        /// </summary>
        int lastSelectIndex = 0;
        /// <summary>
        /// True while no save is running. SetButtonEnable(false) clears it, and the timeout timer
        /// reads it to decide whether to keep waiting.
        /// </summary>
        bool isSetComplete = true;
        /// <summary>
        /// Created anew on each OK click. It ticks every 5 seconds and is measured against
        /// startTime to detect a 60-second timeout.
        /// </summary>
        DispatcherTimer timerout;
        DateTime startTime;
        public MainPage(ML9Driver.Common.Config.Device d)
        {
            // The device goes into the shared Config before the XAML loads, because every handler
            // and refresh method below reads its main and dongle info from there.
            TorroBex.Common.Config.CurrentDevice = d;
            InitializeComponent();
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // PageAbout posts UPDATEENABLE to lock this page's controls while a firmware update
            // runs, and to unlock them after. The payload is used as a bool.
            ML9Driver.CZNotification.Add("UPDATEENABLE", new Action<dynamic>((obj) =>
            {
                // Notification callbacks may arrive on another thread, so control properties are
                // only changed through the page's Dispatcher.
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    list_box.IsEnabled = obj;
                    Btn_OK.IsEnabled = obj;
                    Btn_Default.IsEnabled = obj;
                }));
            }));
            // Fires for any device. The PID check drops refreshes meant for devices other than
            // this page's wired mouse or its dongle.
            ML9Driver.CZNotification.Add("DEVICEREFRESH", new Action<dynamic>((obj) =>
            {
                if (obj != null)
                {
                    ML9Driver.LogHelper.logInfo($"DEVICEREFRESH NOTI: {obj.devicePID}");
                    if (obj.devicePID != TorroBex.Common.Config.CurrentDevice.mainDeviceInfo.pid && obj.devicePID != TorroBex.Common.Config.CurrentDevice.dongleDeviceInfo.pid)
                    {
                        return;
                    }
                    // Flags are recomputed before the branch, so the decision below uses the
                    // device's current work modes.
                    GetCurrentDeviceStatus();
                    // If neither the wired mouse nor the wireless link is active, the page leaves
                    // as though Back had been clicked. This is dispatched because Btn_Back_Click
                    // touches UI and hides the page.
                    if (!TorroBex.Common.Config.isOpenMouse && !TorroBex.Common.Config.isWirelessConnect)
                    {
                        this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            Btn_Back_Click(Btn_Back, null);
                        }));
                    }
                    else
                    {
                        RefreshConnectStatus();
                        RefreshBattery();
                    }
                }
            }));
            ML9Driver.CZNotification.Add("PRESETTEXT", new Action<dynamic>((obj) =>
            {
                // Unlike DEVICEREFRESH, this handler has no null check, so a null payload throws
                // inside the callback.
                ML9Driver.LogHelper.logInfo($"PRESETTEXT NOTI - notiDeviceId:{obj.deviceId}");
                ML9Driver.LogHelper.logInfo($"PRESETTEXT NOTI - keycode:{obj.keycode}");
                // Only key presses from this page's mouse or dongle trigger a preset action. The
                // keycode string then picks the button and the action type.
                if (obj.deviceId == TorroBex.Common.Config.CurrentDevice.mainDeviceInfo.deviceId || obj.deviceId == TorroBex.Common.Config.CurrentDevice.dongleDeviceInfo.deviceId)
                {
                    PrintPresetText(obj.keycode);
                }
            }));
            // Menu data is built off the UI thread. Selecting item 0 afterwards raises
            // list_box_SelectionChanged, which opens the first sub-page.
            System.Threading.Tasks.Task.Run(async () =>
            {
                TorroBex.Common.JsonData.Init();
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    list_box.DataContext = TorroBex.Common.JsonData.menuInfos;
                    list_box.SelectedItem = TorroBex.Common.JsonData.menuInfos[0];
                }));
            });
        }
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue carries the new IsVisible value. Status is refreshed only when the page
            // becomes visible again, not when it is hidden.
            if ((bool)e.NewValue)
            {
                GetCurrentDeviceStatus();
                RefreshConnectStatus();
                RefreshBattery();
            }
        }
        private void GetCurrentDeviceStatus()
        {
            // All three flags are cleared first, so a device that has dropped out is never left
            // marked as open.
            TorroBex.Common.Config.isOpenMouse = false;
            TorroBex.Common.Config.isOpenDongle = false;
            TorroBex.Common.Config.isWirelessConnect = false;
            // A nonzero main work mode means the wired mouse is active. The dongle is only checked
            // when the main mode is 0, so wired wins. For example, main 0 and dongle 2 sets
            // isOpenDongle and isWirelessConnect, while main 1 with any dongle mode sets only
            // isOpenMouse.
            if (TorroBex.Common.Config.CurrentDevice.mainDeviceInfo.workmode != 0)
            {
                TorroBex.Common.Config.isOpenMouse = true;
            }
            else
            {
                if (TorroBex.Common.Config.CurrentDevice.dongleDeviceInfo.workmode != 0)
                {
                    TorroBex.Common.Config.isOpenDongle = true;
                    TorroBex.Common.Config.isWirelessConnect = true;
                }
            }
        }
        /// <summary>
        /// Win32 keybd_event synthesizes one key event. In dwFlags, 1 is KEYEVENTF_EXTENDEDKEY and
        /// 2 is KEYEVENTF_KEYUP.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);
        /// <summary>
        /// Sends one half of a key stroke. A full press needs a call with up false, then one with
        /// up true.
        /// </summary>
        public static void PressKey(System.Windows.Forms.Keys key, bool up)
        {
            if (up)
            {
                keybd_event((byte)key, 69, (uint)2 | 1, (UIntPtr)0);
            }
            else
            {
                keybd_event((byte)key, 69, (uint)1, (UIntPtr)0);
            }
        }
        /// <summary>
        /// Static, so every MainPage instance shares the same lock, and pastes run one at a time
        /// process-wide.
        /// </summary>
        private static readonly object lockTxt = new object();   
        /// <summary>
        /// Maps a device keycode to a PC action for one of six buttons: left, right, wheel click,
        /// key 5, key 4 and the DPI key. Codes starting 061 pass the button's message straight to
        /// Process.Start, codes starting 063 open it through OpenUrl, and codes starting 062 paste
        /// the button's preset_txt. Unknown codes do nothing.
        /// </summary>
        private void PrintPresetText(string keycode)
        {
            try
            {
                ML9Driver.LogHelper.logInfo($"keycode:{keycode}");
                string tmpS = "";
                switch (keycode)
                    {
                        case "061100":
                            tmpS = TorroBex.Common.Config.Configs.Param.left.message;
                            // An empty message is skipped silently here, whereas OpenUrl shows a
                            // tip for an empty value.
                            if (tmpS.Length > 0)
                            {
                                System.Diagnostics.Process.Start(tmpS);
                            }
                            break;
                        case "061200":
                            tmpS = TorroBex.Common.Config.Configs.Param.right.message;
                            if (tmpS.Length > 0)
                            {
                                System.Diagnostics.Process.Start(tmpS);
                            }
                            break;
                        case "061300":
                            tmpS = TorroBex.Common.Config.Configs.Param.wheel_click.message;
                            if (tmpS.Length > 0)
                            {
                                System.Diagnostics.Process.Start(tmpS);
                            }
                            break;
                        case "061600":
                            tmpS = TorroBex.Common.Config.Configs.Param.key_5.message;
                            if (tmpS.Length > 0)
                            {
                                System.Diagnostics.Process.Start(tmpS);
                            }
                            break;
                        case "061700":
                            tmpS = TorroBex.Common.Config.Configs.Param.key_4.message;
                            if (tmpS.Length > 0)
                            {
                                System.Diagnostics.Process.Start(tmpS);
                            }
                            break;
                        case "061800":
                            tmpS = TorroBex.Common.Config.Configs.Param.dpi_key.message;
                            if (tmpS.Length > 0)
                            {
                                System.Diagnostics.Process.Start(tmpS);
                            }
                            break;
                        case "063100":
                            tmpS = TorroBex.Common.Config.Configs.Param.left.message;
                            OpenUrl(tmpS);
                            break;
                        case "063200":
                            tmpS = TorroBex.Common.Config.Configs.Param.right.message;
                            OpenUrl(tmpS);
                            break;
                        case "063300":
                            tmpS = TorroBex.Common.Config.Configs.Param.wheel_click.message;
                            OpenUrl(tmpS);
                            break;
                        case "063600":
                            tmpS = TorroBex.Common.Config.Configs.Param.key_5.message;
                            OpenUrl(tmpS);
                            break;
                        case "063700":
                            tmpS = TorroBex.Common.Config.Configs.Param.key_4.message;
                            OpenUrl(tmpS);
                            break;
                        case "063800":
                            tmpS = TorroBex.Common.Config.Configs.Param.dpi_key.message;
                            OpenUrl(tmpS);
                            break;
                        case "062100":
                            tmpS = TorroBex.Common.Config.Configs.Param.left.preset_txt;
                            EnterPresetText(tmpS);
                            break;
                        case "062200":
                            tmpS = TorroBex.Common.Config.Configs.Param.right.preset_txt;
                            EnterPresetText(tmpS);
                            break;
                        case "062300":
                            tmpS = TorroBex.Common.Config.Configs.Param.wheel_click.preset_txt;
                            EnterPresetText(tmpS);
                            break;
                        case "062600":
                            tmpS = TorroBex.Common.Config.Configs.Param.key_5.preset_txt;
                            EnterPresetText(tmpS);
                            break;
                        case "062700":
                            tmpS = TorroBex.Common.Config.Configs.Param.key_4.preset_txt;
                            EnterPresetText(tmpS);
                            break;
                        case "062800":
                            tmpS = TorroBex.Common.Config.Configs.Param.dpi_key.preset_txt;
                            EnterPresetText(tmpS);
                            break;
                    }
            }
            catch (Exception ex)
            {
                // Failures in Process.Start, or a null message, end up here and are only logged.
                // The caller is a notification callback and gets no error back.
                ML9Driver.LogHelper.logInfo($"PrintPresetText:{ex.Message}");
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
                        url = $"http://{url}";
                    }
                    System.Diagnostics.Process.Start(url);
                }
                else
                {
                    // The tip box is UI, so it is shown through the Dispatcher because this can
                    // run on a notification thread.
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        MessageBoxDemo.Components.MessageBoxHelper.Info(ML9Driver.Universal.LanguageString("button_open_url_tips2"), ML9Driver.Universal.LanguageString("tips"), callback =>
                        {
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }));
                }
            }
            catch (Exception ex)
            {
                ML9Driver.LogHelper.logInfo($"OpenUrl:{ex.Message}");
            }
        }
        /// <summary>
        /// Types text by putting it on the clipboard and sending Ctrl+V to the focused window. The
        /// old clipboard content is not restored.
        /// </summary>
        private void EnterPresetText(string str)
        {
            lock (lockTxt)
            {
                // The clipboard calls need a single-threaded apartment thread, so the paste runs
                // on a new thread set to STA before Start.
                System.Threading.Thread tmpThread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        System.Windows.Clipboard.Clear();
                        System.Windows.Clipboard.Flush();
                        System.Windows.Clipboard.SetText(str);
                        System.Windows.Clipboard.Flush();
                        // SendWait returns only after the keystroke is processed. "^{v}" is Ctrl
                        // held with V.
                        System.Windows.Forms.SendKeys.SendWait("^{v}");
                    }
                    catch (Exception ex)
                    {
                        ML9Driver.LogHelper.logInfo($"{ex.Message}");
                    }
                });
                tmpThread.TrySetApartmentState(System.Threading.ApartmentState.STA);
                tmpThread.Start();
                // The lock is held through this pause, so a second preset arriving within 300 ms
                // waits rather than overwriting the clipboard before the first paste lands.
                System.Threading.Thread.Sleep(300);
            }
        }
        private void Navigation_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Back navigation inside the sub-page frame is cancelled, so leaving the page only
            // goes through Btn_Back_Click.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                e.Cancel = true;
            }
        }
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                ML9Driver.MenuInfo info = (ML9Driver.MenuInfo)e.AddedItems[0];
                // Menu ids are one-based strings, so for example id "3" gives index 2, the macro
                // page. A non-numeric id makes int.Parse throw.
                lastSelectIndex = int.Parse(info.id) - 1;
                switch (lastSelectIndex)
                {
                    case 0:
                        Navigation.Navigate(PageButton.instance);
                        // The OK and Default buttons (canvas_button) are shown only for indexes 0
                        // and 1, the only pages that Button_Click can save or reset.
                        canvas_button.Visibility = Visibility.Visible;
                        // The button page gets jump, so it can send the user to the macro or
                        // preset-text editor.
                        PageButton.instance.jump_action = jump;
                        break;
                    case 1:
                        Navigation.Navigate(PagePerformance.instance);
                        canvas_button.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        Navigation.Navigate(PageMacro.instance);
                        // The macro and preset-text pages get tips, to show a brief saving banner
                        // after they save.
                        PageMacro.instance.tip_action = tips;
                        canvas_button.Visibility = Visibility.Collapsed;
                        break;
                    case 3:
                        Navigation.Navigate(PagePresetText.instance);
                        PagePresetText.instance.tip_action = tips;
                        canvas_button.Visibility = Visibility.Collapsed;
                        break;
                    case 4:
                        Navigation.Navigate(PageSetText.instance);
                        canvas_button.Visibility = Visibility.Collapsed;
                        break;
                    case 5:
                        Navigation.Navigate(PageAbout.instance);
                        canvas_button.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }
        /// <summary>
        /// Shows the saving banner, then hides it after one second. The delay runs on a task, so
        /// the UI thread is not blocked.
        /// </summary>
        void tips(bool b)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Lbl_Tips_Details.Content = ML9Driver.Universal.LanguageString("tips_saving");
                Border_Tips.Visibility = System.Windows.Visibility.Visible;
                System.Threading.Tasks.Task.Run((async () =>
                {
                    await System.Threading.Tasks.Task.Delay(1000);
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        Border_Tips.Visibility = System.Windows.Visibility.Hidden;
                    }));
                }));
            }));
        }
        /// <summary>
        /// Selecting index 2 or 3 raises list_box_SelectionChanged, which does the navigation, so
        /// this only changes the selection.
        /// </summary>
        void jump(bool b, bool macro)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (macro)
                {
                    list_box.SelectedIndex = 2;
                }
                else
                {
                    list_box.SelectedIndex = 3;
                }
            }));
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button clickButton = (Button)sender;
            // Tag "111" marks the OK button and any other tag means Default. The Default path
            // below also depends on Btn_OK carrying this tag.
            if (clickButton.Tag.ToString() == "111")
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    // Locking the controls and starting the timer are dispatched before the
                    // settings are written, so the user cannot change page or click again
                    // mid-save.
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        SetButtonEnable(false);
                        timerout = new DispatcherTimer();
                        timerout.Interval = TimeSpan.FromSeconds(5);
                        timerout.Tick += new EventHandler(timer_Manual_Tick);
                        startTime = DateTime.Now;
                        timerout.Start();
                    }));
                    string jsonData = "";
                    switch (lastSelectIndex)
                    {
                        case 0:
                            // Only indexes 0 and 1 write settings. On other indexes this step does
                            // nothing, but the lock and completion message still run.
                            jsonData = TorroBex.Common.JsonData.Set_MouseButton();
                            break;
                        case 1:
                            jsonData = TorroBex.Common.JsonData.Set_Performance();
                            break;
                    }
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        // Unlocks the controls and sets isSetComplete, so the next timer tick just
                        // stops the timer.
                        SetButtonEnable();
                        string tips = ML9Driver.Universal.LanguageString("tips_setting_complete");
                        MessageBoxDemo.Components.MessageBoxHelper.Info(tips, ML9Driver.Universal.LanguageString("tips"), callback =>
                        {
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }));
                });
            }
            else
            {
                switch (lastSelectIndex)
                {
                    case 0:
                        // Defaults are loaded into the data first. Calling the OK handler then
                        // writes them to the device through the same locked save path.
                        TorroBex.Common.JsonData.Default_MouseButton();
                        break;
                    case 1:
                        TorroBex.Common.JsonData.Default_Performance();
                        break;
                }
                Button_Click(Btn_OK, null);
            }
        }
        void timer_Manual_Tick(object sender, EventArgs e)
        {
            // A tick while the save is still running only gives up once 60 seconds have passed
            // since startTime. With 5-second ticks that is at least 12 ticks.
            if (!isSetComplete)
            {
                //设置超时
                if ((DateTime.Now - startTime).TotalSeconds >= 60)
                {
                    timerout.Stop();
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        // A timed-out save unlocks the controls and reports failure, so the page
                        // does not stay locked.
                        SetButtonEnable();
                        MessageBoxDemo.Components.MessageBoxHelper.Info(ML9Driver.Universal.LanguageString("tips_setting_failed"), ML9Driver.Universal.LanguageString("tips"), callback =>
                        {
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }));
                }
            }
            else
            {
                timerout.Stop();
            }
        }
        /// <summary>
        /// 正在设置时不允许用户操作界面
        /// </summary>
        /// <param name="enable"></param>
        void SetButtonEnable(bool enable = true)
        {
            // isSetComplete follows the enable state: false while saving, true once the controls
            // are unlocked.
            isSetComplete = enable;
            if (enable)
            {
                Border_Tips.Visibility = System.Windows.Visibility.Hidden;
                Btn_OK.IsEnabled = true;
                Btn_Default.IsEnabled = true;
                list_box.IsEnabled = true;
                // ENABLE tells other listeners to unlock their own controls along with this page.
                ML9Driver.CZNotification.Post("ENABLE", true);
            }
            else
            {
                Lbl_Tips_Details.Content = ML9Driver.Universal.LanguageString("tips_setting");
                Border_Tips.Visibility = System.Windows.Visibility.Visible;
                Btn_Default.IsEnabled = false;
                Btn_OK.IsEnabled = false;
                list_box.IsEnabled = false;
                // ENABLE false asks the other listeners to lock their controls for the duration of
                // the save.
                ML9Driver.CZNotification.Post("ENABLE", false);
            }
        }
        public void RefreshConnectStatus()
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                // The indicators are hidden unless the wired mouse is open, or the dongle is open
                // with a wireless link. GetCurrentDeviceStatus sets those two wireless flags
                // together.
                if (!TorroBex.Common.Config.isOpenMouse && (!TorroBex.Common.Config.isWirelessConnect || !TorroBex.Common.Config.isOpenDongle))
                {
                    Img_Connect.Visibility = System.Windows.Visibility.Hidden;
                    Img_Battery.Visibility = System.Windows.Visibility.Hidden;
                    Lbl_BatteryValue.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    Img_Connect.Visibility = System.Windows.Visibility.Visible;
                    if (TorroBex.Common.Config.isOpenMouse)
                    {
                        // A wired connection shows the USB icon, and a dongle connection shows the
                        // wireless icon.
                        Img_Connect.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Image/connect_usb.png"));
                    }
                    else
                    {
                        Img_Connect.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Image/connect_wifi.png"));
                    }
                }
            }));
        }
        public void RefreshBattery(bool read = true)
        {
            // Uses the same visibility condition as RefreshConnectStatus, so either method alone
            // hides all three indicators when nothing is connected.
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                if (!TorroBex.Common.Config.isOpenMouse && (!TorroBex.Common.Config.isWirelessConnect || !TorroBex.Common.Config.isOpenDongle))
                {
                    Img_Connect.Visibility = System.Windows.Visibility.Hidden;
                    Img_Battery.Visibility = System.Windows.Visibility.Hidden;
                    Lbl_BatteryValue.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    Img_Battery.Visibility = System.Windows.Visibility.Visible;
                    if (TorroBex.Common.Config.isOpenMouse)
                    {
                        // In wired mode only the battery0 image is shown, and no percentage label
                        // is set.
                        Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Image/battery0.png"));
                    }
                    else
                    {
                        // Wireless level is copied from the device into Config, then shown as a
                        // percent and bucketed into an image: 10 or below gives battery1, 11 to 24
                        // battery2, 25 to 59 battery3, and 60 or more battery4. For example, 30
                        // shows "30%" with battery3.
                        TorroBex.Common.Config.batteryLevel = TorroBex.Common.Config.CurrentDevice.battery;
                        Lbl_BatteryValue.Visibility = System.Windows.Visibility.Visible;
                        Lbl_BatteryValue.Content = $"{TorroBex.Common.Config.batteryLevel}%";
                        if (!(TorroBex.Common.Config.batteryLevel > 10))
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Image/battery1.png"));
                        }
                        else if (TorroBex.Common.Config.batteryLevel > 10 && TorroBex.Common.Config.batteryLevel < 25)
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Image/battery2.png"));
                        }
                        else if (TorroBex.Common.Config.batteryLevel >= 25 && TorroBex.Common.Config.batteryLevel < 60)
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Image/battery3.png"));
                        }
                        else if (!(TorroBex.Common.Config.batteryLevel < 60))
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Image/battery4.png"));
                        }
                        else
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Image/battery0.png"));
                            Lbl_BatteryValue.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                }
            }));
        }
        private void Btn_Back_Click(object sender, RoutedEventArgs e)
        {
            // Any open message box is asked to close before the page is hidden.
            ML9Driver.CZNotification.Post("MESSAGEBOXCLOSE", true);
            // Undoes the three registrations made in Page_Loaded before the page is hidden and
            // GOBACK is posted for the host to navigate.
            ML9Driver.CZNotification.RemoveAll("UPDATEENABLE");
            ML9Driver.CZNotification.RemoveAll("PRESETTEXT");
            ML9Driver.CZNotification.RemoveAll("DEVICEREFRESH");
            this.Hide();
            ML9Driver.CZNotification.Post("GOBACK", true);
        }
    }
}
