// Stand-in of the Telerik UI for WPF library: RadMenu, RadMenuItem, RadRoutedEventArgs.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs()
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            Telerik.Windows.Controls.RadRoutedEventHandler h = genericHandler as Telerik.Windows.Controls.RadRoutedEventHandler;
            if (h != null) h(genericTarget, this);
            else base.InvokeEventHandler(genericHandler, genericTarget);
        }
    }
}

namespace Telerik.Windows.Controls
{
    public delegate void RadRoutedEventHandler(object sender, Telerik.Windows.RadRoutedEventArgs e);

    public class RadMenu : Menu
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadMenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadMenuItem || base.IsItemItsOwnContainerOverride(item);
        }
    }

    public class RadMenuItem : MenuItem
    {
        /// <summary>Bubbling: a parent item's handler also gets its sub-items' clicks (OriginalSource = clicked item).</summary>
        public static new readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            "Click", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public new event RadRoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new Telerik.Windows.RadRoutedEventArgs(ClickEvent, this));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadMenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadMenuItem || base.IsItemItsOwnContainerOverride(item);
        }
    }
}
