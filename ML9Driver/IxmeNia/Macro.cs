/*
 * Holds one macro's id, title, step strings and status as bindable properties; each setter
 * notifies bound views only when the value changes.
 */
using Prism.Mvvm;

namespace IxmeNia
{
    public class Macro : BindableBase
    {
        private string _id;

        public string id
        {
            get => _id;
            // Property names are passed as strings, so renaming a property means updating its
            // string too.
            set => SetProperty(ref _id, value, "id");
        }

        private string _title;

        public string title
        {
            get => _title;
            set => SetProperty(ref _title, value, "title");
        }

        private string[] _macroInfos;

        public string[] MacroInfos
        {
            get => _macroInfos;
            set => SetProperty(ref _macroInfos, value, "MacroInfos");
        }

        private string _status;

        public string status
        {
            get => _status;
            set => SetProperty(ref _status, value, "status");
        }
    }
}
