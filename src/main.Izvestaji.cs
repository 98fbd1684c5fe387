/*
 * Prints the daily and the periodic net sales reports onto a receipt page. Each print handler
 * builds only its title lines, an SQL condition and that condition's parameters, and passes them
 * to printNetoIzvestaj. printNetoIzvestaj draws the logo and company header, then runs three
 * queries on one connection: payment sums from racuni_view, tax sums per label from tax_view, and
 * the tax rates from poreskestope, which decide which tax lines are printed. Only bills with state
 * 1 and invoiceType 0 or 4 are counted, and refunds count as negative amounts.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using MySql.Data.MySqlClient;

namespace Caffe_Kasa
{
    public partial class main
    {
        private void printDnevniIzvestaj(Object sender, PrintPageEventArgs ev)
        {
            // The daily report covers one day number in this register's warehouse, and both values
            // are read from static fields of myClass at print time.
            printNetoIzvestaj(ev, new[] { "DNEVNI IZVEŠTAJ", "Dan " + myClass._dayNumber },
                "dayNumber = @dayNumber and idMag = @idMag",
                new MySqlParameter("@dayNumber", myClass._dayNumber), new MySqlParameter("@idMag", myClass.__idMagacina));
        }

        private void printPeriodicniIzvestaj(Object sender, PrintPageEventArgs ev)
        {
            string odDatuma = dateFrom.Text;
            string doDatuma = dateTo.Text;
            // This condition has no warehouse filter, so the report sums every warehouse. The
            // substrings assume dd.MM.yyyy text and reorder it to yyyyMMdd, so comparing _datum as
            // text follows calendar order. Text shorter than ten characters makes Substring throw.
            printNetoIzvestaj(ev, new[] { "PERIODIČNI IZVEŠTAJ", "Od " + odDatuma + " do " + doDatuma },
                "_datum >= @odDatuma and _datum <= @doDatuma",
                new MySqlParameter("@odDatuma", odDatuma.Substring(6, 4) + odDatuma.Substring(3, 2) + odDatuma.Substring(0, 2)),
                new MySqlParameter("@doDatuma", doDatuma.Substring(6, 4) + doDatuma.Substring(3, 2) + doDatuma.Substring(0, 2)));
        }

        // zaglavlje kao kod preseka stanja, pa neto prodaja (prodaja - refundacija) po nacinu placanja i neto izlazni PDV po stopi
        private void printNetoIzvestaj(PrintPageEventArgs ev, string[] naslov, string uslov, params MySqlParameter[] parametri)
        {
            myClass.stranaZaStampu(ev.Graphics);
            Font printFont = new Font("Courier New", 8);
            SolidBrush myBrush = new SolidBrush(Color.Black);
            float pageWidth = myClass.paperSize == 80 ? 275 : 192;
            float top = 25;
            StringFormat StrFormat = new StringFormat { LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Center };
            StringFormat ls_left = new StringFormat { Alignment = StringAlignment.Near };
            StringFormat ls_right = new StringFormat { Alignment = StringAlignment.Far };
            // The separator is made of '=' signs. With paperSize 80 it is 80 / 2 + 10 = 50
            // characters wide, and with 58 it would be 29; centeredString pads the single '=' to
            // that width with more '='.
            string crta = GetMyClass.centeredString("=", myClass.paperSize == 80 ? myClass.paperSize / 2 + 10 : myClass.paperSize / 2, '=');

            // Each call first moves top down by 15, so the first line lands at 40, below the logo.
            // The amount, when given, is drawn right-aligned in the same box as the text. The
            // lambda shares top with the method, so lines must be drawn in print order.
            Action<string, string, StringFormat> red = (tekst, iznos, format) =>
            {
                top = top + 15;
                RectangleF r = new RectangleF(5, top, pageWidth, 15);
                ev.Graphics.DrawString(tekst, printFont, myBrush, r, format);
                if (iznos != null) ev.Graphics.DrawString(iznos, printFont, myBrush, r, ls_right);
            };

            if (myClass.paperSize == 80)
                ev.Graphics.DrawImage(Properties.Resources.logos_black, 42, 5, 200, 35);
            else
                ev.Graphics.DrawImage(Properties.Resources.logos_black, 2, 16, 200, 30);

            red(crta, null, StrFormat);
            red(myClass.firma, null, StrFormat);
            red(myClass.fAdresa.Trim(), null, StrFormat);
            red(myClass.fMesto.Trim(), null, StrFormat);
            red(crta, null, StrFormat);
            foreach (string n in naslov) red(n, null, StrFormat);
            red("Štampano: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), null, ls_left);
            red(crta, null, StrFormat);

            string[] nazivi = { "Ostali načini plaćanja: ", "Gotovinsko plaćanje: ", "Kartica: ", "Ček: ", "Virmansko plaćanje: ", "Vaučera: ", "Mob. transfer: " };
            string[] kolone = { "_Other", "_Cash", "_Card", "_Check", "_Wire_Transfer", "_Voucher", "_Mobile_Money" };
            string[,] tax_summary = new string[30, 3];

            using (MySqlConnection conn = new MySqlConnection(myClass.connStr))
            {
                conn.Open();
                red("Specifikacija prodaje", null, StrFormat);
                // For each column this produces, for example, sum(if(transactionType = 1, -_Cash,
                // _Cash)) as _Cash, so a 500 cash sale and a 200 cash refund print 300.00. The
                // caller's condition text is pasted into the query, while its values arrive only
                // through the parameters.
                string query = "select " + string.Join(", ", kolone.Select(k => "sum(if(transactionType = 1, -" + k + ", " + k + ")) as " + k)) +
                    " from racuni_view where (invoiceType = 0 or invoiceType = 4) and state = 1 and " + uslov;
                MySqlCommand cmd = new MySqlCommand(query, conn);
                foreach (MySqlParameter p in parametri) cmd.Parameters.Add(p);
                MySqlDataReader reader = cmd.ExecuteReader();
                reader.Read();
                for (int i = 0; i < kolone.Length; i++)
                    red(nazivi[i], GetMyClass.toDouble(reader[kolone[i]].ToString()).ToString("N2"), ls_left);
                reader.Close();

                red("Specifikacija izlaznog PDV-a", null, StrFormat);
                // The same command object is reused, so the caller's parameters, which were added
                // once, also serve this query.
                cmd.CommandText = "select label, sum(if(transactionType = 1, -amount, amount)) as amount from tax_view where (invoiceType = 0 or invoiceType = 4) and state = 1 and " + uslov + " group by label";
                reader = cmd.ExecuteReader();
                for (int ts = 0; reader.Read(); ts++)
                {
                    tax_summary[ts, 0] = reader["label"].ToString();
                    tax_summary[ts, 1] = reader["amount"].ToString();
                }
                reader.Close();

                reader = new MySqlCommand("select * from poreskestope order by nazivStope", conn).ExecuteReader();
                while (reader.Read())
                {
                    double ts_d = 0;
                    // When the label lookup or the conversion throws, the empty catch leaves 0.00
                    // for that rate instead of stopping the print.
                    try
                    {
                        ts_d = GetMyClass.toDouble(tax_summary[GetMyClass.seek_element(tax_summary, reader["nazivStope"].ToString()), 1]);
                    }
                    catch { }
                    red("Stopa: " + reader["nazivStope"].ToString() + " - " + reader["vrednost"].ToString() + "%", ts_d.ToString("N2"), ls_left);
                }
                reader.Close();
            }
            red(crta, null, StrFormat);
        }
    }
}
