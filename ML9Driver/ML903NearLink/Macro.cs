/*
 * Bindable model of one macro: an id, a title, a status and the macro's entries as a string array;
 * each setter goes through Prism's SetProperty, which raises PropertyChanged only when the new
 * value differs.
 */
namespace ML903NearLink
{
    public class Macro:Prism.Mvvm.BindableBase
    {
        private string _id;
        public string id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        private string _title;
        public string title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// Only assigning a different array raises a notification; changing elements inside the
        /// current array raises none.
        /// </summary>
        private string[] _macroInfos;
        public string[] MacroInfos
        {
            get { return _macroInfos; }
            set { SetProperty(ref _macroInfos, value); }
        }

        private string _status;
        public string status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

    }
}
