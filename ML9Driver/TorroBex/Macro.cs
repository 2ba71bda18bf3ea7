/*
 * Holds one macro's id, title, status text and an array of detail strings as a bindable object.
 * Each setter goes through Prism's SetProperty, so bound views get PropertyChanged only when a
 * value actually changes.
 */
using Prism.Mvvm;

namespace TorroBex
{
    public class Macro : BindableBase
    {
        private string _id;
        private string _title;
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
        /// <summary>
        /// Assigning a new array raises a notification, but changing its elements in place does
        /// not, because the reference stays the same.
        /// </summary>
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
}
