/*
 * Maps display names to Telerik theme objects so that a theme chosen by name can be applied.
 * ladujListe fills the shared static list, and UstawTheme rebuilds that list on every call before
 * searching it, so callers need no setup beforehand.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace i_OrderFromEDI_nexo
{
    public class ThemeClass
    {
        /// <summary>
        /// Shared by all callers and replaced, not appended to, each time ladujListe runs; it stays
        /// null until the first call.
        /// </summary>
        public static List<ThemeClass> listTheme;
        public int ID { get; set; }
        public string Name { get; set; }
        public Theme Theme { get; set; }

        /// <summary>
        /// Builds fifteen entries with IDs 0 to 14 in list order, and each call creates new theme
        /// instances.
        /// </summary>
        public static void ladujListe()
        {
            listTheme = new List<ThemeClass>();
            listTheme.Add(new ThemeClass() { ID = 0, Name = "Windows 8", Theme = new Windows8Theme() });
            listTheme.Add(new ThemeClass() { ID = 1, Name = "Windows 7", Theme = new Windows7Theme() });
            listTheme.Add(new ThemeClass() { ID = 2, Name = "Vista", Theme = new VistaTheme() });
            listTheme.Add(new ThemeClass() { ID = 3, Name = "Office 2019", Theme = new Office2019Theme() });
            listTheme.Add(new ThemeClass() { ID = 4, Name = "Office 2016", Theme = new Office2016Theme() });
            listTheme.Add(new ThemeClass() { ID = 5, Name = "Office 2013", Theme = new Office2013Theme() });
            listTheme.Add(new ThemeClass() { ID = 6, Name = "Office Silver", Theme = new Office_SilverTheme() });
            listTheme.Add(new ThemeClass() { ID = 7, Name = "Office Blue", Theme = new Office_BlueTheme() });
            listTheme.Add(new ThemeClass() { ID = 8, Name = "Office Black", Theme = new Office_BlackTheme() });
            listTheme.Add(new ThemeClass() { ID = 9, Name = "Crystal", Theme = new CrystalTheme() });
            listTheme.Add(new ThemeClass() { ID = 10, Name = "Fluent", Theme = new FluentTheme() });
            listTheme.Add(new ThemeClass() { ID = 11, Name = "Green", Theme = new GreenTheme() });
            listTheme.Add(new ThemeClass() { ID = 12, Name = "Expression Dark", Theme = new Expression_DarkTheme() });
            listTheme.Add(new ThemeClass() { ID = 13, Name = "Transparent", Theme = new TransparentTheme() });
            listTheme.Add(new ThemeClass() { ID = 14, Name = "Summer", Theme = new SummerTheme() });
        }
        public static Theme UstawTheme(string name)
        {
            try
            {
                ladujListe();
                // Matching is exact and case-sensitive. For example, "Office 2019" finds ID 3,
                // while "office 2019" finds nothing and FirstOrDefault returns null.
                return listTheme.Where(x => x.Name == name).Select(x => x.Theme).FirstOrDefault();
            }
            catch(System.Exception)
            {
                // An exception during loading or lookup falls back to a fresh base Theme instead
                // of null.
                return new Theme();
            }
        }
    }
}
