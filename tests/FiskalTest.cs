using System;
using System.Text.RegularExpressions;
using NUnit.Framework;
using static Caffe_Kasa.Tests.Pomocnik;

namespace Caffe_Kasa.Tests
{
    // Javni pozivi myClass kako ih pravi ostatak kase: otvorene stavke stola u tmp_racuni, racun u racuni, stavke u stracuni.
    [TestFixture, Apartment(System.Threading.ApartmentState.STA), NonParallelizable]
    public class FiskalTest
    {
        myClass kasa;

        [SetUp]
        public void Pripremi()
        {
            Ocisti();
            kasa = new myClass();
            myClass._dayNumber = kasa.dayNumber();
            // training is static and printFiskal_nefiskalni_racun_stampa sets it to 1, so every
            // test starts again from 0 here.
            myClass.training = 0;
            // These are the buyers for seekPibPP: 3 is a domestic company, 4 has a jbkjs code, and
            // 5 is a foreign company.
            Sql("insert into pp_view (id, naziv, pib, jbkjs, oznaka) values (3, 'Firma doo', '100000002', '', 'RS'), (4, 'Opstina', '100000003', '12345', 'RS'), (5, 'Firma GmbH', '200000004', '', 'DE')");
        }

        // sto 5 konobara 1 u magacinu 1: Kafa 2 x 150 (sa normativom mleka iz magacina 2) i Sok 1 x 200, racun 10
        void Sto()
        {
            Sql("replace into racuni (id, datum, dayNumber, idMag, computer_id, state) values (10, now(), 7, 1, 'kasa1', 0)");
            Sql("insert into tmp_racuni (id, naziv, kolicina, cena, ukupno, idArt, idKonobara, brojStola, idMagacina, _order, _skinutiSa, dayNumber) values " +
                "(21, 'Kafa', 2, 150, 300, 1, 1, 5, 1, 3, 1, 7), (22, 'Sok', 1, 200, 200, 3, 1, 5, 1, 3, 1, 7)");
            Stavka(10, 1, 2, 150, isFiskal: 0, tmpId: 21);
            Stavka(10, 3, 1, 200, isFiskal: 0, tmpId: 22);
            // Kafa's row 21 carries 0.4 of article 9 from warehouse 2, which later shows up as
            // that article's izlaz.
            Sql("insert into stracuna_normativ (tmpID, idArt, idMag, kolicina) values (21, 9, 2, 0.4)");
            Sql("replace into zalihe (idArt, idMag, ulaz) values (1, 1, 100)");
        }

        [Test]
        public void printFiskal_prodaja_fiskalizuje_cuva_stampa_i_racuna_zalihe()
        {
            Sto();
            Sql("update artikli set idStope = 2 where id = 3");                 // Sok po stopi E
            Sql("update tmp_racuni set naziv = 'Kafa \"Domaca\"' where id = 21");   // navodnici u nazivu
            Odgovori("OK");   // greska L-PFR-a, ako je bude
            bool uspeh = false;
            // After the three strings come six amounts in the order other, cash, card, check, wire
            // transfer, voucher, then the total, the bill id and the buyer id. The row check below
            // bears this out: cash 400, card 100, total 500, idPP 3.
            string racun = Stampano(1, () => uspeh = kasa.printFiskal("1", "5", "1", 0, 400, 100, 0, 0, 0, 500, 10, 3))[0];

            Assert.That(uspeh, Is.True);
            Assert.That(Sql("select concat_ws('|', state, ukupno, _Cash, _Card, idPP, invoiceType, _datum = date_format(now(), '%Y%m%d'), sdcDateTime like concat(curdate(), 'T%')) from racuni where id = 10"),
                Is.EqualTo("1|500|400|100|3|0|1|1"));
            string broj = Sql("select invoiceNumber from racuni where id = 10");
            Assert.That(broj, Does.Match(@"^AB12CD34-AB12CD34-\d+$"));
            // Tax is taken out of gross totals. Kafa 300 at 20% gives 300 × 20 / 120 = 50, and Sok
            // 200 at 10% gives 200 × 10 / 110 = 18.18; together they make 68.18, which the receipt
            // check below looks for.
            Assert.That(Sql("select group_concat(concat_ws('|', label, amount, rate) order by label) from taxItems where id_racuna = 10"), Is.EqualTo("А|50|20,Е|18.18|10"));   // oznake cirilicom

            Assert.That(racun, Does.Contain("10:100000002"));   // ID kupca sa prefiksom iz seekPibPP
            // The pattern allows no spaces between the name, the label, the price 150,00, the
            // quantity 2 and the total 300,00.
            Assert.That(racun, Does.Match(@"Kafa""Domaca""\(А\)\s*150,002300,00"));
            Assert.That(racun, Does.Match(@"Sok\(Е\)"));
            Assert.That(racun, Does.Contain("68,18").And.Contain(broj));

            Assert.That(Sql("select count(*) from stracuni where isFiskal = 0"), Is.EqualTo("0"));
            Assert.That(Sql("select isFiskal from stracuna_normativ"), Is.EqualTo("1"));
            Assert.That(Sql("select count(*) from tmp_racuni"), Is.EqualTo("0"));
            // Stock follows ulaz - izlaz. Article 1 has 100 in and 2 sold, giving 98; article 3
            // had no ulaz, so selling 1 leaves -1.
            Assert.That(Sql("select concat_ws('|', izlaz, stanje) from zalihe where idArt = 1 and idMag = 1"), Is.EqualTo("2|98"));
            Assert.That(Sql("select concat_ws('|', izlaz, stanje) from zalihe where idArt = 3 and idMag = 1"), Is.EqualTo("1|-1"));
            Assert.That(Sql("select izlaz from zalihe where idArt = 9 and idMag = 2"), Is.EqualTo("0.4"));
        }

