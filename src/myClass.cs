/*
 * Helpers on the partial myClass that each open their own MySQL connection from connStr, run one
 * query and return a plain value. They rebuild a scratch table named after _computer_id, read the
 * next order number from tmp_racuni, and look up a waiter's name, a business day's date and a
 * partner's tax prefix. They also collect a table's pending lines into Invoice.Item objects
 * grouped per article. Two pure string helpers format amounts with a comma separator and pad a
 * dash-separated reference into a fixed layout.
 */
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using Cyrillic.Convert;
using static Caffe_Kasa.myClass;

namespace Caffe_Kasa
{
    partial class myClass
    {
        /// <summary>
        /// Drops and recreates a table named by _computer_id, so any rows already in it are lost.
        /// Doubling backticks keeps the name from closing the quoted identifier, and a null id
        /// becomes an empty name. The batch is run through ExecuteReader only for its side effects,
        /// and the reader is closed before the connection is disposed.
        /// </summary>
        public void _createTempTable()
        {
            using (MySqlConnection conn = new MySqlConnection(connStr))
            {
                conn.Open();
                var s1 = String.Format("DROP  TABLE IF EXISTS `{0}`; CREATE TABLE `{0}` (`id` int(11) NOT NULL AUTO_INCREMENT, `barCode` int(11) DEFAULT NULL, `naziv` char(120) DEFAULT NULL, `kolicina` double(15,3) DEFAULT NULL, `porez` int(11) DEFAULT NULL, `cena` double(15,2) DEFAULT NULL," +
                    "`ukupno` double(15,2) DEFAULT NULL,`porezProc` int(11) DEFAULT NULL,`idArt` int(11) DEFAULT NULL,`isPrint` int(11) DEFAULT '0',`idKonobara` int(11) NOT NULL,`nOrder` int(15) DEFAULT NULL,`brojStola` int(5) DEFAULT NULL,`idMagacina` int(5) DEFAULT NULL,`idPP` int(11) DEFAULT NULL,`_order` int(11) DEFAULT NULL,`_subTable` int(1) DEFAULT '0', `kolicinaSec` double(15,3) DEFAULT NULL,   `_skinutiSa` int(11) DEFAULT NULL, PRIMARY KEY (`id`) USING BTREE) ENGINE=InnoDB AUTO_INCREMENT=21 DEFAULT CHARSET=utf8 ROW_FORMAT=DYNAMIC;", (_computer_id ?? "").Replace("`", "``"));

                MySqlCommand cmd1 = new MySqlCommand(s1, conn);
                MySqlDataReader reader1 = cmd1.ExecuteReader();
                reader1.Close();
            }
        }

        /// <summary>
        /// Returns the highest _order in tmp_racuni plus one, as text.
        /// </summary>
        public string tmpBrojNarudzbenice()
        {
            string orderNumber;
            using (MySqlConnection conn = new MySqlConnection(connStr))
            {
                conn.Open();
                string sql = "select * from tmp_racuni  order by _order desc limit 1";
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                MySqlDataReader rdr = cmd.ExecuteReader();
                // On an empty table Read finds no row and the indexer below throws. The catch then
                // leaves the result at 0, so the first order number is "0", not "1".
                rdr.Read();
                double _orderNumber = 0;

                try
                {
                    _orderNumber = toDouble(rdr["_order"].ToString()) + 1;
                }
                catch { }
                rdr.Close();
                orderNumber = _orderNumber.ToString();
            }
            return orderNumber;
        }


        /// <summary>
        /// Returns first name, surname and nickname joined by single spaces.
        /// </summary>
        public string imeKonobara(string __id)
        {
            string _imeKonobara;
            using (MySqlConnection conn = new MySqlConnection(connStr))
            {
                conn.Open();
                string sql = "select * from _konobari where id = @id";
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@id", __id);
                MySqlDataReader rdr = cmd.ExecuteReader();
                // There is no guard here, so an unknown id makes the indexer throw and the
                // exception reaches the caller.
                rdr.Read();

                _imeKonobara = rdr["ime"].ToString() + " " + rdr["prezime"].ToString() + " "+ rdr["nadimak"].ToString();
                rdr.Close();
            }
            return _imeKonobara;
        }

        /// <summary>
        /// Formats with a comma and no thousands grouping. For example, 3 gives "3,00" and -2.25
        /// gives "-2,25", since the sign stays on the whole part and Abs strips it from the
        /// fraction. The fraction keeps only its significant digits, so 12.5 gives "12,5".
        /// </summary>
        public string toStr(double num)
        {
            string ret = "0";
            num = Math.Round(num, 2);
            // The difference is rounded again because subtraction leaves binary noise. For
            // example, 12.34 - 12 is slightly under 0.34.
            double fractional = Math.Round(num - Math.Truncate(num), 2);
            ret = (num - fractional).ToString();
            if (fractional != 0)
            {
                // Substring(2) drops the leading "0" and separator of the fraction's text.
                ret = ret + "," + Math.Abs(fractional).ToString().Substring(2);
            }
            else
            {
                ret = ret + ",00";
            }
            return ret;
        }

        /// <summary>
        /// Takes the first three characters and the text between the first and last '-',
        /// left-padded with zeros to 13 characters. It then appends everything after the last '-'.
        /// For example, "097-123-45" gives "097" + "0000000000123" + "45".
        /// </summary>
        public String toModel97(string broj)
        {
            string modelBroj = "";
            string brojModela97 = "";
            string pozivNaBroj = "";
            string idPP = "";

            try
            {
                brojModela97 = broj.Substring(0, 3);
                int startIndex = broj.IndexOf("-") + "-".Length;
                int endtIndex = broj.LastIndexOf("-");
                pozivNaBroj = broj.Substring(startIndex, endtIndex - startIndex);
                idPP = broj.Substring(endtIndex + 1);


                pozivNaBroj = pozivNaBroj.PadLeft(13, '0');
                modelBroj = brojModela97 + pozivNaBroj + idPP;
            }
            catch { }

            return modelBroj;
        }

