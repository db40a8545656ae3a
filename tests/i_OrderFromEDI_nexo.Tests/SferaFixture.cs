/*
 * Builds one in-memory database with warehouses, an operator, currencies, units, custom fields,
 * two parties and two items. It then starts the data layer and logs the operator in, once for all
 * classes in the Sfera collection. Static helpers give tests default client and global settings,
 * the save-and-read round trip the program applies to settings, and a freshly parsed copy of the
 * sample order under a chosen number. TestyPl sets the pl-PL culture in its constructor, before
 * each test body runs.
 */
using System;
using System.Globalization;
using System.IO;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;
using Newtonsoft.Json;
using Pomocne;
using PomocneECOD.OrderGlobals;
using PomocneECOD.OrdersKlienta;
using Xunit;
using static PomocneECOD.OrderClass;

namespace i_OrderFromEDI_nexo.Tests
{
    /// <summary>
    /// The in-memory ERP database and the Sfera started through NexoHelperClass before any test
    /// touches OperacjeNexo (that class reads the handle once, at its first use).
    /// </summary>
    public class SferaFixture
    {
        public const string Serwer = "localhost";
        public const string NazwaBazy = "TESTY";

        public Baza Baza { get; private set; }
        public Podmiot Sklep { get; private set; }

        public SferaFixture()
        {
            // UruchomSfere at the end of the constructor is given this same database name and
            // server.
            Baza = Baza.Utworz(Serwer, NazwaBazy);
            Baza.NIP = "5260001122";
            Baza.Nazwa = "Firma Testowa";
            Magazyn mag = new Magazyn { Symbol = "MAG", Nazwa = "Magazyn główny" };
            Baza.Magazyny.Add(mag);
            Baza.Magazyny.Add(new Magazyn { Symbol = "MAG2", Nazwa = "Magazyn drugi" });
            // The only operator. Its default warehouse MAG is the one the import tests expect when
            // the client settings name none.
            Baza.Operatorzy.Add(new Uzytkownik { Id = 1, Login = "jan", Haslo = "tajne", DomyslnyMagazyn = mag });
            Baza.KategorieDokumentow.Add(new KategoriaDokumentu { Nazwa = "TOWAR" });
            Baza.Waluty.Add(new Waluta { Symbol = "PLN" });
            Baza.Waluty.Add(new Waluta { Symbol = "EUR" });
            JednostkaMiary szt = new JednostkaMiary { Symbol = "szt.", Nazwa = "sztuka" };
            Baza.JednostkiMiar.Add(szt);
            Baza.JednostkiMiar.Add(new JednostkaMiary { Symbol = "usł.", Nazwa = "Usługa" });
            Baza.SposobyDostawy.Add(new SposobDostawy { Nazwa = "Kurier" });

            // Custom fields the tests rely on: ILN finds parties, KodKlienta finds items by client
            // code, and Błędy importu is the field the save overload fills.
            Baza.PolaWlasne[typeof(Podmiot)].Add("ILN");
            Baza.PolaWlasne[typeof(Asortyment)].Add("KodKlienta");
            Baza.PolaWlasne[typeof(DokumentZK)].Add("Błędy importu");

            // Sklep's NIP is the one the client settings use, and its ILN value is the one the
            // no-NIP test puts in the delivery point.
            Sklep = new Podmiot { Id = 100001, NIP = "1234563218", NazwaSkrocona = "Sklep Test" };
            Baza.Podmioty.Add(Sklep);
            Baza.WartosciPolWlasnych[Sklep] = new System.Collections.Generic.Dictionary<string, string> { { "ILN", "5900000000017" } };
            // The second party is stored with a dashed NIP, and the lookup tests find it from
            // forms without dashes or with a PL prefix.
            Baza.Podmioty.Add(new Podmiot { Id = 100002, NIP = "777-000-11-11", NazwaSkrocona = "Hurtownia" });

            // MLEKO is the only item with a supplier symbol and a KodKlienta value, so searches on
            // those fields can find only it.
            Asortyment mleko = new Asortyment { Id = 1, KodKreskowy = "5901234123457", Symbol = "MLEKO", SymbolDostawcy = "D-MLEKO", Nazwa = "Mleko", JednostkaSprzedazy = szt };
            Baza.Asortymenty.Add(mleko);
            Baza.WartosciPolWlasnych[mleko] = new System.Collections.Generic.Dictionary<string, string> { { "KodKlienta", "K-77" } };
            Baza.Asortymenty.Add(new Asortyment { Id = 2, KodKreskowy = "5901234123464", Symbol = "CHLEB", Nazwa = "Chleb", JednostkaSprzedazy = szt });

            // Started only after all data is in place, then logged in with the operator added
            // above.
            NexoHelperClass.Core.NexoHelperClass.UruchomSfere(NazwaBazy, Serwer, true);
            NexoHelperClass.Core.NexoHelperClass.ZalogujOperatoraSfery("jan", "tajne");
        }

