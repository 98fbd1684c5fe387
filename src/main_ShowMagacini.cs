/*
 * Prints sales reports for a date range on the printer named in myClass.__bossPrint. Each click
 * handler asks for confirmation, then builds a PrintDocument and prints it synchronously. The
 * PrintPage handlers read the dates from the form's text fields, query MySQL and draw monospaced
 * rows down the page with a running vertical offset. Each handler ends with a total line and a
 * non-fiscal footer. The period item report trims each article's quantity by its transactionType 1
 * quantity, which stornoKolicina fetches on its own connection while the main reader is still
 * open.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using Syncfusion.Windows.Forms;
using System.Windows.Forms;
using System.Drawing;
using Syncfusion;
using System.Drawing.Printing;


namespace Caffe_Kasa
{
    public partial class main : MetroForm
    {
        /// <summary>
        /// Asks the user to confirm, then prints the per-warehouse sales report for the odD to doD
        /// range as a single PrintDocument.
        /// </summary>
        private void prnReport_Click(object sender, EventArgs e)
        {
            // The provider is assigned before MessageBoxAdv.Show so the Yes/No dialog uses it.
            Syncfusion.Windows.Forms.LocalizationProvider.Provider = new localizer();
            DialogResult result2 = MessageBoxAdv.Show("Da li želite da izveštaj prodaje artikala po magacnima za period?",
                    "CaffeX22", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result2 == DialogResult.Yes)
            {
                // The document is bound to the printer name stored in myClass.__bossPrint. The
                // page is drawn by pd_PrintProdajaArtikalaMagacini through the PrintPage event.
                PrintDocument pdoc = new PrintDocument();
                pdoc.PrinterSettings.PrinterName = myClass.__bossPrint;
                pdoc.PrintPage += new PrintPageEventHandler(pd_PrintProdajaArtikalaMagacini);
                // Print runs the PrintPage handler before returning, so disposing on the next line
                // comes after drawing. The handler never sets HasMorePages, so one page is
                // produced.
                pdoc.Print();
                pdoc.Dispose();

            }

        }
        /// <summary>
        /// Draws the per-warehouse report: a title, the print time, one line per warehouse with its
        /// summed value, and a grand total. Vertical position is tracked in currentHeightStart and
        /// advanced by hInc before each line.
        /// </summary>
        private void pd_PrintProdajaArtikalaMagacini(object sender, PrintPageEventArgs ev)
        {
            myClass.stranaZaStampu(ev.Graphics);
            Font printFont = new Font("Courier New", 11, FontStyle.Bold);
            int left = ev.MarginBounds.Left;
            int top = ev.MarginBounds.Top;
            int width = ev.MarginBounds.Width;
            int height = ev.MarginBounds.Height;
            StringFormat stringFormat = new StringFormat();



            stringFormat.Alignment = StringAlignment.Center;

            stringFormat.Alignment = StringAlignment.Near;

            Graphics g = ev.Graphics;
            // The layout starts at y = 15 + 28 = 43. Each line moves down 18 units.
            int currentHeight = 15;
            int currentHeightStart = currentHeight + 28;
            int hInc = 18;


            // These strings go unchanged into the title and into the query. STR_TO_DATE there
            // parses them with MySQL's EUR date format, which is day.month.year.
            string odDatuma = odD.Text;
            string doDatuma = doD.Text;
            printFont = new Font("Courier New", 12, FontStyle.Bold);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            // The title is drawn inside a 280-wide, 65-high rectangle so it can wrap onto several
            // centered lines. The box runs from y 43 to 108.
            Rectangle rect = new Rectangle(0, currentHeightStart, 280, 65);
            string _txt = String.Format("Prodaja artikala po magacinima - Sintetika za period od {0} do {1}", odDatuma, doDatuma);


            ev.Graphics.DrawString(_txt, new Font("Courier New", 12, FontStyle.Bold, GraphicsUnit.Point),
             Brushes.Black, rect, format);

            // These three steps plus the next one move the cursor past the title box: 43 + 4 × 18
            // = 115, where the print date and time go.
            currentHeightStart += hInc;
            currentHeightStart += hInc;
            currentHeightStart += hInc;
            printFont = new Font("Courier New", 11, FontStyle.Regular);


            currentHeightStart += hInc;
            string content = "Datum " + DateTime.Now.ToShortDateString() + "     Čas:" + DateTime.Now.ToString("HH:mm:ss");
            ev.Graphics.DrawString(content, new Font("Courier New", 11, FontStyle.Regular),
            new SolidBrush(Color.Black), 5, currentHeightStart);

            currentHeightStart += hInc;
            string[,] arrItems = new string[99, 2];

            currentHeightStart += hInc;
            content = "------------------------------------------------------------------";
            ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);

            currentHeightStart += hInc;
            ev.Graphics.DrawString("Naziv artikla", new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
            // The name and the amount are drawn at the same x. The amount is right-aligned in a
            // 71-character field, so in Courier New it lands in the right-hand column without a
            // separate x offset.
            ev.Graphics.DrawString(String.Format("{0,71}", "Iznos"), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);

            currentHeightStart += hInc;
            content = "------------------------------------------------------------------";
            ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);
            ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);



            // The connection is disposed at the end of the using block, after the reader has been
            // closed.
            using (MySqlConnection conn = new MySqlConnection(myClass.connStr))
            {
                conn.Open();
                // Sums quantity × price per _skinutiSa (joined to magacini for its name) over
                // non-storno lines. The upper bound is the day after doDatuma, exclusive, so every
                // time on the last day is included.
                string sql = " SELECT sum(stracuni.kolicina * stracuni.cena) as ukupno, stracuni.storno, stracuni._skinutiSa, magacini.naziv, racuni.datum FROM stracuni INNER JOIN magacini ON stracuni._skinutiSa = magacini.id INNER JOIN racuni ON stracuni.idRacuna = racuni.id where stracuni.storno = 0 and datum >= STR_TO_DATE(@odDatuma, GET_FORMAT(DATE, 'EUR')) and datum < DATE_ADD(STR_TO_DATE(@doDatuma, GET_FORMAT(DATE, 'EUR')), INTERVAL 1 DAY) GROUP BY _skinutiSa";


                MySqlCommand cmd_2 = new MySqlCommand(sql, conn);
                cmd_2.Parameters.AddWithValue("@odDatuma", odDatuma);
                cmd_2.Parameters.AddWithValue("@doDatuma", doDatuma);
                // The dates are passed as parameters and converted inside SQL, not in C#.
                MySqlDataReader rdr2 = cmd_2.ExecuteReader();
                double _sumaIznos = 0;

                // Each warehouse group gets its own line; with no matching rows, only the headers,
                // a zero total and the footer are printed.
                while (rdr2.Read())
                {
                    currentHeightStart += hInc;

                    // Column 0 is the SUM expression. Each value is added to _sumaIznos so the
                    // total matches the printed rows.
                    double iznos = rdr2.GetDouble(0);
                    _sumaIznos += iznos;

                    ev.Graphics.DrawString(rdr2["naziv"].ToString(), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);

                    // The format #,##0.00 gives a grouping separator and two decimals. It is
                    // padded to the same 71 columns as the Iznos header above.
                    ev.Graphics.DrawString(String.Format("{0,71}", iznos.ToString("#,##0.00")), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);



                }
                rdr2.Close();

                currentHeightStart += hInc;
                content = "------------------------------------------------------------------";
                ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);

                currentHeightStart += hInc;
                // The total is printed under the same 71-character right edge as the row amounts.
                ev.Graphics.DrawString("Ukupno", new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
                ev.Graphics.DrawString(String.Format("{0,71}", _sumaIznos.ToString("#,##0.00")), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
            }
            currentHeightStart += hInc;
            content = "------------------------------------------------------------------";
            ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);

            currentHeightStart += hInc;
            StringFormat _format = new StringFormat();
            _format.Alignment = StringAlignment.Center;
            _format.LineAlignment = StringAlignment.Center;

            Rectangle _rect = new Rectangle(0, currentHeightStart, 300, 30);
            // The fixed 300-wide rectangle centers the footer line that marks the printout as a
            // non-fiscal report.
            ev.Graphics.DrawString(" * ovo nije fiskalni izveštaj *", new Font("Courier New", 8, FontStyle.Bold, GraphicsUnit.Point),
             Brushes.Black, _rect, _format);

        }
        /// <summary>
        /// After one confirmation, prints three separate documents in sequence on the same printer:
        /// period item sales, storno items, and a third report from
        /// pd_PrintProdajaArtikalaperiodBlack.
        /// </summary>
        private void artPrn_Click(object sender, EventArgs e)
        {
            Syncfusion.Windows.Forms.LocalizationProvider.Provider = new localizer();
            DialogResult result2 = MessageBoxAdv.Show("Da li želite da izveštaj prodaje artikala za vremenski period?",
                    "CaffeX22", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result2 == DialogResult.Yes)
            {

                //štampa fiskalnih artikala
                PrintDocument pdoc = new PrintDocument();
                pdoc.PrinterSettings.PrinterName = myClass.__bossPrint;
                pdoc.PrintPage += new PrintPageEventHandler(pd_PrintProdajaArtikalaperiod);
                // Print is synchronous, so the documents come out in the order of these calls.
                // Each one is disposed before the next is created.
                pdoc.Print();
                pdoc.Dispose();



                // štampa svih storniranih artikala
                PrintDocument s_pdoc = new PrintDocument();
                s_pdoc.PrinterSettings.PrinterName = myClass.__bossPrint;
                s_pdoc.PrintPage += new PrintPageEventHandler(pd_PrintProdajaArtikalaperiodStorno);
                s_pdoc.Print();
                s_pdoc.Dispose();


                //štampa nefiskalnih artikala
                PrintDocument nf_pdoc = new PrintDocument();
                nf_pdoc.PrinterSettings.PrinterName = myClass.__bossPrint;
                nf_pdoc.PrintPage += new PrintPageEventHandler(pd_PrintProdajaArtikalaperiodBlack);
                nf_pdoc.Print();
                nf_pdoc.Dispose();
            }

        }
        /// <summary>
        /// Draws the period item report from artOdDatuma/artDoDatuma. Each article line shows its
        /// quantity net of storno transactions and the value at its average price. The column
        /// layout switches on myClass.paperSize: 80 gets the wide layout, and any other value gets
        /// the narrow one.
        /// </summary>
        private void pd_PrintProdajaArtikalaperiod(object sender, PrintPageEventArgs ev)
        {
            myClass.stranaZaStampu(ev.Graphics);
            Font printFont = new Font("Courier New", 11, FontStyle.Bold);
            int left = ev.MarginBounds.Left;
            int top = ev.MarginBounds.Top;
            int width = ev.MarginBounds.Width;
            int height = ev.MarginBounds.Height;
            StringFormat stringFormat = new StringFormat();



            stringFormat.Alignment = StringAlignment.Center;

            stringFormat.Alignment = StringAlignment.Near;

            Graphics g = ev.Graphics;
            int currentHeight = 15;
            int currentHeightStart = currentHeight + 28;
            int hInc = 18;


            string odDatuma = artOdDatuma.Text;
            string doDatuma = artDoDatuma.Text;
            printFont = new Font("Courier New", 8, FontStyle.Bold);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            Rectangle rect = new Rectangle(0, currentHeightStart, 280, 65);
            // For any paper size other than 80, the title box narrows from 280 to 180 so the
            // wrapped title fits the narrower roll.
            if (myClass.paperSize != 80)
                rect = new Rectangle(0, currentHeightStart, 180, 65);

            string _txt = String.Format("Prodaja artikala - Sintetika za period od {0} do {1}", odDatuma, doDatuma);

            ev.Graphics.DrawString(_txt, new Font("Courier New", 8, FontStyle.Bold, GraphicsUnit.Point),
             Brushes.Black, rect, format);

            // The title above still shows the dates as typed. From here on, they are rebuilt from
            // dd.mm.yyyy positions into yyyymmdd, taking characters 6–9, then 3–4, then 0–1. The
            // query and stornoKolicina compare _datum against that form. Each text must be at
            // least 10 characters long, or Substring throws ArgumentOutOfRangeException.
            odDatuma = odDatuma.Substring(6, 4) + odDatuma.Substring(3, 2) + odDatuma.Substring(0, 2);
            doDatuma = doDatuma.Substring(6, 4) + doDatuma.Substring(3, 2) + doDatuma.Substring(0, 2);

            currentHeightStart += hInc;
            currentHeightStart += hInc;
            currentHeightStart += hInc;
            printFont = new Font("Courier New", 8, FontStyle.Regular);


            currentHeightStart += hInc;
            string content = "Datum " + DateTime.Now.ToShortDateString() + "     Čas:" + DateTime.Now.ToString("HH:mm:ss");
            ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Regular),
            new SolidBrush(Color.Black), 5, currentHeightStart);

            currentHeightStart += hInc;
            string[,] arrItems = new string[99, 2];

            currentHeightStart += hInc;
            content = "------------------------------------------------------------------";
            ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);

            currentHeightStart += hInc;
            ev.Graphics.DrawString("Naziv artikla", new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
            // The header uses an 8-point font while the rows use 7 point. Because of that, header
            // padding (51/81 or 35/50) differs from row padding (61/90 or 35/50) to line the
            // columns up.
            if (myClass.paperSize == 80)
            {
                ev.Graphics.DrawString(String.Format("{0,51}", "Količina"), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
                ev.Graphics.DrawString(String.Format("{0,81}", "Iznos"), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
            }
            else
            {
                ev.Graphics.DrawString(String.Format("{0,35}", "Količina"), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
                ev.Graphics.DrawString(String.Format("{0,50}", "Iznos"), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
            }

            currentHeightStart += hInc;
            content = "------------------------------------------------------------------";
            ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);
            ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);



            using (MySqlConnection conn = new MySqlConnection(myClass.connStr))
            {
                conn.Open();
                // Selects fiscal, non-storno lines with invoiceType 0 and transactionType 0 in the
                // inclusive _datum range. The rows are grouped per idArt and ordered by hrana and
                // then name, so articles are clustered by that flag.
                string sql = "SELECT stracuni_view.naziv, sum(stracuni_view.kolicina) as kolicina, sum(stracuni_view.ukupno) as ukupno, stracuni_view.dayNumber,  stracuni_view.smena, stracuni_view.idMag, stracuni_view.tmpID, stracuni_view.isFiskal, stracuni_view.storno, artikli_view.hrana, stracuni_view.idArt FROM stracuni_view INNER JOIN artikli_view ON stracuni_view.idArt = artikli_view.id where isFiskal = 1 and storno = 0 and invoiceType = 0 and transactionType = 0 and stracuni_view._datum >= @odDatuma and stracuni_view._datum <= @doDatuma GROUP BY idArt ORDER BY hrana, naziv";


                MySqlCommand cmd_2 = new MySqlCommand(sql, conn);
                cmd_2.Parameters.AddWithValue("@odDatuma", odDatuma);
                cmd_2.Parameters.AddWithValue("@doDatuma", doDatuma);
                MySqlDataReader rdr2 = cmd_2.ExecuteReader();
                double _sumaIznos = 0;


                // The connection stays busy with this reader for the whole loop. For that reason,
                // stornoKolicina opens its own connection for every row.
                while (rdr2.Read())
                {
                    currentHeightStart += hInc;

                    double ukupno = rdr2.GetDouble(2);
                    double prijavljeno = rdr2.GetDouble(1);
                    // The average unit price is derived so the value can be recomputed after the
                    // quantity is reduced. For example, 10 units worth 1500 give a price of 150.
                    // If stornoKolicina returns 2, the line prints 8 and 1200.
                    double cena = ukupno / prijavljeno;
                    // The converted yyyymmdd dates are passed on, so the storno lookup covers the
                    // same range as this query.
                    double _storno = stornoKolicina(odDatuma, doDatuma, rdr2["idArt"].ToString());
                    prijavljeno -= _storno;
                    // The value is recomputed from the net quantity, and only that net value
                    // enters _sumaIznos.
                    ukupno = prijavljeno * cena;
                    _sumaIznos += ukupno;

                    ev.Graphics.DrawString(rdr2["naziv"].ToString(), new Font("Courier New", 7, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
                    // The 80 layout right-aligns quantity and value in 61- and 90-character
                    // fields. The narrow layout uses 35 and 50.
                    if (myClass.paperSize == 80)
                    {
                        ev.Graphics.DrawString(String.Format("{0,61}", prijavljeno.ToString("#,##0.00")), new Font("Courier New", 7, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
                        ev.Graphics.DrawString(String.Format("{0,90}", ukupno.ToString("#,##0.00")), new Font("Courier New", 7, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
                    }
                    else
                    {
                        ev.Graphics.DrawString(String.Format("{0,35}", prijavljeno.ToString("#,##0.00")), new Font("Courier New", 7, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
                        ev.Graphics.DrawString(String.Format("{0,50}", ukupno.ToString("#,##0.00")), new Font("Courier New", 7, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);

                    }

                }
                rdr2.Close();

                currentHeightStart += hInc;
                content = "------------------------------------------------------------------";
                ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);

                currentHeightStart += hInc;
                ev.Graphics.DrawString("Ukupno", new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
                // The total uses a 71- or 50-character field, matching the right edge of the Iznos
                // column for the chosen paper size.
                if (myClass.paperSize == 80)
                {
                    ev.Graphics.DrawString(String.Format("{0,71}", _sumaIznos.ToString("#,##0.00")), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
                }
                else
                {
                    ev.Graphics.DrawString(String.Format("{0,50}", _sumaIznos.ToString("#,##0.00")), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
                }
            }
            currentHeightStart += hInc;
            content = "------------------------------------------------------------------";
            ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);

            currentHeightStart += hInc;
            StringFormat _format = new StringFormat();
            _format.Alignment = StringAlignment.Center;
            _format.LineAlignment = StringAlignment.Center;

            Rectangle _rect = new Rectangle(0, currentHeightStart, 300, 30);
            ev.Graphics.DrawString(" * ovo nije fiskalni izveštaj *", new Font("Courier New", 8, FontStyle.Bold, GraphicsUnit.Point),
             Brushes.Black, _rect, _format);

        }

        /// <summary>
        /// Returns the summed kolicina of fiscal, non-storno lines with transactionType 1 for one
        /// article. _od and _do must be in the same yyyymmdd form as _datum, and both bounds are
        /// inclusive. It returns 0 when nothing can be read.
        /// </summary>
        private double stornoKolicina(string _od, string _do, string idArt)
        {
            double storno = 0;

            using (MySqlConnection conn = new MySqlConnection(myClass.connStr))
            {
                conn.Open();
                // SUM without GROUP BY always yields exactly one row. When no line matches, the
                // kolicina column is NULL.
                string sql = "SELECT stracuni_view.naziv, sum(stracuni_view.kolicina) as kolicina, sum(stracuni_view.ukupno) as ukupno, stracuni_view.dayNumber,  stracuni_view.smena, stracuni_view.idMag, stracuni_view.tmpID, stracuni_view.isFiskal, stracuni_view.storno, artikli_view.hrana FROM stracuni_view INNER JOIN artikli_view ON stracuni_view.idArt = artikli_view.id where isFiskal = 1 and storno = 0 and invoiceType = 0 and transactionType = 1 and stracuni_view._datum >= @od and stracuni_view._datum <= @do and idArt = @idArt";


                MySqlCommand cmd_2 = new MySqlCommand(sql, conn);
                cmd_2.Parameters.AddWithValue("@od", _od);
                cmd_2.Parameters.AddWithValue("@do", _do);
                cmd_2.Parameters.AddWithValue("@idArt", idArt);
                MySqlDataReader rdr2 = cmd_2.ExecuteReader();
                // The single aggregate row is read once, and there is no loop.
                rdr2.Read();
                // If reading or converting the value throws, for example on a NULL sum, the catch
                // leaves storno at 0. The article's quantity is then not reduced.
                try { storno = GetMyClass.toDouble(rdr2["kolicina"].ToString()); } catch { }
            }
            return storno;
        }
        /// <summary>
        /// Draws the storno report for artOdDatuma/artDoDatuma: per article, the summed quantity
        /// and value of lines flagged storno = 1, with a grand total. There is no isFiskal filter,
        /// so fiscal and non-fiscal lines are both included.
        /// </summary>
        private void pd_PrintProdajaArtikalaperiodStorno(object sender, PrintPageEventArgs ev)
        {
            myClass.stranaZaStampu(ev.Graphics);
            Font printFont = new Font("Courier New", 11, FontStyle.Bold);
            int left = ev.MarginBounds.Left;
            int top = ev.MarginBounds.Top;
            int width = ev.MarginBounds.Width;
            int height = ev.MarginBounds.Height;
            StringFormat stringFormat = new StringFormat();



            stringFormat.Alignment = StringAlignment.Center;

            stringFormat.Alignment = StringAlignment.Near;

            Graphics g = ev.Graphics;
            int currentHeight = 15;
            int currentHeightStart = currentHeight + 28;
            int hInc = 18;


            string odDatuma = artOdDatuma.Text;
            string doDatuma = artDoDatuma.Text;
            printFont = new Font("Courier New", 12, FontStyle.Bold);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            Rectangle rect = new Rectangle(0, currentHeightStart, 280, 65);
            string _txt = String.Format("Prodaja STORNIRANIH artikala - Sintetika za period od {0} do {1}", odDatuma, doDatuma);


            ev.Graphics.DrawString(_txt, new Font("Courier New", 12, FontStyle.Bold, GraphicsUnit.Point),
             Brushes.Black, rect, format);

            currentHeightStart += hInc;
            currentHeightStart += hInc;
            currentHeightStart += hInc;
            printFont = new Font("Courier New", 11, FontStyle.Regular);


            currentHeightStart += hInc;
            string content = "Datum " + DateTime.Now.ToShortDateString() + "     Čas:" + DateTime.Now.ToString("HH:mm:ss");
            ev.Graphics.DrawString(content, new Font("Courier New", 11, FontStyle.Regular),
            new SolidBrush(Color.Black), 5, currentHeightStart);

            currentHeightStart += hInc;
            string[,] arrItems = new string[99, 2];

            currentHeightStart += hInc;
            content = "------------------------------------------------------------------";
            ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);

            currentHeightStart += hInc;
            ev.Graphics.DrawString("Naziv artikla", new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
            // This report always uses the wide column offsets of 51 and 71, whatever
            // myClass.paperSize is.
            ev.Graphics.DrawString(String.Format("{0,51}", "Količina"), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
            ev.Graphics.DrawString(String.Format("{0,71}", "Iznos"), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
            currentHeightStart += hInc;
            content = "------------------------------------------------------------------";
            ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);
            ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);



            using (MySqlConnection conn = new MySqlConnection(myClass.connStr))
            {
                conn.Open();
                // Unlike the period report, the typed dates are parsed in SQL with the EUR format
                // against racuni.datum. The end date is made exclusive on the following day,
                // grouped per idArt.
                string sql = " SELECT sum(stracuni.kolicina) as kolicina,Sum(stracuni.kolicina * stracuni.cena) AS ukupno, stracuni.storno, stracuni._skinutiSa, racuni.datum, stracuni.naziv, stracuni.isFiskal, stracuni.idArt FROM stracuni INNER JOIN racuni ON stracuni.idRacuna = racuni.id WHERE stracuni.storno = 1  AND racuni.datum >= STR_TO_DATE(@odDatuma, GET_FORMAT(DATE, 'EUR')) AND racuni.datum < DATE_ADD(STR_TO_DATE(@doDatuma, GET_FORMAT(DATE, 'EUR')), INTERVAL 1 DAY) GROUP BY stracuni.idArt";


                MySqlCommand cmd_2 = new MySqlCommand(sql, conn);
                cmd_2.Parameters.AddWithValue("@odDatuma", odDatuma);
                cmd_2.Parameters.AddWithValue("@doDatuma", doDatuma);
                MySqlDataReader rdr2 = cmd_2.ExecuteReader();
                double _sumaIznos = 0;

                while (rdr2.Read())
                {
                    currentHeightStart += hInc;

                    // Column 1 is the summed quantity × price and column 0 the summed quantity,
                    // following the SELECT order.
                    double iznos = rdr2.GetDouble(1);
                    double kolicina = rdr2.GetDouble(0);
                    _sumaIznos += iznos;

                    ev.Graphics.DrawString(rdr2["naziv"].ToString(), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
                    ev.Graphics.DrawString(String.Format("{0,51}", kolicina.ToString("#,##0.00")), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);

                    ev.Graphics.DrawString(String.Format("{0,71}", iznos.ToString("#,##0.00")), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);



                }
                rdr2.Close();

                currentHeightStart += hInc;
                content = "------------------------------------------------------------------";
                ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);

                currentHeightStart += hInc;
                ev.Graphics.DrawString("Ukupno", new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
                ev.Graphics.DrawString(String.Format("{0,71}", _sumaIznos.ToString("#,##0.00")), new Font("Courier New", 8, FontStyle.Regular), new SolidBrush(Color.Black), 3, currentHeightStart);
            }
            currentHeightStart += hInc;
            content = "------------------------------------------------------------------";
            ev.Graphics.DrawString(content, new Font("Courier New", 8, FontStyle.Bold), new SolidBrush(Color.Black), 1, currentHeightStart);

            currentHeightStart += hInc;
            StringFormat _format = new StringFormat();
            _format.Alignment = StringAlignment.Center;
            _format.LineAlignment = StringAlignment.Center;

            Rectangle _rect = new Rectangle(0, currentHeightStart, 300, 30);
            // The footer is drawn the same way as in the other two reports, centered in a 300-wide
            // box below the last separator.
            ev.Graphics.DrawString(" * ovo nije fiskalni izveštaj *", new Font("Courier New", 8, FontStyle.Bold, GraphicsUnit.Point),
             Brushes.Black, _rect, _format);

        }
    }
}
