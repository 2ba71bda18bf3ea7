/*
 * Holds one macro entry as a bindable object: a numeric id plus the string fields
 * interval_orginal, interval, device, flag, key and key_message. Every setter goes through
 * SetProperty, so bound views are notified only on an actual change. MacroButtonStatus counts
 * these entries in an ObservableCollection and tracks one of them as selInfo.
 */
using Prism.Mvvm;

namespace TorroBex
{
    public class MacroInfo : BindableBase
    {
        /// <summary>
        /// id is a long here, whereas Macro's id is a string.
        /// </summary>
        private long _id;
        private string _interval_orginal;
        private string _interval;
        private string _device;
        private string _flag;
        private string _key;
        private string _key_message;
        public long id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public string interval_orginal
        {
            get { return _interval_orginal; }
            set { SetProperty(ref _interval_orginal, value); }
        }
        public string interval
        {
            get { return _interval; }
            set { SetProperty(ref _interval, value); }
        }
        public string device
        {
            get { return _device; }
            set { SetProperty(ref _device, value); }
        }
        public string flag
        {
            get { return _flag; }
            set { SetProperty(ref _flag, value); }
        }
        public string key
        {
            get { return _key; }
            set { SetProperty(ref _key, value); }
        }
        public string key_message
        {
            get { return _key_message; }
            set { SetProperty(ref _key_message, value); }
        }
    }
}
