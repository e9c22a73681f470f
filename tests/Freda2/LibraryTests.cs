/*
 * These xUnit tests drive the book library and the bookshelf through their forms and through the
 * static FredaLibrary, Bookshelf, URICache and Program.Control. They call event handlers by name
 * through FredaTestHelper.Call and read non-public fields by reflection. Modal dialogs are
 * answered by a WinForms timer that ticks inside the dialog's own message loop, so a test must arm
 * WhenShown or AnswerMessageBox before the call that shows the dialog. Reload reads the library
 * and the shelf back, so a test can check what lasts across a restart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Freda2;
using Xunit;

namespace Tests.Freda2
{
    /// <summary>
    /// Classes in the same xUnit collection never run in parallel, which these tests need because
    /// the library, the shelf and the settings they change are static and shared.
    /// </summary>
    [Collection("Freda2")]
    public class LibraryTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one.
        /// </summary>
        public LibraryTests()
        {
            FredaTestHelper.Start();
            // Set to false before every test, ahead of the tests that reach the local HTTP server
            // or a URL.
            Program.Control.ApplySetting("promptbeforenetworkaccess", false);
        }

        // ---- helpers: private handlers, modal dialogs driven from a timer ----

        static void Call(object o, string method)
        {
            // Passes the object itself as sender and EventArgs.Empty, which fits the (object,
            // EventArgs) shape of click and tick handlers.
            FredaTestHelper.Call(o, method, o, EventArgs.Empty);
        }

        static T Get<T>(object o, string field)
        {
            // Looks up an instance field by name on the runtime type, public or not. A wrong name
            // makes GetField return null, so GetValue throws. A wrong T throws
            // InvalidCastException. Private fields declared on a base class are not found this
            // way.
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        // Runs act on the first shown form that matches, from a timer ticking in the modal loop.
        static void WhenShown(Func<Form, bool> match, Action<Form> act)
        {
            // A Forms timer ticks through the message loop, and ShowDialog runs its own nested
            // loop, so the ticks still arrive every 100 ms while the dialog blocks the test's
            // call.
            var t = new System.Windows.Forms.Timer { Interval = 100 };
            t.Tick += delegate
            {
                // Only the first visible form that matches is acted on, so the match must be
                // specific enough when several forms are open.
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Visible && match(f))
                    {
                        // Stops before act because act may itself run a nested message loop, and
                        // the timer must not fire act a second time inside it.
                        t.Stop();
                        act(f);
                        // Leaves at once because act may close or open forms, which changes
                        // Application.OpenForms while it is being enumerated.
                        return;
                    }
                }
            };
            t.Start();
        }

        static void WhenShown<T>(Action<T> act) where T : Form
        {
            // Matches on the runtime type, so a subclass of T also matches.
            WhenShown(f => f is T, f => act((T)f));
        }

        // Presses a button of the message box when it shows.
        static void AnswerMessageBox(string answer)
        {
            // Picks any shown form whose type name contains "MessageBox".
            WhenShown(f => f.GetType().Name.Contains("MessageBox"), delegate (Form f)
            {
                foreach (Control c in f.Controls)
                    if (c is Button && c.Text.Replace("&", "") == answer) ((Button)c).PerformClick();
            });
        }

        static string Title(string id)
        {
            // All eight ref outputs start empty. Title returns null when Get reports an unknown
            // id, and the removal tests use that null to show a book is gone.
            string uri = "", thumb = "", title = "", author = "", series = "", source = "", lang = "", meta = "";
            return FredaLibrary.Get(id, ref uri, ref thumb, ref title, ref author, ref series, ref source, ref lang, ref meta) ? title : null;
        }

        static string Author(string id)
        {
            string uri = "", thumb = "", title = "", author = "", series = "", source = "", lang = "", meta = "";
            // Get's boolean result is ignored, so this is only used for ids the test has just
            // added.
            FredaLibrary.Get(id, ref uri, ref thumb, ref title, ref author, ref series, ref source, ref lang, ref meta);
            return author;
        }

        static List<string> Ids()
        {
            var ids = new List<string>();
            // Returns the ids in row order, so tests can assert the library's ordering.
            for (int r = 0; r < FredaLibrary.GetRowCount(); r++) ids.Add(FredaLibrary.Get(r));
            return ids;
        }

        static void Reload()
        {
            // Clears the flag so the load that follows runs again. Together with Bookshelf.Load
            // this acts as a restart.
            FredaLibrary.loaded = false;
            FredaLibrary.BackgroundLoad();
            Bookshelf.Load();
        }

        static void AddBook(string id, string title, string author, string source)
        {
            // The id is also the URI. There is no thumbnail, a fixed series and "en", in the same
            // order as the ref outputs of Get.
            FredaLibrary.Add(id, id, "", title, author, "a series", source, "en", "");
        }

        // ---- jobs ----

        [Fact]
        public void TestBooksLibraryAndBookshelfSurviveARestart()
        {
            var source = new FormLibrarySource(new Form());
            // The throwaway owner form is never shown. Only the handler's effect on the library
            // matters here.
            Call(source, "buttonTestBooks_Click");
            // Saved before any book is opened, so the reload below reads the test books from the
            // saved state.
            FredaLibrary.Save();
            // The first open of a book returns its start position, which is checked as chapter 0
            // below.
            WordRef a = Bookshelf.Open("freda:test-novel");
            Bookshelf.Open("freda:test-pamphlet");
            // Stores chapter 3, word 42 as asserted after the reload, without making this book the
            // most recent.
            Bookshelf.Update("freda:test-novel", new WordRef(3, 42));

            Reload();

            // The row order after the reload is fixed by the library and is not the order in which
            // the books were opened.
            Assert.Equal(new[] { "freda:test-pamphlet", "freda:test-novella", "freda:test-novel", "freda:test-tome" }, Ids().ToArray());
            string uri = "", thumb = "", title = "", author = "", series = "", src = "", lang = "", meta = "";
            FredaLibrary.Get("freda:test-tome", ref uri, ref thumb, ref title, ref author, ref series, ref src, ref lang, ref meta);
            Assert.StartsWith("freda:", uri);
            // Only the two opened books are on the shelf. The pamphlet, opened last, is at
            // position 0 because Update did not move the novel forward.
            Assert.Equal(2, Bookshelf.numEntries);
            Assert.Equal("freda:test-pamphlet", Bookshelf.GetId(0));
            Assert.Equal(0, a.c);
            // Reopening returns the saved position and moves the book to position 0.
            WordRef back = Bookshelf.Open("freda:test-novel");
            Assert.Equal(3, back.c);
            Assert.Equal(42, back.w);
            Assert.Equal("freda:test-novel", Bookshelf.GetId(0));
        }

        [Fact]
        public void LibraryListIsSortedByTitleShowsDetailsAndFilters()
        {
            AddBook("id-c", "Cherry", "Alice", "shelf one");
            AddBook("id-a", "Apple", "Bob", "shelf two");
            AddBook("id-b", "Banana", "Alice", "shelf one");
            var f = new FormLibrary(new Form());
            // Shown so that handles and sizes exist for the list, the key handling and the scroll
            // bar.
            f.Show();
            var list = Get<LibraryListBox>(f, "libraryListBox1");
            // RowsToDisplay holds library row numbers in display order. The rows were added as
            // Cherry 0, Apple 1, Banana 2, so sorting by title gives 1, 2, 0.
            Assert.Equal(new[] { 1, 2, 0 }, list.RowsToDisplay.ToArray());

            // SelectedIndex is a display position, so 0 selects Apple.
            list.SelectedIndex = 0;
            string detail = Get<TextBox>(f, "textBoxBookDetail").Text;
            Assert.Contains("Title: Apple", detail);
            Assert.Contains("Author: Bob", detail);
            Assert.Contains("Source: shelf two", detail);

            // Down and Up step through the rows and stop at the last; Home goes back to the first
            foreach (Keys k in new[] { Keys.Down, Keys.Down, Keys.Down, Keys.Up, Keys.Down, Keys.Down, Keys.Home })
            {
                int before = list.SelectedIndex;
                FredaTestHelper.Call(list, "OnKeyDown", new KeyEventArgs(k));
                // The expected value is 0 for Home, otherwise one step clamped at the last
                // position, 2. The selection runs 0→1→2→2→1→2→2→0, and Up never starts at 0.
                Assert.Equal(k == Keys.Home ? 0 : Math.Min(2, before + (k == Keys.Down ? 1 : -1)), list.SelectedIndex);
            }

            // a slow drag (20 px in 200 ms) drifts on after the release by less than it was dragged
            var vs = Get<VScrollBar>(list, "vs");
            // Pressing at y=60 and moving to y=40 after 200 ms is an upward drag of 20 px at 0.1
            // px per ms, which scrolls the view forward by 20.
            FredaTestHelper.Call(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 60, 0));
            Thread.Sleep(200);
            FredaTestHelper.Call(list, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 1, 10, 40, 0));
            FredaTestHelper.Call(list, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 10, 40, 0));
            Assert.Equal(20, vs.Value);
            // Runs the drift ticks directly instead of waiting for real ones. The loop ends only
            // when the list switches its own timer off.
            while (Get<System.Windows.Forms.Timer>(list, "driftTimer").Enabled)
                FredaTestHelper.Call(list, "driftTimer_Tick", null, EventArgs.Empty);
            // The drift must add at least 1 px and stay under the 20 px that were dragged, so the
            // final value lies between 21 and 39.
            Assert.InRange(vs.Value, 21, 39);

            var filter = Get<ComboBox>(f, "comboBoxFilter");
            var text = Get<ComboBox>(f, "comboBoxFilterText");
            // Puts the highlight back on the first row before each filter change.
            list.SelectedIndex = 0;
            filter.SelectedIndex = 0; // author, with suggestions
            // The suggestions are the distinct authors in sorted order, two names for three books.
            Assert.Equal(new[] { "Alice", "Bob" }, text.Items.Cast<string>().ToArray());
            text.Text = "alice";
            // Runs the search now rather than waiting for the timer.
            Call(f, "timerStartSearching_Tick");
            // The lower-case text matches the author's name. Banana (2) and Cherry (0) remain,
            // still in title order.
            Assert.Equal(new[] { 2, 0 }, list.RowsToDisplay.ToArray());
            // the highlighted row is now another book: the details and the menu follow it
            Assert.Contains("Title: Banana", Get<TextBox>(f, "textBoxBookDetail").Text);
            Assert.Equal("Open 'Banana'", Get<MenuItem>(f, "menuItemOpenBook").Text);
            Assert.Equal("Remove 'Banana'", Get<MenuItem>(f, "menuItemRemoveBook").Text);
            filter.SelectedIndex = 2; // source, with suggestions
            // There are two distinct sources for three books.
            Assert.Equal(2, text.Items.Count);
            text.Text = "two";
            Call(f, "timerStartSearching_Tick");
            // "two" matches part of "shelf two", so only Apple, row 1, is left.
            Assert.Equal(new[] { 1 }, list.RowsToDisplay.ToArray());
            filter.SelectedIndex = 1; // title
            text.Text = "an";
            Call(f, "timerStartSearching_Tick");
            // Only "Banana" contains "an" among the three titles.
            Assert.Equal(new[] { 2 }, list.RowsToDisplay.ToArray());
            filter.SelectedIndex = 3; // any field
            text.Text = "bob";
            Call(f, "timerStartSearching_Tick");
            // The any-field filter finds the one book whose author matches "bob" regardless of
            // case.
            Assert.Equal(new[] { 1 }, list.RowsToDisplay.ToArray());
            // on a list that the filter leaves empty, End and Home scroll nothing
            text.Text = "nobody";
            Call(f, "timerStartSearching_Tick");
            Assert.Empty(list.RowsToDisplay);
            // The test makes no assertion here: End and Home on the empty list must simply not
            // throw.
            FredaTestHelper.Call(list, "OnKeyDown", new KeyEventArgs(Keys.End));
            FredaTestHelper.Call(list, "OnKeyDown", new KeyEventArgs(Keys.Home));
            f.Dispose();
        }

        [Fact]
        public void AddFolderWithAndWithoutSubfoldersAndFolderNameAsAuthor()
        {
            // Inside the books folder, top.txt should be picked up, notes.doc should never be, and
            // the epub sits one folder down.
            string root = Path.Combine(FredaTestHelper.ProgramFolder, "books");
            Directory.CreateDirectory(Path.Combine(root, "Austen"));
            File.WriteAllText(Path.Combine(root, "top.txt"), "x");
            File.WriteAllText(Path.Combine(root, "notes.doc"), "x");
            File.WriteAllText(Path.Combine(root, "Austen", "Emma.epub"), "x");

            // The first pass adds without subfolders and the second adds the same folder again
            // with them.
            foreach (bool recurse in new[] { false, true })
            {
                // Armed before buttonFolder_Click, because that call does not return until the
                // dialog is closed.
                WhenShown<FormLibraryAddFolder>(delegate (FormLibraryAddFolder d)
                {
                    d.ShowFolder(FredaTestHelper.ProgramFolder);
                    d.listBoxFolders.SelectedIndex = d.listBoxFolders.Items.IndexOf("books");
                    d.checkBoxAddSubfolders.Checked = recurse;
                    d.checkBoxFolderIsAuthor.Checked = true;
                    Call(d, "menuItemAdd_Click");
                });
                Call(new FormLibrarySource(new Form()), "buttonFolder_Click");
                if (!recurse)
                    Assert.Equal(new[] { "file://" + Path.Combine(root, "top.txt") }, Ids().ToArray());
            }
            string emma = "file://" + Path.Combine(root, "Austen", "Emma.epub");
            // After the second pass there are two books: the top-level file was not added twice,
            // the epub was added, and the .doc is still left out.
            Assert.Equal(2, FredaLibrary.GetRowCount());
            // The title is the file name without its extension, and the author is the subfolder's
            // name because checkBoxFolderIsAuthor was ticked.
            Assert.Equal("Emma", Title(emma));
            Assert.Equal("Austen", Author(emma));
            // Both books count under the chosen folder as their source, even the one found in a
            // subfolder.
            Assert.Equal(2, FredaLibrary.CountSource("file://" + root));
        }

        [Fact]
        public void AddFileAndUrlRefuseEmptyOrInvalidInput()
        {
            string book = Path.Combine(FredaTestHelper.ProgramFolder, "My Book.txt");
            File.WriteAllText(book, "Some text.");
            // Restored in finally, so a failing assertion cannot leave it set for the other tests
            // in the collection.
            Program.SilenceErrorReporting = true;
            try
            {
                WhenShown<FormChooseURI>(delegate (FormChooseURI d)
                {
                    d.textBoxURI.Text = "";
                    Call(d, "menuItemOK_Click");
                    // Empty input is refused: the dialog stays open for another try.
                    Assert.True(d.Visible);
                    d.textBoxURI.Text = book;
                    Call(d, "menuItemOK_Click");
                });
                var source = new FormLibrarySource(new Form());
                Call(source, "buttonFile_Click");
                // The source form records which book to open once it is done.
                Assert.Equal("file://" + book, source.openBookIdWhenDone);
                // The title keeps the space in the file name and drops the extension.
                Assert.Equal("My Book", Title("file://" + book));

                // The URL uses loopback port 1. The test checks only the recorded id, the title
                // and the URI lookup.
                string url = "http://127.0.0.1:1/books/Other.epub";
                WhenShown<FormChooseURI>(delegate (FormChooseURI d)
                {
                    d.textBoxURI.Text = "127.0.0.1/books/Other.epub";
                    Call(d, "menuItemOK_Click");
                    // A URL without a scheme is refused in the same way as empty input.
                    Assert.True(d.Visible);
                    d.textBoxURI.Text = url;
                    Call(d, "menuItemOK_Click");
                });
                source = new FormLibrarySource(new Form());
                Call(source, "buttonURL_Click");
                Assert.Equal(url, source.openBookIdWhenDone);
                Assert.Equal("Other", Title(url));
                // For a book added by URL, the id and the URI are the same string.
                Assert.Equal(url, FredaLibrary.BookIdForURI(url));
            }
            finally
            {
                Program.SilenceErrorReporting = false;
            }
        }

        [Fact]
        public void AddOpdsCatalogueOpensSubCatalogueAndPicksBooks()
        {
            // Binding port 0 makes the system pick a free port, which is read and then released
            // for the HttpListener.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string baseUri = "http://127.0.0.1:" + port + "/";
            // served as written: compact, with no line breaks between the elements, and links
            // without a type (self, alternate) that are passed over
            var feeds = new Dictionary<string, string>
            {
                { "/root.xml", "<feed xmlns='http://www.w3.org/2005/Atom'><title>Root</title>" +
                    "<entry><title>Novels</title><id>nav</id><link type='application/atom+xml;profile=opds-catalog' href='" + baseUri + "novels.xml'/></entry></feed>" },
                { "/novels.xml", "<feed xmlns='http://www.w3.org/2005/Atom'><title>Novels</title><link rel='self' href='novels.xml'/>" +
                    "<entry><title>First</title><id>urn:book:1</id><author><name>Ann</name></author><link rel='alternate' href='first.html'/><link type='application/epub+zip' rel='http://opds-spec.org/acquisition' href='first.epub'/></entry>" +
                    "<entry><title>Second</title><id>urn:book:2</id><link type='application/epub+zip' rel='http://opds-spec.org/acquisition' href='second.epub'/></entry></feed>" },
            };
            // Serves each request from the dictionary by path. A path that is not listed throws
            // inside the loop and ends the thread, and so does server.Stop.
            var server = new HttpListener();
            server.Prefixes.Add(baseUri);
            server.Start();
            new Thread(delegate ()
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = server.GetContext();
                        byte[] body = Encoding.UTF8.GetBytes(feeds[c.Request.Url.AbsolutePath]);
                        c.Response.ContentType = "application/atom+xml";
                        c.Response.OutputStream.Write(body, 0, body.Length);
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            try
            {
                // The catalogue dialog opens on this feed, whose title shows as "Root".
                Program.Control.ApplySetting("defaultopdscatalog", baseUri + "root.xml");
                // open the sub-catalogue, then pick one book: it is added and opened
                WhenShown<FormChooseOPDS>(delegate (FormChooseOPDS d)
                {
                    Assert.Equal("Root", d.labelTitle.Text);
                    d.listBoxEntries.SelectedIndex = 0;
                    // Opens the navigation entry, so the list now shows the sub-catalogue's two
                    // books.
                    Call(d, "menuItemOpen_Click");
                    d.listBoxEntries.SelectedIndex = 1;
                    // Opening entry 1 of the sub-catalogue picks the book with the title Second,
                    // which is added and opened.
                    Call(d, "menuItemOpen_Click");
                });
                var source = new FormLibrarySource(new Form());
                Call(source, "buttonOpdsCatalog_Click");
                // The book id is the Atom entry's id, not its download link.
                Assert.Equal("urn:book:2", source.openBookIdWhenDone);
                Assert.Equal(new[] { "urn:book:2" }, Ids().ToArray());
                // The relative href is resolved against the server's base address.
                Assert.Equal("urn:book:2", FredaLibrary.BookIdForURI(baseUri + "second.epub"));

                // add every book of the sub-catalogue
                WhenShown<FormChooseOPDS>(delegate (FormChooseOPDS d)
                {
                    d.listBoxEntries.SelectedIndex = 0;
                    Call(d, "menuItemOpen_Click");
                    Call(d, "menuItemAddAll_Click");
                });
                source = new FormLibrarySource(new Form());
                Call(source, "buttonOpdsCatalog_Click");
                // After adding everything, no single book is left to open.
                Assert.Equal("", source.openBookIdWhenDone);
                // The source is the sub-catalogue's URL. The earlier book was not added twice, so
                // the count is 2.
                Assert.Equal(2, FredaLibrary.CountSource(baseUri + "novels.xml"));
                // The author comes from the entry's author name element.
                Assert.Equal("Ann", Author("urn:book:1"));
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void ThumbnailLookupDoesNotWaitForABookDownload()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            string baseUri = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
            l.Stop();
            // the server sends the book only once let go (or after ten seconds)
            var server = new HttpListener();
            server.Prefixes.Add(baseUri);
            server.Start();
            // asked signals that the server holds the download request. letGo releases the reply,
            // and the server sends it anyway after 10 s.
            var asked = new ManualResetEvent(false);
            var letGo = new ManualResetEvent(false);
            new Thread(delegate ()
            {
                HttpListenerContext c = server.GetContext();
                asked.Set();
                letGo.WaitOne(10000);
                c.Response.OutputStream.Write(Encoding.ASCII.GetBytes("book"), 0, 4);
                c.Response.Close();
            }) { IsBackground = true }.Start();
            string book = null;
            // This thread stays blocked in GetLocalFile until the server answers.
            var download = new Thread(delegate () { book = URICache.GetLocalFile(baseUri + "slow.epub", URICache.DownloadBehaviour.Immediate); });
            download.Start();
            // Waits until the download is really in flight before timing the second lookup.
            Assert.True(asked.WaitOne(10000));
            DateTime start = DateTime.Now;
            // A lookup with DownloadBehaviour.No for a different URI must return "" at once. The
            // limit of 5 s is below the 10 s hold, so waiting for the download would fail here.
            Assert.Equal("", URICache.GetLocalFile(baseUri + "cover.png", URICache.DownloadBehaviour.No));
            Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(5), "waited for the download");
            letGo.Set();
            download.Join();
            server.Stop();
            // The file returned for the slow download holds the body the server sent.
            Assert.Equal("book", File.ReadAllText(book));
        }

        [Fact]
        public void RemoveOneBookAndNothingWhenNoneIsSelected()
        {
            var f = new FormLibrary(new Form());
            f.Show();
            var list = Get<LibraryListBox>(f, "libraryListBox1");
            // one book more than the list shows, so the removal hides the scroll bar while shown
            int shown = (list.ClientSize.Height - Get<int>(list, "HSCROLL_WIDTH")) /
                (int)typeof(LibraryListBox).GetProperty("ItemHeight", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
            for (int i = 0; i <= shown; i++)
                AddBook("id-" + i, "Title " + i, "Bob", "s");
            // Refreshes the list so that the new books are displayed.
            Call(f, "timerStartSearching_Tick");
            list.SelectedIndex = -1;
            Call(f, "menuItemRemoveBook_Click");
            // With no row selected, nothing is removed.
            Assert.Equal(shown + 1, FredaLibrary.GetRowCount());
            list.SelectedIndex = 0;
            // Position 0 is "Title 0", because even "Title 10" sorts after it, so this removes
            // id-0.
            Call(f, "menuItemRemoveBook_Click");
            // The form stays open after a removal.
            Assert.False(f.IsDisposed);
            f.Dispose();
            Reload();
            // The reload shows that the removal was saved.
            Assert.Equal(shown, FredaLibrary.GetRowCount());
            Assert.Null(Title("id-0"));
        }

        [Fact]
        public void RemoveSourceAsksOnlyWhenMoreThanOneBookGoes()
        {
            AddBook("id-1", "One", "A", "single");
            AddBook("id-2", "Two", "A", "double");
            AddBook("id-3", "Three", "A", "double");
            var r = new FormLibraryRemove(new Form());
            // Filled by hand because this form is never shown.
            foreach (string s in FredaLibrary.ListSources()) r.listBoxSources.Items.Add(s);
            Call(r, "menuItemDeleteSource_Click"); // nothing selected
            Assert.Equal(3, FredaLibrary.GetRowCount());

            r.listBoxSources.SelectedItem = "single";
            // No answer is armed here, so removing a source with one book must go through without
            // a question box.
            Call(r, "menuItemDeleteSource_Click");
            Assert.Equal(0, FredaLibrary.CountSource("single"));

            r = new FormLibraryRemove(new Form());
            r.listBoxSources.Items.Add("double");
            r.listBoxSources.SelectedIndex = 0;
            AnswerMessageBox("No");
            Call(r, "menuItemDeleteSource_Click");
            // Answering No keeps both books.
            Assert.Equal(2, FredaLibrary.CountSource("double"));
            AnswerMessageBox("Yes");
            Call(r, "menuItemDeleteSource_Click");
            // Yes removes the last two books, leaving the library empty.
            Assert.Equal(0, FredaLibrary.GetRowCount());
        }

        [Fact]
        public void OpenFromLibraryBookshelfWithThumbnailsMostRecentAndCloseAndForget()
        {
            string a = Path.Combine(FredaTestHelper.ProgramFolder, "a.txt");
            string b = Path.Combine(FredaTestHelper.ProgramFolder, "b.txt");
            string cover = Path.Combine(FredaTestHelper.ProgramFolder, "cover.png");
            File.WriteAllText(a, "Book a.");
            File.WriteAllText(b, "Book b.");
            using (var bmp = new Bitmap(20, 30))
            {
                using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.Red);
                bmp.Save(cover, System.Drawing.Imaging.ImageFormat.Png);
            }
            // Only a gets a thumbnail, the 20×30 red PNG. b has none.
            FredaLibrary.Add("file://" + a, "file://" + a, "file://" + cover, "A", "x", "", "s", "en", "");
            FredaLibrary.Add("file://" + b, "file://" + b, "", "B", "x", "", "s", "en", "");
            using (var empty = new FormBookshelf(new Form()))
            {
                // on the empty shelf, End scrolls nothing
                empty.Show();
                // On the empty shelf End must not throw. The using block disposes the form
                // afterwards.
                FredaTestHelper.Call(empty.bookshelfListBox1, "OnKeyDown", new KeyEventArgs(Keys.End));
            }

            // the library hands back the chosen book, which then opens
            var lib = new FormLibrary(new Form());
            lib.Show();
            Get<LibraryListBox>(lib, "libraryListBox1").SelectedIndex = 0;
            Call(lib, "menuItemOpenBook_Click");
            // Position 0 is the book titled "A", and opening it from the menu stores its id in
            // bookId.
            Assert.Equal("file://" + a, lib.bookId);
            Program.Control.OpenBook(lib.bookId);
            Program.Control.OpenBook("file://" + b);
            // Opening b after a makes b the most recent, so it is at shelf position 0.
            Assert.Equal("file://" + b, Bookshelf.GetId(0));

            // the bookshelf lists the most recent first, with the thumbnail or the light grey box
            var shelf = new FormBookshelf(new Form());
            shelf.Show();
            Assert.Equal(new[] { "file://" + b, "file://" + a }, shelf.bookshelfListBox1.RowsToDisplay.ToArray());
            using (var shot = new Bitmap(shelf.bookshelfListBox1.Width, shelf.bookshelfListBox1.Height))
            {
                shelf.bookshelfListBox1.DrawToBitmap(shot, new Rectangle(0, 0, shot.Width, shot.Height));
                int rowHeight = (int)typeof(BookshelfListBox).GetProperty("ItemHeight", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shelf.bookshelfListBox1);
                // Samples x=10 half a row down, offset by 2 px. The first row is b with no
                // thumbnail, drawn as a light grey box. The second row is a with its red
                // thumbnail.
                Color first = shot.GetPixel(10, 2 + rowHeight / 2);
                Color second = shot.GetPixel(10, 2 + rowHeight + rowHeight / 2);
                Assert.Equal(Color.LightGray.ToArgb(), first.ToArgb());
                Assert.True(second.R > 200 && second.G < 60, "thumbnail drawn: " + second);
            }
            shelf.bookshelfListBox1.SelectedIndex = 1;
            FredaTestHelper.Call(shelf.bookshelfListBox1, "OnKeyDown", new KeyEventArgs(Keys.Up));
            Assert.Equal(0, shelf.bookshelfListBox1.SelectedIndex);
            // Up from 1 goes to 0, and Down goes back to 1, which is a.
            FredaTestHelper.Call(shelf.bookshelfListBox1, "OnKeyDown", new KeyEventArgs(Keys.Down));
            Call(shelf, "menuItemOpenBook_Click");
            Assert.Equal("file://" + a, shelf.bookId);

            // most recent, then close and forget
            Program.Control.OpenMostRecentBook();
            Assert.Equal("file://" + b, (string)Program.Control.GetSettingValue("bookname"));
            // Closing and forgetting empties "bookname" and takes b off the shelf. After the
            // reload only a is left.
            Program.Control.CloseAndForgetBook();
            Assert.Equal("", (string)Program.Control.GetSettingValue("bookname"));
            Reload();
            Assert.Equal(1, Bookshelf.numEntries);
            Assert.Equal("file://" + a, Bookshelf.GetId(0));
        }
    }
}
