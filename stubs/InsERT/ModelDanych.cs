// Stand-in of the ERP's SDK: the database entities, only the fields that the program uses.
using System;
using System.Collections.Generic;

namespace InsERT.Moria.ModelDanych
{
    public class Podmiot
    {
        public int Id { get; set; }
        public string NIP { get; set; }
        public string NazwaSkrocona { get; set; }
        /// <summary>
        /// A company (true) or a person.
        /// </summary>
        public bool Firma { get; set; } = true;
        public AdresPodmiotu AdresPodstawowy { get; set; } = new AdresPodmiotu();
        public List<PodmiotHistoria> Historia { get; } = new List<PodmiotHistoria>();
    }

    public class PodmiotHistoria
    {
        public Podmiot Podmiot { get; set; }
        public string NazwaSkrocona { get; set; }
        public string NIP { get; set; }
    }

    public class AdresPodmiotu
    {
        public Adres Aktualny { get; set; } = new Adres();
    }

    public class Adres
    {
        public string Ulica { get; set; }
        public string KodPocztowy { get; set; }
        public string Miejscowosc { get; set; }
    }

    public class Asortyment
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public string KodKreskowy { get; set; }
        public string SymbolDostawcy { get; set; }
        public JednostkaMiary JednostkaSprzedazy { get; set; }
    }

    /// <summary>
    /// The product record used on a line; one-off services are kept this way too.
    /// </summary>
    public class AsortymentHistoria
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public string Opis { get; set; }
        public JednostkaMiary JednostkaMiary { get; set; }
    }

    public class JednostkaMiary
    {
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
    }

    public class Konfiguracja
    {
        /// <summary>
        /// Symbol of the document being created, e.g. ZK or FP.
        /// </summary>
        public string Symbol { get; set; }
    }

    public class FormaPlatnosci
    {
        public string Nazwa { get; set; }
    }

    public class SposobDostawy
    {
        public string Nazwa { get; set; }
    }

    public class Waluta
    {
        public string Symbol { get; set; }
    }

    public class Magazyn
    {
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
    }

    public class KategoriaDokumentu
    {
        public string Nazwa { get; set; }
    }

    public class FlagaWlasna
    {
        public string Nazwa { get; set; }
        public string Opis { get; set; }
        public string Kolor { get; set; }
        public int Ksztalt { get; set; }
    }

    public class Uzytkownik
    {
        public int Id { get; set; }
        public string Login { get; set; }
        public string Haslo { get; set; }
        public Magazyn DomyslnyMagazyn { get; set; }
    }

    public class Platnosc
    {
        public decimal Kwota { get; set; }
        /// <summary>
        /// Due date of a deferred payment; null for an immediate one.
        /// </summary>
        public DateTime? Termin { get; set; }
        public FormaPlatnosci FormaPlatnosci { get; set; }
    }

    public class KwotyPozycji
    {
        public decimal NettoPoRabacie { get; set; }
        public decimal BruttoPoRabacie { get; set; }
    }

    public class PozycjaDokumentu
    {
        public int LP { get; set; }
        public Asortyment Asortyment { get; set; }
        public AsortymentHistoria AsortymentHistoria { get; set; }
        public decimal Ilosc { get; set; }
        public JednostkaMiary Jednostka { get; set; }
        public KwotyPozycji Cena { get; } = new KwotyPozycji();
        public KwotyPozycji Wartosc { get; } = new KwotyPozycji();
        public string Opis { get; set; }
    }

    /// <summary>
    /// A customer order (ZK) or a pro-forma invoice (FP).
    /// </summary>
    public class DokumentZK
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
        public string NumerZewnetrzny { get; set; }
        public string Podtytul { get; set; }
        public DateTime DataWydaniaWystawienia { get; set; }
        public DateTime? TerminRealizacji { get; set; }
        public string Uwagi { get; set; }
        public Magazyn Magazyn { get; set; }
        public KategoriaDokumentu KategoriaDokumentu { get; set; }
        public Podmiot Podmiot { get; set; }
        public Podmiot NabywcaSprzedawca { get; set; }
        public Podmiot Odbiorca { get; set; }
        public Podmiot Dostawca { get; set; }
        public PodmiotHistoria Platnik { get; set; }
        public Adres MiejsceDostawy { get; set; }
        public Adres MiejsceDostawyZewnetrzne { get; set; }
        public SposobDostawy SposobDostawy { get; set; }
        public Waluta Waluta { get; set; }
        public FlagaWlasna FlagaWlasna { get; set; }
        public List<PozycjaDokumentu> Pozycje { get; } = new List<PozycjaDokumentu>();
        public List<Platnosc> Platnosci { get; } = new List<Platnosc>();
    }
}
