/*
 * Shows the reading surface and turns the user's input into reading commands. Each Paint either
 * shows the splash screen or a blue loading screen, or asks Program.Book to render the page at the
 * current position, also rendering the previous and next pages so that page turns can be animated.
 * The RSVP path shows one word at a time and advances on a timer. Mouse events build a trail that
 * MouseTrailDirection classifies. The result becomes a tap, a tap-and-hold context menu, a live
 * drag or a swipe, and these go to Program.Control as UIAction commands. Callbacks from the book's
 * thread are re-queued onto this form's thread with BeginInvoke. State shared between paths: three
 * bitmap properties that dispose their old value on assignment, two validity flags, the mouse
 * trail, the error banner text and time, and timerRepaint, which Paint switches off first and each
 * path re-arms.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using System.Linq;
using System.Diagnostics;
using Microsoft.WindowsCE.Forms;
using ScreenOrientation = Microsoft.WindowsCE.Forms.ScreenOrientation;

namespace Freda2
{
/// <summary>
/// Because OnPaintBackground is overridden to do nothing, a Paint path that draws nothing leaves
/// whatever was last drawn on screen. The drag animation relies on this.
/// </summary>
public class FredaDisplay : Form
{
    #region Member variables, arising from InitializeComponent
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// A one-shot timer. MouseDown arms it for 1000 ms and MouseUp disarms it, so it only ticks
    /// while the stylus has stayed down for a full second.
    /// </summary>
    private System.Windows.Forms.Timer timerTapAndHold;
    /// <summary>
    /// This timer is shared by every path that needs another paint. Its Tick only invalidates, and
    /// Paint disables it near the top, so each Paint decides again whether and when to come back.
    /// Intervals used: 100 ms for retries, a 100–1600 ms backoff, 200 ms after an invalid position,
    /// 2500 ms for the error banner, 30000 ms for the clock, and 60000/wpm while RSVP is playing.
    /// </summary>
    private System.Windows.Forms.Timer timerRepaint;
    /// <summary>
    /// A one-shot retry for the orientation lock. Paint arms it for 10 ms when forcing the
    /// orientation back throws, and its Tick always disables it again.
    /// </summary>
    private System.Windows.Forms.Timer timerRetryScreenRotate;
    #endregion

    /// <summary>
    /// These flags are written by Program.Book.RenderPage through a ref argument each time a
    /// neighbouring page is rendered. Every page-turn gesture and arrow key checks them first, so a
    /// turn with no valid page beyond it does nothing.
    /// </summary>
    public bool nextBitmapValid;
    public bool previousBitmapValid;

    //-----------------------------------------------------------------
    //
    // Dispose of resources that have been used by the Form.
    //
    // --------------------------------------------------------------------------------
    protected override void Dispose( bool disposing )
    {
        if( disposing && (components != null) )
        {
            components.Dispose();
        }
        base.Dispose( disposing );
    }


    //-----------------------------------------------------------------
    //------------------------ INITIALIZEGOMPONENT --------------------
    //-----------------------------------------------------------------
    //
    // Initial creation of the controls for the Form.
    //
    // --------------------------------------------------------------------------------
    private void InitializeComponent()
    {
        //
        // INITIALIZECOMPONENT:  Create styles
        //
        this.timerTapAndHold        = new System.Windows.Forms.Timer();
        this.timerRepaint           = new System.Windows.Forms.Timer();
        this.timerRetryScreenRotate = new System.Windows.Forms.Timer();
        this.SuspendLayout();

        //
        // INITIALIZECOMPONENT:  Control properties
        //
        timerTapAndHold.Interval  = 1000;
        timerTapAndHold.Tick     += timerTapAndHold_Tick;

        timerRepaint.Tick        += timerRepaint_Tick;

        timerRetryScreenRotate.Interval  = 10;
        timerRetryScreenRotate.Tick     += timerRetryScreenRotate_Tick;

        this.AutoScaleDimensions       = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode             = System.Windows.Forms.AutoScaleMode.Dpi;
        this.AutoScroll                = true;
        // The whole screen, as on the device, also where no window manager maximizes the form.
        this.ClientSize                = Screen.PrimaryScreen.Bounds.Size;
        this.ControlBox                = false;
        this.StartPosition             = System.Windows.Forms.FormStartPosition.Manual;
        this.Location                  = new System.Drawing.Point(0, 0);
        this.MinimizeBox               = false;
        this.Name                      = "FredaDisplay";
        this.Text                      = "Freda";
        this.WindowState               = System.Windows.Forms.FormWindowState.Maximized;

        this.MouseUp     += FredaDisplay_MouseUp;
        this.Paint       += FredaDisplay_Paint;
        this.MouseDown   += FredaDisplay_MouseDown;
        this.Resize      += FredaDisplay_Resize;
        this.MouseMove   += FredaDisplay_MouseMove;
        this.KeyDown     += FredaDisplay_KeyDown;

        this.ResumeLayout(false);
    }

    
    //-----------------------------------------------------------------
    //---------------------------- FREDADISPLAY -----------------------
    //-----------------------------------------------------------------
    //
    // Freda Display Constructor
    //
    // --------------------------------------------------------------------------------
    public FredaDisplay()
    {
        // Required to initialise stuff
        //
        InitializeComponent();
        // The window exists from the start (as on the device), so callbacks from the book's
        // thread that come before Application.Run are invoked on this thread.
        CreateHandle();

        // The trail starts empty. MouseMove, MouseUp and the tap-and-hold timer all act only when
        // Count is non-zero, so events arriving before any MouseDown are ignored.
        _mMouseTrail = new List<Point>();
        // The backing fields are set directly here rather than through the properties, because
        // there is no earlier bitmap for the setters to dispose.
        _mPreviousBitmap = null;
        _mCurrentBitmap = null;
        _mNextBitmap = null;
        // Records the orientation at start-up, so the first Paint with the orientation lock on
        // accepts the current orientation instead of forcing a different one.
        _mOrientationLastPainted = Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation;

        // The timer must exist before UnlockBacklight runs, because that method disables it. Its
        // Enabled state is the "backlight locked" flag that BacklightIsLocked reports.
        _mBacklightUnlockTimer = new Timer();
        _mBacklightUnlockTimer.Tick += BacklightUnlockTimer_Tick;
        // Releases any power requirement still held in the static handle and stops the timer, so
        // the form starts with the backlight unlocked.
        UnlockBacklight();
    }


    #region Callbacks from FredaBook thread
    //-----------------------------------------------------------------
    //--------------- FREDADISPLAY: CALLBACKS FROM FREDABOOK ----------
    //-----------------------------------------------------------------
    //
    // This part: callbacks from the FredaBook thread.
    //
    // Because the FredaBook thread is distinct to the FredaDisplay thread, these callbacks use the BeginInvoke method
    // in order to ensure the requested function is called in the control's thread context.
    //
    // --------------------------------------------------------------------------------------------------------------------
    
    private delegate void Invoker();

    /// <summary>
    /// Called when the book changes state. Off the UI thread it only queues itself with BeginInvoke
    /// and returns at once, so the caller does not wait. On the UI thread it drops all three cached
    /// bitmaps, which the setters dispose, and clears both flags. The next Paint then renders
    /// afresh, and page turns stay blocked until new neighbours have been rendered.
    /// </summary>
    public void OnBookChangeState()
    {
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new Invoker(OnBookChangeState));
        }
        else
        {
            this.currentBitmap = null;
            this.nextBitmap = null;
            this.previousBitmap = null;
            this.nextBitmapValid = false;
            this.previousBitmapValid = false;
            this.Invalidate();
        }
    }

    /// <summary>
    /// A static counter that runs 0..9 and then wraps. It is shared by every instance and advances
    /// by one on each progress callback.
    /// </summary>
    static private int progressBarState = 0;

    public void OnBookChangeProgress()
    {
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new Invoker(OnBookChangeProgress));
        }
        else
        {
            // Total colour range on the progress bar goes from the background colour to the foreground colour, in 2 directions.
            int x, y;

            // Turns the counter into a triangle wave. States 0–4 give x = 0..4 and states 5–9 give
            // x = 5..1, with z = 5 − x as the background weight. For example, state 7 gives x = 3
            // and z = 2, a colour three fifths of the way from background to foreground. State 5
            // is pure foreground and state 0 is pure background.
            if (progressBarState < 5) x = progressBarState; else x = 10 - progressBarState;
            int z = 5 - x;

            Color fgcolor = (Color)Program.Control.GetSettingValue("fgcolor");
            Color bgcolor = (Color)Program.Control.GetSettingValue("bgcolor");

            // There is one exception to the above: Out Of Memory,
            // in which case we get a solid warning colour.
            //
            if (Program.OomThreshold != -1)
            {
                // When Program.OomThreshold holds any value other than −1, the pulse runs between
                // the background and red instead of the foreground colour.
                fgcolor = Color.Red;
            }

            // The two weights always add up to 5, so the integer division keeps each channel
            // within 0..255.
            int red   = ((fgcolor.R * x) + (bgcolor.R * z)) / 5;
            int green = ((fgcolor.G * x) + (bgcolor.G * z)) / 5;
            int blue  = ((fgcolor.B * x) + (bgcolor.B * z)) / 5;

            Color currentColor = Color.FromArgb(red, green, blue);
            SolidBrush fgbrush = new SolidBrush(currentColor);

            // Draws straight onto the window, outside any Paint. The square stays until the next
            // full paint draws over it.
            Graphics g = this.CreateGraphics();
            // The square's side is one 32nd of the shorter client side, with a 1 px margin at the
            // bottom-right. On a 240×320 client, dim is 7 and the square sits at (232, 312), 7 px
            // wide.
            int dim = Math.Min(this.ClientRectangle.Width, this.ClientRectangle.Height) / 32;
            int cornerX = this.ClientRectangle.Width - (dim + 1);
            int cornerY = this.ClientRectangle.Height - (dim + 1);
            Rectangle rect = new Rectangle(cornerX, cornerY, dim, dim);
            g.FillRectangle(fgbrush, rect);
            g.Dispose();
            fgbrush.Dispose();

            progressBarState++;
            if (progressBarState == 10) progressBarState = 0;
        }
    }

    /// <summary>
    /// Drops only the current bitmap, so the next Paint renders the current page again. The
    /// neighbouring bitmaps and their validity flags are kept.
    /// </summary>
    public void OnBookNotifyFinished()
    {
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new Invoker(OnBookNotifyFinished));
        }
        else
        {
            this.currentBitmap = null;
            this.Invalidate();
        }
    }

    /// <summary>
    /// Runs the memory recovery on the UI thread. Paint and the mouse and timer handlers call it
    /// directly, because they already run on this thread. The wait cursor is restored in the
    /// finally block whether recovery succeeds, throws another OutOfMemoryException, or fails some
    /// other way.
    /// </summary>
    public void OnHandleOom()
    {
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new Invoker(OnHandleOom));
        }
        else
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // The banner is drawn immediately through CreateGraphics, so it is on screen
                // before the call that releases memory starts.
                ShowErrorNotification("Trying to recover memory ... ");
                FredaBook.OomReleaseMemory();
                Program.LogMessage("Program.OomReleaseMemory has returned.");
            }
            catch (OutOfMemoryException)
            {
                // If releasing memory itself runs out of memory, the program shows a final message
                // and exits. ShowMessageBox shows nothing when error reporting is silenced, so in
                // that case the exit happens without a message.
                Program.LogMessage("Program.OomReleaseMemory has thrown an OOM Exception.  Program will exit.");
                ShowMessageBox("Sorry: Freda has run out of memory and cannot continue");
                Program.Exit();
            }
            catch (Exception ex)
            {
                Program.HandleUnexpectedError("while attempting to free memory", ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
    }


    /// <summary>
    /// Lets the bool result be passed through BeginInvoke together with the delegate.
    /// </summary>
    private delegate void BoolInvoker(bool arg);

    /// <summary>
    /// A successful search drops the current bitmap, so the page at the book's new position is
    /// rendered. A failed search only shows a message, which is suppressed when error reporting is
    /// silenced.
    /// </summary>
    public void OnSearchCompleted(bool successful)
    {
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new BoolInvoker(OnSearchCompleted), successful);
        }
        else
        {
            if (successful)
            {
                this.currentBitmap = null;
                this.Invalidate();
            }
            else
            {
                ShowMessageBox("Search string was not found.");
            }
        }
    }

    #endregion


    #region Callbacks from Program class to notify user of errors
    //
    // This part: callbacks from the Program class
    //
    // These callbacks perform functions which should appear in the UI thread, and will redirect themselves via 
    // the BeginInvoke method wherever necessary
    //
    // --------------------------------------------------------------------------------

    private delegate void StringInvoker(string arg);
 
    /// <summary>
    /// Set from Environment.TickCount, in milliseconds. Paint draws the banner again on every pass
    /// that happens within 2500 ms of this value.
    /// </summary>
    private long _mErrorTicks;
    /// <summary>
    /// The text of the most recent notification. DrawErrorNotification reads it both when the
    /// notification is first drawn and on each later Paint within the 2500 ms window.
    /// </summary>
    private string _mErrorMsg;

    /// <summary>
    /// Stores the message and the time, then draws the banner at once. The repaint timer is started
    /// at 2500 ms only if it is not already running, so a faster schedule such as RSVP playback is
    /// not slowed down. The first Paint after 2500 ms has passed covers the banner with the page.
    /// </summary>
    public void ShowErrorNotification(string msg)
    {
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new StringInvoker(ShowErrorNotification), msg);
        }
        else
        {
            if (Program.SilenceErrorReporting == false)
            {
                _mErrorMsg = msg;
                _mErrorTicks = System.Environment.TickCount;
                this.DrawErrorNotification();

                if (timerRepaint.Enabled == false)
                {
                    timerRepaint.Enabled = true;
                    timerRepaint.Interval = 2500;
                }
            }
        }
    }


    /// <summary>
    /// The banner fills the top quarter of the client area, inset by 16 px. It has a gray fill, a
    /// red border a further 4 px in, and red text centred in the inner rectangle. On a 240×320
    /// client the band (0,0,240,80) becomes (16,16,208,48) for the fill and (20,20,200,40) for the
    /// border.
    /// </summary>
    private void DrawErrorNotification()
    {
        Rectangle rect = new Rectangle(0, 0,
                                       this.ClientRectangle.Width,
                                       this.ClientRectangle.Height / 4);
        rect.Inflate(-16, -16);
        Graphics g = this.CreateGraphics();
        // A fixed 10-point size in the user's chosen font, independent of the fontsize setting.
        Font font = new Font((string)Program.Control.GetSettingValue("fontname"), 10.0f, FontStyle.Regular);
        SizeF size = g.MeasureString(_mErrorMsg, font);

        g.FillRectangle(new SolidBrush(Color.Gray), rect);
        rect.Inflate(-4, -4);
        g.DrawRectangle(new Pen(Color.Red), rect);
        g.DrawString(_mErrorMsg,
                     font,
                     new SolidBrush(Color.Red),
                     rect.Left + rect.Width / 2 - size.Width / 2,
                     rect.Top + rect.Height / 2 - size.Height / 2);
        font.Dispose();
        g.Dispose();
    }

    #endregion


    /// <summary>
    /// Off the UI thread this queues itself and returns without waiting. On the UI thread it shows
    /// a modal box, unless error reporting is silenced.
    /// </summary>
    public void ShowMessageBox(string msg)
    {
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new StringInvoker(ShowMessageBox), msg);
        }
        else
        {
            if (Program.SilenceErrorReporting == false)
            {
                const MessageBoxButtons mbb = MessageBoxButtons.OK;
                const MessageBoxIcon mbi = MessageBoxIcon.Exclamation;
                const MessageBoxDefaultButton mbdb = MessageBoxDefaultButton.Button1;
                MessageBox.Show(msg, "Freda", mbb, mbi, mbdb);
            }
        }
    }


    //
    // Ask the user's permission before an operation which may access the network.
    //
    public bool AskPermissionToAccessNetwork(string msg)
    {
        // The default button is Button2, which is No, so dismissing with the default key refuses
        // network access. The method returns true only for an explicit Yes.
        MessageBoxButtons mbb = MessageBoxButtons.YesNo;
        MessageBoxIcon mbi = MessageBoxIcon.Question;
        MessageBoxDefaultButton mbdef = MessageBoxDefaultButton.Button2;

        // A null or empty msg gives the generic wording. Any other msg is quoted as the name of
        // the operation.
        if ((msg == "") || (msg == null))
        {
            msg = "This operation may result in data being downloaded via the network, which could incur data charges, depending on your tariff; is this OK?\r\n[to avoid seeing this message in the future, change the 'Prompt before network access' setting]";
        }
        else
        {
            msg = "The operation '" +
                  msg +
                  "' may result in data being downloaded via the network, which could incur data charges, depending on your tariff; is this OK?\r\n" +
                  "[to avoid seeing this message in the future, change the 'Prompt before network access' setting]";
        }

        if (MessageBox.Show(msg, "Freda", mbb, mbi, mbdef) == DialogResult.Yes)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Draws three nested squares in the same corner used by the progress pulse: the foreground
    /// colour, then a background ring, then red. Each square is inset by dim/8. With dim = 10 the
    /// sizes are 10, 8 and 6. With dim = 7, dim/8 is 0, so the red fill covers the whole square.
    /// </summary>
    private void DrawOomIndicator()
    {
        Color fgcolor = (Color)Program.Control.GetSettingValue("fgcolor");
        Color bgcolor = (Color)Program.Control.GetSettingValue("bgcolor");

        SolidBrush fgbrush = new SolidBrush(fgcolor);
        SolidBrush bgbrush = new SolidBrush(bgcolor);
        SolidBrush errbrush = new SolidBrush(Color.Red);

        Graphics g = this.CreateGraphics();
        int dim = Math.Min(this.ClientRectangle.Width, this.ClientRectangle.Height) / 32;
        int cornerX = this.ClientRectangle.Width - (dim + 1);
        int cornerY = this.ClientRectangle.Height - (dim + 1);
        Rectangle rect = new Rectangle(cornerX, cornerY, dim, dim);
        g.FillRectangle(fgbrush, rect);

        rect.Inflate(-dim / 8, -dim / 8);
        g.FillRectangle(bgbrush, rect);

        rect.Inflate(-dim / 8, -dim / 8);
        g.FillRectangle(errbrush, rect);
        g.Dispose();
        fgbrush.Dispose();
        bgbrush.Dispose();
        errbrush.Dispose();
    }


    #region UIAction callbacks from the FredaControl class

    //-----------------------------------------------------------------
    //----------- FREDADISPLAY: METHODS CALLED FROM FREDACONTROL ------
    //                    TO GET USER FEEDBACK
    // -------------------------------------------------------------
    //
    // The FredaControl class handles requests initiated in the UI thread.  These are things like changing
    // your position in the book, or obtaining a data resource for rendering, without requiring more user feedback.
    // 
    // Some requests (such as 'GoTo' require feedback from the user: call these the callback methods in this section.
    //
    // --------------------------------------------------------------------------------------------------------------------

    public string ChooseBookFromLibrary()
    {
        // Returns an empty string when the dialog leaves bookId null, so callers cannot tell a
        // cancelled dialog from an empty id.
        string result = "";

        FormLibrary frmLibrary = new FormLibrary(this);
        frmLibrary.ShowDialog();
        if (frmLibrary.bookId != null)
        {
            result = frmLibrary.bookId;
        }

        return result;
    }


    public string ChooseBookFromBookshelf()
    {
        string result = "";

        // Works the same way as ChooseBookFromLibrary, but uses the bookshelf dialog.
        FormBookshelf frmBookshelf = new FormBookshelf(this);
        frmBookshelf.ShowDialog();
        if (frmBookshelf.bookId != null)
        {
            result = frmBookshelf.bookId;
        }

        return result;
    }


    /// <summary>
    /// The dialog receives a new Settings object that has been filled by Import, not
    /// existingSettings itself. The method returns null on anything but OK.
    /// </summary>
    public Settings GetNewSettings(Settings existingSettings)
    {
        Settings result = null;
        Settings localSettings = new Settings();
        localSettings.Import(existingSettings);

        FormManageSettings frmSettings = new FormManageSettings(this, localSettings);
        if (frmSettings.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            result = frmSettings.settings;
            // Clears the dialog's reference after taking it, so the dialog object no longer refers
            // to the returned settings.
            frmSettings.settings = null;
        }

        return result;
    }


    /// <summary>
    /// Returns a new FredaLabel built from the selected entry, or null if the dialog was cancelled.
    /// It also returns null, and logs the problem, when OK came back with no entry selected.
    /// </summary>
    public FredaLabel ShowToc(TableOfContents toc)
    {
        FredaLabel result = null;

        FormTOC frmToc = new FormTOC(this, toc);

        if (frmToc.ShowDialog() == DialogResult.OK)
        {
            if (frmToc.lbl == null)
            {
                Program.LogMessage("Problem in FormTOC: the selected TOC entry is null");
            }
            else
            {
                result = new FredaLabel(frmToc.lbl);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns a new Bookmark built from the selected bookmark. It returns null on cancel or when
    /// nothing was selected.
    /// </summary>
    public Bookmark ShowBookmarks(Bookmarks bookmarks)
    {
        Bookmark result = null;

        FormManageBookmarks frmBookmarks = new FormManageBookmarks(this, bookmarks);

        if (frmBookmarks.ShowDialog() == DialogResult.OK)
        {
            if (frmBookmarks.selectedBookmark != null)
            {
                result = new Bookmark(frmBookmarks.selectedBookmark);
            }
        }

        return result;
    }

    /// <summary>
    /// The method only ever sets deleteBookmark to true, so callers must pass it in as false. The
    /// result is null after a cancel or a delete. Otherwise it is a new Bookmark at the same
    /// position and word, with the annotation typed in the dialog.
    /// </summary>
    public Bookmark EditBookmark(Bookmark bm, ref bool deleteBookmark)
    {
        Bookmark result = null;

        FormEditBookmark frmEditBookmark = new FormEditBookmark(this, bm);

        if (frmEditBookmark.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            if (frmEditBookmark.deletePressed)
            {
                deleteBookmark = true;
            }
            else
            {
                result = new Bookmark(bm.wr, bm.word, frmEditBookmark.textBoxAnnotation.Text);
            }
        }
        frmEditBookmark.Dispose();

        return result;
    }


    /// <summary>
    /// A null searchFor tells the caller that the dialog was cancelled. startAt is not set here,
    /// unlike in menuItemFindText_Click.
    /// </summary>
    public FindParameters GetFindParameters()
    {
        FindParameters result;
        result = new FindParameters();

        FormFind frmFind = new FormFind(this);

        if (frmFind.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            result.searchFor = frmFind.textBoxSearchFor.Text;
            result.searchForwards = frmFind.radioButtonSearchForwards.Checked;
        }
        else
        {
            result.searchFor = null;
        }
        frmFind.Dispose();

        return result;
    }

    #endregion
        

    #region Gestures on the FredaDisplay

    //-----------------------------------------------------------------
    //-------------- FREDADISPLAY: NON-DESTRUCTIVE GESTURES -----------
    //-----------------------------------------------------------------
    //
    // This part: "gestures" involving drawing/painting operations.
    //
    // + Gestures involving drawing, require us to specialise in the event handler for the OnPaint event, because
    // a request to re-draw can come from SO many causes. 
    //
    // + A "gesture" is composed of a number of mouse events: mouse down, mouse up, mouse moves; therefore
    // we need a class to keep track of the sequence of mouse events, in order to determine whether the user
    // was intended to be panning the display, or double-tapping an object in the display.
    //
    // --------------------------------------------------------------------------------

    private enum ScreenEdge { Top, Bottom, Left, Right }

    #region Gestures on word objects (some of which also initiate destructive operations)

    /// <summary>
    /// Decides what a tap means, in order of priority: no book open, then image, link, bookmark,
    /// found text, then the edge zones, and finally the middle. The first match returns, so a word
    /// that is both a link and a bookmark is treated as a link.
    /// </summary>
    private void GestureTapLocation(int x, int y)
    {
        if (Program.Book.noBook)
        {
            GestureTapToOpenShortcuts(null);
            return;
        }

        WordDetails wd = Program.Book.GetWordAt(x, y);
        if ((wd != null) && (wd.isImage))
        {
            GestureTapImage(wd.text);
            return;
        }

        if ((wd != null) && (wd.isHref))
        {
            GestureTapHref(wd.associatedLabel);
            return;
        }

        if ((wd != null) && (wd.isBookmark))
        {
            GestureTapBookmark(wd);
            return;
        }

        if ((wd != null) && (wd.isFoundText))
        {
            GestureTapFindAgain(wd);
            return;
        }

        // edgewidth is a percentage of each dimension. With 10 on a 240×320 client, the left zone
        // is x < 24 and the right zone is x > 216, the top zone is y < 32 and the bottom zone is y
        // > 288. Left and right are tested first, so corners count as side edges.
        float relativeEdgeWidth = (int)Program.Control.GetSettingValue("edgewidth") / 100f;

        float distFromLeft = this.ClientRectangle.Width * relativeEdgeWidth;
        float distFromRight = this.ClientRectangle.Width * (1f - relativeEdgeWidth);
        float distFromTop = this.ClientRectangle.Height * relativeEdgeWidth;
        float distFromBottom = this.ClientRectangle.Height * (1f - relativeEdgeWidth);

        if (x < distFromLeft)
        {
            GestureTapEdge(ScreenEdge.Left, x, y);
        }
        else if (x > distFromRight)
        {
            GestureTapEdge(ScreenEdge.Right, x, y);
        }
        else if (y < distFromTop)
        {
            GestureTapEdge(ScreenEdge.Top, x, y);
        }
        else if (y > distFromBottom)
        {
            GestureTapEdge(ScreenEdge.Bottom, x, y);
        }
        else
        {
            GestureTapMiddle(x, y);
        }
    }

    /// <summary>
    /// Only switches between Play and Pause. When RSVP is Off, nothing changes and nothing is
    /// repainted.
    /// </summary>
    private void GestureToggleRSVPMode()
    {
        if (Program.Control.rsvp == FredaControl.RSVPMode.Pause)
        {
            Program.Control.rsvp = FredaControl.RSVPMode.Play;
            this.Invalidate();
        }
        else if (Program.Control.rsvp == FredaControl.RSVPMode.Play)
        {
            Program.Control.rsvp = FredaControl.RSVPMode.Pause;
            this.Invalidate();
        }
    }

    private void GestureTapImage(string fileName)
    {
        this.LaunchImageViewer(fileName);
    }

    private void GestureTapHref(string label)
    {
        if (label.StartsWith("http://") == true || label.StartsWith("https://") == true)
        {
            Program.Control.OpenBookURI(label);
        }
        else
        {
            Program.Control.UIAction(FredaControl.Command.GoTo, label);
            this.Invalidate();
        }
    }

    /// <summary>
    /// The third argument takes wd.associatedLabel, the same slot EditBookmark fills with the
    /// annotation text. The edit dialog is modal, so the bookmark is changed before the repaint.
    /// </summary>
    private void GestureTapBookmark(WordDetails wd)
    {
        Bookmark initialBm = new Bookmark(wd.wr, wd.text, wd.associatedLabel);
        
        bool deleteBookmark = false;
        Bookmark editedBm = Program.Display.EditBookmark(initialBm, ref deleteBookmark);

        // We can't send a delete request to the UI thread, because it is likely to be Paint
        // that makes the request, and Book would try to BeginInvoke the delete request, before
        // exiting the paint operation.  The delete request would never be processed.
        //
        // The same would not necessarily (but could potentially!) be true of the applying an
        // edit request (SetBookmark:) because next page may not be needed for a subsequent
        // Paint request.  Therefore, we will not send through any change requests to Book;
        // we'll just handle it here, because we are already in the right thread.
        //
        if (deleteBookmark)
        {
            Program.Book.ClearBookmark(wd.wr);
        }
        else if (editedBm != null)
        {
            Program.Book.SetBookmark(editedBm);
        }

        this.Invalidate();
    }

    /// <summary>
    /// Asks the control to repeat the last search by passing null, unlike menuItemFindText_Click,
    /// which passes new search parameters.
    /// </summary>
    private void GestureTapFindAgain(WordDetails wd)
    {
        Program.Control.UIAction(FredaControl.Command.Find, null);
        this.Invalidate();
    }

    /// <summary>
    /// The tapmiddleaction setting chooses between opening shortcuts with the tapped word and a
    /// page forward without any animation. Any other value only repaints.
    /// </summary>
    private void GestureTapMiddle(int x, int y)
    {
        if ((Setting.TapAction)Program.Control.GetSettingValue("tapmiddleaction") == Setting.TapAction.OpenShortcuts)
        {
            WordDetails wd = Program.Book.GetWordAt(x, y);
            GestureTapToOpenShortcuts(wd);
        }
        else if ((Setting.TapAction)Program.Control.GetSettingValue("tapmiddleaction") == Setting.TapAction.NextPageUp)
        {
            Program.Control.UIAction(FredaControl.Command.PageForward, null);
            this.Invalidate();
        }
        else
        {
            this.Invalidate();
        }
    }

    /// <summary>
    /// Left and Top edges go back a page, and Right and Bottom go forward, each only when the page
    /// beyond is valid. ScrollPage animates the turn and rotates the cached bitmaps before UIAction
    /// moves the book position. The setting is read once, so the final Invalidate matches the
    /// branch taken. If tapedgeaction is neither of the two handled values, the tap does nothing.
    /// </summary>
    private void GestureTapEdge(ScreenEdge edge, int x, int y)
    {
        if ((Setting.TapAction)Program.Control.GetSettingValue("tapedgeaction") == Setting.TapAction.OpenShortcuts)
        {
            WordDetails wd = Program.Book.GetWordAt(x, y);
            GestureTapToOpenShortcuts(wd);
        }
        else if ((Setting.TapAction)Program.Control.GetSettingValue("tapedgeaction") == Setting.TapAction.NextPageUp)
        {
            bool animateScrolling;
            animateScrolling = (bool)Program.Control.GetSettingValue("animatescrolling");
            switch (edge)
            {
                case ScreenEdge.Left:
                    if (this.previousBitmapValid)
                    {
                        if (animateScrolling)
                        {
                            this.ScrollPage(GestureDirection.Right, 0, 0);
                        }

                        Program.Control.UIAction(FredaControl.Command.PageBackward, null);
                     }
                     break;
                case ScreenEdge.Top:
                     if (this.previousBitmapValid)
                     {
                        if (animateScrolling)
                        {
                            this.ScrollPage(GestureDirection.Down, 0, 0);
                        }

                        Program.Control.UIAction(FredaControl.Command.PageBackward, null);
                    }
                    break;
                case ScreenEdge.Right:
                    if (this.nextBitmapValid)
                    {
                        if (animateScrolling)
                        {
                            this.ScrollPage(GestureDirection.Left, 0, 0);
                        }

                        Program.Control.UIAction(FredaControl.Command.PageForward, null);
                    }
                    break;
                case ScreenEdge.Bottom:
                    if (this.nextBitmapValid)
                    {
                        if (animateScrolling)
                        {
                            this.ScrollPage(GestureDirection.Up, 0, 0);
                        }

                        Program.Control.UIAction(FredaControl.Command.PageForward, null);
                    }
                    break;
            }

            if (!animateScrolling)
            {
                this.Invalidate();
            }
        }
    }

    /// <summary>
    /// The swipeaction setting picks the axis. A swipe along the other axis, or one with no valid
    /// page beyond, falls to the plain repaint, which removes any offset drawn during the drag. The
    /// offsets where the finger stopped are passed on, so the animation carries on from where the
    /// drag left the page.
    /// </summary>
    private void GestureSwipe(int xOffsetInitial, int yOffsetInitial, GestureDirection direction)
    {
        bool animateScrolling = (bool)Program.Control.GetSettingValue("animatescrolling");

        if (!Program.Book.noBook)
        {
            if ((direction == GestureDirection.Down) &&
                 ((Setting.SwipeAction)Program.Control.GetSettingValue("swipeaction") == Setting.SwipeAction.UpDown) &&
                 this.previousBitmapValid)
            {
                if (animateScrolling)
                {
                    this.ScrollPage(GestureDirection.Down, xOffsetInitial, yOffsetInitial);
                }
                Program.Control.UIAction(FredaControl.Command.PageBackward, null);
            }
            else if ((direction == GestureDirection.Up) &&
                      ((Setting.SwipeAction)Program.Control.GetSettingValue("swipeaction") == Setting.SwipeAction.UpDown) &&
                       this.nextBitmapValid)
            {
                if (animateScrolling)
                {
                    this.ScrollPage(GestureDirection.Up, xOffsetInitial, yOffsetInitial);
                }
                Program.Control.UIAction(FredaControl.Command.PageForward, null);
            }
            else if ((direction == GestureDirection.Left) && 
                      ((Setting.SwipeAction)Program.Control.GetSettingValue("swipeaction") == Setting.SwipeAction.LeftRight)  &&
                       this.nextBitmapValid)
            {
                if (animateScrolling)
                {
                    this.ScrollPage(GestureDirection.Left, xOffsetInitial, yOffsetInitial);
                }
                Program.Control.UIAction(FredaControl.Command.PageForward, null);
            }
            else if ((direction == GestureDirection.Right) &&
                      ((Setting.SwipeAction)Program.Control.GetSettingValue("swipeaction") == Setting.SwipeAction.LeftRight) &&
                       this.previousBitmapValid)
            {
                if (animateScrolling)
                {
                    this.ScrollPage(GestureDirection.Right, xOffsetInitial, yOffsetInitial);
                }
                Program.Control.UIAction(FredaControl.Command.PageBackward, null);
            }
            else
            {
                this.Invalidate();
            }
            
        
            if (!animateScrolling)
            {
                this.Invalidate();
            }
        }
    }

    /// <summary>
    /// Called on every MouseMove. It draws the page following the finger without changing the book
    /// position. The direction and offsets are measured from the first point of the trail to the
    /// latest one. For example, (100,200) to (110,140) gives Up with yOffsetFinal −60, which shows
    /// the current page raised 60 px with the next page below it.
    /// </summary>
    private void GestureDrag(List<Point> mouseTrail)
    {
        bool animateScrolling;
        animateScrolling = (bool)Program.Control.GetSettingValue("animatescrolling");

        if (!Program.Book.noBook)
        {
            if (animateScrolling)
            {
                Graphics g = this.CreateGraphics();
                GestureDirection direction = FredaDisplay.MouseTrailDirection(mouseTrail);
                int xOffsetFinal = mouseTrail[mouseTrail.Count - 1].X - mouseTrail[0].X;
                int yOffsetFinal = mouseTrail[mouseTrail.Count - 1].Y - mouseTrail[0].Y;

                if (((Setting.SwipeAction)Program.Control.GetSettingValue("swipeaction") == Setting.SwipeAction.UpDown) &&
                        (((direction == GestureDirection.Up) && this.nextBitmapValid) ||
                        ((direction == GestureDirection.Down) && this.previousBitmapValid)))
                {
                    DrawPageOffset(yOffsetFinal, g);
                }
                else if (((Setting.SwipeAction)Program.Control.GetSettingValue("swipeaction") == Setting.SwipeAction.LeftRight) &&
                         (((direction == GestureDirection.Left) && this.nextBitmapValid) ||
                         ((direction == GestureDirection.Right) && this.previousBitmapValid)))
                {
                    DrawPageTurned(xOffsetFinal, g);
                }
                else
                {
                    // This covers stationary and inconsistent trails as well as moves against the
                    // axis. The Invalidate has no visible effect yet, because Paint draws nothing
                    // while the trail is non-empty.
                    this.Invalidate();
                }
                g.Dispose();
            }
        }
    }

    /// <summary>
    /// Uses the same priority as a tap, but opens a context menu instead of acting at once. An
    /// empty spot or a plain word opens the shortcuts form; only a plain word passes that word to
    /// it.
    /// </summary>
    private void GestureTapAndHoldLocation(int x, int y)
    {
        WordDetails wd = Program.Book.GetWordAt(x, y);
        if (wd == null)
        {
            GestureTapToOpenShortcuts(null);
            return;
        }

        if (wd.isImage)
        {
            GestureTapAndHoldImage(wd, x, y);
            return;
        }

        if (wd.isHref)
        {
            GestureTapAndHoldHref(wd, x, y);
            return;
        }

        if (wd.isBookmark)
        {
            GestureTapAndHoldBookmark(wd, x, y);
            return;
        }

        if (wd.isFoundText)
        {
            GestureTapAndHoldFoundText(wd, x, y);
            return;
        }

        GestureTapToOpenShortcuts(wd);
    }

    private void GestureTapAndHoldImage(WordDetails wd, int x, int y)
    {
        // Each menu item is a WordDetailsMenuItem that carries the tapped word, so the shared
        // Click handlers know which word the menu was opened on.
        ContextMenu popupMenu = new ContextMenu();

        WordDetailsMenuItem viewImageMenuItem = new WordDetailsMenuItem();
        viewImageMenuItem.wd = wd;
        viewImageMenuItem.Text = "View image " + wd.text;
        viewImageMenuItem.Click += menuItemViewImage_Click;
        popupMenu.MenuItems.Add(viewImageMenuItem);

        WordDetailsMenuItem shortcutMenuItem = new WordDetailsMenuItem();
        shortcutMenuItem.wd = wd;
        shortcutMenuItem.Text = "Shortcuts";
        shortcutMenuItem.Click += menuItemShortcuts_Click;
        popupMenu.MenuItems.Add(shortcutMenuItem);

        // The menu opens at the point where the stylus was held.
        popupMenu.Show(this, new Point(x, y));
    }

    private void GestureTapAndHoldHref(WordDetails wd, int x, int y)
    {
        ContextMenu popupMenu = new ContextMenu();

        WordDetailsMenuItem followLinkMenuItem = new WordDetailsMenuItem();
        followLinkMenuItem.wd = wd;
        followLinkMenuItem.Text = "Follow link " + wd.associatedLabel;
        followLinkMenuItem.Click += menuItemFollowLink_Click;
        popupMenu.MenuItems.Add(followLinkMenuItem);

        WordDetailsMenuItem findTextMenuItem = new WordDetailsMenuItem();
        findTextMenuItem.wd = wd;
        // The menu text shows the word after WordTextToSearchString, while menuItemFindText_Click
        // searches for wd.text as stored.
        findTextMenuItem.Text = "Find text '" + FredaBook.WordTextToSearchString(wd.text) + "'";
        findTextMenuItem.Click += menuItemFindText_Click;
        popupMenu.MenuItems.Add(findTextMenuItem);

        WordDetailsMenuItem lookUpMenuItem = new WordDetailsMenuItem();
        lookUpMenuItem.wd = wd;
        lookUpMenuItem.Text = "Look up '" + FredaBook.WordTextToSearchString(wd.text) + "'";
        lookUpMenuItem.Click += menuItemLookUp_Click;
        popupMenu.MenuItems.Add(lookUpMenuItem);

        WordDetailsMenuItem addBookmarkMenuItem = new WordDetailsMenuItem();
        addBookmarkMenuItem.wd = wd;
        addBookmarkMenuItem.Text = "Add bookmark on '" + FredaBook.WordTextToSearchString(wd.text) + "'";
        addBookmarkMenuItem.Click += menuItemAddBookmark_Click;
        popupMenu.MenuItems.Add(addBookmarkMenuItem);

        WordDetailsMenuItem shortcutMenuItem = new WordDetailsMenuItem();
        shortcutMenuItem.wd = wd;
        shortcutMenuItem.Text = "Shortcuts";
        shortcutMenuItem.Click += menuItemShortcuts_Click;
        popupMenu.MenuItems.Add(shortcutMenuItem);

        popupMenu.Show(this, new Point(x, y));
    }

    private void GestureTapAndHoldBookmark(WordDetails wd, int x, int y)
    {
        ContextMenu popupMenu = new ContextMenu();

        WordDetailsMenuItem editBookmarkMenuItem = new WordDetailsMenuItem();
        editBookmarkMenuItem.wd = wd;
        editBookmarkMenuItem.Text = "Edit bookmark ";
        editBookmarkMenuItem.Click += menuItemEditBookmark_Click;
        popupMenu.MenuItems.Add(editBookmarkMenuItem);

        WordDetailsMenuItem findTextMenuItem = new WordDetailsMenuItem();
        findTextMenuItem.wd = wd;
        findTextMenuItem.Text = "Find text '" + FredaBook.WordTextToSearchString(wd.text) + "'";
        findTextMenuItem.Click += menuItemFindText_Click;
        popupMenu.MenuItems.Add(findTextMenuItem);

        WordDetailsMenuItem lookUpMenuItem = new WordDetailsMenuItem();
        lookUpMenuItem.wd = wd;
        lookUpMenuItem.Text = "Look up '" + FredaBook.WordTextToSearchString(wd.text) + "'";
        lookUpMenuItem.Click += menuItemLookUp_Click;
        popupMenu.MenuItems.Add(lookUpMenuItem);

        WordDetailsMenuItem shortcutMenuItem = new WordDetailsMenuItem();
        shortcutMenuItem.wd = wd;
        shortcutMenuItem.Text = "Shortcuts";
        shortcutMenuItem.Click += menuItemShortcuts_Click;
        popupMenu.MenuItems.Add(shortcutMenuItem);

        popupMenu.Show(this, new Point(x, y));
    }

    private void GestureTapAndHoldFoundText(WordDetails wd, int x, int y)
    {
        ContextMenu popupMenu = new ContextMenu();

        WordDetailsMenuItem findAgainMenuItem = new WordDetailsMenuItem();
        findAgainMenuItem.wd = wd;
        findAgainMenuItem.Text = "Find Again";
        findAgainMenuItem.Click += menuItemFindAgain_Click;
        popupMenu.MenuItems.Add(findAgainMenuItem);

        WordDetailsMenuItem lookUpMenuItem = new WordDetailsMenuItem();
        lookUpMenuItem.wd = wd;
        lookUpMenuItem.Text = "Look up '" + FredaBook.WordTextToSearchString(wd.text) + "'";
        lookUpMenuItem.Click += menuItemLookUp_Click;
        popupMenu.MenuItems.Add(lookUpMenuItem);

        WordDetailsMenuItem addBookmarkMenuItem = new WordDetailsMenuItem();
        addBookmarkMenuItem.wd = wd;
        addBookmarkMenuItem.Text = "Add bookmark on '" + FredaBook.WordTextToSearchString(wd.text) + "'";
        addBookmarkMenuItem.Click += menuItemAddBookmark_Click;
        popupMenu.MenuItems.Add(addBookmarkMenuItem);

        WordDetailsMenuItem shortcutMenuItem = new WordDetailsMenuItem();
        shortcutMenuItem.wd = wd;
        shortcutMenuItem.Text = "Shortcuts";
        shortcutMenuItem.Click += menuItemShortcuts_Click;
        popupMenu.MenuItems.Add(shortcutMenuItem);

        popupMenu.Show(this, new Point(x, y));
    }

    /// <summary>
    /// All of these handlers cast sender to WordDetailsMenuItem. They are only attached to items of
    /// that type built in the tap-and-hold methods.
    /// </summary>
    private void menuItemShortcuts_Click(object sender, EventArgs e)
    {
        WordDetailsMenuItem item = (WordDetailsMenuItem)sender;
        GestureTapToOpenShortcuts(item.wd);
    }

    private void menuItemFollowLink_Click(object sender, EventArgs e)
    {
        WordDetailsMenuItem item = (WordDetailsMenuItem)sender;
        GestureTapHref(item.wd.associatedLabel);
    }

    private void menuItemEditBookmark_Click(object sender, EventArgs e)
    {
        WordDetailsMenuItem item = (WordDetailsMenuItem)sender;
        GestureTapBookmark(item.wd);
    }

    private void menuItemFindAgain_Click(object sender, EventArgs e)
    {
        WordDetailsMenuItem item = (WordDetailsMenuItem)sender;
        GestureTapFindAgain(item.wd);
    }
    /// <summary>
    /// Searches forwards, starting at the held word's position, for that word's text. It then drops
    /// the current bitmap so the result position is rendered afresh.
    /// </summary>
    private void menuItemFindText_Click(object sender, EventArgs e)
    {
        WordDetailsMenuItem item = (WordDetailsMenuItem)sender;

        FindParameters findParameters;
        findParameters = new FindParameters();
        findParameters.searchFor = item.wd.text;
        findParameters.startAt = item.wd.wr;
        findParameters.searchForwards = true;

        Program.Control.UIAction(FredaControl.Command.Find, findParameters);

        this.currentBitmap = null;
        this.Invalidate();
    }

    /// <summary>
    /// Adds a bookmark at the held word with an empty annotation, through the control rather than
    /// straight to the book.
    /// </summary>
    private void menuItemAddBookmark_Click(object sender, EventArgs e)
    {
        WordDetailsMenuItem item = (WordDetailsMenuItem)sender;

        Bookmark bm = new Bookmark();
        bm.wr = item.wd.wr;
        bm.word = item.wd.text;
        bm.annotation = "";

        Program.Control.UIAction(FredaControl.Command.AddBookmark, bm);

        // Force repaint without offset ...
        this.currentBitmap = null;
        this.Invalidate();
    }


    private void menuItemViewImage_Click(object sender, EventArgs e)
    {
        WordDetailsMenuItem item = (WordDetailsMenuItem)sender;
        this.LaunchImageViewer(item.wd.text);
    }


    private void menuItemLookUp_Click(object sender, EventArgs e)
    {
        WordDetailsMenuItem item = (WordDetailsMenuItem)sender;
        this.LaunchDictionary(FredaBook.WordTextToSearchString(item.wd.text));
    }

    /// <summary>
    /// A single static instance that is created on first use and then hidden and shown again. Its
    /// Closing handler always cancels the close, so the form is never destroyed by closing.
    /// </summary>
    static public FormShortcuts frmShortcuts = null;


    /// <summary>
    /// Prepares the shared shortcuts form and shows it without blocking. wd may be null when no
    /// word was involved. The actual command is carried out later, in FormShortcuts_Closing.
    /// </summary>
    private void GestureTapToOpenShortcuts(WordDetails wd)
    {
        // Show black screen in the meantime.
        this.currentBitmap = null;
        Graphics g = this.CreateGraphics();
        g.Clear(Color.Black);
        g.Dispose();

        // Re-use the shortcuts menu between invocations.
        if (frmShortcuts == null)
        {
            frmShortcuts = new FormShortcuts();
            // The handler is attached only when the form is created, so it runs once per close
            // however many times the form is shown.
            frmShortcuts.Closing += FormShortcuts_Closing;
        }

        // always reinitialise controls
        //
        frmShortcuts.selectedWord = wd;    
        // FormShortcuts_Closing reads these flags to learn what the user did. Values left over
        // from a previous showing would replay an old command.
        frmShortcuts.goToSliderMoved = false;
        frmShortcuts.applyButtonClicked = false;
        frmShortcuts.returnButtonClicked = false;
        frmShortcuts.commandClicked = false;
        frmShortcuts.command = FredaControl.Command.Custom;
        frmShortcuts.commandArgument = null;

        if (Program.Book.noBook || Program.Book.bookIsLoading)
        {
            // While there is no book, or the book is still loading, the slider and chapter buttons
            // are hidden and the page-count calls below are skipped.
            frmShortcuts.trackBar1.Visible = false;
            frmShortcuts.buttonChapterBack.Visible = false;
            frmShortcuts.buttonChapterFwd.Visible = false;
        }
        else
        {
            frmShortcuts.trackBar1.Visible = true;
            frmShortcuts.buttonChapterBack.Visible = true;
            frmShortcuts.buttonChapterFwd.Visible = true;

            int numPagesInBook = Program.Book.NumPagesInBook();
            // A result of −1 means page numbers are not available. The slider then steps through
            // chapters 1..Count, starting at the current chapter index plus one. Setting Value
            // outside Minimum..Maximum throws, so position.c must be below chapters.Count.
            if (numPagesInBook == -1)
            {
                frmShortcuts.pageNumbersUnavailableforGoTo = true;
                frmShortcuts.trackBar1.Minimum = 1;
                frmShortcuts.trackBar1.Maximum = Program.Book.chapters.Count;
                frmShortcuts.trackBar1.SmallChange = 1;
                frmShortcuts.trackBar1.LargeChange = Math.Max(1, Program.Book.chapters.Count / 5);
                frmShortcuts.trackBar1.Value = Program.Book.position.c + 1;
                frmShortcuts.goToSliderMoved = false;
            }
            else
            {
                frmShortcuts.pageNumbersUnavailableforGoTo = false;
                frmShortcuts.trackBar1.Minimum = 1;
                frmShortcuts.trackBar1.Maximum = numPagesInBook;
                frmShortcuts.trackBar1.SmallChange = 1;
                // In page mode the slider's LargeChange is one tenth of the book, with a minimum
                // of 1. For example, 57 pages gives 5 and 7 pages gives 1. Value is the current
                // page number from PageNumberForWord.
                frmShortcuts.trackBar1.LargeChange = Math.Max(1, numPagesInBook / 10);
                frmShortcuts.trackBar1.Value = Program.Book.PageNumberForWord(Program.Book.position, true);
                frmShortcuts.goToSliderMoved = false;
            }
        }

        frmShortcuts.Show();
        // Lets the newly shown form paint before the tap handler returns.
        Application.DoEvents();
    }


    /// <summary>
    /// Cancels every close, so the form is only hidden, and then acts on the flags set by the form.
    /// If no flag is set, the form stays on screen.
    /// </summary>
    private void FormShortcuts_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        e.Cancel = true;

        if (frmShortcuts.commandClicked || frmShortcuts.applyButtonClicked)
        {
            if (frmShortcuts.goToSliderMoved)
            {
                if (frmShortcuts.pageNumbersUnavailableforGoTo)
                {
                    // In chapter mode the slider value is 1-based, so a value of 3 goes to chapter
                    // index 2.
                    int chapter = frmShortcuts.trackBar1.Value - 1;
                    Program.Control.UIAction(FredaControl.Command.GoTo, chapter);
                }
                else
                {
                    int chapter = 0;
                    int adjustedValue = frmShortcuts.trackBar1.Value - 1;
                    // Walks the chapters, subtracting each chapter's page count until the
                    // remainder fits. For chapters of 10, 12 and 8 pages, slider value 15 gives
                    // 14, then 4 in chapter 1, which is page index 4 of chapter 1. The loop has no
                    // upper bound of its own, so Maximum must equal the sum of NumPagesInChapter.
                    for (; adjustedValue >= Program.Book.NumPagesInChapter(chapter); adjustedValue -= Program.Book.NumPagesInChapter(chapter), chapter++) ;
                    WordRef destination = Program.Book.FirstWordOnPage(chapter, adjustedValue);
                    Program.Control.UIAction(FredaControl.Command.GoTo, destination);
                }
            }
            else if (frmShortcuts.command == FredaControl.Command.Custom)
            {
                // Custom commands are named by strings. Any string other than these four does
                // nothing here, although the form is still hidden below.
                string customCommand = (string)frmShortcuts.commandArgument;
                if (customCommand == "LookUp")
                {
                    string lookupText;
                    if (frmShortcuts.selectedWord != null)
                    {
                        lookupText = FredaBook.WordTextToSearchString(frmShortcuts.selectedWord.text);
                    }
                    else
                    {
                        lookupText = "";
                    }
                    this.LaunchDictionary(lookupText);
                }
                else if (customCommand == "ViewImage")
                {
                    string fileName;
                    if (frmShortcuts.selectedWord != null)
                    {
                        fileName = frmShortcuts.selectedWord.text;
                    }
                    else
                    {
                        fileName = "";
                    }
                    this.LaunchImageViewer(fileName);
                }
                else if (customCommand == "Backlight")
                {
                    // Toggles the backlight lock.
                    if (Program.Display.BacklightIsLocked()) Program.Display.UnlockBacklight();
                    else Program.Display.LockBacklightOn();
                }
                else if (customCommand == "Rotate")
                {
                    RotateScreen();
                }
            }
            else
            {
                // Any non-custom command is forwarded together with the argument the form chose.
                Program.Control.UIAction(frmShortcuts.command, frmShortcuts.commandArgument);
            }

            // Exit has disposed the forms by now (the desktop's Application.Exit closes them all).
            if (Program.Display.IsDisposed) return;
            Program.Display.Show();
            frmShortcuts.Hide();
            Program.Display.Focus();
        }
        else if (frmShortcuts.returnButtonClicked)
        {
            // Return just hides the form without running a command.
            Program.Display.Show();
            frmShortcuts.Hide();
            Program.Display.Focus();
        }
    }

    #endregion

    #region Rendering of control panels

    //
    // This section: rendering control panels not rendered by Book: these don't need the same sensitivity to
    // the book state, e.g. whether the book is still being parsed, bookmarks, highlighting, etc.
    //
    // These functions execute within a graphics context.
    //

    public void DrawClockAndBattery(Graphics g)
    {
        // Draws a battery icon and the time in the bottom-left corner, using the screen size from
        // the settings rather than ClientRectangle. When both screen dimensions are at least 400,
        // a larger icon and larger offsets are used.
        int screenWidth = (int)Program.Control.GetSettingValue("screenwidth");
        int screenHeight = (int)Program.Control.GetSettingValue("screenheight");
        bool largeScreen = false;
        if ((screenWidth >= 400) && (screenHeight >= 400)) largeScreen = true;

        Color bgcolor = (Color)Program.Control.GetSettingValue("bgcolor");
        Color fgcolor = (Color)Program.Control.GetSettingValue("fgcolor");
        // The icon and the time are drawn in the colour halfway between the foreground and
        // background.
        Color currentColor = Color.FromArgb((bgcolor.R + fgcolor.R) / 2,
                                            (bgcolor.G + fgcolor.G) / 2,
                                            (bgcolor.B + fgcolor.B) / 2);

        Font font = new Font((string)Program.Control.GetSettingValue("fontname"),
                             (int)Program.Control.GetSettingValue("fontsize"),
                             FontStyle.Regular);

        string timeString = DateTime.Now.ToShortTimeString();
        Microsoft.WindowsMobile.Status.BatteryLevel batteryLevel = Microsoft.WindowsMobile.Status.SystemState.PowerBatteryStrength;
        Microsoft.WindowsMobile.Status.BatteryState batteryState = Microsoft.WindowsMobile.Status.SystemState.PowerBatteryState;

        if (largeScreen)
        {
            Point[] points = { new Point(3, screenHeight - 2),
                               new Point(3, screenHeight - 22),
                               new Point(7, screenHeight - 22),
                               new Point(7, screenHeight - 24),
                               new Point(13, screenHeight - 24),
                               new Point(13, screenHeight - 22),
                               new Point(17, screenHeight - 22),
                               new Point(17, screenHeight - 2),
                               new Point(3, screenHeight - 2) 
                             };

            g.FillPolygon(new SolidBrush(currentColor), points);

            int cutoff;
            // cutoff is the filled height in pixels: 0 to 16 in steps of 4 on large screens, and 0
            // to 8 in steps of 2 on small ones. Unknown levels draw the icon as empty.
            switch (batteryLevel)
            {
                case Microsoft.WindowsMobile.Status.BatteryLevel.VeryLow :
                    cutoff = 0;
                    break;
                case Microsoft.WindowsMobile.Status.BatteryLevel.Low :
                    cutoff = 4;
                    break;
                case Microsoft.WindowsMobile.Status.BatteryLevel.Medium :
                    cutoff = 8;
                    break;
                case Microsoft.WindowsMobile.Status.BatteryLevel.High :
                    cutoff = 12;
                    break;
                case Microsoft.WindowsMobile.Status.BatteryLevel.VeryHigh :
                    cutoff = 16;
                    break;
                default :
                    cutoff = 0;
                    break;
            }

            // The empty part is drawn in the background colour from the top, and the charge in the
            // foreground colour below it. For Medium on a large screen: a background band of 8 px
            // at H−20, then 8 px of foreground from H−12 down to H−4.
            g.FillRectangle(new SolidBrush(bgcolor), 6, screenHeight - 20, 8, 16 - cutoff);
            g.FillRectangle(new SolidBrush(fgcolor), 6, screenHeight - (20 - (16 - cutoff)), 8, cutoff);

            // The time is bottom-aligned by subtracting its measured height from the screen
            // height.
            g.DrawString(timeString, font, new SolidBrush(currentColor), 22, screenHeight - g.MeasureString(timeString, font).Height);
        }
        else // small screen
        {
            Point[] points2 = { new Point(2, screenHeight - 1),
                                new Point(2, screenHeight - 11),
                                new Point(4, screenHeight - 11),
                                new Point(4, screenHeight - 12),
                                new Point(7, screenHeight - 12),
                                new Point(7, screenHeight - 11),
                                new Point(9, screenHeight - 11),
                                new Point(9, screenHeight - 1),
                                new Point(2, screenHeight - 1) 
                              };
            g.FillPolygon(new SolidBrush(currentColor), points2);

            int cutoff;
            switch (batteryLevel)
            {
                case Microsoft.WindowsMobile.Status.BatteryLevel.VeryLow:
                    cutoff = 0;
                    break;
                case Microsoft.WindowsMobile.Status.BatteryLevel.Low:
                    cutoff = 2;
                    break;
                case Microsoft.WindowsMobile.Status.BatteryLevel.Medium:
                    cutoff = 4;
                    break;
                case Microsoft.WindowsMobile.Status.BatteryLevel.High:
                    cutoff = 6;
                    break;
                case Microsoft.WindowsMobile.Status.BatteryLevel.VeryHigh:
                    cutoff = 8;
                    break;
                default:
                    cutoff = 0;
                    break;
            }

            g.FillRectangle(new SolidBrush(bgcolor), 3, screenHeight - 10, 4, 8 - cutoff);
            g.FillRectangle(new SolidBrush(fgcolor), 3, screenHeight - (10 - (8 - cutoff)), 4, cutoff);

            g.DrawString(timeString, font, new SolidBrush(currentColor), 11, screenHeight - g.MeasureString(timeString, font).Height);
        }
        font.Dispose();

    }
    

    /// <summary>
    /// Draws a box around the current word in RSVP mode. Paint passes the word's rectangle moved to
    /// the page border.
    /// </summary>
    public void DrawRSVPOutline(Graphics g, Rectangle rect)
    {
        Color fgcolor = (Color)Program.Control.GetSettingValue("fgcolor");
        Pen pen = new Pen(fgcolor);

        g.DrawRectangle(pen, rect);
    }

    /// <summary>
    /// Lays out the RSVP bar from the height of "AAA" in the font, three points larger than the
    /// reading font. The word box spans from W/4 to 3W/4, the minus square sits just left of W/4
    /// and the plus square at 3W/4. CheckRSVPControlHit repeats this geometry, so the two must
    /// change together.
    /// </summary>
    public void DrawRSVPControlPanel(Graphics g, string wordText)
    {
        string word;
        if (Program.Control.rsvp == FredaControl.RSVPMode.Pause)
        {
            // While paused, the bar shows a fixed marker instead of the word.
            word = "[PAUSED]";
        }
        else
        {
            word = wordText;
        }

        int screenWidth = (int)Program.Control.GetSettingValue("screenwidth");
        int screenHeight = (int)Program.Control.GetSettingValue("screenheight");

        Color bgcolor = (Color)Program.Control.GetSettingValue("bgcolor");
        Color fgcolor = (Color)Program.Control.GetSettingValue("fgcolor");
        int pointsize = (int)Program.Control.GetSettingValue("fontsize") + 3;
        Font font = new Font((string)Program.Control.GetSettingValue("fontname"), pointsize, FontStyle.Regular);

        SizeF tinySize = g.MeasureString("AAA", font);
        SizeF dimensions = g.MeasureString(word, font);

        // Draw a bar along the bottom of the screen, in the foreground colour
        g.FillRectangle(new SolidBrush(fgcolor), 0, (int)(screenHeight - (8 + tinySize.Height)), screenWidth, (int)(screenHeight - (8 + tinySize.Height)));

        if ((bool)Program.Control.GetSettingValue("showclockandbattery"))
        {
            this.DrawClockAndBattery(g);
        }

        // Draw the current word ...
        g.FillRectangle(new SolidBrush(bgcolor), screenWidth / 4, (int)(screenHeight - (4 + tinySize.Height)), screenWidth / 2, (int)tinySize.Height);
        g.DrawString(word, font, new SolidBrush(fgcolor), screenWidth / 2 - dimensions.Width / 2, (int)(screenHeight - (4 + tinySize.Height)));

        // ... with a minus, on the left
        g.FillRectangle(new SolidBrush(fgcolor), (int)(screenWidth / 4 - tinySize.Height), (int)(screenHeight - (4 + tinySize.Height)), (int)tinySize.Height, (int)tinySize.Height);

        // ... and a plus on the right
        g.FillRectangle(new SolidBrush(fgcolor), 3 * screenWidth / 4, (int)(screenHeight - (4 + tinySize.Height)), (int)tinySize.Height, (int)tinySize.Height);
        g.DrawRectangle(new Pen(bgcolor), (int)(screenWidth / 4 - tinySize.Height), (int)(screenHeight - (4 + tinySize.Height)), (int)tinySize.Height, (int)tinySize.Height);
        g.DrawRectangle(new Pen(bgcolor), 3 * screenWidth / 4, (int)(screenHeight - (4 + tinySize.Height)), (int)tinySize.Height, (int)tinySize.Height);

        // Centres the glyph in its square: (square side − glyph width) / 2.
        int x = (int)(tinySize.Height - g.MeasureString("-", font).Width) / 2;
        g.DrawString("-", font, new SolidBrush(bgcolor), screenWidth / 4 + x - tinySize.Height, screenHeight - (4 + tinySize.Height));

        x = (int)(tinySize.Height - g.MeasureString("+", font).Width) / 2;
        g.DrawString("+", font, new SolidBrush(bgcolor), 3 * screenWidth / 4 + x, screenHeight - (4 + tinySize.Height));

        // Draw an 'arrow' pointer showing the wpm
        //
        double relativeIndex = ((float)Program.Control.GetSettingValue("rsvpwpm") - Program.Control.GetSettingMinValue("rsvpwpm")) / (Program.Control.GetSettingMaxValue("rsvpwpm") - Program.Control.GetSettingMinValue("rsvpwpm"));
        // Maps the wpm setting onto the span from W/4 to 3W/4. With a minimum of 100, a maximum of
        // 1000 and wpm of 325, relativeIndex is 0.25, so on a 240-wide screen the arrow sits at 60
        // + 30 = 90.
        int arrowOffset = (screenWidth / 4) + (int)(relativeIndex * screenWidth / 2.0);

        Point[] points = { new Point(arrowOffset - 5, screenHeight - 4),
                            new Point(arrowOffset, screenHeight - 9),
                            new Point(arrowOffset + 5, screenHeight - 4),
                            new Point(arrowOffset - 5, screenHeight - 4)
                          };
        g.FillPolygon(new SolidBrush(fgcolor), points);
        font.Dispose();
    }

    public enum RSVPHitLocation { Plus, Minus, ControlPanel, Page }

    /// <summary>
    /// Hit-tests the RSVP row using the same measurements as DrawRSVPControlPanel. A hit on minus
    /// or plus fills that square in the foreground colour as press feedback, until the next paint.
    /// Any point in the row outside both squares counts as ControlPanel, and anything above or
    /// below the row counts as Page.
    /// </summary>
    public FredaDisplay.RSVPHitLocation CheckRSVPControlHit(int x, int y)
    {
        int screenWidth = (int)Program.Control.GetSettingValue("screenwidth");
        int screenHeight = (int)Program.Control.GetSettingValue("screenheight");

        int pointsize = (int)Program.Control.GetSettingValue("fontsize") + 3;
        Font font = new Font((string)Program.Control.GetSettingValue("fontname"), pointsize, FontStyle.Regular);

        Graphics g = this.CreateGraphics();
        SizeF tinySize = g.MeasureString("AAA", font);
        font.Dispose();

        if ((y >= screenHeight - (4 + tinySize.Height)) && (y <= screenHeight - 4))
        {
            if ((x >= screenWidth / 4 - tinySize.Height) && (x <= screenWidth / 4))
            {
                Color fgcolor = (Color)Program.Control.GetSettingValue("fgcolor");
                g.FillRectangle(new SolidBrush(fgcolor),
                                (int)(screenWidth / 4 - tinySize.Height),
                                (int)(screenHeight - (4 + tinySize.Height)),
                                (int)tinySize.Height,
                                (int)tinySize.Height);
                g.Dispose();
                return RSVPHitLocation.Minus;
            }
            else if ((x >= 3 * screenWidth / 4) && (x <= 3 * screenWidth / 4 + tinySize.Height))
            {
                Color fgcolor = (Color)Program.Control.GetSettingValue("fgcolor");
                g.FillRectangle(new SolidBrush(fgcolor),
                                3 * screenWidth / 4,
                                (int)(screenHeight - (4 + tinySize.Height)),
                                (int)tinySize.Height,
                                (int)tinySize.Height);
                g.Dispose();
                return RSVPHitLocation.Plus;
            }
            else
            {
                g.Dispose();
                return RSVPHitLocation.ControlPanel;
            }
        }
        else
        {
            g.Dispose();
            return RSVPHitLocation.Page;
        }
    }
   
    //-----------------------------------------------------------------
    //----------------------- FREDADISPLAY: PAINT ---------------------
    //-----------------------------------------------------------------
    //
    // This part produces a displayed page - this is pulled apart into the different modes (text, RSVP, etc) after
    // an inspection of the FredaControl.rsvp flag value.
    // 
    // --------------------------------------------------------------------------------
    
    
    private void FredaDisplay_Paint(object sender, PaintEventArgs e)
    {

        // The steps follow this order: keep the backlight lock alive, enforce the orientation
        // lock, stop the repaint timer, catch screen-size changes, then paint one of the
        // following: splash, loading, drag wait, text page or RSVP word. The OOM indicator comes
        // last. Any path that needs another paint must re-arm timerRepaint after it was stopped.
        try
        {
            // If the backlight has been locked on, ensure that it stays on ...
            if (this.BacklightIsLocked()) this.LockBacklightOn();


            // Check for unexpected orientation changes ...
            //
            if ((bool)Program.Control.GetSettingValue("lockorientation") && (Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation != _mOrientationLastPainted))
            {
                // .. and force back to _mOrientationLastPainted, if there is a mismatch

                try
                {
                    // When the lock is on and the orientation differs, the orientation is set back
                    // and this Paint draws nothing.
                    Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation = _mOrientationLastPainted;
                }
                catch (Exception ex)
                {
                    Program.LogMessage("FredaDisplay_Paint: 'orientation lock' logic failed to switch screen orientation from '"
                                       + Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation
                                       + " to "
                                       + _mOrientationLastPainted, ex);
                    Program.LogMessage("FredaDisplay_Paint will set a timer to try this again in 10ms, and exit");
                    timerRetryScreenRotate.Interval = 10;
                    timerRetryScreenRotate.Enabled = true;
                    // If setting the orientation throws, the retry timer tries once more after 10
                    // ms.
                    return;
                }
                return; // Very important: this event is redisptached by Windows, and will echo later.
            }
            else
            {
                // When the lock is off, or the orientation already matches, the current
                // orientation becomes the one the lock will hold.
                _mOrientationLastPainted = Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation;
            }


            // From here on, each branch re-enables the timer if it wants another pass.
            timerRepaint.Enabled = false;


            // Check for unexpected changes in the width and height of the screen
            //
            // e.g. Some devices do not notify Freda fast enough, when toggling
            // orientation

            if (Program.Control != null)
            {
                int settingsHeight = (int)Program.Control.GetSettingValue("screenheight");
                int settingsWidth = (int)Program.Control.GetSettingValue("screenwidth");

                if ((settingsHeight != Screen.PrimaryScreen.Bounds.Height) ||
                    (settingsWidth != Screen.PrimaryScreen.Bounds.Width))
                {
                    Settings screenSettings = new Settings();
                    screenSettings["screenheight"].value = Screen.PrimaryScreen.Bounds.Height;
                    screenSettings["screenwidth"].value = Screen.PrimaryScreen.Bounds.Width;

                    // Only the two screen dimensions are applied. The new settings object carries
                    // the current screen size.
                    Program.Control.ApplySettings(screenSettings);

                    // At this point, OnPaint on the graphics context
                    // will occur again, with the correct settings
                    // and we should exit OnPaint, this time through.

                    if (Program.Book.noBook)
                    {
                        this.PaintSplashScreen(e.Graphics);
                        this.previousBitmapValid = false;
                        this.nextBitmapValid = false;
                    }
                    else if (this.currentBitmap != null)
                    {
                        // Meanwhile the old page is shown centred on a blue background. For a
                        // 240×320 bitmap on a 320×240 screen, cropH is −80 and cropV is 80, so the
                        // page is drawn at (40, −40).
                        int cropH = this.currentBitmap.Width - Screen.PrimaryScreen.Bounds.Width;
                        int cropV = this.currentBitmap.Height - Screen.PrimaryScreen.Bounds.Height;

                        e.Graphics.Clear(Color.Blue);
                        e.Graphics.DrawImage(this.currentBitmap, -cropH/2, -cropV/2);
                    }

                    return;
                }

            }


            //-------------- book is not defined at all, i.e. FredaControl.Start was not called -----------------

            if (Program.Book.noBook)
            {
                // Without a book there are no neighbouring pages, so both flags are cleared and
                // page turns are blocked on the splash screen.
                this.currentBitmap = null;
                Cursor.Current = Cursors.Default;
                this.PaintSplashScreen(e.Graphics);
                this.previousBitmapValid = false;
                this.nextBitmapValid = false;

                // An error banner shown less than 2500 ms ago is drawn again over the splash, and
                // a repaint is scheduled to remove it.
                if (Environment.TickCount - _mErrorTicks < 2500)
                {
                    DrawErrorNotification();
                    timerRepaint.Enabled = true;
                    timerRepaint.Interval = 2500;
                }

                return;
            }



            //-------------- book is defined, but we are still parsing ------------

            if (Program.Book.bookIsLoading)
            {
                // While the book is loading, a plain blue screen with a wait cursor is shown, and
                // page turns are blocked.
                this.currentBitmap = null;
                Cursor.Current = Cursors.WaitCursor;
                e.Graphics.Clear(Color.Blue);
                this.previousBitmapValid = false;
                this.nextBitmapValid = false;

                if (Environment.TickCount - _mErrorTicks < 2500)
                {
                    DrawErrorNotification();
                    timerRepaint.Enabled = true;
                    timerRepaint.Interval = 2500;
                }

                return;
            }


            //-------------- book is fully defined, check for page offset in the program --------------

            // Draw the background image for the current page

            if ((_mMouseTrail == null) || (_mMouseTrail.Count == 0))
            {

                //-------------- book is fully defined, and no page-offset, i.e. "in text mode" --------------

                if (Program.Control.rsvp == FredaControl.RSVPMode.Off)
                {
                    //
                    // Ensure bitmaps are loaded ...
                    //
                    bool renderedCorrectly = true;
                    // Text mode renders the current page on every paint rather than reusing the
                    // cache. RenderPage reports through renderedCorrectly whether the position was
                    // valid, and assigning the result disposes the previous bitmap.
                    this.currentBitmap = Program.Book.RenderPage(Program.Book.position, ref renderedCorrectly);
                    
                    if (this.currentBitmap != null)
                    {
                        //
                        // Note: bitmap is correct because position was defined ...
                        //
                        if (renderedCorrectly)
                        {
                            //
                            // On first paint ...
                            //
                            if (Program.setAutoOpenLastBook)
                            {
                                // The flag is cleared before saving, so autoopenlastbook is
                                // switched on and saved only on the first correct paint.
                                Program.setAutoOpenLastBook = false;
                                Program.Control.ApplySetting("autoopenlastbook", true);
                                Program.Control.SaveSettings();
                            }

                            Cursor.Current = Cursors.Default;
                            e.Graphics.DrawImage(this.currentBitmap, 0, 0);
                            
                            //
                            // Draw the clock and battery indicators, if enabled ...
                            //
                            if ((bool)Program.Control.GetSettingValue("showclockandbattery"))
                            {
                                // The clock is refreshed every 30 seconds.
                                timerRepaint.Interval = 30000;
                                timerRepaint.Enabled = true;
                                DrawClockAndBattery(e.Graphics);
                            }

                            //
                            // Pre-load for the next pages ...
                            //
                            WordRef previousPage = Program.Book.position.PreviousPage();
                            WordRef nextPage = Program.Book.position.NextPage();

                            // Both neighbours are rendered again on each paint. The validity flags
                            // filled in here decide which page turns the gestures and keys will
                            // allow.
                            this.previousBitmap = Program.Book.RenderPage(previousPage, ref this.previousBitmapValid);
                            this.nextBitmap = Program.Book.RenderPage(nextPage, ref this.nextBitmapValid);
                        }
                        else
                        {
                            //
                            // Draw a blue page to let the user know they have been redirected to the cover page
                            //
                            Program.LogMessage("FredaDisplay_Paint Bug: current position is invalid");
                            // An invalid position draws blue and tries again after 200 ms.
                            Cursor.Current = Cursors.WaitCursor;
                            e.Graphics.Clear(Color.Blue);
                            timerRepaint.Enabled = true;
                            timerRepaint.Interval = 200;
                        }
                    }
                    else
                    {
                        //
                        // If current bitmap is null, then we cannot be certain that FredaBook thread is holding Book lock.
                        // Set a timer to come back later.
                        //
                        if (timerRepaint.Interval < 100)
                        {
                            // The backoff runs while the book gives no bitmap: any interval below
                            // 100 becomes 100, intervals from 100 to 799 double, and 800 or more
                            // becomes 1600. Starting from 100 this gives 100, 200, 400, 800, 1600,
                            // 1600. A leftover 2500 or 30000 drops to 1600.
                            timerRepaint.Interval = 100;
                        }
                        else if (timerRepaint.Interval >= 800)
                        {
                            timerRepaint.Interval = 1600;
                        }
                        else
                        {
                            timerRepaint.Interval = 2 * timerRepaint.Interval;
                        }

                        Cursor.Current = Cursors.WaitCursor;
                        e.Graphics.Clear(Color.Blue);
                        timerRepaint.Enabled = true;
                    }

                    //
                    // Finally, in the grand scheme of things: errors that are still current ...
                    //
                    if (Environment.TickCount - _mErrorTicks < 2500)
                    {
                        DrawErrorNotification();
                        if (timerRepaint.Enabled == false)
                        {
                            timerRepaint.Enabled = true;
                            timerRepaint.Interval = 2500;
                        }
                    }
                }
                
                
                //-------------- book is fully defined, and no page-offset, i.e. "in RSVP mode" ------------
               
                else
                {

                    // RSVP mode needs a valid position and the word's on-page rectangle. If either
                    // is missing, it leaves RSVP and tries again in 100 ms.
                    WordRef p = Program.Book.position;
                    if (p.isInvalid)
                    {
                        Program.LogMessage("FredaDisplay_Paint in RSVP mode but current position coordinates are undefined");
                        timerRepaint.Enabled = true;
                        timerRepaint.Interval = 100;
                        Cursor.Current = Cursors.WaitCursor;
                        e.Graphics.Clear(Color.Blue);
                        Program.Control.rsvp = FredaControl.RSVPMode.Off;
                    }
                    else
                    {
                        Rectangle rect = Program.Book.GetWordCoordinates(p);

                        if (rect.IsEmpty)
                        {
                            Program.LogMessage("FredaDisplay_Paint Bug: current position coordinates are undefined");
                            timerRepaint.Enabled = true;
                            timerRepaint.Interval = 100;
                            Cursor.Current = Cursors.WaitCursor;
                            e.Graphics.Clear(Color.Blue);
                            Program.Control.rsvp = FredaControl.RSVPMode.Off;
                        }
                        else
                        {
                            //
                            // Ensure bitmaps are pre-loaded ...
                            //
                            if (this.currentBitmap == null)
                            {
                                bool renderedCorrectly = true; // value of renderedCorrectly gets ignored ...
                                this.currentBitmap = Program.Book.RenderPage(Program.Book.position, ref renderedCorrectly);
                            }

                            if ((this.nextBitmap == null) || (this.nextBitmapValid == false))
                            {
                                WordRef nextPage = p.NextPage();
                                this.nextBitmap = Program.Book.RenderPage(nextPage, ref this.nextBitmapValid);
                            }

                            if (this.currentBitmap != null)
                            {
                                Cursor.Current = Cursors.Default;
                                // Shifts the page up so the current word's line sits
                                // pageborderwidth below the top, with the next page drawn
                                // underneath. With a border of 5 and a word top of 125 the offset
                                // is −120.
                                DrawPageOffset((int)Program.Control.GetSettingValue("pageborderwidth") - rect.Top, e.Graphics);

                                // The outline keeps the word's x position and size, with its top
                                // moved to the border, matching the shift above.
                                Rectangle copyRect = new Rectangle(rect.X,
                                                                   (int)Program.Control.GetSettingValue("pageborderwidth"),
                                                                   rect.Width,
                                                                   rect.Height);


                                this.DrawRSVPOutline(e.Graphics, copyRect);
                                this.DrawRSVPControlPanel(e.Graphics, Program.Book.GetWordText(p));

                                WordRef nextWord = p.NextWord();
                                if (nextWord.isInvalid)
                                {
                                    // At the end of the text the display leaves RSVP and repaints
                                    // in text mode after 2 seconds.
                                    timerRepaint.Interval = 2000;
                                    timerRepaint.Enabled = true;
                                    Program.Control.rsvp = FredaControl.RSVPMode.Off;
                                }
                                else if (nextWord.isTBD == false)
                                {
                                    if (Program.Control.rsvp == FredaControl.RSVPMode.Play)
                                    {
                                        //
                                        // Check if there has been a page turn and, if so, make the current bitmap live ...
                                        //
                                        if ((nextWord.c != p.c) ||
                                            (Program.Book.PageNumberForWord(nextWord, false) !=
                                            Program.Book.PageNumberForWord(p, false)))
                                        {
                                            // When the next word is on another page, the
                                            // pre-rendered next bitmap becomes current; the setter
                                            // disposes the old current bitmap. The next slot is
                                            // then cleared through the field, not the property, so
                                            // the bitmap now held as current is not disposed.
                                            this.currentBitmap = nextBitmap;
                                            _mNextBitmap = null;
                                        }

                                        Program.Book.position = nextWord;
                                        // Each paint shows one word and schedules the next. At 300
                                        // wpm the interval is 60000 / 300 = 200 ms. The position
                                        // has already moved on, so the next Paint shows the next
                                        // word.
                                        float duration = 60000f / (float)Program.Control.GetSettingValue("rsvpwpm");
                                        timerRepaint.Interval = (int)duration;
                                        timerRepaint.Enabled = true;

                                        //
                                        // Ensure bitmaps are pre-loaded ...
                                        //
                                        if (this.currentBitmap == null)
                                        {
                                            bool paintValidFlag = true; // value paintValidFlag not used
                                            this.currentBitmap = Program.Book.RenderPage(Program.Book.position, ref paintValidFlag);
                                        }

                                        if ((this.nextBitmap == null) || (this.nextBitmapValid == false))
                                        {
                                            WordRef tempNextPage = Program.Book.position.NextPage();
                                            this.nextBitmap = Program.Book.RenderPage(tempNextPage, ref this.nextBitmapValid);
                                        }
                                    }
                                    else
                                    {

                                        //
                                        // Draw clock and battery if enabled ...
                                        //
                                        if ((bool)Program.Control.GetSettingValue("showclockandbattery"))
                                        {
                                            // While paused, only the clock keeps repainting;
                                            // without the clock, painting stops until something
                                            // else invalidates.
                                            timerRepaint.Enabled = true;
                                            timerRepaint.Interval = 30000;
                                        }
                                        else
                                        {
                                            timerRepaint.Enabled = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //
                                // If bitmaps fail to load, we might as well redirect user to the reading
                                // experience
                                //
                                Program.LogMessage("FredaDisplay_Paint: current bitmap is invalid; leaving RSVP mode");
                                // Without a current bitmap the word cannot be shown, so the
                                // display leaves RSVP and tries again in 100 ms.
                                timerRepaint.Enabled = true;
                                timerRepaint.Interval = 100;
                                Cursor.Current = Cursors.WaitCursor;
                                e.Graphics.Clear(Color.Blue);
                                Program.Control.rsvp = FredaControl.RSVPMode.Off;
                            }
                        }
                    }

                    //
                    // Finally, in the grand scheme of things: errors that are still current ...
                    //
                    if (Environment.TickCount - _mErrorTicks < 2500)
                    {
                        DrawErrorNotification();
                        if (timerRepaint.Enabled == false)
                        {
                            timerRepaint.Enabled = true;
                            timerRepaint.Interval = 2500;
                        }
                    }
                }
            }


            //-------------- offset drawing happens based on mouse events --------------
            //
            // While a mouse action is in progress, come back later.

            else
            {
                // While the stylus is down, Paint draws nothing and checks again every 100 ms.
                // This keeps the drag drawing on screen until the trail is cleared.
                timerRepaint.Enabled = true;
                timerRepaint.Interval = 100;
            }


            //-------------- Finally: Draw the Out Of Memory indicator, if enabled --------------
            //
            // This went in at the very end, so it is obvious to the user
            // that the app is low on resources.

            if (Program.OomThreshold != -1)
            {
                // The indicator is drawn through its own Graphics after the page, so it sits on
                // top.
                DrawOomIndicator();
            }
        }
        catch (OutOfMemoryException)
        {
            // An out-of-memory error during painting draws the indicator, releases memory on this
            // thread, and tries to paint again 100 ms later.
            DrawOomIndicator();
            Program.LogMessage("OOM in FredaDisplay_Paint: calling OnHandleOom.");
            OnHandleOom();
            Program.LogMessage("OOM in FredaDisplay_Paint: OnHandleOom has returned; setting timer for repaint.");
            timerRepaint.Enabled = true;
            timerRepaint.Interval = 100;
        }
        catch (Exception ex)
        {
            // Any other failure is reported and painting is retried after 100 ms.
            Program.HandleUnexpectedError("in FredaDisplay_Paint", ex);
            timerRepaint.Enabled = true;
            timerRepaint.Interval = 100;
        }
    }

    #endregion

    #region Backbuffer mechanism to allow smooth scrolling between pages
    /// <summary>
    /// The back buffer: the pages before, at and after the current position, kept so turns and
    /// drags can be drawn without rendering.
    /// </summary>
    private Bitmap _mPreviousBitmap;
    private Bitmap _mCurrentBitmap;
    private Bitmap _mNextBitmap;

    /// <summary>
    /// Each setter disposes the bitmap it held before storing the new one. Assigning null releases
    /// the page, and assigning the same instance again would dispose it. For this reason ScrollPage
    /// stores copies (new Bitmap) when moving a page between slots, and any reference kept after a
    /// slot is reassigned points to a disposed bitmap.
    /// </summary>
    public Bitmap previousBitmap
    {
        get
        {
            return _mPreviousBitmap;
        }
        set
        {
            if (_mPreviousBitmap != null)
            {
                _mPreviousBitmap.Dispose();
            }
            _mPreviousBitmap = value;
        }
    }

    public Bitmap currentBitmap
    {
        get
        {
            return _mCurrentBitmap;
        }
        set
        {
            if (_mCurrentBitmap != null)
            {
                _mCurrentBitmap.Dispose();
            }
            _mCurrentBitmap = value;
        }
    }

    public Bitmap nextBitmap
    {
        get
        {
            return _mNextBitmap;
        }
        set
        {
            if (_mNextBitmap != null)
            {
                _mNextBitmap.Dispose();
            }
            _mNextBitmap = value;
        }
    }
    #endregion

    //-----------------------------------------------------------------
    //------------ FREDADISPLAY: MOUSE HANDLING -----------------------
    //-----------------------------------------------------------------
    //
    // This part: handling mouse events, in order to determine a user's intended action, and
    // forward to one of the gesture routines.

    #region Mouse handling
    private List<Point> _mMouseTrail;
    /// <summary>
    /// The orientation Paint last accepted. The lock forces the screen back to it, and RotateScreen
    /// sets it first so a deliberate rotation is not undone.
    /// </summary>
    private ScreenOrientation _mOrientationLastPainted;

    /// <summary>
    /// Starts a new trail holding only the press point, replacing any old list, and arms the
    /// one-second tap-and-hold timer.
    /// </summary>
    private void FredaDisplay_MouseDown(object sender, MouseEventArgs e)
    {
        try
        {
            timerTapAndHold.Interval = 1000;
            timerTapAndHold.Enabled = true;
            this._mMouseTrail = new List<Point>(new Point[] { new Point(e.X, e.Y) });
        }
        catch (OutOfMemoryException)
        {
            Program.LogMessage("OOM in FredaDisplay_MouseDown: calling OnHandleOom.");
            OnHandleOom();
            Program.LogMessage("OOM in FredaDisplay_MouseDown: OnHandleOom has returned.");
        }
        catch (Exception ex)
        {
            Program.HandleUnexpectedError("in FredaDisplay_MouseDown", ex);
        }
    }
        

   /// <summary>
   /// Points are added only in text mode. In RSVP mode the trail keeps just the press point, so
   /// MouseUp compares the press point with the release point.
   /// </summary>
   private void FredaDisplay_MouseMove(object sender, MouseEventArgs e)
   {
       try
       {
           if ((_mMouseTrail.Count != 0) && (Program.Control.rsvp == FredaControl.RSVPMode.Off))
           {
               _mMouseTrail.Add(new Point(e.X, e.Y));
               this.GestureDrag(_mMouseTrail);
           }
       }
       catch (OutOfMemoryException)
       {
            Program.LogMessage("OOM in FredaDisplay_MouseMove: calling OnHandleOom.");
            OnHandleOom();
            Program.LogMessage("OOM in FredaDisplay_MouseMove: OnHandleOom has returned.");
       }
       catch (Exception ex)
       {
           Program.HandleUnexpectedError("in FredaDisplay_MouseMove", ex);
       }
   }

    /// <summary>
    /// Adds the release point, classifies the whole trail, and measures offsets from the first
    /// point. It then clears the trail before dispatching, so Paint, which waits while the trail is
    /// non-empty, can draw again for the gesture's Invalidate.
    /// </summary>
    private void FredaDisplay_MouseUp(object sender, MouseEventArgs e)
    {
        try
        {
            timerTapAndHold.Enabled = false;

            // An empty trail means tap-and-hold already handled this press, or there was no
            // MouseDown, so the release is ignored.
            if (_mMouseTrail.Count != 0)
            {
                _mMouseTrail.Add(new Point(e.X, e.Y));
                GestureDirection direction = FredaDisplay.MouseTrailDirection(_mMouseTrail);

                int xOffsetFinal = e.X - _mMouseTrail[0].X;
                int yOffsetFinal = e.Y - _mMouseTrail[0].Y;

                _mMouseTrail.Clear();

                if (direction == GestureDirection.Stationary)
                {
                    if (Program.Control.rsvp == FredaControl.RSVPMode.Off)
                    {
                        GestureTapLocation(e.X, e.Y);
                    }
                    else
                    {
                        //
                        // Check for a hit on the control panel rendered at the bottom of the screen ...
                        //
                        //      .. this doesn't look particularly pretty but it gets the "control"
                        // reactions more deterministic: because the control panel needs to be
                        // rendered in the UI thread anyway (FredaDisplay class) it saves the
                        // double-pass nature of other rendering, e.g. the rendering of the page.

                        RSVPHitLocation hit = CheckRSVPControlHit(e.X, e.Y);

                        // In RSVP mode, a tap on the bar outside the two squares toggles play and
                        // pause.
                        if (hit == RSVPHitLocation.ControlPanel)
                        {
                            GestureToggleRSVPMode();
                        }
                        else if (hit == RSVPHitLocation.Plus)
                        {
                            float wpm = (float)Program.Control.GetSettingValue("rsvpwpm");
                            wpm = wpm + 50f;
                            // Speed changes in steps of 50 and is applied only if the result stays
                            // within 100..1000. For example, 1000 + 50 is rejected and the setting
                            // is left unchanged.
                            if ((wpm >= 100) && (wpm <= 1000))
                            {
                                Program.Control.ApplySetting("rsvpwpm", wpm);
                            }
                        }
                        else if (hit == RSVPHitLocation.Minus)
                        {
                            float wpm = (float)Program.Control.GetSettingValue("rsvpwpm");
                            wpm = wpm - 50f;
                            if ((wpm >= 100) && (wpm <= 1000))
                            {
                                Program.Control.ApplySetting("rsvpwpm", wpm);
                            }
                        }
                        else if (hit == RSVPHitLocation.Page)
                        {
                            if (Program.Control.rsvp == FredaControl.RSVPMode.Play)
                            {
                                GestureToggleRSVPMode();
                            }
                            else if (Program.Control.rsvp == FredaControl.RSVPMode.Pause)
                            {
                                // A tap on the page stops playback first; a second tap while
                                // paused leaves RSVP.
                                Program.Control.rsvp = FredaControl.RSVPMode.Off;
                                this.Invalidate();
                            }
                            else
                            {
                                // These throws are caught by the general handler below and
                                // reported as unexpected errors.
                                throw new Exception("Logical error in FredaDisplay_MouseUp, FredaControl.RSVPMode enum");
                            }
                        }
                        else 
                        {
                            throw new Exception("Logical error in FredaDisplay_MouseUp, RSVPHitLocation enum");    
                        }
                    }
                }
                else if (direction == GestureDirection.Inconsistent)
                {
                    // reset to default view; e.g. someone drags their finger
                    // off the coordinate system while performing a gesture.
                    //
                    if (Program.Control.rsvp == FredaControl.RSVPMode.Off)
                    {
                        // An inconsistent trail just repaints the page without an offset, undoing
                        // any drag drawing.
                        this.Invalidate();
                    }
                }
                else
                {
                    if (Program.Control.rsvp == FredaControl.RSVPMode.Off)
                    {
                        GestureSwipe(xOffsetFinal, yOffsetFinal, direction);
                    }
                }
            }
        }
        catch (OutOfMemoryException)
        {
            Program.LogMessage("OOM in FredaDisplay_MouseUp: calling OnHandleOom.");
            OnHandleOom();
            Program.LogMessage("OOM in FredaDisplay_MouseUp: OnHandleOom has returned.");

        }
        catch (Exception ex)
        {
            Program.HandleUnexpectedError("in FredaDisplay_MouseUp", ex);
        }
    }

    #endregion

    //-----------------------------------------------------------------
    //------------ FREDADISPLAY: TAP AND HOLD HANDLING ----------------
    //-----------------------------------------------------------------
    //
    // This part: timer handling, for the 'tap and hold' ... 
    // .... which might be the mouse up, when there is a little mouse movement between mouse down and mouse up if
    //      performed rapidly ...
    // .... but which ultimately could be a true 'tap and hold' if mouse down and mouse up coordinates are relatively
    //      close together.
    //
    // --------------------------------------------------------------------------------
    private void timerTapAndHold_Tick(object sender, EventArgs e)
   {
       // Fires once, a second after MouseDown. It acts only if the stylus is still down, since
       // MouseUp would have emptied the trail, and the trail so far is stationary. Clearing the
       // trail makes the later MouseUp do nothing, so the menu is not followed by a tap.
       try
       {
           timerTapAndHold.Enabled = false;

           // Abandon attempts to establish context menu, if it is not really a tap because the mouse trail indicates
           // a momentous gesture would have been performed
           //
           if ((_mMouseTrail.Count != 0) && (MouseTrailDirection(_mMouseTrail) == GestureDirection.Stationary))
           {
               int finalX = _mMouseTrail[_mMouseTrail.Count - 1].X;
               int finalY = _mMouseTrail[_mMouseTrail.Count - 1].Y;
               _mMouseTrail.Clear();

               if ((Program.Control.rsvp == FredaControl.RSVPMode.Play) ||
                   (Program.Control.rsvp == FredaControl.RSVPMode.Pause))
               {
                   // In RSVP mode, playback is paused and the current and next bitmaps are
                   // dropped, so the page is rendered again after the menu.
                   this.currentBitmap = null;
                   this.nextBitmap = null;
                   this.nextBitmapValid = false;
                   Program.Control.rsvp = FredaControl.RSVPMode.Pause;
               }

               GestureTapAndHoldLocation(finalX, finalY);
           }
       }
       catch (OutOfMemoryException)
       {
            Program.LogMessage("OOM in timerTapAndHold_Tick: calling OnHandleOom.");
            OnHandleOom();
            Program.LogMessage("OOM in timerTapAndHold_Tick: OnHandleOom has returned.");
        }
       catch (Exception ex)
       {
           Program.HandleUnexpectedError("in timerTapAndHold_Tick", ex);
       }
   }

    #region Timer repaint actions
    private void timerRepaint_Tick(object sender, EventArgs e)
    {
        try
        {
            // Enabled is set again, so the timer keeps firing at its current interval until the
            // next Paint decides otherwise.
            this.Invalidate();
            timerRepaint.Enabled = true;
        }
        catch (OutOfMemoryException)
        {
            Program.LogMessage("OOM in timerRepaint_Tick: calling OnHandleOom.");
            OnHandleOom();
            Program.LogMessage("OOM in timerRepaint_Tick: OnHandleOom has returned.");
        }
        catch (Exception ex)
        {
            Program.HandleUnexpectedError("in timerRepaint_Tick", ex);
        }
    }
    #endregion


    #region Resize of the main window, stemming from device rotation

    private void FredaDisplay_Resize(object sender, EventArgs e)
    {
        try
        {
            // Any resize only invalidates. Paint compares the screen size with the settings and
            // applies the new size there.
            this.Invalidate();
        }
        catch (OutOfMemoryException)
        {
            Program.LogMessage("OOM in FredaDisplay_Resize: calling OnHandleOom.");
            OnHandleOom();
            Program.LogMessage("OOM in FredaDisplay_Resize: OnHandleOom has returned.");
        }
        catch (Exception ex)
        {
            Program.HandleUnexpectedError("in FredaDisplay_Resize", ex);
        }
    }

    #endregion


    //-----------------------------------------------------------------
    //------------ FREDADISPLAY: PAINT A SPLASH SCREEN ----------------
    //-----------------------------------------------------------------
    //
    // Draws a gray screenful of text to give version info, copyright, etc
    // --------------------------------------------------------------------------------
    private void PaintSplashScreen(Graphics g)
    {
        // Centres the text lines horizontally and stacks them from y = 5. The logo is drawn below
        // them, and if it cannot be loaded the failure is logged and the splash is shown without
        // it.
        int screenWidth = (int)Program.Control.GetSettingValue("screenwidth");
        int screenHeight = (int)Program.Control.GetSettingValue("screenheight");

        List<string> text = new List<string>();
        text.Add("Freda " + Program.VersionMajor.ToString() + "." + Program.VersionMinor.ToString());
        text.Add("Lannelor © 2009-10");
        text.Add(" build number: " + Program.BuildNumber.ToString() + " " + Program.BuildTarget);

        int fontSize = (int)Program.Control.GetSettingValue("fontsize");
        string fontName = (string)Program.Control.GetSettingValue("fontname");
        Font font = new Font(fontName, fontSize, FontStyle.Regular);

        SolidBrush foreground = new SolidBrush(Color.White);

        g.Clear(Color.Gray);

        float yOffset = 5;
        foreach (string msg in text)
        {
            float xOffset = screenWidth / 2 - g.MeasureString(msg, font).Width / 2;
            g.DrawString(msg, font, foreground, xOffset, yOffset);
            yOffset = yOffset + g.MeasureString(msg, font).Height;
        }

        FileStream fStream = null;
        try
        {
            fStream = new FileStream(Path.Combine(Program.ProgramFolder, "freda2logo.bmp"), FileMode.Open, FileAccess.Read, FileShare.Read);

            Bitmap backgroundBitmap;
            backgroundBitmap = new Bitmap(fStream);
            int xOffset;
            xOffset = screenWidth / 2 - backgroundBitmap.Width / 2;

            int yOffsetInitial;
            // Places the logo, then clamps it between the bottom of the text and the bottom of the
            // screen. With text ending at 50 on a 320-high screen and a 100-high logo: 50 + 110 −
            // 100 = 60, which is inside 50..220.
            yOffsetInitial = (int)yOffset + (screenHeight - backgroundBitmap.Height) / 2 - backgroundBitmap.Height;

            if ((yOffsetInitial) < ((int)yOffset))
            {
                yOffsetInitial = ((int)yOffset);
            }
            else if (yOffsetInitial > screenHeight - backgroundBitmap.Height)
            {
                yOffsetInitial = screenHeight - backgroundBitmap.Height;
            }

            g.DrawImage(backgroundBitmap, xOffset, yOffsetInitial);
            backgroundBitmap.Dispose();
        }
        catch (Exception ex)
        {
            Program.LogMessage("Exception while trying to draw freda logo on splash screen: ", ex);
        }
        finally
        {
            if (fStream != null)
            {
                // The file stream is closed whether or not the bitmap could be read.
                fStream.Close();
            }
        }

        font.Dispose();
        foreground.Dispose();
        
    }


    //-----------------------------------------------------------------
    //------------ FREDADISPLAY: DECIPHER MOUSE TRAIL -----------------
    //-----------------------------------------------------------------
    //
    // This part: uses list of mouse trail coordinates, to determine the current gesture.
    //
    // --------------------------------------------------------------------------------
    enum GestureDirection { Up, Down, Left, Right, Inconsistent, Stationary };

    /// <summary>
    /// Needs at least one point. If the total movement from first to last point, |dx| + |dy|, is
    /// below 1/20 of the screen width (12 px at 240), the trail is Stationary, unless some point in
    /// between went beyond that distance, which makes it Inconsistent. Otherwise the larger axis
    /// wins, with ties going horizontal, and positive Y means Down.
    /// </summary>
    static GestureDirection MouseTrailDirection(List<Point> trail)
    {
        Point start = trail[0];
        Point end = trail[trail.Count - 1];

        int deltaY = end.Y - start.Y;
        int deltaX = end.X - start.X;

        if ((Math.Abs(deltaY) + Math.Abs(deltaX)) < (Screen.PrimaryScreen.Bounds.Width / 20))
        {
            // If it has strayed more than 5 per cent in any direction
            // between mouse down and mouse up, it is considered inconsistent.
            //
            for(int n = 0; n < trail.Count; n++)
            {
                // For example, start (100,100) and end (105,103) are 8 apart, so the trail would
                // count as a tap. But a middle point at (120,100) is 20 away, so it returns
                // Inconsistent.
                if ((Math.Abs(trail[n].Y - start.Y) +  
                    Math.Abs(trail[n].X - start.X)) >  
                    (Screen.PrimaryScreen.Bounds.Width / 20))
                {
                    return GestureDirection.Inconsistent;
                }
            }

            return GestureDirection.Stationary;
        }
        else if (Math.Abs(deltaY) > Math.Abs(deltaX))
        {
            if (deltaY > 0)
            {
                return GestureDirection.Down;
            }
            else
            {
                return GestureDirection.Up;
            }
        }
        else
        {
            if (deltaX > 0)
            {
                return GestureDirection.Right;
            }
            else
            {
                return GestureDirection.Left;
            }
        }
    }

    #endregion


    #region Handling keydown events (not RSVP events)

    //-----------------------------------------------------------------
    //---------------- FREDADISPLAY: KEY HANDLER ---------------------
    //-----------------------------------------------------------------
    //
    // Navigate by pressing up, down, left, right, enter.
    //
    // --------------------------------------------------------------------------------
    private void FredaDisplay_KeyDown(object sender, KeyEventArgs e)
    {
        // In text mode the arrow keys work like edge taps: Up and Left go to the previous page,
        // Down and Right to the next. Each turn needs a valid page beyond it. Enter opens the
        // shortcuts form.
        if (Program.Control.rsvp == FredaControl.RSVPMode.Off)
        {
            bool animateScrolling = (bool)Program.Control.GetSettingValue("animatescrolling");

            if ((e.KeyCode == Keys.Up) && (this.previousBitmapValid))
            {
                if (animateScrolling)
                {
                    ScrollPage(GestureDirection.Down, 0, 0);
                }
                Program.Control.UIAction(FredaControl.Command.PageBackward, null);
                if (!animateScrolling)
                {
                    this.Invalidate();
                }
            }

            if ((e.KeyCode == Keys.Down) && (this.nextBitmapValid))
            {
                if (animateScrolling)
                {
                    ScrollPage(GestureDirection.Up, 0, 0);
                }
                Program.Control.UIAction(FredaControl.Command.PageForward, null);
                if (!animateScrolling)
                {
                    this.Invalidate();
                }
            }
            if ((e.KeyCode == Keys.Left) && (this.previousBitmapValid))
            {
                if (animateScrolling)
                {
                    ScrollPage(GestureDirection.Right, 0, 0);
                }
                Program.Control.UIAction(FredaControl.Command.PageBackward, null);
                if (!animateScrolling)
                {
                    this.Invalidate();
                }
            }
            if ((e.KeyCode == Keys.Right) && (this.nextBitmapValid))
            {
                if (animateScrolling)
                {
                    ScrollPage(GestureDirection.Left, 0, 0);
                }
                Program.Control.UIAction(FredaControl.Command.PageForward, null);
                if (!animateScrolling)
                {
                    this.Invalidate();
                }
            }
            if (e.KeyCode == Keys.Enter)
            {
                GestureTapToOpenShortcuts(null);
                return;
            }
        }
        else
        {
            // In RSVP mode, Up and Left slow down by 50 wpm, and Down and Right speed up by 50,
            // within the same 100..1000 range as the on-screen plus and minus.
            if (e.KeyCode == Keys.Up)
            {
                float wpm = (float)Program.Control.GetSettingValue("rsvpwpm");
                wpm = wpm - 50f;
                if ((wpm >= 100) && (wpm <= 1000))
                {
                    Program.Control.ApplySetting("rsvpwpm", wpm);
                }
            }

            if (e.KeyCode == Keys.Down)
            {
                float wpm = (float)Program.Control.GetSettingValue("rsvpwpm");
                wpm = wpm + 50f;
                if ((wpm >= 100) && (wpm <= 1000))
                {
                    Program.Control.ApplySetting("rsvpwpm", wpm);
                }
            }

            if (e.KeyCode == Keys.Left)
            {
                float wpm = (float)Program.Control.GetSettingValue("rsvpwpm");
                wpm = wpm - 50f;
                if ((wpm >= 100) && (wpm <= 1000)) 
                { 
                    Program.Control.ApplySetting("rsvpwpm", wpm);
                }
            }

            if (e.KeyCode == Keys.Right)
            {
                float wpm = (float)Program.Control.GetSettingValue("rsvpwpm");
                wpm = wpm + 50f;
                if ((wpm >= 100) && (wpm <= 1000))
                {
                    Program.Control.ApplySetting("rsvpwpm", wpm);
                }
            }

            if (e.KeyCode == Keys.Enter)
            {
                // In this branch rsvp is never Off, so the else covers Pause. Enter pauses
                // playback, and a second Enter leaves RSVP and opens the shortcuts form.
                if (Program.Control.rsvp == FredaControl.RSVPMode.Play)
                {
                    Program.Control.rsvp = FredaControl.RSVPMode.Pause;
                    this.Invalidate();
                }
                else
                {
                    Program.Control.rsvp = FredaControl.RSVPMode.Off;
                    this.Invalidate();
                    GestureTapToOpenShortcuts(null);
                }
            }
        }
    }

    #endregion

    //-----------------------------------------------------------------
    //------- FREDADISPLAY:?BETWEEN PAGE TRANSITIONS ------------------
    //-----------------------------------------------------------------
    //
    // This section:  produces the animated transitions between pages, e.g. next, previous.
    //           
    // --------------------------------------------------------------------------------

    #region Page offset drawings

    private void ScrollPage(GestureDirection direction, int xOffsetInitial, int yOffsetInitial)
    {
        // repainted afterwards, which renders the pages around the new one and says whether they exist
        this.Invalidate();
        // Draws the turn synchronously through CreateGraphics. The offset grows by 1/20 of the
        // client size per frame until the page has gone. With a height of 320 and a start of 50
        // that is 50, 66, …, 306, which is 17 frames. The target page is then drawn and the caches
        // are rotated with copies. The Invalidate queued at the start only runs once this method
        // has returned.
        Graphics g;
        switch (direction)
        {
            case GestureDirection.Down :
                g = this.CreateGraphics();
                for (float yOffset = yOffsetInitial; yOffset < this.ClientRectangle.Height; yOffset = yOffset + (this.ClientRectangle.Height / 20))
                {
                    this.DrawPageOffset(yOffset, g);
                }
                if (this.previousBitmap != null)
                {
                    g.DrawImage(this.previousBitmap, 0, 0);

                    // Draw clock and battery if enabled ...
                    //
                    if ((bool)Program.Control.GetSettingValue("showclockandbattery"))
                    {
                        DrawClockAndBattery(g);
                    }

                    if (this.currentBitmap != null)
                    {
                        this.nextBitmap = new Bitmap(this.currentBitmap);
                    }
                    else
                    {
                        this.nextBitmap = null;
                    }
                    // The new current page is a copy, because the next line's setter disposes the
                    // original previous bitmap.
                    this.currentBitmap = new Bitmap(this.previousBitmap);
                    this.previousBitmap = null;
                }
                else
                {
                    this.Invalidate();
                }
                g.Dispose();
                return;

            case GestureDirection.Up :
                g = this.CreateGraphics();
                // An upward swipe arrives with a negative yOffsetInitial, for example −50.
                // Negating it makes the loop start at 50 and draw offsets from −50 downwards, so
                // the page keeps moving up from where the finger left it.
                for (float yOffset = -yOffsetInitial; yOffset < this.ClientRectangle.Height; yOffset = yOffset + (this.ClientRectangle.Height / 20))
                {
                    this.DrawPageOffset(-yOffset, g);
                }
                if (this.nextBitmap != null)
                {
                    g.DrawImage(this.nextBitmap, 0, 0);

                    // Draw clock and battery if enabled ...
                    //
                    if ((bool)Program.Control.GetSettingValue("showclockandbattery"))
                    {
                        DrawClockAndBattery(g);
                    }

                    if (this.currentBitmap != null)
                    {
                        this.previousBitmap = new Bitmap(this.currentBitmap);
                    }
                    else
                    {
                        this.previousBitmap = null;
                    }

                    // Works the same way as the Down case, mirrored: the old current page becomes
                    // the previous page, and a copy of the next page becomes current.
                    this.currentBitmap = new Bitmap(this.nextBitmap);
                    this.nextBitmap = null;
                }
                else
                {
                    this.Invalidate();
                }
                g.Dispose();
                return;

            case GestureDirection.Left :
                g = this.CreateGraphics();
                // A leftward swipe arrives with a negative xOffsetInitial, so the double negation
                // continues the turn from where the finger left the page.
                for (float xOffset = -xOffsetInitial; xOffset < this.ClientRectangle.Width; xOffset = xOffset + (this.ClientRectangle.Width / 20))
                {
                    this.DrawPageTurned(-xOffset, g);
                }
                if (this.nextBitmap != null)
                {
                    g.DrawImage(this.nextBitmap, 0, 0);

                    // Draw clock and battery if enabled ...
                    //
                    if ((bool)Program.Control.GetSettingValue("showclockandbattery"))
                    {
                        DrawClockAndBattery(g);
                    }

                    if (this.currentBitmap != null)
                    {
                        this.previousBitmap = new Bitmap(this.currentBitmap);
                    }
                    else
                    {
                        this.previousBitmap = null;
                    }
                    this.currentBitmap = new Bitmap(this.nextBitmap);
                    this.nextBitmap = null;
                }
                else
                {
                    this.Invalidate();
                }
                g.Dispose();
                return;

            case GestureDirection.Right :
                g = this.CreateGraphics();
                // Turning back: the previous page slides in from the left over the current page,
                // starting at the swipe's offset, or 0 for taps and keys.
                for (float xOffset = xOffsetInitial; xOffset < this.ClientRectangle.Width; xOffset = xOffset + (this.ClientRectangle.Width / 20))
                {
                    this.DrawPageTurned(xOffset, g);
                }
                if (this.previousBitmap != null)
                {
                    g.DrawImage(this.previousBitmap, 0, 0);

                    // Draw clock and battery if enabled ...
                    //
                    if ((bool)Program.Control.GetSettingValue("showclockandbattery"))
                    {
                        DrawClockAndBattery(g);
                    }

                    if (this.currentBitmap != null)
                    {
                        this.nextBitmap = new Bitmap(this.currentBitmap);
                    }
                    else
                    {
                        this.nextBitmap = null;
                    }
                    this.currentBitmap = new Bitmap(this.previousBitmap);
                    this.previousBitmap = null;
                }
                else
                {
                    this.Invalidate();
                }
                g.Dispose();
                return;
        }
    }
        

    /// <summary>
    /// A positive yOffset pushes the current page down, with the previous page above it. A negative
    /// one lifts it up, with the next page below it, and zero draws the current page alone. Missing
    /// bitmaps are rendered from the book's position first. If one is still missing, the background
    /// is filled so no stale pixels show. With H = 320 and yOffset 100: current at 100, previous at
    /// 100 − 321 = −221, and the separator line at 99.
    /// </summary>
    private void DrawPageOffset(float yOffset, Graphics g)
    {
        Color fgcolor = (Color)Program.Control.GetSettingValue("fgcolor");
        Color bgcolor = (Color)Program.Control.GetSettingValue("bgcolor");
        int r = (fgcolor.R + bgcolor.R) / 2;
        int gr = (fgcolor.G + bgcolor.G) / 2;
        int b = (fgcolor.B + bgcolor.B) / 2;
        Color separatorColor = Color.FromArgb(r, gr, b);
        Pen separatorPen = new Pen(separatorColor);

        if (yOffset > 0)
        {
            if (this.currentBitmap == null)
            {
                bool arg = true; // value 'arg' not used
                this.currentBitmap = Program.Book.RenderPage(Program.Book.position, ref arg);
            }
            if (this.previousBitmap == null)
            {
                WordRef p = Program.Book.position.PreviousPage();
                this.previousBitmap = Program.Book.RenderPage(p, ref this.previousBitmapValid);
            }
            if ((this.currentBitmap == null) || (this.previousBitmap == null))
            {
                SolidBrush bg = new SolidBrush(bgcolor);
                g.FillRectangle(bg, this.ClientRectangle);
            }
            if (this.currentBitmap != null)
            {
                g.DrawImage(this.currentBitmap, 0, (int)yOffset);
            }
            if (this.previousBitmap != null)
            {
                g.DrawImage(this.previousBitmap, 0, (int)yOffset - (this.ClientRectangle.Height + 1));
            }
            g.DrawLine(separatorPen, 0, (int)yOffset - 1, this.ClientRectangle.Width, (int)yOffset - 1);
        }
        else if (yOffset < 0)
        {
            if (this.currentBitmap == null)
            {
                bool arg = true; // value 'arg' not used  
                this.currentBitmap = Program.Book.RenderPage(Program.Book.position, ref arg);
            }
            if (this.nextBitmap == null)
            {
                WordRef p = Program.Book.position.NextPage();
                this.nextBitmap = Program.Book.RenderPage(p, ref this.nextBitmapValid);
            }
            if ((this.currentBitmap == null) || (this.nextBitmap == null))
            {
                SolidBrush bg = new SolidBrush(bgcolor);
                g.FillRectangle(bg, this.ClientRectangle);
            }
            if (this.currentBitmap != null)
            {
                g.DrawImage(this.currentBitmap, 0, (int)yOffset);
            }
            if (this.nextBitmap != null)
            {
                g.DrawImage(this.nextBitmap, 0, this.ClientRectangle.Height + 1 + (int)yOffset);
            }
            // The separator is drawn on the 1-pixel gap row between the bottom of the current page
            // and the top of the next.
            g.DrawLine(separatorPen, 0, this.ClientRectangle.Height + 1 + (int)yOffset, this.ClientRectangle.Width, this.ClientRectangle.Height + 1 + (int)yOffset);
        }
        else
        {
            if (this.currentBitmap != null)
            {
                g.DrawImage(this.currentBitmap, 0, 0);
            }
        }
    }


    /// <summary>
    /// Draws a horizontal turn. With a positive xOffset the current page stays in place and the
    /// previous page slides over it from the left. With a negative one the current page slides
    /// left, uncovering the next page in place. With W = 240 and xOffset −60, columns 180–239 of
    /// the next page are copied in place, the current page is drawn at −60, and the line is at 181.
    /// If either bitmap is missing, only the background is drawn.
    /// </summary>
    private void DrawPageTurned(float xOffset, Graphics g)
    {
        Color fgcolor = (Color)Program.Control.GetSettingValue("fgcolor");
        Color bgcolor = (Color)Program.Control.GetSettingValue("bgcolor");
        int r = (fgcolor.R + bgcolor.R) / 2;
        int gr = (fgcolor.G + bgcolor.G) / 2;
        int b = (fgcolor.B + bgcolor.B) / 2;
        Color separatorColor = Color.FromArgb(r, gr, b);
        Pen separatorPen = new Pen(separatorColor);

        if (xOffset > 0)
        {
            if (this.currentBitmap == null)
            {
                bool arg = true; // value 'arg' not used
                this.currentBitmap = Program.Book.RenderPage(Program.Book.position, ref arg);
            }
            if (this.previousBitmap == null)
            {
                WordRef p = Program.Book.position.PreviousPage();
                this.previousBitmap = Program.Book.RenderPage(p, ref this.previousBitmapValid);
            }
            if ((this.currentBitmap == null) || (this.previousBitmap == null))
            {
                SolidBrush bg = new SolidBrush(bgcolor);
                g.FillRectangle(bg, this.ClientRectangle);
            }
            else
            {
                Rectangle currentBitmapCopyRect = new Rectangle((int)xOffset, 0, this.ClientRectangle.Width - (int)xOffset, this.ClientRectangle.Height);
                if (this.currentBitmap != null)
                {
                    // Source and destination are the same rectangle, so the uncovered part of the
                    // current page does not move.
                    g.DrawImage(this.currentBitmap, currentBitmapCopyRect, currentBitmapCopyRect, GraphicsUnit.Pixel);
                }
                if (this.previousBitmap != null)
                {
                    g.DrawImage(this.previousBitmap,
                                (int)xOffset - (this.ClientRectangle.Width + 1), 0);
                }
                g.DrawLine(separatorPen, (int)xOffset, 0, (int)xOffset, this.ClientRectangle.Height);
            }
        }
        else if (xOffset < 0)
        {
            if (this.currentBitmap == null)
            {
                bool arg = true; // value 'arg' not used
                this.currentBitmap = Program.Book.RenderPage(Program.Book.position, ref arg);
            }
            if (this.nextBitmap == null)
            {
                WordRef p = Program.Book.position.NextPage();
                this.nextBitmap = Program.Book.RenderPage(p, ref this.nextBitmapValid);
            }
            if ((this.currentBitmap == null) || (this.nextBitmap == null))
            {
                SolidBrush bg = new SolidBrush(bgcolor);
                g.FillRectangle(bg, this.ClientRectangle);
            }
            else
            {
                Rectangle nextBitmapCopyRect = new Rectangle(this.ClientRectangle.Width + (int)xOffset, 0, -(int)xOffset, this.ClientRectangle.Height);
                if (this.nextBitmap != null)
                {
                    g.DrawImage(this.nextBitmap, nextBitmapCopyRect, nextBitmapCopyRect, GraphicsUnit.Pixel);
                }
                if (this.currentBitmap != null)
                {
                    g.DrawImage(this.currentBitmap, (int)xOffset, 0);
                }
                g.DrawLine(separatorPen, this.ClientRectangle.Width + 1 + (int)xOffset, 0, this.ClientRectangle.Width + 1 + (int)xOffset, this.ClientRectangle.Height);
            }
        }
    }

    #endregion
        

    //-----------------------------------------------------------------
    //------- FREDADISPLAY: BACKGROUND WINDOWS EVENTS -----------------
    //-----------------------------------------------------------------
    //
    // This section: background response to Windows events.
    //           
    // --------------------------------------------------------------------------------

    #region Background response to Windows events
    protected override void OnPaintBackground(PaintEventArgs e)
    {
        // This override disables the default paint background,
        // so that it is just handled exclusively in the Paint handler
        // where the true page data is available.
    }


    #endregion

    //-----------------------------------------------------------------
    //-------------------- FREDADISPLAY: DEVICE POWER -----------------
    //-----------------------------------------------------------------
    //
    // This part: power handling - this is not necessary on test devices such as the WM5, where the device
    // powers down immediately after some minutes and all applications are closed.
    //
    // On WM6.5 or other OS that continue execution of background apps after the screen power is switched off,
    // this becomes a matter of resource management (reducing power usage) rather than stability, - thus the 
    // constant switching on/off of resources, like the backlight.
    // --------------------------------------------------------------------------------
    #region Device Power
    private enum DevicePowerState
    {
        /// <summary>
        /// Only the first value is passed by the code below.
        /// </summary>
        D0 = 0,
        D1,
        D2,
        D3,
        D4
    }

    /// <summary>
    /// A static handle, so the requirement is shared by all instances. IntPtr.Zero means no
    /// requirement is held.
    /// </summary>
    static IntPtr powerReqHandle = IntPtr.Zero;

    /// <summary>
    /// P/Invoke into the Windows CE power manager. The returned handle must later be passed to
    /// ReleasePowerRequirement.
    /// </summary>
    [DllImport("coredll.dll", SetLastError = true)]
    private static extern IntPtr SetPowerRequirement(string device, 
                                                     DevicePowerState ceDevicePowerState, 
                                                     uint deviceFlags, 
                                                     IntPtr systemState, 
                                                     ulong stateFlags);
    [DllImport("coredll.dll", SetLastError = true)]
    private static extern int ReleasePowerRequirement(IntPtr handle);

    /// <summary>
    /// Its Enabled state is the lock flag. When it ticks, the lock is released.
    /// </summary>
    private Timer _mBacklightUnlockTimer;

    private void BacklightUnlockTimer_Tick(object sender, EventArgs e)
    {
        this.UnlockBacklight();
    }

    /// <summary>
    /// Requests the power requirement only if none is held, then restarts the ten-minute countdown.
    /// Paint calls this on every pass while locked, so the lock lasts until ten minutes after the
    /// last paint.
    /// </summary>
    public void LockBacklightOn()
    {
        if (powerReqHandle == IntPtr.Zero)
        {
            powerReqHandle = SetPowerRequirement("BKL1:", DevicePowerState.D0, (uint)1, IntPtr.Zero, (ulong)0);
        }

        // If the device originally had its backlight settings set to stay on forever, the below won't
        // do anything useful.  However, it will work on the HTC Touch Diamond, where under recent ROMs
        // the display powers off automatically after about 10-40 seconds, despite what the
        // blacklight power settings say ...

        _mBacklightUnlockTimer.Enabled = false;
        _mBacklightUnlockTimer.Interval = 10 * 60000; // 10 minutes 
        _mBacklightUnlockTimer.Enabled = true;
    }


    /// <summary>
    /// Releases the requirement if one is held, resets the handle, and stops the countdown. Calling
    /// it when nothing is locked is harmless.
    /// </summary>
    public void UnlockBacklight()
    {
        if (powerReqHandle != IntPtr.Zero)
        {
            ReleasePowerRequirement(powerReqHandle);
        }
        powerReqHandle = IntPtr.Zero;
        _mBacklightUnlockTimer.Enabled = false;
    }


    /// <summary>
    /// The timer running is the only record that the lock is on.
    /// </summary>
    public bool BacklightIsLocked()
    {
        return _mBacklightUnlockTimer.Enabled;
    }


    #endregion

    #region Device Context Switching: Dictionary, Image Viewer, Screen Rotate


    /// <summary>
    /// The lookup text goes to the clipboard before any other check, so it is there even when no
    /// dictionary is configured.
    /// </summary>
    private void LaunchDictionary(string lookupText)
    {
        MyClipboard.SetClipboardText(lookupText);

        string progpath = (string)Program.Control.GetSettingValue("dictionarycommand");
        string command = "";

        if ((progpath == null) || (progpath == "") || (progpath == "(none)"))
        {
            Program.Display.ShowMessageBox("No dictionary program is available - use the 'Settings' screen to select one.");
            return;
        }

        try
        {
            // A setting of the form path|format passes arguments. The format's {0} receives the
            // lookup text with double quotes removed, so "dict.exe|/find \"{0}\"" for run gives
            // /find "run". A path alone is started with no arguments. A malformed format throws
            // inside the try and is reported.
            if (progpath.Contains('|'))
            {
                string[] parts = progpath.Split('|');
                progpath = parts[0];
                command = string.Format(parts[1], (lookupText ?? "").Replace("\"", ""));
            }

            Process.Start(progpath, command);
        }
        catch (Exception ex)
        {
            Program.LogMessage("Exception when launching " + progpath + " " + command + ":", ex);
            Program.Display.ShowMessageBox("Problem launching dictionary program. Tap OK to continue.");
        }
    }

    private void LaunchImageViewer(string imageFileName)
    {
        // The program to open a file of a given type is determined by the desktop's file
        // associations, through xdg-open.
        try
        {
            // The name is wrapped in double quotes so that a path with spaces stays a single
            // argument.
            Process.Start("xdg-open", "\"" + imageFileName + "\"");
        }
        catch (Exception ex)
        {
            Program.LogMessage("Exception when launching image viewer for " + imageFileName + ":", ex);
            Program.Display.ShowMessageBox("Problem launching image viewer. Tap OK to continue.");
        }
    }

    //
    // Rotate the screen - this method is called from the shortcuts control,
    // and must stay in sync wth the list of available orientations shown there ...
    //
    private void RotateScreen()
    {
        // Picks the next orientation in a cycle fixed by the permissibleorientations setting. PL
        // toggles between 0 and 270, and 90 or 180 go to 0. PLR cycles 0 → 270 → 90 → 0, with 180
        // going to 90. PLUR cycles 0 → 270 → 180 → 90 → 0. Any other setting value leaves the
        // orientation as it is.
        ScreenOrientation oldScreenOrientation = Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation;
        ScreenOrientation newScreenOrientation = Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation;

        Setting.PermissibleOrientations permissibleOrientations = (Setting.PermissibleOrientations)Program.Control.GetSettingValue("permissibleorientations");

        switch (permissibleOrientations)
        {
            case Setting.PermissibleOrientations.PL :
                switch (oldScreenOrientation)
                {
                    case ScreenOrientation.Angle0:
                        newScreenOrientation = ScreenOrientation.Angle270;
                        break;
                    case ScreenOrientation.Angle90:
                    case ScreenOrientation.Angle180:
                    case ScreenOrientation.Angle270:
                        newScreenOrientation = ScreenOrientation.Angle0;
                        break;
                }
                break;
            case Setting.PermissibleOrientations.PLR:
                switch (oldScreenOrientation)
                {
                    case ScreenOrientation.Angle0:
                        newScreenOrientation = ScreenOrientation.Angle270;
                        break;
                    case ScreenOrientation.Angle90:
                        newScreenOrientation = ScreenOrientation.Angle0;
                        break;
                    case ScreenOrientation.Angle180:
                    case ScreenOrientation.Angle270:
                        newScreenOrientation = ScreenOrientation.Angle90;
                        break;
                }
                break;
            case Setting.PermissibleOrientations.PLUR:
                switch (oldScreenOrientation)
                {
                    case ScreenOrientation.Angle0:
                        newScreenOrientation = ScreenOrientation.Angle270;
                        break;
                    case ScreenOrientation.Angle90:
                        newScreenOrientation = ScreenOrientation.Angle0;
                        break;
                    case ScreenOrientation.Angle180:
                        newScreenOrientation = ScreenOrientation.Angle90;
                        break;
                    case ScreenOrientation.Angle270:
                        newScreenOrientation = ScreenOrientation.Angle180;
                        break;
                }
                break;
        }
        
        // The new orientation is recorded before it is applied, so the orientation lock in Paint
        // treats it as the orientation to hold and does not force the old one back.
        _mOrientationLastPainted = newScreenOrientation;
        Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation = newScreenOrientation;
    }

    # endregion


    #region Lock screen orientation

    
    /// <summary>
    /// A second attempt after Paint failed to restore the locked orientation. If this attempt also
    /// throws, the lock setting is switched off, so Paint stops trying. The timer is disabled at
    /// the end in every case.
    /// </summary>
    private void timerRetryScreenRotate_Tick(object sender, EventArgs e)
    {
        if ((bool)Program.Control.GetSettingValue("lockorientation") && (Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation != _mOrientationLastPainted))
        {
            // .. and force back to _mOrientationLastPainted, if there is a mismatch ...

            try
            {
                Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation = _mOrientationLastPainted;
            }
            catch (Exception ex)
            {
                Program.LogMessage("timerRetryScreenRotate_Tick: 'orientation lock' logic failed to switch screen orientation from '"
                                   + Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation
                                   + " to "
                                   + _mOrientationLastPainted, ex);
                Program.LogMessage("Orientation lock will be switched off.");
                Program.Control.ApplySetting("lockorientation", false);
            }
        }
        timerRetryScreenRotate.Enabled = false;
    }
    #endregion

    #region What to show in the UI thread when there has been nothing from FredaControl for a while

    /// <summary>
    /// Unlike the callbacks above, a call from another thread is ignored, not marshalled, so only
    /// UI-thread callers change the cursor.
    /// </summary>
    public void SetHourglassCursor()
    {
        if (this.InvokeRequired)
        {
            return;
        }

        Cursor.Current = Cursors.WaitCursor;
    }

    public void ClearHourglassCursor()
    {
        if (this.InvokeRequired)
        {
            return;
        }

        Cursor.Current = Cursors.Default;
    }

    #endregion

}
}
