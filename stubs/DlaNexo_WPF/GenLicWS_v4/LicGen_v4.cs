// Zastępnik (stand-in) biblioteki DlaNexo_WPF: klient usługi serwera licencji, który
// zawsze odrzuca transakcję zakupu.
using System;

namespace DlaNexo_WPF.GenLicWS_v4
{
    /// <summary>
    /// Klient serwera licencji. Każda próba rozpoczęcia transakcji kończy się odmową.
    /// </summary>
    public class LicGen_v4
    {
        public LicGen_v4()
        {
        }

        /// <summary>
        /// Rozpoczyna transakcję zakupu licencji. Zawsze rzuca InvalidOperationException,
        /// bo serwer licencji odmawia.
        /// </summary>
        public Guid StartTransakcji(string nr, string nip, string dodatkowy, string inny)
        {
            throw new InvalidOperationException("Serwer licencji odmówił rozpoczęcia transakcji.");
        }
    }
}
