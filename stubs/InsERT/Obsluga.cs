// Stand-in of the ERP's SDK: the service objects returned by Uchwyt.PodajObiektTypu<T>()
// and the business objects they create. They work on the in-memory database.
using System;
using System.Collections.Generic;
using System.Linq;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;

namespace InsERT.Moria.Klienci
{
    public interface IPodmioty
    {
        DanePodmiotow Dane { get; }
    }

    public class DanePodmiotow : ZbiorDanych<Podmiot>
    {
        internal DanePodmiotow(List<Podmiot> lista) : base(lista) { }

        public IQueryable<Podmiot> WszystkieFirmy()
        {
            return lista.Where(x => x.Firma).ToList().AsQueryable();
        }
    }

    internal class Podmioty : IPodmioty
    {
        internal Podmioty(Baza baza)
        {
            Dane = new DanePodmiotow(baza.Podmioty);
        }

        public DanePodmiotow Dane { get; private set; }
    }
}

namespace InsERT.Moria.Dokumenty.Logistyka
{
    public interface IZamowieniaOdKlientow
    {
        ZbiorDanych<DokumentZK> Dane { get; }
        IZamowienieOdKlienta Utworz(Konfiguracja konfiguracja);
    }

    public interface IZamowienieOdKlienta : IDisposable
    {
        DokumentZK Dane { get; }
        /// <summary>
        /// Header of the document (currency, flag); in the stand-in it is the same data as Dane.
        /// </summary>
        DokumentZK Dokument { get; }
        PlatnosciDokumentu Platnosci { get; }
        PozycjeDokumentu Pozycje { get; }
        /// <summary>
        /// The reasons why the last save failed.
        /// </summary>
        IList<string> Bledy { get; }
        bool Zapisz();
    }

    public interface IKonfiguracje
    {
        KonfiguracjeDomyslne DaneDomyslne { get; }
    }

    public class KonfiguracjeDomyslne
    {
        public Konfiguracja ZamowienieOdKlienta { get; } = new Konfiguracja { Symbol = "ZK" };
        public Konfiguracja FakturaProForma { get; } = new Konfiguracja { Symbol = "FP" };
    }

    public interface IKategorieDokumentow
    {
        ZbiorDanych<KategoriaDokumentu> Dane { get; }
    }

    public interface ISposobyDostawy
    {
        ZbiorDanych<SposobDostawy> Dane { get; }
    }

    internal class ZamowieniaOdKlientow : ObslugaZbioru<DokumentZK>, IZamowieniaOdKlientow
    {
        private readonly Baza baza;

        internal ZamowieniaOdKlientow(Baza baza) : base(baza.Zamowienia)
        {
            this.baza = baza;
        }

        public IZamowienieOdKlienta Utworz(Konfiguracja konfiguracja)
        {
            return new ZamowienieOdKlienta(baza, new DokumentZK { Symbol = konfiguracja.Symbol, DataWydaniaWystawienia = DateTime.Today });
        }
    }

    internal class ZamowienieOdKlienta : IZamowienieOdKlienta
    {
        private readonly Baza baza;

        internal ZamowienieOdKlienta(Baza baza, DokumentZK dane)
        {
            this.baza = baza;
            Dane = dane;
            Platnosci = new PlatnosciDokumentu(dane);
            Pozycje = new PozycjeDokumentu(dane);
        }

        public DokumentZK Dane { get; private set; }
        public DokumentZK Dokument { get { return Dane; } }
        public PlatnosciDokumentu Platnosci { get; private set; }
        public PozycjeDokumentu Pozycje { get; private set; }
        public IList<string> Bledy { get; } = new List<string>();

        public bool Zapisz()
        {
            Bledy.Clear();
            if (Dane.Podmiot == null)
            {
                Bledy.Add("Dokument " + Dane.Symbol + ": nie wskazano podmiotu (kontrahenta).");
                return false;
            }
            if (Dane.Id == 0)
            {
                Dane.Id = baza.NoweId();
                baza.Zamowienia.Add(Dane);
            }
            return true;
        }

        public void Dispose() { }
    }

    public class PlatnosciDokumentu
    {
        private readonly DokumentZK dokument;

        internal PlatnosciDokumentu(DokumentZK dokument)
        {
            this.dokument = dokument;
        }

