// Stand-in of the Telerik UI for WPF library: a simple RadPropertyGrid built in code.
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Lists Item's public read/write properties (ordered by [Display(Order)], labelled by
    /// [Display(Name)]) with two-way bound editors; nested class values get their own group.
    /// </summary>
    public class RadPropertyGrid : ContentControl
    {
        private object item;

        public object Item
        {
            get { return item; }
            set
            {
                item = value;
                if (value == null) { Content = null; return; }
                StackPanel panel = ZbudujPanel(value);
                Grid.SetIsSharedSizeScope(panel, true);
                Content = new ScrollViewer
                {
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                    Content = panel
                };
            }
        }

        private static StackPanel ZbudujPanel(object obiekt)
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(4) };
            var wlasciwosci = obiekt.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null && p.GetSetMethod() != null)
                .Select(p => new { Wlasciwosc = p, Display = p.GetCustomAttribute<DisplayAttribute>(true) })
                .OrderBy(x => x.Display != null && x.Display.GetOrder().HasValue ? x.Display.GetOrder().Value : int.MaxValue);
            foreach (var w in wlasciwosci)
            {
                PropertyInfo p = w.Wlasciwosc;
                string nazwa = (w.Display != null ? w.Display.GetName() : null) ?? p.Name;
                Type typ = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                FrameworkElement edytor = null;

                if (typ == typeof(bool))
                    edytor = Powiaz(new CheckBox { VerticalAlignment = VerticalAlignment.Center }, CheckBox.IsCheckedProperty, obiekt, p);
                else if (typ.IsEnum)
                    edytor = Powiaz(new ComboBox { ItemsSource = Enum.GetValues(typ) }, ComboBox.SelectedItemProperty, obiekt, p);
                else if (typ == typeof(string) || typ.IsValueType)
                    edytor = Powiaz(new TextBox(), TextBox.TextProperty, obiekt, p);
                else
                {
                    object zagniezdzony = p.GetValue(obiekt);
                    // A nested class property that is null gets a new instance from its
                    // parameterless constructor, and that instance is written back into Item, so
                    // just showing an object changes it. Telerik's grid, unlike this stub, does
                    // not create values for null properties when it displays an item.
                    if (zagniezdzony == null && !typ.IsAbstract && typ.GetConstructor(Type.EmptyTypes) != null)
                    {
                        zagniezdzony = Activator.CreateInstance(typ);
                        p.SetValue(obiekt, zagniezdzony);
                    }
                    if (zagniezdzony != null)
                        panel.Children.Add(new GroupBox { Header = nazwa, Margin = new Thickness(0, 4, 0, 4), Content = ZbudujPanel(zagniezdzony) });
                    continue;
                }
                if (edytor == null) continue;

                Grid wiersz = new Grid { Margin = new Thickness(0, 2, 0, 2) };
                wiersz.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto, SharedSizeGroup = "Etykieta" });
                wiersz.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                TextBlock etykieta = new TextBlock { Text = nazwa, Margin = new Thickness(0, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
                Grid.SetColumn(edytor, 1);
                wiersz.Children.Add(etykieta);
                wiersz.Children.Add(edytor);
                panel.Children.Add(wiersz);
            }
            return panel;
        }

        private static FrameworkElement Powiaz(FrameworkElement edytor, DependencyProperty wlasciwoscEdytora, object zrodlo, PropertyInfo p)
        {
            edytor.SetBinding(wlasciwoscEdytora, new Binding
            {
                Source = zrodlo,
                Path = new PropertyPath(p.Name),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            return edytor;
        }
    }
}
