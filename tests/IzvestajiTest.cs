/*
 * Drives the report buttons of the main window after a login and checks both the printed PDF pages
 * and the rows written to the database. Each test starts from Prijava, which rebuilds a fixed set
 * of day 7 receipts, items and tax lines through Pomocnik, opens main and logs in with password
 * 1111. Stampaj joins the two Pomocnik mechanisms: it queues dialog answers before the click, so
 * the timer can answer the modal confirmation, and hands the click to Stampano, which waits for
 * the expected count of new PDF pages and returns their text. The fixture runs on an STA thread
 * and never in parallel, since all tests share one database and one print queue.
 */
using System;
using System.Windows.Forms;
using NUnit.Framework;
using static Caffe_Kasa.Tests.Pomocnik;

namespace Caffe_Kasa.Tests
{
    // Dugmad prozora posle prijave: stampa na red PDF i upis u MariaDB.
    [TestFixture, Apartment(System.Threading.ApartmentState.STA), NonParallelizable]
    public class IzvestajiTest
    {
        /// <summary>
        /// Created in Prijava and disposed in Zatvori unless a test has already closed it.
        /// </summary>
        main prozor;

        [SetUp]
        public void Prijava()
        {
            // Ocisti must run first: it empties the tables, resets the day number to 7 and seeds
            // the waiter, tax rates, warehouses and articles that the Racun and Stavka calls below
            // refer to by id.
            Ocisti();
            // dan 7: prodaja na kasi 1 i kasi 2, refundacija na kasi 1; racun dana 6 je van perioda i dana
            Racun(1, "kasa1", 0, 500, 300, 133.33, "2026-12-10 10:00");
            Racun(2, "kasa2", 0, 1000, 0, 166.67, "2026-12-10 11:00");
            // Receipt 3 has transaction type 1, the refund; the section and daily reports are
            // expected to subtract it, e.g. cash 500 - 150 = 350 for kasa1.
            Racun(3, "kasa1", 1, 150, 0, 25, "2026-12-10 12:00");
            // Receipt 4 is on day 6 and dated 1 December, so it must stay out of every day 7
            // report and out of a period starting 5 December.
            Racun(4, "kasa1", 0, 70, 0, 11.67, "2026-12-01 10:00", 6);
            // Receipt 1 also holds a kitchen item (warehouse 2) and a non-fiscal storno line,
            // which feed the per-warehouse and per-article reports.
            Stavka(1, 1, 2, 150); Stavka(1, 2, 1, 500, magacin: 2); Stavka(1, 1, 2, 150, isFiskal: 0, storno: 1);
            Stavka(2, 1, 4, 150); Stavka(2, 3, 4, 100); Stavka(2, 3, 3, 110, isFiskal: 0);
            Stavka(3, 1, 1, 150);
            Stavka(4, 3, 1, 70);

            prozor = new main();
            prozor.Show();
            // Login goes through the same password field and button a user would use; DoEvents
            // lets the window switch panels before the test starts.
            Polje<TextBox>(prozor, "_password").Text = "1111";
            Polje<Button>(prozor, "logunBtn").PerformClick();
            Application.DoEvents();
        }

        [TearDown]
        public void Zatvori()
        {
            if (!prozor.IsDisposed) prozor.Dispose();
        }

        string[] Stampaj(int strana, string dugme, params string[] odgovori)
        {
            // Odgovori must be armed before PerformClick, because the click blocks inside the
            // modal confirmation dialog until the timer answers it.
            return Stampano(strana, () => { Odgovori(odgovori); Polje<Button>(prozor, dugme).PerformClick(); Application.DoEvents(); });
        }

