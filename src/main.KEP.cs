/*
 * Builds the daily fiscal report on this form and records it in the KEP book. fillBox totals
 * fiscal line items for the current warehouse and day number into goods, services and turnover
 * labels, then fills the cash, card and check labels from receipt sums. makeKEP_Click reads those
 * labels back after a confirmation and inserts one kep row. The other handlers switch between the
 * report and periodic panels, dispose the form, or print a periodic report through
 * printPeriodicniIzvestaj.
 */
using MySql.Data.MySqlClient;
using Syncfusion.Windows.Forms;
using System;
using System.Data.Common;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Caffe_Kasa
{
    public partial class main : MetroForm
    {
        private void fillBox()
        {
            string date = datumIzvestaja.Text;

            using (MySqlConnection conn = new MySqlConnection(myClass.connStr))
            {
                conn.Open();
                // Grouping by roba gives one total per flag, and only isFiskal = 1 items count.
                // For example, goods 2×150 and one service at 80 return rows (300, 1) and (80, 0),
                // so promet becomes 380.
                string q = " select sum(kolicina*cena) as ukupno, roba from _stavke_racuna_roba where idMag = @idMag and dayNumber = @dayNumber and isFiskal = 1  GROUP BY roba ";
                MySqlCommand komanda = new MySqlCommand(q, conn);
                komanda.Parameters.AddWithValue("@idMag", myClass.__idMagacina);
                komanda.Parameters.AddWithValue("@dayNumber", myClass._dayNumber);

                MySqlDataReader reader = null;

                reader = komanda.ExecuteReader();

                double sumSum = 0;
                // If no rows come back, the goods and service labels keep their earlier text while
                // promet is set to "0". Rows whose roba is neither "1" nor "0" still add to the
                // turnover.
                while (reader.Read())
                {
                    if (reader["roba"].ToString() == "1")
                        robaUkupno.Text = reader["ukupno"].ToString();

                    if (reader["roba"].ToString() == "0")
                        uslugaUkupno.Text = reader["ukupno"].ToString();

                    // A conversion exception is swallowed. That row's total then stays out of
                    // promet, although its label may still show the raw text.
                    try
                    {
                        sumSum += GetMyClass.toDouble(reader["ukupno"].ToString());
                    }
                    catch
                    {

                    }
                }
                promet.Text = sumSum.ToString();
                reader.Close();

                // An aggregate without GROUP BY returns exactly one row, so a single Read is
                // enough. When no receipts match, the sums are NULL and the labels show empty
                // text.
                q = "select  sum(_Cash) as _kes, sum(_Card) as _kartica, sum(_Check) as _cek from racuni where idMag = @idMag and dayNumber = @dayNumber and state = 1";
                komanda = new MySqlCommand(q, conn);
                komanda.Parameters.AddWithValue("@idMag", myClass.__idMagacina);
                komanda.Parameters.AddWithValue("@dayNumber", myClass._dayNumber);
                reader = komanda.ExecuteReader();

                reader.Read();
                _kes.Text = reader["_kes"].ToString();
                _kartica.Text = reader["_kartica"].ToString();
                _cek.Text = reader["_cek"].ToString();

                reader.Close();

                conn.Close();

            }
        }


        //periodicni
        private void _periodicni_Click(object sender, EventArgs e)
        {
            // Docking to Fill lets the periodic panel take the form's whole client area in place
            // of the report table.
            tablePeriodicni.Dock = DockStyle.Fill;
            tablePeriodicni.Visible = true;
            tableIzvestaj.Visible = false;
        }

        private void xuiButton1_Click(object sender, EventArgs e)
        {
            // Disposing the form closes it and releases its controls.
            Dispose();
        }


        private void button2_Click(object sender, EventArgs e)
        {

            tableIzvestaj.Visible = true;
            tableDnevniReport.Visible = false;
        }

        private void makeKEP_Click(object sender, EventArgs e)
        {
            string poruka = "Upisom podataka kreira se zapis u KEP knjizi. Da li odobravate upis?";
            string naslov = "CaffeX22";
            MessageBoxButtons dugmici = MessageBoxButtons.YesNo;
            MessageBoxIcon ikona = MessageBoxIcon.Question;

            DialogResult rezultat;
            rezultat = MessageBoxAdv.Show(poruka, naslov, dugmici, ikona);

            if (rezultat == DialogResult.Yes)
            {
                using (MySqlConnection conn = new MySqlConnection(myClass.connStr))
                {
                    conn.Open();




                    // The report number is parsed first. If it fails to parse, an error is shown
                    // and the handler returns before any insert, and the using block disposes the
                    // open connection.
                    double iznos = 0;
                    try
                    {
                        iznos = GetMyClass.toDouble(brojIzvestaja.Text);
                    }
                    catch
                    {
                        MessageBoxAdv.Show("Pogrešan broj izveštaja", naslov, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // These values are taken from the labels that fillBox fills, so they reflect
                    // whatever that method last displayed.
                    double roba = GetMyClass.toDouble(robaUkupno.Text);
                    try
                    {
                        roba = GetMyClass.toDouble(robaUkupno.Text);
                    }
                    catch
                    {

                    }

                    double usluga = GetMyClass.toDouble(uslugaUkupno.Text);
                    try
                    {
                        usluga = GetMyClass.toDouble(uslugaUkupno.Text);
                    }
                    catch
                    {

                    }

                    double prom = GetMyClass.toDouble(promet.Text);
                    try
                    {
                        prom = GetMyClass.toDouble(promet.Text);
                    }
                    catch
                    {

                    }

                    // Cash, card and check are passed on as raw label text without parsing, so an
                    // empty label goes into the insert as an empty string.
                    string kes = _kes.Text;
                    string kartica = _kartica.Text;
                    string cek = _cek.Text;

                    string datum = datumIzvestaja.Text;

                    // For report number 7, the description reads " Dnevni izveštaj broj 7 IBFM: "
                    // followed by the device identifier. The same text is stored as brojDokumenta.
                    string opisKnjizenja = " Dnevni izveštaj broj " + iznos.ToString() + " IBFM: " + myClass.ibfm;

                    // MySQL converts the date text on the server using the EUR date format
                    // (day.month.year). Turnover is booked as razduzenje with zaduzenje 0, and the
                    // row is flagged roba 1.
                    string q = "insert into kep (datumKnjizenja, opisKnjizenja, zaduzenje, razduzenje, idPP, _roba, _kes, _cek, _kartica, _prometRobe, _prometUsluge, brojDokumenta) values (STR_TO_DATE(@datum, GET_FORMAT(DATE,'EUR')), @opis, @zaduzenje, @razduzenje, @idPP, @roba, @kes, @cek, @kartica, @prometRobe, @prometUsluge, @brojDokumenta)";
                    MySqlCommand komanda = new MySqlCommand(q, conn);
                    komanda.Parameters.AddWithValue("@datum", datum);
                    komanda.Parameters.AddWithValue("@opis", opisKnjizenja);
                    komanda.Parameters.AddWithValue("@zaduzenje", 0);
                    komanda.Parameters.AddWithValue("@razduzenje", prom);
                    komanda.Parameters.AddWithValue("@idPP", 0);
                    komanda.Parameters.AddWithValue("@roba", 1);
                    komanda.Parameters.AddWithValue("@kes", kes);
                    komanda.Parameters.AddWithValue("@cek", cek);
                    komanda.Parameters.AddWithValue("@kartica", kartica);
                    komanda.Parameters.AddWithValue("@prometRobe", roba);
                    komanda.Parameters.AddWithValue("@prometUsluge", usluga);
                    komanda.Parameters.AddWithValue("@brojDokumenta", opisKnjizenja);

                    MySqlDataReader reader = null;

                    // The insert runs through ExecuteReader, and the reader is closed at once. If
                    // the insert throws, the success message is not shown.
                    reader = komanda.ExecuteReader();
                    reader.Close();
                    MessageBoxAdv.Show("Slog upisan u KEP knjigu", naslov, MessageBoxButtons.OK, MessageBoxIcon.Information);

                }
                // The report table is shown again and the daily panel hidden only on the Yes path.
                tableIzvestaj.Visible = true;
                tableDnevniReport.Visible = false;

            }
        }

        private void odustani_Click(object sender, EventArgs e)
        {
            // Cancelling hides the periodic panel and brings the report table back without
            // printing.
            tablePeriodicni.Visible = false;
            tableIzvestaj.Visible = true;

        }

        private void ok_Click(object sender, EventArgs e)
        {
            string poruka = "Da li želite da uradite periodični stanja?";
            string naslov = "CaffeX22";
            MessageBoxButtons dugmici = MessageBoxButtons.YesNo;
            MessageBoxIcon ikona = MessageBoxIcon.Question;

            DialogResult rezultat;
            rezultat = MessageBoxAdv.Show(poruka, naslov, dugmici, ikona);

            if (rezultat == DialogResult.Yes)
            {
                // Print sends the job to the printer named in myClass.PrinterName. The page
                // content comes from the printPeriodicniIzvestaj PrintPage handler, and nothing is
                // printed when the user answers No.
                PrintDocument p = new PrintDocument();
                p.PrinterSettings.PrinterName = myClass.PrinterName;
                p.PrintPage += new PrintPageEventHandler(printPeriodicniIzvestaj);
                p.Print();
            }

        }
    }
}
