// Stand-in, compile-only: Xceed's WPF MaskedTextBox (Extended.Wpf.Toolkit is not served here),
// so that the plug-in's XAML compiles. It keeps the mask but does not apply it.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class MaskedTextBox : TextBox
    {
        public string Mask { get; set; }
    }
}
