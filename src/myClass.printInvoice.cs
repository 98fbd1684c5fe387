/*
 * Renders the receipt text held in journal onto one printed page as a PrintPage handler, line by
 * line, with the layout chosen per section. The text is split into lines and walked with running
 * indices (nLines, then a); separator lines starting with "-----" or "========" end each
 * variable-length section. paperSize picks between the 80 layout and a narrower one: page width,
 * logo and QR placement, and the right edges of the numeric columns. verticalOffset grows by
 * lineHeight for each printed row. Values in a row are separated by runs of spaces, so the spacing
 * in journal decides how rows split into columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using QRCoder;

namespace Caffe_Kasa
{
    partial class myClass
    {
        /// <summary>
        /// Draws the whole receipt in one call and never sets HasMorePages, so everything must fit
        /// on a single page. Any journal line that is missing, too short or split into too few
        /// pieces throws here, and the page is left partly drawn.
        /// </summary>
        private void printInvoice(object sender, PrintPageEventArgs ev)
        {
            // Hands the page's Graphics to stranaZaStampu before anything is drawn.
            myClass.stranaZaStampu(ev.Graphics);
            #region print initialization

            string[] lines = new string[9999];
            // The array comes entirely from this split, so its length is the number of
            // CRLF-separated lines in journal, and the loop bounds below use that length.
            lines = Regex.Split(journal, "\r\n");
            
            // Courier New is monospaced, so the character-count arguments passed to centeredString
            // match printed width.
            Font drawFont = new Font("Courier New", 8);
            SolidBrush drawBrush = new SolidBrush(Color.Black);
            // paperWidth is the width of every full-width rectangle, so right-aligned text ends at
            // horizOffset + paperWidth: 280 on 80 paper, 197 otherwise.
            float paperWidth = 0;
            if (paperSize == 80)
            {
                paperWidth = 275F;
            }
            else
            {
                paperWidth = 192F;
            }
            float lineHeight = 15F;
            float horizOffset = 5F;
            // On 80 paper the logo spans y 5 to 40, so the first text row starts right under it.
            float verticalOffset = 40.0F;
            Image logo = Caffe_Kasa.Properties.Resources.logos_black;

            if (paperSize == 80)
            {
                ev.Graphics.DrawImage(logo, 42, 5, 200, 35);
            }
            else
            {
                ev.Graphics.DrawImage(logo, 2, 16, 200, 30);
            }
            
            StringFormat drawFormatRTL = new StringFormat();
            drawFormatRTL.FormatFlags = StringFormatFlags.DirectionRightToLeft;
            // Any '=' characters are stripped from the title line and then rebuilt by
            // centeredString with a width of 80/2-6 = 34 on 80 paper.
            lines[0] = lines[0].Replace("=", "");
            lines[0] = centeredString(lines[0], paperSize / 2 - 6, '=');
            StringFormat drawFormatCenter = new StringFormat();
            drawFormatCenter.LineAlignment = StringAlignment.Center;
            drawFormatCenter.Alignment = StringAlignment.Center;
            RectangleF drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
            ev.Graphics.DrawString(lines[0], drawFont, drawBrush, drawRect, drawFormatCenter);
            StringFormat drawFormatLeft = new StringFormat()
            {
                Alignment = StringAlignment.Near
            };
            StringFormat drawFormatRight = new StringFormat()
            {
                Alignment = StringAlignment.Far
            };
            // Moves down one row before the header lines. The loop below adds another row before
            // drawing, so its first line lands two rows below the title.
            verticalOffset += lineHeight;
            drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
            string searchFor = "Артикли";
            // The result is used as an index into lines: header rows run up to nLines-3,
            // lines[nLines-1] is the dash rule, and the items start after it.
            int nLines = seekEleInArr(lines, searchFor);

            for (int i = 1; i < nLines - 2; i++)
            {
                verticalOffset += lineHeight;
                drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                // Splits on three spaces and drops empty pieces, so a line like "Label   Value"
                // gives two pieces, while text with only single spaces stays in one piece.
                string[] temp = Regex.Split(lines[i], "   ");
                List<string> words2 = new List<string>();
                foreach (string word2 in temp)
                {
                    if (!string.IsNullOrEmpty(word2))
                        words2.Add(word2);
                }
                temp = words2.ToArray();
                if (i <= 6)
                {
                    try
                    {
                        // A second piece of one character or less counts as no value, and the
                        // first piece is centred instead of split into left and right.
                        if (temp[1].Trim().Length > 1)
                        {
                            ev.Graphics.DrawString(temp[0].Trim(), drawFont, drawBrush, drawRect, drawFormatLeft);
                            ev.Graphics.DrawString(temp[1].Trim(), drawFont, drawBrush, drawRect, drawFormatRight);
                        }
                        else
                        {
                            ev.Graphics.DrawString(temp[0].Trim(), drawFont, drawBrush, drawRect, drawFormatCenter);
                        }
                    }
                    catch
                    {
                        // Reached when the line has only one piece and temp[1] is out of range.
                        // The line is then drawn centred, like a title.
                        ev.Graphics.DrawString(temp[0].Trim(), drawFont, drawBrush, drawRect, drawFormatCenter);
                    }
                }
                else
                {
                    ev.Graphics.DrawString(temp[0].Trim(), drawFont, drawBrush, drawRect, drawFormatLeft);
                    ev.Graphics.DrawString(temp[1].Trim(), drawFont, drawBrush, drawRect, drawFormatRight);
                }
                
            }
            verticalOffset += lineHeight;
            drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
            // Dashes are stripped before centeredString re-pads the text. The width is 80/2+10 =
            // 50 on 80 paper and paperSize/2 otherwise.
            lines[nLines - 1] = lines[nLines - 1].Replace("-", "");
            if (paperSize == 80)
            {
                ev.Graphics.DrawString(centeredString(lines[nLines - 1].Trim(), paperSize / 2 + 10, '-'), drawFont, drawBrush, drawRect, drawFormatCenter);
            }
            else
            {
                ev.Graphics.DrawString(centeredString(lines[nLines - 1].Trim(), paperSize / 2, '-'), drawFont, drawBrush, drawRect, drawFormatCenter);
            }
            verticalOffset += lineHeight;
            drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
            // The two lines after the rule are drawn whole, left-aligned, without splitting.
            ev.Graphics.DrawString(lines[nLines].Trim(), drawFont, drawBrush, drawRect, drawFormatLeft);
            verticalOffset += lineHeight;
            drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
            ev.Graphics.DrawString(lines[nLines + 1].Trim(), drawFont, drawBrush, drawRect, drawFormatLeft);
            // The column-header line is split on single spaces and must give at least four tokens.
            // The first is drawn left and the other three right-aligned at different right edges.
            string[] temp_1 = Regex.Split(lines[nLines + 2], " ");
            List<string> words = new List<string>();
            foreach (string word in temp_1)
            {
                if (!string.IsNullOrEmpty(word))
                    words.Add(word);
            }
            temp_1 = words.ToArray();
            verticalOffset += lineHeight;
            drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
            ev.Graphics.DrawString(temp_1[0], drawFont, drawBrush, drawRect, drawFormatLeft);
            // These rectangles all start at x 5, so right alignment sets each column's right edge:
            // 108, 196 and 280 on 80 paper, or 88, 150 and 197 otherwise.
            if (paperSize == 80)
            {
                drawRect = new RectangleF(horizOffset, verticalOffset, 103, lineHeight);
                ev.Graphics.DrawString(temp_1[1], drawFont, drawBrush, drawRect, drawFormatRight);
                drawRect = new RectangleF(horizOffset, verticalOffset, 191, lineHeight);
                ev.Graphics.DrawString(temp_1[2], drawFont, drawBrush, drawRect, drawFormatRight);
            }
            else
            {
                drawRect = new RectangleF(horizOffset, verticalOffset, 83, lineHeight);
                ev.Graphics.DrawString(temp_1[1], drawFont, drawBrush, drawRect, drawFormatRight);
                drawRect = new RectangleF(horizOffset, verticalOffset, 145, lineHeight);
                ev.Graphics.DrawString(temp_1[2], drawFont, drawBrush, drawRect, drawFormatRight);
            }

            drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
            ev.Graphics.DrawString(temp_1[3], drawFont, drawBrush, drawRect, drawFormatRight);
           
            int a = 0;
            // Each item takes two journal lines, a name line and a values line, so i steps by 2.
            // The walk stops at the first line that starts with "-----".
            for (int i = nLines + 3; i < lines.Count(); i += 2)
            {
                // Substring(0, 5) throws on any line shorter than five characters, so each line in
                // this section must be at least that long.
                if (lines[i].Substring(0, 5) != "-----")
                {
                    verticalOffset += lineHeight;
                    drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                    ev.Graphics.DrawString(lines[i], drawFont, drawBrush, drawRect, drawFormatLeft);
                    temp_1 = null;
                    // The values line must split on single spaces into at least three tokens. They
                    // go into the same three right-aligned columns as the last three header
                    // tokens.
                    temp_1 = Regex.Split(lines[i + 1], " ");
                    words = new List<string>();
                    foreach (string word in temp_1)
                    {
                        if (!string.IsNullOrEmpty(word))
                            words.Add(word);
                    }
                    temp_1 = words.ToArray();
                    verticalOffset += lineHeight;
                    if (paperSize == 80)
                    {
                        drawRect = new RectangleF(horizOffset, verticalOffset, 103, lineHeight);
                        ev.Graphics.DrawString(temp_1[0], drawFont, drawBrush, drawRect, drawFormatRight);
                        drawRect = new RectangleF(horizOffset, verticalOffset, 191, lineHeight);
                        ev.Graphics.DrawString(temp_1[1], drawFont, drawBrush, drawRect, drawFormatRight);
                    }
                    else
                    {
                        drawRect = new RectangleF(horizOffset, verticalOffset, 83, lineHeight);
                        ev.Graphics.DrawString(temp_1[0], drawFont, drawBrush, drawRect, drawFormatRight);
                        drawRect = new RectangleF(horizOffset, verticalOffset, 145, lineHeight);
                        ev.Graphics.DrawString(temp_1[1], drawFont, drawBrush, drawRect, drawFormatRight);
                    }
                    drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                    ev.Graphics.DrawString(temp_1[2], drawFont, drawBrush, drawRect, drawFormatRight);
                    // a keeps the index of the last values line drawn. If no item comes before the
                    // dash line, a stays 0.
                    a = i + 1;
                }
                else
                {
                    break;
                }
            }
            verticalOffset += lineHeight;
            // Steps from the last values line to the dash line that ended the loop. With no items
            // this gives index 1 instead.
            a++;
            drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
            // The width passed here is paperSize/2+100, which is 140 on 80 paper.
            ev.Graphics.DrawString(centeredString(lines[a], paperSize / 2 + 100, '-'), drawFont, drawBrush, drawRect, drawFormatCenter);
            a++;
            // Draws label and value rows until a line that starts with "========". That line's
            // index is stored in a for the rule below.
            for (int i = a; i < lines.Count(); i++)
            {
                // Substring(0, 8) needs every line in this section to be at least eight characters
                // long.
                if (lines[i].Substring(0, 8) != "========")
                {
                    verticalOffset += lineHeight;
                    drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                    // Splits on four spaces, so a label or value may contain up to three spaces in
                    // a row and still stay one piece.
                    temp_1 = Regex.Split(lines[i], "    ");
                    words = new List<string>();
                    foreach (string word in temp_1)
                    {
                        if (!string.IsNullOrEmpty(word))
                            words.Add(word);
                    }
                    temp_1 = words.ToArray();
                    ev.Graphics.DrawString(temp_1[0], drawFont, drawBrush, drawRect, drawFormatLeft);
                    ev.Graphics.DrawString(temp_1[1], drawFont, drawBrush, drawRect, drawFormatRight);
                }
                else
                {
                    a = i;
                    break;
                }
            }
            verticalOffset += lineHeight;
            drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
            // Draws the '=' line that ended the previous loop, centred with width paperSize/2.
            ev.Graphics.DrawString(centeredString(lines[a], paperSize / 2, '='), drawFont, drawBrush, drawRect, drawFormatCenter);
            a++;
            // Draws four-column rows until the next "-----" line, using the same column edges as
            // the item header.
            for (int i = a; i < lines.Count(); i++)
            {
                if (lines[i].Substring(0, 5) != "-----")
                {
                    verticalOffset += lineHeight;
                    temp_1 = null;
                    // Splits on single spaces, so the first column must be one word. A label with
                    // a space would push every value one column to the right.
                    temp_1 = Regex.Split(lines[i], " ");
                    words = new List<string>();
                    foreach (string word in temp_1)
                    {
                        if (!string.IsNullOrEmpty(word))
                            words.Add(word);
                    }
                    temp_1 = words.ToArray();
                    drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                    ev.Graphics.DrawString(temp_1[0], drawFont, drawBrush, drawRect, drawFormatLeft);
                    if (paperSize == 80)
                    {
                        drawRect = new RectangleF(horizOffset, verticalOffset, 103, lineHeight);
                        ev.Graphics.DrawString(temp_1[1], drawFont, drawBrush, drawRect, drawFormatRight);
                        drawRect = new RectangleF(horizOffset, verticalOffset, 191, lineHeight);
                        ev.Graphics.DrawString(temp_1[2], drawFont, drawBrush, drawRect, drawFormatRight);
                    }
                    else
                    {
                        drawRect = new RectangleF(horizOffset, verticalOffset, 83, lineHeight);
                        ev.Graphics.DrawString(temp_1[1], drawFont, drawBrush, drawRect, drawFormatRight);
                        drawRect = new RectangleF(horizOffset, verticalOffset, 145, lineHeight);
                        ev.Graphics.DrawString(temp_1[2], drawFont, drawBrush, drawRect, drawFormatRight);
                    }
                    drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                    ev.Graphics.DrawString(temp_1[3], drawFont, drawBrush, drawRect, drawFormatRight);
                }
                else
                {
                    // a is set only when the dash line is found. If the lines run out first, a
                    // keeps its earlier value.
                    a = i;
                    break;
                }
            }
            verticalOffset += lineHeight;
            drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
            // After this rule the code reads a fixed sequence of lines by stepping a: one pair, an
            // '=' rule, three pairs, a closing text line, then the QR code.
            ev.Graphics.DrawString(centeredString(lines[a], paperSize / 2 + 100, '-'), drawFont, drawBrush, drawRect, drawFormatCenter);
            a++;
            temp_1 = null;
            // The pair line is split on three spaces and needs two pieces.
            temp_1 = Regex.Split(lines[a], "   ");
            words = new List<string>();
            foreach (string word in temp_1)
            {
                if (!string.IsNullOrEmpty(word))
                    words.Add(word);
            }
            temp_1 = words.ToArray();
            verticalOffset += lineHeight;
            drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
            ev.Graphics.DrawString(temp_1[0], drawFont, drawBrush, drawRect, drawFormatLeft);
            ev.Graphics.DrawString(temp_1[1], drawFont, drawBrush, drawRect, drawFormatRight);
            a++;
            verticalOffset += lineHeight;
            drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
            // Unlike the other rules, this one uses a left-aligned format.
            ev.Graphics.DrawString(centeredString(lines[a], paperSize / 2, '='), drawFont, drawBrush, drawRect, drawFormatLeft);
            a++;
            temp_1 = null;
            // This first pair of the block is split on four spaces, and the next two pairs on
            // three.
            temp_1 = Regex.Split(lines[a], "    ");
            words = new List<string>();
            foreach (string word in temp_1)
            {
                if (!string.IsNullOrEmpty(word))
                    words.Add(word);
            }
            temp_1 = words.ToArray();
            // On 80 paper the label and value share one row. Otherwise the value drops to its own
            // row, so each pair in this block takes two rows on narrow paper.
            if (paperSize == 80)
            {
                verticalOffset += lineHeight;
                drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                ev.Graphics.DrawString(temp_1[0], drawFont, drawBrush, drawRect, drawFormatLeft);
                ev.Graphics.DrawString(temp_1[1], drawFont, drawBrush, drawRect, drawFormatRight);
            }
            else
            {
                verticalOffset += lineHeight;
                drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                ev.Graphics.DrawString(temp_1[0], drawFont, drawBrush, drawRect, drawFormatLeft);
                verticalOffset += lineHeight;
                drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                ev.Graphics.DrawString(temp_1[1], drawFont, drawBrush, drawRect, drawFormatLeft);
            }
            
            a++;
            temp_1 = null;
            temp_1 = Regex.Split(lines[a], "   ");
            words = new List<string>();
            foreach (string word in temp_1)
            {
                if (!string.IsNullOrEmpty(word))
                    words.Add(word);
            }
            temp_1 = words.ToArray();
            if (paperSize == 80)
            {
                verticalOffset += lineHeight;
                drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                ev.Graphics.DrawString(temp_1[0], drawFont, drawBrush, drawRect, drawFormatLeft);
                ev.Graphics.DrawString(temp_1[1], drawFont, drawBrush, drawRect, drawFormatRight);
            }
            else
            {
                verticalOffset += lineHeight;
                drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                ev.Graphics.DrawString(temp_1[0], drawFont, drawBrush, drawRect, drawFormatLeft);
                verticalOffset += lineHeight;
                drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                ev.Graphics.DrawString(temp_1[1], drawFont, drawBrush, drawRect, drawFormatLeft);
            }
            
            a++;
            temp_1 = null;
            temp_1 = Regex.Split(lines[a], "   ");
            words = new List<string>();
            foreach (string word in temp_1)
            {
                if (!string.IsNullOrEmpty(word))
                    words.Add(word);
            }
            temp_1 = words.ToArray();
            if (paperSize == 80)
            {
                verticalOffset += lineHeight;
                drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                ev.Graphics.DrawString(temp_1[0], drawFont, drawBrush, drawRect, drawFormatLeft);
                ev.Graphics.DrawString(temp_1[1], drawFont, drawBrush, drawRect, drawFormatRight);
            }
            else
            {
                verticalOffset += lineHeight;
                drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                ev.Graphics.DrawString(temp_1[0], drawFont, drawBrush, drawRect, drawFormatLeft);
                verticalOffset += lineHeight;
                drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                ev.Graphics.DrawString(temp_1[1], drawFont, drawBrush, drawRect, drawFormatLeft);
            }
            
            a++;
            verticalOffset += lineHeight;
            drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
            // Draws the closing text line as it stands, without splitting, before the QR code.
            ev.Graphics.DrawString(lines[a], drawFont, drawBrush, drawRect, drawFormatLeft);
            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            // Encodes verificationUrl with error correction level Q. GetGraphic(20) draws 20
            // pixels per module, and DrawImage then scales the image to 200 by 200.
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(verificationUrl,
                                         QRCodeGenerator.ECCLevel.Q);
            QRCode qrCode = new QRCode(qrCodeData);
            Bitmap qrCodeImage = qrCode.GetGraphic(20);
            Image backgroundImage = (Bitmap)qrCodeImage.Clone();
            
            if (paperSize == 80)
            {
                // The QR top is computed from the line index rather than from verticalOffset. For
                // example, a = 30 gives (30+3)*15+5 = 500.
                ev.Graphics.DrawImage(backgroundImage, 42, ((a + 3) * 15) + 5, 200, 200);
                a = a + 1;
                // Advances past the 200-high QR code plus a 10-unit gap, so the final line is
                // placed by verticalOffset.
                verticalOffset += 210;
                drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                // The line after the closing text gets the same strip-and-recentre treatment as
                // the title, with width paperSize/2-6.
                lines[a] = lines[a].Replace("=", "");
                ev.Graphics.DrawString(centeredString(lines[a], paperSize / 2 - 6, '='), drawFont, drawBrush, drawRect, drawFormatCenter);
            }
            else
            {
                // On narrow paper the row height in this formula is 16 and the offset is a+4. For
                // example, a = 30 gives (30+4)*16 = 544.
                ev.Graphics.DrawImage(backgroundImage, 4, (a + 4) * 16, 200, 200);
                a = a + 1;
                verticalOffset += 210;
                drawRect = new RectangleF(horizOffset, verticalOffset, paperWidth, lineHeight);
                lines[a] = lines[a].Replace("=", "");
                ev.Graphics.DrawString(centeredString(lines[a], paperSize / 2 - 6, '='), drawFont, drawBrush, drawRect, drawFormatCenter);
            }
            
            #endregion

        }
    }
}
