/*
 * Bindable model of one macro entry: a numeric id plus string fields for the original and current
 * interval, device, flag, key and key message. Each setter uses Prism's SetProperty, so bound
 * views refresh only when a value actually changes.
 */
namespace ML903NearLink
{
    public class MacroInfo: Prism.Mvvm.BindableBase
    {
        private long _id;
        public long id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        /// <summary>
        /// interval_orginal and interval are independent strings, and setting one never updates the
        /// other.
        /// </summary>
        private string _interval_orginal;
        public string interval_orginal
        {
            get { return _interval_orginal; }
            set { SetProperty(ref _interval_orginal, value); }
        }

        /// <summary>
        /// Intervals are stored as text with no parsing or range check here, so any string, empty
        /// or null is accepted.
        /// </summary>
        private string _interval;
        public string interval
        {
            get { return _interval; }
            set { SetProperty(ref _interval, value); }
        }


        private string _device;
        public string device
        {
            get { return _device; }
            set { SetProperty(ref _device, value); }
        }

        private string _flag;
        public string flag
        {
            get { return _flag; }
            set { SetProperty(ref _flag, value); }
        }        

        private string _key;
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
