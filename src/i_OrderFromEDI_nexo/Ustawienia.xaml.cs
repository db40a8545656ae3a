/*
 * A settings window edits either the shared order-import settings or the settings of one customer,
 * depending on which constructor built it. It stores them as encrypted JSON rows in a SQL
 * parameters table. Each constructor loads the matching row, decrypts and deserializes it or
 * builds defaults, and hands the object to the property grid, which edits it in place. The save
 * and delete handlers look the row id up again, then UPDATE, INSERT or DELETE it, and copy the
 * shared settings into the application's user settings. In shared mode, saving also adds or
 * removes a Windows startup entry.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows;
using Telerik.Windows.Controls;
using PomocneECOD.OrderGlobals;
using PomocneECOD.OrdersKlienta;
using NexoHelperClass.Core;
using InsERT.Moria.ModelDanych;

namespace i_OrderFromEDI_nexo
{
    /// <summary>
    /// Logika interakcji dla klasy Ustawienia.xaml
    /// </summary>
    public partial class Ustawienia : RadWindow
    {
        /// <summary>
        /// False for the shared-settings window and set to true by the customer constructor. Both
        /// click handlers branch on it to choose which object and which rows they work with.
        /// </summary>
        bool lokalnie = false;
        /// <summary>
        /// Holds the shared settings. The property grid edits this instance directly, so the save
        /// handler serializes whatever the user changed here.
        /// </summary>
        OrderSetingsGlobal global = new OrderSetingsGlobal();
        /// <summary>
        /// Customer settings edited through the grid in customer mode; the parameterless
        /// constructor never replaces this default instance.
        /// </summary>
        OrderSetingsKlienta local = new OrderSetingsKlienta();
        /// <summary>
        /// Customer id used as id_usera in the customer queries and INSERT. It stays -1 in shared
        /// mode, where it is not read.
        /// </summary>
        int _idWybranegoKlienta = -1;
        /// <summary>
        /// Copy of the constructor's nip argument. On INSERT it goes into the Nazwa column, and it
        /// is added to the customer menu list.
        /// </summary>
        string _nip;
        /// <summary>
        /// Copy of the constructor's customer name. On INSERT it goes into the UserName column and
        /// into the customer menu list.
        /// </summary>
        string _nazwa;

        public Ustawienia()
        {
            // Set before InitializeComponent so the window's controls are created with the saved
            // theme.
            StyleManager.ApplicationTheme = Properties.Settings.Default.Theme;
            InitializeComponent();
            string stan = "";
            // The connection string is stored encrypted in the settings and decrypted each time it
            // is used.
            using (SqlConnection conn = new SqlConnection(Pomocne.Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn)))
            {
                // Shared settings are found by application name and the fixed Nazwa value only,
                // not by user.
                string query = "SELECT Wartosc FROM [dbo].[__welrobex_Parametry] WHERE Aplikacja = @aplikacja AND Nazwa = 'OrderGlobalSetings' ";
                // Opened outside the try, so a connection failure is not swallowed like a query
                // error; it leaves the constructor as an exception.
                conn.Open();
                using (SqlCommand command = new SqlCommand(query, conn))
                {
                    command.Parameters.AddWithValue("@aplikacja", Properties.Settings.Default.Nazwa);
                    try
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    // If several rows match, the loop keeps the last value read.
                                    stan = reader["Wartosc"].ToString();
                                }

                            }
                        }
                    }
                    catch (SqlException)
                    {
                    }
                }
            }
            // A swallowed SQL error leaves stan empty, so a failed read looks the same as no saved
            // row, and defaults are shown.
            if (stan != "")
            {
                // The stored value is encrypted JSON, so it is decrypted before deserializing.
                global = JsonConvert.DeserializeObject<OrderSetingsGlobal>(Pomocne.Szyfrowanie.Deszyfrujv2(stan));
                propertyGrid.Item = global;
            }
            else
            {
                // The nested sections are created here so the grid and the save checks, such as
                // ILNPodmiotu.ILN, find non-null objects.
                global = new OrderSetingsGlobal()
                {
                    ILNPodmiotu = new PomocneECOD.OrderGlobals.ILNPodmiotu(),
                    ObslugaBledow = new PomocneECOD.OrderGlobals.Bledy(),
                    ObslugaWczytania = new Wczytanie(),
                    FormyPlatnosci = new FormyPlatnosci(),
                    ObslugaWyszukiwania = new PomocneECOD.OrderGlobals.WyszukiwanieILN()
                    {
                        PoleWlasne = new UstawPoleWlasne()
                    }
                };
                propertyGrid.Item = global;
            }
        }
        /// <summary>
        /// Customer mode loads the row for idKlienta or builds defaults. Unlike the shared
        /// constructor, it does not set the application theme.
        /// </summary>
        public Ustawienia(int idKlienta, string nazwa, string nip)
        {
            _idWybranegoKlienta = idKlienta;
            _nazwa = nazwa;
            _nip = nip;
            try
            {
                InitializeComponent();
                // Set right after InitializeComponent and before any query, so the handlers work
                // in customer mode even if loading fails.
                this.lokalnie = true;
                string stan = "";
                using (SqlConnection conn = new SqlConnection(Pomocne.Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn)))
                {
                    // Any row for this id_usera and application matches, except the shared
                    // settings row, which is written with id_usera 1.
                    string query = "SELECT Wartosc FROM [dbo].[__welrobex_Parametry] WHERE id_usera = @idUsera AND Aplikacja = @aplikacja AND Nazwa != 'OrderGlobalSetings'";
                    // A connection failure here is not an SqlException from the reader. It reaches
                    // the outer catch and its message box.
                    conn.Open();
                    using (SqlCommand command = new SqlCommand(query, conn))
                    {
                        command.Parameters.AddWithValue("@idUsera", idKlienta);
                        command.Parameters.AddWithValue("@aplikacja", Properties.Settings.Default.Nazwa);
                        try
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        // With several matching rows for this customer, the last
                                        // value read wins.
                                        stan = reader["Wartosc"].ToString();
                                    }
                                }
                            }
                        }
                        catch (SqlException)
                        {
                        }
                    }
                }
                if (stan != "")
                {
                    // Stored settings keep the NIP they were saved with; the nip argument is used
                    // only for new defaults.
                    local = JsonConvert.DeserializeObject<OrderSetingsKlienta>(Pomocne.Szyfrowanie.Deszyfrujv2(stan));
                    propertyGrid.Item = local;
                    // The header shows the customer name only when saved settings exist.
                    ustawieniaWindow.Header = "Ustawienia dla " + nazwa;
                }
                else
                {
                    // Defaults: ZK document type, items matched by barcode, no price type, and
                    // original order number, order date and remarks field switched on. Every
                    // nested section is created so that the grid can show it.
                    local = new OrderSetingsKlienta()
                    {
                        TypDokumentu = NexoTypDokumentu.ZK,
                        ObslugaDuplikatow = new Duplikaty(),
                        ILN = new PomocneECOD.OrdersKlienta.WyszukiwanieILN(),
                        WyszukajTowarPo = NexoRozpoznajTowarPo.KodKreskowy,
                        TypCeny = TypCeny.brak,
                        CzyUstawiamyCeneZZamowienia = false,
                        OrderNumber = new OrderNumber()
                        {
                            CzyNumerOryginalu = true
                        },
                        VendorOrderNumber = new VendorOrderNumber(),
                        OrderDate = new OrderDate()
                        {
                            DataZamówienia = true
                        },
                        OrderTime = new UstawPoleWlasneiUwagi(),
                        ExpectedDeliveryDate = new ObslugaDeliveryDate()
                        {
                            CzyUstawicTerminRealizacji = false
                        },
                        ExpectedDeliveryTime = new UstawPoleWlasne(),
                        LatestDeliveryDate = new UstawPoleWlasne(),
                        LatestDeliveryTime = new UstawPoleWlasne(),
                        EarliestDeliveryDate = new UstawPoleWlasne(),
                        EarliestDeliveryTime = new UstawPoleWlasne(),
                        CollectionDate = new UstawPoleWlasne(),
                        CollectionTime = new UstawPoleWlasne(),
                        ContractNumber = new UstawPoleWlasne(),
                        ContractDate = new UstawPoleWlasne(),
                        DocumentExpirationDate = new UstawPoleWlasne(),
                        PromotionReference = new UstawPoleWlasneiUwagi(),
                        Remarks = new Remarks()
                        {
                            CzyPoleUwagi = true
                        },                       
                        Buyer = new Buyer(),
                        Invoicee = new Invoicee(),
                        DeliveryPoint = new DeliveryPoint(),
                        OrderedBy = new OrderedBy(),
                        Sender = new Sender(),
                        Receiver = new Receiver(),
                        BuyerItemCode = new UstawPoleWlasne(),
                        SupplierItemCode = new UstawPoleWlasne()
                    };
                    // Prefills the NIP so that the save check on a null NIP passes unless the user
                    // clears the field.
                    local.NIP = nip;
                    propertyGrid.Item = local;
                }
            }
            catch (Exception e)
            {
                // The window still opens after this message. If the failure came before the grid
                // got an object, the grid stays empty.
                MessageBox.Show("Błąd wczytania ustawień klienta: " + e.Message, "Komunikat", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Metoda zapisu ustawień
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
          
            // Any exception reaching this catch is shown and leaves the window open with nothing
            // further saved.
            try
            {
                // Shared mode requires an order path. The ILN check below only warns.
                if (!lokalnie)
                {
                    bool czyBrakSciezki = false;

                    if (global.SciezkaZamowien == null || global.SciezkaZamowien == "")
                    {
                        MessageBox.Show("Pole ścieżki zamówień nie może być puste", "Komunikat", MessageBoxButton.OK, MessageBoxImage.Warning);
                        // Only a missing path blocks saving, and the window stays open so the user
                        // can fill it in.
                        czyBrakSciezki = true;
                    }
                    // When CzySprawdzacILN is off, an empty ILN is accepted silently. When it is
                    // on, the warning is shown but saving still goes on.
                    if (global.ILNPodmiotu.ILN == null || global.ILNPodmiotu.ILN == "")
                    {
                        if (global.ILNPodmiotu.CzySprawdzacILN)
                        {
                            MessageBox.Show("Pole ILN podmiotu nie może być puste", "Komunikat", MessageBoxButton.OK, MessageBoxImage.Warning);
                            
                        }
                    }
                    
                    if (!czyBrakSciezki)
                    {
                        //dodanie i usunięcie programu do wczytywania zamówień z windows startup
                        try
                        {
                            // The value under the current user's Run key makes Windows start the
                            // executing assembly at logon. Deleting first and then setting leaves
                            // one entry that points to the current location.
                            if (global.StartZWindows)
                            {
                                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                                {
                                    try
                                    {
                                        // Throws when the value is absent, as on the first enable.
                                        // The empty catch lets delete-then-set work either way.
                                        key.DeleteValue("welrobex wczytywanie zamowien");
                                    }
                                    catch(Exception) { }
                                    key.SetValue("welrobex wczytywanie zamowien", Assembly.GetExecutingAssembly().Location);
                                }
                            }
                            else
                            {
                                try
                                {
                                    // Disabling removes the value. Any error, including an absent
                                    // value, is swallowed so the database save still runs.
                                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                                    {
                                        key.DeleteValue("welrobex wczytywanie zamowien");
                                    }
                                }
                                catch(Exception) { }
                            }                           
                        }
                        catch (Exception)
                        {
                        }
                        // Receives the id of the existing shared row, or stays empty so that
                        // INSERT is chosen.
                        string stan = "";
                        using (SqlConnection conn = new SqlConnection(Pomocne.Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn)))
                        {
                            string query = "SELECT id_parametru FROM [dbo].[__welrobex_Parametry] WHERE Aplikacja = @aplikacja AND Nazwa = 'OrderGlobalSetings' ";
                            // A connection failure here goes to the outer catch and leaves the
                            // window open. The startup entry has already been changed by then.
                            conn.Open();
                            using (SqlCommand command = new SqlCommand(query, conn))
                            {
                                command.Parameters.AddWithValue("@aplikacja", Properties.Settings.Default.Nazwa);
                                try
                                {
                                    using (SqlDataReader reader = command.ExecuteReader())
                                    {
                                        if (reader.HasRows)
                                        {
                                            while (reader.Read())
                                            {
                                                stan = reader["id_parametru"].ToString();   //id_parametru
                                            }

                                        }
                                    }
                                }
                                catch (SqlException e1)
                                {
                                    MessageBox.Show("Błąd zapisu ustawień: " + e1.Message, "Komunikat", MessageBoxButton.OK, MessageBoxImage.Error);
                                    // Returning here skips the write and the close, so the user
                                    // can retry.
                                    return;
                                }
                            }
                            string serializeGlobal = "";
                            try
                            {
                                serializeGlobal = JsonConvert.SerializeObject(global);
                            }
                            catch (Exception)
                            {
                                MessageBox.Show("Wystąpił błąd podczas serializacji ustawień globalnych \"serializeGlobal\"");
                                // Returning leaves the window open with nothing written.
                                return;
                            }
                            
                            // Chooses between UPDATE and INSERT. For example, "17" updates row 17,
                            // while an empty string (no row found) or any text that is not all
                            // digits leads to INSERT.
                            if (stan != "" && stan.All(char.IsDigit))
                            {
                                try
                                {
                                    // A digit string too large for int makes Convert throw. The
                                    // bare catch below swallows it, and the window then closes
                                    // without writing.
                                    int id = Convert.ToInt32(stan);
                                    string serializeGlobalEncoded = Pomocne.Szyfrowanie.Szyfrujv2(serializeGlobal);
                                    // An id of 0 writes nothing, but the window still closes.
                                    if (id > 0)
                                    {
                                        using (SqlCommand command = new SqlCommand())
                                        {
                                            command.Connection = conn;
                                            command.CommandType = CommandType.Text;
                                            // Only the Wartosc column changes; the row's user,
                                            // application and name stay as first inserted.
                                            command.CommandText = "UPDATE [dbo].[__welrobex_Parametry] SET Wartosc = @param1  WHERE id_parametru = @param2";
                                            command.Parameters.AddWithValue("@param1", serializeGlobalEncoded);
                                            command.Parameters.AddWithValue("@param2", id);
                                            try
                                            {
                                                command.ExecuteNonQuery();
                                            }
                                            catch (SqlException ex)
                                            {
                                                MessageBox.Show("Błąd zapisu ustawień: " + ex.Message, "Komunikat", MessageBoxButton.OK, MessageBoxImage.Error);
                                                return;
                                            }
                                            // The local copy is written only after the UPDATE
                                            // succeeded.
                                            Properties.Settings.Default.GlobalSettings = serializeGlobalEncoded;
                                            // Persists the encrypted copy so the shared settings
                                            // are also available from the application's own
                                            // settings.
                                            Properties.Settings.Default.Save();
                                        }
                                    }
                                }
                                catch
                                {
                                    // ignored.
                                }
                            }
                            else  // wstawienie nowego wpisu do bazy danych
                            {
                                // Uses the same encryption as the UPDATE path, so the stored row
                                // and the local copy hold the same text.
                                string serializeGlobalEncoded = Pomocne.Szyfrowanie.Szyfrujv2(serializeGlobal);

                                using (SqlCommand command = new SqlCommand())
                                {
                                    command.Connection = conn;
                                    command.CommandType = CommandType.Text;
                                    command.CommandText = @"INSERT INTO [__welrobex_Parametry] ([id_usera] ,[Aplikacja] ,[UserName],[Nazwa],[Wartosc]) 
                                                VALUES(@param1,@param2,@param3,@param4,@param5)";
                                    // The row is always written with id_usera 1, a fixed
                                    // application name and a fixed user name. The read queries
                                    // filter by Properties.Settings.Default.Nazwa, so they find
                                    // this row only when that setting holds the same application
                                    // name.
                                    command.Parameters.AddWithValue("@param1", 1);
                                    command.Parameters.AddWithValue("@param2", "i-OrderFromEDI nexo");
                                    command.Parameters.AddWithValue("@param3", "admin");
                                    // This Nazwa value is what the shared-mode queries look for
                                    // and what the customer-mode queries exclude.
                                    command.Parameters.AddWithValue("@param4", "OrderGlobalSetings");
                                    command.Parameters.AddWithValue("@param5", serializeGlobalEncoded);
                                    try
                                    {
                                        command.ExecuteNonQuery();
                                    }
                                    catch (SqlException ex)
                                    {
                                        MessageBox.Show("Błąd zapisu ustawień: " + ex.Message, "Komunikat", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }
                                    // As in the UPDATE path, the local copy is written only after
                                    // the INSERT succeeded.
                                    Properties.Settings.Default.GlobalSettings = serializeGlobalEncoded;
                                    Properties.Settings.Default.Save();
                                }
                            }
                        }
                        // A failed lookup, UPDATE or INSERT shows its error and returns before
                        // this, so the window stays open.
                        ustawieniaWindow.Close();
                    }
                }
                else // ustawinia lokalne dla poszczególnego klienta
                {
                    // Only null is rejected, so an empty NIP string passes and is saved.
                    if (local.NIP == null)
                    {
                        MessageBox.Show("Pole NIP nie może być puste", "Komunikat", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        // Serialized and encrypted before any database access. An error here
                        // reaches the outer catch and leaves the window open.
                        string serializeLocal = Pomocne.Szyfrowanie.Szyfrujv2(JsonConvert.SerializeObject(local));

                        string stan = "";
                        using (SqlConnection conn = new SqlConnection(Pomocne.Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn)))
                        {
                            // Finds the customer's row by id_usera. With several matches, the last
                            // id read is used.
                            string query = "SELECT id_parametru FROM [dbo].[__welrobex_Parametry] WHERE Aplikacja = @aplikacja AND id_usera = @idUsera AND Nazwa != 'OrderGlobalSetings' ";
                            conn.Open();
                            using (SqlCommand command = new SqlCommand(query, conn))
                            {
                                command.Parameters.AddWithValue("@aplikacja", Properties.Settings.Default.Nazwa);
                                command.Parameters.AddWithValue("@idUsera", _idWybranegoKlienta);
                                try
                                {
                                    using (SqlDataReader reader = command.ExecuteReader())
                                    {
                                        if (reader.HasRows)
                                        {
                                            while (reader.Read())
                                            {
                                                stan = reader["id_parametru"].ToString();   //id_parametru
                                            }

                                        }
                                    }
                                }
                                catch (SqlException e1)
                                {
                                    MessageBox.Show("Błąd zapisu ustawień: " + e1.Message, "Komunikat", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }
                            }

                            // Same UPDATE-or-INSERT choice as in shared mode, keyed on the
                            // customer's id_usera.
                            if (stan != "" && stan.All(char.IsDigit))
                            {
                                try
                                {
                                    int id = Convert.ToInt32(stan);
                                    // Unlike shared mode, an UPDATE here leaves the application
                                    // settings and the customer menu untouched.
                                    if (id > 0)
                                    {
                                        using (SqlCommand command = new SqlCommand())
                                        {
                                            command.Connection = conn;
                                            command.CommandType = CommandType.Text;
                                            command.CommandText = "UPDATE [dbo].[__welrobex_Parametry] SET Wartosc = @param1  WHERE id_parametru = @param2";
                                            command.Parameters.AddWithValue("@param1", serializeLocal);
                                            command.Parameters.AddWithValue("@param2", id);
                                            try
                                            {
                                                command.ExecuteNonQuery();
                                            }
                                            catch (SqlException ex)
                                            {
                                                MessageBox.Show("Błąd zapisu ustawień: " + ex.Message, "Komunikat", MessageBoxButton.OK, MessageBoxImage.Error);
                                                return;
                                            }
                                        }
                                    }
                                }
                                catch { }
                            }                            
                            else    // wstawienie nowego wpisu do bazy danych
                            {
                                using (SqlCommand command = new SqlCommand())
                                {
                                    command.Connection = conn;
                                    command.CommandType = CommandType.Text;
                                    command.CommandText = @"INSERT INTO [__welrobex_Parametry] ([id_usera] ,[Aplikacja] ,[UserName],[Nazwa],[Wartosc]) 
                                                VALUES(@param1,@param2,@param3,@param4,@param5)";

                                    // id_usera is the customer id, and Nazwa receives the NIP
                                    // passed to the constructor, not the NIP now shown in the
                                    // grid.
                                    command.Parameters.AddWithValue("@param1", _idWybranegoKlienta);
                                    command.Parameters.AddWithValue("@param2", Properties.Settings.Default.Nazwa);
                                    command.Parameters.AddWithValue("@param3", _nazwa);
                                    command.Parameters.AddWithValue("@param4", _nip);
                                    command.Parameters.AddWithValue("@param5", serializeLocal);
                                    try
                                    {
                                        command.ExecuteNonQuery();
                                        // LocalSettings holds the encrypted JSON list of customers
                                        // that have their own settings. A value of length 0 or 1
                                        // counts as no list, so a new one-entry list is started.
                                        // Otherwise the stored list is decrypted, extended and
                                        // encrypted again.
                                        if (Properties.Settings.Default.LocalSettings.Length > 1)  // dodanie nowego klienta do listy konfigurowalnych
                                        {
                                            List<LocalMenu> menu = JsonConvert.DeserializeObject<List<LocalMenu>>(Pomocne.Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.LocalSettings));
                                            // Runs only after an INSERT, so each new row for a
                                            // customer adds one menu entry; updates never reach
                                            // this point.
                                            menu.Add(new LocalMenu() { IDusera = this._idWybranegoKlienta, Nazwa = this._nazwa, NIP = this._nip });
                                            string serializedLocal = JsonConvert.SerializeObject(menu);                                           
                                            Properties.Settings.Default.LocalSettings = Pomocne.Szyfrowanie.Szyfrujv2(serializedLocal);
                                            Properties.Settings.Default.Save();
                                        }
                                        else
                                        {
                                            string serializedLocal = JsonConvert.SerializeObject(new List<LocalMenu>() { new LocalMenu() { IDusera = this._idWybranegoKlienta, Nazwa = this._nazwa, NIP = this._nip } });                                           
                                            Properties.Settings.Default.LocalSettings = Pomocne.Szyfrowanie.Szyfrujv2(serializedLocal);
                                            Properties.Settings.Default.Save();
                                        }
                                    }
                                    catch (SqlException ex)
                                    {
                                        // Only ExecuteNonQuery raises SqlException here, so on
                                        // this path no row was inserted and the menu is unchanged.
                                        MessageBox.Show("Błąd zapisu ustawień: " + ex.Message, "Komunikat", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }
                                }
                            }
                        }
                        // Closes after the database step. An SQL error shows its message and
                        // returns before this.
                        ustawieniaWindow.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches everything not handled inside, such as a failure to open a connection,
                // because conn.Open sits outside the inner catches.
                MessageBox.Show("Błąd zapisu ustawień: " + ex.Message, "Komunikat", MessageBoxButton.OK, MessageBoxImage.Error);
            }
           
        }  
        /// <summary>
        /// Metoda usuwania  ustawień
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            
            // Any exception not caught inside is shown and leaves the window open.
            try
            {
                // Shared mode removes the shared row and marks the local copy as cleared.
                if (!lokalnie)
                {
                    string stan = "";
                    using (SqlConnection conn = new SqlConnection(Pomocne.Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn)))
                    {
                        string query = "SELECT id_parametru FROM [dbo].[__welrobex_Parametry] WHERE Aplikacja = @aplikacja AND Nazwa = 'OrderGlobalSetings' ";
                        conn.Open();
                        using (SqlCommand command = new SqlCommand(query, conn))
                        {
                            command.Parameters.AddWithValue("@aplikacja", Properties.Settings.Default.Nazwa);
                            try
                            {
                                using (SqlDataReader reader = command.ExecuteReader())
                                {
                                    if (reader.HasRows)
                                    {
                                        while (reader.Read())
                                        {
                                            stan = reader["id_parametru"].ToString();   //id_parametru
                                        }

                                    }
                                }
                            }
                            catch (SqlException e1)
                            {
                                MessageBox.Show("Błąd usuwania ustawień: " + e1.Message, "Komunikat", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }
                        // When no row is found, stan is empty, deletion is skipped, and the window
                        // still closes.
                        if (stan != "" && stan.All(char.IsDigit))
                        {
                            try
                            {
                                int id = Convert.ToInt32(stan);
                                if (id > 0)
                                {
                                    using (SqlCommand command = new SqlCommand())
                                    {
                                        command.Connection = conn;
                                        command.CommandType = CommandType.Text;
                                        // Removes exactly the row whose id was read above.
                                        command.CommandText = "DELETE [dbo].[__welrobex_Parametry] WHERE id_parametru = @param1";
                                        command.Parameters.AddWithValue("@param1", id);
                                        try
                                        {
                                            command.ExecuteNonQuery();
                                        }
                                        catch (SqlException ex)
                                        {
                                            MessageBox.Show("Błąd usuwania ustawień: " + ex.Message, "Komunikat", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return;
                                        }
                                        // "0" replaces the encrypted settings once the row is
                                        // gone.
                                        Properties.Settings.Default.GlobalSettings = "0";
                                        Properties.Settings.Default.Save();
                                    }
                                }
                            }
                            catch
                            {
                                // ignored.
                            }
                        }
                        // Reached whether or not a row existed, unless an SQL error returned
                        // earlier.
                        ustawieniaWindow.Close();
                    }
                }
                else
                {
                    // A null NIP shows an alert and keeps the window open; an empty string goes on
                    // to the contractor search.
                    if (local.NIP == null)
                    {
                        RadWindow.Alert(new DialogParameters { Content = "Pole NIP nie może być puste"});
                    }
                    else
                    {
                        // The NIP now in the grid must belong to a contractor, but the row removed
                        // is always the one of the customer this window was opened for.
                        Podmiot kontrahent = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(local.NIP, NexoRozpoznajKontrahentaPo.NIP);
                        // When no contractor matches, NIP is null and the alert below is shown
                        // instead of deleting anything.
                        if (kontrahent.NIP != null)
                        {
                            string stan = "";
                            using (SqlConnection conn = new SqlConnection(Pomocne.Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn)))
                            {
                                // Same customer lookup as in saving; the last matching id is the
                                // one deleted.
                                string query = "SELECT id_parametru FROM [dbo].[__welrobex_Parametry] WHERE Aplikacja = @aplikacja AND id_usera = @idUsera AND Nazwa != 'OrderGlobalSetings' ";
                                conn.Open();
                                using (SqlCommand command = new SqlCommand(query, conn))
                                {
                                    command.Parameters.AddWithValue("@aplikacja", Properties.Settings.Default.Nazwa);
                                    command.Parameters.AddWithValue("@idUsera", _idWybranegoKlienta);
                                    try
                                    {
                                        using (SqlDataReader reader = command.ExecuteReader())
                                        {
                                            if (reader.HasRows)
                                            {
                                                while (reader.Read())
                                                {
                                                    stan = reader["id_parametru"].ToString();   //id_parametru
                                                }

                                            }
                                        }
                                    }
                                    catch (SqlException e1)
                                    {
                                        MessageBox.Show("Błąd usuwania ustawień: " + e1.Message, "Komunikat", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }
                                }
                                if (stan != "" && stan.All(char.IsDigit))
                                {
                                    try
                                    {
                                        // As in saving, an id too large for int is swallowed, and
                                        // the window still closes.
                                        int id = Convert.ToInt32(stan);
                                        if (id > 0)
                                        {
                                            using (SqlCommand command = new SqlCommand())
                                            {
                                                command.Connection = conn;
                                                command.CommandType = CommandType.Text;
                                                command.CommandText = "DELETE [dbo].[__welrobex_Parametry] WHERE id_parametru = @param1";
                                                command.Parameters.AddWithValue("@param1", id);
                                                try
                                                {
                                                    // Deleting leaves the LocalSettings customer menu
                                                    // unchanged.
                                                    command.ExecuteNonQuery();
                                                }
                                                catch (SqlException ex)
                                                {
                                                    MessageBox.Show("Błąd usuwania ustawień: " + ex.Message, "Komunikat", MessageBoxButton.OK, MessageBoxImage.Error);
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // ignored.
                                    }
                                }
                                // Closes after a successful delete, or when no row existed.
                                ustawieniaWindow.Close();
                            }
                        }
                        else
                        {
                            // The window stays open so the user can correct the NIP.
                            RadWindow.Alert(new DialogParameters { Content = "Klient o numerze NIP: " + local.NIP + "\n Nie istenieje", Header = "Sprawdź NIP" });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Also covers connection failures and errors from the contractor search.
                MessageBox.Show("Błąd usuwania ustawień: " + ex.Message, "Komunikat", MessageBoxButton.OK, MessageBoxImage.Error);
            }
           
        }
    }
}
