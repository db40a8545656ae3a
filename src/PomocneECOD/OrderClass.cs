/*
 * Maps an XML order document to nested classes that XmlSerializer reads and writes. DocumentOrder
 * holds the header, the parties, the lines and the summary, and each of these holds further
 * classes down to plain string fields. Every attribute sets the element name explicitly, so
 * hyphenated names such as Order-Header can bind to C# identifiers, and renaming a property does
 * not change the XML. The party classes share the address and contact fields of Company through
 * inheritance and add their own codes. All leaf values, including dates, quantities and amounts,
 * are kept as strings, so no parsing, format check or arithmetic happens in these types. They
 * carry data only and keep no shared state.
 */
namespace PomocneECOD
{
    /// <summary>
    /// OrderClass has no data members of its own and serves only as the enclosing type, so code
    /// names the order types as OrderClass.DocumentOrder, OrderClass.Line and so on; XmlSerializer
    /// handles nested public types the same way as top-level ones.
    /// </summary>
    public class OrderClass
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor for every type it creates; the
        /// nested classes get theirs implicitly because they declare no constructors.
        /// </summary>
        public OrderClass() { }

        //Company
        [System.Xml.Serialization.XmlRoot(ElementName = "Company")]
        public class Company
        {
            /// <summary>
            /// Company is the base of the party types below. When XmlSerializer writes a derived
            /// party, these fields come out first, in declaration order, before the fields the
            /// subclass adds. A null string is left out rather than written as an empty element.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "ILN")]
            public string ILN { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "TaxID")]
            public string TaxID { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "Name")]
            public string Name { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "StreetAndNumber")]
            public string StreetAndNumber { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "CityName")]
            public string CityName { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "PostalCode")]
            public string PostalCode { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "Country")]
            public string Country { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "ContactInformation")]
            public string ContactInformation { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "ContactPerson")]
            public string ContactPerson { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "PhoneNumber")]
            public string PhoneNumber { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "Fax")]
            public string Fax { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "ElectronicMail")]
            public string ElectronicMail { get; set; }
        }

        //Dokument zamowienie
        [System.Xml.Serialization.XmlRoot(ElementName = "Document-Order")]
        public class DocumentOrder
        {
            /// <summary>
            /// DocumentOrder is the type to pass to XmlSerializer. Its XmlRoot name Document-Order
            /// must match the document element, or Deserialize throws an InvalidOperationException.
            /// Elements that no property here names are skipped on reading and raise only the
            /// serializer's UnknownElement event.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "Order-Header")]
            public OrderHeader OrderHeader { get; set; }
            /// <summary>
            /// A missing Order-Parties element leaves this property null. The same holds for the
            /// header, lines and summary, so callers must check each one before walking further
            /// down.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "Order-Parties")]
            public OrderParties OrderParties { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "Order-Lines")]
            public OrderLines OrderLines { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "Order-Summary")]
            public OrderSummary OrderSummary { get; set; }
        }

        //Naglowek dokumentu
        [System.Xml.Serialization.XmlRoot(ElementName = "Order-Header")]
        public class OrderHeader
        {
            /// <summary>
            /// XmlRoot on a nested type such as this one applies only when that type is itself
            /// serialized as the root. Inside DocumentOrder, the element name comes from the
            /// XmlElement attribute on the DocumentOrder property.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "OrderNumber")]
            public string OrderNumber { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "VendorOrderNumber")]
            public string VendorOrderNumber { get; set; }
            /// <summary>
            /// Each date and time is a separate string holding the exact text of its element, and
            /// XmlSerializer does not check its format. Combining OrderDate with OrderTime, or
            /// comparing dates, has to parse the text first.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "OrderDate")]
            public string OrderDate { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "OrderTime")]
            public string OrderTime { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "ExpectedDeliveryDate")]
            public string ExpectedDeliveryDate { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "ExpectedDeliveryTime")]
            public string ExpectedDeliveryTime { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "LatestDeliveryDate")]
            public string LatestDeliveryDate { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "LatestDeliveryTime")]
            public string LatestDeliveryTime { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "EarliestDeliveryDate")]
            public string EarliestDeliveryDate { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "EarliestDeliveryTime")]
            public string EarliestDeliveryTime { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "CollectionDate")]
            public string CollectionDate { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "CollectionTime")]
            public string CollectionTime { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "ContractNumber")]
            public string ContractNumber { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "ContractDate")]
            public string ContractDate { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "DocumentExpirationDate")]
            public string DocumentExpirationDate { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "PromotionReference")]
            public string PromotionReference { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "MessageType")]
            public string MessageType { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "Remarks")]
            public string Remarks { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "OrderCurrency")]
            public string OrderCurrency { get; set; }
            /// <summary>
            /// The terms sit two levels down, as OrderHeader.Payment.PaymentTerms and
            /// OrderHeader.Delivery.DeliveryTerms. Each step is null when its element is absent.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "Payment")]
            public Payment Payment { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "Delivery")]
            public Delivery Delivery { get; set; }
        }

        //Platnosc w dokumenecie
        [System.Xml.Serialization.XmlRoot(ElementName = "Payment")]
        public class Payment
        {
            [System.Xml.Serialization.XmlElement(ElementName = "PaymentTerms")]
            public PaymentTerms PaymentTerms { get; set; }
        }

        //Warunki platnosci
        [System.Xml.Serialization.XmlRoot(ElementName = "PaymentTerms")]
        public class PaymentTerms
        {
            [System.Xml.Serialization.XmlElement(ElementName = "PaymentTermsType")]
            public string PaymentTermsType { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "PaymentMeans")]
            public string PaymentMeans { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "PaymentDescription")]
            public string PaymentDescription { get; set; }
            /// <summary>
            /// Percentage and PeriodsNumber are text too, so a value such as 2.5 is not checked as
            /// a number, and its decimal separator is whatever the document uses.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "Percentage")]
            public string Percentage { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "PeriodType")]
            public string PeriodType { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "PeriodsNumber")]
            public string PeriodsNumber { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "PaymentDate")]
            public string PaymentDate { get; set; }
        }

        //Ustalenia dostawy
        [System.Xml.Serialization.XmlRoot(ElementName = "Delivery")]
        public class Delivery
        {
            [System.Xml.Serialization.XmlElement(ElementName = "DeliveryTerms")]
            public DeliveryTerms DeliveryTerms { get; set; }
        }

        //Warunki dostawy
        [System.Xml.Serialization.XmlRoot(ElementName = "DeliveryTerms")]
        public class DeliveryTerms
        {
            /// <summary>
            /// This property is bound to the DeliveryTermsType element. The XML name in the
            /// attribute, not the property name, decides what is read and written here.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "DeliveryTermsType")]
            public string PaymentTermsType { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "DeliveryTermsDescription")]
            public string DeliveryTermsDescription { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "PaymentMethod")]
            public string PaymentMethod { get; set; }
        }

        //Informacje o firmie
        [System.Xml.Serialization.XmlRoot(ElementName = "Order-Parties")]
        public class OrderParties
        {
            /// <summary>
            /// Each party is its own subclass of Company. Having distinct types lets each one carry
            /// its own XmlRoot name and extra fields while sharing the address fields. Any party
            /// absent from the document stays null.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "Buyer")]
            public Buyer Buyer { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "BuyerHeadquarters")]
            public BuyerHeadquarters BuyerHeadquarters { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "Invoicee")]
            public Invoicee Invoicee { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "Seller")]
            public Seller Seller { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "DeliveryPoint")]
            public DeliveryPoint DeliveryPoint { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "ShipFrom")]
            public ShipFrom ShipFrom { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "UltimateCustomer")]
            public UltimateCustomer UltimateCustomer { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "Carrier")]
            public Carrier Carrier { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "OrderedBy")]
            public OrderedBy OrderedBy { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "Sender")]
            public Sender Sender { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "Receiver")]
            public Receiver Receiver { get; set; }
        }

        //Zamawiajacy
        [System.Xml.Serialization.XmlRoot(ElementName = "Buyer")]
        public class Buyer : Company
        {
            /// <summary>
            /// When a Buyer is written, CodeByBuyer, AccountNumber and CourtAndCapitalInformation
            /// follow the inherited ElectronicMail element, because derived members come after base
            /// members.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "CodeByBuyer")]
            public string CodeByBuyer { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "AccountNumber")]
            public string AccountNumber { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "CourtAndCapitalInformation")]
            public string CourtAndCapitalInformation { get; set; }
        }

        //Siedziba zamawiajacego
        [System.Xml.Serialization.XmlRoot(ElementName = "BuyerHeadquarters")]
        public class BuyerHeadquarters : Company { }

        //Odbiorca
        [System.Xml.Serialization.XmlRoot(ElementName = "Invoicee")]
        public class Invoicee : Company { }

        //Sprzedawca
        [System.Xml.Serialization.XmlRoot(ElementName = "Seller")]
        public class Seller : Company
        {
            /// <summary>
            /// Seller declares its own CodeByBuyer and AccountNumber instead of sharing them with
            /// Buyer, because both derive directly from Company. A change to one class does not
            /// reach the other.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "CodeByBuyer")]
            public string CodeByBuyer { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "AccountNumber")]
            public string AccountNumber { get; set; }
        }

        //Punkt dostawy
        [System.Xml.Serialization.XmlRoot(ElementName = "DeliveryPoint")]
        public class DeliveryPoint : Company
        {
            /// <summary>
            /// UltimateCustomer derives from this class, so it also carries CodeByBuyer. Adding a
            /// field here adds that element to both DeliveryPoint and UltimateCustomer.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "CodeByBuyer")]
            public string CodeByBuyer { get; set; }
        }

        //Miejsce wysylki
        [System.Xml.Serialization.XmlRoot(ElementName = "ShipFrom")]
        public class ShipFrom : Company { }

        //Ostateczny odbiorca
        [System.Xml.Serialization.XmlRoot(ElementName = "UltimateCustomer")]
        public class UltimateCustomer : DeliveryPoint { }

        //Przewoznik
        [System.Xml.Serialization.XmlRoot(ElementName = "Carrier")]
        public class Carrier : Company
        {
            [System.Xml.Serialization.XmlElement(ElementName = "ModeOfTransport")]
            public string ModeOfTransport { get; set; }
        }

        //Nadane przez
        [System.Xml.Serialization.XmlRoot(ElementName = "OrderedBy")]
        public class OrderedBy : Company
        {
            [System.Xml.Serialization.XmlElement(ElementName = "AccountNumber")]
            public string AccountNumber { get; set; }
        }

        //Wysylajacy
        [System.Xml.Serialization.XmlRoot(ElementName = "Sender")]
        public class Sender : Company { }

        //Odbierajacy
        [System.Xml.Serialization.XmlRoot(ElementName = "Receiver")]
        public class Receiver : Company { }

        //Linie dokumentu
        [System.Xml.Serialization.XmlRoot(ElementName = "Order-Lines")]
        public class OrderLines
        {
            /// <summary>
            /// XmlElement on a list makes each Line element a direct child of Order-Lines with no
            /// wrapper, one list entry per element, in document order. Without the attribute,
            /// XmlSerializer would expect a Line wrapper element around the items.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "Line")]
            public System.Collections.Generic.List<Line> Line { get; set; }
        }

        //Linia
        [System.Xml.Serialization.XmlRoot(ElementName = "Line")]
        public class Line
        {
            /// <summary>
            /// Line-Item and Line-Parties contain hyphens, which C# identifiers cannot, so the
            /// explicit element names are what bind them.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "Line-Item")]
            public LineItem LineItem { get; set; }
            /// <summary>
            /// Line-Parties reuses the DeliveryPoint type of the order-level parties, so a delivery
            /// point can be given per line as well as for the whole order.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "Line-Parties")]
            public LineParties LineParties { get; set; }
        }

        //Element linii
        [System.Xml.Serialization.XmlRoot(ElementName = "Line-Item")]
        public class LineItem
        {
            /// <summary>
            /// LineNumber, SubLineNumber and BuyerLineNumber are strings, so sorting them as text
            /// puts "10" before "2". Numeric order needs a parse first.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "LineNumber")]
            public string LineNumber { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "SubLineNumber")]
            public string SubLineNumber { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "BuyerLineNumber")]
            public string BuyerLineNumber { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "EAN")]
            public string EAN { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "BuyerItemCode")]
            public string BuyerItemCode { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "SupplierItemCode")]
            public string SupplierItemCode { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "PackageEAN")]
            public string PackageEAN { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "ItemDescription")]
            public string ItemDescription { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "ItemType")]
            public string ItemType { get; set; }
            /// <summary>
            /// OrderedQuantity and the price and amount fields below are text. NetAmount is not
            /// recomputed from quantity and price here, so the stored values can disagree exactly
            /// as the document does.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "OrderedQuantity")]
            public string OrderedQuantity { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "FreeOrderedQuantity")]
            public string FreeOrderedQuantity { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "OrderedUnitPacksize")]
            public string OrderedUnitPacksize { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "InvoicedQuantity")]
            public string InvoicedQuantity { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "UnitOfMeasure")]
            public string UnitOfMeasure { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "OrderedUnitNetPrice")]
            public string OrderedUnitNetPrice { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "OrderedUnitRetailPrice")]
            public string OrderedUnitRetailPrice { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "OrderedUnitListPrice")]
            public string OrderedUnitListPrice { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "OrderedUnitGrossPrice")]
            public string OrderedUnitGrossPrice { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "NetAmount")]
            public string NetAmount { get; set; }
            /// <summary>
            /// Each line has its own OrderCurrency element besides the one in OrderHeader. The two
            /// are stored independently, and nothing here ties them together.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "OrderCurrency")]
            public string OrderCurrency { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "ExpectedDeliveryDate")]
            public string ExpectedDeliveryDate { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "ExpectedDeliveryTime")]
            public string ExpectedDeliveryTime { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "LatestDeliveryDate")]
            public string LatestDeliveryDate { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "LatestDeliveryTime")]
            public string LatestDeliveryTime { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "EarliestDeliveryDate")]
            public string EarliestDeliveryDate { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "EarliestDeliveryTime")]
            public string EarliestDeliveryTime { get; set; }
            /// <summary>
            /// At line level this element is named ExpirationDate, while the header uses
            /// DocumentExpirationDate, so the two element names are not interchangeable.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "ExpirationDate")]
            public string ExpirationDate { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "PromotionReference")]
            public string PromotionReference { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "PackageNumber")]
            public string PackageNumber { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "PackageType")]
            public string PackageType { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "Remarks")]
            public string Remarks { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "FlowType")]
            public string FlowType { get; set; }
            /// <summary>
            /// Allowance and Charge repeat directly inside Line-Item, as Line does in Order-Lines.
            /// Each element becomes one list entry, with no wrapper element around the group.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "Allowance")]
            public System.Collections.Generic.List<Allowance> Allowance { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "Charge")]
            public System.Collections.Generic.List<Charge> Charge { get; set; }
        }

        //Rabat
        [System.Xml.Serialization.XmlRoot(ElementName = "Allowance")]
        public class Allowance
        {
            /// <summary>
            /// Percentage, AllowanceAmount, UnitAllowanceAmount and OriginalAmount are stored side
            /// by side as text. None is derived from another, so a percentage of 5 and an amount
            /// are kept as given even if they do not match.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "Percentage")]
            public string Percentage { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "AllowanceAmount")]
            public string AllowanceAmount { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "UnitAllowanceAmount")]
            public string UnitAllowanceAmount { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "OriginalAmount")]
            public string OriginalAmount { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "AllowanceNumber")]
            public string AllowanceNumber { get; set; }
        }

        //Oplata
        [System.Xml.Serialization.XmlRoot(ElementName = "Charge")]
        public class Charge
        {
            /// <summary>
            /// Charge mirrors Allowance but uses its own ChargeAmount, UnitChargeAmount and
            /// ChargeNumber element names. The two cannot share one type without changing the XML
            /// they bind to.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "Percentage")]
            public string Percentage { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "ChargeAmount")]
            public string ChargeAmount { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "UnitChargeAmount")]
            public string UnitChargeAmount { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "OriginalAmount")]
            public string OriginalAmount { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "ChargeNumber")]
            public string ChargeNumber { get; set; }
        }

        //Punkt dostawy
        [System.Xml.Serialization.XmlRoot(ElementName = "Line-Parties")]
        public class LineParties
        {
            /// <summary>
            /// This is the same DeliveryPoint type and element name used in Order-Parties, so the
            /// same address fields and CodeByBuyer appear here for a single line.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "DeliveryPoint")]
            public DeliveryPoint DeliveryPoint { get; set; }
        }

        //Podsumowanie zamowienia
        [System.Xml.Serialization.XmlRoot(ElementName = "Order-Summary")]
        public class OrderSummary
        {
            /// <summary>
            /// TotalLines is kept as text and is not checked against the number of entries in
            /// OrderLines.Line. For example, a summary saying 3 with two Line elements is read
            /// without complaint.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "TotalLines")]
            public string TotalLines { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "TotalOrderedAmount")]
            public string TotalOrderedAmount { get; set; }
            /// <summary>
            /// The totals are taken from the document as strings. Nothing here sums the lines or
            /// checks TotalNetAmount plus TotalTaxAmount against TotalGrossAmount.
            /// </summary>
            [System.Xml.Serialization.XmlElement(ElementName = "TotalNetAmount")]
            public string TotalNetAmount { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "TotalTaxAmount")]
            public string TotalTaxAmount { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "TotalGrossAmount")]
            public string TotalGrossAmount { get; set; }
        }
    }
}
