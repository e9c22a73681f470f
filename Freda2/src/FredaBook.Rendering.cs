using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;

namespace Freda2
{
    // Drawing the pages that PaginateChapter laid out, and answering questions about that layout.
    // Called from the UI thread: a chapter lock is waited for only briefly (the worker's checks of
    // a chapter are quick, loading one is not), and a chapter that is busy or not ready gives
    // null / -1 / TBD, so the display simply asks again later.
    public partial class FredaBook
    {
        private const int LockWait = 100; // ms

        // true while no book is open
        public bool noBook
        {
            get { return String.IsNullOrEmpty((string)_mTargetSettings["bookname"].value); }
        }

        // true while the book named in the settings is not yet the one loaded
        public bool bookIsLoading
        {
            get
            {
                if (noBook) return false;
                Settings done = _mLoadBookSettingsLastDone;
                return done.Empty() || (string)done["bookname"].value != (string)_mTargetSettings["bookname"].value;
            }
        }

        // The whole page that holds wr, as a new bitmap the caller owns. Null while the chapter
        // isn't ready; renderedCorrectly is false when wr names no page at all.
        public Bitmap RenderPage(WordRef wr, ref bool renderedCorrectly)
        {
            renderedCorrectly = !wr.isInvalid;
            if (wr.isInvalid || wr.isTBD || noBook) return null;
            List<Chapter> chs = chapters;
            List<BookLock> locks = chapterLocks;
            if (wr.c < 0 || wr.c >= chs.Count || wr.c >= locks.Count)
            {
                renderedCorrectly = false;
                return null;
            }
            if (!Monitor.TryEnter(locks[wr.c], LockWait)) return null;
            try
            {
                if (!ReadyToRenderChapter(wr.c)) return null;
                Chapter chap = chs[wr.c];
                int pg = chap.PageNumberForWord(wr.w);
                if (pg == -1)
                {
                    renderedCorrectly = false;
                    return null;
                }

                List<PlacedWord> placed = PlaceWordsOnPage(chap, pg);
                List<int> bookmarked = new List<int>();
                List<int> found = new List<int>();
                string marks = "";
                foreach (PlacedWord p in placed)
                {
                    if (BookmarkAt(wr.c, p.w) != null) { bookmarked.Add(p.w); marks += "b" + p.w; }
                    if (IsFoundWord(wr.c, p.w)) { found.Add(p.w); marks += "f" + p.w; }
                }
                string pageNumber = "";
                if ((bool)_mTargetSettings["showpagenumber"].value)
                {
                    int bookPages = NumPagesInBook();
                    if (bookPages == -1)
                        pageNumber = (pg + 1).ToString() + " / " + chap.pagesFirstLines.Count.ToString();
                    else
                        pageNumber = PageNumberForWord(wr, true).ToString() + " / " + bookPages.ToString();
                }
                string key = pg.ToString() + "|" + ((Color)_mTargetSettings["fgcolor"].value).ToArgb() + "|"
                    + ((Color)_mTargetSettings["bgcolor"].value).ToArgb() + "|" + ((Color)_mTargetSettings["hrefcolor"].value).ToArgb() + "|"
                    + (string)_mTargetSettings["texture"].value + "|" + _mTargetSettings["forceworddirection"].value.ToString() + "|"
                    + pageNumber + "|" + marks;

                Bitmap page = _mRenderCache.Get(chap.lines, key);
                if (page == null)
                {
                    page = DrawPage(chap, placed, pageNumber, bookmarked, found);
                    _mRenderCache.Add(chap.lines, key, page);
                }
                return page;
            }
            finally
            {
                Monitor.Exit(locks[wr.c]);
            }
        }

        // The word drawn at (x, y) on the current page, or null.
        public WordDetails GetWordAt(int x, int y)
        {
            WordRef pos = position;
            WordDetails wd = null;
            UsePage(pos, delegate(Chapter chap, List<PlacedWord> placed)
            {
                foreach (PlacedWord p in placed)
                {
                    if (!p.box.Contains(x, y)) continue;
                    Word word = chap.GetWord(p.w);
                    Bookmark bm = BookmarkAt(pos.c, p.w);
                    wd = new WordDetails();
                    wd.text = word.s;
                    wd.wr = new WordRef(pos.c, p.w);
                    wd.isImage = word.isImage;
                    wd.isHref = word.anchorHref != "";
                    wd.isBookmark = bm != null;
                    wd.isFoundText = IsFoundWord(pos.c, p.w);
                    wd.associatedLabel = wd.isHref ? word.anchorHref : (bm != null ? bm.annotation : "");
                    return;
                }
            });
            return wd;
        }