        [TestCase(1, 0, TestName = "printFiskal_predracun_stampa")]
        [TestCase(0, 1, TestName = "printFiskal_obuka_stampa")]
        public void printFiskal_nefiskalni_racun_stampa(int tipRacuna, int obuka)
        {
            Sto();
            myClass.training = obuka;
            // The trailing arguments are buyer 0 and the invoice type. With both items at 20%, the
            // tax is 500 × 20 / 120 = 83.33.
            string racun = Stampano(1, () => kasa.printFiskal("1", "5", "1", 0, 500, 0, 0, 0, 0, 500, 10, 0, tipRacuna))[0];
            Assert.That(racun, Does.Contain("83,33").And.Contain(Sql("select invoiceNumber from racuni where id = 10")));
            // No tax items are stored for a pro-forma or a training bill.
            Assert.That(Sql("select count(*) from taxItems"), Is.EqualTo("0"));
            Assert.That(Izlaz("pdfimages", "-list \"" + Strane[0] + "\""), Does.Match(@"image\s+\d{3,}\s"));   // QR kod za proveru
        }

        [Test]
        public void printFiskal_placanja_bez_sume_vraca_false_i_ne_dira_racun()
        {
            Sto();
            var poruke = Odgovori("OK");
            // A payment of 100 against a total of 500 is refused before anything is stored.
            Assert.That(kasa.printFiskal("1", "5", "1", 0, 100, 0, 0, 0, 0, 500, 10), Is.False);
            Assert.That(poruke[0], Does.StartWith("Nedovoljno novca"));
            Assert.That(Sql("select concat_ws('|', state, invoiceNumber is null) from racuni where id = 10"), Is.EqualTo("0|1"));
            Assert.That(Sql("select count(*) from tmp_racuni"), Is.EqualTo("2"));

            // L-PFR ne odgovara: ni racun ni faktura ne zatvaraju sto
            myClass.path_api = "http://127.0.0.1:8739/api/v3/invoices";
            poruke = Odgovori("OK", "OK");
            Assert.That(kasa.printFiskal("1", "5", "1", 0, 500, 0, 0, 0, 0, 500, 10), Is.False);
            // printFaktura reports failure as "0" in the first element of its result.
            Assert.That(kasa.printFaktura("1", "5", "1", 0, 0, 0, 0, 500, 0, 500, 10, 3)[0], Is.EqualTo("0"));
            Assert.That(poruke, Has.Count.EqualTo(2));
            Assert.That(Sql("select concat_ws('|', state, invoiceNumber is null) from racuni where id = 10"), Is.EqualTo("0|1"));
            Assert.That(Sql("select count(*) from tmp_racuni"), Is.EqualTo("2"));
            Assert.That(Sql("select count(*) from stracuni where isFiskal = 1"), Is.EqualTo("0"));
        }

