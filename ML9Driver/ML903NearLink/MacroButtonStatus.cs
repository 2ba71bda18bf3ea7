/*
 * Holds the bindable enable flags for a macro editor's buttons and list. The *_style methods
 * switch them as a group for recording, insert-recording, creating, start-up and empty states.
 * When a mode is not active, they hand off to check_selmacro with init set. That call first resets
 * the flags through init_style and then applies the limits that come from the macro list and from
 * IsEdit and selInfo.
 */
using System.Collections.ObjectModel;

namespace ML903NearLink
{
    public class MacroButtonStatus: Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// IsEdit and selInfo raise no change notifications and are only read inside
        /// check_selmacro, so set them before any style method runs.
        /// </summary>
        public bool IsEdit { get; set; }
        public MacroInfo selInfo { get; set; }

        private bool _enable1;
        public bool enable1
        {
            get { return _enable1; }
            set { SetProperty(ref _enable1, value); }
        }

        private bool _enable3;
        public bool enable3
        {
            get { return _enable3; }
            set { SetProperty(ref _enable3, value); }
        }

        private bool _enable4;
        public bool enable4
        {
            get { return _enable4; }
            set { SetProperty(ref _enable4, value); }
        }

        private bool _enable5;
        public bool enable5
        {
            get { return _enable5; }
            set { SetProperty(ref _enable5, value); }
        }

        private bool _enable6;
        public bool enable6
        {
            get { return _enable6; }
            set { SetProperty(ref _enable6, value); }
        }

        private bool _enable7;
        public bool enable7
        {
            get { return _enable7; }
            set { SetProperty(ref _enable7, value); }
        }

        private bool _enable10;
        public bool enable10
        {
            get { return _enable10; }
            set { SetProperty(ref _enable10, value); }
        }

        private bool _enable11;
        public bool enable11
        {
            get { return _enable11; }
            set { SetProperty(ref _enable11, value); }
        }

        private bool _enable12;
        public bool enable12
        {
            get { return _enable12; }
            set { SetProperty(ref _enable12, value); }
        }

        private bool _enable13;
        public bool enable13
        {
            get { return _enable13; }
            set { SetProperty(ref _enable13, value); }
        }


        private bool _enable14;
        public bool enable14
        {
            get { return _enable14; }
            set { SetProperty(ref _enable14, value); }
        }

        private bool _enable21;
        public bool enable21
        {
            get { return _enable21; }
            set { SetProperty(ref _enable21, value); }
        }

        private bool _enable22;
        public bool enable22
        {
            get { return _enable22; }
            set { SetProperty(ref _enable22, value); }
        }

        private bool _enablelist;
        public bool enablelist
        {
            get { return _enablelist; }
            set { SetProperty(ref _enablelist, value); }
        }


        public void record_style(int record_mode, ObservableCollection<MacroInfo> macroInfos)
        {
            // For record_mode 1, enable1 stays true and every other listed flag becomes false, and
            // check_selmacro is skipped. Any other value turns them all on and then applies the
            // list checks.
            bool bre = (record_mode == 1); //鼠标录制状态能禁用的按钮
            enable1 = true; //记录宏按钮
            enable3 = enable4 = enable5 = enable6 = enable7 = enable10 = enable11 = enable12 = enable13 = enable14 = enable21 = enable22 = enablelist = !bre;
            if (!bre)
            {
                check_selmacro(macroInfos, true);
            }
        }

        public void insert_style(int record_mode, ObservableCollection<MacroInfo> macroInfos)
        {
            // Same pattern keyed on record_mode 2 with enable3 kept on, so passing 1 here counts
            // as not recording and triggers the full reset.
            bool bre = (record_mode == 2); //鼠标插入录制状态能禁用的按钮
            enable3 = true;       //插入宏按钮
            enable1 = enable4 = enable5 = enable6 = enable7 = enable10 = enable11 = enable12 = enable13 = enable14 = enable21 = enable22 = enablelist = !bre;
            if (!bre)
            {
                check_selmacro(macroInfos, true);
            }
        }

        public void create_style(bool b, ObservableCollection<MacroInfo> macroInfos)
        {
            enable10 = true; //新建，快捷录制按钮等
            // enable21 and enable22 are left as they were in this mode.
            enable1 = enable3 = enable4 = enable5 = enable6 = enable7 = enable11 = enable12 = enable13 = enable14 = enablelist = !b;
            if (!b)
            {
                check_selmacro(macroInfos, true);
            }
        }

        /// <summary>
        /// 初始化按钮样式
        /// </summary>
        public void init_style()
        {
            // enable21 and enable22 are not part of this reset and keep their current values.
            enablelist = enable10 = enable13 = enable14 = true;
            enable1 = enable3 = enable4 = enable5 = enable6 = enable7 = enable11 = enable12 = true;
        }

        /// <summary>
        /// 没有宏时的按钮样式
        /// </summary>
        public void nomacro_style()
        {
            enable13 = true; //新建快捷录制宏
            // enablelist and enable10 copy enable13 (true), and the later chain copies enable12
            // (false), so only the new and list controls stay usable.
            enablelist = enable10 = enable13;

            enable12 = enable14 = false;
            enable11 = enable7 = enable6 = enable5 = enable4 = enable3 = enable1 = enable12;
        }

        /// <summary>
        /// 有宏时的按钮状态
        /// </summary>
       public void check_selmacro(ObservableCollection<MacroInfo> macroInfos, bool init = false)
        {
            // With init, earlier disables are undone before the checks below run again.
            if (init)
            {
                init_style();
            }
            // enable6 follows IsEdit on every call, whatever init is.
            enable6 = IsEdit;

            if (macroInfos != null)
            {
                // At 50 or more entries enable1 and enable3 go false, while 49 leaves them as set.
                // An empty collection instead turns off enable3, enable4 and enable5 but keeps
                // enable1.
                if (macroInfos.Count >= 50)
                {
                    enable1 = enable3 = false;
                }
                if(macroInfos.Count == 0)
                {
                    enable5 = enable4 = enable3 = false;
                }
            }
            else
            {
                //如果没有宏的话
                enable1 = enable3 = enable4 = enable5 = enable11 = enable12 = enable13 = enable14 = false;

                // This sets enable13 back to true right after clearing it, giving the same result
                // as nomacro_style apart from enable6 and enable7.
                enable13 = enablelist = enable10 = true;
            }

            // enable7 is true only while an entry is selected.
            if (selInfo != null)
            {
                enable7 = true;
            }
            else
            {
                enable7 = false;
            }
        }
    }
}
