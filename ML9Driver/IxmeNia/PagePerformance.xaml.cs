/*
 * A WPF page that shows and edits the mouse performance settings kept in Config.Configs.Param: the
 * polling rate, lift-off distance, debounce, how many DPI levels there are, the selected level,
 * and the battery LED and wake-up flags. On load it registers CZNotification handlers, so device
 * messages refresh the controls, and each selection handler writes its new index straight back to
 * Config. The level list holds the first N entries of JsonData.mouseSensities, where N is the
 * chosen level count. curSensity tracks the level being edited. A DPI text box is clamped to
 * 100–12000, and an HSV colour picker draws into Bitmap and writes the colour under its thumb into
 * curSensity.color.
 */
using HandyControl.Controls;
using IxmeNia.Common;
using ML9Driver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CheckBox = System.Windows.Controls.CheckBox;
using Label = System.Windows.Controls.Label;
using ListBox = System.Windows.Controls.ListBox;
using Page = System.Windows.Controls.Page;
using Slider = System.Windows.Controls.Slider;
using TextBox = System.Windows.Controls.TextBox;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;

namespace IxmeNia
{
    /// <summary>
    /// PagePerformance.xaml 的交互逻辑
    /// </summary>
    public partial class PagePerformance : Page
    {
        /// <summary>
        /// Backing field for instance, which creates the page on first read; the public constructor
        /// can still create further pages separate from it.
        /// </summary>
        private static PagePerformance _instance;
        /// <summary>
        /// Hue/saturation image for the colour picker; InitAreaColor rebuilds it on every colour
        /// label click and GetAreaColor reads pixels from it.
        /// </summary>
        public WriteableBitmap Bitmap { get; set; }
        public static PagePerformance instance
        {
            get
            {
                if (_instance is null)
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
        int leave = 0;
        /// <summary>
        /// Level whose colour the picker edits; it is set by list selection or by a colour label
        /// click, and GetAreaColor and list_color_SelectionChanged overwrite its color.
        /// </summary>
        private MouseSensity curSensity;
        //初始化
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // These handlers are registered each time the page loads; CURRENTDPILEVEL is
            // marshalled to the UI thread here, while RATE relies on the Dispatcher.Invoke inside
            // InitRate.
            CZNotification.Add("CURRENTDPILEVEL", (obj)=>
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
            // The payload is assigned to IsEnabled, so it must be a bool; the rate list and all
            // other controls are then reloaded from Config.
            CZNotification.Add("ENABLE", (obj) =>
            {
                this.IsEnabled = obj;
                InitRate(Config.isWirelessConnect);
                InitData();
            });
            InitData();
            // The picker starts hidden; Lbl_Color_MouseUp shows it.
            Stack_Color.Visibility = Visibility.Collapsed;
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if((bool)e.NewValue)
            {
                // Rebuilding on every show makes the rate list follow Config.isWirelessConnect as
                // it is at that moment.
                InitRate(Config.isWirelessConnect);
            }
        }

        /// <summary>
        /// Setting SelectedIndex on each combo box below raises its SelectionChanged handler, which
        /// writes the index back to Config, and for cb_level it also rebuilds the level list.
        /// </summary>
        private void InitData()
        {
            // Both flags are stored as 0/1 ints; any nonzero value shows as checked.
            check_battery_led.IsChecked = Convert.ToBoolean(Config.Configs.Param.batteryLed.ToObject<int>());
            check_wake_up.IsChecked = Convert.ToBoolean(Config.Configs.Param.wakeUp.ToObject<int>());

            // Items are cleared first because InitData runs again on every ENABLE notification.
            cb_lod.Items.Clear();
            foreach (var i in Config.Configs.Param.lod)
            {
                cb_lod.Items.Add(i.ToString());
            }
            if(Config.Configs.Param.lodIndex == null)
            {
                Config.Configs.Param.lodIndex = 0;
            }
            cb_lod.SelectedIndex = Config.Configs.Param.lodIndex.ToObject<int>();

            cb_debounce.Items.Clear();
            foreach (var i in Config.Configs.Param.debounce)
            {
                cb_debounce.Items.Add(i.ToString());
            }
            // A missing debounce index, or one above 2, falls back to 1, the second entry.
            if (Config.Configs.Param.debounceIndex == null || Config.Configs.Param.debounceIndex > 2)
            {
                Config.Configs.Param.debounceIndex = 1;
            }
            cb_debounce.SelectedIndex = Config.Configs.Param.debounceIndex.ToObject<int>();

            cb_level.Items.Clear();
            // The choices are the counts 2 to 5, so levelIndex = count − 2; the default index 2
            // means 4 levels.
            for (int i = 2; i <= 5; i++)
            {
                cb_level.Items.Add(i.ToString());
            }
            if (Config.Configs.Param.levelIndex == null)
            {
                Config.Configs.Param.levelIndex = 2;
            }
            cb_level.SelectedIndex = Config.Configs.Param.levelIndex.ToObject<int>();

            ObservableCollection<MouseSensity> level = new ObservableCollection<MouseSensity>();
            // Rebuilds the first seven titles as the localized "performance_level" text, a space,
            // and the last character of the old title; that character is kept because
            // Lbl_Color_MouseUp parses it as the level number.
            for(int i = 0;i < 7;i++)
            {
                JsonData.mouseSensities[i].title = Universal.LanguageString("performance_level") + " " + JsonData.mouseSensities[i].title.Substring(JsonData.mouseSensities[i].title.Length - 1);
            }
            // Items are strings, so the count is parsed from the text: index 1 gives "3", which
            // lists entries 0–2.
            for (int i = 0; i < int.Parse((string)cb_level.SelectedItem); i++)
            {
                level.Add(JsonData.mouseSensities[i]);
            }
            list_box.ItemsSource = level;

            InitSelectLevel(Config.Configs.Param.dpiIndex.ToObject<int>());
        }
        //选择性能等级时刷新dpi等级数
        private void SelectLevelNoti(dynamic obj)
        {
            // A message is handled only when its deviceId matches the main device or the dongle.
            if (obj.deviceId != Config.CurrentDevice.mainDeviceInfo.deviceId)
            {
                if (obj.deviceId != Config.CurrentDevice.dongleDeviceInfo.deviceId)
                {
                    return;
                }
            }
            // curDPI is used as a list index, not as a DPI value.
            InitSelectLevel(obj.curDPI);
        }
        private void InitSelectLevel(int selectIndex)
        {
            // The index is saved before clamping, so Config keeps the device's value even when the
            // list shows fewer levels.
            Config.Configs.Param.dpiIndex = selectIndex;
            // An index outside the list selects the second item: index 5 with 4 levels gives
            // SelectedIndex 1.
            if (selectIndex >= list_box.Items.Count)
            {
                list_box.SelectedIndex = 1;
            }
            else
            {
                list_box.SelectedIndex = selectIndex;
            }
        }
        //回报率支持情况
        private void RateNoti(dynamic obj)
        {
            if (obj.deviceId != Config.CurrentDevice.mainDeviceInfo.deviceId)
            {
                if (obj.deviceId != Config.CurrentDevice.dongleDeviceInfo.deviceId)
                {
                    return;
                }
            }
            InitRate(obj.isWifi);
        }
        private void InitRate(bool isWifi)
        {
            // Runs on the UI thread because RateNoti calls this from the notification directly.
            Dispatcher.Invoke(() =>
            {
                cb_rate.Items.Clear();
                // Grades are copied in order until the first "4000" entry ends the loop, so
                // neither that entry nor anything after it is listed, whatever isWifi is.
                foreach (var i in Config.Configs.Param.grades)
                {
                    if(isWifi)
                    {
                        if(i.ToString() == "4000")
                        {
                            break;
                        }
                    }
                    if(i.ToString() == "4000")
                    {
                        break;
                    }
                    cb_rate.Items.Add(i.ToString());
                }
                // On wireless a saved index of 4 is shown as 2, and cb_rate_SelectionChanged then
                // stores 2 in Config.
                if (isWifi && Config.Configs.Param.rateIndex.ToObject<int>() == 4)
                {
                    cb_rate.SelectedIndex = 2;
                }
                else
                {
                    cb_rate.SelectedIndex = Config.Configs.Param.rateIndex.ToObject<int>();
                }
            });
        }
        /// <summary>
        /// While the toggle is checked, the level list is hidden.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            list_box.Visibility = Visibility.Collapsed;
        }
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            list_box.Visibility = Visibility.Visible;
        }
        //回报率
        private void cb_rate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Events that add no item, such as Items.Clear emptying the selection, leave Config
            // unchanged.
            if (e.AddedItems.Count > 0)
            {
                Config.Configs.Param.rateIndex = (int)cb_rate.SelectedIndex;
            }
        }
        //LOD设置
        private void cb_lod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Config.Configs.Param.lodIndex = (int)cb_lod.SelectedIndex;
            }
        }
        //消除抖动
        private void cb_debounce_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Config.Configs.Param.debounceIndex = (int)cb_debounce.SelectedIndex;
            }
        }
        //性能等级
        private void cb_level_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Rebuilds the list as InitData does, refreshing titles with the current language,
                // then reselects dpiIndex with the same fallback to 1, but without saving it.
                Config.Configs.Param.levelIndex = cb_level.SelectedIndex;
                ObservableCollection<MouseSensity> level = new ObservableCollection<MouseSensity>();
                for (int i = 0; i < 7; i++)
                {
                    JsonData.mouseSensities[i].title = Universal.LanguageString("performance_level") + " " + JsonData.mouseSensities[i].title.Substring(JsonData.mouseSensities[i].title.Length - 1);
                }
                for (int i = 0; i < int.Parse((string)cb_level.SelectedItem); i++)
                {
                    level.Add(JsonData.mouseSensities[i]);
                }
                list_box.ItemsSource = level;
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
            // Only events that add an item update state, so clearing the selection keeps the last
            // level.
            if (e.AddedItems.Count > 0)
            {
                MouseSensity ms = (MouseSensity)e.AddedItems[0];
                LogHelper.logInfo(ms.title);
                curSensity = ms;
                // Bindings on the slider resolve against the selected level, so moving it edits
                // that level.
                dpi_slider.DataContext = ms;
                Config.Configs.Param.dpiIndex = list_box.SelectedIndex;
            }
        }
        private void Mouse_Property_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Windows mouse properties control panel through rundll32.
            Process.Start("RunDLL32.exe", "shell32.dll,Control_RunDLL main.cpl @0");
        }

        private void Txt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                TextBox tb = (TextBox)sender;
                SetTextValue(tb, true);
            }
        }

        private void Txt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any typed chunk that does not parse as Int16 is blocked, so letters and most symbols
            // never reach the text.
            if (!Int16.TryParse(e.Text, out short i))
                e.Handled = true;
        }

        private void Txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // When spaces are removed, assigning Text raises this handler again; the second pass
            // has nothing to strip.
            TextBox tb = (TextBox)sender;
            tb.Text = tb.Text.Replace(" ", "");
            tb.Select(tb.Text.Length, 0);
            SetTextValue(tb);
        }

        /// <summary>
        /// Empty text is left alone while typing, and reset to 100 on Enter. While typing, only
        /// values in 100–12000 are copied to the slider and text, so typing "5" on the way to "500"
        /// is not disturbed. On Enter the clamped value passes through Universal.Round with 100 and
        /// is written to both: 15000 becomes 12000.
        /// </summary>
        void SetTextValue(TextBox tb, bool isEnter = false)
        {
            int value = 100;
            if (tb.Text.Length != 0)
            {
                try
                {
                    // Text that fails Int32.Parse, such as digits beyond Int32 range, counts as
                    // 100.
                    value = Int32.Parse(tb.Text.Trim());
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
                    dpi_slider.Value = (double)value;
                    tb.Text = value.ToString();
                }
                return;
            }
            
            if (value < 100)
            {
                value = 100;
            }
            else if (value > 12000)
            {
                value = 12000;
            }
            else
            {
                if(!isEnter)
                {
                    dpi_slider.Value = (double)value;
                    // Rewrites the text in normal form ("0150" becomes "150"); rewriting the same
                    // text ends the TextChanged re-entry.
                    tb.Text = value.ToString();
                }
            }
            if(isEnter)
            {
                value = Universal.Round((value), 100);
                dpi_slider.Value = (double)value;
                tb.Text = value.ToString();
            }
        }

        /// <summary>
        /// Only the text is corrected here; assigning it raises Txt_TextChanged, which copies an
        /// in-range result to the slider.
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
                if (Int32.Parse(tb.Text) > 12000)
                {
                    tb.Text = "12000";
                }
                else if (Int32.Parse(tb.Text) < 100)
                {
                    tb.Text = "100";
                }
                else
                {
                    tb.Text = Universal.Round((Int32.Parse(tb.Text)),100).ToString();
                }
            }
        }

        private void list_color_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Stores the item's ToString as the colour of curSensity.
                curSensity.color = e.AddedItems[0].ToString();
            }
        }

        /// <summary>
        /// Finds the level whose title equals the label's Tag and selects it by parsing the title's
        /// last character, so "… 3" gives index 2. It then redraws the bitmap and shows the picker.
        /// If no title matches, curSensity keeps the previous level.
        /// </summary>
        private void Lbl_Color_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Label lb = (Label)sender;
            LogHelper.logInfo(lb.Background.ToString());
            LogHelper.logInfo(lb.Tag.ToString());
            string color = "#" + lb.Background.ToString().Substring(3);
            foreach (var i in JsonData.mouseSensities)
            {
                if (i.title == (string)lb.Tag)
                {
                    curSensity = i;
                    break;
                }
            }
            string targe = curSensity.title;
            LogHelper.logInfo(targe);
            list_box.SelectedIndex = int.Parse(curSensity.title.Substring(targe.Length - 1)) - 1;
            InitAreaColor();
            Stack_Color.Visibility = Visibility.Visible;
        }
        private void Stack_Color_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(Stack_Color);
            // The canvas is taken to sit at offset (30,180) inside Stack_Color, so these constants
            // must match the XAML layout; a click outside that rectangle closes the picker.
            if (p.X < 30 || p.X > 30 + canvas.ActualWidth || p.Y < 180 || p.Y > 180 + canvas.ActualHeight)
            {
                Stack_Color.Visibility = Visibility.Collapsed;
            }
            else
            {
                Stack_Color.Visibility = Visibility.Visible;
            }
        }

        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 使 Thumb 可见
            thumb.Visibility = Visibility.Visible;

            // 获取鼠标点击的位置
            Point point = e.GetPosition(canvas);

            // 计算 Thumb 的位置，确保 Thumb 中心对齐鼠标
            double left = point.X - thumb.ActualWidth / 2;
            // The thumb is centred on the click and clamped inside the canvas, but the colour is
            // read at the raw click point, so near an edge the thumb centre and the sampled pixel
            // differ.
            double top = point.Y - thumb.ActualHeight / 2;

            // 确保 Thumb 在 Canvas 的边界内
            double maxLeft = canvas.ActualWidth - thumb.ActualWidth;
            double maxTop = canvas.ActualHeight - thumb.ActualHeight;

            if (left < 0) left = 0;
            else if (left > maxLeft) left = maxLeft;

            if (top < 0) top = 0;
            else if (top > maxTop) top = maxTop;

            // 设置 Thumb 的位置
            Canvas.SetLeft(thumb, left);
            Canvas.SetTop(thumb, top);
            // 设置 Thumb 的中心位置为鼠标点击位置

            Point thumbPosition = e.GetPosition(canvas);

            // 获取对应位置的颜色
            GetAreaColor(thumbPosition);
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb)sender;

            // 计算新的 Thumb 位置
            double newLeft = Canvas.GetLeft(thumb) + e.HorizontalChange;
            // Applies the drag offset, then clamps the same way as a click does.
            double newTop = Canvas.GetTop(thumb) + e.VerticalChange;

            // 确保 Thumb 在 Canvas 的边界内
            double maxLeft = canvas.ActualWidth - thumb.ActualWidth;
            double maxTop = canvas.ActualHeight - thumb.ActualHeight;

            if (newLeft < 0) newLeft = 0;
            else if (newLeft > maxLeft) newLeft = maxLeft;

            if (newTop < 0) newTop = 0;
            else if (newTop > maxTop) newTop = maxTop;

            Canvas.SetLeft(thumb, newLeft);
            Canvas.SetTop(thumb, newTop);

            // 获取对应位置的颜色
            GetAreaColor();
        }

        /// <summary>
        /// With no point given, it uses the thumb centre in canvas coordinates. The point is used
        /// directly as a pixel coordinate, which matches only while the canvas shows the bitmap at
        /// 256×160 unscaled. Points outside the bitmap change nothing.
        /// </summary>
        private void GetAreaColor(Point? thumbPosition = null)
        {
            if (!thumbPosition.HasValue)
            {
                thumbPosition = thumb.TranslatePoint(new Point(thumb.ActualWidth / 2, thumb.ActualHeight / 2), canvas);
            }
            // 获取对应位置的颜色
            int x = (int)thumbPosition?.X, y = (int)thumbPosition?.Y;
            // 示例：从 WriteableBitmap 获取颜色
            if (x >= 0 && x < Bitmap.PixelWidth && y >= 0 && y < Bitmap.PixelHeight)
            {
                // The whole bitmap is copied to read one pixel. For Bgra32 at x=10, y=2: stride =
                // 256·4 = 1024 and index = 2·1024 + 40 = 2088.
                int stride = Bitmap.PixelWidth * (Bitmap.Format.BitsPerPixel / 8);
                byte[] pixels = new byte[Bitmap.PixelHeight * stride];
                Bitmap.CopyPixels(new Int32Rect(0, 0, Bitmap.PixelWidth, Bitmap.PixelHeight), pixels, stride, 0);

                int index = y * stride + x * (Bitmap.Format.BitsPerPixel / 8);
                // Bgra32 stores B, G, R, A, so the bytes are reversed into FromArgb(A, R, G, B).
                Color pickedColor = Color.FromArgb(pixels[index + 3], pixels[index + 2], pixels[index + 1], pixels[index]);
                LogHelper.logInfo(string.Format("转换前：{0}", pickedColor));
                // Color.ToString gives "#AARRGGBB"; Substring(3) drops the '#' and alpha, so
                // "#FF12AB34" is stored as "#12AB34".
                string _path = pickedColor.ToString();
                if (_path.Length > 7)
                {
                    _path = _path.Substring(3);
                }
                LogHelper.logInfo("转换后：" + _path);
                curSensity.color = "#" + _path;
            }
        }

        private void InitAreaColor()
        {
            // Hue runs along x and saturation down y, with value fixed at 1, so the top row is
            // white and the bottom row is fully saturated.
            int width = 256, height = 160;
            Bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
            this.DataContext = this;

            // Writes to BackBuffer must stay between Lock and Unlock, and AddDirtyRect makes WPF
            // redraw the changed area.
            Bitmap.Lock();

            IntPtr backBuffer = Bitmap.BackBuffer;
            int stride = Bitmap.BackBufferStride;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    double hue = (double)x / (width - 1);
                    double saturation = (double)y / (height - 1);
                    double value = 1.0;

                    byte r, g, b;
                    HSVToRGB(hue, saturation, value, out r, out g, out b);

                    // Each pixel is 4 bytes in B, G, R, A order; rows step by BackBufferStride,
                    // which can exceed width·4.
                    int pixelOffset = y * stride + x * 4;

                    Marshal.WriteByte(backBuffer, pixelOffset, b);
                    Marshal.WriteByte(backBuffer, pixelOffset + 1, g);
                    Marshal.WriteByte(backBuffer, pixelOffset + 2, r);
                    Marshal.WriteByte(backBuffer, pixelOffset + 3, 255);
                }
            }

            Bitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            Bitmap.Unlock();
            // The thumb stays hidden until canvas_MouseLeftButtonDown shows it.
            thumb.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Scales h from 0–1 into six sectors, with i the sector and f the position within it. For
        /// h=0.5, s=1, v=1: i=3, f=0, p=0, q=1, so the result is r=0, g=255, b=255. The byte casts
        /// truncate, so 0.5·255 gives 127.
        /// </summary>
        private void HSVToRGB(double h, double s, double v, out byte r, out byte g, out byte b)
        {
            if (s == 0.0)
            {
                r = g = b = (byte)(v * 255.0);
            }
            else
            {
                double hueSector = h * 6.0;
                int i = (int)Math.Floor(hueSector);
                double f = hueSector - i;
                double p = v * (1.0 - s);
                double q = v * (1.0 - s * f);
                double t = v * (1.0 - s * (1.0 - f));

                switch (i)
                {
                    case 0:
                        r = (byte)(v * 255.0);
                        g = (byte)(t * 255.0);
                        b = (byte)(p * 255.0);
                        break;
                    case 1:
                        r = (byte)(q * 255.0);
                        g = (byte)(v * 255.0);
                        b = (byte)(p * 255.0);
                        break;
                    case 2:
                        r = (byte)(p * 255.0);
                        g = (byte)(v * 255.0);
                        b = (byte)(t * 255.0);
                        break;
                    case 3:
                        r = (byte)(p * 255.0);
                        g = (byte)(q * 255.0);
                        b = (byte)(v * 255.0);
                        break;
                    case 4:
                        r = (byte)(t * 255.0);
                        g = (byte)(p * 255.0);
                        b = (byte)(v * 255.0);
                        break;
                    default:
                        r = (byte)(v * 255.0);
                        g = (byte)(p * 255.0);
                        b = (byte)(q * 255.0);
                        break;
                }
            }
        }
        private void combo_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus on the combo reselects the saved level in the list.
            list_box.SelectedIndex = Config.Configs.Param.dpiIndex.ToObject<int>();
        }

        //电量Led灯显示
        private void check_battery_led_Click(object sender, RoutedEventArgs e)
        {
            // Stored as 1 or 0, which InitData reads back.
            Config.Configs.Param.batteryLed = (bool)check_battery_led.IsChecked ? 1 : 0;
        }

        //唤醒黑屏
        private void check_wake_up_Click(object sender, RoutedEventArgs e)
        {
            Config.Configs.Param.wakeUp = (bool)check_wake_up.IsChecked ? 1 : 0;

        }
        private void Page_LostFocus(object sender, RoutedEventArgs e)
        {
            // Hidden keeps the picker's layout space, unlike the Collapsed used elsewhere.
            Stack_Color.Visibility = Visibility.Hidden;
        }
    }
}
