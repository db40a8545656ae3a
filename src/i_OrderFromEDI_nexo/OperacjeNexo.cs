/*
 * Builds a customer order document through the InsERT Moria API from an EDI order that has already
 * been parsed, and then saves it. The caller runs Zamowienie_Przygotuj first. It creates the
 * document in the shared static Zamowienie field and fills in the header and the parties.
 * Zamowienie_DodajPozycje then adds the lines, and one of the Zamowienie_Zapisz overloads saves
 * the document, disposes it and returns the new Id, or 0. The public methods catch their own
 * exceptions and write most problems as tagged text to the public lists listaBledow and
 * listaBledowPozycji. All state is static, so only one order can be in progress at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.ComponentModel.DataAnnotations;
using PomocneECOD.OrdersKlienta;

using InsERT.Moria.Dokumenty;
using InsERT.Moria.Sfera;
using InsERT.Moria.ModelDanych;
using System.Data;


using InsERT.Moria.API;
using InsERT.Moria.ModelDanych.Metadane;

using NexoHelperClass.Core;

namespace i_OrderFromEDI_nexo
{
    /// <summary>
    /// All working state lives in static fields and survives between calls. Each
    /// Zamowienie_Przygotuj call replaces the document, the note slots and the header report. Each
    /// Zamowienie_DodajPozycje call replaces the line report. After each call the caller reads the
    /// public report lists to learn what failed or was skipped. The methods never return these
    /// details.
    /// </summary>
    public static class OperacjeNexo
    {
        #region Variables
        /// <summary>
        /// Size of the _uwagi slot array. Each setting picks a slot through its DopisanieDoUwag
        /// value, and only 1 to 99 work. Zero is skipped by the "&gt; 0" tests. A value of 100 or
        /// more throws IndexOutOfRangeException, which the catch of that header section logs under
        /// its tag.
        /// </summary>
        private const int IloscWolnychUwag = 100;

        /// <summary>
        /// Copied once, when this class's static fields are initialised, from the helper's Sfera.
        /// The helper must already hold a connected handle by then. A value the helper gets later
        /// is not seen here. Every repository, custom-field manager and accessor in this file is
        /// obtained through this handle.
        /// </summary>
        private static Uchwyt Sfera = NexoHelperClass.Core.NexoHelperClass.Sfera;
        /// <summary>
        /// Header and party report for the last Zamowienie_Przygotuj call. It is created at the
        /// start of that call. Entries are plain text, often wrapped in tags such as
        /// &lt;OrderHeader&gt; or &lt;Buyer&gt; so the user can see where a problem arose. The list
        /// is null until the first preparation. SprawdzDuplikatZamowienia and the line loop for
        /// clients without a NIP also add to it, so both expect a preparation to have run first.
        /// </summary>
        public static List<string> listaBledow;
        /// <summary>
        /// Line report for the last Zamowienie_DodajPozycje call, created again on each call.
        /// Besides errors it holds progress entries: the &lt;Order-Lines&gt; tags, a marker that
        /// the list was not empty, and the final count of lines. A non-empty list therefore does
        /// not mean something failed.
        /// </summary>
        public static List<string> listaBledowPozycji;
        /// <summary>
        /// Numbered notes for header values that the settings want copied into the remarks. The
        /// header sections fill the slots, and the Remarks section joins them in slot order. When
        /// two settings use the same slot, the section that runs later overwrites the earlier text.
        /// A new array on every preparation keeps one order's notes out of the next.
        /// </summary>
        private static string[] _uwagi;

        /// <summary>
        /// The document being built. Zamowienie_Przygotuj creates it, Zamowienie_DodajPozycje and
        /// ObslugaUstawiajJako add to it, and Zamowienie_Zapisz saves and disposes it. It is null
        /// only until the first Zamowienie_Przygotuj call. Nothing in this class sets it back to
        /// null, so after a save it still refers to the disposed document.
        /// </summary>
        private static InsERT.Moria.Dokumenty.Logistyka.IZamowienieOdKlienta Zamowienie = null;
        #endregion

        /// <summary>
        /// Tells whether an order with this number already exists. If the client settings carry a
        /// NIP, the number is looked for only in the places where the settings store it: external
        /// number, subtitle and a custom field. Each search covers only orders whose party has that
        /// NIP. Without a NIP, only the external number is compared, across all orders. An
        /// exception is logged to listaBledow, and the method returns false unless a match was
        /// found before the failure.
        /// </summary>
        public static bool SprawdzDuplikatZamowienia(string numerZamowienia, OrderSetingsKlienta orderSetingsKlienta)
        {

            // The first matching check sets this flag. Each later check runs only while it is
            // still false, so at most one match is looked for.
            bool CzyIstnieje = false;

            try
            {

                // Repository of customer orders. Every check below starts from its
                // Dane.Wszystkie() and filters it with Where.
                var _ZamowieniaOdKlientow = Sfera.PodajObiektTypu<InsERT.Moria.Dokumenty.Logistyka.IZamowieniaOdKlientow>();

                // A NIP in the client settings enables the three store-specific checks. Without
                // one, only the simpler check in the else branch runs.
                if (orderSetingsKlienta.NIP != null)
                {
                    // Removes dashes and spaces, so "123-456-78-90" and "123 456 78 90" both
                    // become "1234567890". Only the settings value is cleaned. The stored
                    // Podmiot.NIP is compared unchanged, so it matches only if it is stored
                    // without dashes and spaces as well.
                    string WydobytyNIP = orderSetingsKlienta.NIP.Replace("-", "").Replace(" ", "");

                    // Runs only when the settings store the EDI order number in the
                    // external-number field. Zamowienie_Przygotuj writes it there under the same
                    // setting, so the check looks where the number would have been saved.
                    if (orderSetingsKlienta.OrderNumber.CzyNumerOryginalu == true)
                    {
                        // FirstOrDefault over the Id column gives 0 when no order matches. So ">
                        // 0" means that at least one order has this external number and this party
                        // NIP.
                        if(_ZamowieniaOdKlientow.Dane.Wszystkie().Where(x => x.NumerZewnetrzny == numerZamowienia && x.Podmiot.NIP == WydobytyNIP).Select(x => x.Id).FirstOrDefault() > 0)
                        {
                            CzyIstnieje = true;
                        }
                    }

                    // Second place the number may be stored: the subtitle. It is compared only if
                    // the external-number check found nothing.
                    if (orderSetingsKlienta.OrderNumber.CzyPolePodtytul == true)
                    {
                        if (!CzyIstnieje)
                        {
                            // Two Where calls apply both conditions, the subtitle equal to the
                            // number and the party NIP equal to the cleaned NIP. The first Id, or
                            // 0, decides the result.
                            if (_ZamowieniaOdKlientow.Dane.Wszystkie().Where(x => x.Podtytul == numerZamowienia).Where(x => x.Podmiot.NIP == WydobytyNIP).Select(x => x.Id).FirstOrDefault() > 0)
                            {
                                CzyIstnieje = true;
                            }
                        }
                    }

                    // Third place: a text custom field whose name the client settings give.
                    // Zamowienie_Przygotuj writes the number into the same field under the same
                    // setting.
                    if (orderSetingsKlienta.OrderNumber.OrderNumber_PoleWlasne != null)
                    {
                        if (!CzyIstnieje)
                        {
                            // The same setting supplies the field name read here and the field
                            // name written when orders are prepared, so the two stay in step.
                            string pwNazwa = orderSetingsKlienta.OrderNumber.OrderNumber_PoleWlasne;

                            InsERT.Moria.PolaWlasne2.IZaawansowanePolaWlasne managerPW = Sfera.PodajObiektTypu<InsERT.Moria.PolaWlasne2.IZaawansowanePolaWlasne>();
                            InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                            // Looks up the field definition for order documents. If no field of
                            // that name exists, the check is skipped and the method returns what
                            // the earlier checks found.
                            if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                            {
                                // Loads all orders of this party into memory, because the custom
                                // field is read one document at a time through an accessor and not
                                // inside the query. The time needed grows with the number of
                                // orders the party has.
                                var listaZamowien = _ZamowieniaOdKlientow.Dane.Wszystkie().Where(x => x.Podmiot.NIP == WydobytyNIP).ToList();

                                for (int i = 0; i < listaZamowien.Count; i++)
                                {
                                    try
                                    {
                                        // Accessor for the custom fields of one order. If creating
                                        // it or reading the value throws, the empty catch below
                                        // skips only that order and the loop goes on.
                                        var accessorPW = Sfera.UtworzPolaWlasneAdv2Accessor(listaZamowien[i], true);

                                        // Reads the field as text. The comparison below is exact
                                        // and case-sensitive, with no trimming.
                                        string pwWartosc = accessorPW.PobierzWartoscTypuTekst(pwNazwa);

                                        if (pwWartosc == numerZamowienia)
                                        {
                                            // Returns at once on the first match, without reading
                                            // the remaining orders and without setting
                                            // CzyIstnieje.
                                            return true;
                                        }

                                    }
                                    catch { }
                                }

                            }
                        }
                    }

                }
                else
                {
                    // Without a NIP the external number is compared across the orders of every
                    // party. The same number sent by two different customers therefore counts as a
                    // duplicate.
                    if (_ZamowieniaOdKlientow.Dane.Wszystkie().Where(x => x.NumerZewnetrzny == numerZamowienia).Select(x => x.Id).FirstOrDefault() > 0)
                    {
                        CzyIstnieje = true;
                    }
                }
            }
            catch (Exception e)
            {

                // Needs listaBledow to exist. Zamowienie_Przygotuj creates it before calling this
                // method. Any other caller must make sure a preparation has run.
                listaBledow.Add("SprawdzDuplikatZamowienia: " +e.Message);
            }

            // True when one of the checks matched before any exception. Otherwise false.
            return CzyIstnieje;
        }

        /// <summary>
        /// Creates a new document in Zamowienie and fills its header and parties from the parsed
        /// order, following the client settings (localSettings) and the global settings. Returns
        /// true when the chosen fill path reached its end, even if single fields failed and were
        /// logged. Returns false when the global search settings are missing, when the seller ILN
        /// check refuses the order, when a duplicate is found and duplicates are not allowed, or
        /// when an exception reaches the outer catch. nazwapliku is used only in the message about
        /// an order addressed to another company.
        /// </summary>
        public static bool Zamowienie_Przygotuj( PomocneECOD.OrderClass.OrderHeader orderHeader, 
                                                 PomocneECOD.OrderClass.OrderParties orderParties, 
                                                 PomocneECOD.OrderClass.OrderSummary orderSummary,
                                                 OrderSetingsKlienta localSettings, 
                                                 PomocneECOD.OrderGlobals.OrderSetingsGlobal globalSettings,
                                                 string nazwapliku)
        {
            // Stays false on every refusal path. Only the three fill paths set it to true, at
            // their end.
            bool czyUdanePrzygotowanie = false;
 
            try
            {
                // New slot array for this order, so notes from the previous order cannot reach
                // this order's remarks.
                _uwagi = new string[IloscWolnychUwag];

                // New report for this order. Every message below goes here, and the caller reads
                // it after this method returns.
                listaBledow = new List<string>();

                #region  kreacja

                // A document left unsaved by the previous order is released before it is replaced.
                if (Zamowienie != null)
                {
                    Zamowienie.Dispose();
                }

                // Choosing the document type is the only step where localSettings may be null. A
                // null value falls to the customer-order configuration. The fill paths below read
                // localSettings members directly, so if the global checks pass, a null value leads
                // to the outer catch and a false result.
                if (localSettings != null && localSettings.TypDokumentu == NexoTypDokumentu.FP)
                {
                    // Default configuration for pro forma invoices. The document is still created
                    // through the customer-order repository, only with this configuration.
                    Konfiguracja _konfiguracja = Sfera.PodajObiektTypu<InsERT.Moria.Dokumenty.Logistyka.IKonfiguracje>().DaneDomyslne.FakturaProForma;
                    // Creates a new document that has not been saved yet and keeps it in the
                    // shared field for the later calls.
                    Zamowienie = Sfera.PodajObiektTypu<InsERT.Moria.Dokumenty.Logistyka.IZamowieniaOdKlientow>().Utworz(_konfiguracja);

                }
                else
                {
                    // Default customer-order configuration, used for every document type except
                    // the pro forma one.
                    Konfiguracja _konfiguracja = Sfera.PodajObiektTypu<InsERT.Moria.Dokumenty.Logistyka.IKonfiguracje>().DaneDomyslne.ZamowienieOdKlienta;
                    Zamowienie = Sfera.PodajObiektTypu<InsERT.Moria.Dokumenty.Logistyka.IZamowieniaOdKlientow>().Utworz(_konfiguracja);

                }

                // Custom field definition manager. Every header section uses it to check that a
                // named field exists on order documents before writing to that field.
                InsERT.Moria.PolaWlasne2.IZaawansowanePolaWlasne managerPW = Sfera.PodajObiektTypu<InsERT.Moria.PolaWlasne2.IZaawansowanePolaWlasne>();
                string error = "";

                // Custom field accessor for the new document, made by the helper. The same
                // accessor serves every header section below, so it must be created after the
                // document and before the sections run.
                var accessorPW = NexoHelperClass.Core.NexoHelperClass.AccessorPolWlasnychDokumentZK(Zamowienie.Dane,out error);

                // A non-empty error text from the helper is logged, and preparation goes on with
                // the accessor the helper returned. Each later write through it sits in its own
                // empty catch.
                if(!string.IsNullOrEmpty(error))
                {
                    listaBledow.Add(error);
                }



                #region OrderSetings
                // Everything below needs the custom field that holds party ILN numbers in the
                // global search settings. Without its name the order is refused with the message
                // near the end of this method. Because of this check, the party sections of these
                // paths always find that name set and start with the ILN search.
                if (globalSettings != null && globalSettings.ObslugaWyszukiwania != null && globalSettings.ObslugaWyszukiwania.PoleWlasne != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != "")
                {

                    // czyZgodnyILN stays true when ILN checking is off. With checking on, it is true
                    // only if a configured ILN exists and equals the seller ILN in the message.
                    // Orders addressed to another seller are refused.
                    bool czyZgodnyILN = true;

                    if (globalSettings.ILNPodmiotu.CzySprawdzacILN)
                    {
                        if (globalSettings.ILNPodmiotu.ILN != null && globalSettings.ILNPodmiotu.ILN != "")
                        {
                            // Exact, case-sensitive comparison with no trimming. Extra spaces in
                            // either value make the order count as addressed to another seller,
                            // and it is refused.
                            if (orderParties.Seller.ILN == globalSettings.ILNPodmiotu.ILN)
                            {
                                czyZgodnyILN = true;
                            }
                            else
                            {
                                czyZgodnyILN = false;
                            }                                
                        }
                        else
                        {
                            czyZgodnyILN = false;
                        }
                    }

                    if(czyZgodnyILN)
                    {
                        // Picks the fill path. With a client NIP, the order is checked for
                        // duplicates and filled under the full client settings. Without one, the
                        // short path further down fills only basic fields and uses fixed defaults.
                        if (localSettings.NIP != null)
                        {
                            // Checks the incoming number. A match leads to the branch that loads
                            // the order only if duplicates are allowed and then flags it. No match
                            // leads to the normal full fill.
                            if(SprawdzDuplikatZamowienia(orderHeader.OrderNumber, localSettings))
                            {
                                // Duplicates allowed: the header and parties are filled the same
                                // way as in the non-duplicate path further down, except for small
                                // differences noted there, and the document is flagged afterwards.
                                if (localSettings.ObslugaDuplikatow.CzyWczytywacDuplikaty)
                                {
                                    #region OrderHeader
                                    // Opening tag of the header part of the report. Each failed
                                    // section adds its own tagged entry between this tag and the
                                    // closing one.
                                    listaBledow.Add("<OrderHeader>");

                                    if (orderHeader != null)
                                    {
                                        // Each field section has its own try, so a bad value is
                                        // logged and the other sections still run. This outer try
                                        // catches only what escapes all of them.
                                        try
                                        {
                                            #region OrderHeader.OrderNumber
                                            try
                                            {
                                                // The order number can go to several places at once:
                                                // external number, subtitle and a custom field, each
                                                // as the settings allow. czyNumerOryginalu records
                                                // whether any of them took the number. If none did,
                                                // the external number is used, so the number always
                                                // lands in some field unless an exception ends the
                                                // section.
                                                if (orderHeader.OrderNumber != null)
                                                {                                               
                                                    bool czyNumerOryginalu = false;
                                                    if (localSettings.OrderNumber.CzyNumerOryginalu == true)
                                                    {
                                                        // The external number is what
                                                        // SprawdzDuplikatZamowienia compares when
                                                        // CzyNumerOryginalu is on. Keeping both under one
                                                        // setting lets later imports detect this order.
                                                        Zamowienie.Dane.NumerZewnetrzny = orderHeader.OrderNumber;                                            
                                                        czyNumerOryginalu = true;
                                                    }
                                                    if (localSettings.OrderNumber.CzyPolePodtytul == true)
                                                    {
                                                        // Subtitle copy of the order number. A non-null
                                                        // vendor order number handled in the next section
                                                        // may overwrite it, because that section writes the
                                                        // subtitle too.
                                                        Zamowienie.Dane.Podtytul = orderHeader.OrderNumber;                                                
                                                        czyNumerOryginalu = true;
                                                    }
                                                    if (localSettings.OrderNumber.OrderNumber_PoleWlasne != null)
                                                    {
                                                        string pwNazwa = localSettings.OrderNumber.OrderNumber_PoleWlasne;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;
                                                        
                                                        // The custom field is written only if a field of
                                                        // that name is defined for order documents. An
                                                        // undefined name leaves the flag unchanged, so the
                                                        // external-number fallback can still apply.
                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                                                                                      
                                                                // An exception here is swallowed by the empty catch
                                                                // and the flag stays false. A failed write therefore
                                                                // also leads to the external-number fallback.
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, orderHeader.OrderNumber);
                                                                czyNumerOryginalu = true;
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                    // A slot number above zero stores "OrderNumber = "
                                                    // and the number in that slot of _uwagi. For
                                                    // example, slot 2 with number A1 stores "OrderNumber
                                                    // = A1", and the Remarks section later adds it to
                                                    // the document remarks.
                                                    if (localSettings.OrderNumber.DopisanieDoUwag > 0)
                                                    {
                                                        _uwagi[localSettings.OrderNumber.DopisanieDoUwag] = "OrderNumber = " + orderHeader.OrderNumber;
                                                    }
                                                    if(czyNumerOryginalu == false)
                                                    {
                                                        // Fallback place when no enabled target accepted the
                                                        // number.
                                                        Zamowienie.Dane.NumerZewnetrzny = orderHeader.OrderNumber;
                                                    }
                                                }


                                            }
                                            catch (Exception e)
                                            {
                                                // Errors of the order number section are logged
                                                // under the OrderName tag.
                                                listaBledow.Add("<OrderName>" + e.Message + "</OrderName>");
                                            }
                                            #endregion
                                            #region OrderHeader.VendorOrderNumber
                                            try
                                            {
                                                // The vendor order number is handled like the order
                                                // number, but its default place is the subtitle. It
                                                // goes to the subtitle if CzyPolePodtytul is set, to
                                                // a custom field if one is defined, optionally into
                                                // a note slot, and to the subtitle anyway if neither
                                                // target was written.
                                                if (orderHeader.VendorOrderNumber != null)
                                                {                                                
                                                    bool czyZostalOpisany = false;

                                                    if (localSettings.VendorOrderNumber.CzyPolePodtytul == true)
                                                    {
                                                        // Overwrites a subtitle set from the order number
                                                        // above. When both numbers go to the subtitle, the
                                                        // vendor number is what remains.
                                                        Zamowienie.Dane.Podtytul = orderHeader.VendorOrderNumber;                                                
                                                        czyZostalOpisany = true;
                                                    }
                                                    if(localSettings.VendorOrderNumber.VendorOrderNumber_PoleWlasne != null)
                                                    {                                                  
                                                        string pwNazwa = localSettings.VendorOrderNumber.VendorOrderNumber_PoleWlasne;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                        // The same definition check as for the order number.
                                                        // An unknown field name skips the write and leaves
                                                        // the subtitle fallback active.
                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {
                                                                // A successful write marks the number as stored and
                                                                // prevents the subtitle fallback. A swallowed
                                                                // exception leaves the fallback active.
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, orderHeader.VendorOrderNumber);
                                                                czyZostalOpisany = true;
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                    if(localSettings.VendorOrderNumber.DopisanieDoUwag > 0)
                                                    {
                                                        // Slot note. For example, slot 3 with value V9
                                                        // stores "VendorOrderNumber = V9". If the order
                                                        // number setting uses the same slot, this text
                                                        // replaces that note.
                                                        _uwagi[localSettings.VendorOrderNumber.DopisanieDoUwag] = "VendorOrderNumber = " + orderHeader.VendorOrderNumber;   
                                                    }
                                                    if(czyZostalOpisany == false)
                                                    {
                                                        // The subtitle is the fallback place, so the
                                                        // subtitle is written unless the custom field took
                                                        // the value and CzyPolePodtytul was off.
                                                        Zamowienie.Dane.Podtytul = orderHeader.VendorOrderNumber;
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<VendorOrderNumber>" + e.Message + "</VendorOrderNumber>");
                                            }
                                            #endregion
                                            #region OrderHeader.OrderDate
                                            try
                                            {
                                                // The order date can set the document issue date and
                                                // a custom text field, and it can be noted in a
                                                // slot. If neither target was set, the issue date is
                                                // still taken from the message, or set to today when
                                                // the text is empty.
                                                if (orderHeader.OrderDate != null)
                                                {                         
                                                    bool czyZostalaUstawiona = false;

                                                    if (localSettings.OrderDate.DataZamówienia == true)
                                                    {                                                    
                                                        // Convert.ToDateTime parses with the current
                                                        // culture. An empty or unreadable string throws, the
                                                        // catch logs it under <OrderDate>, and the rest of
                                                        // this section, including the slot note, is skipped.
                                                        Zamowienie.Dane.DataWydaniaWystawienia = Convert.ToDateTime(orderHeader.OrderDate);
                                                        czyZostalaUstawiona = true;
                                                    }
                                                    if (localSettings.OrderDate.DataZamówieniaPoleWlasne != null)
                                                    {                                                    
                                                        string pwNazwa = localSettings.OrderDate.DataZamówieniaPoleWlasne;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;
                                                        
                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                                                                                           
                                                                // Stores the raw text, not the parsed date, so the
                                                                // field keeps the exact format sent in the message.
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, orderHeader.OrderDate);
                                                                czyZostalaUstawiona = true;
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                    if (localSettings.OrderDate.DopisanieDoUwag > 0)
                                                    {
                                                        // The slot note also keeps the raw date text.
                                                        _uwagi[localSettings.OrderDate.DopisanieDoUwag] = "OrderDate = " + orderHeader.OrderDate;
                                                    }
                                                    if(czyZostalaUstawiona == false)
                                                    {
                                                        // Fallback: a non-empty string is parsed, and an
                                                        // empty one gives DateTime.Today. For example, ""
                                                        // sets the issue date to today at midnight.
                                                        Zamowienie.Dane.DataWydaniaWystawienia = orderHeader.OrderDate.Length > 0 ? Convert.ToDateTime(orderHeader.OrderDate) : DateTime.Today;
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<OrderDate>" + e.Message + "</OrderDate>");
                                            }

                                            #endregion
                                            #region OrderHeader.OrderTime
                                            try
                                            {
                                                // The order time has no document field of its own.
                                                // It can only be noted in a slot and copied into a
                                                // custom text field.
                                                if (orderHeader.OrderTime != null)
                                                {
                                                    if (localSettings.OrderTime.DopisanieDoUwag > 0)
                                                    {
                                                        // The time note is written before the custom field,
                                                        // so it stays even if the field write fails.
                                                        _uwagi[localSettings.OrderTime.DopisanieDoUwag] = "OrderTime = " + orderHeader.OrderTime;
                                                    }
                                                    if (localSettings.OrderTime.PoleWlasne != null)
                                                    {                                                   
                                                        string pwNazwa = localSettings.OrderTime.PoleWlasne;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                                                                                           
                                                                // No flag is kept for the time, because there is no
                                                                // fallback place for it.
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, orderHeader.OrderTime);
                                                                
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<OrderTime>" + e.Message + "</OrderTime>");
                                            }
                                            #endregion                                       
                                            #region OrderHeader.ExpectedDeliveryDate
                                            try
                                            {
                                                // In this path ExpectedDeliveryDate is not first
                                                // tested for null. With CzyUstawicTerminRealizacji
                                                // on, a null value throws when Length is read, the
                                                // error is logged under <ExpectedDeliveryDate>, and
                                                // the custom field step is skipped. With the setting
                                                // off, the completion date becomes today.
                                                if(localSettings.ExpectedDeliveryDate.CzyUstawicTerminRealizacji)
                                                {
                                                    // The delivery date becomes the completion date, or
                                                    // today when the text is empty. An unreadable text
                                                    // throws and is logged.
                                                    Zamowienie.Dane.TerminRealizacji = orderHeader.ExpectedDeliveryDate.Length > 0 ? Convert.ToDateTime(orderHeader.ExpectedDeliveryDate) : DateTime.Today;                                                
                                                }else
                                                {
                                                    // With the setting off, the completion date is set
                                                    // to today and not left at the document's own value.
                                                    Zamowienie.Dane.TerminRealizacji = System.DateTime.Today;
                                                }

                                                if(localSettings.ExpectedDeliveryDate.NazwaPola != null)
                                                {                                              
                                                    // Here the field name sits one level deeper, in
                                                    // NazwaPola.PoleWlasne, while the other sections
                                                    // read PoleWlasne directly from their setting. A
                                                    // non-null NazwaPola with a null name is passed to
                                                    // the definition check unchanged.
                                                    string pwNazwa = localSettings.ExpectedDeliveryDate.NazwaPola.PoleWlasne;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {  
                                                            // Raw delivery date text goes into the custom field.
                                                            // The completion date above holds the parsed value.
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, orderHeader.ExpectedDeliveryDate);
                                                        }
                                                        catch { }
                                                    }
                                                }                                           
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<ExpectedDeliveryDate>" + e.Message + "</ExpectedDeliveryDate>");
                                            }
                                            #endregion
                                            #region OrderHeader.ExpectedDeliveryTime
                                            try
                                            {
                                                // This section and the following date, time,
                                                // contract and expiry sections share one pattern.
                                                // When both the message value and the field name
                                                // from the settings are present, and the field is
                                                // defined on order documents, the raw text is
                                                // written to that custom field. No standard document
                                                // field is touched, and a failed write is ignored
                                                // without a log entry.
                                                if(orderHeader.ExpectedDeliveryTime != null)
                                                {                                              
                                                    if(localSettings.ExpectedDeliveryTime.PoleWlasne != null)
                                                    {
                                                        string pwNazwa = localSettings.ExpectedDeliveryTime.PoleWlasne;
                                                        // The value is copied as text. Times are not parsed
                                                        // or checked for format.
                                                        string pwWartosc = orderHeader.ExpectedDeliveryTime;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;
                                                        
                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                         
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<ExpectedDeliveryTime>" + e.Message + "</ExpectedDeliveryTime>");
                                            }
                                            #endregion
                                            #region OrderHeader.LatestDeliveryDate
                                            try
                                            {
                                                // Latest delivery date: written only to its
                                                // configured custom field, as text. An exception
                                                // outside the write is logged under
                                                // <LatestDeliveryDate>.
                                                if (orderHeader.LatestDeliveryDate != null)
                                                {
                                                    if (localSettings.LatestDeliveryDate.PoleWlasne != null)
                                                    {
                                                        string pwNazwa = localSettings.LatestDeliveryDate.PoleWlasne; 
                                                        string pwWartosc = orderHeader.LatestDeliveryDate;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;                                                   
                                                        
                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                            
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<LatestDeliveryDate>" + e.Message + "</LatestDeliveryDate>");
                                            }
                                            #endregion
                                            #region OrderHeader.LatestDeliveryTime
                                            try
                                            {
                                                // Latest delivery time, copied as text to its custom
                                                // field when both value and field name are present.
                                                if (orderHeader.LatestDeliveryTime != null)
                                                {
                                                    if (localSettings.LatestDeliveryTime.PoleWlasne != null)
                                                    {
                                                        string pwNazwa = localSettings.LatestDeliveryTime.PoleWlasne; 
                                                        string pwWartosc = orderHeader.LatestDeliveryTime;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;                                                   

                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                            
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<LatestDeliveryTime>" + e.Message + "</LatestDeliveryTime>");
                                            }
                                            #endregion
                                            #region OrderHeader.EarliestDeliveryDate
                                            try
                                            {
                                                // Earliest delivery date: custom field only, raw
                                                // text. No document date field is set from it.
                                                if (orderHeader.EarliestDeliveryDate != null)
                                                {
                                                    if (localSettings.EarliestDeliveryDate.PoleWlasne != null)
                                                    {
                                                        string pwNazwa = localSettings.EarliestDeliveryDate.PoleWlasne;
                                                        string pwWartosc = orderHeader.EarliestDeliveryDate;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;                                                   

                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                            
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<EarliestDeliveryDate>" + e.Message + "</EarliestDeliveryDate>");
                                            }
                                            #endregion
                                            #region OrderHeader.EarliestDeliveryTime
                                            try
                                            {
                                                // Earliest delivery time: same custom field pattern.
                                                // A field name that is not defined for order
                                                // documents skips the write without logging.
                                                if (orderHeader.EarliestDeliveryTime != null)
                                                {
                                                    if (localSettings.EarliestDeliveryTime.PoleWlasne != null)
                                                    {
                                                        string pwNazwa = localSettings.EarliestDeliveryTime.PoleWlasne; 
                                                        string pwWartosc = orderHeader.EarliestDeliveryTime;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;                                                   

                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                            
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<EarliestDeliveryTime>" + e.Message + "</EarliestDeliveryTime>");
                                            }
                                            #endregion
                                            #region OrderHeader.CollectionDate
                                            try
                                            {
                                                // Collection date, copied as text to the configured
                                                // custom field.
                                                if (orderHeader.CollectionDate != null)
                                                {
                                                    if (localSettings.CollectionDate.PoleWlasne != null)
                                                    {
                                                        string pwNazwa = localSettings.CollectionDate.PoleWlasne;
                                                        string pwWartosc = orderHeader.CollectionDate;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                        
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<CollectionDate>" + e.Message + "</CollectionDate>");
                                            }
                                            #endregion
                                            #region OrderHeader.CollectionTime
                                            try
                                            {
                                                // Collection time, custom field only.
                                                if (orderHeader.CollectionTime != null)
                                                {
                                                    if (localSettings.CollectionTime.PoleWlasne != null)
                                                    {
                                                        string pwNazwa = localSettings.CollectionTime.PoleWlasne;
                                                        string pwWartosc = orderHeader.CollectionTime;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;                                                  

                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                           
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<CollectionTime>" + e.Message + "</CollectionTime>");
                                            }
                                            #endregion
                                            #region OrderHeader.ContractNumber
                                            try
                                            {
                                                // Contract number, copied to the configured custom
                                                // field. It does not appear in the remarks or the
                                                // subtitle.
                                                if (orderHeader.ContractNumber != null)
                                                {
                                                    if (localSettings.ContractNumber.PoleWlasne != null)
                                                    {
                                                        string pwNazwa = localSettings.ContractNumber.PoleWlasne;
                                                        string pwWartosc = orderHeader.ContractNumber;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;                                                   

                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                            
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<ContractNumber>" + e.Message + "</ContractNumber>");
                                            }
                                            #endregion
                                            #region OrderHeader.ContractDate
                                            try
                                            {
                                                // Contract date, kept as raw text in its custom
                                                // field and not parsed.
                                                if (orderHeader.ContractDate != null)
                                                {
                                                    if (localSettings.ContractDate.PoleWlasne != null)
                                                    {
                                                        string pwNazwa = localSettings.ContractDate.PoleWlasne;
                                                        string pwWartosc = orderHeader.ContractDate;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                            
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<ContractDate>" + e.Message + "</ContractDate>");
                                            }
                                            #endregion
                                            #region OrderHeader.DocumentExpirationDate
                                            try
                                            {
                                                // Document expiration date: custom field only. It
                                                // does not set any validity date of the document.
                                                if (orderHeader.DocumentExpirationDate != null)
                                                {
                                                    if (localSettings.DocumentExpirationDate.PoleWlasne != null)
                                                    {
                                                        string pwNazwa = localSettings.DocumentExpirationDate.PoleWlasne;
                                                        string pwWartosc = orderHeader.DocumentExpirationDate;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;                                                   

                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                            
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<DocumentExpirationDate>" + e.Message + "</DocumentExpirationDate>");
                                            }
                                            #endregion
                                            #region OrderHeader.PromotionReference
                                            try
                                            {
                                                // Promotion reference: copied to a custom field and
                                                // optionally noted in a slot. The slot note is
                                                // written even if the field write fails. Errors of
                                                // this section are logged under the
                                                // DocumentExpirationDate tag, so they show up under
                                                // that label in the report.
                                                if (orderHeader.PromotionReference != null)
                                                {
                                                    if (localSettings.PromotionReference.PoleWlasne != null)
                                                    {
                                                        string pwNazwa = localSettings.PromotionReference.PoleWlasne;
                                                        string pwWartosc = orderHeader.PromotionReference;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;                                                   

                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                            
                                                                accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                    if (localSettings.PromotionReference.DopisanieDoUwag > 0)
                                                    {
                                                        // Slot note, for example "PromotionReference = P1".
                                                        // It is the last section that writes _uwagi before
                                                        // the slots are joined.
                                                        _uwagi[localSettings.PromotionReference.DopisanieDoUwag] = "PromotionReference = " + orderHeader.PromotionReference;
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<DocumentExpirationDate>" + e.Message + "</DocumentExpirationDate>");
                                            }

                                            #endregion
                                            #region OrderHeader.Remarks
                                            // Builds the document remarks once all slot notes are
                                            // in place. This section must stay after every section
                                            // that writes to _uwagi, or those notes would be
                                            // missing.
                                            try
                                            {
                                                bool czyZostalaUstawionaUwaga = false;

                                                string Uwagi = "";
                                                // Joins the filled slots in index order, each
                                                // followed by " \n ". For example, slot 1 "OrderDate
                                                // = X" and slot 4 "OrderTime = Y" give "OrderDate =
                                                // X \n OrderTime = Y \n ". Empty slots are skipped,
                                                // so unused slot numbers leave no blank lines.
                                                for (int i = 0; i < _uwagi.Length; i++)
                                                {
                                                    if (_uwagi[i] != null)
                                                    {
                                                        Uwagi = Uwagi + _uwagi[i] + " \n ";
                                                    }
                                                }

                                                // If the message has remarks, they can go to a
                                                // custom field, to the standard remarks, or to both.
                                                // If it has none, the standard remarks get only the
                                                // joined notes, which is an empty string when no
                                                // slot was used.
                                                if (orderHeader.Remarks != null)
                                                {
                                                    if (localSettings.Remarks.PoleWlasne != null)
                                                    {
                                                        string pwName = localSettings.Remarks.PoleWlasne;
                                                        string pwValue = orderHeader.Remarks;
                                                        InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;
                                                                
                                                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwName, out pwDefinicja))
                                                        {
                                                            try
                                                            {                                                            
                                                                // In this path the custom field gets the message
                                                                // remarks alone, without the slot notes. The
                                                                // non-duplicate path writes both into the field.
                                                                accessorPW.UstawWartoscTypuTekst(pwName, pwValue);
                                                                czyZostalaUstawionaUwaga = true;
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                    // The standard remarks are written when the settings
                                                    // ask for them, or as a fallback when the custom
                                                    // field was not written. For example, with
                                                    // CzyPoleUwagi off and a successful field write,
                                                    // Dane.Uwagi is left untouched, and the slot notes
                                                    // are then not stored anywhere on the document.
                                                    if (localSettings.Remarks.CzyPoleUwagi == true || czyZostalaUstawionaUwaga == false)
                                                    {                                           
                                                        // Message remarks first, then the separator, then
                                                        // the joined slot notes.
                                                        Zamowienie.Dane.Uwagi = orderHeader.Remarks + " \n " + Uwagi;                                           
                                                        czyZostalaUstawionaUwaga = true;
                                                    }
                                                }
                                                else
                                                {
                                                    // No message remarks: the standard remarks hold only
                                                    // the slot notes, or an empty string.
                                                    Zamowienie.Dane.Uwagi = Uwagi;
                                                }

                                              
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<Remarks>" + e.Message + "</Remarks>");
                                            }
                                            #endregion
                                            #region OrderHeader.OrderCurrency
                                            try
                                            {
                                                if (orderHeader.OrderCurrency != null)
                                                {                                             
                                                    // Looks up the currency by exact symbol among all
                                                    // currencies. FirstOrDefault gives null for an
                                                    // unknown symbol, and that value is assigned as it
                                                    // is.
                                                    var Waluta = Sfera.PodajObiektTypu<InsERT.Moria.Waluty.IWaluty>().Dane.Wszystkie().Where(x => x.Symbol == orderHeader.OrderCurrency).FirstOrDefault();
                                                    Zamowienie.Dokument.Waluta = Waluta;                                                
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<OrderCurrency>" + e.Message + "</OrderCurrency>");
                                            }
                                            #endregion
                                            #region OrderHeader.Payment 
                                            try
                                            {
                                                // Payments are added only when the global settings
                                                // allow deferred or immediate payments and the
                                                // message has PaymentTerms with all three of
                                                // PaymentMeans, PeriodType and PeriodsNumber. If one
                                                // of the three is missing, this is logged. Contains
                                                // tests for a substring, so when both kinds are
                                                // allowed and PaymentMeans holds both codes, the
                                                // document gets two payments.
                                                if (globalSettings.FormyPlatnosci.Odroczone || globalSettings.FormyPlatnosci.Natychmiastowe)
                                                {
                                                    if (orderHeader.Payment != null)
                                                    {
                                                        if (orderHeader.Payment.PaymentTerms != null)
                                                        {
                                                            if (orderHeader.Payment.PaymentTerms.PaymentMeans != null && orderHeader.Payment.PaymentTerms.PeriodType != null && orderHeader.Payment.PaymentTerms.PeriodsNumber != null)
                                                            {
                                                                //PŁATNOŚĆ ODROCZONA
                                                                if (globalSettings.FormyPlatnosci.Odroczone)
                                                                {
                                                                    // Code 42 anywhere in PaymentMeans adds a deferred
                                                                    // payment.
                                                                    if (orderHeader.Payment.PaymentTerms.PaymentMeans.Contains("42"))
                                                                    {
                                                                        // Starting value. It is kept when PeriodType is none
                                                                        // of D, W or M, so the due date is then the moment
                                                                        // of import.
                                                                        DateTime TerminPlatnosci = DateTime.Now;

                                                                        // Loads all payment forms with ToList, then picks
                                                                        // the first whose name in lower case is "przelew".
                                                                        // The result is null when no such form exists.
                                                                        FormaPlatnosci FormaPlatnosciOdroczona = Sfera.PodajObiektTypu<InsERT.Moria.Kasa.IFormyPlatnosci>().Dane.Wszystkie()
                                                                                                                                    .ToList()
                                                                                                                                    .Where(x => x.Nazwa.ToLower() == "przelew").FirstOrDefault();

                                                                        // The due date counts from the expected delivery
                                                                        // date, not from today or the order date. D adds
                                                                        // days, W adds 7 days per period, M adds calendar
                                                                        // months. For example, PeriodType "w" with
                                                                        // PeriodsNumber "2" gives the delivery date plus 14
                                                                        // days, and "M" with "1" gives the same day one
                                                                        // month later. A non-numeric PeriodsNumber throws
                                                                        // and is logged under <Payment>.
                                                                        if (orderHeader.Payment.PaymentTerms.PeriodType.ToUpper() == "D")
                                                                        {
                                                                            TerminPlatnosci = Convert.ToDateTime(orderHeader.ExpectedDeliveryDate).AddDays(Convert.ToInt32(orderHeader.Payment.PaymentTerms.PeriodsNumber));
                                                                        }
                                                                        if (orderHeader.Payment.PaymentTerms.PeriodType.ToUpper() == "W")
                                                                        {
                                                                            TerminPlatnosci = Convert.ToDateTime(orderHeader.ExpectedDeliveryDate).AddDays(Convert.ToInt32(orderHeader.Payment.PaymentTerms.PeriodsNumber) * 7);
                                                                        }
                                                                        if (orderHeader.Payment.PaymentTerms.PeriodType.ToUpper() == "M")
                                                                        {
                                                                            TerminPlatnosci = Convert.ToDateTime(orderHeader.ExpectedDeliveryDate).AddMonths(Convert.ToInt32(orderHeader.Payment.PaymentTerms.PeriodsNumber));
                                                                        }
                                                                        // The payment amount is the order's total gross
                                                                        // amount. The dot is replaced by a comma before
                                                                        // Convert.ToDecimal, so "1234.50" reads as 1234.50
                                                                        // only under a culture whose decimal separator is a
                                                                        // comma, such as pl-PL.
                                                                        decimal Wartosc = Convert.ToDecimal(orderSummary.TotalGrossAmount.Replace(".", ","));
                                                                        // Adds one deferred payment for the full gross
                                                                        // amount with the computed due date, then sets its
                                                                        // payment form. A null form from the lookup is
                                                                        // assigned as it is.
                                                                        var Platnosc = Zamowienie.Platnosci.DodajPlatnoscOdroczona(Wartosc, TerminPlatnosci);
                                                                        Platnosc.FormaPlatnosci = FormaPlatnosciOdroczona;

                                                                    }
                                                                }
                                                                //PŁATNOŚĆ NATYCHMIASTOWA
                                                                if (globalSettings.FormyPlatnosci.Natychmiastowe)
                                                                {
                                                                    // Code 10 anywhere in PaymentMeans adds an immediate
                                                                    // payment with the form named "gotówka" and the full
                                                                    // gross amount, without a due date.
                                                                    if (orderHeader.Payment.PaymentTerms.PaymentMeans.Contains("10"))
                                                                    {

                                                                        // Same ToList-then-filter lookup as for the deferred
                                                                        // form, here by the name "gotówka" in lower case.
                                                                        FormaPlatnosci FormaPlatnosciNatychmiastowa = Sfera.PodajObiektTypu<InsERT.Moria.Kasa.IFormyPlatnosci>().Dane.Wszystkie()
                                                                                                                                           .ToList()
                                                                                                                                           .Where(x => x.Nazwa.ToLower() == "gotówka").FirstOrDefault();

                                                                        // Same conversion as above: the dot becomes a comma
                                                                        // before parsing under the current culture.
                                                                        decimal Wartosc = Convert.ToDecimal(orderSummary.TotalGrossAmount.Replace(".", ","));
                                                                        Zamowienie.Platnosci.DodajPlatnoscNatychmiastowa(FormaPlatnosciNatychmiastowa, Wartosc);
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Payment terms are present but incomplete. No
                                                                // payment is added, and this entry tells the user
                                                                // which elements are needed.
                                                                listaBledow.Add("<Payment> Brak parametrów płatności (PaymentMeans, PeriodType, PeriodsNumber) </Payment>");
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<Payment> " + e.Message + "</Payment>");
                                            }
                                            #endregion
                                            #region OrderHeader.Magazyn
                                            try
                                            {
                                                // A warehouse symbol in the client settings is
                                                // looked up. With no symbol set, the logged-in
                                                // user's default warehouse is used. An unknown
                                                // symbol or a missing default is logged, and the
                                                // document keeps the warehouse it already had.
                                                if (localSettings.Magazyn != null && localSettings.Magazyn.Length > 0)
                                                {
                                                    // Wszystkie is called with an empty string array.
                                                    // The first warehouse whose Symbol equals the
                                                    // setting is taken.
                                                    var magazyn = Sfera.PodajObiektTypu<InsERT.Moria.ModelOrganizacyjny.IMagazyny>().Dane.Wszystkie(new string[0])
                                                        .Where(m => m.Symbol == localSettings.Magazyn)
                                                        .FirstOrDefault();

                                                    if (magazyn != null)
                                                    {
                                                        Zamowienie.Dane.Magazyn = magazyn;
                                                    }
                                                    else
                                                    {
                                                        listaBledow.Add("<Magazyn> Brak magazynu o nazwie : " + localSettings.Magazyn);
                                                    }
                                                }
                                                else
                                                {
                                                    // Default warehouse of the logged-in user, read when
                                                    // the client has no warehouse symbol.
                                                    var mag = Sfera.PodajObiektTypu<InsERT.Moria.Uzytkownicy.IZalogowanyUzytkownik>().Dane.DomyslnyMagazyn;

                                                    if(mag != null)
                                                    {
                                                        // Assigned only when the user has a default
                                                        // warehouse. Otherwise the report explains why the
                                                        // document's warehouse was not set.
                                                        Zamowienie.Dane.Magazyn = mag;
                                                    }
                                                    else
                                                    {
                                                        listaBledow.Add("<Magazyn> Brak domyślnego magazynu użytkownika.");
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<Magazyn> Błąd : " + e.Message + " \n");
                                            }
                                            #endregion
                                            #region OrderHeader.Klasyfikacja
                                            try
                                            {
                                                // Document category from the client settings,
                                                // matched by exact name. Nothing is done when no
                                                // name is set, and an unknown name is logged.
                                                if (localSettings.Kategoria != null && localSettings.Kategoria.Length > 0)
                                                {
                                                    var kat = Sfera.PodajObiektTypu<InsERT.Moria.Dokumenty.Logistyka.IKategorieDokumentow>().Dane.Wszystkie(new string[0])
                                                        .Where(k => k.Nazwa == localSettings.Kategoria)
                                                        .FirstOrDefault();

                                                    if (kat != null)
                                                    {
                                                        Zamowienie.Dane.KategoriaDokumentu = kat;
                                                    }
                                                    else
                                                    {
                                                        listaBledow.Add("<Kategoria> Brak kategorii o nazwie : " + localSettings.Kategoria);
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<Kategoria> Błąd : " + e.Message + " \n");
                                            }
                                            #endregion
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("Ogólny błąd Order-Heders \n" + e.Message);
                                        }
                                        // The closing tag is added even after a general error. It
                                        // is left out only when orderHeader is null, and then the
                                        // opening tag stands alone in the report.
                                        listaBledow.Add("</OrderHeader>");
                                    }
                                    #endregion

                                    #region OrderParties
                                    // Party section. Each party is looked up in the same order:
                                    // first by ILN in the global custom field; then, if nothing
                                    // was found, by the global WyszukiwaniePo mode (nip, nazwa or
                                    // pw); and for the buyer, invoicee and delivery point finally
                                    // by tax id. The party found is then put into the role that
                                    // the client settings name, through ObslugaUstawiajJako.
                                    listaBledow.Add("<OrderParties>");

                                    if (orderParties != null)
                                    {
                                        try
                                        {
                                            #region OrderParties.Buyer
                                            if (orderParties.Buyer != null)
                                            {
                                                try
                                                {
                                                    // Starting value only. The ILN search below always
                                                    // runs in this path, because the outer check
                                                    // requires the custom field name, so this empty
                                                    // object is replaced by the search result, which may
                                                    // be null.
                                                    Podmiot KontrahentZamawiajacy = new Podmiot();
                                                    string naDokumencie = "";

                                                    if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                    {
                                                        // Searches by the buyer's ILN in the globally named
                                                        // custom field. A null result means no party matched
                                                        // and starts the fallbacks.
                                                        KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                    }

                                                    if (KontrahentZamawiajacy == null)
                                                    {
                                                        // Logged even if a later fallback finds the buyer,
                                                        // so this entry records only that the ILN gave no
                                                        // match.
                                                        listaBledow.Add("<Buyer> Nie znaleziono po ILN: " + orderParties.Buyer.ILN + "</Buyer>");

                                                        // Global fallback mode as text. Only "nip", "nazwa"
                                                        // and "pw" are recognised, compared in lower case.
                                                        // Any other value leaves the party null, and the tax
                                                        // id step below handles it.
                                                        string ZnajdzKontrahentaPo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                        if (ZnajdzKontrahentaPo.ToLower() == "nip" && orderParties.Buyer.TaxID != null)
                                                        {
                                                            KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.TaxID, ZnajdzKontrahentaPo);
                                                        }

                                                        if (ZnajdzKontrahentaPo.ToLower() == "nazwa" && orderParties.Buyer.Name != null)
                                                        {
                                                            KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.Name, ZnajdzKontrahentaPo);
                                                        }

                                                        // The "pw" mode repeats the ILN search already made
                                                        // above, with the same arguments.
                                                        if (ZnajdzKontrahentaPo.ToLower() == "pw" && orderParties.Buyer.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                        {
                                                            KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                        }
                                                    }

                                                    //kontrola NIP-po bez ILI
                                                    if (KontrahentZamawiajacy == null)
                                                    {
                                                        // Last resort: a search by tax id whatever the
                                                        // global mode is, so in nip mode a failed search
                                                        // runs a second time. A null TaxID is passed to the
                                                        // helper as it is.
                                                        KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.TaxID, "nip");
                                                    }

                                                    if(localSettings.Buyer != null)
                                                    {
                                                        // Role name taken from the client setting as the
                                                        // enum's text, such as "brak". It stays an empty
                                                        // string when the client has no Buyer settings.
                                                        naDokumencie = localSettings.Buyer.UstawienieNaDokumencie.ToString();
                                                    }

                                                    // ObslugaUstawiajJako returns false for an empty or
                                                    // "brak" role and for a party without NIP. In those
                                                    // cases the buyer becomes both the ordering party
                                                    // and the buyer of the document. If the party is
                                                    // still null here, ObslugaUstawiajJako throws when
                                                    // it reads NIP, the catch logs this under <Buyer>,
                                                    // and this section assigns no party.
                                                    if (!ObslugaUstawiajJako(naDokumencie, KontrahentZamawiajacy))
                                                    {
                                                        Zamowienie.Dane.Podmiot = KontrahentZamawiajacy;
                                                        Zamowienie.Dane.NabywcaSprzedawca = KontrahentZamawiajacy;
                                                    }

                                                }
                                                catch (Exception e)
                                                {

                                                    listaBledow.Add("<Buyer>" + e.Message + "</Buyer>");
                                                }
                                            }
                                            #endregion
                                            #region OrderParties.BuyerHeadquarter
                                            if (orderParties.BuyerHeadquarters != null)
                                            {
                                                //nie implementowane                                    
                                            }
                                            #endregion
                                            #region OrderParties.Invoicee
                                            // Invoicee: looked up the same way as the buyer. It is
                                            // placed only through its role setting. Unlike the
                                            // buyer, nothing is assigned by default when the role
                                            // is empty or "brak".
                                            if (orderParties.Invoicee != null)
                                            {
                                                try
                                                {
                                                    Podmiot Platnik = new Podmiot();
                                                    string naDokumencie = "";

                                                    if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                    {
                                                        Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                    }

                                                    if (Platnik == null)
                                                    {
                                                        // Logged as soon as the ILN search fails, before the
                                                        // mode and tax id fallbacks try.
                                                        listaBledow.Add("<Invoicee> Nie znaleziono po ILN: " + orderParties.Invoicee.ILN + "</Invoicee>");

                                                        string ZnajdzPlatnikaPo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                        if (ZnajdzPlatnikaPo.ToLower() == "nip" && orderParties.Invoicee.TaxID != null)
                                                        {
                                                            Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.TaxID, ZnajdzPlatnikaPo);
                                                        }

                                                        if (ZnajdzPlatnikaPo.ToLower() == "nazwa" && orderParties.Invoicee.Name != null)
                                                        {
                                                            Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.Name, ZnajdzPlatnikaPo);
                                                        }

                                                        if (ZnajdzPlatnikaPo.ToLower() == "pw" && orderParties.Invoicee.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                        {
                                                            Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                        }
                                                    }

                                                    //kontrola NIP-po bez ILI
                                                    if (Platnik == null)
                                                    {
                                                        // Tax id fallback for the invoicee. Its result is
                                                        // used even if it is null, and the role call below
                                                        // then throws and the error is logged under
                                                        // <Invoicee>.
                                                        Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.TaxID, "nip");
                                                    }

                                                    if( localSettings.Invoicee != null)
                                                    {
                                                        naDokumencie = localSettings.Invoicee.UstawienieNaDokumencie.ToString();
                                                    }

                                                    // The return value is not used: if no role is set,
                                                    // the invoicee is simply not placed on the document.
                                                    ObslugaUstawiajJako(naDokumencie, Platnik);

                                                }
                                                catch (Exception e)
                                                {
                                                    listaBledow.Add("<Invoicee>" + e.Message + "</Invoicee>");
                                                }
                                            }
                                            #endregion
                                            #region OrderParties.DeliveryPoint
                                            // Delivery point: searched by ILN, then by the global
                                            // mode. Here the "nip" mode needs both a tax id and a
                                            // name and uses the helper's NIP-and-short-name
                                            // search. The final fallback uses that same combined
                                            // search. Unlike the buyer and the invoicee, a failed
                                            // ILN search is not logged.
                                            if (orderParties.DeliveryPoint != null)
                                            {
                                                try
                                                {
                                                    Podmiot MiejsceDostawy = new Podmiot();
                                                    string naDokumencie = "";

                                                    if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                    {
                                                        MiejsceDostawy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.DeliveryPoint.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                    }

                                                    if (MiejsceDostawy == null)
                                                    {
                                                        string ZnajdzMiejsceDostawyPo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                        if (ZnajdzMiejsceDostawyPo.ToLower() == "nazwa" && orderParties.DeliveryPoint.Name != null)
                                                        {
                                                            MiejsceDostawy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.DeliveryPoint.Name, ZnajdzMiejsceDostawyPo);
                                                        }

                                                        if (ZnajdzMiejsceDostawyPo.ToLower() == "pw" && orderParties.DeliveryPoint.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                        {
                                                            MiejsceDostawy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.DeliveryPoint.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                        }
                                                        
                                                        if(ZnajdzMiejsceDostawyPo.ToLower() == "nip" && orderParties.DeliveryPoint.TaxID != null && orderParties.DeliveryPoint.Name != null)
                                                        {
                                                            // The combined search takes both values, so a
                                                            // delivery point without a name is never searched in
                                                            // nip mode.
                                                            MiejsceDostawy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.DeliveryPoint.TaxID, orderParties.DeliveryPoint.Name, NexoRozpoznajKontrahentaPo.NIP_I_Nazwa_Skrocona);
                                                        }
                                                    }
                                                    //kontrola NIP-po bez ILI
                                                    if (MiejsceDostawy == null)
                                                    {
                                                        // Last resort with the same combined tax id and
                                                        // short name search, run whatever the global mode
                                                        // is. Null values are passed to the helper as they
                                                        // are.
                                                        MiejsceDostawy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.DeliveryPoint.TaxID, orderParties.DeliveryPoint.Name, NexoRozpoznajKontrahentaPo.NIP_I_Nazwa_Skrocona);
                                                    }


                                                    if (localSettings.DeliveryPoint != null)
                                                    {                                                    
                                                        naDokumencie = localSettings.DeliveryPoint.UstawienieNaDokumencie.ToString();

                                                        // When the client settings ask for it and the party
                                                        // found has a NIP, the party's current main address
                                                        // becomes the document's external delivery address.
                                                        // A null party throws here when NIP is read, the
                                                        // catch logs it under <DeliveryPoint>, and the
                                                        // delivery method and role steps are skipped.
                                                        if (MiejsceDostawy.NIP != null && localSettings.DeliveryPoint.UstawAdresDostawyZDokumentu)
                                                        {                                                        
                                                            Zamowienie.Dane.MiejsceDostawyZewnetrzne = MiejsceDostawy.AdresPodstawowy.Aktualny;
                                                        }
                                                        


                                                        // Default delivery method named in the client
                                                        // settings, found by the helper. The result is
                                                        // assigned whatever it is, including null. It does
                                                        // not depend on which party was found.
                                                        string domyslnySposobDostawy = localSettings.DeliveryPoint.DomyslnySposobDostawy;
                                                        if (!string.IsNullOrEmpty(domyslnySposobDostawy))
                                                        {
                                                            SposobDostawy sposobDostawy = NexoHelperClass.Core.NexoHelperClass.SposobDostawySzukaj(domyslnySposobDostawy);
                                                            Zamowienie.Dane.SposobDostawy = sposobDostawy;
                                                        }

                                                    }

                                                    // Role placement for the delivery point. With no
                                                    // DeliveryPoint settings, naDokumencie stays empty
                                                    // and nothing is placed.
                                                    ObslugaUstawiajJako(naDokumencie, MiejsceDostawy);

                                                }
                                                catch (Exception e)
                                                {
                                                    listaBledow.Add("<DeliveryPoint>" + e.Message + "</DeliveryPoint>");
                                                }
                                            }
                                            #endregion
                                            #region OrderParties.ShipFrom
                                            if (orderParties.ShipFrom != null)
                                            {
                                                //nie implementowane                                           
                                            }
                                            #endregion
                                            #region OrderParties.UltimateCustomer
                                            if (orderParties.UltimateCustomer != null)
                                            {
                                                try
                                                {
                                                    Podmiot OstatecznyOdbiorca = new Podmiot();

                                                    if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                    {
                                                        OstatecznyOdbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.UltimateCustomer.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                    }

                                                    if (OstatecznyOdbiorca == null)
                                                    {
                                                        string ZnajdzOstatecznyOdbiorcaPo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                        if (ZnajdzOstatecznyOdbiorcaPo.ToLower() == "nazwa" && orderParties.UltimateCustomer.Name != null)
                                                        {
                                                            OstatecznyOdbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.UltimateCustomer.Name, ZnajdzOstatecznyOdbiorcaPo);
                                                        }

                                                        if (ZnajdzOstatecznyOdbiorcaPo.ToLower() == "pw" && orderParties.UltimateCustomer.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                        {
                                                            OstatecznyOdbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.UltimateCustomer.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                        }
                                                    }
                                                }
                                                catch (Exception e)
                                                {

                                                    listaBledow.Add("<UltimateCustomer>" + e.Message + "</UltimateCustomer>");
                                                }

                                            }
                                            #endregion
                                            #region OrderParties.OrderedBy
                                            // Ordered-by party, handled only when its client
                                            // setting is not "brak". The setting is read before
                                            // the try, and only when the message has an OrderedBy.
                                            // A null OrderedBy setting therefore throws into the
                                            // general party catch, and the Sender and Receiver
                                            // sections are skipped.
                                            if (orderParties.OrderedBy != null && localSettings.OrderedBy.UstawienieNaDokumencie != NexoKontrahentaNaDokumencie.brak)
                                            {
                                                try
                                                {

                                                    Podmiot OsobaSkladajacaZamowienie = new Podmiot();

                                                    if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                    {
                                                        OsobaSkladajacaZamowienie = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.OrderedBy.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);

                                                    }

                                                    if (OsobaSkladajacaZamowienie == null)
                                                    {
                                                        // Not-found entry for the ILN search. As for the
                                                        // buyer, this path has no tax id step after the mode
                                                        // searches.
                                                        listaBledow.Add("<OrderedBy> Nie znaleziono po ILN: " + orderParties.OrderedBy.ILN + "</OrderedBy>");

                                                        string ZnajdzOsobySkladajacejZamowienie = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                        if (ZnajdzOsobySkladajacejZamowienie.ToLower() == "nip" && orderParties.OrderedBy.TaxID != null)
                                                        {
                                                            OsobaSkladajacaZamowienie = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.OrderedBy.TaxID, ZnajdzOsobySkladajacejZamowienie);
                                                        }

                                                        if (ZnajdzOsobySkladajacejZamowienie.ToLower() == "nazwa" && orderParties.OrderedBy.Name != null)
                                                        {
                                                            OsobaSkladajacaZamowienie = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.OrderedBy.Name, ZnajdzOsobySkladajacejZamowienie);
                                                        }

                                                        if (ZnajdzOsobySkladajacejZamowienie.ToLower() == "pw" && orderParties.OrderedBy.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                        {
                                                            OsobaSkladajacaZamowienie = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.OrderedBy.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                        }
                                                    }
                                                    // Places the party under its configured role. A null
                                                    // party left after the searches throws when NIP is
                                                    // read, and the catch below logs it.
                                                    ObslugaUstawiajJako(localSettings.OrderedBy.UstawienieNaDokumencie.ToString(), OsobaSkladajacaZamowienie);
                                                }
                                                catch (Exception e)
                                                {

                                                    // Passing the exception itself to string.Format logs
                                                    // its ToString text, which includes the exception
                                                    // type and stack trace, not only the message.
                                                    listaBledow.Add(string.Format("<OrderedBy> {0} </OrderedBy>", e));
                                                }
                                            }

                                            #endregion
                                            #region OrderParties.Sender
                                            // The sender is first compared with the seller.
                                            // Different ILNs add a warning but do not stop the
                                            // section.
                                            if (orderParties.Sender != null)
                                            {
                                                if (orderParties.Seller != null)
                                                {
                                                    if(orderParties.Seller.ILN != null)
                                                    {
                                                        // Compared only when the seller ILN is present. A
                                                        // null sender ILN then counts as different and
                                                        // produces the warning.
                                                        if(orderParties.Seller.ILN != orderParties.Sender.ILN)
                                                        {
                                                            listaBledow.Add("<Sender> Nieprawidłowy adres wysyłki </Sender>");
                                                        }
                                                    }
                                                }

                                                // Sender placement, only when its client setting is
                                                // not "brak". The setting is read directly, so a
                                                // null Sender setting throws into the general party
                                                // catch and the Receiver section is skipped.
                                                if (orderParties.Sender != null && localSettings.Sender.UstawienieNaDokumencie != NexoKontrahentaNaDokumencie.brak)
                                                {
                                                    try
                                                    {

                                                        Podmiot Nadawca = new Podmiot();



                                                        if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                        {
                                                            Nadawca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Sender.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                        }

                                                        if (Nadawca == null)
                                                        {
                                                            listaBledow.Add("<Sender> Nie znaleziono po ILN: " + orderParties.Sender.ILN + "</Sender>");

                                                            string ZnajdzNadawcePo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                            if (ZnajdzNadawcePo.ToLower() == "nip" && orderParties.Sender.TaxID != null)
                                                            {
                                                                Nadawca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Sender.TaxID, ZnajdzNadawcePo);
                                                            }

                                                            if (ZnajdzNadawcePo.ToLower() == "nazwa" && orderParties.Sender.Name != null)
                                                            {
                                                                Nadawca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Sender.Name, ZnajdzNadawcePo);
                                                            }

                                                            if (ZnajdzNadawcePo.ToLower() == "pw" && orderParties.Sender.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                            {
                                                                Nadawca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Sender.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                            }
                                                        }
                                                        // Role placement for the sender. If it fails, the
                                                        // catch below logs the error under the OrderedBy
                                                        // tag.
                                                        ObslugaUstawiajJako(localSettings.Sender.UstawienieNaDokumencie.ToString(), Nadawca);
                                                    }
                                                    catch (Exception e)
                                                    {

                                                        // Sender placement failures are logged with the
                                                        // OrderedBy tag and the full exception text.
                                                        listaBledow.Add(string.Format("<OrderedBy> {0} </OrderedBy>", e));
                                                    }
                                                }

                                            }
                                            #endregion
                                            #region OrderParties.Receiver
                                            // Receiver: same pattern as the sender, without the
                                            // seller comparison. It runs only when the message has
                                            // a Receiver and the setting is not "brak".
                                            if (orderParties.Receiver != null && localSettings.Receiver.UstawienieNaDokumencie != NexoKontrahentaNaDokumencie.brak)
                                            {
                                                try
                                                {
                                                    Podmiot Odbiorca = new Podmiot();

                                                    if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                    {
                                                        Odbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Receiver.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                    }

                                                    if (Odbiorca == null)
                                                    {
                                                        listaBledow.Add("<Receiver> Nie znaleziono po ILN: " + orderParties.Receiver.ILN + "</Receiver>");

                                                        string ZnajdzOdbiorcePo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                        if (ZnajdzOdbiorcePo.ToLower() == "nip" && orderParties.Receiver.TaxID != null)
                                                        {
                                                            Odbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Receiver.TaxID, ZnajdzOdbiorcePo);
                                                        }

                                                        if (ZnajdzOdbiorcePo.ToLower() == "nazwa" && orderParties.Receiver.Name != null)
                                                        {
                                                            Odbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Receiver.Name, ZnajdzOdbiorcePo);
                                                        }

                                                        if (ZnajdzOdbiorcePo.ToLower() == "pw" && orderParties.Receiver.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                        {
                                                            Odbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Receiver.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                        }
                                                    }
                                                    // Role placement for the receiver. A not-found party
                                                    // is already recorded above, and a null one makes
                                                    // this call throw into the catch.
                                                    ObslugaUstawiajJako(localSettings.Receiver.UstawienieNaDokumencie.ToString(), Odbiorca);
                                                }
                                                catch (Exception e)
                                                {

                                                    // Receiver failures are logged with the OrderedBy
                                                    // tag as well.
                                                    listaBledow.Add(string.Format("<OrderedBy> {0} </OrderedBy>", e));
                                                }
                                            }
                                            #endregion

                                        }
                                        catch (Exception e)
                                        {
                                            // Reached by exceptions outside the per-party tries,
                                            // such as a null OrderedBy, Sender or Receiver
                                            // setting. The parties after the failing one are not
                                            // processed.
                                            listaBledow.Add("Ogólny błąd Order-Parties \n" + e.Message);
                                        }
                                    }
                                    // The closing tag is added even when orderParties is null,
                                    // unlike the header tags, which depend on orderHeader.
                                    listaBledow.Add("</OrderParties>");
                                    #endregion
                                    // Marked successful before the flag step, so a flag error is
                                    // logged but does not change the result.
                                    czyUdanePrzygotowanie = true;

                                    // Marks the accepted duplicate with a custom flag named in the
                                    // client settings, and creates that flag if it does not exist
                                    // yet. Only this path flags documents. The non-duplicate path
                                    // never does.
                                    if (localSettings.ObslugaDuplikatow.CzyOznaczacDuplikaty && localSettings.ObslugaDuplikatow.FlagaDuplikatu != null)
                                    {
                                        try {
                                            var flagiManager = Sfera.PodajObiektTypu<InsERT.Moria.Flagi.IFlagiWlasne>();
                                            // Exact name match against all custom flags. The first
                                            // match is used.
                                            var flagaDuplikatu = flagiManager.Dane.Wszystkie().Where(x => x.Nazwa == localSettings.ObslugaDuplikatow.FlagaDuplikatu).FirstOrDefault();
                                           
                                            if(flagaDuplikatu == null)
                                            {
                                                // A missing flag is created, saved, and then its
                                                // data is assigned to the document inside the using
                                                // block, before the editor is disposed. This order
                                                // must stay. Each later duplicate then finds the
                                                // stored flag by name and does not create another.
                                                using (var flaga = flagiManager.Utworz())
                                                {
                                                    // Fixed colour string and shape for newly created
                                                    // flags. Existing flags keep their own look.
                                                    flaga.Dane.Kolor = "#FFFECC02";
                                                    flaga.Dane.Ksztalt = 0;
                                                    flaga.Dane.Nazwa = localSettings.ObslugaDuplikatow.FlagaDuplikatu;                                              
                                                    flaga.Dane.Opis = "DUPLIKAT";
                                                    flaga.Zapisz();

                                                    Zamowienie.Dokument.FlagaWlasna = flaga.Dane;
                                                }
                                            }else
                                            {
                                                // An existing flag is assigned as it is. Its colour
                                                // and description are not changed.
                                                Zamowienie.Dokument.FlagaWlasna = flagaDuplikatu;
                                            }

                                        }
                                        catch(Exception e)
                                        {
                                            // Flag errors are logged with a short prefix. The
                                            // document is still prepared and the method still
                                            // returns true.
                                            listaBledow.Add("Flaga " + e.Message);
                                        }
                                    }
                                }
                                else
                                {                           
                                    // Refusal: a duplicate exists and the client settings do not
                                    // allow duplicates. The message points the user to the
                                    // client's duplicate-handling settings, the report has no
                                    // header or party tags, and the method returns false.
                                    listaBledow.Add("Zamówienie o numerze oryginału: " + orderHeader.OrderNumber + " już istnieje w systemie! \nAby wczytywać duplikaty zamówień należy \nuzupełnić dane w dziale [Obsługa duplikatów] \nw ustawieniach lokalnych dla danego klienta: \nKonfiguracja/Ustawienia/Klienci/");
                                }

                            }
                            else
                            {
                                #region OrderHeader
                                // Non-duplicate path. It has the same header sections as the
                                // duplicate path, with these differences: ExpectedDeliveryDate is
                                // skipped when absent; the remarks custom field gets the remarks
                                // together with the slot notes; a missing user default warehouse
                                // is assigned without a log entry; and the Invoicee section throws
                                // when no party is found at all.
                                listaBledow.Add("<OrderHeader>");

                                if (orderHeader != null)
                                {
                                    try
                                    {
                                        #region OrderHeader.OrderNumber
                                        try
                                        {
                                            // The order number goes to every enabled target, with
                                            // the external number as the fallback. Because each
                                            // stored copy follows the same settings that
                                            // SprawdzDuplikatZamowienia reads, a later import of
                                            // the same number will find this order, provided the
                                            // settings are unchanged.
                                            if (orderHeader.OrderNumber != null)
                                            {                                       
                                                bool czyNumerOryginalu = false;
                                                if (localSettings.OrderNumber.CzyNumerOryginalu == true)
                                                {
                                                    Zamowienie.Dane.NumerZewnetrzny = orderHeader.OrderNumber;                                           
                                                    czyNumerOryginalu = true;
                                                }
                                                if (localSettings.OrderNumber.CzyPolePodtytul == true)
                                                {
                                                    Zamowienie.Dane.Podtytul = orderHeader.OrderNumber;                                            
                                                    czyNumerOryginalu = true;
                                                }
                                                if (localSettings.OrderNumber.OrderNumber_PoleWlasne != null)
                                                {
                                                   
                                                    string pwNazwa = localSettings.OrderNumber.OrderNumber_PoleWlasne;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {
                                                            // Custom field copy. The duplicate check reads this
                                                            // field with PobierzWartoscTypuTekst and compares it
                                                            // with the incoming number. Both take the field name
                                                            // from OrderNumber_PoleWlasne, so they look at the
                                                            // same field.
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, orderHeader.OrderNumber);
                                                            czyNumerOryginalu = true;
                                                        }
                                                        catch { }
                                                    }
                                                }
                                                if (localSettings.OrderNumber.DopisanieDoUwag > 0)
                                                {
                                                    // Slot note. For example, slot 1 puts "OrderNumber =
                                                    // " and the number on the first line of the joined
                                                    // notes.
                                                    _uwagi[localSettings.OrderNumber.DopisanieDoUwag] = "OrderNumber = " + orderHeader.OrderNumber;
                                                }
                                                if (czyNumerOryginalu == false)
                                                {
                                                    Zamowienie.Dane.NumerZewnetrzny = orderHeader.OrderNumber;
                                                }
                                            }


                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<OrderName>" + e.Message + "</OrderName>");
                                        }
                                        #endregion
                                        #region OrderHeader.VendorOrderNumber
                                        try
                                        {
                                            // Vendor number into the subtitle, a custom field, or
                                            // both. If neither was written, the subtitle takes it.
                                            // A subtitle set from the order number in the previous
                                            // section is replaced here.
                                            if (orderHeader.VendorOrderNumber != null)
                                            {                                        
                                                bool czyZostalOpisany = false;

                                                if (localSettings.VendorOrderNumber.CzyPolePodtytul == true)
                                                {
                                                    Zamowienie.Dane.Podtytul = orderHeader.VendorOrderNumber;                                           
                                                    czyZostalOpisany = true;
                                                }
                                                if (localSettings.VendorOrderNumber.VendorOrderNumber_PoleWlasne != null)
                                                {                                           

                                                    string pwNazwa = localSettings.VendorOrderNumber.VendorOrderNumber_PoleWlasne;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {                                                   
                                                            // Written only after the definition check passes. A
                                                            // failure is swallowed and leaves the subtitle
                                                            // fallback active.
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, orderHeader.VendorOrderNumber);
                                                            czyZostalOpisany = true;
                                                        }
                                                        catch { }
                                                    }
                                                }
                                                if (localSettings.VendorOrderNumber.DopisanieDoUwag > 0)
                                                {
                                                    _uwagi[localSettings.VendorOrderNumber.DopisanieDoUwag] = "VendorOrderNumber = " + orderHeader.VendorOrderNumber;
                                                }
                                                if (czyZostalOpisany == false)
                                                {
                                                    // Subtitle fallback when no other place took the
                                                    // vendor number.
                                                    Zamowienie.Dane.Podtytul = orderHeader.VendorOrderNumber;
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<VendorOrderNumber>" + e.Message + "</VendorOrderNumber>");
                                        }
                                        #endregion
                                        #region OrderHeader.OrderDate
                                        try
                                        {
                                            // The issue date comes from OrderDate when
                                            // DataZamówienia is on. With that setting on, an empty
                                            // string throws in Convert.ToDateTime and the whole
                                            // section is logged under <OrderDate>. With it off,
                                            // the fallback below turns an empty string into today.
                                            if (orderHeader.OrderDate != null)
                                            {                                      
                                                bool czyZostalaUstawiona = false;

                                                if (localSettings.OrderDate.DataZamówienia == true)
                                                {                                           
                                                    Zamowienie.Dane.DataWydaniaWystawienia = Convert.ToDateTime(orderHeader.OrderDate);
                                                    czyZostalaUstawiona = true;
                                                }
                                                if (localSettings.OrderDate.DataZamówieniaPoleWlasne != null)
                                                {                                            

                                                    string pwNazwa = localSettings.OrderDate.DataZamówieniaPoleWlasne;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {                                                  
                                                            // Raw date text into the custom field. A successful
                                                            // write counts as setting the date, so the
                                                            // issue-date fallback does not run.
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, orderHeader.OrderDate);
                                                            czyZostalaUstawiona = true;
                                                        }
                                                        catch { }
                                                    }
                                                }
                                                if (localSettings.OrderDate.DopisanieDoUwag > 0)
                                                {
                                                    _uwagi[localSettings.OrderDate.DopisanieDoUwag] = "OrderDate = " + orderHeader.OrderDate;
                                                }
                                                if (czyZostalaUstawiona == false)
                                                {
                                                    // Same fallback as in the duplicate path: parsed
                                                    // text, or today for an empty string.
                                                    Zamowienie.Dane.DataWydaniaWystawienia = orderHeader.OrderDate.Length > 0 ? Convert.ToDateTime(orderHeader.OrderDate) : DateTime.Today;
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<OrderDate>" + e.Message + "</OrderDate>");
                                        }

                                        #endregion
                                        #region OrderHeader.OrderTime
                                        try
                                        {
                                            // Order time: slot note and custom field only, as in
                                            // the duplicate path.
                                            if (orderHeader.OrderTime != null)
                                            {
                                                if (localSettings.OrderTime.DopisanieDoUwag > 0)
                                                {
                                                    _uwagi[localSettings.OrderTime.DopisanieDoUwag] = "OrderTime = " + orderHeader.OrderTime;
                                                }
                                                if (localSettings.OrderTime.PoleWlasne != null)
                                                {                                           

                                                    string pwNazwa = localSettings.OrderTime.PoleWlasne;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {                                                   
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, orderHeader.OrderTime);

                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<OrderTime>" + e.Message + "</OrderTime>");
                                        }
                                        #endregion
                                        #region OrderHeader.ExpectedDeliveryDate
                                        try
                                        {
                                            // Here the whole section is skipped when the date is
                                            // absent, so the completion date keeps the document's
                                            // own value. With a date present and
                                            // CzyUstawicTerminRealizacji off, today is used.
                                            if (orderHeader.ExpectedDeliveryDate != null)
                                            {
                                                if (localSettings.ExpectedDeliveryDate.CzyUstawicTerminRealizacji)
                                                {
                                                    // An empty string gives today. An unreadable one
                                                    // throws and is logged under <ExpectedDeliveryDate>,
                                                    // and the custom field step is skipped.
                                                    Zamowienie.Dane.TerminRealizacji = orderHeader.ExpectedDeliveryDate.Length > 0 ? Convert.ToDateTime(orderHeader.ExpectedDeliveryDate) : DateTime.Today;
                                                }else
                                                {
                                                    Zamowienie.Dane.TerminRealizacji = System.DateTime.Today;
                                                }

                                                if (localSettings.ExpectedDeliveryDate.NazwaPola != null)
                                                {
                                                  
                                                    // Field name read from NazwaPola.PoleWlasne, as in
                                                    // the duplicate path.
                                                    string pwNazwa = localSettings.ExpectedDeliveryDate.NazwaPola.PoleWlasne;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, orderHeader.ExpectedDeliveryDate);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<ExpectedDeliveryDate>" + e.Message + "</ExpectedDeliveryDate>");
                                        }
                                        #endregion
                                        #region OrderHeader.ExpectedDeliveryTime
                                        try
                                        {
                                            // Expected delivery time: copied as text to its custom
                                            // field. A write failure leaves no trace in the
                                            // report.
                                            if (orderHeader.ExpectedDeliveryTime != null)
                                            {                                        
                                                if (localSettings.ExpectedDeliveryTime.PoleWlasne != null)
                                                {
                                                    string pwNazwa = localSettings.ExpectedDeliveryTime.PoleWlasne;
                                                    string pwWartosc = orderHeader.ExpectedDeliveryTime;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {                                                 
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<ExpectedDeliveryTime>" + e.Message + "</ExpectedDeliveryTime>");
                                        }
                                        #endregion
                                        #region OrderHeader.LatestDeliveryDate
                                        try
                                        {
                                            // Latest delivery date: custom field only, exactly as
                                            // in the duplicate path.
                                            if (orderHeader.LatestDeliveryDate != null)
                                            {
                                                if (localSettings.LatestDeliveryDate.PoleWlasne != null)
                                                {
                                                    string pwNazwa = localSettings.LatestDeliveryDate.PoleWlasne;
                                                    string pwWartosc = orderHeader.LatestDeliveryDate;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {                                                   
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<LatestDeliveryDate>" + e.Message + "</LatestDeliveryDate>");
                                        }
                                        #endregion
                                        #region OrderHeader.LatestDeliveryTime
                                        try
                                        {
                                            // Latest delivery time: raw text into the configured
                                            // custom field.
                                            if (orderHeader.LatestDeliveryTime != null)
                                            {
                                                if (localSettings.LatestDeliveryTime.PoleWlasne != null)
                                                {
                                                    string pwNazwa = localSettings.LatestDeliveryTime.PoleWlasne;
                                                    string pwWartosc = orderHeader.LatestDeliveryTime;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {                                                    
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<LatestDeliveryTime>" + e.Message + "</LatestDeliveryTime>");
                                        }
                                        #endregion
                                        #region OrderHeader.EarliestDeliveryDate
                                        try
                                        {
                                            // Earliest delivery date: custom field only. No
                                            // standard date field is set from it.
                                            if (orderHeader.EarliestDeliveryDate != null)
                                            {
                                                if (localSettings.EarliestDeliveryDate.PoleWlasne != null)
                                                {
                                                    string pwNazwa = localSettings.EarliestDeliveryDate.PoleWlasne;
                                                    string pwWartosc = orderHeader.EarliestDeliveryDate;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {                                                    
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<EarliestDeliveryDate>" + e.Message + "</EarliestDeliveryDate>");
                                        }
                                        #endregion
                                        #region OrderHeader.EarliestDeliveryTime
                                        try
                                        {
                                            // Earliest delivery time, written as text. The field
                                            // must be defined for order documents, or the write is
                                            // skipped.
                                            if (orderHeader.EarliestDeliveryTime != null)
                                            {
                                                if (localSettings.EarliestDeliveryTime.PoleWlasne != null)
                                                {
                                                    string pwNazwa = localSettings.EarliestDeliveryTime.PoleWlasne;
                                                    string pwWartosc = orderHeader.EarliestDeliveryTime;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {                                                 
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<EarliestDeliveryTime>" + e.Message + "</EarliestDeliveryTime>");
                                        }
                                        #endregion
                                        #region OrderHeader.CollectionDate
                                        try
                                        {
                                            // Collection date into its custom field, unparsed.
                                            if (orderHeader.CollectionDate != null)
                                            {
                                                if (localSettings.CollectionDate.PoleWlasne != null)
                                                {
                                                    string pwNazwa = localSettings.CollectionDate.PoleWlasne; 
                                                    string pwWartosc = orderHeader.CollectionDate;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<CollectionDate>" + e.Message + "</CollectionDate>");
                                        }
                                        #endregion
                                        #region OrderHeader.CollectionTime
                                        try
                                        {
                                            // Collection time into its custom field.
                                            if (orderHeader.CollectionTime != null)
                                            {
                                                if (localSettings.CollectionTime.PoleWlasne != null)
                                                {
                                                    string pwNazwa = localSettings.CollectionTime.PoleWlasne;
                                                    string pwWartosc = orderHeader.CollectionTime;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<CollectionTime>" + e.Message + "</CollectionTime>");
                                        }
                                        #endregion
                                        #region OrderHeader.ContractNumber
                                        try
                                        {
                                            // Contract number into its custom field.
                                            if (orderHeader.ContractNumber != null)
                                            {
                                                if (localSettings.ContractNumber.PoleWlasne != null)
                                                {
                                                    string pwNazwa = localSettings.ContractNumber.PoleWlasne;
                                                    string pwWartosc = orderHeader.ContractNumber;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<ContractNumber>" + e.Message + "</ContractNumber>");
                                        }
                                        #endregion
                                        #region OrderHeader.ContractDate
                                        try
                                        {
                                            // Contract date into its custom field, as the raw text
                                            // from the message.
                                            if (orderHeader.ContractDate != null)
                                            {
                                                if (localSettings.ContractDate.PoleWlasne != null)
                                                {
                                                    string pwNazwa = localSettings.ContractDate.PoleWlasne;
                                                    string pwWartosc = orderHeader.ContractDate;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {                                                    
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<ContractDate>" + e.Message + "</ContractDate>");
                                        }
                                        #endregion
                                        #region OrderHeader.DocumentExpirationDate
                                        try
                                        {
                                            // Document expiration date into its custom field.
                                            if (orderHeader.DocumentExpirationDate != null)
                                            {
                                                if (localSettings.DocumentExpirationDate.PoleWlasne != null)
                                                {
                                                    string pwNazwa = localSettings.DocumentExpirationDate.PoleWlasne;
                                                    string pwWartosc = orderHeader.DocumentExpirationDate;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {                                                 
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<DocumentExpirationDate>" + e.Message + "</DocumentExpirationDate>");
                                        }
                                        #endregion
                                        #region OrderHeader.PromotionReference
                                        try
                                        {
                                            // Promotion reference: custom field, then an optional
                                            // slot note. As in the duplicate path, errors are
                                            // logged under the DocumentExpirationDate tag.
                                            if (orderHeader.PromotionReference != null)
                                            {
                                                if (localSettings.PromotionReference.PoleWlasne != null)
                                                {
                                                    string pwNazwa = localSettings.PromotionReference.PoleWlasne;
                                                    string pwWartosc = orderHeader.PromotionReference;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                    {
                                                        try
                                                        {                                                  
                                                            accessorPW.UstawWartoscTypuTekst(pwNazwa, pwWartosc);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                                if (localSettings.PromotionReference.DopisanieDoUwag > 0)
                                                {
                                                    // Last writer of _uwagi before the Remarks section
                                                    // joins the slots.
                                                    _uwagi[localSettings.PromotionReference.DopisanieDoUwag] = "PromotionReference = " + orderHeader.PromotionReference;
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<DocumentExpirationDate>" + e.Message + "</DocumentExpirationDate>");
                                        }

                                        #endregion
                                        #region OrderHeader.Remarks
                                        try
                                        {
                                            // Same slot join as in the duplicate path. This
                                            // section must run after every section that fills
                                            // _uwagi.
                                            bool czyZostalaUstawionaUwaga = false;

                                            string Uwagi = "";
                                            for (int i = 0; i < _uwagi.Length; i++)
                                            {
                                                if (_uwagi[i] != null)
                                                {
                                                    Uwagi = Uwagi + _uwagi[i] + " \n ";
                                                }
                                            }

                                            if (orderHeader.Remarks != null)
                                            {
                                                if (localSettings.Remarks.PoleWlasne != null)
                                                {
                                                    string pwName = localSettings.Remarks.PoleWlasne;
                                                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                    if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwName, out pwDefinicja))
                                                    {
                                                        try
                                                        {                                                   
                                                            // Here the custom field gets the remarks followed by
                                                            // the slot notes, the same text the standard remarks
                                                            // get below.
                                                            accessorPW.UstawWartoscTypuTekst(pwName, orderHeader.Remarks + " \n " + Uwagi);
                                                            czyZostalaUstawionaUwaga = true;

                                                        }
                                                        catch { }
                                                    }

                                                }
                                                // The standard remarks are written when requested,
                                                // or when the field write did not happen, so the
                                                // combined text is always stored at least once.
                                                if (localSettings.Remarks.CzyPoleUwagi == true || czyZostalaUstawionaUwaga == false)
                                                {                                            
                                                    Zamowienie.Dane.Uwagi = orderHeader.Remarks + " \n " + Uwagi;                                            
                                                    czyZostalaUstawionaUwaga = true;
                                                }

                             
                                            }else
                                            {
                                                // No message remarks: the standard remarks hold only
                                                // the slot notes, or an empty string.
                                                Zamowienie.Dane.Uwagi = Uwagi;                                        
                                            }

                                           
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<Remarks>" + e.Message + "</Remarks>");
                                        }
                                        #endregion
                                        #region OrderHeader.OrderCurrency
                                        try
                                        {
                                            if (orderHeader.OrderCurrency != null)
                                            {                                       
                                                // Currency by exact symbol. An unknown symbol
                                                // assigns null, as in the duplicate path.
                                                var Waluta = Sfera.PodajObiektTypu<InsERT.Moria.Waluty.IWaluty>().Dane.Wszystkie().Where(x => x.Symbol == orderHeader.OrderCurrency).FirstOrDefault();
                                                Zamowienie.Dokument.Waluta = Waluta;                                        
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<OrderCurrency>" + e.Message + "</OrderCurrency>");
                                        }
                                        #endregion
                                        #region OrderHeader.Payment 
                                        try
                                        {

                                            // Same payment rules as in the duplicate path: the
                                            // global switches, complete PaymentTerms, and codes
                                            // matched as substrings of PaymentMeans.
                                            if (globalSettings.FormyPlatnosci.Odroczone || globalSettings.FormyPlatnosci.Natychmiastowe)
                                            {
                                                if (orderHeader.Payment != null)
                                                {
                                                    if (orderHeader.Payment.PaymentTerms != null)
                                                    {
                                                        if (orderHeader.Payment.PaymentTerms.PaymentMeans != null && orderHeader.Payment.PaymentTerms.PeriodType != null && orderHeader.Payment.PaymentTerms.PeriodsNumber != null)
                                                        {
                                                            //PŁATNOŚĆ ODROCZONA
                                                            if (globalSettings.FormyPlatnosci.Odroczone)
                                                            {
                                                                // Deferred payment triggered by code 42.
                                                                if (orderHeader.Payment.PaymentTerms.PaymentMeans.Contains("42"))
                                                                {
                                                                    DateTime TerminPlatnosci = DateTime.Now;

                                                                    FormaPlatnosci FormaPlatnosciOdroczona = Sfera.PodajObiektTypu<InsERT.Moria.Kasa.IFormyPlatnosci>().Dane.Wszystkie()
                                                                                                                                .ToList()
                                                                                                                                .Where(x => x.Nazwa.ToLower() == "przelew").FirstOrDefault();

                                                                    // D, W and M set the due date from the expected
                                                                    // delivery date. For example, "D" with "30" gives
                                                                    // the delivery date plus 30 days. Any other type
                                                                    // keeps the import time.
                                                                    if (orderHeader.Payment.PaymentTerms.PeriodType.ToUpper() == "D")
                                                                    {
                                                                        TerminPlatnosci = Convert.ToDateTime(orderHeader.ExpectedDeliveryDate).AddDays(Convert.ToInt32(orderHeader.Payment.PaymentTerms.PeriodsNumber));
                                                                    }
                                                                    if (orderHeader.Payment.PaymentTerms.PeriodType.ToUpper() == "W")
                                                                    {
                                                                        TerminPlatnosci = Convert.ToDateTime(orderHeader.ExpectedDeliveryDate).AddDays(Convert.ToInt32(orderHeader.Payment.PaymentTerms.PeriodsNumber) * 7);
                                                                    }
                                                                    if (orderHeader.Payment.PaymentTerms.PeriodType.ToUpper() == "M")
                                                                    {
                                                                        TerminPlatnosci = Convert.ToDateTime(orderHeader.ExpectedDeliveryDate).AddMonths(Convert.ToInt32(orderHeader.Payment.PaymentTerms.PeriodsNumber));
                                                                    }
                                                                    // Gross total parsed after replacing the dot with a
                                                                    // comma, which needs a comma-decimal culture.
                                                                    decimal Wartosc = Convert.ToDecimal(orderSummary.TotalGrossAmount.Replace(".", ","));
                                                                    var Platnosc = Zamowienie.Platnosci.DodajPlatnoscOdroczona(Wartosc, TerminPlatnosci);
                                                                    Platnosc.FormaPlatnosci = FormaPlatnosciOdroczona;

                                                                }
                                                            }
                                                            //PŁATNOŚĆ NATYCHMIASTOWA
                                                            if (globalSettings.FormyPlatnosci.Natychmiastowe)
                                                            {
                                                                if (orderHeader.Payment.PaymentTerms.PaymentMeans.Contains("10"))
                                                                {

                                                                    FormaPlatnosci FormaPlatnosciNatychmiastowa = Sfera.PodajObiektTypu<InsERT.Moria.Kasa.IFormyPlatnosci>().Dane.Wszystkie()
                                                                                                                                       .ToList()
                                                                                                                                       .Where(x => x.Nazwa.ToLower() == "gotówka").FirstOrDefault();

                                                                    decimal Wartosc = Convert.ToDecimal(orderSummary.TotalGrossAmount.Replace(".", ","));
                                                                    // Immediate payment for the full gross amount, with
                                                                    // the form named "gotówka", or null if there is
                                                                    // none.
                                                                    Zamowienie.Platnosci.DodajPlatnoscNatychmiastowa(FormaPlatnosciNatychmiastowa, Wartosc);
                                                                }
                                                            }
                                                        }else
                                                        {
                                                            // Incomplete payment terms are logged and no payment
                                                            // is added.
                                                            listaBledow.Add("<Payment> Brak parametrów płatności (PaymentMeans, PeriodType, PeriodsNumber) </Payment>");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<Payment> " + e.Message + "</Payment>");
                                        }
                                        #endregion
                                        #region OrderHeader.Magazyn
                                        try
                                        {
                                            // Warehouse from the client symbol or, without one,
                                            // the user's default. In this path the default is
                                            // assigned even when it is null, and nothing is
                                            // logged.
                                            if (localSettings.Magazyn != null && localSettings.Magazyn.Length > 0)
                                            {
                                                var magazyn = Sfera.PodajObiektTypu<InsERT.Moria.ModelOrganizacyjny.IMagazyny>().Dane.Wszystkie(new string[0])
                                                    .Where(m => m.Symbol == localSettings.Magazyn)
                                                    .FirstOrDefault();

                                                if (magazyn != null)
                                                {
                                                    Zamowienie.Dane.Magazyn = magazyn;
                                                }
                                                else
                                                {
                                                    listaBledow.Add("<Magazyn> Brak magazynu o nazwie : " + localSettings.Magazyn);
                                                }
                                            }
                                            else
                                            {
                                                var mag = Sfera.PodajObiektTypu<InsERT.Moria.Uzytkownicy.IZalogowanyUzytkownik>().Dane.DomyslnyMagazyn;

                                                Zamowienie.Dane.Magazyn = mag;                                        
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<Magazyn> Błąd : " + e.Message + " \n");
                                        }
                                        #endregion
                                        #region OrderHeader.Klasyfikacja
                                        try
                                        {
                                            // Category by exact name from the client settings. An
                                            // unknown name is logged, and an empty name means no
                                            // change.
                                            if (localSettings.Kategoria != null && localSettings.Kategoria.Length > 0)
                                            {
                                                var kat = Sfera.PodajObiektTypu<InsERT.Moria.Dokumenty.Logistyka.IKategorieDokumentow>().Dane.Wszystkie(new string[0])
                                                    .Where(k => k.Nazwa == localSettings.Kategoria)
                                                    .FirstOrDefault();

                                                if (kat != null)
                                                {
                                                    Zamowienie.Dane.KategoriaDokumentu = kat;
                                                }
                                                else
                                                {
                                                    listaBledow.Add("<Kategoria> Brak kategorii o nazwie : " + localSettings.Kategoria);
                                                }
                                            }                                    
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<Kategoria> Błąd : " + e.Message + " \n");
                                        }
                                        #endregion
                                    }
                                    catch (Exception e)
                                    {
                                        listaBledow.Add("Ogólny błąd Order-Heders \n" + e.Message);
                                    }
                                    // Closing header tag, skipped only when orderHeader is null.
                                    listaBledow.Add("</OrderHeader>");
                                }
                                #endregion

                                #region OrderParties
                                // Party section of the non-duplicate path. The search order and
                                // role placement are the same as in the duplicate path. The
                                // delivery point's final search and the Invoicee not-found
                                // handling differ.
                                listaBledow.Add("<OrderParties>");

                                if (orderParties != null)
                                {
                                    try
                                    {
                                        #region OrderParties.Buyer
                                        if (orderParties.Buyer != null)
                                        {
                                            try
                                            {
                                                // Starts as null, and the ILN search assigns it.
                                                // Each new Podmiot() below is replaced on the next
                                                // line by the search result, so only the search
                                                // result counts.
                                                Podmiot KontrahentZamawiajacy = null;
                                                string naDokumencie = "";

                                                if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                {
                                                    KontrahentZamawiajacy = new Podmiot();
                                                    KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);

                                                }

                                                if (KontrahentZamawiajacy == null)
                                                {
                                                    // Records the failed ILN search before the fallbacks
                                                    // run.
                                                    listaBledow.Add("<Buyer> Nie znaleziono po ILN: " + orderParties.Buyer.ILN + "</Buyer>");

                                                    string ZnajdzKontrahentaPo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                    if (ZnajdzKontrahentaPo.ToLower() == "nip" && orderParties.Buyer.TaxID != null)
                                                    {
                                                        KontrahentZamawiajacy = new Podmiot();
                                                        KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.TaxID, ZnajdzKontrahentaPo);
                                                    }

                                                    if (ZnajdzKontrahentaPo.ToLower() == "nazwa" && orderParties.Buyer.Name != null)
                                                    {
                                                        KontrahentZamawiajacy = new Podmiot();
                                                        KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.Name, ZnajdzKontrahentaPo);
                                                    }

                                                    if (ZnajdzKontrahentaPo.ToLower() == "pw" && orderParties.Buyer.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                    {
                                                        KontrahentZamawiajacy = new Podmiot();
                                                        KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                    }
                                                }

                                                // Tax id search whatever the mode, as a last resort.
                                                // Its result may still be null.
                                                if (KontrahentZamawiajacy == null)
                                                {
                                                    KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.TaxID, "nip");
                                                }

                                                if (localSettings.Buyer != null)
                                                {
                                                    naDokumencie = localSettings.Buyer.UstawienieNaDokumencie.ToString();
                                                }

                                                // Same default as in the duplicate path: without a
                                                // usable role, the buyer becomes both ordering party
                                                // and buyer. A null party throws in
                                                // ObslugaUstawiajJako and is logged under <Buyer>.
                                                if (!ObslugaUstawiajJako(naDokumencie, KontrahentZamawiajacy))
                                                {
                                                    Zamowienie.Dane.Podmiot = KontrahentZamawiajacy;
                                                    Zamowienie.Dane.NabywcaSprzedawca = KontrahentZamawiajacy;
                                                }

                                            }
                                            catch (Exception e)
                                            {

                                                listaBledow.Add("<Buyer>" + e.Message + "</Buyer>");
                                            }

                                        }
                                        #endregion
                                        #region OrderParties.BuyerHeadquarter
                                        if (orderParties.BuyerHeadquarters != null)
                                        {
                                            //nie implementowane                                    
                                        }
                                        #endregion
                                        #region OrderParties.Invoicee
                                        if (orderParties.Invoicee != null)
                                        {
                                            try
                                            {
                                                // Invoicee of the non-duplicate path. Unlike the
                                                // duplicate path, it throws when every search
                                                // returned null.
                                                Podmiot Platnik = null;
                                                string naDokumencie = "";

                                                if(globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                {
                                                    Platnik = new Podmiot();
                                                    Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                }

                                                if (Platnik == null)
                                                {
                                                    // Platnik becomes an empty object before the mode
                                                    // searches. If WyszukiwaniePo matches none of the
                                                    // three modes, it stays that empty object, so both
                                                    // the tax id fallback and the not-found exception
                                                    // below are skipped.
                                                    Platnik = new Podmiot();
                                                    listaBledow.Add("<Invoicee> Nie znaleziono po ILN: " + orderParties.Invoicee.ILN + "</Invoicee>");

                                                    string ZnajdzPlatnikaPo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                    if (ZnajdzPlatnikaPo.ToLower() == "nip" && orderParties.Invoicee.TaxID != null)
                                                    {
                                                        Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.TaxID, ZnajdzPlatnikaPo);
                                                    }

                                                    if (ZnajdzPlatnikaPo.ToLower() == "nazwa" && orderParties.Invoicee.Name != null)
                                                    {
                                                        Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.Name, ZnajdzPlatnikaPo);
                                                    }

                                                    if (ZnajdzPlatnikaPo.ToLower() == "pw" && orderParties.Invoicee.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                    {
                                                        Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                    }
                                                }

                                                if (Platnik == null)
                                                {
                                                    Platnik = new Podmiot();
                                                    Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.TaxID, "nip");
                                                }

                                                if (Platnik == null)
                                                {
                                                    // Thrown only when every search returned null. The
                                                    // catch logs "Nie znaleziono podmiotu" under
                                                    // <Invoicee>, and no payer is placed.
                                                    throw new Exception("Nie znaleziono podmiotu");
                                                }


                                                if (localSettings.Invoicee != null)
                                                {
                                                    naDokumencie = localSettings.Invoicee.UstawienieNaDokumencie.ToString();
                                                }

                                                // Places the invoicee under its configured role.
                                                // With an empty or "brak" role nothing is placed.
                                                ObslugaUstawiajJako(naDokumencie, Platnik);
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<Invoicee>" + e.Message + "</Invoicee>");
                                            }
                                        }
                                        #endregion
                                        #region OrderParties.DeliveryPoint
                                        if (orderParties.DeliveryPoint != null)
                                        {
                                            try
                                            {
                                                // In this path the mode fallback has no "nip" case,
                                                // and the last resort searches by tax id alone, not
                                                // by the combined tax id and short name search of
                                                // the duplicate path.
                                                Podmiot MiejsceDostawy = new Podmiot();
                                                string naDokumencie = "";
                                                if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                {
                                                    MiejsceDostawy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.DeliveryPoint.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);

                                                }

                                                if (MiejsceDostawy == null)
                                                {
                                                    string ZnajdzMiejsceDostawyPo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                    if (ZnajdzMiejsceDostawyPo.ToLower() == "nazwa" && orderParties.DeliveryPoint.Name != null)
                                                    {
                                                        MiejsceDostawy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.DeliveryPoint.Name, ZnajdzMiejsceDostawyPo);
                                                    }

                                                    if (ZnajdzMiejsceDostawyPo.ToLower() == "pw" && orderParties.DeliveryPoint.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                    {
                                                        MiejsceDostawy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.DeliveryPoint.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);

                                                    }
                                                }

                                                if (MiejsceDostawy == null)
                                                {
                                                    // Plain tax id search. The delivery point's name is
                                                    // not used here.
                                                    MiejsceDostawy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.DeliveryPoint.TaxID, "nip");
                                                }

                                                if (localSettings.DeliveryPoint != null)
                                                {

                                                    naDokumencie = localSettings.DeliveryPoint.UstawienieNaDokumencie.ToString();

                                                    // The external delivery address is taken from the
                                                    // party found whenever it has a NIP. This path does
                                                    // not check the UstawAdresDostawyZDokumentu setting
                                                    // that the duplicate path checks.
                                                    if (MiejsceDostawy.NIP != null)
                                                    {
                                                        // Current main address of the party found. A null
                                                        // party throws one line earlier, and the section is
                                                        // logged under <DeliveryPoint>.
                                                        Zamowienie.Dane.MiejsceDostawyZewnetrzne = MiejsceDostawy.AdresPodstawowy.Aktualny;
                                                    }

                                                    // Default delivery method from the client settings,
                                                    // assigned whatever the helper returns.
                                                    string domyslnySposobDostawy = localSettings.DeliveryPoint.DomyslnySposobDostawy;
                                                    if (!string.IsNullOrEmpty(domyslnySposobDostawy))
                                                    {
                                                        SposobDostawy sposobDostawy = NexoHelperClass.Core.NexoHelperClass.SposobDostawySzukaj(domyslnySposobDostawy);
                                                        Zamowienie.Dane.SposobDostawy = sposobDostawy;
                                                    }

                                                }

                                                // Role placement for the delivery point, after the
                                                // address and delivery method are set.
                                                ObslugaUstawiajJako(naDokumencie, MiejsceDostawy);
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add("<DeliveryPoint>" + e.Message + "</DeliveryPoint>");
                                            }
                                        }
                                        #endregion
                                        #region OrderParties.ShipFrom
                                        if (orderParties.ShipFrom != null)
                                        {
                                            //nie implementowane                                           
                                        }
                                        #endregion
                                        #region OrderParties.UltimateCustomer
                                        if (orderParties.UltimateCustomer != null)
                                        {
                                            try
                                            {
                                                Podmiot OstatecznyOdbiorca = new Podmiot();

                                                if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                {
                                                    OstatecznyOdbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.UltimateCustomer.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);

                                                }

                                                if (OstatecznyOdbiorca == null)
                                                {
                                                    string ZnajdzOstatecznyOdbiorcaPo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                    if (ZnajdzOstatecznyOdbiorcaPo.ToLower() == "nazwa" && orderParties.UltimateCustomer.Name != null)
                                                    {
                                                        OstatecznyOdbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.UltimateCustomer.Name, ZnajdzOstatecznyOdbiorcaPo);
                                                    }

                                                    if (ZnajdzOstatecznyOdbiorcaPo.ToLower() == "pw" && orderParties.UltimateCustomer.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                    {
                                                        OstatecznyOdbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.UltimateCustomer.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {

                                                listaBledow.Add("<UltimateCustomer>" + e.Message + "</UltimateCustomer>");
                                            }

                                        }
                                        #endregion
                                        #region OrderParties.OrderedBy
                                        // Ordered-by party, as in the duplicate path. A null
                                        // OrderedBy setting throws into the general party catch.
                                        if (orderParties.OrderedBy != null && localSettings.OrderedBy.UstawienieNaDokumencie != NexoKontrahentaNaDokumencie.brak)
                                        {
                                            try
                                            {

                                                Podmiot OsobaSkladajacaZamowienie = new Podmiot();

                                                if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                {
                                                    OsobaSkladajacaZamowienie = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.OrderedBy.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);

                                                }

                                                if (OsobaSkladajacaZamowienie == null)
                                                {
                                                    listaBledow.Add("<OrderedBy> Nie znaleziono po ILN: " + orderParties.OrderedBy.ILN + "</OrderedBy>");

                                                    string ZnajdzOsobySkladajacejZamowienie = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                    if (ZnajdzOsobySkladajacejZamowienie.ToLower() == "nip" && orderParties.OrderedBy.TaxID != null)
                                                    {
                                                        OsobaSkladajacaZamowienie = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.OrderedBy.TaxID, ZnajdzOsobySkladajacejZamowienie);
                                                    }

                                                    if (ZnajdzOsobySkladajacejZamowienie.ToLower() == "nazwa" && orderParties.OrderedBy.Name != null)
                                                    {
                                                        OsobaSkladajacaZamowienie = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.OrderedBy.Name, ZnajdzOsobySkladajacejZamowienie);
                                                    }

                                                    if (ZnajdzOsobySkladajacejZamowienie.ToLower() == "pw" && orderParties.OrderedBy.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                    {
                                                        OsobaSkladajacaZamowienie = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.OrderedBy.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                    }
                                                }
                                                // Role placement. A null party is logged by the
                                                // catch below with the full exception.
                                                ObslugaUstawiajJako(localSettings.OrderedBy.UstawienieNaDokumencie.ToString(), OsobaSkladajacaZamowienie);
                                            }
                                            catch (Exception e)
                                            {

                                                listaBledow.Add(string.Format("<OrderedBy> {0} </OrderedBy>", e));
                                            }
                                        }

                                        #endregion
                                        #region OrderParties.Sender
                                        // Sender: warns when its ILN differs from a present seller
                                        // ILN, then places it if its setting is not "brak".
                                        if (orderParties.Sender != null)
                                        {
                                            if (orderParties.Seller != null)
                                            {
                                                if (orderParties.Seller.ILN != null)
                                                {
                                                    if (orderParties.Seller.ILN != orderParties.Sender.ILN)
                                                    {
                                                        // A warning only. The sender is still searched and
                                                        // placed below.
                                                        listaBledow.Add("<Sender> Nieprawidłowy adres wysyłki </Sender>");
                                                    }
                                                }
                                            }

                                            if (orderParties.Sender != null && localSettings.Sender.UstawienieNaDokumencie != NexoKontrahentaNaDokumencie.brak)
                                            {
                                                try
                                                {

                                                    Podmiot Nadawca = new Podmiot();



                                                    if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                    {
                                                        Nadawca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Sender.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);

                                                    }

                                                    if (Nadawca == null)
                                                    {
                                                        listaBledow.Add("<Sender> Nie znaleziono po ILN: " + orderParties.Sender.ILN + "</Sender>");

                                                        string ZnajdzNadawcePo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                        if (ZnajdzNadawcePo.ToLower() == "nip" && orderParties.Sender.TaxID != null)
                                                        {
                                                            Nadawca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Sender.TaxID, ZnajdzNadawcePo);
                                                        }

                                                        if (ZnajdzNadawcePo.ToLower() == "nazwa" && orderParties.Sender.Name != null)
                                                        {
                                                            Nadawca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Sender.Name, ZnajdzNadawcePo);
                                                        }

                                                        if (ZnajdzNadawcePo.ToLower() == "pw" && orderParties.Sender.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                        {
                                                            Nadawca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Sender.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                        }
                                                    }
                                                    // Role placement for the sender. Failures are logged
                                                    // under the OrderedBy tag.
                                                    ObslugaUstawiajJako(localSettings.Sender.UstawienieNaDokumencie.ToString(), Nadawca);
                                                }
                                                catch (Exception e)
                                                {

                                                    listaBledow.Add(string.Format("<OrderedBy> {0} </OrderedBy>", e));
                                                }
                                            }

                                        }
                                        #endregion
                                        #region OrderParties.Receiver
                                        // Receiver: searched and placed like the sender, without
                                        // the seller comparison.
                                        if (orderParties.Receiver != null && localSettings.Receiver.UstawienieNaDokumencie != NexoKontrahentaNaDokumencie.brak)
                                        {
                                            try
                                            {
                                                Podmiot Odbiorca = new Podmiot();

                                                if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                {
                                                    Odbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Receiver.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                }

                                                if (Odbiorca == null)
                                                {
                                                    listaBledow.Add("<Receiver> Nie znaleziono po ILN: " + orderParties.Receiver.ILN + "</Receiver>");

                                                    string ZnajdzOdbiorcePo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                    if (ZnajdzOdbiorcePo.ToLower() == "nip" && orderParties.Receiver.TaxID != null)
                                                    {
                                                        Odbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Receiver.TaxID, ZnajdzOdbiorcePo);
                                                    }

                                                    if (ZnajdzOdbiorcePo.ToLower() == "nazwa" && orderParties.Receiver.Name != null)
                                                    {
                                                        Odbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Receiver.Name, ZnajdzOdbiorcePo);
                                                    }

                                                    if (ZnajdzOdbiorcePo.ToLower() == "pw" && orderParties.Receiver.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                    {
                                                        Odbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Receiver.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                    }
                                                }
                                                // Role placement for the receiver.
                                                ObslugaUstawiajJako(localSettings.Receiver.UstawienieNaDokumencie.ToString(), Odbiorca);
                                            }
                                            catch (Exception e)
                                            {

                                                listaBledow.Add(string.Format("<OrderedBy> {0} </OrderedBy>", e));
                                            }
                                        }
                                        #endregion

                                    }
                                    catch (Exception e)
                                    {
                                        // General party error. The parties after the failing one
                                        // are skipped.
                                        listaBledow.Add("Ogólny błąd Order-Parties \n" + e.Message);
                                    }
                                }
                                // The closing tag is added whether or not orderParties was
                                // present.
                                listaBledow.Add("</OrderParties>");
                                #endregion

                                // True even if single parties failed. The caller has to read
                                // listaBledow for details.
                                czyUdanePrzygotowanie = true;
                            }
                        }
                        else
                        {
                            #region OrderHeader
                            // Path for clients without a NIP in their settings: a short fill with
                            // fixed defaults. No duplicate check is made and slot notes are not
                            // used. Buyer, invoicee, delivery point, ultimate customer and carrier
                            // go straight into fixed document fields, without ObslugaUstawiajJako.
                            // localSettings is still read in several sections, so it must not be
                            // null.
                            listaBledow.Add("<OrderHeader>");

                            if (orderHeader != null)
                            {
                                try
                                {
                                    // Warehouse with the symbol "MAG", if it exists, whatever the
                                    // client settings say. If it is absent, the document keeps its
                                    // own warehouse and nothing is logged.
                                    var magazyn = Sfera.PodajObiektTypu<InsERT.Moria.ModelOrganizacyjny.IMagazyny>().Dane.Wszystkie(new string[0])
                                        .Where(m => m.Symbol == "MAG")
                                        .FirstOrDefault();

                                    if (magazyn != null)
                                    {
                                        Zamowienie.Dane.Magazyn = magazyn;
                                    }

                                    // Category named "TOWAR", set only when found and never logged
                                    // when missing.
                                    var kat = Sfera.PodajObiektTypu<InsERT.Moria.Dokumenty.Logistyka.IKategorieDokumentow>().Dane.Wszystkie(new string[0])
                                        .Where(k => k.Nazwa == "TOWAR")
                                        .FirstOrDefault();

                                    if (kat != null)
                                    {
                                        Zamowienie.Dane.KategoriaDokumentu = kat;
                                    }

                                    #region OrderHeader.OrderNumber
                                    try
                                    {
                                        if (orderHeader.OrderNumber != null)
                                        {
                                            // The order number always goes to the external number
                                            // here. No target settings are read.
                                            Zamowienie.Dane.NumerZewnetrzny = orderHeader.OrderNumber;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        listaBledow.Add("<OrderName>" + e.Message + "</OrderName>");
                                    }
                                    #endregion
                                    #region OrderHeader.VendorOrderNumber
                                    try
                                    {
                                        if (orderHeader.VendorOrderNumber != null)
                                        {
                                            // The vendor number always goes to the subtitle.
                                            Zamowienie.Dane.Podtytul = orderHeader.VendorOrderNumber;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        listaBledow.Add("<VendorOrderNumber>" + e.Message + "</VendorOrderNumber>");
                                    }
                                    #endregion
                                    #region OrderHeader.OrderDate
                                    try
                                    {
                                        if (orderHeader.OrderDate != null)
                                        {
                                            // Issue date: parsed text, or today for an empty
                                            // string. A parse failure is logged under <OrderDate>.
                                            Zamowienie.Dane.DataWydaniaWystawienia = orderHeader.OrderDate.Length > 0 ? Convert.ToDateTime(orderHeader.OrderDate) : DateTime.Today;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        listaBledow.Add("<OrderDate>" + e.Message + "</OrderDate>");
                                    }
                                    #endregion
                                    #region OrderHeader.ExpectedDeliveryDate
                                    try
                                    {
                                        if (orderHeader.ExpectedDeliveryDate != null)
                                        {
                                            // The completion date is set only when the client
                                            // setting asks for it. Otherwise the document keeps
                                            // its own value, unlike the NIP paths, which fall back
                                            // to today.
                                            if (localSettings.ExpectedDeliveryDate.CzyUstawicTerminRealizacji)
                                            {
                                                Zamowienie.Dane.TerminRealizacji = orderHeader.ExpectedDeliveryDate.Length > 0 ? Convert.ToDateTime(orderHeader.ExpectedDeliveryDate) : DateTime.Today;
                                            }

                                            if (localSettings.ExpectedDeliveryDate.NazwaPola != null)
                                            {
                                                // Same custom field copy of the raw delivery date as
                                                // in the NIP paths.
                                                string pwNazwa = localSettings.ExpectedDeliveryDate.NazwaPola.PoleWlasne;
                                                InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                                                if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(pwNazwa, out pwDefinicja))
                                                {
                                                    try
                                                    {
                                                        accessorPW.UstawWartoscTypuTekst(pwNazwa, orderHeader.ExpectedDeliveryDate);
                                                    }
                                                    catch { }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        listaBledow.Add("<ExpectedDeliveryDate>" + e.Message + "</ExpectedDeliveryDate>");
                                    }
                                    #endregion
                                    #region OrderHeader.Remarks
                                    try
                                    {
                                        if (orderHeader.Remarks != null)
                                        {
                                            // Message remarks are copied as they are. This path
                                            // appends no slot notes.
                                            Zamowienie.Dane.Uwagi = orderHeader.Remarks;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        listaBledow.Add("<Remarks>" + e.Message + "</Remarks>");
                                    }
                                    #endregion
                                    #region OrderHeader.OrderCurrency
                                    try
                                    {
                                        if (orderHeader.OrderCurrency != null)
                                        {
                                            // Currency by exact symbol. An unknown symbol assigns
                                            // null.
                                            var Waluta = Sfera.PodajObiektTypu<InsERT.Moria.Waluty.IWaluty>().Dane.Wszystkie().Where(x => x.Symbol == orderHeader.OrderCurrency).FirstOrDefault();
                                            Zamowienie.Dokument.Waluta = Waluta;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        listaBledow.Add("<OrderCurrency>" + e.Message + "</OrderCurrency>");
                                    }
                                    #endregion
                                    #region OrderHeader.Payment 
                                    try
                                    {
                                        // Same payment rules as in the NIP paths.
                                        if (globalSettings.FormyPlatnosci.Odroczone || globalSettings.FormyPlatnosci.Natychmiastowe)
                                        {
                                            if (orderHeader.Payment != null)
                                            {
                                                if (orderHeader.Payment.PaymentTerms != null)
                                                {
                                                    if (orderHeader.Payment.PaymentTerms.PaymentMeans != null && orderHeader.Payment.PaymentTerms.PeriodType != null && orderHeader.Payment.PaymentTerms.PeriodsNumber != null)
                                                    {
                                                        //PŁATNOŚĆ ODROCZONA
                                                        if (globalSettings.FormyPlatnosci.Odroczone)
                                                        {
                                                            // Deferred payment for code 42 in PaymentMeans.
                                                            if (orderHeader.Payment.PaymentTerms.PaymentMeans.Contains("42"))
                                                            {
                                                                DateTime TerminPlatnosci = DateTime.Now;

                                                                FormaPlatnosci FormaPlatnosciOdroczona = Sfera.PodajObiektTypu<InsERT.Moria.Kasa.IFormyPlatnosci>().Dane.Wszystkie()
                                                                                                                            .ToList()
                                                                                                                            .Where(x => x.Nazwa.ToLower() == "przelew").FirstOrDefault();

                                                                // Due date from the expected delivery date plus the
                                                                // period. For example, "M" with "2" gives the same
                                                                // day two months later.
                                                                if (orderHeader.Payment.PaymentTerms.PeriodType.ToUpper() == "D")
                                                                {
                                                                    TerminPlatnosci = Convert.ToDateTime(orderHeader.ExpectedDeliveryDate).AddDays(Convert.ToInt32(orderHeader.Payment.PaymentTerms.PeriodsNumber));
                                                                }
                                                                if (orderHeader.Payment.PaymentTerms.PeriodType.ToUpper() == "W")
                                                                {
                                                                    TerminPlatnosci = Convert.ToDateTime(orderHeader.ExpectedDeliveryDate).AddDays(Convert.ToInt32(orderHeader.Payment.PaymentTerms.PeriodsNumber) * 7);
                                                                }
                                                                if (orderHeader.Payment.PaymentTerms.PeriodType.ToUpper() == "M")
                                                                {
                                                                    TerminPlatnosci = Convert.ToDateTime(orderHeader.ExpectedDeliveryDate).AddMonths(Convert.ToInt32(orderHeader.Payment.PaymentTerms.PeriodsNumber));
                                                                }
                                                                // Gross total parsed under the comma-decimal
                                                                // convention used in the whole file.
                                                                decimal Wartosc = Convert.ToDecimal(orderSummary.TotalGrossAmount.Replace(".", ","));
                                                                var Platnosc = Zamowienie.Platnosci.DodajPlatnoscOdroczona(Wartosc, TerminPlatnosci);
                                                                Platnosc.FormaPlatnosci = FormaPlatnosciOdroczona;

                                                            }
                                                        }
                                                        //PŁATNOŚĆ NATYCHMIASTOWA
                                                        if (globalSettings.FormyPlatnosci.Natychmiastowe)
                                                        {
                                                            // Immediate payment for code 10, with the form named
                                                            // "gotówka".
                                                            if (orderHeader.Payment.PaymentTerms.PaymentMeans.Contains("10"))
                                                            {

                                                                FormaPlatnosci FormaPlatnosciNatychmiastowa = Sfera.PodajObiektTypu<InsERT.Moria.Kasa.IFormyPlatnosci>().Dane.Wszystkie()
                                                                                                                                   .ToList()
                                                                                                                                   .Where(x => x.Nazwa.ToLower() == "gotówka").FirstOrDefault();

                                                                decimal Wartosc = Convert.ToDecimal(orderSummary.TotalGrossAmount.Replace(".", ","));
                                                                Zamowienie.Platnosci.DodajPlatnoscNatychmiastowa(FormaPlatnosciNatychmiastowa, Wartosc);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        listaBledow.Add("<Payment> Brak parametrów płatności (PaymentMeans, PeriodType, PeriodsNumber) </Payment>");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        listaBledow.Add("<Payment> " + e.Message + "</Payment>");
                                    }
                                    #endregion
                                }
                                catch (Exception e)
                                {
                                    // General header error. The header sections after the failing
                                    // point are skipped.
                                    listaBledow.Add("Ogólny błąd Order-Heders \n" + e.Message);
                                }
                                // Closing header tag.
                                listaBledow.Add("</OrderHeader>");
                            }
                            #endregion

                            #region OrderParties
                            // Party section of the short path.
                            listaBledow.Add("<OrderParties>");

                            if (orderParties != null)
                            {
                                try
                                {
                                    #region OrderParties.Buyer
                                    if (orderParties.Buyer != null)
                                    {
                                        try
                                        {
                                            // Buyer. The mode searches here run without null tests
                                            // on TaxID or Name, and any nulls are passed to the
                                            // helper.
                                            Podmiot KontrahentZamawiajacy = null;

                                            if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                            {
                                                KontrahentZamawiajacy = new Podmiot();
                                                KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                            }

                                            if (KontrahentZamawiajacy == null)
                                            {
                                                // This path's not-found wording differs from the NIP
                                                // paths, but the same ILN is reported.
                                                listaBledow.Add("<Buyer> Nie znaleziono kupującego po ILN " + orderParties.Buyer.ILN + " </Buyer>");

                                                string ZnajdzKontrahentaPo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                if (ZnajdzKontrahentaPo.ToLower() == "nip")
                                                {
                                                    KontrahentZamawiajacy = new Podmiot();
                                                    KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.TaxID, ZnajdzKontrahentaPo);
                                                }

                                                if (ZnajdzKontrahentaPo.ToLower() == "nazwa")
                                                {
                                                    KontrahentZamawiajacy = new Podmiot();
                                                    KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.Name, ZnajdzKontrahentaPo);
                                                }

                                                if (ZnajdzKontrahentaPo.ToLower() == "pw")
                                                {
                                                    KontrahentZamawiajacy = new Podmiot();
                                                    KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                }
                                            }

                                            if (KontrahentZamawiajacy == null)
                                            {
                                                KontrahentZamawiajacy = new Podmiot();
                                                // Last resort by tax id. The result may be null.
                                                KontrahentZamawiajacy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Buyer.TaxID, "nip");
                                            }

                                            // The buyer becomes both ordering party and buyer
                                            // directly, without any role setting. A null party
                                            // from the searches is assigned as it is.
                                            Zamowienie.Dane.Podmiot = KontrahentZamawiajacy;
                                            Zamowienie.Dane.NabywcaSprzedawca = KontrahentZamawiajacy;
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<Buyer>" + e.Message + "</Buyer>");
                                        }
                                    }
                                    #endregion
                                    #region OrderParties.BuyerHeadquarter
                                    if (orderParties.BuyerHeadquarters != null)
                                    {
                                        //nie implementowane
                                    }
                                    #endregion
                                    #region OrderParties.Invoicee
                                    if (orderParties.Invoicee != null)
                                    {
                                        try
                                        {
                                            // The invoicee runs after the buyer and overwrites
                                            // NabywcaSprzedawca. When both are present, the
                                            // document's buyer field holds the invoicee.
                                            Podmiot Platnik = null;

                                            if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                            {
                                                Platnik = new Podmiot();
                                                Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                            }

                                            if (Platnik == null)
                                            {
                                                // Empty object before the mode searches. An
                                                // unrecognised mode keeps it, and the tax id
                                                // fallback below is then skipped.
                                                Platnik = new Podmiot();
                                                listaBledow.Add("<Invoicee> Nie znaleziono płatnika po ILN " + orderParties.Invoicee.ILN + " </Invoicee>");

                                                string ZnajdzPlatnikaPo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                if (ZnajdzPlatnikaPo.ToLower() == "nip")
                                                {
                                                    Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.TaxID, ZnajdzPlatnikaPo);
                                                }

                                                if (ZnajdzPlatnikaPo.ToLower() == "nazwa")
                                                {
                                                    Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.Name, ZnajdzPlatnikaPo);
                                                }

                                                if (ZnajdzPlatnikaPo.ToLower() == "pw")
                                                {
                                                    // In "pw" mode the helper is called with two
                                                    // arguments, without the third argument that the
                                                    // other ILN searches pass.
                                                    Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne);
                                                }
                                            }

                                            if (Platnik == null)
                                            {
                                                Platnik = new Podmiot();
                                                Platnik = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Invoicee.TaxID, "nip");
                                            }

                                            // Assigned without a null or Id test, so an empty
                                            // object or a null result is written to the document
                                            // as it is.
                                            Zamowienie.Dane.NabywcaSprzedawca = Platnik;
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<Invoicee>" + e.Message + "</Invoicee>");
                                        }
                                    }
                                    #endregion
                                    #region OrderParties.DeliveryPoint
                                    if (orderParties.DeliveryPoint != null)
                                    {
                                        try
                                        {
                                            // Delivery point of the short path: only "nazwa" and
                                            // "pw" are tried after the ILN search, and there is no
                                            // tax id search.
                                            Podmiot MiejsceDostawy = null;

                                            if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                            {
                                                MiejsceDostawy = new Podmiot();
                                                MiejsceDostawy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.DeliveryPoint.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                            }

                                            if (MiejsceDostawy == null)
                                            {
                                                // Replaced by an empty object before the mode
                                                // searches. An unrecognised mode keeps this object,
                                                // which the Id check below rejects.
                                                MiejsceDostawy = new Podmiot();
                                                string ZnajdzMiejsceDostawyPo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                if (ZnajdzMiejsceDostawyPo.ToLower() == "nazwa")
                                                {
                                                    MiejsceDostawy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.DeliveryPoint.Name, ZnajdzMiejsceDostawyPo);
                                                }

                                                if (ZnajdzMiejsceDostawyPo.ToLower() == "pw")
                                                {
                                                    MiejsceDostawy = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.DeliveryPoint.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                }
                                            }

                                            // The delivery address and Odbiorca come from the
                                            // matched party's current main address. The empty
                                            // party left when no search ran is not a match.
                                            if (MiejsceDostawy != null && MiejsceDostawy.Id > 0)
                                            {
                                                Zamowienie.Dane.MiejsceDostawy = MiejsceDostawy.AdresPodstawowy.Aktualny;
                                                Zamowienie.Dane.Odbiorca = MiejsceDostawy;
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<DeliveryPoint>" + e.Message + "</DeliveryPoint>");
                                        }
                                    }
                                    #endregion
                                    #region OrderParties.ShipFrom
                                    if (orderParties.ShipFrom != null)
                                    {
                                        try
                                        {
                                            // The ship-from ILN is compared with the seller ILN
                                            // and only a warning is written. A missing Seller
                                            // throws here and is logged under <ShipFrom>.
                                            if(orderParties.ShipFrom.ILN != orderParties.Seller.ILN)
                                            {
                                                listaBledow.Add("<ShipFrom> Niezgodny ILN miejsca wysyłki z adresem sprzedawcy </ShipFrom>");
                                            }

                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<ShipFrom> " + e.Message + " </ShipFrom>");
                                        }
                                    }
                                    #endregion
                                    #region OrderParties.UltimateCustomer
                                    // The ultimate customer runs after the delivery point, so when
                                    // found it replaces the Odbiorca set there.
                                    if (orderParties.UltimateCustomer != null)
                                    {
                                        try
                                        {
                                            Podmiot OstatecznyOdbiorca = null;

                                            if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                            {
                                                OstatecznyOdbiorca = new Podmiot();
                                                OstatecznyOdbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.UltimateCustomer.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                            }

                                            if (OstatecznyOdbiorca == null)
                                            {
                                                OstatecznyOdbiorca = new Podmiot();
                                                // Logged when the ILN search fails, before the mode
                                                // searches try.
                                                listaBledow.Add("<UltimateCustomer> Nie znaleziono ostatecznego odbiorcy towarów po ILN " + orderParties.UltimateCustomer.ILN + " </UltimateCustomer>");

                                                string ZnajdzOstatecznyOdbiorcaPo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                if (ZnajdzOstatecznyOdbiorcaPo.ToLower() == "nazwa")
                                                {
                                                    OstatecznyOdbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.UltimateCustomer.Name, ZnajdzOstatecznyOdbiorcaPo);
                                                }

                                                if (ZnajdzOstatecznyOdbiorcaPo.ToLower() == "pw" && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                {
                                                    OstatecznyOdbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.UltimateCustomer.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                }
                                            }

                                            // Id > 0 rules out both null and the empty object left
                                            // when the mode matched nothing.
                                            if (OstatecznyOdbiorca != null && OstatecznyOdbiorca.Id > 0)
                                            {
                                                Zamowienie.Dane.Odbiorca = OstatecznyOdbiorca;
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<UltimateCustomer> " + e.Message + " </UltimateCustomer>");
                                        }
                                    }
                                    #endregion
                                    #region OrderParties.Carrier
                                    // Carrier, searched by ILN only, with no mode or tax id
                                    // fallback. A match becomes the document's Dostawca.
                                    if (orderParties.Carrier != null)
                                    {
                                        try
                                        {
                                            Podmiot _podmiot = null;

                                            if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                            {
                                                _podmiot = new Podmiot();
                                                _podmiot = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Carrier.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                            }

                                            if (_podmiot != null)
                                            {
                                                Zamowienie.Dane.Dostawca = _podmiot;
                                            }
                                            else
                                            {
                                                // Not-found entry for the carrier. The document's
                                                // Dostawca stays as it was.
                                                listaBledow.Add("<Carrier> Nie znaleziono dostawcy po ILN " + orderParties.Carrier.ILN + " </Carrier");
                                            }

                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add("<Carier> " + e.Message + " </Carier>");
                                        }
                                    }
                                    #endregion
                                    #region OrderParties.OrderedBy
                                    // Ordered-by party, same handling as in the NIP paths. It
                                    // needs localSettings.OrderedBy whenever the message has an
                                    // OrderedBy.
                                    if (orderParties.OrderedBy != null && localSettings.OrderedBy.UstawienieNaDokumencie != NexoKontrahentaNaDokumencie.brak)
                                    {
                                        try
                                        {
                                            Podmiot OsobaSkladajacaZamowienie = new Podmiot();

                                            if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                            {
                                                OsobaSkladajacaZamowienie = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.OrderedBy.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                            }

                                            if (OsobaSkladajacaZamowienie == null)
                                            {
                                                listaBledow.Add("<OrderedBy> Nie znaleziono po ILN: " + orderParties.OrderedBy.ILN + "</OrderedBy>");

                                                string ZnajdzOsobySkladajacejZamowienie = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                if (ZnajdzOsobySkladajacejZamowienie.ToLower() == "nip" && orderParties.OrderedBy.TaxID != null)
                                                {
                                                    OsobaSkladajacaZamowienie = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.OrderedBy.TaxID, ZnajdzOsobySkladajacejZamowienie);
                                                }

                                                if (ZnajdzOsobySkladajacejZamowienie.ToLower() == "nazwa" && orderParties.OrderedBy.Name != null)
                                                {
                                                    OsobaSkladajacaZamowienie = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.OrderedBy.Name, ZnajdzOsobySkladajacejZamowienie);
                                                }

                                                if (ZnajdzOsobySkladajacejZamowienie.ToLower() == "pw" && orderParties.OrderedBy.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                {
                                                    OsobaSkladajacaZamowienie = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.OrderedBy.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                }
                                            }
                                            // Role placement. A null party throws and is logged
                                            // with the full exception text.
                                            ObslugaUstawiajJako(localSettings.OrderedBy.UstawienieNaDokumencie.ToString(), OsobaSkladajacaZamowienie);
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add(string.Format("<OrderedBy> {0} </OrderedBy>", e));
                                        }
                                    }
                                    #endregion
                                    #region OrderParties.Sender
                                    // Sender: seller ILN comparison warning, then role placement
                                    // if its setting is not "brak".
                                    if (orderParties.Sender != null)
                                    {
                                        if (orderParties.Seller != null)
                                        {
                                            if (orderParties.Seller.ILN != null)
                                            {
                                                if (orderParties.Seller.ILN != orderParties.Sender.ILN)
                                                {
                                                    listaBledow.Add("<Sender> Nieprawidłowy adres wysyłki </Sender>");
                                                }
                                            }
                                        }

                                        if (orderParties.Sender != null && localSettings.Sender.UstawienieNaDokumencie != NexoKontrahentaNaDokumencie.brak)
                                        {
                                            try
                                            {
                                                Podmiot Nadawca = new Podmiot();

                                                if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                {
                                                    Nadawca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Sender.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                }

                                                if (Nadawca == null)
                                                {
                                                    listaBledow.Add("<Sender> Nie znaleziono po ILN: " + orderParties.Sender.ILN + "</Sender>");

                                                    string ZnajdzNadawcePo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                    if (ZnajdzNadawcePo.ToLower() == "nip" && orderParties.Sender.TaxID != null)
                                                    {
                                                        Nadawca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Sender.TaxID, ZnajdzNadawcePo);
                                                    }

                                                    if (ZnajdzNadawcePo.ToLower() == "nazwa" && orderParties.Sender.Name != null)
                                                    {
                                                        Nadawca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Sender.Name, ZnajdzNadawcePo);
                                                    }

                                                    if (ZnajdzNadawcePo.ToLower() == "pw" && orderParties.Sender.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                    {
                                                        Nadawca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Sender.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                    }
                                                }
                                                // Role placement for the sender. Failures are logged
                                                // under the OrderedBy tag.
                                                ObslugaUstawiajJako(localSettings.Sender.UstawienieNaDokumencie.ToString(), Nadawca);
                                            }
                                            catch (Exception e)
                                            {
                                                listaBledow.Add(string.Format("<OrderedBy> {0} </OrderedBy>", e));
                                            }
                                        }
                                    }
                                    #endregion
                                    #region OrderParties.Receiver
                                    // Receiver: search and role placement as in the other paths.
                                    if (orderParties.Receiver != null && localSettings.Receiver.UstawienieNaDokumencie != NexoKontrahentaNaDokumencie.brak)
                                    {
                                        try
                                        {
                                            Podmiot Odbiorca = new Podmiot();

                                            if (globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                            {
                                                Odbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Receiver.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                            }

                                            if (Odbiorca == null)
                                            {
                                                listaBledow.Add("<Receiver> Nie znaleziono po ILN: " + orderParties.Receiver.ILN + "</Receiver>");

                                                string ZnajdzOdbiorcePo = globalSettings.ObslugaWyszukiwania.WyszukiwaniePo.ToString();

                                                if (ZnajdzOdbiorcePo.ToLower() == "nip" && orderParties.Receiver.TaxID != null)
                                                {
                                                    Odbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Receiver.TaxID, ZnajdzOdbiorcePo);
                                                }

                                                if (ZnajdzOdbiorcePo.ToLower() == "nazwa" && orderParties.Receiver.Name != null)
                                                {
                                                    Odbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Receiver.Name, ZnajdzOdbiorcePo);
                                                }

                                                if (ZnajdzOdbiorcePo.ToLower() == "pw" && orderParties.Receiver.ILN != null && globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne != null)
                                                {
                                                    Odbiorca = NexoHelperClass.Core.NexoHelperClass.Kontrahent_Szukaj(orderParties.Receiver.ILN, globalSettings.ObslugaWyszukiwania.PoleWlasne.PoleWlasne, true);
                                                }
                                            }
                                            // Role placement for the receiver.
                                            ObslugaUstawiajJako(localSettings.Receiver.UstawienieNaDokumencie.ToString(), Odbiorca);
                                        }
                                        catch (Exception e)
                                        {
                                            listaBledow.Add(string.Format("<OrderedBy> {0} </OrderedBy>", e));
                                        }
                                    }
                                    #endregion
                                }
                                catch (Exception e)
                                {
                                    // General party error for the short path.
                                    listaBledow.Add("Ogólny błąd Order-Parties \n" + e.Message);
                                }
                            }
                            listaBledow.Add("</OrderParties>");
                            #endregion

                            // The short path counts as successful once both sections have run,
                            // whatever was logged.
                            czyUdanePrzygotowanie = true;
                        }
                      
                    }
                    else
                    {
                        // The seller ILN check failed. The message gives the order number and file
                        // name, so the user can tell whether the file was meant for another
                        // company or the global ILN is set wrongly. orderHeader must not be null
                        // here.
                        listaBledow.Add("Zamowienie nr. " + orderHeader.OrderNumber + " nie jest skierowanie do Twojej firmy \nSprawdź plik: \n" + nazwapliku + "\n\nLub \n\nBłędnie ustawiony ILN w ustawieniach globalnych");
                    }

                } else
                {
                    // Global search settings are missing: nothing is filled, only the document was
                    // created, and the method returns false.
                    listaBledow.Add("Błędne lub brak ustawień dotyczących obsługi <ILN> \nSprawdź ustawienia globalne dla wyszukiwania klienta i obsługi <ILN> \nKonfiguracja/Ustawienia/Globalne/");
                }
                #endregion
                #endregion
                // Normal exit from the try, with whatever result the chosen path set.
                return czyUdanePrzygotowanie;

            }
            catch (Exception e)
            {
                // Exceptions that escape the paths end here, for example from a null localSettings
                // or orderHeader read outside a section's try. The result is false unless a path
                // had already finished.
                listaBledow.Add("Zamowienie_Przygotuj: " + e.Message);
            }
            return czyUdanePrzygotowanie;
        }

        /// <summary>
        /// Adds the order lines to the document prepared by Zamowienie_Przygotuj. With a client
        /// NIP, each line's product is found by the client's search mode with custom field
        /// fallbacks, and a line not found can be added as a one-off service. Without a NIP, only a
        /// barcode search is used and lines not found are skipped. Returns false when an exception
        /// reaches the outer catch, for example when no document was ever prepared. Failures in
        /// single fields are logged and the result stays true.
        /// </summary>
        public static bool Zamowienie_DodajPozycje(List<PomocneECOD.OrderClass.Line> listaPozycji , OrderSetingsKlienta orderSetingsKlienta, PomocneECOD.OrderGlobals.OrderSetingsGlobal orderSetingsGlobal)
        {
            try
            {
                // New line report for this call. It replaces the previous one.
                listaBledowPozycji = new List<string>();

                listaBledowPozycji.Add("<Order-Lines>");
                // Per-line notes. They are cleared at the start of each line and joined into that
                // line's description.
                List<string> Uwagi = new List<string>();
                // A null or empty list adds no lines, but still reaches the final count, which
                // needs a document.
                if (listaPozycji != null && listaPozycji.Count > 0)
                {
                    // Progress entry, not an error.
                    listaBledowPozycji.Add("Lista pozycji rozna null");
                    // The same rule as in preparation picks the path: with a client NIP the full
                    // search and notes path, without one the barcode-only loop.
                    if (orderSetingsKlienta.NIP != null)
                    {
                        // Null only before the first Zamowienie_Przygotuj call. The exception goes
                        // to the outer catch and the method returns false.
                        if (Zamowienie == null)
                        {
                            throw new Exception("Nie można dodać pozycji do zamówienia, ponieważ nie zostało poprawnie utworzone.");
                        }

                        #region Zabawa w firmę produkcyjną


                        // Line number written to LP. It grows at the end of every pass whether or
                        // not the line was added, so it always equals i + 1, and a skipped line
                        // leaves a gap. For example, three lines with the second not found and no
                        // one-off service give LP 1 and 3.
                        int idPozycji = 1;

                        Asortyment _asortyment = new Asortyment();                     

                        for (int i = 0; i < listaPozycji.Count; ++i)
                        {
                            // Reset for each line, so a product found for the previous line is
                            // never reused.
                            _asortyment = null;
                            Uwagi.Clear();

                            try
                            {
                                // Search mode from the client settings, as lower-case text.
                                // "kodkreskowy" and "symbol" both search with the EAN, once as
                                // barcode and once as symbol. "symboldostawcy" and "nazwa" both
                                // use the BuyerItemCode. Any other mode does no main search and
                                // relies on the fallbacks below.
                                if(orderSetingsKlienta.WyszukajTowarPo.ToString().ToLower() == "kodkreskowy" )
                                {
                                    
                                    _asortyment = NexoHelperClass.Core.NexoHelperClass.Asortyment_Szukaj(listaPozycji[i].LineItem.EAN, NexoRozpoznajTowarPo.KodKreskowy);
                                }
                                else if (orderSetingsKlienta.WyszukajTowarPo.ToString().ToLower() == "symbol" && _asortyment == null)
                                {                                  
                                    _asortyment = NexoHelperClass.Core.NexoHelperClass.Asortyment_Szukaj(listaPozycji[i].LineItem.EAN, NexoRozpoznajTowarPo.Symbol);                                   
                                }
                                else if (orderSetingsKlienta.WyszukajTowarPo.ToString().ToLower() == "symboldostawcy" && _asortyment == null)
                                {                                    
                                    _asortyment = NexoHelperClass.Core.NexoHelperClass.Asortyment_Szukaj(listaPozycji[i].LineItem.BuyerItemCode, NexoRozpoznajTowarPo.SymbolDostawcy);                                   
                                }else if(orderSetingsKlienta.WyszukajTowarPo.ToString().ToLower() == "nazwa" && _asortyment == null)
                                {
                                    _asortyment = NexoHelperClass.Core.NexoHelperClass.Asortyment_Szukaj(listaPozycji[i].LineItem.BuyerItemCode, NexoRozpoznajTowarPo.Nazwa);
                                }

                                // When the main search gives nothing, two custom field searches
                                // follow: by BuyerItemCode, then by SupplierItemCode. The second
                                // search runs only when the first found nothing. The codes must be
                                // non-null here because Length is read. A null code throws, the
                                // lookup error is logged, and the line continues below.
                                if (_asortyment == null || _asortyment.Id == 0)
                                {
                                    if (orderSetingsKlienta.BuyerItemCode.PoleWlasne != null)
                                    {
                                        if (listaPozycji[i].LineItem.BuyerItemCode.Length > 0)
                                        {
                                            _asortyment = NexoHelperClass.Core.NexoHelperClass.Asortyment_Szukaj(listaPozycji[i].LineItem.BuyerItemCode, orderSetingsKlienta.BuyerItemCode.PoleWlasne,true);
                                        }
                                    }
                                    // Tests only for null. A result with Id 0 from the main search
                                    // or from the BuyerItemCode search also stops this search.
                                    if (orderSetingsKlienta.SupplierItemCode.PoleWlasne != null && _asortyment == null)
                                    {

                                        if (listaPozycji[i].LineItem.SupplierItemCode.Length > 0)
                                        {
                                            _asortyment = NexoHelperClass.Core.NexoHelperClass.Asortyment_Szukaj(listaPozycji[i].LineItem.SupplierItemCode, orderSetingsKlienta.SupplierItemCode.PoleWlasne,true );
                                        }
                                    }
                                }

                            }
                            catch (Exception e)
                            {

                                // A search exception is logged, and the line goes on with whatever
                                // _asortyment holds at that point, possibly null.
                                listaBledowPozycji.Add("Błąd w wyszukiwaniu asortymentu " + e.Message);
                            }

                                      
                            // Placeholder, replaced by the line that Pozycje.Dodaj returns.
                            PozycjaDokumentu pozycjaDokumentu = new PozycjaDokumentu();

                            // Any non-null product is added, even one with Id 0. Only null leads
                            // to the not-found branch.
                            if (_asortyment != null)
                            {

                               
                                // Quantity from text, with the dot replaced by a comma. Under a
                                // comma-decimal culture "2.5" then reads as two and a half. A
                                // missing quantity becomes 0.
                                decimal ilosc = listaPozycji[i].LineItem.OrderedQuantity != null ? Convert.ToDecimal(listaPozycji[i].LineItem.OrderedQuantity.Replace(".", ",")) : 0;
                                // Added in the product's sales unit. An exception here is not
                                // inside any try of the loop, so it ends the whole method with
                                // false and the later lines are not added.
                                pozycjaDokumentu = Zamowienie.Pozycje.Dodaj(_asortyment, ilosc, _asortyment.JednostkaSprzedazy);



                                #region Ustawiamy cene

                                try
                                {
                                    // LP from the running counter. The catch writes i + 1, which
                                    // is the same number.
                                    pozycjaDokumentu.LP = idPozycji;
                                }
                                catch (Exception e)
                                {

                                    listaBledowPozycji.Add("<LineNumber> " + e.Message + " </LineNumber>");
                                    pozycjaDokumentu.LP = i + 1;
                                }

                                try
                                {
                                    if (listaPozycji[i].LineItem.BuyerLineNumber != null)
                                    {
                                        // Identifiers, quantities and prices from the message are
                                        // collected as notes in this order: buyer line number,
                                        // buyer code, supplier code, free quantity, invoiced
                                        // quantity, retail price, list price, then the dates,
                                        // promotion and package number.
                                        Uwagi.Add("BuyerLineNumber " + listaPozycji[i].LineItem.BuyerLineNumber);                                       
                                    }
                                }
                                catch (Exception e)
                                {

                                    listaBledowPozycji.Add("<BuyerLineNumber> " + e.Message + " </BuyerLineNumber>");
                                }

                                try
                                {
                                    if (listaPozycji[i].LineItem.BuyerItemCode != null)
                                    {
                                        // The buyer's own item code is noted even if it was
                                        // already used for the search.
                                        Uwagi.Add("BuyerItemCode " + listaPozycji[i].LineItem.BuyerItemCode);                                        
                                    }
                                }
                                catch (Exception e)
                                {

                                    listaBledowPozycji.Add("<BuyerItemCode> " + e.Message + " </BuyerItemCode>");
                                }

                                try
                                {
                                    if (listaPozycji[i].LineItem.SupplierItemCode != null)
                                    {
                                        // The supplier item code is noted with its label.
                                        Uwagi.Add("SupplierItemCode " + listaPozycji[i].LineItem.SupplierItemCode);                                      
                                    }
                                }
                                catch (Exception e)
                                {

                                    listaBledowPozycji.Add("<SupplierItemCode> " + e.Message + " </SupplierItemCode>");
                                }

                                try
                                {
                                    if (listaPozycji[i].LineItem.FreeOrderedQuantity != null)
                                    {
                                        // The free quantity is only noted. It does not change the
                                        // line quantity.
                                        Uwagi.Add("FreeOrderedQuantity: " + listaPozycji[i].LineItem.FreeOrderedQuantity);
                                    }
                                }
                                catch (Exception e)
                                {

                                    listaBledowPozycji.Add("<FreeOrderedQuantity> " + e.Message + " </FreeOrderedQuantity>");
                                }

                                try
                                {
                                    if (listaPozycji[i].LineItem.InvoicedQuantity != null)
                                    {
                                        // The invoiced quantity is only noted.
                                        Uwagi.Add("InvoicedQuantity: " + listaPozycji[i].LineItem.InvoicedQuantity);
                                    }
                                }
                                catch (Exception e)
                                {

                                    listaBledowPozycji.Add("<InvoicedQuantity> " + e.Message + " </InvoicedQuantity>");
                                }

                                try
                                {
                                    // The net price from the message is used only for the net or
                                    // unregistered price types, and only when the client allows
                                    // prices to be taken from the order. With a pack size, the
                                    // price is divided by it, so "12.00" and "6" give 2.00 per
                                    // unit. A pack size of "0" throws DivideByZeroException, which
                                    // is logged under <OrderedUnitNetPrice>.
                                    if (orderSetingsKlienta.TypCeny == TypCeny.netto || orderSetingsKlienta.TypCeny == TypCeny.niezarejestrowany)
                                    {
                                        if (orderSetingsKlienta.CzyUstawiamyCeneZZamowienia == true)
                                        {
                                            if (listaPozycji[i].LineItem.OrderedUnitNetPrice != null && listaPozycji[i].LineItem.OrderedUnitPacksize != null)
                                            {
                                                decimal cena = Convert.ToDecimal(listaPozycji[i].LineItem.OrderedUnitNetPrice.Replace(".", ","));
                                                decimal wielkoscOpakowania = Convert.ToDecimal(listaPozycji[i].LineItem.OrderedUnitPacksize.Replace(".", ","));
                                                // The per-unit net price after discount is set on
                                                // the line.
                                                pozycjaDokumentu.Cena.NettoPoRabacie = cena / wielkoscOpakowania;
                                            }
                                            else if (listaPozycji[i].LineItem.OrderedUnitNetPrice != null)
                                            {
                                                // Without a pack size, the message price is used as
                                                // it is.
                                                pozycjaDokumentu.Cena.NettoPoRabacie = Convert.ToDecimal(listaPozycji[i].LineItem.OrderedUnitNetPrice.Replace(".", ","));
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    listaBledowPozycji.Add("<OrderedUnitNetPrice> " + e.Message + " </OrderedUnitNetPrice>");
                                }


                                try
                                {
                                    if (listaPozycji[i].LineItem.OrderedUnitRetailPrice != null)
                                    {
                                        // The retail price is only noted, never used for pricing.
                                        Uwagi.Add("OrderedUnitRetailPrice: " + listaPozycji[i].LineItem.OrderedUnitRetailPrice);
                                    }
                                }
                                catch (Exception e)
                                {

                                    listaBledowPozycji.Add("<OrderedUnitRetailPrice> " + e.Message + " </OrderedUnitRetailPrice>");
                                }

                                try
                                {
                                    if (listaPozycji[i].LineItem.OrderedUnitListPrice != null)
                                    {
                                        // The list price is only noted as well.
                                        Uwagi.Add("OrderedUnitListPrice: " + listaPozycji[i].LineItem.OrderedUnitListPrice);
                                    }
                                }
                                catch (Exception e)
                                {

                                    listaBledowPozycji.Add("<OrderedUnitListPrice> " + e.Message + " </OrderedUnitListPrice>");
                                }

                                try
                                {
                                    // The gross price is used only for the gross price type, with
                                    // the same pack-size division. For example, "24.60" with pack
                                    // size "2" gives 12.30.
                                    if (orderSetingsKlienta.TypCeny == TypCeny.brutto)
                                    {
                                        if (orderSetingsKlienta.CzyUstawiamyCeneZZamowienia == true)
                                        {
                                            if (listaPozycji[i].LineItem.OrderedUnitGrossPrice != null && listaPozycji[i].LineItem.OrderedUnitPacksize != null)
                                            {
                                                decimal cena = Convert.ToDecimal(listaPozycji[i].LineItem.OrderedUnitGrossPrice.Replace(".", ","));
                                                decimal wielkoscOpakowania = Convert.ToDecimal(listaPozycji[i].LineItem.OrderedUnitPacksize.Replace(".", ","));
                                                pozycjaDokumentu.Cena.BruttoPoRabacie = cena / wielkoscOpakowania;
                                            }
                                            else if (listaPozycji[i].LineItem.OrderedUnitGrossPrice != null)
                                            {
                                                // Without a pack size, the gross price from the
                                                // message is used as it is.
                                                pozycjaDokumentu.Cena.BruttoPoRabacie = Convert.ToDecimal(listaPozycji[i].LineItem.OrderedUnitGrossPrice.Replace(".", ","));
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    listaBledowPozycji.Add("<OrderedUnitGrossPrice> " + e.Message + " </OrderedUnitGrossPrice>");
                                }

                                #endregion

                                #region DodatkoweUwagiDlaKażdejPozycji

                                try
                                {
                                    // Line-level dates, promotion and package number are not
                                    // mapped to fields. Each value present is added as a labelled
                                    // note, such as "ExpirationDate: " followed by the value.
                                    if(listaPozycji[i].LineItem.ExpectedDeliveryDate != null)
                                    {
                                        Uwagi.Add("ExpectedDeliveryDate: " + listaPozycji[i].LineItem.ExpectedDeliveryDate);
                                    }
                                }
                                catch (Exception e)
                                {

                                    listaBledowPozycji.Add("<ExpectedDeliveryDate> " + e.Message + " </ExpectedDeliveryDate>");
                                }
                                try
                                {
                                    if (listaPozycji[i].LineItem.ExpectedDeliveryTime != null)
                                    {
                                        Uwagi.Add("ExpectedDeliveryTime: " + listaPozycji[i].LineItem.ExpectedDeliveryTime);
                                    }
                                }
                                catch (Exception e)
                                {

                                    listaBledowPozycji.Add("<ExpectedDeliveryTime> " + e.Message + " </ExpectedDeliveryTime>");
                                }
                                try
                                {
                                    if (listaPozycji[i].LineItem.LatestDeliveryDate != null)
                                    {
                                        Uwagi.Add("LatestDeliveryDate: " + listaPozycji[i].LineItem.LatestDeliveryDate);
                                    }
                                }
                                catch (Exception e)
                                {

                                    listaBledowPozycji.Add("<LatestDeliveryDate> " + e.Message + " </LatestDeliveryDate>");
                                }
                                try
                                {
                                    if (listaPozycji[i].LineItem.LatestDeliveryTime != null)
                                    {
                                        Uwagi.Add("LatestDeliveryTime: " + listaPozycji[i].LineItem.LatestDeliveryTime);
                                    }
                                }
                                catch (Exception e)
                                {

                                    listaBledowPozycji.Add("<LatestDeliveryTime> " + e.Message + " </LatestDeliveryTime>");
                                }
                                try
                                {
                                    if (listaPozycji[i].LineItem.EarliestDeliveryDate != null)
                                    {
                                        Uwagi.Add("EarliestDeliveryDate: " + listaPozycji[i].LineItem.EarliestDeliveryDate);
                                    }
                                }
                                catch (Exception e)
                                {

                                    listaBledowPozycji.Add("<EarliestDeliveryDate> " + e.Message + " </EarliestDeliveryDate>");
                                }
                                try
                                {
                                    if (listaPozycji[i].LineItem.EarliestDeliveryTime != null)
                                    {
                                        Uwagi.Add("EarliestDeliveryTime: " + listaPozycji[i].LineItem.EarliestDeliveryTime);
                                    }
                                }
                                catch (Exception e)
                                {
                                    listaBledowPozycji.Add("<EarliestDeliveryTime> " + e.Message + " </EarliestDeliveryTime>");
                                }
                                try
                                {
                                    if (listaPozycji[i].LineItem.ExpirationDate != null)
                                    {
                                        Uwagi.Add("ExpirationDate: " + listaPozycji[i].LineItem.ExpirationDate);
                                    }
                                }
                                catch (Exception e)
                                {

                                    listaBledowPozycji.Add("<ExpirationDate> " + e.Message + " </ExpirationDate>");
                                }                    

                                try
                                {
                                    if (listaPozycji[i].LineItem.PromotionReference != null)
                                    {
                                        Uwagi.Add("PromotionReference: " + listaPozycji[i].LineItem.PromotionReference);
                                    }
                                }
                                catch (Exception e)
                                {
                                    listaBledowPozycji.Add("<PromotionReference> " + e.Message + " </PromotionReference>");
                                }
                            
                                try
                                {
                                    if (listaPozycji[i].LineItem.PackageNumber != null)
                                    {
                                        Uwagi.Add("PackageNumber: " + listaPozycji[i].LineItem.PackageNumber);
                                    }
                                }
                                catch (Exception e)
                                {
                                    listaBledowPozycji.Add("<PackageNumber> " + e.Message + " </PackageNumber>");
                                }
                                try
                                {
                                    string uwagiPozycji = "";
                                    // Joins the notes as " note\n" each. For example,
                                    // "BuyerLineNumber 1" and "BuyerItemCode X" give "
                                    // BuyerLineNumber 1\n BuyerItemCode X\n".
                                    for (int j = 0; j < Uwagi.Count; j++)
                                    {
                                        uwagiPozycji = uwagiPozycji + " " + Uwagi[j] + "\n";
                                    }

                                    // The description is written only when the line has its own
                                    // remarks. Without them the collected notes are not stored.
                                    // The new text is appended to any description the line already
                                    // has.
                                    if (listaPozycji[i].LineItem.Remarks != null)
                                    {                                       
                                        pozycjaDokumentu.Opis = (pozycjaDokumentu.Opis + listaPozycji[i].LineItem.Remarks + uwagiPozycji);
                                    }                                   
                                }
                                catch (Exception e)
                                {
                                    listaBledowPozycji.Add("<Remarks> " + e.Message + " </Remarks>");
                                }


                                #endregion
                            }
                            else
                            {
                                try
                                {
                                    // A line not found is logged with its line number and EAN,
                                    // even when a one-off service replaces it.
                                    listaBledowPozycji.Add("Błąd pozycji nr. " + listaPozycji[i].LineItem.LineNumber + " Nie znaleziono asortymentu o EAN: " + listaPozycji[i].LineItem.EAN);

                                    // With this client setting, an unknown product is replaced by
                                    // a one-off service, so the line still reaches the document.
                                    if(orderSetingsKlienta.CzyDodacUJDlaBrakTowaru)
                                    {
                                        // Unit whose name in lower case is "usługa". The result is
                                        // null if no such unit exists.
                                        JednostkaMiary jednostkaUslugi = Sfera.PodajObiektTypu<InsERT.Moria.Asortymenty.IJednostkiMiar>().Dane.Wszystkie().Where(x => x.Nazwa.ToLower() == "usługa").FirstOrDefault();

                                        var asortymentyUsługiJednorazowe = Sfera.PodajObiektTypu<InsERT.Moria.Asortymenty.IAsortymentyJednorazowe>();

                                        // A one-off service with the EAN as its symbol is created
                                        // only when none exists. Later orders with the same EAN
                                        // reuse it through the lookup below. The symbol comparison
                                        // is exact.
                                        if (asortymentyUsługiJednorazowe.Dane.Wszystkie().ToList().Where(x => x.Symbol == listaPozycji[i].LineItem.EAN).FirstOrDefault() == null)
                                        {
                                            using (var asortyment = asortymentyUsługiJednorazowe.Utworz())
                                            {
                                                //Usługa jednorazowa

                                                asortyment.Dane.Symbol = listaPozycji[i].LineItem.EAN;                                               
                                                // The name combines a fixed prefix, the EAN and the
                                                // item description. The description field lists the
                                                // EAN and both item codes.
                                                asortyment.Dane.Nazwa = "Usługa jednorazowa, EAN: " + listaPozycji[i].LineItem.EAN + " " + listaPozycji[i].LineItem.ItemDescription;
                                                asortyment.Dane.Opis = "EAN: " + listaPozycji[i].LineItem.EAN + "\nBuyerItemCode: " + listaPozycji[i].LineItem.BuyerItemCode + "\nSupplierItemCode: " + listaPozycji[i].LineItem.SupplierItemCode;
                                                asortyment.UstawJednostkeMiary(jednostkaUslugi);
                                                // Saved before the lookup below, which reads the
                                                // service back by symbol.
                                                asortyment.Zapisz();
                                            }
                                        }

                                        // Reads the service record back by EAN, whether it was
                                        // just created or already existed.
                                        AsortymentHistoria asortymentUsługaJednorazowa = asortymentyUsługiJednorazowe.Dane.Wszystkie().ToList().Where(x => x.Symbol == listaPozycji[i].LineItem.EAN).FirstOrDefault();

                                        // There is no null test for the quantity here. A missing
                                        // OrderedQuantity throws, the error is logged as a one-off
                                        // service error, and the line is not added.
                                        decimal ilosc = Convert.ToDecimal(listaPozycji[i].LineItem.OrderedQuantity.Replace(".", ","));
                                        var pozycjaUsługaJednorazowa = Zamowienie.Pozycje.Dodaj(asortymentUsługaJednorazowa, ilosc);
                                        // Same LP counter as for found products.
                                        pozycjaUsługaJednorazowa.LP = idPozycji;

                                        // Unit net price as price divided by pack size. Without a
                                        // pack size, the line's net value is set from NetAmount
                                        // instead of a unit price.
                                        if (listaPozycji[i].LineItem.OrderedUnitNetPrice != null && listaPozycji[i].LineItem.OrderedUnitPacksize != null)
                                        {
                                            decimal cena = Convert.ToDecimal(listaPozycji[i].LineItem.OrderedUnitNetPrice.Replace(".", ","));
                                            decimal wielkoscOpakowania = Convert.ToDecimal(listaPozycji[i].LineItem.OrderedUnitPacksize.Replace(".", ","));
                                            pozycjaUsługaJednorazowa.Cena.NettoPoRabacie = cena / wielkoscOpakowania;
                                        }
                                        else if (listaPozycji[i].LineItem.NetAmount != null)
                                        {
                                            pozycjaUsługaJednorazowa.Wartosc.NettoPoRabacie = Convert.ToDecimal(listaPozycji[i].LineItem.NetAmount.Replace(".", ","));
                                        }
                                    }


                                }
                                catch (Exception e)
                                {
                                    // Any failure in the one-off service steps is logged with its
                                    // message, and the loop goes on to the next line.
                                    listaBledowPozycji.Add(" Błąd usługa jednorazowa " + e.Message);
                                }
                            }

                            // Increments on every pass, including lines that were skipped.
                            idPozycji++;                            
                        }
                        #endregion
                    }else
                    {
                        #region GenerycznaMetoda

                        // Barcode-only path for clients without a NIP. It needs a prepared
                        // document just as the NIP path does.
                        if (Zamowienie == null)
                        {
                            throw new Exception("Nie można dodać pozycji do zamówienia, ponieważ nie zostało poprawnie utworzone.");
                        }
                        // Progress entry that marks the start of the loop.
                        listaBledowPozycji.Add("Rozpoczynanie fora");
                        // Here the counter grows only for added lines, so LP values stay
                        // consecutive. For example, three lines with the second skipped give LP 1
                        // and 2.
                        int idPozycji = 1;
                        for (int i = 0; i < listaPozycji.Count; ++i)
                        {
                            try
                            {
                                // Only a barcode search by EAN. The client's search mode and
                                // custom field fallbacks are not used in this path.
                                Asortyment _asortyment = NexoHelperClass.Core.NexoHelperClass.Asortyment_Szukaj(listaPozycji[i].LineItem.EAN, NexoRozpoznajTowarPo.KodKreskowy);


                                PozycjaDokumentu pozycjaDokumentu = new PozycjaDokumentu();

                                // Both null and Id 0 count as not found here, unlike the NIP path.
                                if (_asortyment != null && _asortyment.Id > 0)
                                {
                                    // Quantity parsed as in the NIP path. A missing value becomes
                                    // 0.
                                    decimal ilosc = listaPozycji[i].LineItem.OrderedQuantity != null ? Convert.ToDecimal(listaPozycji[i].LineItem.OrderedQuantity.Replace(".", ",")) : 0;
                                    pozycjaDokumentu = Zamowienie.Pozycje.Dodaj(_asortyment, ilosc, _asortyment.JednostkaSprzedazy);
                                    pozycjaDokumentu.LP = idPozycji;
                                    // Unit net price from the price and pack size when both are
                                    // present. Otherwise the net value of the whole line comes
                                    // from NetAmount. There is no price-type setting in this path.
                                    if (listaPozycji[i].LineItem.OrderedUnitNetPrice != null && listaPozycji[i].LineItem.OrderedUnitPacksize != null)
                                    {
                                        decimal cena = Convert.ToDecimal(listaPozycji[i].LineItem.OrderedUnitNetPrice.Replace(".", ","));
                                        decimal wielkoscOpakowania = Convert.ToDecimal(listaPozycji[i].LineItem.OrderedUnitPacksize.Replace(".", ","));
                                        // For example, "10.00" with pack size "4" gives 2.50 per
                                        // unit.
                                        pozycjaDokumentu.Cena.NettoPoRabacie = cena / wielkoscOpakowania;
                                    }
                                    else if (listaPozycji[i].LineItem.NetAmount != null)
                                    {
                                        // Sets the line's total net value, not the unit price.
                                        pozycjaDokumentu.Wartosc.NettoPoRabacie = Convert.ToDecimal(listaPozycji[i].LineItem.NetAmount.Replace(".", ","));
                                    }
                                    idPozycji++;
                                }
                                else
                                {                                    
                                    // Skipped lines are reported in listaBledow, the header
                                    // report, not in listaBledowPozycji. That list has to exist
                                    // from an earlier preparation.
                                    listaBledow.Add("Pominięto asortyment o nr. EAN: " + listaPozycji[i].LineItem.EAN + " Nazwa: " + listaPozycji[i].LineItem.ItemDescription);
                                }
                            }
                            catch (Exception e)
                            {
                                // Each line has its own try, so one failed line does not stop the
                                // others. The message numbers lines from 1.
                                listaBledowPozycji.Add("Blad na pozycji " + (i + 1) + "Blad " + e.Message);
                            }
                        }
                        #endregion
                    }

                }
                // Final progress entry with the number of lines on the document. It reads
                // Zamowienie, so with no prepared document even an empty list ends in the catch
                // and returns false.
                listaBledowPozycji.Add("Zakonczono wczytywanie. Wczytano " + Zamowienie.Dane.Pozycje.Count);
                listaBledowPozycji.Add("</Order-Lines>");
                // Also true when single lines failed. The caller must read listaBledowPozycji and
                // listaBledow for details.
                return true;
            }
            catch (Exception e)
            {
                listaBledowPozycji.Add("Blad na liscie pozycji " + e.Message);               
                // False only after an exception reached this catch.
                return false;
            }
        }

        /// <summary>
        /// Saves the prepared document and returns its new Id, or 0 with the reason in Error. The
        /// document is disposed both after a successful save and after a failed one. Only one save
        /// call, with either overload, can therefore be made for each prepared order.
        /// </summary>
        public static Int32 Zamowienie_Zapisz(out string Error)
        {
            Error = "";

            try
            {

                // Zapisz signals a failed save by returning false, and the errors are then
                // collected into one message.
                if (!Zamowienie.Zapisz())
                {
                    // WypiszBledy runs first. Then the text from Rozszerzenia.getBledy is added
                    // after a fixed heading.
                    Zamowienie.WypiszBledy();
                    string uzBledy = "Błąd zapisu zamówienia:\n\n" + Rozszerzenia.getBledy();
                    // Disposed before the throw, so the document is released on failure too. The
                    // throw is caught below and turned into Error.
                    Zamowienie.Dispose();
                    throw new Exception(uzBledy);
                }

                // The Id is read before Dispose. This order must stay, because the data is used
                // after the save.
                Int32 Id = Zamowienie.Dane.Id;
                Zamowienie.Dispose();
                return Id;

            }
            catch (Exception e)
            {
                // Error holds the message, and 0 tells the caller that nothing was saved.
                Error = e.Message;
                return 0;
            }



        }

        /// <summary>
        /// Same as the other overload, but it first writes one text custom field on the document.
        /// The field is written only when both name and value are non-empty. An undefined field
        /// name or a failed write is ignored, and the save goes ahead.
        /// </summary>
        public static Int32 Zamowienie_Zapisz(string NazwaPolaWlasnego, string WartoscPolaWlasnego, out string Error)
        {



            Error = "";

            try
            {
                //Uzupełniamy pole własne
                if(NazwaPolaWlasnego != "" && WartoscPolaWlasnego != "")
                {
                    InsERT.Moria.PolaWlasne2.IZaawansowanePolaWlasne managerPW = Sfera.PodajObiektTypu<InsERT.Moria.PolaWlasne2.IZaawansowanePolaWlasne>();
                    InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pwDefinicja;

                    // New custom field accessor made from the document data. It is separate from
                    // the one Zamowienie_Przygotuj used.
                    var accessorPW = Sfera.UtworzPolaWlasneAdv2Accessor(Zamowienie.Dane, true);                       

                        if (managerPW.SprobujPobracZaawansowanePoleWlasne<InsERT.Moria.ModelDanych.DokumentZK>(NazwaPolaWlasnego, out pwDefinicja))
                        {
                            try
                            {
                                // Values longer than 255 characters are cut to the first 255. For
                                // example, a 300-character value loses its last 45 characters.
                                accessorPW.UstawWartoscTypuTekst(NazwaPolaWlasnego, WartoscPolaWlasnego.Length > 255 ? WartoscPolaWlasnego.Substring(0, 255) : WartoscPolaWlasnego);
                            }
                            catch { }
                        }                        
                }


                // Same save, error collection and dispose sequence as in the first overload.
                if (!Zamowienie.Zapisz())
                {                    
                    Zamowienie.WypiszBledy();
                    string uzBledy = "Błąd zapisu zamówienia:\n\n" + Rozszerzenia.getBledy();
                    Zamowienie.Dispose();
                    throw new Exception(uzBledy);
                }

                // The Id is read before Dispose, as in the first overload.
                Int32 Id = Zamowienie.Dane.Id;
                Zamowienie.Dispose();
                return Id;

            }
            catch (Exception e)
            {
                // Error holds the message and 0 is returned on any failure, including a failed
                // save.
                Error = e.Message;
                return 0;
            }



        }


        #region Funkcje pomocnicze
        /// <summary>
        /// Puts a party on the document in the role named by naDokumencie and tells the caller
        /// whether it acted. Returns false and changes nothing when the role is empty or "brak", or
        /// when the party has no NIP. Otherwise returns true, even if the role text matches none of
        /// the four known roles. A null party throws when NIP is read, and every caller catches and
        /// logs that.
        /// </summary>
        private static bool ObslugaUstawiajJako(string naDokumencie, InsERT.Moria.ModelDanych.Podmiot podmiot)
        {
            // "brak" is compared before lower-casing, so only the exact lower-case word means no
            // role.
            if (naDokumencie != "" && naDokumencie != "brak" && podmiot.NIP != null)
            {
                // Role names are compared after ToLower, with the Polish characters as written.
                // For example, "Zamawiający" matches the ordering-party role.
                if (naDokumencie.ToLower() == "zamawiający")
                {
                    Zamowienie.Dane.Podmiot = podmiot;
                }
                // Receiver role: the party becomes the document's Odbiorca.
                if (naDokumencie.ToLower() == "odbiorca")
                {
                    Zamowienie.Dane.Odbiorca = podmiot;
                }
                // Buyer role: the party becomes NabywcaSprzedawca.
                if (naDokumencie.ToLower() == "nabywca")
                {
                    Zamowienie.Dane.NabywcaSprzedawca = podmiot;

                }
                if (naDokumencie.ToLower() == "płatnik")
                {
                    // The payer field takes the party's last history entry, not the party itself.
                    // LastOrDefault gives null when the history is empty.
                    Zamowienie.Dane.Platnik = podmiot.Historia.LastOrDefault();
                }
                // Returns true once the checks pass, whether or not a role matched. The buyer
                // section then skips its default assignment.
                return true;
            }
            else
                return false;



        }
        #endregion

    }
}
