/*
 * Each test builds its own input (an EPUB from MakeEpub, an HTML or text file, or the library's
 * test books), opens it through Program.Control and checks the resulting state of Program.Book.
 * Loading and pagination finish later, so Open and the WaitFor polls hold each test until the book
 * is ready. Paint and Mouse call the display's handlers by name through Call, so no real window
 * events are needed. Find, FindImage and TextAt turn words into indexes and back, while HasPixel
 * and OpenCount inspect rendered bitmaps and the process's open files. The tests share the static
 * Program objects, and xUnit runs the tests of one collection one after another.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Freda2;
using Freda2.CSS;
using Ionic.Zip;
using Xunit;
using static Tests.Freda2.FredaTestHelper;
using static Tests.Freda2.CommandTests;

namespace Tests.Freda2
{
    // Reading books the tests make: an EPUB (style sheet, image, contents, links), an HTML file, a
    // text file and the test books, through the display's handlers, FredaControl's commands and
    // FredaBook's page queries.
    [Collection("Freda2")]
    public class BookTests
    {
        /// <summary>
        /// Returns the empty string, without calling GetWord, when wr.w is at or past the chapter's
        /// word count.
        /// </summary>
        static string TextAt(WordRef wr)
        {
            Chapter c = Program.Book.chapters[wr.c];
            return wr.w < c.WordCount() ? c.GetWord(wr.w).s : "";
        }

        /// <summary>
        /// Scans the chapter in order and returns the index of the first word whose text matches
        /// exactly, or -1 if there is none.
        /// </summary>
        static int Find(int ch, string text)
        {
            Chapter c = Program.Book.chapters[ch];
            for (int w = 0; w < c.WordCount(); w++)
                if (c.GetWord(w).s == text) return w;
            return -1;
        }

        /// <summary>
        /// An image word carries a file path in s; the one ending in pic.png is the EPUB's picture.
        /// </summary>
        static int FindImage(int ch)
        {
            Chapter c = Program.Book.chapters[ch];
            for (int w = 0; w < c.WordCount(); w++)
                if (c.GetWord(w).isImage && c.GetWord(w).s.EndsWith("pic.png")) return w;
            return -1;
        }

        // Opens the book and waits until every chapter is paginated.
        static void Open(string uri)
        {
            Program.Control.OpenBookURI(uri);
            // WaitFor polls until all three conditions hold, so the assertions that follow never
            // see a book that is half loaded.
            WaitFor(() => !Program.Book.bookIsLoading && Program.Book.NumPagesInBook() != -1 && !Program.Book.position.isInvalid);
        }

        // Paints the display once, as a repaint does (so it knows whether the pages around are there).
        static void Paint()
        {
            // Each paint goes into a throwaway bitmap the size of the display's client area, with
            // a PaintEventArgs over the whole client rectangle.
            using (Bitmap b = new Bitmap(Program.Display.ClientSize.Width, Program.Display.ClientSize.Height))
            using (Graphics g = Graphics.FromImage(b))
            {
                for (int i = 0; i < 2; i++)
                    Call(Program.Display, "FredaDisplay_Paint", Program.Display, new PaintEventArgs(g, Program.Display.ClientRectangle));
            }
            // The final paint comes only after NumPagesInBook is no longer -1, so it draws against
            // the finished page count.
            WaitFor(() => Program.Book.NumPagesInBook() != -1);
            using (Bitmap b = new Bitmap(Program.Display.ClientSize.Width, Program.Display.ClientSize.Height))
            using (Graphics g = Graphics.FromImage(b))
                Call(Program.Display, "FredaDisplay_Paint", Program.Display, new PaintEventArgs(g, Program.Display.ClientRectangle));
        }

        /// <summary>
        /// Sends one left-button click at (x, y) to the named handler; the swipe test chains
        /// MouseDown, MouseMove and MouseUp through it.
        /// </summary>
        static void Mouse(string handler, int x, int y)
        {
            Call(Program.Display, handler, Program.Display, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        // Two chapters: the first with a heading, a class made bold and centred by the style sheet,
        // a link to the notes of the second and one to the web, an image and 600 words. The first
        // entry of the contents has a good sub-entry, then one without playOrder.
        internal static string MakeEpub(string webLink)
        {
            // Every call writes to this same path in the program folder.
            string path = Path.Combine(FredaTestHelper.ProgramFolder, "sample.epub");
            byte[] png;
            // This is a 60 by 40 orange PNG; the first test looks for orange pixels inside the
            // image's box to show that it was drawn.
            using (Bitmap bmp = new Bitmap(60, 40))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.Orange);
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                png = ms.ToArray();
            }
            StringBuilder many = new StringBuilder();
            // The 600 words, word1 to word600, make both chapters long enough for several pages;
            // the page-turn test needs at least two pages in the first chapter.
            for (int i = 1; i <= 600; i++) many.Append("word" + i + " ");
            using (ZipFile z = new ZipFile())
            {
                // The mimetype entry is added first, because the EPUB container format expects it
                // to be the first entry in the archive.
                z.AddEntry("mimetype", "application/epub+zip");
                // container.xml points to OEBPS/content.opf, whose dc:identifier sample-1 becomes
                // the book id that the first test checks.
                z.AddEntry("META-INF/container.xml", "<?xml version=\"1.0\"?><container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>");
                z.AddEntry("OEBPS/content.opf", "<?xml version=\"1.0\" encoding=\"utf-8\"?><package xmlns=\"http://www.idpf.org/2007/opf\" unique-identifier=\"bookid\" version=\"2.0\">"
                    + "<metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title>Sample</dc:title><dc:creator>Ann Author</dc:creator><dc:identifier id=\"bookid\">sample-1</dc:identifier><dc:language>en</dc:language></metadata>"
                    + "<manifest><item id=\"ncx\" href=\"toc.ncx\" media-type=\"application/x-dtbncx+xml\"/><item id=\"css\" href=\"style.css\" media-type=\"text/css\"/><item id=\"pic\" href=\"pic.png\" media-type=\"image/png\"/>"
                    + "<item id=\"ch1\" href=\"chap1.html\" media-type=\"application/xhtml+xml\"/><item id=\"ch2\" href=\"chap2.html\" media-type=\"application/xhtml+xml\"/></manifest>"
                    + "<spine toc=\"ncx\"><itemref idref=\"ch1\"/><itemref idref=\"ch2\"/></spine></package>");
                // The navMap has two top-level points, Start and Notes. Start holds the
                // sub-entries Loud and n1b, and n1b has neither a label nor a playOrder. Notes
                // points at the notes fragment of chapter 2.
                z.AddEntry("OEBPS/toc.ncx", "<?xml version=\"1.0\" encoding=\"utf-8\"?><ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\" version=\"2005-1\"><head></head><docTitle><text>Sample</text></docTitle><navMap>"
                    + "<navPoint id=\"n1\" playOrder=\"1\"><navLabel><text>Start</text></navLabel><content src=\"chap1.html\"/>"
                    + "<navPoint id=\"n1a\" playOrder=\"2\"><navLabel><text>Loud</text></navLabel><content src=\"chap1.html\"/></navPoint><navPoint id=\"n1b\"><content src=\"chap1.html\"/></navPoint></navPoint>"
                    + "<navPoint id=\"n2\" playOrder=\"3\"><navLabel><text>Notes</text></navLabel><content src=\"chap2.html#notes\"/></navPoint></navMap></ncx>");
                // Before reaching the rule for .shout and .loud, the parser must get past a
                // comment, an h1 rule and a print-only @media block.
                z.AddEntry("OEBPS/style.css", "/* style */ @media print { p { color: red } } h1 { margin-bottom: 1em } .shout, .loud { font-weight: bold; text-align: center; }");
                z.AddEntry("OEBPS/pic.png", png);
                // Go back is expected to land on Chapter, the first word. The centring check uses
                // Loud and words, which together fill the shout paragraph's line.
                z.AddEntry("OEBPS/chap1.html", "<html><head><link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\"/></head><body><h1>Chapter One</h1>"
                    + "<p class=\"shout\">Loud words</p><p>A <a href=\"chap2.html#notes\">notelink</a> and a <a href=\"" + webLink + "\">weblink</a>.</p>"
                    + "<p><img src=\"pic.png\"/></p><p>" + many + "</p></body></html>");
                // The notes paragraph follows the 600 words, so the link target lies on a later
                // page of the second chapter (index 1).
                z.AddEntry("OEBPS/chap2.html", "<html><head></head><body><h1>Chapter Two</h1><p>" + many + "</p><p id=\"notes\">Notes here.</p></body></html>");
                z.Save(path);
            }
            return path;
        }

        // A web server on this machine that serves one page.
        static string ServeWebPage(string html)
        {
            // Binding to port 0 lets the system pick a free port, which is read and released at
            // once so that HttpListener can take it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Thread t = new Thread(() =>
            {
                // Every request, whatever its path, gets the same page. The loop lasts as long as
                // the process, and IsBackground keeps the thread from holding the test run open.
                while (true)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(html);
                    ctx.Response.ContentType = "text/html";
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            });
            t.IsBackground = true;
            t.Start();
            // The /web.html path only gives the link a target; the prefix matches any path under
            // the root.
            return "http://127.0.0.1:" + port + "/web.html";
        }

        [DllImport("libc")]
        static extern int readlink(string path, byte[] target, int size);

        // How many times this process has the file open, from /proc/self/fd.
        static int OpenCount(string file)
        {
            // Every entry in /proc/self/fd is a symbolic link to a file this process has open, so
            // the count works only where /proc exists, as on Linux.
            int n = 0;
            byte[] target = new byte[4096];
            foreach (string fd in Directory.GetFileSystemEntries("/proc/self/fd"))
            {
                // readlink writes the target without a terminating zero and returns its length, or
                // -1 on failure. Only the returned number of bytes is decoded, and a failure is
                // skipped.
                int length = readlink(fd, target, target.Length);
                if (length > 0 && Encoding.UTF8.GetString(target, 0, length) == file) n++;
            }
            return n;
        }

        /// <summary>
        /// Scans the box, clipped to the bitmap's bounds, for a pixel whose ARGB value equals c
        /// exactly; a near colour does not count.
        /// </summary>
        static bool HasPixel(Bitmap page, Rectangle box, Color c)
        {
            for (int x = Math.Max(0, box.Left); x < Math.Min(page.Width, box.Right); x++)
                for (int y = Math.Max(0, box.Top); y < Math.Min(page.Height, box.Bottom); y++)
                    if (page.GetPixel(x, y).ToArgb() == c.ToArgb()) return true;
            return false;
        }

        [Fact]
        public void EpubPageShowsStyledWordsImageAndLinksThatAreFollowed()
        {
            FredaTestHelper.Start();
            string web = ServeWebPage("<html><body><p>Served from here.</p></body></html>");
            string uri = "file://" + MakeEpub(web);
            Open(uri);
            Paint();
            // a chapter read (again) from the book leaves the book closed
            Call(Program.Book, "LoadEpubChapterFromArchive", 1, "sample-1");
            Assert.Equal(0, OpenCount(uri.Substring(7)));

            // the book is kept in the library and on the bookshelf under its EPUB identifier
            Assert.Equal("sample-1", (string)Program.Control.GetSettingValue("bookname"));
            Assert.Equal("sample-1", FredaLibrary.BookIdForURI(uri));
            Assert.Equal(1, FredaLibrary.GetRowCount());
            Assert.Equal("sample-1", Bookshelf.GetId(0));
            Assert.Equal(1, Bookshelf.numEntries);

            // the style sheet's class rule reaches the words; the image and the contents are there
            Word loud = Program.Book.chapters[0].GetWord(Find(0, "Loud"));
            // Loud gets bold and centred only through the .shout class rule in style.css, because
            // its paragraph has no inline style.
            Assert.True(loud.bold);
            Assert.Equal(Word.Alignment.Center, loud.align);
            // The image word's s must name a file that exists on disk.
            Assert.True(File.Exists(Program.Book.chapters[0].GetWord(FindImage(0)).s));
            Assert.Equal(2, Program.Book.toc.entries.Count);
            Assert.Equal("Loud", Program.Book.toc.entries[0].subEntries.entries[0].text);

            // the page is drawn where GetWordAt finds the words: the link in the link colour
            WordRef link = new WordRef(0, Find(0, "notelink"));
            // The same box is used for the pixel check, for GetWordAt and for the tap below, which
            // ties drawing, hit testing and tapping together.
            Rectangle box = Program.Book.GetWordCoordinates(link);
            bool ok = false;
            using (Bitmap page = Program.Book.RenderPage(Program.Book.position, ref ok))
            {
                // RenderPage reports through its ref parameter whether the page was drawn; the
                // page must be as wide as the screenwidth setting.
                Assert.True(ok);
                Assert.Equal((int)Program.Control.GetSettingValue("screenwidth"), page.Width);
                // The colours come from the settings, so the checks follow whatever hrefcolor and
                // fgcolor are set to.
                Assert.True(HasPixel(page, box, (Color)Program.Control.GetSettingValue("hrefcolor")), "link drawn in " + box);
                Assert.True(HasPixel(page, Program.Book.GetWordCoordinates(new WordRef(0, Find(0, "Loud"))), (Color)Program.Control.GetSettingValue("fgcolor")));
                Rectangle imageBox = Program.Book.GetWordCoordinates(new WordRef(0, FindImage(0)));
                Assert.True(HasPixel(page, imageBox, Color.Orange), "image drawn in " + imageBox);
            }
            // the centred line is as far from the right edge as from the left
            int left = Program.Book.GetWordCoordinates(new WordRef(0, Find(0, "Loud"))).Left;
            int right = Program.Book.GetWordCoordinates(new WordRef(0, Find(0, "words"))).Right;
            // The left margin minus the right margin must lie within one pixel either way. For
            // example, a width of 240 with Loud at 80 and words ending at 160 gives 80 - (240 -
            // 160) = 0.
            Assert.InRange(left - ((int)Program.Control.GetSettingValue("screenwidth") - right), -1, 1);
            // Hit testing at the centre of the drawn box must find the link word and its href.
            WordDetails wd = Program.Book.GetWordAt(box.X + box.Width / 2, box.Y + box.Height / 2);
            Assert.True(wd.isHref);
            Assert.Equal("chap2.html#notes", wd.associatedLabel);

            // a tap on the link goes to the notes in the other chapter; go back returns
            Tap(box.X + box.Width / 2, box.Y + box.Height / 2);
            // The tap followed chap2.html#notes to Notes in chapter 1, and GoBack returns to the
            // position before the tap, where the first word is Chapter.
            Assert.Equal("Notes", TextAt(Program.Book.position));
            Program.Control.UIAction(FredaControl.Command.GoBack, null);
            Assert.Equal("Chapter", TextAt(Program.Book.position));

            // a tap on the web link opens the page the local server gives
            Rectangle webBox = Program.Book.GetWordCoordinates(new WordRef(0, Find(0, "weblink")));
            Tap(webBox.X + webBox.Width / 2, webBox.Y + webBox.Height / 2);
            // The web page loads later, so the test polls until the first word read is Served,
            // from the local server's page.
            WaitFor(() => TextAt(Program.Book.position) == "Served");
        }

        [Fact]
        public void PagesTurnByTapKeySwipeAndCommandsAcrossChapters()
        {
            FredaTestHelper.Start();
            // Nothing listens at this web link's address, and this test never taps it.
            Open("file://" + MakeEpub("http://127.0.0.1/"));
            Paint();
            int w = Program.Display.ClientSize.Width, h = Program.Display.ClientSize.Height;
            int pagesInFirst = Program.Book.NumPagesInChapter(0);
            Assert.True(pagesInFirst >= 2);

            // tap on the right edge, arrow key, swipe to the left (with the animated turn)
            Assert.True((bool)Program.Control.GetSettingValue("animatescrolling"));
            // The animation setting is on, so the turns below also go through the animated turn. A
            // tap three pixels from the right edge turns from page 0 to page 1.
            Tap(w - 3, h / 2);
            Assert.Equal(1, Program.Book.PageNumberForWord(Program.Book.position, false));
            Paint();
            // The display is painted again before each turn, as it is after the tap above; the
            // left arrow key turns back to page 0.
            Call(Program.Display, "FredaDisplay_KeyDown", Program.Display, new KeyEventArgs(Keys.Left));
            Assert.Equal(0, Program.Book.PageNumberForWord(Program.Book.position, false));
            Paint();
            Mouse("FredaDisplay_MouseDown", w - 20, h / 2);
            // The drag moves left in 40-pixel steps from w - 40 and is released at x = 20; a
            // leftward swipe turns forward to page 1.
            for (int x = w - 40; x > 20; x -= 40) Mouse("FredaDisplay_MouseMove", x, h / 2);
            Mouse("FredaDisplay_MouseUp", 20, h / 2);
            Assert.Equal(1, Program.Book.PageNumberForWord(Program.Book.position, false));

            // the page after the last of a chapter is the first of the next, and back again
            for (int p = 1; p < pagesInFirst; p++) Program.Control.UIAction(FredaControl.Command.PageForward, null);
            // Starting on page 1, pagesInFirst - 1 forward turns go past the last page of chapter
            // 0. With three pages, page 1 goes to 2 and then to the first page of chapter 1, whose
            // first word is Chapter.
            Assert.Equal(1, Program.Book.position.c);
            Assert.Equal("Chapter", TextAt(Program.Book.position));
            Program.Control.UIAction(FredaControl.Command.PageBackward, null);
            Assert.Equal(0, Program.Book.position.c);
            // The same word yields pagesInFirst - 1 with false and pagesInFirst with true, for
            // example 2 and 3 for a three-page chapter.
            Assert.Equal(pagesInFirst - 1, Program.Book.PageNumberForWord(Program.Book.position, false));
            Assert.Equal(pagesInFirst, Program.Book.PageNumberForWord(Program.Book.position, true));

            // chapter forward and back
            Program.Control.UIAction(FredaControl.Command.ChapterBackward, null);
            // Going back from the last page of chapter 0 and then forward must land on chapter 1,
            // word 0, so a chapter-forward step lands on the chapter's first word.
            Program.Control.UIAction(FredaControl.Command.ChapterForward, null);
            Assert.Equal(1, Program.Book.position.c);
            Assert.Equal(0, Program.Book.position.w);
            Program.Control.UIAction(FredaControl.Command.ChapterBackward, null);
            Assert.Equal(0, Program.Book.position.c);

            // closing the book leaves no book
            Program.Control.UIAction(FredaControl.Command.CloseBook, null);
            // Once the book is closed, RenderPage gives null instead of a bitmap.
            Assert.True(Program.Book.noBook);
            bool ok = true;
            Assert.Null(Program.Book.RenderPage(Program.Book.position, ref ok));
        }

        [Fact]
        public void FontSizeStepsWithinItsLimitsAndRepaginates()
        {
            FredaTestHelper.Start();
            Open("file://" + MakeEpub("http://127.0.0.1/"));
            // The page count and the first word of page 1 are taken at the starting size, to
            // compare with after the change.
            int pages = Program.Book.NumPagesInBook();
            WordRef second = Program.Book.FirstWordOnPage(0, 1);

            int size = (int)Program.Control.GetSettingValue("fontsize");
            // FontSize with 6 is a step relative to the current size. The change repaginates the
            // book, which is why the test waits for NumPagesInBook again.
            Program.Control.UIAction(FredaControl.Command.FontSize, 6);
            Assert.Equal(size + 6, (int)Program.Control.GetSettingValue("fontsize"));
            WaitFor(() => Program.Book.NumPagesInBook() != -1);
            Assert.True(Program.Book.NumPagesInBook() > pages);
            WordRef secondNow = Program.Book.FirstWordOnPage(0, 1);
            // Larger type fits fewer words on page 0, so page 1 starts at an earlier word.
            Assert.True(secondNow.w < second.w);
            // the first word of a page follows the last word of the page before
            Assert.Equal(0, Program.Book.PageNumberForWord(new WordRef(0, secondNow.w - 1), false));
            Assert.Equal(1, Program.Book.PageNumberForWord(secondNow, false));

            // a step past the largest size is refused
            int max = (int)Program.Control.GetSettingMaxValue("fontsize");
            // ApplySetting sets the size straight to the maximum. From there, +1 leaves the value
            // unchanged while -1 gives max - 1, so only the upper bound stops a step.
            Program.Control.ApplySetting("fontsize", max);
            Program.Control.UIAction(FredaControl.Command.FontSize, 1);
            Assert.Equal(max, (int)Program.Control.GetSettingValue("fontsize"));
            Program.Control.UIAction(FredaControl.Command.FontSize, -1);
            Assert.Equal(max - 1, (int)Program.Control.GetSettingValue("fontsize"));
        }

        [Fact]
        public void HrefsResolveToLabelsInOtherChaptersOrNothing()
        {
            FredaTestHelper.Start();
            Open("file://" + MakeEpub("http://127.0.0.1/"));
            // notes is the index of Notes in chapter 1, the word that the notes id marks.
            int notes = Find(1, "Notes");

            // The second argument is the chapter the href is read from, and a file name followed
            // by a fragment points at a label in another chapter.
            FredaLabel label = Program.Book.HrefToLabel("chap2.html#notes", 0);
            Assert.False(label.wr.isInvalid || label.wr.isTBD);
            Assert.Equal(1, label.wr.c);
            Assert.Equal(notes, label.wr.w);
            // A bare fragment is looked up in the given chapter, here chapter 1 itself, and a file
            // name alone gives that chapter's word 0.
            Assert.Equal(notes, Program.Book.HrefToLabel("#notes", 1).wr.w);
            Assert.Equal(0, Program.Book.HrefToLabel("chap2.html", 0).wr.w);
            // An unknown fragment or an unknown file gives an invalid position.
            Assert.True(Program.Book.HrefToLabel("chap2.html#nowhere", 0).wr.isInvalid);
            Assert.True(Program.Book.HrefToLabel("missing.html#notes", 0).wr.isInvalid);

            // the test books: a link into chapter 19 is followed (later, while that chapter loads)
            FredaTestHelper.Start();
            // Start runs again before the test books. The freda:test-novel name and the
            // test-chapter-19.freda file belong to the books that AddTestBooks adds.
            FredaLibrary.AddTestBooks();
            Program.Control.OpenBook("freda:test-novel");
            WaitFor(() => !Program.Book.bookIsLoading && Program.Book.ReadyToRenderChapter(0));
            Program.Control.UIAction(FredaControl.Command.GoTo, "test-chapter-19.freda#laborum");
            // The target chapter may not be ready when GoTo runs, so the test polls until the
            // position reaches chapter 19, word 1, the word labelled laborum.
            WaitFor(() => Program.Book.position.c == 19 && Program.Book.position.w == 1);
            Assert.Equal("Arbeit", TextAt(Program.Book.position));
        }

        [Fact]
        public void HtmlAndTextFilesOpenFromPathAndUri()
        {
            FredaTestHelper.Start();
            string html = Path.Combine(FredaTestHelper.ProgramFolder, "page.html");
            File.WriteAllText(html, "<html><body><h1>Plain Page</h1><p>Some <b>bold</b> text.</p><p style=\"font-weight: bold\">Heavy</p>"
                + "<p style=\"font-style : italic;\">Slanted</p><p>Mr.&nbsp;Smith</p><p dir=\"rtl\">Right to left</p></body></html>");
            Open("file://" + html);
            Assert.Equal("Plain", TextAt(Program.Book.position));
            // The words run Plain, Page, Some, bold, so index 3 is the word inside the b tag.
            Assert.True(Program.Book.chapters[0].GetWord(3).bold);
            // inline styles, a no-break space between two words, and a right-to-left paragraph
            // mirrored within the page: its first word ends where a left-to-right line starts
            Assert.True(Program.Book.chapters[0].GetWord(Find(0, "Heavy")).bold);
            Assert.True(Program.Book.chapters[0].GetWord(Find(0, "Slanted")).italic);
            // The no-break space still separates Mr. and Smith into two words, with Smith right
            // after Mr.
            Assert.Equal("Smith", TextAt(new WordRef(0, Find(0, "Mr.") + 1)));
            int width = (int)Program.Control.GetSettingValue("screenwidth");
            // Mirroring is checked as Right's right edge being equal to the width minus Some's
            // left edge. For example, a width of 240 with Some at 8 puts Right's right edge at
            // 232.
            Assert.Equal(width - Program.Book.GetWordCoordinates(new WordRef(0, Find(0, "Some"))).Left,
                Program.Book.GetWordCoordinates(new WordRef(0, Find(0, "Right"))).Right);

            // an XML declaration naming an encoding this runtime does not know is read in the default one
            string odd = Path.Combine(FredaTestHelper.ProgramFolder, "odd.html");
            // WithModal closes the form that appears while this page opens, so Open can return;
            // the text is still read.
            File.WriteAllText(odd, "<?xml version=\"1.0\" encoding=\"x-unknown\"?><html><body><p>Odd page</p></body></html>");
            WithModal<Form>(f => f.Close(), () => Open("file://" + odd), "MessageBox");
            Assert.Equal("Odd", TextAt(Program.Book.position));
            // a page that is not there gives the empty book
            Program.Control.OpenBookURI("file://" + Path.Combine(FredaTestHelper.ProgramFolder, "nosuch.html"));
            // Open's wait is not used here because a missing file never gives a valid position, so
            // the test waits for noBook instead.
            WaitFor(() => Program.Book.noBook);

            string txt = Path.Combine(FredaTestHelper.ProgramFolder, "story.txt");
            File.WriteAllText(txt, "Once upon a time.\n\nThe end.\n");
            Open(new Uri(txt).AbsoluteUri);
            Assert.Equal("Once", TextAt(Program.Book.position));
            // The blank line and two short sentences fit on a single page.
            Assert.Equal(1, Program.Book.NumPagesInBook());
        }

        [Fact]
        public void StyleSheetParserReadsRulesUnitsAndSkipsWhatItCannotUse()
        {
            // The input mixes things the parser has to pass over: an @import, a rule inside a
            // comment, an @media block, a descendant selector, a pseudo-class and !important.
            CSSParser parser = new CSSParser();
            parser.ParseText("@import url(\"x.css\"); /* a, b { font-weight: bold } */ @media print { p { color: red } }\n"
                + "H1 , p.note { margin-left: 1.5em; font-family: \"Times New Roman\", serif; text-align: center !important }\n"
                + "div p, a:hover, #top { font-style: italic; margin-top: 20px }");
            // Only the two plain rule sets remain: H1 with p.note, and div p with a:hover and
            // #top.
            Assert.Equal(2, parser.CSSDocument.RuleSets.Count);
            Declaration margin = parser.CSSDocument.RuleSets[0].Declarations[0];
            Assert.Equal("margin-left", margin.Name);
            // 1.5em is split into the value 1.5 and the unit EM, and the quoted family name loses
            // its quotes.
            Assert.Equal("1.5", margin.Expression.Terms[0].Value);
            Assert.Equal(Unit.EM, margin.Expression.Terms[0].Unit);
            Assert.Equal("Times New Roman", parser.CSSDocument.RuleSets[0].Declarations[1].Expression.Terms[0].Value);

            // The conversion makes one entry per usable selector. H1 becomes h1, p.note becomes
            // element p with class note, and from the third set only #top is kept, which gives 3
            // entries because div p and a:hover are dropped.
            var trivial = parser.CSSDocument.ConvertToTrivialDeclarations();
            Assert.Equal(3, trivial.Count);
            Assert.Equal("h1", trivial[0].selector.elementName);
            Assert.Equal("p", trivial[1].selector.elementName);
            Assert.Equal("note", trivial[1].selector.childClass);
            Assert.Equal(Word.Alignment.Center, trivial[1].attributes.align);
            // margin-left 1.5em maps to MarginSize.Small, and !important does not stop text-align:
            // center from applying.
            Assert.Equal(Word.MarginSize.Small, trivial[1].attributes.indentLeft);
            Assert.Equal("top", trivial[2].selector.elementId);
            Assert.True(trivial[2].attributes.isItalic == true);
        }
    }
}
