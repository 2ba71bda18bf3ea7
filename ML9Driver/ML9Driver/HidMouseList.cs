/*
 * Declares the P/Invoke entry points of a native DLL: opening devices, receive and hotplug
 * callbacks, device queries and configuration writes. It also builds the hex strings that key and
 * macro configuration pass to that DLL. Key codes come from two lookup tables keyed by WinForms
 * Keys. GetHidCode reads the standard table and can set a press bit and fold modifier flags into
 * one byte. GetMediaCode reads the media table, and GetMacroCode uses fixed codes for modifier
 * keys or falls back to the other two, then appends a two-byte delay. Delegates given to
 * set_recv_callback_json or set_hotplug_cb must stay referenced by the caller for as long as
 * native code may call them, because the marshalled function pointer does not keep them alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace ML9Driver
{
    public class HidMouseList
    {
        /// <summary>
        /// Pack = 1 lays the fields out with no padding, so the struct marshals as 9 bytes (1 + 2 +
        /// 2 + 4). Field order and types must therefore stay as they are.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public  struct HID_REPORRID_INFO
        {
            public byte ReportID;
            public UInt16 Usage;
            public UInt16 ReportSize;
            public Int32 inOutFeature;
        }

        //c++回调c#
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void callback_json(StringBuilder data);

        //c++回调c#
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void HotplugCallback(StringBuilder data);

        //获取dll版本号
        //若成功获取了数据，返回1，超时的话，则会返回0
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", EntryPoint = "get_dll_version", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_dll_version();

        //打开<VID,PID,mi>对应的pipe,获取与pipe通信的句柄，将句柄赋值给device_handler数组，device_arr二行一列数组
        //注：device_arr数组赋值个数>=rows，rows<=10
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", EntryPoint = "devices_open", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int devices_open(int[,] device_arr, int rows);

        //已打开devices数量
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", EntryPoint = "get_opened_dev_count", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_opened_dev_count();

        [DllImport("Daltenix_HIDMOU_Com_x86.dll", EntryPoint = "get_opened_devlist", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_opened_devlist();

        //启动接收线程
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_recv_callback_json(callback_json cb);

        //停止接收数据
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void unset_recv_callback_json();

        //设置插拔事件回调
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_hotplug_cb(int[] vid, int length, HotplugCallback callbackFunc);

        //取消插拔事件回调
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void unset_hotplug_cb();

        //获取设备配对状态
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", EntryPoint = "get_wireless_status", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_wireless_status(int deviceid);

        //获取设备信息
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", EntryPoint = "get_device_info", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_device_info(int deviceid);


        //获取电量回报
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_tlv(int dev_id);

        //配置厂家定义
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", EntryPoint = "set_vendor_defined", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int set_vendor_defined(int dev_id, byte dataLength, byte[] data);

        //配置cmd键值
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int set_keymap(int dev_id, byte keyindex,byte length, byte[] keycode);

        //配置宏:（dev_id）设备id，（macro_index）宏编号  macrolength设置长度， 默认为-1（内部自动计算changemacro_vstring的长度） 大于等于0则使用用户设置的长度
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", EntryPoint = "set_macro", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int set_macro(int dev_id,int macro_index,int offset,int macrolength,string data);

         //获取dpi
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", EntryPoint = "get_dpi", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_dpi(int dev_id);

        //设置进入DFU模式
        [DllImport("Daltenix_HIDMOU_Com_x86.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int set_DFU_function(int dev_id);

        /// <summary>
        /// Maps Keys values to six hex characters, that is three byte pairs. GetHidCode treats the
        /// middle pair as the byte that takes the press bit and as the key byte it keeps when
        /// adding modifiers. Generic ControlKey, ShiftKey and Menu values have no entry, so they
        /// yield an empty code.
        /// </summary>
        public static readonly Dictionary<Keys, string> _hidStandScan = new Dictionary<Keys, string>() // 标准的hid键盘码
         {
            {Keys.None , "000000"},
            {Keys.A , "000400"},
            {Keys.B , "000500"},
            {Keys.C , "000600"},
            {Keys.D , "000700"},
            {Keys.E , "000800"},
            {Keys.F , "000900"},
            {Keys.G , "000A00"},
            {Keys.H , "000B00"},
            {Keys.I , "000C00"},
            {Keys.J , "000D00"},		       
            {Keys.K , "000E00"},
            {Keys.L , "000F00"},
            {Keys.M , "001000"},
            {Keys.N , "001100"},
            {Keys.O , "001200"},
            {Keys.P , "001300"},
            {Keys.Q , "001400"},
            {Keys.R , "001500"},
            {Keys.S , "001600"},
            {Keys.T , "001700"},
            {Keys.U , "001800"},
            {Keys.V , "001900"},
            {Keys.W , "001A00"},		       
            {Keys.X , "001B00"},
            {Keys.Y , "001C00"},
            {Keys.Z , "001D00"},
            {Keys.D1 , "001E00"},
            {Keys.D2 , "001F00"},
            {Keys.D3 , "002000"},
            {Keys.D4 , "002100"},
            {Keys.D5 , "002200"},
            {Keys.D6 , "002300"},
            {Keys.D7 , "002400"},
            {Keys.D8 , "002500"},
            {Keys.D9 , "002600"},
            {Keys.D0 , "002700"},
            {Keys.Return , "002800"},
            {Keys.Escape , "002900"},
            {Keys.Back , "002A00"},
            {Keys.Tab , "002B00"},
            {Keys.Space , "002C00"},		       
            {Keys.OemMinus , "002D00"},	//sUnderline
            {Keys.Oemplus , "002E00"},
            {Keys.OemOpenBrackets , "002F00"},   //OemOpenBrackets
            {Keys.OemCloseBrackets , "003000"},   //OemCloseBrackets
            {Keys.OemPipe, "003100"},
            {Keys.Oemtilde , "003500"},
            {Keys.OemSemicolon , "003300"},
            {Keys.OemQuotes , "003400"}	,	
            {Keys.Oemcomma , "003600"},
            {Keys.OemPeriod , "003700"},
            {Keys.OemQuestion , "003800"},
            {Keys.Capital , "003900"},
            {Keys.F1 , "003A00"},
            {Keys.F2 , "003B00"},
            {Keys.F3 , "003C00"},
            {Keys.F4 , "003D00"},
            {Keys.F5 , "003E00"},
            {Keys.F6 , "003F00"},
            {Keys.F7 , "004000"},
            {Keys.F8 , "004100"},
            {Keys.F9 , "004200"},
            {Keys.F10 , "004300"},
            {Keys.F11 , "004400"},
            {Keys.F12 , "004500"},
            {Keys.Snapshot , "004600"},
            {Keys.Scroll , "004700"},
            {Keys.Pause , "004800"},
            {Keys.Insert , "004900"},
            {Keys.Home , "004A00"},
            {Keys.Prior , "004B00"},
            {Keys.Delete , "004C00"},
            {Keys.End , "004D00"},
            {Keys.Next , "004E00"},
            {Keys.Right , "004F00"},
            {Keys.Left , "005000"},
            {Keys.Down , "005100"},
            {Keys.Up , "005200"},
            {Keys.NumLock , "005300"},
            {Keys.Divide , "005400"},		    
            {Keys.Multiply , "005500"},
            {Keys.Subtract , "005600"},
            {Keys.Add , "005700"},
            {Keys.NumPad1 , "005900"},
            {Keys.NumPad2 , "005A00"},
            {Keys.NumPad3 , "005B00"},
            {Keys.NumPad4 , "005C00"},
            {Keys.NumPad5 , "005D00"},
            {Keys.NumPad6 , "005E00"},
            {Keys.NumPad7 , "005F00"},
            {Keys.NumPad8 , "006000"},
            {Keys.NumPad9 , "006100"},
            {Keys.NumPad0 , "006200"},		       
            {Keys.Decimal , "006300"},
            {Keys.Apps , "006500"},


            {Keys.F13 ,"006800"},
            {Keys.F14 ,"006900"},
            {Keys.F15 ,"006A00"},
            {Keys.F16 ,"006B00"},
            {Keys.F17 ,"006C00"},
            {Keys.F18 ,"006D00"},
            {Keys.F19 ,"006E00"},
            {Keys.F20 ,"006F00"},
            {Keys.F21 ,"007000"},
            {Keys.F22 ,"007100"},		       
            {Keys.F23 ,"007200"},
            {Keys.F24 ,"007300"},
            {Keys.Execute ,"007400"},
            {Keys.Help ,"007500"},
            {Keys.Select ,"007700"},

             {Keys.LControlKey, "010100"},
            {Keys.LShiftKey, "010200"},
            {Keys.LMenu, "010400"},
            {Keys.LWin, "010800"},

            {Keys.RControlKey ,"011000"},
            {Keys.RShiftKey ,"012000"},
            {Keys.RMenu ,"014000"},
            {Keys.RWin ,"018000"},

         };

        /// <summary>
        /// Uses the same six-character layout as the standard table, but GetMediaCode sets the
        /// press bit in the last pair, not the middle one. Unlike the standard table, this field is
        /// not readonly, so it can be reassigned at run time.
        /// </summary>
        public static Dictionary<Keys, string> _hidMediaScan = new Dictionary<Keys, string>() // 多媒体键码
        {
            {Keys.VolumeUp ,"02E900"},
            {Keys.VolumeDown ,"02EA00"},
            {Keys.VolumeMute ,"02E200"},
            {Keys.MediaNextTrack ,"02B500"},
            {Keys.MediaPreviousTrack ,"02B600"},
            {Keys.MediaStop ,"02B700"},
            {Keys.MediaPlayPause ,"02CD00"},
        };



        /// <summary>
        /// key is cast straight to Keys. A value that carries the Control, Shift or Alt modifier
        /// bits matches no entry and returns an empty string. With all flags false, the result is
        /// the table entry unchanged.
        /// </summary>
        public  static string GetHidCode(int key, bool press = false, bool lControl = false,
            bool lShift = false,
            bool lAlt  = false,
            bool lWin  = false,
            bool rControl  = false,
            bool rShift = false,
            bool rAlt  = false,
            bool rWin  = false)
        {
            
            Keys kTmp = (Keys)key;
            if (_hidStandScan.ContainsKey(kTmp))
            {
                string deviceCode = _hidStandScan[kTmp];
                byte pressValue;
                if (press)
                {
                    // Press example: Keys.A maps to 000400; the middle pair 04 becomes 0x84,
                    // giving 008400.
                    pressValue = Convert.ToByte(deviceCode.Substring(2, 2), 16);
                    pressValue |= 0x80;
                    deviceCode = deviceCode.Substring(0, 2) + pressValue.ToString("X2") + deviceCode.Substring(4, 2);
                }


                // From here pressValue is reused as the modifier accumulator. send captures the
                // middle pair after the press step, so the key byte keeps its press bit when
                // modifiers are added.
                pressValue = 0;
                string send = deviceCode.Substring(2, 2);
                // Each set modifier ORs its own bit into one byte and rebuilds the code as 05,
                // then that byte, then send, so the key byte moves to the last pair. Because the
                // bits accumulate, the final string reflects every flag whatever the order.
                // Example: Keys.A pressed with lControl gives 050184, and adding lShift gives
                // 050384.
                if (lControl)
                {
                    pressValue |= 0x01;
                    deviceCode = string.Format("05{0:X2}{1}", pressValue, send);
                }
                if (rControl)
                {
                    pressValue |= 0x10;
                    deviceCode = string.Format("05{0:X2}{1}", pressValue, send);
                }

                if (lShift)
                {
                    pressValue |= 0x02;
                    deviceCode = string.Format("05{0:X2}{1}", pressValue, send);
                }
                if (rShift)
                {
                    pressValue |= 0x20;
                    deviceCode = string.Format("05{0:X2}{1}", pressValue, send);
                }


                if (lAlt)
                {
                    pressValue |= 0x04;
                    deviceCode = string.Format("05{0:X2}{1}", pressValue, send);
                }
                if (rAlt)
                {
                    pressValue |= 0x40;
                    deviceCode = string.Format("05{0:X2}{1}", pressValue, send);
                }


                if (lWin)
                {
                    pressValue |= 0x08;
                    deviceCode = string.Format("05{0:X2}{1}", pressValue, send);
                }
                if (rWin)
                {
                    pressValue |= 0x80;
                    deviceCode = string.Format("05{0:X2}{1}", pressValue, send);
                }

                // Both forms are six characters long, so a mapped key always produces a code of
                // that length.
                return deviceCode;
            }
            else
            {
                // An empty string, not null, marks an unmapped key; GetMacroCode checks for it
                // before trying the media table.
                return "";
            }

        }

        /// <summary>
        /// Looks only in the media table. Pressing sets the high bit of the last pair, so VolumeUp
        /// 02E900 becomes 02E980. An unmapped key returns the empty string set below, and press
        /// then has no effect.
        /// </summary>
        public static string GetMediaCode(int key, bool press = false)
        {
            Keys kTmp = (Keys)key;
            string deviceCode = "";
            byte pressValue;
            if (_hidMediaScan.ContainsKey(kTmp))
            {
                deviceCode = _hidMediaScan[kTmp];
                if (press)
                {
                    pressValue = Convert.ToByte(deviceCode.Substring(4, 2), 16);
                    pressValue |= 0x80;
                    deviceCode = deviceCode.Substring(0, 4) + pressValue.ToString("X2");
                }
            }
            return deviceCode;
        }

        /// <summary>
        /// Builds one macro step: a six-character key code followed by the delay as two bytes, low
        /// byte first. Modifier keys get fixed codes, and other keys try the standard table without
        /// modifiers, then the media table. A key found in neither returns an empty string with no
        /// delay appended.
        /// </summary>
        public static string GetMacroCode(int key, bool press, int ms) // ms是数据类型表示时间，单位固定为10ms
        {

            // Example: ms = 300 is 0x12C, formatted as 012c (Convert.ToString gives lowercase).
            // The two Substring calls below read only these four digits, so the delay must fit in
            // 0 to 0xFFFF.
            string msString = Convert.ToString(ms, 16).PadLeft(4, '0');
            string deviceCode = "";

            switch (key)
            {
                // Modifier keys carry the press marker 80 in the last pair, e.g. LWin 010800
                // versus 010880. GetHidCode would instead OR 0x80 into the middle pair (giving
                // 018800), so these cases keep the macro form apart.
                case (int)Keys.LWin:
                    if (press)
                        deviceCode = "010880";
                    else
                        deviceCode = "010800";
                    break;
                case (int)Keys.RWin:
                    if (press)
                        deviceCode = "018080";
                    else
                        deviceCode = "018000";
                    break;

                case (int)Keys.LShiftKey:
                    if (press)
                        deviceCode = "010280";
                    else
                        deviceCode = "010200";
                    break;
                case (int)Keys.RShiftKey:
                    if (press)
                        deviceCode = "012080";
                    else
                        deviceCode = "012000";
                    break;
                case (int)Keys.LControlKey:
                    if (press)
                        deviceCode = "010180";
                    else
                        deviceCode = "010100";
                    break;
                case (int)Keys.RControlKey:
                    if (press)
                        deviceCode = "011080";
                    else
                        deviceCode = "011000";
                    break;
                case (int)Keys.LMenu:
                    if (press)
                        deviceCode = "010480";
                    else
                        deviceCode = "010400";
                    break;
                case (int)Keys.RMenu:
                    if (press)
                        deviceCode = "014080";
                    else
                        deviceCode = "014000";
                    break;

                default:
                    // Every modifier flag is false here, so only the press step applies, and a
                    // pressed standard key gets the high bit in its middle pair.
                    deviceCode =  GetHidCode(key, press, false, false, false, false, false, false, false, false);
                    if (string.IsNullOrWhiteSpace(deviceCode))
                    {
                        // Reached only when the standard table has no entry; if the media table
                        // has none either, deviceCode stays empty.
                        deviceCode = GetMediaCode(key, press);
                    }
                    break;
            }

            if (!string.IsNullOrWhiteSpace(deviceCode))
            {
                // The delay goes low byte first: 012c is appended as 2c01. Keys.A pressed with ms
                // = 300 therefore gives the ten-character step 0084002c01.
                deviceCode = deviceCode + msString.Substring(2, 2) + msString.Substring(0, 2);
            }
                

            return deviceCode;

        }

        public static int SetKeymap(int device_id,byte keyindex,byte length, byte[] keycode)
        {

            int result = -1;

            // The call overwrites the -1 start value, so the native return code is passed back as
            // it is.
            result = set_keymap(device_id, keyindex, length, keycode);

            return result;
        }
    }
}
