/*
 * Runs the order import end to end against the shared in-memory database. Each test reads the
 * sample order through the fixture, alters the order or the settings, and passes them in turn
 * through Zamowienie_Przygotuj, Zamowienie_DodajPozycje and Zamowienie_Zapisz on OperacjeNexo.
 * Client settings reach every call through PrzezBaze, and global settings reach the header step
 * that way, so they arrive in the encrypted round-trip form the program uses. OperacjeNexo reports
 * problems in its static listaBledow and listaBledowPozycji lists, which the tests read right
 * after each call. Saved orders stay in the shared database, and a repeated number is rejected as
 * a duplicate, so each test gives its order its own number.
 */
using System;
using System.Linq;
using InsERT.Moria.ModelDanych;
using PomocneECOD.OrderGlobals;
using PomocneECOD.OrdersKlienta;
using Xunit;
using static PomocneECOD.OrderClass;

namespace i_OrderFromEDI_nexo.Tests
{
    /// <summary>
    /// EDI file -> Deserializer -> OperacjeNexo, with settings saved and read as the program does.
    /// </summary>
    [Collection("Sfera")]
    public class ImportZamowieniaTests : TestyPl
    {
        /// <summary>
        /// Shared fixture, used to fetch saved documents from its database and to compare parties
        /// by reference with its Sklep.
        /// </summary>
        private readonly SferaFixture sfera;

        public ImportZamowieniaTests(SferaFixture sfera)
        {
            this.sfera = sfera;
        }

        /// <summary>
        /// Runs only the header step. A false result means the order was rejected, with the reasons
        /// left in OperacjeNexo.listaBledow, which the rejection tests then search.
        /// </summary>
        private static bool Przygotuj(DocumentOrder zamowienie, OrderSetingsKlienta klient, OrderSetingsGlobal globalne)
        {
            return OperacjeNexo.Zamowienie_Przygotuj(zamowienie.OrderHeader, zamowienie.OrderParties, zamowienie.OrderSummary, SferaFixture.PrzezBaze(klient), SferaFixture.PrzezBaze(globalne), "zamowienie.xml");
        }

        /// <summary>
        /// Full import of one order. The header and line steps must both succeed, with their error
        /// lists as the assertion messages. The save must then return a positive id, which selects
        /// the single matching ZK document in the fixture database. A zero id means failure, with
        /// the reason in bledy.
        /// </summary>
        private DokumentZK Importuj(DocumentOrder zamowienie, OrderSetingsKlienta klient, OrderSetingsGlobal globalne)
        {
            Assert.True(Przygotuj(zamowienie, klient, globalne), string.Join("\n", OperacjeNexo.listaBledow));
            Assert.True(OperacjeNexo.Zamowienie_DodajPozycje(zamowienie.OrderLines.Line, SferaFixture.PrzezBaze(klient), globalne), string.Join("\n", OperacjeNexo.listaBledowPozycji));
            string bledy;
            int id = OperacjeNexo.Zamowienie_Zapisz(out bledy);
            Assert.True(id > 0, bledy);
            return sfera.Baza.Zamowienia.Single(x => x.Id == id);
        }

