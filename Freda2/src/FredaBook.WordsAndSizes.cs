/*
 * Turns parsed chapter markup into a word list, then caches that list and the measured pixel size
 * of each word in binary files in the book's temp folder. HandleClosingTag runs as each closing
 * tag is parsed. It pops the tag's scoped attributes, updates the parser flags passed by ref, and
 * appends marker words: image words whose string names a spacer such as "parabreak" or
 * "marginsmall". MeasureChapter turns every word, markers included, into a SizeS using the
 * target's font and screen settings. Markers get zero or negative sizes that stand for vertical
 * space. The Save/Load pairs write and read "W" (words) and "S" (sizes) .dat files, each starting
 * with the program version. Words must be loaded or built before sizes, because
 * LoadWordSizesFromDatFile rejects a file whose entry count differs from the chapter's word count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Schema;

using System.Drawing;
using System.Drawing.Imaging;
using ThreadState=System.Threading.ThreadState;

using Freda2.CSS;

namespace Freda2
{
  public partial class FredaBook
  {
    /// <summary>
    /// Returns the attributes still in scope after the closed tag's own attributes are removed. The
    /// caller applies these to the words that follow. The ref flags and strings are parser state
    /// shared with the opening-tag and text handling, and they are changed here in place.
    /// </summary>
    WordAttributes HandleClosingTag(string closeTagName, int chapterNumber,
      ref TrivialDeclarationsInScope inScope,
      ref bool inHeading, ref bool inBody, ref bool inParagraph, ref bool inList,
      ref Word.Direction textDirection,
      ref List<TrivialDocument> internalStyleSheets, ref string internalStyleSheetText,
      ref string anchorHref
      )
    {
      WordAttributes ret;
      // Scoped attributes are popped, and margin, page-break and direction effects applied, only
      // inside the body. Tags closed in the head leave inScope untouched.
      if (inBody)
      {
        WordAttributes attrs = inScope.RemoveAttribsForTag(closeTagName);
        if (attrs.marginBelow!=null && attrs.marginBelow!=Word.MarginSize.None) {
          // The previous word is given a line break first, so the marker word below sits on a line
          // of its own.
          chapters[chapterNumber].SetLineBreakOnLastWord();
        
          // A margin marker is an image word whose string is a keyword rather than a file path.
          // MeasureChapter recognises these keywords and gives them a negative height in
          // proportion to the screen.
          Word whr = new Word(chapterNumber);
          whr.isImage = true;
          whr.align = Word.Alignment.Center;
          whr.lineBreakAfter = true;
          switch(attrs.marginBelow??Word.MarginSize.None) {
          case Word.MarginSize.None: 
            whr.s = "marginnone"; break;
          case Word.MarginSize.Small: 
            whr.s = "marginsmall"; break;
          case Word.MarginSize.Medium: 
            whr.s = "marginmedium"; break;
          case Word.MarginSize.Large: 
            whr.s = "marginlarge"; break;
          default:
            break;
          }
          chapters[chapterNumber].AddWord(whr);
        }
        // A null pageBreakAfter counts as false, so only an explicit true adds the page break.
        if (attrs.pageBreakAfter??false) {
          chapters[chapterNumber].SetPageBreakOnLastWord();
        }
        if (attrs.direction!=null) {
          textDirection = Word.Direction.LTR;
          if (textDirection!=attrs.direction) {
            chapters[chapterNumber].SetLineBreakOnLastWord();
            Word whr = new Word(chapterNumber);
            whr.isImage = true;
            whr.align = Word.Alignment.Center;
            whr.lineBreakAfter = true;
            if (textDirection==Word.Direction.LTR) {
              whr.s = "direction-ltr";
            } else {            
              whr.s = "direction-rtl";
            }
            chapters[chapterNumber].AddWord(whr);
          }
        }
      }

      // The return value is rebuilt from every entry left in scope after the removal above. Text
      // after the closing tag therefore loses the closed tag's styling but keeps that of the
      // enclosing tags.
      ret = new WordAttributes();
      foreach (var atts in inScope.tagAttribs) {
        ret.Add(atts.attribs);
      }

      // Only the first matching branch in this chain runs. Apart from "style", every branch also
      // needs inBody, so closing tags outside the body change nothing else.
      if (inBody && closeTagName.Equals("body"))
      {
        inBody = false;
      }
      else if (inBody && (closeTagName.Equals("h1") || closeTagName.Equals("h2") ||
                          closeTagName.Equals("h3") || closeTagName.Equals("h4") ||
                          closeTagName.Equals("h5") || closeTagName.Equals("h6")))
      {
        inHeading = false;
        chapters[chapterNumber].SetLineBreakOnLastWord();
      }

      else if (!inBody && closeTagName.Equals("style"))
      {
        // inline style, let's add it to the list.
        CSSParser slp = new CSSParser();
        // The collected text is parsed as CSS and converted into trivial declarations. A parse
        // failure is only logged, and that sheet is left out of the list.
        try
        {
          slp.ParseText(internalStyleSheetText);
          TrivialDocument doc = new TrivialDocument();
          doc.declarations = slp.CSSDocument.ConvertToTrivialDeclarations();
          internalStyleSheets.Add(doc);
        }
        catch (System.Exception) {
          Program.LogMessage("Problem opening internal style sheet in chapter "+chapterNumber.ToString());
        }
        
        // Set to null whether the parse worked or not, so the next style block starts from empty
        // text.
        internalStyleSheetText = null; // and stops writing characters to it
      }

      else if (inBody && closeTagName.Equals("p"))
      {
        // Closing a paragraph ends the line and then appends a "parabreak" marker. MeasureChapter
        // sizes that marker as a negative-height gap one line of normal text tall.
        inParagraph = false;
        chapters[chapterNumber].SetLineBreakOnLastWord();

        Word whr = new Word(chapterNumber);
        whr.isImage = true;
        whr.align = Word.Alignment.Center;
        whr.lineBreakAfter = true;
        whr.s = "parabreak";
        chapters[chapterNumber].AddWord(whr);
      }
      else if (inBody && closeTagName.Equals("footnote"))
      {
        // A footnote closes with a "]" word. It takes the attributes still in scope (set by
        // SetWordAttribsFromSelf), so it matches the surrounding text and not the footnote's own
        // styling.
        Word whr = new Word(chapterNumber);
        whr.s = "]";
        ret.SetWordAttribsFromSelf(whr);
        chapters[chapterNumber].AddWord(whr);
      }
      else if (inBody && closeTagName.Equals("div"))
      {
        inParagraph = false;
        chapters[chapterNumber].SetLineBreakOnLastWord();
      }
      else if (inBody && (closeTagName.Equals("table") ||
                          closeTagName.Equals("ol") || closeTagName.Equals("ul") ||
                          closeTagName.Equals("dl")))
      {
        // Closing any of these four container tags clears inList and ends the current line.
        inList = false;
        chapters[chapterNumber].SetLineBreakOnLastWord();
      }
      else if (inBody && (closeTagName.Equals("tr") || closeTagName.Equals("li")))
      {
        chapters[chapterNumber].SetLineBreakOnLastWord();
      }
      else if (inBody && (closeTagName.Equals("dd")))
      {
        chapters[chapterNumber].SetLineBreakOnLastWord();
      }
      else if (inBody && closeTagName.Equals("a"))
      {
        // Set to the empty string rather than null, which ends the link target for words that
        // follow.
        anchorHref = "";
      }
      else if (inBody && closeTagName.Equals("br"))
      {
        // A br ends the line and adds a "parabreak" only if the last word is not one already. So
        // "text<br/><br/>" gives a single parabreak, and a br straight after a closed paragraph
        // adds none. No marker is added while the chapter has no words.
        chapters[chapterNumber].SetLineBreakOnLastWord();
        Word lastWord = chapters[chapterNumber].LastWord();
        if ((lastWord!=null) && (lastWord.s!="parabreak")) {
          Word whr = new Word(chapterNumber);
          whr.isImage = true;
          whr.align = Word.Alignment.Center;
          whr.lineBreakAfter = true;
          whr.s = "parabreak";
          chapters[chapterNumber].AddWord(whr);
        }
      }

      return ret;
    }

    /// <summary>
    /// Writes the chapter's words, anchors and labels to "W&lt;chapter&gt;_&lt;key&gt;.dat". For
    /// chapter 3 and key "abc" that is "W3_abc.dat". The data is written to "W3_abc.da1" first and
    /// then moved over the .dat file. A write that fails part way therefore leaves the old .dat
    /// file in place.
    /// </summary>
    void SaveChapterToDatFile(int chapterNumber, string fileNameKey)
    {
      // Save the cache of the words for this chapter
      string bookname = (string) _mTargetSettings["bookname"].value;
      string tempPath = Program.BookTempFolder(bookname);
      string filkey = "W" + chapterNumber.ToString() + "_" + fileNameKey;
      string fileTempName = Path.Combine(tempPath, filkey + ".da1");
      string fileName = Path.Combine(tempPath, filkey + ".dat");
      chapters[chapterNumber].WordCount();

      // Paths are built before this check. It only stops the write when the bookname setting is
      // null or empty.
      if (bookname == null || bookname == "")
      {
        Program.LogMessage("SaveChapterToDatFile called when bookId is null");
        return;
      }

      #region save in temporary file
      if (!Directory.Exists(tempPath))
        Directory.CreateDirectory(tempPath);

      // The field order here must match LoadChapterFromDatFile: version major and minor, word
      // count, anchor count, the two accumulated strings, the per-word records, the anchor pairs,
      // and the label triples.
      using (BinaryWriter w = new BinaryWriter(File.Open(fileTempName, FileMode.Create)))
      {
        // Write the version and the number of words
        w.Write(Program.VersionMajor);
        w.Write(Program.VersionMinor);
        w.Write(Word.CountAllMyWords[chapterNumber]);
        w.Write(Word.CountAllMyAnchors[chapterNumber]);
        w.Write(Word.AllMyWords[chapterNumber].ToString());
        w.Write(Word.AllMyAnchors[chapterNumber].ToString());

        // Write the word data
        for (int i = 0; i < Word.CountAllMyWords[chapterNumber]; i++)
        {
          // The loop bound is the shared count in Word.CountAllMyWords, not the length of the
          // words list. The loader reads back exactly this many BinRead records.
          chapters[chapterNumber].words[i].BinWrite(w);
        }

        // Write the anchors
        int numAnchors = chapters[chapterNumber].anchorNames.Count;
        w.Write(numAnchors);
        for (int i = 0; i < numAnchors; i++)
        {
          w.Write(chapters[chapterNumber].anchorNames[i]);
          w.Write(chapters[chapterNumber].anchorWordNums[i]);
        }

        // Write the Label dictionary
        int numLabels = chapters[chapterNumber].labels.Count;
        w.Write(numLabels);
        for (int i = 0; i < numLabels; i++)
        {
          // Each label is stored as its word reference (c, then w) followed by its id. The loader
          // rebuilds a WordRef and a FredaLabel from these in the same order.
          w.Write(chapters[chapterNumber].labels[i].wr.c);
          w.Write(chapters[chapterNumber].labels[i].wr.w);
          w.Write(chapters[chapterNumber].labels[i].id);
        }
      }
      #endregion
      // Move temporary file onto original file
      if (File.Exists(fileName))
        File.Delete(fileName);
      // Any existing file is deleted first so that File.Move can put the new file in its place.
      File.Move(fileTempName, fileName);
    }

    /// <summary>
    /// Loads the words, anchors and labels of a chapter from its cached DAT file in the book's temp folder.
    /// </summary>
    /// <returns>true if the load worked</returns>
    bool LoadChapterFromDatFile(int chapterNumber, string fileNameKey)
    {
      string bookname = (string) _mTargetSettings["bookname"].value;
      string tempPath = Program.BookTempFolder(bookname);
      string filkey = "W" + chapterNumber.ToString() + "_" + fileNameKey;
      string fileName = Path.Combine(tempPath, filkey + ".dat");

      // The chapter is emptied before anything else. A missing file, a version mismatch or a
      // failed read all leave it with no words, ready to be rebuilt from the source.
      chapters[chapterNumber].EmptyWords(chapterNumber);
      if (!File.Exists(fileName))
        return false;

      BinaryReader r = null;
      try
      {
        r = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read));

        int versionMajor = r.ReadInt32();
        int versionMinor = r.ReadInt32();
        // A file from any other major or minor version is not read. Returning false here makes the
        // caller fall back. The finally block still closes the reader.
        if (versionMajor != Program.VersionMajor || versionMinor != Program.VersionMinor)
        {
          Program.LogMessage("Word DAT file '" + fileName + "' has incompatible version " + versionMajor.ToString() + "." + versionMinor.ToString() + ".");
          return false;
        }

        // These shared per-chapter counters and string builders are restored from the header
        // before the words. They feed the same static arrays that SaveChapterToDatFile writes out.
        Word.CountAllMyWords[chapterNumber] = r.ReadInt32();
        Word.CountAllMyAnchors[chapterNumber] = r.ReadInt32();
        Program.Display.OnBookChangeProgress();
        Word.AllMyWords[chapterNumber] = new StringBuilder(r.ReadString());
        Program.Display.OnBookChangeProgress();
        Word.AllMyAnchors[chapterNumber] = new StringBuilder(r.ReadString());
        Program.Display.OnBookChangeProgress();

        int lastWordPos = 0;
        int lastNaturalBreak = 0;

        for (int i = 0; i < Word.CountAllMyWords[chapterNumber]; i++)
        {
          Word newWord = new Word(chapterNumber);
          // lastWordPos and lastNaturalBreak carry state from one BinRead call to the next, so the
          // records must be read in file order.
          newWord.BinRead(r, ref lastWordPos, ref lastNaturalBreak);
          chapters[chapterNumber].AddWord(newWord);
          // Reports progress on words 1, 1001, 2001 and so on, to keep the display responsive on
          // long chapters.
          if (i%1000==1) Program.Display.OnBookChangeProgress();
          // The flag is cleared before throwing, so one request stops one load. The throw reaches
          // the general catch below, which empties the chapter and rethrows.
          if (interruptBackgroundProcessing) {
            interruptBackgroundProcessing = false;
            throw new InterruptRequestedException();
          }
        }

        Program.Display.OnBookChangeProgress();

        // Read the anchors
        int numAnchors = r.ReadInt32();
        for (int i = 0; i < numAnchors; i++)
        {
          string anchorName = r.ReadString();
          int w = r.ReadInt32();
          chapters[chapterNumber].anchorNames.Add(anchorName);
          chapters[chapterNumber].anchorWordNums.Add(w);
        }
        Program.Display.OnBookChangeProgress();

        // Read the Label dictionary
        int numLabels = r.ReadInt32();
        for (int i = 0; i < numLabels; i++)
        {
          int c = r.ReadInt32();
          int w = r.ReadInt32();
          WordRef wr = new WordRef(c, w);
          string id = r.ReadString();
          FredaLabel fl = new FredaLabel(id, wr);
          chapters[chapterNumber].labels.Add(fl);
        }
        Program.Display.OnBookChangeProgress();
      }
      catch (System.IO.EndOfStreamException)
      {
        Program.LogMessage("Words DAT file incomplete. LoadChapterFromDatFile has cleared words and returned false. ");
        // Empty the words for the sake of reloading.
        chapters[chapterNumber].EmptyWords(chapterNumber);
        return false;
      }
      catch (Exception e)
      {
        Program.LogMessage("Exception in LoadChapterFromDatFile; clearing words.");
        // Empty the words for the sake of reloading.
        chapters[chapterNumber].EmptyWords(chapterNumber);
        throw e;
      }
      finally
      {
        if (r != null) r.Close();
      }
      return true;
    }

    /// <summary>
    /// Fills chapters[ch].wordSizes with one size per word, in word order, at the target's font and
    /// screen size. It returns false with no change when ReadyToMeasureChapter says the chapter
    /// cannot be measured yet.
    /// </summary>
    bool MeasureChapter(int ch)
    {
      #region get artwork for measuring
      // The 10x10 bitmap exists only to supply a Graphics object for MeasureString. It is created
      // once and reused across chapters.
      if (_MMeasureBitmap == null)
        _MMeasureBitmap = new Bitmap(10, 10, PixelFormat.Format32bppRgb);
      Graphics g = Graphics.FromImage(_MMeasureBitmap);
      // The "ERROR" bitmap is built once. It is a gray box sized to the word "ERROR" in a 10-point
      // monospace font with that word drawn on it. Its size stands in for any image that is
      // missing or cannot be read.
      if (_MErrorBitmap ==null) {
        Font fixedFont = new Font(FontFamily.GenericMonospace, 10, FontStyle.Regular);
        SizeF sizeOfText = g.MeasureString("ERROR",fixedFont);
        _MErrorBitmap = new Bitmap((int)sizeOfText.Width, (int)sizeOfText.Height, PixelFormat.Format32bppRgb);
        System.Drawing.Graphics errg = System.Drawing.Graphics.FromImage(_MErrorBitmap);
        SolidBrush myBrush = new SolidBrush(Color.Black);
        errg.Clear(Color.Gray);
        errg.DrawString("ERROR", fixedFont, myBrush, 0, 0);
      }
      #endregion
      if (!ReadyToMeasureChapter(ch)) {
        g.Dispose();
        return false;
      }


      Font normalFont = null, boldFont = null, italicFont = null, largeFont = null;
      try
      {
        // The smaller screen side sets all proportional sizes below, so margins and images scale
        // the same way in portrait and landscape.
        int dim = Math.Min((int)_mTargetSettings["screenwidth"].value, (int)_mTargetSettings["screenheight"].value);

        normalFont = new Font((string) _mTargetSettings["fontname"].value, (int)_mTargetSettings["fontsize"].value, FontStyle.Regular);
        boldFont = new Font((string) _mTargetSettings["fontname"].value, (int)_mTargetSettings["fontsize"].value, FontStyle.Bold);
        italicFont = new Font((string) _mTargetSettings["fontname"].value, (int)_mTargetSettings["fontsize"].value, FontStyle.Italic);
        // The large font is three points bigger than the configured size.
        largeFont = new Font((string) _mTargetSettings["fontname"].value, 3+(int)_mTargetSettings["fontsize"].value, FontStyle.Regular);

        chapters[ch].wordSizes.Clear();
        List<SizeS> wordSizes = new List<SizeS>();

        for (int i = 0; i < chapters[ch].WordCount(); i++)
        {
          if (i%100==99) Program.Display.OnBookChangeProgress();
          // The same interrupt handling as the word loader: the flag is cleared and the exception
          // clears wordSizes in the catch below.
          if (interruptBackgroundProcessing) {
            interruptBackgroundProcessing = false;
            throw new InterruptRequestedException();
          }

          SizeF sz = new SizeF();
          Word word = chapters[ch].GetWord(i);
          if (word.isImage)
          {
            // Marker words are matched by their keyword before any file lookup, so these strings
            // are never taken as image paths.
            if (word.s == "parabreak")
            {
              sz = g.MeasureString(" ", normalFont);
              // A paragraph break gets the height of a space in the normal font, made negative,
              // with width -1. Margin markers use the same encoding.
              sz.Height = -sz.Height;
              sz.Width = -1;
            }
            else if ((word.s=="direction-rtl")||(word.s=="direction-ltr"))
            {
              sz.Height = 0;
              sz.Width = 0;
            }
            else if (word.s == "marginnone")
            {
              sz.Width = -1;
              sz.Height = 0;
            }
            else if (word.s == "marginsmall")
            {
              sz.Width = -1; 
              // With dim = 240, a small margin is -26.67 pixels high, stored as -26 after the
              // Int16 cast. Medium gives -53.33 (stored -53) and large gives -80.
              sz.Height = -dim / 9.0F;
            }
            else if (word.s == "marginmedium")
            {
              sz.Width = -1;
              sz.Height = -(2.0F*dim/9.0F);
            }
            else if (word.s == "marginlarge")
            {
              sz.Width = -1;
              sz.Height = -(dim/3.0F);
            }
            else if (!File.Exists(word.s))
            {
              sz.Height = _MErrorBitmap.Height;
              sz.Width = _MErrorBitmap.Width;
            }
            else
            {
              float height;
              float width;
              OpenNETCF.Drawing.Imaging.IImage image = null;
              try
              {
                OpenNETCF.Drawing.Imaging.ImagingFactory factory = new OpenNETCF.Drawing.Imaging.ImagingFactory();
                try
                {
                  // If loading the image throws, the code asks the display to free memory, waits
                  // 100 ms and tries once more. If the second attempt throws, the outer catches
                  // use the error bitmap's size instead.
                  factory.CreateImageFromFile(word.s, out image);
                }
                catch (Exception e) {
              	  Program.LogMessage("Exception in factory.CreateImageFromFile("+word.s+")",e);
                  Program.LogMessage("Trying to free memory");
      	          Program.Display.OnHandleOom();
                  System.Threading.Thread.Sleep(100);
                  factory.CreateImageFromFile(word.s, out image);
                }
                OpenNETCF.Drawing.Imaging.ImageInfo info;
                image.GetImageInfo(out info);
                height = info.Height;
                width = info.Width;
              }
              catch (System.OutOfMemoryException) {
                height = _MErrorBitmap.Height;
                width  = _MErrorBitmap.Width;
              }
              catch (Exception) {
                height = _MErrorBitmap.Height;
                width  = _MErrorBitmap.Width;
              }
              finally {
                // The image is a COM object, so it is released here on every path, including after
                // a failed load.
                if (image!=null && System.Runtime.InteropServices.Marshal.IsComObject(image)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(image);
              }
              // Images are scaled to fit a square 90% of the smaller screen side, and are never
              // enlarged. With dim = 240, a 432x108 image gives scales 0.5 and 2, so min(0.5, 2,
              // 1) = 0.5 and the result is 216x54. A 100x50 image keeps scale 1.
              float intendedwidth = dim * 0.9F;
              float scaleforwidth = intendedwidth/width;
              float scaleforheight = intendedwidth/height;
              float scale = Math.Min(Math.Min(scaleforwidth,scaleforheight),1.0F);
              sz.Width = width * scale;
              sz.Height = height * scale;
            }
          }
          else if (word.italic)
          {
            sz = g.MeasureString(word.s, italicFont);
          }
          else if (word.large)
          {
            sz = g.MeasureString(word.s, largeFont);
          }
          else if (word.bold)
          {
            sz = g.MeasureString(word.s, boldFont);
          }
          else
          {
            sz = g.MeasureString(word.s, normalFont);
          }

          SizeS store = new SizeS();
          // Sizes are stored as Int16. Casting from float truncates toward zero, so 12.8 is stored
          // as 12 and -26.67 as -26.
          store.Height = (Int16)sz.Height;
          store.Width = (Int16)sz.Width;
          wordSizes.Add(store);
        }

        // The finished list replaces the chapter's list only after every word is measured. The
        // list was already cleared at the start, so a failure leaves it empty.
        chapters[ch].wordSizes = wordSizes;
      }
      catch (Exception e)
      {
        chapters[ch].wordSizes.Clear();
        throw e;
      }
      finally
      {
        // The Graphics object and all four fonts are disposed here whether measuring succeeded or
        // threw.
        g.Dispose();
        if (normalFont != null) normalFont.Dispose();
        if (boldFont != null) boldFont.Dispose();
        if (italicFont != null) italicFont.Dispose();
        if (largeFont != null) largeFont.Dispose();
      }
      return true;
    }

    /// <summary>
    /// Writes "S&lt;chapter&gt;_&lt;key&gt;.dat". The header is the version pair and the entry
    /// count, followed by a Width and Height pair for each word. Like the word cache, it goes
    /// through a .da1 temp file and a move.
    /// </summary>
    void SaveWordSizesToDatFile(int chapterNumber, string fileNameKey)
    {
      // Save the cache of the word sizes for this chapter
      string bookname = (string) _mTargetSettings["bookname"].value;
      string tempPath = Program.BookTempFolder(bookname);
      string filkey = "S" + chapterNumber.ToString() + "_" + fileNameKey;
      string fileTempName = Path.Combine(tempPath, filkey + ".da1");
      string fileName = Path.Combine(tempPath, filkey + ".dat");

      if (bookname == null || bookname == "")
      {
        Program.LogMessage("SaveWordSizesToDatFile called when bookId is null");
        return;
      }
      int count = chapters[chapterNumber].wordSizes.Count;

      #region save in temporary file
      if (!Directory.Exists(tempPath))
        Directory.CreateDirectory(tempPath);

      using (BinaryWriter w = new BinaryWriter(File.Open(fileTempName, FileMode.Create)))
      {
        // Write the version and the number of words
        w.Write(Program.VersionMajor);
        w.Write(Program.VersionMinor);
        w.Write(count);

        // Write the word data
        for (int i = 0; i < count; i++)
        {
          w.Write(chapters[chapterNumber].wordSizes[i].Width);
          w.Write(chapters[chapterNumber].wordSizes[i].Height);
        }
      }
      #endregion
      // Move temporary file onto original file
      if (File.Exists(fileName))
        File.Delete(fileName);
      File.Move(fileTempName, fileName);
    }

    /// <summary>
    /// Returns true only when the file exists, has the current version and holds exactly one size
    /// per current word. Otherwise the chapter's size list is left empty or cleared, and the caller
    /// can measure again.
    /// </summary>
    bool LoadWordSizesFromDatFile(int chapterNumber, string fileNameKey)
    {
      string bookname = (string) _mTargetSettings["bookname"].value;
      string tempPath = Program.BookTempFolder(bookname);
      string filkey = "S" + chapterNumber.ToString() + "_" + fileNameKey;
      string fileName = Path.Combine(tempPath, filkey + ".dat");

      // The list is made non-null and empty before any early return, so callers can rely on it
      // existing afterwards.
      if (chapters[chapterNumber].wordSizes == null)
      {
        chapters[chapterNumber].wordSizes = new List<SizeS>();
      }
      else
      {
        chapters[chapterNumber].wordSizes.Clear();
      }
      if (!File.Exists(fileName))
        return false;

      // This uses the same readiness check as MeasureChapter, so cached sizes are not loaded while
      // measuring itself would be refused.
      if (!ReadyToMeasureChapter(chapterNumber))
        return false;

      BinaryReader r = null;
      try
      {
        r = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read));

        int versionMajor = r.ReadInt32();
        int versionMinor = r.ReadInt32();
        if (versionMajor != Program.VersionMajor || versionMinor != Program.VersionMinor)
        {
          Program.LogMessage("Sizes DAT file '" + fileName + "' has incompatible version " + versionMajor.ToString() + "." + versionMinor.ToString() + ".");
          return false;
        }
        Program.Display.OnBookChangeProgress();

        List<SizeS> ws = new List<SizeS>();
        int wsCount = r.ReadInt32();
        int wordCount = chapters[chapterNumber].WordCount();
        // A count mismatch means the cache was built for a different word list, so it is rejected
        // rather than paired with the wrong words.
        if (wordCount!=wsCount) {
          Program.LogMessage("Sizes DAT file '" + fileName + "' has the wrong number of entries.");
          return false;          
        }
        for (int i = 0; i < wsCount; i++)
        {
          SizeS s = new SizeS();
          // The read order is Width then Height, matching the order used in
          // SaveWordSizesToDatFile.
          s.Width = r.ReadInt16();
          s.Height = r.ReadInt16();
          ws.Add(s);
          if (i%1000==999)
            Program.Display.OnBookChangeProgress();
        }
        // The new list replaces the old one only after a full read, so a failure part way never
        // leaves sizes for only some of the words.
        chapters[chapterNumber].wordSizes = ws;
      }
      catch (System.IO.EndOfStreamException)
      {
        Program.LogMessage("Sizes DAT file incomplete. LoadWordSizesFromDatFile has cleared word sizes and returned false. ");
        if (chapters[chapterNumber].wordSizes != null)
          chapters[chapterNumber].wordSizes.Clear();
        return false;
      }
      catch (Exception e)
      {
        Program.LogMessage("Exception in LoadWordSizesFromDatFile; clearing word wizes.");
        if (chapters[chapterNumber].wordSizes != null)
          chapters[chapterNumber].wordSizes.Clear();
        throw e;
      }
      finally
      {
        if (r != null) r.Close();
      }
      return true;
    }
  }
}
