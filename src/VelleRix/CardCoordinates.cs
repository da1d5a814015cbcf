using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

// This part of the program displays the Coordinates-Tab:
// This shows a card which is printed on in the real world,
// you can print text or an image on the card.
// Whenever you change a setting,
// A visualisation of the printed area is shown.

namespace VelleRix
{
	/// <summary>
	/// Preview of one card: pan is the printable field, and pEraseArea, picTxt and panImage mark
	/// the erase area, the text start and the image inside it.
	/// </summary>
	public class CardCoordinates : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox cardBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel pEraseArea;
		private System.Windows.Forms.PictureBox picTxt;
		private System.Windows.Forms.Panel pan;
		private System.Windows.Forms.Panel panImage;
		

		public CardCoordinates()
		{
			InitializeComponent();
		}

		private void CardCoordinates_Load(object sender, System.EventArgs e)
		{
			// Reparenting makes Left and Top of the three markers relative to pan, which every
			// Show method scales against.
			pEraseArea.Parent = pan;
			picTxt.Parent = pan;
			panImage.Parent = pan;
			// Nothing is shown until a Show method is called.
			Cleanup();
		}

		//To keep the areas on Mars the same size we set the borders around cardBox
		public void LoadMarsBorders()
		{
			// pan sits inside the card image, 20 px in from the left and right and 10 px in from
			// the top and bottom. Example: a 300 by 190 cardBox gives a 260 by 170 pan. Call one
			// of the border methods before a Show method, as those read pan's size.
			pan.Parent = cardBox;
			pan.Width = cardBox.Width - 40;
			pan.Height = cardBox.Height - 20;
			pan.Top = 10;
			pan.Left = 20;
		}

		public void LoadSmartBorders()
		{
			// Smart, EasyPrinter and CXone all use the same 5 px margin on each side.
			pan.Parent = cardBox;
			pan.Width = cardBox.Width - 10;
			pan.Height = cardBox.Height - 10;
			pan.Top = 5;
			pan.Left = 5;
		}

		public void LoadEasyPrinterBorders()
		{
			pan.Parent = cardBox;
			pan.Width = cardBox.Width - 10;
			pan.Height = cardBox.Height - 10;
			pan.Top = 5;
			pan.Left = 5;
		}

		public void LoadCXonePrinterBorders()
		{
			pan.Parent = cardBox;
			pan.Width = cardBox.Width - 10;
			pan.Height = cardBox.Height - 10;
			pan.Top = 5;
			pan.Left = 5;
		}


		//--- Cleanup ---
		//this resets all Displays to no longer be visible
		public void Cleanup()
		{
			// Only hides the markers; their last size, position and image stay until the next Show
			// call.
			pEraseArea.Visible = false;
			picTxt.Visible = false;
			panImage.Visible = false;
		}

		//--- Ersetzen von Textbereich, Smart-Karten ---
		//Anzeige für Ersetzen von Textbereichen - Smart-Karten:
		public void ShowEraseAreaSmart(int xStart, int xEnd, int yStart, int yEnd, bool Rotate, bool Landscape)
		{	
			pEraseArea.Visible = true;
			yStart -= 100;	//y coordinates start at 100 therfore we have to correct manually
			yEnd -= 100;

			if (Landscape) 
			{
				if (!Rotate)
				{
					// Multiply before dividing so integer division loses only the last pixel.
					// Example: yStart 200 after the shift, pan.Width 300 gives 200*300/990 = 60;
					// dividing first would give 0.
					pEraseArea.Left = yStart * pan.Width / 990;
					pEraseArea.Width = (yEnd - yStart) * pan.Width / 990;
					pEraseArea.Top = (48 - xEnd) * pan.Height / 48; 
					pEraseArea.Height = (xEnd - xStart) * pan.Height / 48;
				} 
				else
				{					
					// The turned card mirrors the area, so the left edge comes from yEnd measured
					// back from the right side of pan.
					pEraseArea.Left = pan.Width - yEnd * pan.Width / 990; 
					pEraseArea.Width = (yEnd - yStart) * pan.Width / 990;
					pEraseArea.Top = xStart * pan.Height / 48;										  
					pEraseArea.Height = (xEnd - xStart) * pan.Height / 48;
				}
			} 
			else 
			{
				if (!Rotate)
				{
					pEraseArea.Left = yStart * pan.Width / 990; 
					pEraseArea.Width = (yEnd - yStart) * pan.Width / 990; 
					pEraseArea.Top = (48 - xEnd) * pan.Height / 48; 
					pEraseArea.Height = (xEnd - xStart) * pan.Height / 48;
				} 
				else
				{					
					pEraseArea.Left = pan.Width - yEnd * pan.Width / 990;
					pEraseArea.Width = (yEnd - yStart) * pan.Width / 990; 
					pEraseArea.Top = xStart * pan.Height / 48; 
					pEraseArea.Height = (xEnd - xStart) * pan.Height / 48;
				}
			}
		}