        public String GetWordText(WordRef wr)
        {
            List<Chapter> chs = chapters;
            List<BookLock> locks = chapterLocks;
            if (wr == null || wr.isInvalid || wr.c < 0 || wr.c >= chs.Count || wr.c >= locks.Count) return "";
            if (!Monitor.TryEnter(locks[wr.c], LockWait)) return "";
            try
            {
                if (wr.w < 0 || wr.w >= chs[wr.c].WordCount()) return "";
                Word word = chs[wr.c].GetWord(wr.w);
                // a marker (paragraph break, margin, direction change) has no text
                return word.isImage && (word.s == "parabreak" || word.s.StartsWith("margin") || word.s.StartsWith("direction-")) ? "" : word.s;
            }
            finally
            {
                Monitor.Exit(locks[wr.c]);
            }
        }

        // Where the word is drawn on its page (a marker: where it falls in its line, with no width).
        public Rectangle GetWordCoordinates(WordRef wr)
        {
            Rectangle rect = Rectangle.Empty;
            UsePage(wr, delegate(Chapter chap, List<PlacedWord> placed)
            {
                foreach (PlacedWord p in placed)
                    if (p.w == wr.w) rect = Rectangle.Round(p.box);
            }, true);
            return rect;
        }

        // -1 until every chapter is paginated
        public int NumPagesInBook()
        {
            List<Chapter> chs = chapters;
            if (noBook || chs.Count == 0) return -1;
            int total = 0;
            for (int c = 0; c < chs.Count; c++)
            {
                if (!ChapterReadyNow(c)) return -1;
                total += NumPagesInChapter(c);
            }
            return total;
        }

        public int NumPagesInChapter(int ch)
        {
            List<Chapter> chs = chapters;
            if (ch < 0 || ch >= chs.Count || chs[ch].pagesFirstLines == null) return 0;
            return chs[ch].pagesFirstLines.Count;
        }

        public WordRef FirstWordOnPage(int ch, int page)
        {
            List<Chapter> chs = chapters;
            if (ch < 0 || ch >= chs.Count || page < 0) return new WordRef(WordRefValidity.Invalid);
            int w = chs[ch].FirstWordOnPage(page);
            if (w == -1) return new WordRef(WordRefValidity.Invalid);
            return new WordRef(ch, w);
        }

        // wholeBook false: the page within the chapter, from 0; true: the page within the book,
        // from 1. -1 while unknown.
        public int PageNumberForWord(WordRef wr, bool wholeBook)
        {
            List<Chapter> chs = chapters;
            if (wr == null || wr.isInvalid || wr.isTBD || wr.c < 0 || wr.c >= chs.Count) return -1;
            if (!ChapterReadyNow(wr.c)) return -1;
            int pg = chs[wr.c].PageNumberForWord(wr.w);
            if (!wholeBook || pg == -1) return pg;
            for (int c = 0; c < wr.c; c++)
            {
                if (!ChapterReadyNow(c)) return -1;
                pg += NumPagesInChapter(c);
            }
            return pg + 1;
        }

        // Resolves "file#anchor" (file as the book's links name it, relative to the package, or a
        // chapter id; no file means the current chapter). The label's word is TBD while the
        // target chapter isn't loaded, Invalid when nothing matches.
        public FredaLabel HrefToLabel(String href, int currentChapter)
        {
            string file = href ?? "";
            string anchor = "";
            int hash = file.IndexOf('#');
            if (hash != -1)
            {
                anchor = file.Substring(hash + 1);
                file = file.Substring(0, hash);
            }
            List<Chapter> chs = chapters;
            List<BookLock> locks = chapterLocks;
            int target = (file == "" || file.EndsWith("/")) ? currentChapter : ChapterForFile(chs, file);
            if (target < 0 || target >= chs.Count) return new FredaLabel(anchor, new WordRef(WordRefValidity.Invalid));
            if (anchor == "") return new FredaLabel(anchor, new WordRef(target, 0));

            if (target < locks.Count && Monitor.TryEnter(locks[target], LockWait))
            {
                try
                {
                    if (!ChapterNeedsLoading(target))
                    {
                        foreach (FredaLabel label in chs[target].labels)
                        {
                            if (label.id == anchor)
                                return new FredaLabel(anchor, new WordRef(target, Math.Min(label.wr.w, chs[target].WordCount() - 1)));
                        }
                        return new FredaLabel(anchor, new WordRef(WordRefValidity.Invalid));
                    }
                }
                finally
                {
                    Monitor.Exit(locks[target]);
                }
            }
            return new FredaLabel(anchor, new WordRef(WordRefValidity.TBD, target, 0));
        }

