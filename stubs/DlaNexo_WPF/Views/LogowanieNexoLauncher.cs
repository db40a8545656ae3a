// Stand-in of the DlaNexo_WPF library: the login window used when started by the nexo launcher.
namespace DlaNexo_WPF.Views
{
    /// <summary>
    /// Login window for the database and the operator at a start by the launcher. Result: DialogRes,
    /// Get_Conn and Get_User (encrypted).
    /// </summary>
    public class LogowanieNexoLauncher : OknoPolaczenia
    {
        public LogowanieNexoLauncher()
            : base("Logowanie do nexo")
        {
        }

        /// <summary>
        /// Opens the window with the operator fields filled from the DECRYPTED string "id|nazwa|hasło".
        /// </summary>
        public LogowanieNexoLauncher(string user)
            : this()
        {
            WypelnijUzytkownika(user);
        }

        /// <summary>
        /// Sets the window title.
        /// </summary>
        public string Set_Header
        {
            set { Title = value ?? ""; }
        }

        /// <summary>
        /// True after valid data are confirmed with the OK button.
        /// </summary>
        public bool DialogRes
        {
            get { return Zatwierdzono; }
        }

        /// <summary>
        /// The operator's encrypted "id|nazwa|hasło" string built after OK; "" before.
        /// </summary>
        public string Get_User
        {
            get { return ZaszyfrowanyUzytkownik; }
        }

        /// <summary>
        /// The encrypted connection string built after OK; "" before.
        /// </summary>
        public string Get_Conn
        {
            get { return ZaszyfrowanePolaczenie; }
        }
    }
}
