/*
 * Shows a scrollable list of library books, drawing each one as a card with its title, creator,
 * URI and source, and lets the user select one by tapping or with the keyboard. rowsToDisplay
 * holds the book rows. OnPaint fetches each visible one through FredaLibrary.Get, draws it into an
 * off-screen bitmap and copies that bitmap to the screen. The two scroll bars hold the pixel
 * offsets. Dragging moves them directly, and on release driftTimer keeps the list moving at a
 * halving speed, then snaps the horizontal offset to a nearby edge. Setting RowsToDisplay or
 * resizing rebuilds the bitmap and scroll ranges, and OnPaint needs that bitmap to exist before it
 * draws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Freda2;

namespace Freda2
{
    public class LibraryListBox : UserControl
    {
        private System.ComponentModel.IContainer components;

        #region Private Variables

        /// <summary>
        /// Height of the horizontal bar along the bottom. The constructor and OnResize set it to a
        /// fifteenth of the primary screen height, so a 320-pixel-tall screen gives 21.
        /// </summary>
        private int HSCROLL_WIDTH = 40;
        /// <summary>
        /// Width of the vertical bar on the right, a fifteenth of the primary screen width; a
        /// 240-pixel-wide screen gives 16.
        /// </summary>
        private int VSCROLL_WIDTH = 30;

        /// <summary>
        /// Back buffer for OnPaint. It is recreated in the RowsToDisplay setter and in OnResize,
        /// and is one vertical-bar width narrower whenever that bar is shown.
        /// </summary>
        private Bitmap offScreen;

        private VScrollBar vs;
        private HScrollBar hs;

        private Font titleFont;
        private Font authorFont;
        private Font detailsFont;

        /// <summary>
        /// Line height of detailsFont. It spaces the URI and Source lines and places the creator
        /// line above a card's bottom edge.
        /// </summary>
        private int detailsHeight;
        /// <summary>
        /// Book row numbers for FredaLibrary.Get. A position in this list is what selection,
        /// scrolling and painting call a row.
        /// </summary>
        private List<int> rowsToDisplay = new List<int>();

        /// <summary>
        /// Pixel height of one card. It stays -1 until SetFont runs, and every row calculation
        /// divides by it.
        /// </summary>
        private int itemHeight = -1;
        /// <summary>
        /// Position in rowsToDisplay of the highlighted card; -1 means no selection.
        /// </summary>
        private int selectedIndex = -1;

        /// <summary>
        /// Pixel width of every card and of the content the horizontal bar scrolls over.
        /// </summary>
        private int lineLength = -1;

        private Timer driftTimer;
        /// <summary>
        /// Drag speed in pixels per 100 ms, with the sign of the finger's motion; driftTimer_Tick
        /// applies it and decays it.
        /// </summary>
        private float xVelocity;
        private float yVelocity;

        #endregion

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
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        public LibraryListBox()
        {
            HSCROLL_WIDTH = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / 15;
            VSCROLL_WIDTH = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / 15;
            vs = new VScrollBar();
            vs.Parent = this;
            vs.Visible = false;
            vs.SmallChange = 8;
            vs.Minimum = 0;
            vs.ValueChanged += new EventHandler(ScrollValueChanged);

            hs = new HScrollBar();
            hs.Parent = this;
            hs.Visible = true;
            hs.SmallChange = 4;
            hs.Minimum = 0;
            hs.ValueChanged += new EventHandler(ScrollValueChanged);
            // This has to run before anything divides by ItemHeight, since it is the only place
            // the height gets set.
            SetFont((string)Program.Control.GetSettingValue("fontname"));

            driftTimer = new Timer();
            driftTimer.Enabled = false;
            driftTimer.Tick += new EventHandler(driftTimer_Tick);

            xVelocity = 0;
            yVelocity = 0;

            InitializeComponent();
        }

        public void SetFont(string fontName)
        {
            // Old fonts are disposed before being replaced, so a second call does not leak them.
            if (titleFont != null) titleFont.Dispose();
            if (authorFont != null) authorFont.Dispose();
            if (detailsFont != null) detailsFont.Dispose();
            titleFont = new System.Drawing.Font(fontName, 9, FontStyle.Bold);
            authorFont = new System.Drawing.Font(fontName, 6, FontStyle.Italic);
            detailsFont = new System.Drawing.Font(fontName, 6, FontStyle.Regular);

            Graphics g = CreateGraphics();
            detailsHeight = (int)g.MeasureString("A", detailsFont).Height;

            // Title line plus author line plus 4 pixels. Only the RowsToDisplay setter and
            // OnResize turn this height into scroll ranges and bitmap sizes.
            ItemHeight = (int)(g.MeasureString("A", titleFont).Height + g.MeasureString("A", authorFont).Height + 4);
            g.Dispose();
        }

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

        public event EventHandler SelectedIndexChanged;

        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, e);
        }

        /// <summary>
        /// These hold the last press and drag sample; -1 means no sample.
        /// </summary>
        private int mouseDownY = -1;
        private int lastMouseMoveTicks = -1;
        private int lastMouseMoveY = -1;
        private int lastMouseMoveX = -1;
        protected override void OnMouseDown(MouseEventArgs e)
        {
            mouseDownY = e.Y;
            lastMouseMoveY = e.Y;
            lastMouseMoveX = e.X;
            lastMouseMoveTicks = System.Environment.TickCount;
            // A press stops any drift still running, so touching a moving list holds it in place.
            driftTimer.Enabled = false;
            xVelocity = 0;
            yVelocity = 0;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A stylus only moves while it touches; a mouse passing over the list scrolls nothing.
            if (e.Button == MouseButtons.None) return;
            if (lastMouseMoveX != -1)
            {
                int xDelta = lastMouseMoveX - e.X;
                // Moving the finger right gives a negative delta, so the content follows the
                // finger. A step that would leave the range is dropped whole, not clamped.
                if (hs.Value + xDelta >= hs.Minimum &&
                    hs.Value + xDelta <= hs.Maximum)
                {
                    hs.Value += xDelta;
                }
            }

            if (lastMouseMoveY != -1)
            {
                int yDelta = lastMouseMoveY - e.Y;
                if (vs.Value + yDelta >= vs.Minimum && vs.Value + yDelta <= vs.Maximum)
                {
                    vs.Value += yDelta;
                }
            }
            int elapsedTicks = System.Environment.TickCount - lastMouseMoveTicks;

            // The first move after a press has no earlier sample, TickCount can be zero or negative,
            // and a move in the same tick as the last has no time to measure: no velocity then.
            if (lastMouseMoveTicks <= 0 || elapsedTicks == 0 || lastMouseMoveX == -1 || lastMouseMoveY == -1)
            {
                xVelocity = 0;
                yVelocity = 0;
            }
            else
            {
                // Velocity is pixels per 100 ms, so a 20 px move after 50 ms gives
                // 20 * 100 / 50 = 40. Its sign follows the finger, not the scroll value.
                xVelocity = (float)(e.X - lastMouseMoveX) * 100 / (float)elapsedTicks;
                yVelocity = (float)(e.Y - lastMouseMoveY) * 100 / (float)elapsedTicks;
            }

            lastMouseMoveY = e.Y;
            lastMouseMoveX = e.X;
            lastMouseMoveTicks = System.Environment.TickCount;
            // The timer stays off while the finger is down; OnMouseUp starts it again.
            driftTimer.Enabled = false;

            Refresh();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (xVelocity == 0 && yVelocity == 0)
            {
                // With no fling speed, the timer waits 500 ms, then only snaps the horizontal
                // offset and stops.
                driftTimer.Interval = 500;
                driftTimer.Enabled = true;
            }
            else
            {
                driftTimer.Interval = 100;
                driftTimer.Enabled = true;
            }

            // A tap is a press and release over the same row. With ItemHeight 20 and vs.Value 40,
            // a press at y 25 and a release at y 35 both give row 3.
            int idx1 = (vs.Value + mouseDownY) / ItemHeight;
            int idx2 = (vs.Value + e.Y) / ItemHeight;
            lastMouseMoveY = -1;
            mouseDownY = -1;
            lastMouseMoveX = -1;
            if (idx1 == idx2)
            {
                int row = (vs.Value + e.Y) / ItemHeight;
                // A tap below the last card clears the selection.
                if (row >= rowsToDisplay.Count)
                { SelectedIndex = -1; }
                else
                { SelectedIndex = row; }
                Refresh();
            }
        }

        private void driftTimer_Tick(object sender, EventArgs e)
        {
            if (xVelocity == 0 && yVelocity == 0)
            {
                // This snaps the horizontal offset to an edge within a tenth of Maximum. With
                // Maximum 200, a value of 15 goes to 0 and a value of 185 goes to 200.
                if (hs.Value - hs.Minimum < (hs.Maximum / 10))
                    hs.Value = hs.Minimum;
                if (hs.Maximum - hs.Value < (hs.Maximum / 10))
                    hs.Value = hs.Maximum;
                driftTimer.Enabled = false;
                return;
            }
            // The velocity follows the finger, so it is subtracted, the same way OnMouseMove
            // subtracts the finger's delta.
            int xVal = hs.Value - (int)xVelocity;
            int yVal = vs.Value - (int)yVelocity;
            if (xVal >= hs.Minimum && xVal <= hs.Maximum)
            {
                hs.Value = xVal;
            }
            if (yVal >= vs.Minimum && yVal <= vs.Maximum)
            {
                vs.Value = yVal;
            }

            // Each tick halves the speed until it falls under 5. A yVelocity of 40 moves 40, 20,
            // 10, 5 and then 2 pixels (the cast truncates 2.5), and the next tick snaps and stops.
            if (Math.Abs(xVelocity) < 5f)
                xVelocity = 0f;
            else
                xVelocity = xVelocity / 2;
            if (Math.Abs(yVelocity) < 5f)
                yVelocity = 0f;
            else
                yVelocity = yVelocity / 2;

            // Re-enabling keeps the timer ticking at the interval OnMouseUp chose.
            driftTimer.Enabled = true;
        }

        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                // There is no range check, and every assignment raises SelectedIndexChanged, even
                // when the value is unchanged.
                selectedIndex = value;
                if (SelectedIndexChanged != null)
                {
                    SelectedIndexChanged(this, EventArgs.Empty);
                }
            }
        }

        public List<int> RowsToDisplay
        {
            get
            {
                return rowsToDisplay;
            }
            set
            {
                // The setter copies the given list, so later changes to the caller's list do not
                // reach the control. A null value makes AddRange throw. Selection and scroll
                // position are left as they are.
                rowsToDisplay = new List<int>();
                rowsToDisplay.AddRange(value);

                // The bottom horizontal bar's height is excluded when counting how many whole
                // cards fit.
                int visibleRows = (ClientSize.Height - HSCROLL_WIDTH) / ItemHeight;
                if (offScreen != null)
                    offScreen.Dispose();
                if (NumRows > visibleRows)
                {
                    offScreen = new Bitmap(ClientSize.Width - VSCROLL_WIDTH - 1, ClientSize.Height - 2);
                    vs.Visible = true;
                    // One page in pixels: the visible cards, or all cards when they fit.
                    vs.LargeChange = visibleRows * ItemHeight;
                }
                else
                {
                    offScreen = new Bitmap(ClientSize.Width - 1, ClientSize.Height - 2);
                    vs.Visible = false;
                    vs.LargeChange = NumRows * ItemHeight;
                }
                // Total content height. Value can be set up to this, so the last rows can scroll
                // to the top.
                vs.Maximum = NumRows * ItemHeight;

                if (rowsToDisplay.Count == 0)
                    hs.Visible = false;
                else
                    hs.Visible = true;

                Refresh();
            }
        }

        public int NumRows
        {
            get
            {
                return rowsToDisplay.Count;
            }
        }

        public int LineLength
        {
            get
            {
                return lineLength;
            }
            set
            {
                lineLength = value;
                // lineLength 600 in a 240-wide control with a 16-pixel vertical bar gives Maximum
                // 376. While lineLength is still -1, Maximum is 0.
                hs.Maximum = Math.Max(lineLength - (ClientSize.Width - VSCROLL_WIDTH), 0);
                Refresh();
            }
        }

        protected void ScrollValueChanged(object o, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// This is virtual, so a subclass can change the row height that all scroll and hit math
        /// divides by.
        /// </summary>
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

        public void EnsureVisible(int index)
        {
            // A row above the view is scrolled to the top. A row below it is scrolled so that it
            // becomes the last fully drawn row.
            // An index that is no row (End on an empty list) scrolls nothing.
            if (index < 0 || index >= NumRows)
                return;
            if (index < vs.Value / ItemHeight)
            {
                vs.Value = index * ItemHeight;
                Refresh();
            }
            else if (index >= vs.Value / ItemHeight + DrawCount)
            {
                // With ItemHeight 20, vs.Value 100 and DrawCount 5, index 12 sets Value to 160, so
                // rows 8 to 12 are shown.
                vs.Value = (index - DrawCount + 1) * ItemHeight;
                Refresh();
            }
        }

        protected override void OnClick(EventArgs e)
        {
            Focus();
            base.OnClick(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Down:
                    if (SelectedIndex < NumRows - 1)
                    {
                        // ++ goes through the property, so SelectedIndexChanged fires. The Refresh
                        // repaints the highlight when EnsureVisible did not need to scroll.
                        EnsureVisible(++SelectedIndex);
                        Refresh();
                    }
                    break;

                case System.Windows.Forms.Keys.Up:
                    // vs.Minimum is 0, so this test means the selection is above row 0.
                    if (SelectedIndex > vs.Minimum / ItemHeight)
                    {
                        EnsureVisible(--SelectedIndex);
                        Refresh();
                    }
                    break;

                case System.Windows.Forms.Keys.PageDown:
                    // On an empty list this gives -1, which clears the selection, and
                    // EnsureVisible then does nothing.
                    SelectedIndex = Math.Min(NumRows - 1, SelectedIndex + DrawCount);
                    EnsureVisible(SelectedIndex);
                    Refresh();
                    break;

                case System.Windows.Forms.Keys.PageUp:
                    // vs.Minimum is 0 here, so PageUp never goes above the first row.
                    SelectedIndex = Math.Max(vs.Minimum, SelectedIndex - DrawCount);
                    EnsureVisible(SelectedIndex);
                    Refresh();
                    break;

                case System.Windows.Forms.Keys.Home:
                    // On an empty list this still sets 0, and EnsureVisible ignores it.
                    SelectedIndex = 0;
                    EnsureVisible(SelectedIndex);
                    Refresh();
                    break;

                case System.Windows.Forms.Keys.End:
                    SelectedIndex = NumRows - 1;
                    EnsureVisible(SelectedIndex);
                    Refresh();
                    break;
            }

            base.OnKeyDown(e);
        }

        // Up and Down are the list's own keys, not a move to the next control.
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Up || keyData == Keys.Down)
                return true;
            return base.IsInputKey(keyData);
        }

        protected int DrawCount
        {
            get
            {
                // Near the bottom, this counts the rows from Value to Maximum plus one. With
                // ItemHeight 20, Maximum 200 and LargeChange 100, Value 150 gives 3 rows and Value
                // 0 gives 5.
                if (vs.Value + vs.LargeChange > vs.Maximum)
                {
                    return (vs.Maximum - vs.Value) / ItemHeight + 1;
                }
                else
                {
                    return vs.LargeChange / ItemHeight;
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            HSCROLL_WIDTH = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / 15;
            VSCROLL_WIDTH = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / 15;
            int visibleRows = (ClientSize.Height - HSCROLL_WIDTH) / ItemHeight;
            // The vertical bar sits at the right edge and stops above the horizontal bar.
            vs.Bounds = new Rectangle(ClientSize.Width - VSCROLL_WIDTH, 0, VSCROLL_WIDTH, ClientSize.Height - HSCROLL_WIDTH);
            if (offScreen != null)
                offScreen.Dispose();
            // The bitmap and vertical range are rebuilt the same way the RowsToDisplay setter does
            // it.
            if (NumRows > visibleRows)
            {
                offScreen = new Bitmap(ClientSize.Width - VSCROLL_WIDTH - 1, ClientSize.Height - 2);
                vs.Visible = true;
                vs.LargeChange = visibleRows * ItemHeight;
            }
            else
            {
                offScreen = new Bitmap(ClientSize.Width - 1, ClientSize.Height - 2);
                vs.Visible = false;
                vs.LargeChange = NumRows * ItemHeight;
            }
            vs.Maximum = NumRows * ItemHeight;

            // The horizontal bar spans the bottom and leaves room for the vertical bar only when
            // that bar is shown.
            hs.Bounds = new Rectangle(0, ClientSize.Height - HSCROLL_WIDTH, ClientSize.Width - (vs.Visible ? VSCROLL_WIDTH : 0), HSCROLL_WIDTH);
            hs.Maximum = Math.Max(lineLength - (ClientSize.Width - VSCROLL_WIDTH), 0);
        }

        private Color CalcTextColor(Color backgroundColor)
        {
            // Empty gives black. Otherwise an R+G+B sum above 256 gives black, so (128,128,128)
            // gives black and pure red (255,0,0) gives white.
            if (backgroundColor.Equals(Color.Empty))
                return Color.Black;

            int backgroundSum = backgroundColor.R + backgroundColor.G + backgroundColor.B;
            if (backgroundSum > 256)
                return Color.Black;
            else
                return Color.White;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics og = Graphics.FromImage(OffScreen);
            // This clears the whole bitmap to the control's colour before drawing any cards.
            og.FillRectangle(new SolidBrush(this.BackColor), ClientRectangle);

            Setting.ForceRTL forceDirection = (Setting.ForceRTL)Program.Control.GetSettingValue("forceworddirection");

            // One extra row above and one below are drawn, so partly visible cards appear. With
            // ItemHeight 20 and Value 110, drawing starts at row 4.
            int firstRow = (VScrollBar.Value / ItemHeight) - 1;
            int lastRow = Math.Min(rowsToDisplay.Count - 1, DrawCount + (VScrollBar.Value / ItemHeight));

            int bookRow;

            firstRow = Math.Max(firstRow, 0);
            for (int i = firstRow; i <= lastRow; i++)
            {
                bookRow = rowsToDisplay[i];
                string id = "";
                string uri = "";
                string thumbnail = "";
                string title = "";
                string creator = "";
                string series = "";
                string source = "";
                string language = "";
                string metadata = "";
                // All fields of the book are fetched, but only uri, source, title and creator are
                // drawn.
                FredaLibrary.Get(bookRow, ref id, ref uri, ref thumbnail, ref title, ref creator, ref series, ref source, ref language, ref metadata);

                // The card is shifted by both scroll offsets and inset by 1, matching the 1-pixel
                // border left by the blit.
                Rectangle r = new Rectangle(1 - hs.Value, 1 + (i * ItemHeight) - vs.Value, lineLength, ItemHeight);

                if (i == SelectedIndex)
                {
                    og.FillRectangle(new SolidBrush(SystemColors.Highlight), r);
                }

                // The white card is 3 pixels smaller, so a selected row shows the highlight as a
                // 3-pixel frame.
                r.Inflate(-3, -3);
                og.FillRectangle(new SolidBrush(Color.White), r);

                // Details are drawn in the right half of the card, starting at lineLength/2, with
                // each line one detailsHeight plus 2 below the one above.
                og.DrawString("URI: " + uri, detailsFont, new SolidBrush(Color.Gray), (float)((lineLength / 2) + r.Left), (float)r.Top);
                og.DrawString("Source: " + source, detailsFont, new SolidBrush(Color.Gray), (float)((lineLength / 2) + r.Left), (float)(r.Top + 2 + detailsHeight));

                Program.Book.DrawWord(og, title, titleFont, new SolidBrush(Color.Black), (float)(5 + r.Left), (float)(r.Top), forceDirection, 0);
                Program.Book.DrawWord(og, creator, authorFont, new SolidBrush(Color.Black), (float)(15 + r.Left), (float)(r.Bottom - (2 + detailsHeight)), forceDirection, 0);
            }

            e.Graphics.DrawImage(OffScreen, 1, 1);
            og.Dispose();

            // This fills the corner square where the two bars would meet.
            if (vs.Visible)
                e.Graphics.FillRectangle(new SolidBrush(this.BackColor), ClientSize.Width - VSCROLL_WIDTH, ClientSize.Height - HSCROLL_WIDTH, VSCROLL_WIDTH - 1, HSCROLL_WIDTH - 1);
            e.Graphics.DrawRectangle(new Pen(Color.Black), 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Only the border is drawn, and the inside is not erased, because OnPaint covers it
            // with the bitmap.
            e.Graphics.DrawRectangle(new Pen(Color.Black), 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }
    }
}
