// datatypes.cs

using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.IO;

namespace Freda2
{
    // A Chapter object contains all the words contained in one chapter of
    // the Spine of a Book.
    public class Chapter
    {
        /// <summary>
        /// A chapter starts unloaded and unpaginated with empty lists; the word text itself lives
        /// in the static per-chapter buffers of Word, indexed by chapter number.
        /// </summary>
        public Chapter(String _bookUri, String _chapterName, String _id, int _order) {
            loaded = false;
            paginated = false;
            bookUri = _bookUri;
            chapterName = _chapterName;
            id = _id;
            order = _order;
            anchorNames = new List <String>();
            anchorWordNums = new List <int>();
            words = new List <Word>();
            labels = new List <FredaLabel>();
            wordSizes =  new List <SizeS>();
            lines =  new List <Line>();
            pagesFirstLines = new List <int>();
        }
        public Word GetWord(int i)
        {
            return words[i];
        }

        public Word LastWord()
        {
            if (words.Count == 0) return null;
            return words[words.Count-1];
        }

        public void AddWord(Word w)
        {
            words.Add(w);
        }

        /// <summary>
        /// chapterNum must index the static Word lists, so Word.PrepareForChapters must have run
        /// with at least chapterNum+1 slots or this throws. Dropping the shared buffers here means
        /// every Word of this chapter becomes unreadable, so the word list is replaced first.
        /// </summary>
        public void EmptyWords(int chapterNum)
        {
            words = new List <Word>();
            labels = new List <FredaLabel>();
            anchorNames = new List <String>();
            anchorWordNums = new List <int>();
            wordSizes =  new List <SizeS>();
            lines =  new List <Line>();
            pagesFirstLines = new List <int>();
            Word.AllMyWords[chapterNum] = null;
            Word.AllMyAnchors[chapterNum] = null;
            Word.CountAllMyWords[chapterNum] = 0;
            Word.CountAllMyAnchors[chapterNum] = 0;
        }
        
        /// <summary>
        /// Does nothing on an empty chapter, so a break requested before any word is silently lost.
        /// </summary>
        public void SetLineBreakOnLastWord()
        {
            if (WordCount() != 0)
                words[WordCount()-1].lineBreakAfter = true;
        }
        
        public void SetPageBreakOnLastWord()
        {
            if (WordCount() != 0)
                words[WordCount()-1].pageBreakAfter =  true;
        }

        public int WordCount()
        {
            return words.Count;
        }

        // Return the page number in which the given word can be found.
        // Return -1 if cannot be found.
        public int PageNumberForWord(int w)
        {
            if (lines == null || lines.Count == 0) return -1;
            if (pagesFirstLines == null || pagesFirstLines.Count == 0) return -1;
            
            int pg = -1;
            int numPages = pagesFirstLines.Count;
            for (int i=0; i < numPages; i++)
            {
                int firstLinenum = pagesFirstLines[i];
                int lastLinenum;
                if (i == pagesFirstLines.Count - 1) lastLinenum = lines.Count - 1;
                else lastLinenum = pagesFirstLines[i+1] - 1;

                int firstWord = lines[firstLinenum].firstWord;
                int lastWord = lines[lastLinenum].lastWord;
                if (w >= firstWord && w <= lastWord)
                {
                    pg = i;
                    break;
                }
            }
            return pg;
        }

        /// <summary>
        /// Returns -1 when the chapter is not paginated or when pg or its first line lies past the
        /// end; a negative pg is not checked and throws.
        /// </summary>
        public int FirstWordOnPage(int pg)
        {
            if (lines == null || lines.Count == 0) return -1;
            if (pagesFirstLines == null || pagesFirstLines.Count == 0) return -1;
            if (pg >= pagesFirstLines.Count) return -1;
            int lnum = pagesFirstLines[pg];
            if (lnum >= lines.Count) return -1;
            return lines[lnum].firstWord;
        }

        public bool loaded { get; set; }
        public bool paginated { get; set; }
        public String bookUri { get; set; }
        public String chapterName { get; set; } // eg, "chapter01.html"
        public String id;
        public int order { get; set; }
        public List<Word> words;
        public List<FredaLabel> labels;
        public List<String> anchorNames;
        public List<int> anchorWordNums;
        public List <SizeS> wordSizes;
        public List <Line> lines;
        public List <int> pagesFirstLines;
    }

