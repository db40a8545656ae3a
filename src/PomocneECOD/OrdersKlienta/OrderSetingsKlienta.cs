/*
 * Describes order import settings for one client, with the client's NIP as the first property.
 * These cover warehouse, document type, category, duplicates, client and item lookup, price
 * choice, and where each order header, party and line element is stored. Each setting is a small
 * class of flags, custom-field names and remark line numbers. Display attributes with GroupName
 * and Order split the properties into the Ogólne, Order-Header, Order-Parties and Order-Lines
 * groups. Every settings class other than OrderSetingsKlienta overrides ToString to return an
 * empty string. Apart from CollectionDate, which the constructor creates, nested setting objects
 * are null until assigned, so code reading them needs null checks.
 */
using PomocneECOD;
using PomocneECOD.OrderGlobals;
using System;
using System.ComponentModel.DataAnnotations;

namespace PomocneECOD.OrdersKlienta
{
    public class OrderSetingsKlienta
    {
        /// <summary>
        /// Only CollectionDate gets an instance here; every other reference-typed property,
        /// including the other UstawPoleWlasne ones, starts as null.
        /// </summary>
        public OrderSetingsKlienta()
        {
            CollectionDate = new UstawPoleWlasne();
        }

        /// <summary>
        /// Order values run 1 to 14 in Ogólne, 101 to 118 in Order-Header, 201 to 206 in
        /// Order-Parties and 321 to 322 in Order-Lines, so sorting by Order alone keeps the groups
        /// apart.
        /// </summary>
        [Display(Name = "Ustawienia dla klienta <NIP>", GroupName = "Ogólne", Order = 1)]
        public string NIP { get; set; }

        [Display(Name = "Utworz w magazynie", GroupName = "Ogólne", Order = 2)]
        public string Magazyn { get; set; }

        [Display(Name = "Typ dokumentu", GroupName = "Ogólne", Order = 3)]
        public NexoTypDokumentu TypDokumentu { get; set; }

        [Display(Name = "Ustaw kategorię", GroupName = "Ogólne", Order = 4)]
        public string Kategoria { get; set; }

        [Display(Name = "Obsługa duplikatów", GroupName = "Ogólne", Order = 5)]
        public Duplikaty ObslugaDuplikatow { get; set; }

        /// <summary>
        /// This WyszukiwanieILN is the class from this namespace, whose PoleWlasne is a plain
        /// string, not the OrderGlobals class with a nested UstawPoleWlasne.
        /// </summary>
        [Display(Name = "Wyszukiwanie ILN klienta", GroupName = "Ogólne", Order = 6)]
        public WyszukiwanieILN ILN { get; set; }

        [Display(Name = "Wyszukiwanie po <EAN> wg.", GroupName = "Ogólne", Order = 7)]
        public NexoRozpoznajTowarPo WyszukajTowarPo { get; set; }

        [Display(Name = "Czy wyszukiwać dodatkowo po <BuyerItemCode>", GroupName = "Ogólne", Order = 8)]
        public bool CzyWyszukiwacPoBuerItemCode { get; set; }

        [Display(Name = "Czy wyszukiwać dodatkowo po <SupplierItemCode>?", GroupName = "Ogólne", Order = 9)]
        public bool CzyWyszukiwacPoSupplierItemCode { get; set; }

        [Display(Name = "Gdy brak towaru dodać jako usługę jednorazową?", GroupName = "Ogólne", Order = 10)]
        public bool CzyDodacUJDlaBrakTowaru { get; set; }

        [Display(Name = "Ustaw cenę", GroupName = "Ogólne", Order = 13)]
        public TypCeny TypCeny { get; set; }

        [Display(Name = "Czy ustawić cenę z zamówienia?", GroupName = "Ogólne", Order = 14)]
        public bool CzyUstawiamyCeneZZamowienia { get; set; }

        [Display(Name = "Obsługa <OrderNumber> - Numer zamówienia", GroupName = "Order-Header", Order = 101)]
        public OrderNumber OrderNumber { get; set; }

        [Display(Name = "Obsługa <VendorOrderNumber> - Numer pozycji zamówienia", GroupName = "Order-Header", Order = 102)]
        public VendorOrderNumber VendorOrderNumber { get; set; }

        [Display(Name = "Obsługa <OrderDate> - Data zamówienia", GroupName = "Order-Header", Order = 103)]
        public OrderDate OrderDate { get; set; }