		//--- Location of Text, Smart-Cards ---
		//show Location of Text
		public void ShowPrintAreaSmart(int xPos, int yPos, bool Rotate, bool Landscape)
		{		
			picTxt.Visible = true;
			// The marker bitmaps are looked up by name in the project resources for each call.
			System.Resources.ResourceManager applRes = new System.Resources.ResourceManager("VelleRix.Properties.Resources", this.GetType().Assembly);

			if (Landscape) 
			{
				// Landscape uses a wide, flat marker; portrait below swaps the sides to 5 by 25.
				picTxt.Width = 25; picTxt.Height = 5;

				if (!Rotate)
				{
					// Subtracting picTxt.Width puts the marker's right edge on the position, so it
					// lies on the other side of the point than in the turned case.
					picTxt.Left = (yPos - 100) * pan.Width / 990 - picTxt.Width; 
					picTxt.Top = (48 - xPos) * pan.Height/48; 
					picTxt.Image = (Image)applRes.GetObject("DatumLandscapeRotate");
				} 
				else
				{					
					picTxt.Left = pan.Width - (yPos - 100) * pan.Width / 990;
					picTxt.Top = xPos * pan.Height / 48; ;		
					picTxt.Image = (Image)applRes.GetObject("DatumLandscape");
				}
			} 
			else 
			{
				picTxt.Width = 5; picTxt.Height = 25;

				if (!Rotate)
				{
					picTxt.Left = (yPos - 100) * pan.Width / 990; 
					picTxt.Top = pan.Height - xPos * pan.Height / 48 - picTxt.Height;
					picTxt.Image = (Image)applRes.GetObject("DatumPortrait");
				} 
				else
				{
					picTxt.Left = pan.Width - (yPos - 100) * pan.Width / 990 - picTxt.Width; 
					picTxt.Top = xPos * pan.Height / 48; ;	
					picTxt.Image = (Image)applRes.GetObject("DatumPortraitRotate");
				}
			}
			applRes = null;
		}

