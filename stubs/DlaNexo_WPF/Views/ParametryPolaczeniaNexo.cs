// Zastępnik (stand-in) biblioteki DlaNexo_WPF: okno parametrów połączenia z bazą nexo.
using Pomocne;

namespace DlaNexo_WPF.Views
{
    /// <summary>
    /// Okno ustawień połączenia z bazą i danych operatora. Wynik czyta się z DialogResult
    /// okna oraz z Get_Connection i Get_User (zaszyfrowanych).
    /// </summary>
    public class ParametryPolaczeniaNexo : OknoPolaczenia
    {
        public ParametryPolaczeniaNexo()
            : base("Parametry połączenia z bazą nexo")
        {
        }

        /// <summary>
        /// Otwiera okno wypełnione z ZASZYFROWANYCH łańcuchów połączenia i operatora;
        /// puste lub nieczytelne łańcuchy zostawiają pola puste.
        /// </summary>
        public ParametryPolaczeniaNexo(string conn, string user)
            : this()
        {
            WypelnijPolaczenie(Szyfrowanie.Deszyfrujv2(conn));
            WypelnijUzytkownika(Szyfrowanie.Deszyfrujv2(user));
        }

        /// <summary>
        /// Zaszyfrowany łańcuch połączenia zbudowany po OK; "" wcześniej.
        /// </summary>
        public string Get_Connection
        {
            get { return ZaszyfrowanePolaczenie; }
        }

        /// <summary>
        /// Zaszyfrowany łańcuch "id|nazwa|hasło" operatora zbudowany po OK; "" wcześniej.
        /// </summary>
        public string Get_User
        {
            get { return ZaszyfrowanyUzytkownik; }
        }
    }
}
