/*
 * Keeps the enabled state of the recording screen's side buttons as bindable flags. record_style,
 * insert_style and create_style turn most flags off while their mode is on. When the mode ends,
 * they call check_selmacro with init set, which turns every flag on through init_style and then
 * clears the ones ruled out by the list size, IsEdit and selInfo. IsEdit and selInfo raise no
 * change notification, so set them before check_selmacro runs.
 */
using System.Collections.ObjectModel;
using Prism.Mvvm;

namespace IxmeNia
{
    //显示录制界面时候左侧按钮的状态
    public class MacroButtonStatus : BindableBase
    {
        private bool _enable1;

        public bool enable1
        {
            get => _enable1;
            // SetProperty takes the property name from the calling member, so each flag notifies
            // under its own name.
            set => SetProperty(ref _enable1, value);
        }

        private bool _enable3;

        public bool enable3
        {
            get => _enable3;
            set => SetProperty(ref _enable3, value);
        }

        public bool IsEdit { get; set; }

        public MacroInfo selInfo { get; set; }

        private bool _enable4;

        public bool enable4
        {
            get => _enable4;
            set => SetProperty(ref _enable4, value);
        }

        private bool _enable5;

        public bool enable5
        {
            get => _enable5;
            set => SetProperty(ref _enable5, value);
        }

        private bool _enable6;

        //修改按钮/确认按钮
        public bool enable6
        {
            get => _enable6;
            set => SetProperty(ref _enable6, value);
        }

        private bool _enable7;

        //修改按钮
        public bool enable7
        {
            get => _enable7;
            set => SetProperty(ref _enable7, value);
        }

        private bool _enable10;

        public bool enable10
        {
            get => _enable10;
            set => SetProperty(ref _enable10, value);
        }

        private bool _enable11;

        public bool enable11
        {
            get => _enable11;
            set => SetProperty(ref _enable11, value);
        }

        private bool _enable12;

        public bool enable12
        {
            get => _enable12;
            set => SetProperty(ref _enable12, value);
        }

        private bool _enable13;

        public bool enable13
        {
            get => _enable13;
            set => SetProperty(ref _enable13, value);
        }

        private bool _enable14;

        public bool enable14
        {
            get => _enable14;
            set => SetProperty(ref _enable14, value);
        }

        private bool _enable21;

        public bool enable21
        {
            get => _enable21;
            set => SetProperty(ref _enable21, value);
        }

        private bool _enable22;

        public bool enable22
        {
            get => _enable22;
            set => SetProperty(ref _enable22, value);
        }

        private bool _enablelist;

        public bool enablelist
        {
            get => _enablelist;
            set => SetProperty(ref _enablelist, value);
        }


        //录制中状态
        public void record_style(int record_mode, ObservableCollection<MacroInfo> macroInfos)
        {
            // Example: record_mode 1 leaves only enable1 on; any other value turns the listed
            // flags back on and then reapplies the list checks.
            var is_recording = record_mode == 1;
            enable1 = true; //确认123
            enable21 = enable22 = enablelist = !is_recording;
            enable14 = enable13 = enable12 = enable11 = enable10
                = enable7 = enable6 = enable5 = enable4 = enable3 = !is_recording;
            if (!is_recording)
            {
                check_selmacro(macroInfos, true);
            }
        }

        //插入录制中状态
        public void insert_style(int record_mode, ObservableCollection<MacroInfo> macroInfos)
        {
            // Only mode 2 counts as inserting; then every flag here except enable3 goes false, and
            // enable3 stays true in either mode.
            var is_inserting = record_mode == 2;
            enable3 = true; //插入录制
            enable1 = enable4 = enable5 = enable6 = enable10 = enable11 = enable12 = enable13
                = enable14 = enablelist = enable7 = enable22 = enable21 = !is_inserting;
            if (!is_inserting)
            {
                check_selmacro(macroInfos, true);
            }
        }

        //create界面状态 创建宏脚本
        public void create_style(bool b, ObservableCollection<MacroInfo> macroInfos)
        {
            // enable21 and enable22 are left as they were here, and also in init_style and
            // nomacro_style, unlike in record_style and insert_style.
            enable10 = true; //新建
            enable1 = enable3 = enable4 = enable5 = enable6 = enable7 = enable11 = enable12 = enable13 = enable14 = enablelist =
                !b;
            if (!b)
            {
                check_selmacro(macroInfos, true);
            }
        }

        //show界面状态
        public void init_style()
        {
            enable10 = enable13 = enable14 = enablelist = enable1 = enable3 = enable4 = enable5 = enable6 = enable7
                = enable11 = enable12 = true;
        }

        public void nomacro_style()
        {
            // Leaves only enable10, enable13 and the list enabled; enable6 and enable7 are forced
            // off here, unlike in check_selmacro's null branch.
            enable13 = enablelist = enable10 = true;
            enable11 = enable14 = enable12 = enable7 = enable6 = enable5 = enable4 = enable3 = enable1 = false;
        }

        //show界面处理按钮状态
        public void check_selmacro(ObservableCollection<MacroInfo> macroInfos, bool init = false)
        {
            // Without init nothing is reset, and the count checks below only clear flags, so a
            // flag cleared by an earlier call stays false even after the list shrinks.
            if (init)
            {
                init_style();
            }

            enable6 = IsEdit; //修改/确认按钮跟随编辑状态
            if (macroInfos != null)
            {
                // At 50 or more entries enable1 and enable3 go off: 50 entries blocks them, while
                // 49 leaves them as they were.
                if (macroInfos.Count >= 50)
                {
                    enable3 = enable1 = false;
                }

                // An empty list turns off enable3, enable4 and enable5 but leaves enable1 on.
                if (macroInfos.Count == 0)
                {
                    enable4 = enable3 = enable5 = false;
                }
            }
            else
            {
                // enable13 is cleared and then set again, so it ends true; the net result matches
                // nomacro_style except that enable6 and enable7 follow IsEdit and selInfo.
                enable13 = enable14 = enable12 = enable11 = enable5 = enable4 = enable3 = enable1 = false;
                enable13 = enablelist = enable10 = true;
            }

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