        // The worker goes to the chapter (its top or its last page) once it is ready.
        public void DeferredSetPosition(int chapter, bool goToLastPage)
        {
            _mDeferredTargetLabel = null;
            _mDeferredTargetGoToLastPage = goToLastPage;
            _mDeferredTargetChapter = chapter;
            interruptBackgroundProcessing = true;
            _mBackgroundThreadWakeUpEvent.Set();
        }

        // The worker goes to the label once its chapter is ready.
        public void DeferredSetPosition(FredaLabel label)
        {
            _mDeferredTargetChapter = -1;
            _mDeferredTargetLabel = new FredaLabel(label);
            interruptBackgroundProcessing = true;
            _mBackgroundThreadWakeUpEvent.Set();
        }

        // Draws a title, author or word at (x, y); right-to-left when forced.
        public void DrawWord(Graphics g, String s, Font f, Brush b, float x, float y, Setting.ForceRTL forceRTL, float width)
        {
            if (forceRTL == Setting.ForceRTL.RTL)
            {
                using (StringFormat sf = new StringFormat(StringFormatFlags.DirectionRightToLeft | StringFormatFlags.NoWrap))
                {
                    SizeF size = g.MeasureString(s, f);
                    g.DrawString(s, f, b, new RectangleF(x, y, Math.Max(width, size.Width + 1), size.Height + 1), sf);
                }
            }
            else
            {
                g.DrawString(s, f, b, x, y);
            }
        }

        // A word as it sits on its page: the box it is drawn in, and for a word wider than the
        // line, the rows it is broken into.
        private class PlacedWord
        {
            public int w;
            public RectangleF box;
            public int rows;
            public float rowHeight;
        }

        // The words of page pg, placed from the chapter's lines, word positions and word sizes:
        // lines go down from the page border by their heights (cut to whole pixels, as paginated);
        // words sit on the bottom of their line. Markers (paragraph breaks, margins, direction
        // changes) have no box and are left out, unless withMarkers asks for them: then each gets
        // a box of no width at its start position, the height of its line.
        private List<PlacedWord> PlaceWordsOnPage(Chapter chap, int pg)
        {
            return PlaceWordsOnPage(chap, pg, false);
        }

        private List<PlacedWord> PlaceWordsOnPage(Chapter chap, int pg, bool withMarkers)
        {
            int pageBorderWidth = (int)_mTargetSettings["pageborderwidth"].value;
            float linespacing = (float)_mTargetSettings["linespacing"].value;
            List<PlacedWord> placed = new List<PlacedWord>();
            int firstLine = chap.pagesFirstLines[pg];
            int endLine = (pg + 1 < chap.pagesFirstLines.Count) ? chap.pagesFirstLines[pg + 1] : chap.lines.Count;
            float top = pageBorderWidth;
            for (int li = firstLine; li < endLine; li++)
            {
                Line l = chap.lines[li];
                // when word 0 already had to start a new line, line 0 is an empty placeholder
                if (li == 0 && chap.lines.Count > 1 && chap.lines[1].firstWord == 0) continue;
                for (int w = l.firstWord; w <= l.lastWord && w - l.firstWord < l.wordStartPosition.Count; w++)
                {
                    SizeS size = chap.wordSizes[w];
                    if (size.Width <= 0 || size.Height <= 0)
                    {
                        if (withMarkers)
                            placed.Add(new PlacedWord { w = w, rows = 1, box = new RectangleF(l.wordStartPosition[w - l.firstWord], top, 0, Math.Max(0, l.height)) });
                        continue;
                    }
                    PlacedWord p = new PlacedWord();
                    p.w = w;
                    p.rows = 1;
                    float x = l.wordStartPosition[w - l.firstWord];
                    if (chap.GetWord(w).isImage)
                    {
                        p.rowHeight = size.Height;
                        p.box = new RectangleF(x, top + l.height - size.Height, size.Width, size.Height);
                    }
                    else
                    {
                        p.rowHeight = size.Height * linespacing;
                        float width = size.Width;
                        if (l.availableScreenWidth > 0 && width > l.availableScreenWidth)
                        {
                            // PaginateChapter gave this word a line of rows x row height
                            p.rows = Math.Max(1, (int)Math.Round(l.height / p.rowHeight));
                            width = l.availableScreenWidth;
                        }
                        p.box = new RectangleF(x, top + l.height - p.rows * p.rowHeight, width, p.rows * p.rowHeight);
                    }
                    placed.Add(p);
                }
                top += (int)l.height;
            }
            return placed;
        }