    // A Line contains the words to display on one line.
    public class Line
    {
        public Line() {
            wordStartPosition = new List <float>();
        }

        public int firstWord { get; set; }
        public int lastWord { get; set; }
        public float height { get; set; }
        /// <summary>
        /// Set by layout so pagination starts a new page at this line regardless of remaining
        /// height.
        /// </summary>
        public bool forceToStartNewPage { get; set; } // true means, this line is the first on a new page
        public float availableScreenWidth { get; set; }
        public List<float> wordStartPosition; // left edges of each word on this line
    }

    // This class represents uniquely one point in one chapter. (ie, a word in one chapter). 
    // Many instances of this object type can point to the same underlying word.
    public class WordRef
    {
        public WordRef(WordRef that)
        {
            c = that.c;
            w = that.w;
            valid = that.valid;
        }
    
        public WordRef(WordRefValidity v)
        {
            c = 0;
            w = 0;
            valid = v;
        }

        public WordRef(int _c, int _w)
        {
            c = _c;
            w = _w;
            valid = WordRefValidity.Valid;
        }

        public WordRef(WordRefValidity v, int _c, int _w)
        {
            c = _c;
            w = _w;
            valid = v;
        }

        /// <summary>
        /// Uses TryEnter rather than a blocking lock so the UI thread never waits on a chapter
        /// being paginated; if the lock is taken, the same position comes back as TBD. Leaving the
        /// last page of a chapter moves to word 0 of the next chapter without checking that it is
        /// loaded.
        /// </summary>
        public WordRef NextPage()
        {
            if (isInvalid) return new WordRef(WordRefValidity.Invalid);
            if (Monitor.TryEnter(Program.Book.chapterLocks[c]))
            {
                try {
                    int pg = Program.Book.PageNumberForWord(this, false);
                    int nextPageNum = pg+1;
                    int numPagesInChapter = Program.Book.NumPagesInChapter(c);

                    if (pg == -1) return new WordRef(WordRefValidity.TBD, c, w);

                    if (!Program.Book.ReadyToRenderChapter(c)) return new WordRef(WordRefValidity.TBD, c, w);
                
                    if (nextPageNum >= numPagesInChapter)
                    {
                        // try next chapter
                        if (c < Program.Book.chapters.Count-1)
                            return new WordRef(c+1, 0);
                        else
                            return new WordRef(WordRefValidity.Invalid);
                    }
                
                    return Program.Book.FirstWordOnPage(c, nextPageNum);
                }
                finally {
                    Monitor.Exit(Program.Book.chapterLocks[c]);
                }
            }

            return new WordRef(WordRefValidity.TBD, c, w);
        }

        /// <summary>
        /// On the first page of a chapter this needs the previous chapter's lock too, still taken
        /// without blocking. If that chapter is busy or not ready, the word index -1 in the TBD
        /// result marks that its last page is still to be found.
        /// </summary>
        public WordRef PreviousPage()
        {

            if (isInvalid) return new WordRef(WordRefValidity.Invalid);
            if (Monitor.TryEnter(Program.Book.chapterLocks[c]))
            {
                try {
                    int pg = Program.Book.PageNumberForWord(this, false);
                    int prevPageNum = pg-1;
                
                    if (pg == -1) return new WordRef(WordRefValidity.TBD, c, w);
                
                    if (pg == 0)
                    {
                        // try previous chapter
                        if (c > 0)
                        {
                            if (Monitor.TryEnter(Program.Book.chapterLocks[c-1]))
                            {
                                try {
                                    int numPagesInChapter = Program.Book.NumPagesInChapter(c-1);
                                    if (!Program.Book.ReadyToRenderChapter(c-1))
                                        return new WordRef(WordRefValidity.TBD, c-1, -1);
                                        
                                    return Program.Book.FirstWordOnPage(c-1, numPagesInChapter-1);
                                }
                                finally {
                                    Monitor.Exit(Program.Book.chapterLocks[c-1]);
                                }
                            }

                            return new WordRef(WordRefValidity.TBD, c-1, -1);
                        }
                        else
                            return new WordRef(WordRefValidity.Invalid);
                    }
                
                    return Program.Book.FirstWordOnPage(c, prevPageNum);
                }
                finally {
                    Monitor.Exit(Program.Book.chapterLocks[c]);
                }
            }
            return new WordRef(WordRefValidity.TBD, c, w);

        }

