// Stand-in of the ERP's SDK: the Sfera handle and databases kept in memory.
// It connects to no server; whoever creates a database fills it (e.g. the tests).
using System;
using System.Collections.Generic;
using System.Linq;
using InsERT.Moria.ModelDanych;

namespace InsERT.Moria.Sfera
{
    /// <summary>
    /// One ERP database, in memory, identified by server and name.
    /// </summary>
    public class Baza
    {
        private static readonly Dictionary<string, Baza> bazy = new Dictionary<string, Baza>();
        private int ostatnieId;

        /// <summary>
        /// Returns the database of this name on this server, creating it when it does not exist.
        /// </summary>
        public static Baza Utworz(string serwer, string nazwa)
        {
            lock (bazy)
            {
                Baza baza = Pobierz(serwer, nazwa);
                if (baza == null)
                {
                    baza = new Baza();
                    bazy[Klucz(serwer, nazwa)] = baza;
                }
                return baza;
            }
        }

        /// <summary>
        /// The existing database or null.
        /// </summary>
        public static Baza Pobierz(string serwer, string nazwa)
        {
            Baza baza;
            return bazy.TryGetValue(Klucz(serwer, nazwa), out baza) ? baza : null;
        }

        private static string Klucz(string serwer, string nazwa)
        {
            return (serwer ?? "").ToLower() + "|" + (nazwa ?? "").ToLower();
        }

        public string NIP { get; set; }
        public string Nazwa { get; set; }
        public List<Uzytkownik> Operatorzy { get; } = new List<Uzytkownik>();
        public List<Podmiot> Podmioty { get; } = new List<Podmiot>();
        public List<Asortyment> Asortymenty { get; } = new List<Asortyment>();
        public List<AsortymentHistoria> AsortymentyJednorazowe { get; } = new List<AsortymentHistoria>();
        public List<DokumentZK> Zamowienia { get; } = new List<DokumentZK>();
        public List<Waluta> Waluty { get; } = new List<Waluta>();
        public List<FormaPlatnosci> FormyPlatnosci { get; } = new List<FormaPlatnosci>();
        public List<Magazyn> Magazyny { get; } = new List<Magazyn>();
        public List<KategoriaDokumentu> KategorieDokumentow { get; } = new List<KategoriaDokumentu>();
        public List<FlagaWlasna> FlagiWlasne { get; } = new List<FlagaWlasna>();
        public List<JednostkaMiary> JednostkiMiar { get; } = new List<JednostkaMiary>();
        public List<SposobDostawy> SposobyDostawy { get; } = new List<SposobDostawy>();

        /// <summary>
        /// Definitions of the text custom fields: the field names for each entity type.
        /// </summary>
        public Dictionary<Type, List<string>> PolaWlasne { get; } = new Dictionary<Type, List<string>>
        {
            { typeof(Podmiot), new List<string>() },
            { typeof(Asortyment), new List<string>() },
            { typeof(DokumentZK), new List<string>() }
        };

        /// <summary>
        /// Custom field values of each object (key: the object itself).
        /// </summary>
        public Dictionary<object, Dictionary<string, string>> WartosciPolWlasnych { get; } = new Dictionary<object, Dictionary<string, string>>();

        internal int NoweId()
        {
            return ++ostatnieId;
        }

        internal bool CzyPoleZdefiniowane(Type typ, string nazwa)
        {
            List<string> pola;
            return nazwa != null && PolaWlasne.TryGetValue(typ, out pola) && pola.Contains(nazwa);
        }
    }

    /// <summary>
    /// Handle of an open database: gives the service objects and access to custom fields.
    /// </summary>
    public class Uchwyt : IDisposable
    {
        private Uchwyt(Baza baza)
        {
            Baza = baza;
        }

        /// <summary>
        /// Opens an existing database. The stand-in keeps no SQL logins, so it does not check credentials.
        /// </summary>
        public static Uchwyt Uruchom(string serwer, string nazwaBazy, bool autentykacjaWindows, string uzytkownikSql, string hasloSql)
        {
            Baza baza = Baza.Pobierz(serwer, nazwaBazy);
            if (baza == null)
            {
                throw new InvalidOperationException("Nie znaleziono bazy " + nazwaBazy + " na serwerze " + serwer);
            }
            return new Uchwyt(baza);
        }

        public Baza Baza { get; private set; }

        public Uzytkownik ZalogowanyOperator { get; private set; }

        public void ZalogujOperatora(string login, string haslo)
        {
            Uzytkownik operatorSfery = Baza.Operatorzy.FirstOrDefault(x => x.Login == login && x.Haslo == haslo);
            if (operatorSfery == null)
            {
                throw new UnauthorizedAccessException("Nieprawidłowy login lub hasło operatora: " + login);
            }
            ZalogowanyOperator = operatorSfery;
        }

