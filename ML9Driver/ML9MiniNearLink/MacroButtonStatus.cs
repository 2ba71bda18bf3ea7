/*
 * Holds the enabled state of each control on the macro recording screen as bindable flags.
 * record_style, insert_style and create_style each lock a mode by turning off all flags but one.
 * When the mode is left, they call check_selmacro with init true, which resets through init_style
 * and then narrows the flags by list size, whether a list exists, IsEdit and selInfo.
 * nomacro_style sets a fixed pattern instead. IsEdit and selInfo must be set before check_selmacro
 * runs, because it reads them.
 */
using System;
using System.Collections.ObjectModel;
using Prism.Mvvm;

namespace ML9MiniNearLink
{
    /// <summary>
    /// 宏录制界面的UI状态类
    /// </summary>
    public class MacroButtonStatus:BindableBase
    {
        //是否为编辑新动作的状态
        public bool IsEdit
        {
            // Plain auto-property with no change notification: a new IsEdit value only reaches the
            // UI when check_selmacro copies it into enable6.
            get;
            set;
        }
        //在宏列表中选中的动作
        public MacroInfo selInfo
        {
            // Also raises no notification; check_selmacro reads it to decide enable7.
            get;
            set;
        }

        //按键1 COM设置控件 第一排不带连发设置(起始 暂停录制)：有鼠标动作和键盘动作均可用
        public bool enable1
        {
            //起始 暂停录制
            get { return _enable1; }
            set { SetProperty(ref _enable1, value); }
        }
        bool _enable1;

        /// <summary>
        /// 按键3 COM设置控件 第一排带连发设置(暂停录制)：键盘动作可用
        /// </summary>
        public bool enable3
        {
            //暂停录制
            get { return _enable3;}
            set { SetProperty(ref _enable3, value); }
        }
        bool _enable3;
        /// <summary>
        /// 按键4 连发设置中：连发延迟........秒钟
        /// </summary>
        public bool enable4
        {
            get { return _enable4; }
            set { SetProperty(ref _enable4, value); }
        }
        bool _enable4;
        /// <summary>
        /// 按键5 连发设置中：连发次数
        /// </summary>
        public bool enable5
        {
            get { return _enable5; }
            set { SetProperty(ref _enable5, value); }
        }

        bool _enable5;
        /// <summary>
        /// 按键6 下方的3个按键之前的第一个按键(编辑键盘动作按钮)：
        /// 如果鼠标动作均不可用，则如果有新动作处于编辑状态图标可点，否则不可点
        /// 如果鼠标动作不可用，则图标可点
        /// 就是idle状态能点，其他都不能点
        /// </summary>
        public bool enable6
        {
            get { return _enable6; }
            set { SetProperty(ref _enable6, value); }
        }
        bool _enable6;
        /// <summary>
        /// 按键7 下方的3个按键之前的第二个按键(删除动作按钮)：未选中任何动作时，不可用；idle状态下可用；
        /// </summary>
        public bool enable7
        {
            get { return _enable7; }
            set { SetProperty(ref _enable7, value); }
        }
        bool _enable7;
        /// <summary>
        /// 按键10 COM口连接状态：有录制状态时隐藏
        /// </summary>
        public bool enable10
        {
            get { return _enable10; }
            set { SetProperty(ref _enable10, value); }
        }
        bool _enable10;
        /// <summary>
        /// 按键11 COM设置控件 第一排不带连发设置
        /// 就是第二排不带连发设置：鼠标动作可用
        /// </summary>
        public bool enable11
        {
            get { return _enable11; }
            set { SetProperty(ref _enable11, value); }
        }
        bool _enable11;
        /// <summary>
        /// 按键12 连发次数1
        /// 就是第二排带连发设置
        /// </summary>
        public bool enable12
        {
            get { return _enable12; }
            set { SetProperty(ref _enable12, value); }
        }
        bool _enable12;
        /// <summary>
        /// 按键13 连发设置中：单次时间...........毫秒
        /// </summary>
        public bool enable13
        {
            get { return _enable13; }
            set { SetProperty(ref _enable13, value); }
        }
        bool _enable13;
        /// <summary>
        /// 按键14  连发设置中：连发延迟........秒
        /// 就是第三排带连发设置
        /// </summary>
        public bool enable14
        {
            get { return _enable14; }
            set { SetProperty(ref _enable14, value); }
        }
        bool _enable14;
        /// <summary>
        /// 按键21 COM设置控件 第二排带连发设置
        /// </summary>
        public bool enable21
        {
            get { return _enable21; }
            set { SetProperty(ref _enable21, value); }
        }
        bool _enable21;
        /// <summary>
        /// 按键22 连发设置中：连发次数
        /// </summary>
        public bool enable22
        {
            get { return _enable22; }
            set { SetProperty(ref _enable22, value); }
        }
        bool _enable22;
        /// <summary>
        /// 按键动作列表：有录制状态时不可用，没有选中的宏脚本时不可用
        /// </summary>
        public bool enablelist
        {
            get { return _enablelist; }
            set { SetProperty(ref _enablelist, value); }
        }
        bool _enablelist;
        /// <summary>
        /// 进入键盘动作录制状态
        /// </summary>
        public void record_style(int record_mode,ObservableCollection<MacroInfo> macroInfos)
        {
            // Only record_mode 1 counts as recording; any other value is treated as leaving the
            // mode. For example, 1 leaves enable1 as the only true flag, while 0 turns every flag
            // on and then runs check_selmacro.
            bool recording = record_mode == 1;
            enable1 = true;

            // enable1 is true in both branches. enable21 and enable22 are set here, and init_style
            // never touches them, so after leaving the mode they stay true from this line.
            enable3 = enable4 = enable5 = enable6 = enable7 = enable10 = enable11 = enable12 = enable13 = enable14 = enable21 = enable22 = enablelist = !recording;

            if (!recording)
            {
                // init true makes check_selmacro start from init_style, so the list rules are
                // applied to a fully enabled screen.
                check_selmacro(macroInfos, true);
            }
        }
        /// <summary>
        /// 进入鼠标动作录制状态
        /// </summary>
        public void insert_style(int record_mode, ObservableCollection<MacroInfo> macroInfos)
        {
            // Only record_mode 2 counts here; with 2, enable3 is the single flag left true, and
            // any other value restores the screen through check_selmacro.
            bool recording = record_mode == 2;
            enable3 = true;

            enable1 = enable4 = enable5 = enable6 = enable7 = enable10 = enable11 = enable12 = enable13 = enable14 = enablelist = enable21 = enable22 = !recording;

            if (!recording)
            {
                check_selmacro(macroInfos, true);
            }
        }