        public WordRef NextChapter()
        {
            if (isInvalid) return new WordRef(WordRefValidity.Invalid);

            if (c < Program.Book.chapters.Count-1)
                return new WordRef(c+1, 0);
            else
                return new WordRef(WordRefValidity.Invalid);
        }

        public WordRef PreviousChapter()
        {
            if (isInvalid) return new WordRef(WordRefValidity.Invalid);

            if (c > 0)
                return new WordRef(c-1, 0);
            else
                return new WordRef(WordRefValidity.Invalid);
        }

        /// <summary>
        /// A TBD reference is copied unchanged rather than advanced, since its chapter may not yet
        /// hold words. Crossing a chapter end does not check that the neighbour chapter is loaded.
        /// </summary>
        public WordRef NextWord()
        {
            if (isInvalid) return new WordRef(WordRefValidity.Invalid);
            if (isTBD) return new WordRef(this); // ref to same word, maybe stale

            if (w == Program.Book.chapters[c].words.Count-1)
            {
                // this is the last word of the chapter...
                // try jumping to the next chapter, first word
                if (c == Program.Book.chapters.Count-1) return new WordRef(WordRefValidity.Invalid);
                return new WordRef(c+1, 0);
            }
            else
                return new WordRef(c, w+1);
        }

        /// <summary>
        /// Stepping back from word 0 lands on the last word of the previous chapter; if that
        /// chapter has no words yet, the index becomes -1.
        /// </summary>
        public WordRef PreviousWord()
        {
            if (isInvalid) return new WordRef(WordRefValidity.Invalid);
            if (isTBD) return new WordRef(this); // ref to same word, maybe stale

            if (w == 0)
            {
                // this is the first word of the chapter...
                // try jumping to the previous chapter, last word
                if (c == 0) return new WordRef(WordRefValidity.Invalid);
                return new WordRef(c-1, Program.Book.chapters[c-1].words.Count-1);
            }
            else
                return new WordRef(c, w-1);
        }

        public bool isInvalid { get { return valid == WordRefValidity.Invalid; } }
        public bool isTBD { get { return valid == WordRefValidity.TBD; } }

        /// <summary>
        /// Validity takes part in equality, so a TBD and a Valid reference to the same word are not
        /// equal. This overload does not override Object.Equals.
        /// </summary>
        public bool Equals(WordRef that)
        {
            return (c == that.c && w == that.w && valid == that.valid);
        }
    
        public int c;
        public int w;
        private WordRefValidity valid;
    }



    // This class represents a word in a chapter.  All strings within a chapter
    // are stored in a single StringBuilder.  The Chapter class contains a vector or Word instances,
    // The Word class contains pointers into the string builder, which contains the actual text
    // for the word, plus style attributes like bold or italic or hyperlink.
    public class Word 
    {
    
        /// <summary>
        /// chapterNum is narrowed to 16 bits, so chapters above 65535 would wrap. The shared
        /// buffers for this chapter are created on first use.
        /// </summary>
        public Word(int chNum)
        {
            chapterNum = (UInt16) chNum;
            sFirstChar = -1;
            sNumChars = 0;
            aFirstChar = -1;
            aNumChars = 0;
            flags = 0;
            if (AllMyWords[chapterNum] == null) 
                AllMyWords[chapterNum] = new StringBuilder(10000);
            if (AllMyAnchors[chapterNum] == null)
                AllMyAnchors[chapterNum] = new StringBuilder(100);
        }
        
        /// <summary>
        /// Rebuilds the string one character at a time from the shared buffer on each read, so
        /// callers in loops pay for a fresh allocation every time.
        /// </summary>
        public String s {
            get {
                if (sFirstChar == -1 || sNumChars == 0) return "";
                StringBuilder sb = new StringBuilder();
                for (int i=0; i < sNumChars; i++)
                {
                    sb = sb.Append(AllMyWords[chapterNum][sFirstChar+i]);
                }
                return sb.ToString();
            }
            set {
                if (value == null || value == "") 
                {
                    sFirstChar = -1;
                    sNumChars = 0;
                }
                else
                {
                    // append the value to the static member.
                    int idxOfAllMyWords = AllMyWords[chapterNum].Length;
                    AllMyWords[chapterNum] = AllMyWords[chapterNum].Append(value);
                    sFirstChar = idxOfAllMyWords;
                    // Length is cast to Int16, so a word longer than 32767 characters wraps to a
                    // negative count and reads back as empty or throws.
                    sNumChars = (Int16) value.Length;
                    CountAllMyWords[chapterNum]++;
                }
            }
        }
        
