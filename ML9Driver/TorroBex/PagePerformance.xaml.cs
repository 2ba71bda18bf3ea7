/*
 * Shows and edits mouse performance settings kept in Config.Configs.Param: report rate, lod,
 * debounce, battery LED, wake-up, the number of DPI levels, and the selected level's DPI and
 * color. Page_Loaded registers CZNotification handlers and fills the controls through InitData,
 * and the notification handlers drop messages for other devices before changing a selection.
 * Selection handlers write control indexes back into Config.Configs.Param, so each combo's item
 * order must match the stored index it mirrors. The DPI text box handlers clamp and round typed
 * values into dpi_slider. The color panel paints an HSV palette into Bitmap, and clicking or
 * dragging on it sets curSensity.color from the pixel under the point, so curSensity must be set
 * before a color is picked.
 */
using TorroBex.Common;
using ML9Driver;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TorroBex
{
    public partial class PagePerformance : Page
    {
        private static PagePerformance _instance = null;
        /// <summary>
        /// Creates the page on the first read and returns that same object on later reads.
        /// </summary>
        public static PagePerformance instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PagePerformance();
                }
                return _instance;
            }
        }

        private int leave = 0;
        /// <summary>
        /// Level whose color the palette handlers edit; it is null until list_box selects an item
        /// or a color label is clicked.
        /// </summary>
        private ML9Driver.MouseSensity curSensity = null;
        /// <summary>
        /// Palette image that InitAreaColor builds and GetAreaColor reads; it stays null until the
        /// first InitAreaColor call.
        /// </summary>
        public System.Windows.Media.Imaging.WriteableBitmap Bitmap { get; set; }

        public PagePerformance()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Routes SelectLevelNoti through Dispatcher.Invoke so list_box is changed on the UI
            // thread; RATE needs no wrapper because InitRate invokes the dispatcher itself.
            CZNotification.Add("CURRENTDPILEVEL", (obj) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    SelectLevelNoti(obj);
                });
            });
            CZNotification.Add("RATE", (obj) =>
            {
                RateNoti(obj);
            });

            // Payload is used directly as the page's enabled state, then the rate list and all
            // other controls are rebuilt.
            CZNotification.Add("ENABLE", (obj) =>
            {
                IsEnabled = obj;
                InitRate(Config.isWirelessConnect);
                InitData();
            });
            InitData();
            // Color panel starts hidden and is shown only by Lbl_Color_MouseUp.
            Stack_Color.Visibility = Visibility.Hidden;
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Rebuilds the rate list each time the page becomes visible, so it follows the
                // current wireless state.
                InitRate(Config.isWirelessConnect);
            }
        }

        /// <summary>
        /// Order matters: cb_level must be filled and selected before list_box is built, because
        /// the list length is read from cb_level.SelectedItem, and InitSelectLevel runs last
        /// because it needs list_box items.
        /// </summary>
        private void InitData()
        {
            check_battery_led.IsChecked = Config.Configs.Param.batteryLed.ToObject<int>() != 0;
            check_wake_up.IsChecked = Config.Configs.Param.wakeUp.ToObject<int>() != 0;

            // Items are cleared first so repeated calls, such as on ENABLE, do not duplicate
            // entries.
            cb_lod.Items.Clear();
            foreach (var lod in Config.Configs.Param.lod)
            {
                cb_lod.Items.Add(lod.ToString());
            }
            // Null or too-large stored indexes fall back to the last item; with lodMaxIndex 4 a
            // stored 7 becomes 3.
            if (Config.Configs.Param.lodIndex == null || Config.Configs.Param.lodIndex > Config.lodMaxIndex - 1)
            {
                Config.Configs.Param.lodIndex = Config.lodMaxIndex - 1;
            }
            cb_lod.SelectedIndex = Config.Configs.Param.lodIndex.ToObject<int>();

            cb_debounce.Items.Clear();
            foreach (var debounce in Config.Configs.Param.debounce)
            {
                cb_debounce.Items.Add(debounce.ToString());
            }
            if (Config.Configs.Param.debounceIndex == null || Config.Configs.Param.debounceIndex > Config.debounceMaxIndex - 1)
            {
                Config.Configs.Param.debounceIndex = Config.debounceMaxIndex - 1;
            }
            cb_debounce.SelectedIndex = Config.Configs.Param.debounceIndex.ToObject<int>();

            cb_level.Items.Clear();
            // Item text is the level count, from MinDpiIndex up to MaxDpiIndex, while the stored
            // levelIndex is a position; with MinDpiIndex 1 and a null levelIndex, position 1 is
            // selected and shows "2".
            for (int ii = Config.MinDpiIndex; ii <= Config.MaxDpiIndex; ii++)
            {
                cb_level.Items.Add(ii.ToString());
            }
            if (Config.Configs.Param.levelIndex == null)
            {
                Config.Configs.Param.levelIndex = Config.MinDpiIndex;
            }
            cb_level.SelectedIndex = Config.Configs.Param.levelIndex.ToObject<int>();

            ObservableCollection<ML9Driver.MouseSensity> oList = new ObservableCollection<ML9Driver.MouseSensity>();
            for (int i = 0; i < Config.MaxDpiIndex; i++)
            {
                // Each title becomes the localized "performance_level" text, a space and the old
                // title's last character, so the trailing character survives repeated calls;
                // Lbl_Color_MouseUp later parses that character as the level number.
                JsonData.mouseSensities[i].title = ML9Driver.Universal.LanguageString("performance_level") + " " + JsonData.mouseSensities[i].title.Substring(JsonData.mouseSensities[i].title.Length - 1);
            }
            // Shows only the first N levels, where N is the number written in the selected
            // cb_level item.
            for (int i = 0; i < int.Parse(cb_level.SelectedItem.ToString()); i++)
            {
                oList.Add(JsonData.mouseSensities[i]);
            }
            list_box.ItemsSource = oList;

            InitSelectLevel(Config.Configs.Param.dpiIndex.ToObject<int>());
        }

        /// <summary>
        /// Messages whose deviceId matches neither the main device nor the dongle are ignored.
        /// </summary>
        private void SelectLevelNoti(dynamic obj)
        {
            //需要过滤掉非当前设备的消息。
            if (!(obj.deviceId == Config.CurrentDevice.mainDeviceInfo.deviceId ||
                 obj.deviceId == Config.CurrentDevice.dongleDeviceInfo.deviceId))
                return;
            InitSelectLevel(obj.curDPI);
        }

        /// <summary>
        /// Stores the index before selecting it; an index above Items.Count selects item 1 instead,
        /// so with 4 items an index of 6 shows item 1 while dpiIndex keeps 6.
        /// </summary>
        private void InitSelectLevel(int selectIndex)
        {
            Config.Configs.Param.dpiIndex = selectIndex;
            if(selectIndex > list_box.Items.Count)
            {
                list_box.SelectedIndex = 1;
            }
            else
            {
                list_box.SelectedIndex = selectIndex;
            }
        }

        private void RateNoti(dynamic obj)
        {
            if (!(obj.deviceId == Config.CurrentDevice.mainDeviceInfo.deviceId ||
               obj.deviceId == Config.CurrentDevice.dongleDeviceInfo.deviceId))
                return;
            InitRate(obj.isWifi);
        }

        /// <summary>
        /// Everything runs inside Dispatcher.Invoke because RATE and ENABLE notifications call this
        /// directly.
        /// </summary>
        private void InitRate(bool isWifi)
        {
            this.Dispatcher.Invoke(() =>
            {
                cb_rate.Items.Clear();
                foreach (var s in Config.Configs.Param.grades)
                {
                    // Copying stops at the first grade whose text is "2000", so that entry and
                    // every later one are left out of cb_rate.
                    if (s.ToString() == "2000")
                        break;
                    cb_rate.Items.Add(s.ToString());
                }
                // When wireless and the stored rateIndex is above rateMaxIndex, rateMaxIndex is
                // shown; the stored rateIndex itself is not changed here.
                if (isWifi && Config.Configs.Param.rateIndex.ToObject<int>() > Config.rateMaxIndex)
                {
                    cb_rate.SelectedIndex = Config.rateMaxIndex;
                }
                else
                {
                    cb_rate.SelectedIndex = Config.Configs.Param.rateIndex.ToObject<int>();
                }

            });
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // The toggle only swaps list_box visibility; it changes no stored setting.
            list_box.Visibility = Visibility.Hidden;
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            list_box.Visibility = Visibility.Visible;
        }

        private void cb_rate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing Items fires SelectionChanged with only removed items, so this check keeps
            // that from writing -1 into the stored index; the same guard is used in the handlers
            // below.
            if (e.AddedItems.Count > 0)
            {
                Config.Configs.Param.rateIndex = cb_rate.SelectedIndex;
            }
        }

        private void cb_lod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Config.Configs.Param.lodIndex = cb_lod.SelectedIndex;
            }
        }

        private void cb_debounce_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Config.Configs.Param.debounceIndex = cb_debounce.SelectedIndex;
            }
        }

        /// <summary>
        /// Repeats InitData's title and list rebuild for the new level count, then restores the
        /// stored dpiIndex if it still fits.
        /// </summary>
        private void cb_level_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Config.Configs.Param.levelIndex = cb_level.SelectedIndex;
                ObservableCollection<ML9Driver.MouseSensity> oList = new ObservableCollection<ML9Driver.MouseSensity>();
                for (int i = 0; i < Config.MaxDpiIndex; i++)
                {
                    JsonData.mouseSensities[i].title = ML9Driver.Universal.LanguageString("performance_level") + " " + JsonData.mouseSensities[i].title.Substring(JsonData.mouseSensities[i].title.Length - 1);
                }
                for (int i = 0; i < int.Parse(cb_level.SelectedItem.ToString()); i++)
                {
                    oList.Add(JsonData.mouseSensities[i]);
                }
                list_box.ItemsSource = oList;
                int dpiIndex = Config.Configs.Param.dpiIndex.ToObject<int>();
                if (dpiIndex < list_box.Items.Count)
                {
                    list_box.SelectedIndex = dpiIndex;
                }
                else
                {
                    // A dpiIndex past the new list falls back to item 1; cutting the levels to 3
                    // with dpiIndex 5 selects item 1.
                    list_box.SelectedIndex = 1;
                }
            }
        }

        /// <summary>
        /// The chosen level becomes curSensity and dpi_slider's DataContext, so the slider's
        /// bindings point at that level, and its position is stored as dpiIndex.
        /// </summary>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                MouseSensity item = (MouseSensity)e.AddedItems[0];
                ML9Driver.LogHelper.logInfo(item.title);
                this.curSensity = item;
                this.dpi_slider.DataContext = item;
                Config.Configs.Param.dpiIndex = list_box.SelectedIndex;
            }
        }

        private void Mouse_Property_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Windows mouse control panel through rundll32.
            System.Diagnostics.Process.Start("RunDLL32.exe", "shell32.dll,Control_RunDLL main.cpl @0");
        }

        private void Txt_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the text with clamping and rounding, unlike plain typing.
            if (e.Key == Key.Enter)
            {
                TextBox tb = (TextBox)sender;
                SetTextValue(tb, true);
            }
        }

        private void Txt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks any typed chunk that does not parse as a short, which keeps letters and
            // symbols out of the box.
            short ir;
            if (!short.TryParse(e.Text, out ir))
                e.Handled = true;
        }

        private void Txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // Replacing Text moves the caret to the start, so it is put back at the end before the
            // value is checked without rounding.
            tb.Text = tb.Text.Replace(" ", "");//清空空格
            tb.Select(tb.Text.Length, 0);
            SetTextValue(tb);
        }

        /// <summary>
        /// Parse failure gives MinNumOfDpi. Empty text is left alone while typing and reset to
        /// MinNumOfDpi on Enter. While typing, an out-of-range value is clamped but not written
        /// back, so the user can keep typing. On Enter the clamped value is passed to
        /// Universal.Round with MinNumOfDpi as the step argument and written to both slider and
        /// text; with MaxNumOfDpi 16000, entering 20000 becomes 16000 before rounding.
        /// </summary>
        private void SetTextValue(System.Windows.Controls.TextBox tb, bool isEnter = false)
        {
            int intDpiValue = Config.MinNumOfDpi;
            if (tb.Text.Length != 0)
            {
                try
                {
                    intDpiValue = int.Parse(tb.Text.Trim());
                }
                catch (System.Exception)
                {
                    intDpiValue = Config.MinNumOfDpi;
                }
            }
            else
            {
                if (isEnter)
                {
                    this.dpi_slider.Value = intDpiValue;
                    tb.Text = intDpiValue.ToString();
                }
                return;
            }
            if (intDpiValue < Config.MinNumOfDpi)
            {
                intDpiValue = Config.MinNumOfDpi;
            }
            else if (intDpiValue > Config.MaxNumOfDpi)
            {
                intDpiValue = Config.MaxNumOfDpi;
            }
            else
            {
                if (!isEnter)
                {
                    this.dpi_slider.Value = intDpiValue;
                    tb.Text = intDpiValue.ToString();
                }
            }
            if (isEnter)
            {
                intDpiValue = ML9Driver.Universal.Round(intDpiValue, Config.MinNumOfDpi);
                this.dpi_slider.Value = intDpiValue;
                tb.Text = intDpiValue.ToString();
            }
        }

        /// <summary>
        /// Empty text becomes MinNumOfDpi, values outside the range are clamped, and values inside
        /// it are passed to Universal.Round with MinNumOfDpi.
        /// </summary>
        private void Txt_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            if (tb.Text.Length == 0)
            {
                tb.Text = Config.MinNumOfDpi.ToString();
            }
            else
            {
                if (int.Parse(tb.Text) > Config.MaxNumOfDpi)
                {
                    tb.Text = Config.MaxNumOfDpi.ToString();
                }
                else if (int.Parse(tb.Text) < Config.MinNumOfDpi)
                {
                    tb.Text = Config.MinNumOfDpi.ToString();
                }
                else
                {
                    tb.Text = ML9Driver.Universal.Round(int.Parse(tb.Text), Config.MinNumOfDpi).ToString();
                }
            }
        }

        private void list_color_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Stores the selected item's text as the color of the current level.
                this.curSensity.color = e.AddedItems[0].ToString();
            }
        }

        private void Lbl_Color_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The label's Tag is matched against level titles to find the level being recolored.
            Label lbl = (Label)sender;
            LogHelper.logInfo(lbl.Background.ToString());
            LogHelper.logInfo(lbl.Tag.ToString());
            string curColor = "#" + lbl.Background.ToString().Substring(3);
            foreach (MouseSensity ms in JsonData.mouseSensities)
            {
                // This compares the Tag text with the title, and curSensity keeps its earlier
                // value if nothing matches.
                if (ms.title == lbl.Tag.ToString())
                {
                    curSensity = ms;
                    break;
                }
            }
            string title = curSensity.title;
            LogHelper.logInfo(title);

            //选择级别
            list_box.SelectedIndex = int.Parse(curSensity.title.Substring(title.Length - 1)) - 1;

            // The palette is rebuilt before the panel is shown, so Bitmap exists before any
            // palette click reads it.
            InitAreaColor();
            Stack_Color.Visibility = Visibility.Visible;
        }

        private void Stack_Color_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePos = e.GetPosition(Stack_Color);
            // Clicks inside a canvas-sized rectangle starting 30 right and 180 down from the
            // panel's origin keep the panel open; with a 256 by 160 canvas that is x 30 to 286 and
            // y 180 to 340, and any other click hides it.
            if ((mousePos.X >= 30.0 && mousePos.X <= canvas.ActualWidth + 30.0) && (mousePos.Y >= 180.0 && mousePos.Y <= canvas.ActualHeight + 180.0))
            {
                Stack_Color.Visibility = Visibility.Visible;
            }
            else
            {
                Stack_Color.Visibility = Visibility.Hidden;
            }
        }
        //点击调色板，取当前颜色
        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            thumb.Visibility = Visibility.Visible;
            System.Windows.Point clickPoint = e.GetPosition(canvas);
            // Centers the thumb on the click; with a 256 wide canvas and a 20 wide thumb, maxX is
            // 236, so a click at x 250 gives left 240, clamped to 236.
            double left = clickPoint.X - thumb.ActualWidth / 2;
            double top = clickPoint.Y - thumb.ActualHeight / 2;
            double maxX = canvas.ActualWidth - thumb.ActualWidth;
            double maxY = canvas.ActualHeight - thumb.ActualHeight;

            // 确保 Thumb 控件不会超出父容器边界
            if (left < 0)
            {
                left = 0;
            }
            else if (left > maxX)
            {
                left = maxX;
            }

            if (top < 0)
            {
                top = 0;
            }
            else if (top > maxY)
            {
                top = maxY;
            }

            System.Windows.Controls.Canvas.SetLeft(thumb, left);
            System.Windows.Controls.Canvas.SetTop(thumb, top);

            // Color is sampled at the raw click point, not at the clamped thumb center.
            System.Windows.Point thumbPosition = e.GetPosition(canvas);
            GetAreaColor(thumbPosition);
        }
        //滚动调色板，取当前颜色
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            double left = System.Windows.Controls.Canvas.GetLeft(thumb) + e.HorizontalChange;
            double top = System.Windows.Controls.Canvas.GetTop(thumb) + e.VerticalChange;
            double maxX = canvas.ActualWidth - thumb.ActualWidth;
            double maxY = canvas.ActualHeight - thumb.ActualHeight;

            // 确保 Thumb 控件不会超出父容器边界
            if (left < 0)
            {
                left = 0;
            }
            else if (left > maxX)
            {
                left = maxX;
            }

            if (top < 0)
            {
                top = 0;
            }
            else if (top > maxY)
            {
                top = maxY;
            }

            System.Windows.Controls.Canvas.SetLeft(thumb, left);
            System.Windows.Controls.Canvas.SetTop(thumb, top);

            //取调色板缩略图中心为中心点
            GetAreaColor();
        }
        //取色逻辑
        private void GetAreaColor(System.Windows.Point? thumbPosition = null)
        {
            if (thumbPosition == null)
            {
                thumbPosition = thumb.TranslatePoint(new System.Windows.Point(thumb.ActualWidth / 2, thumb.ActualHeight / 2), canvas);
            }
            int x = (int)thumbPosition?.X;
            int y = (int)thumbPosition?.Y;
            // 读取位图数据
            if (x >= 0 && x < Bitmap.PixelWidth && y >= 0 && y < Bitmap.PixelHeight)
            {
                // Bytes per pixel are rounded up from the bit count; Bgra32 gives 4, so a 256 wide
                // bitmap has a stride of 1024 and pixel (10, 2) starts at 2048 + 40 = 2088.
                int stride = Bitmap.PixelWidth * ((Bitmap.Format.BitsPerPixel + 7) / 8);
                byte[] pixels = new byte[Bitmap.PixelHeight * stride];
                Bitmap.CopyPixels(new System.Windows.Int32Rect(0, 0, Bitmap.PixelWidth, Bitmap.PixelHeight), pixels, stride, 0);
                int index = (y * stride) + (x * (Bitmap.Format.BitsPerPixel / 8));

                // Bgra32 stores blue, green, red, alpha in that order, so the bytes are read back
                // to front into FromArgb.
                System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb(pixels[index + 3], pixels[index + 2], pixels[index + 1], pixels[index]);
                LogHelper.logInfo($"转换前：{color.ToString()}");
                string r = color.ToString();
                // Color.ToString gives "#AARRGGBB"; Substring(3) drops the "#" and alpha to leave
                // "RRGGBB", and the "#" is added back when stored.
                if(r.Length > 7)
                {
                    r = r.Substring(3);
                }
                LogHelper.logInfo("转换后：" + r);
                curSensity.color = "#" + r;
            }
        }
        //调色板初始化色值
        private void InitAreaColor()
        {
            int width = 256;
            int height = 160;
            Bitmap = new System.Windows.Media.Imaging.WriteableBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);
            DataContext = this;
            // 获取像素数据
            Bitmap.Lock();
            IntPtr pBackBuffer = Bitmap.BackBuffer;
            int stride = Bitmap.BackBufferStride;

            // HSV转RGB并填充位图
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    byte r, g, b;
                    // Hue runs across and saturation down with value fixed at 1, so the top row is
                    // white and the bottom row is fully saturated; at x 255 the hue is 1, which
                    // falls into HSVToRGB's default branch and gives 255, 0, 255 on the bottom
                    // row.
                    double h = (double)x / (width - 1); // 色相在0到1之间
                    double s = (double)y / (height - 1); // 饱和度在0到1之间
                    HSVToRGB(h, s, 1.0, out r, out g, out b);

                    int offset = y * stride + x * 4;
                    System.Runtime.InteropServices.Marshal.WriteByte(pBackBuffer, offset, b);
                    System.Runtime.InteropServices.Marshal.WriteByte(pBackBuffer, offset + 1, g);
                    System.Runtime.InteropServices.Marshal.WriteByte(pBackBuffer, offset + 2, r);
                    System.Runtime.InteropServices.Marshal.WriteByte(pBackBuffer, offset + 3, 255); // alpha
                }
            }

            Bitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, width, height));
            Bitmap.Unlock();
            // Thumb stays hidden until the first palette click shows it.
            thumb.Visibility = Visibility.Collapsed;
        }
        // HSV to RGB 转换
        private void HSVToRGB(double h, double s, double v, out byte r, out byte g, out byte b)
        {
            if (s == 0.0)
            {
                r = g = b = (byte)(v * 255);
            }
            else
            {
                double hh = h * 6.0;
                int i = (int)Math.Floor(hh);
                double ff = hh - i;
                double p = v * (1.0 - s);
                double q = v * (1.0 - (s * ff));
                double t = v * (1.0 - (s * (1.0 - ff)));

                switch (i)
                {
                    case 0:
                        r = (byte)(v * 255);
                        g = (byte)(t * 255);
                        b = (byte)(p * 255);
                        break;
                    case 1:
                        r = (byte)(q * 255);
                        g = (byte)(v * 255);
                        b = (byte)(p * 255);
                        break;
                    case 2:
                        r = (byte)(p * 255);
                        g = (byte)(v * 255);
                        b = (byte)(t * 255);
                        break;
                    case 3:
                        r = (byte)(p * 255);
                        g = (byte)(q * 255);
                        b = (byte)(v * 255);
                        break;
                    case 4:
                        r = (byte)(t * 255);
                        g = (byte)(p * 255);
                        b = (byte)(v * 255);
                        break;
                    // Also takes i equal to 6, which happens when h is exactly 1.
                    default: // case 5:
                        r = (byte)(v * 255);
                        g = (byte)(p * 255);
                        b = (byte)(q * 255);
                        break;
                }
            }
        }

        private void combo_GotFocus(object sender, RoutedEventArgs e)
        {
            // Reselects the stored level when the combo gains focus, so list_box matches dpiIndex
            // again.
            list_box.SelectedIndex = Config.Configs.Param.dpiIndex.ToObject<int>();
        }

        private void check_battery_led_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, and the checked state is stored as 1 or 0.
            Config.Configs.Param.batteryLed = (bool)check_battery_led.IsChecked ? 1 : 0;
        }

        private void check_wake_up_Click(object sender, RoutedEventArgs e)
        {
            Config.Configs.Param.wakeUp = (bool)check_wake_up.IsChecked ? 1 : 0;
        }

        private void Page_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus bubbles, so this also hides the color panel when a child control of the
            // page loses focus.
            Stack_Color.Visibility = Visibility.Collapsed;
        }
    }
}
