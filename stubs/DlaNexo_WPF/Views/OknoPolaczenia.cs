// Stand-in of the DlaNexo_WPF library: the common base of the windows with the database
// connection parameters and the operator's data (fields, checks and building the encrypted strings).
using System.Data.SqlClient;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Pomocne;

namespace DlaNexo_WPF.Views
{
    /// <summary>
    /// A window with the fields: server, database, Windows login, SQL user and password, the operator's
    /// id, name and password. After OK it builds and encrypts (Szyfrujv2) two strings:
    /// the connection in one of two fixed layouts and the operator's "id|nazwa|hasło".
    /// </summary>
    public abstract class OknoPolaczenia : Window
    {
        private readonly TextBox txtSerwer = new TextBox();
        private readonly TextBox txtBaza = new TextBox();
        private readonly CheckBox chkLogowanieWindows = new CheckBox { Content = "Logowanie Windows" };
        private readonly TextBox txtUzytkownikSql = new TextBox();
        private readonly PasswordBox pwdHasloSql = new PasswordBox();
        private readonly TextBox txtIdOperatora = new TextBox();
        private readonly TextBox txtNazwaOperatora = new TextBox();
        private readonly PasswordBox pwdHasloOperatora = new PasswordBox();
        private readonly Grid siatka = new Grid { Margin = new Thickness(10) };

        protected OknoPolaczenia(string tytul)
        {
            Title = tytul;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            siatka.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            siatka.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(220) });

            DodajNaglowek("Serwer SQL");
            DodajWiersz("Serwer:", txtSerwer);
            DodajWiersz("Baza danych:", txtBaza);
            DodajWiersz("", chkLogowanieWindows);
            DodajWiersz("Użytkownik SQL:", txtUzytkownikSql);
            DodajWiersz("Hasło SQL:", pwdHasloSql);
            DodajNaglowek("Operator");
            DodajWiersz("Id operatora:", txtIdOperatora);
            DodajWiersz("Nazwa operatora:", txtNazwaOperatora);
            DodajWiersz("Hasło operatora:", pwdHasloOperatora);

