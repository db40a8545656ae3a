// Stand-in of the DlaNexo_WPF library: reads the company's and the operators' data from the ERP database
// (the InsERT stand-in, kept in memory).
using System;
using System.Data.SqlClient;
using System.Linq;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;

namespace DlaNexo_WPF
{
    /// <summary>
    /// Company and operator data from the database named by a plain SqlClient connection string.
    /// </summary>
    public static class Nexo
    {
        /// <summary>
        /// The company's NIP from the database; "" when the string cannot be read or the database does not exist.
        /// </summary>
        public static string DajNIP(string conn)
        {
            Baza baza = ZnajdzBaze(conn);
            return baza == null ? "" : baza.NIP ?? "";
        }

        /// <summary>
        /// The company's name from the database; "" when the string cannot be read or the database does not exist.
        /// </summary>
        public static string DajNazwe(string conn)
        {
            Baza baza = ZnajdzBaze(conn);
            return baza == null ? "" : baza.Nazwa ?? "";
        }

        /// <summary>
        /// Login of the operator with the given Id; null when there is no such operator or database.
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
        /// The database named by Data Source and Initial Catalog, or null.
        /// </summary>
        private static Baza ZnajdzBaze(string conn)
        {
            SqlConnectionStringBuilder budowniczy = CzytajPolaczenie(conn);
            if (budowniczy == null || string.IsNullOrEmpty(budowniczy.DataSource) || string.IsNullOrEmpty(budowniczy.InitialCatalog))
            {
                return null;
            }
            return Baza.Pobierz(budowniczy.DataSource, budowniczy.InitialCatalog);
        }

        /// <summary>
        /// The parsed connection string; null when it is empty or cannot be read.
        /// </summary>
        internal static SqlConnectionStringBuilder CzytajPolaczenie(string conn)
        {
            if (string.IsNullOrWhiteSpace(conn))
            {
                return null;
            }
            try
            {
                return new SqlConnectionStringBuilder(conn);
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
