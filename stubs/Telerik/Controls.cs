// Stand-in of the Telerik UI for WPF library: the XAML namespace and RadButton, RadListBox, Label.
using System.Windows.Controls;

[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class RadButton : Button
    {
    }

    public class RadListBox : ListBox
    {
    }

    public class Label : System.Windows.Controls.Label
    {
    }
}