		//--- Show Location of Image, Smart-Cards ---
		//we want to display the imagePanel/Datum 
		//		with its corner being on X and Y - Values given by the Coordinate-Tab
		//		with its rotation  -simulating what Rotation is done within the printer instead of rotating the card
		//		with its Width and Height - given by the bitmap used
		//		if the Card is rotated by 180° we nead to adapt our calcualtions
		public void ShowImageAreaSmart(int xPos, int yPos, int Width, int Height, RotateFlipType Rotation, bool CardRotate180)
		{
			picTxt.Visible = false;
			pEraseArea.Visible = true;
			panImage.Visible = true;
			// Float division keeps the fraction of the scale; integer division here would give 0
			// whenever pan is narrower than 890. The bitmap Height sets the horizontal size
			// because the image lies turned on the card. Example: pan.Width 445, Height 200 gives
			// 100.
			panImage.Width = (int)((float)(pan.Width / 890F) * Height);	//890 because ImageArea goes only 46 mm instead of 48mm
			panImage.Height = (int)((float)(pan.Height / 48F) * Width);

			if (CardRotate180)
			{
				// Example: pan.Width 445, yPos 300, Height 100 gives (990-300-100)*445/890 = 295.
				panImage.Left = (990 - yPos - Height) * pan.Width / 890; 
				panImage.Top = xPos * pan.Height / 48;
			}
			else
			{
				panImage.Left = (yPos - 100) * pan.Width / 890;
				panImage.Top = (48 - xPos - Width) * pan.Height / 48;
			}

			// new Bitmap needs both sizes above zero, so a tiny or zero image still gets a 1 px
			// marker.
			if(panImage.Width < 1) {panImage.Width = 1;}
			if(panImage.Height < 1) {panImage.Height = 1;}

			// The ellipse is a tenth of the marker's size; below 10 px it shrinks to 0.
			int ellipseWidth = panImage.Width/10;
			int ellipseHeight = panImage.Height/10;
			Bitmap bmp = new Bitmap(panImage.Width, panImage.Height);
			Graphics panImageGraphics = Graphics.FromImage(bmp);
						
			//Simulate Pen and Image location
			panImageGraphics.DrawLine(Pens.Blue, new Point(1,1), new Point(panImage.Width - 1, panImage.Height/2));
			panImageGraphics.DrawLine(Pens.Blue, new Point(1,panImage.Height - 1), new Point(panImage.Width - 1, panImage.Height/2));
			panImageGraphics.DrawEllipse(Pens.Blue, panImage.Width - 2 - ellipseWidth, 2, ellipseWidth, ellipseHeight); 
			panImageGraphics.Dispose();

			// Order matters: the 180° turn for an unturned card comes first, then the printer's
			// own Rotation. A 90° or 270° Rotation swaps the bitmap sides, and DrawImage stretches
			// it back into panImage's size.
			if (!CardRotate180) { bmp.RotateFlip(RotateFlipType.Rotate180FlipNone); }
			bmp.RotateFlip(Rotation); 

			Graphics mygraph = Graphics.FromHwnd(panImage.Handle);
			mygraph.DrawImage(bmp, 0, 0, panImage.Width, panImage.Height);		
			mygraph.Dispose();
			bmp.Dispose();
		}

		//--- Ersetzen von Textbereich, Mars-Karten ---
		//Anzeige für Ersetzen von Textbereichen - Mars-Karten:
		public void ShowEraseAreaMars(int xStart, int xEnd, int yStart, int yEnd, bool Rotate)
		{
			pEraseArea.Visible = true;

			if (!Rotate)
			{
			// Mars coordinates have no start offset and are mirrored when not turned. Example:
			// pan.Width 575, yEnd 100 gives Left 475.
			pEraseArea.Left = pan.Width - (yEnd * pan.Width / 575); 
			pEraseArea.Width = (yEnd - yStart)*pan.Width / 575;
			pEraseArea.Top = xStart * pan.Height / 38; 
			pEraseArea.Height = (xEnd - xStart)*pan.Height / 38;
			}
			else
			{
			pEraseArea.Left = yStart * pan.Width / 575; 
			pEraseArea.Width = (yEnd - yStart)*pan.Width / 575;
			pEraseArea.Top = (38 - xEnd)*pan.Height / 38;
			pEraseArea.Height = (xEnd - xStart)*pan.Height / 38;
			}
		}

		//--- Location of Text, Mars-Cards ---
		//show Location of Text
		public void ShowPrintAreaMars(int xPos, int yPos, bool Rotate, bool Landscape)
		{
			picTxt.Visible = true;
			System.Resources.ResourceManager applRes = new System.Resources.ResourceManager("VelleRix.Properties.Resources", this.GetType().Assembly);

			if (Landscape) 
			{
				// Mars markers are twice the size of those for the other printers.
				picTxt.Width = 50; picTxt.Height = 10;

				if (!Rotate)
				{
					picTxt.Left = yPos * pan.Width / 575; 
					picTxt.Top = (38 - xPos) * pan.Height/38 - picTxt.Height; 
					picTxt.Image = (Image)applRes.GetObject("DatumLandscape");
				} 
				else
				{					
					picTxt.Left = pan.Width - yPos * pan.Width / 575 - picTxt.Width;
					picTxt.Top = xPos * pan.Height / 38; 	;	
					picTxt.Image = (Image)applRes.GetObject("DatumLandscapeRotate");
				}
			}
			else
			{
				picTxt.Width = 10; picTxt.Height = 50;

				if (!Rotate)
				{
					picTxt.Left = yPos * pan.Width / 575; 
					picTxt.Top = pan.Height - xPos * pan.Height / 38 - picTxt.Height;
					picTxt.Image = (Image)applRes.GetObject("DatumPortrait");
				} 
				else
				{
					picTxt.Left = pan.Width - yPos * pan.Width / 575 - picTxt.Width; 
					picTxt.Top = xPos * pan.Height / 38; 	
					picTxt.Image = (Image)applRes.GetObject("DatumPortraitRotate");
				}
			}
			applRes = null;
		}

