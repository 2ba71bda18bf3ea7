/*
 * Settings page whose controls read their values from Config.Configs.Param and write every user
 * change straight back to it. The controls are combo boxes for rate, LOD, debounce and level
 * count, a list of levels with a DPI slider and text box, two check boxes and a colour picker.
 * Device updates arrive through CZNotification handlers that Page_Loaded registers for
 * CURRENTDPILEVEL, RATE and ENABLE; the DPI and rate handlers ignore other device ids, then
 * rebuild the matching controls. The level list shows the first N entries of
 * JsonData.mouseSensities, where N is the number chosen in cb_level, and the chosen entry becomes
 * curSensity, the object the slider and colour picker write to. The colour picker draws a
 * hue/saturation bitmap in InitAreaColor, and GetAreaColor reads the pixel under the thumb back
 * into curSensity.color, so the bitmap must exist before any pick.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using ML903NearLink.Common;
using ML9Driver;


namespace ML903NearLink
{
    /// <summary>
    /// PagePerformance.xaml 的交互逻辑
    /// </summary>
    public partial class PagePerformance : Page
    {
        static PagePerformance _instance;
        /// <summary>
        /// Shared page, created on the first read of this property and returned unchanged on every
        /// later read.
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
            // CURRENTDPILEVEL handlers may be raised off the UI thread, so the level change is
            // marshalled through Dispatcher.Invoke before it touches list_box.
            CZNotification.Add("CURRENTDPILEVEL", (obj) =>
            {
                Dispatcher.Invoke(() => {
                    SelectLevelNoti(obj);
                });
            });

            CZNotification.Add("RATE", (obj) =>
            {
                RateNoti(obj);
            });

            // When the device is enabled or disabled, the page's IsEnabled follows it, and the
            // rate list and every other control are rebuilt from the stored config.
            CZNotification.Add("ENABLE", (obj) =>
            {
                IsEnabled = obj;
                InitRate(Config.isWirelessConnect);
                InitData();
            });
            InitData();
            // The colour panel starts hidden and is only shown by clicking a level's colour label.
            Stack_Color.Visibility = Visibility.Collapsed;
        }
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the page becomes visible, the rate list is rebuilt, because the connection
            // may have switched between wired and wireless while the page was hidden.
            if ((bool)e.NewValue)
            {
                InitRate(Config.isWirelessConnect);
            }
        }

        /// <summary>
        /// Fills every control from Config.Configs.Param, writing defaults back to the config for
        /// missing indexes before they are used as SelectedIndex.
        /// </summary>
        void InitData()
        {
            check_battery_led.IsChecked = (Config.Configs.Param.batteryLed.ToObject<int>() != 0);
            check_wake_up.IsChecked = Config.Configs.Param.wakeUp.ToObject<int>() != 0;
           
            cb_lod.Items.Clear();
            foreach (var e in Config.Configs.Param.lod)
            {
                cb_lod.Items.Add(e.ToString());
            }
            if (Config.Configs.Param.lodIndex == null)
            {
                Config.Configs.Param.lodIndex = 0;
            }
            cb_lod.SelectedIndex = Config.Configs.Param.lodIndex.ToObject<int>();

            cb_debounce.Items.Clear();
            foreach (var e in Config.Configs.Param.debounce)
            {
                cb_debounce.Items.Add(e.ToString());
            }
            // A debounce index that is missing or above 2 is reset to 1 before it is applied.
            if (Config.Configs.Param.debounceIndex == null || Config.Configs.Param.debounceIndex > 2)
            {
                Config.Configs.Param.debounceIndex = 1;
            }
            cb_debounce.SelectedIndex = Config.Configs.Param.debounceIndex.ToObject<int>();

            cb_level.Items.Clear();
            // The level-count combo holds "2" to "7", so index 0 means two levels; the default
            // index 2 selects "4" and shows four levels.
            for (int i = 2; i <= 7; i++)
            {
                cb_level.Items.Add(i.ToString());
            }
            if (Config.Configs.Param.levelIndex == null)
            {
                Config.Configs.Param.levelIndex = 2;
            }
            cb_level.SelectedIndex = Config.Configs.Param.levelIndex.ToObject<int>();


            ObservableCollection<MouseSensity> mouseSensities = new ObservableCollection<MouseSensity>();
            // Each title keeps only its last character, prefixed with the localized level word,
            // e.g. "...3" becomes "<performance_level> 3". Lbl_Color_MouseUp later parses that
            // last character back into a list index.
            for (int i = 0; i < 7; i++)
            {
                JsonData.mouseSensities[i].title = Universal.LanguageString("performance_level") + " " + JsonData.mouseSensities[i].title.Substring(JsonData.mouseSensities[i].title.Length - 1);
            }
            // Only as many levels as the number shown in cb_level are listed, so SelectedItem must
            // already be set by the line above.
            for (int i = 0; i < int.Parse(cb_level.SelectedItem.ToString()); i++)
            {
                mouseSensities.Add(JsonData.mouseSensities[i]);
            }
            list_box.ItemsSource = mouseSensities;

            // Reselects the stored DPI level now that the list holds the right number of entries.
            InitSelectLevel(Config.Configs.Param.dpiIndex.ToObject<int>());
        }

        void SelectLevelNoti(dynamic obj)

        {
            // Notifications for a device that is neither the current main device nor its dongle
            // are dropped.
            if (obj.deviceId != Config.CurrentDevice.mainDeviceInfo.deviceId && obj.deviceId != Config.CurrentDevice.dongleDeviceInfo.deviceId)
            {
                return;
            }
            InitSelectLevel(obj.curDPI);
        }

        /// <summary>
        /// Stores the index as dpiIndex first, then selects it; an index beyond the listed levels
        /// (e.g. 5 with four levels) selects entry 1 instead, while dpiIndex keeps the raw value.
        /// </summary>
        void InitSelectLevel(int selectIndex)
        {
            Config.Configs.Param.dpiIndex = selectIndex;
            if (selectIndex >= list_box.Items.Count)
            {
                list_box.SelectedIndex = 1;
            }
            else
            {
                list_box.SelectedIndex = selectIndex;
            }
        }

        void RateNoti(dynamic obj)
        {
            if (obj.deviceId != Config.CurrentDevice.mainDeviceInfo.deviceId && obj.deviceId != Config.CurrentDevice.dongleDeviceInfo.deviceId)
            {
                return;
            }
            InitRate(obj.isWifi);
        }
        public WriteableBitmap Bitmap { get; set; }
        /// <summary>
        /// Rebuilds the rate list on the UI thread. When isWifi is true, adding stops at the entry
        /// "8000", so that entry and every later one are left out.
        /// </summary>
        void InitRate(bool isWifi)
        {
            Dispatcher.Invoke(() =>
            {
                cb_rate.Items.Clear();
                foreach (var e in Config.Configs.Param.grades)
                {
                    if (isWifi)
                    {
                        if(e.ToString() == "8000")
                        {
                            break;
                        }
                    }
                    cb_rate.Items.Add(e.ToString());
                }
                // A stored rate index of 5 is shown as 4 when wireless; the saved rateIndex is not
                // changed until the user picks again.
                if (isWifi && Config.Configs.Param.rateIndex.ToObject<int>() == 5)
                {
                    cb_rate.SelectedIndex = 4;
                }
                else
                {
                   
                    cb_rate.SelectedIndex = Config.Configs.Param.rateIndex.ToObject<int>();
                }
            });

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
            // Selection changes caused by Items.Clear() carry no added items, so they must not
            // overwrite the saved index.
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
        /// Saves the new level count, then rebuilds the level list the same way InitData does, and
        /// restores the DPI level under the same out-of-range rule as InitSelectLevel.
        /// </summary>
        private void cb_level_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Config.Configs.Param.levelIndex = cb_level.SelectedIndex;
                ObservableCollection<MouseSensity> mouseSensities = new ObservableCollection<MouseSensity>();
                for (int i = 0; i < 7; i++)
                {
                    JsonData.mouseSensities[i].title = Universal.LanguageString("performance_level") + " " + JsonData.mouseSensities[i].title.Substring(JsonData.mouseSensities[i].title.Length - 1);
                }
                for (int i = 0; i < int.Parse(cb_level.SelectedItem.ToString()); i++)
                {
                    mouseSensities.Add(JsonData.mouseSensities[i]);
                }
                list_box.ItemsSource = mouseSensities;
                int index = Config.Configs.Param.dpiIndex.ToObject<int>();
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
                // The selected level becomes curSensity and the slider's DataContext, so later
                // slider, text and colour edits all apply to this level.
                MouseSensity curSensity = (MouseSensity)e.AddedItems[0];
                LogHelper.logInfo(curSensity.title);
                this.curSensity = curSensity;
                dpi_slider.DataContext = curSensity;
                Config.Configs.Param.dpiIndex = list_box.SelectedIndex;
            }
        }
        private void Mouse_Property_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Windows mouse settings dialog from the control panel through RunDLL32.
            Process.Start("RunDLL32.exe", "shell32.dll,Control_RunDLL main.cpl @0");
        }

        private void Txt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {

                var tb = (TextBox)sender;
                SetTextValue(tb, true);
            }
        }

        private void Txt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            short num;
            // Typed text that does not parse as a short is rejected, so letters and a lone "-"
            // never reach the box.
            if (!short.TryParse(e.Text, out num))
                e.Handled = true;
        }

        private void Txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // Spaces are stripped and the caret is moved to the end, because rewriting Text would
            // otherwise reset the caret position.
            tb.Text = tb.Text.Replace(" ", "");
            tb.Select(tb.Text.Length, 0);
            SetTextValue(tb);
        }

        /// <summary>
        /// Applies the box's number to the slider. While typing, only values from 100 to 26000 are
        /// pushed, unrounded. On Enter, the value is clamped, passed through Universal.Round with
        /// 100, and written to both slider and text; e.g. "30000" is clamped to 26000 first.
        /// </summary>
        private void SetTextValue(TextBox tb, bool isEnter = false)
        {
            int val = 100;
            if (tb.Text.Length > 0)
            {
                try
                {
                    // Text that fails to parse, such as a number too big for int, falls back to
                    // 100.
                    val = int.Parse(tb.Text.Trim());
                }
                catch (Exception)
                {
                    val = 100;
                }
            }
            else
            {
                // An empty box is left alone while typing; on Enter it becomes 100.
                if (isEnter)
                {
                    dpi_slider.Value = val;
                    tb.Text = val.ToString();
                }
                return;
            }

            // While typing, out-of-range values only change the local val and the slider is left
            // as it was, so a partial entry like "5" on its way to "500" does not jump the slider.
            if (val < 100)
            {
                val = 100;
            }
            else if (val > 26000)
            {
                val = 26000;
            }
            else
            {
                if (!isEnter)
                {
                    dpi_slider.Value = val;
                    tb.Text = val.ToString();
                }

            }
            if (isEnter)
            {
                val = Universal.Round(val, 100);
                dpi_slider.Value = val;
                tb.Text = val.ToString();
            }
        }

        private void Txt_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // When focus leaves, the text is forced into 100 to 26000, and values already in range
            // are also passed through Universal.Round with 100.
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
                else if (int.Parse(tb.Text) < 100)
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
                // A pick from the colour list overwrites the colour of the level currently in
                // curSensity.
                curSensity.color = e.AddedItems[0].ToString();
            }
        }

        private void Lbl_Color_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Finds the level whose title equals the clicked label's Tag; if none matches,
            // curSensity keeps its previous level.
            Label lbl_Color = (Label)sender;
            LogHelper.logInfo(lbl_Color.Background.ToString());
            LogHelper.logInfo(lbl_Color.Tag.ToString());
            foreach (MouseSensity ms in JsonData.mouseSensities)
            {
                // The Tag is bound to the level's title, so its text names the level.
                if (ms.title == (string)lbl_Color.Tag)
                {
                    curSensity = ms;
                    break;
                }
            }
            string tag_str = curSensity.title;
            LogHelper.logInfo(tag_str);
            // The title's last character is the level number, so "... 3" selects list index 2.
            list_box.SelectedIndex = int.Parse(curSensity.title.Substring(tag_str.Length - 1)) - 1;
            // The picker bitmap is redrawn on every open, which also hides the thumb until the
            // next pick.
            InitAreaColor();
            Stack_Color.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Level currently being edited; set by list selection or a colour-label click and written
        /// by the colour pick handlers.
        /// </summary>
        MouseSensity curSensity;

        private void Stack_Color_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point screenPos = e.GetPosition(Stack_Color);
            // Clicks inside the rectangle at offset (30, 180) the size of the canvas keep the
            // panel open; any other click on the panel closes it.
            if (screenPos.X >= 30 && screenPos.X <= 30 + canvas.ActualWidth && screenPos.Y >= 180 && screenPos.Y <= 180 + canvas.ActualHeight)
            {
                Stack_Color.Visibility = Visibility.Visible;
            }
            else
            {
                Stack_Color.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Centres the thumb on the click, clamped so it stays fully inside the canvas. With a
        /// 256-wide canvas and a 16-wide thumb, a click at x = 250 puts the thumb's left edge at
        /// 240.
        /// </summary>
        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            thumb.Visibility = Visibility.Visible;
            Point position = e.GetPosition(canvas);
            // 更新拖动按钮的位置
            double x = position.X - thumb.ActualWidth / 2;
            double y = position.Y - thumb.ActualHeight / 2;

            // 限制按钮在Canvas范围内

            double maxX = canvas.ActualWidth - thumb.ActualWidth;
            double maxY = canvas.ActualHeight - thumb.ActualHeight;

            if (x < 0)
                x = 0;
            else if (x > maxX)
                x = maxX;

            if (y < 0)
                y = 0;
            else if (y > maxY)
                y = maxY;


            Canvas.SetLeft(thumb, x);
            Canvas.SetTop(thumb, y);
            // The colour is sampled at the raw click point, not at the clamped thumb centre.
            Point curPos = e.GetPosition(canvas);
            GetAreaColor(curPos);
        }


        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb)sender;

            // 计算新位置
            double newLeft = Canvas.GetLeft(thumb) + e.HorizontalChange;
            double newTop = Canvas.GetTop(thumb) + e.VerticalChange;

            // 限制Thumb在Canvas内部
            double maxLeft = canvas.ActualWidth - thumb.ActualWidth;
            double maxTop = canvas.ActualHeight - thumb.ActualHeight;

            if (newLeft < 0)
                newLeft = 0;
            else if (newLeft > maxLeft)
                newLeft = maxLeft;

            if (newTop < 0)
                newTop = 0;
            else if (newTop > maxTop)
                newTop = maxTop;
            // 设置Thumb坐标
            Canvas.SetLeft(thumb, newLeft);
            Canvas.SetTop(thumb, newTop);
            // The colour under the thumb's centre is resampled after every drag step.
            GetAreaColor();
        }

        /// <summary>
        /// Reads the Bgra32 pixel at the given point, or at the thumb's centre translated into
        /// canvas coordinates, and stores it as curSensity.color. Points outside the bitmap leave
        /// the colour unchanged.
        /// </summary>
        private void GetAreaColor(Point? thumbPosition = null)
        {
            // 获取Thumb的坐标
            thumbPosition = thumbPosition ?? thumb.TranslatePoint(new Point(thumb.ActualWidth / 2, thumb.ActualHeight / 2), canvas);

            int pixelX = (int)thumbPosition?.X;
            int pixelY = (int)thumbPosition?.Y;

            // 获取Thumb位置的颜色
            if (pixelX >= 0 && pixelX < Bitmap.PixelWidth && pixelY >= 0 && pixelY < Bitmap.PixelHeight)
            {
                // With 4 bytes per pixel and 256 pixels per row, stride is 1024, so point (10, 5)
                // lands at byte 5 × 1024 + 10 × 4 = 5160.
                int stride = Bitmap.PixelWidth * (Bitmap.Format.BitsPerPixel / 8);
                byte[] pixelData = new byte[Bitmap.PixelHeight * stride];
                Bitmap.CopyPixels(new Int32Rect(0, 0, Bitmap.PixelWidth, Bitmap.PixelHeight), pixelData, stride, 0);

                // 计算Thumb位置的像素颜色
                int pixelIndex = pixelY * stride + pixelX * (Bitmap.Format.BitsPerPixel / 8);
                // Bgra32 stores blue, green, red and alpha at offsets 0 to 3, so the bytes are
                // read in reverse to build an ARGB colour.
                System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb(pixelData[pixelIndex + 3], pixelData[pixelIndex + 2], pixelData[pixelIndex + 1], pixelData[pixelIndex]);
                LogHelper.logInfo(string.Format("转换前：{0}", color));
                string hColor = color.ToString();
                // Color.ToString gives "#AARRGGBB"; dropping the first three characters removes
                // "#" and alpha, so "#FF12AB34" is stored as "#12AB34".
                if(hColor.Length > 7)
                {
                    hColor = hColor.Substring(3);
                }
                LogHelper.logInfo("转换后：" + hColor);
                curSensity.color = "#" + hColor;
            }
        }

        /// <summary>
        /// Draws a 256 × 160 picker: hue runs left to right and saturation top to bottom, at full
        /// value. Setting DataContext lets XAML bind to the new Bitmap.
        /// </summary>
        private void InitAreaColor()
        {
            int width = 256; // 设置要创建的RGB位图的宽度
            int height = 160; // 设置要创建的RGB位图的高度
            Bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
            DataContext = this;

            // Back-buffer writes must happen between Lock and Unlock, and AddDirtyRect tells WPF
            // which area to redraw.
            Bitmap.Lock();

            IntPtr pBackBuffer = Bitmap.BackBuffer;
            int stride = Bitmap.BackBufferStride;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // 根据坐标计算RGB颜色值
                    double h = (double)x / (width - 1); // 色相（Hue），X轴上的值
                    // The top row has saturation 0, so every pixel there is white (255, 255, 255);
                    // the bottom row has saturation 1.
                    double s = (double)y / (height - 1); // 饱和度（Saturation），Y轴上的值
                    double v = 1; // 亮度（Value），保持为1以获取鲜艳的颜色

                    byte r, g, b;
                    HSVToRGB(h, s, v, out r, out g, out b);

                    // The offset uses the back buffer's own stride, which may be wider than width
                    // × 4.
                    int pixelIndex = y * stride + x * 4;
                    Marshal.WriteByte(pBackBuffer, pixelIndex, b);
                    Marshal.WriteByte(pBackBuffer, pixelIndex + 1, g);
                    Marshal.WriteByte(pBackBuffer, pixelIndex + 2, r);
                    Marshal.WriteByte(pBackBuffer, pixelIndex + 3, 255); // Alpha通道
                }
            }

            Bitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, width, height));
            Bitmap.Unlock();
            thumb.Visibility = Visibility.Hidden;
        }

        // 将HSV转换为RGB
        private void HSVToRGB(double h, double s, double v, out byte r, out byte g, out byte b)
        {
            double x, y, z;
            if (s == 0)
            {
                r = g = b = (byte)(v * 255);
            }
            else
            {
                // For h = 0.502 (x = 128), hue is about 3.01, so hi = 3 and f is about 0.01. At h
                // = 1.0 (x = 255), hi is 6 and the default branch is taken.
                double hue = h * 6.0;
                int hi = (int)Math.Floor(hue);
                double f = hue - hi;
                double p = v * (1.0 - s);
                double q = v * (1.0 - s * f);
                double t = v * (1.0 - s * (1.0 - f));

                switch (hi)
                {
                    case 0:
                        x = v;
                        y = t;
                        z = p;
                        break;
                    case 1:
                        x = q;
                        y = v;
                        z = p;
                        break;
                    case 2:
                        x = p;
                        y = v;
                        z = t;
                        break;
                    case 3:
                        x = p;
                        y = q;
                        z = v;
                        break;
                    case 4:
                        x = t;
                        y = p;
                        z = v;
                        break;
                    default:
                        x = v;
                        y = p;
                        z = q;
                        break;
                }

                r = (byte)(x * 255);
                g = (byte)(y * 255);
                b = (byte)(z * 255);
            }
        }

        private void combo_GotFocus(object sender, RoutedEventArgs e)
        {
            // Giving focus to the combo restores the list selection from the saved dpiIndex.
            list_box.SelectedIndex = Config.Configs.Param.dpiIndex.ToObject<int>();
        }

        private void check_battery_led_Click(object sender, RoutedEventArgs e)
        {
            // Check-box states are stored as 1 or 0, matching how InitData reads them back.
            Config.Configs.Param.batteryLed = check_battery_led.IsChecked.Value ? 1:0;
        }
        private void check_wake_up_Click(object sender, RoutedEventArgs e)
        {
            Config.Configs.Param.wakeUp = check_wake_up.IsChecked.Value ? 1 : 0;
        }

        private void Page_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus hides the colour panel.
            Stack_Color.Visibility = Visibility.Hidden;
        }
    }
}
