/*
 * Closes a table's bill by fiscalizing it. First it checks that the five payment amounts add up to
 * the total and, if configured, makes sure an external process is running. It then builds an
 * Invoice from the table's items and payments, serializes it to JSON and posts it to path_api.
 * When the reply carries sdcDateTime, it keeps the returned values, updates the racuni row and
 * inserts tax items in one command, then prints a receipt or pro forma. Table items are marked
 * through mark_invoiceItems only when every step reported success.
 */
using System;
using System.Collections.Generic;
using XanderUI;
using System.Windows.Forms;
using System.Drawing.Imaging;
using MySql.Data.MySqlClient;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Threading;
using System.Drawing.Printing;
using QRCoder;
using System.Text.Json;
using System.Text.RegularExpressions;
using Syncfusion.Windows.Forms;

namespace Caffe_Kasa
{
    partial class myClass
    {
        /// <summary>
        /// Returns a two-element array: element 0 is "1" on success or "0" on failure, and element
        /// 1 holds the fiscal invoiceNumber, which stays null unless the server's reply was
        /// accepted.
        /// </summary>
        public string[] printFaktura(string idKonobara, string brojStola, string idMagacina, double subTable, double _Cash, double _Card, double _Check, double _Wire_Transfer, double _Mobile_Money, double _sum, double __idRacunaF, int _id_pp = 0, int _invoiceType = 0, int transactionType = 0)
        {
            string[] retVal = new string[2];
            retVal[0] = "1";

            // Rounding to two decimals absorbs floating-point residue, so a total of 10.30 paid as
            // 10 cash and 0.30 card passes even if the sum of the doubles is 10.299999…. Any other
            // difference blocks the whole method except the final return.
            if (Math.Round(_sum - (_Cash + _Card + _Check + _Wire_Transfer + _Mobile_Money), 2) != 0)
            {
                retVal[0] = "0";
                MessageBoxAdv.Show("Nedovoljno novca u načinima plaćanja za zatvaranje računa!", "CaffeX22", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (retVal[0] == "1")
            {
                // Polls every 500 ms and stops once the process appears or the counter passes 20.
                // That is at most 21 sleeps, about 10.5 seconds, and the method continues either
                // way.
                if (activeProcessCheck)
                {
                    if (!IsProcessOpen(activeProcessName))
                    { 
                        Process.Start(activeProcessPath); 
                        int procWaitCount = 0; 

                        while (true)
                        {
                            Thread.Sleep(500);
                            procWaitCount++;
                            if (IsProcessOpen(activeProcessName) || procWaitCount > 20) break;
                        }
                    }
                }

                Invoice invoice1 = new Invoice();    //fiskalizacija
                invoice1.cashier = imeKonobara(idKonobara);
                invoice1.invoiceType = _invoiceType;
                invoice1.transactionType = transactionType;

                // A buyer identifier is only attached when a positive partner id is given; the
                // default 0 leaves buyerId unset.
                if (_id_pp > 0) invoice1.buyerId = seekPibPP(_id_pp.ToString());

                double Gotovina = _Cash, Kartica = _Card, Cek = _Check, bankovni = _Wire_Transfer, mobilniNovac = _Mobile_Money;
                // For any invoice type except 4, a bill with no payment amounts at all is sent as
                // fully paid in cash.
                if (_invoiceType != 4) { if (Gotovina == 0 && Kartica == 0 && Cek == 0 && bankovni == 0 && mobilniNovac == 0) Gotovina = _sum; }

                List<Invoice.Payment> payment1 = new List<Invoice.Payment>();
                // Zero amounts are left out of the payment list, and each kind gets a fixed
                // numeric paymentType code (1, 2, 3, 4 and 6). Amounts become text through
                // double.ToString(), which follows the current culture's number format.
                if (Gotovina != 0) payment1.Add(new Invoice.Payment { Amount = Gotovina.ToString(), paymentType = 1 });
                if (Kartica != 0) payment1.Add(new Invoice.Payment { Amount = Kartica.ToString(), paymentType = 2 });
                if (Cek != 0) payment1.Add(new Invoice.Payment { Amount = Cek.ToString(), paymentType = 3 });
                if (bankovni != 0) payment1.Add(new Invoice.Payment { Amount = bankovni.ToString(), paymentType = 4 });
                if (mobilniNovac != 0) payment1.Add(new Invoice.Payment { Amount = mobilniNovac.ToString(), paymentType = 6 });

                invoice1.payment = payment1;

                Invoice.Options options1 = new Invoice.Options();
                options1.OmitQRCodeGen = 1;
                options1.OmitTextualRepresentation = 1;

                invoice1.options = options1;
                List<Invoice.Item> Items = invoice_item(idMagacina, brojStola, idKonobara, subTable);
                invoice1.items = Items;

                string json = System.Text.Json.JsonSerializer.Serialize(invoice1, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.Create(System.Text.Unicode.UnicodeRanges.All) });

                // sendPIN is called before every invoice post.
                sendPIN();
                bool checkInvoiceResult = false;

                dynamic returnPost = sendDataToSrvPOST(json, path_api);

                // Reading a missing member on the dynamic reply throws, and the empty catch turns
                // that into a failed result. Then nothing is stored, printed or marked, and
                // retVal[0] becomes "0".
                try { if (returnPost.sdcDateTime != null) checkInvoiceResult = true; }
                catch { }
                if (!checkInvoiceResult) retVal[0] = "0";

                if (checkInvoiceResult)
                {
                    string sdcDateTime2 = returnPost.sdcDateTime;
                    // Expects a reply like "MM/dd/yyyy HH:mm:ss" and rebuilds it as
                    // "yyyy-MM-ddTHH:mm:ss+01:00". Year comes from index 6–9, month from 0–1, day
                    // from 3–4 and time from 11–18, with a fixed offset appended. A shorter string
                    // throws here, and nothing in this method catches it.
                    sdcDateTime2 = sdcDateTime2.Substring(6, 4) + "-" + sdcDateTime2.Substring(0, 2) + "-" + sdcDateTime2.Substring(3, 2) + "T" + sdcDateTime2.Substring(11, 8) + "+01:00";
                    // Reorders the ISO form back to "MM.dd.yyyyTHH:mm:ss+01:00" by reading month
                    // at index 5, day at 8 and year at 0.
                    string sdcDateDisplay = sdcDateTime2.Substring(5, 2) + "." + sdcDateTime2.Substring(8, 2) + "." + sdcDateTime2.Substring(0, 4) + "T" + sdcDateTime2.Substring(11, 8) + "+01:00";

                    string requestedBy = returnPost.requestedBy;

                    string invoiceCounter = returnPost.invoiceCounter;
                    string invoiceCounterExtension = returnPost.invoiceCounterExtension;

                    string invoiceNumber = returnPost.invoiceNumber;

                    dynamic taxItems = returnPost.taxItems;
                    // These three values go into class-level fields rather than locals, so they
                    // remain set after this call returns.
                    verificationUrl = returnPost.verificationUrl;
                    verificationQRCode = returnPost.verificationQRCode;
                    string messages = returnPost.messages;
                    string signedBy = returnPost.signedBy;
                    string signature = returnPost.signature;

                    string totalCounter = returnPost.totalCounter;
                    string transactionTypeCounter = returnPost.transactionTypeCounter;

                    string totalAmount = returnPost.totalAmount;

                    string taxGroupRevision = returnPost.taxGroupRevision;

                    string businessName = returnPost.businessName;
                    string tin = returnPost.tin;
                    string locationName = returnPost.locationName;
                    string address = returnPost.address;
                    string district = returnPost.district;
                    string mrc = returnPost.mrc;

                    string Ordinal_Number = returnPost.Ordinal_Number;
                    journal = returnPost.journal;
                    // The invoice number is returned to the caller as soon as the reply is
                    // accepted, before the database write.
                    retVal[1] = invoiceNumber;

                    using (MySqlConnection conn = new MySqlConnection(connStr))
                    {
                        conn.Open();

                        MySqlTransaction sqlTrans = conn.BeginTransaction();


                        // Builds a compact yyyyMMdd date from the ISO string, e.g. the pieces at
                        // 0–3, 5–6 and 8–9.
                        string datum = sdcDateTime2.Substring(0, 4) + sdcDateTime2.Substring(5, 2) + sdcDateTime2.Substring(8, 2);

                        MySqlCommand cmd8 = new MySqlCommand("", conn);
                        // Marks the bill closed (state = 1), writes the actual split of payments,
                        // and zeroes the voucher and other columns.
                        string query = "update racuni set  ukupno = @ukupno, _Cash=@cash, _Card=@card, _Check=@check, _Wire_Transfer=@wireTransfer, _Mobile_Money=@mobileMoney, _Voucher=0, _Other=0, state = 1, _datum=@datum, sdcDateTime=@sdcDateTime, invoiceType=@invoiceType, transactionType=@transactionType, invoiceNumber=@invoiceNumber, idPP = @idPP where id = @idRacuna";
                        cmd8.Parameters.AddWithValue("@ukupno", _sum);
                        cmd8.Parameters.AddWithValue("@cash", Gotovina);
                        cmd8.Parameters.AddWithValue("@card", Kartica);
                        cmd8.Parameters.AddWithValue("@check", Cek);
                        cmd8.Parameters.AddWithValue("@wireTransfer", bankovni);
                        cmd8.Parameters.AddWithValue("@mobileMoney", mobilniNovac);
                        cmd8.Parameters.AddWithValue("@datum", datum);
                        cmd8.Parameters.AddWithValue("@sdcDateTime", sdcDateTime2);
                        cmd8.Parameters.AddWithValue("@invoiceType", _invoiceType);
                        cmd8.Parameters.AddWithValue("@transactionType", transactionType);
                        cmd8.Parameters.AddWithValue("@invoiceNumber", invoiceNumber);
                        cmd8.Parameters.AddWithValue("@idPP", _id_pp);
                        cmd8.Parameters.AddWithValue("@idRacuna", __idRacunaF);
                        // Only invoice types 0 and 4 store tax rows. Each tax item appends another
                        // INSERT to the same command text, with parameters suffixed by its index
                        // (@categoryType0, @categoryType1, …), while all rows share @idRacuna.
                        if (_invoiceType == 0 || _invoiceType == 4)
                        {
                            dynamic taxItems2 = returnPost.taxItems;
                            int taxIndex = 0;
                            foreach (dynamic val in taxItems2)
                            {
                                int categoryType = val.categoryType;
                                string categoryTypeLabel = val.label;
                                double taxAmount = val.amount;
                                double taxRate = val.rate;
                                string categoryName = val.categoryName;

                                query += string.Format("; Insert into taxItems (id_racuna, categoryType, label, amount, rate, categoryName) values (@idRacuna, @categoryType{0}, @label{0}, @amount{0}, @rate{0}, @categoryName{0})", taxIndex);
                                cmd8.Parameters.AddWithValue("@categoryType" + taxIndex, categoryType);
                                cmd8.Parameters.AddWithValue("@label" + taxIndex, categoryTypeLabel);
                                cmd8.Parameters.AddWithValue("@amount" + taxIndex, taxAmount);
                                cmd8.Parameters.AddWithValue("@rate" + taxIndex, taxRate);
                                cmd8.Parameters.AddWithValue("@categoryName" + taxIndex, categoryName);
                                taxIndex++;
                            }
                        }

                        cmd8.CommandText = query;
                        // Runs the UPDATE and all appended INSERTs as one batch. The reader is
                        // closed before Commit because a MySQL connection cannot take further work
                        // while a reader is open.
                        MySqlDataReader reader8 = cmd8.ExecuteReader();
                        reader8.Close();

                        sqlTrans.Commit();

                        conn.Close();
                    }

                    try
                    {
                        // Type 0 prints the fiscal receipt through printInvoice and type 1 prints
                        // a pro forma through printProForma. Every other type is recorded without
                        // printing. Print errors are only written to the console and do not change
                        // retVal.
                        switch (_invoiceType)
                        {
                            case 0:
                                try
                                {
                                    PrintDocument p = new PrintDocument();
                                    p.PrinterSettings.PrinterName = PrinterName;
                                    p.PrintPage += new PrintPageEventHandler(printInvoice);
                                    p.Print();
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("Greška:" + ex.Message);
                                }

                                break;
                            case 1:
                                try
                                {
                                    PrintDocument p = new PrintDocument();
                                    p.PrinterSettings.PrinterName = PrinterName;
                                    p.PrintPage += new PrintPageEventHandler(printProForma);
                                    p.Print();
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("Greška:" + ex.Message);
                                }

                                break;
                        }
                    }
                    catch
                    {
                    }
                }

            }

            // Runs after the database block and printing, and only when the payment check and
            // server reply both succeeded.
            if (retVal[0] == "1")
            {
                mark_invoiceItems(idKonobara, brojStola, idMagacina, subTable);
            }



            // A failure anywhere before this point leaves retVal[0] as "0", so callers should
            // check it before using retVal[1].
            return retVal;
        }
    }
}
