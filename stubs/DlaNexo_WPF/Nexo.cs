// Zastępnik (stand-in) biblioteki DlaNexo_WPF: odczyt danych firmy i operatorów z bazy ERP
// (zastępnika InsERT, trzymanego w pamięci).
using System;
using System.Data.SqlClient;
using System.Linq;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;

namespace DlaNexo_WPF
{
    /// <summary>
    /// Dane firmy i operatorów z bazy wskazanej zwykłym łańcuchem połączenia SqlClient.
    /// </summary>
    public static class Nexo
    {
        /// <summary>
        /// NIP firmy z bazy; "" gdy łańcucha nie da się odczytać albo bazy nie ma.
        /// </summary>
        public static string DajNIP(string conn)
        {
            Baza baza = ZnajdzBaze(conn);
            return baza == null ? "" : baza.NIP ?? "";
        }

        /// <summary>
        /// Nazwa firmy z bazy; "" gdy łańcucha nie da się odczytać albo bazy nie ma.
        /// </summary>
        public static string DajNazwe(string conn)
        {
            Baza baza = ZnajdzBaze(conn);
            return baza == null ? "" : baza.Nazwa ?? "";
        }

        /// <summary>
        /// Login operatora o danym Id; null, gdy nie ma takiego operatora albo bazy.
        /// </summary>
        public static string DajLoginDla(int idOperatora, string conn)
        {
            Baza baza = ZnajdzBaze(conn);
            if (baza == null)
            {
                return null;
            }
            Uzytkownik operatorBazy = baza.Operatorzy.FirstOrDefault(o => o != null && o.Id == idOperatora);
            return operatorBazy == null ? null : operatorBazy.Login;
        }

        /// <summary>
        /// Baza wskazana przez Data Source i Initial Catalog albo null.
        /// </summary>
        private static Baza ZnajdzBaze(string conn)
        {
            if (string.IsNullOrWhiteSpace(conn))
            {
                return null;
            }
            SqlConnectionStringBuilder budowniczy;
            try
            {
                budowniczy = new SqlConnectionStringBuilder(conn);
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (FormatException)
            {
                return null;
            }
            if (string.IsNullOrEmpty(budowniczy.DataSource) || string.IsNullOrEmpty(budowniczy.InitialCatalog))
            {
                return null;
            }
            return Baza.Pobierz(budowniczy.DataSource, budowniczy.InitialCatalog);
        }
    }
}
