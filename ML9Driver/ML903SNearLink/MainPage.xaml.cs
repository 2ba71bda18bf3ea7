/*
 * Runs the device configuration screen: a side menu whose selection switches the inner frame
 * between settings pages, plus icons for the connection and the battery. On load the page
 * subscribes to notifications that enable or disable its controls, refresh device state, and run
 * the action bound to a device key (start a program, open a URL or paste preset text). Device
 * state is kept in the static Config: GetCurrentDeviceStatus fills it from the current device's
 * work modes, and the connect and battery views then read it. Saving runs on a worker thread with
 * a timer guarding it, and going back removes the subscriptions before the page hides.
 */
using HandyControl.Tools.Extension;
using ML9Driver;
using ML903SNearLink.Common;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using WinForms = System.Windows.Forms;
using System.Threading.Tasks;
using HandyControl.Controls;
using MessageBoxDemo.Components;
using System.Diagnostics;

namespace ML903SNearLink
{
	/// <summary>
	/// 设备配置主界面
	/// </summary>
	public partial class MainPage : Page
	{
		/// <summary>
		/// Win32 key injection; in PressKey the flag 2 marks a key release and 1 an extended key,
		/// so 2 | 1 releases the key and 0 | 1 presses it.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
		private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

		/// <summary>
		/// Created anew on each save; it ticks every 5 seconds and gives up after 60.
		/// </summary>
		private System.Windows.Threading.DispatcherTimer timerout;
		/// <summary>
		/// Time the current save started, which timer_Manual_Tick measures against.
		/// </summary>
		private DateTime startTime;
		private SideMenuItem sideMenuItem = null;
		/// <summary>
		/// Zero-based menu position (menu id minus one), which also picks what Save and Default
		/// write.
		/// </summary>
		private int lastSelectIndex = 0;
		/// <summary>
		/// False while a save is running; set only by SetButtonEnable, and read by the timer to
		/// decide whether to stop.
		/// </summary>
		private bool isSetComplete = true;

		public MainPage(ML9Driver.Common.Config.Device d)
		{
			// Set before InitializeComponent because the handlers and the refresh methods read
			// Config.CurrentDevice as shared static state.
			Config.CurrentDevice = d;
			InitializeComponent();
		}
		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			CZNotification.Add("UPDATEENABLE", (obj) =>
			{
				// Notifications may arrive off the UI thread, so control changes are marshalled
				// through the Dispatcher.
				Dispatcher.Invoke(() =>
				{
					list_box.IsEnabled = obj;
					Btn_OK.IsEnabled = obj;
					Btn_Default.IsEnabled = obj;
				});
			});

			CZNotification.Add("DEVICEREFRESH", (obj) =>
			{
				if (obj != null)
				{
					LogHelper.logInfo(string.Format("DEVICEREFRESH NOTI: {0}", obj.devicePID));
					// A refresh counts for this page if its PID matches either the main device or
					// the dongle.
					if (obj.devicePID == Config.CurrentDevice.mainDeviceInfo.pid || obj.devicePID == Config.CurrentDevice.dongleDeviceInfo.pid)
					{
						GetCurrentDeviceStatus();
						// With neither a wired nor a wireless link left, the page returns to the
						// previous screen as if Back were pressed.
						if (!Config.isOpenMouse && !Config.isWirelessConnect)
						{
							this.Dispatcher.Invoke(() =>
							{
								Btn_Back_Click(Btn_Back, null);
							});
						}
						else
						{
							RefreshConnectStatus();
							RefreshBattery(true);
						}
					}
				}
			});

			CZNotification.Add("PRESETTEXT", (obj) =>
			{
				LogHelper.logInfo(string.Format("PRESETTEXT NOTI - notiDeviceId:{0}", obj.deviceId));
				LogHelper.logInfo(string.Format("PRESETTEXT NOTI - keycode:{0}", obj.keycode));
				// Only key events from this device's main unit or dongle trigger a preset action.
				if (obj.deviceId == Config.CurrentDevice.mainDeviceInfo.deviceId
					|| obj.deviceId == Config.CurrentDevice.dongleDeviceInfo.deviceId
					)
				{
					this.PrintPresetText(obj.keycode);
				}
			});

			// Menu data is loaded off the UI thread; selecting the first item then raises
			// SelectionChanged, which opens the first page.
			Task.Run(async () =>
			{
				Common.JsonData.Init();
				this.Dispatcher.Invoke(() => {
					list_box.DataContext = Common.JsonData.menuInfos;
					list_box.SelectedItem = Common.JsonData.menuInfos[0];
				});
			});
		}