        [Test]
        public void Presek_stanja_stampa_promet_ove_kase()
        {
            // Adds a second rate, E, to receipts 1 and 3, so the section report has two rates to
            // list for sales, refunds and the total.
            Sql("insert into taxItems (id_racuna, categoryType, label, amount, rate, categoryName) values (1, 0, 'E', 10, 10, 'PDV'), (3, 0, 'E', 4, 10, 'PDV')");
            string strana = Stampaj(1, "_presekStanja", "Yes")[0];
            Assert.That(strana, Does.Contain("PRESEKSTANJA"));
            Assert.That(strana, Does.Match(@"(?m)Gotovinsko.*:500\.00$"));   // prodaja kase 1, bez kase 2
            Assert.That(strana, Does.Match(@"(?m)Gotovinsko.*:150\.00$"));   // refundacija
            // 350.00 = 500 - 150; the PDV assertion below follows the same rule per rate: A 133.33
            // - 25 = 108.33, E 10 - 4 = 6.
            Assert.That(strana, Does.Match(@"(?m)Gotovinsko.*:350\.00$"));   // zbirno
            // PDV po stopi: prodaja, refundacija, zbirno
            Assert.That(strana, Does.Match(@"Stopa:A-20%133\.33\s+Stopa:E-10%10\.00[\s\S]*Stopa:A-20%25\.00\s+Stopa:E-10%4\.00[\s\S]*Stopa:A-20%108\.33\s+Stopa:E-10%6\.00"));
            // 1,000.00 is receipt 2's cash on kasa2, so its absence shows that the section report
            // counts only the register the program runs as, which these assertions expect to be
            // kasa1.
            Assert.That(strana, Does.Not.Contain("1,000.00"));
        }

        [Test]
        public void Presek_stanja_bez_refundacije_zbirni_PDV_je_prodajni()
        {
            // With the only refund deleted, the total PDV block must equal the sales block, 133.33
            // for rate A.
            Sql("delete from racuni where transactionType = 1");
            string strana = Stampaj(1, "_presekStanja", "Yes")[0];
            Assert.That(strana, Does.Match(@"ZBIRNA[\s\S]*Stopa:A-20%133\.33"));
        }

        [Test]
        public void Presek_stanja_na_Ne_ne_stampa()
        {
            // Answering No must produce no page: Stampano with zero expected waits the full 3
            // seconds and fails on any new PDF.
            Stampaj(0, "_presekStanja", "No");
        }

        [Test]
        public void Dnevni_izvestaj_stampa_pa_KEP_upisuje_sume()
        {
            // Added after Prijava, so only this test sees the extra storno line.
            Stavka(2, 3, 1, 150, storno: 1);   // fiskalna stornirana stavka: ne ulazi u promet KEP-a
            string strana = Stampaj(1, "_dnevni", "Yes")[0];
            Assert.That(strana, Does.Contain("DNEVNIIZVE"));
            // 1,350.00 = 500 + 1000 - 150 across kasa1 and kasa2.
            Assert.That(strana, Does.Match(@"(?m)Gotovinsko.*:1,350\.00$"));   // sve kase, prodaja - refundacija
            Assert.That(strana, Does.Match(@"(?m)Kartica:300\.00$"));
            // 275.00 = 133.33 + 166.67 - 25.
            Assert.That(strana, Does.Match(@"Stopa:A-20%275\.00"));
            Assert.That(strana, Does.Match(@"(?m)Stopa:E-10%0\.00$"));          // stopa bez prometa

            Assert.That(Polje<TableLayoutPanel>(prozor, "tableDnevniReport").Visible, Is.True);
            Assert.That(Polje<TextBox>(prozor, "robaUkupno").Text, Is.EqualTo("1450"));
            Assert.That(Polje<TextBox>(prozor, "uslugaUkupno").Text, Is.EqualTo("500"));
            // 1950 is goods 1450 plus services 500, and it also equals cash 1650 plus card 300,
            // where 1650 = 500 + 1000 + 150 from the three day 7 receipts.
            Assert.That(Polje<TextBox>(prozor, "promet").Text, Is.EqualTo("1950"));
            Assert.That(Polje<TextBox>(prozor, "_kes").Text, Is.EqualTo("1650"));
            Assert.That(Polje<TextBox>(prozor, "_kartica").Text, Is.EqualTo("300"));

            // The date and number typed here reach the kep row: the date becomes datumKnjizenja
            // and 12 appears in opisKnjizenja.
            Polje<DateTimePicker>(prozor, "datumIzvestaja").Value = new DateTime(2026, 12, 10);
            Polje<TextBox>(prozor, "brojIzvestaja").Text = "12";
            // The first answer confirms the entry and the second closes the result message, whose
            // text is kept as poruke[1].
            var poruke = Odgovori("Yes", "OK");
            Polje<Button>(prozor, "makeKEP").PerformClick();
            Assert.That(poruke[1], Is.EqualTo("Slog upisan u KEP knjigu"));
            // concat_ws joins the columns with '|', so one scalar query checks the whole row.
            Assert.That(Sql("select concat_ws('|', datumKnjizenja, razduzenje, _kes, _kartica, _prometRobe, _prometUsluge, opisKnjizenja) from kep"),
                Is.EqualTo("2026-12-10|1950|1650|300|1450|500| Dnevni izveštaj broj 12 IBFM: AB12CD34"));
            Assert.That(Polje<TableLayoutPanel>(prozor, "tableIzvestaj").Visible, Is.True);
        }

