/*
 * Checks the main window from startup through login and closing, without printing. Pokreni resets
 * the database with Ocisti, then shows a fresh main and pumps messages. The tests log in through
 * the password field with the password or card code of the seeded waiter and then read panel
 * visibility and static fields of myClass. Failed logins are answered by a dialog timer armed
 * before the attempts.
 */
using System.Windows.Forms;
using NUnit.Framework;
using static Caffe_Kasa.Tests.Pomocnik;

namespace Caffe_Kasa.Tests
{
    // Prozor "Caffe - Fiskalni izveštaji" onako kako ga Program.Main pokrece.
    [TestFixture, Apartment(System.Threading.ApartmentState.STA), NonParallelizable]
    public class ProzorTest
    {
        main prozor;

        [SetUp]
        public void Pokreni()
        {
            Ocisti();
            prozor = new main();
            prozor.Show();
            // Processes pending window messages before a test reads the controls.
            Application.DoEvents();
        }

        [TearDown]
        public void Zatvori()
        {
            if (!prozor.IsDisposed) prozor.Dispose();
        }

        void Prijava(string sifra)
        {
            Polje<TextBox>(prozor, "_password").Text = sifra;
            Polje<Button>(prozor, "logunBtn").PerformClick();
            Application.DoEvents();
        }

        [Test]
        public void Start_cita_podesavanja_i_pokazuje_prijavu()
        {
            // PDF matches the printer whose output folder Pomocnik.PdfFolder reads.
            Assert.That(myClass.PrinterName, Is.EqualTo("PDF"));
            Assert.That(myClass.connStr, Does.Contain("database=caffe"));
            Assert.That(Polje<Panel>(prozor, "panelLogin").Visible, Is.True);
            Assert.That(Polje<TabControl>(prozor, "tabControl").Visible, Is.False);
        }

        [Test]
        public void Prijava_sifrom_na_Enter_pokazuje_izvestaje_i_cita_dan()
        {
            TextBox sifra = Polje<TextBox>(prozor, "_password");
            sifra.Text = "1111";
            sifra.Focus();
            // The key handler is private, so reflection calls it directly with Keys.Return instead
            // of sending a keystroke.
            prozor.GetType().GetMethod("_password_KeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(prozor, new object[] { sifra, new KeyEventArgs(Keys.Return) });
            Application.DoEvents();
            Assert.That(Polje<TabControl>(prozor, "tabControl").Visible, Is.True);
            Assert.That(Polje<TableLayoutPanel>(prozor, "tableIzvestaj").Visible, Is.True);
            // 7 is the day number Ocisti writes to the system table, and 1 is the seeded waiter's
            // id.
            Assert.That(myClass._dayNumber, Is.EqualTo(7));
            Assert.That(myClass.__idKonobar, Is.EqualTo("1"));
        }

        [Test]
        public void Prijava_karticom_na_dugme()
        {
            Prijava("K-1111");
            Assert.That(Polje<TabControl>(prozor, "tabControl").Visible, Is.True);
        }

        [Test]
        public void Pogresna_sifra_javlja_i_ostaje_na_prijavi()
        {
            // Armed once for all three attempts; the blank password opens no dialog, so exactly
            // two answers are used.
            var dijalozi = Odgovori("OK", "OK");
            Prijava("  ");      // prazno polje: nista
            Prijava("9999");
            // A disabled waiter must be rejected even with a correct card code.
            Sql("update _konobari set omogucen = 0");
            Prijava("K-1111");  // kartica iskljucenog konobara
            Assert.That(dijalozi, Has.Count.EqualTo(2));
            Assert.That(dijalozi[0], Does.StartWith("Pogrešna šifra"));
            Assert.That(dijalozi[1], Does.StartWith("Pogrešna šifra"));
            Assert.That(Polje<Panel>(prozor, "panelLogin").Visible, Is.True);
            Assert.That(Polje<TabControl>(prozor, "tabControl").Visible, Is.False);
        }

        [Test]
        public void X_zatvara_prozor()
        {
            Prijava("1111");
            // closeStolovi is the X button; afterwards the window is disposed and myClass.__level
            // is 0.
            Polje<Button>(prozor, "closeStolovi").PerformClick();
            Assert.That(prozor.IsDisposed, Is.True);
            Assert.That(myClass.__level, Is.EqualTo(0));
        }
    }
}
