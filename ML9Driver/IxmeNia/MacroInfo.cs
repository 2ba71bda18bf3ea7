/*
 * Holds one recorded macro step, with a numeric id and string interval, device, flag, key and key
 * message fields; MacroButtonStatus takes these as selInfo and as the collection that
 * check_selmacro counts.
 */
using Prism.Mvvm;

namespace IxmeNia
{
    public class MacroInfo : BindableBase
    {
        private long _id;

        public long id
        {
            get => _id;
            // Property names are given as strings, so renaming a property needs the matching
            // string changed.
            set => SetProperty(ref _id, value, "id");
        }

        private string _interval_orginal;

        public string interval_orginal
        {
            get => _interval_orginal;
            // interval_orginal and interval are separate fields, so setting one never updates or
            // notifies the other.
            set => SetProperty(ref _interval_orginal, value, "interval_orginal");
        }

        private string _interval;

        public string interval
        {
            get => _interval;
            set => SetProperty(ref _interval, value, "interval");
        }

        private string _device;

        public string device
        {
            get => _device;
            set => SetProperty(ref _device, value, "device");
        }

        private string _flag;

        public string flag
        {
            get => _flag;
            set => SetProperty(ref _flag, value, "flag");
        }

        private string _key;

        public string key
        {
            get => _key;
            set => SetProperty(ref _key, value, "key");
        }

        private string _key_message;

        public string key_message
        {
            get => _key_message;
            set => SetProperty(ref _key_message, value, "key_message");
        }
    }
}
