/*
 * Renders a pro forma receipt from the newline-separated text in journal onto a printed page,
 * sized by paperSize. The text is walked with one shared index, ordinalNumber, in a fixed order:
 * the title line, the header lines up to the line found by seekEleInArr, the item pairs, the
 * totals, the tax rows, the payment summary, and a QR code made from verificationUrl. Each block
 * ends at a line that starts with dashes or equals signs, and the next block starts just after
 * that line. If journal's line order changes, every later block reads the wrong lines. Layout uses
 * a 15-unit row height, and column positions depend on whether paperSize is 80.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using QRCoder;

namespace Caffe_Kasa
{
	partial class myClass
	{
		/// <summary>
		/// PrintPage handler; all drawing goes to ev.Graphics, and topMargin moves down one row
		/// before each drawn line.
		/// </summary>
		private void printProForma(object sender, System.Drawing.Printing.PrintPageEventArgs ev)
		{
			// Called with the page's Graphics before anything is drawn.
			myClass.stranaZaStampu(ev.Graphics);
			string[] strTextArray = new string[9999];
				// String split into an array by line feed character. 
			strTextArray = Regex.Split(journal, "\r\n");
				// Various fonts to use.
			Font printFont = new Font("Courier New", 9);
			SolidBrush fontBrush = new SolidBrush(Color.Black);
			Font smallBoldfont = new Font("Courier New", 8);

			// Declare variables.
			float lineWidth;
			float lineHeight = 15;
			float leftMargin = 5;
			float topMargin = 40;
			// 80 gives a 275-unit drawing width; any other paperSize gives 192, and every column
			// offset below is tuned to one of these two widths.
			if(paperSize==80)
			{
				lineWidth = 275;
			} else
			{
				lineWidth = 192;
			}
			Image imgs = Properties.Resources.logos_black;
			if(paperSize==80)
			{
				// On the wide layout the 200-unit logo starts at x=42, so its middle (142) sits
				// near the middle of the 5..280 text area.
				ev.Graphics.DrawImage(imgs, 42, 5, 200, 35);
			} else
			{
				ev.Graphics.DrawImage(imgs, 2, 16, 200, 30);
			}
			StringFormat f = new StringFormat();
			f.FormatFlags = StringFormatFlags.DirectionRightToLeft;
			strTextArray[0] = strTextArray[0].Replace("=", "");
			// The '=' characters are stripped first, then the title is passed to centeredString
			// with (80/2)-4 = 36 on wide paper.
			strTextArray[0] = centeredString(strTextArray[0], (paperSize/2) - 4, '=');
			StringFormat centerFormat = new StringFormat();
			// Centered both ways, so short title text sits in the middle of its 275 or 192 wide
			// row rectangle.
			centerFormat.LineAlignment = StringAlignment.Center;
			centerFormat.Alignment = StringAlignment.Center;
			RectangleF rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			ev.Graphics.DrawString(strTextArray[0], printFont, fontBrush, rect1, centerFormat);
			StringFormat stringFormat = new StringFormat();
			StringFormat rightFormat = new StringFormat();
			rightFormat.Alignment= System.Drawing.StringAlignment.Far;
			// Drawing the same row rectangle once with Near and once with Far gives a label at the
			// left edge and a value at the right edge.
			stringFormat.Alignment=System.Drawing.StringAlignment.Near;
			topMargin += lineHeight;
			rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			string nasloviArtikli = "Артикли";
			int ordinalNumber = 0;
			// Index of the line containing "Артикли"; the header loop stops two lines before it.
			int artStartIndex = seekEleInArr(strTextArray,nasloviArtikli);
			for(int i=1; i<artStartIndex-1; i++)
			{
				topMargin += lineHeight;
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
				// Header lines are split on runs of three spaces, and empty pieces are dropped, so
				// the label and value can be separated by any amount of padding.
				string[] headerColumns= Regex.Split(strTextArray[i],"   ");
				List<string> headerResult = new List<string>();
				foreach(var word in headerColumns)
				{
					if(!string.IsNullOrEmpty(word))
					{
						headerResult.Add(word);
					}
				}
				headerColumns=headerResult.ToArray();
				// The first six header lines may have a single part; any line after them must
				// split into at least two parts.
				if(i<=6)
				{
					try
					{
						// A second part of one character or less is treated as no value, and the
						// label is centered instead.
						if(headerColumns[1].Trim().Length>1)
						{
							ev.Graphics.DrawString(headerColumns[0].Trim(), printFont, fontBrush, rect1, stringFormat);
							ev.Graphics.DrawString(headerColumns[1].Trim(), printFont, fontBrush, rect1, rightFormat);
						} else {
							ev.Graphics.DrawString(headerColumns[0].Trim(), printFont, fontBrush, rect1, centerFormat);
						}
					}
					catch
					{
					ev.Graphics.DrawString(headerColumns[0].Trim(), printFont, fontBrush, rect1, centerFormat);
					}
				} else
				{
					ev.Graphics.DrawString(headerColumns[0].Trim(), printFont, fontBrush, rect1, stringFormat);
					ev.Graphics.DrawString(headerColumns[1].Trim(), printFont, fontBrush, rect1, rightFormat);
				}
				// After the loop, ordinalNumber holds the last header index, artStartIndex-2, so
				// the next increment lands on artStartIndex-1.
				ordinalNumber = i;
			}
			topMargin += lineHeight;
			ordinalNumber++;
			int stLen = 10;
			rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			strTextArray[artStartIndex] = strTextArray[artStartIndex].Replace("-", "");
			// The narrow layout drops the 10-unit extra width and also strips dashes from the line
			// about to be drawn; the wide layout strips only the "Артикли" line.
			if(paperSize!=80)
			{
				stLen=0;
				strTextArray[ordinalNumber] = strTextArray[ordinalNumber].Replace("-", "");
			}
			// Width passed is paperSize/2+stLen, for example 40+10=50 on 80 paper.
			ev.Graphics.DrawString(centeredString(strTextArray[ordinalNumber].Trim(), (paperSize/2)+stLen, '-'), printFont, fontBrush, rect1, centerFormat);
			topMargin += lineHeight;
			ordinalNumber++;
			rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			ev.Graphics.DrawString(strTextArray[ordinalNumber].Trim(), printFont, fontBrush, rect1, stringFormat);

			topMargin += lineHeight;
			ordinalNumber++;
			rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			ev.Graphics.DrawString(strTextArray[ordinalNumber].Trim(), printFont, fontBrush, rect1, stringFormat);
			ordinalNumber++;

			// Column-title line, split on single spaces; the code expects at least four words.
			string[] headerArray = Regex.Split(strTextArray[ordinalNumber]," ");
			List<string> hdrresult = new List<string>();
			foreach(var word in headerArray)
			{
				if(!string.IsNullOrEmpty(word))
				{
					hdrresult.Add(word);
				}
			}
			headerArray = hdrresult.ToArray();
			topMargin += lineHeight;
			rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			ev.Graphics.DrawString(headerArray[0],  printFont, fontBrush, rect1, stringFormat);
			if(paperSize==80)
			{
				// Right-aligned columns are placed by shrinking the rectangle: on 80 paper the
				// right edges fall at 5+103=108, 5+191=196 and 5+275=280.
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth-172, lineHeight);
				ev.Graphics.DrawString(headerArray[1], printFont, fontBrush, rect1, rightFormat);
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth-84, lineHeight);
				ev.Graphics.DrawString(headerArray[2], printFont, fontBrush, rect1, rightFormat);
			}  else
			{
				// Narrow layout: right edges at 5+83=88, 5+145=150 and 5+192=197.
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth-109, lineHeight);
				ev.Graphics.DrawString(headerArray[1], printFont, fontBrush, rect1, rightFormat);
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth-47, lineHeight);
				ev.Graphics.DrawString(headerArray[2], printFont, fontBrush, rect1, rightFormat);
			}
			rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			ev.Graphics.DrawString(headerArray[3], printFont, fontBrush, rect1, rightFormat);
			ordinalNumber++;
			// Items come in pairs: a name line at h, then a numbers line at h+1 with three
			// space-separated values. The scan stops at the first line that starts with five
			// dashes. Each line checked must be at least five characters long, or Substring
			// throws.
			for(int h=(artStartIndex+3); h<strTextArray.Count(); h+=2)
			{
				if (strTextArray[h].Substring(0,5) != "-----" )
				{
					topMargin += lineHeight;
					rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
					// The item name is drawn left-aligned on its own row, and its numbers go on
					// the row below.
					ev.Graphics.DrawString(strTextArray[h], printFont, fontBrush, rect1, stringFormat);
					headerArray = null;
					headerArray = Regex.Split(strTextArray[h+1]," ");
					hdrresult = new List<string>();
					foreach(var word in headerArray)
					{
						if(!string.IsNullOrEmpty(word))
						{
							hdrresult.Add(word);
						}
					}
					headerArray = hdrresult.ToArray();
					topMargin += lineHeight;
					if(paperSize==80)
					{
						rect1 = new RectangleF(leftMargin, topMargin, lineWidth-172, lineHeight);
						ev.Graphics.DrawString(headerArray[0], printFont, fontBrush, rect1, rightFormat);
						rect1 = new RectangleF(leftMargin, topMargin, lineWidth-84, lineHeight);
						ev.Graphics.DrawString(headerArray[1], printFont, fontBrush, rect1, rightFormat);
					} else
					{
						rect1 = new RectangleF(leftMargin, topMargin, lineWidth-109, lineHeight);
						ev.Graphics.DrawString(headerArray[0], printFont, fontBrush, rect1, rightFormat);
						rect1 = new RectangleF(leftMargin, topMargin, lineWidth-47, lineHeight);
						ev.Graphics.DrawString(headerArray[1], printFont, fontBrush, rect1, rightFormat);
					}
					rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
					ev.Graphics.DrawString(headerArray[2], printFont, fontBrush, rect1, rightFormat);
					// Points at the numbers line of the last item drawn, so the increment after
					// the loop reaches the dash separator.
					ordinalNumber=h+1;
				}else
				{
					break;
				}
			}
			ordinalNumber++;
			topMargin += lineHeight;
			rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			// This separator gets the full paperSize as its width, not half of it.
			ev.Graphics.DrawString(centeredString(strTextArray[ordinalNumber],paperSize,'-'), printFont, fontBrush, rect1, centerFormat);
			ordinalNumber++;
			// Total rows: each line is split on four spaces into label and value, until a line
			// starting with eight '=' characters. That line's index is kept for the next draw.
			for(int i=ordinalNumber; i<strTextArray.Count(); i++)
			{
				if (strTextArray[i].Substring(0,8) != "========" )
				{
					topMargin += lineHeight;
					rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
					headerArray = Regex.Split(strTextArray[i],"    ");
					hdrresult = new List<string>();
					foreach(var word in headerArray)
					{
						if(!string.IsNullOrEmpty(word))
						{
							hdrresult.Add(word);
						}
					}
					headerArray = hdrresult.ToArray();
					ev.Graphics.DrawString(headerArray[0], printFont, fontBrush, rect1, stringFormat);
					ev.Graphics.DrawString(headerArray[1], printFont, fontBrush, rect1, rightFormat);
				}else
				{
					ordinalNumber=i;
					break;
				}
			}
			topMargin += lineHeight;
			rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			ev.Graphics.DrawString(centeredString(strTextArray[ordinalNumber],paperSize/2,'='), printFont, fontBrush, rect1, centerFormat);

			topMargin += lineHeight;
			ordinalNumber++;
			rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			// The line after the '=' separator is trimmed and centered with spaces as the fill
			// character.
			ev.Graphics.DrawString(centeredString(strTextArray[ordinalNumber].Trim(),paperSize/2,' '), printFont, fontBrush, rect1, centerFormat);

			topMargin += lineHeight;
			ordinalNumber++;
			rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			// Existing '=' padding is removed before centeredString adds its own, so the line does
			// not get double padding.
			strTextArray[ordinalNumber] = strTextArray[ordinalNumber].Replace("=", "");
			ev.Graphics.DrawString(centeredString(strTextArray[ordinalNumber],paperSize/2,'='), printFont, fontBrush, rect1, centerFormat);

			ordinalNumber++;
			// Tax-style rows of four single-space-separated values use the same column edges as
			// the item header. The scan stops at the next line starting with five dashes.
			for(int i=ordinalNumber; i<strTextArray.Count(); i++)
			{
				if (strTextArray[i].Substring(0,5) != "-----" )
				{
					topMargin += lineHeight;
					headerArray = null;
					headerArray = Regex.Split(strTextArray[i]," ");
					hdrresult = new List<string>();
					foreach(var word in headerArray)
					{
						if(!string.IsNullOrEmpty(word))
						{
							hdrresult.Add(word);
						}
					}
					headerArray = hdrresult.ToArray();
					rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
					ev.Graphics.DrawString(headerArray[0], printFont, fontBrush, rect1, stringFormat);
					if(paperSize==80)
					{
						rect1 = new RectangleF(leftMargin, topMargin, lineWidth-172, lineHeight);
						ev.Graphics.DrawString(headerArray[1], printFont, fontBrush, rect1, rightFormat);
						rect1 = new RectangleF(leftMargin, topMargin, lineWidth-84, lineHeight);
						ev.Graphics.DrawString(headerArray[2], printFont, fontBrush, rect1, rightFormat);
					} else
					{
						rect1 = new RectangleF(leftMargin, topMargin, lineWidth-109, lineHeight);
						ev.Graphics.DrawString(headerArray[1], printFont, fontBrush, rect1, rightFormat);
						rect1 = new RectangleF(leftMargin, topMargin, lineWidth-47, lineHeight);
						ev.Graphics.DrawString(headerArray[2], printFont, fontBrush, rect1, rightFormat);
					}
					rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
					ev.Graphics.DrawString(headerArray[3], printFont, fontBrush, rect1, rightFormat);
				}else
				{
					ordinalNumber=i;
					break;
				}
			}
			topMargin += lineHeight;
			rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			ev.Graphics.DrawString(centeredString(strTextArray[ordinalNumber],paperSize,'-'), printFont, fontBrush, rect1, centerFormat);
			ordinalNumber++;

			headerArray = null;
			// Split on three spaces into a label and a value on one row.
			headerArray = Regex.Split(strTextArray[ordinalNumber],"   ");
			hdrresult = new List<string>();
			foreach(var word in headerArray)
			{
				if(!string.IsNullOrEmpty(word))
				{
					hdrresult.Add(word);
				}
			}
			headerArray = hdrresult.ToArray();

			topMargin += lineHeight;
			rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			ev.Graphics.DrawString(headerArray[0], printFont, fontBrush, rect1, stringFormat);
			ev.Graphics.DrawString(headerArray[1], printFont, fontBrush, rect1, rightFormat);
			ordinalNumber++;

			topMargin += lineHeight;
			rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			ev.Graphics.DrawString(centeredString(strTextArray[ordinalNumber],paperSize/2,'='), printFont, fontBrush, rect1, centerFormat);
			headerArray = null;

			ordinalNumber++;
			// On narrow paper the label and value are drawn on two rows, so topMargin advances
			// twice and later content moves down one extra row.
			headerArray = Regex.Split(strTextArray[ordinalNumber],"    ");
			hdrresult = new List<string>();
			foreach(var word in headerArray)
			{
				if(!string.IsNullOrEmpty(word))
				{
					hdrresult.Add(word);
				}
			}
			headerArray = hdrresult.ToArray();
			if(paperSize==80)
			{
				topMargin += lineHeight;
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
				ev.Graphics.DrawString(headerArray[0], printFont, fontBrush, rect1, stringFormat);
				ev.Graphics.DrawString(headerArray[1], printFont, fontBrush, rect1, rightFormat);
			} else
			{
				topMargin += lineHeight;
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
				ev.Graphics.DrawString(headerArray[0], printFont, fontBrush, rect1, stringFormat);
				topMargin += lineHeight;
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
				ev.Graphics.DrawString(headerArray[1], printFont, fontBrush, rect1, stringFormat);
			}
			headerArray = null;

			ordinalNumber++;
			// This line is split on two spaces instead of four; otherwise it is laid out like the
			// row above.
			headerArray = Regex.Split(strTextArray[ordinalNumber],"  ");
			hdrresult = new List<string>();
			foreach(var word in headerArray)
			{
				if(!string.IsNullOrEmpty(word))
				{
					hdrresult.Add(word);
				}
			}
			headerArray = hdrresult.ToArray();
			if(paperSize==80)
			{
				topMargin += lineHeight;
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
				ev.Graphics.DrawString(headerArray[0],printFont, fontBrush, rect1, stringFormat);
				ev.Graphics.DrawString(headerArray[1], printFont, fontBrush, rect1, rightFormat);
			} else
			{
				topMargin += lineHeight;
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
				ev.Graphics.DrawString(headerArray[0], printFont, fontBrush, rect1, stringFormat);
				topMargin += lineHeight;
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
				ev.Graphics.DrawString(headerArray[1], printFont, fontBrush, rect1, stringFormat);
			}
			headerArray = null;

			ordinalNumber++;
			headerArray = Regex.Split(strTextArray[ordinalNumber],"    ");
			hdrresult = new List<string>();
			foreach(var word in headerArray)
			{
				if(!string.IsNullOrEmpty(word))
				{
					hdrresult.Add(word);
				}
			}
			headerArray = hdrresult.ToArray();
			if(paperSize==80)
			{
				topMargin += lineHeight;
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
				ev.Graphics.DrawString(headerArray[0], printFont, fontBrush, rect1, stringFormat);
				ev.Graphics.DrawString(headerArray[1], printFont, fontBrush, rect1, rightFormat);
			} else
			{
				topMargin += lineHeight;
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
				ev.Graphics.DrawString(headerArray[0], printFont, fontBrush, rect1, stringFormat);
				topMargin += lineHeight;
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
				ev.Graphics.DrawString(headerArray[1], printFont, fontBrush, rect1, stringFormat);
			}
			ordinalNumber++;
			topMargin += lineHeight;
			rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
			ev.Graphics.DrawString(centeredString(strTextArray[ordinalNumber],paperSize/2, '='), printFont, fontBrush, rect1,  centerFormat);

			var qrGenerator = new QRCodeGenerator();
			// The QR payload is verificationUrl with error correction level Q. GetGraphic(20)
			// draws 20 pixels per module, and DrawImage then scales the bitmap to 200x200.
			var qrCodeData = qrGenerator.CreateQrCode(verificationUrl, QRCodeGenerator.ECCLevel.Q);
			var qrCode = new QRCode(qrCodeData);
			System.Drawing.Bitmap qrCodeImage = qrCode.GetGraphic(20);
			Image ex1 = (Bitmap)qrCodeImage.Clone();
			if(paperSize==80)
			{
				// Wide layout: the code is drawn one row below the current position, then
				// topMargin advances 210 for the closing line.
				ev.Graphics.DrawImage(ex1, 42, topMargin + lineHeight, 200, 200);
				ordinalNumber++;
				topMargin += 210;
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
				strTextArray[ordinalNumber] = strTextArray[ordinalNumber].Replace("=", "");
				ev.Graphics.DrawString(centeredString(strTextArray[ordinalNumber],(paperSize / 2)-6, '='), printFont, fontBrush, rect1,  centerFormat);
			} else
			{
				// Narrow layout: the code's top is computed from the line index instead, as
				// (ordinalNumber+4)*16. For example, index 40 gives y=704.
				ev.Graphics.DrawImage(ex1, 4, (ordinalNumber + 4) * 16, 200, 200);
				ordinalNumber++;
				topMargin += 210;
				rect1 = new RectangleF(leftMargin, topMargin, lineWidth, lineHeight);
				strTextArray[ordinalNumber] = strTextArray[ordinalNumber].Replace("=", "");
				// The last line has its '=' removed and is re-centered with width paperSize/2-6,
				// which is 34 on 80 paper.
				ev.Graphics.DrawString(centeredString(strTextArray[ordinalNumber],(paperSize / 2)-6, '='), printFont, fontBrush, rect1,  centerFormat);
			}
		}
	}
}