        [Fact]
        public void Import_ZapisujeZamowienieZNaglowkiemKontrahentemIPozycjami()
        {
            // The NIP is Sklep's in the fixture, so the parties resolve to that shop. These
            // settings turn on net prices taken from the order, a new item for unknown goods and
            // the delivery term.
            OrderSetingsKlienta klient = SferaFixture.UstawieniaKlienta("1234563218");
            klient.Magazyn = "MAG2";
            klient.TypCeny = TypCeny.netto;
            klient.CzyUstawiamyCeneZZamowienia = true;
            klient.CzyDodacUJDlaBrakTowaru = true;
            klient.ExpectedDeliveryDate.CzyUstawicTerminRealizacji = true;

            DokumentZK zk = Importuj(SferaFixture.WczytajZamowienie("IMP/1"), klient, SferaFixture.UstawieniaGlobalne());

            Assert.Equal("ZK", zk.Symbol);
            Assert.Same(sfera.Sklep, zk.Podmiot);
            Assert.Same(sfera.Sklep, zk.NabywcaSprzedawca);
            Assert.Equal("IMP/1", zk.NumerZewnetrzny);
            Assert.Equal(new DateTime(2026, 12, 1), zk.DataWydaniaWystawienia);
            Assert.Equal(new DateTime(2026, 12, 10), zk.TerminRealizacji);
            Assert.Equal("EUR", zk.Waluta.Symbol);
            Assert.Equal("MAG2", zk.Magazyn.Symbol);
            Assert.StartsWith("Dostawa rano", zk.Uwagi);

            // Three lines are expected: two items found by barcode, and a third whose EAN matches
            // no item, added with the Usługa unit because CzyDodacUJDlaBrakTowaru is on. The
            // quantity 12.5 depends on the pl-PL culture set by TestyPl.
            Assert.Equal(3, zk.Pozycje.Count);
            Assert.Equal("MLEKO", zk.Pozycje[0].Asortyment.Symbol);
            Assert.Equal(12.5m, zk.Pozycje[0].Ilosc);
            Assert.Equal(2m, zk.Pozycje[0].Cena.NettoPoRabacie);
            Assert.Equal("CHLEB", zk.Pozycje[1].Asortyment.Symbol);
            Assert.Equal(3m, zk.Pozycje[1].Ilosc);
            Assert.Equal(0m, zk.Pozycje[1].Cena.NettoPoRabacie);
            Assert.Equal("5909999999999", zk.Pozycje[2].AsortymentHistoria.Symbol);
            Assert.Equal("Usługa", zk.Pozycje[2].Jednostka.Nazwa);
            Assert.Equal(2m, zk.Pozycje[2].Ilosc);
            Assert.Equal(10m, zk.Pozycje[2].Wartosc.NettoPoRabacie);
            Assert.Equal(new[] { 1, 2, 3 }, zk.Pozycje.Select(x => x.LP));
        }

        [Fact]
        public void Przygotuj_OdrzucaZamowienieDoInnejFirmyIBezPolaWyszukiwania()
        {
            OrderSetingsKlienta klient = SferaFixture.UstawieniaKlienta("1234563218");
            OrderSetingsGlobal innyIln = SferaFixture.UstawieniaGlobalne();
            // With the company ILN changed, the order no longer counts as addressed to this firm,
            // and CzySprawdzacILN is on, so preparation must fail with that message.
            innyIln.ILNPodmiotu.ILN = "5900000000000";
            Assert.False(Przygotuj(SferaFixture.WczytajZamowienie("ILN/1"), klient, innyIln));
            Assert.Contains(OperacjeNexo.listaBledow, x => x.Contains("nie jest skierowanie do Twojej firmy"));

            OrderSetingsGlobal bezPola = SferaFixture.UstawieniaGlobalne();
            // An empty custom-field name leaves no way to find the client by ILN, and this must be
            // reported as a settings error.
            bezPola.ObslugaWyszukiwania.PoleWlasne.PoleWlasne = "";
            Assert.False(Przygotuj(SferaFixture.WczytajZamowienie("ILN/2"), klient, bezPola));
            Assert.Contains(OperacjeNexo.listaBledow, x => x.Contains("Błędne lub brak ustawień dotyczących obsługi <ILN>"));
        }