		//--Erase Safe Data Area--- EasyPrinter
		//Anzeige für Ersetzen des sicheren Datenbereichs - EasyPrinter-Karten:
		public void ShowEraseAreaEasyPrinter(int xStart, int xEnd, int yStart, int yEnd, bool Rotate, bool Landscape)
		{	
			pEraseArea.Visible = true;
			// Every position below uses the shifted yStart and yEnd.
			yStart -= 120;	//y coordinates start at 120 therfore we have to correct manually (120 instead of 100!)
			yEnd -= 120;

			if (Landscape) 
			{
				if (!Rotate)
				{
					pEraseArea.Left = yStart * pan.Width / 1150;
					pEraseArea.Width = (yEnd - yStart) * pan.Width / 1150;	
					pEraseArea.Top = (86 - xEnd) * pan.Height / 86; 
					pEraseArea.Height = (xEnd - xStart) * pan.Height / 86;	
				} 
				else
				{					
					pEraseArea.Left = pan.Width - yEnd * pan.Width / 1150; 
					pEraseArea.Width = (yEnd - yStart) * pan.Width / 1150;
					pEraseArea.Top = xStart * pan.Height / 86;										  
					pEraseArea.Height = (xEnd - xStart) * pan.Height / 86;
				}
			} 
			else 
			{
				if (!Rotate)
				{
					pEraseArea.Left = yStart * pan.Width / 1150; 
					pEraseArea.Width = (yEnd - yStart) * pan.Width / 1150; 
					pEraseArea.Top = (86 - xEnd) * pan.Height / 86; 
					pEraseArea.Height = (xEnd - xStart) * pan.Height / 86;	
				} 
				else
				{					
					pEraseArea.Left = pan.Width - yEnd * pan.Width / 1150;
					pEraseArea.Width = (yEnd - yStart) * pan.Width / 1150; 
					pEraseArea.Top = xStart * pan.Height / 86;
					pEraseArea.Height = (xEnd - xStart) * pan.Height / 86;	
				}
			}
		}

		//--- Location of Text, EasyPrinter card ---
		//show Location of Text
		public void ShowPrintAreaEasyPrinter(int xPos, int yPos, bool Rotate, bool Landscape)
		{		
			// Unlike the other text views, this one also hides the image marker and shows the
			// erase area.
			panImage.Visible = false;		
			pEraseArea.Visible = true;
			picTxt.Visible = true;
			System.Resources.ResourceManager applRes = new System.Resources.ResourceManager("VelleRix.Properties.Resources", this.GetType().Assembly);

			//Examine X-Positioning whether we are Landscape our set to Portrait
			if (Landscape) 
			{
				picTxt.Width = 25; picTxt.Height = 5;

				if (!Rotate)
				{
					picTxt.Left = (yPos - 120) * pan.Width / 1150 - picTxt.Width; 
					picTxt.Top = (86 - xPos) * pan.Height/86;
					picTxt.Image = (Image)applRes.GetObject("DatumLandscapeRotate");
				} 
				else
				{					
					picTxt.Left = pan.Width - (yPos - 120) * pan.Width / 1150;
					picTxt.Top = xPos * pan.Height / 86; 			
					picTxt.Image = (Image)applRes.GetObject("DatumLandscape");
				}
			} 
			else 
			{
				picTxt.Width = 5; picTxt.Height = 25;

				if (!Rotate)
				{
					picTxt.Left = (yPos - 120) * pan.Width / 1150; 
					picTxt.Top = pan.Height - xPos * pan.Height / 86 - picTxt.Height;
					picTxt.Image = (Image)applRes.GetObject("DatumPortrait");
				} 
				else
				{
					picTxt.Left = pan.Width - (yPos - 120) * pan.Width / 1150 - picTxt.Width;
					picTxt.Top = xPos * pan.Height / 86; 	;	
					picTxt.Image = (Image)applRes.GetObject("DatumPortraitRotate");
				}
			}
			applRes = null;
		}