        public String anchorHref {
            get {
                if (aFirstChar == -1 || aNumChars == 0) return "";
                StringBuilder sb = new StringBuilder();
                for (int i=0; i < aNumChars; i++)
                {
                    sb = sb.Append(AllMyAnchors[chapterNum][aFirstChar+i]);
                }
                return sb.ToString();
            }
            set {
                if (value == null || value == "") 
                {
                    aFirstChar = -1;
                    aNumChars = 0;
                }
                else
                {
                    // append the value to the static member.
                    int idxOfAllMyAnchors = AllMyAnchors[chapterNum].Length;
                    AllMyAnchors[chapterNum] = AllMyAnchors[chapterNum].Append(value);
                    aFirstChar = idxOfAllMyAnchors;
                    aNumChars = (Int16) value.Length;
                    CountAllMyAnchors[chapterNum]++;
                }
            }
        }
        
        public bool italic {
            get { return (flags & ITALIC) == ITALIC; }
            set { if (value) flags |= ITALIC; else flags &= (UInt16) (~ITALIC); }
        }
        public bool bold {
            get { return (flags & BOLD) == BOLD; }
            set { if (value) flags |= BOLD; else flags &= (UInt16) (~BOLD); }
        }
        public bool large {
            get { return (flags & LARGE) == LARGE; }
            set { if (value) flags |= LARGE; else flags &= (UInt16) (~LARGE); }
        }
        public bool lineBreakAfter {
            get { return (flags & LINEBREAKAFTER) == LINEBREAKAFTER; }
            set { if (value) flags |= LINEBREAKAFTER; else flags &= (UInt16) (~LINEBREAKAFTER); }
        }
        public bool isImage {
            get { return (flags & ISIMAGE) == ISIMAGE; }
            set { if (value) flags |= ISIMAGE; else flags &= (UInt16) (~ISIMAGE); }
        }

        public enum MarginSize
        {
            None = 0,
            Small = 1,
            Medium = 2,
            Large = 3
        };
        
        public enum Alignment
        {
            Left = 0,
            Right = 1,
            Justify = 2,
            Center = 3
        }

        public enum Direction {
            LTR = 0,
            RTL = 1
        }
        
        public MarginSize indentLeft {
            get {
                int margin = 0;
                if ((flags & INDENTLEFT1) == INDENTLEFT1) margin += 1;
                if ((flags & INDENTLEFT2) == INDENTLEFT2) margin += 2;
                return (MarginSize) margin;
            }
            set {
                switch (value)
                {
                    case MarginSize.None:
                        flags &= (UInt16) (~INDENTLEFT1);
                        flags &= (UInt16) (~INDENTLEFT2);
                        break;

                    case MarginSize.Small:
                        flags |= INDENTLEFT1;
                        flags &= (UInt16) (~INDENTLEFT2);
                        break;

                    case MarginSize.Medium:
                        flags &= (UInt16) (~INDENTLEFT1);
                        flags |= INDENTLEFT2;
                        break;

                    case MarginSize.Large:
                        flags |= INDENTLEFT1;
                        flags |= INDENTLEFT2;
                        break;
                }
            }
        }
        
        public MarginSize indentRight {
            // this is the right margin for the *paragraph* containing this word,
            // not the right position for the word itself.
            get {
                int margin = 0;
                if ((flags & INDENTRIGHT1) == INDENTRIGHT1) margin += 1;
                if ((flags & INDENTRIGHT2) == INDENTRIGHT2) margin += 2;
                return (MarginSize) margin;
            }
            set {
                switch (value)
                {
                    case MarginSize.None:
                        flags &= (UInt16) (~INDENTRIGHT1);
                        flags &= (UInt16) (~INDENTRIGHT2);
                        break;

                    case MarginSize.Small:
                        flags |= INDENTRIGHT1;
                        flags &= (UInt16) (~INDENTRIGHT2);
                        break;

                    case MarginSize.Medium:
                        flags &= (UInt16) (~INDENTRIGHT1);
                        flags |= INDENTRIGHT2;
                        break;

                    case MarginSize.Large:
                        flags |= INDENTRIGHT1;
                        flags |= INDENTRIGHT2;
                        break;
                }
            }
        }

