/*
 * Keeps a set of bindable on/off flags, enable1 to enable22 plus enablelist, and switches them as
 * a group for each editing state. record_style, insert_style and create_style turn most flags off
 * while their mode is active and keep one flag on. When the mode is inactive they turn the flags
 * back on and call check_selmacro, which resets them through init_style and then narrows them by
 * the macro list's size and by selInfo. init_style and nomacro_style set fixed patterns. IsEdit
 * and selInfo must be set before check_selmacro runs, since it reads them.
 */
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace TorroBex
{
    public class MacroButtonStatus : BindableBase
    {
        /// <summary>
        /// Unlike the flags below, these are plain auto-properties: changing IsEdit or selInfo
        /// raises no PropertyChanged, and the change only takes effect at the next check_selmacro
        /// call.
        /// </summary>
        public bool IsEdit { get; set; }
        public MacroInfo selInfo { get; set; }
        private bool _enable1;
        private bool _enable3;
        private bool _enable4;
        private bool _enable5;
        private bool _enable6;
        private bool _enable7;
        private bool _enable10;
        private bool _enable11;
        private bool _enable12;
        private bool _enable13;
        private bool _enable14;
        private bool _enable21;
        private bool _enable22;
        private bool _enablelist;
        /// <summary>
        /// Each flag setter goes through SetProperty, which notifies only when the value differs,
        /// so the style methods below can reassign an unchanged state without raising events.
        /// </summary>
        public bool enable1
        {
            get { return _enable1; }
            set { SetProperty(ref _enable1, value); }
        }
        public bool enable3
        {
            get { return _enable3; }
            set { SetProperty(ref _enable3, value); }
        }
        public bool enable4
        {
            get { return _enable4; }
            set { SetProperty(ref _enable4, value); }
        }
        public bool enable5
        {
            get { return _enable5; }
            set { SetProperty(ref _enable5, value); }
        }
        public bool enable6
        {
            get { return _enable6; }
            set { SetProperty(ref _enable6, value); }
        }
        public bool enable7
        {
            get { return _enable7; }
            set { SetProperty(ref _enable7, value); }
        }
        public bool enable10
        {
            get { return _enable10; }
            set { SetProperty(ref _enable10, value); }
        }
        public bool enable11
        {
            get { return _enable11; }
            set { SetProperty(ref _enable11, value); }
        }
        public bool enable12
        {
            get { return _enable12; }
            set { SetProperty(ref _enable12, value); }
        }
        public bool enable13
        {
            get { return _enable13; }
            set { SetProperty(ref _enable13, value); }
        }
        public bool enable14
        {
            get { return _enable14; }
            set { SetProperty(ref _enable14, value); }
        }
        public bool enable21
        {
            get { return _enable21; }
            set { SetProperty(ref _enable21, value); }
        }
        public bool enable22
        {
            get { return _enable22; }
            set { SetProperty(ref _enable22, value); }
        }
        public bool enablelist
        {
            get { return _enablelist; }
            set { SetProperty(ref _enablelist, value); }
        }
        /// <summary>
        /// Only record_mode 1 counts as active here; any other value is treated as inactive.
        /// </summary>
        public void record_style(int record_mode, global::System.Collections.ObjectModel.ObservableCollection<MacroInfo> macroInfos) {
            bool b = record_mode == 1;
            this.enable1 = true;
            bool d;
            bool e;
            bool g;
            bool h;
            bool i;
            bool m;
            bool p;
            bool q;
            bool r;
            bool s;
            bool v;
            // Each chained assignment yields the value it stores, so the locals just carry !b down
            // the chain and every flag except enable1 ends equal to !b. With record_mode 1 they
            // all turn false while enable1 stays true.
            this.enable22 = v = (this.enablelist = !b);
            this.enable21 = s = v;
            this.enable14 = r = s;
            this.enable13 = q = r;
            this.enable12 = p = q;
            this.enable11 = m = p;
            this.enable10 = i = m;
            this.enable7 = h = i;
            this.enable6 = g = h;
            this.enable5 = e = g;
            this.enable4 = d = e;
            this.enable3 = d;
            // When the mode is inactive the flags were just set true, and check_selmacro with init
            // rebuilds them from init_style. enable21 and enable22, which init_style leaves alone,
            // stay true.
            if (!b)
            {
                this.check_selmacro(macroInfos, true);
            }
        }
        /// <summary>
        /// Same scheme as record_style, but record_mode 2 is the active value and enable3 is the
        /// flag kept on. All other flags, including enable1, follow !b.
        /// </summary>
        public void insert_style(int record_mode, global::System.Collections.ObjectModel.ObservableCollection<MacroInfo> macroInfos) {
            bool b = record_mode == 2;
            this.enable3 = true;
            bool d;
            bool e;
            bool g;
            bool h;
            bool i;
            bool m;
            bool p;
            bool q;
            bool r;
            bool s;
            bool v;
            this.enable21 = v = (this.enable22 = !b);
            this.enable7 = s = v;
            this.enablelist = r = s;
            this.enable14 = q = r;
            this.enable13 = p = q;
            this.enable12 = m = p;
            this.enable11 = i = m;
            this.enable10 = h = i;
            this.enable6 = g = h;
            this.enable5 = e = g;
            this.enable4 = d = e;
            this.enable1 = d;
            if (!b)
            {
                this.check_selmacro(macroInfos, true);
            }
        }
        /// <summary>
        /// Takes the active state directly as b. enable10 stays on, and every other flag except
        /// enable21 and enable22 follows !b; those two keep their previous values.
        /// </summary>
        public void create_style(bool b, global::System.Collections.ObjectModel.ObservableCollection<MacroInfo> macroInfos) {
            this.enable10 = true;
            bool d;
            bool e;
            bool g;
            bool h;
            bool i;
            bool m;
            bool p;
            bool q;
            bool r;
            this.enablelist = r = (this.enable7 = !b);
            this.enable14 = q = r;
            this.enable13 = p = q;
            this.enable12 = m = p;
            this.enable11 = i = m;
            this.enable6 = h = i;
            this.enable5 = g = h;
            this.enable4 = e = g;
            this.enable3 = d = e;
            this.enable1 = d;
            if (!b)
            {
                this.check_selmacro(macroInfos, true);
            }
        }
        /// <summary>
        /// Turns on every flag except enable21 and enable22, which keep their current values.
        /// </summary>
        public void init_style() {
            bool b;
            bool d;
            bool e;
            bool g;
            bool h;
            bool i;
            bool m;
            bool p;
            bool q;
            bool r;
            this.enable13 = r = (this.enable14 = true);
            this.enable12 = q = r;
            this.enable11 = p = q;
            this.enable7 = m = p;
            this.enable6 = i = m;
            this.enable5 = h = i;
            this.enable4 = g = h;
            this.enable3 = e = g;
            this.enable1 = d = e;
            this.enablelist = b = d;
            this.enable10 = b;
        }
        /// <summary>
        /// Sets the pattern for having no macro. Only enable13, enablelist and enable10 end true,
        /// while enable14, 12, 11, 7, 6, 5, 4, 3 and 1 end false, and enable21 and enable22 are
        /// left alone. The local d is reused: it first holds true, then carries false.
        /// </summary>
        public void nomacro_style() {
            bool b;
            bool d;
            this.enable13 = d = true;
            this.enablelist = b = d;
            this.enable10 = b;
            bool e;
            bool g;
            bool h;
            bool i;
            bool m;
            this.enable12 = m = (this.enable14 = false);
            this.enable11 = i = m;
            this.enable7 = h = i;
            this.enable6 = g = h;
            this.enable5 = e = g;
            this.enable4 = d = e;
            this.enable3 = b = d;
            this.enable1 = b;
        }
        /// <summary>
        /// With init, the method starts from init_style's all-on pattern, so the checks below can
        /// only turn flags off. The exceptions are enable6, enable7 and the re-enabling in the null
        /// branch.
        /// </summary>
        public void check_selmacro(ObservableCollection<MacroInfo> macroInfos, bool init=false) {
            if (init)
            {
                this.init_style();
            }
            // enable6 mirrors IsEdit on every call, whatever the list holds.
            this.enable6 = this.IsEdit;
            bool g;
            bool i;
            if (macroInfos != null)
            {
                // At 50 or more items, enable1 and enable3 go off while enable4 and enable5 keep
                // their values. For example, a Count of 50 after init leaves enable4 true and
                // enable1 false.
                if (macroInfos.Count >= 50)
                {
                    this.enable3 = g = false;
                    this.enable1 = g;
                }
                // An empty list turns off enable3, enable4 and enable5 but leaves enable1 as it
                // was.
                if (macroInfos.Count == 0)
                {
                    this.enable4 = i = false;
                    this.enable3 = g = i;
                    this.enable5 = g;
                }
            }
            else
            {
                // With no list, enable14, 12, 11, 5, 4, 3 and 1 go off. enable13 is cleared in the
                // chain and then set back on, so it ends true together with enablelist and
                // enable10.
                bool m;
                bool p;
                bool q;
                bool r;
                this.enable13 = r = (this.enable14 = false);
                this.enable12 = q = r;
                this.enable11 = p = q;
                this.enable5 = m = p;
                this.enable4 = i = m;
                this.enable3 = g = i;
                this.enable1 = g;
                this.enable13 = i = true;
                this.enablelist = g = i;
                this.enable10 = g;
            }
            // enable7 depends only on whether an item is selected. It is set last, so it replaces
            // whatever any earlier style assigned.
            if (this.selInfo != null)
            {
                this.enable7 = true;
                return;
            }
            else
            {
                this.enable7 = false;
                return;
            }
        }
    }
}