        /// <summary>
        /// Client settings in the form the Ustawienia window creates them for a new client.
        /// </summary>
        public static OrderSetingsKlienta UstawieniaKlienta(string nip)
        {
            // Every nested settings object is created, so no part of the client settings is null
            // when the import reads it. The only flags set here are original order number, order
            // date and remarks.
            return new OrderSetingsKlienta()
            {
                NIP = nip,
                TypDokumentu = NexoTypDokumentu.ZK,
                ObslugaDuplikatow = new Duplikaty(),
                ILN = new PomocneECOD.OrdersKlienta.WyszukiwanieILN(),
                WyszukajTowarPo = NexoRozpoznajTowarPo.KodKreskowy,
                TypCeny = TypCeny.brak,
                OrderNumber = new OrderNumber() { CzyNumerOryginalu = true },
                VendorOrderNumber = new VendorOrderNumber(),
                OrderDate = new OrderDate() { DataZamówienia = true },
                OrderTime = new UstawPoleWlasneiUwagi(),
                ExpectedDeliveryDate = new ObslugaDeliveryDate(),
                ExpectedDeliveryTime = new UstawPoleWlasne(),
                LatestDeliveryDate = new UstawPoleWlasne(),
                LatestDeliveryTime = new UstawPoleWlasne(),
                EarliestDeliveryDate = new UstawPoleWlasne(),
                EarliestDeliveryTime = new UstawPoleWlasne(),
                CollectionDate = new UstawPoleWlasne(),
                CollectionTime = new UstawPoleWlasne(),
                ContractNumber = new UstawPoleWlasne(),
                ContractDate = new UstawPoleWlasne(),
                DocumentExpirationDate = new UstawPoleWlasne(),
                PromotionReference = new UstawPoleWlasneiUwagi(),
                Remarks = new Remarks() { CzyPoleUwagi = true },
                Buyer = new PomocneECOD.OrdersKlienta.Buyer(),
                Invoicee = new PomocneECOD.OrdersKlienta.Invoicee(),
                DeliveryPoint = new PomocneECOD.OrdersKlienta.DeliveryPoint(),
                OrderedBy = new PomocneECOD.OrdersKlienta.OrderedBy(),
                Sender = new PomocneECOD.OrdersKlienta.Sender(),
                Receiver = new PomocneECOD.OrdersKlienta.Receiver(),
                BuyerItemCode = new UstawPoleWlasne(),
                SupplierItemCode = new UstawPoleWlasne()
            };
        }

        /// <summary>
        /// Global settings as from the Ustawienia window: the client is recognised by the ILN in the custom field "ILN".
        /// </summary>
        public static OrderSetingsGlobal UstawieniaGlobalne()
        {
            // The company ILN differs from Sklep's, so ILN checking is on while parties are still
            // found through the ILN custom field. Tests change the ILN or the field name to force
            // a rejection.
            return new OrderSetingsGlobal()
            {
                SciezkaZamowien = "zamowienia",
                ILNPodmiotu = new PomocneECOD.OrderGlobals.ILNPodmiotu() { CzySprawdzacILN = true, ILN = "5900000000999" },
                ObslugaBledow = new PomocneECOD.OrderGlobals.Bledy(),
                ObslugaWczytania = new Wczytanie(),
                FormyPlatnosci = new FormyPlatnosci(),
                ObslugaWyszukiwania = new PomocneECOD.OrderGlobals.WyszukiwanieILN() { PoleWlasne = new UstawPoleWlasne() { PoleWlasne = "ILN" } }
            };
        }

        /// <summary>
        /// Saves and reads settings the way Ustawienia (save) and Deserializer (read) do.
        /// </summary>
        public static T PrzezBaze<T>(T ustawienia)
        {
            // Serialises to JSON, encrypts, decrypts and deserialises, giving a new object. A
            // setting that does not survive this round trip shows up here as it would in the
            // program.
            return JsonConvert.DeserializeObject<T>(Szyfrowanie.Deszyfrujv2(Szyfrowanie.Szyfrujv2(JsonConvert.SerializeObject(ustawienia))));
        }

        public static DocumentOrder WczytajZamowienie(string numer)
        {
            DocumentOrder zamowienie = new DocumentOrder();
            Deserializer deserializer = new Deserializer();
            // Reads the sample file from the Dane folder beside the test binaries and fails with
            // the deserializer's message if that goes wrong. It then overwrites the order number
            // so each test can use its own.
            Assert.True(deserializer.deserializeOrder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dane", "zamowienie.xml"), ref zamowienie), deserializer.ErrorMessage);
            zamowienie.OrderHeader.OrderNumber = numer;
            return zamowienie;
        }
    }

    /// <summary>
    /// Ties the collection name to the fixture. All classes marked Sfera share one instance, and
    /// their tests do not run in parallel with each other.
    /// </summary>
    [CollectionDefinition("Sfera")]
    public class SferaKolekcja : ICollectionFixture<SferaFixture> { }

    /// <summary>
    /// The program runs on Polish Windows: numbers such as "12,5" are read by the pl-PL culture.
    /// </summary>
    public abstract class TestyPl
    {
        protected TestyPl()
        {
            // xUnit creates a new test class instance for every test, so this runs before each
            // test body.
            CultureInfo.CurrentCulture = new CultureInfo("pl-PL");
        }
    }
}
