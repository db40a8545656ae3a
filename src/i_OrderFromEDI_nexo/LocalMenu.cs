namespace i_OrderFromEDI_nexo
{
    /// <summary>
    /// Plain holder of the creating user's id plus the partner's tax number and short name.
    /// </summary>
    public class LocalMenu
    {
        /// <summary>
        /// Id_uzytkownika, który stworzył wiersz
        /// </summary>
        public int IDusera { get; set; }

        /// <summary>
        /// NIP obecnie stworzonego dokumentu
        /// </summary>
        public string NIP { get; set; }

        /// <summary>
        /// Nazwa skrócona kontrahenta obecnie stworzonego dokumentu
        /// </summary>
        public string Nazwa { get; set; }
    }
}
