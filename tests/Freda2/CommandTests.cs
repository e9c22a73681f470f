/*
 * Exercises the reader's book commands end to end on a generated plain-text book. Each test starts
 * the program afresh through OpenBook, then drives the display's private handlers, taps and keys
 * by reflection, and reads the results back from Program.Book and Program.Control. Dialogs are
 * answered by WithModal, whose timer fires while a dialog's own modal loop or WaitFor's DoEvents
 * pumps messages, so a test's action can block on a dialog while the answer still runs. The static
 * _bookPath and FredaDisplay.frmShortcuts are shared state renewed by each OpenBook, and the
 * Freda2 collection keeps these tests from running in parallel with the other Freda2 classes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Freda2;
using Xunit;
using static Tests.Freda2.FredaTestHelper;

namespace Tests.Freda2
{
    // The book commands of the shortcuts panel, search, bookmarks, word menus, autoscroll and the
    // device actions, each driven through the display's own handlers on a three-chapter .txt book.
    [Collection("Freda2")]
    public class CommandTests
    {
        /// <summary>
        /// Path of the generated book, inside the program folder that Start creates anew each time.
        /// </summary>
        static string _bookPath;

        // 2100 lines: chapters of 1000, 1000 and 100 lines. "alphaword" twice in the first chapter,
        // "zetaword" once in the last.
        static void OpenBook()
        {
            // Start gives a new program folder and new program objects, so every test begins with
            // no book open.
            FredaTestHelper.Start();
            // Creating the control and reading Handle make the display's window exist before the
            // book is opened.
            Program.Display.CreateControl();
            IntPtr h = Program.Display.Handle;
            _bookPath = Path.Combine(FredaTestHelper.ProgramFolder, "book.txt");
            using (StreamWriter w = new StreamWriter(_bookPath))
            {
                // Each line's first word is "line" plus its index and its last word is "text."
                // with the full stop; the lookup test relies on that full stop.
                for (int i = 0; i < 2100; i++)
                    w.WriteLine("line" + i + (i == 5 || i == 600 ? " alphaword" : "") + (i == 2050 ? " zetaword" : "") + " text.");
            }
            Program.Control.OpenBookURI("file://" + _bookPath);
            // Tests read the position and word coordinates only after the book has loaded, its
            // page count is known (not -1) and its position is neither invalid nor still to be
            // decided.
            WaitFor(() => !Program.Book.noBook && !Program.Book.bookIsLoading && Program.Book.NumPagesInBook() != -1 && !Program.Book.position.isInvalid && !Program.Book.position.isTBD);
        }

        // Runs action while a timer answers the first modal form of type T (or the message box)
        // that opens.
        internal static void WithModal<T>(Action<T> answer, Action action, string typeName = null) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread and only while messages are pumped, so
            // the answer runs inside the modal loop of the dialog that action opened, or inside
            // WaitFor.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    // With T as Form, typeName narrows the match to message boxes by their type
                    // name; a form that is hidden is skipped.
                    if (f is T && f.Visible && (typeName == null || f.GetType().Name.Contains(typeName)))
                    {
                        // Stopping first means one WithModal answers one dialog only, even if the
                        // answer itself opens another.
                        timer.Stop();
                        answer((T)f);
                        return;
                    }
                }
            };
            timer.Start();
            action();
            // If action returns before any matching form appears, answer never runs; the callers
            // then see this through their asserts, such as message staying null.
            timer.Stop();
        }

        static FormShortcuts OpenShortcuts(WordDetails wd)
        {
            // wd is passed as the tapped word: null when no word is involved, a hand-built
            // WordDetails for the image test.
            Call(Program.Display, "GestureTapToOpenShortcuts", wd);
            // The panel lives in a static field of FredaDisplay, so it is read from there rather
            // than from the handler's result.
            return FredaDisplay.frmShortcuts;
        }

        static Button PanelButton(string text)
        {
            // Matching is on the exact caption, so "Find..." needs its dots.
            foreach (Control c in FredaDisplay.frmShortcuts.Controls)
                if (c is Button && c.Text == text) return (Button)c;
            throw new Exception("no button " + text);
        }

        static void MenuClick(Form f, string text)
        {
            // Only top-level menu items are searched; PerformClick raises Click as the user's
            // choice would.
            foreach (MenuItem m in f.Menu.MenuItems)
                if (m.Text == text) { m.PerformClick(); return; }
            throw new Exception("no menu item " + text);
        }

        static string WordAt(WordRef wr)
        {
            // The text as the book holds it, punctuation included, such as "text.".
            return Program.Book.GetWordText(wr);
        }

        static void FindFromPanel(string text, bool forwards)
        {
            // The find dialog opens from the panel's Find... button inside WithModal; the answer
            // fills in the fields and presses the dialog's own Find item.
            OpenShortcuts(null);
            WithModal<FormFind>(f =>
            {
                f.textBoxSearchFor.Text = text;
                // Both radio buttons are set, so the direction does not rest on how the dialog
                // happens to open.
                f.radioButtonSearchForwards.Checked = forwards;
                f.radioButtonSearchBackwards.Checked = !forwards;
                MenuClick(f, "Find");
            }, () => PanelButton("Find...").PerformClick());
        }

        [Fact]
        public void FindFromThePanelForwardsAgainAndBackwardsMarksTheFoundText()
        {
            OpenBook();
            FindFromPanel("alphaword", true);
            WaitFor(() => Program.Book.position.c == 0 && Program.Book.position.w > 0 && WordAt(Program.Book.position) == "alphaword");
            WordRef first = Program.Book.position;
            // By now the search has run and the panel is expected to be closed.
            Assert.False(FredaDisplay.frmShortcuts.Visible);

            // found text is marked: the word under it reports isFoundText
            Rectangle box = Program.Book.GetWordCoordinates(first);
            // Coordinates stay empty until the found word's page is laid out; the loop keeps the
            // last box it read.
            WaitFor(() => (box = Program.Book.GetWordCoordinates(first)) != Rectangle.Empty);
            // The box's centre: a box at (10, 20) sized 40 by 12 gives the point (30, 26).
            WordDetails wd = Program.Book.GetWordAt(box.X + box.Width / 2, box.Y + box.Height / 2);
            Assert.True(wd.isFoundText);

            // find again: the next occurrence
            Program.Control.UIAction(FredaControl.Command.Find, null);
            WaitFor(() => Program.Book.position.w > first.w);
            Assert.Equal("alphaword", WordAt(Program.Book.position));
            WordRef second = Program.Book.position;

            // backwards from here: the first one again
            FindFromPanel("alphaword", false);
            WaitFor(() => Program.Book.position.w < second.w);
            Assert.Equal(first.w, Program.Book.position.w);
        }

        // A forward search from the last chapter reports that nothing was found; finding again goes
        // on from the first chapter.
        [Fact]
        public void SearchWrapsFromTheLastChapterToTheFirst()
        {
            OpenBook();
            string message = null;
            // Chapter index 2 is the last one, the 100-line chapter, which holds no "alphaword".
            Program.Control.UIAction(FredaControl.Command.GoTo, 2);
            WaitFor(() => Program.Book.position.c == 2);

            // The message box is read, then closed so that the modal call inside UIAction can
            // return.
            WithModal<Form>(f => { message = FindLabelText(f); f.Close(); },
                () =>
                {
                    Program.Control.UIAction(FredaControl.Command.Find, new FindParameters { searchFor = "alphaword", searchForwards = true });
                    // Pumping here gives the timer its chance if the box only shows after UIAction
                    // has returned.
                    WaitFor(() => message != null);
                }, "MessageBox");
            Assert.Equal("Search string was not found.", message);
            // The failed search leaves the position where it was.
            Assert.Equal(2, Program.Book.position.c);

            // Find again now goes on from the first chapter.
            Program.Control.UIAction(FredaControl.Command.Find, null);
            WaitFor(() => Program.Book.position.c == 0);
            Assert.Equal("alphaword", WordAt(Program.Book.position));
        }

        internal static string FindLabelText(Form f)
        {
            // The message box keeps its text in a private field; a form without that field falls
            // back to its title.
            FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return fi != null ? (string)fi.GetValue(f) : f.Text;
        }

        // The word details of the n-th word "text" of chapter 0 on the current page, as a tap finds them.
        static WordDetails WordOnPage(string text)
        {
            // Looks through at most 400 words of the current chapter from the position on; plain
            // lines are two words long, so that covers about 200 lines.
            for (int w = Program.Book.position.w; w < Program.Book.position.w + 400; w++)
            {
                WordRef wr = new WordRef(Program.Book.position.c, w);
                // The first match wins, so "text." gives the last word of the page's first line.
                if (WordAt(wr) == text)
                {
                    Rectangle box = Rectangle.Empty;
                    WaitFor(() => (box = Program.Book.GetWordCoordinates(wr)) != Rectangle.Empty);
                    // Going through GetWordAt yields the flags a real tap would see, such as
                    // isFoundText and isBookmark, not just the reference.
                    return Program.Book.GetWordAt(box.X + box.Width / 2, box.Y + box.Height / 2);
                }
            }
            throw new Exception("no word " + text);
        }

        static WordDetailsMenuItem Item(WordDetails wd)
        {
            // The menu handlers read the word from the clicked item's wd, so an item built here
            // plays the part of the clicked entry.
            WordDetailsMenuItem item = new WordDetailsMenuItem();
            item.wd = wd;
            return item;
        }

        // "Find text" on a word's menu finds that word; "Find Again" on the found text goes on.
        [Fact]
        public void FindThisWordFromTheTapAndHoldMenuThenFindAgain()
        {
            OpenBook();
            WordDetails wd = WordOnPage("alphaword");
            Assert.False(wd.isFoundText);
            Call(Program.Display, "menuItemFindText_Click", Item(wd), EventArgs.Empty);
            // The search lands on the tapped word itself.
            WaitFor(() => Program.Book.position.Equals(wd.wr));

            WordDetails found = WordOnPage("alphaword");
            Assert.True(found.isFoundText);
            Call(Program.Display, "menuItemFindAgain_Click", Item(found), EventArgs.Empty);
            // Find Again on the found text moves on to the next occurrence after it.
            WaitFor(() => Program.Book.position.w > wd.wr.w);
            Assert.Equal("alphaword", WordAt(Program.Book.position));
        }

        static void RestartProgram()
        {
            // The old book thread is stopped first, so it cannot go on working next to the new
            // one.
            FredaTestHelper.StopBook();
            // New control and book, with settings reread from the same program folder, so the
            // bookmarks that follow must come from disk.
            Program.Control = new FredaControl();
            Program.Book = new FredaBook();
            Program.LoadSettings(false);
            Program.Control.OpenMostRecentBook();
            // Unlike OpenBook this does not wait for a valid position; afterwards only bookmarks
            // and words on the page are read.
            WaitFor(() => !Program.Book.noBook && !Program.Book.bookIsLoading && Program.Book.NumPagesInBook() != -1);
        }

        // Add at the position (panel) and on a word (menu); list and go to; edit the annotation;
        // kept in bookmark.dat across a restart; delete.
        [Fact]
        public void BookmarksAddListGoToEditKeepAndDelete()
        {
            OpenBook();
            OpenShortcuts(null);
            // Bookmarks the current position, the book's first word "line0"; the menu call below
            // bookmarks the tapped word.
            PanelButton("Add bookmark").PerformClick();
            WordDetails wd = WordOnPage("alphaword");
            Call(Program.Display, "menuItemAddBookmark_Click", Item(wd), EventArgs.Empty);
            Bookmarks bms = Program.Book.CopyBookmarks();
            Assert.Equal(2, bms.items.Count);
            Assert.Equal("line0", bms.items[0].word);
            Assert.Equal(wd.wr.w, bms.items[1].wr.w);
            Assert.True(WordOnPage("alphaword").isBookmark);

            // list them and go to the second
            Program.Control.UIAction(FredaControl.Command.PageForward, null);
            WaitFor(() => Program.Book.position.w > wd.wr.w);
            OpenShortcuts(null);
            // Index 1 is the "alphaword" bookmark, going by the order checked above.
            WithModal<FormManageBookmarks>(f => { f.listBoxBookmarks.SelectedIndex = 1; MenuClick(f, "Go to"); },
                () => PanelButton("Bookmarks").PerformClick());
            Assert.Equal(wd.wr.w, Program.Book.position.w);

            // edit its annotation, as a tap on the bookmark does
            WithModal<FormEditBookmark>(f => { f.textBoxAnnotation.Text = "a note"; MenuClick(f, "OK"); },
                () => Call(Program.Display, "menuItemEditBookmark_Click", Item(WordOnPage("alphaword")), EventArgs.Empty));
            Assert.Equal("a note", Program.Book.CopyBookmarks().items[1].annotation);

            // The annotation must survive the restart, so it has to have been saved, not just kept
            // in memory.
            RestartProgram();
            bms = Program.Book.CopyBookmarks();
            Assert.Equal(2, bms.items.Count);
            Assert.Equal("a note", bms.items[1].annotation);

            // Delete, then a restart, shows the deletion was saved too; only the position bookmark
            // remains.
            WithModal<FormEditBookmark>(f => MenuClick(f, "Delete"),
                () => Call(Program.Display, "menuItemEditBookmark_Click", Item(WordOnPage("alphaword")), EventArgs.Empty));
            RestartProgram();
            Assert.Single(Program.Book.CopyBookmarks().items);
        }

        // Look up: the word goes on the clipboard and dictionarycommand is started with it;
        // "(none)" starts nothing and says so.
        [Fact]
        public void LookUpAWordInTheDictionary()
        {
            OpenBook();
            string output = Path.Combine(FredaTestHelper.ProgramFolder, "looked-up.txt");
            // Program and arguments are separated by "|"; the shell's echo writes the {0} argument
            // into output, so the file records what was looked up.
            Program.Control.ApplySetting("dictionarycommand", "/bin/sh|-c \"echo {0} > " + output + "\"");
            // a tap and hold on a plain word opens the panel on that word
            WordRef wr = WordOnPage("alphaword").wr;
            Rectangle box = Program.Book.GetWordCoordinates(wr);
            // Two pixels in from the box's top-left corner keeps the point inside the word.
            Call(Program.Display, "GestureTapAndHoldLocation", box.X + 2, box.Y + 2);
            Assert.Equal("alphaword", FredaDisplay.frmShortcuts.selectedWord.text);
            PanelButton("Look up").PerformClick();
            // The file can exist before echo has written to it, hence the wait for non-empty text.
            WaitFor(() => File.Exists(output) && File.ReadAllText(output).Trim() != "");
            Assert.Equal("alphaword", File.ReadAllText(output).Trim());
            Assert.Equal("alphaword", Clipboard.GetText());
            // the word menu's Look up passes what its label names, without the full stop
            File.Delete(output);
            Call(Program.Display, "menuItemLookUp_Click", Item(WordOnPage("text.")), EventArgs.Empty);
            WaitFor(() => File.Exists(output) && File.ReadAllText(output).Trim() != "");
            Assert.Equal("text", File.ReadAllText(output).Trim());

            File.Delete(output);
            Program.Control.ApplySetting("dictionarycommand", "(none)");
            string message = null;
            WithModal<Form>(f => { message = FindLabelText(f); f.Close(); },
                () => Call(Program.Display, "menuItemLookUp_Click", Item(WordOnPage("alphaword")), EventArgs.Empty), "MessageBox");
            Assert.StartsWith("No dictionary program", message);
            // Allows time for any process started anyway to write its file before checking that
            // none appeared.
            Thread.Sleep(300);
            Assert.False(File.Exists(output));
        }

        // The image file is handed to the machine's viewer (xdg-open, here a stand-in script first
        // in PATH that notes its argument).
        [Fact]
        public void ViewAnImageHandsTheFileToTheViewer()
        {
            OpenBook();
            string bin = Path.Combine(FredaTestHelper.ProgramFolder, "bin");
            // A bin folder put first in PATH holds an executable xdg-open script, found before any
            // other xdg-open on the machine.
            Directory.CreateDirectory(bin);
            string output = Path.Combine(FredaTestHelper.ProgramFolder, "viewed.txt");
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + output + "\n");
            // chmod makes the script executable; WaitForExit ensures that is done before the
            // viewer is launched.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            string image = Path.Combine(FredaTestHelper.ProgramFolder, "freda_image.jpeg");

            // The word is made by hand: its text is the image path and isImage is set, so the book
            // needs no image.
            WordDetails wd = new WordDetails { text = image, isImage = true, wr = Program.Book.position };
            OpenShortcuts(wd);
            Assert.True(PanelButton("View image").Enabled);
            // For an image the panel offers View image and disables Look up.
            Assert.False(PanelButton("Look up").Enabled);
            PanelButton("View image").PerformClick();
            WaitFor(() => File.Exists(output) && File.ReadAllText(output).Trim() != "");
            Assert.Equal(image, File.ReadAllText(output).Trim());

            // with no viewer on the machine, the program says so and goes on
            string path = Environment.GetEnvironmentVariable("PATH");
            string message = null;
            try
            {
                // PATH is cut down to the temp folder, which holds no xdg-open.
                Environment.SetEnvironmentVariable("PATH", FredaTestHelper.TempFolder);
                OpenShortcuts(wd);
                WithModal<Form>(f => { message = FindLabelText(f); f.Close(); }, () => PanelButton("View image").PerformClick(), "MessageBox");
            }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
            Assert.StartsWith("Problem launching image viewer", message);
            Assert.False(FredaDisplay.frmShortcuts.IsDisposed);
        }

        static void Key(Keys k)
        {
            // The key goes straight to the display's handler with the display as sender, without
            // passing through focus.
            Call(Program.Display, "FredaDisplay_KeyDown", Program.Display, new KeyEventArgs(k));
        }

        internal static void Tap(int x, int y)
        {
            // A tap is a left-button down and up at the same point, with a click count of one.
            Call(Program.Display, "FredaDisplay_MouseDown", Program.Display, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            Call(Program.Display, "FredaDisplay_MouseUp", Program.Display, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        // Autoscroll from the panel plays on through the paragraph break after the first line,
        // with the keyboard back on the display; Enter pauses; the arrow keys and the plus and
        // minus of the control panel change the speed by 50 within 100..1000; a tap on the page
        // stops it.
        [Fact]
        public void AutoscrollStartPauseSpeedAndStop()
        {
            OpenBook();
            // Shown so that the display can take the focus asserted below.
            Program.Display.Show();
            OpenShortcuts(null);
            PanelButton("Autoscroll").PerformClick();
            Assert.Equal(FredaControl.RSVPMode.Play, Program.Control.rsvp);
            Assert.True(Program.Display.Focused);
            WordRef start = Program.Book.position;
            Assert.Equal("line0", WordAt(start));
            // Ends on reaching "line1" or if play stops; the assert after it tells which.
            WaitFor(() => WordAt(Program.Book.position) == "line1" || Program.Control.rsvp != FredaControl.RSVPMode.Play);
            Assert.Equal(FredaControl.RSVPMode.Play, Program.Control.rsvp);

            Key(Keys.Enter);
            Assert.Equal(FredaControl.RSVPMode.Pause, Program.Control.rsvp);
            // The speed keys and taps below go straight to the handlers, so the display need not
            // be shown for them.
            Program.Display.Hide();
            WordRef paused = Program.Book.position;
            // Half a second and a pump of messages would let a running autoscroll advance; the
            // position must not change.
            Thread.Sleep(500);
            Application.DoEvents();
            Assert.Equal(paused, Program.Book.position);

            // From 300, Down and Right each add 50 (350, then 400), and Up takes 50 off (350).
            Program.Control.ApplySetting("rsvpwpm", 300f);
            Key(Keys.Down);
            Key(Keys.Right);
            Assert.Equal(400f, (float)Program.Control.GetSettingValue("rsvpwpm"));
            Key(Keys.Up);
            Assert.Equal(350f, (float)Program.Control.GetSettingValue("rsvpwpm"));
            // At 1000, Down stays at 1000; at 100, Left stays at 100.
            Program.Control.ApplySetting("rsvpwpm", 1000f);
            Key(Keys.Down);
            Assert.Equal(1000f, (float)Program.Control.GetSettingValue("rsvpwpm"));
            Program.Control.ApplySetting("rsvpwpm", 100f);
            Key(Keys.Left);
            Assert.Equal(100f, (float)Program.Control.GetSettingValue("rsvpwpm"));

            // Taps 8 pixels above the bottom edge fall on the control panel; with a width of 480
            // the plus tap is at x 362 and the minus tap at x 118.
            int w = (int)Program.Control.GetSettingValue("screenwidth");
            int h = (int)Program.Control.GetSettingValue("screenheight");
            Tap(3 * w / 4 + 2, h - 8);
            // The plus in the right quarter takes 100 to 150, and the minus in the left quarter
            // takes it back to 100.
            Assert.Equal(150f, (float)Program.Control.GetSettingValue("rsvpwpm"));
            Tap(w / 4 - 2, h - 8);
            Assert.Equal(100f, (float)Program.Control.GetSettingValue("rsvpwpm"));

            // The middle of the panel resumes play; the first tap in the page's middle pauses, the
            // second turns autoscroll off.
            Tap(w / 2, h - 8);
            Assert.Equal(FredaControl.RSVPMode.Play, Program.Control.rsvp);
            Tap(w / 2, h / 2);
            Assert.Equal(FredaControl.RSVPMode.Pause, Program.Control.rsvp);
            Tap(w / 2, h / 2);
            Assert.Equal(FredaControl.RSVPMode.Off, Program.Control.rsvp);
        }

        // Backlight locks the backlight on through SetPowerRequirement, and a second tap releases it.
        [Fact]
        public void BacklightLockAndRelease()
        {
            OpenBook();
            OpenShortcuts(null);
            PanelButton("Backlight").PerformClick();
            Assert.True(Program.Display.BacklightIsLocked());
            // The private static power-request handle is non-zero while the backlight is locked
            // and zero once it is released.
            FieldInfo handle = typeof(FredaDisplay).GetField("powerReqHandle", BindingFlags.Static | BindingFlags.NonPublic);
            Assert.NotEqual(IntPtr.Zero, (IntPtr)handle.GetValue(null));
            OpenShortcuts(null);
            PanelButton("Backlight").PerformClick();
            Assert.False(Program.Display.BacklightIsLocked());
            Assert.Equal(IntPtr.Zero, (IntPtr)handle.GetValue(null));
        }

        // Rotate steps through the permissible orientations: portrait and landscape for PL.
        [Fact]
        public void RotateWithinThePermissibleOrientations()
        {
            OpenBook();
            // Starting at Angle0 makes the two rotations predictable: 0 to 270, then back to 0.
            Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation = Microsoft.WindowsCE.Forms.ScreenOrientation.Angle0;
            Program.Control.ApplySetting("permissibleorientations", Setting.PermissibleOrientations.PL);
            OpenShortcuts(null);
            PanelButton("Rotate").PerformClick();
            Assert.Equal(Microsoft.WindowsCE.Forms.ScreenOrientation.Angle270, Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation);
            OpenShortcuts(null);
            PanelButton("Rotate").PerformClick();
            Assert.Equal(Microsoft.WindowsCE.Forms.ScreenOrientation.Angle0, Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation);
        }

        static Bitmap PaintPage()
        {
            // The bitmap takes the screen size from the settings.
            int w = (int)Program.Control.GetSettingValue("screenwidth");
            int h = (int)Program.Control.GetSettingValue("screenheight");
            Bitmap b = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(b))
            {
                // Up to 50 attempts with 50 ms sleeps, about 2.5 seconds in all.
                for (int i = 0; i < 50; i++)
                {
                    // currentBitmap is cleared before each paint, so a non-null value afterwards
                    // means that paint drew a page.
                    Program.Display.currentBitmap = null;
                    Call(Program.Display, "FredaDisplay_Paint", Program.Display, new PaintEventArgs(g, new Rectangle(0, 0, w, h)));
                    if (Program.Display.currentBitmap != null) break;
                    Thread.Sleep(50);
                }
            }
            // If every attempt failed, the bitmap holds no page and the comparison below shows it.
            return b;
        }

        // With showclockandbattery on, the page is painted with the battery and the time in its
        // bottom left corner.
        [Fact]
        public void ClockAndBatteryShownWhenOn()
        {
            OpenBook();
            Program.Control.ApplySetting("showclockandbattery", false);
            // The first paint's result is dropped, so both compared bitmaps come from paints made
            // after the size was known.
            PaintPage(); // the first paint takes the screen size into the settings
            Bitmap off = PaintPage();
            Program.Control.ApplySetting("showclockandbattery", true);
            Bitmap on = PaintPage();
            int differing = 0;
            // Compares a 60 by 25 block at the bottom left; more than 20 differing pixels counts
            // as the clock and battery being drawn.
            for (int x = 0; x < 60; x++)
                for (int y = on.Height - 25; y < on.Height; y++)
                    if (on.GetPixel(x, y) != off.GetPixel(x, y)) differing++;
            Assert.True(differing > 20, differing.ToString());
        }

        // The panel's chapter buttons, go back, the go-to slider (pages of the whole book) and the
        // table of contents.
        [Fact]
        public void PanelChaptersGoBackSliderAndContents()
        {
            OpenBook();
            OpenShortcuts(null);
            // Chapter buttons are reached as fields; forward takes chapter 0 to 1, and back
            // returns to 0.
            FredaDisplay.frmShortcuts.buttonChapterFwd.PerformClick();
            WaitFor(() => Program.Book.position.c == 1);
            OpenShortcuts(null);
            FredaDisplay.frmShortcuts.buttonChapterBack.PerformClick();
            WaitFor(() => Program.Book.position.c == 0);
            OpenShortcuts(null);
            PanelButton("Go back").PerformClick();
            // Go back returns to the position before the last jump, chapter 1, without waiting.
            Assert.Equal(1, Program.Book.position.c);

            // the slider runs over the pages of the book; the last page is in the last chapter
            WaitFor(() => Program.Book.NumPagesInBook() != -1);
            FormShortcuts panel = OpenShortcuts(null);
            Assert.False(panel.pageNumbersUnavailableforGoTo);
            // The slider's maximum is the page count, so its value is a page number of the whole
            // book.
            Assert.Equal(Program.Book.NumPagesInBook(), panel.trackBar1.Maximum);
            panel.trackBar1.Value = panel.trackBar1.Maximum;
            // Marks the slider as moved, as a drag would, so that Go uses its value.
            panel.goToSliderMoved = true;
            PanelButton("Go").PerformClick();
            Assert.Equal(2, Program.Book.position.c);
            // The position's page in the whole book equals the page count, so it is on the last
            // page.
            Assert.Equal(Program.Book.NumPagesInBook(), Program.Book.PageNumberForWord(Program.Book.position, true));

            OpenShortcuts(null);
            // Entry 1 of the contents is chapter 1; the jump lands on its first word, w 0.
            WithModal<FormTOC>(f => { f.listBoxToc.SelectedIndex = 1; MenuClick(f, "Go to"); },
                () => PanelButton("Contents").PerformClick());
            WaitFor(() => Program.Book.position.c == 1);
            Assert.Equal(0, Program.Book.position.w);
        }
    }
}