        [Test]
        public void printFaktura_vraca_broj_racuna_kupcu()
        {
            Sto();
            Sql("update tmp_racuni set naziv = 'Sok \"Next\"' where id = 22");   // navodnici u nazivu
            Odgovori("OK");   // greska L-PFR-a, ako je bude
            string[] rezultat = kasa.printFaktura("1", "5", "1", 0, 0, 0, 0, 500, 0, 500, 10, 3);
            // Success is "1" in the first element, with the L-PFR invoice number in the second.
            Assert.That(rezultat[0], Is.EqualTo("1"));
            Assert.That(rezultat[1], Is.EqualTo(Sql("select invoiceNumber from racuni where id = 10")).And.Match(@"^AB12CD34-AB12CD34-\d+$"));
            Assert.That(Sql("select concat_ws('|', state, _Wire_Transfer, idPP) from racuni where id = 10"), Is.EqualTo("1|500|3"));
            Assert.That(Sql("select count(*) from tmp_racuni"), Is.EqualTo("0"));

            // refundacija: L-PFR je potpisuje kao refundaciju (brojac ПР) i racun je cuva
            Func<int> refundacija = () => { Sto(); return int.Parse(Regex.Match(Stampano(1, () => kasa.printFiskal("1", "5", "1", 0, 500, 0, 0, 0, 0, 500, 10, 0, 0, 1))[0], @"(\d+)/\d+ПР").Groups[1].Value); };
            int prva = refundacija();
            Assert.That(Sql("select transactionType from racuni where id = 10"), Is.EqualTo("1"));
            Sto();
            kasa.printFaktura("1", "5", "1", 0, 0, 0, 0, 500, 0, 500, 10, 3, 0, 1);
            // The refunded faktura in between takes one ПР number of its own, so the second refund
            // is two above the first.
            Assert.That(refundacija(), Is.EqualTo(prva + 2));
        }

        [Test]
        public void seekPibPP_prefiks_po_kupcu()
        {
            // The prefix is 10 for a domestic company, 12 with the jbkjs code appended, and 40 for
            // a foreign company; an unknown buyer gives an empty string.
            Assert.That(kasa.seekPibPP("3"), Is.EqualTo("10:100000002"));
            Assert.That(kasa.seekPibPP("4"), Is.EqualTo("12:100000003:12345"));
            Assert.That(kasa.seekPibPP("5"), Is.EqualTo("40:200000004"));
            Assert.That(kasa.seekPibPP("99"), Is.EqualTo(""));
        }

        [Test]
        public void Pretrage_konobar_narudzbenica_dan_racun_datum()
        {
            Assert.That(kasa.tmpBrojNarudzbenice(), Is.EqualTo("0"));
            Sto();
            Assert.That(kasa.imeKonobara("1"), Is.EqualTo("Pera Peric P"));
            // Sto() stored _order 3, so the next order number is 4; with no open items it was 0.
            Assert.That(kasa.tmpBrojNarudzbenice(), Is.EqualTo("4"));
            Assert.That(kasa.dayNumber(), Is.EqualTo(7));
            Assert.That(kasa.brojRacuna("1", "5", "1"), Is.EqualTo(10));
            Assert.That(kasa._DayDate("2026-12-11T10:00:00+01:00"), Is.EqualTo("20261211"));
            Sql("update racuni set _datum = '20261210' where id = 10");
            Assert.That(kasa._DayDate("2026-12-11T10:00:00+01:00"), Is.EqualTo("20261210"));   // dan je poceo juce

            kasa._createTempTable();
            Assert.That(Sql("select count(*) from information_schema.tables where table_schema = 'caffe' and table_name = 'kasa1'"), Is.EqualTo("1"));
        }

        [Test]
        public void Pomocne_funkcije()
        {
            // The digits after the 97 are joined and zero-padded to 15, so 1234 and 56 give
            // 000000000123456; with nothing after 97 the result is empty.
            Assert.That(kasa.toModel97("97-1234-56"), Is.EqualTo("97-000000000123456"));
            Assert.That(kasa.toModel97("97"), Is.EqualTo(""));
            // This is tax inside a gross amount: 120 × 20 / 120 = 20, and 100 × 10 / 110 = 9.0909,
            // which rounds to 9.09.
            Assert.That(kasa.vrednost_poreza(120, 20), Is.EqualTo(20));
            Assert.That(kasa.vrednost_poreza(100, 10), Is.EqualTo(9.09));
            // centeredString pads the text to the given width on both sides and leaves longer text
            // unchanged.
            Assert.That(kasa.centeredString("ab", 6, '='), Is.EqualTo("==ab=="));
            Assert.That(kasa.centeredString("abcdefg", 6, '='), Is.EqualTo("abcdefg"));
            Assert.That(kasa.leftString("ab", 5), Is.EqualTo("   ab"));
            Assert.That(kasa.rightString("ab", 5), Does.StartWith("ab "));
            Assert.That(kasa.seek_element(new[,] { { "A", "1" }, { "E", "2" } }, "E"), Is.EqualTo(1));
            Assert.That(kasa.seek_element(new[,] { { "A", "1" }, { "E", "2" } }, "G"), Is.EqualTo(-1));
            Assert.That(kasa.toStr(3), Is.EqualTo("3,00"));
            Assert.That(kasa.toStr(2.75), Is.EqualTo("2,75"));
            Assert.That(kasa.toDouble("12,5") + kasa.toDouble("0.25") + kasa.toDouble(""), Is.EqualTo(12.75));
        }
    }
}