        /// <summary>
        /// 进入新动作创建状态
        /// </summary>
        public void create_style(Boolean b, ObservableCollection<MacroInfo> macroInfos)
        {
            // enable10 stays true in both branches. enable21 and enable22 are not assigned by
            // create_style, so they keep whatever value they had before.
            enable10 = true;

            enable1 = enable3 = enable4 = enable5 = enable6 = enable7 = enable11 = enable12 = enable13 = enable14 = enablelist = !b;


            if (!b)
            {
                check_selmacro(macroInfos, true);
            }
        }


        /// <summary>
        /// 进入idle状态
        /// </summary>
        public void init_style()
        {
            // Sets twelve flags true but leaves enable21 and enable22 unchanged.
            enable1 = enable3 = enable4 = enable5 = enable6 = enable7 = enable10 = enable11 = enable12 = enable13 = enable14 = enablelist = true;
        }

        /// <summary>
        /// 表示当前连接串口或蓝牙成功，但设备不支持录制脚本
        /// </summary>
        public void nomacro_style()
        {
            // enable21 and enable22 are left as they were; every other flag is set explicitly.
            enable13 =  enable10 = enablelist = true;

            enable1 = enable3 = enable4 = enable5 = enable6 = enable7 = enable11 = enable12 = enable14 = false;
        }

        /// <summary>
        /// 根据选中的宏是否为空对界面进行调整
        /// </summary>
        public void check_selmacro(ObservableCollection<MacroInfo> macroInfos,bool init = false)
        {
            // init defaults to false, so a plain call only adjusts the flags on top of their
            // current values.
            if (init == true)
            {
                init_style();
            }

            // Runs on every call and overrides the true that init_style just set.
            enable6 = IsEdit;

            if (macroInfos != null)
            {
                // A list holding 50 or more actions disables enable1 and enable3. For example,
                // Count 50 turns both off, while Count 49 leaves them as they were.
                if (macroInfos.Count >= 50)
                {
                    enable1 = enable3 = false;
                }

                // An empty list turns off enable3, enable4 and enable5 but leaves enable1
                // untouched. Only one of this check and the one above can apply for a given Count.
                if (macroInfos.Count == 0)
                {
                    enable3 = enable4 = enable5 = false;
                }
            }
            else
            {
                //未选择宏
                enablelist = enable10 = enable13 = true;
                // With no list, enable6 and enable7 are still decided by IsEdit and selInfo, and
                // enable21 and enable22 are not changed.
                enable1 = enable3 = enable4 = enable5 = enable11 = enable12 = enable14 = false;

            }

            // enable7 is true only when an action is selected, regardless of mode or list size.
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
