// Zastępnik (stand-in) biblioteki DlaNexo_WPF: okno logowania przy uruchomieniu z launchera nexo.
namespace DlaNexo_WPF.Views
{
    /// <summary>
    /// Okno logowania do bazy i operatora przy starcie z launchera. Wynik: DialogRes,
    /// Get_Conn i Get_User (zaszyfrowane).
    /// </summary>
    public class LogowanieNexoLauncher : OknoPolaczenia
    {
        public LogowanieNexoLauncher()
            : base("Logowanie do nexo")
        {
        }

        /// <summary>
        /// Otwiera okno z polami operatora wypełnionymi z ODSZYFROWANEGO łańcucha "id|nazwa|hasło".
        /// </summary>
        public LogowanieNexoLauncher(string user)
            : this()
        {
            WypelnijUzytkownika(user);
        }

        /// <summary>
        /// Ustawia tytuł okna.
        /// </summary>
        public string Set_Header
        {
            set { Title = value ?? ""; }
        }

        /// <summary>
        /// True po zatwierdzeniu poprawnych danych przyciskiem OK.
        /// </summary>
        public bool DialogRes
        {
            get { return Zatwierdzono; }
        }

        /// <summary>
        /// Zaszyfrowany łańcuch "id|nazwa|hasło" operatora zbudowany po OK; "" wcześniej.
        /// </summary>
        public string Get_User
        {
            get { return ZaszyfrowanyUzytkownik; }
        }

        /// <summary>
        /// Zaszyfrowany łańcuch połączenia zbudowany po OK; "" wcześniej.
        /// </summary>
        public string Get_Conn
        {
            get { return ZaszyfrowanePolaczenie; }
        }
    }
}