		private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Device state is refreshed each time the page becomes visible, so returning to it
			// shows current status.
			if (Convert.ToBoolean(e.NewValue))
			{
				GetCurrentDeviceStatus();
				RefreshConnectStatus();
				RefreshBattery();
			}
		}

		private void GetCurrentDeviceStatus()
		{
			// All three flags are cleared first, so if both work modes are zero the device reads
			// as disconnected.
			Config.isOpenMouse = false; Config.isOpenDongle = false; Config.isWirelessConnect = false;
			// A non-zero main work mode means a wired link and wins over the dongle; only if it is
			// zero does a non-zero dongle work mode mark a wireless link.
			if (Config.CurrentDevice.mainDeviceInfo.workmode != 0)
			{
				Config.isOpenMouse = true;
			}
			else
			{
				if (Config.CurrentDevice.dongleDeviceInfo.workmode != 0)
				{
					Config.isOpenDongle = true; Config.isWirelessConnect = true;
				}
			}
		}

		public static void PressKey(WinForms.Keys key, bool up)
		{
			if (up)
				keybd_event((byte)key, 0x45, 2 | 1, (UIntPtr)0);
			else
				keybd_event((byte)key, 0x45, 0 | 1, (UIntPtr)0);
		}

		private static readonly object lockTxt = new object();
		private void PrintPresetText(string keycode)
		{
			try
			{
				LogHelper.logInfo("keycode:" + keycode);
				string str = "";
				string result = "";
				string result2 = "";
				// The 0611xx–0618xx codes start the configured message with Process.Start, the
				// 0631xx–0638xx codes open it as a URL, and the 0621xx–0628xx codes paste the
				// key's preset text; any other code does nothing.
				switch (keycode)
				{
					case "061100":
						//左键
						str = Config.Configs.Param.left.message;
						// An empty message skips the launch; a null one throws on Length and ends
						// in the catch below, which logs it.
						if (str.Length > 0)
						{
							Process.Start(str);
						}
						break;
					case "061200":
						//右键
						str = Config.Configs.Param.right.message;
						if (str.Length > 0)
						{
							Process.Start(str);
						}
						break;
					case "061300":
						//滚轮键
						str = Config.Configs.Param.wheel_click.message;
						if (str.Length > 0)
						{
							Process.Start(str);
						}
						break;
					case "061600":
						//键盘A
						str = Config.Configs.Param.key_5.message;
						if (str.Length > 0)
						{
							Process.Start(str);
						}
						break;
					case "061700":
						//键盘B
						str = Config.Configs.Param.key_4.message;
						if (str.Length > 0)
						{
							Process.Start(str);
						}
						break;
					case "061800":
						//DPI
						str = Config.Configs.Param.dpi_key.message;
						if (str.Length > 0)
						{
							Process.Start(str);
						}
						break;
					case "063100":
						//左键
						result = Config.Configs.Param.left.message;
						OpenUrl(result);
						break;
					case "063200":
						//右键
						result = Config.Configs.Param.right.message;
						OpenUrl(result);
						break;
					case "063300":
						//滚轮中键
						result = Config.Configs.Param.wheel_click.message;
						OpenUrl(result);
						break;
					case "063600":
						//键盘A
						result = Config.Configs.Param.key_5.message;
						OpenUrl(result);
						break;
					case "063700":
						//键盘B
						result = Config.Configs.Param.key_4.message;
						OpenUrl(result);
						break;
					case "063800":
						//DPI
						result = Config.Configs.Param.dpi_key.message;
						OpenUrl(result);
						break;
					case "062100":
						//左键
						result2 = Config.Configs.Param.left.preset_txt;
						EnterPresetText(result2);
						break;
					case "062200":
						//右键
						result2 = Config.Configs.Param.right.preset_txt;
						EnterPresetText(result2);
						break;
					case "062300":
						//滚轮键
						result2 = Config.Configs.Param.wheel_click.preset_txt;
						EnterPresetText(result2);
						break;
					case "062600":
						//A键
						result2 = Config.Configs.Param.key_5.preset_txt;
						EnterPresetText(result2);
						break;
					case "062700":
						//B键
						result2 = Config.Configs.Param.key_4.preset_txt;
						EnterPresetText(result2);
						break;
					case "062800":
						//DPI
						result2 = Config.Configs.Param.dpi_key.preset_txt;
						EnterPresetText(result2);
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
			try
			{
				// An empty URL gives the user a prompt instead of opening anything.
				if (url.Length > 0)
				{
					if (!url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://"))
					{
						url = "http://" + url;
					}
					Process.Start(url);
				}
				else
				{
					this.Dispatcher.Invoke(new Action(delegate
					{
						MessageBoxHelper.Info(Universal.LanguageString("button_open_url_tips2"), Universal.LanguageString("tips"), (MessageBoxResult callback) =>
						{

						}, MessageBoxWindow.ButtonType.OK);
					}));
				}
			}
			catch (Exception ex)
			{
				LogHelper.logInfo("OpenUrl:" + ex.Message);
			}
		}

		private void EnterPresetText(string str)
		{
			// The lock and the 300 ms sleep inside it space out pastes, so a second preset waits
			// until the first has had time to paste before it replaces the clipboard.
			lock (lockTxt)
			{
				// The clipboard must be used from an STA thread, so a dedicated thread sets the
				// text and then sends Ctrl+V to the window that has focus.
				Thread thread = new Thread(new ThreadStart(delegate
				{
					try
					{
						Clipboard.Clear();
						Clipboard.Flush();
						Clipboard.SetText(str);
						Clipboard.Flush();
						WinForms.SendKeys.SendWait("^{v}");
					}
					catch (Exception ex)
					{
						LogHelper.logInfo(ex.Message);
					}
				}));
				thread.TrySetApartmentState(ApartmentState.STA);
				thread.Start();
				Thread.Sleep(300);
			}
		}

		private void Navigation_Navigating(object sender, NavigatingCancelEventArgs e)
		{
			// Back navigation in the inner frame is cancelled so that only menu selection changes
			// the page shown.
			if (e.NavigationMode == NavigationMode.Back)
			{
				e.Cancel = true;
			}
		}

		#region "菜单点击事件"
		private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0)
			{
				MenuInfo selectMenuInfo = (MenuInfo)e.AddedItems[0];
				// Menu ids start at one; for example id "1" gives 0 and opens the button page. A
				// non-numeric id makes int.Parse throw.
				lastSelectIndex = int.Parse(selectMenuInfo.id) - 1;
				switch (lastSelectIndex)
				{
					case 0://Button
						Navigation.Navigate(PageButton.instance);
						canvas_button.Visibility = Visibility.Visible;
						// Hands the button page a callback that can switch the menu to the macro
						// or preset text page.
						PageButton.instance.jump_action = jump;
						break;
					case 1://DPI
						Navigation.Navigate(PagePerformance.instance);
						canvas_button.Visibility = Visibility.Visible;
						break;
					case 2://macro
						Navigation.Navigate(PageMacro.instance);
						PageMacro.instance.tip_action = tips;
						// The Save and Default buttons show only on the button and DPI pages, the
						// only ones Button_Click writes for.
						canvas_button.Visibility = Visibility.Collapsed;
						break;
					case 3://PreText
						Navigation.Navigate(PagePresetText.instance);
						PagePresetText.instance.tip_action = tips;
						canvas_button.Visibility = Visibility.Collapsed;
						break;
					case 4://SetText
						Navigation.Navigate(PageSetText.instance);
						canvas_button.Visibility = Visibility.Collapsed;
						break;
					case 5://Setting
						Navigation.Navigate(PageAbout.instance);
						canvas_button.Visibility = Visibility.Collapsed;
						break;
				}
			}
		}
		#endregion

		//提示
		private void tips(bool b)
		{
			// Shows the saving notice for about one second and then hides it again from a pool
			// task.
			Application.Current.Dispatcher.Invoke(new Action(delegate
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
			}));
		}

		//跳转
		private void jump(bool b, bool macro)
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				// Changing SelectedIndex raises list_box_SelectionChanged, which performs the
				// navigation: index 2 is the macro page and index 3 the preset text page.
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

		#region "按钮点击"
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Button button = (Button)sender;
			// Tag "111" marks Save; any other tag is treated as Default.
			if (button.Tag.ToString() == "111")
			{
				// The write runs on a pool thread so the UI stays responsive; UI steps before and
				// after it go through the Dispatcher.
				Task.Run(() =>
				{
					this.Dispatcher.Invoke(() =>
					{
						SetButtonEnable(false);
						//超时控制
						timerout = new System.Windows.Threading.DispatcherTimer();
						timerout.Interval = TimeSpan.FromSeconds(5);
						timerout.Tick += new EventHandler(timer_Manual_Tick);
						startTime = DateTime.Now;
						timerout.Start();
					});
					string re = "";
					switch (lastSelectIndex)
					{
						case 0://鼠标按键
							re = Common.JsonData.Set_MouseButton();
							break;
						case 1://回报率
							re = Common.JsonData.Set_Performance();
							break;
					}
					this.Dispatcher.Invoke(() =>
					{
						// Clears isSetComplete's false state, so the next timer tick stops the
						// timer without reporting failure.
						SetButtonEnable(true);
						string message = Universal.LanguageString("tips_setting_complete");
						MessageBoxDemo.Components.MessageBoxHelper.Info(message, Universal.LanguageString("tips"), (MessageBoxResult callback) => {

						}, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
					});
				});
			}
			else
			{
				switch (lastSelectIndex)
				{
					case 0://鼠标按键
						Common.JsonData.Default_MouseButton();
						break;
					case 1://回报率
						Common.JsonData.Default_Performance();
						break;
				}
				// After defaults are restored, the method re-enters with Btn_OK as sender, so the
				// defaults are saved by the same path as Save.
				this.Button_Click(Btn_OK, null);
			}
		}


		//超時控制
		private void timer_Manual_Tick(object sender, EventArgs e)
		{
			if (!isSetComplete)
			{
				// Ticks come every 5 seconds, so the failure message appears on the first tick at
				// or after 60 seconds, for example the twelfth.
				if ((DateTime.Now - startTime).TotalSeconds >= 60)
				{
					timerout.Stop();
					this.Dispatcher.Invoke(() =>
					{
						SetButtonEnable(true);
						MessageBoxDemo.Components.MessageBoxHelper.Info(Universal.LanguageString("tips_setting_failed"), Universal.LanguageString("tips"), (MessageBoxResult callback) => {

						}, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
					});
				}
			}
			else
			{
				timerout.Stop();
			}
		}
		#endregion

		#region "按鈕事件"
		private void SetButtonEnable(bool enable = true)
		{
			// This flag is what timer_Manual_Tick reads to decide between stopping quietly and
			// reporting a timeout.
			isSetComplete = enable;
			if (enable)
			{
				Border_Tips.Visibility = Visibility.Hidden;
				Btn_OK.IsEnabled = true;
				Btn_Default.IsEnabled = true;
				list_box.IsEnabled = true;
				// The "ENABLE" post tells the subpages to enable or disable their controls along
				// with this page.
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
		#endregion


		public void RefreshConnectStatus()
		{
			this.Dispatcher.Invoke(new Action(delegate
			{
				// GetCurrentDeviceStatus sets the dongle and wireless flags together, so this
				// hides everything when there is neither a wired nor a wireless link.
				if (!Config.isOpenMouse && (!Config.isOpenDongle || !Config.isWirelessConnect))
				{
					Img_Connect.Visibility = Visibility.Hidden;
					Img_Battery.Visibility = Visibility.Hidden;
					Lbl_BatteryValue.Visibility = Visibility.Hidden;
					return;
				}
				Img_Connect.Visibility = Visibility.Visible;
				// A wired link shows the USB icon; otherwise the link must be wireless.
				if (Config.isOpenMouse)
				{
					//有线
					Img_Connect.Source = new BitmapImage(new Uri("pack://application:,,,/Image/connect_usb.png"));
				}
				else
				{
					//无线
					Img_Connect.Source = new BitmapImage(new Uri("pack://application:,,,/Image/connect_wifi.png"));
				}
			}));
		}
		public void RefreshBattery(bool read = true)
		{
			this.Dispatcher.Invoke(new Action(delegate
			{
				if (!Config.isOpenMouse && (!Config.isWirelessConnect || !Config.isOpenDongle))
				{
					Img_Connect.Visibility = Visibility.Hidden;
					Img_Battery.Visibility = Visibility.Hidden;
					Lbl_BatteryValue.Visibility = Visibility.Hidden;
					return;
				}
				Img_Battery.Visibility = Visibility.Visible;
				if (Config.isOpenMouse)
				{
					//有线
					Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery0.png"));
				}
				else
				{
					// Only a wireless device shows a battery level; a wired one shows a fixed icon
					// and no percentage.
					Config.batteryLevel = Config.CurrentDevice.battery;
					//battery
					Lbl_BatteryValue.Visibility = Visibility.Visible;
					Lbl_BatteryValue.Content = string.Format("{0}%", Config.batteryLevel);
					// Level bands: up to 10 uses battery1, 11–24 battery2, 25–59 battery3 and 60
					// or more battery4; for example 30 gives battery3 and the label "30%".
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
			}));
		}
		private void Btn_Back_Click(object sender, RoutedEventArgs e)
		{
			// Subscriptions are removed before the GOBACK post, so a hidden page no longer reacts
			// to device or key events; Page_Loaded adds them again if the page loads later.
			CZNotification.Post("MESSAGEBOXCLOSE", true);
			CZNotification.RemoveAll("UPDATEENABLE");
			CZNotification.RemoveAll("PRESETTEXT");
			CZNotification.RemoveAll("DEVICEREFRESH");

			this.Hide();
			CZNotification.Post("GOBACK", true);
		}
	}
}
