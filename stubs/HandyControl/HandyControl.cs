// Stand-in for the HandyControl WPF control library, which can't be had here. It holds only
// the types and members the driver's code and XAML use, each one its WPF namesake, so that
// the driver builds; it adds none of the library's styles or behaviour.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    public class Window : System.Windows.Window { }

    public class ComboBox : System.Windows.Controls.ComboBox { }

    public class TextBox : System.Windows.Controls.TextBox { }

    public class TransitioningContentControl : System.Windows.Controls.ContentControl { }

    public class SideMenuItem : System.Windows.Controls.HeaderedItemsControl { }

    public class MessageBox : System.Windows.Window { }
}

namespace HandyControl.Tools.Extension
{
    public static class UIElementExtension
    {
        /// <summary>Hides the element, leaving no room for it in the layout.</summary>
        public static void Hide(this UIElement element) => element.Visibility = Visibility.Collapsed;
    }
}
