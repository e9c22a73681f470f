using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;
using OpenNETCF.Drawing.Imaging;

namespace Freda2 
{
	public class BookshelfListBox : System.Windows.Forms.UserControl 
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		}

		int HSCROLL_WIDTH = 40;
		int VSCROLL_WIDTH = 30;

		Bitmap offScreen;

		VScrollBar vs;
		HScrollBar hs;

		List<string> rowsToDisplay;
		List<IImage> thumbnailCache;

		private Font titleFont;
		private Font authorFont;

		private System.Windows.Forms.Timer driftTimer;

		int itemHeight;
		int selectedIndex;

		int lineLength;
		int mouseDownY;
		int lastMouseMoveY;
		int lastMouseMoveX;

		int lastMouseMoveTicks;

		public BookshelfListBox() 
		{
			vs = new VScrollBar();
			vs.Parent = this;
			vs.Visible = false;
			vs.SmallChange = 8;
			vs.Minimum = 0;
			vs.ValueChanged += ScrollValueChanged;

			hs = new HScrollBar();
			hs.Parent = this;
			hs.Visible = true;
			hs.SmallChange = 4;
			hs.Minimum = 0;
			hs.ValueChanged += ScrollValueChanged;

			itemHeight = -1;
			rowsToDisplay = new List<string>();
			thumbnailCache = new List<IImage>();
			selectedIndex = -1;

			lineLength = -1;
			mouseDownY = -1;
			lastMouseMoveY = -1;
			lastMouseMoveX = -1;
			lastMouseMoveTicks = -1;

			SetFont((string)Program.Control.GetSettingValue("fontname"));

			driftTimer = new System.Windows.Forms.Timer();
			driftTimer.Enabled = false;
			driftTimer.Tick += driftTimer_Tick;

			xVelocity = 0;
			yVelocity = 0;

			InitializeComponent();
		}

		public void SetFont(string fontName)
		{
			if (titleFont != null) titleFont.Dispose();
			if (authorFont != null) authorFont.Dispose();
			titleFont = new System.Drawing.Font(fontName, 12, FontStyle.Bold);
			authorFont = new System.Drawing.Font(fontName, 9, FontStyle.Italic);

			Graphics g = this.CreateGraphics();
			ItemHeight = (int)(g.MeasureString("A", titleFont).Height + g.MeasureString("A", authorFont).Height + 16);
			g.Dispose();
		}
		#region Properties
		//control inspection externall
		protected Bitmap OffScreen
		{
			get
			{
				return offScreen;
			}
		}
		protected VScrollBar VScrollBar
		{
			get
			{
				return vs;
			}
		}
		#endregion

		#region Events

		//as well as other items, we generate our own items changed events
		//we override Selected Index
		public event EventHandler SelectedIndexChanged;

		/// <summary>
		/// raises the SelectedIndexChanged event
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			if (SelectedIndexChanged != null)
				SelectedIndexChanged(this, e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			mouseDownY = e.Y;
			lastMouseMoveY = e.Y;
			lastMouseMoveX = e.X;
			lastMouseMoveTicks = Environment.TickCount;
			driftTimer.Enabled = false;
			xVelocity = 0;
			yVelocity = 0;
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// A stylus only moves while it touches; a mouse passing over the list scrolls nothing.
			if (e.Button == MouseButtons.None) return;
			int xdiff;
			if (lastMouseMoveX != -1)
			{
				xdiff = lastMouseMoveX - e.X;
				if ((hs.Value + xdiff) >= hs.Minimum && (hs.Value + xdiff) <= hs.Maximum)
					hs.Value += xdiff;
			}

			int ydiff;
			if (lastMouseMoveY != -1)
			{
				ydiff = lastMouseMoveY - e.Y;
				if ((vs.Value + ydiff) >= vs.Minimum && (vs.Value + ydiff) <= vs.Maximum)
					vs.Value += ydiff;
			}

			int currentTicks = Environment.TickCount;
			int interval = currentTicks - lastMouseMoveTicks;

			// TickCount starts at -1 in the constructor and is reset in OnMouseDown. When it or
			// either last position is still unset, there is no previous sample, so velocity is
			// zeroed rather than computed from a sentinel, as it is for a move in the same tick.
			if (lastMouseMoveTicks <=0 || interval == 0 || lastMouseMoveX == -1 || lastMouseMoveY == -1)
			{
				xVelocity = 0;
				yVelocity = 0;
			}
			else
			{
				// Velocity is pixels per 100 ms: the move delta times 100 / interval.
				// Example: 20 px in 50 ms gives 20 * 100 / 50 = 40.
				xVelocity = (float)(e.X-lastMouseMoveX) * 100 / interval;
				yVelocity = (float)(e.Y-lastMouseMoveY) * 100 / interval;
			}

			lastMouseMoveY = e.Y;
			lastMouseMoveX = e.X;
			lastMouseMoveTicks = Environment.TickCount;
			driftTimer.Enabled = false;
			this.Refresh();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			int currentTicks = Environment.TickCount;
			int interval = currentTicks - lastMouseMoveTicks;

			float xVel;
			float yVel;

			if (lastMouseMoveTicks <=0 || interval == 0 || lastMouseMoveX == -1 || lastMouseMoveY == -1)
			{
				xVel = 0;
				yVel = 0;
			}
			else
			{
				xVel = (float)(e.X-lastMouseMoveX) * 100 / interval;
				yVel = (float)(e.Y-lastMouseMoveY) * 100 / interval;
			}

			// The release sample replaces the last move velocity only when it is slower. A pause
			// before lifting the stylus damps the drift, but a fast final flick cannot raise it.
			if (Math.Abs(xVel) < Math.Abs(xVelocity))
				xVelocity = xVel;
			if (Math.Abs(yVel) < Math.Abs(yVelocity))
				yVelocity = yVel;

			// With no velocity, the timer still starts. It runs once after 500 ms only to snap the
			// horizontal position, then disables itself.
			if (xVelocity == 0 && yVelocity == 0)
			{
				driftTimer.Interval = 500;
				driftTimer.Enabled = true;
			}
			else
			{
				driftTimer.Interval = 100;
				driftTimer.Enabled = true;
			}

			// Both rows are taken from the current vs.Value, after any drag scroll. So a drag
			// spanning rows compares the down point against the scrolled content.
			int mouseDownItem = (vs.Value + mouseDownY) / ItemHeight;
			int mouseUpItem = (vs.Value + e.Y) / ItemHeight;
			// The -1 sentinels tell the next OnMouseMove that no press is in progress, so it skips
			// delta scrolling. lastMouseMoveTicks is left alone because drift uses velocity, not
			// ticks.
			lastMouseMoveY = -1;
			mouseDownY = -1;
			lastMouseMoveX = -1;

			//you must mouse down and up on a single item to select it
			if (mouseDownItem == mouseUpItem)
			{
				int newIndex = (vs.Value + e.Y) / ItemHeight;
				//the user may have selected below an item, but because this is a book shelf, we don't have any items below
				//so ignore this
				if (newIndex >= rowsToDisplay.Count)
					SelectedIndex = -1;
				else
					SelectedIndex = newIndex;
				this.Refresh();
			}
		}

		//for some strange reason, we have to make our own mouse drift implementation for mouse up
		//the timer event starts when the mouse goes up and processes the velocity and eventually stops and hides itself.
		float xVelocity;
		float yVelocity;
		void driftTimer_Tick(object sender, EventArgs e)
		{
			// Drift has finished. Snap hs to an end when within 10% of Maximum of it. Example:
			// Maximum 200 gives a 20-pixel band at each end.
			if (xVelocity == 0 && yVelocity == 0)
			{
				//if we slide across 10% of the page, snap to the nearest size
				if (hs.Value - hs.Minimum < hs.Maximum/10)
					hs.Value = hs.Minimum;
				if (hs.Maximum - hs.Value < hs.Maximum/10)
					hs.Value = hs.Maximum;

                driftTimer.Enabled = false;
				return;
			}

			// Velocity is subtracted because dragging right (positive X velocity) moves the
			// content right, which lowers the scroll value. A step that would leave the range is
			// dropped rather than clamped.
			int newXValue = hs.Value - (int)xVelocity;
			int newYValue = vs.Value - (int)yVelocity;

			if (newXValue >= hs.Minimum && newXValue <= hs.Maximum)
				hs.Value = newXValue;
			if (newYValue >= vs.Minimum && newYValue <= vs.Maximum)
				vs.Value = newYValue;

			// Velocity halves each 100 ms tick and is zeroed below 5. Example: 40 becomes 20, 10,
			// 5, 2.5, then 0, giving five moves before the snap tick.
			if (Math.Abs(xVelocity) < 5)
				xVelocity = 0;
			else
				xVelocity = xVelocity/2;

			if (Math.Abs(yVelocity) < 5)
				yVelocity = 0;
			else
				yVelocity = yVelocity/2;

			driftTimer.Enabled = true;
		}
		#endregion

		#region Properties

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // Assigning the same value still raises SelectedIndexChanged. Keyboard ++/-- also
                // go through this setter, so each key press raises the event.
                selectedIndex = value;

                //make our own update event
                if (SelectedIndexChanged != null)
                    SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

		public List<string> RowsToDisplay
		{
			get { return rowsToDisplay; }
			set 
			{
				//clone the list
				//so we aren't messing with the original
				rowsToDisplay = new List<string>();
				rowsToDisplay.AddRange(value);

				//clear our thumbnail cache if we change our rows
				thumbnailCache = new List<IImage>();
				foreach (string s in rowsToDisplay)
					thumbnailCache.Add(null);

                //update our visible scroll bars, picturebox size etc.
                int drawHeight = ClientSize.Height - HSCROLL_WIDTH; //space for the hscroll bar
                // ItemHeight must be set and positive here. SetFont in the constructor does this.
                // A value of -1 or 0 would give wrong counts or divide by zero.
                int drawCount = drawHeight / ItemHeight;

				if (offScreen != null) offScreen.Dispose();
                if (NumRows > drawCount)
                {
					// The bitmap leaves room for the vertical bar and the 1-pixel border. OnPaint
					// draws it at offset (1,1) inside the black frame.
					offScreen = new Bitmap(ClientSize.Width - VSCROLL_WIDTH - 1, ClientSize.Height - 2);
                    vs.Visible = true;
                    vs.LargeChange = drawCount * ItemHeight;
                }
                else
                {
					offScreen = new Bitmap(ClientSize.Width - 1, ClientSize.Height - 2);
                    vs.Visible = false;
                    vs.LargeChange = NumRows * ItemHeight;
                }
                // Maximum is the full content height, so vs.Value is a pixel offset. Row index is
                // (vs.Value + y) / ItemHeight throughout.
                vs.Maximum = NumRows * ItemHeight;

				//don't show the hscroll unless it's needed
				if (rowsToDisplay.Count == 0)
					hs.Visible = false;
				else
					hs.Visible = true;


				this.Refresh();
			}
		}

		public int NumRows
		{
			get { return rowsToDisplay.Count; }
		}



		public int LineLength
		{
			get { return lineLength; }
			set
			{
				lineLength = value;
				// The horizontal range is how far the row line exceeds the visible width. It is 0
				// when the line fits, which disables sideways scrolling.
				hs.Maximum = Math.Max(lineLength - (ClientSize.Width - VSCROLL_WIDTH), 0);
				this.Refresh();
			}
		}
		#endregion

		/// redraw when we are scrolling
		protected void ScrollValueChanged(Object o, EventArgs e)
		{
			this.Refresh();	
		}

		
		protected virtual int ItemHeight 
		{
			get 
			{
				return itemHeight;
			}
			set 
			{
				itemHeight = value;
			}
		}

		/// <summary>
		/// makes the full row at the specified index visible.  If the row is only partially visible it is scrolled into view. Similar to windows common controls ENSUREVISIBLE
		/// </summary>
		/// <param name="index">index of the item to make visible</param>
		public void EnsureVisible(int index)
		{
			// An index that is no row (End on an empty shelf) scrolls nothing.
			if (index < 0 || index >= NumRows)
				return;
			if (index < vs.Value/ItemHeight)
			{
				vs.Value = index * ItemHeight;
				this.Refresh();
			}
			else if (index >= vs.Value / ItemHeight + DrawCount)
			{
				// This scrolls so the row becomes the last fully shown row. Example: DrawCount 5,
				// index 9, height 40 gives vs.Value = (9 - 5 + 1) * 40 = 200.
				vs.Value = (index - (DrawCount) + 1) * ItemHeight;
				this.Refresh();
			}
		}

		protected override void OnClick(EventArgs e)
		{
			this.Focus();
			base.OnClick (e);
		}

		protected override void OnKeyDown (KeyEventArgs e)
		{

			switch (e.KeyCode)
			{
				//down works whether selected index is -1 or a real index
				case Keys.Down:
					if (SelectedIndex < NumRows - 1)
					{
						this.EnsureVisible(++SelectedIndex);
						this.Refresh();
					}
					break;
				case Keys.Up:
					// vs.Minimum is 0, so this stops Up at row 0.
					if (SelectedIndex > vs.Minimum/ItemHeight)
					{
						this.EnsureVisible(--SelectedIndex);
						this.Refresh();
					}
					break;
				case Keys.PageDown:
					SelectedIndex = Math.Min(NumRows - 1, SelectedIndex+(DrawCount));
					this.EnsureVisible(SelectedIndex);
					this.Refresh();
					break;
				case Keys.PageUp:
					// vs.Minimum (0) serves as the lowest index for PageUp.
					SelectedIndex = Math.Max(vs.Minimum, SelectedIndex-(DrawCount));
					this.EnsureVisible(SelectedIndex);
					this.Refresh();
					break;
				case Keys.Home:
					SelectedIndex = 0;
					this.EnsureVisible(SelectedIndex);
					this.Refresh();
					break;
				case Keys.End:
					SelectedIndex = NumRows-1;
					this.EnsureVisible(SelectedIndex);
					this.Refresh();
					break;
			}

			base.OnKeyDown (e);
		}

		// Up and Down are the list's own keys, not a move to the next control.
		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Up || keyData == Keys.Down)
				return true;
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Calculate how many complete rows can be drawn
		/// </summary>
		/// <returns>Number of items viewable on the screen</returns>
		protected int DrawCount
		{
			get
			{
                // On the last page the remaining height may be less than LargeChange. The count is
                // then the rows left plus one partial row.
                if (vs.Value + vs.LargeChange > vs.Maximum) //top page
                    return (vs.Maximum - vs.Value)/ItemHeight + 1; //it's not visible, but you can hide the last line for aesthetic reasons
                else                                            //any other page
                    return vs.LargeChange/ItemHeight; 
			}
		}

		protected override void OnResize(EventArgs e)
		{
			// Scroll bar thickness follows the screen size, a fifteenth of each dimension, so it
			// stays stylus-sized on VGA and QVGA. Example: 640 high gives 42 pixels.
			HSCROLL_WIDTH = Screen.PrimaryScreen.Bounds.Height/15; //stylus is 4 pixels for VGA 3
			VSCROLL_WIDTH = Screen.PrimaryScreen.Bounds.Width/15; //stylus is 4 pixels for VGA 1

			//update our visible scroll bars, picturebox size etc.
			int drawHeight = ClientSize.Height - HSCROLL_WIDTH; //space for the hscroll bar
			int drawCount = drawHeight / ItemHeight;
			vs.Bounds = new Rectangle(ClientSize.Width - VSCROLL_WIDTH, 0, VSCROLL_WIDTH, ClientSize.Height-HSCROLL_WIDTH);
			if (offScreen != null) offScreen.Dispose();
			if (NumRows > drawCount)
			{
				offScreen = new Bitmap(ClientSize.Width - VSCROLL_WIDTH - 1, ClientSize.Height - 2);
				vs.Visible = true;
				vs.LargeChange = drawCount * ItemHeight;
			}
			else
			{
				offScreen = new Bitmap(ClientSize.Width - 1, ClientSize.Height - 2);
				vs.Visible = false;
				vs.LargeChange = NumRows * ItemHeight;
			}
			vs.Maximum = NumRows * ItemHeight;

			//update hscrollbar position
			hs.Bounds = new Rectangle(0, ClientSize.Height-HSCROLL_WIDTH, ClientSize.Width-(vs.Visible?VSCROLL_WIDTH:0), HSCROLL_WIDTH);
			hs.Maximum = Math.Max(lineLength - (ClientSize.Width - VSCROLL_WIDTH), 0);
		}

		//calculate an appropriate text color based on the background
		Color CalcTextColor(Color backgroundColor) 
		{
			if (backgroundColor.Equals(Color.Empty))
				return Color.Black;

			int total = backgroundColor.R + backgroundColor.G + backgroundColor.B;
			// A channel sum above 256 of a possible 765 counts as light and gets black text.
			// Anything darker gets white.
			if (total > 256)
				return Color.Black;
			else
				return Color.White;
		}

		protected override void OnPaint(PaintEventArgs pe) 
		{
			using (Graphics g = Graphics.FromImage(OffScreen))
			{
				g.FillRectangle(new SolidBrush(this.BackColor), ClientRectangle);

				Setting.ForceRTL forceRTL = (Setting.ForceRTL)Program.Control.GetSettingValue("forceworddirection");
				// Drawing starts one row above the first visible row so a partly scrolled-off row
				// is still painted.
				int firstIndex = Math.Max(vs.Value/ItemHeight -1, 0);
				int lastIndex = Math.Min(rowsToDisplay.Count - 1, DrawCount + vs.Value/ItemHeight );
				for (int i = firstIndex; i <= lastIndex; i++) {
					string row = rowsToDisplay[i];
					string uri = "";
					string thumbnail = "";
					string title = "";
					string author = "";
					string series = "";
					string source = "";
					string language = "";
					string metadata = "";

					//error reporting sometimes tries to access the library
					//before it is loaded
					if (!FredaLibrary.loaded)
						Program.Book.NotifyLibraryNeedsLoading();

					// Painting blocks the UI thread until the library has loaded. Taking the load
					// lock waits for a loader holding it, and the sleep covers the time before
					// loading begins.
					while (! FredaLibrary.loaded)
					{
						lock (FredaLibrary.libraryLoadLock) { }
						if (!FredaLibrary.loaded) Thread.Sleep(100);
					}
					FredaLibrary.Get(row, ref uri, ref thumbnail, ref title, ref author, ref series, ref source, ref language, ref metadata);

					//full rectangle of the cell
					Rectangle cell = new Rectangle(1 - hs.Value, 1 + (i * ItemHeight) - vs.Value, lineLength, ItemHeight);

					//highlight it if selected
					if (i == SelectedIndex)
						g.FillRectangle(new SolidBrush(SystemColors.Highlight), cell);

					//contents - leave a space between the rows
					Rectangle rect2 = cell;
					rect2.Inflate(-3, -3);

					//draw our cell content - the cell rect shrunk about 3 pixels all around
					g.FillRectangle(new SolidBrush(Color.White), rect2);

					SizeF authorSize = g.MeasureString(author, authorFont);
					// The thumbnail box is two thirds as wide as it is tall, at the left of the
					// cell. Title and author text start after it.
					Rectangle imgRect = new Rectangle(rect2.Left, rect2.Top, (rect2.Height * 2 / 3), rect2.Height);
					Program.Book.DrawWord(g, title, titleFont, new SolidBrush(Color.Black), 5 + rect2.Left + imgRect.Width, rect2.Top + 6, forceRTL, 0.0f);
					Program.Book.DrawWord(g, author, authorFont, new SolidBrush(Color.Black), 15 + rect2.Left + imgRect.Width, rect2.Bottom - (6 + authorSize.Height), forceRTL, 0.0f);

					imgRect.Inflate(-2, -2); 

					// Light gray means the book has no thumbnail. Dark gray means a thumbnail is
					// set but not available locally; DownloadBehaviour.No means painting never
					// downloads.
					if (thumbnail == null || thumbnail == "") 
					{ 
						g.FillRectangle(new SolidBrush(Color.LightGray), imgRect); 
					}
					else 
					{
						if (thumbnailCache[i] != null)
						{
							IntPtr hdc1 = g.GetHdc();
							RECT imgRectRECT = new RECT(imgRect);
							thumbnailCache[i].Draw(hdc1, imgRectRECT, null);
							g.ReleaseHdc(hdc1);
						}
						else
						{ 
							//thumbnail was requesting download getLocalFile wasn't called with DONOTDOWNLOAD and the file downloaded to offline
							string thumbnailPath = URICache.GetLocalFile(thumbnail, URICache.DownloadBehaviour.No);
							if (thumbnailPath == null || thumbnailPath == "" || !System.IO.File.Exists(thumbnailPath)) 
							{ 
								g.FillRectangle(new SolidBrush(Color.DarkGray), imgRect); 
							}
							else 
							{ 
								IImagingFactory factory = new ImagingFactoryClass();
								IImage image;
								IImage thumb;

								factory.CreateImageFromFile(thumbnailPath, out image);
								image.GetThumbnail((uint)imgRect.Width, (uint)imgRect.Height, out thumb);
								// Only the thumbnail is kept; the full decoded image is released at once.
								if (System.Runtime.InteropServices.Marshal.IsComObject(image)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(image);

								IntPtr hdc1 = g.GetHdc();
								RECT imgRectRECT = new RECT(imgRect);
								thumb.Draw(hdc1, imgRectRECT, null);
								// The decoded thumbnail is cached by row index, so the file is
								// decoded only once per RowsToDisplay assignment.
								thumbnailCache[i] = thumb;
								g.ReleaseHdc(hdc1);
							}
						}
					} 
				}

			}

			pe.Graphics.DrawImage(OffScreen, 1, 1);

			//if we have a vscroll bar, we need to fill in a little bit of space
			//on the bottom right
			if (vs.Visible)
				pe.Graphics.FillRectangle(new SolidBrush(BackColor), ClientSize.Width - VSCROLL_WIDTH, ClientSize.Height - HSCROLL_WIDTH, VSCROLL_WIDTH-1, HSCROLL_WIDTH-1);

			//can't draw the black border for controls on CF so do it manually
			pe.Graphics.DrawRectangle(new Pen(Color.Black), 0, 0, ClientSize.Width-1, ClientSize.Height-1);
		}

		//the control seems to only double buffer itself if we have a background image
		//we don't, so this is skipped intentionally
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The background is not cleared, only the border is drawn. OnPaint covers the area
			// from the bitmap, and skipping the fill avoids flicker.
			e.Graphics.DrawRectangle(new Pen(Color.Black), 0, 0, ClientSize.Width-1, ClientSize.Height-1);
		}
	
	}
}
