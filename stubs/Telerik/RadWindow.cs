// Stand-in of the Telerik UI for WPF library: RadWindow shown in a plain WPF window,
// DialogParameters, WindowPreviewClosedEventArgs and ParentOfType.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Content shown inside a real System.Windows.Window ("host") created by Show/ShowDialog.
    /// The RadWindow is the host's Content, so the host is its logical and visual parent.
    /// Width/Height mean the size of the host's client area: the host is first sized to them
    /// (SizeToContent), later every resize of the host is copied back into Width/Height.
    /// </summary>
    public class RadWindow : ContentControl
    {
        private Window okno;
        private object header;
        private double left = double.NaN, top = double.NaN;
        private WindowState stan = WindowState.Normal;
        private bool wPreviewClosed, zamkniecieZatwierdzone;

        public object Header
        {
            get { return header; }
            set { header = value; if (okno != null) okno.Title = Tekst(value); }
        }

        /// <summary>A System.Windows.Window or a RadWindow (then its host window is the owner).</summary>
        public object Owner { get; set; }

        public WindowStartupLocation WindowStartupLocation { get; set; }

        public double Left
        {
            get { return okno != null ? okno.Left : left; }
            set { left = value; if (okno != null) okno.Left = value; }
        }

        public double Top
        {
            get { return okno != null ? okno.Top : top; }
            set { top = value; if (okno != null) okno.Top = value; }
        }

        public WindowState WindowState
        {
            get { return okno != null ? okno.WindowState : stan; }
            set { stan = value; if (okno != null) okno.WindowState = value; }
        }

        /// <summary>
        /// Raised when the host window is about to close (after its Closing event, with that close
        /// cancelled first, so handlers may call Hide()/Close() on the host themselves). Unless a
        /// handler sets Cancel = true the host is then closed.
        /// </summary>
        public event EventHandler<WindowPreviewClosedEventArgs> PreviewClosed;

        public void Show()
        {
            UtworzOkno().Show();
        }

        public bool? ShowDialog()
        {
            return UtworzOkno().ShowDialog();
        }

        public void Close()
        {
            if (okno != null) okno.Close();
        }

        public static void Alert(DialogParameters p)
        {
            if (p == null) p = new DialogParameters();
            MessageBox.Show(Tekst(p.Content), Tekst(p.Header));
        }

        private static string Tekst(object o)
        {
            return o == null ? string.Empty : (o.ToString() ?? string.Empty);
        }

        private Window UtworzOkno()
        {
            if (okno != null) return okno;
            okno = new Window
            {
                Title = Tekst(header),
                WindowStartupLocation = WindowStartupLocation,
                WindowState = stan
            };
            if (!double.IsNaN(left)) okno.Left = left;
            if (!double.IsNaN(top)) okno.Top = top;

            bool w = !double.IsNaN(Width), h = !double.IsNaN(Height);
            okno.SizeToContent = w && h ? SizeToContent.WidthAndHeight
                : w ? SizeToContent.Width : h ? SizeToContent.Height : SizeToContent.Manual;

            Window wlasciciel = Owner as Window;
            RadWindow radWlasciciel = Owner as RadWindow;
            if (radWlasciciel != null) wlasciciel = radWlasciciel.okno;
            // WPF only accepts an owner that has already been shown.
            if (wlasciciel != null && wlasciciel != okno && new WindowInteropHelper(wlasciciel).Handle != IntPtr.Zero)
                okno.Owner = wlasciciel;

            okno.Content = this;
            okno.ContentRendered += Okno_ContentRendered;
            okno.SizeChanged += Okno_SizeChanged;
            okno.Closing += Okno_Closing;
            okno.Closed += Okno_Closed;
            return okno;
        }

        private void Okno_ContentRendered(object sender, EventArgs e)
        {
            // After the first sizing the host keeps its own size; the content follows it.
            Window host = (Window)sender;
            host.ContentRendered -= Okno_ContentRendered;
            host.SizeToContent = SizeToContent.Manual;
            Okno_SizeChanged(host, null);
        }

        private void Okno_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (okno == null || okno.SizeToContent != SizeToContent.Manual || VisualTreeHelper.GetChildrenCount(okno) == 0) return;
            // The root of the window's template spans exactly the client area.
            FrameworkElement klient = VisualTreeHelper.GetChild(okno, 0) as FrameworkElement;
            if (klient == null) return;
            if (Math.Abs(klient.ActualWidth - Width) > 0.5 || double.IsNaN(Width)) Width = klient.ActualWidth;
            if (Math.Abs(klient.ActualHeight - Height) > 0.5 || double.IsNaN(Height)) Height = klient.ActualHeight;
        }

        private void Okno_Closing(object sender, CancelEventArgs e)
        {
            if (zamkniecieZatwierdzone || wPreviewClosed || PreviewClosed == null) return;
            // WPF forbids Close() while a window is closing, so the question is asked right after.
            e.Cancel = true;
            Window ktore = okno;
            Dispatcher.BeginInvoke(new Action(() => ZapytajIZamknij(ktore)));
        }

        private void ZapytajIZamknij(Window ktore)
        {
            if (okno == null || okno != ktore) return;
            WindowPreviewClosedEventArgs args = new WindowPreviewClosedEventArgs();
            wPreviewClosed = true;
            try
            {
                EventHandler<WindowPreviewClosedEventArgs> h = PreviewClosed;
                if (h != null) h(this, args);
            }
            finally
            {
                wPreviewClosed = false;
            }
            if (args.Cancel == true || okno != ktore) return;
            zamkniecieZatwierdzone = true;
            ktore.Close();
        }

        private void Okno_Closed(object sender, EventArgs e)
        {
            Window zamkniete = (Window)sender;
            left = zamkniete.Left;
            top = zamkniete.Top;
            stan = zamkniete.WindowState;
            zamkniete.ContentRendered -= Okno_ContentRendered;
            zamkniete.SizeChanged -= Okno_SizeChanged;
            zamkniete.Closing -= Okno_Closing;
            zamkniete.Closed -= Okno_Closed;
            zamkniete.Content = null;
            if (okno == zamkniete) okno = null;
            zamkniecieZatwierdzone = false;
        }
    }

    public class WindowPreviewClosedEventArgs : EventArgs
    {
        public bool? Cancel { get; set; }
    }

    public class DialogParameters
    {
        public object Header { get; set; }
        public object Content { get; set; }
    }

    public static class ParentOfTypeExtensions
    {
        /// <summary>First ancestor of type T (visual parent, else logical parent), or null.</summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject biezacy = element == null ? null : Rodzic(element);
            while (biezacy != null)
            {
                T wynik = biezacy as T;
                if (wynik != null) return wynik;
                biezacy = Rodzic(biezacy);
            }
            return null;
        }

        private static DependencyObject Rodzic(DependencyObject d)
        {
            DependencyObject rodzic = null;
            if (d is Visual || d is System.Windows.Media.Media3D.Visual3D) rodzic = VisualTreeHelper.GetParent(d);
            return rodzic ?? LogicalTreeHelper.GetParent(d);
        }
    }
}
