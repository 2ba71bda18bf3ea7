/*
 * Describes a single macro action as bindable fields: a numeric id, a raw and a display interval,
 * a device, a flag, a key and a key message. Each setter goes through SetProperty, which raises
 * change notification only when the new value differs from the stored one.
 */
using Prism.Mvvm;

namespace ML9MiniNearLink
{
    /// <summary>
    /// 宏动作
    /// </summary>
    public class MacroInfo:BindableBase
    {
        private long _id;
        public long id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        /// <summary>
        /// 动作间隔
        /// </summary>
        private string _interval_orginal;
        public string interval_orginal
        {
            get { return _interval_orginal; }
            set { SetProperty(ref _interval_orginal, value); }
        }
        /// <summary>
        /// 动作间隔显示
        /// </summary>
        private string _interval;
        /// <summary>
        /// Nothing here derives interval from interval_orginal, so callers must set both
        /// themselves.
        /// </summary>
        public string interval
        {
            get { return _interval; }
            set { SetProperty(ref _interval, value); }
        }
        /// <summary>
        /// 设备 鼠标 键盘
        /// </summary>
        private string _device;
        public string device
        {
            get { return _device; }
            set { SetProperty(ref _device, value); }
        }
        /// <summary>
        /// 标记
        /// </summary>
        private string _flag;
        public string flag
        {
            get { return _flag; }
            set { SetProperty(ref _flag, value); }
        }
        private string _key;
        /// <summary>
        /// key and key_message are independent fields; setting one does not update the other.
        /// </summary>
        public string key
        {
            get { return _key; }
            set { SetProperty(ref _key, value); }
        }

        private string _key_message;
        public string key_message
        {
            get { return _key_message; }
            set { SetProperty(ref _key_message, value); }
        }
    }
}
