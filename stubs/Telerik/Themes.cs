// Stand-in of the Telerik UI for WPF library: StyleManager and the theme classes (no styling).
using System.Xml.Serialization;

namespace Telerik.Windows.Controls
{
    public static class StyleManager
    {
        /// <summary>Only stored; no styling is applied.</summary>
        public static Theme ApplicationTheme { get; set; }
    }

    /// <summary>XmlInclude lets a Theme-typed user setting (XmlSerializer) hold any of the themes below.</summary>
    [XmlInclude(typeof(Windows8Theme))]
    [XmlInclude(typeof(Windows7Theme))]
    [XmlInclude(typeof(VistaTheme))]
    [XmlInclude(typeof(Office2019Theme))]
    [XmlInclude(typeof(Office2016Theme))]
    [XmlInclude(typeof(Office2013Theme))]
    [XmlInclude(typeof(Office_SilverTheme))]
    [XmlInclude(typeof(Office_BlueTheme))]
    [XmlInclude(typeof(Office_BlackTheme))]
    [XmlInclude(typeof(CrystalTheme))]
    [XmlInclude(typeof(FluentTheme))]
    [XmlInclude(typeof(GreenTheme))]
    [XmlInclude(typeof(Expression_DarkTheme))]
    [XmlInclude(typeof(TransparentTheme))]
    [XmlInclude(typeof(SummerTheme))]
    public class Theme
    {
    }

    public class Windows8Theme : Theme { }
    public class Windows7Theme : Theme { }
    public class VistaTheme : Theme { }
    public class Office2019Theme : Theme { }
    public class Office2016Theme : Theme { }
    public class Office2013Theme : Theme { }
    public class Office_SilverTheme : Theme { }
    public class Office_BlueTheme : Theme { }
    public class Office_BlackTheme : Theme { }
    public class CrystalTheme : Theme { }
    public class FluentTheme : Theme { }
    public class GreenTheme : Theme { }
    public class Expression_DarkTheme : Theme { }
    public class TransparentTheme : Theme { }
    public class SummerTheme : Theme { }
}
