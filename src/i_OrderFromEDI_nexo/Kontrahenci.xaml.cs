/*
 * Shows companies from the nexo subject store in a list box, filters them by short name or NIP as
 * the user types, and opens a modal Ustawienia window for the chosen company. Each list box entry
 * holds only the short name text. The static listaStatycznaPodmiotow mirrors those entries, and
 * the select button maps the chosen text back to its entity through that list.
 */
using InsERT.Moria.ModelDanych;
using static NexoHelperClass.Core.NexoHelperClass;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace i_OrderFromEDI_nexo
{
    /// <summary>
    /// Interaction logic for Kontrahenci.xaml
    /// </summary>
    public partial class Kontrahenci : RadWindow
    {
        private InsERT.Moria.Klienci.IPodmioty podmioty = NexoHelperClass.Core.NexoHelperClass.Sfera.PodajObiektTypu<InsERT.Moria.Klienci.IPodmioty>();

        public Kontrahenci()
        {
            InitializeComponent();

            // At start only companies whose Id is above 100000 are listed.
            List<Podmiot> firmy = podmioty.Dane.WszystkieFirmy().Where(x => x.Id > 100000).ToList();



            for (int t = 0; t < firmy.Count; t++)
            {
                listaKontrahentow.Items.Add(firmy[t].NazwaSkrocona);
                // The list is static, so every open instance of this window shares it.
                listaStatycznaPodmiotow.Add(firmy[t]);
            }
        }

        static List<Podmiot> listaStatycznaPodmiotow = new List<Podmiot>();

        private void tbSzukaj_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the box keeps the last results rather than restoring the starting list.
            if (tbSzukaj.Text != "")
            {
                List<Podmiot> znalezione = podmioty.Dane.WszystkieFirmy().Where(x => x.NazwaSkrocona.Contains(tbSzukaj.Text)).ToList();
                List<Podmiot> poNip = podmioty.Dane.WszystkieFirmy().Where(x => x.NIP.Contains(tbSzukaj.Text)).ToList();

                for (int t = 0; t < poNip.Count; t++)
                {
                    // Name matches come first, then NIP matches not already added by Id, so a
                    // company matching both appears once.
                    if (!znalezione.Select(x => x.Id).Contains(poNip[t].Id))
                    {
                        znalezione.Add(poNip[t]);
                    }

                }

                // Both collections are cleared and refilled together to keep them in step.
                listaKontrahentow.Items.Clear();
                listaStatycznaPodmiotow.Clear();

                for (int t = 0; t < znalezione.Count; t++)
                {
                    listaKontrahentow.Items.Add(znalezione[t].NazwaSkrocona);
                    listaStatycznaPodmiotow.Add(znalezione[t]);

                }


            }



        }

        private void btnWybierz_Click(object sender, RoutedEventArgs e)
        {
            if (listaKontrahentow.SelectedItem != null)
            {
                // The lookup is by short name, so if two companies share a name the first in the
                // list wins.
                Podmiot podmiot = listaStatycznaPodmiotow.Where(x => x.NazwaSkrocona == listaKontrahentow.SelectedItem.ToString()).FirstOrDefault();
                if (podmiot != null && podmiot.NIP != "")
                {
                    Ustawienia okno = new Ustawienia(podmiot.Id, podmiot.NazwaSkrocona, podmiot.NIP);
                    okno.Owner = this;
                    // ShowDialog blocks here until the settings window closes.
                    okno.ShowDialog();
                }
                else
                {
                    DialogParameters dp = new DialogParameters();
                    dp.Header = "Błąd";
                    dp.Content = "Wybrany klient nie posiada numeru NIP!";
                    Alert(dp);
                }

            }
            else
            {
                DialogParameters dp = new DialogParameters();
                dp.Header = "Błąd !";
                dp.Content = "\nWybierz klienta z listy !";
                Alert(dp);

            }
        }
    }
}
