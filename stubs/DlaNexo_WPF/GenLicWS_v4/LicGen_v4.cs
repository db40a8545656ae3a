// Stand-in of the DlaNexo_WPF library: the client of the licence server's service, which
// always rejects the purchase transaction.
using System;

namespace DlaNexo_WPF.GenLicWS_v4
{
    /// <summary>
    /// Client of the licence server. Every attempt to start a transaction is refused.
    /// </summary>
    public class LicGen_v4
    {
        public LicGen_v4()
        {
        }

        /// <summary>
        /// Starts a licence purchase transaction. Always throws InvalidOperationException,
        /// because the licence server refuses.
        /// </summary>
        public Guid StartTransakcji(string nr, string nip, string dodatkowy, string inny)
        {
            throw new InvalidOperationException("Serwer licencji odmówił rozpoczęcia transakcji.");
        }
    }
}
