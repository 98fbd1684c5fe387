/*
 * Renders a receipt text to a printed page, posts JSON to HTTP endpoints, and closes out a table's
 * open order rows in a MySQL database. printInvoiceTest reads the journal field line by line with
 * a running index, in a fixed section order, drawing each line and finally a QR code built from
 * verificationUrl. It uses centeredString to rebuild separator lines. sendDataToSrvPOST and
 * sendPIN both send a JSON body with HttpWebRequest and parse the reply with Newtonsoft. On
 * failure, sendDataToSrvPOST logs the request body to the json_error table, while a non-matching
 * PIN reply ends the process. mark_invoiceItems marks an order's rows as fiscalised and deletes
 * its temporary rows in one transaction, then has _calculateStock recalculate stock for each
 * article it found.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using System.Drawing.Printing;
using System.Drawing;
using System.Text.Json;
using Newtonsoft.Json;
using QRCoder;

namespace Caffe_Kasa
{
    partial class myClass
    {
        #region [ Print ]
        /// <summary>
        /// PrintPage handler that walks the CRLF lines of journal with a running row position
        /// (topMargin, advanced by gap per row) and a line index. The journal must follow a fixed
        /// order: title, header rows, a dashed line, two plain lines, column headings, item pairs,
        /// a dashed line, payment lines ending at an '=' line, two more lines, tax rows ending at a
        /// dashed line, totals, and one line after the QR code. Any line out of place makes an
        /// index or Substring call throw.
        /// </summary>
        private void printInvoiceTest(object sender, PrintPageEventArgs ev)
        {
            myClass.stranaZaStampu(ev.Graphics);

            string[] nizNaziv = new string[9999];
            nizNaziv = Regex.Split(journal, "\r\n");


            var font1 = new Font("Courier New", 8);
            var brush = new SolidBrush(Color.Black);
            Font printFont = new Font("Courier New", 8);

            // gap is the row height in page units. width is the text width: 275 when paperSize is
            // 80 and 192 for any other value.
            float gap = 15.0f;
            float width = 0;
            if (paperSize == 80)
            {
                width = 275.0f;
            }
            else
            {
                width = 192.0f; //192/275
            }
            float leftMargin = 5.0f;
            float topMargin = 40.0f;

            // The logo's position and size differ per paper width; text rows start below it at
            // topMargin 40.
            Image img = Properties.Resources.logos_black;
            if (paperSize == 80)
            {
                ev.Graphics.DrawImage(img, 42, 5, 200, 35);
            }
            else
            {
                ev.Graphics.DrawImage(img, 2, 16, 200, 30);
            }

            StringFormat firstColumm = new StringFormat();
            firstColumm.FormatFlags = StringFormatFlags.DirectionRightToLeft;

            // The title row is rebuilt by stripping its '=' characters and re-padding it with '='
            // to paperSize / 2 - 4 characters, which is 36 on 80 mm paper. A title that is already
            // that long is drawn unchanged.
            nizNaziv[0] = nizNaziv[0].Replace("=", "");
            nizNaziv[0] = this.centeredString(nizNaziv[0], paperSize / 2 - 4, '=');

            // Centres text both horizontally and vertically inside the row rectangle; every
            // centred line on the receipt uses it.
            StringFormat directionToRight = new StringFormat();
            directionToRight.Alignment = StringAlignment.Center;
            directionToRight.LineAlignment = StringAlignment.Center;


            RectangleF drawRect = new RectangleF(leftMargin, topMargin, width, gap);


            ev.Graphics.DrawString(nizNaziv[0], font1, brush, drawRect, directionToRight);



            // leftDirect anchors text to the rectangle's left edge and rightDirect to its right
            // edge. Column layout works by narrowing the rectangle so that its right edge lands on
            // the column's edge.
            StringFormat leftDirect = new StringFormat
            {
                Alignment = StringAlignment.Near
            };

            StringFormat rightDirect = new StringFormat
            {
                Alignment = StringAlignment.Far
            };

            topMargin += gap;

            drawRect = new RectangleF(leftMargin, topMargin, width, gap);


            string pomTxt = "Артикли";

            // Every later section is located from this index: header rows are 1 to pomCount - 3,
            // pomCount - 2 is skipped, pomCount - 1 is a dashed line, pomCount and pomCount + 1
            // are plain rows, and pomCount + 2 holds the column headings.
            int pomCount = seekEleInArr(nizNaziv, pomTxt);
            // Holds the index of the last journal line consumed. The sections after the item list
            // are read from it rather than from pomCount.
            int write_line = 0;



            for (int i = 1; i < pomCount - 2; i++)
            {
                topMargin = topMargin + gap;

                drawRect = new RectangleF(leftMargin, topMargin, width, gap);

                string[] stranaNaziva;
                // Splitting on three spaces separates a label from its value, and the loop below
                // drops the empty pieces left by longer runs of spaces. For example, "Name
                // Value" with six spaces yields ["Name", "Value"].
                stranaNaziva = Regex.Split(nizNaziv[i], "   ");


                List<string> list = new List<string>();
                foreach (string t in stranaNaziva)
                {
                    if (!string.IsNullOrEmpty(t))
                        list.Add(t);
                }
                stranaNaziva = list.ToArray();

                // The first six header rows may be a single text, which is centred, or a label and
                // value, which are drawn left and right. A second piece of one character or less
                // after trimming also counts as single text. Later header rows must have two
                // pieces.
                if (i <= 6)
                {
                    try
                    {
                        if (stranaNaziva[1].Trim().Length > 1)
                        {
                            ev.Graphics.DrawString(stranaNaziva[0], font1, brush, drawRect, leftDirect);
                            ev.Graphics.DrawString(stranaNaziva[1], font1, brush, drawRect, rightDirect);
                        }
                        else
                        {
                            ev.Graphics.DrawString(stranaNaziva[0], font1, brush, drawRect, directionToRight);
                        }
                    }
                    catch
                    {
                        // Reached when the row split into only one piece, so reading
                        // stranaNaziva[1] threw; the whole row is centred instead.
                        ev.Graphics.DrawString(stranaNaziva[0], font1, brush, drawRect, directionToRight);
                    }
                }
                else
                {
                    ev.Graphics.DrawString(stranaNaziva[0], font1, brush, drawRect, leftDirect);
                    ev.Graphics.DrawString(stranaNaziva[1], font1, brush, drawRect, rightDirect);
                }
                write_line = i;
            }




            topMargin = topMargin + gap;
            drawRect = new RectangleF(leftMargin, topMargin, width, gap);

            // The separator is rebuilt: its dashes are stripped and the text is re-centred with
            // '-' to paperSize / 2 + 10 characters on 80 mm paper (50) or to paperSize / 2
            // otherwise.
            nizNaziv[pomCount - 1] = nizNaziv[pomCount - 1].Replace("-", "");
            if (paperSize == 80)
            {
                ev.Graphics.DrawString(this.centeredString(nizNaziv[pomCount - 1], paperSize / 2 + 10, '-'), font1, brush, drawRect, directionToRight);
            }
            else
            {
                ev.Graphics.DrawString(this.centeredString(nizNaziv[pomCount - 1], paperSize / 2, '-'), font1, brush, drawRect, directionToRight);
            }
            topMargin = topMargin + gap;
            drawRect = new RectangleF(leftMargin, topMargin, width, gap);


            ev.Graphics.DrawString(nizNaziv[pomCount], font1, brush, drawRect, leftDirect);


            topMargin = topMargin + gap;
            drawRect = new RectangleF(leftMargin, topMargin, width, gap);

            ev.Graphics.DrawString(nizNaziv[pomCount + 1], font1, brush, drawRect, leftDirect);

            // The column-heading row is split on single spaces and must give four tokens: the
            // first is drawn at the left, the others right-aligned in three columns.
            string[] _stranaNaziva = Regex.Split(nizNaziv[pomCount + 2], " ");

            List<string> _list = new List<string>();
            foreach (string t in _stranaNaziva)
            {
                if (!string.IsNullOrEmpty(t))
                    _list.Add(t);
            }
            _stranaNaziva = _list.ToArray();

            topMargin = topMargin + gap;

            drawRect = new RectangleF(leftMargin, topMargin, width, gap);

            ev.Graphics.DrawString(_stranaNaziva[0], font1, brush, drawRect, leftDirect);

            if (paperSize == 80)
            {
                // On 80 mm paper the three right edges fall at x = 5 + 103 = 108, 5 + 191 = 196
                // and 5 + 275 = 280. Other paper uses 88, 150 and 197. Item rows and tax rows use
                // the same grid.
                drawRect = new RectangleF(leftMargin, topMargin, 103, gap);
                ev.Graphics.DrawString(_stranaNaziva[1], font1, brush, drawRect, rightDirect);

                drawRect = new RectangleF(leftMargin, topMargin, 191, gap);
                ev.Graphics.DrawString(_stranaNaziva[2], font1, brush, drawRect, rightDirect);

            }
            else
            {
                drawRect = new RectangleF(leftMargin, topMargin, 83, gap);
                ev.Graphics.DrawString(_stranaNaziva[1], font1, brush, drawRect, rightDirect);

                drawRect = new RectangleF(leftMargin, topMargin, 145, gap);
                ev.Graphics.DrawString(_stranaNaziva[2], font1, brush, drawRect, rightDirect);

            }

            drawRect = new RectangleF(leftMargin, topMargin, width, gap);
            ev.Graphics.DrawString(_stranaNaziva[3], font1, brush, drawRect, rightDirect);




            // Items come as pairs of a name line and a numbers line, so the loop steps by 2 and
            // tests only name positions. The first name position starting with "-----" ends the
            // list. The numbers line is split on single spaces into three tokens for the three
            // columns, and write_line is left on the last numbers line.
            for (int i = pomCount + 3; i < nizNaziv.Count(); i = i + 2)
            {
                // Substring(0, 5) requires every tested line to be at least five characters long;
                // a shorter line throws.
                if (nizNaziv[i].Substring(0, 5) != "-----")
                {

                    topMargin = topMargin + gap;
                    drawRect = new RectangleF(leftMargin, topMargin, width, gap);

                    ev.Graphics.DrawString(nizNaziv[i], font1, brush, drawRect, leftDirect);

                    _stranaNaziva = null;

                    _stranaNaziva = Regex.Split(nizNaziv[i + 1], " ");

                    _list = new List<string>();
                    foreach (string t in _stranaNaziva)
                    {
                        if (!string.IsNullOrEmpty(t))
                            _list.Add(t);
                    }
                    _stranaNaziva = _list.ToArray();


                    topMargin = topMargin + gap;

                    if (paperSize == 80)
                    {
                        drawRect = new RectangleF(leftMargin, topMargin, 103, gap);
                        ev.Graphics.DrawString(_stranaNaziva[0], font1, brush, drawRect, rightDirect);

                        drawRect = new RectangleF(leftMargin, topMargin, 191, gap);
                        ev.Graphics.DrawString(_stranaNaziva[1], font1, brush, drawRect, rightDirect);
                    }
                    else
                    {
                        drawRect = new RectangleF(leftMargin, topMargin, 83, gap);
                        ev.Graphics.DrawString(_stranaNaziva[0], font1, brush, drawRect, rightDirect);

                        drawRect = new RectangleF(leftMargin, topMargin, 145, gap);
                        ev.Graphics.DrawString(_stranaNaziva[1], font1, brush, drawRect, rightDirect);
                    }


                    drawRect = new RectangleF(leftMargin, topMargin, width, gap);
                    ev.Graphics.DrawString(_stranaNaziva[2], font1, brush, drawRect, rightDirect);



                    write_line = i + 1;
                }
                else
                {
                    break;
                }
            }

            topMargin = topMargin + gap;

            // write_line + 1 is the dashed line that stopped the item loop. centeredString returns
            // it unchanged when it is already paperSize characters long.
            write_line = write_line + 1;

            drawRect = new RectangleF(leftMargin, topMargin, width, gap);
            ev.Graphics.DrawString(this.centeredString(nizNaziv[write_line], paperSize, '-'), font1, brush, drawRect, directionToRight);


            write_line = write_line + 1;

            // PU
            for (int i = write_line; i < nizNaziv.Count(); i++)
            {

                // Payment lines run until one starts with eight '=' characters. Each is split on
                // four spaces into a label and an amount. write_line moves to the '=' line only
                // when the loop breaks; if the journal ends first, it keeps its earlier value.
                if (nizNaziv[i].Substring(0, 8) != "========")
                {
                    topMargin = topMargin + gap;
                    drawRect = new RectangleF(leftMargin, topMargin, width, gap);

                    _stranaNaziva = Regex.Split(nizNaziv[i], "    ");

                    _list = new List<string>();
                    foreach (string t in _stranaNaziva)
                    {
                        if (!string.IsNullOrEmpty(t))
                            _list.Add(t);
                    }
                    _stranaNaziva = _list.ToArray();

                    ev.Graphics.DrawString(_stranaNaziva[0], font1, brush, drawRect, leftDirect);
                    ev.Graphics.DrawString(_stranaNaziva[1], font1, brush, drawRect, rightDirect);
                }
                else
                {
                    write_line = i;
                    break;
                }
            }

            topMargin = topMargin + gap;

            drawRect = new RectangleF(leftMargin, topMargin, width, gap);

            // Three lines follow in this order: the '=' line re-padded to paperSize / 2, then the
            // next line trimmed and centred with spaces, then a line stripped of '=' and re-padded
            // with '='.
            ev.Graphics.DrawString(this.centeredString(nizNaziv[write_line], paperSize / 2, '='), font1, brush, drawRect, directionToRight);

            topMargin = topMargin + gap;

            write_line = write_line + 1;

            drawRect = new RectangleF(leftMargin, topMargin, width, gap);
            ev.Graphics.DrawString(this.centeredString(nizNaziv[write_line].Trim(), paperSize / 2, ' '), font1, brush, drawRect, directionToRight);

            topMargin = topMargin + gap;

            write_line = write_line + 1;

            drawRect = new RectangleF(leftMargin, topMargin, width, gap);

            nizNaziv[write_line] = nizNaziv[write_line].Replace("=", "");
            ev.Graphics.DrawString(this.centeredString(nizNaziv[write_line], paperSize / 2, '='), font1, brush, drawRect, directionToRight);



            write_line = write_line + 1;

            // Poreska stopa PU
            for (int i = write_line; i < nizNaziv.Count(); i++)
            {
                // Tax-rate rows run until a "-----" line. Each is split on single spaces into four
                // tokens: a label at the left and three values in the column grid.
                if (nizNaziv[i].Substring(0, 5) != "-----")
                {
                    topMargin = topMargin + gap;


                    _stranaNaziva = null;

                    _stranaNaziva = Regex.Split(nizNaziv[i], " ");

                    _list = new List<string>();
                    foreach (string t in _stranaNaziva)
                    {
                        if (!string.IsNullOrEmpty(t))
                            _list.Add(t);
                    }
                    _stranaNaziva = _list.ToArray();

                    drawRect = new RectangleF(leftMargin, topMargin, width, gap);
                    ev.Graphics.DrawString(_stranaNaziva[0], font1, brush, drawRect, leftDirect);

                    if (paperSize == 80)
                    {
                        drawRect = new RectangleF(leftMargin, topMargin, 103, gap);
                        ev.Graphics.DrawString(_stranaNaziva[1], font1, brush, drawRect, rightDirect);


                        drawRect = new RectangleF(leftMargin, topMargin, 191, gap);
                        ev.Graphics.DrawString(_stranaNaziva[2], font1, brush, drawRect, rightDirect);

                    }
                    else
                    {
                        drawRect = new RectangleF(leftMargin, topMargin, 83, gap);
                        ev.Graphics.DrawString(_stranaNaziva[1], font1, brush, drawRect, rightDirect);


                        drawRect = new RectangleF(leftMargin, topMargin, 145, gap);
                        ev.Graphics.DrawString(_stranaNaziva[2], font1, brush, drawRect, rightDirect);
                    }

                    drawRect = new RectangleF(leftMargin, topMargin, width, gap);
                    ev.Graphics.DrawString(_stranaNaziva[3], font1, brush, drawRect, rightDirect);
                }
                else
                {
                    write_line = i;
                    break;
                }
            }

            topMargin = topMargin + gap;

            drawRect = new RectangleF(leftMargin, topMargin, width, gap);
            // Redraws the dashed line that closed the tax table; write_line points at it after the
            // loop's break.
            ev.Graphics.DrawString(this.centeredString(nizNaziv[write_line], paperSize, '-'), font1, brush, drawRect, directionToRight);

            write_line = write_line + 1;
            _stranaNaziva = null;

            // The line after the tax table is a label and value separated by three or more spaces.
            _stranaNaziva = Regex.Split(nizNaziv[write_line], "   ");

            _list = new List<string>();
            foreach (string t in _stranaNaziva)
            {
                if (!string.IsNullOrEmpty(t))
                    _list.Add(t);
            }
            _stranaNaziva = _list.ToArray();


            topMargin = topMargin + gap;

            drawRect = new RectangleF(leftMargin, topMargin, width, gap);
            ev.Graphics.DrawString(_stranaNaziva[0], font1, brush, drawRect, leftDirect);
            ev.Graphics.DrawString(_stranaNaziva[1], font1, brush, drawRect, rightDirect);


            write_line = write_line + 1;

            topMargin = topMargin + gap;

            drawRect = new RectangleF(leftMargin, topMargin, width, gap);
            // This line is padded with '=' to paperSize / 2 characters.
            ev.Graphics.DrawString(this.centeredString(nizNaziv[write_line], paperSize / 2, '='), font1, brush, drawRect, directionToRight);




            _stranaNaziva = null;
            write_line = write_line + 1;
            // The next three lines are split on four, two and four spaces respectively. On 80 mm
            // paper each label and value share one row. On narrower paper the value moves to its
            // own row, also left-aligned, so each of these lines takes two gap steps.
            _stranaNaziva = Regex.Split(nizNaziv[write_line], "    ");

            _list = new List<string>();
            foreach (string t in _stranaNaziva)
            {
                if (!string.IsNullOrEmpty(t))
                    _list.Add(t);
            }
            _stranaNaziva = _list.ToArray();

            if (paperSize == 80)
            {
                topMargin = topMargin + gap;

                drawRect = new RectangleF(leftMargin, topMargin, width, gap);
                ev.Graphics.DrawString(_stranaNaziva[0], font1, brush, drawRect, leftDirect);
                ev.Graphics.DrawString(_stranaNaziva[1], font1, brush, drawRect, rightDirect);
            }
            else
            {
                topMargin = topMargin + gap;

                drawRect = new RectangleF(leftMargin, topMargin, width, gap);
                ev.Graphics.DrawString(_stranaNaziva[0], font1, brush, drawRect, leftDirect);
                topMargin = topMargin + gap;

                drawRect = new RectangleF(leftMargin, topMargin, width, gap);

                ev.Graphics.DrawString(_stranaNaziva[1], font1, brush, drawRect, leftDirect);
            }


            _stranaNaziva = null;

            write_line = write_line + 1;

            _stranaNaziva = Regex.Split(nizNaziv[write_line], "  ");

            _list = new List<string>();
            foreach (string t in _stranaNaziva)
            {
                if (!string.IsNullOrEmpty(t))
                    _list.Add(t);
            }
            _stranaNaziva = _list.ToArray();

            if (paperSize == 80)
            {
                topMargin = topMargin + gap;

                drawRect = new RectangleF(leftMargin, topMargin, width, gap);
                ev.Graphics.DrawString(_stranaNaziva[0], font1, brush, drawRect, leftDirect);
                ev.Graphics.DrawString(_stranaNaziva[1], font1, brush, drawRect, rightDirect);
            }
            else
            {
                topMargin = topMargin + gap;

                drawRect = new RectangleF(leftMargin, topMargin, width, gap);
                ev.Graphics.DrawString(_stranaNaziva[0], font1, brush, drawRect, leftDirect);
                topMargin = topMargin + gap;

                drawRect = new RectangleF(leftMargin, topMargin, width, gap);

                ev.Graphics.DrawString(_stranaNaziva[1], font1, brush, drawRect, leftDirect);
            }



            _stranaNaziva = null;

            write_line = write_line + 1;


            _stranaNaziva = Regex.Split(nizNaziv[write_line], "    ");

            _list = new List<string>();
            foreach (string t in _stranaNaziva)
            {
                if (!string.IsNullOrEmpty(t))
                    _list.Add(t);
            }
            _stranaNaziva = _list.ToArray();

            if (paperSize == 80)
            {
                topMargin = topMargin + gap;

                drawRect = new RectangleF(leftMargin, topMargin, width, gap);
                ev.Graphics.DrawString(_stranaNaziva[0], font1, brush, drawRect, leftDirect);
                ev.Graphics.DrawString(_stranaNaziva[1], font1, brush, drawRect, rightDirect);
            }
            else
            {
                topMargin = topMargin + gap;

                drawRect = new RectangleF(leftMargin, topMargin, width, gap);
                ev.Graphics.DrawString(_stranaNaziva[0], font1, brush, drawRect, leftDirect);
                topMargin = topMargin + gap;

                drawRect = new RectangleF(leftMargin, topMargin, width, gap);

                ev.Graphics.DrawString(_stranaNaziva[1], font1, brush, drawRect, leftDirect);
            }






            // Encodes verificationUrl as a QR code at error-correction level Q, rendered at 20
            // pixels per module; it is scaled down to 200 x 200 when drawn.
            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(verificationUrl, QRCodeGenerator.ECCLevel.Q);
            QRCode qrCode = new QRCode(qrCodeData);
            System.Drawing.Bitmap qrCodeImage = qrCode.GetGraphic(20);
            System.Drawing.Image drawImage = (System.Drawing.Bitmap)qrCodeImage.Clone();

            if (paperSize == 80)
            {
                // The QR code's top is computed from the line index rather than from topMargin:
                // (write_line + 3) * 15 + 10, so write_line 40 gives 655. The narrow layout uses
                // (write_line + 4) * 16 + 8, which gives 712 for the same index.
                ev.Graphics.DrawImage(drawImage, 42, (write_line + 3) * 15 + 10, 200, 200);


                write_line = write_line + 1;
                // Moves the row position 210 units down, past the 200-unit image, before drawing
                // the closing line.
                topMargin = topMargin + 210;

                drawRect = new RectangleF(leftMargin, topMargin, width, gap);
                // The closing line is stripped of '=' and re-padded with '=' to paperSize / 2 - 6
                // characters, which is 34 on 80 mm paper.
                nizNaziv[write_line] = nizNaziv[write_line].Replace("=", "");
                ev.Graphics.DrawString(this.centeredString(nizNaziv[write_line], paperSize / 2 - 6, '='), font1, brush, drawRect, directionToRight);

            }
            else
            {

                ev.Graphics.DrawImage(drawImage, 4, (write_line + 4) * 16 + 8, 200, 200);

                write_line = write_line + 1;
                topMargin = topMargin + 210;

                drawRect = new RectangleF(leftMargin, topMargin, width, gap);
                nizNaziv[write_line] = nizNaziv[write_line].Replace("=", "");
                ev.Graphics.DrawString(this.centeredString(nizNaziv[write_line], paperSize / 2 - 6, '='), font1, brush, drawRect, directionToRight);

            }

        }

        #endregion
        #region [ Json ]
        /// <summary>
        /// POSTs jsonString as application/json to url and returns the response body parsed by
        /// JsonConvert.DeserializeObject. It returns null on any failure, including a non-success
        /// HTTP status, which GetResponse reports as a WebException.
        /// </summary>
        public Object sendDataToSrvPOST(string jsonString, string url)
        {
            Object json_odgovor = null;
            try
            {

                var httpWebRequest = ((HttpWebRequest)WebRequest.Create(url));
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                // Disposing the writer closes the request stream, so the body is complete before
                // GetResponse sends the request.
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(jsonString);
                }

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();
                    json_odgovor = JsonConvert.DeserializeObject(result);
                }

            }
            catch (Exception ex)
            {
                // After showing the error, the unsent body is stored in json_error. If this insert
                // fails too, its exception leaves the method.
                MessageBox.Show(ex.Message);

                using (MySqlConnection conn4 = new MySqlConnection(connStr))
                {
                    conn4.Open();
                    string sqlStr22 = "insert into json_error (name) values (@name)";
                    MySqlCommand sclCmd22 = new MySqlCommand(sqlStr22, conn4);
                    sclCmd22.Parameters.AddWithValue("@name", jsonString);
                    MySqlDataReader readerCommand22 = sclCmd22.ExecuteReader();
                    readerCommand22.Close();
                }


            }

            return json_odgovor;
        }

        #endregion


        #region [ Mapper ]



        /// <summary>
        /// The text that printInvoiceTest encodes into the receipt's QR code.
        /// </summary>
        private string verificationUrl = "";
        private string verificationQRCode = "";

        /// <summary>
        /// The full receipt text with CRLF line breaks, which printInvoiceTest parses by line
        /// position.
        /// </summary>
        private string journal = "";




        /// <summary>
        /// Serialises pin with System.Text.Json, POSTs it to path_pin and expects the reply to
        /// deserialise to "0100". Any other reply shows a message and ends the process with exit
        /// code 1, so the method only returns false when the request or parsing threw.
        /// </summary>
        public bool sendPIN()
        {
            bool odg = false;
            var serializedString = System.Text.Json.JsonSerializer.Serialize(pin);


            dynamic json_odgovor = null;
            try
            {

                var httpWebRequest = ((HttpWebRequest)WebRequest.Create(path_pin));
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(serializedString);
                }

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();
                    json_odgovor = JsonConvert.DeserializeObject(result);
                }

                // json_odgovor is dynamic, so this comparison is resolved at runtime against
                // whatever value the reply deserialised to.
                if (json_odgovor == "0100")
                {
                    odg = true;
                }
                else
                {
                    MessageBox.Show("Pogrešan PIN kod bezbednosnog elementa. Unesite ispravan PIN kod kako bi mogli da nastavite sa radom", "CaffeX22", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    System.Environment.Exit(1);

                }




            }
            catch (Exception ex)
            {
                odg = false;
                // The full exception text, including its stack trace, is shown rather than only
                // the message.
                MessageBox.Show(ex.ToString());

            }

            return odg;


        }




        /// <summary>
        /// Returns the tax contained in a tax-inclusive total, rounded to two decimals. For
        /// example, 120 at 20 % gives 120 * 20 / 120 = 20.00, and 118 at 10 % gives 10.7272… which
        /// rounds to 10.73.
        /// </summary>
        public double vrednost_poreza(double ukupno, double porez_proc)
        {
            double iznos_poreza = 0;
            double proc_pom = 0;

            // 100 * p / (100 + p) / 100 reduces to p / (100 + p). A rate of 0 gives 0 tax.
            proc_pom = 100 * porez_proc / (100 + porez_proc) / 100;
            // Math.Round with a digit count rounds exact midpoints to even, though a binary double
            // rarely lands exactly on one.
            iznos_poreza = Math.Round(ukupno * proc_pom, 2);

            return iznos_poreza;
        }

        /// <summary>
        /// Pads s on both sides with _char to exactly width characters, putting the extra character
        /// on the right when the padding is odd. For example, "AB" at width 7 with '=' gives
        /// "==AB===". Strings already at least width long are returned unchanged.
        /// </summary>
        public string centeredString(string s, int width, char _char = '"')
        {
            if (s.Length >= width)
            {
                return s;
            }

            int leftPadding = (width - s.Length) / 2;
            int rightPadding = width - s.Length - leftPadding;

            return new string(_char, leftPadding) + s + new string(_char, rightPadding);
        }
        /// <summary>
        /// Prepends spaces until s is width characters long, which right-aligns the text; "ab" at
        /// width 5 gives "   ab".
        /// </summary>
        public string leftString(string s, int width)
        {
            if (s.Length >= width)
            {
                return s;
            }

            int leftPadding = width - s.Length;

            return new string(' ', leftPadding) + s;
        }

        /// <summary>
        /// The two halves always add up to width - s.Length, so all the padding goes after s and
        /// the text ends up left-aligned; "ab" at width 5 gives "ab   ".
        /// </summary>
        public string rightString(string s, int width)
        {
            if (s.Length >= width)
            {
                return s;
            }

            int leftPadding = (width - s.Length) / 2;
            int rightPadding = width - s.Length - leftPadding;

            return s + new string(' ', leftPadding + rightPadding);
        }


        public double dayNumber()
        {
            double _dayNumber;
            using (MySqlConnection conn1 = new MySqlConnection(connStr))
            {
                conn1.Open();
                string sqlStr = "SELECT * FROM system";
                MySqlCommand sclCmd = new MySqlCommand(sqlStr, conn1);
                MySqlDataReader readerCommand = sclCmd.ExecuteReader();
                readerCommand.Read();
                _dayNumber = toDouble(readerCommand["dayNumber"].ToString());
                readerCommand.Close();
            }
            return _dayNumber;
        }



        /// <summary>
        /// Two-step lookup: it takes the id of the first tmp_racuni row for the warehouse, table
        /// and waiter, then returns idRacuna from the first stracuni row whose tmpID matches.
        /// </summary>
        public double brojRacuna(string idKonobara, string brojStola, string idMagacina)
        {
            double _brojRacuna = 0;


            using (MySqlConnection conn1 = new MySqlConnection(connStr))
            {

                conn1.Open();
                string strSQL = "";

                strSQL = " SELECT * from tmp_racuni where idMagacina = @idMagacina and  brojStola = @brojStola and idKonobara = @idKonobara";


                MySqlCommand commandTmpracuni = new MySqlCommand(strSQL, conn1);
                commandTmpracuni.Parameters.AddWithValue("@idMagacina", idMagacina);
                commandTmpracuni.Parameters.AddWithValue("@brojStola", brojStola);
                commandTmpracuni.Parameters.AddWithValue("@idKonobara", idKonobara);
                MySqlDataReader readerTmpracuni = null;
                readerTmpracuni = commandTmpracuni.ExecuteReader();
                Cursor.Current = Cursors.WaitCursor;

                // If no tmp_racuni row matches, reading "id" after a failed Read throws, and
                // nothing here catches it.
                readerTmpracuni.Read();
                string rac_id = readerTmpracuni["id"].ToString();
                readerTmpracuni.Close();

                strSQL = " SELECT * from stracuni where tmpID = @tmpId ";
                commandTmpracuni = new MySqlCommand(strSQL, conn1);
                commandTmpracuni.Parameters.AddWithValue("@tmpId", rac_id);
                readerTmpracuni = commandTmpracuni.ExecuteReader();
                readerTmpracuni.Read();
                // A missing stracuni row is swallowed here, so the method returns 0 in that case.
                try
                {
                    _brojRacuna = toDouble(readerTmpracuni["idRacuna"].ToString());

                }
                catch
                { };
                readerTmpracuni.Close();


                conn1.Close();

            }
            return _brojRacuna;


        }

        /// <summary>
        /// Inside one transaction, it marks the stracuni and stracuna_normativ rows of the matching
        /// tmp_racuni rows as fiscal and deletes those tmp_racuni rows. After commit, it
        /// recalculates stock for every non-cancelled article found on them.
        /// </summary>
        private void mark_invoiceItems(string idKonobara, string brojStola, string idMagacina, double subTable = 0)
        {
            using (MySqlConnection conn1 = new MySqlConnection(connStr))
            {

                conn1.Open();
                string strSQL = "";


                MySqlTransaction t = conn1.BeginTransaction();

                string strSQL_delTMP = "";

                // subTable 0 means no sub-table filter. The SELECT is limited to the _dayNumber
                // field's day, but the DELETE has no day condition, so it removes the table's rows
                // for every day.
                if (subTable == 0)
                {
                    strSQL = " SELECT *  FROM  tmp_racuni where idMagacina = @idMagacina and  brojStola = @brojStola and idKonobara = @idKonobara and dayNumber = @dayNumber ";
                    strSQL_delTMP = " delete from  tmp_racuni where idMagacina = @idMagacina and  brojStola = @brojStola and idKonobara = @idKonobara ";
                }
                else
                {
                    strSQL = " SELECT *  FROM  tmp_racuni where idMagacina = @idMagacina and  brojStola = @brojStola and idKonobara = @idKonobara and _subTable = @subTable and dayNumber = @dayNumber";
                    strSQL_delTMP = " delete from  tmp_racuni where idMagacina = @idMagacina and  brojStola = @brojStola and idKonobara = @idKonobara and _subTable =  @subTable";
                }



                MySqlCommand command4 = new MySqlCommand(strSQL, conn1);
                command4.Parameters.AddWithValue("@idMagacina", idMagacina);
                command4.Parameters.AddWithValue("@brojStola", brojStola);
                command4.Parameters.AddWithValue("@idKonobara", idKonobara);
                command4.Parameters.AddWithValue("@subTable", subTable);
                command4.Parameters.AddWithValue("@dayNumber", _dayNumber);
                MySqlDataReader Reader4 = null;
                Reader4 = command4.ExecuteReader();
                Cursor.Current = Cursors.WaitCursor;
                // Holds the ids of the selected tmp_racuni rows. More than 9999 rows would throw
                // here, before the commit.
                string[] nizTmpId = new string[9999];
                int nizTmpId_counter = 0;
                string strUpdate = "";
                string putTmpId = "";
                while (Reader4.Read())
                {


                    putTmpId = Reader4["id"].ToString();
                    nizTmpId[nizTmpId_counter] = putTmpId;

                    // Builds one batch with numbered parameters @tmpId0, @tmpId1 and so on; for
                    // example, two tmp rows give four UPDATE statements sent in a single call.
                    strUpdate += String.Format("update stracuni set isFiskal = 1 where tmpId = @tmpId{0}; ", nizTmpId_counter);
                    strUpdate += String.Format("update stracuna_normativ set isFiskal = 1 where tmpId = @tmpId{0}; ", nizTmpId_counter);
                    nizTmpId_counter++;
                }
                Reader4.Close();
                command4 = new MySqlCommand(strUpdate, conn1);
                for (int p = 0; p < nizTmpId_counter; p++)
                {
                    command4.Parameters.AddWithValue("@tmpId" + p, nizTmpId[p]);
                }
                // The batch runs only when at least one row was found, because otherwise its text
                // is empty.
                if (nizTmpId_counter > 0)
                {
                    Reader4 = command4.ExecuteReader();
                    Reader4.Close();
                }


                command4 = new MySqlCommand(strSQL_delTMP, conn1);
                command4.Parameters.AddWithValue("@idMagacina", idMagacina);
                command4.Parameters.AddWithValue("@brojStola", brojStola);
                command4.Parameters.AddWithValue("@idKonobara", idKonobara);
                command4.Parameters.AddWithValue("@subTable", subTable);
                Reader4 = command4.ExecuteReader();
                Reader4.Close();

                // The commit covers only the marking and the deletion; the stock recalculation
                // below runs outside the transaction.
                t.Commit();

                // Each entry holds an article id, a warehouse id and a constant "0". There is room
                // for 999 entries; going past that throws inside the try below, and the rest of
                // that tmp id's items are skipped.
                string[,] nizArtId = new string[999, 3];
                int broj = 0;
                for (int i = 0; i < nizTmpId_counter; i++)
                {
                    putTmpId = nizTmpId[i];
                    try
                    {
                        strSQL = "select * from stracuni where  tmpID = @tmpId  and storno = 0";
                        command4 = new MySqlCommand(strSQL, conn1);
                        command4.Parameters.AddWithValue("@tmpId", putTmpId);
                        Reader4 = command4.ExecuteReader();
                        while (Reader4.Read())
                        {
                            nizArtId[broj, 0] = Reader4["idArt"].ToString();
                            // Warehouse ids come from _skinutiSa for stracuni rows and from idMag
                            // for stracuna_normativ rows.
                            nizArtId[broj, 1] = Reader4["_skinutiSa"].ToString();
                            nizArtId[broj, 2] = "0";
                            broj = broj + 1;
                        }
                        Reader4.Close();

                        strSQL = "select * from stracuna_normativ where  tmpID = @tmpId  and storno = 0";
                        command4 = new MySqlCommand(strSQL, conn1);
                        command4.Parameters.AddWithValue("@tmpId", putTmpId);
                        Reader4 = command4.ExecuteReader();
                        while (Reader4.Read())
                        {
                            nizArtId[broj, 0] = Reader4["idArt"].ToString();
                            nizArtId[broj, 1] = Reader4["idMag"].ToString();
                            nizArtId[broj, 2] = "0";
                            broj = broj + 1;
                        }
                        Reader4.Close();
                    }
                    catch
                    {


                    }
                }

                int i_inx = 0;
                while (i_inx < broj)
                {
                    try
                    {
                        string _idArt = nizArtId[i_inx, 0];
                        string _idMag = nizArtId[i_inx, 1];
                        string _low_stock = nizArtId[i_inx, 2];
                        // An empty warehouse id falls back to __idMagacina.
                        if (_idMag.Length == 0)
                        {
                            _idMag = __idMagacina.ToString();
                        }
                        // Stock is recalculated once per collected entry, so an article that
                        // appears on several rows is recalculated several times. A failure is
                        // swallowed so that the remaining entries are still processed.
                        _calculateStock(_idArt, _idMag, 0);
                    }
                    catch
                    { }

                    i_inx = i_inx + 1;
                }
                conn1.Close();
            };
        }

        /// <summary>
        /// Linear search of column 0 for an exact string match. It returns the first matching row
        /// index, or -1 when there is none or the array has no rows.
        /// </summary>
        public int seek_element(string[,] t_vta, string naziv_stope)
        {
            int index = -1;
            for (int i = 0; i < t_vta.GetLength(0); i++)
            {
                if (t_vta[i, 0] == naziv_stope)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        #endregion

    }
}
