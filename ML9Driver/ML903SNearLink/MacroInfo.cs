/*
 * Holds the macro data and a set of button-enable flags, all as Prism BindableBase objects whose
 * setters go through SetProperty, which raises PropertyChanged only when the value actually
 * changes. Macro describes one macro and MacroInfo one entry within it. MacroButtonStatus turns a
 * mode (recording, inserting, creating, no macro) plus the current entry list into enable flags.
 * Each *_style mode method sets its flags first and then, when not recording, calls check_selmacro
 * with init true. That call resets the flags through init_style and narrows them by list size,
 * selection and edit state.
 */
using System.Collections.ObjectModel;
using Prism.Mvvm;

namespace ML903SNearLink
{
    public class Macro : BindableBase
    {
        private string _id;
        private string _title;
        /// <summary>
        /// The entries are kept as plain strings here, unlike the MacroInfo objects that
        /// MacroButtonStatus inspects.
        /// </summary>
        private string[] _macroInfos;
        private string _status;

        public string id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public string title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        public string[] MacroInfos
        {
            get { return _macroInfos; }
            set { SetProperty(ref _macroInfos, value); }
        }
        public string status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

    }

    /// <summary>
    /// One macro entry; every field except id is stored as a string, and interval_orginal sits
    /// beside interval as a separate value.
    /// </summary>
    public class MacroInfo: BindableBase
    {
        private long _id;
        private string _interval_orginal;
        private string _interval;
        private string _device;
        private string _flag;
        private string _key;
        private string _key_message;

        public long id { get { return _id; } set { SetProperty(ref _id, value); } }
        public string interval_orginal { get { return _interval_orginal; } set { SetProperty(ref _interval_orginal, value); } }
        public string interval { get { return _interval; } set { SetProperty(ref _interval, value); } }
        public string device { get { return _device; } set { SetProperty(ref _device, value); } }
        public string flag { get { return _flag; } set { SetProperty(ref _flag, value); } }
        public string key { get { return _key; } set { SetProperty(ref _key, value); } }
        public string key_message { get { return _key_message; } set { SetProperty(ref _key_message, value); } }
    }


    /// <summary>
    /// Each enableN flag is independent; no setter here checks or updates the other flags.
    /// </summary>
    public class MacroButtonStatus : BindableBase
    {
        /// <summary>
        /// IsEdit and selInfo are auto-properties, so changing them raises no PropertyChanged; they
        /// only take effect on the next check_selmacro call.
        /// </summary>
        public bool IsEdit { get; set; }
        public MacroInfo selInfo { get; set; }
        private bool _enable1;
        public bool enable1 { get { return _enable1; } set { SetProperty(ref _enable1, value); } }
        private bool _enable3;
        public bool enable3 { get { return _enable3; } set { SetProperty(ref _enable3, value); } }
        private bool _enable4;
        public bool enable4 { get { return _enable4; } set { SetProperty(ref _enable4, value); } }
        private bool _enable5;
        public bool enable5 { get { return _enable5; } set { SetProperty(ref _enable5, value); } }
        private bool _enable6;
        public bool enable6 { get { return _enable6; } set { SetProperty(ref _enable6, value); } }
        private bool _enable7;
        public bool enable7 { get { return _enable7; } set { SetProperty(ref _enable7, value); } }
        private bool _enable10;
        public bool enable10 { get { return _enable10; } set { SetProperty(ref _enable10, value); } }
        private bool _enable11;
        public bool enable11 { get { return _enable11; } set { SetProperty(ref _enable11, value); } }
        private bool _enable12;
        public bool enable12 { get { return _enable12; } set { SetProperty(ref _enable12, value); } }
        private bool _enable13;
        public bool enable13 { get { return _enable13; } set { SetProperty(ref _enable13, value); } }
        private bool _enable14;
        public bool enable14 { get { return _enable14; } set { SetProperty(ref _enable14, value); } }
        private bool _enable21;
        public bool enable21 { get { return _enable21; } set { SetProperty(ref _enable21, value); } }
        private bool _enable22;
        public bool enable22 { get { return _enable22; } set { SetProperty(ref _enable22, value); } }
        private bool _enablelist;
        public bool enablelist { get { return _enablelist; } set { SetProperty(ref _enablelist, value); } }