            Button btnOk = new Button { Content = "OK", Width = 80, Margin = new Thickness(0, 0, 8, 0), IsDefault = true };
            Button btnAnuluj = new Button { Content = "Anuluj", Width = 80 };
            btnOk.Click += Ok_Click;
            btnAnuluj.Click += Anuluj_Click;
            StackPanel przyciski = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 10, 0, 0)
            };
            przyciski.Children.Add(btnOk);
            przyciski.Children.Add(btnAnuluj);
            DodajNaRzedzie(przyciski);
            Grid.SetColumnSpan(przyciski, 2);

            chkLogowanieWindows.Checked += (s, e) => UstawPolaSql();
            chkLogowanieWindows.Unchecked += (s, e) => UstawPolaSql();
            UstawPolaSql();

            Content = siatka;
            Loaded += (s, e) => txtSerwer.Focus();
        }

        /// <summary>
        /// The encrypted connection string built after OK; "" before.
        /// </summary>
        protected string ZaszyfrowanePolaczenie { get; private set; } = "";

        /// <summary>
        /// The operator's encrypted "id|nazwa|hasło" string built after OK; "" before.
        /// </summary>
        protected string ZaszyfrowanyUzytkownik { get; private set; } = "";

        /// <summary>
        /// True when the window was closed with the OK button and valid data.
        /// </summary>
        protected bool Zatwierdzono { get; private set; }

        /// <summary>
        /// Fills the server fields from the DECRYPTED connection string; an empty or invalid
        /// string leaves the fields unchanged.
        /// </summary>
        protected void WypelnijPolaczenie(string polaczenie)
        {
            SqlConnectionStringBuilder budowniczy = Nexo.CzytajPolaczenie(polaczenie);
            if (budowniczy == null)
            {
                return;
            }
            txtSerwer.Text = budowniczy.DataSource;
            txtBaza.Text = budowniczy.InitialCatalog;
            chkLogowanieWindows.IsChecked = budowniczy.IntegratedSecurity;
            if (!budowniczy.IntegratedSecurity)
            {
                txtUzytkownikSql.Text = budowniczy.UserID;
                pwdHasloSql.Password = budowniczy.Password;
            }
        }

        /// <summary>
        /// Fills the operator fields from the DECRYPTED string "id|nazwa|hasło"; missing
        /// parts stay empty.
        /// </summary>
        protected void WypelnijUzytkownika(string uzytkownik)
        {
            if (string.IsNullOrEmpty(uzytkownik))
            {
                return;
            }
            string[] czesci = uzytkownik.Split(new[] { '|' }, 3);
            txtIdOperatora.Text = czesci[0].Trim();
            txtNazwaOperatora.Text = czesci.Length > 1 ? czesci[1] : "";
            pwdHasloOperatora.Password = czesci.Length > 2 ? czesci[2] : "";
        }

        /// <summary>
        /// The connection string in one of the two layouts that the program splits on ';' and '='
        /// by position.
        /// </summary>
        internal static string ZbudujPolaczenie(bool logowanieWindows, string serwer, string baza, string uzytkownikSql, string hasloSql)
        {
            if (logowanieWindows)
            {
                return "Integrated Security=SSPI;Persist Security Info=False;Data Source=" + serwer + ";Initial Catalog=" + baza;
            }
            return "Persist Security Info=True;User ID=" + uzytkownikSql + ";Password=" + hasloSql + ";Data Source=" + serwer + ";Initial Catalog=" + baza;
        }

        /// <summary>
        /// The operator string "id|nazwa|hasło".
        /// </summary>
        internal static string ZbudujUzytkownika(int idOperatora, string nazwa, string haslo)
        {
            return idOperatora.ToString(CultureInfo.InvariantCulture) + "|" + nazwa + "|" + haslo;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            bool logowanieWindows = chkLogowanieWindows.IsChecked == true;
            string serwer = txtSerwer.Text.Trim();
            string baza = txtBaza.Text.Trim();
            string uzytkownikSql = txtUzytkownikSql.Text.Trim();
            string hasloSql = pwdHasloSql.Password;
            string nazwaOperatora = txtNazwaOperatora.Text.Trim();
            string hasloOperatora = pwdHasloOperatora.Password;
            int idOperatora;
            bool idPoprawne = int.TryParse(txtIdOperatora.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out idOperatora);

            string blad = null;
            if (serwer.Length == 0)
            {
                blad = "Podaj nazwę serwera.";
            }
            else if (baza.Length == 0)
            {
                blad = "Podaj nazwę bazy danych.";
            }
            else if (!idPoprawne)
            {
                blad = "Id operatora musi być liczbą całkowitą.";
            }

            if (blad != null)
            {
                MessageBox.Show(this, blad, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ZaszyfrowanePolaczenie = Szyfrowanie.Szyfrujv2(ZbudujPolaczenie(logowanieWindows, serwer, baza, uzytkownikSql, hasloSql));
            ZaszyfrowanyUzytkownik = Szyfrowanie.Szyfrujv2(ZbudujUzytkownika(idOperatora, nazwaOperatora, hasloOperatora));
            Zatwierdzono = true;
            DialogResult = true;
        }

        private void Anuluj_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void UstawPolaSql()
        {
            bool sql = chkLogowanieWindows.IsChecked != true;
            txtUzytkownikSql.IsEnabled = sql;
            pwdHasloSql.IsEnabled = sql;
        }

        private void DodajNaglowek(string tekst)
        {
            TextBlock naglowek = new TextBlock
            {
                Text = tekst,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, siatka.RowDefinitions.Count == 0 ? 0 : 10, 0, 4)
            };
            DodajNaRzedzie(naglowek);
            Grid.SetColumnSpan(naglowek, 2);
        }

        private void DodajWiersz(string etykieta, FrameworkElement kontrolka)
        {
            int wiersz = siatka.RowDefinitions.Count;
            siatka.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            TextBlock opis = new TextBlock { Text = etykieta, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 3, 10, 3) };
            Grid.SetRow(opis, wiersz);
            siatka.Children.Add(opis);
            kontrolka.Margin = new Thickness(0, 3, 0, 3);
            Grid.SetRow(kontrolka, wiersz);
            Grid.SetColumn(kontrolka, 1);
            siatka.Children.Add(kontrolka);
        }

        private void DodajNaRzedzie(UIElement element)
        {
            int wiersz = siatka.RowDefinitions.Count;
            siatka.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(element, wiersz);
            siatka.Children.Add(element);
        }
    }
}