        [Fact]
        public void Przygotuj_DuplikatOdrzucaAlboWczytujeIOznaczaFlaga()
        {
            OrderSetingsKlienta klient = SferaFixture.UstawieniaKlienta("1234563218");
            OrderSetingsGlobal globalne = SferaFixture.UstawieniaGlobalne();
            // DUP/1 is saved here, so preparing it again under the default Duplikaty settings must
            // fail with the already-exists message.
            Importuj(SferaFixture.WczytajZamowienie("DUP/1"), klient, globalne);

            Assert.False(Przygotuj(SferaFixture.WczytajZamowienie("DUP/1"), klient, globalne));
            Assert.Contains(OperacjeNexo.listaBledow, x => x.Contains("już istnieje w systemie"));

            // Duplicate detection must also hold when the client NIP is written with dashes and
            // CzyPolePodtytul is on.
            OrderSetingsKlienta nipZKreskami = SferaFixture.UstawieniaKlienta("123-456-32-18");
            nipZKreskami.OrderNumber = new OrderNumber() { CzyPolePodtytul = true };
            Importuj(SferaFixture.WczytajZamowienie("DUP/2"), nipZKreskami, globalne);
            Assert.False(Przygotuj(SferaFixture.WczytajZamowienie("DUP/2"), nipZKreskami, globalne));

            // With duplicates loaded and marked, the same number imports twice more. The delivery
            // point carries the Hurtownia NIP with a PL prefix and dashes, and it must resolve to
            // the fixture's second party, which becomes the receiver and the external delivery
            // address.
            klient.ObslugaDuplikatow = new Duplikaty { CzyWczytywacDuplikaty = true, CzyOznaczacDuplikaty = true, FlagaDuplikatu = "Duplikat EDI" };
            klient.DeliveryPoint.UstawienieNaDokumencie = NexoKontrahentaNaDokumencie.odbiorca;
            DocumentOrder zDostawa = SferaFixture.WczytajZamowienie("DUP/1");
            zDostawa.OrderParties.DeliveryPoint = new PomocneECOD.OrderClass.DeliveryPoint { TaxID = "PL777-000-11-11", Name = "Hurtownia" };
            DokumentZK drugi = Importuj(zDostawa, klient, globalne);
            Assert.Equal("Hurtownia", drugi.Odbiorca.NazwaSkrocona);
            Assert.Same(drugi.Odbiorca.AdresPodstawowy.Aktualny, drugi.MiejsceDostawyZewnetrzne);
            DokumentZK trzeci = Importuj(SferaFixture.WczytajZamowienie("DUP/1"), klient, globalne);

            // Both extra copies must point to one custom flag with the configured name, and that
            // flag's description must be DUPLIKAT.
            FlagaWlasna flaga = sfera.Baza.FlagiWlasne.Single(x => x.Nazwa == "Duplikat EDI");
            Assert.Equal("DUPLIKAT", flaga.Opis);
            Assert.Same(flaga, drugi.FlagaWlasna);
            Assert.Same(flaga, trzeci.FlagaWlasna);
        }

        [Fact]
        public void Przygotuj_KlientBezNipDostajeStaleMapowanieIPozycjePoEan()
        {
            // A client with no NIP. The delivery point ILN equals Sklep's ILN custom value, and
            // the test expects Sklep as receiver, while the unknown ultimate-customer ILN must not
            // stop the import.
            OrderSetingsKlienta klient = SferaFixture.UstawieniaKlienta(null);
            klient.CzyDodacUJDlaBrakTowaru = true;
            DocumentOrder zamowienie = SferaFixture.WczytajZamowienie("BEZNIP/1");
            zamowienie.OrderParties.DeliveryPoint = new PomocneECOD.OrderClass.DeliveryPoint { ILN = "5900000000017" };
            zamowienie.OrderParties.UltimateCustomer = new PomocneECOD.OrderClass.UltimateCustomer { ILN = "5900000000666" };

            DokumentZK zk = Importuj(zamowienie, klient, SferaFixture.UstawieniaGlobalne());

            // With no warehouse in the settings, the document gets MAG, the logged-in operator's
            // default. Unlike the first test, the unknown EAN line is skipped and reported, even
            // though CzyDodacUJDlaBrakTowaru is on.
            Assert.Equal("MAG", zk.Magazyn.Symbol);
            Assert.Same(sfera.Sklep, zk.Odbiorca);
            Assert.Equal("TOWAR", zk.KategoriaDokumentu.Nazwa);
            Assert.Equal("Dostawa rano", zk.Uwagi);
            Assert.Equal(new[] { "MLEKO", "CHLEB" }, zk.Pozycje.Select(x => x.Asortyment.Symbol));
            Assert.Equal(2m, zk.Pozycje[0].Cena.NettoPoRabacie);
            Assert.Contains(OperacjeNexo.listaBledow, x => x.Contains("Pominięto asortyment o nr. EAN: 5909999999999"));
        }

