/*
 * Holds invoice data as plain properties with no logic: header fields, a list of payments, a list
 * of line items and an options object. Amounts, quantities and prices are strings, so any number
 * formatting is left to whoever fills them.
 */
using System.Collections.Generic;

namespace Caffe_Kasa
{
    class Invoice
    {
        public class Options
        {
            public int OmitQRCodeGen { get; set; }
            public int OmitTextualRepresentation { get; set; }
        }

        public class Payment
        {
            public string Amount { get; set; }
            public int paymentType { get; set; }
        }

        public class Item
        {
            public string name { get; set; }
            public string quantity { get; set; }
            public string[] labels { get; set; }
            public string unitPrice { get; set; }
            public string totalAmount { get; set; }
        }

        public string cashier { get; set; }
        public int invoiceType { get; set; }
        public int transactionType { get; set; }
        public string invoiceNumber { get; set; }
        public string buyerId { get; set; }
        public string referentDocumentNumber { get; set; }
        public string referentDocumentDT { get; set; }

        /// <summary>
        /// These lists and the options object have no initializer and start as null, so callers
        /// must assign them before use.
        /// </summary>
        public List<Payment> payment { get; set; }
        public Options options { get; set; }
        public List<Item> items { get; set; }
    }
}