        /// <summary>
        /// record_mode 1 means recording, which leaves only enable1 on; any other value turns every
        /// flag on and then refines them from the list.
        /// </summary>
        public void record_style(int record_mode, ObservableCollection<MacroInfo> macroInfos)
        {
            var recording = record_mode == 1;
            enable1 = true;
            enable3 = enable4 = enable5 = enable6 = enable7 = enable10 = enable11 = enable12 = enable13 = enable14 = enable21 = enable22 = enablelist = !recording;
            if (!recording)
            {
                // init_style leaves enable21 and enable22 alone, so they keep the true set just
                // above.
                check_selmacro(macroInfos, true);
            }
        }

        /// <summary>
        /// Same pattern as record_style, but record_mode 2 is the recording value and enable3 is
        /// the flag that stays on.
        /// </summary>
        public void insert_style(int record_mode, ObservableCollection<MacroInfo> macroInfos)
        {

            var recording = record_mode == 2;
            enable3 = true;
            enable1 = enable4 = enable5 = enable6 = enable7 = enable10 = enable11 = enable12 = enable13 = enable14 = enable21 = enable22 = enablelist = !recording;
            if (!recording)
            {
                check_selmacro(macroInfos, true);
            }
        }

        /// <summary>
        /// Unlike the other two modes this leaves enable21 and enable22 untouched, so they keep
        /// whatever value they had before.
        /// </summary>
        public void create_style(bool recording, ObservableCollection<MacroInfo> macroInfos)
        {
            enable10 = true;
            enable1 = enable3 = enable4 = enable5 = enable6 = enable11 = enable12 = enable13 = enable14 = enable7 = enablelist = !recording;
            if (!recording)
            {
                check_selmacro(macroInfos, true);
            }
        }

        /// <summary>
        /// Turns everything on except enable21 and enable22.
        /// </summary>
        public void init_style()
        {
            enable14 = enable10 = enable1 = enable3 = enable4 = enable5 = enable6 = enable7 = enable11 = enable12 = enable13 = enablelist = true;
        }

        /// <summary>
        /// Leaves enable21 and enable22 unchanged.
        /// </summary>
        public void nomacro_style()
        {
            enable13 = enable10 = enablelist = true;
            enable1 = enable3 = enable4 = enable5 = enable6 = enable7 = enable11 = enable12 = enable14 = false;
        }


        /// <summary>
        /// With init false, flags are only switched off from their current values, apart from
        /// enable6, enable7 and the three re-enabled in the null case.
        /// </summary>
        public void check_selmacro(ObservableCollection<MacroInfo> macroInfos, bool init = false)
        {
            if (init)
            {
                init_style();
            }
            if (macroInfos != null)
            {
                // The list is treated as full at 50 entries; with 50 entries enable1 and enable3
                // are both switched off.
                if (macroInfos.Count >= 50)
                {
                    enable3 = enable1 = false;
                }
                // An empty list switches off enable4, enable5 and enable3; enable3 may already be
                // off from the limit check.
                if (macroInfos.Count == 0)
                {
                    enable4 = enable5 = enable3 = false;
                }
            }
            else
            {
                // enable13 is cleared here and set again on the next line, so its net value is
                // true; together these two lines give the same result as nomacro_style for the
                // flags that method covers.
                enable13 = enable14 = enable12 = enable11 = enable5 = enable4 = enable3 = enable1 = false;
                enable13 = enable10 = enablelist = true;
            }
            // These two flags are always recomputed, whatever the list or init state, so they
            // override any value set above.
            enable7 = selInfo != null;
            enable6 = IsEdit;
        }
    }
}