        [Fact]
        public void DodajPozycje_KazdaLiniaMaWlasneWyszukiwanieIUwagi()
        {
            OrderSetingsKlienta klient = SferaFixture.UstawieniaKlienta("1234563218");
            // Items are searched by symbol, so the EAN fields are overwritten with symbols, and
            // the positions must keep the line order: CHLEB, then MLEKO.
            klient.WyszukajTowarPo = NexoRozpoznajTowarPo.Symbol;
            DocumentOrder zamowienie = SferaFixture.WczytajZamowienie("SYM/1");
            zamowienie.OrderLines.Line[0].LineItem.EAN = "CHLEB";
            zamowienie.OrderLines.Line[1].LineItem.EAN = "MLEKO";

            DokumentZK zk = Importuj(zamowienie, klient, SferaFixture.UstawieniaGlobalne());

            Assert.Equal(new[] { "CHLEB", "MLEKO" }, zk.Pozycje.Select(x => x.Asortyment.Symbol));

            // Both item-code settings point at the KodKlienta custom field, which only MLEKO has,
            // set to K-77. The first line's EAN matches nothing, so that line must be found by its
            // buyer code, and the third line is removed.
            OrderSetingsKlienta poPolach = SferaFixture.UstawieniaKlienta("1234563218");
            poPolach.BuyerItemCode.PoleWlasne = "KodKlienta";
            poPolach.SupplierItemCode.PoleWlasne = "KodKlienta";
            DocumentOrder zKodami = SferaFixture.WczytajZamowienie("KOD/1");
            zKodami.OrderLines.Line.RemoveAt(2);
            zKodami.OrderLines.Line[0].LineItem = new PomocneECOD.OrderClass.LineItem { EAN = "0000000000000", BuyerItemCode = "K-77", SupplierItemCode = "S-1", OrderedQuantity = "1", Remarks = "R1" };
            zKodami.OrderLines.Line[1].LineItem.Remarks = "R2";

            DokumentZK zk2 = Importuj(zKodami, poPolach, SferaFixture.UstawieniaGlobalne());

            Assert.Equal(new[] { "MLEKO", "CHLEB" }, zk2.Pozycje.Select(x => x.Asortyment.Symbol));
            // The remark of the line found by code gets both codes appended, each ending in a
            // newline. The line found by EAN keeps its remark unchanged.
            Assert.Equal(new[] { "R1 BuyerItemCode K-77\n SupplierItemCode S-1\n", "R2" }, zk2.Pozycje.Select(x => x.Opis));
        }

        [Fact]
        public void Przygotuj_TypFpTworzyProFormeZUwagamiZeSlotow()
        {
            OrderSetingsKlienta klient = SferaFixture.UstawieniaKlienta("1234563218");
            klient.TypDokumentu = NexoTypDokumentu.FP;
            // With DopisanieDoUwag set to 3, the remarks must be the order remark followed by the
            // order-number line, in the exact spacing asserted below.
            klient.OrderNumber.DopisanieDoUwag = 3;

            DokumentZK fp = Importuj(SferaFixture.WczytajZamowienie("FP/1"), klient, SferaFixture.UstawieniaGlobalne());

            Assert.Equal("FP", fp.Symbol);
            Assert.Equal("Dostawa rano \n OrderNumber = FP/1 \n ", fp.Uwagi);
        }

        [Fact]
        public void Zapisz_BezKontrahentaZwracaZeroIPowod_ZPolemWlasnymZapisujePole()
        {
            OrderSetingsKlienta klient = SferaFixture.UstawieniaKlienta("1234563218");
            DocumentOrder nieznany = SferaFixture.WczytajZamowienie("ZAP/1");
            // Both buyer identifiers are replaced with values absent from the database.
            // Preparation still succeeds, but the save returns 0 with a message that no party was
            // given.
            nieznany.OrderParties.Buyer.ILN = "5900000000666";
            nieznany.OrderParties.Buyer.TaxID = "9990009999";
            Assert.True(Przygotuj(nieznany, klient, SferaFixture.UstawieniaGlobalne()));
            string bledy;
            Assert.Equal(0, OperacjeNexo.Zamowienie_Zapisz(out bledy));
            Assert.Contains("Błąd zapisu zamówienia", bledy);
            Assert.Contains("nie wskazano podmiotu", bledy);

            Assert.True(Przygotuj(SferaFixture.WczytajZamowienie("ZAP/2"), klient, SferaFixture.UstawieniaGlobalne()));
            // This overload must store the given text in the named custom field of the saved
            // document, and the test reads it back through the helper's custom-field accessor.
            int id = OperacjeNexo.Zamowienie_Zapisz("Błędy importu", "brak ceny", out bledy);
            Assert.True(id > 0, bledy);
            DokumentZK zk = sfera.Baza.Zamowienia.Single(x => x.Id == id);
            Assert.Equal("brak ceny", NexoHelperClass.Core.NexoHelperClass.Sfera.UtworzPolaWlasneAdv2Accessor(zk, true).PobierzWartoscTypuTekst("Błędy importu"));
        }
    }
}
