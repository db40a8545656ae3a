// Zastępnik (stand-in) biblioteki DlaNexo_WPF: okno pobierania licencji. Serwer licencji,
// który zastępuje, ZAWSZE odmawia, więc okno nigdy nie zwraca licencji.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DlaNexo_WPF.Views
{
    /// <summary>
    /// Okno, które pokazuje, o jaką licencję by prosiło (program, wersja, klient, NIP, numer),
    /// oraz odmowę serwera licencji. Licencja zawsze pozostaje null.
    /// </summary>
    public class LicencjaDla : Window
    {
        private readonly TextBlock txtZapytanie = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock txtOdpowiedz = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 10, 0, 0) };
        private string nrLicencji = "";
        private string program = "";
        private string wersja = "";
        private string klient = "";
        private string nip = "";

        public LicencjaDla()
        {
            Title = "Pobieranie licencji";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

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

            OdswiezOpis();
        }

        public string NrLicencji
        {
            get { return nrLicencji; }
            set { nrLicencji = value ?? ""; OdswiezOpis(); }
        }

        public string Program
        {
            get { return program; }
            set { program = value ?? ""; OdswiezOpis(); }
        }

        public string Wersja
        {
            get { return wersja; }
            set { wersja = value ?? ""; OdswiezOpis(); }
        }

        public string Klient
        {
            get { return klient; }
            set { klient = value ?? ""; OdswiezOpis(); }
        }

        public string NIP
        {
            get { return nip; }
            set { nip = value ?? ""; OdswiezOpis(); }
        }

        /// <summary>
        /// Pobrana licencja. Serwer zawsze odmawia, więc zawsze null.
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

        private void OdswiezOpis()
        {
            txtZapytanie.Text = "Zapytanie do serwera licencji:\n"
                + "Program: " + program + "\n"
                + "Wersja: " + wersja + "\n"
                + "Klient: " + klient + "\n"
                + "NIP: " + nip + "\n"
                + "Numer licencji: " + nrLicencji;
            txtOdpowiedz.Text = nip.Trim().Length == 0
                ? "Serwer licencji odmówił: nie podano NIP firmy."
                : "Serwer licencji odmówił: brak licencji dla tego NIP.";
        }
    }
}
