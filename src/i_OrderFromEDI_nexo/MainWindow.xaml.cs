/*
 * Watches a folder for EDI order XML files and saves each one as an order through a Sfera session,
 * after license checks held in the SQL database. The constructor reads the encrypted connection,
 * user and global settings from Properties.Settings, checks the license and enables controls, then
 * adds a tray icon. Once the window has loaded, RunLog can show a launcher login. Start runs
 * Uruchom, which calls Wczytuj on a timer. Each pass lists the files, logs in to Sfera, saves each
 * order, then deletes, moves or renames the file. Uruchom, Wczytuj and UstawStatusPlywajacy
 * coordinate through the petla and status flags, the static czyDemo and the logi list.
 */
using DlaNexo_WPF;
using DlaNexo_WPF.Views;
using InsERT.Moria.Sfera;
using InsERT.Mox.EntityFrameworkSupport;
using Newtonsoft.Json;
using NexoHelperClass.Core;
using Pomocne;
using static PomocneECOD.OrderClass;
using PomocneECOD.OrderGlobals;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using Telerik.Windows.Controls;
using Action = System.Action;
using MessageBox = System.Windows.MessageBox;

namespace i_OrderFromEDI_nexo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RadWindow
    {
        /// <summary>
        /// Static, so it is shared with the new window that radTheme_Click creates. It starts true
        /// and is overwritten by each SprawdzCzyDemo call. Wczytuj reads it to decide whether to
        /// check the demo quota and whether to force database logging.
        /// </summary>
        private static bool czyDemo = true;

        /// <summary>
        /// CzyZamknieto is set once the user chooses No on closing, so the Close that follows
        /// passes through PreviewClosed without a second prompt. status is polled by every running
        /// UstawStatusPlywajacy loop, and setting it to false stops all of them within one step.
        /// </summary>
        private bool CzyZamknieto, status;
        /// <summary>
        /// logi is only added to in this file, so each later failure log written from it also
        /// carries the messages of earlier files and runs. ListaPlikow holds bare file names
        /// relative to Zrodlo and is rebuilt by refreshList.
        /// </summary>
        private List<string> logi = new List<string>(), ListaPlikow = new List<string>();


        /// <summary>
        /// Loop flag for Uruchom. Start sets it to true and Stop clears it. Wczytuj also clears it
        /// when the demo quota is used up.
        /// </summary>
        private bool petla = true;
        /// <summary>
        /// Number of the loop begun by the last Start, so that a loop still waiting after Stop
        /// does not go on once Start has begun a new one.
        /// </summary>
        private int nrOstatniejPetli;
        /// <summary>
        /// Stays true until ExitApplication sets it to false just before closing, which tells
        /// mainWindow_PreviewClosed to skip its prompt.
        /// </summary>
        private bool closeApp = true;
        /// <summary>
        /// The tray icon of this window, removed when the window closes.
        /// </summary>
        private System.Windows.Forms.NotifyIcon ni;

        /// <summary>
        /// The whole body sits in one try. An exception at any step shows its message and leaves
        /// the window in whatever state it had reached, for example with controls still disabled.
        /// </summary>
        public MainWindow(bool ico = true)
        {
            try
            {
                // Set before InitializeComponent so that the Telerik controls created there pick
                // up the saved theme.
                StyleManager.ApplicationTheme = Properties.Settings.Default.Theme;

                InitializeComponent();

                // Failures inside DodajRaport are swallowed, so a missing or wrong connection does
                // not stop the window from opening.
                DodajRaport();

                // Starts locked and disconnected. Only the license branches below unlock controls.
                radMenuKupLicencje.IsEnabled = false;
                btnKonwertuj.IsEnabled = false;
                UstawStatus("Brak połączenia ze Sferą");
                lblStatus.Visibility = Visibility.Visible;

                // Returns null when a connection exists but the database holds no global settings
                // row, or when reading fails. A null result skips the whole license block below.
                OrderSetingsGlobal parametr = PobierzUstawieniaGlobalne();

                ladujTheme();
                ladujUstawieniaLokalne();
                // Fills the local-settings menu from the cache that ladujUstawieniaLokalne has
                // just rewritten. The ?. skips the fill when the JSON deserializes to null.
                JsonConvert.DeserializeObject<List<LocalMenu>>(Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.LocalSettings))?.ForEach(x => radUstawieniaLokalne.Items.Add(x.Nazwa));
                ZablokujOdblokujElementy(false);
                // Needs the Binaria flag, connection and source-folder settings longer than one
                // character, and global settings that were read. Otherwise the connect menu is
                // disabled.
                if (Properties.Settings.Default.Binaria && Properties.Settings.Default.Conn.Length > 1 && Properties.Settings.Default.Zrodlo.Length > 1 && parametr != null)
                {
                    string conn = Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn);
                    // The license is looked up by the NIP read from the database, together with
                    // the program name and version from the settings.
                    string nip = Nexo.DajNIP(conn);
                    string program = Properties.Settings.Default.Nazwa;
                    string wersja = Properties.Settings.Default.Wersja;
                    Licencja lic = new Licencja(nip, program, wersja);
                    if (lic.WczytajDaneLicencjiDB(conn))
                    {
                        radMenuKupLicencje.IsEnabled = true;
                        // The expiry date counts as valid through that whole day, because the
                        // comparison with DateTime.Today uses >=.
                        if (lic.DataWaznosci >= DateTime.Today)
                        {
                            if (SprawdzCzyDemo())
                            {
                                // Each SprawdzIleZostalo call queries the log table again. For
                                // example, with 3 logged successful imports, 5 - 3 = 2 remain, so
                                // the button is enabled.
                                btnKonwertuj.IsEnabled = SprawdzIleZostalo() > 0;
                                ladujSciezkeDoPlikow();
                                // Quota still left shows the demo-limit text, otherwise the
                                // demo-expired text.
                                string komunikat = SprawdzIleZostalo() > 0 ? "Wersja demo ograniczona do 5 dokumentów" : "Wersja demo wygasła ";
                                UstawStatus(komunikat);
                                ZablokujOdblokujElementy(SprawdzIleZostalo() > 0);
                                lblLicencja.Content = "Licencja demo do: " + lic.DataWaznosci.ToString("dd-MM-yyyy");
                            }
                            else
                            {
                                // Only a valid, non-demo license enables the connect menu here.
                                ladujSciezkeDoPlikow();
                                UstawStatus("Licencja do: " + lic.DataWaznosci.ToString("dd-MM-yyyy"));
                                radMenuPolacz.IsEnabled = true;
                                ZablokujOdblokujElementy(true);
                                lblLicencja.Content = "Licencja do: " + lic.DataWaznosci.ToString("dd-MM-yyyy");
                            }
                        }
                        else
                        {
                            UstawStatus("Licencja wygasła! Ważna do dnia: " + lic.DataWaznosci.ToString("dd-MM-yyyy"));
                        }
                    }
                    else
                    {
                        UstawStatus("Brak licencji");
                    }
                }
                else { radMenuPolacz.IsEnabled = false; }
                // The tray icon is disposed in the Closed handler that mainWindow_Loaded attaches.
                ni = new System.Windows.Forms.NotifyIcon();
                ni.Icon = Properties.Resources.welrobex;
                ni.Visible = true;
                ni.Text = "i-OrderFromEDI nexo";
                System.Windows.Forms.ContextMenu trayMenu = new System.Windows.Forms.ContextMenu();
                // The RadWindow is hosted in a WPF Window found with ParentOfType. Showing that
                // Window restores the UI after it was hidden to the tray.
                trayMenu.MenuItems.Add("Otwórz", (sender, args) =>
                {
                    Window win = this.ParentOfType<Window>();
                    if (win != null)
                    {
                        win.ShowInTaskbar = true;
                        win.Title = mainWindow.Header.ToString();
                        win.Show();
                        win.Visibility = Visibility.Visible;
                    }
                });
                // Goes through ExitApplication, so the background-or-close prompt is skipped.
                trayMenu.MenuItems.Add("Zakończ", ExitApplication);
                ni.ContextMenu = trayMenu;
                // Double-clicking the tray icon restores the window the same way as the Open item.
                ni.DoubleClick += (sender, args) =>
                {
                    Window win = this.ParentOfType<Window>();
                    if (win != null)
                    {
                        win.ShowInTaskbar = true;
                        win.Title = mainWindow.Header.ToString();
                        win.Show();
                        win.Visibility = Visibility.Visible;
                    }
                };
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Runs the SQL script stored in the _DodajRaport_ resource on a fresh connection. Errors
        /// while decrypting, opening or executing are ignored, so this step never stops startup.
        /// </summary>
        private void DodajRaport()
        {
            try
            {
                using (var conn = new SqlConnection(Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn)))
                {
                    conn.Open();
                    using (SqlCommand cmd = conn.CreateCommand())
                    {
                        try
                        {
                            // A timeout of 0 makes SqlCommand wait for the script without limit.
                            cmd.CommandTimeout = 0;
                            cmd.CommandType = System.Data.CommandType.Text;
                            cmd.CommandText = Properties.Resources._DodajRaport_;
                            cmd.ExecuteNonQuery();
                        }
                        catch { }
                    }
                }

            }
            catch { }
        }
        /// <summary>
        /// Called on a worker thread from mainWindow_Loaded. It waits half a second, then does all
        /// its work on the UI thread through Dispatcher.Invoke. The login dialog appears only when
        /// the program was started with the /UruchomionePrzezInsLauncher argument, compared without
        /// regard to case.
        /// </summary>
        public void RunLog()
        {
            try
            {
                Thread.Sleep(500);
                Application.Current.Dispatcher.Invoke(() =>
                {


                    string pName = "/UruchomionePrzezInsLauncher";
                    if (Environment.GetCommandLineArgs().Any(a => string.Compare(a, pName, true) == 0))
                    {
                        // Preloads the dialog with the stored user when one is saved.
                        LogowanieNexoLauncher addConn = string.IsNullOrEmpty(Properties.Settings.Default.User) ? new LogowanieNexoLauncher() : new LogowanieNexoLauncher(Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.User));
                        if (!string.IsNullOrEmpty(Properties.Settings.Default.Conn))
                            try
                            {
                                // The decrypted connection is a ';'-separated list of key=value
                                // pairs. The value of the second pair goes into the header, so for
                                // "k0=v0;k1=Db;..." the header ends in "Db". Index or split errors
                                // are swallowed and the default header stays.
                                string[] polaczenie = Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn).Split(';');
                                addConn.Set_Header = "Logowanie do " + polaczenie[1].Split('=')[1];
                            }
                            catch { }
                        addConn.Owner = Application.Current.MainWindow;
                        addConn.ShowDialog();

                        if (addConn.DialogRes)
                        {
                            radMenuPolacz.Visibility = Visibility.Hidden;
                            radMenuPolacz.Visibility = Visibility.Collapsed;
                            // Get_User and Get_Conn come back encrypted and are stored as they
                            // are. Every reader decrypts them with Deszyfrujv2.
                            Properties.Settings.Default.User = addConn.Get_User;
                            Properties.Settings.Default.Conn = addConn.Get_Conn;
                            Properties.Settings.Default.Save();

                            string[] polaczenie = Pomocne.Szyfrowanie.Deszyfrujv2(addConn.Get_Conn).Split(';');
                            // The user string is '|'-separated. Field 1 is shown here as the user
                            // name, while ZalogujDoSfery uses field 0 as a numeric id and field 2
                            // for the operator login.
                            string[] uzytkownik = Pomocne.Szyfrowanie.Deszyfrujv2(addConn.Get_User).Split('|');
                            lblStatus.Content = "Połączono do bazy: " + $"{polaczenie[1].Split('=')[1]}" + $" | Zalogowano użytkownika: {uzytkownik[1]}";

                            // Loading is allowed with a full license, or with a demo license that
                            // still has quota.
                            bool czyMoznaWczytywac = !SprawdzCzyDemo() || SprawdzIleZostalo() > 0;

                            // A single & evaluates both sides, so SprawdzLicencje runs and may set
                            // the status text even when czyMoznaWczytywac is false.
                            ZablokujOdblokujElementy(SprawdzLicencje(true) & czyMoznaWczytywac);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Any failure, including one inside the dialog, is reported by a Telerik alert on
                // the UI thread.
                Application.Current.Dispatcher.Invoke(() => RadWindow.Alert(new DialogParameters { Content = "Błąd podczas uruchamiana aplikacji. " + ex.Message, Header = "Błąd" }));

            }
        }
        /// <summary>
        /// Prefers the encrypted JSON cached in the GlobalSettings setting. With no cache but a
        /// connection string longer than 3 characters, it reads the database row and caches it.
        /// Returns a default object when neither setting is filled. Returns null when the database
        /// has no row or anything throws.
        /// </summary>
        private OrderSetingsGlobal PobierzUstawieniaGlobalne()
        {
            try
            {
                OrderSetingsGlobal ustawienia = new OrderSetingsGlobal();

                if (Properties.Settings.Default.GlobalSettings.Length > 1)
                {
                    ustawienia = JsonConvert.DeserializeObject<OrderSetingsGlobal>(Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.GlobalSettings));
                }
                else if (Properties.Settings.Default.Conn.Length > 3)
                {
                    string result = "";
                    using (SqlConnection conn = new SqlConnection(Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn)))
                    {
                        // When several rows match, the while loop keeps the last one read.
                        String query = $"SELECT Wartosc FROM [dbo].[__welrobex_Parametry] WHERE Aplikacja = 'i-OrderFromEDI nexo' AND Nazwa = 'OrderGlobalSetings' ";
                        conn.Open();
                        using (SqlCommand command = new SqlCommand(query, conn))
                        {
                            try
                            {
                                using (SqlDataReader dr = command.ExecuteReader())
                                {
                                    if (dr.HasRows)
                                    {
                                        while (dr.Read())
                                        {
                                            result = dr["Wartosc"].ToString();
                                        }
                                    }
                                }
                            }
                            catch { }
                        }
                        if (result != "")
                        {
                            // The stored value is itself encrypted JSON, decrypted before
                            // deserializing.
                            ustawienia = JsonConvert.DeserializeObject<OrderSetingsGlobal>(Szyfrowanie.Deszyfrujv2(result));
                            if (Properties.Settings.Default.GlobalSettings.Length <= 1)
                            {
                                Properties.Settings.Default.GlobalSettings = result;
                            }
                            Properties.Settings.Default.Save();
                        }
                        else ustawienia = null;
                    }
                }
                // Because the local cache is checked first, a database value changed later is not
                // seen here while the cache is filled.
                return ustawienia;

            }
            catch (Exception)
            {
                return null;



            }

        }
        /// <summary>
        /// Both changes are posted with BeginInvoke, so this can be called from any thread. Queued
        /// calls run in order after the current UI work, so the last one queued decides the final
        /// state, even over a direct IsEnabled assignment made earlier.
        /// </summary>
        private void ZablokujOdblokujElementy(bool ustaw)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                btnKonwertuj.IsEnabled = ustaw;
            }));
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                radMenuKlienta.IsEnabled = ustaw;
            }));
        }
        /// <summary>
        /// Reads the license from the database on every call. Returns true only when a license row
        /// exists and its expiry date is today or later, and then updates lblLicencja synchronously
        /// through Dispatcher.Invoke. With Status false, as Uruchom passes it, failures leave the
        /// status text alone.
        /// </summary>
        private bool SprawdzLicencje(bool Status = true)
        {
            string conn = Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn);
            string nip = Nexo.DajNIP(conn);
            string program = Properties.Settings.Default.Nazwa;
            string wersja = Properties.Settings.Default.Wersja;
            Licencja lic = new Licencja(nip, program, wersja);
            if (lic.WczytajDaneLicencjiDB(conn))
            {
                if (lic.DataWaznosci >= DateTime.Today)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        lblLicencja.Content = "Licencja do: " + lic.DataWaznosci.ToString("dd-MM-yyyy");
                    });
                    return true;
                }
                else
                {
                    // This message uses the default DateTime format, unlike the dd-MM-yyyy label
                    // above.
                    if (Status) UstawStatus("Licencja wygasła! Ważna do dnia: " + lic.DataWaznosci.ToString());
                    return false;
                }
            }
            else
            {
                if (Status) UstawStatus("Brak licencji");
                return false;
            }
        }
        /// <summary>
        /// A missing license row counts as demo. As a side effect the static czyDemo is updated,
        /// which is the value Wczytuj reads.
        /// </summary>
        private bool SprawdzCzyDemo()
        {
            string conn = Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn);
            string nip = Nexo.DajNIP(conn);
            string program = Properties.Settings.Default.Nazwa;
            string wersja = Properties.Settings.Default.Wersja;
            Licencja lic = new Licencja(nip, program, wersja);
            if (lic.WczytajDaneLicencjiDB(conn))
            {
                if (lic.CzyDemo)
                {
                    czyDemo = true;
                    return true;
                }
                else
                {
                    czyDemo = false;
                    return false;
                }
            }
            else
            {
                czyDemo = true;
                return true;
            }

        }
        /// <summary>
        /// Returns how many of the 5 demo imports are left, as max(5 - count, 0). The count is the
        /// number of type-0 log rows for this application whose Obszar contains "Poprawnie", which
        /// matches the success entry Wczytuj writes. For example, a count of 3 gives 2, and 7 gives
        /// 0. A short connection string, any error or a non-numeric result gives 0.
        /// </summary>
        private int SprawdzIleZostalo()
        {
            try
            {
                if (Properties.Settings.Default.Conn.Length > 1)
                {
                    int DostepDemo = 5;
                    string result = "";
                    using (SqlConnection conn = new SqlConnection(Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn)))
                    {
                        String query = @"SELECT COUNT(id_logu) as ile FROM [dbo].[__welrobex_Logi] WHERE TypKomunikatu = 0 AND Aplikacja = @aplikacja AND Obszar LIKE '%Poprawnie%'";
                        conn.Open();
                        using (SqlCommand command = new SqlCommand(query, conn))
                        {
                            // Compared against the same Nazwa setting that ZapiszLogi writes into
                            // Aplikacja, so only this program's entries are counted.
                            command.Parameters.AddWithValue("@aplikacja", Properties.Settings.Default.Nazwa ?? "");
                            try
                            {
                                using (SqlDataReader dr = command.ExecuteReader())
                                {
                                    if (dr.HasRows)
                                    {
                                        while (dr.Read())
                                        {
                                            result = dr["ile"].ToString();
                                        }
                                    }
                                }
                            }
                            catch   { }
                        }
                        // The digit check keeps Convert.ToInt32 from throwing. An empty result
                        // from a failed query falls to 0.
                        if (result != "" && result.All(char.IsDigit))
                        {
                            return DostepDemo - Convert.ToInt32(result) > 0 ? DostepDemo - Convert.ToInt32(result) : 0;
                        }
                        else return 0;
                    }
                }
                return 0;
            }
            catch
            {
                return 0;
            }

        }
        /// <summary>
        /// Inserts one row into the log table on a new connection and skips the call when komunikat
        /// is null or empty. Failures are kept in the in-memory logi list instead of being thrown,
        /// so logging never interrupts an import.
        /// </summary>
        private void ZapiszLogi(int typKomunikatu, string obszar, string komunikat, int idUsera)
        {
            try
            {
                if (komunikat != null && komunikat != "")
                {
                    using (SqlConnection conn = new SqlConnection(Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn)))
                    {
                        conn.Open();
                        using (SqlCommand command = new SqlCommand())
                        {
                            try
                            {
                                command.Connection = conn;
                                command.CommandType = System.Data.CommandType.Text;
                                command.CommandText = @"INSERT INTO [__welrobex_Logi] ([TypKomunikatu] ,[Aplikacja] ,[Obszar],[Komunikat],[DataWpisu], [id_usera]) 
                                                VALUES(@param1,@param2,@param3,@param4,@param5,@param6)";
                                command.Parameters.AddWithValue("@param1", typKomunikatu);
                                command.Parameters.AddWithValue("@param2", Properties.Settings.Default.Nazwa);
                                // Cut to at most 50 characters. The success text starts with
                                // "Poprawnie", well inside that limit, so SprawdzIleZostalo still
                                // finds it after cutting.
                                command.Parameters.AddWithValue("@param3", obszar.Length > 50 ? obszar.Substring(0, 50) : obszar);
                                // Messages longer than 4000 characters keep only their first 4000.
                                command.Parameters.AddWithValue("@param4", komunikat.Length > 4000 ? komunikat.Substring(0, 4000) : komunikat);
                                command.Parameters.AddWithValue("@param5", DateTime.Now);
                                command.Parameters.AddWithValue("@param6", idUsera);
                                command.ExecuteNonQuery();
                            }
                            catch (Exception ex) { logi.Add("Zapisz logi SqlCommand " + ex.Message); }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                logi.Add("ZapiszLogi: " + ex.Message);
            }

        }
        /// <summary>
        /// Posts the text with a "Status: " prefix through BeginInvoke, so worker threads can call
        /// it. Updates appear in the order they were queued.
        /// </summary>
        private void UstawStatus(string komunikat)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                lblStatus.Content = "Status: " + komunikat;
            }));

        }
        /// <summary>
        /// Blocks its thread, so callers start it with Task.Run. It shows komunikat followed by one
        /// to four dots, one step every czas ms, which is a 1.2 s cycle at the default 300. It
        /// checks status after each step and stops within czas ms once status turns false.
        /// </summary>
        private void UstawStatusPlywajacy(string komunikat, int czas = 300)
        {
            while (status)
            {
                UstawStatus(komunikat + " .");
                Thread.Sleep(czas);
                if (status == false) break;
                UstawStatus(komunikat + " . .");
                Thread.Sleep(czas);
                if (status == false) break;
                UstawStatus(komunikat + " . . .");
                Thread.Sleep(czas);
                if (status == false) break;
                UstawStatus(komunikat + " . . . .");
                Thread.Sleep(czas);
                if (status == false) break;
            }
        }
        /// <summary>
        /// Returns true at once when Sfera is already running. Otherwise it shows an animated
        /// status while starting Sfera from the stored connection, then logs in the operator from
        /// the stored user. It returns false when either setting is empty, when Sfera is still not
        /// running after the start, or on any exception.
        /// </summary>
        public bool ZalogujDoSfery()
        {
            try
            {
                if (Properties.Settings.Default.Conn.Length > 0 && Properties.Settings.Default.User.Length > 0)
                {
                    if (!NexoHelperClass.Core.NexoHelperClass.CzySferaUruchomiona())
                    {
                        status = true;
                        Task.Run(() =>
                        {
                            UstawStatusPlywajacy("Łączenie z bazą danych ");
                        });

                        string[] Polaczenie = Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn).Split(';');

                        // If the first pair's value is "true", the five-field form is used: fields
                        // 1 to 3 go into DBUser, DBPass and DBServer, and field 4 is the first
                        // argument. Otherwise field 2 is the server, field 3 the first argument,
                        // and the flag passed is true.
                        if (Polaczenie[0].Split('=')[1].ToLower() == "true")
                        {
                            string[] DBUser = Polaczenie[1].Split('='); string[] DBPass = Polaczenie[2].Split('='); string[] DBServer = Polaczenie[3].Split('=');
                            NexoHelperClass.Core.NexoHelperClass.UruchomSfere(Polaczenie[4].Split('=')[1], DBServer[1], false, DBUser[1], DBPass[1]);
                        }
                        else
                        {
                            string[] DBServer = Polaczenie[2].Split('=');
                            NexoHelperClass.Core.NexoHelperClass.UruchomSfere(Polaczenie[3].Split('=')[1], DBServer[1], true);
                        }
                        // Ends the connecting animation before the login animation starts.
                        status = false;

                        string[] Uzytkownik = Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.User).Split('|');

                        if (NexoHelperClass.Core.NexoHelperClass.CzySferaUruchomiona())
                        {
                            Thread.Sleep(1000);
                            status = true;
                            Task.Run(() =>
                            {
                                UstawStatusPlywajacy("Połączono z bazą danych/ Łączenie ze Sferą ");
                            });
                            // DajLoginDla turns the numeric id in field 0 of the user string into
                            // a login through the database. Field 2 is passed as the second
                            // argument.
                            NexoHelperClass.Core.NexoHelperClass.ZalogujOperatoraSfery(Nexo.DajLoginDla(Convert.ToInt32(Uzytkownik[0]), Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn)), Uzytkownik[2]);
                            status = false;
                            Thread.Sleep(1000);
                            UstawStatus("Połączono ze Sferą !");
                            return true;
                        }
                    }
                    else
                        return true;

                }
                // Reached when a setting is empty or Sfera did not start.
                UstawStatus("Brak połączenia ze Sferą");

            }
            catch (Exception ex)
            {
                status = false;
                UstawStatus("Sprawdź parametry połączenia z Subiekt nexo");
                // Clears the shared Sfera reference after a failure, before the message is logged.
                NexoHelperClass.Core.NexoHelperClass.Sfera = null;
                ZapiszLogi(0, "Zaloguj do sfery CATCH", ex.Message, 0);
            }

            return false;

        }
        /// <summary>
        /// Started by Start. It reads the global settings once, then repeats Wczytuj followed by a
        /// wait until petla is false, a newer Start has replaced this loop, or the license is no
        /// longer valid. Exceptions end the loop and are logged as type 1.
        /// </summary>
        private async void Uruchom()
        {
            try
            {
                OrderSetingsGlobal Ustawienia = PobierzUstawieniaGlobalne();

                // The default wait is 3600000 ms, which is one hour.
                int czasOczekiwania = 3600000;
                // Numbers this loop, so that the check after the wait can tell whether a later
                // Start has begun another one.
                int nrPetli = Interlocked.Increment(ref nrOstatniejPetli);
                petla = true;
                while (petla)
                {
                    // CzasPowtorzenia is in minutes. For example, 15 gives 15 * 60000 = 900000 ms.
                    // A changed value takes effect only at the next Start.
                    if (Ustawienia != null && Ustawienia.CzasPowtorzenia > 0)
                        czasOczekiwania = Ustawienia.CzasPowtorzenia * 60000;

                    await Task.Run(() => Wczytuj());
                    // Stop is seen only after this delay ends, so a stopped loop may wait up to a
                    // whole interval before it exits.
                    await Task.Delay(czasOczekiwania);
                    // Also stops the loop once the license expires, without changing the status
                    // text.
                    // A loop that a later Start has replaced ends here too.
                    if (!petla || nrPetli != nrOstatniejPetli || !SprawdzLicencje(false))
                        break;
                }
            }
            catch (Exception ex)
            {
                ZapiszLogi(1, "Uruchom", ex.Message, 1);
            }

        }
        /// <summary>
        /// Toggles on the button text. Start does nothing unless global settings are cached. Stop
        /// only clears petla, and the running loop exits at its next check.
        /// </summary>
        private void btnKonwertuj_Click(object sender, RoutedEventArgs e)
        {

            if (btnKonwertuj.Content.ToString().Contains("Start"))
            {
                if (Properties.Settings.Default.GlobalSettings.Length > 1)
                {
                    petla = true;

                    Task.Run(() =>
                    {

                        // Uruchom is async void, so Task.Run returns once it reaches its first
                        // await. Its own try block catches its errors.
                        Uruchom();
                    });

                    btnKonwertuj.Content = "Stop";
                }
            }
            else
            {
                petla = false;
                btnKonwertuj.Content = "Start";
            }



        }
        /// <summary>
        /// Makes one pass over the source folder. For each file it logs in to Sfera, checks that
        /// the file is XML, deserializes and saves the order, then deletes, moves or renames the
        /// file according to ObslugaWczytania. It ends by posting a status with the counts and the
        /// time.
        /// </summary>
        public void Wczytuj()
        {
            try
            {
                refreshList();
                OrderSetingsGlobal ustawienia = PobierzUstawieniaGlobalne();
                string path = "";
                // With the demo quota used up, petla is cleared so that Uruchom stops at its next
                // check.
                if (czyDemo == true)
                {
                    int pozostalo = SprawdzIleZostalo();

                    if (pozostalo == 0)
                    {
                        petla = false;
                        UstawStatus("Licencja demo wygasła !");
                    }
                }
                int poprawnie = 0;
                int bledne = 0;
                for (int i = 0; i < ListaPlikow.Count; i++)
                {
                    // A file whose Sfera login fails is left in place and counted in neither
                    // total.
                    if (ZalogujDoSfery())
                    {
                        if (Properties.Settings.Default.Zrodlo.Length>1)
                        {
                            bool zakonczono = false;
                            try
                            {
                                status = true;
                                // Full path for file operations. The bare name in ListaPlikow is
                                // used for logs and target names.
                                path = Properties.Settings.Default.Zrodlo + "\\" + ListaPlikow[i];
                                // Loaded only to validate the XML. A malformed file throws
                                // XmlException, which is handled below.
                                XDocument.Load(path);
                                DocumentOrder OC = new DocumentOrder();
                                Deserializer des = new Deserializer();
                                // If deserializing fails, neither counter changes and zakonczono
                                // stays false, so the finally block renames the file to
                                // .USZKODZONY.
                                if (des.deserializeOrder(path, ref OC))
                                {
                                    // The animation keeps running until status is cleared after
                                    // this file.
                                    Task.Run(() =>
                                    {
                                        UstawStatusPlywajacy("Wczytuję zamówienie: " + OC.OrderHeader.OrderNumber);
                                    });
                                    if (des.ZapiszDokumentZamówieniaWNexo(ref OC, ListaPlikow[i]))
                                    {
                                        poprawnie++;
                                        // Handling after a save: delete if CzyUsuwac is set, or if
                                        // neither copying nor renaming is chosen. Copy alone moves
                                        // the file to Archiwum under the same name. Copy with
                                        // rename moves it to Archiwum under the new extension.
                                        // Rename alone renames it inside Zrodlo. When no branch
                                        // matches, for example copy with a null NazwaFolderu, the
                                        // finally block still renames the file to .USZKODZONY.
                                        if (ustawienia.ObslugaWczytania.CzyUsuwac || (!ustawienia.ObslugaWczytania.CzyKopiowac && !ustawienia.ObslugaWczytania.CzyZmieniacRozszerzenie))
                                        {
                                            File.Delete(path);
                                            zakonczono = true;
                                        }
                                        else
                                        {
                                            if (ustawienia.ObslugaWczytania.CzyKopiowac && ustawienia.ObslugaWczytania.NazwaFolderu != null && !ustawienia.ObslugaWczytania.CzyZmieniacRozszerzenie)
                                            {
                                                // Archiwum is the NazwaFolderu value that
                                                // ladujSciezkeDoPlikow copies into the settings.
                                                // File.Move throws if the target exists, and the
                                                // generic catch then also counts the file as failed.
                                                File.Move(path, Properties.Settings.Default.Archiwum + "\\" + ListaPlikow[i]);
                                                zakonczono = true;
                                            }

                                            if (ustawienia.ObslugaWczytania.CzyKopiowac && ustawienia.ObslugaWczytania.NazwaFolderu != null && ustawienia.ObslugaWczytania.CzyZmieniacRozszerzenie && ustawienia.ObslugaWczytania.RozszerzeniePliku != null)
                                            {
                                                // Replace ignores case and changes every
                                                // occurrence. With ".done", both "zam.xml" and
                                                // "zam.XML" become "zam.done".
                                                string nazwa = Regex.Replace(ListaPlikow[i], "\\.xml", ustawienia.ObslugaWczytania.RozszerzeniePliku, RegexOptions.IgnoreCase);
                                                File.Move(path, Properties.Settings.Default.Archiwum + "\\" + nazwa);
                                                zakonczono = true;

                                            }
                                            if (!ustawienia.ObslugaWczytania.CzyKopiowac && ustawienia.ObslugaWczytania.CzyZmieniacRozszerzenie && ustawienia.ObslugaWczytania.RozszerzeniePliku != null)
                                            {
                                                string nazwa = Regex.Replace(ListaPlikow[i], "\\.xml", ustawienia.ObslugaWczytania.RozszerzeniePliku, RegexOptions.IgnoreCase);
                                                File.Move(path, Properties.Settings.Default.Zrodlo + "\\" + nazwa);
                                                zakonczono = true;
                                            }
                                        }
                                        // Written as type 0 with an Obszar starting "Poprawnie",
                                        // which is the row SprawdzIleZostalo counts. In demo mode
                                        // it is written whatever the logging setting. The warning
                                        // lists of OperacjeNexo are appended when they are not
                                        // null.
                                        if (PobierzUstawieniaGlobalne().ObslugaBledow.CzyPisacDoLogi || czyDemo)
                                        {
                                            ZapiszLogi(0, "Poprawnie wczytane zamowienie: " + OC.OrderHeader.OrderNumber + " z pliku " + ListaPlikow[i], (OperacjeNexo.listaBledow != null ? KonwertujZListyNaString(OperacjeNexo.listaBledow) : "") + " " + (OperacjeNexo.listaBledowPozycji != null ? KonwertujZListyNaString(OperacjeNexo.listaBledowPozycji) : ""), 10000);
                                        }
                                    }
                                    else
                                    {
                                        // A failed save still goes through the same delete, move
                                        // or rename handling as a success below.
                                        bledne++;
                                        string komunikat = "";
                                        // The two static error lists on OperacjeNexo are joined
                                        // one per line, with " \n" after each entry.
                                        if (OperacjeNexo.listaBledow != null && OperacjeNexo.listaBledow.Count > 0)
                                        {
                                            for (int j = 0; j < OperacjeNexo.listaBledow.Count; j++)
                                            {
                                                komunikat += OperacjeNexo.listaBledow[j] + " \n";
                                            }
                                        }
                                        if (OperacjeNexo.listaBledowPozycji != null)
                                        {
                                            for (int j = 0; j < OperacjeNexo.listaBledowPozycji.Count; j++)
                                            {
                                                komunikat += OperacjeNexo.listaBledowPozycji[j] + " \n";
                                            }
                                        }

                                        logi.Add(string.Format("Nie można zapisać zamówienia sprawdź logi błędów: \n \n {0}", komunikat.Length > 0 ? komunikat : " "));
                                        if (PobierzUstawieniaGlobalne().ObslugaBledow.CzyPisacDoLogi || czyDemo)
                                        {
                                            // The log message includes the whole logi list, with
                                            // messages from earlier files as well.
                                            ZapiszLogi(1, ListaPlikow[i], komunikat + " \n" + KonwertujZListyNaString(logi), 10000);
                                        }
                                        if (ustawienia.ObslugaWczytania.CzyUsuwac || (!ustawienia.ObslugaWczytania.CzyKopiowac && !ustawienia.ObslugaWczytania.CzyZmieniacRozszerzenie))
                                        {
                                            File.Delete(path);
                                            zakonczono = true;
                                        }
                                        else
                                        {
                                            if (ustawienia.ObslugaWczytania.CzyKopiowac && ustawienia.ObslugaWczytania.NazwaFolderu != null && !ustawienia.ObslugaWczytania.CzyZmieniacRozszerzenie)
                                            {
                                                File.Move(path, Properties.Settings.Default.Archiwum + "\\" + ListaPlikow[i]);
                                                zakonczono = true;
                                            }

                                            if (ustawienia.ObslugaWczytania.CzyKopiowac && ustawienia.ObslugaWczytania.NazwaFolderu != null && ustawienia.ObslugaWczytania.CzyZmieniacRozszerzenie && ustawienia.ObslugaWczytania.RozszerzeniePliku != null)
                                            {
                                                string nazwa = Regex.Replace(ListaPlikow[i], "\\.xml", ustawienia.ObslugaWczytania.RozszerzeniePliku, RegexOptions.IgnoreCase);
                                                File.Move(path, Properties.Settings.Default.Archiwum + "\\" + nazwa);
                                                zakonczono = true;
                                            }
                                            if (!ustawienia.ObslugaWczytania.CzyKopiowac && ustawienia.ObslugaWczytania.CzyZmieniacRozszerzenie && ustawienia.ObslugaWczytania.RozszerzeniePliku != null)
                                            {
                                                string nazwa = Regex.Replace(ListaPlikow[i], "\\.xml", ustawienia.ObslugaWczytania.RozszerzeniePliku, RegexOptions.IgnoreCase);
                                                File.Move(path, Properties.Settings.Default.Zrodlo + "\\" + nazwa);
                                                zakonczono = true;
                                            }
                                        }
                                    }
                                }
                                // Runs after both outcomes. ZapiszLogi skips it when ErrorMessage
                                // is null or empty.
                                ZapiszLogi(0, "Logi z Deserializer", des.ErrorMessage, 0);
                            }
                            catch (XmlException ex)
                            {
                                // Malformed XML counts as failed. The file is then renamed by the
                                // finally block, because no handling branch ran.
                                logi.Add("Błąd wczytania pliku. Uszkodzona struktura pliku " + ListaPlikow[i] + " \nKod błędu: \n" + ex.Message);
                                if (PobierzUstawieniaGlobalne().ObslugaBledow.CzyPisacDoLogi || czyDemo)
                                {
                                    ZapiszLogi(1, ListaPlikow[i], KonwertujZListyNaString(logi), 10000);
                                }

                                bledne++;
                            }
                            catch (Exception ex)
                            {
                                logi.Add("Błąd wczytania pliku. Plik nie jest w formacie EDI XML Zamówienia \n" + ListaPlikow[i] + "\n\nLub \nData dostawy jest wcześniejsza niż data wprowadzenia  \nKod błędu: \n" + ex.Message);
                                if (PobierzUstawieniaGlobalne().ObslugaBledow.CzyPisacDoLogi || czyDemo)
                                {
                                    ZapiszLogi(1, ListaPlikow[i], KonwertujZListyNaString(logi), 10000);
                                }
                                bledne++;
                            }
                            finally
                            {
                                // zakonczono is still false when no branch deleted or moved the
                                // file. It is then renamed inside Zrodlo, so "a.xml" becomes
                                // "a.USZKODZONY", and no longer matches the *.xml search.
                                if (!zakonczono)
                                {
                                    string nazwa = Regex.Replace(ListaPlikow[i], "\\.xml", ".USZKODZONY", RegexOptions.IgnoreCase);
                                    File.Move(path, Properties.Settings.Default.Zrodlo + "\\" + nazwa);
                                }
                                else
                                {
                                    zakonczono = false;
                                }
                            }
                        }
                        
                    }
                    // Ends this file's animation and pauses 2 s before the next file.
                    status = false;
                    Thread.Sleep(2000);
                }
                // Files skipped for a failed login are in neither count.
                UstawStatus($"Wczytano: {poprawnie}; Pominięto: {bledne}; Zakończono o  {DateTime.Now.ToString("HH:mm")}");
            }
            catch (Exception ex)
            {
                ZapiszLogi(1, "Wczytywanie", ex.Message, 1);
            }
        }
        /// <summary>
        /// Appends " \n" after every entry, so ["a","b"] gives "a \nb \n". A null list throws
        /// inside the try, the error is logged, and "" is returned.
        /// </summary>
        public string KonwertujZListyNaString(List<string> lista)
        {
            string result = "";
            try
            {
                for (int i = 0; i < lista.Count; i++)
                {
                    result += lista[i] + " \n";
                }
            }
            catch (Exception ex) { ZapiszLogi(1, "Konwersja lista -> string ", ex.Message, 0); }
            return result;

        }
        /// <summary>
        /// Rebuilds ListaPlikow from the *.xml files directly in Zrodlo. Each name is stored
        /// without the "Zrodlo\" prefix. If listing fails, the list stays empty because it was
        /// cleared first.
        /// </summary>
        private void refreshList()
        {
            try
            {

                ListaPlikow.Clear();
                string[] files = Directory.GetFiles(Properties.Settings.Default.Zrodlo, "*.xml", SearchOption.TopDirectoryOnly);
                for (int i = 0; i < files.Length; i++)
                {
                    ListaPlikow.Add(files[i].Replace(Properties.Settings.Default.Zrodlo + "\\", ""));
                }
                // The count is logged with type 1 on every pass.
                ZapiszLogi(1, "Pobieranie listy plików ", "Znaleziono plików :" + ListaPlikow.Count + " .W lokalizacji: " + Properties.Settings.Default.Zrodlo, 0);

            }
            catch (Exception ex)
            {
                ZapiszLogi(1, "Pobieranie listy plików ", ex.Message, 0);
            }
        }
        /// <summary>
        /// Reloads, from the parameter table, every row for this application whose UserName is not
        /// 'admin'. It caches them as encrypted JSON in LocalSettings, which the constructor and
        /// radUstawieniaLokalne_Click read.
        /// </summary>
        private void ladujUstawieniaLokalne()
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn)))
                {
                    List<LocalMenu> local = new List<LocalMenu>();
                    String query = $"SELECT UserName, id_usera, Nazwa FROM [dbo].[__welrobex_Parametry] WHERE Aplikacja = 'i-OrderFromEDI nexo' AND UserName != 'admin' ";
                    conn.Open();
                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        try
                        {
                            using (SqlDataReader dr = command.ExecuteReader())
                            {
                                if (dr.HasRows)
                                {
                                    while (dr.Read())
                                    {
                                        // Mapping: the UserName column becomes Nazwa and the Nazwa
                                        // column becomes NIP. A blank or non-numeric id_usera
                                        // becomes 0, and such an entry is ignored when clicked.
                                        local.Add(new LocalMenu() { IDusera = dr["id_usera"].ToString().Length > 0 && dr["id_usera"].ToString().All(char.IsDigit) ? Convert.ToInt32(dr["id_usera"].ToString()) : 0, Nazwa = dr["UserName"].ToString(), NIP = dr["Nazwa"].ToString() });
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    // If the query failed, an empty list is cached. If the connection could not
                    // open, the outer catch leaves the old cache as it was.
                    string result = JsonConvert.SerializeObject(local);

                    Properties.Settings.Default.LocalSettings = Szyfrowanie.Szyfrujv2(result);
                    Properties.Settings.Default.Save();
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Reads the global settings row and copies its order folder into Zrodlo and its archive
        /// folder into Archiwum, creating that folder if it is missing. It fills the GlobalSettings
        /// cache only when the cache is empty. There is no try here, so errors reach the caller's
        /// handler.
        /// </summary>
        private void ladujSciezkeDoPlikow()
        {
            if (Properties.Settings.Default.Conn.Length > 1)
            {
                string result = "";
                using (SqlConnection conn = new SqlConnection(Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn)))
                {
                    String query = $"SELECT Wartosc FROM [dbo].[__welrobex_Parametry] WHERE Aplikacja = 'i-OrderFromEDI nexo' AND Nazwa = 'OrderGlobalSetings' ";
                    conn.Open();
                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        try
                        {
                            using (SqlDataReader dr = command.ExecuteReader())
                            {
                                if (dr.HasRows)
                                {
                                    while (dr.Read())
                                    {
                                        result = dr["Wartosc"].ToString();
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    if (result!="")
                    {
                        OrderSetingsGlobal ustawienia = JsonConvert.DeserializeObject<OrderSetingsGlobal>(Szyfrowanie.Deszyfrujv2(result));
                        Properties.Settings.Default.Zrodlo = ustawienia.SciezkaZamowien;
                        // An empty value or the literal "{}" is not created as a folder, but it is
                        // still copied into Archiwum below.
                        if (!string.IsNullOrEmpty(ustawienia.ObslugaWczytania.NazwaFolderu) && ustawienia.ObslugaWczytania.NazwaFolderu != "{}" && !Directory.Exists(ustawienia.ObslugaWczytania.NazwaFolderu))
                        {
                            Directory.CreateDirectory(ustawienia.ObslugaWczytania.NazwaFolderu);
                        }
                        Properties.Settings.Default.Archiwum = ustawienia.ObslugaWczytania.NazwaFolderu;
                        if (Properties.Settings.Default.GlobalSettings.Length <= 1)
                        {
                            Properties.Settings.Default.GlobalSettings = result;
                        }

                        Properties.Settings.Default.Save();
                    }
                    
                }

            }
        }
        /// <summary>
        /// Adds theme names in ID order 0 to Count-1. An ID missing from that range adds a null
        /// item.
        /// </summary>
        private void ladujTheme()
        {
            ThemeClass.ladujListe();
            for (int i = 0; i < ThemeClass.listTheme.Count; i++)
            {
                radTheme.Items.Add(ThemeClass.listTheme.Where(x => x.ID == i).Select(x => x.Name).FirstOrDefault());
            }
        }

        /// <summary>
        /// Opens the connection dialog, prefilled when a user is stored, and saves the new
        /// encrypted values on OK. It then ends any Sfera session, so the next ZalogujDoSfery
        /// starts with the new parameters, and rechecks the license. Errors are swallowed.
        /// </summary>
        private void radPolaczenieSQL_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            try
            {
                if (Properties.Settings.Default.User.Length > 1)
                {

                    ParametryPolaczeniaNexo addConn = new ParametryPolaczeniaNexo(Properties.Settings.Default.Conn, Properties.Settings.Default.User);
                    addConn.Owner = Application.Current.MainWindow;
                    addConn.ShowDialog();

                    if (addConn.DialogResult != null)
                    {
                        if ((bool)addConn.DialogResult)
                        {
                            Properties.Settings.Default.Conn = addConn.Get_Connection;
                            Properties.Settings.Default.User = addConn.Get_User;
                            Properties.Settings.Default.Save();
                        }
                    }
                }
                else
                {
                    ParametryPolaczeniaNexo addConn = new ParametryPolaczeniaNexo();
                    addConn.Owner = Application.Current.MainWindow;
                    addConn.ShowDialog();

                    if (addConn.DialogResult != null)
                    {
                        if ((bool)addConn.DialogResult)
                        {
                            Properties.Settings.Default.Conn = addConn.Get_Connection;
                            Properties.Settings.Default.User = addConn.Get_User;
                            Properties.Settings.Default.Save();
                        }
                    }
                }
                // Runs even when the dialog was cancelled.
                NexoHelperClass.Core.NexoHelperClass.ZakonczSfere();
                if (SprawdzLicencje(true))
                {
                    if (SprawdzCzyDemo())
                    {
                        if (SprawdzIleZostalo() == 0) UstawStatus("Licencja demo wygasła");
                        else UstawStatus("Licencja demo ograniczona do 5 dokumentów");
                    }
                    else
                    {
                        UstawStatus("Licencja pełna");

                    }
                }
            }
            catch { }
        }
        private void radUstawieniaGlobalne_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            try
            {
                Ustawienia ustaw = new Ustawienia();
                ustaw.Owner = Application.Current.MainWindow;
                ustaw.ShowDialog();
                // Reloads the folder paths, because the dialog may have changed the global
                // settings row.
                ladujSciezkeDoPlikow();
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
        }
        private void radUstawieniaDodaj_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // The customer dialog opens only after a working Sfera login.
            if (ZalogujDoSfery())
            {
                Kontrahenci kontr = new Kontrahenci();
                kontr.Owner = Application.Current.MainWindow;
                kontr.ShowDialog();
            }
        }
        /// <summary>
        /// Finds the clicked menu header by name in the cached local list and opens that user's
        /// settings dialog when its id is above 0. The "Dodaj nowy" item is skipped. On failure,
        /// for example when the cache is null, the cache is rebuilt from the database.
        /// </summary>
        private void radUstawieniaLokalne_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            try
            {
                if (ZalogujDoSfery())
                {
                    RadMenuItem klikMenu = (RadMenuItem)e.OriginalSource;
                    string nazwa = klikMenu.Header.ToString();
                    if (nazwa != "Dodaj nowy")
                    {
                        LocalMenu wybrany = JsonConvert.DeserializeObject<List<LocalMenu>>(Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.LocalSettings)).FirstOrDefault(x => x.Nazwa == nazwa);
                        int idUsera = wybrany != null ? wybrany.IDusera : 0;
                        if (idUsera > 0)
                        {
                            Ustawienia ustaw = new Ustawienia(idUsera, nazwa, wybrany.NIP);
                            ustaw.Owner = Application.Current.MainWindow;
                            ustaw.ShowDialog();

                        }
                    }
                }


            }
            catch
            {
                ladujUstawieniaLokalne();
            }
        }
        /// <summary>
        /// Shows the host window in the taskbar and disposes the tray icon when that window closes.
        /// It then runs RunLog on a worker thread and, once it finishes, hides the SQL connection
        /// menu if Sfera is running.
        /// </summary>
        private async void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Window win = this.ParentOfType<Window>();
                if (win != null)
                {
                    win.ShowInTaskbar = true;
                    win.Title = mainWindow.Header.ToString();
                    // Without this, the tray icon would stay after the window closes.
                    win.Closed += (s, a) => { if (ni != null) ni.Dispose(); };
                }
                await Task.Run(() =>
                {
                    RunLog();
                });
                if (NexoHelperClass.Core.NexoHelperClass.CzySferaUruchomiona())
                {
                    radPolaczenieSQL.Visibility = Visibility.Collapsed;
                }

            }
            catch { }
        }
        /// <summary>
        /// Yes hides the window to the tray and cancels the close. No closes it for good. With
        /// closeApp false, as set by ExitApplication, nothing is asked, hidden or cancelled and the
        /// close goes ahead.
        /// </summary>
        private void mainWindow_PreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            if (!CzyZamknieto && closeApp)
            {
                var Odpowiedz = MessageBox.Show("Czy chcesz aby aplikacja działała w tle?", "Zamykanie", MessageBoxButton.YesNo);
                if (Odpowiedz == MessageBoxResult.Yes)
                {
                    if (closeApp)
                    {

                        Window win = this.ParentOfType<Window>();
                        if (win != null)
                        {
                            win.ShowInTaskbar = false;
                            win.Hide();
                            e.Cancel = true;
                        }
                    }
                }
                else if (Odpowiedz == MessageBoxResult.No)
                {
                    CzyZamknieto = true;
                    if (closeApp)
                    {
                        Window win = this.ParentOfType<Window>();
                        if (win != null)
                        {
                            win.ShowInTaskbar = false;
                            // This Close runs PreviewClosed again. CzyZamknieto was set just
                            // before, so no second prompt appears.
                            win.Close();

                            e.Cancel = false;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// closeApp must be false before Close, so that mainWindow_PreviewClosed lets the close go
        /// through without asking.
        /// </summary>
        private void ExitApplication(Object sender, EventArgs e)
        {
            Window win = this.ParentOfType<Window>();
            if (win != null)
            {
                win.ShowInTaskbar = false;
                win.Hide();
                closeApp = false;
                win.Close();
            }
        }
        /// <summary>
        /// Reads the license and shows its details in the About dialog, or an alert when no license
        /// row exists.
        /// </summary>
        private void radMenuLicencjaLicencja_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            string conn = Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn);
            if (conn.Length > 0)
            {
                string nip = Nexo.DajNIP(conn);
                string program = Properties.Settings.Default.Nazwa;
                string wersja = Properties.Settings.Default.Wersja;
                string nazwa = Nexo.DajNazwe(conn);

                Licencja lic = new Licencja(nip, program, wersja);

                if (lic.WczytajDaneLicencjiDB(conn))
                {
                    // Takes the first ten characters of the culture-formatted expiry date and
                    // time. That is the date part when the short date is ten characters long, as
                    // with dd.MM.yyyy.
                    About okno = new About(nazwa, program + " " + wersja, lic.Dystrybutor, lic.DajNrLicencji, Convert.ToString(lic.DajIloscStanowisk), Convert.ToString(lic.DataWaznosci).Substring(0, 10), lic.DajTypLicencji);
                    okno.Owner = this;
                    okno.ShowDialog();
                }
                else RadWindow.Alert(new DialogParameters { Header = "Błąd Licencji", Content = "Brak aktywnej licencji. \nUżyj opcji Pobierz i Wczytaj" });

            }

        }
        /// <summary>
        /// Shows the license download dialog with the current number. If a license string comes
        /// back, it is saved to the database. The license is then read again and the labels and
        /// controls updated. The header is reset in finally.
        /// </summary>
        private void radMenuLicencjaPobierz_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            try
            {
                string conn = Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn);
                if (conn.Length > 1)
                {
                    string nip = Nexo.DajNIP(conn);
                    string program = Properties.Settings.Default.Nazwa;
                    string wersja = Properties.Settings.Default.Wersja;
                    string nazwa = Nexo.DajNazwe(conn);
                    Licencja lic = new Licencja(nip, program, wersja);
                    // The result is ignored. A missing license just leaves the number empty for
                    // the dialog.
                    lic.WczytajDaneLicencjiDB(conn);
                    LicencjaDla licen = new LicencjaDla();
                    licen.NrLicencji = lic.DajNrLicencji;
                    licen.Program = program;
                    licen.Wersja = wersja;
                    licen.Klient = nazwa;
                    licen.NIP = nip;
                    licen.Owner = Application.Current.MainWindow;
                    licen.ShowDialog();
                    if (licen != null && licen.Licencja != null && licen.Licencja.Length > 0)
                    {
                        lic.ZapiszLicencjeDB(conn, program, wersja, licen.CzyDemo, licen.Licencja, licen.DataWaznosci, licen.IleStanowisk, licen.NrLicencji, licen.DaneDystrybutora, 4);
                        radMenuKupLicencje.IsEnabled = true;
                    }
                    // Re-read after a possible save, so the labels reflect what the database now
                    // holds.
                    if (lic.WczytajDaneLicencjiDB(conn) && lic.DataWaznosci >= DateTime.Today)
                    {

                        ladujSciezkeDoPlikow();
                        if (SprawdzCzyDemo())
                        {
                            lblLicencja.Content = "Licencja demo do: " + lic.DataWaznosci.ToString("dd-MM-yyyy");
                            UstawStatus("Wersja demo ograniczona do 5 dokumentów");
                            ZablokujOdblokujElementy(SprawdzIleZostalo() > 0);
                        }
                        else
                        {

                            lblLicencja.Content = "Licencja do: " + lic.DataWaznosci.ToString("dd-MM-yyyy");
                            UstawStatus("Licencja bez ograniczeń");
                            radMenuPolacz.IsEnabled = true;
                            ZablokujOdblokujElementy(true);
                        }
                    }
                    else
                    {
                        lblLicencja.Content = "Licencja do: " + lic.DataWaznosci.ToString("dd-MM-yyyy");
                        UstawStatus("Licencja wygasła! Ważna do dnia: " + lic.DataWaznosci.ToString());
                        ZablokujOdblokujElementy(false);

                    }


                }
            }
            catch (Exception ex)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Header = $"Pobranie licencji()",
                    Content = $"Błąd:{ex.Message}\nŚlad:{ex.StackTrace}"
                });
            }
            finally
            {
                mainWindow.Header = Properties.Settings.Default.Nazwa + " " + Properties.Settings.Default.Wersja;
            }
        }
        /// <summary>
        /// Registers a purchase transaction with the license web service, using the stored Guid and
        /// the database NIP, then opens the default browser on a page for that transaction id. Any
        /// failure shows an alert.
        /// </summary>
        private void radMenuKupLicencje_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            try
            {
                string nip = Nexo.DajNIP(Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn));

                // Nothing is done when no NIP could be read.
                if (nip != "")
                {
                    string Nr = Properties.Settings.Default.Guid.ToString();
                    string program = Properties.Settings.Default.Nazwa;
                    string wersja = Properties.Settings.Default.Wersja;
                    string dodatkowy = "";


                    DlaNexo_WPF.GenLicWS_v4.LicGen_v4 License = new DlaNexo_WPF.GenLicWS_v4.LicGen_v4();
                    Guid transakcja = License.StartTransakcji(Nr, nip, dodatkowy, "");

                    System.Diagnostics.Process.Start("https://licenses.example/Template/Main/" + transakcja.ToString());
                }
            }
            catch (Exception)
            {
                RadWindow.Alert(new DialogParameters { Header = "Brak rejestracji", Content = "\nWystąpił błąd rejestracji transakcji w systemie. \nSkontaktuj się z dostawcą oprogramowania" });
            }
        }
        /// <summary>
        /// Toggles on the menu header. Connecting needs a source folder and a valid license.
        /// Disconnecting ends Sfera and locks the controls. Errors are swallowed.
        /// </summary>
        private async void radMenuPolacz_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            try
            {
                if (radMenuPolacz.Header.ToString() == "Połącz")
                {
                    if (Properties.Settings.Default.Zrodlo.Length > 1)
                    {
                        if (SprawdzLicencje(true))
                        {
                            ZablokujOdblokujElementy(false);

                            // The slow start runs off the UI thread. The second call below only
                            // confirms the result, and it returns true at once when Sfera is
                            // already running.
                            await Task.Run(() => ZalogujDoSfery());
                            if (ZalogujDoSfery())
                            {
                                radMenuPolacz.Header = "Rozłącz";
                                ZablokujOdblokujElementy(true);
                            }
                        }
                        else
                        {
                            UstawStatus("Brak licencji");
                        }
                    }
                    else
                    {
                        UstawStatus("Ustaw parametry globalne ");
                    }
                }
                else
                {
                    
                    radMenuPolacz.Header = "Połącz";
                    NexoHelperClass.Core.NexoHelperClass.ZakonczSfere();
                    // Stops any status animation that is still running.
                    status = false;

                    UstawStatus("Brak połączenia ze Sferą !");
                    ZablokujOdblokujElementy(false);
                    radMenuPolacz.IsEnabled = true;
                }
            }
            catch (Exception)
            {

            }

        }
        /// <summary>
        /// Opens the customer dialog when a connection string is stored, and shows any error in a
        /// message box.
        /// </summary>
        private void radMenuKlienta_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            try
            {
                if (Properties.Settings.Default.Conn.Length > 0)
                {
                    Kontrahenci ustaw = new Kontrahenci();
                    ustaw.Owner = Application.Current.MainWindow;
                    ustaw.ShowDialog();
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "Błąd Button Globalne");
            }

        }

        /// <summary>
        /// Saves the chosen theme, then builds a new MainWindow, whose constructor applies the
        /// theme and runs the license checks again. It copies size, position, state and status text
        /// into it, closes this window through ExitApplication without a prompt, and shows the new
        /// one. The new window creates its own tray icon.
        /// </summary>
        private void radTheme_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            RadMenuItem menu = (RadMenuItem)e.OriginalSource;
            string nazwa = menu.Header.ToString();
            // FirstOrDefault gives null when no theme has that name, and null is saved as it is.
            Properties.Settings.Default.Theme = ThemeClass.listTheme.Where(x => x.Name == nazwa).Select(x => x.Theme).FirstOrDefault();

            Properties.Settings.Default.Save();
            MainWindow mainWindow = new MainWindow();
            mainWindow.Width = this.mainWindow.Width;
            mainWindow.Height = this.mainWindow.Height;
            mainWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            mainWindow.Left = this.mainWindow.Left;
            mainWindow.Top = this.mainWindow.Top;

            mainWindow.lblStatus.Content = lblStatus.Content;

            if (this.mainWindow.WindowState == WindowState.Maximized)
            {
                mainWindow.WindowState = WindowState.Maximized;
            }

            ExitApplication(new object(), new EventArgs());
            mainWindow.Show();

        }
    }
}