        public Platnosc DodajPlatnoscOdroczona(decimal kwota, DateTime termin)
        {
            Platnosc platnosc = new Platnosc { Kwota = kwota, Termin = termin };
            dokument.Platnosci.Add(platnosc);
            return platnosc;
        }

        public Platnosc DodajPlatnoscNatychmiastowa(FormaPlatnosci forma, decimal kwota)
        {
            Platnosc platnosc = new Platnosc { Kwota = kwota, FormaPlatnosci = forma };
            dokument.Platnosci.Add(platnosc);
            return platnosc;
        }
    }

    public class PozycjeDokumentu
    {
        private readonly DokumentZK dokument;

        internal PozycjeDokumentu(DokumentZK dokument)
        {
            this.dokument = dokument;
        }

        public PozycjaDokumentu Dodaj(Asortyment asortyment, decimal ilosc, JednostkaMiary jednostka)
        {
            return Dodaj(new PozycjaDokumentu { Asortyment = asortyment, Ilosc = ilosc, Jednostka = jednostka });
        }

        public PozycjaDokumentu Dodaj(AsortymentHistoria asortyment, decimal ilosc)
        {
            return Dodaj(new PozycjaDokumentu { AsortymentHistoria = asortyment, Ilosc = ilosc, Jednostka = asortyment.JednostkaMiary });
        }

        private PozycjaDokumentu Dodaj(PozycjaDokumentu pozycja)
        {
            dokument.Pozycje.Add(pozycja);
            pozycja.LP = dokument.Pozycje.Count;
            return pozycja;
        }
    }

    internal class Konfiguracje : IKonfiguracje
    {
        public KonfiguracjeDomyslne DaneDomyslne { get; } = new KonfiguracjeDomyslne();
    }

    internal class KategorieDokumentow : ObslugaZbioru<KategoriaDokumentu>, IKategorieDokumentow
    {
        internal KategorieDokumentow(Baza baza) : base(baza.KategorieDokumentow) { }
    }

    internal class SposobyDostawy : ObslugaZbioru<SposobDostawy>, ISposobyDostawy
    {
        internal SposobyDostawy(Baza baza) : base(baza.SposobyDostawy) { }
    }
}

namespace InsERT.Moria.PolaWlasne2
{
    public interface IZaawansowanePoleWlasne
    {
        string Nazwa { get; }
    }

    public interface IZaawansowanePolaWlasne
    {
        /// <summary>
        /// Tells whether a text custom field of this name is defined for entities of type T.
        /// </summary>
        bool SprobujPobracZaawansowanePoleWlasne<T>(string nazwa, out IZaawansowanePoleWlasne definicja);
    }

    internal class ZaawansowanePoleWlasne : IZaawansowanePoleWlasne
    {
        public string Nazwa { get; set; }
    }

    internal class ZaawansowanePolaWlasne : IZaawansowanePolaWlasne
    {
        private readonly Baza baza;

        internal ZaawansowanePolaWlasne(Baza baza)
        {
            this.baza = baza;
        }

        public bool SprobujPobracZaawansowanePoleWlasne<T>(string nazwa, out IZaawansowanePoleWlasne definicja)
        {
            definicja = baza.CzyPoleZdefiniowane(typeof(T), nazwa) ? new ZaawansowanePoleWlasne { Nazwa = nazwa } : null;
            return definicja != null;
        }
    }
}

namespace InsERT.Moria.Waluty
{
    public interface IWaluty
    {
        ZbiorDanych<Waluta> Dane { get; }
    }

    internal class Waluty : ObslugaZbioru<Waluta>, IWaluty
    {
        internal Waluty(Baza baza) : base(baza.Waluty) { }
    }
}

namespace InsERT.Moria.Kasa
{
    public interface IFormyPlatnosci
    {
        ZbiorDanych<FormaPlatnosci> Dane { get; }
    }

    internal class FormyPlatnosci : ObslugaZbioru<FormaPlatnosci>, IFormyPlatnosci
    {
        internal FormyPlatnosci(Baza baza) : base(baza.FormyPlatnosci) { }
    }
}

namespace InsERT.Moria.ModelOrganizacyjny
{
    public interface IMagazyny
    {
        ZbiorDanych<Magazyn> Dane { get; }
    }

