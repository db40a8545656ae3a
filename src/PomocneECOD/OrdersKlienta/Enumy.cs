namespace PomocneECOD.OrdersKlienta
{
    /// <summary>
    /// Rodzaj dokumentu tworzonego z zamówienia: zamówienie od klienta albo faktura pro forma.
    /// </summary>
    public enum NexoTypDokumentu
    {
        ZK,
        FP
    }

    /// <summary>
    /// Pole asortymentu, po którym szukany jest towar z pozycji zamówienia.
    /// </summary>
    public enum NexoRozpoznajTowarPo
    {
        KodKreskowy,
        Symbol,
        SymbolDostawcy,
        Nazwa
    }

    /// <summary>
    /// Cena z zamówienia ustawiana na pozycji.
    /// </summary>
    public enum TypCeny
    {
        brak,
        netto,
        brutto,
        niezarejestrowany
    }

    /// <summary>
    /// Sposób rozpoznania kontrahenta; ToString().ToLower() daje "nip", "nazwa" albo "pw".
    /// </summary>
    public enum NexoRozpoznajKontrahentaPo
    {
        NIP,
        Nazwa,
        PW,
        NIP_I_Nazwa_Skrocona
    }

    /// <summary>
    /// Rola kontrahenta na dokumencie; nazwy porównywane są z ToString() tych wartości.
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