        public bool pageBreakBefore {
            get { return (flags & PAGEBREAKBEFORE) == PAGEBREAKBEFORE; }
            set { if (value) flags |= PAGEBREAKBEFORE; else flags &= (UInt16) (~PAGEBREAKBEFORE); }
        }
        public bool pageBreakAfter {
            get { return (flags & PAGEBREAKAFTER) == PAGEBREAKAFTER; }
            set { if (value) flags |= PAGEBREAKAFTER; else flags &= (UInt16) (~PAGEBREAKAFTER); }
        }

        public bool indentBefore {
            get { return (flags & INDENTBEFORE) == INDENTBEFORE; }
            set { if (value) flags |= INDENTBEFORE; else flags &= (UInt16) (~INDENTBEFORE); }
        }
        
        public bool startOfPara {
            get { return (flags & STARTOFPARA) == STARTOFPARA; }
            set { if (value) flags |= STARTOFPARA; else flags &= (UInt16) (~STARTOFPARA); }
        }
        
        public bool noSpaceBefore {
            get { return (flags & NOSPACEBEFORE) == NOSPACEBEFORE; }
            set { if (value) flags |= NOSPACEBEFORE; else flags &= (UInt16) (~NOSPACEBEFORE); }
        }
        
        /// <summary>
        /// Alignment uses the two low bits 0 and 1, which the named flags start above at bit 2. The
        /// setter clears only those bits, so values above 3 would spill into ITALIC.
        /// </summary>
        public Alignment align {
            get { return (Alignment) (flags & 0x0003); }
            set { flags &= 0xFFFC; flags |= (byte) value; }
        }

        /// <summary>
        /// Only lengths and flags are written; the start offsets are not stored because BinRead
        /// rebuilds them by adding lengths in order. Words must therefore be read back in exactly
        /// the order written, with the buffers restored to match.
        /// </summary>
        public void BinWrite(BinaryWriter bw)
        {
            bw.Write(sNumChars);
            bw.Write(aNumChars);
            bw.Write(flags);
        }

        /// <summary>
        /// Example: lengths 3 then 5 with wordStartIndex starting at 0 give the first word offset
        /// 0, the second offset 3, and leave the index at 8.
        /// </summary>
        public void BinRead(BinaryReader br, ref int wordStartIndex, ref int anchorStartIndex)
        {
            sFirstChar = wordStartIndex;
            sNumChars = br.ReadInt16();
            wordStartIndex += sNumChars;

            aFirstChar = anchorStartIndex;
            aNumChars = br.ReadInt16();
            anchorStartIndex += aNumChars;

            flags = br.ReadUInt16();
        }

        // sets up one empty slot per chapter in the static per-chapter lists.
        public static void PrepareForChapters(int numChapters)
        {
            List <StringBuilder> words = new List <StringBuilder>();
            List <StringBuilder> anchors = new List <StringBuilder>();
            List <int> wordCounts = new List <int>();
            List <int> anchorCounts = new List <int>();
            for (int i=0; i < numChapters; i++)
            {
                words.Add(null);
                anchors.Add(null);
                wordCounts.Add(0);
                anchorCounts.Add(0);
            }
            AllMyWords = words;
            AllMyAnchors = anchors;
            CountAllMyWords = wordCounts;
            CountAllMyAnchors = anchorCounts;
        }

        private static UInt16 ITALIC =         1 << 2;
        private static UInt16 BOLD =           1 << 3;
        private static UInt16 LARGE =          1 << 4;
        private static UInt16 LINEBREAKAFTER = 1 << 5;
        private static UInt16 ISIMAGE =        1 << 6;
        private static UInt16 INDENTLEFT1 =    1 << 7;
        private static UInt16 INDENTLEFT2 =    1 << 8;
        private static UInt16 INDENTRIGHT1 =   1 << 9;
        private static UInt16 INDENTRIGHT2 =   1 << 10;
        private static UInt16 PAGEBREAKBEFORE = 1 << 11;
        private static UInt16 PAGEBREAKAFTER =  1 << 12;
        private static UInt16 INDENTBEFORE =    1 << 13;
        private static UInt16 STARTOFPARA =     1 << 14;
        private static UInt16 NOSPACEBEFORE =   1 << 15;
        
