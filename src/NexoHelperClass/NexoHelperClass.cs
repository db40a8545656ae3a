using System;
using System.Collections.Generic;
using System.Linq;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;
using PomocneECOD.OrdersKlienta;

namespace NexoHelperClass.Core
{
    /// <summary>
    /// Connection to the Sfera and lookup of clients, products and delivery methods.
    /// Every lookup returns the first matching object.
    /// </summary>
    public static class NexoHelperClass
    {
        /// <summary>
        /// Handle of the open Sfera; null when the Sfera is not running.
        /// </summary>
        public static Uchwyt Sfera { get; set; }

        public static bool CzySferaUruchomiona()
        {
            return Sfera != null;
        }

        /// <summary>
        /// Opens the database on the server, with Windows authentication or a SQL login.
        /// </summary>
        public static bool UruchomSfere(string baza, string serwer, bool autentykacjaWindows, string uzytkownik = null, string haslo = null)
        {
            Sfera = Uchwyt.Uruchom(serwer, baza, autentykacjaWindows, uzytkownik, haslo);
            return CzySferaUruchomiona();
        }

        /// <summary>
        /// Logs the operator into the open Sfera; a wrong login or password throws.
        /// </summary>
        public static void ZalogujOperatoraSfery(string login, string haslo)
        {
            Sfera.ZalogujOperatora(login, haslo);
        }

        public static void ZakonczSfere()
        {
            if (Sfera != null)
            {
                Sfera.Dispose();
            }
            Sfera = null;
        }

        /// <summary>
        /// The client whose text custom field poleWlasne holds wartosc (e.g. the ILN).
        /// Callers pass true as the third argument.
        /// </summary>
        public static Podmiot Kontrahent_Szukaj(string wartosc, string poleWlasne, bool poPoluWlasnym)
        {
            return SzukajPoPoluWlasnym(Sfera.PodajObiektTypu<InsERT.Moria.Klienci.IPodmioty>().Dane.Wszystkie(), wartosc, poleWlasne);
        }

        /// <summary>
        /// Mode "nip": by the digits of the NIP (e.g. "PL123-456-32-18"); mode "nazwa": by the short name;
        /// any other mode is the name of a custom field.
        /// </summary>
        public static Podmiot Kontrahent_Szukaj(string wartosc, string tryb)
        {
            if (string.IsNullOrEmpty(wartosc))
            {
                return null;
            }
            IEnumerable<Podmiot> podmioty = Sfera.PodajObiektTypu<InsERT.Moria.Klienci.IPodmioty>().Dane.Wszystkie();
            switch ((tryb ?? "").ToLower())
            {
                case "nip":
                    string nip = Cyfry(wartosc);
                    return nip.Length > 0 ? podmioty.FirstOrDefault(x => Cyfry(x.NIP) == nip) : null;
                case "nazwa":
                    return podmioty.FirstOrDefault(x => x.NazwaSkrocona == wartosc);
                default:
                    return SzukajPoPoluWlasnym(podmioty, wartosc, tryb);
            }
        }

        /// <summary>
        /// When nothing matches, returns an empty Podmiot (NIP null), not null.
        /// </summary>
        public static Podmiot Kontrahent_Szukaj(string wartosc, NexoRozpoznajKontrahentaPo rozpoznajPo)
        {
            return Kontrahent_Szukaj(wartosc, rozpoznajPo.ToString()) ?? new Podmiot();
        }

        /// <summary>
        /// The client with this NIP and this short name.
        /// </summary>
        public static Podmiot Kontrahent_Szukaj(string nip, string nazwa, NexoRozpoznajKontrahentaPo rozpoznajPo)
        {
            Podmiot podmiot = Kontrahent_Szukaj(nip, "nip");
            return podmiot != null && podmiot.NazwaSkrocona == nazwa ? podmiot : null;
        }

        public static Asortyment Asortyment_Szukaj(string wartosc, NexoRozpoznajTowarPo rozpoznajPo)
        {
            if (string.IsNullOrEmpty(wartosc))
            {
                return null;
            }
            IEnumerable<Asortyment> asortymenty = Sfera.PodajObiektTypu<InsERT.Moria.Asortymenty.IAsortymenty>().Dane.Wszystkie();
            switch (rozpoznajPo)
            {
                case NexoRozpoznajTowarPo.KodKreskowy:
                    return asortymenty.FirstOrDefault(x => x.KodKreskowy == wartosc);
                case NexoRozpoznajTowarPo.Symbol:
                    return asortymenty.FirstOrDefault(x => x.Symbol == wartosc);
                case NexoRozpoznajTowarPo.SymbolDostawcy:
                    return asortymenty.FirstOrDefault(x => x.SymbolDostawcy == wartosc);
                default:
                    return asortymenty.FirstOrDefault(x => x.Nazwa == wartosc);
            }
        }

        /// <summary>
        /// The product whose text custom field poleWlasne holds wartosc.
        /// </summary>
        public static Asortyment Asortyment_Szukaj(string wartosc, string poleWlasne, bool poPoluWlasnym)
        {
            return SzukajPoPoluWlasnym(Sfera.PodajObiektTypu<InsERT.Moria.Asortymenty.IAsortymenty>().Dane.Wszystkie(), wartosc, poleWlasne);
        }

        public static SposobDostawy SposobDostawySzukaj(string nazwa)
        {
            return Sfera.PodajObiektTypu<InsERT.Moria.Dokumenty.Logistyka.ISposobyDostawy>().Dane.Wszystkie().FirstOrDefault(x => x.Nazwa == nazwa);
        }

        /// <summary>
        /// Access to the custom fields of the order data; on failure null, with the reason in error.
        /// </summary>
        public static PolaWlasneAccessor AccessorPolWlasnychDokumentZK(DokumentZK zamowienieDane, out string error)
        {
            error = "";
            try
            {
                return Sfera.UtworzPolaWlasneAdv2Accessor(zamowienieDane, true);
            }
            catch (Exception e)
            {
                error = "AccessorPolWlasnychDokumentZK: " + e.Message;
                return null;
            }
        }

        /// <summary>
        /// Null when the value or the field name is empty, or the field is not defined for type T.
        /// </summary>
        private static T SzukajPoPoluWlasnym<T>(IEnumerable<T> obiekty, string wartosc, string poleWlasne) where T : class
        {
            InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne definicja;
            if (string.IsNullOrEmpty(wartosc) || string.IsNullOrEmpty(poleWlasne)
                || !Sfera.PodajObiektTypu<InsERT.Moria.PolaWlasne2.IZaawansowanePolaWlasne>().SprobujPobracZaawansowanePoleWlasne<T>(poleWlasne, out definicja))
            {
                return null;
            }
            return obiekty.FirstOrDefault(x => Sfera.UtworzPolaWlasneAdv2Accessor(x, true).PobierzWartoscTypuTekst(poleWlasne) == wartosc);
        }

        private static string Cyfry(string tekst)
        {
            return new string((tekst ?? "").Where(char.IsDigit).ToArray());
        }
    }

    /// <summary>
    /// Collects the reasons why Sfera objects failed to save.
    /// </summary>
    public static class Rozszerzenia
    {
        private static readonly List<string> bledy = new List<string>();

        public static void WypiszBledy(this InsERT.Moria.Dokumenty.Logistyka.IZamowienieOdKlienta obiekt)
        {
            bledy.AddRange(obiekt.Bledy);
        }

        /// <summary>
        /// The collected errors, one per line; reading them clears the list.
        /// </summary>
        public static string getBledy()
        {
            string tekst = string.Join("\n", bledy);
            bledy.Clear();
            return tekst;
        }
    }
}
