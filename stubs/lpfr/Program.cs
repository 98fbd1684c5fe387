// Stand-in for the L-PFR fiscal processor (a device with an HTTP API), see shared/lpfr-journal.md.
// Listens on 127.0.0.1 only and computes every answer from the request and its own configuration:
// lpfr.conf (PIN, company data, address) and stope.txt (tax labels, one "label rate name" a line), read from the
// folder given as the first argument (default: the current folder). Counters live as long as the program runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lpfr
{
    class Program
    {
        const int Sirina = 40;
        static readonly string[] TipRacuna = { "ПРОМЕТ", "ПРЕДРАЧУН", "КОПИЈА", "ОБУКА", "АВАНС" };
        static readonly string[] TipTransakcije = { "ПРОДАЈА", "РЕФУНДАЦИЈА" };
        static readonly string[] NacinPlacanja = { "Друго безготовинско плаћање", "Готовина", "Платна картица", "Чек", "Пренос на рачун", "Ваучер", "Инстант плаћање" };
        static readonly NumberFormatInfo Broj = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "." };

        static Dictionary<string, string> conf;
        static Dictionary<string, (double stopa, string naziv)> stope = new Dictionary<string, (double, string)>();
        static bool pinUnet;
        static int ukupniBrojac;
        static Dictionary<string, int> brojaci = new Dictionary<string, int>();

        static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : ".";
            conf = File.ReadAllLines(Path.Combine(folder, "lpfr.conf")).Where(l => l.Contains("="))
                .ToDictionary(l => l.Substring(0, l.IndexOf('=')).Trim(), l => l.Substring(l.IndexOf('=') + 1).Trim());
            foreach (string red in File.ReadAllLines(Path.Combine(folder, "stope.txt")))
            {
                string[] d = red.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (d.Length == 3) stope[d[0]] = (Decimal(d[1]), d[2]);
            }

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(conf["prefix"]);
            listener.Start();
            Console.WriteLine("L-PFR stand-in on " + conf["prefix"]);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                int status = 200;
                string odgovor;
                try
                {
                    string telo = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    string putanja = ctx.Request.Url.AbsolutePath.TrimEnd('/');
                    if (putanja.EndsWith("/pin"))
                        odgovor = Pin(JsonConvert.DeserializeObject<string>(telo));
                    else if (putanja.EndsWith("/invoices"))
                        odgovor = Racun(JObject.Parse(telo)).ToString(Formatting.None);
                    else { status = 404; odgovor = "\"not found\""; }
                }
                catch (Exception ex) { status = 400; odgovor = JsonConvert.SerializeObject(ex.Message); }

                byte[] bajtovi = Encoding.UTF8.GetBytes(odgovor);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.OutputStream.Write(bajtovi, 0, bajtovi.Length);
                ctx.Response.Close();
            }
        }

        static string Pin(string pin)
        {
            pinUnet = pin == conf["pin"];
            return JsonConvert.SerializeObject(pinUnet ? "0100" : "2400");
        }

        static double Decimal(object broj) => double.Parse(broj.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
        static string Iznos(double broj) => broj.ToString("#,##0.00", Broj);

        static JObject Racun(JObject zahtev)
        {
            if (!pinUnet) throw new InvalidOperationException("1500: PIN nije unet");

            int tip = (int)zahtev["invoiceType"], transakcija = (int)zahtev["transactionType"];
            var stavke = zahtev["items"].Select(s => new
            {
                naziv = (string)s["name"],
                kolicina = Decimal(s["quantity"]),
                cena = Decimal(s["unitPrice"]),
                ukupno = Decimal(s["totalAmount"]),
                oznaka = (string)s["labels"][0]
            }).ToList();
            foreach (var s in stavke)
                if (!stope.ContainsKey(s.oznaka)) throw new InvalidOperationException("2310: nepoznata poreska oznaka " + s.oznaka);

            double ukupno = Math.Round(stavke.Sum(s => s.ukupno), 2);
            var porezi = stavke.GroupBy(s => s.oznaka).Select(g => new
            {
                oznaka = g.Key,
                stopa = stope[g.Key].stopa,
                naziv = stope[g.Key].naziv,
                iznos = Math.Round(g.Sum(s => s.ukupno) * stope[g.Key].stopa / (100 + stope[g.Key].stopa), 2)
            }).ToList();

            ukupniBrojac++;
            string ekstenzija = TipRacuna[tip].Substring(0, 1) + TipTransakcije[transakcija].Substring(0, 1);
            brojaci.TryGetValue(ekstenzija, out int brojTipa);
            brojaci[ekstenzija] = ++brojTipa;

            DateTime sada = DateTime.Now;
            string brojRacuna = conf["requestedBy"] + "-" + conf["signedBy"] + "-" + ukupniBrojac;
            string brojac = brojTipa + "/" + ukupniBrojac + ekstenzija;
            string url = conf["prefix"] + "v/?vl=" + Uri.EscapeDataString(brojRacuna);

            // The signature here is only a SHA-256 hash of the invoice number, time, total and
            // request, whereas the real L-PFR signs with its secure element. verificationQRCode
            // here is Base64 of the URL text, whereas the real one is a Base64 GIF image of the QR
            // code.
            JObject odgovor = new JObject
            {
                ["requestedBy"] = conf["requestedBy"],
                ["signedBy"] = conf["signedBy"],
                ["sdcDateTime"] = sada.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz", CultureInfo.InvariantCulture),
                ["invoiceCounter"] = brojac,
                ["invoiceCounterExtension"] = ekstenzija,
                ["invoiceNumber"] = brojRacuna,
                ["totalCounter"] = ukupniBrojac,
                ["transactionTypeCounter"] = brojTipa,
                ["totalAmount"] = ukupno,
                ["taxItems"] = new JArray(porezi.Select(p => new JObject
                {
                    ["categoryType"] = 0, ["label"] = p.oznaka, ["amount"] = p.iznos, ["rate"] = p.stopa, ["categoryName"] = p.naziv
                })),
                ["verificationUrl"] = url,
                ["verificationQRCode"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(url)),
                ["messages"] = "Успешно",
                ["signature"] = Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(brojRacuna + "|" + sada.ToString("o") + "|" + ukupno.ToString(CultureInfo.InvariantCulture) + "|" + zahtev.ToString(Formatting.None)))),
                ["businessName"] = conf["businessName"],
                ["tin"] = conf["tin"],
                ["locationName"] = conf["locationName"],
                ["address"] = conf["address"],
                ["district"] = conf["district"],
                ["mrc"] = conf["mrc"],
                ["taxGroupRevision"] = conf["taxGroupRevision"]
            };
            if ((int?)zahtev["options"]?["OmitTextualRepresentation"] == 1) return odgovor;

            // zurnal: 40 kolona, redovi spojeni sa "\r\n"
            bool fiskalni = tip == 0 || tip == 4;
            string naslov = fiskalni ? "ФИСКАЛНИ РАЧУН" : "ОВО НИЈЕ ФИСКАЛНИ РАЧУН";
            List<string> z = new List<string> { Centar(naslov, '='), Red("ПИБ:", conf["tin"]), Red("Предузеће:", conf["businessName"]),
                Red("Место продаје:", conf["locationName"]), Red("Адреса:", conf["address"]), Red("Општина:", conf["district"]),
                Red("Касир:", (string)zahtev["cashier"]) };
            if (!string.IsNullOrEmpty((string)zahtev["buyerId"])) z.Add(Red("ИД купца:", (string)zahtev["buyerId"]));
            z.Add(Red("ЕСИР број:", (string)zahtev["invoiceNumber"] ?? ""));
            z.Add(Red("ЕСИР време:", sada.ToString("dd.MM.yyyy. HH:mm:ss")));
            z.Add(Centar(TipRacuna[tip] + " " + TipTransakcije[transakcija], '-'));
            z.Add("Артикли");
            z.Add(new string('=', Sirina));
            z.Add("Назив   Цена         Кол.         Укупно");
            foreach (var s in stavke)
            {
                z.Add(s.naziv + " (" + s.oznaka + ")");
                z.Add(Iznos(s.cena).PadLeft(16) + s.kolicina.ToString("0.###", Broj).PadLeft(10) + Iznos(s.ukupno).PadLeft(14));
            }
            z.Add(new string('-', Sirina));
            z.Add(Red("Укупан износ:", Iznos(ukupno)));
            foreach (JToken p in zahtev["payment"])
                z.Add(Red(NacinPlacanja[(int)p["paymentType"]] + ":", Iznos(Decimal(p["Amount"]))));
            z.Add(new string('=', Sirina));
            if (!fiskalni)
            {
                z.Add(Centar("ОВО НИЈЕ ФИСКАЛНИ РАЧУН", ' '));
                z.Add(new string('=', Sirina));
            }
            z.Add("Ознака       Име      Стопа        Порез");
            foreach (var p in porezi)
                z.Add(p.oznaka.PadRight(12) + p.naziv.PadRight(9) + " " + (Iznos(p.stopa) + "%").PadRight(7) + Iznos(p.iznos).PadLeft(11));
            z.Add(new string('-', Sirina));
            z.Add(Red("Укупан износ пореза:", Iznos(porezi.Sum(p => p.iznos))));
            z.Add(new string('=', Sirina));
            z.Add(Red("ПФР време:", sada.ToString("dd.MM.yyyy. HH:mm:ss")));
            z.Add(Red("ПФР број рачуна:", brojRacuna));
            z.Add(Red("Бројач рачуна:", brojac));
            z.Add(new string('=', Sirina));
            z.Add(Centar(fiskalni ? "КРАЈ ФИСКАЛНОГ РАЧУНА" : "ОВО НИЈЕ ФИСКАЛНИ РАЧУН", '='));
            odgovor["journal"] = string.Join("\r\n", z);
            return odgovor;
        }

        // oznaka levo, vrednost desno, najmanje cetiri razmaka izmedju
        static string Red(string oznaka, string vrednost) => oznaka + vrednost.PadLeft(Math.Max(Sirina - oznaka.Length, vrednost.Length + 4));

        static string Centar(string tekst, char znak)
        {
            tekst = " " + tekst + " ";
            int levo = Math.Max(0, (Sirina - tekst.Length) / 2);
            return new string(znak, levo) + tekst + new string(znak, Math.Max(0, Sirina - tekst.Length - levo));
        }
    }
}
