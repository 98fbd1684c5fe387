/*
 * Shared test plumbing for three jobs: direct SQL against the database named by myClass.connStr, a
 * timer that clicks buttons on modal dialogs, and capture of printed pages from the PDF folder of
 * the print queue. Ocisti resets the database and must run before the seeding helpers Racun and
 * Stavka, whose rows refer to the articles, rates and warehouses it inserts. Odgovori must be
 * armed before the click that opens a dialog, while Stampano wraps a print action, waits for new
 * PDF files and turns them into searchable text with pdftotext. State shared between calls lives
 * in static fields: the last dialog timer and the last printed files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using NUnit.Framework;

namespace Caffe_Kasa.Tests
{
    // Zajednicko za testove: baza, odgovori na dijaloge, procitane PDF strane sa reda PDF.
    static class Pomocnik
    {
        public static string Sql(string upit, params object[] vrednosti)
        {
            using (MySqlConnection conn = new MySqlConnection(myClass.connStr))
            {
                conn.Open();
                MySqlCommand cmd = new MySqlCommand(upit, conn);
                for (int i = 0; i < vrednosti.Length; i++) cmd.Parameters.AddWithValue("@p" + i, vrednosti[i]);
                object rezultat = cmd.ExecuteScalar();
                return rezultat == null ? null : rezultat.ToString();
            }
        }

        static System.Windows.Forms.Timer cekac;   // tajmer poslednjeg Odgovori; Ocisti ga zaustavlja pred svaki test

        public static void Ocisti()
        {
            cekac?.Stop();
            // Runs before the first Sql call, which builds its connection from myClass.connStr.
            new myClass().getDBParam();
            foreach (string t in new[] { "_konobari", "racuni", "taxItems", "stracuni", "stracuna_normativ", "tmp_racuni", "artikli", "poreskestope", "magacini", "kep", "pp_view", "zalihe", "json_error" })
                Sql("delete from " + t);
            // Day 7 matches Racun's default day, so the seeded receipts belong to the current day.
            Sql("update system set dayNumber = 7");
            // The waiter can log in with password 1111 or with card code K-1111; ProzorTest uses
            // both.
            Sql("insert into _konobari (id, ime, prezime, nadimak, sifra, sifra_kartice, omogucen, tip) values (1, 'Pera', 'Peric', 'P', '1111', 'K-1111', 1, 1)");
            Sql("insert into poreskestope (id, nazivStope, vrednost) values (1, 'A', 20), (2, 'E', 10)");
            Sql("insert into magacini (id, naziv) values (1, 'Sank'), (2, 'Kuhinja')");
            Sql("insert into artikli (id, naziv, hrana, roba, idStope) values (1, 'Kafa', 0, 1, 1), (2, 'Pica', 1, 0, 1), (3, 'Sok', 0, 1, 1)");
        }

        // Fiskalizovan racun (state 1) dana 7 u magacinu 1, sa porezom po oznaci A.
        public static void Racun(int id, string racunar, int transakcija, double gotovina, double kartica, double porez, string datum, int dan = 7)
        {
            // _datum is the date as yyyymmdd, and ukupno is computed in SQL as cash plus card,
            // e.g. 500 + 300 = 800 for receipt 1.
            Sql("insert into racuni (id, datum, _datum, dayNumber, idMag, computer_id, ukupno, _Cash, _Card, state, invoiceType, transactionType) " +
                "values (@p0, @p1, date_format(@p1, '%Y%m%d'), @p2, 1, @p3, @p4 + @p5, @p4, @p5, 1, 0, @p6)", id, datum, dan, racunar, gotovina, kartica, transakcija);
            Sql("insert into taxItems (id_racuna, categoryType, label, amount, rate, categoryName) values (@p0, 0, 'A', @p1, 20, 'PDV')", id, porez);
        }

        public static void Stavka(int idRacuna, int idArt, double kolicina, double cena, int magacin = 1, int isFiskal = 1, int storno = 0, int tmpId = 0)
        {
            // The insert-select copies the name from artikli, so an unknown article id inserts
            // nothing and raises no error; magacin goes to _skinutiSa, and the article id is bound
            // last, as @p7.
            Sql("insert into stracuni (idRacuna, tmpID, idArt, naziv, kolicina, cena, storno, isFiskal, _skinutiSa) select @p0, @p1, id, naziv, @p2, @p3, @p4, @p5, @p6 from artikli where id = @p7",
                idRacuna, tmpId, kolicina, cena, storno, isFiskal, magacin, idArt);
        }

        public static T Polje<T>(object objekat, string ime)
        {
            // Looks up public or non-public instance fields on the object's runtime type; an
            // unknown name yields a null field and a NullReferenceException, and a wrong T yields
            // an InvalidCastException.
            return (T)objekat.GetType().GetField(ime, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(objekat);
        }

        // Pritiska dugme (Yes, No, OK) na prvom dijalogu koji se otvori; vraca tekstove dijaloga koje je videlo.
        public static List<string> Odgovori(params string[] dugmad)
        {
            List<string> tekstovi = new List<string>();
            Queue<string> red = new Queue<string>(dugmad);
            // A WinForms timer ticks on the UI thread, also inside a modal dialog's message loop,
            // which is how it can answer a dialog opened by a PerformClick that has not yet
            // returned.
            System.Windows.Forms.Timer tajmer = new System.Windows.Forms.Timer { Interval = 100 };
            // Only the latest timer is kept, so Ocisti can stop it if its queue was never emptied.
            cekac = tajmer;
            tajmer.Tick += (s, e) =>
            {
                // The open forms are copied first, because clicking closes a form and changes
                // Application.OpenForms.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    // dugme po imenu (MessageBoxAdv) ili po natpisu (MessageBox, bez imena i bez polja "text")
                    Button nadjeno = f.Controls.OfType<Button>().FirstOrDefault(b => red.Count > 0 && (b.Name == red.Peek() || b.Name == "" && b.Text == red.Peek()));
                    if (nadjeno == null || !f.Visible) continue;
                    // A standard MessageBox has no control named text, so its entry is an empty
                    // string.
                    tekstovi.Add(f.Controls.ContainsKey("text") ? f.Controls["text"].Text : "");
                    red.Dequeue();
                    nadjeno.PerformClick();
                    if (red.Count == 0) tajmer.Stop();
                    // At most one dialog is answered per tick, so the next answer waits at least
                    // 100 ms.
                    return;
                }
            };
            tajmer.Start();
            // The list is filled later, as dialogs are answered; callers read it after their
            // clicks are done.
            return tekstovi;
        }

        public static string[] Strane = new string[0];   // PDF fajlovi poslednje stampe

        public static string PdfFolder => Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");

        // Pokrece stampu i ceka da se na redu PDF pojavi ocekivani broj novih strana; vraca njihov tekst po redu,
        // bez razmaka u redu (pdftotext ih umece i unutar brojeva).
        public static string[] Stampano(int brojDokumenata, Action stampa)
        {
            Directory.CreateDirectory(PdfFolder);
            // Waits up to 50 × 200 ms = 10 s until lpstat -o lists no pending jobs, so files from
            // an earlier print are not counted as new.
            for (int i = 0; i < 50 && Izlaz("lpstat", "-o").Trim().Length > 0; i++) Thread.Sleep(200);   // prethodna stampa je gotova
            HashSet<string> pre = new HashSet<string>(Directory.GetFiles(PdfFolder, "*.pdf"));
            stampa();
            Stopwatch sat = Stopwatch.StartNew();
            string[] nove;
            // With zero expected documents the loop runs the full 3 seconds to catch any
            // unexpected print; otherwise it stops at the expected count or after 60 s.
            do
            {
                Thread.Sleep(300);
                // Files are ordered by the number after job_ in their names; a new PDF without
                // that pattern makes int.Parse throw.
                nove = Directory.GetFiles(PdfFolder, "*.pdf").Where(f => !pre.Contains(f)).OrderBy(f => int.Parse(Regex.Match(f, @"job_(\d+)").Groups[1].Value)).ToArray();
            } while ((nove.Length < brojDokumenata || brojDokumenata == 0) && sat.Elapsed.TotalSeconds < (brojDokumenata == 0 ? 3 : 60));
            // Too many new files fails as well, not only too few.
            Assert.That(nove.Length, Is.EqualTo(brojDokumenata), "broj odstampanih dokumenata");
            Thread.Sleep(500);
            Strane = nove;
            return nove.Select(Tekst).ToArray();
        }

        /// <summary>
        /// Spaces and tabs are removed but line breaks are kept, so tests can match joined columns
        /// such as Kafa5.00750.00 and anchor a whole line with (?m)$.
        /// </summary>
        static string Tekst(string pdf) => Regex.Replace(Izlaz("pdftotext", "-layout \"" + pdf + "\" -"), "[ \t]+", "");

        // desna ivica reci na strani (pdftotext -bbox): kolone poravnate razmacima zavrsavaju se na istom mestu
        public static double DesnaIvica(string pdf, string rec) => double.Parse(Regex.Match(Izlaz("pdftotext", "-bbox \"" + pdf + "\" -"),
            "xMax=\"([0-9.]+)\"[^>]*>" + Regex.Escape(rec) + "<").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

        public static string Izlaz(string program, string argumenti)
        {
            Process p = Process.Start(new ProcessStartInfo(program, argumenti) { RedirectStandardOutput = true, UseShellExecute = false });
            // Standard output is read to the end before WaitForExit, so a large output cannot
            // block the child process on a full pipe.
            string tekst = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return tekst;
        }
    }
}