        private Bitmap DrawPage(Chapter chap, List<PlacedWord> placed, string pageNumber, List<int> bookmarked, List<int> found)
        {
            int screenWidth = (int)_mTargetSettings["screenwidth"].value;
            int screenHeight = (int)_mTargetSettings["screenheight"].value;
            int pageBorderWidth = (int)_mTargetSettings["pageborderwidth"].value;
            string fontName = (string)_mTargetSettings["fontname"].value;
            int fontSize = (int)_mTargetSettings["fontsize"].value;
            Color fgcolor = (Color)_mTargetSettings["fgcolor"].value;
            Color bgcolor = (Color)_mTargetSettings["bgcolor"].value;
            Color hrefcolor = (Color)_mTargetSettings["hrefcolor"].value;
            Setting.ForceRTL wordDirection = (Setting.ForceRTL)_mTargetSettings["forceworddirection"].value;

            Bitmap page = new Bitmap(screenWidth, screenHeight);
            using (Graphics g = Graphics.FromImage(page))
            using (Font normalFont = new Font(fontName, fontSize, FontStyle.Regular))
            using (Font boldFont = new Font(fontName, fontSize, FontStyle.Bold))
            using (Font italicFont = new Font(fontName, fontSize, FontStyle.Italic))
            using (Font largeFont = new Font(fontName, 3 + fontSize, FontStyle.Regular))
            using (SolidBrush fg = new SolidBrush(fgcolor))
            using (SolidBrush bg = new SolidBrush(bgcolor))
            using (SolidBrush href = new SolidBrush(hrefcolor))
            using (SolidBrush bookmark = new SolidBrush(Color.FromArgb((fgcolor.R + 3 * bgcolor.R) / 4, (fgcolor.G + 3 * bgcolor.G) / 4, (fgcolor.B + 3 * bgcolor.B) / 4)))
            {
                Bitmap texture = TextureBitmap((string)_mTargetSettings["texture"].value);
                if (texture != null)
                {
                    using (TextureBrush tb = new TextureBrush(texture))
                        g.FillRectangle(tb, 0, 0, screenWidth, screenHeight);
                }
                else
                {
                    g.Clear(bgcolor);
                }

                foreach (PlacedWord p in placed)
                {
                    Word word = chap.GetWord(p.w);
                    SizeS size = chap.wordSizes[p.w];
                    bool isFound = found.Contains(p.w);
                    if (isFound)
                        g.FillRectangle(fg, p.box);
                    else if (bookmarked.Contains(p.w))
                        g.FillRectangle(bookmark, p.box);

                    if (word.isImage)
                    {
                        DrawImageWord(g, word.s, p.box);
                        continue;
                    }

                    // the same choice of font as MeasureChapter made
                    Font f = word.italic ? italicFont : word.large ? largeFont : word.bold ? boldFont : normalFont;
                    Brush b = isFound ? bg : (word.anchorHref != "" ? href : fg);
                    if (p.rows == 1)
                    {
                        DrawWord(g, word.s, f, b, p.box.X, p.box.Bottom - size.Height, wordDirection, 0);
                    }
                    else
                    {
                        List<string> rows = BreakLines(g, word.s, f, p.box.Width);
                        for (int r = 0; r < rows.Count && r < p.rows; r++)
                            DrawWord(g, rows[r], f, b, p.box.X, p.box.Y + (r + 1) * p.rowHeight - size.Height, wordDirection, 0);
                    }
                }

                if (pageNumber != "")
                {
                    SizeF numberSize = g.MeasureString(pageNumber, normalFont);
                    int pageNumberHeight = (int)g.MeasureString(" ", normalFont).Height;
                    g.DrawString(pageNumber, normalFont, fg, (screenWidth - numberSize.Width) / 2, screenHeight - pageBorderWidth - pageNumberHeight);
                }
            }
            return page;
        }

