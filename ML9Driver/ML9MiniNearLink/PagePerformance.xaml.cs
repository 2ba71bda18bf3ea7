/*
 * Drives a settings page for a pointing device: combo boxes, a check box and a list of sensitivity
 * levels read from and written back to Config.Configs.Param, plus a DPI text box tied to a slider
 * and a hue/saturation palette for picking each level's colour. InitData builds every control from
 * Config, and each SelectionChanged handler writes its new index straight back, so setting a
 * SelectedIndex in code also re-stores that index. Notifications registered in Page_Loaded refresh
 * the DPI selection and rate list for the current device. curSensity is the level being edited,
 * shared by the list, slider, label and palette handlers.
 */
using ML9Driver;
using ML9MiniNearLink.Common;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ML9MiniNearLink
{
    /// <summary>
    /// PagePerformance.xaml 的交互逻辑
    /// </summary>
    public partial class PagePerformance : Page
    {
        static PagePerformance _instance;
        /// <summary>
        /// Created lazily on first access and then reused, so every caller gets the same page
        /// object.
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

        public PagePerformance()
        {
            InitializeComponent();
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The DPI handler is marshalled to the UI thread here; the RATE handler relies on
            // InitRate doing its own Dispatcher.Invoke instead.
            CZNotification.Add("CURRENTDPILEVEL", (obj) =>
            {
                Dispatcher.Invoke(() =>
                {
                    SelectLevelNoti(obj);
                });
            });

            CZNotification.Add("RATE", (obj) =>
            {
                RateNoti(obj);
            });
            // Applies the enabled flag from the notification, then rebuilds the rate list and all
            // other controls from Config.
            CZNotification.Add("ENABLE", (obj) =>
            {
                IsEnabled = obj;
                InitRate(Config.isWirelessConnect);
                InitData();
            });
            InitData();

            // The colour panel starts collapsed and is shown only from Lbl_Color_MouseUp.
            Stack_Color.Visibility = Visibility.Collapsed;
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Rebuilds the rate list every time the page becomes visible, using the stored
            // wireless state rather than the last RATE notification.
            if ((bool)e.NewValue)
            {
                InitRate(Config.isWirelessConnect);
            }
        }

        private void InitData()
        {
            check_battery_led.IsChecked = Config.Configs.Param.batteryLed.ToObject<int>() != 0;

            cb_lod.Items.Clear();
            foreach (object str in Config.Configs.Param.lod)
            {
                cb_lod.Items.Add(str.ToString());
            }
            // A missing lodIndex defaults to the first entry.
            if (Config.Configs.Param.lodIndex == null)
            {
                Config.Configs.Param.lodIndex = 0;
            }
            cb_lod.SelectedIndex = Config.Configs.Param.lodIndex.ToObject<int>();

            cb_debounce.Items.Clear();
            foreach (object str in Config.Configs.Param.debounce)
            {
                cb_debounce.Items.Add(str.ToString());
            }
            // A missing debounceIndex or one above 2 is reset to 1 before being applied.
            if (Config.Configs.Param.debounceIndex == null || Config.Configs.Param.debounceIndex > 2)
            {
                Config.Configs.Param.debounceIndex = 1;
            }
            cb_debounce.SelectedIndex = Config.Configs.Param.debounceIndex.ToObject<int>();

            // The level combo always lists "2" to "7", so index i means i + 2 levels; the default
            // levelIndex 2 selects "4".
            cb_level.Items.Clear();
            for (int i = 2; i <= 7; i++)
            {
                cb_level.Items.Add(i.ToString());
            }
            if (Config.Configs.Param.levelIndex == null)
            {
                Config.Configs.Param.levelIndex = 2;
            }
            cb_level.SelectedIndex = Config.Configs.Param.levelIndex.ToObject<int>();

            ObservableCollection<MouseSensity> mouses = new ObservableCollection<MouseSensity>();
            // Each of the first seven titles becomes the localized prefix plus the title's last
            // character, e.g. a title ending in "3" becomes "<prefix> 3"; the rest of the page
            // relies on that trailing digit.
            for (int i = 0; i < 7; i++)
            {
                JsonData.mouseSensities[i].title = Universal.LanguageString("performance_level") + " " + JsonData.mouseSensities[i].title.Substring(JsonData.mouseSensities[i].title.Length - 1);
            }

            // Shows only as many levels as the selected count: with "4" selected, entries 0 to 3
            // are listed.
            for (int i = 0; i < int.Parse(cb_level.SelectedItem.ToString()); i++)
            {
                mouses.Add(JsonData.mouseSensities[i]);
            }

            list_box.ItemsSource = mouses;
            InitSelectLevel(Config.Configs.Param.dpiIndex.ToObject<int>());
        }
        private void SelectLevelNoti(dynamic obj)
        {
            // Ignores notifications whose deviceId is neither the main device's nor the dongle's.
            if (obj.deviceId != Config.CurrentDevice.mainDeviceInfo.deviceId && obj.deviceId != Config.CurrentDevice.dongleDeviceInfo.deviceId)
            {
                return;
            }
            InitSelectLevel(obj.curDPI);
        }

        /// <summary>
        /// dpiIndex is stored before the range check, so it can briefly hold an index past the
        /// list. When the selection actually changes, list_box_SelectionChanged overwrites it with
        /// the index really selected.
        /// </summary>
        private void InitSelectLevel(int selectIndex)
        {
            Config.Configs.Param.dpiIndex = selectIndex;
            if (selectIndex >= list_box.Items.Count)
            {
                // An out-of-range index falls back to the second entry: curDPI 5 with four levels
                // listed selects index 1.
                list_box.SelectedIndex = 1;
            }
            else
            {
                list_box.SelectedIndex = selectIndex;
            }
        }

        private void RateNoti(dynamic obj)
        {
            if (obj.deviceId != Config.CurrentDevice.mainDeviceInfo.deviceId && obj.deviceId != Config.CurrentDevice.dongleDeviceInfo.deviceId)
            {
                return;
            }
            InitRate(obj.isWifi);
        }

        /// <summary>
        /// Runs on the page's dispatcher because it is reached from notification callbacks as well
        /// as UI events.
        /// </summary>
        private void InitRate(bool isWifi)
        {
            Dispatcher.Invoke(new Action(()=>
            {
                cb_rate.Items.Clear();
                foreach (dynamic obj in Config.Configs.Param.grades)
                {
                    // When wireless, the list is cut off at the "8000" entry, so that item and any
                    // after it are not offered.
                    if (isWifi && obj.ToString() == "8000")
                    {
                        break;
                    }
                    cb_rate.Items.Add(obj.ToString());
                }
                // With the shorter wireless list, a stored rateIndex of 5 falls back to 4;
                // cb_rate_SelectionChanged then saves 4 into Config.
                if(isWifi && Config.Configs.Param.rateIndex.ToObject<int>() == 5)
                { 
                    cb_rate.SelectedIndex = 4;
                }
                else
                {
                    cb_rate.SelectedIndex = Config.Configs.Param.rateIndex.ToObject<int>();
                }
            }));
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            list_box.Visibility = Visibility.Collapsed;
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            list_box.Visibility = Visibility.Visible;
        }

        private void cb_rate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Items.Clear raises SelectionChanged with nothing added, so this check stops a list
            // rebuild from writing -1 into Config. The same guard is used by the handlers below.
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
        /// Stores the new level count, then rebuilds the level list exactly as InitData does and
        /// reselects the stored DPI level.
        /// </summary>
        private void cb_level_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Config.Configs.Param.levelIndex = cb_level.SelectedIndex;

                ObservableCollection<MouseSensity> mouses = new ObservableCollection<MouseSensity>();
                for (int i = 0; i < 7; i++)
                {
                    JsonData.mouseSensities[i].title = Universal.LanguageString("performance_level") + " " + JsonData.mouseSensities[i].title.Substring(JsonData.mouseSensities[i].title.Length - 1);
                }
                for (int i = 0; i < int.Parse(cb_level.SelectedItem.ToString()); i++)
                {
                    mouses.Add(JsonData.mouseSensities[i]);
                }

                list_box.ItemsSource = mouses;
                int index = Config.Configs.Param.dpiIndex.ToObject<int>();
                // As in InitSelectLevel, a stored index beyond the shortened list falls back to
                // the second entry.
                if (index >= list_box.Items.Count)
                {
                    list_box.SelectedIndex = 1;
                }
                else
                {
                    list_box.SelectedIndex = index;
                }
            }
        }

        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Makes the chosen level the one edited by the slider and colour handlers, then
                // stores its position as dpiIndex.
                MouseSensity mouseSensity = (MouseSensity)e.AddedItems[0];
                LogHelper.logInfo(mouseSensity.title);
                curSensity = mouseSensity;
                dpi_slider.DataContext = mouseSensity;

                Config.Configs.Param.dpiIndex = list_box.SelectedIndex;
            }
        }
        private void Mouse_Property_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Windows Mouse Properties control panel through rundll32.
            Process.Start("RunDLL32.exe", "shell32.dll,Control_RunDLL main.cpl @0");
        }

        private void Txt_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                TextBox tb = (TextBox)sender;
                SetTextValue(tb, true);
            }
        }

        private void Txt_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            short num;
            // Blocks any typed input that does not parse as a short integer, so letters or a lone
            // minus sign never reach the box.
            if (!short.TryParse(e.Text, out num))
                e.Handled = true;
        }

        private void Txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // Spaces are stripped and the caret moved to the end before the value is applied.
            tb.Text = tb.Text.Replace(" ", "");
            tb.Select(tb.Text.Length, 0);

            SetTextValue(tb, false);
        }

        /// <summary>
        /// The slider is driven from the text in three cases. On a keystroke (isEnter false), a
        /// value in 100..26000 is applied as typed, while an out-of-range value is clamped only
        /// locally and nothing is applied. On Enter, the value is clamped, passed through
        /// Universal.Round with 100, and then applied. Unparsable text counts as 100.
        /// </summary>
        private void SetTextValue(TextBox tb, bool isEnter = false)
        {
            int dpiValue = 100;
            if (tb.Text.Length != 0)
            {
                try
                {
                    dpiValue = int.Parse(tb.Text.Trim());
                }
                catch (Exception e)
                {
                    dpiValue = 100;
                }
            }
            else
            {
                // Empty text changes nothing while typing; on Enter it becomes 100.
                if (isEnter)
                {
                    dpi_slider.Value = dpiValue;
                    tb.Text = dpiValue.ToString();
                }
                return;
            }
            if (dpiValue < 100)
            {
                dpiValue = 100;
            }
            else if (dpiValue > 26000)
            {
                dpiValue = 26000;
            }
            else
            {
                if (!isEnter)
                {
                    dpi_slider.Value = dpiValue;
                    tb.Text = dpiValue.ToString();
                    return;
                }
            }
            if (isEnter)
            {
                dpiValue = Universal.Round(dpiValue, 100);
                dpi_slider.Value = dpiValue;
                tb.Text = dpiValue.ToString();
            }
        }

        /// <summary>
        /// On leaving the box, the text itself is normalised: empty becomes "100", values are
        /// clamped to 100..26000, and in-range values go through Universal.Round with 100. The
        /// slider is not updated here.
        /// </summary>
        private void Txt_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            if (tb.Text.Length == 0)
            {
                tb.Text = "100";
            }
            else
            {
                if (int.Parse(tb.Text) > 26000)
                {
                    tb.Text = "26000";
                }
                else if(int.Parse(tb.Text) < 100)
                {
                    tb.Text = "100";
                }
                else
                {
                    tb.Text = Universal.Round(int.Parse(tb.Text), 100).ToString();
                }
            }
        }


        private void list_color_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Uses the colour list's item string directly as the level's colour.
                curSensity.color = e.AddedItems[0].ToString();
            }
        }

        /// <summary>
        /// Holds the palette image that GetAreaColor reads pixels from; it is rebuilt by each
        /// InitAreaColor call.
        /// </summary>
        public WriteableBitmap Bitmap { get; set; }

        private void Lbl_Color_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Label lbl = (Label)sender;
            LogHelper.logInfo(lbl.Background.ToString());
            LogHelper.logInfo(lbl.Tag.ToString());
            string title = "";
            // Finds the level whose title equals the label's Tag; if none matches, curSensity
            // keeps its previous value.
            foreach (MouseSensity mouseSensity in JsonData.mouseSensities)
            {
                if (mouseSensity.title == (string)lbl.Tag)
                {
                    curSensity = mouseSensity;
                    break;
                }
            }
            title = curSensity.title;
            LogHelper.logInfo(title);
            // Uses the title's trailing digit as a 1-based position: a title ending in "3" selects
            // list index 2.
            list_box.SelectedIndex = int.Parse(curSensity.title.Substring(title.Length - 1)) - 1;

            InitAreaColor();
            Stack_Color.Visibility = Visibility.Visible;
        }

        private void Stack_Color_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Point pos = e.GetPosition(Stack_Color);
            // A click inside the rectangle that starts at (30, 180) in Stack_Color coordinates and
            // is sized like canvas keeps the panel open; any other click closes it.
            if (pos.X >= 30 && pos.X <= canvas.ActualWidth + 30 && pos.Y >= 180 && pos.Y <= canvas.ActualHeight + 180)
            {
                Stack_Color.Visibility = Visibility.Visible;
            }
            else
            {
                Stack_Color.Visibility = Visibility.Collapsed;
            }
        }
        private void canvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            thumb.Visibility = Visibility.Visible;
            Point pt = e.GetPosition(canvas);
            // Centres the thumb on the click, clamped so it stays fully inside the canvas.
            double x = pt.X - thumb.ActualWidth / 2;
            double y = pt.Y - thumb.ActualHeight / 2;
            double maxLeft = canvas.ActualWidth - thumb.ActualWidth;
            double maxTop = canvas.ActualHeight - thumb.ActualHeight;
            if (x < 0) x = 0;
            else if (x > maxLeft) x = maxLeft;
            if (y < 0) y = 0;
            else if (y > maxTop) y = maxTop;

            Canvas.SetLeft(thumb, x);
            Canvas.SetTop(thumb, y);

            // Samples the colour at the raw click point, not the clamped thumb centre: with a
            // thumb 10 wide, a click at x = 2 places the thumb at 0 but samples x = 2.
            Point pos = e.GetPosition(canvas);
            GetAreaColor(pos);
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            double left = Canvas.GetLeft(thumb) + e.HorizontalChange;
            double top = Canvas.GetTop(thumb) + e.VerticalChange;

            double maxLeft = canvas.ActualWidth - thumb.ActualWidth;
            double maxTop = canvas.ActualHeight - thumb.ActualHeight;
            // 限制拖动范围
            if (left < 0) left = 0;
            else if (left > maxLeft) left = maxLeft;
            if (top < 0) top = 0;
            else if (top > maxTop) top = maxTop;

            // 设置新位置
            Canvas.SetLeft(thumb, left);
            Canvas.SetTop(thumb, top);
            // After a drag, samples at the thumb's centre, computed in GetAreaColor.
            GetAreaColor();
        }
        private void GetAreaColor(Point? thumbPosition = null)
        {
            // Without an explicit point, the thumb's centre is translated into canvas coordinates.
            // Canvas coordinates are used directly as bitmap pixel indices, and points outside the
            // bitmap are ignored.
            thumbPosition = thumbPosition ?? thumb.TranslatePoint(new Point(thumb.ActualWidth / 2, thumb.ActualHeight / 2), canvas);

            int x = (int)thumbPosition?.X;
            int y = (int)thumbPosition?.Y;

            if (x >= 0 && x < Bitmap.PixelWidth && y >= 0 && y < Bitmap.PixelHeight)
            {
                // Each call copies the whole bitmap to read a single pixel.
                int stride = Bitmap.PixelWidth * (Bitmap.Format.BitsPerPixel / 8);
                byte[] pixels = new byte[Bitmap.PixelHeight * stride];
                Bitmap.CopyPixels(new Int32Rect(0, 0, Bitmap.PixelWidth, Bitmap.PixelHeight), pixels, stride, 0);

                int pixelIndex = y * stride + x * (Bitmap.Format.BitsPerPixel / 8);
                // Bgra32 stores bytes in B, G, R, A order, so they are reordered for FromArgb(a,
                // r, g, b).
                Color color = Color.FromArgb(pixels[pixelIndex + 3], pixels[pixelIndex + 2], pixels[pixelIndex + 1], pixels[pixelIndex]);
                LogHelper.logInfo($"转换前：{color}");
                string hex = color.ToString();
                // Color.ToString gives "#AARRGGBB"; dropping the first three characters removes
                // "#" and alpha, e.g. "#FF12AB34" becomes "#12AB34".
                if(hex.Length > 7)
                {
                    hex = hex.Substring(3);
                }
                LogHelper.logInfo("转换后：" + hex);
                curSensity.color = "#" + hex;
            }
        }

        /// <summary>
        /// Paints a 256x160 palette with hue running left to right and saturation top to bottom, at
        /// full value, so the top row is white. The page becomes its own DataContext.
        /// </summary>
        private void InitAreaColor()
        {
            int width = 256;
            int height = 160; // 色盘高度设为160像素
            Bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
            DataContext = this;

            // The back buffer is written directly between Lock and Unlock. AddDirtyRect marks the
            // whole image as changed so WPF redraws it.
            Bitmap.Lock();

            IntPtr pBackBuffer = Bitmap.BackBuffer;
            int stride = Bitmap.BackBufferStride;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    double hue = (double)x / (width - 1);
                    double saturation = (double)y / (height - 1);
                    HSVToRGB(hue, saturation, 1.0, out byte r, out byte g, out byte b);

                    // Offsets come from BackBufferStride, not width * 4, because rows may be
                    // padded.
                    int pixelPtr = y * stride + x * 4;
                    Marshal.WriteByte(pBackBuffer, pixelPtr, b);     // Blue
                    Marshal.WriteByte(pBackBuffer, pixelPtr + 1, g);   // Green
                    Marshal.WriteByte(pBackBuffer, pixelPtr + 2, r);   // Red
                    Marshal.WriteByte(pBackBuffer, pixelPtr + 3, 255); // Alpha
                }
            }

            Bitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            Bitmap.Unlock(); // 解锁后缓冲区自动更新到屏幕

            // The thumb stays hidden until the first click on the canvas.
            thumb.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Converts HSV components in 0..1 to bytes. Zero saturation gives grey v * 255. Otherwise
        /// h * 6 picks one of six sectors and p is the fraction within it.
        /// </summary>
        void HSVToRGB(double h, double s, double v, out byte r, out byte g, out byte b)
        {
            if (s == 0)
            {
                r = g = b = (byte)(v * 255);
            }
            else
            {
                // Example: h = 0.25, s = 1, v = 1 gives f = 1.5, sector 1, p = 0.5, t = 0.5, q =
                // 0, so r = 127 (the cast truncates 127.5), g = 255, b = 0.
                double f = h * 6;
                int sector = (int)Math.Floor(f);
                double p = f - sector;
                double t = v * (1 - s * p);
                double q = v * (1 - s);
                double m = v * (1 - s * (1 - p));

                switch (sector)
                {
                    case 0:
                        r = (byte)(v * 255);
                        g = (byte)(m * 255);
                        b = (byte)(q * 255);
                        break;
                    case 1:
                        r = (byte)(t * 255);
                        g = (byte)(v * 255);
                        b = (byte)(q * 255);
                        break;
                    case 2:
                        r = (byte)(q * 255);
                        g = (byte)(v * 255);
                        b = (byte)(m * 255);
                        break;
                    case 3:
                        r = (byte)(q * 255);
                        g = (byte)(t * 255);
                        b = (byte)(v * 255);
                        break;
                    case 4:
                        r = (byte)(m * 255);
                        g = (byte)(q * 255);
                        b = (byte)(v * 255);
                        break;
                    // Covers sector 5 and also h = 1.0, the last palette column, where sector is 6
                    // and p is 0.
                    default:
                        r = (byte)(v * 255);
                        g = (byte)(q * 255);
                        b = (byte)(t * 255);
                        break;
                }
            }
        }

        private void combo_GotFocus(object sender, RoutedEventArgs e)
        {
            // Reselects the stored DPI level when the combo gains focus.
            list_box.SelectedIndex = Config.Configs.Param.dpiIndex.ToObject<int>();
        }

        private void check_battery_led_Click(object sender, RoutedEventArgs e)
        {
            Config.Configs.Param.batteryLed = check_battery_led.IsChecked.Value ? 1:0;
        }
        /// <summary>
        /// The level currently being edited; the colour handlers write to it.
        /// </summary>
        private MouseSensity curSensity;

        private void Page_LostFocus(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed, so the panel keeps its layout space while invisible.
            Stack_Color.Visibility = Visibility.Hidden;

        }
    }
}
