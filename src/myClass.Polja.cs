/*
 * Holds the program's shared settings and session values as public static fields of the partial
 * myClass. Every part of the program therefore reads and writes one copy per process. Each field
 * starts as an empty string, a zero or a small default, and nothing in this part changes them
 * later.
 */
using MySql.Data.MySqlClient;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Windows.Forms;

#pragma warning disable // 168, 219, 414

namespace Caffe_Kasa
{
    internal partial class myClass
    {
        /// <summary>
        /// Starts empty. Code that needs it must assign it first, because no value is set here.
        /// </summary>
        public static string connStr = "";
        public static string to_folder = "";
        public static string from_folder = "";
        public static string activeProcessName = "";
        public static string activeProcessPath = "";
        public static bool activeProcessCheck = true;
        /// <summary>
        /// These identifier-like values are doubles, not ints. __TipKase starts at 1, while both
        /// ids start at 0.
        /// </summary>
        public static double __TipKase = 1d;
        public static double __idCenovnika = 0d;
        public static double __idMagacina = 0d;
        public static string tmpFolder = "";
        public static string _Title = "";
        public static string __nazivMagacina = "";
        public static string __nazivCenovnika = "";
        public static string __nazivKujne = "";
        public static string __bossPrint = "";
        public static string __firsPrint = "";
        public static string __secundePrint = "";
        public static string __printFak = "";
        public static string _computer_id = "";
        public static double _dayNumber = 0d;
        /// <summary>
        /// Being static, this keeps one value for the whole process rather than one per form or
        /// instance.
        /// </summary>
        public static int __level = 0;
        // **EFaktura
        public static string firma = "";
        public static string adresa = "";
        public static string ibfm = "";
        public static string prepis_api = "";
        public static string server_api = "";
        public static string prenos_api = "";
        public static string faktura_api = "";
        public static string stampa_fakture = "";


        // **********************************
        public static int ___prvi = 0;
        /// <summary>
        /// Unlike the int counters around it, this is a double, and it starts at 40.
        /// </summary>
        public static double __table = 40d;
        public static int ___deljenjeStola = 0;
        public static int ___prenosDeljenja = 0;
        public static int ___prenosNakonobara = 0;
        public static int collCount = 0;
        public static int rowCount = 0;
        /// <summary>
        /// These three start at 1, unlike ___prvi and ___deljenjeStola, which start at 0.
        /// </summary>
        public static int printKitchenDuplicate = 1;
        public static int eraseOrder = 1;
        public static int noF = 1;
        public static int stornoAll = 0;          // cela smena ili cela faktura za storno
        public static int smena = 0;          // cela smena ili cela faktura za storno
        public static int back_to_table = 1;  // Prebacivanje porudzbine sa stola na kase
        public static string PrinterName = "";
        /// <summary>
        /// paperSize starts at 80 and _fonts at 12. Any code can overwrite either at any time.
        /// </summary>
        public static int paperSize = 80;
        public static int _fonts = 12;
        public static string path_api = "";
        public static string path_pin = "";
        public static string pin = "";
        public static string tRacun = "";
        public static string fAdresa = "";
        public static string fMesto = "";

        public static string __idKonobar = "";


        // ** Training
        public static int training = 0;
        /// <summary>
        /// training starts at 0 and production at 1. They are separate ints, so nothing here keeps
        /// both from being set together.
        /// </summary>
        public static int production = 1;
    }
}