		//--- Show Location of Image, EasyPrinter card ---
		//we want to display the imagePanel/Datum 
		//		with its corner being on X and Y - Values given by the Coordinate-Tab
		//		with its rotation  -simulating what Rotation is done within the printer instead of rotating the card
		//		with its Width and Height - given by the bitmap used
		//		if the Card is rotated by 180° we need to adapt our calcualtions
		public void ShowImageAreaEasyPrinter(int xPos, int yPos, int Width, int Height, RotateFlipType Rotation, bool CardRotate180)
		{		
			picTxt.Visible = false;
			pEraseArea.Visible = true;
			panImage.Visible = true;
			// Same scaling as the Smart image, with 1030 as the divisor.
			panImage.Width = (int)((float)(pan.Width / 1030F) * Height);	//1030 instead of 1150 because of bad ImageArea settings (100+)
			panImage.Height = (int)((float)(pan.Height / 86F) * Width);

			if (CardRotate180)
			{
				// For a turned card the left edge is measured back from 1150 and the image height
				// is taken off. Example: pan.Width 515, yPos 200, Height 100 gives
				// (1150-200-100)*515/1030 = 425.
				panImage.Left = (1150 - yPos - Height) * pan.Width / 1030; 
				panImage.Top = xPos * pan.Height / 86;
			}
			else
			{
				panImage.Left = (yPos - 120) * pan.Width / 1030;
				panImage.Top = (86 - xPos - Width) * pan.Height / 86;
			}

			if(panImage.Width < 1) {panImage.Width = 1;}
			if(panImage.Height < 1) {panImage.Height = 1;}

			int ellipseWidth = panImage.Width/10;
			int ellipseHeight = panImage.Height/10;
			Bitmap bmp = new Bitmap(panImage.Width, panImage.Height);
			Graphics panImageGraphics = Graphics.FromImage(bmp);
			
			//Simulate Pen and Image location
			panImageGraphics.DrawLine(Pens.Blue, new Point(1,1), new Point(panImage.Width - 1, panImage.Height/2));
			panImageGraphics.DrawLine(Pens.Blue, new Point(1,panImage.Height - 1), new Point(panImage.Width - 1, panImage.Height/2));
			panImageGraphics.DrawEllipse(Pens.Blue, panImage.Width - 2 - ellipseWidth, 2, ellipseWidth, ellipseHeight); 
			panImageGraphics.Dispose();

			if (!CardRotate180) { bmp.RotateFlip(RotateFlipType.Rotate180FlipNone); }
			bmp.RotateFlip(Rotation); 

			Graphics mygraph = Graphics.FromHwnd(panImage.Handle);
			mygraph.DrawImage(bmp, 0, 0, panImage.Width, panImage.Height);		
			mygraph.Dispose();
			bmp.Dispose();
		}

		//--Erase Safe Data Area--- Gen3
		//Anzeige für Ersetzen des sicheren Datenbereichs - Gen3-Karten:
		public void ShowEraseAreaCXone(int xStart, int xEnd, int yStart, int yEnd, bool Rotate, bool Landscape)
		{	
			pEraseArea.Visible = true;
			yStart -= 100;	//y coordinates start at 100 therfore we have to correct manually
			yEnd -= 100;

			if (Landscape) 
			{
				if (!Rotate)
				{
					pEraseArea.Left = yStart * pan.Width / 999;
					pEraseArea.Width = (yEnd - yStart) * pan.Width / 999;
					pEraseArea.Top = (48 - xEnd) * pan.Height / 48; 
					pEraseArea.Height = (xEnd - xStart) * pan.Height / 48;
				} 
				else
				{					
					pEraseArea.Left = pan.Width - yEnd * pan.Width / 999; 
					pEraseArea.Width = (yEnd - yStart) * pan.Width / 999;
					pEraseArea.Top = xStart * pan.Height / 48;										  
					pEraseArea.Height = (xEnd - xStart) * pan.Height / 48;
				}
			} 
			else 
			{
				if (!Rotate)
				{
					pEraseArea.Left = yStart * pan.Width / 999; 
					pEraseArea.Width = (yEnd - yStart) * pan.Width / 999; 
					pEraseArea.Top = (48 - xEnd) * pan.Height / 48; 
					pEraseArea.Height = (xEnd - xStart) * pan.Height / 48;
				} 
				else
				{					
					pEraseArea.Left = pan.Width - yEnd * pan.Width / 999;
					pEraseArea.Width = (yEnd - yStart) * pan.Width / 999; 
					pEraseArea.Top = xStart * pan.Height / 48; 
					pEraseArea.Height = (xEnd - xStart) * pan.Height / 48;
				}
			}
		}