        /// <summary>
        /// Returns the _datum already stored for the current _dayNumber field. sdcDateTime is only
        /// used when no stored date exists.
        /// </summary>
        public string _DayDate(string sdcDateTime)
        {
            string _datumRada = "";

            using (MySqlConnection conn = new MySqlConnection(connStr))
            {
                String sql = "";

                conn.Open();
                sql = "select * from racuni where dayNumber = @dayNumber and _datum IS NOT NULL limit 1";

                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@dayNumber", _dayNumber);
                MySqlDataReader rdr = null;

                rdr = cmd.ExecuteReader();
                rdr.Read();

                try
                {
                    _datumRada = rdr["_datum"].ToString();
                }
                catch
                {
                    // The fallback cuts characters 0-3, 5-6 and 8-9, so input shaped like
                    // "YYYY-MM-DD..." becomes "YYYYMMDD". Input shorter than ten characters throws
                    // out of this catch.
                    _datumRada = sdcDateTime.Substring(0, 4) + sdcDateTime.Substring(5, 2) + sdcDateTime.Substring(8, 2);
                }

                rdr.Close();

                // A row whose _datum is stored as an empty string also falls back to sdcDateTime.
                if (_datumRada.Length == 0)
                {
                    _datumRada = sdcDateTime.Substring(0, 4) + sdcDateTime.Substring(5, 2) + sdcDateTime.Substring(8, 2);
                }
            }
            return _datumRada;
        }

        /// <summary>
        /// Builds a coded tax identifier from the pp_view row. The result is "12:pib:jbkjs" when
        /// jbkjs is set, "10:pib" when oznaka is RS, and "40:pib" otherwise. It returns "" when no
        /// row matches.
        /// </summary>
        public string seekPibPP(string _id_pp)
        {
            string prefix = "";

            using (MySqlConnection conn = new MySqlConnection(connStr))
            {
                String sql = "";

                conn.Open();
                sql = "SELECT * FROM pp_view where id = @id ";

                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@id", _id_pp);
                MySqlDataReader rdr = null;

                rdr = cmd.ExecuteReader();
                rdr.Read();

                try
                {
                    string oznaka = rdr["oznaka"].ToString().Trim().ToUpper();
                    string jbkjs = rdr["jbkjs"].ToString().Trim();

                    prefix = rdr["pib"].ToString().Trim();
                    if (jbkjs.Length > 0)
                    {
                        prefix = "12:" + prefix + ":" + jbkjs;
                    }
                    else
                    {
                        if (oznaka == "RS")
                        {
                            prefix = "10:" + prefix;
                        }

                        if (oznaka != "RS")
                        {
                            prefix = "40:" + prefix;
                        }
                    }
                 }
                catch
                {
                }

                rdr.Close();
                conn.Close();
            }
            return prefix;
        }

        /// <summary>
        /// Returns one item per article for the given store, table and waiter. Quantities and
        /// totals are summed across all matching lines.
        /// </summary>
        private List<Invoice.Item> invoice_item(string idMagacina, string brojStola, string idKonobara, double subTable = 0)
        {
            var z = new List<Invoice.Item>();
            using (MySqlConnection conn = new MySqlConnection(connStr))
            {
                string sql = "";
                conn.Open();
                // A subTable of 0 means every sub-table of the table. Any other value restricts
                // the query to that sub-table.
                if (subTable == 0)
                {
                    sql = " SELECT *, sum(kolicina) as _kolicina, sum(kolicina*cena) as _ukupno  FROM  tmp_racuni_view where idMagacina = @idMagacina and  brojStola = @brojStola and idKonobara = @idKonobara group by idArt";
                }
                else
                {
                    sql = " SELECT *, sum(kolicina) as _kolicina, sum(kolicina*cena) as _ukupno  FROM  tmp_racuni_view where idMagacina = @idMagacina and  brojStola = @brojStola and idKonobara = @idKonobara and _subTable = @subTable group by idArt";
                }

                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@idMagacina", idMagacina);
                cmd.Parameters.AddWithValue("@brojStola", brojStola);
                cmd.Parameters.AddWithValue("@idKonobara", idKonobara);
                // The parameter is added only when the chosen SQL contains the @subTable
                // placeholder.
                if (subTable != 0)
                {
                    cmd.Parameters.AddWithValue("@subTable", subTable);
                }
                MySqlDataReader rdr = null;

                rdr = cmd.ExecuteReader();
                Cursor.Current = Cursors.WaitCursor;
                while (rdr.Read())
                {
                    string stop = rdr["nazivStope"].ToString();
                    // The tax label is converted to Cyrillic before the empty check. An article
                    // without a rate name gets the label "A".
                    stop = stop.ToSerbianCyrilic();
                    // The summed quantity is rounded to three decimals, which matches the
                    // precision of the kolicina column.
                    double _kol = Math.Round(toDouble(rdr["_kolicina"].ToString()), 3);

                    if (stop.Length == 0) stop = "A";
                    z.Add(new Invoice.Item
                    {
                        name = rdr["naziv"].ToString(), 
                        quantity = _kol.ToString(), 
                        labels = new string[] { stop }, 
                        unitPrice = rdr["cena"].ToString(), 
                        totalAmount = rdr["_ukupno"].ToString()
                    });
                }
                rdr.Close();
                conn.Close();
            }
            return z;
        }



    }
}
