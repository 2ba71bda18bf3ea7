/*
 * Holds one preset text entry's id, title and content; each setter goes through Prism's
 * SetProperty, which stores the value and raises PropertyChanged only when it changes.
 */
using Prism.Mvvm;

namespace ML9MiniNearLink
{
    public class PresetText : BindableBase
    {
        private string _id;
        public string id
        {
            get { return this._id; }
            set { this.SetProperty(ref this._id, value); }
        }

        private string _title;
        public string title
        {
            get { return this._title; }
            set { this.SetProperty(ref this._title, value); }
        }

        private string _content;
        public string content
        {
            get { return this._content; }
            set { this.SetProperty(ref this._content, value); }
        }
    }
}
