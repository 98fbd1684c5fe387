/*
 * Prints a one-page summary of non-fiscal, non-cancelled item sales for the date range typed into
 * artOdDatuma and artDoDatuma, acting as a PrintPage handler. It draws a centred title, the
 * current date and time and a column header. It then queries MySQL for stracuni rows joined to
 * racuni, grouped per article, and draws one line per article with quantity and amount while
 * summing the amounts. A total line and a centred note saying the report is not fiscal close the
 * page, and the form's Dispose override releases the designer components before the base form.
 */
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;


namespace Caffe_Kasa
{

    public partial class main : Syncfusion.Windows.Forms.MetroForm
    {

        private void pd_PrintProdajaArtikalaperiodBlack(object sender, PrintPageEventArgs ev)

        {
            myClass.stranaZaStampu(ev.Graphics);
            Font printFont = new Font("Courier New", 11f, FontStyle.Bold);

            int lm = ev.MarginBounds.Left;
            int tm = ev.MarginBounds.Top;
            int wm = ev.MarginBounds.Width;
            int hm = ev.MarginBounds.Height;

            StringFormat drawFormatCenter = new StringFormat();
            drawFormatCenter.Alignment = StringAlignment.Center;

            //Create a left aligned string format
            StringFormat drawFormatLeft = new StringFormat();
            drawFormatLeft.Alignment = StringAlignment.Near;

            //Get graphics object
            Graphics myg = ev.Graphics;

            // The first drawn line sits at 15 + 28 = 43 pixels, and razmak (18) is the fixed line
            // step used for every later row.
            int yPos = 15;
            yPos = yPos + 28;
            int razmak = 18;

            string odDatumaString = artOdDatuma.Text;
            string doDatumaString = artDoDatuma.Text;

            printFont = new Font("Courier New", 12f, FontStyle.Bold);


            StringFormat drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Center;
            drawFormat.LineAlignment = StringAlignment.Center;
            // The title box is 280 by 65 pixels from y 43, and centring in both directions lets a
            // long title wrap inside the box.
            Rectangle okvir = new Rectangle(0, yPos, 280, 65);



            String tekst;


            string naslov = string.Format("Sintetika za period od {0} do {1}", odDatumaString, doDatumaString);
            ev.Graphics.DrawString(naslov, new Font("Courier New", 12f, FontStyle.Bold), Brushes.Black, okvir, drawFormat);

            // Four steps of 18 move from 43 to 115, which puts the timestamp just below the title
            // box, whose bottom edge is at 108.
            yPos = yPos + razmak;
            yPos = yPos + razmak;
            yPos = yPos + razmak;
            printFont = new Font("Courier New", 11f, FontStyle.Regular);
            yPos = yPos + razmak;

            tekst = "Datum " + DateTime.Now.ToShortDateString() + "     Čas:" + DateTime.Now.ToString("HH:mm:ss");
            ev.Graphics.DrawString(tekst, new Font("Courier New", 11f, FontStyle.Regular), Brushes.Black, 5f, yPos);

            yPos = yPos + razmak;
            yPos = yPos + razmak;

            tekst = "------------------------------------------------------------------";
            ev.Graphics.DrawString(tekst, new Font("Courier New", 8f, FontStyle.Bold), Brushes.Black, new PointF(1, yPos));

            yPos = yPos + razmak;

            ev.Graphics.DrawString("Naziv artikla", new Font("Courier New", 8f, FontStyle.Regular), Brushes.Black, 3f, yPos);
            // All three header texts start at x 3 in a monospaced font, so right-aligning to 51
            // and 71 characters puts the column ends at character 51 and 71. For example,
            // "Količina" (8 characters) gets 43 leading spaces.
            ev.Graphics.DrawString(string.Format("{0,51}", "Količina"), new Font("Courier New", 8f, FontStyle.Regular), Brushes.Black, new PointF(3, yPos));
            ev.Graphics.DrawString(string.Format("{0,71}", "Iznos"), new Font("Courier New", 8f, FontStyle.Regular), Brushes.Black, new PointF(3, yPos));

            yPos = yPos + razmak;

            tekst = "------------------------------------------------------------------";
            ev.Graphics.DrawString(tekst, new Font("Courier New", 8f, FontStyle.Bold), Brushes.Black, new PointF(1, yPos));
            ev.Graphics.DrawString(tekst, new Font("Courier New", 8f, FontStyle.Bold), Brushes.Black, new PointF(1, yPos));


            // The query sums quantity and quantity times price per article (idArt) for rows with
            // storno 0 and isFiskal 0. Adding one day to the parsed to-date and using < includes
            // the whole last day, so for a to-date D, rows up to but not including midnight after
            // D are counted.
            tekst = " SELECT " +
                                                 "sum(" + "stracuni.kolicina) as kolicina," +
                                                 "Sum(" + "stracuni.kolicina * stracuni.cena) AS ukupno, " +
                                                 "stracuni.storno ," + "stracuni._skinutiSa," + "racuni.datum," + "stracuni.naziv, " +
                                                 "stracuni.isFiskal "
                                                 + ",stracuni.idArt " +


             "FROM " +
               "stracuni " +

               "INNER JOIN racuni ON stracuni.idRacuna = racuni.id " +

                  "WHERE stracuni.storno = 0 and stRacuni.isFiskal = 0  " +
                  "AND racuni.datum >= STR_TO_DATE(@odDatuma, GET_FORMAT(DATE, 'EUR')) AND racuni.datum < DATE_ADD(STR_TO_DATE(@doDatuma, GET_FORMAT(DATE, 'EUR')), INTERVAL 1 DAY) " +

                 "GROUP BY " +
                 "stracuni.idArt ";


            using (MySqlConnection konekcija = new MySqlConnection(myClass.connStr))
            {
                konekcija.Open();


                MySqlCommand cmdNefiskalni = new MySqlCommand(tekst, konekcija);
                // Both dates go to the server as text and are parsed with MySQL's EUR date format
                // (day.month.year), so the text boxes must hold that form.
                cmdNefiskalni.Parameters.AddWithValue("@odDatuma", odDatumaString);
                cmdNefiskalni.Parameters.AddWithValue("@doDatuma", doDatumaString);
                MySqlDataReader readerNefiskalni = cmdNefiskalni.ExecuteReader();
                double ukupnoIznosRacunaD = 0.0;
                while (readerNefiskalni.Read())
                {
                    yPos = yPos + razmak;
                    // Ordinal 1 is the ukupno column and ordinal 0 is kolicina, following the
                    // column order of the SELECT.
                    double iznosRacunaD = readerNefiskalni.GetDouble(1);
                    double kolicinaD = readerNefiskalni.GetDouble(0);
                    // The grand total is the sum of per-article amounts. For example, articles
                    // totalling 150.00 and 80.50 give 230.50.
                    ukupnoIznosRacunaD = ukupnoIznosRacunaD + iznosRacunaD;
                    ev.Graphics.DrawString(readerNefiskalni["naziv"].ToString(), new Font("Courier New", 8f, FontStyle.Regular), Brushes.Black, new PointF(3, yPos));
                    // The quantity and amount use the same 51 and 71 right-alignment as the
                    // header, so the numbers end under "Količina" and "Iznos".
                    ev.Graphics.DrawString(string.Format("{0,51}", kolicinaD.ToString("#,##0.00")), new Font("Courier New", 8f, FontStyle.Regular), Brushes.Black, new PointF(3, yPos));
                    ev.Graphics.DrawString(string.Format("{0,71}", iznosRacunaD.ToString("#,##0.00")), new Font("Courier New", 8f, FontStyle.Regular), Brushes.Black, new PointF(3, yPos));


                }



                // The reader is closed before the totals are drawn, and the connection itself is
                // closed when the using block ends.
                readerNefiskalni.Close();

                yPos = yPos + razmak;
                tekst = "------------------------------------------------------------------";
                ev.Graphics.DrawString(tekst, new Font("Courier New", 8f, FontStyle.Bold), Brushes.Black, new PointF(1, yPos));

                yPos = yPos + razmak;

                ev.Graphics.DrawString("Ukupno", new Font("Courier New", 8f, FontStyle.Regular), Brushes.Black, 3f, yPos);

                // The total is padded to 71 characters so it lines up with the amount column above
                // it.
                ev.Graphics.DrawString(string.Format("{0,71}", ukupnoIznosRacunaD.ToString("#,##0.00")), new Font("Courier New", 8f, FontStyle.Regular), Brushes.Black, new PointF(3, yPos));

            }

            yPos = yPos + razmak;

            tekst = "------------------------------------------------------------------";
            ev.Graphics.DrawString(tekst, new Font("Courier New", 8f, FontStyle.Bold), Brushes.Black, new PointF(1, yPos));

            yPos = yPos + razmak;

            drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Center;
            drawFormat.LineAlignment = StringAlignment.Center;
            // The closing note is centred in a 300-pixel-wide box placed one line below the final
            // separator.
            okvir = new Rectangle(0, yPos, 300, 30);
            ev.Graphics.DrawString(" * ovo nije fiskalni izveštaj *", new Font("Courier New", 8f, FontStyle.Bold), Brushes.Black, okvir, drawFormat);
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose call, and base.Dispose
            // runs in both cases.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