        /// <summary>
        /// UstawPoleWlasneiUwagi pairs a custom field name with a remark line number, so the order
        /// time can be written to either or both.
        /// </summary>
        [Display(Name = "Obsługa <OrderTime> - Czas zamówienia", GroupName = "Order-Header", Order = 104)]
        public UstawPoleWlasneiUwagi OrderTime { get; set; }

        /// <summary>
        /// Uses its own class with a deadline flag and a nested field-name object instead of a
        /// plain string.
        /// </summary>
        [Display(Name = "Obsługa <ExpectedDeliveryDate> - Żądana data dostawy", GroupName = "Order-Header", Order = 105)]
        public ObslugaDeliveryDate ExpectedDeliveryDate { get; set; }

        [Display(Name = "Obsługa <ExpectedDeliveryTime> - Żądany czas dostawy", GroupName = "Order-Header", Order = 106)]
        public UstawPoleWlasne ExpectedDeliveryTime { get; set; }

        [Display(Name = "Obsługa <LatestDeliveryDate> - Najpóźniejsza data dostawy", GroupName = "Order-Header", Order = 107)]
        public UstawPoleWlasne LatestDeliveryDate { get; set; }

        [Display(Name = "Obsługa <LatestDeliveryTime> - Najpóźniejszy czas dostawy", GroupName = "Order-Header", Order = 108)]
        public UstawPoleWlasne LatestDeliveryTime { get; set; }

        [Display(Name = "Obsługa <EarliestDeliveryDate> - Najwcześniejsza data dostawy", GroupName = "Order-Header", Order = 109)]
        public UstawPoleWlasne EarliestDeliveryDate { get; set; }

        [Display(Name = "Obsługa <EarliestDeliveryTime> - Najwcześniejszy czas dostawy", GroupName = "Order-Header", Order = 110)]
        public UstawPoleWlasne EarliestDeliveryTime { get; set; }

        [Display(Name = "Obsługa <CollectionDate> - Data odbioru", GroupName = "Order-Header", Order = 111)]
        public UstawPoleWlasne CollectionDate { get; set; }

        [Display(Name = "Obsługa <CollectionTime> - Czas odbioru", GroupName = "Order-Header", Order = 112)]
        public UstawPoleWlasne CollectionTime { get; set; }

        [Display(Name = "Obsługa <ContractNumber> - Numer kontraktu", GroupName = "Order-Header", Order = 113)]
        public UstawPoleWlasne ContractNumber { get; set; }

        [Display(Name = "Obsługa <ContractDate> - Data kontraktu", GroupName = "Order-Header", Order = 114)]
        public UstawPoleWlasne ContractDate { get; set; }

        [Display(Name = "Obsługa <DocumentExpirationDate> - Data ważności dokumentu", GroupName = "Order-Header", Order = 115)]
        public UstawPoleWlasne DocumentExpirationDate { get; set; }

        [Display(Name = "Obsługa <PromotionReference> - Kod transakcji promocyjnej", GroupName = "Order-Header", Order = 116)]
        public UstawPoleWlasneiUwagi PromotionReference { get; set; }

        [Display(Name = "Obsługa <Remarks> - Uwagi do zamówienia", GroupName = "Order-Header", Order = 118)]
        public Remarks Remarks { get; set; }

        /// <summary>
        /// Each party class holds one NexoKontrahentaNaDokumencie value for how that party is
        /// placed on the document; DeliveryPoint adds address and delivery-method options.
        /// </summary>
        [Display(Name = "Obsługa <Buyer>", GroupName = "Order-Parties", Order = 201)]
        public Buyer Buyer { get; set; }

        [Display(Name = "Obsługa <Invoicee>", GroupName = "Order-Parties", Order = 202)]
        public Invoicee Invoicee { get; set; }

        [Display(Name = "Obsługa <DeliveryPoint>", GroupName = "Order-Parties", Order = 203)]
        public DeliveryPoint DeliveryPoint { get; set; }

        [Display(Name = "Obsługa <OrderedBy>", GroupName = "Order-Parties", Order = 204)]
        public OrderedBy OrderedBy { get; set; }

        [Display(Name = "Obsługa <Sender>", GroupName = "Order-Parties", Order = 205)]
        public Sender Sender { get; set; }

        [Display(Name = "Obsługa <Receiver>", GroupName = "Order-Parties", Order = 206)]
        public Receiver Receiver { get; set; }

        /// <summary>
        /// Each line-level item code is written to the single custom field named in its
        /// UstawPoleWlasne.
        /// </summary>
        [Display(Name = "Obsługa <BuyerItemCode> - Kod produktu u kupującego", GroupName = "Order-Lines", Order = 321)]
        public UstawPoleWlasne BuyerItemCode { get; set; }

