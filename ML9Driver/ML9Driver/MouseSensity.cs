/*
 * Holds one DPI level as four string properties for binding; each setter goes through Prism's
 * SetProperty, which stores the value and raises PropertyChanged only when it differs.
 */
using Prism.Mvvm;

namespace ML9Driver
{
    /// <summary>
    /// A DPI level: its number, title, DPI value and colour ("#RRGGBB").
    /// </summary>
    public class MouseSensity : BindableBase
    {
        private string _lv;
        public string lv
        {
            get { return _lv; }
            set { SetProperty(ref _lv, value); }
        }

        private string _title;
        public string title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private string _value;
        /// <summary>
        /// Inside this setter, value is the incoming value rather than the property of the same
        /// name, so SetProperty stores what was assigned.
        /// </summary>
        public string value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        private string _color;
        public string color
        {
            get { return _color; }
            set { SetProperty(ref _color, value); }
        }
    }
}
