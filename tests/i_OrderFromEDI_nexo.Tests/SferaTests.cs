/*
 * Tests the data-access helper directly: starting and ending a second connection, finding parties
 * and items by each key, and the deserializer's handling of a wrong file and an unknown client. A
 * separate class checks the encryption round trip and the theme lookup. The first test swaps the
 * helper's shared Sfera handle and restores it in finally, because the other tests in the
 * collection use the fixture's handle.
 */
using System;
using System.IO;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;
using Newtonsoft.Json;
using Pomocne;
using PomocneECOD.OrdersKlienta;
using Xunit;
using static PomocneECOD.OrderClass;
using Helper = NexoHelperClass.Core.NexoHelperClass;

namespace i_OrderFromEDI_nexo.Tests
{
    [Collection("Sfera")]
    public class SferaTests : TestyPl
    {
        private readonly SferaFixture sfera;

        public SferaTests(SferaFixture sfera)
        {
            this.sfera = sfera;
        }

        [Fact]
        public void Polaczenie_LogujeZnanegoOperatoraIKonczySfere()
        {
            Baza baza = Baza.Utworz("serwer2", "POLACZENIE");
            baza.Operatorzy.Add(new Uzytkownik { Id = 7, Login = "ala", Haslo = "kot" });
            // Saved so the fixture's connection is put back even if an assertion fails.
            Uchwyt wspolna = Helper.Sfera;
            try
            {
                Helper.UruchomSfere("POLACZENIE", "serwer2", false, "sa", "haslo");
                Helper.ZalogujOperatoraSfery("ala", "kot");
                Assert.True(Helper.CzySferaUruchomiona());
                Assert.Equal(7, Helper.Sfera.PodajObiektTypu<InsERT.Moria.Uzytkownicy.IZalogowanyUzytkownik>().Dane.Id);
                // A wrong password must throw rather than return.
                Assert.Throws<UnauthorizedAccessException>(() => Helper.ZalogujOperatoraSfery("ala", "pies"));

                Helper.ZakonczSfere();
                Assert.False(Helper.CzySferaUruchomiona());
            }
            finally
            {
                Helper.Sfera = wspolna;
            }
        }

        [Fact]
        public void KontrahentSzukaj_KazdaPostacZwracaToCzegoOczekujeWywolujacy()
        {
            // With the true flag, the second argument names a custom field. A matching value finds
            // Sklep, while an unknown value or an empty field name gives null.
            Assert.Same(sfera.Sklep, Helper.Kontrahent_Szukaj("5900000000017", "ILN", true));
            Assert.Null(Helper.Kontrahent_Szukaj("5900000000000", "ILN", true));
            Assert.Null(Helper.Kontrahent_Szukaj("5900000000017", "", true));

            // Without the flag, the second argument picks the key in any letter case, and NIP
            // matching ignores the PL prefix and dashes.
            Assert.Same(sfera.Sklep, Helper.Kontrahent_Szukaj("PL123-456-32-18", "NIP"));
            Assert.Equal("Hurtownia", Helper.Kontrahent_Szukaj("7770001111", "nip").NazwaSkrocona);
            Assert.Same(sfera.Sklep, Helper.Kontrahent_Szukaj("Sklep Test", "nazwa"));
            Assert.Same(sfera.Sklep, Helper.Kontrahent_Szukaj("5900000000017", "ILN"));
            Assert.Null(Helper.Kontrahent_Szukaj(null, "nip"));

            // The enum overload behaves differently: an unknown NIP gives a new party with no NIP
            // instead of null.
            Assert.Same(sfera.Sklep, Helper.Kontrahent_Szukaj("1234563218", NexoRozpoznajKontrahentaPo.NIP));
            Podmiot brak = Helper.Kontrahent_Szukaj("1111111111", NexoRozpoznajKontrahentaPo.NIP);
            Assert.NotNull(brak);
            Assert.Null(brak.NIP);

            // NIP and short name must both match the same party, so Sklep's NIP with the Hurtownia
            // name gives null.
            Assert.Same(sfera.Sklep, Helper.Kontrahent_Szukaj("123-456-32-18", "Sklep Test", NexoRozpoznajKontrahentaPo.NIP_I_Nazwa_Skrocona));
            Assert.Null(Helper.Kontrahent_Szukaj("1234563218", "Hurtownia", NexoRozpoznajKontrahentaPo.NIP_I_Nazwa_Skrocona));
        }