        // these are all typically concatenated across all words in a chapter
        public static List <StringBuilder> AllMyWords = new List <StringBuilder>();
        public static List <int> CountAllMyWords = new List <int>();
        public static List <StringBuilder> AllMyAnchors = new List <StringBuilder>();
        public static List <int> CountAllMyAnchors = new List <int>();
        
        private int sFirstChar; // the word comprises all chars from here for sNumChars
        private Int16 sNumChars;
        
        private int aFirstChar; // the whole text of the <a> element, if any
        private Int16 aNumChars;
        
        private UInt16 flags;

        private UInt16 chapterNum;
    }

    // Details about a word, passed back to the app.
    public class WordDetails
    {
        public String  text;
        public String  associatedLabel;
        public WordRef wr;
        public bool   isImage;
        public bool   isHref;    
        public bool   isBookmark;
        public bool   isFoundText;
    }

    // A Bookmark is a bookmark.
    public class Bookmark: IComparable
    {
        public Bookmark()
        {
            wr = new WordRef(WordRefValidity.Invalid);
            word = "";
            annotation = "";
        }

        public Bookmark(Bookmark that)
        {
            wr = new WordRef(that.wr);
            word = that.word;
            annotation = that.annotation;
        }

        public Bookmark(WordRef _wr, String _word, String _annotation)
        {
            wr = new WordRef(_wr);
            word = _word;
            annotation = _annotation;
        }

        /// <summary>
        /// Orders by chapter, then word index, so Bookmarks.Add keeps the list in reading order.
        /// Subtraction is fine here because both indices are non-negative and small.
        /// </summary>
        public int CompareTo(object obj) 
        {
            if (obj is Bookmark) {
                Bookmark that = (Bookmark) obj;
                if (that.wr.c == wr.c) return wr.w - that.wr.w;
                return wr.c - that.wr.c;
            }
            else throw new ArgumentException("Bookmark.CompareTo: Object is not a Bookmark");
        }
        
        public WordRef wr;
        public String word;
        public String annotation;
    }

    public class Bookmarks 
    {
        public Bookmarks()
        {
            _mItems = new List<Bookmark>(); 
        }
        
        // public properties
        public List<Bookmark> items
        {
            get { return _mItems; }
        }

        /// <summary>
        /// Re-sorts the whole list on each add; duplicates at the same word are kept.
        /// </summary>
        public void Add(Bookmark item)
        {
            _mItems.Add(item);
            _mItems.Sort();
        }
        
        private List<Bookmark> _mItems;
    }

    // The table of contents holds a list of TocEntry's.
    public class TableOfContents
    {
        public TableOfContents()
        {
            entries = new List<TocEntry>();
        }
        
        public List<TocEntry> entries;
    }

    // A lock object used when modifying the underlying words data structure.
    public class BookLock
    {
        public BookLock() {}
    }


    // A class that holds a label from an anchor tag, and the word it refers to.
    public class FredaLabel
    {
        public FredaLabel(String _id, WordRef _wr) {
            id = _id;
            wr = new WordRef(_wr);
        }
        public FredaLabel(FredaLabel that) {
            id = that.id;
            wr = new WordRef(that.wr);
        }

        public String id;
        public WordRef wr;
    }



    // This will hold Trivial CSS data.
    // A trivial CSS file is one that consists of a set of declarations of the form: 
    // object {attrib1: foo; attrib2: bar;}, where the object is a (all of the following are mutually exclusive)
    //     1) element name like <h1>
    //     2) element | class combination like <p class="hello">
    //     3) element # id combination <blockquote id="marshmallow">
    //     4) element . child-class combination like h1 . p  (get <h1>foobar <p>hellow</p> </h1>
    //        with attributes from h1 . p Applied to the <p> element.
    //     5) some combination of these.

    public class TrivialSelector
    {
        public string elementName;
        public string elementClass;
        public string elementId;
        public string childClass; // the class of the immediate descendant of the selected element.
        
        public override string ToString()
        {
            return elementName + "." + childClass + ", #" + elementId + ", ." + elementClass;
        }
    }

