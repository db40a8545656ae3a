// Stand-in of the DlaNexo_WPF library: the "O programie" (about) window with the licence data.
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace DlaNexo_WPF.Views
{
    /// <summary>
    /// A window (RadWindow) with the company name, the program, the licence data and an OK button.
    /// </summary>
    public class About : RadWindow
    {
        public About(string nazwa, string programIWersja, string dystrybutor, string nrLicencji, string stanowiska, string data, string typLicencji)
        {
            Header = "O programie";
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Width = 420;
            Height = 280;

            Grid siatka = new Grid { Margin = new Thickness(12) };
            siatka.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            siatka.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            DodajWiersz(siatka, "Firma:", nazwa);
            DodajWiersz(siatka, "Program:", programIWersja);
            DodajWiersz(siatka, "Dystrybutor:", dystrybutor);
            DodajWiersz(siatka, "Numer licencji:", nrLicencji);
            DodajWiersz(siatka, "Liczba stanowisk:", stanowiska);
            DodajWiersz(siatka, "Ważna do:", data);
            DodajWiersz(siatka, "Typ licencji:", typLicencji);

            Button btnOk = new Button
            {
                Content = "OK",
                Width = 80,
                IsDefault = true,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 12, 0, 0)
            };
            btnOk.Click += (s, e) => Close();
            siatka.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(btnOk, siatka.RowDefinitions.Count - 1);
            Grid.SetColumnSpan(btnOk, 2);
            siatka.Children.Add(btnOk);

            Content = siatka;
        }

        private static void DodajWiersz(Grid siatka, string etykieta, string wartosc)
        {
            int wiersz = siatka.RowDefinitions.Count;
            siatka.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            TextBlock opis = new TextBlock { Text = etykieta, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 2, 10, 2) };
            TextBlock tresc = new TextBlock { Text = wartosc ?? "", TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 2, 0, 2) };
            Grid.SetRow(opis, wiersz);
            Grid.SetRow(tresc, wiersz);
            Grid.SetColumn(tresc, 1);
            siatka.Children.Add(opis);
            siatka.Children.Add(tresc);
        }
    }
}
