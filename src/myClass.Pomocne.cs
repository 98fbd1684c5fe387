/*
 * Helpers of myClass: loading settings from appSettings, reading numbers written with either a
 * comma or a dot, small lookups, a printing adjustment for Mono, and recomputing one article's
 * stock row. _calculateStock opens its connection with the connStr that getDBParam reads.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using MySql.Data.MySqlClient;

namespace Caffe_Kasa
{
    partial class myClass
    {
        // podesavanja iz App.config (appSettings), kljucevi se zovu kao polja koja pune
        public void getDBParam()
        {
            NameValueCollection param = ConfigurationManager.AppSettings;
            connStr = param["connStr"];
            path_api = param["path_api"];
            path_pin = param["path_pin"];
            pin = param["pin"];
            PrinterName = param["PrinterName"];
            __bossPrint = param["__bossPrint"];
            paperSize = toInt(param["paperSize"]);
            __idMagacina = toDouble(param["__idMagacina"]);
            _computer_id = param["_computer_id"];
            firma = param["firma"];
            fAdresa = param["fAdresa"];
            fMesto = param["fMesto"];
            ibfm = param["ibfm"];
            // bool.Parse throws when this key is missing or holds anything other than true or
            // false.
            activeProcessCheck = bool.Parse(param["activeProcessCheck"]);
            activeProcessName = param["activeProcessName"];
            activeProcessPath = param["activeProcessPath"];
            training = toInt(param["training"]);
        }

        public double toDouble(string broj)
        {
            // The comma becomes the decimal point, so "12,5" reads as 12.5. A value that also has
            // a grouping dot, such as "1.234,5", becomes "1.234.5", and Parse throws.
            broj = (broj ?? "").Trim().Replace(',', '.');
            if (broj.Length == 0) return 0;
            return double.Parse(broj, CultureInfo.InvariantCulture);
        }

        public int toInt(string broj)
        {
            // The cast truncates toward zero, so "2,9" gives 2.
            return (int)toDouble(broj);
        }

        public int seekEleInArr(string[] niz, string tekst)
        {
            for (int i = 0; i < niz.Length; i++)
            {
                if (niz[i] != null && niz[i].Contains(tekst)) return i;
            }
            return -1;
        }

        // Mono (libgdiplus) na stampacu crta u tackama, a tekst u pravougaoniku odseca u jedinicama ekrana,
        // pa se taj tekst ne vidi; u tackama se oboje slaze. Pod .NET-om strana ostaje kakva jeste.
        public static void stranaZaStampu(Graphics g)
        {
            if (Type.GetType("Mono.Runtime") != null) g.PageUnit = GraphicsUnit.Point;
        }

        public bool IsProcessOpen(string name)
        {
            return Process.GetProcessesByName(name).Length > 0;
        }

        // zalihe artikla u magacinu: izlaz iz fiskalizovanih, nestorniranih stavki racuna i normativa, stanje = ulaz - izlaz
        public void _calculateStock(string idArt, string idMag, int low_stock)
        {
            using (MySqlConnection conn = new MySqlConnection(connStr))
            {
                conn.Open();
                // The insert ignore makes sure a row exists for the update to change. In a
                // single-table update MySQL assigns the SET list left to right, so stanje uses the
                // new izlaz: with ulaz 100 and 2 sold, stanje becomes 98.
                string sql = "insert ignore into zalihe (idArt, idMag) values (@idArt, @idMag); " +
                    "update zalihe set izlaz = (select ifnull(sum(kolicina), 0) from stracuni where idArt = @idArt and _skinutiSa = @idMag and isFiskal = 1 and storno = 0) " +
                    "+ (select ifnull(sum(kolicina), 0) from stracuna_normativ where idArt = @idArt and idMag = @idMag and isFiskal = 1 and storno = 0), " +
                    "stanje = ulaz - izlaz where idArt = @idArt and idMag = @idMag";
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@idArt", idArt);
                cmd.Parameters.AddWithValue("@idMag", idMag);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
