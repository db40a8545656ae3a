// Stand-in of the DlaNexo_WPF library: the window of the nexo database connection parameters.
using Pomocne;

namespace DlaNexo_WPF.Views
{
    /// <summary>
    /// Window of the database connection settings and the operator's data. The result is read from
    /// the window's DialogResult and from Get_Connection and Get_User (encrypted).
    /// </summary>
    public class ParametryPolaczeniaNexo : OknoPolaczenia
    {
        public ParametryPolaczeniaNexo()
            : base("Parametry połączenia z bazą nexo")
        {
        }

        /// <summary>
        /// Opens the window filled from the ENCRYPTED connection and operator strings;
        /// empty or unreadable strings leave the fields empty.
        /// </summary>
        public ParametryPolaczeniaNexo(string conn, string user)
            : this()
        {
            WypelnijPolaczenie(Szyfrowanie.Deszyfrujv2(conn));
            WypelnijUzytkownika(Szyfrowanie.Deszyfrujv2(user));
        }

        /// <summary>
        /// The encrypted connection string built after OK; "" before.
        /// </summary>
        public string Get_Connection
        {
            get { return ZaszyfrowanePolaczenie; }
        }

        /// <summary>
        /// The operator's encrypted "id|nazwa|hasło" string built after OK; "" before.
        /// </summary>
        public string Get_User
        {
            get { return ZaszyfrowanyUzytkownik; }
        }
    }
}
