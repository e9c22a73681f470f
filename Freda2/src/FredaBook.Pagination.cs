/*
 * Breaks a chapter's measured words into lines and pages for the target screen, places each word
 * on its line, and stores and reloads that layout, with helpers for folder names, search strings,
 * entities and phrase search. PaginateChapter reads the target settings and the per-word sizes in
 * chapters[ch].wordSizes, which must already match the word count. It makes three passes: words
 * into lines, lines into page start indices, then x positions per word. It stores the results in
 * chapters[ch].lines and chapters[ch].pagesFirstLines. SaveLinesToDatFile and LoadLinesFromDatFile
 * write and read those same two fields in one fixed field order, so both must change together.
 * SearchChapter scans one chapter per call and moves _mFindParameters.startAt so the next call can
 * continue in the next chapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Freda2
{
    public partial class FredaBook
    {
        /// <summary>
        /// Builds the name by keeping each letter or digit and turning every other character into
        /// an underscore, so the length stays the same: "my book!" becomes "my_book_". An empty id
        /// gives an empty string. char.IsLetterOrDigit is Unicode-aware, so non-ASCII letters are
        /// kept as they are.
        /// </summary>
        public static string BookIdToFolderName(string bookId)
        {
            // this should include all the chars that are illegal in Windows filenames and Zip filnames
            string result = "";
            foreach (char c in bookId)
            {
                if (char.IsLetterOrDigit(c))
                {
                    result += c;
                }
                else
                {
                    result += "_";
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike BookIdToFolderName, this drops characters instead of replacing them, and it keeps
        /// spaces, so "don't stop." becomes "dont stop" and the result can be shorter than the
        /// input.
        /// </summary>
        public static string WordTextToSearchString(string text)
        {
            string result = "";
            foreach (char c in text)
            {
                if (char.IsLetterOrDigit(c) || c == ' ')
                {
                    result += c;
                }
            }
            return result;
        }

        /// <summary>
        /// Copies ordinary characters and replaces each '&amp;'-started entity with whatever
        /// TranslateEntity returns for the characters between '&amp;' and ';', both excluded. For
        /// "a&amp;amp;b" the inner loop collects "amp" and stops on ';', which the ++i at the
        /// bottom then skips, so the output is "a" + TranslateEntity("amp") + "b".
        /// </summary>
        public static string DecodeHtmlEntities(string s)
        {
            // The capacity is only an initial size; the builder grows if translated entities make
            // the output longer.
            StringBuilder sb = new StringBuilder(s.Length);

            int i = 0;
            while (i < s.Length)
            {
                if (s[i] == '&')
                {
                    ++i;
                    StringBuilder sbEntity = new StringBuilder();
                    while (i < s.Length - 1 && s[i] != ';') sbEntity.Append(s[i++]);

                    sb.Append(TranslateEntity(sbEntity));
                }
                else sb.Append(s[i]);

                // Moves past either the ordinary character just copied or the ';' that ended an
                // entity.
                ++i;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns false without touching the layout when ReadyToPaginateChapter refuses. Returns
        /// false with cleared lines when word sizes are not loaded yet, and true after all three
        /// passes succeed. When interruptBackgroundProcessing is set it throws
        /// InterruptRequestedException. Any exception passes through the catch below, which clears
        /// the chapter's lines and page starts before rethrowing.
        /// </summary>
        private bool PaginateChapter(int ch)
        {
            // The bitmap is created once and kept in the field; it only supplies a Graphics for
            // MeasureString, so its size and pixels do not matter.
            if (_MMeasureBitmap == null)
            {
                _MMeasureBitmap = new Bitmap(10, 10, PixelFormat.Format32bppRgb);
            }
            // This Graphics is disposed on the early return just below and in the finally block on
            // every other path.
            Graphics g = Graphics.FromImage(_MMeasureBitmap);

            // Checked before any font is created, so this return only has the Graphics to release.
            if (!ReadyToPaginateChapter(ch))
            {
                g.Dispose();
                return false;
            }

            // Declared outside the try so the finally block can dispose whichever fonts were
            // created before a failure.
            Font font = null, boldfont = null, italicfont = null, largefont = null;
            try
            {
                // copy from _mTargetSettings for thread safety
                int usableScreen = Math.Min((int)_mTargetSettings["screenwidth"].value, (int)_mTargetSettings["screenheight"].value);
                // usableScreen, the smaller of width and height, is the base unit for margin
                // indents below, so margins stay the same in portrait and landscape.
                int screenWidth = (int)_mTargetSettings["screenwidth"].value;
                int screenHeight = (int)_mTargetSettings["screenheight"].value;
                // All four fonts share one family. The Font constructor used here takes its size
                // in points, so largefont is three points larger than the others; these fonts are
                // used for the space width, the page number height and breaking oversized words.
                font = new Font((String)_mTargetSettings["fontname"].value, (int)_mTargetSettings["fontsize"].value, FontStyle.Regular);
                boldfont = new Font((String)_mTargetSettings["fontname"].value, (int)_mTargetSettings["fontsize"].value, FontStyle.Bold);
                italicfont = new Font((String)_mTargetSettings["fontname"].value, (int)_mTargetSettings["fontsize"].value, FontStyle.Italic);
                largefont = new Font((string)_mTargetSettings["fontname"].value, 3 + (int)_mTargetSettings["fontsize"].value, FontStyle.Regular);
                bool forceIndentFirstLine = (bool)_mTargetSettings["forceindentfirstline"].value;
                bool suppressConsecutiveBlankLines = (bool)_mTargetSettings["suppressconsecutiveblanklines"].value;
                bool forceLineBreakAfterPara = (bool)_mTargetSettings["forcelinebreakafterpara"].value;
                // A fixed factor: when a second paragraph break forces a line break, that line
                // gets minus half its measured height.
                float overscanAt2ndParaBreak = 0.5F;
                // maxmargin is always used divided by 30 in the indent formulas below.
                int maxmargin = (int)_mTargetSettings["maxmargin"].value;
                float linespacing = (float)_mTargetSettings["linespacing"].value;
                int pageBorderWidth = (int)_mTargetSettings["pageborderwidth"].value;

                // printedRTLforThisBook starts false on each call and, once changed by a direction
                // marker, stays changed for all later lines of this chapter.
                Setting.ForceRTL forcelinedirection = (Setting.ForceRTL)_mTargetSettings["forcelinedirection"].value;
                bool printedRTLforThisBook = false;

                // Placeholder values that FredaLibrary.Get overwrites through its ref parameters;
                // only language is read afterwards.
                string bookid = (string)_mTargetSettings["bookname"].value;
                string uri = "";
                string thumbnail = "";
                string title = "(library not loaded)";
                string author = "";
                string language = "";
                string series = "";
                string source = "";
                string metadata = "";
                                
                // An unknown book id is logged and thrown, so the catch below clears the chapter's
                // layout.
                if (!FredaLibrary.Get(bookid, ref uri, ref thumbnail, ref title, ref author, ref series, ref source, ref language, ref metadata))
                {
                    Program.LogMessage("PaginateChapter(" + ch.ToString() + "): library does not contain book with id = " + bookid);
                    throw new Exception("Bug in PaginateChapter");
                }
                
                // Logogram mode sets the space width to 1, so words are packed with almost no gap.
                // It is turned on by the setting or by the book's language.
                bool isPaginationForcedAsLogogram = (bool)_mTargetSettings["forcelogogrammode"].value;
                // The three codes are compared case-insensitively through ToUpper; the fourth,
                // escaped string is compared exactly.
                if (language.ToUpper() == "ZH" || language.ToUpper() == "CN" || language.ToUpper() == "CHI" || language == "\u7B80\u4F53\u4E2D\u6587")
                    isPaginationForcedAsLogogram = true;
                    
                // line pagination
                chapters[ch].lines.Clear();
                List<Line> ls = new List<Line>();
                ls.Add(new Line());
                ls[0].firstWord = 0;

                // wordSizes is indexed in parallel with the words. An empty list means measurement
                // has not run, so the method returns false (the finally block still disposes
                // everything). Any other count mismatch is thrown.
                if (chapters[ch].WordCount() != chapters[ch].wordSizes.Count)
                {
                    if (chapters[ch].wordSizes.Count == 0) // word data is not yet loaded
                    {
                        return false;
                    }
                    else
                    {
                        // this is really a bug
                        throw new Exception("Bug in PaginateChapter");
                    }
                }

                // First pass: assigns words to lines, tracking the running width on the current
                // line in cumWidth.
                int curLineNum = 0;
                int curWordNum = 0;
                float cumWidth = 0;
                float spaceWidth;
                // In logogram mode the width of one space is fixed at 1, so a 4-space indent is
                // only 4 pixels wide.
                if (isPaginationForcedAsLogogram)
                {
                    spaceWidth = 1;
                }
                else
                {
                    spaceWidth = g.MeasureString(" ", font).Width;
                }
                
                float lineheight = 0;
                // && binds tighter than ||, so this reads indentBefore || (forceIndentFirstLine &&
                // startOfPara); a 4-space first-line indent is pre-charged to the running width.
                if (chapters[ch].GetWord(curWordNum).indentBefore || forceIndentFirstLine && chapters[ch].GetWord(curWordNum).startOfPara)
                {
                    cumWidth = 4 * spaceWidth;
                }
                Word prevWord = null;

                // Each iteration either extends the current line with this word or starts a new
                // line at it, then adds the word to cumWidth.
                for (curWordNum = 0; curWordNum < chapters[ch].WordCount(); curWordNum++)
                {
                    // Reports progress every 1000 words so long chapters keep the display
                    // updating.
                    if (curWordNum % 1000 == 999)
                        Program.Display.OnBookChangeProgress();

                    // The flag is cleared before throwing, so the next run starts uninterrupted;
                    // the catch below clears the partial layout.
                    if (interruptBackgroundProcessing)
                    {
                        interruptBackgroundProcessing = false;
                        throw new InterruptRequestedException();
                    }

                    Word w;
                    float thisWordWidth;
                    float thisLineHeight;

                    w = chapters[ch].GetWord(curWordNum);
                    // The word's size comes from wordSizes at the same index as the word.
                    thisWordWidth = chapters[ch].wordSizes[curWordNum].Width;
                    thisLineHeight = chapters[ch].wordSizes[curWordNum].Height;

                    // A width of -1 marks special tokens. Only image tokens are expected here; a
                    // non-image is logged and keeps width -1.
                    if (thisWordWidth == -1)
                    {
                        if (w.isImage == false)
                        {
                            Program.LogMessage("Error in pagination logic; word '" + w.s + "' has -1 width but is not an image");
                        }
                        else
                        {
                            // Special tokens take 1 pixel of line width. Their height is rewritten
                            // below, and a negative height gives space back in the page pass,
                            // which subtracts heights from the remaining room.
                            thisWordWidth = 1;
                            // A paragraph break adds no height when it repeats a previous break
                            // and suppression is on, or when forced line breaks are off.
                            // Otherwise, with a stored height of 20, it gets -20 * 0.5 = -10.
                            if (w.s == "parabreak")
                            {
                                // logic to suppress consecutive blank lines
                                if (prevWord != null && prevWord.s == "parabreak" && suppressConsecutiveBlankLines != false)
                                    thisLineHeight = 0;
                                else
                                {
                                    // logic to forceLineBreakAfterPara
                                    if (!forceLineBreakAfterPara)
                                        thisLineHeight = 0;
                                    else
                                        thisLineHeight = -thisLineHeight * overscanAt2ndParaBreak;
                                }
                            }
                            else if (w.s.StartsWith("margin"))
                            {
                                // Margin tokens get a negative height scaled by maxmargin/30: a
                                // height of 20 with maxmargin 15 gives -(20 * 15) / 30 = -10.
                                thisLineHeight = -(thisLineHeight * maxmargin) / 30;
                            }
                        }
                    }

                    // Line spacing scales only text heights; images and special tokens keep their
                    // own values.
                    if (w.isImage == false)
                    {
                        thisLineHeight = thisLineHeight * linespacing;
                    }
                    
                    // Indent is (maxmargin/30) * (usableScreen/10) * indentLeft, where
                    // usableScreen/10 is integer division. With maxmargin 30, usableScreen 245 and
                    // indentLeft 2 this gives 1 * 24 * 2 = 48, plus 4 spaces when the word starts
                    // an indented paragraph.
                    float marginIndent = ((float)maxmargin / 30.0F) * (usableScreen / 10) * (int)w.indentLeft;
                    if (w.indentBefore || forceIndentFirstLine && w.startOfPara)
                        marginIndent += 4 * spaceWidth;
                    float marginOutdent = ((float)maxmargin / 30.0F) * (usableScreen / 10) * (int)w.indentRight;
                    // With a screen of 240, border 5, indent 48 and outdent 0, the room for words
                    // is 240 - (10 + 48 + 0) = 182.
                    float availableScreenWidth = screenWidth - (2 * pageBorderWidth + marginIndent + marginOutdent);
                    
                    // A word wider than the line keeps its width but gets one line height per
                    // piece BreakLines cuts it into: three pieces at height 20 give 60.
                    if (thisWordWidth > availableScreenWidth)
                    {
                        // the word is wider than the line, so it wraps over several lines
                        Font fontForWordBreakCalc = null;
                        // Font choice is italic first, then large, then bold, so a word marked
                        // both italic and bold is broken using the italic font.
                        if (w.italic)
                            fontForWordBreakCalc = italicfont;
                        else if (w.large)
                            fontForWordBreakCalc = largefont;
                        else if (w.bold)
                            fontForWordBreakCalc = boldfont;
                        else
                            fontForWordBreakCalc = font;

                        thisLineHeight = (thisLineHeight * BreakLines(g, w.s, fontForWordBreakCalc, availableScreenWidth).Count);
                    }

                    // Break causes are checked in order: page break before this word, page break
                    // after the previous word (both also force a new page), line break after the
                    // previous word, then overflow. Overflow adds a space only if the line is not
                    // empty: 150 + 30 + 5 > 182 breaks.
                    bool forceBreakHere = false;
                    bool forcedBreakShouldDelayPageTurn = false;
                    if (w.pageBreakBefore)
                    {
                        forceBreakHere = true;
                        forcedBreakShouldDelayPageTurn = true;
                    }
                    else if (prevWord != null && prevWord.pageBreakAfter)
                    {
                        forceBreakHere = true;
                        forcedBreakShouldDelayPageTurn = true;
                    }
                    else if (prevWord != null && prevWord.lineBreakAfter) {
                         forceBreakHere = true;
                     }
                    else if (cumWidth + thisWordWidth + (cumWidth == 0 ? 0 : spaceWidth) > availableScreenWidth)
                    {
                        forceBreakHere = true;
                    }

                    // The new line starts at this word, with cumWidth reset to the indent or zero;
                    // this word's width is added after the if/else.
                    if (forceBreakHere)
                    {
                        if (chapters[ch].GetWord(curWordNum).indentBefore || forceIndentFirstLine && chapters[ch].GetWord(curWordNum).startOfPara)
                        {
                            cumWidth = 4 * spaceWidth;
                        }
                        else
                        {
                            cumWidth = 0;
                        }
                        // A new line's height starts from this word alone rather than from any
                        // earlier line.
                        lineheight = thisLineHeight;
                        curLineNum += 1;
                        ls.Add(new Line());
                        ls[curLineNum].firstWord = curWordNum;
                        ls[curLineNum].lastWord = curWordNum;
                        ls[curLineNum].height = lineheight;
                        // The page pass reads forceToStartNewPage to open a new page at this line
                        // even when there is room left.
                        ls[curLineNum].forceToStartNewPage = forcedBreakShouldDelayPageTurn;
                        ls[curLineNum].availableScreenWidth = availableScreenWidth;
                    }
                    else
                    {
                        // A line's height is the largest word height on it, so zero or negative
                        // special heights only count when they start the line.
                        if (lineheight < thisLineHeight)
                            lineheight = thisLineHeight;
                            
                        ls[curLineNum].lastWord = curWordNum;
                        ls[curLineNum].height = lineheight;
                        ls[curLineNum].availableScreenWidth = availableScreenWidth;
                    }

                    // A space is charged before the word only when something, text or indent,
                    // already occupies the line.
                    if (cumWidth != 0)
                        cumWidth += spaceWidth;
                    cumWidth += thisWordWidth;

                    // The previous word is kept because its break flags and paragraph-break state
                    // affect the next word.
                    prevWord = w;
                }

                // page pagination

                // create list for pages, where page n is the list from plists[n] to plists[n+1]-1
                // the top of the list is a dummy to simplify the checking

                bool showPageNumber = (bool)_mTargetSettings["showpagenumber"].value;
                
                // When page numbers are shown, the height of one regular-font line is taken from
                // every page.
                int pageNumberHeight = 0;
                if (showPageNumber)
                    pageNumberHeight = (int)g.MeasureString(" ", font).Height;
                    
                // Each entry is the index in ls of a page's first line; page n runs from plists[n]
                // up to the line before plists[n+1].
                List<int> plists = new List<int>();
                plists.Add(0);
                // With a screen height of 320, border 5 and page number height 16, each page holds
                // 320 - (10 + 16) = 294.
                int availablePageHeight = screenHeight - (2 * pageBorderWidth + pageNumberHeight);

                int availableLineHeight = availablePageHeight;
                // count down from maxheight, when a line won't fit put marker

                for (int li = 0; li < ls.Count; li++)
                {
                    // Second pass: counts room down line by line, truncating each height to int,
                    // and reports progress every 1000 lines.
                    if (li % 1000 == 999)
                        Program.Display.OnBookChangeProgress();
                    
                    if (interruptBackgroundProcessing)
                    {
                        interruptBackgroundProcessing = false;
                        throw new InterruptRequestedException();
                    }
                    
                    // When the room goes negative, this line opens a new page and the room
                    // restarts below it. With 10 left and a 16-high line: -6, so the page starts
                    // at li with 294 - 16 = 278 left. Negative heights add room.
                    availableLineHeight -= (int)ls[li].height;
                    if (availableLineHeight < 0)
                    {
                        plists.Add(li);
                        availableLineHeight = availablePageHeight - (int)ls[li].height;
                    }
                    else
                    {
                        // A forced page start is only checked when the line fitted, because an
                        // overflowing line has already opened a new page.
                        if (ls[li].forceToStartNewPage == true)
                        {
                            plists.Add(li);
                            availableLineHeight = availablePageHeight - (int) ls[li].height;
                        }
                    }
                }

                // go through pages again, and find the position of each word

                bool needToReaddressAlignment = false;
                // Despite its name, this override applies to every non-centred line, not only
                // logogram text; setting values not listed in the switch leave it at Left.
                Word.Alignment overriddenLogogramAlignment = Word.Alignment.Left;
                Setting.ForceAlignment forcedAlignmentSetting = (Setting.ForceAlignment)_mTargetSettings["forcealignment"].value;
                if (forcedAlignmentSetting != Setting.ForceAlignment.NoOverride)
                {
                    needToReaddressAlignment = true;
                    switch (forcedAlignmentSetting)
                    {
                        case Setting.ForceAlignment.Justified:
                            overriddenLogogramAlignment = Word.Alignment.Justify;
                            break;
                        case Setting.ForceAlignment.Left:
                            overriddenLogogramAlignment = Word.Alignment.Left;
                            break;
                        case Setting.ForceAlignment.Right:
                            overriddenLogogramAlignment = Word.Alignment.Right;
                            break;
                        case Setting.ForceAlignment.Centred:
                            overriddenLogogramAlignment = Word.Alignment.Center;
                            break;
                    }
                }
                
                // Third pass: fills each line's wordStartPosition with one x position per word, in
                // word order, from firstWord through lastWord.
                int lineCounter = 0;
                foreach (Line l in ls)
                {
                    // lineCounter is post-incremented, so progress is reported on the 500th line
                    // and every 500 lines after.
                    if (lineCounter++ % 500 == 499)
                        Program.Display.OnBookChangeProgress();
                    
                    if (interruptBackgroundProcessing)
                    {
                        interruptBackgroundProcessing = false;
                        throw new InterruptRequestedException();
                    }
                    
                    // A line's margins, indent and alignment all come from its first word; later
                    // words on the line do not change them.
                    Word firstWord = chapters[ch].GetWord(l.firstWord);
                    Word lastWord = chapters[ch].GetWord(l.lastWord);
                    float marginIndent = ((float)maxmargin / 30.0F) * (usableScreen / 10) * (int)firstWord.indentLeft;
                    float marginOutdent = ((float)maxmargin / 30.0F) * (usableScreen / 10) * (int)firstWord.indentRight;
                    if (firstWord.indentBefore || forceIndentFirstLine && firstWord.startOfPara)
                        marginIndent += 4 * spaceWidth;
                    Word.Alignment align = firstWord.align;
                    
                    // Centred lines keep their centring even when an alignment override is set.
                    if (align != Word.Alignment.Center)
                    {
                        if (needToReaddressAlignment == true)
                        {
                            align = overriddenLogogramAlignment;
                        }
                    }

                    // Left alignment is used for left lines and for a justified line whose last
                    // word ends with a line or page break, so the final line of a paragraph is not
                    // stretched.
                    if (align == Word.Alignment.Left
                        || (align == Word.Alignment.Justify && (lastWord.lineBreakAfter || lastWord.pageBreakAfter)))
                    {
                        // align left
                        // or this is the last line and justified
                        float currentPosition = marginIndent + pageBorderWidth;
                        // Words start at border plus indent and advance by their full width,
                        // including zero widths, plus one space where a space follows.
                        for (int wordCounter = l.firstWord; wordCounter < l.lastWord + 1; wordCounter++)
                        {
                            // No space follows the last word on the line, or a word whose
                            // successor is marked noSpaceBefore.
                            bool spaceSeparated = true;
                            if (wordCounter == l.lastWord) spaceSeparated = false;
                            else if (chapters[ch].GetWord(wordCounter + 1).noSpaceBefore == true) spaceSeparated = false;

                            Word w = chapters[ch].GetWord(wordCounter);
                            SizeS size = chapters[ch].wordSizes[wordCounter];

                            l.wordStartPosition.Add(currentPosition);
                            if (spaceSeparated)
                                currentPosition += size.Width + spaceWidth;
                            else
                                currentPosition += size.Width;
                        }
                    }
                    else if (align == Word.Alignment.Right)
                    {
                        // Right alignment first adds up the line width, capping any word at the
                        // room available so an oversized word cannot push the start left of the
                        // page: with 182 available, a 300-wide word counts as 182.
                        float totalLineWidth = 0;
                        for (int wordCounter = l.firstWord; wordCounter < l.lastWord + 1; wordCounter++)
                        {
                            bool spaceSeparated = true;
                            if (wordCounter == l.lastWord) spaceSeparated = false;
                            else if (chapters[ch].GetWord(wordCounter + 1).noSpaceBefore == true) spaceSeparated = false;
                            SizeS size = chapters[ch].wordSizes[wordCounter];

                            // cap a too-large-to-fit-on-its-own word's width for the lineposition calc
                            short wordWidth;
                            if (size.Width > screenWidth - (2 * pageBorderWidth + marginIndent + marginOutdent))
                                wordWidth = (short)(screenWidth - (2 * pageBorderWidth + marginIndent + marginOutdent));
                            else
                                wordWidth = size.Width;

                            // Zero-width words add nothing, not even a following space, both here
                            // and when positions are assigned.
                            if (size.Width != 0)
                            {
                                if (spaceSeparated)
                                    totalLineWidth += (wordWidth + spaceWidth);
                                else
                                    totalLineWidth += wordWidth;
                            }
                        }
                        // The start is set so the line ends at screenWidth - outdent - border: a
                        // 100-wide line on a 240 screen with border 5 starts at 240 - (100 + 0 +
                        // 5) = 135.
                        float currentPosition = screenWidth - (totalLineWidth + marginOutdent + pageBorderWidth);
                        for (int wordCounter = l.firstWord; wordCounter < l.lastWord + 1; wordCounter++)
                        {
                            Word w = chapters[ch].GetWord(wordCounter);
                            SizeS size = chapters[ch].wordSizes[wordCounter];
                            
                            bool spaceSeparated = true;
                            if (wordCounter == l.lastWord) spaceSeparated = false;
                            else if (chapters[ch].GetWord(wordCounter + 1).noSpaceBefore == true) spaceSeparated = false;

                            // Positions advance by the real, uncapped width even though the start
                            // used capped widths.
                            l.wordStartPosition.Add(currentPosition);
                            if (size.Width != 0)
                            {
                                if (spaceSeparated)
                                    currentPosition += size.Width + spaceWidth;
                                else
                                    currentPosition += size.Width;
                            }
                        }
                    }
                    else if (align == Word.Alignment.Center)
                    {
                        // Centring measures the line the same way as right alignment, including
                        // the width cap and skipping zero widths.
                        float totalLineWidth = 0;
                        for (int wordCounter = l.firstWord; wordCounter < l.lastWord + 1; wordCounter++)
                        {
                            Word w = chapters[ch].GetWord(wordCounter);

                            bool spaceSeparated = true;
                            if (wordCounter == l.lastWord) spaceSeparated = false;
                            else if (chapters[ch].GetWord(wordCounter + 1).noSpaceBefore == true) spaceSeparated = false;

                            SizeS size = chapters[ch].wordSizes[wordCounter];

                            // cap a too-large-to-fit-on-its-own word's width for the lineposition calc
                            short wordWidth;
                            if (size.Width > screenWidth - (2 * pageBorderWidth + marginIndent + marginOutdent))
                                wordWidth = (short)(screenWidth - (2 * pageBorderWidth + marginIndent + marginOutdent));
                            else
                                wordWidth = size.Width;

                            if (size.Width != 0)
                            {
                                if (spaceSeparated)
                                    totalLineWidth += (wordWidth + spaceWidth);
                                else
                                    totalLineWidth += wordWidth;
                            }
                        }
                        // The two borders cancel, and half the indent minus outdent shifts the
                        // centre: (240 + 0 - 0 - 100) / 2 = 70 for a 100-wide line on a 240
                        // screen.
                        float currentPosition = screenWidth + marginIndent - marginOutdent - totalLineWidth;
                        currentPosition /= 2f;
                        
                        for (int wordCounter = l.firstWord; wordCounter < l.lastWord + 1; wordCounter++)
                        {
                            Word w = chapters[ch].GetWord(wordCounter);
                            SizeS size = chapters[ch].wordSizes[wordCounter];

                            bool spaceSeparated = true;
                            if (wordCounter == l.lastWord) spaceSeparated = false;
                            else if (chapters[ch].GetWord(wordCounter + 1).noSpaceBefore == true) spaceSeparated = false;

                            l.wordStartPosition.Add(currentPosition);
                            if (size.Width != 0)
                            {
                                if (spaceSeparated)
                                    currentPosition += size.Width + spaceWidth;
                                else
                                    currentPosition += size.Width;
                            }
                        }
                    }
                    else if (align == Word.Alignment.Justify)
                    {
                        // Justify adds up raw word widths and counts the gaps that would get a
                        // space.
                        float totalLineWidth = 0;
                        int countSpaces = 0;
                        for (int wordCounter = l.firstWord; wordCounter < l.lastWord + 1; wordCounter++)
                        {
                            Word w = chapters[ch].GetWord(wordCounter);
                            
                            bool spaceSeparated = true;
                            if (wordCounter == l.lastWord) spaceSeparated = false;
                            else if (chapters[ch].GetWord(wordCounter + 1).noSpaceBefore == true) spaceSeparated = false;

                            SizeS size = chapters[ch].wordSizes[wordCounter];
                            
                            totalLineWidth += size.Width;
                            if (spaceSeparated)
                                countSpaces++;
                        }

                        // The leftover room is shared equally among the gaps: (240 - (10 + 0 + 0)
                        // - 180) / 5 = 10 per gap. With no gaps the fill is 0 and the line stays
                        // at the left.
                        float spaceFillWidth;
                        if (countSpaces == 0)
                            spaceFillWidth = 0;
                        else
                            spaceFillWidth = (screenWidth - (2 * pageBorderWidth + marginIndent + marginOutdent) - totalLineWidth) / countSpaces;


                        // Justified lines start at the same left point as left-aligned ones.
                        float currentPosition = pageBorderWidth + marginIndent;
                        for (int wordCounter = l.firstWord; wordCounter < l.lastWord + 1; wordCounter++)
                        {
                            Word w = chapters[ch].GetWord(wordCounter);
                            SizeS size = chapters[ch].wordSizes[wordCounter];
                            
                            bool spaceSeparated = true;
                            if (wordCounter == l.lastWord) spaceSeparated = false;
                            else if (chapters[ch].GetWord(wordCounter + 1).noSpaceBefore == true) spaceSeparated = false;

                            l.wordStartPosition.Add(currentPosition);
                            // The computed fill width replaces the normal space width between
                            // words.
                            if (spaceSeparated)
                                currentPosition += size.Width + spaceFillWidth;
                            else
                                currentPosition += size.Width;
                        }
                    }
                    else
                    {
                        // bug
                        throw new Exception("error in alignment enum");
                    }
                    
                    
                    // a direction-rtl or direction-ltr marker at the start of a line switches the direction from here on
                    if (chapters[ch].GetWord(l.firstWord).isImage == true && chapters[ch].GetWord(l.firstWord).s.StartsWith("direction-"))
                    {
                        // Only the exact markers "direction-rtl" and "direction-ltr" change the
                        // direction; other "direction-" tokens leave it as it was.
                        if (chapters[ch].GetWord(l.firstWord).s == "direction-rtl") printedRTLforThisBook = true;
                        else if (chapters[ch].GetWord(l.firstWord).s == "direction-ltr") printedRTLforThisBook = false;
                    }

                    // a forced line direction setting overrides the markers
                    if (forcelinedirection == Setting.ForceRTL.RTL)
                        printedRTLforThisBook = true;
                    else if (forcelinedirection == Setting.ForceRTL.LTR)
                        printedRTLforThisBook = false;
                    
                    // Mirroring runs after alignment, so a left-aligned line ends up against the
                    // right edge. Positions are indexed relative to firstWord, which relies on
                    // exactly one entry per word having been added above.
                    if (printedRTLforThisBook == true)
                    {
                        // flip all the word positions
                        for (int wordCounter = l.firstWord; wordCounter < l.lastWord + 1; wordCounter++)
                        {
                            // Mirrors each word about the page: a word at x with width w moves to
                            // screenWidth - (x + w). With screen 240 and a word at 5 of width 40,
                            // it moves to 240 - 45 = 195.
                            float newWordStart = screenWidth - (l.wordStartPosition[wordCounter - l.firstWord] + chapters[ch].wordSizes[wordCounter].Width);
                            // Each position is replaced in place, so the list keeps one entry per
                            // word.
                            l.wordStartPosition[wordCounter - l.firstWord] = newWordStart;
                        }
                    }
                }
                
                // copy to real store lines
                
                chapters[ch].lines = ls;
                // The chapter's lines were cleared at the start, so other readers see an empty
                // layout until these two assignments put the finished one in place.
                chapters[ch].pagesFirstLines = plists;
            }
            catch (Exception e)
            {
                // catch every child class of Exception including OutOfMemoryException 
                if (chapters[ch].lines != null)
                    chapters[ch].lines.Clear();
                // On any failure, including an interruption, both layout lists are emptied before
                // the exception is rethrown to the caller.
                if (chapters[ch].pagesFirstLines != null)
                    chapters[ch].pagesFirstLines.Clear();
                throw e;
            }
            finally
            {
                // Runs on the early false return and on every exception too; the null checks cover
                // failures that happen before all fonts are created.
                g.Dispose();
                if (font != null) font.Dispose();
                if (boldfont != null) boldfont.Dispose();
                if (italicfont != null) italicfont.Dispose();
                if (largefont != null) largefont.Dispose();
            }

            // Reached only after the layout was stored.
            return true;
        }
        
        /// <summary>
        /// Writes the chapter's lines and page starts to a binary file named "L{chapter}_{key}" in
        /// the book's temp folder: chapter 3 with key "abc" gives L3_abc.dat. It writes to a .da1
        /// file first, then replaces the .dat, so the file LoadLinesFromDatFile opens is never
        /// half-written.
        /// </summary>
        private void SaveLinesToDatFile(int chapterNumber, string fileNameKey)
        {
            string bookid = (string)_mTargetSettings["bookname"].value;
            string bookTempFolder = Program.BookTempFolder(bookid);
            
            string linesFilename = "L" + chapterNumber.ToString() + "_" + fileNameKey;

            string filePathIn = Path.Combine(bookTempFolder, linesFilename + ".da1");
            string filePathOut = Path.Combine(bookTempFolder, linesFilename + ".dat");
                
            // The paths are already built, but an empty or null id is logged and nothing is
            // written.
            if (bookid == null || bookid == "")
            {
                Program.LogMessage("SaveLinesToDatFile called when bookId is null");
                return;
            }
                
            int linesCount = chapters[chapterNumber].lines.Count;
            int pageCount = chapters[chapterNumber].pagesFirstLines.Count;

            // save
            if (!Directory.Exists(bookTempFolder))
            {
                Directory.CreateDirectory(bookTempFolder);
            }
            // FileMode.Create truncates any earlier .da1. Field order here must match
            // LoadLinesFromDatFile exactly: the two version numbers and the two counts, then each
            // line's firstWord, forceToStartNewPage, availableScreenWidth, height, lastWord and
            // positions, then the page starts.
            using (BinaryWriter bw = new BinaryWriter(File.Open(filePathIn, FileMode.Create)))
            {
                bw.Write(Program.VersionMajor);
                bw.Write(Program.VersionMinor);
                bw.Write(linesCount);
                bw.Write(pageCount);
                for (int i = 0; i < linesCount; i++)
                {
                    bw.Write(chapters[chapterNumber].lines[i].firstWord);
                    bw.Write(chapters[chapterNumber].lines[i].forceToStartNewPage);
                    bw.Write(chapters[chapterNumber].lines[i].availableScreenWidth);
                    bw.Write(chapters[chapterNumber].lines[i].height);
                    bw.Write(chapters[chapterNumber].lines[i].lastWord);
                    // The number of positions is not written; the loader derives it as lastWord -
                    // firstWord + 1, so each list must hold exactly that many.
                    foreach (float f in chapters[chapterNumber].lines[i].wordStartPosition)
                    {
                        bw.Write(f);
                    }
                }
                for (int i = 0; i < pageCount; i++)
                {
                    bw.Write(chapters[chapterNumber].pagesFirstLines[i]);
                }
            }

            // File.Move throws when the destination exists, so any old .dat is deleted first.
            if (File.Exists(filePathOut))
            {
                File.Delete(filePathOut);
            }
            File.Move(filePathIn, filePathOut);
        }
        
        /// <summary>
        /// Clears the chapter's layout first. It returns false, leaving it empty, when the .dat
        /// file is missing, the chapter is not ready, the version differs or the file is truncated.
        /// Returns true after loading. Other read errors clear the layout and are rethrown.
        /// </summary>
        private bool LoadLinesFromDatFile(int chapterNumber, string fileNameKey)
        {

            string bookid = (string)_mTargetSettings["bookname"].value;
            string bookTempFolder = Program.BookTempFolder(bookid);
            
            string linesFilename = "L" + chapterNumber.ToString() + "_" + fileNameKey;

            string filePathIn = Path.Combine(bookTempFolder, linesFilename + ".dat");

            // Lists are cleared or created so that they are non-null and empty even when this
            // method returns false.
            if (chapters[chapterNumber].lines != null)
                chapters[chapterNumber].lines.Clear();
            else
                chapters[chapterNumber].lines = new List<Line>();

            if (chapters[chapterNumber].pagesFirstLines != null)
                chapters[chapterNumber].pagesFirstLines.Clear();
            else
                chapters[chapterNumber].pagesFirstLines = new List<int>();
                
                
            if (!File.Exists(filePathIn))
                return false;

            // Checked only after the file is found to exist.
            if (!ReadyToPaginateChapter(chapterNumber))
                return false;
            
            BinaryReader br = null;
            try
            {
                // FileShare.Read lets other readers open the same file at the same time.
                br = new BinaryReader(File.Open(filePathIn, FileMode.Open, FileAccess.Read, FileShare.Read));

                int verMajor = br.ReadInt32();
                int verMinor = br.ReadInt32();

                // Both the major and the minor version must match the running program's; any
                // difference makes the file unusable.
                if (verMajor != Program.VersionMajor || verMinor != Program.VersionMinor)
                {
                    Program.LogMessage("Lines DAT file '" + filePathIn + "' has incompatible version " 
                        + verMajor.ToString() + "." + verMinor.ToString());
                    // The finally block still closes the reader on this return.
                    return false;
                }
                
                Program.Display.OnBookChangeProgress();
                
                // Results are read into locals and given to the chapter only after the whole file
                // has been read.
                List<Line> ls = new List<Line>();
                List<int> plists = new List<int>();

                int linesCount = br.ReadInt32();
                int pageCount = br.ReadInt32();

                for (int i = 0; i < linesCount; i++)
                {
                    Line l = new Line();
                    l.firstWord = br.ReadInt32();
                    l.forceToStartNewPage = br.ReadBoolean();
                    l.availableScreenWidth = br.ReadSingle();
                    l.height = br.ReadSingle();
                    l.lastWord = br.ReadInt32();
                    // This is the count of positions stored for the line: firstWord 10 and
                    // lastWord 14 give 5 floats.
                    int lastLine = (1 + l.lastWord - l.firstWord);
                    l.wordStartPosition = new List<float>();
                    for (int j = 0; j < lastLine; j++)
                    {
                        float wordPos = br.ReadSingle();
                        l.wordStartPosition.Add(wordPos);
                    }

                    ls.Add(l);
                    if (i % 1000 == 999)
                        Program.Display.OnBookChangeProgress();
                }

                // Page starts follow all the lines, pageCount of them, as written by
                // SaveLinesToDatFile.
                for (int i = 0; i < pageCount; i++)
                {
                    int pageStart = br.ReadInt32();
                    plists.Add(pageStart);
                    if (i % 100 == 99)
                        Program.Display.OnBookChangeProgress();
                }

                // Reached only after the full read, so the chapter never holds a partly loaded
                // layout.
                chapters[chapterNumber].lines = ls;
                chapters[chapterNumber].pagesFirstLines = plists;
            }
            catch (EndOfStreamException)
            {
                // A file shorter than its counts promise is treated as a missing cache: logged,
                // cleared, and reported as false instead of thrown.
                Program.LogMessage("Lines DAT file incomplete. LoadLinesFromDatFile has cleared line data and returned false. ");

                if (chapters[chapterNumber].lines != null)
                    chapters[chapterNumber].lines.Clear();
                if (chapters[chapterNumber].pagesFirstLines != null)
                    chapters[chapterNumber].pagesFirstLines.Clear();
                return false;
            }
            catch (Exception e)
            {
                // Any other failure also leaves the layout empty before the exception is rethrown.
                Program.LogMessage("Exception in LoadLinesFromDatFile; clearing line data.");

                if (chapters[chapterNumber].lines != null)
                    chapters[chapterNumber].lines.Clear();
                if (chapters[chapterNumber].pagesFirstLines != null)
                    chapters[chapterNumber].pagesFirstLines.Clear();
                    
                throw e;
            }
            finally
            {
                // Closing the reader also closes the file stream it wraps, on success, false
                // returns and rethrows alike.
                if (br != null)
                    br.Close();
            }
            
            return true;
        }
        
        /// <summary>
        /// Splits the text into text elements (grapheme clusters), so a surrogate pair or combining
        /// sequence is never cut between lines, then hands them to the list overload.
        /// </summary>
        private static List<string> BreakLines(Graphics g, string text, Font f, float availableSpace)
        {
            // give this function a single string and it returns a list of substrings that each fit on a single line
            List<string> graphemes = new List<string>();
            // StringInfo's enumerator walks the string one text element at a time.
            TextElementEnumerator enumerator = StringInfo.GetTextElementEnumerator(text);
            
            while (enumerator.MoveNext())
            {
                graphemes.Add(enumerator.GetTextElement());
            }
            
            return BreakLines(g, graphemes, f, availableSpace);
        }
        
        // the function above calls this one, which recursively calls itself to break a string up
        private static List<string> BreakLines(Graphics g, List<string> graphemeList, Font f, float availableSpace)
        {
            // This function takes a list of graphemes and returns a list of strings that should be on a line
            List<string> result = new List<string>();
            
            // Fills one line greedily and recurses on what is left, removing graphemes from the
            // caller's list until it is empty. A grapheme is added while the line's measured width
            // plus its own fits, or the line is still empty, so every line takes at least one.
            // With 50 available and 20-wide graphemes, two fit, since 40 + 20 > 50. An empty list
            // yields one empty string.
            StringBuilder lineToCheck = new StringBuilder("");
            float lastGraphemeWidth = 0;
            
            if (graphemeList.Count > 0)
            {
                // The next grapheme is measured on its own and its width added to the measured
                // line so far, which approximates the width of the joined string.
                SizeF firstGraphemeSizef = g.MeasureString(graphemeList[0], f);
                lastGraphemeWidth = firstGraphemeSizef.Width;
            }
            
            // The <= lets a grapheme in when it exactly fills the remaining room; the empty-line
            // clause guarantees progress when one grapheme is wider than the room.
            while ((g.MeasureString(lineToCheck.ToString(), f).Width + lastGraphemeWidth <= availableSpace || lineToCheck.Length == 0) && graphemeList.Count > 0)
            {
                // = to handle a zero space remaining situation appropriately
                lineToCheck.Append(graphemeList[0]);
                // The grapheme is taken off the front of the shared list, so each recursive call
                // sees only what is left.
                graphemeList.RemoveAt(0);
                if (graphemeList.Count > 0)
                {
                    SizeF lastGraphemeSizef = g.MeasureString(graphemeList[0], f);
                    lastGraphemeWidth = lastGraphemeSizef.Width;
                }
            }
            
            // Each call contributes exactly one line, so the recursion depth equals the number of
            // lines produced.
            result.Add(lineToCheck.ToString());
            
            // An empty remainder ends the recursion; otherwise the later lines follow this one in
            // order.
            if (graphemeList.Count == 0)
            {
                // base case
                return result;
            }
            else
            {
                // recursive call
                result.AddRange(BreakLines(g, graphemeList, f, availableSpace));
                
                return result;
            }
        }
        
        /// <summary>
        /// Under the chapter's lock, empties the chapter's words and replaces the last-used
        /// settings records for loading, measuring and paginating with fresh Settings objects, so
        /// the values recorded for earlier runs are gone.
        /// </summary>
        private void DiscardWords(int ch)
        {
            // Uses the same per-chapter lock object as the sibling DiscardWordSizes.
            lock (chapterLocks[ch])
            {
                chapters[ch].EmptyWords(ch);

                _mLoadChapterSettingsLastDone[ch] = new Settings();
                _mMeasureSettingsLastDone[ch] = new Settings();
                _mPaginateSettingsLastDone[ch] = new Settings();
            }
        }

        /// <summary>
        /// Under the same lock, drops word sizes and page starts and resets the measure and
        /// paginate records. The words, lines and load record are left as they are.
        /// </summary>
        private void DiscardWordSizes(int ch)
        {
            lock (chapterLocks[ch])
            {
                chapters[ch].wordSizes = new List<SizeS>();
                chapters[ch].pagesFirstLines = new List<int>();

                _mMeasureSettingsLastDone[ch] = new Settings();
                _mPaginateSettingsLastDone[ch] = new Settings();
            }
        }
        
        // Search
        private void SearchChapter(int ch, int word, string s, bool forwards)
        {    
            // Splits s on spaces and looks for consecutive words that each contain the matching
            // search word, case-insensitively. Forwards it scans up from word and records the
            // phrase's first word; backwards it scans down and records the last word.
            // _mFoundStringLength holds the signed offset to the phrase's other end. When nothing
            // is found it moves _mFindParameters.startAt to the neighbouring chapter.
            List<string> searchWords = new List<string>();
            // Repeated spaces produce empty search words, and IndexOf with an empty string matches
            // every word.
            if (s.Contains(' '))
                searchWords.AddRange(s.Split(' '));
            else
                searchWords.Add(s);
            
            // An unloaded book ends the search with no match and no completion callback.
            if (BookNeedsLoading())
            {
                _mFindRequested = false;
                _mFoundWord = null;
                _mFoundStringLength = 0;
                return;
            }
                
            // An out-of-range chapter is handled the same way as an unloaded book.
            if (ch < 0 || ch > chapters.Count - 1)
            {
                _mFindRequested = false;
                _mFoundWord = null;
                _mFoundStringLength = 0;
                return;
            }
            
            // An unloaded chapter, or one with fewer words than the phrase, skips the scan and
            // goes straight to moving to the next chapter.
            if (!ChapterNeedsLoading(ch) && chapters[ch].words.Count >= searchWords.Count)
            {
                StringComparison comparisonType = StringComparison.OrdinalIgnoreCase;
                
                if (forwards)
                {
                    // we need to go right to a total of chapters[ch].words.Count - 1
                    // however, if we need multiple words to be searched, then it needs
                    // to be up to chapters[ch].words.Count - searchWords.Count
                    for (int distance = word; distance <= chapters[ch].words.Count - searchWords.Count; distance++)
                    {
                        // if the first word position exists in this distance from word i
                        if (chapters[ch].words[distance].s.IndexOf(searchWords[0], comparisonType) != -1)
                        {
                            // if our disance variable plus the number of completed words
                            // after the first word matches the rest of the words we're searching for (if any),
                            // success!
                            bool foundAllWords = true;
                            // Every remaining phrase word is checked against the following chapter
                            // words: for "one two" found at 5, words[6] must contain "two". The
                            // loop does not stop early on a mismatch.
                            for (int j = distance + 1; j < distance + searchWords.Count; j++)
                            {
                                if (chapters[ch].words[j].s.IndexOf(searchWords[j - distance], comparisonType) == -1)
                                {
                                    foundAllWords = false;
                                }
                            }
                            
                            if (foundAllWords)
                            {
                                // Forwards, the recorded word is the phrase's first word and the
                                // offset is positive: 2 for a three-word phrase.
                                _mFoundWord = new WordRef(ch, distance);
                                _mFoundStringLength = searchWords.Count - 1;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // The lower bound of Count - 1 keeps j from going below 0 when the earlier
                    // words are checked.
                    for (int distance = word; distance >= searchWords.Count - 1; distance--)
                    {
                        // if the final word is present at this distance, proceed
                        if (chapters[ch].words[distance].s.IndexOf(searchWords[searchWords.Count - 1], comparisonType) != -1)
                        {
                            // find whether the smae number of words precedes this FIRST word as the search string has words after its first word
                            // i.e. if this is at i = 30, and our search string is "one two three", the words at 29 and 28 should be asserted
                            bool foundAllWords = true;
                            for (int j = distance - 1; j > distance - searchWords.Count; j--)
                            {
                                // (1 + distance - j) is how far i is beyond the z = searchword.count at which it is being tested
                                // e.g. when i = 29, this = 2, which means that we are looking for searchWords[0] == "one", since we have got three words: [0] == "one", [1] == "two", [2] == "three"
                                if (chapters[ch].words[j].s.IndexOf(searchWords[searchWords.Count - (1 + distance - j)], comparisonType) == -1)
                                {
                                    foundAllWords = false;
                                }
                            }
                            if (foundAllWords)
                            {
                                // Backwards, the recorded word is the phrase's last word, so the
                                // offset is negative: -2 for a three-word phrase.
                                _mFoundWord = new WordRef(ch, distance);
                                _mFoundStringLength = -(searchWords.Count - 1);
                                break;
                            }
                        }
                    }
                }
            }
            
            // With no match recorded in _mFoundWord, the search either stops at the book's end or
            // moves startAt to the neighbouring chapter.
            if (_mFoundWord == null)
            {
                // nothing found in this chapter
                if (forwards)
                {
                    // After the last chapter, a forward search stops, resets startAt to the book's
                    // start and reports completion.
                    if (ch == chapters.Count - 1)
                    {
                        _mFindParameters.startAt = new WordRef(0, 0);
                        _mFindRequested = false;
                        OnSearchCompleted();
                        return;
                    }
                    else
                    {
                        // The search stays requested, so a later call continues from the first
                        // word of the next chapter.
                        _mFindParameters.startAt = new WordRef(ch + 1, 0);
                    }
                }
                else
                {
                    if (ch == 0)
                    {
                        // Reaching the first chapter backwards stops the search. startAt is set to
                        // the book's last chapter, at its final word when its words are loaded.
                        if (ChapterNeedsLoading(chapters.Count - 1))
                        {
                            _mFindParameters.startAt = new WordRef(chapters.Count - 1, 0); // we don't know how many words here, so set it up so that we can recall SearchChapter
                        }
                        else
                        {
                            _mFindParameters.startAt = new WordRef(chapters.Count - 1, chapters[chapters.Count - 1].words.Count - 1); // set to the final word
                        }
                        _mFindRequested = false;
                        OnSearchCompleted();
                        return;
                    }
                    else
                    {
                        // Backwards the search moves to the previous chapter's last word, or to
                        // word 0 when its length is not yet known.
                        if (ChapterNeedsLoading(ch - 1))
                            _mFindParameters.startAt = new WordRef(ch - 1, 0);
                        else
                            _mFindParameters.startAt = new WordRef(ch - 1, chapters[ch - 1].words.Count - 1);
                    }
                }
            }
            else
            {
                // A match ends the search and reports completion, leaving the match in
                // _mFoundWord.
                _mFindRequested = false;
                OnSearchCompleted();
                return;
            }
            
            // if we reach here then another thread call to this function is pending with mFindParameters.startAt set to a different position
        }

        #region WorkerPriority

        /// <summary>
        /// Sets the existing worker thread's priority; the Priority setter throws
        /// ThreadStateException if that thread has already ended.
        /// </summary>
        private void RaiseWorkerPriority()
        {
            _mWorkerThread.Priority = ThreadPriority.AboveNormal;
        }

        private void LowerWorkerPriority()
        {
            // Lowers the worker thread below normal priority, under the same condition as
            // RaiseWorkerPriority.
            _mWorkerThread.Priority = ThreadPriority.BelowNormal;
        }

        #endregion
        
        
    }
}
