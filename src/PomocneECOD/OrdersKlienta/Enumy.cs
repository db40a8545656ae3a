namespace PomocneECOD.OrdersKlienta
{
    /// <summary>
    /// Kind of document made from the order: a customer order or a pro-forma invoice.
    /// </summary>
    public enum NexoTypDokumentu
    {
        ZK,
        FP
    }

    /// <summary>
    /// Product field by which the product of an order line is looked up.
    /// </summary>
    public enum NexoRozpoznajTowarPo
    {
        KodKreskowy,
        Symbol,
        SymbolDostawcy,
        Nazwa
    }

    /// <summary>
    /// Which price from the order is set on the line.
    /// </summary>
    public enum TypCeny
    {
        brak,
        netto,
        brutto,
        niezarejestrowany
    }

    /// <summary>
    /// How the client is recognised; ToString().ToLower() gives "nip", "nazwa" or "pw".
    /// </summary>
    public enum NexoRozpoznajKontrahentaPo
    {
        NIP,
        Nazwa,
        PW,
        NIP_I_Nazwa_Skrocona
    }

    /// <summary>
    /// Role of the client on the document; names are compared with ToString() of these values.
    /// </summary>
    public enum NexoKontrahentaNaDokumencie
    {
        brak,
        zamawiający,
        odbiorca,
        nabywca,
        płatnik
    }
}