		//--- Location of Text, Gen3 Cards ---
		//show Location of Text
		public void ShowPrintAreaCXone(int xPos, int yPos, bool Rotate, bool Landscape)
		{		
			picTxt.Visible = true;
			System.Resources.ResourceManager applRes = new System.Resources.ResourceManager("VelleRix.Properties.Resources", this.GetType().Assembly);

			if (Landscape) 
			{
				picTxt.Width = 25; picTxt.Height = 5;

				if (!Rotate)
				{
					picTxt.Left = (yPos - 100) * pan.Width / 999 - picTxt.Width; 
					picTxt.Top = (48 - xPos) * pan.Height/48; 
					picTxt.Image = (Image)applRes.GetObject("DatumLandscapeRotate");
				} 
				else
				{					
					picTxt.Left = pan.Width - (yPos - 100) * pan.Width / 999;
					picTxt.Top = xPos * pan.Height / 48; 		
					picTxt.Image = (Image)applRes.GetObject("DatumLandscape");
				}
			} 
			else 
			{
				picTxt.Width = 5; picTxt.Height = 25;

				if (!Rotate)
				{
					picTxt.Left = (yPos - 100) * pan.Width / 999; 
					picTxt.Top = pan.Height - xPos * pan.Height / 48 - picTxt.Height;
					picTxt.Image = (Image)applRes.GetObject("DatumPortrait");
				} 
				else
				{
					picTxt.Left = pan.Width - (yPos - 100) * pan.Width / 999 - picTxt.Width; 
					picTxt.Top = xPos * pan.Height / 48; 
					picTxt.Image = (Image)applRes.GetObject("DatumPortraitRotate");
				}
			}
			applRes = null;
		}

		protected override void Dispose(bool disposing)
		{
			//Clean up any resources being used. 
			if (disposing && (components != null)) {components.Dispose();}
			base.Dispose(disposing);
		}

		#region Designer generated Code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CardCoordinates));
			this.label1 = new System.Windows.Forms.Label();
			this.pEraseArea = new System.Windows.Forms.Panel();
			this.pan = new System.Windows.Forms.Panel();
			this.picTxt = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.cardBox = new System.Windows.Forms.PictureBox();
			this.panImage = new System.Windows.Forms.Panel();
			this.pan.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picTxt)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cardBox)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// pEraseArea
			// 
			resources.ApplyResources(this.pEraseArea, "pEraseArea");
			this.pEraseArea.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
			this.pEraseArea.Name = "pEraseArea";
			// 
			// pan
			// 
			resources.ApplyResources(this.pan, "pan");
			this.pan.Controls.Add(this.panImage);
			this.pan.Controls.Add(this.picTxt);
			this.pan.Controls.Add(this.pEraseArea);
			this.pan.Name = "pan";
			// 
			// picTxt
			// 
			resources.ApplyResources(this.picTxt, "picTxt");
			this.picTxt.Name = "picTxt";
			this.picTxt.TabStop = false;
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Image = global::VelleRix.Properties.Resources.pfeil;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// cardBox
			// 
			resources.ApplyResources(this.cardBox, "cardBox");
			this.cardBox.Image = global::VelleRix.Properties.Resources.kontaktbehaftete_chipkarte;
			this.cardBox.Name = "cardBox";
			this.cardBox.TabStop = false;
			// 
			// panImage
			// 
			resources.ApplyResources(this.panImage, "panImage");
			this.panImage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
			this.panImage.Name = "panImage";
			// 
			// CardCoordinates
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pan);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.cardBox);
			this.Name = "CardCoordinates";
			this.Load += new System.EventHandler(this.CardCoordinates_Load);
			this.pan.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picTxt)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cardBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
