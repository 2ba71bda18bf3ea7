/*
 * Shows a device's performance settings (battery LED, wake-up, lift-off, debounce, polling rate,
 * number of DPI levels and each level's sensitivity and colour) and writes every user choice
 * straight back into the dynamic Config.Configs.Param store. On load the page subscribes to
 * CZNotification messages CURRENTDPILEVEL, RATE and ENABLE and fills its controls from config
 * through InitData. Notifications whose deviceId matches neither the main device nor the dongle
 * are dropped. The DPI text box is kept within 100..26000 and rounded on Enter or loss of focus. A
 * colour popup paints an HSV gradient into a WriteableBitmap, and the pixel under the thumb
 * becomes the colour of the level held in curSensity.
 */
using ML903SNearLink.Common;
using ML9Driver;
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ML903SNearLink
{
    /// <summary>
    /// PagePerformance.xaml 的交互逻辑
    /// </summary>
    public partial class PagePerformance : Page
    {
        /// <summary>
        /// Created on first read of instance; the public constructor can still create other pages.
        /// </summary>
        static PagePerformance _instance;

        int leave = 0;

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
            CZNotification.Add("CURRENTDPILEVEL", (obj) =>
            {
                // SelectLevelNoti changes list_box, so it is run on the UI thread through
                // Dispatcher.Invoke.
                this.Dispatcher.Invoke(() =>
                {
                    SelectLevelNoti(obj);
                });
            });
            CZNotification.Add("RATE", (obj) =>
            {
                // Not wrapped in the dispatcher because InitRate does its own Dispatcher.Invoke.
                RateNoti(obj);
            });
            CZNotification.Add("ENABLE", (obj) =>
            {
                // obj is dynamic, so it is converted to bool for IsEnabled at run time; the rate
                // list and all fields are then reloaded from config.
                this.IsEnabled = obj;
                InitRate(Config.isWirelessConnect);
                InitData();
            });
            InitData();
            // The colour popup starts collapsed; only Lbl_Color_MouseUp makes it visible.
            Stack_Color.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Order matters: cb_level must be filled and selected before the level list is built,
        /// since the loop reads cb_level.SelectedItem, and list_box must be filled before
        /// InitSelectLevel picks an entry.
        /// </summary>
        void InitData()
        {
            check_battery_led.IsChecked = Config.Configs.Param.batteryLed.ToObject<int>() != 0;
            check_wake_up.IsChecked = Config.Configs.Param.wakeUp.ToObject<int>() != 0;
            cb_lod.Items.Clear();
            foreach (var item in Config.Configs.Param.lod)
            {
                cb_lod.Items.Add(item.ToString());
            }
            // A missing lodIndex is written back into config as 0 before it is used.
            if (Config.Configs.Param.lodIndex == null)
            {
                Config.Configs.Param.lodIndex = 0;
            }
            cb_lod.SelectedIndex = Config.Configs.Param.lodIndex.ToObject<int>();

            cb_debounce.Items.Clear();
            foreach (var item in Config.Configs.Param.debounce)
            {
                cb_debounce.Items.Add(item.ToString());
            }
            // A missing debounceIndex, or one above 2, is reset to 1 and stored.
            if (Config.Configs.Param.debounceIndex == null || Config.Configs.Param.debounceIndex > 2)
            {
                Config.Configs.Param.debounceIndex = 1;
            }
            cb_debounce.SelectedIndex = Config.Configs.Param.debounceIndex.ToObject<int>();

            cb_level.Items.Clear();
            // The combo offers level counts 2 through 7, so SelectedIndex equals count minus 2;
            // the default levelIndex 2 means 4 levels.
            for (int i = 2; i <= 7; i++)
            {
                cb_level.Items.Add(i.ToString());
            }

            if (Config.Configs.Param.levelIndex == null)
            {
                Config.Configs.Param.levelIndex = 2;
            }
            cb_level.SelectedIndex = Config.Configs.Param.levelIndex.ToObject<int>();

            ObservableCollection<MouseSensity> itemSource = new ObservableCollection<MouseSensity>();
            // Each title keeps only its last character, the level digit, behind the localized
            // word, so a title ending in "3" becomes that word plus " 3". Because only the digit
            // is kept, repeated calls give the same result. The loop expects mouseSensities to
            // hold at least 7 entries.
            for (int i = 0; i < 7; i++)
            {
                JsonData.mouseSensities[i].title = Universal.LanguageString("performance_level") + " " + JsonData.mouseSensities[i].title.Substring(JsonData.mouseSensities[i].title.Length - 1);
            }

            // Only the first N levels are listed, where N is parsed from the combo text;
            // levelIndex 2 gives "4" and levels 1 to 4.
            for (int i = 0; i < int.Parse(cb_level.SelectedItem.ToString()); i++)
            {
                itemSource.Add(JsonData.mouseSensities[i]);
            }
            list_box.ItemsSource = itemSource;

            this.InitSelectLevel(Config.Configs.Param.dpiIndex.ToObject<int>());
        }

        /// <summary>
        /// The rate list is rebuilt each time the page becomes visible, because the connection type
        /// may have changed.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                InitRate(Config.isWirelessConnect);
            }

        }

        private void SelectLevelNoti(dynamic obj)
        {
            // Messages for a device that is neither the current main device nor its dongle are
            // ignored.
            if (obj.deviceId != Config.CurrentDevice.mainDeviceInfo.deviceId && obj.deviceId != Config.CurrentDevice.dongleDeviceInfo.deviceId)
            {
                return;
            }
            InitSelectLevel(obj.curDPI);
        }

        /// <summary>
        /// The index is stored before it is checked. If it is past the visible levels, index 1 (the
        /// second level) is shown instead, and list_box_SelectionChanged then stores that shown
        /// index into dpiIndex.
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

        private void RateNoti(dynamic obj)
        {
            if (obj.deviceId != Config.CurrentDevice.mainDeviceInfo.deviceId && obj.deviceId != Config.CurrentDevice.dongleDeviceInfo.deviceId)
            {
                return;
            }

            InitRate(obj.isWifi);
        }

        /// <summary>
        /// On wireless the list stops at the entry "8000", leaving it and every later entry out. A
        /// stored rateIndex of 5 is shown as 4, and cb_rate_SelectionChanged then stores 4.
        /// </summary>
        void InitRate(bool isWifi)
        {
            this.Dispatcher.Invoke(() =>
            {
                cb_rate.Items.Clear();
                foreach (var item in Config.Configs.Param.grades)
                {
                    if (isWifi && item.ToString() == "8000") break;

                    cb_rate.Items.Add(item.ToString());
                }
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

        /// <summary>
        /// Checking the toggle hides the level list; unchecking shows it again.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            this.list_box.Visibility = Visibility.Collapsed;
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            this.list_box.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Items.Clear raises a selection change with no added items, and this check keeps that
        /// change from writing -1 into config.
        /// </summary>
        private void cb_rate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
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
        /// Rebuilds the level list in the same way as InitData, after the number of levels changes.
        /// </summary>
        private void cb_level_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Config.Configs.Param.levelIndex = cb_level.SelectedIndex;
                ObservableCollection<MouseSensity> itemSource = new ObservableCollection<MouseSensity>();
                for (int i = 0; i < 7; i++)
                {
                    JsonData.mouseSensities[i].title = Universal.LanguageString("performance_level") + " " + JsonData.mouseSensities[i].title.Substring(JsonData.mouseSensities[i].title.Length - 1);
                }

                for (int i = 0; i < int.Parse(cb_level.SelectedItem.ToString()); i++)
                {
                    itemSource.Add(JsonData.mouseSensities[i]);
                }
                list_box.ItemsSource = itemSource;
                // A stored level that no longer fits the shorter list falls back to index 1;
                // list_box_SelectionChanged then overwrites dpiIndex.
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

        /// <summary>
        /// The chosen level becomes curSensity, which the colour handlers modify, and the DPI
        /// slider is bound to it.
        /// </summary>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var item = (MouseSensity)e.AddedItems[0];
                LogHelper.logInfo(item.title);
                curSensity = item;
                dpi_slider.DataContext = item;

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
            // Enter commits the typed value with clamping and rounding.
            if (e.Key == Key.Return)
            {
                var tb = (TextBox)sender;
                SetTextValue(tb, true);
            }
        }

        private void Txt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text that does not parse as a short, so letters and punctuation
            // never reach the box.
            if (!short.TryParse(e.Text, out short value))
            {
                e.Handled = true;
            }
        }

        private void Txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = (TextBox)sender;
            // Setting Text moves the caret to the start, so it is put back at the end after spaces
            // are removed.
            tb.Text = tb.Text.Replace(" ", "");
            tb.Select(tb.Text.Length, 0);
            SetTextValue(tb);
        }

        /// <summary>
        /// Empty text does nothing while typing; on Enter it becomes 100. Text that fails to parse
        /// counts as 100. While typing, only an in-range value moves the slider, so "50" is left as
        /// typed. On Enter, "30000" is clamped to 26000, passed to Universal.Round with 100, and
        /// written to both the slider and the text.
        /// </summary>
        private void SetTextValue(TextBox tb, bool isEnter = false)
        {
            int value = 100;
            if (tb.Text.Length != 0)
            {
                try
                {
                    value = int.Parse(tb.Text.Trim());
                }
                catch (Exception)
                {
                    value = 100;
                }
            }
            else
            {
                if (isEnter)
                {
                    dpi_slider.Value = value;
                    tb.Text = value.ToString();
                }
                return;
            }
            if (value < 100)
            {
                value = 100;
            }
            else if (value > 26000)
            {
                value = 26000;
            }
            else
            {
                if (!isEnter)
                {
                    dpi_slider.Value = value;
                    tb.Text = value.ToString();
                }

            }
            if (isEnter)
            {
                value = Universal.Round(value, 100);
                dpi_slider.Value = value;
                tb.Text = value.ToString();
            }
        }

        /// <summary>
        /// Only the text is corrected here. The change raises Txt_TextChanged, whose SetTextValue
        /// call then moves the slider for an in-range value.
        /// </summary>
        private void Txt_LostFocus(object sender, RoutedEventArgs e)
        {
            var tb = (TextBox)sender;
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

        /// <summary>
        /// The level being edited, set by list_box selection or by a colour label; it is null until
        /// one of those runs.
        /// </summary>
        MouseSensity curSensity;
        private void list_color_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // The chosen item's ToString() is stored as the level colour.
                curSensity.color = (e.AddedItems[0]).ToString();
            }
        }


        private void Lbl_Color_MouseUp(object sender, MouseButtonEventArgs e)
        {

            var lb = (Label)sender;
            LogHelper.logInfo(lb.Background.ToString());
            LogHelper.logInfo(lb.Tag.ToString());

            // Background.ToString() has the form "#AARRGGBB", so Substring(3) drops "#" and the
            // alpha digits.
            string color = "#" + lb.Background.ToString().Substring(3);
            // Finds the level whose title equals the label's Tag; if none matches, curSensity
            // keeps its earlier value.
            foreach (var item in JsonData.mouseSensities)
            {
                if (item.title == (string)lb.Tag)
                {
                    curSensity = item;
                    break;
                }
            }
            string tag = curSensity.title;
            LogHelper.logInfo(tag);
            // The level number is the last character of the title minus 1, so a title ending in
            // "3" selects index 2.
            list_box.SelectedIndex = int.Parse(curSensity.title.Substring(tag.Length - 1)) - 1;

            // The gradient is painted again each time the popup opens, and the thumb stays hidden
            // until the canvas is clicked.
            InitAreaColor();

            Stack_Color.Visibility = Visibility.Visible;
        }

        private void Stack_Color_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(Stack_Color);

            // 30,180 is taken as the canvas's offset inside Stack_Color: a click inside that
            // rectangle keeps the popup open, and any other click closes it.
            double areaX = 30;
            double areaY = 180;

            if (point.X >= areaX && point.X <= canvas.ActualWidth + areaX && point.Y >= areaY && point.Y <= canvas.ActualHeight + areaY)
            {
                Stack_Color.Visibility = Visibility.Visible;
            }
            else
            {
                Stack_Color.Visibility = Visibility.Collapsed;
            }


        }

        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            thumb.Visibility = Visibility.Visible;
            Point position = e.GetPosition(canvas); // 获取点击位置
            // The thumb is centred on the click and clamped inside the canvas, but the colour is
            // sampled at the raw click point.
            double x = position.X - (thumb.ActualWidth / 2);
            double y = position.Y - (thumb.ActualHeight / 2);
            // 边界检查和约束，确保移动不会超出父容器范围
            double maxX = canvas.ActualWidth - (double)(thumb.ActualWidth);
            double maxY = canvas.ActualHeight - (double)(thumb.ActualHeight);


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

            Point point = e.GetPosition(canvas);
            GetAreaColor(point);
        }

        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            System.Windows.Controls.Primitives.Thumb t = (System.Windows.Controls.Primitives.Thumb)sender;
            // The thumb moves by the drag delta, is clamped to the canvas, and the colour is then
            // sampled at the thumb's centre.
            double x = Canvas.GetLeft(t) + e.HorizontalChange;
            double y = Canvas.GetTop(t) + e.VerticalChange;
            // 边界检查和约束，确保移动不会超出父容器范围
            double maxX = canvas.ActualWidth - (double)(t.ActualWidth);
            double maxY = canvas.ActualHeight - (double)(t.ActualHeight);

            if (x < 0)
                x = 0;
            else if (x > maxX)
                x = maxX;

            if (y < 0)
                y = 0;
            else if (y > maxY)
                y = maxY;

            Canvas.SetLeft(t, x);
            Canvas.SetTop(t, y);

            GetAreaColor();
        }

        private void GetAreaColor(Point? thumbPosition = default(Point?))
        {
            // Canvas coordinates are used directly as bitmap pixels, so the canvas is expected to
            // show the 256x160 bitmap at 1:1; points outside the bitmap change nothing.
            var point = thumbPosition ?? thumb.TranslatePoint(new Point(thumb.ActualWidth / 2, thumb.ActualHeight / 2), canvas);
            int x = (int)point.X;
            int y = (int)point.Y;

            if (x >= 0 && x < Bitmap.PixelWidth && y >= 0 && y < Bitmap.PixelHeight)
            {
                Int32Rect rect = new Int32Rect(0, 0, Bitmap.PixelWidth, Bitmap.PixelHeight);
                // For Bgra32 the stride is 256*4 = 1024 bytes, so pixel (10,2) starts at 2*1024+40
                // = 2088.
                int stride = Bitmap.PixelWidth * (Bitmap.Format.BitsPerPixel / 8);
                byte[] pixels = new byte[Bitmap.PixelHeight * stride];
                Bitmap.CopyPixels(rect, pixels, stride, 0);

                // 获取选中区域的颜色
                int index = y * stride + x * (Bitmap.Format.BitsPerPixel / 8);
                // Bgra32 stores blue, green, red, then alpha, which is why the indexes run
                // backwards.
                Color selectedColor = Color.FromArgb(pixels[index + 3], pixels[index + 2], pixels[index + 1], pixels[index]);
                LogHelper.logInfo(string.Format("转换前：{0}", selectedColor));
                string str = selectedColor.ToString();
                // Color.ToString() gives "#AARRGGBB"; removing the first three characters leaves
                // "RRGGBB", and "#" is added back.
                if (str.Length > 7)
                {
                    str = str.Substring(3);
                }
                LogHelper.logInfo("转换后：" + str);
                curSensity.color = "#" + str;
            }
        }

        public WriteableBitmap Bitmap { get; set; }
        void InitAreaColor()
        {
            int width = 256;
            int height = 160;
            Bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
            // The page becomes its own DataContext so bindings in its XAML resolve against its
            // properties, including Bitmap.
            this.DataContext = this;
            // The back buffer may only be written while locked, and AddDirtyRect before Unlock
            // tells WPF which area to redraw.
            Bitmap.Lock();
            IntPtr buffer = Bitmap.BackBuffer;
            int bufferStride = Bitmap.BackBufferStride;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    byte r, g, b;
                    // Calculate hue based on X position
                    double hue = (double)x / (width - 1);

                    // Calculate saturation based on Y position
                    double saturation = (double)y / (height - 1);

                    // Convert HSV to RGB
                    HSVToRGB(hue, saturation, 1.0, out r, out g, out b);

                    // BackBufferStride is used rather than width*4 because rows can be padded.
                    int index = y * bufferStride + x * 4;
                    Marshal.WriteByte(buffer, index, b);
                    Marshal.WriteByte(buffer, index + 1, g);
                    Marshal.WriteByte(buffer, index + 2, r);
                    Marshal.WriteByte(buffer, index + 3, 255);
                }
            }
            Bitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            Bitmap.Unlock();
            thumb.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// h in 0..1 is split into six sectors, with f as the position inside the sector. For
        /// h=0.5, s=1, v=1: i=3, f=0, p=0, q=1, so case 3 gives r=0, g=255, b=255 (cyan). h=1 gives
        /// i=6 and falls to default, which is red again.
        /// </summary>
        void HSVToRGB(double h, double s, double v, out byte r, out byte g, out byte b)
        {
            if (s == 0)
            {
                // With zero saturation all three channels equal the value, giving grey or white.
                r = b = g = (byte)(v * 255);
            }
            else
            {
                double i = h * 6;
                int floorI = (int)Math.Floor(i);
                double f = i - floorI;
                double p = v * (1 - s);
                double q = v * (1 - s * f);
                double t = v * (1 - s * (1 - f));

                switch (floorI)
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
                    default:
                        r = (byte)(v * 255);
                        g = (byte)(p * 255);
                        b = (byte)(q * 255);
                        break;
                }
            }
        }

        private void combo_GotFocus(object sender, RoutedEventArgs e)
        {
            ListBox box = list_box;
            // Focusing the combo reapplies the stored dpiIndex to the level list.
            box.SelectedIndex = Config.Configs.Param.dpiIndex.ToObject<int>();
        }

        private void check_battery_led_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox state is stored as 1 or 0; the cast expects a two-state box that is
            // never null.
            Config.Configs.Param.batteryLed = (bool)check_battery_led.IsChecked ? 1 : 0;
        }

        private void check_wake_up_Click(object sender, RoutedEventArgs e)
        {
            Config.Configs.Param.wakeUp = (bool)check_wake_up.IsChecked ? 1 : 0;
        }

        private void Page_LostFocus(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed, so the popup keeps its layout space while out of
            // sight.
            Stack_Color.Visibility = Visibility.Hidden;
        }
    }
}