        [Fact]
        public void AsortymentSzukaj_PoKazdymPoluIPoluWlasnym()
        {
            Assert.Equal(1, Helper.Asortyment_Szukaj("5901234123457", NexoRozpoznajTowarPo.KodKreskowy).Id);
            Assert.Equal(2, Helper.Asortyment_Szukaj("CHLEB", NexoRozpoznajTowarPo.Symbol).Id);
            Assert.Equal(1, Helper.Asortyment_Szukaj("D-MLEKO", NexoRozpoznajTowarPo.SymbolDostawcy).Id);
            Assert.Equal(2, Helper.Asortyment_Szukaj("Chleb", NexoRozpoznajTowarPo.Nazwa).Id);
            Assert.Null(Helper.Asortyment_Szukaj("", NexoRozpoznajTowarPo.Nazwa));
            Assert.Null(Helper.Asortyment_Szukaj("5909999999999", NexoRozpoznajTowarPo.KodKreskowy));

            // The custom-field overload finds MLEKO by its KodKlienta value, and an unknown field
            // name gives null.
            Assert.Equal(1, Helper.Asortyment_Szukaj("K-77", "KodKlienta", true).Id);
            Assert.Null(Helper.Asortyment_Szukaj("K-77", "NieMaTakiegoPola", true));
        }

        [Fact]
        public void Deserializer_ZlyKorzenIKlientSpozaBazy()
        {
            Deserializer deserializer = new Deserializer();
            DocumentOrder zamowienie = new DocumentOrder();
            // This file does not parse as an order, so the call fails and the error message
            // carries the serializer's prefix.
            Assert.False(deserializer.deserializeOrder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dane", "faktura.xml"), ref zamowienie));
            Assert.Contains("Xml Serializer:", deserializer.ErrorMessage);

            // The save path reads global settings from the application setting, so they are
            // written there first in encrypted JSON form.
            Properties.Settings.Default.GlobalSettings = Szyfrowanie.Szyfrujv2(JsonConvert.SerializeObject(SferaFixture.UstawieniaGlobalne()));
            DocumentOrder nieznany = SferaFixture.WczytajZamowienie("OBCY/1");
            nieznany.OrderParties.Buyer.ILN = "5900000000666";
            nieznany.OrderParties.Buyer.TaxID = "PL999-000-99-99";
            Assert.False(deserializer.ZapiszDokumentZamówieniaWNexo(ref nieznany, "obcy.xml"));
            Assert.Contains("Brak klienta w bazie danych", deserializer.ErrorMessage);
        }
    }

    public class PomocneTests
    {
        [Fact]
        public void Szyfrowanie_OdwracaSieZPolskimiZnakami_NieBase64DajePusty()
        {
            string tekst = "{\"Nazwa\":\"Zażółć gęślą jaźń\"}";
            Assert.Equal(tekst, Szyfrowanie.Deszyfrujv2(Szyfrowanie.Szyfrujv2(tekst)));
            // Text that is not Base64 decrypts to an empty string instead of throwing.
            Assert.Equal("", Szyfrowanie.Deszyfrujv2("to nie jest base64!"));
        }

        [Fact]
        public void Motyw_UstawThemeDajeMotywZListyAlboNull()
        {
            Assert.IsType<Telerik.Windows.Controls.FluentTheme>(ThemeClass.UstawTheme("Fluent"));
            // An unknown theme name gives null, not a default theme.
            Assert.Null(ThemeClass.UstawTheme("Nieznany"));
        }
    }
}
