using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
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

        public static void Ocisti()
        {
            new myClass().getDBParam();
            foreach (string t in new[] { "_konobari", "racuni", "taxItems", "stracuni", "stracuna_normativ", "tmp_racuni", "artikli", "poreskestope", "magacini", "kep", "pp_view", "zalihe", "json_error" })
                Sql("delete from " + t);
            Sql("update system set dayNumber = 7");
            Sql("insert into _konobari (id, ime, prezime, nadimak, sifra, sifra_kartice, omogucen, tip) values (1, 'Pera', 'Peric', 'P', '1111', 'K-1111', 1, 1)");
            Sql("insert into poreskestope (id, nazivStope, vrednost) values (1, 'A', 20), (2, 'E', 10)");
        }

        public static T Polje<T>(object objekat, string ime)
        {
            return (T)objekat.GetType().GetField(ime, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(objekat);
        }

        // Pritiska dugme (Yes, No, OK) na prvom dijalogu koji se otvori; vraca tekstove dijaloga koje je videlo.
        public static List<string> Odgovori(params string[] dugmad)
        {
            List<string> tekstovi = new List<string>();
            Queue<string> red = new Queue<string>(dugmad);
            System.Windows.Forms.Timer tajmer = new System.Windows.Forms.Timer { Interval = 100 };
            tajmer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    Control[] nadjeno = f.Controls.Find(red.Count > 0 ? red.Peek() : "", false);
                    if (nadjeno.Length == 0 || !f.Visible) continue;
                    tekstovi.Add(f.Controls.Find("text", false)[0].Text);
                    red.Dequeue();
                    ((Button)nadjeno[0]).PerformClick();
                    if (red.Count == 0) tajmer.Stop();
                    return;
                }
            };
            tajmer.Start();
            return tekstovi;
        }

        public static string PdfFolder => Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");

        // Pokrece stampu i ceka da se na redu PDF pojavi ocekivani broj novih strana; vraca njihov tekst po redu.
        public static string[] Stampano(int brojDokumenata, Action stampa)
        {
            Directory.CreateDirectory(PdfFolder);
            HashSet<string> pre = new HashSet<string>(Directory.GetFiles(PdfFolder, "*.pdf"));
            stampa();
            Stopwatch sat = Stopwatch.StartNew();
            string[] nove;
            do
            {
                Thread.Sleep(300);
                nove = Directory.GetFiles(PdfFolder, "*.pdf").Where(f => !pre.Contains(f)).OrderBy(f => File.GetLastWriteTimeUtc(f)).ThenBy(f => f).ToArray();
            } while (nove.Length < brojDokumenata && sat.Elapsed.TotalSeconds < 60);
            Assert.That(nove.Length, Is.EqualTo(brojDokumenata), "broj odstampanih dokumenata");
            Thread.Sleep(500);
            return nove.Select(Tekst).ToArray();
        }

        static string Tekst(string pdf)
        {
            Process p = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            string tekst = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return tekst;
        }
    }
}
