// Test helper: WPF does not run here, so under .NET 10 the tests load this in place of WPF's
// PresentationFramework. It holds only the application resources that the driver's code
// below its windows reads (Universal.LanguageString), filled from the program's own
// Languages/en-us.xaml.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; } = new Application();

        public ResourceDictionary Resources { get; } = new ResourceDictionary();
    }

    public class ResourceDictionary
    {
        private readonly Dictionary<object, object> values;

        public ResourceDictionary()
        {
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            values = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Languages", "en-us.xaml")).Root.Elements()
                .ToDictionary(e => (object)e.Attribute(x + "Key").Value, e => (object)e.Value);
        }

        public object this[object key]
        {
            get { return values.TryGetValue(key, out var value) ? value : null; }
            set { values[key] = value; }
        }
    }
}
