// Stand-in of the DlaNexo_WPF library: the program's licence. It stands in for the licence server,
// which ALWAYS refuses: no licence is ever found or saved.
using System;

namespace DlaNexo_WPF
{
    /// <summary>
    /// The program's licence for the company with the given NIP. In the stand-in there is never a licence.
    /// </summary>
    public class Licencja
    {
        /// <summary>
        /// The parameters say whose licence is meant; the stand-in does not need them,
        /// because the answer is always the same (no licence).
        /// </summary>
        public Licencja(string nip, string program, string wersja)
        {
        }

        /// <summary>
        /// Expiry date; DateTime.MinValue without a licence.
        /// </summary>
        public DateTime DataWaznosci
        {
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// Without a licence the program is treated as the demo version.
        /// </summary>
        public bool CzyDemo
        {
            get { return true; }
        }

        public string Dystrybutor
        {
            get { return ""; }
        }

        public string DajNrLicencji
        {
            get { return ""; }
        }

        public string DajTypLicencji
        {
            get { return ""; }
        }

        public int DajIloscStanowisk
        {
            get { return 0; }
        }

        /// <summary>
        /// Loads the licence saved in the database. Always false: there is no licence.
        /// </summary>
        public bool WczytajDaneLicencjiDB(string conn)
        {
            return false;
        }

        /// <summary>
        /// Saves the licence in the database. The stand-in saves nothing and always returns false.
        /// </summary>
        public bool ZapiszLicencjeDB(string conn, string program, string wersja, bool czyDemo, string licencja, DateTime dataWaznosci, int ileStanowisk, string nrLicencji, string daneDystrybutora, int wersjaZapisu)
        {
            return false;
        }
    }
}