        public T PodajObiektTypu<T>()
        {
            Type typ = typeof(T);
            object obiekt = null;
            if (typ == typeof(Klienci.IPodmioty)) obiekt = new Klienci.Podmioty(Baza);
            else if (typ == typeof(Dokumenty.Logistyka.IZamowieniaOdKlientow)) obiekt = new Dokumenty.Logistyka.ZamowieniaOdKlientow(Baza);
            else if (typ == typeof(Dokumenty.Logistyka.IKonfiguracje)) obiekt = new Dokumenty.Logistyka.Konfiguracje();
            else if (typ == typeof(Dokumenty.Logistyka.IKategorieDokumentow)) obiekt = new Dokumenty.Logistyka.KategorieDokumentow(Baza);
            else if (typ == typeof(Dokumenty.Logistyka.ISposobyDostawy)) obiekt = new Dokumenty.Logistyka.SposobyDostawy(Baza);
            else if (typ == typeof(PolaWlasne2.IZaawansowanePolaWlasne)) obiekt = new PolaWlasne2.ZaawansowanePolaWlasne(Baza);
            else if (typ == typeof(Waluty.IWaluty)) obiekt = new Waluty.Waluty(Baza);
            else if (typ == typeof(Kasa.IFormyPlatnosci)) obiekt = new Kasa.FormyPlatnosci(Baza);
            else if (typ == typeof(ModelOrganizacyjny.IMagazyny)) obiekt = new ModelOrganizacyjny.Magazyny(Baza);
            else if (typ == typeof(Uzytkownicy.IZalogowanyUzytkownik)) obiekt = new Uzytkownicy.ZalogowanyUzytkownik(this);
            else if (typ == typeof(Flagi.IFlagiWlasne)) obiekt = new Flagi.FlagiWlasne(Baza);
            else if (typ == typeof(Asortymenty.IAsortymenty)) obiekt = new Asortymenty.Asortymenty(Baza);
            else if (typ == typeof(Asortymenty.IJednostkiMiar)) obiekt = new Asortymenty.JednostkiMiar(Baza);
            else if (typ == typeof(Asortymenty.IAsortymentyJednorazowe)) obiekt = new Asortymenty.AsortymentyJednorazowe(Baza);
            if (obiekt == null)
            {
                throw new NotSupportedException("Obiekt typu " + typ.Name + " nie jest dostępny");
            }
            return (T)obiekt;
        }

        /// <summary>
        /// Access to the text custom fields of one object.
        /// </summary>
        public PolaWlasneAccessor UtworzPolaWlasneAdv2Accessor(object obiekt, bool tylkoZdefiniowane)
        {
            if (obiekt == null)
            {
                throw new ArgumentNullException("obiekt");
            }
            return new PolaWlasneAccessor(Baza, obiekt);
        }

        public void Dispose()
        {
            ZalogowanyOperator = null;
        }
    }

    public class PolaWlasneAccessor
    {
        private readonly Baza baza;
        private readonly object obiekt;

        internal PolaWlasneAccessor(Baza baza, object obiekt)
        {
            this.baza = baza;
            this.obiekt = obiekt;
        }

        public string PobierzWartoscTypuTekst(string nazwa)
        {
            SprawdzPole(nazwa);
            Dictionary<string, string> wartosci;
            string wartosc;
            return baza.WartosciPolWlasnych.TryGetValue(obiekt, out wartosci) && wartosci.TryGetValue(nazwa, out wartosc) ? wartosc : null;
        }

        public void UstawWartoscTypuTekst(string nazwa, string wartosc)
        {
            SprawdzPole(nazwa);
            if (!baza.WartosciPolWlasnych.ContainsKey(obiekt))
            {
                baza.WartosciPolWlasnych[obiekt] = new Dictionary<string, string>();
            }
            baza.WartosciPolWlasnych[obiekt][nazwa] = wartosc;
        }

        private void SprawdzPole(string nazwa)
        {
            if (!baza.CzyPoleZdefiniowane(obiekt.GetType(), nazwa))
            {
                throw new KeyNotFoundException("Brak pola własnego " + nazwa + " dla " + obiekt.GetType().Name);
            }
        }
    }

    /// <summary>
    /// The set of entities of one kind in the database.
    /// </summary>
    public class ZbiorDanych<T>
    {
        protected readonly List<T> lista;

        internal ZbiorDanych(List<T> lista)
        {
            this.lista = lista;
        }

        public IQueryable<T> Wszystkie(params string[] dolaczane)
        {
            return lista.ToList().AsQueryable();
        }
    }

    /// <summary>
    /// A service object whose Dane is one set of entities in the database.
    /// </summary>
    public abstract class ObslugaZbioru<T>
    {
        internal ObslugaZbioru(List<T> lista)
        {
            Dane = new ZbiorDanych<T>(lista);
        }

        public ZbiorDanych<T> Dane { get; private set; }
    }
}

namespace InsERT.Moria.API
{
    /// <summary>
    /// Namespace of the stand-in; the program's code only imports it.
    /// </summary>
    public static class ZnacznikApi { }
}

namespace InsERT.Moria.ModelDanych.Metadane
{
    /// <summary>
    /// Namespace of the stand-in; the program's code only imports it.
    /// </summary>
    public static class ZnacznikMetadanych { }
}

namespace InsERT.Mox.EntityFrameworkSupport
{
    /// <summary>
    /// Namespace of the stand-in; the program's code only imports it.
    /// </summary>
    public static class ZnacznikEntityFramework { }
}
