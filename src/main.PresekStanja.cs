/*
 * Draws a receipt-width report onto a print page from MySQL sums, and adds a click handler that
 * prints a report after a Yes/No prompt. printPresekStanja moves a single top coordinate down the
 * page in fixed 15-point rows. It prints a header block, then sales sums by payment method, then
 * output tax per rate, then the same two blocks for transactionType 1 rows under the STORNIRANE
 * headings, and finally the net of the two. The sums are read into two seven-slot payment arrays
 * and two 30-row tax tables, so the closing net block depends on the earlier blocks having filled
 * them first. Each sales and tax query is filtered by the same three myClass values (_dayNumber,
 * __idMagacina, _computer_id), and each database block opens and disposes its own connection.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using Syncfusion.Windows.Forms;
using System.Drawing.Printing;
using System.Linq.Expressions;
using System.Drawing.Drawing2D;
using System.Net.NetworkInformation;

namespace Caffe_Kasa
{
    public partial class main
    {
        /// <summary>
        /// Print handler that lays out the whole report on one page. It never sets HasMorePages, so
        /// rows past the bottom edge are not continued on a new page. Every row after the first is
        /// placed by adding lineHeight to the shared top before its rectangle is built, so the
        /// order of the blocks fixes their order on paper.
        /// </summary>
        private void printPresekStanja(Object sender, PrintPageEventArgs ev)
        {
            myClass.stranaZaStampu(ev.Graphics);
            // Monospaced font, so the drawn width of a run of characters depends only on how many
            // there are.
            Font printFont = new Font("Courier New", 8);
            SolidBrush myBrush = new SolidBrush(Color.Black);

            // Only paperSize 80 gets the 275-wide layout; any other value falls to 192. This width
            // bounds every row rectangle, so centered titles and right-aligned amounts move with
            // it.
            float pageWidth = 0;
            if (myClass.paperSize == 80)
            {
                pageWidth = 275;
            }
            else
            {
                pageWidth = 192;
            }
            // Fixed row pitch starting at 40. Traced: first separator at 40, company name 55,
            // address 70, city 85, separator 100, PRESEK STANJA 115, workstation 130, print time
            // 145, separator 160, sales heading 175.
            float lineHeight = 15;
            float leftMargin = 5;
            float top = 40;

            System.Drawing.Image logo = Properties.Resources.logos_black;

            // For 80 the logo spans y 5 to 40 and ends where the first text row starts; the other
            // width uses a shorter logo placed lower, at x 2.
            if (myClass.paperSize == 80)
            {
                ev.Graphics.DrawImage(logo, 42, 5, 200, 35);

            }
            else
            {
                ev.Graphics.DrawImage(logo, 2, 16, 200, 30);

            }

            StringFormat cyr = new StringFormat();
            cyr.FormatFlags = StringFormatFlags.DirectionRightToLeft;
            // StrFormat centers text both ways in the row band and is used for titles and
            // separators. ls_left and ls_right, below, put a label and its amount into the same
            // rectangle at opposite edges.
            StringFormat StrFormat = new StringFormat();
            StrFormat.LineAlignment = StringAlignment.Center;
            StrFormat.Alignment = StringAlignment.Center;

            RectangleF r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            // The separator argument depends on the paper: for 80 it is 80/2 + 10 = 50, otherwise
            // paperSize/2 in integer division. The same branch repeats for every separator in the
            // report.
            if (myClass.paperSize == 80)
            {
                ev.Graphics.DrawString(GetMyClass.centeredString("=", myClass.paperSize / 2 + 10, '='), printFont, myBrush, r, StrFormat);
            }
            else
            {
                ev.Graphics.DrawString(GetMyClass.centeredString("=", myClass.paperSize / 2, '='), printFont, myBrush, r, StrFormat);
            }
            top = top + lineHeight;
            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString(myClass.firma, printFont, myBrush, r, StrFormat);

            StringFormat ls_left = new StringFormat();
            ls_left.Alignment = StringAlignment.Near;

            StringFormat ls_right = new StringFormat();
            ls_right.Alignment = StringAlignment.Far;

            top = top + lineHeight;
            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            // Trim removes surrounding spaces so that centering uses only the visible text; a null
            // fAdresa or fMesto would throw a NullReferenceException at this call.
            ev.Graphics.DrawString(myClass.fAdresa.Trim(), printFont, myBrush, r, StrFormat);
            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString(myClass.fMesto.Trim(), printFont, myBrush, r, StrFormat);

            top = top + lineHeight;
            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            if (myClass.paperSize == 80)
            {
                ev.Graphics.DrawString(GetMyClass.centeredString("=", myClass.paperSize / 2 + 10, '='), printFont, myBrush, r, StrFormat);
            }
            else
            {
                ev.Graphics.DrawString(GetMyClass.centeredString("=", myClass.paperSize / 2, '='), printFont, myBrush, r, StrFormat);
            }
            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("PRESEK STANJA", printFont, myBrush, r, StrFormat);


            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            // The workstation id printed here is the same _computer_id that filters the sales and
            // tax queries below, so the figures cover only this station's invoices.
            ev.Graphics.DrawString("Radna stanica " + myClass._computer_id, printFont, myBrush, r, StrFormat);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            // The print time is left-aligned and read from the clock when the page is drawn, not
            // from the day number being reported.
            ev.Graphics.DrawString("Štampano: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), printFont, myBrush, r, ls_left);


            top = top + lineHeight;
            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            if (myClass.paperSize == 80)
            {
                ev.Graphics.DrawString(GetMyClass.centeredString("=", myClass.paperSize / 2 + 10, '='), printFont, myBrush, r, StrFormat);
            }
            else
            {
                ev.Graphics.DrawString(GetMyClass.centeredString("=", myClass.paperSize / 2, '='), printFont, myBrush, r, StrFormat);
            }

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Specifikacija prodaje", printFont, myBrush, r, StrFormat);

            // Slot order used by every payment block: 0 _Other, 1 _Cash, 2 _Card, 3 _Check, 4
            // _Wire_Transfer, 5 _Voucher, 6 _Mobile_Money. The printed rows and the net block
            // follow the same indices.
            double[] payment = new double[7];
            double[] storno_payment = new double[7];

            payment[0] = 0;
            payment[1] = 0;
            payment[2] = 0;
            payment[3] = 0;
            payment[4] = 0;
            payment[5] = 0;
            payment[6] = 0;

            storno_payment[0] = 0;
            storno_payment[1] = 0;
            storno_payment[2] = 0;
            storno_payment[3] = 0;
            storno_payment[4] = 0;
            storno_payment[5] = 0;
            storno_payment[6] = 0;

            double storno_total = 0;
            double total = 0;

            // Reorders dd.MM.yyyy into yyyyMMdd by taking the year (6,4), then the month (3,2),
            // then the day (0,2).
            string _datum = DateTime.Now.ToString("dd.MM.yyyy");
            _datum = _datum.Substring(6, 4) + _datum.Substring(3, 2) + _datum.Substring(0, 2);
            using (MySqlConnection conn2 = new MySqlConnection(myClass.connStr))
            {
                // An aggregate with no GROUP BY yields a single row, and when no invoice matches,
                // its sums are NULL. transactionType 0 selects the rows printed here as sales; the
                // storno block repeats the query with 1.
                string query2 = "select sum(_Cash) as _Cash, sum(_Card) as _Card, sum(_Check) as _Check,  sum(_Wire_Transfer) as _Wire_Transfer,  sum(_Mobile_Money) as _Mobile_Money, sum(_Voucher) as _Voucher, sum(_Other) as _Other, _datum from racuni_view   where (invoiceType = 0 or invoiceType = 4) and transactionType = 0 and dayNumber = @dayNumber and idMag = @idMag and state = 1 and computer_id = @computer_id";

                conn2.Open();
                MySqlCommand cmd2 = new MySqlCommand(query2, conn2);
                // AddWithValue infers each parameter type from the myClass value passed in.
                cmd2.Parameters.AddWithValue("@dayNumber", myClass._dayNumber);
                cmd2.Parameters.AddWithValue("@idMag", myClass.__idMagacina);
                cmd2.Parameters.AddWithValue("@computer_id", myClass._computer_id);
                MySqlDataReader reader2 = cmd2.ExecuteReader();


                // Only one row is expected, so a single Read is enough. Its result is not checked;
                // reading a column with no current row throws inside the try below.
                reader2.Read();


                try
                {
                    payment[0] = GetMyClass.toDouble(reader2["_Other"].ToString());
                    payment[1] = GetMyClass.toDouble(reader2["_Cash"].ToString());
                    payment[2] = GetMyClass.toDouble(reader2["_Card"].ToString());
                    payment[3] = GetMyClass.toDouble(reader2["_Check"].ToString());
                    payment[4] = GetMyClass.toDouble(reader2["_Wire_Transfer"].ToString());
                    payment[5] = GetMyClass.toDouble(reader2["_Voucher"].ToString());
                    payment[6] = GetMyClass.toDouble(reader2["_Mobile_Money"].ToString());
                }
                catch { }


                reader2.Close();


            }


            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            // Each payment row draws the label on the left and the amount on the right in the same
            // rectangle. N2 gives two decimals using the current culture's separators.
            ev.Graphics.DrawString("Ostali načini plaćanja: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString(payment[0].ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Gotovinsko plaćanje: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString(payment[1].ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Kartica: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString(payment[2].ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Ček: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString(payment[3].ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Virmansko plaćanje: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString(payment[4].ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Vaučera: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString(payment[5].ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Mob. transfer: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString(payment[6].ToString("N2"), printFont, myBrush, r, ls_right);


            top = top + lineHeight;
            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Specifikacija izlaznog PDV-a", printFont, myBrush, r, StrFormat);

            // Holds up to 30 grouped tax labels per table. Column 0 is the label, 1 the summed
            // amount as text and 2 the rate; unfilled rows stay null.
            string[,] tax_summary = new string[30, 3];
            string[,] storno_tax_summary = new string[30, 3];


            using (MySqlConnection conn2 = new MySqlConnection(myClass.connStr))
            {
                conn2.Open();
                // Grouped by label, so each tax label yields one summed amount. rate is not
                // aggregated and is taken from the group as is.
                string query2 = "select label, sum(amount) as amount, rate, _datum  from tax_view  where  (invoiceType = 0 or invoiceType = 4) and transactionType = 0 and dayNumber = @dayNumber and idMag = @idMag and state = 1  and computer_id = @computer_id group by label";

                MySqlCommand cmd2_1 = new MySqlCommand(query2, conn2);
                cmd2_1.Parameters.AddWithValue("@dayNumber", myClass._dayNumber);
                cmd2_1.Parameters.AddWithValue("@idMag", myClass.__idMagacina);
                cmd2_1.Parameters.AddWithValue("@computer_id", myClass._computer_id);



                MySqlDataReader reader2_1;

                reader2_1 = cmd2_1.ExecuteReader();
                int ts = 0;
                // ts counts the filled rows. A 31st row would index past the array and throw, and
                // the empty catch then skips it without advancing ts.
                while (reader2_1.Read())
                {
                    try
                    {
                        tax_summary[ts, 0] = reader2_1["label"].ToString();
                        tax_summary[ts, 1] = reader2_1["amount"].ToString();
                        tax_summary[ts, 2] = reader2_1["rate"].ToString();
                        ts++;
                    }
                    catch { }
                }


                // The reader must be closed before the next ExecuteReader on this connection,
                // since MySql.Data allows only one open reader per connection.
                reader2_1.Close();
                // Rates are listed from poreskestope, not from the sales rows, so every defined
                // rate gets a printed row in nazivStope order, even one with no sales.
                query2 = "select * from poreskestope order by nazivStope";


                cmd2_1 = new MySqlCommand(query2, conn2);



                reader2_1 = cmd2_1.ExecuteReader();

                while (reader2_1.Read())
                {
                    try
                    {
                        top = top + lineHeight;

                        r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
                        ev.Graphics.DrawString("Stopa: " + reader2_1["nazivStope"].ToString() + " - " + reader2_1["vrednost"].ToString() + "%", printFont, myBrush, r, ls_left);
                        double ts_d = 0;
                        try
                        {
                            // Matches the rate name against the column 0 labels through
                            // seek_element and converts that row's amount. If any part of this
                            // throws, ts_d stays 0 and 0.00 is printed.
                            ts_d = GetMyClass.toDouble(tax_summary[GetMyClass.seek_element(tax_summary, reader2_1["nazivStope"].ToString()), 1]);
                        }
                        catch { }

                        ev.Graphics.DrawString(ts_d.ToString("N2"), printFont, myBrush, r, ls_right);

                    }
                    catch { }
                }



                reader2_1.Close();





            }

            top = top + lineHeight;
            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            if (myClass.paperSize == 80)
            {
                ev.Graphics.DrawString(GetMyClass.centeredString("=", myClass.paperSize / 2 + 10, '='), printFont, myBrush, r, StrFormat);
            }
            else
            {
                ev.Graphics.DrawString(GetMyClass.centeredString("=", myClass.paperSize / 2, '='), printFont, myBrush, r, StrFormat);
            }

            // The storno sums start from freshly zeroed slots, so nothing from the sales block
            // carries over. payment is kept untouched for the net block.
            storno_payment = new double[7];

            storno_payment[0] = 0;
            storno_payment[1] = 0;
            storno_payment[2] = 0;
            storno_payment[3] = 0;
            storno_payment[4] = 0;
            storno_payment[5] = 0;
            storno_payment[6] = 0;


            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Specifikacija STORNIRANE prodaje", printFont, myBrush, r, StrFormat);


            using (MySqlConnection conn2 = new MySqlConnection(myClass.connStr))
            {
                // Same aggregate as the sales block but with transactionType = 1. Results go into
                // storno_payment in the same slot order, and the same single-row and
                // stop-at-first-failure behavior applies.
                string query2 = "select sum(_Cash) as _Cash, sum(_Card) as _Card, sum(_Check) as _Check,  sum(_Wire_Transfer) as _Wire_Transfer,  sum(_Mobile_Money) as _Mobile_Money, sum(_Voucher) as _Voucher, sum(_Other) as _Other, _datum from racuni_view   where (invoiceType = 0 or invoiceType = 4) and transactionType = 1 and dayNumber = @dayNumber and idMag = @idMag and state = 1 and  computer_id = @computer_id";

                conn2.Open();
                MySqlCommand cmd2 = new MySqlCommand(query2, conn2);
                cmd2.Parameters.AddWithValue("@dayNumber", myClass._dayNumber);
                cmd2.Parameters.AddWithValue("@idMag", myClass.__idMagacina);
                cmd2.Parameters.AddWithValue("@computer_id", myClass._computer_id);
                MySqlDataReader reader2 = cmd2.ExecuteReader();


                reader2.Read();


                try
                {
                    storno_payment[0] = GetMyClass.toDouble(reader2["_Other"].ToString());
                    storno_payment[1] = GetMyClass.toDouble(reader2["_Cash"].ToString());
                    storno_payment[2] = GetMyClass.toDouble(reader2["_Card"].ToString());
                    storno_payment[3] = GetMyClass.toDouble(reader2["_Check"].ToString());
                    storno_payment[4] = GetMyClass.toDouble(reader2["_Wire_Transfer"].ToString());
                    storno_payment[5] = GetMyClass.toDouble(reader2["_Voucher"].ToString());
                    storno_payment[6] = GetMyClass.toDouble(reader2["_Mobile_Money"].ToString());
                }
                catch { }


                reader2.Close();

            }

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Ostali načini plaćanja: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString(storno_payment[0].ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Gotovinsko plaćanje: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString(storno_payment[1].ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Kartica: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString(storno_payment[2].ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Ček: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString(storno_payment[3].ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Virmansko plaćanje: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString(storno_payment[4].ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Vaučera: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString(storno_payment[5].ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Mob. transfer: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString(storno_payment[6].ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;
            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Specifikacija STORNIRANOG izlaznog PDV-a", printFont, myBrush, r, StrFormat);


            using (MySqlConnection conn2 = new MySqlConnection(myClass.connStr))
            {
                conn2.Open();

                // Storno counterpart of the grouped tax query. tvs plays the role of ts, and the
                // same 30-row limit and skip-on-throw behavior apply.
                string query2 = "select label, sum(amount) as amount, rate, _datum  from tax_view  where  (invoiceType = 0 or invoiceType = 4) and transactionType = 1 and dayNumber = @dayNumber and idMag = @idMag and state = 1  and computer_id = @computer_id group by label";

                MySqlCommand cmd2_1 = new MySqlCommand(query2, conn2);
                cmd2_1.Parameters.AddWithValue("@dayNumber", myClass._dayNumber);
                cmd2_1.Parameters.AddWithValue("@idMag", myClass.__idMagacina);
                cmd2_1.Parameters.AddWithValue("@computer_id", myClass._computer_id);



                MySqlDataReader reader2_1;

                reader2_1 = cmd2_1.ExecuteReader();
                int tvs = 0;
                while (reader2_1.Read())
                {
                    try
                    {
                        storno_tax_summary[tvs, 0] = reader2_1["label"].ToString();
                        storno_tax_summary[tvs, 1] = reader2_1["amount"].ToString();
                        storno_tax_summary[tvs, 2] = reader2_1["rate"].ToString();
                        tvs++;
                    }
                    catch { }



                }


                reader2_1.Close();

                // Same rate list and label lookup as the sales tax block, but amounts come from
                // storno_tax_summary.
                query2 = "select * from poreskestope order by nazivStope";


                cmd2_1 = new MySqlCommand(query2, conn2);



                reader2_1 = cmd2_1.ExecuteReader();

                while (reader2_1.Read())
                {
                    try
                    {
                        top = top + lineHeight;

                        r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
                        ev.Graphics.DrawString("Stopa: " + reader2_1["nazivStope"].ToString() + " - " + reader2_1["vrednost"].ToString() + "%", printFont, myBrush, r, ls_left);
                        double tvs_d = 0;
                        try
                        {
                            tvs_d = GetMyClass.toDouble(storno_tax_summary[GetMyClass.seek_element(storno_tax_summary, reader2_1["nazivStope"].ToString()), 1]);
                        }
                        catch { }

                        ev.Graphics.DrawString(tvs_d.ToString("N2"), printFont, myBrush, r, ls_right);

                    }
                    catch { }
                }



                reader2_1.Close();


            }

            // Advancing two rows leaves one empty row before the separator that opens the net
            // section.
            top = top + lineHeight;
            top = top + lineHeight;
            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            if (myClass.paperSize == 80)
            {
                ev.Graphics.DrawString(GetMyClass.centeredString("=", myClass.paperSize / 2 + 10, '='), printFont, myBrush, r, StrFormat);
            }
            else
            {
                ev.Graphics.DrawString(GetMyClass.centeredString("=", myClass.paperSize / 2, '='), printFont, myBrush, r, StrFormat);
            }

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("ZBIRNA SPECIFIKACIJA PRODAJE", printFont, myBrush, r, StrFormat);

            top = top + lineHeight;
            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            if (myClass.paperSize == 80)
            {
                ev.Graphics.DrawString(GetMyClass.centeredString("=", myClass.paperSize / 2 + 10, '='), printFont, myBrush, r, StrFormat);
            }
            else
            {
                ev.Graphics.DrawString(GetMyClass.centeredString("=", myClass.paperSize / 2, '='), printFont, myBrush, r, StrFormat);
            }




            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Ostali načini plaćanja: ", printFont, myBrush, r, ls_left);
            // The net for each payment method is sales minus storno for the same slot. For
            // example, 1000 cash sold and 150 cash stornoed prints 850.00; a larger storno prints
            // as a negative amount.
            ev.Graphics.DrawString((payment[0] - storno_payment[0]).ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Gotovinsko plaćanje: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString((payment[1] - storno_payment[1]).ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Kartica: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString((payment[2] - storno_payment[2]).ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Ček: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString((payment[3] - storno_payment[3]).ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Virmansko plaćanje: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString((payment[4] - storno_payment[4]).ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Vaučera: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString((payment[5] - storno_payment[5]).ToString("N2"), printFont, myBrush, r, ls_right);

            top = top + lineHeight;

            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("Mob. transfer: ", printFont, myBrush, r, ls_left);
            ev.Graphics.DrawString((payment[6] - storno_payment[6]).ToString("N2"), printFont, myBrush, r, ls_right);



            top = top + lineHeight;
            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            ev.Graphics.DrawString("ZBIRNA SPECIFIKACIJA IZLAZNOG PDV-a", printFont, myBrush, r, StrFormat);


            // This block reads only the rate list. The amounts come from tax_summary and
            // storno_tax_summary filled above, so it must run after both tax blocks.
            using (MySqlConnection conn2 = new MySqlConnection(myClass.connStr))
            {
                conn2.Open();
                string query2 = "select * from poreskestope order by nazivStope";


                MySqlCommand cmd2_1 = new MySqlCommand(query2, conn2);



                MySqlDataReader reader2_1 = cmd2_1.ExecuteReader();

                while (reader2_1.Read())
                {
                    try
                    {
                        top = top + lineHeight;

                        r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
                        ev.Graphics.DrawString("Stopa: " + reader2_1["nazivStope"].ToString() + " - " + reader2_1["vrednost"].ToString() + "%", printFont, myBrush, r, ls_left);
                        double ov_d = 0;
                        try
                        {
                            // Both lookups sit in one try. If the sales lookup throws, 0.00 is
                            // printed and the storno part is skipped; if only the storno lookup
                            // throws, the sales amount is printed unreduced. For example, 200 sold
                            // and 30 stornoed at one rate gives 170.00.
                            ov_d = GetMyClass.toDouble(tax_summary[GetMyClass.seek_element(tax_summary, reader2_1["nazivStope"].ToString()), 1]);
                            ov_d -= GetMyClass.toDouble(storno_tax_summary[GetMyClass.seek_element(storno_tax_summary, reader2_1["nazivStope"].ToString()), 1]);
                        }
                        catch { }

                        ev.Graphics.DrawString(ov_d.ToString("N2"), printFont, myBrush, r, ls_right);

                    }
                    catch { }
                }



                reader2_1.Close();


            }
            // The closing separator goes one row below the last net rate row.
            top = top + lineHeight;
            r = new RectangleF(leftMargin, top, pageWidth, lineHeight);
            if (myClass.paperSize == 80)
            {
                ev.Graphics.DrawString(GetMyClass.centeredString("=", myClass.paperSize / 2 + 10, '='), printFont, myBrush, r, StrFormat);
            }
            else
            {
                ev.Graphics.DrawString(GetMyClass.centeredString("=", myClass.paperSize / 2, '='), printFont, myBrush, r, StrFormat);
            }



        }

        /// <summary>
        /// Asks for confirmation, and only on Yes prints through printDnevniIzvestaj and then
        /// switches the visible report panel. No leaves the form unchanged.
        /// </summary>
        private void _dnevni_Click(object sender, EventArgs e)
        {

            string message = "Da li želite da uradite dnevni izveštaj?";
            string title1 = "CaffeX22";

            MessageBoxButtons buttons = MessageBoxButtons.YesNo;
            DialogResult result;

            MessageBoxIcon icon = MessageBoxIcon.Question;
            // Syncfusion's MessageBoxAdv shows the prompt. The result is compared only with Yes,
            // so any other outcome skips printing.
            result = MessageBoxAdv.Show(message, title1, buttons, icon);

            if (result == DialogResult.Yes) // if yes
            {
                PrintDocument pd1 = new PrintDocument();
                // The printer name comes from myClass.PrinterName. The handler is attached before
                // Print so that the page events reach it.
                pd1.PrinterSettings.PrinterName = myClass.PrinterName;
                pd1.PrintPage += new PrintPageEventHandler(printDnevniIzvestaj);
                // Print raises the page events for printDnevniIzvestaj before it returns, so
                // fillBox and the panel switch run only after the pages have been rendered.
                pd1.Print();

                fillBox();
                // tableDnevniReport fills its parent and takes the place of tableIzvestaj on
                // screen.
                tableDnevniReport.Dock = DockStyle.Fill;
                tableDnevniReport.Visible = true;
                tableIzvestaj.Visible = false;
            }

        }


    }
}