        private void DrawImageWord(Graphics g, string fileName, RectangleF box)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    using (Image image = Image.FromFile(fileName))
                        g.DrawImage(image, box);
                    return;
                }
            }
            catch (Exception e)
            {
                Program.LogMessage("DrawImageWord could not draw image " + fileName, e);
            }
            if (_MErrorBitmap != null)
                g.DrawImage(_MErrorBitmap, box);
        }

        private static string _MTextureName;
        private static Bitmap _MTexture;

        // textures2/<name>.bmp, or null for "(none)" or a texture that cannot be read
        private static Bitmap TextureBitmap(string name)
        {
            if (name == null || name == "" || name == "(none)") return null;
            if (name != _MTextureName)
            {
                if (_MTexture != null) _MTexture.Dispose();
                _MTexture = null;
                _MTextureName = name;
                try
                {
                    _MTexture = new Bitmap(Path.Combine(Program.TexturesFolder, name + ".bmp"));
                }
                catch (Exception e)
                {
                    Program.LogMessage("Texture " + name + " could not be read", e);
                }
            }
            return _MTexture;
        }

        private Bookmark BookmarkAt(int c, int w)
        {
            foreach (Bookmark bm in _mBookmarks.items)
                if (bm.wr.c == c && bm.wr.w == w) return bm;
            return null;
        }

        // the found text runs from _mFoundWord over _mFoundStringLength more words (back when negative)
        private bool IsFoundWord(int c, int w)
        {
            WordRef found = _mFoundWord;
            if (found == null || found.c != c) return false;
            int from = Math.Min(found.w, found.w + _mFoundStringLength);
            int to = Math.Max(found.w, found.w + _mFoundStringLength);
            return w >= from && w <= to;
        }

        private bool ChapterReadyNow(int ch)
        {
            List<BookLock> locks = chapterLocks;
            if (ch < 0 || ch >= locks.Count || !Monitor.TryEnter(locks[ch], LockWait)) return false;
            try
            {
                return ReadyToRenderChapter(ch);
            }
            finally
            {
                Monitor.Exit(locks[ch]);
            }
        }

        // Runs use on the placed words of the page holding wr, if that page is ready now.
        private void UsePage(WordRef wr, Action<Chapter, List<PlacedWord>> use)
        {
            UsePage(wr, use, false);
        }

        private void UsePage(WordRef wr, Action<Chapter, List<PlacedWord>> use, bool withMarkers)
        {
            List<Chapter> chs = chapters;
            List<BookLock> locks = chapterLocks;
            if (noBook || wr == null || wr.isInvalid || wr.isTBD || wr.c < 0 || wr.c >= chs.Count || wr.c >= locks.Count) return;
            if (!Monitor.TryEnter(locks[wr.c], LockWait)) return;
            try
            {
                if (!ReadyToRenderChapter(wr.c)) return;
                int pg = chs[wr.c].PageNumberForWord(wr.w);
                if (pg == -1) return;
                use(chs[wr.c], PlaceWordsOnPage(chs[wr.c], pg, withMarkers));
            }
            finally
            {
                Monitor.Exit(locks[wr.c]);
            }
        }

        // The chapter a link's file part names: by its name in the book, then by its id, then by
        // its file name alone.
        private static int ChapterForFile(List<Chapter> chs, string file)
        {
            string wanted = file.Replace('\\', '/').TrimStart('/');
            if (wanted.StartsWith("./")) wanted = wanted.Substring(2);
            for (int c = 0; c < chs.Count; c++)
                if (String.Equals(chs[c].chapterName.Replace('\\', '/').TrimStart('/'), wanted, StringComparison.OrdinalIgnoreCase)) return c;
            for (int c = 0; c < chs.Count; c++)
                if (chs[c].id == file) return c;
            string wantedName = Path.GetFileName(wanted);
            for (int c = 0; c < chs.Count; c++)
                if (String.Equals(Path.GetFileName(chs[c].chapterName.Replace('\\', '/')), wantedName, StringComparison.OrdinalIgnoreCase)) return c;
            return -1;
        }
    }

    // Copies of the last pages drawn, each kept with the layout (a chapter's lines) it was drawn
    // from, so turning back and forth draws each page once. Cleared from both threads.
    public class RenderCache
    {
        private const int MaxPages = 4;
        private List<object> _mLayouts = new List<object>();
        private List<string> _mKeys = new List<string>();
        private List<Bitmap> _mPages = new List<Bitmap>();

        // a new copy of the page, or null
        public Bitmap Get(object layout, string key)
        {
            lock (this)
            {
                for (int i = 0; i < _mKeys.Count; i++)
                    if (_mLayouts[i] == layout && _mKeys[i] == key) return new Bitmap(_mPages[i]);
                return null;
            }
        }

        public void Add(object layout, string key, Bitmap page)
        {
            lock (this)
            {
                if (_mPages.Count == MaxPages)
                {
                    _mPages[0].Dispose();
                    _mLayouts.RemoveAt(0);
                    _mKeys.RemoveAt(0);
                    _mPages.RemoveAt(0);
                }
                _mLayouts.Add(layout);
                _mKeys.Add(key);
                _mPages.Add(new Bitmap(page));
            }
        }

        public void ClearCache()
        {
            lock (this)
            {
                foreach (Bitmap b in _mPages) b.Dispose();
                _mLayouts.Clear();
                _mKeys.Clear();
                _mPages.Clear();
            }
        }
    }
}
