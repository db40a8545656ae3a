using System;
using System.Collections.Generic;
using System.Linq;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;
using PomocneECOD.OrdersKlienta;

namespace NexoHelperClass.Core
{
    /// <summary>
    /// Połączenie ze Sferą i wyszukiwanie kontrahentów, asortymentu i sposobów dostawy.
    /// Wszystkie wyszukiwania zwracają pierwszy pasujący obiekt.
    /// </summary>
    public static class NexoHelperClass
    {
        /// <summary>
        /// Uchwyt otwartej Sfery; null, gdy Sfera nie działa.
        /// </summary>
        public static Uchwyt Sfera { get; set; }

        public static bool CzySferaUruchomiona()
        {
            return Sfera != null;
        }

        /// <summary>
        /// Otwiera bazę na serwerze, logowaniem Windows albo kontem SQL.
        /// </summary>
        public static bool UruchomSfere(string baza, string serwer, bool autentykacjaWindows, string uzytkownik = null, string haslo = null)
        {
            Sfera = Uchwyt.Uruchom(serwer, baza, autentykacjaWindows, uzytkownik, haslo);
            return CzySferaUruchomiona();
        }

        /// <summary>
        /// Loguje operatora do otwartej Sfery; błędny login lub hasło rzuca wyjątek.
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
        /// Kontrahent, którego tekstowe pole własne poleWlasne ma wartość wartosc (np. ILN).
        /// Wywołujący podają true w trzecim argumencie.
        /// </summary>
        public static Podmiot Kontrahent_Szukaj(string wartosc, string poleWlasne, bool poPoluWlasnym)
        {
            return SzukajPoPoluWlasnym(Sfera.PodajObiektTypu<InsERT.Moria.Klienci.IPodmioty>().Dane.Wszystkie(), wartosc, poleWlasne);
        }

        /// <summary>
        /// Tryb "nip": po cyfrach NIP (np. "PL123-456-32-18"); tryb "nazwa": po nazwie skróconej;
        /// każdy inny tryb to nazwa pola własnego.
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
        /// Gdy nic nie pasuje, zwraca pusty Podmiot (NIP null), a nie null.
        /// </summary>
        public static Podmiot Kontrahent_Szukaj(string wartosc, NexoRozpoznajKontrahentaPo rozpoznajPo)
        {
            return Kontrahent_Szukaj(wartosc, rozpoznajPo.ToString()) ?? new Podmiot();
        }

        /// <summary>
        /// Kontrahent o tym NIP i tej nazwie skróconej.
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
        /// Asortyment, którego tekstowe pole własne poleWlasne ma wartość wartosc.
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
        /// Dostęp do pól własnych danych zamówienia; przy błędzie null i opis w error.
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
        /// Null, gdy wartość lub nazwa pola jest pusta albo pole nie jest zdefiniowane dla typu T.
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
    /// Zbiera powody nieudanego zapisu obiektów Sfery.
    /// </summary>
    public static class Rozszerzenia
    {
        private static readonly List<string> bledy = new List<string>();

        public static void WypiszBledy(this InsERT.Moria.Dokumenty.Logistyka.IZamowienieOdKlienta obiekt)
        {
            bledy.AddRange(obiekt.Bledy);
        }

        /// <summary>
        /// Zebrane błędy, po jednym w linii; po odczycie lista jest czyszczona.
        /// </summary>
        public static string getBledy()
        {
            string tekst = string.Join("\n", bledy);
            bledy.Clear();
            return tekst;
        }
    }
}