    public class TrivialDeclaration
    {
        public TrivialSelector selector;
        public WordAttributes attributes;
    }

    public class TrivialDocument
    {
        public List<TrivialDeclaration> declarations;

        // this generates a WordAttribute struct by extracting all relevant entries from
        // TrivialCSS that match tag/attr (name/value) pairs.  First looks for matching element names, then
        // element classes, then combinations, then ids.
        public WordAttributes GetAttributesForTag(String tagName, String className, String idName)
        {
            WordAttributes attribs = new WordAttributes();
            if (declarations == null || declarations.Count == 0) return attribs;

            // FIRST, Apply all attributes for the element name
            if (tagName != null)
            {
                foreach (TrivialDeclaration decl in declarations)
                {
                    string sEN = decl.selector.elementName;
                    string sCC = decl.selector.childClass;
                    if (sEN != null && sCC == null)
                    {
                        if (sEN == tagName)
                        {
                            attribs.Add(decl.attributes);
                        }
                    }
                }
            }

            // THEN, add the attributes for the element class. These will override wrt the
            // attributes possibly added in the previous step.
            if (className != null)
            {
                foreach (TrivialDeclaration decl in declarations)
                {
                    string sEC = decl.selector.elementClass;
                    if (sEC != null)
                    {
                        if (sEC == className) 
                        {
                            attribs.Add(decl.attributes);
                        }
                    }
                }
            }

            // THEN, add the attributes for the element name + childclass 
            if (className != null && tagName != null)
            {
                foreach (TrivialDeclaration decl in declarations)
                {
                    string sEN = decl.selector.elementName;
                    string sCC = decl.selector.childClass;
                    if (sEN != null && sCC != null)
                    {
                        if (sEN == tagName && sCC == className)
                        {
                            attribs.Add(decl.attributes);
                        }
                    }
                }
            }


            // FINALLY, add ID's, if any. They override all previous attributes.
            if (idName != null)
            {
                foreach (TrivialDeclaration decl in declarations)
                {
                    string sEI = decl.selector.elementId;
                    if (sEI != null)
                    {
                        if (sEI == idName)
                        {
                            attribs.Add(decl.attributes);
                        }
                    }
                }
            }

            return attribs;
        }
        
    }

    // contains the subset of CSS declarations that are in force at any time,
    // as a stack of attributes for the open tags.
    public class TrivialDeclarationsInScope
    {
        public TrivialDeclarationsInScope()
        {
            tagAttribs = new List<AttribsForTag>();
        }
    
        public void AddAttribsForTag(string tag, WordAttributes attribs)
        {
            tagAttribs.Add(new AttribsForTag(tag, attribs));
        }
        
        // removes the attribs, and returns the match if any. returns
        // empty attributes otherwise.
        public WordAttributes RemoveAttribsForTag(string tagName)
        {
            WordAttributes r = new WordAttributes();
            if (tagAttribs.Count != 0) {
                for (int i = tagAttribs.Count - 1; i >= 0; i--)
                {
                    if (tagAttribs[i].tag == tagName) 
                    {
                        r = tagAttribs[i].attribs;
                        tagAttribs.RemoveAt(i);
                        return r;
                    }
                }
            }
            
            return new WordAttributes();
        }
        
        public List <AttribsForTag> tagAttribs;
    }
    
    // this structure serves to contain the attributes in force, related to
    // a certain (open) XML tag.
    public class AttribsForTag
    {
        public AttribsForTag(string t, WordAttributes a)
        {
            tag = t;
            attribs = a;
        }
        
        public string tag;
        public WordAttributes attribs;
    }
  

    // Whether a WordRef points at a known word, at nothing, or at a word whose page is not yet known.
    public enum WordRefValidity { Valid, Invalid, TBD }

    // The measured size of one word, as the sizes cache stores it (two Int16s).
    public struct SizeS
    {
        public short Width;
        public short Height;
    }

    // One entry of the table of contents.
    public struct TocEntry
    {
        public string href;
        public string text;
        public string id;
        public int playOrder;
        public TableOfContents subEntries;
    }

    // What to search for, where to start, and in which direction.
    public class FindParameters
    {
        public string searchFor;
        public WordRef startAt;
        public bool searchForwards;
    }
}