    internal class Magazyny : ObslugaZbioru<Magazyn>, IMagazyny
    {
        internal Magazyny(Baza baza) : base(baza.Magazyny) { }
    }
}

namespace InsERT.Moria.Uzytkownicy
{
    public interface IZalogowanyUzytkownik
    {
        /// <summary>
        /// The operator logged in through the handle; null before logging in.
        /// </summary>
        Uzytkownik Dane { get; }
    }

    internal class ZalogowanyUzytkownik : IZalogowanyUzytkownik
    {
        private readonly Uchwyt uchwyt;

        internal ZalogowanyUzytkownik(Uchwyt uchwyt)
        {
            this.uchwyt = uchwyt;
        }

        public Uzytkownik Dane { get { return uchwyt.ZalogowanyOperator; } }
    }
}

namespace InsERT.Moria.Flagi
{
    public interface IFlagiWlasne
    {
        ZbiorDanych<FlagaWlasna> Dane { get; }
        IFlagaWlasna Utworz();
    }

    public interface IFlagaWlasna : IDisposable
    {
        FlagaWlasna Dane { get; }
        bool Zapisz();
    }

    internal class FlagiWlasne : ObslugaZbioru<FlagaWlasna>, IFlagiWlasne
    {
        private readonly Baza baza;

        internal FlagiWlasne(Baza baza) : base(baza.FlagiWlasne)
        {
            this.baza = baza;
        }

        public IFlagaWlasna Utworz()
        {
            return new NowaFlagaWlasna(baza);
        }
    }

    internal class NowaFlagaWlasna : IFlagaWlasna
    {
        private readonly Baza baza;

        internal NowaFlagaWlasna(Baza baza)
        {
            this.baza = baza;
        }

        public FlagaWlasna Dane { get; } = new FlagaWlasna();

        public bool Zapisz()
        {
            if (string.IsNullOrEmpty(Dane.Nazwa))
            {
                return false;
            }
            if (!baza.FlagiWlasne.Contains(Dane))
            {
                baza.FlagiWlasne.Add(Dane);
            }
            return true;
        }

        public void Dispose() { }
    }
}

namespace InsERT.Moria.Asortymenty
{
    public interface IAsortymenty
    {
        ZbiorDanych<Asortyment> Dane { get; }
    }

    public interface IJednostkiMiar
    {
        ZbiorDanych<JednostkaMiary> Dane { get; }
    }

    public interface IAsortymentyJednorazowe
    {
        ZbiorDanych<AsortymentHistoria> Dane { get; }
        IAsortymentJednorazowy Utworz();
    }

    public interface IAsortymentJednorazowy : IDisposable
    {
        AsortymentHistoria Dane { get; }
        void UstawJednostkeMiary(JednostkaMiary jednostka);
        bool Zapisz();
    }

    internal class Asortymenty : ObslugaZbioru<Asortyment>, IAsortymenty
    {
        internal Asortymenty(Baza baza) : base(baza.Asortymenty) { }
    }

    internal class JednostkiMiar : ObslugaZbioru<JednostkaMiary>, IJednostkiMiar
    {
        internal JednostkiMiar(Baza baza) : base(baza.JednostkiMiar) { }
    }

    internal class AsortymentyJednorazowe : ObslugaZbioru<AsortymentHistoria>, IAsortymentyJednorazowe
    {
        private readonly Baza baza;

        internal AsortymentyJednorazowe(Baza baza) : base(baza.AsortymentyJednorazowe)
        {
            this.baza = baza;
        }

        public IAsortymentJednorazowy Utworz()
        {
            return new AsortymentJednorazowy(baza);
        }
    }

    internal class AsortymentJednorazowy : IAsortymentJednorazowy
    {
        private readonly Baza baza;

        internal AsortymentJednorazowy(Baza baza)
        {
            this.baza = baza;
        }

        public AsortymentHistoria Dane { get; } = new AsortymentHistoria();

        public void UstawJednostkeMiary(JednostkaMiary jednostka)
        {
            Dane.JednostkaMiary = jednostka;
        }

        public bool Zapisz()
        {
            if (string.IsNullOrEmpty(Dane.Symbol))
            {
                return false;
            }
            if (Dane.Id == 0)
            {
                Dane.Id = baza.NoweId();
                baza.AsortymentyJednorazowe.Add(Dane);
            }
            return true;
        }

        public void Dispose() { }
    }
}
