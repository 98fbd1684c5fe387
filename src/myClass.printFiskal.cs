/*
 * Closes a table's bill through a fiscal service and records the outcome. The method first checks
 * that the payment split matches the total. It then starts a configured external process if it is
 * not running, and builds an Invoice from the cashier, the buyer, the payments and the items
 * returned by invoice_item. It sends the JSON to path_api. Only when the response carries an
 * sdcDateTime does it write the result to the racuni and taxItems tables, print by invoice type
 * and call mark_invoiceItems, in that order. It also stores verificationUrl, verificationQRCode
 * and journal from the response in class fields.
 */
using System;
using System.Collections.Generic; //za listu
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Diagnostics;
using System.Media;
using System.Threading;
////////////////////////////////
using MySql.Data.MySqlClient;
/////////////////////////////////
using System.Net.Http;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Unicode;
////////////////////////////////
using QRCoder;

using Newtonsoft.Json;

namespace Caffe_Kasa
{
    partial class myClass
    {
        /***************************************************************
       * 
       * PRINTANJE KOMPLETNOG RAČUNA
       * 
       ***************************************************************/
        public bool printFiskal(string idKonobara, string brojStola, string idMagacina, double subTable, double _Cash, double _Card, double _Check, double _Wire_Transfer, double _Mobile_Money, double _sum, double __idRacunaF, int _id_pp = 0, int _invoiceType = 0, int transactionType = 0)
        {
            // result starts true and becomes false on a payment mismatch or when the fiscal
            // response is not accepted; the caller gets this flag back.
            bool result = true;
            // The split must equal the total to two decimals, so float noise is ignored: total
            // 10.00 with cash 6.004 and card 3.996 rounds the difference to 0 and passes, but a
            // 0.01 shortfall fails.
            if (Math.Round(_sum - (_Cash + _Card + _Check + _Wire_Transfer + _Mobile_Money), 2) != 0)
            {
                result = false;
                Syncfusion.Windows.Forms.MessageBoxAdv.Show("Nedovoljno novca u načinima plaćanja za zatvaranje računa!", "CaffeX22", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            if (result)
            {
                // Starts activeProcessPath only when the check is enabled and no process named
                // activeProcessName is found.
                if (activeProcessCheck)
                {
                    if (!IsProcessOpen(activeProcessName))
                    {
                        Process.Start(activeProcessPath);
                        // Polls every 500 ms and gives up after 21 sleeps (about 10.5 seconds);
                        // the method continues either way and does not report a failed start.
                        int c = 0;
                        while (true)
                        {
                            Thread.Sleep(500);
                            c++;
                            //provera da li je proces pokrenut.
                            if (IsProcessOpen(activeProcessName) || c > 20) break;
                        }
                    }
                }

                Invoice invoice = new Invoice();
                invoice.invoiceNumber = "1124/1.1";
                // The cashier name is looked up from the waiter id passed in.
                invoice.cashier = imeKonobara(idKonobara);
                // Training mode overrides the caller's type with 3. That value then drives the
                // JSON, the stored invoiceType and the test print branch below.
                if (training == 1) _invoiceType = 3;
                invoice.invoiceType = _invoiceType;
                invoice.transactionType = transactionType;
                // A buyer id is set only for a positive _id_pp; the default 0 leaves buyerId
                // unset.
                if (_id_pp > 0) invoice.buyerId = seekPibPP(_id_pp.ToString());

                // Copies of the amounts are kept because the fallback below may change cash, and
                // these adjusted values are the ones saved to the database.
                double _Cash2 = _Cash;
                double _Card2 = _Card;
                double _Check2 = _Check;
                double _Wire_Transfer2 = _Wire_Transfer;
                double _Mobile_Money2 = _Mobile_Money;
                // For any type other than 4, an all-zero split is replaced by the whole sum as
                // cash.
                if (_invoiceType != 4)
                {
                    if (_Cash2 == 0 && _Card2 == 0 && _Check2 == 0 && _Wire_Transfer2 == 0 && _Mobile_Money2 == 0)
                        _Cash2 = _sum;
                }
                // Only non-zero amounts become payment entries, each tagged with the code listed
                // below. Mobile money uses 6, and code 5 is never produced here.
                invoice.payment = new List<Invoice.Payment>();
                if (_Cash2 != 0) invoice.payment.Add(new Invoice.Payment { Amount = _Cash2.ToString(), paymentType = 1 });
                if (_Card2 != 0) invoice.payment.Add(new Invoice.Payment { Amount = _Card2.ToString(), paymentType = 2 });
                if (_Check2 != 0) invoice.payment.Add(new Invoice.Payment { Amount = _Check2.ToString(), paymentType = 3 });
                if (_Wire_Transfer2 != 0) invoice.payment.Add(new Invoice.Payment { Amount = _Wire_Transfer2.ToString(), paymentType = 4 });
                if (_Mobile_Money2 != 0) invoice.payment.Add(new Invoice.Payment { Amount = _Mobile_Money2.ToString(), paymentType = 6 });

                /**************************************************************
                 * 
                 * paymentType:
                 * 0 - transakcioni račun
                 * 1 - gotovina
                 * 2 - kartica
                 * 3 - čekovi
                 * 4 - uplata sa računa
                 * 5 - isplata na račun
                 * 6 - mobilni novac
                 */
                // novi račun

                Invoice.Options options_inv = new Invoice.Options();
                options_inv.OmitQRCodeGen = 1;   //Varijabla omitQRCodeGen određuje da li javni IoT servis treba 
                                                 //samostalno da generiše QR kod ukoliko ne može da dobije rezultate
                                                 //od eksternog API-ja. [1. Ne generiše samostalno; 2. Generiše samostalno]
                options_inv.OmitTextualRepresentation = 0; //Varijabla omitTextualRepresentation određuje da li račun treba da sadrži
                                                        //tekstualni prikaz i QR kod. 0- SADRŽI 1- NE SADRŽI
                invoice.options = options_inv;



                /***  PODACI O STAVKAMA U RAČUNU  ***/
                List<Invoice.Item> invItems;
                // Items come from the table, sub-table, waiter and warehouse identifiers. The same
                // four values are passed to mark_invoiceItems after success.
                invItems = invoice_item(idMagacina, brojStola, idKonobara, subTable);
                invoice.items = invItems;
                /***  SERIJALIZACIJA U JSON FORMAT  ***/
                string json = System.Text.Json.JsonSerializer.Serialize(invoice, new System.Text.Json.JsonSerializerOptions { Encoder = JavaScriptEncoder.Create(UnicodeRanges.All) });
                /***  SLANJE PODATAKA NA FISKALNU KASU  ***/
                sendPIN();
                // Stays false unless the response exposes sdcDateTime.
                bool checkInvoiceResult = false;
                /***  SLANJE API.JSON  ***/
                dynamic invoiceResponse = sendDataToSrvPOST(json, path_api);
                // The response is dynamic, so a missing member or a null response throws on
                // access; the empty catch turns that into a failed invoice instead of an
                // exception.
                try { if (invoiceResponse.sdcDateTime != null) { checkInvoiceResult = true; } } catch { }
                // A rejected invoice skips the database write, printing and item marking, and the
                // method returns false.
                result = checkInvoiceResult;
                // Everything below relies on sdcDateTime having the fixed layout MM/dd/yyyy
                // HH:mm:ss, because it is cut by position.
                if (checkInvoiceResult)
                {
                    string datum = invoiceResponse.sdcDateTime;
                    // Reorders to yyyy-MM-ddTHH:mm:ss+01:00: year from index 6, month from 0, day
                    // from 3, time from 11. The +01:00 offset is appended as a fixed string.
                    datum = datum.Substring(6, 4) + "-" + datum.Substring(0, 2) + "-" + datum.Substring(3, 2) + "T" + datum.Substring(11, 8) + "+01:00";
                    // From the reformatted value this builds MM.dd.yyyyTHH:mm:ss+01:00.
                    string datum_za_print = datum.Substring(5, 2) + "." + datum.Substring(8, 2) + "." + datum.Substring(0, 4) + "T" + datum.Substring(11, 8) + "+01:00";
                    string deviceSerialNumber = invoiceResponse.requestedBy;
                    // invoiceCounter and invoiceCounterExtension are read as strings from the
                    // dynamic response.
                    string invoiceNumber = invoiceResponse.invoiceCounter; //BROJ RACUNA ZA NAS
                    string invoiceNumberNotFinal = invoiceResponse.invoiceCounterExtension; //BROJ RACUNA ZA NJIH
                    // This is the value stored in racuni.invoiceNumber.
                    string invoiceReference = invoiceResponse.invoiceNumber;
                    var _taxItems = invoiceResponse.taxItems;
                    // These three class fields are overwritten on every successful invoice.
                    verificationUrl = invoiceResponse.verificationUrl;
                    verificationQRCode = invoiceResponse.verificationQRCode;
                    string messages = invoiceResponse.messages;
                    string signedBy = invoiceResponse.signedBy;
                    string signature = invoiceResponse.signature;
                    string totalCounter = invoiceResponse.totalCounter;
                    string transactionTypeCounter = invoiceResponse.transactionTypeCounter;
                    string totalAmount = invoiceResponse.totalAmount;
                    string taxGroupRevision = invoiceResponse.taxGroupRevision;
                    string businessName = invoiceResponse.businessName;
                    string tin = invoiceResponse.tin;
                    string locationName = invoiceResponse.locationName;
                    string address = invoiceResponse.address;
                    string district = invoiceResponse.district;
                    string mrc = invoiceResponse.mrc;
                    string ordinalNumber = invoiceResponse.Ordinal_Number;
                    journal = invoiceResponse.journal;

                    /***  SLANJE PODATAKA U BAZU ***/
                    using (MySqlConnection conn = new MySqlConnection(connStr))
                    {
                        // The update and all tax inserts run as one batched command on this
                        // connection, followed by a commit.
                        conn.Open();
                        MySqlTransaction _myTranss = conn.BeginTransaction();
                        // Produces yyyyMMdd for the _datum column from the reformatted date.
                        string sdcDate = datum.Substring(0, 4) + datum.Substring(5, 2) + datum.Substring(8, 2);

                        //UPIT ZA RAČUN
                        string queryString = "update racuni set  ukupno = @ukupno, _Cash=@cash, _Card=@card, _Check=@check, _Wire_Transfer=@wireTransfer, _Mobile_Money=@mobileMoney, _Voucher=0, _Other=0, state = 1, _datum=@datum, sdcDateTime=@sdcDateTime, invoiceType=@invoiceType, transactionType=@transactionType, invoiceNumber=@invoiceNumber, idPP = @idPP where id = @idRacuna";
                        // Parameters for the appended inserts are collected separately and added
                        // after the fixed ones.
                        List<MySqlParameter> taxParameters = new List<MySqlParameter>();
                        // n numbers the parameter names so each tax row gets its own set, for
                        // example @label0 and @label1 for two tax items.
                        int n = 0;
                        /***  UPIT ZA STAVKU RAČUNA  ***/
                        if (_invoiceType == 0 || _invoiceType == 4)
                            foreach (var taxItem in invoiceResponse.taxItems)
                            {
                                // Tax rows are stored only for invoice types 0 and 4. Each row
                                // adds a semicolon-separated INSERT to the same command text and
                                // shares the @idRacuna parameter with the update.
                                int categoryType = taxItem.categoryType;
                                string label = taxItem.label;
                                double amount = taxItem.amount;
                                double rate = taxItem.rate;
                                string categoryName = taxItem.categoryName;
                                queryString += string.Format("; Insert into taxItems (id_racuna, categoryType, label, amount, rate, categoryName) values (@idRacuna, @categoryType{0}, @label{0}, @amount{0}, @rate{0}, @categoryName{0})", n);
                                taxParameters.Add(new MySqlParameter("@categoryType" + n, categoryType));
                                taxParameters.Add(new MySqlParameter("@label" + n, label));
                                taxParameters.Add(new MySqlParameter("@amount" + n, amount));
                                taxParameters.Add(new MySqlParameter("@rate" + n, rate));
                                taxParameters.Add(new MySqlParameter("@categoryName" + n, categoryName));
                                n++;
                            }

                        // Voucher and Other are written as 0 and state as 1 by the statement text,
                        // not by parameters.
                        MySqlCommand command = new MySqlCommand(queryString, conn);
                        // The stored total is the original _sum, while the split uses the adjusted
                        // amounts.
                        command.Parameters.AddWithValue("@ukupno", _sum);
                        command.Parameters.AddWithValue("@cash", _Cash2);
                        command.Parameters.AddWithValue("@card", _Card2);
                        command.Parameters.AddWithValue("@check", _Check2);
                        command.Parameters.AddWithValue("@wireTransfer", _Wire_Transfer2);
                        command.Parameters.AddWithValue("@mobileMoney", _Mobile_Money2);
                        command.Parameters.AddWithValue("@datum", sdcDate);
                        command.Parameters.AddWithValue("@sdcDateTime", datum);
                        command.Parameters.AddWithValue("@invoiceType", _invoiceType);
                        command.Parameters.AddWithValue("@transactionType", transactionType);
                        // The reference stored here comes from the response's invoiceNumber, not
                        // from the fixed value sent in the request.
                        command.Parameters.AddWithValue("@invoiceNumber", invoiceReference);
                        command.Parameters.AddWithValue("@idPP", _id_pp);
                        // __idRacunaF selects the existing racuni row and is also the foreign key
                        // on every inserted tax row.
                        command.Parameters.AddWithValue("@idRacuna", __idRacunaF);
                        foreach (MySqlParameter parameter in taxParameters) command.Parameters.Add(parameter);
                        // Executing as a reader runs the whole batch; the reader is closed at once
                        // because no rows are read.
                        MySqlDataReader reader = command.ExecuteReader();
                        reader.Close();
                        _myTranss.Commit();
                        conn.Close();
                    }
                    /***  PRINTAJ ALTERNATIV ***/
                    try
                    {
                        // Each type selects its own PrintPage handler on PrinterName: 0 prints the
                        // invoice, 1 the pro forma and 3 the test slip. Any other type, including
                        // 4, prints nothing.
                        switch (_invoiceType)
                        {
                            case 0://promet

                                try
                                {
                                    PrintDocument doc = new PrintDocument();
                                    doc.PrinterSettings.PrinterName = PrinterName;
                                    doc.PrintPage += new PrintPageEventHandler(printInvoice);
                                    // Print failures only go to the console and do not change
                                    // result, because the database has already been updated by
                                    // this point.
                                    doc.Print();
                                }
                                catch (Exception ee) { Console.WriteLine("Greška:" + ee.Message); }
                                break;
                            case 1://predracun

                                try
                                {
                                    PrintDocument doc = new PrintDocument();
                                    doc.PrinterSettings.PrinterName = PrinterName;
                                    doc.PrintPage += new PrintPageEventHandler(printProForma);
                                    doc.Print();
                                }
                                catch (Exception ee) { Console.WriteLine("Greška:" + ee.Message); }
                                break;
                            case 3://test                                
                                try
                                {
                                    PrintDocument doc = new PrintDocument();
                                    doc.PrinterSettings.PrinterName = PrinterName;
                                    doc.PrintPage += new PrintPageEventHandler(printInvoiceTest);
                                    doc.Print();
                                }
                                catch (Exception ee) { Console.WriteLine("Greška:" + ee.Message); }
                                break;
                        }
                    }
                    catch { }
                }
                if (result)
                {
                    // Marking the items runs only after a successful fiscal response and database
                    // commit.
                    mark_invoiceItems(idKonobara, brojStola, idMagacina, subTable);
                }
            }
            // Returns true only when the payment split matched and the fiscal service returned an
            // sdcDateTime; failed database writes surface as exceptions rather than as false.
            return result;
        } //kraj fiskalizacija
    }
}