        [Test]
        public void Dnevni_izvestaj_Odustani_vraca_bez_upisa()
        {
            Stampaj(1, "_dnevni", "Yes");
            // button2 cancels the daily report view; the kep table must stay empty.
            Polje<Button>(prozor, "button2").PerformClick();
            Assert.That(Polje<TableLayoutPanel>(prozor, "tableIzvestaj").Visible, Is.True);
            Assert.That(Polje<TableLayoutPanel>(prozor, "tableDnevniReport").Visible, Is.False);
            Assert.That(Sql("select count(*) from kep"), Is.EqualTo("0"));
        }

        [Test]
        public void Periodicni_izvestaj_broji_samo_racune_u_periodu()
        {
            // _periodicni is a XanderUI button, hence the different control type.
            Polje<XanderUI.XUIButton>(prozor, "_periodicni").PerformClick();
            Assert.That(Polje<TableLayoutPanel>(prozor, "tablePeriodicni").Visible, Is.True);
            Polje<DateTimePicker>(prozor, "dateFrom").Value = new DateTime(2026, 12, 5);
            Polje<DateTimePicker>(prozor, "dateTo").Value = new DateTime(2026, 12, 10);

            // The totals match the daily report because receipt 4, dated 1 December, falls before
            // the 5 December start.
            string strana = Stampaj(1, "ok", "Yes")[0];
            Assert.That(strana, Does.Contain("05.12.2026"));
            Assert.That(strana, Does.Match(@"(?m)Gotovinsko.*:1,350\.00$"));   // bez racuna od 01.12.
            Assert.That(strana, Does.Match(@"Stopa:A-20%275\.00"));

            Polje<Button>(prozor, "odustani").PerformClick();
            Assert.That(Polje<TableLayoutPanel>(prozor, "tableIzvestaj").Visible, Is.True);
        }

        [Test]
        public void Mag_stampa_promet_po_magacinima()
        {
            // Tab 1 holds the per-warehouse report, with its own date range.
            Polje<TabControl>(prozor, "tabControl").SelectedIndex = 1;
            Polje<DateTimePicker>(prozor, "odD").Value = new DateTime(2026, 12, 10);
            Polje<DateTimePicker>(prozor, "doD").Value = new DateTime(2026, 12, 10);
            string strana = Stampaj(1, "prnReport", "Yes")[0];
            Assert.That(strana, Does.Match(@"Sank1,780\.00"));
            Assert.That(strana, Does.Match(@"Kuhinja500\.00"));
            Assert.That(strana, Does.Match(@"Ukupno2,280\.00"));
            // Strane[0] is the PDF behind strana; equal right edges show that the amounts are
            // right-aligned under the Iznos header to within half a point.
            Assert.That(DesnaIvica(Strane[0], "2,280.00"), Is.EqualTo(DesnaIvica(Strane[0], "Iznos")).Within(0.5));   // kolona iznosa
        }

        [Test]
        public void Art_stampa_tri_strane_i_oduzima_refundirano()
        {
            Polje<TabControl>(prozor, "tabControl").SelectedIndex = 2;
            Polje<DateTimePicker>(prozor, "artOdDatuma").Value = new DateTime(2026, 12, 10);
            Polje<DateTimePicker>(prozor, "artDoDatuma").Value = new DateTime(2026, 12, 10);
            // The article report prints three documents in job order: sold items, storno items and
            // non-fiscal items.
            string[] strane = Stampaj(3, "artPrn", "Yes");
            Assert.That(strane[0], Does.Match(@"Kafa5\.00750\.00"));   // 6 prodato, 1 refundirano
            // 1,650.00 = Kafa 750 + Pica 500 + Sok 400.
            Assert.That(strane[0], Does.Match(@"Ukupno1,650\.00"));
            Assert.That(strane[1], Does.Match(@"Kafa2\.00300\.00"));   // stornirano
            Assert.That(strane[2], Does.Match(@"Sok3\.00330\.00"));    // nefiskalno
        }
    }
}
