/*
 * Reads an EDI order XML file into a DocumentOrder and saves it as an order through OperacjeNexo.
 * deserializeOrder fills the DocumentOrder that ZapiszDokumentZamówieniaWNexo then takes by ref.
 * Saving decrypts the global settings and finds the buyer by ILN, then by NIP. It then loads that
 * buyer's encrypted settings from SQL and calls Zamowienie_Przygotuj, Zamowienie_DodajPozycje and
 * Zamowienie_Zapisz in that order. Progress and error text is only ever appended to ErrorMessage,
 * so it grows across calls on the same instance.
 */
using Newtonsoft.Json;
using NexoHelperClass.Core;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using Pomocne;
using static PomocneECOD.OrderClass;
using PomocneECOD.OrderGlobals;
using InsERT.Moria.ModelDanych;
using PomocneECOD.OrdersKlienta;

namespace i_OrderFromEDI_nexo
{
  public class Deserializer
  {
    /// <summary>
    /// Log text built up by every method here, with most entries ending in a newline; nothing in
    /// this class resets it.
    /// </summary>
    public string ErrorMessage { get; set; }
    
    /// <summary>
    /// OC is assigned only after Deserialize returns, so on any exception it keeps the value it was
    /// passed and the method returns false.
    /// </summary>
    public bool deserializeOrder(string path, ref DocumentOrder OC)
    {
      XmlSerializer serializer;
      
      try
      {
        // The XML root element must be named Document-Order, or deserialization throws and the
        // error is logged.
        XmlRootAttribute xmlRoot = new XmlRootAttribute();
        
        xmlRoot.ElementName = "Document-Order";
        xmlRoot.IsNullable = true;
        
        serializer = new XmlSerializer(typeof (DocumentOrder), xmlRoot);
        using (StreamReader reader = new StreamReader(path))
        {
          OC = (DocumentOrder) serializer.Deserialize(reader);
        }
        
        return OC != null;
        
      }
      catch (Exception ex)
      {
        this.ErrorMessage = this.ErrorMessage + "Xml Serializer: " + ex.Message + "\n";
        return false;
      }
    }
    /// <summary>
    /// Returns true only when Zamowienie_Zapisz reports a value above zero; every earlier failed
    /// step leaves czyZapisano false.
    /// </summary>
    public bool ZapiszDokumentZamówieniaWNexo(
      ref DocumentOrder OC,
      string nazwaPliku)
    {
      bool czyZapisano = false;
      try
      {
        // Global settings are kept as encrypted JSON in the application settings and are decrypted
        // before being parsed.
        OrderSetingsGlobal orderSetingsGlobal = JsonConvert.DeserializeObject<OrderSetingsGlobal>(Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.GlobalSettings));
        // If this check fails, no lookup or save is tried and the result is false.
        if (NexoHelperClass.Core.NexoHelperClass.CzySferaUruchomiona())
        {
          Podmiot podm = null;

          if (OC != null)
          {
            // The first lookup matches the buyer's ILN against the custom field named in
            // ObslugaWyszukiwania.PoleWlasne.PoleWlasne.
            if (OC.OrderParties.Buyer != null && !string.IsNullOrEmpty(OC.OrderParties.Buyer.ILN))
            {
              podm = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(OC.OrderParties.Buyer.ILN, orderSetingsGlobal.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
            }
            if (podm == null)
            {
              string nip = null;
              if (OC.OrderParties.Buyer != null && !string.IsNullOrEmpty(OC.OrderParties.Buyer.TaxID))
              {
                nip = OC.OrderParties.Buyer.TaxID.Replace("-", "");                
              }

              if(!string.IsNullOrEmpty(nip))
              {
                // Keeps the last 10 characters, e.g. "PL1234567890" (12 chars) becomes
                // "1234567890".
                if (nip.Length > 10)
                {
                  var poczatek = nip.Length - 10;
                  nip = nip.Substring(poczatek, 10);
                }
                // Drops every non-digit character, e.g. "12A4567890" becomes "124567890".
                if (!nip.All(char.IsDigit))
                {
                  string cyfry = null;
                  var znaki = nip.ToCharArray();

                  for (int q = 0; q < znaki.Length; q++)
                  {
                    if (!znaki[q].ToString().All(char.IsDigit))
                    {
                      znaki[q] = 'c';
                    }
                    cyfry = cyfry + znaki[q].ToString();
                  }
                  nip = cyfry.Replace("c", "");
                }
              }

              if (!string.IsNullOrEmpty(nip))
              {
                // Loads all records into a list, then takes the first whose NIP equals the cleaned
                // number.
                podm = NexoHelperClass.Core.NexoHelperClass.Sfera.PodajObiektTypu<InsERT.Moria.Klienci.IPodmioty>().Dane.Wszystkie().ToList().Where(x => x.NIP == nip).FirstOrDefault();
              }
            }

            // Stays empty when no settings row is read, which sends control to the
            // missing-settings message below.
            string ustawieniaKlienta = "";

            if (podm != null)
            {
              using (SqlConnection conn = new SqlConnection(Szyfrowanie.Deszyfrujv2(Properties.Settings.Default.Conn)))
              {

                // The buyer's Id is used as id_usera, and the global-settings row is excluded so
                // that only the client row is read.
                string query = "SELECT Wartosc FROM [dbo].[__welrobex_Parametry] WHERE id_usera = @idUsera AND Aplikacja = @aplikacja AND Nazwa != 'OrderGlobalSetings'";

                conn.Open();
                using (SqlCommand command = new SqlCommand(query, conn))
                {
                  command.Parameters.AddWithValue("@idUsera", podm.Id);
                  command.Parameters.AddWithValue("@aplikacja", Properties.Settings.Default.Nazwa ?? "");
                  try
                  {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                      if (reader.HasRows)
                      {
                        while (reader.Read())
                        {
                          // If several rows match, the last row read wins.
                          ustawieniaKlienta = reader["Wartosc"].ToString();
                        }
                      }
                    }
                  }
                  catch (SqlException ex)
                  {
                    // A failed query is logged, and the method goes on with whatever value
                    // ustawieniaKlienta holds by then.
                    ErrorMessage = ErrorMessage + "Pobieranie ustawień dla klienta: " + ex.Message + "\n";
                  }
                }
              }

              OrderSetingsKlienta orderKlienta = new OrderSetingsKlienta();

              if (ustawieniaKlienta != "")
              {
                orderKlienta = JsonConvert.DeserializeObject<OrderSetingsKlienta>(Szyfrowanie.Deszyfrujv2(ustawieniaKlienta));

                ErrorMessage = ErrorMessage + "Rozpoczynam przygotowanie Zamowienia\n";
                
                // Prepares the order header from the document; if this returns false, no lines are
                // added and nothing is saved.
                if (OperacjeNexo.Zamowienie_Przygotuj(OC.OrderHeader, OC.OrderParties, OC.OrderSummary, orderKlienta, orderSetingsGlobal, nazwaPliku))
                {
                  ErrorMessage = ErrorMessage + "Przygotowanie poszlo pomyslnie\n sprawdzam ile jest linii\n";

                  // An order with no lines is never saved, so the result stays false.
                  if (OC.OrderLines.Line.Count > 0)
                  {
                    ErrorMessage = ErrorMessage + "Lini jest " + OC.OrderLines.Line.Count().ToString() + "\nRzutowanie Line na listaPozycji\n";

                    var lista = OC.OrderLines.Line;

                   
                    ErrorMessage = ErrorMessage + "Rzutowanie ok\n Dodaje pozycje do zamowienia\n";

                    if (OperacjeNexo.Zamowienie_DodajPozycje(lista, orderKlienta, orderSetingsGlobal))
                    {
                      ErrorMessage = ErrorMessage + "Dodano pozycje poprawnie\n";

                      string bledy = "";

                      // When enabled, the header and line error lists that OperacjeNexo built up
                      // during the earlier steps are joined and written into the custom field
                      // named NazwaPolaWlasnego.
                      if (orderSetingsGlobal.ObslugaBledow.CzyPisacDoPolaWlasnego && orderSetingsGlobal.ObslugaBledow.NazwaPolaWlasnego != null)
                      {
                        czyZapisano = OperacjeNexo.Zamowienie_Zapisz(orderSetingsGlobal.ObslugaBledow.NazwaPolaWlasnego, KonwertujZListyNaString(OperacjeNexo.listaBledow) + " " + KonwertujZListyNaString(OperacjeNexo.listaBledowPozycji), out bledy) > 0;
                      }
                      else
                      {
                        czyZapisano = OperacjeNexo.Zamowienie_Zapisz(out bledy) > 0;
                      }


                      // Text that the save step returns through bledy is appended to the log.
                      if (!string.IsNullOrEmpty(bledy))
                      {
                        ErrorMessage = ErrorMessage + bledy + "\n";
                      }
                    }
                  }
                }
              }
              else
              {
                // Reached when the buyer was found but no settings row was read for it.
                ErrorMessage = ErrorMessage + "Brak ustawień klienta w bazie danych: " + (!string.IsNullOrEmpty(OC.OrderParties.Buyer.Name) ? OC.OrderParties.Buyer.Name + "\n" : "") + "ILN: " + OC.OrderParties.Buyer.ILN + "\nDodaj nowego klienta lub sprawdź poprawność zamówienia";
              }
            }
            else
            {
              // Reached when neither the ILN nor the NIP lookup found the buyer.
              ErrorMessage = ErrorMessage + "Brak klienta w bazie danych: " + (!string.IsNullOrEmpty(OC.OrderParties.Buyer?.Name) ? OC.OrderParties.Buyer.Name +"\n" : "") + "ILN: " + OC.OrderParties.Buyer?.ILN + "\nDodaj nowego klienta lub sprawdź poprawność zamówienia";
            }
          }
        }
        else
        {
          ErrorMessage = ErrorMessage + "Deserializer: Nie uruchomiono sfery \n";
        }
        // Reached on every path that did not throw, including when the check for a running Sfera
        // failed.
        ErrorMessage = ErrorMessage + "Zwracam wynik zapisu " + czyZapisano.ToString() + "\n";
        return czyZapisano;
      }
      catch (Exception ex)
      {
        ErrorMessage = ErrorMessage + "ZapiszDokumentZamówieniaWNexo: " + ex.Message + "\n";
      }
      return czyZapisano;
    }
    /// <summary>
    /// Each item is followed by a space and a newline, so ["a","b"] gives "a \nb \n"; an empty list
    /// gives "", and a null list throws inside the try, gets logged and yields "".
    /// </summary>
    public string KonwertujZListyNaString(List<string> lista)
    {
      string wynik = "";
      try
      {
        for (int i = 0; i < lista.Count; i++)
        {
          wynik = wynik + lista[i] + " \n";
        }
      }
      catch (Exception ex)
      {
        ErrorMessage = ErrorMessage + "Konwersja listy na string: " + ex.Message + "\n";
      }
      return wynik;
    }
  }
}
