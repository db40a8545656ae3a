// Stand-in of the DlaNexo_WPF library: the licence download window. The licence server
// it stands in for ALWAYS refuses, so the window never returns a licence.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DlaNexo_WPF.Views
{
    /// <summary>
    /// A window that shows which licence it would ask for (program, version, client, NIP, number)
    /// and the licence server's refusal. Licencja always stays null.
    /// </summary>
    public class LicencjaDla : Window
    {
        public LicencjaDla()
        {
            Title = "Pobieranie licencji";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            TextBlock txtZapytanie = new TextBlock { TextWrapping = TextWrapping.Wrap };
            TextBlock txtOdpowiedz = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 10, 0, 0) };
            Button btnZamknij = new Button
            {
                Content = "Zamknij",
                Width = 80,
                IsDefault = true,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 12, 0, 0)
            };
            btnZamknij.Click += (s, e) => Close();

            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(txtZapytanie);
            panel.Children.Add(txtOdpowiedz);
            panel.Children.Add(btnZamknij);
            Content = panel;

            // The request's description is built when the window is shown, once the properties are set.
            Loaded += (s, e) =>
            {
                txtZapytanie.Text = "Zapytanie do serwera licencji:\n"
                    + "Program: " + Program + "\n"
                    + "Wersja: " + Wersja + "\n"
                    + "Klient: " + Klient + "\n"
                    + "NIP: " + NIP + "\n"
                    + "Numer licencji: " + NrLicencji;
                txtOdpowiedz.Text = string.IsNullOrWhiteSpace(NIP)
                    ? "Serwer licencji odmówił: nie podano NIP firmy."
                    : "Serwer licencji odmówił: brak licencji dla tego NIP.";
            };
        }

        public string NrLicencji { get; set; }
        public string Program { get; set; }
        public string Wersja { get; set; }
        public string Klient { get; set; }
        public string NIP { get; set; }

        /// <summary>
        /// The downloaded licence. The server always refuses, so always null.
        /// </summary>
        public string Licencja
        {
            get { return null; }
        }

        public bool CzyDemo
        {
            get { return true; }
        }

        public DateTime DataWaznosci
        {
            get { return DateTime.MinValue; }
        }

        public int IleStanowisk
        {
            get { return 0; }
        }

        public string DaneDystrybutora
        {
            get { return ""; }
        }
    }
}
