// Zastępnik (stand-in) biblioteki DlaNexo_WPF: licencja programu. Zastępuje serwer licencji,
// który ZAWSZE odmawia: żadna licencja nie jest nigdy znajdowana ani zapisywana.
using System;

namespace DlaNexo_WPF
{
    /// <summary>
    /// Licencja programu dla firmy o danym NIP. W zastępniku licencji nigdy nie ma.
    /// </summary>
    public class Licencja
    {
        /// <summary>
        /// Parametry opisują, o czyją licencję chodzi; zastępnik ich nie potrzebuje,
        /// bo odpowiedź jest zawsze ta sama (brak licencji).
        /// </summary>
        public Licencja(string nip, string program, string wersja)
        {
        }

        /// <summary>
        /// Data ważności; bez licencji DateTime.MinValue.
        /// </summary>
        public DateTime DataWaznosci
        {
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// Bez licencji program jest traktowany jak wersja demo.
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
        /// Wczytuje licencję zapisaną w bazie. Zawsze false: licencji nie ma.
        /// </summary>
        public bool WczytajDaneLicencjiDB(string conn)
        {
            return false;
        }

        /// <summary>
        /// Zapisuje licencję w bazie. Zastępnik niczego nie zapisuje i zawsze zwraca false.
        /// </summary>
        public bool ZapiszLicencjeDB(string conn, string program, string wersja, bool czyDemo, string licencja, DateTime dataWaznosci, int ileStanowisk, string nrLicencji, string daneDystrybutora, int wersjaZapisu)
        {
            return false;
        }
    }
}
