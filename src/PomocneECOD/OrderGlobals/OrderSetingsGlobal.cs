/*
 * Holds the program-wide settings for reading order files: start-with-Windows, the order folder
 * path, a repeat interval, and grouped options for subject ILN checks, error handling, post-read
 * file handling, client lookup and payment forms. Each property carries a Display attribute whose
 * Name, GroupName and Order a reflection-driven editor can read for labels, grouping and sort
 * order. The grouped option classes override ToString to return an empty string, so any view that
 * prints such an object through ToString shows blank text for it.
 */
using PomocneECOD.OrdersKlienta;
using System.ComponentModel.DataAnnotations;

namespace PomocneECOD.OrderGlobals
{
    public class OrderSetingsGlobal
    {
        [Display(Name = "Uruchamiaj program z Windows", GroupName = "Ogólne", Order = 1)]
        public bool StartZWindows { get; set; }

        [Display(Name = "Ścieżka do plików z zamówieniami", GroupName = "Ogólne", Order = 2)]
        public string SciezkaZamowien { get; set; }

        /// <summary>
        /// ILNPodmiotu, Bledy and WyszukiwanieILN resolve to this namespace's classes, which take
        /// precedence over the same-named classes imported from OrdersKlienta; these nested
        /// settings stay null until assigned.
        /// </summary>
        [Display(Name = "Obsługa ILN podmiotu", GroupName = "Ogólne", Order = 3)]
        public ILNPodmiotu ILNPodmiotu { get; set; }

        [Display(Name = "Obsługa błędów", GroupName = "Ogólne", Order = 4)]
        public Bledy ObslugaBledow { get; set; }

        [Display(Name = "Obsługa po wczytaniu", GroupName = "Ogólne", Order = 5)]
        public Wczytanie ObslugaWczytania { get; set; }

        [Display(Name = "Rozpoznawanie klienta", GroupName = "Ogólne", Order = 6)]
        public WyszukiwanieILN ObslugaWyszukiwania { get; set; }

        [Display(Name = "Wczytuj formy płatności", GroupName = "Ogólne", Order = 7)]
        public FormyPlatnosci FormyPlatnosci { get; set; }


        /// <summary>
        /// Order 0 sorts this ahead of the Order 1 to 7 properties; a new object starts with 60,
        /// not 0.
        /// </summary>
        [Display(Name = "Czas powtórzenia [min]", GroupName = "Ogólne", Order = 0)]
        public int CzasPowtorzenia { get; set; } = 60;
    }

    public class ILNPodmiotu
    {
        [Display(Name = "ILN podmiotu", Order = 2)]
        public string ILN { get; set; }

        [Display(Name = "Czy sprawdzać?", Order = 1)]
        public bool CzySprawdzacILN { get; set; }


        /// <summary>
        /// Returns an empty string instead of the type name that the default ToString gives.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }

    public class FormyPlatnosci
    {
        [Display(Name = "Płatności odroczone", Order = 1)]
        public bool Odroczone { get; set; }

        [Display(Name = "Płatności natychmiastowe", Order = 2)]
        public bool Natychmiastowe { get; set; }

        

        public override string ToString()
        {
            return "";
        }
    }

    public class Bledy
    {
        [Display(Name = "Czy pisać do Logów", Order = 1)]
        public bool CzyPisacDoLogi { get; set; }

        [Display(Name = "Czy pisać do pola własnego", Order = 4)]
        public bool CzyPisacDoPolaWlasnego { get; set; }

        [Display(Name = "Nazwa pola własnego", Order = 5)]
        public string NazwaPolaWlasnego { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    public class Wczytanie
    {
        [Display(Name = "Czy kopiować do folderu?", Order = 1)]
        public bool CzyKopiowac { get; set; }

        [Display(Name = "Ścieżka folderu", Order = 2)]
        public string NazwaFolderu { get; set; }

        [Display(Name = "Czy zmieniać rozszerzenie?", Order = 3)]
        public bool CzyZmieniacRozszerzenie { get; set; }

        [Display(Name = "Rozrzerzenie pliku", Order = 4)]

        public string RozszerzeniePliku { get; set; }

        [Display(Name = "Czy usuwać plik po wczytaniu?", Order = 5)]
        public bool CzyUsuwac { get; set; }

        public override string ToString()
        {
            return "";
        }


    }

    public class WyszukiwanieILN
    {
        [Display(Name = "Wyszukiwanie klienta po", Order = 1)]
        public NexoRozpoznajKontrahentaPo WyszukiwaniePo { get; set; }

        /// <summary>
        /// UstawPoleWlasne is the OrdersKlienta class, so the field name sits one level deeper in
        /// its PoleWlasne string, unlike the plain string PoleWlasne of the OrdersKlienta
        /// WyszukiwanieILN.
        /// </summary>
        [Display(Name = "Pole Własne", Order = 2)]
        public UstawPoleWlasne PoleWlasne { get; set; }


        public override string ToString()
        {
            return "";
        }
    }
}
