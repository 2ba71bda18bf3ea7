/*
 * Holds one macro script as a bindable model made of an id, a title, an array of action strings
 * and a status text. Every setter goes through SetProperty, so bound views refresh when a value
 * actually changes.
 */
using Prism.Mvvm;

namespace ML9MiniNearLink
{
    /// <summary>
    /// 宏脚本
    /// </summary>
    public class Macro:BindableBase
    {
        //唯一码
        private string _id;
        public string id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        //脚本名（可重复）
        private string _title;
        public string title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        //动作列表
        private string[] _macroInfos;
        /// <summary>
        /// SetProperty compares arrays by reference, so editing elements inside the current array
        /// raises no notification; assign a new array to refresh bindings.
        /// </summary>
        public string[] MacroInfos
        { 
            get { return _macroInfos; }
            set { SetProperty(ref _macroInfos, value); }
        }

        //描述
        private string _status;
        public string status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }
    }
}
