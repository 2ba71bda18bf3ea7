using System.Windows.Media;

namespace ML9Driver
{
    /// <summary>
    /// An entry of a model's main menu; icon2 is the picture of the selected entry.
    /// </summary>
    public class MenuInfo
    {
        public string id { get; set; }
        public string title { get; set; }
        public ImageSource icon { get; set; }
        public ImageSource icon2 { get; set; }
    }
}