        [Display(Name = "Obsługa <SupplierItemCode> - Kod produktu u sprzedającego", GroupName = "Order-Lines", Order = 322)]
        public UstawPoleWlasne SupplierItemCode { get; set; }

    }

    /// <summary>
    /// The client lookup mode, plus the name of a custom field held as a string.
    /// </summary>
    public class WyszukiwanieILN {

        [Display(Name = "Wyszukiwanie po", Order = 1)]
        public NexoRozpoznajKontrahentaPo WyszukiwaniePo { get; set; }

        [Display(Name = "Pole Własne", Order = 2)]
        public string PoleWlasne { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Whether duplicates are loaded, whether they are marked, and the flag name used to mark them.
    /// </summary>
    public class Duplikaty
    {
        [Display(Name = "Czy wczytywać duplikaty?", Order = 1)]
        public bool CzyWczytywacDuplikaty { get; set; }

        [Display(Name = "Czy oznaczać duplikaty?", Order = 2)]
        public bool CzyOznaczacDuplikaty { get; set; }

        [Display(Name = "Flaga dla duplikatu", Order = 3)]
        public string FlagaDuplikatu { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// The order number can go to any combination of original number, subtitle, a named custom
    /// field and a remark line; these attributes set no Order.
    /// </summary>
    public class OrderNumber
    {
        [Display(Name = "Zapisz do 'Numer oryginału'")]
        public bool CzyNumerOryginalu { get; set; } 

        [Display(Name = "Zapisz do 'Pole podtytuł'")]
        public bool CzyPolePodtytul { get; set; } 

        [Display(Name = "Zapisz do pole własne")]
        public string OrderNumber_PoleWlasne { get; set; } 

        /// <summary>
        /// Holds a remark line number, not a flag; as an int it is 0 when not set.
        /// </summary>
        [Display(Name = "Dopisać do uwag (numer wiersza)")]
        public int DopisanieDoUwag { get; set; } 

        public override string ToString()
        {
            return "";
        }
    }

    public class VendorOrderNumber
    {
        [Display(Name = "Zapisz do 'Pole podtytuł'")]
        public bool CzyPolePodtytul { get; set; }

        [Display(Name = "Zapisz do pole własne")]
        public string VendorOrderNumber_PoleWlasne { get; set; }

        [Display(Name = "Dopisać do uwag (numer wiersza)")]
        public int DopisanieDoUwag { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// These property names contain the letter ó, which C# allows in identifiers; any serializer
    /// that uses member names writes them that way.
    /// </summary>
    public class OrderDate
    {
        [Display(Name = "Ustaw jako datę zamówienia")]
        public bool DataZamówienia { get; set; }

        [Display(Name = "Ustaw (pole własne)")]
        public string DataZamówieniaPoleWlasne { get; set; }

        [Display(Name = "Dopisać do uwag (numer wiersza)")]
        public int DopisanieDoUwag { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// A switch for handling only originals ("O") and the flag name given to a replaced order.
    /// </summary>
    public class DocumentFunctionCode
    {
        [Display(Name = "Obsługujemy tylko orginały (\"O\")")]
        public bool TylkoNowe { get; set; }

        [Display(Name = "Flaga dla zastępowanego zamówienia")]
        public string NazwaFlagi { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Remarks can go to the document remarks field, to a custom field, or to both.
    /// </summary>
    public class Remarks
    {
        [Display(Name = "Zapisz do uwagi")]
        public bool CzyPoleUwagi { get; set; }

        [Display(Name = "Ustaw (pole własne)")]
        public string PoleWlasne { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    public class Buyer
    {
        [Display(Name = "Ustawiaj kupującego jako")]
        public NexoKontrahentaNaDokumencie UstawienieNaDokumencie { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    public class Invoicee
    {
        [Display(Name = "Ustawiaj odbiorcę faktury jako")]
        public NexoKontrahentaNaDokumencie UstawienieNaDokumencie { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    public class DeliveryPoint
    {
        [Display(Name = "Ustawiaj adres dostawy jako")]
        public NexoKontrahentaNaDokumencie UstawienieNaDokumencie { get; set; }

        /// <summary>
        /// Unlike the other bools in these classes, this one starts true, so a new DeliveryPoint
        /// takes the delivery address from the document unless it is switched off.
        /// </summary>
        [Display(Name = "Ustaw adres dostawy z dokumentu")]
        public bool UstawAdresDostawyZDokumentu { get; set; } = true;

        [Display(Name = "Domyślny sposób dostawy")]
        public string DomyslnySposobDostawy { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    public class OrderedBy
    {
        [Display(Name = "Ustawiaj zamawiającego jako")]
        public NexoKontrahentaNaDokumencie UstawienieNaDokumencie { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    public class Sender
    {
        [Display(Name = "Ustawiaj wysyłającego jako")]
        public NexoKontrahentaNaDokumencie UstawienieNaDokumencie { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    public class Receiver
    {
        [Display(Name = "Ustawiaj odbierającego jako")]
        public NexoKontrahentaNaDokumencie UstawienieNaDokumencie { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Custom-field targets for contact data; only the last three attributes set a GroupName, which
    /// is Buyer.
    /// </summary>
    public class UstawieniaDaneAdresowe
    {
        [Display(Name = "Obsługa <ContactInformation> - Dane kontaktowe klienta")]
        public UstawPoleWlasne ContactInformation { get; set; }

        [Display(Name = "Obsługa <ContactPerson> - Osoba kontaktowa klienta")]
        public UstawPoleWlasne ContactPerson { get; set; }

        [Display(Name = "Obsługa <PhoneNumber> - Numer telefonu klienta", GroupName = "Buyer")]
        public UstawPoleWlasne PhoneNumber { get; set; }

        [Display(Name = "Obsługa <Fax> - Numer faksu klienta", GroupName = "Buyer")]
        public UstawPoleWlasne Fax { get; set; }

        [Display(Name = "Obsługa <ElectronicMail> - Adres e-mail klienta", GroupName = "Buyer")]
        public UstawPoleWlasne ElectronicMail { get; set; }

        public override string ToString()
        {
            return "";
        }
    }


    /// <summary>
    /// Smallest setting unit: the name of the custom field that receives an element, reused by many
    /// header and line properties. AutoGenerateField is set to true explicitly.
    /// </summary>
    public class UstawPoleWlasne
    {
        [Display(Name = "Ustaw (pole własne)", AutoGenerateField = true)]
        public string PoleWlasne { get; set; }

        public override string ToString()
        {
            return "";
        }


    }

    /// <summary>
    /// NazwaPola is an object, not a string, so the field name is read from NazwaPola.PoleWlasne,
    /// and NazwaPola itself may be null.
    /// </summary>
    public class ObslugaDeliveryDate 
    {
        [Display(Name = "Czy ustawić termin realizacji")]
        public bool CzyUstawicTerminRealizacji { get; set; } 

        [Display(Name = "Ustaw (pole własne)")]
        public UstawPoleWlasne NazwaPola { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Int32 is the same type as int, so DopisanieDoUwag matches the int remark line numbers of the
    /// other classes.
    /// </summary>
    public class UstawPoleWlasneiUwagi
    {
        [Display(Name = "Ustaw (pole własne)")]
        public string PoleWlasne { get; set; }

        [Display(Name = "Dopisać do uwag (numer wiersza)")]
        public Int32 DopisanieDoUwag { get; set; }

        public override string ToString()
        {
            return "";


        }


    }

    /// <summary>
    /// Like UstawPoleWlasneiUwagi, but with a bool for appending to the line description in place
    /// of a remark line number.
    /// </summary>
    public class UstawPoleWlasneiOpis 
    {
        [Display(Name = "Ustaw (pole własne)")]
        public string PoleWlasne { get; set; }

        [Display(Name = "Dopisać do opisu pozycji")]
        public bool CzyDopisacDoOpisu { get; set; }

        public override string ToString()
        {
            return "";

        }

    }

    /// <summary>
    /// Differs from OrderGlobals.ILNPodmiotu only in setting no Order on its Display attributes;
    /// the two are distinct types and do not convert into each other.
    /// </summary>
    public class ILNPodmiotu
    {
        [Display(Name = "ILN podmiotu")]
        public string ILN { get; set; }

        [Display(Name = "Czy sprawdzać?")]
        public bool CzySprawdzacILN { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Adds a flag switch and a flag name to the fields of OrderGlobals.Bledy; as a separate type
    /// it cannot be assigned to the global ObslugaBledow property.
    /// </summary>
    public class Bledy
    {
        [Display(Name = "Czy pisać do Logów")]
        public bool CzyPisacDoLogi { get; set; }

        [Display(Name = "Czy pisać do Flagi")]
        public bool CzyPisacDoFlagi { get; set; }

        [Display(Name = "Czy pisać do pola własnego")]

        public bool CzyPisacDoPolaWlasnego { get; set; }

        [Display(Name = "Nazwa flagi")]
        public string NazwaFlaga { get; set; }

        [Display(Name = "Nazwa pola własnego")]
        public string NazwaPolaWlasnego { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

}
