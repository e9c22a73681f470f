/*
 * Turns the raw bytes of one HTML chapter into that chapter's flat list of Word objects. It
 * streams chunks from the shared HTMLparser and carries running state across the loop: the body,
 * div, header and table flags, the merged attributes currently in force, pending anchor names, the
 * active hyperlink, the reading direction and whether the last output ended in whitespace. Text
 * chunks are split into words, or into single text elements in logogram mode, and each piece is
 * stamped with the current attributes. Open tags push attributes taken from stylesheets, inline
 * style and tag meaning into a scope, and may also insert marker words for images, breaks, margins
 * and direction changes. Close tags are handed to HandleClosingTag, which returns the recomputed
 * attributes. The parser is reset whatever happens; a cancellation request or a parse failure
 * empties the chapter before throwing, and a chapter that ends up with no words gets one blank
 * word.
 */
using System;
using System.IO;
using Ionic.Zip;
using System.Collections.Generic;
using System.Text;
using Majestic12;

namespace Freda2 {
    public partial class FredaBook 
    {
        /// <summary>
        /// Replaces the words and labels of chapters[chapterNumber] with the content parsed from
        /// htmlData and returns true; it never returns false, and instead throws when the book id
        /// is unknown, when background processing is interrupted, or when parsing fails. When
        /// bookIsEpubArchive is true, each referenced image or stylesheet is first extracted from
        /// the local archive into the book's temp folder before it is looked up.
        /// </summary>
        private bool LoadHtmlChapterFromByteArray(Int32 chapterNumber, byte[] htmlData, string bookId, bool bookIsEpubArchive)
        {
            // Of these ref targets only bookLanguage is read afterwards, where it drives the
            // logogram override; the others exist because FredaLibrary.Get fills every field of
            // the entry.
            string dummyUri = "", dummyThumbnail = "", dummyTitle = "(library not loaded)", dummyAuthor = "", dummySeries = "", dummySource = "", bookLanguage = "", dummyMetadata = "";  // not needed here

            // An unknown book id is treated as an internal error: it is logged and an exception is
            // thrown before any chapter state is touched, so the existing words of the chapter
            // survive.
            if (!FredaLibrary.Get(bookId, ref dummyUri, ref dummyThumbnail, ref dummyTitle, ref dummyAuthor, ref dummySeries, ref dummySource, ref bookLanguage, ref dummyMetadata))
            {
                Program.LogMessage("LoadHtmlChapterFromByteArray(" + chapterNumber + "): library does not contain book with id = " + bookId);
                throw new Exception("Bug in LoadHtmlChapterFromByteArray");
            }
            // When forceLogo is true, every text element becomes its own Word instead of every
            // whitespace-separated token, which suits scripts written without spaces between
            // words.
            bool forceLogo = (bool)_mTargetSettings["forcelogogrammode"].value;

            // override it for Chinese books:
            if (bookLanguage.ToUpper() == "ZH" || bookLanguage.ToUpper() == "CN" || bookLanguage.ToUpper() == "CHI" || bookLanguage == "简体中文")
                forceLogo = true;
            Setting.ForceRTL rtl = (Setting.ForceRTL)_mTargetSettings["forcelinedirection"].value;
            // Every chapter starts in LTR. The value changes only when an open tag's merged scope
            // carries the other direction, and that change also emits a direction marker word.
            // While it is RTL, brackets in text are swapped.
            Word.Direction direction = Word.Direction.LTR; /**< Current value of reading direction. */


            // The chapter's book URI is resolved to a local file with immediate download. That
            // file is the archive that images and stylesheets are extracted from, and its folder
            // is the fallback location when they are not found in the temp folder.
            string chapterUri = chapters[chapterNumber].bookUri;

            string localArchiveFile = URICache.GetLocalFile(chapterUri, URICache.DownloadBehaviour.Immediate);

            string htmlTargetFolder;
            // Per-book temp folder where archive members are extracted to and searched for first.
            htmlTargetFolder = Program.BookTempFolder(bookId);



            // Only the words and labels lists are replaced with fresh ones here. Anchor positions
            // are appended to anchorWordNums and anchorNames further down, and those lists are not
            // reset in this method.
            chapters[chapterNumber].words = new List<Word>();
            chapters[chapterNumber].labels = new List<FredaLabel>();
 
            // Progress is signalled once at the start and then about every thousand words in the
            // text branch, so the display can update during long chapters.
            Program.Display.OnBookChangeProgress();

            // Stylesheets found in head <link> tags are added to currentBookCss. currentChapterCss
            // is only changed through HandleClosingTag, which receives it by ref. Both lists are
            // consulted, book sheets first, on every open tag in the body.
            List<TrivialDocument> currentBookCss = new List<TrivialDocument>();
            List<TrivialDocument> currentChapterCss = new List<TrivialDocument>();

            // The parser is a shared instance, so every option this loop depends on is set
            // explicitly before Init, and the finally block calls Reset on every exit path.
            HTMLparser hp = HTMLparser.SharedParserInstance;
            hp.SetChunkHashMode(false);
            hp.bKeepRawHTML = false;
            
            // Entities are left encoded by the parser. Body text chunks that contain '&' are
            // decoded with DecodeHtmlEntities further down.
            hp.bDecodeEntities = false;
            hp.bDecodeMiniEntities = false;


            if (hp.bDecodeEntities == false && hp.bDecodeMiniEntities == true)
                hp.InitMiniEntities();

            // Text is delivered as separate Text chunks between tags, which is what the Text case
            // relies on. Comment chunks are kept but ignored by the switch.
            hp.bAutoExtractBetweenTagsOnly = true;
            hp.bAutoKeepComments = true;
            hp.bAutoKeepScripts = true;

            hp.bCompressWhiteSpaceBeforeTag = true;
            // Tags with parameters that close themselves, such as <img src="..." />, are marked as
            // open here; the img, image and br handling exists only in the OpenTag case.
            hp.bAutoMarkClosedTagsWithParamsAsOpen = true;
            // An encoding the parser cannot set is not meant to abort the load; the explicit
            // SetEncoding call below is still wrapped in its own try.
            hp.bThrowExceptionOnEncodingSetFailure = false;



            HTMLchunk chunk = null;


            // Text is only turned into words once the <body> open tag has set this flag, so text
            // in the head never becomes words; before that, text chunks are only collected as
            // style text.
            bool inBody = false; // flag to say that the text we're processing is branded with body tags            
            bool inHeader = false;
            bool inDiv = false;
            bool inTable = false;
            // This value decides noSpaceBefore on the next word, which lets words split across
            // inline tags, such as <b>foo</b>bar, join without a space.
            bool precededByWhiteSpace = false; // flag that we have just written a space into our words array



            // A null value means the parser is not inside <style>. The <style> open tag in the
            // head sets it to a single space, and later text chunks are appended to it. It is
            // passed by ref to HandleClosingTag.
            string styleText = null; // flag and container to hold text info between <style> tags

            ////// attributes for the current location in the document/////////////////////////////////
            bool lastTagWasParagraphEnd = false;

            // An empty string means no link is active. While a link is active, every text word is
            // given this target in anchorHref. It is reset on each <a> open tag and passed by ref
            // to HandleClosingTag.
            string currentHyperlink = "";  //nothing declared currently in scope

            // Ids and names waiting for the next text word. Each one is recorded at the index that
            // word will get, and then the list is cleared. Example: with 57 words already present
            // and "ch2" pending, the label points at word 57.
            List<string> anchorNames = new List<string>();

            // The attributes applied to text words. They are rebuilt from the whole scope on every
            // open tag and replaced by the result of HandleClosingTag on every close tag.
            WordAttributes currentAttribs = new WordAttributes();
            // Collects, per open tag inside the body, the attributes found for that tag. These are
            // merged in order to form currentAttribs.
            TrivialDeclarationsInScope scope = new TrivialDeclarationsInScope();
            // The initial encoding comes from the target settings. If it cannot be set, that is
            // only logged, and parsing goes on with whatever encoding the parser already had.
            System.Text.Encoding s = (System.Text.Encoding)_mTargetSettings["encoding"].value;
            try {
                hp.SetEncoding(s);
            } catch (Exception) {
                Program.LogMessage("Error: LoadEpubChapterFromByteArray failed to set Encoding, value= " + s.ToString());
            }
            // now process the HTML and get rid of any tags and wrap it into words 
            try
            {
                hp.Init(htmlData);

                // ParseNext returns null at the end of the input, which ends the loop.
                while (null != (chunk = hp.ParseNext()))
                {
                    // The flag is cleared before throwing so that the next load is not cancelled
                    // as well. The chapter is emptied so that no half-built word list is left
                    // behind.
                    if (this.interruptBackgroundProcessing)
                    {
                        this.interruptBackgroundProcessing = false;
                        chapters[chapterNumber].EmptyWords(chapterNumber);  // the new book will have words in that chapter but not have them fully processed.  
                        throw new InterruptRequestedException();
                    }

                    HTMLchunkType type = chunk.oType;
                    switch (type)
                    {
                        // Every whitespace character, including tabs, newlines and non-breaking
                        // spaces, becomes a plain space. Example: "a\tb\n" becomes "a b ", and a
                        // chunk holding only a newline becomes " ", which then takes the
                        // whitespace-only branch.
                        case HTMLchunkType.Text:
                            // we must deal with potential control WS. Replace with spaces!
				            StringBuilder sb = new StringBuilder(chunk.oHTML);
				            for (int k = 0; k < sb.Length; k++)
					            if (Char.IsWhiteSpace(sb[k])) 
						            sb[k] = ' ';
				            string workingHtml = sb.ToString();
				


                            // Only a chunk that is exactly one space counts as pure whitespace. A
                            // chunk of "  " goes through the splitting below, and its empty tokens
                            // set precededByWhiteSpace instead.
                            if ( inBody && !workingHtml.Equals(" "))
                            {
                                string decoded;
                                // The decoder is only called when an ampersand is present, so most
                                // chunks skip it.
                                if (workingHtml.IndexOf('&') != -1)
                                    decoded = DecodeHtmlEntities(workingHtml);
                                else
                                    decoded = workingHtml;

                                #region check for bidik
                                // In RTL mode each bracket is replaced by its counterpart, so
                                // "(a)" becomes ")a(" and "[x]" becomes "]x[". Angle brackets are
                                // left unchanged.
                                if (direction == Word.Direction.RTL)
                                {
                                    // check for embedded ()[]{} but not <> and mirror them
                                    bool detectedBidi = false;
                                    // This first pass avoids building a copy of the text when it
                                    // contains no bracket at all.
                                    foreach (char c in decoded) {
                                        if ( c == '(' || c == ')'
                                          || c == '[' || c == ']'
                                          || c == '{' || c == '}') {
                                            detectedBidi = true;
                                            break;
                                        }
                                    }
                                    if (detectedBidi) {
                                        StringBuilder reversal1 = new StringBuilder();
                                        foreach (char c in decoded) {
                                            if (c == '(')
                                                reversal1.Append(')');
                                            else if (c == ')')
                                                reversal1.Append('(');
                                            else if (c == '[')
                                                reversal1.Append(']');
                                            else if (c == ']')
                                                reversal1.Append('[');
                                            else if (c == '{')
                                                reversal1.Append('}');
                                            else if (c == '}')
                                                reversal1.Append('{');
                                            else
                                                reversal1.Append(c);
                                        }
                                        decoded = reversal1.ToString();
                                    }
                                }
                                #endregion

					            // Newlines and carriage returns were already replaced by spaces,
					            // so in practice the split happens on spaces. Example: " foo  bar
					            // " gives "", "foo", "", "bar", "".
					            string[] splitByWhiteSpace = decoded.Split(" \n\r".ToCharArray());
					
					            foreach (string s1 in splitByWhiteSpace) 
					            { 
						            // Empty tokens come from leading, trailing or doubled spaces
						            // and only record that a space was seen.
						            if (s1.Length == 0) 
						            {
							            precededByWhiteSpace = true;
						            } 
						            else
						            {
                                        if (forceLogo)
                                        {
                                            List<string> characters = new List<string>();
                                            // The enumerator yields whole text elements, so
                                            // surrogate pairs and base letters with their
                                            // combining marks stay together in a single Word.
                                            System.Globalization.TextElementEnumerator charEnum = System.Globalization.StringInfo.GetTextElementEnumerator(s1);
                                            while (charEnum.MoveNext())
                                            {
                                                string ss1 = charEnum.GetTextElement();
                                                Word newWord = new Word(chapterNumber);
                                                newWord.s = ss1;
                                                // The new word takes the merged formatting currently
                                                // in force before any link, anchor or paragraph data
                                                // is added.
                                                currentAttribs.SetWordAttribsFromSelf(newWord);
                                                if (currentHyperlink != "")
                                                    newWord.anchorHref = currentHyperlink;
                                                if (anchorNames.Count > 0)
                                                {
                                                    foreach (string foundAnchor in anchorNames)
                                                    {
                                                        // WordCount is read before AddWord, so it equals the
                                                        // index of the word about to be added.
                                                        chapters[chapterNumber].anchorWordNums.Add(chapters[chapterNumber].WordCount());
                                                        chapters[chapterNumber].anchorNames.Add(foundAnchor);

                                                        FredaLabel fl = new FredaLabel(foundAnchor, 
                                                            new WordRef(chapterNumber, chapters[chapterNumber].WordCount()));
                                                        chapters[chapterNumber].labels.Add(fl);
                                                    }
                                                    anchorNames.Clear();
                                                }

                                                // Only the first word after a <p> open tag is marked
                                                // as the start of a paragraph. It also gets
                                                // indentBefore if the current attributes ask for a
                                                // first-line indent, and the flag is cleared so that
                                                // later words are not marked.
                                                if (lastTagWasParagraphEnd)
                                                {
                                                    lastTagWasParagraphEnd = false;
                                                    if (currentAttribs.indentFirst == true)
                                                        newWord.indentBefore = true;
                                                    newWord.startOfPara = true;
                                                }
                                                else
                                                {
                                                    newWord.startOfPara = false;
                                                }
                                                // In logogram mode every element is allowed a space
                                                // before it, whatever the tracked whitespace says.
                                                newWord.noSpaceBefore = false;
                                                chapters[chapterNumber].AddWord(newWord);
                                            }
                                       }
                                        else 
                                        {

                                        // Progress is signalled when the word count is 999, 1999,
                                        // 2999 and so on, which keeps the callback rare on long
                                        // chapters.
                                        if ((chapters[chapterNumber].WordCount() % 1000) == 999)                                    
                                            Program.Display.OnBookChangeProgress();
                                       
							            Word lastWord = new Word(chapterNumber);
							            lastWord.s = s1;
                                            
                                            // Same order of steps as in the logogram branch:
                                            // attributes, then link target, then pending anchors
                                            // at this word's index, then paragraph start.
                                            currentAttribs.SetWordAttribsFromSelf(lastWord);
                                            if (currentHyperlink != "")
                                                lastWord.anchorHref = currentHyperlink;

                                            if (anchorNames.Count > 0)
                                            {
                                                foreach (string foundAnchor in anchorNames)
                                                {
                                                    chapters[chapterNumber].anchorWordNums.Add(chapters[chapterNumber].WordCount());
                                                    chapters[chapterNumber].anchorNames.Add(foundAnchor);

                                                    FredaLabel fl = new FredaLabel(foundAnchor, 
                                                        new WordRef(chapterNumber, chapters[chapterNumber].WordCount()));
                                                    chapters[chapterNumber].labels.Add(fl);
                                                }
                                                anchorNames.Clear();
                                            }
                                            

							            if (lastTagWasParagraphEnd)
							            {
								            lastTagWasParagraphEnd = false;
                                            if (currentAttribs.indentFirst == true)
                                                lastWord.indentBefore = true;
                                            lastWord.startOfPara = true;
							            }
							            else
							            {
								            lastWord.startOfPara = false;
							            }

                                        // If the previous chunk ended without whitespace, this
                                        // word is glued to it. Example: for "<i>re</i>do", the
                                        // word "do" gets noSpaceBefore = true.
                                        lastWord.noSpaceBefore = !precededByWhiteSpace;
							            chapters[chapterNumber].AddWord(lastWord);

                                        // Within one chunk, tokens are always separated by spaces,
                                        // so every following token gets a space. The correct value
                                        // for the next chunk is set after the loop from the last
                                        // token.
                                        precededByWhiteSpace = true;
                                    }
                                }
                            }
                                    // check whether last split element is empty ie whitespace
                                    if (splitByWhiteSpace.Length > 0)
                                    {
                                        // The split always returns at least one element, and the
                                        // last one decides the carry-over. Example: "foo" leaves
                                        // false so that a following "bar" chunk joins it, while
                                        // "foo " leaves true.
                                        if (splitByWhiteSpace[splitByWhiteSpace.Length - 1].Length > 0)
                                        {
                                            precededByWhiteSpace = false;
                                        }
                                        else
                                        {
                                            precededByWhiteSpace = true;
                                        }
                                    }


                            }
                            else if (inBody && workingHtml.Equals(" "))
                            {
                                // just a chunk of whitespace
                                precededByWhiteSpace = true;
                            }
                            else if (styleText != null)
                            {
                                // Text inside a head <style> block is gathered here and handed on
                                // through the ref parameter of HandleClosingTag.
                                styleText = styleText + chunk.oHTML;
                            }
                            break;
                        case HTMLchunkType.OpenTag:
#region Handle open tag
                            // there are situations where html is generated by computer and < p > is misused to make additional line breaks
                            if (chunk.sTag == "p" && inDiv == true) {
                                // A <p> opened while a div or paragraph is still active is first
                                // treated as a close of "p", so that repeated <p> tags used as
                                // line breaks do not pile up paragraph attributes in the scope.
                                currentAttribs = HandleClosingTag("p", chapterNumber, ref scope, ref inHeader, ref inBody, ref inDiv, ref inTable, ref direction, ref currentChapterCss, ref styleText, ref currentHyperlink);
                            }

                            string tag = chunk.sTag;
                            string htmlClass = null;
                            string htmlId = null;
                            string htmlStyleAttrib = null;

                            // If an attribute appears more than once, the last occurrence wins for
                            // class, id and style.
                            for (Int32 i = 0; i < chunk.iParams; ++i)
                            {
                                if (chunk.sParams[i].Equals("class"))
                                {
                                    htmlClass = chunk.sValues[i];
                                }
                                else if (chunk.sParams[i].Equals("id"))
                                {
                                    htmlId = chunk.sValues[i];
                                }
                                else if (chunk.sParams[i].Equals("style"))
                                {
                                    htmlStyleAttrib = chunk.sValues[i];
                                }

                            }
                            WordAttributes wordAttribsEncountered = new WordAttributes();
                            // parse css here for attribs:

                            if (inBody || tag == "body")
                            {
                                // we need to see if any css applies, but must do first
                                // for every html element since some css styles (like generic class selectors)
                                // may refer to any kind of html element.
                                foreach (TrivialDocument d in currentBookCss) {
                                    // Every element in the body is checked against all sheets,
                                    // because selectors such as a bare class may match any tag.
                                    // The results from book sheets are added first and those from
                                    // chapter sheets after them.
                                    WordAttributes found = d.GetAttributesForTag(tag, htmlClass, htmlId);
                                    wordAttribsEncountered.Add(found);
                                }
                                foreach (TrivialDocument d in currentChapterCss) {
                                    WordAttributes found = d.GetAttributesForTag(tag, htmlClass, htmlId);
                                    wordAttribsEncountered.Add(found);
                                }
                                
                                // The inline style is applied after the sheets. Example:
                                // "font-weight: bold; color: red" is split at ';' into two
                                // entries, and each entry is split at ':' into the name
                                // "font-weight" and the value "bold" before being passed to
                                // SetFromAttributeValue.
                                if (htmlStyleAttrib != null && htmlStyleAttrib.Contains(":")) {
                                    List<string> split = new List<string>();
                                    split.AddRange(htmlStyleAttrib.Split( ";".ToCharArray() ));
                                    foreach (string oneAttribValue in split) {
                                        if (oneAttribValue.Contains(":")) {
                                            string name = oneAttribValue.Split(":".ToCharArray())[0].Trim();
                                            string value = oneAttribValue.Split(":".ToCharArray())[1].Trim();
                                            wordAttribsEncountered.SetFromAttributeValue(name, value, null);
                                        }
                                    }
                                }
                            }
                            
                            // we have to handle align attribs since they will be on <p> tags and we display through spaces so we don't know when they start!

                            for (int i=0; i < chunk.iParams; ++i) {
                                // The legacy align attribute is mapped to an alignment. Any value
                                // other than left, right, center or justify is ignored.
                                if (chunk.sParams[i].Equals("align")) {
                                    string val = chunk.sValues[i];
                                    if (val == "left")
                                        wordAttribsEncountered.align = Word.Alignment.Left;
                                    else if (val == "right")
                                        wordAttribsEncountered.align = Word.Alignment.Right;
                                    else if (val == "center")
                                        wordAttribsEncountered.align = Word.Alignment.Center;
                                    else if (val == "justify")
                                        wordAttribsEncountered.align = Word.Alignment.Justify;
                                }
                            }

                            for (int i = 0; i < chunk.iParams; ++i)
                            {
                                // The dir attribute is compared without regard to case, so "rtl"
                                // and "RTL" both set RTL. Other values leave the direction unset.
                                if (chunk.sParams[i].Equals("dir"))
                                {
                                    string val = chunk.sValues[i];
                                    if (val.ToUpper() == "LTR")
                                        wordAttribsEncountered.direction = Word.Direction.LTR;
                                    else if (val.ToUpper() == "RTL")
                                        wordAttribsEncountered.direction = Word.Direction.RTL;
                                }
                            }

                            // Built-in tag meaning is applied after CSS and after the align and
                            // dir attributes. All heading levels simply set isLarge.
                            if (tag == "b")
                            {
                                wordAttribsEncountered.isBold = true;
                            }
                            else if (tag == "i")
                            {
                                wordAttribsEncountered.isItalic = true;
                            }
                            else if (tag == "em")
                            {
                                wordAttribsEncountered.isItalic = true;
                            }
                            else if (tag == "strong")
                            {
                                wordAttribsEncountered.isBold = true;
                            }
                            else if (tag == "big")
                            {
                                wordAttribsEncountered.isLarge = true;
                            }
                            else if (tag == "h1")
                            {
                                wordAttribsEncountered.isLarge = true;
                            }
                            else if (tag == "h2")
                            {
                                wordAttribsEncountered.isLarge = true;
                            }
                            else if (tag == "h3")
                            {
                                wordAttribsEncountered.isLarge = true;
                            }
                            else if (tag == "h4")
                            {
                                wordAttribsEncountered.isLarge = true;
                            }
                            else if (tag == "h5")
                            {
                                wordAttribsEncountered.isLarge = true;
                            }
                            else if (tag == "h6")
                            {
                                wordAttribsEncountered.isLarge = true;
                            }
                            else if (tag == "code" || tag == "blockquote")
                            {
                                wordAttribsEncountered.indentLeft = Word.MarginSize.Medium;
                                wordAttribsEncountered.indentRight = Word.MarginSize.Medium;
                            }
                            else if (tag == "font")
                            {
                                // For the font tag, a size above 3 sets isLarge and any other size
                                // clears it. A value that cannot be parsed becomes -1 and so
                                // clears it. Example: size="5" is large, while size="2" and
                                // size="big" are not.
                                for (int i = 0; i < chunk.iParams; ++i)
                                {
                                    int size = 0;
                                    if (chunk.sParams[i].Equals("size"))
                                    {
                                        try
                                        {
                                            size = Convert.ToInt16(chunk.sValues[i]);
                                        }
                                        catch (Exception)
                                        {
                                            size = -1;
                                        }
                                        if (size > 3)
                                        {
                                            wordAttribsEncountered.isLarge = true;
                                        }
                                        else
                                        {
                                            wordAttribsEncountered.isLarge = false;
                                        }
                                    }
                                }

                            }


                            // Any element with an id becomes a pending anchor, so links can jump
                            // to the first word that follows it.
                            for (int i = 0; i < chunk.iParams; ++i)
                            {
                                if (chunk.sParams[i].Equals("id"))
                                {
                                    anchorNames.Add(chunk.sValues[i]);
                                }
                            }
                            

                            // even if we are <body...> or <tag> we must store anything we find off it
                            // for future use if specific tags are encountered in the stack below us - eg nested span or div
                            if (tag == "body" || inBody)
                            {
                                // Attributes are only stored for <body> itself and for tags inside
                                // the body, so head elements never affect word formatting.
                                scope.AddAttribsForTag(tag, wordAttribsEncountered);
                            }

                            // currentAttribs is rebuilt from every scope entry in order instead of
                            // being changed in place, so that values from an earlier tag cannot
                            // linger.
                            currentAttribs = new WordAttributes();  // new up to ensure we don't have old nulls bleeding GH-39 fix for now.
                            foreach (AttribsForTag td in scope.tagAttribs)
                            {
                                currentAttribs.Add(td.attribs);
                            }

                            // now do anything (external to setting word attributes) that may be required

                            if (wordAttribsEncountered.pageBreakBefore == true)
                            {
                                // A page break is attached to the last word already added, that
                                // is, the break falls before the content of this tag.
                                chapters[chapterNumber].SetPageBreakOnLastWord();
                            }
                            // A margin above this element is shown as a centred, image-flagged
                            // marker word on its own line. Its text names the size, such as
                            // "marginmedium", and the previous word is given a line break first.
                            if (wordAttribsEncountered.marginAbove.HasValue && 
                                  wordAttribsEncountered.marginAbove != Word.MarginSize.None)
                            {
                                chapters[chapterNumber].SetLineBreakOnLastWord();
                                Word w = new Word(chapterNumber);
                                w.isImage = true;
                                w.align = Word.Alignment.Center;
                                w.lineBreakAfter = true;
                                switch (wordAttribsEncountered.marginAbove)
                                {
                                    case (Word.MarginSize.None):
                                        w.s = "marginnone";
                                        break;
                                    case (Word.MarginSize.Small): 
                                        w.s = "marginsmall";
                                        break;
                                    case (Word.MarginSize.Medium):
                                        w.s = "marginmedium";
                                        break;
                                    case (Word.MarginSize.Large): 
                                        w.s = "marginlarge";
                                        break;
                                } 
                                chapters[chapterNumber].AddWord(w);

                            }
                            // A direction marker word is only emitted when the merged direction
                            // differs from the tracked one. Example: an RTL div inside an LTR
                            // chapter adds "direction-rtl" once, and nested RTL tags add nothing
                            // more.
                            if (currentAttribs.direction.HasValue && currentAttribs.direction == Word.Direction.LTR)
                            {
                                if (direction == Word.Direction.RTL)
                                {
                                    // set the marker and make sure we track it
                                    chapters[chapterNumber].SetLineBreakOnLastWord();
                                    Word w = new Word(chapterNumber);
                                    w.isImage = true;
                                    w.align = Word.Alignment.Center;
                                    w.lineBreakAfter = true;
                                    w.s = "direction-ltr";
                                    chapters[chapterNumber].AddWord(w);

                                    direction = Word.Direction.LTR;
                                }
                            } else if (currentAttribs.direction.HasValue && currentAttribs.direction == Word.Direction.RTL)
                            {
                                if (direction == Word.Direction.LTR)
                                {
                                    // set the marker and make sure we track it
                                    chapters[chapterNumber].SetLineBreakOnLastWord();
                                    Word w = new Word(chapterNumber);
                                    w.isImage = true;
                                    w.align = Word.Alignment.Center;
                                    w.lineBreakAfter = true;
                                    w.s = "direction-rtl";
                                    chapters[chapterNumber].AddWord(w);

                                    direction = Word.Direction.RTL;
                                }
                            }

                            // A <meta> declaration in the head may change the parser encoding, but
                            // only when the overrideencoding setting is off.
                            if (!(Boolean)_mTargetSettings["overrideencoding"].value && !inBody && chunk.sTag == "meta")
                            {
                                Boolean bContentTypeWasFound = false;
                                Boolean bTemp;
                                bTemp = HTMLparser.HandleMetaEncoding(hp, chunk, ref bContentTypeWasFound);
                                if (bTemp == false || bContentTypeWasFound == false)
                                    break; // no changes
                            }
                            else if (!inBody && tag.Equals("?xml"))
                            {
                                // find the encoding=
                                for (int i = 0; i < chunk.iParams; ++i)
                                {
                                    // The encoding named in an XML declaration is mapped for a few
                                    // common names and looked up by name for the rest. If the name
                                    // is unknown, it falls back to GetEncoding(0) and logs the
                                    // name. Like <meta>, this is skipped when overrideencoding is
                                    // on.
                                    if (!(Boolean)_mTargetSettings["overrideencoding"].value && chunk.sParams[i].Equals("encoding"))
                                    {
                                        String sEncoding = chunk.sValues[i];
                                        System.Text.Encoding enc;
                                        try {
                                            if (sEncoding == "us-ascii")
                                                enc = System.Text.Encoding.ASCII;
                                            else if (sEncoding == "utf-16")
                                                enc = System.Text.Encoding.Unicode;
                                            else if (sEncoding == "windows-1252")
                                                enc = System.Text.Encoding.GetEncoding(1252);
                                            else if (sEncoding == "utf-32")
                                                enc = System.Text.Encoding.GetEncoding(12000);
                                            else if (sEncoding =="utf-8")
                                                enc = System.Text.Encoding.UTF8;
                                            else
                                                enc = System.Text.Encoding.GetEncoding(sEncoding);
                                          } catch (Exception) {
                                              enc = System.Text.Encoding.GetEncoding(0);
                                              Program.LogMessage("LoadEpubChapter failed to set encoding: " + sEncoding);
                                          }
                                        
                                        hp.SetEncoding(enc);
                                    }
                                }
                            }
                            else if (inBody && chunk.sTag.Equals("a"))
                            {
                                // check id and handle page anchors
                                currentHyperlink = "";
                                // In an <a> tag, name becomes a pending anchor and href becomes
                                // the active link target, normalised to forward slashes.
                                for (int i = 0; i < chunk.iParams; ++i)
                                {
                                    if (chunk.sParams[i].Equals("name"))
                                    {
                                        anchorNames.Add(chunk.sValues[i]);
                                    }
                                    else if (chunk.sParams[i].Equals("href"))
                                    {
                                        // a link - figure out what file we need to relate it to
                                        // 1. absolute references are taken as they are
                                        // 2. references starting with .. are resolved against the chapter folder
                                        // 3. anything else is relative to the chapter file

                                        string hrefEnc = chunk.sValues[i];
                                        // The href is percent-decoded first, so "my%20file.html"
                                        // becomes "my file.html" before the path is built.
                                        string hrefDecoded = System.Uri.UnescapeDataString(hrefEnc);

                                        string targetFile;
                                        // URLs are expected to be "/directory/file.html" or "../directory/file.html" or "http://website/directory/file.html" etc
                                        // .. means we need to calculate the relative path between the chapter file and target
                                        if (hrefDecoded.StartsWith("/") || hrefDecoded.StartsWith("\\") || hrefDecoded.StartsWith("http://") || hrefDecoded.StartsWith("https://"))
                                        {
                                            // Root-relative and http(s) targets are kept as they
                                            // are, apart from turning backslashes into forward
                                            // slashes.
                                            targetFile = hrefDecoded.Replace(@"\", @"/");
                                        }
                                        else if (hrefDecoded.StartsWith(".."))
                                        {
                                            // so split our chapter path at the relative path, count n-1 chars, split the leftpath symmetrically along the same number of chars
                                            // and combine them
                                            List<string> sub = new List<string>();
                                            // Example: with chapterName "OEBPS/Text/ch1.html" and
                                            // href "../Images/a.html#x", sub is ["..", "Images",
                                            // "a.html#x"] and left is ["OEBPS", "Text"]. The loop
                                            // drops one ".." and "Text", which gives
                                            // "OEBPS/Images/a.html#x". The fragment is kept.
                                            sub.AddRange(hrefDecoded.Split("/\\".ToCharArray()));
                                            List<string> left = new List<string>();
                                            left.AddRange(Path.GetDirectoryName(chapters[chapterNumber].chapterName).Split("/\\".ToCharArray()));
                                            // at the end we expect sub = file name only, with remaining directory as relative path (something like ../TEXT/file.html) n=2
                                            // left = full directory name steaming from the root of the opf directory (something like OEBPS/Text) with lenght n

                                            // check edge cases foir invomalid data (relative before root) generate nonsense path
                                            while (sub.Count > 0 && left.Count > 0 && sub[0] == "..")
                                            {
                                                // Each leading ".." removes one folder from the
                                                // chapter path. The loop stops when left runs out,
                                                // and any ".." still left stays in the result.
                                                sub.RemoveAt(0);
                                                left.RemoveAt(left.Count - 1);
                                            }

                                            string leftCombined = "";
                                            for (int j = 0; j < left.Count; ++j)
                                            {
                                                leftCombined += left[j];
                                                if (j != left.Count - 1)
                                                    leftCombined += "/";
                                            }

                                            string subCombined = "";
                                            for (int j = 0; j < sub.Count; ++j)
                                            {
                                                subCombined += sub[j];
                                                if (j != sub.Count - 1)
                                                    subCombined += "/";
                                            }

                                            // If every folder was consumed, leftCombined is empty
                                            // and the result is just the remaining href path.
                                            targetFile = Path.Combine(leftCombined, subCombined).Replace('\\', '/');
                                        }
                                        else
                                        {
                                            // A plain relative href is resolved against the
                                            // chapter's folder. Example: "ch2.html#a" from
                                            // "OEBPS/Text/ch1.html" becomes
                                            // "OEBPS/Text/ch2.html#a".
                                            string chapterFolder = Path.GetDirectoryName(chapters[chapterNumber].chapterName);
                                            targetFile = Path.Combine(chapterFolder, hrefDecoded).Replace('\\', '/');

                                        }
                                        currentHyperlink = targetFile;
                                    }
                                }
                            }
                            else if (inBody && chunk.sTag.Equals("img"))
                            {
                                for (int i = 0; i < chunk.iParams; ++i)
                                {
                                    if (chunk.sParams[i].Equals("src"))
                                    {
                                        // Images always sit on their own line: the previous word
                                        // gets a line break and the image word has lineBreakAfter
                                        // set.
                                        chapters[chapterNumber].SetLineBreakOnLastWord();
                                        Word w = new Word(chapterNumber);


                                        // given an image tag <img src="../book_files/file_3.jpg" />
                                        // we look for the file name in the book's temp folder (extracting it from the archive first)
                                        // and otherwise for the src path relative to the local book file.
                                        bool found = false;

                                        string target1 = chunk.sValues[i];
                                        // Only the file name part of src is used for the
                                        // temp-folder lookup; any folders in src are dropped
                                        // there.
                                        string target1File = Path.GetFileName(target1);
                                        if (bookIsEpubArchive)
                                            EnsureExtractedFromArchive(target1File, htmlTargetFolder, localArchiveFile);
                                        string location1 = Path.Combine(htmlTargetFolder, target1File);
                                        

                                        found = File.Exists(location1);
 
                                        if (!found)
                                        {
                                            // fall back to the src path relative to the local book file
                                            string chapterFolder = Path.GetDirectoryName(localArchiveFile);
                                            // The fallback joins the full src to the folder of the
                                            // local book file, which works when the book is a
                                            // plain HTML file next to its images.
                                            string target2 = Path.Combine(chapterFolder, chunk.sValues[i]);
                                            found = File.Exists(target2);
                                            if (found == true)
                                            {
                                                location1 = target2;
                                            }
                                            else
                                            {
                                                Program.LogMessage("Chapter " + chapterNumber + " contains reference to image file " 
                                                    + target1File + " which does not exist in the archive.");

                                                Program.LogMessage(" image " + chunk.sValues[i] + " will not render");
                                            }
                                        }


                                        w.isImage = true;
                                        w.align = Word.Alignment.Center;
                                        w.lineBreakAfter = true;
                                        // If neither location exists, the word still holds the
                                        // temp-folder path, and the log records that the image
                                        // will not render.
                                        w.s = location1;
                                        chapters[chapterNumber].AddWord(w);
                                    }
                                }
                            }
                            else if (inBody && chunk.sTag.Equals("image"))
                            {
                                for (int i = 0; i < chunk.iParams; ++i)
                                {
                                    // EndsWith matches both "href" and prefixed forms such as
                                    // "xlink:href" on SVG <image> elements. The lookup then
                                    // follows the same two locations as <img>.
                                    if (chunk.sParams[i].EndsWith("href"))
                                    {
                                        chapters[chapterNumber].SetLineBreakOnLastWord();
                                        Word w = new Word(chapterNumber);


                                        // we look for the file name in the book's temp folder (extracting it from the archive first)
                                        // and otherwise for the href path relative to the local book file.
                                        string target1File = Path.GetFileName(chunk.sValues[i]);
                                        if (bookIsEpubArchive)
                                            EnsureExtractedFromArchive(target1File, htmlTargetFolder, localArchiveFile);
                                        string location1 = Path.Combine(htmlTargetFolder, target1File);
                                        

                                         bool found = File.Exists(location1);
 
                                        if (!found)
                                        {
                                            // fall back to the href path relative to the local book file
                                            string chapterFolder = Path.GetDirectoryName(localArchiveFile);
                                            string target2 = Path.Combine(chapterFolder, chunk.sValues[i]);
                                            found = File.Exists(target2);
                                            if (found == true)
                                            {
                                                location1 = target2;
                                            }
                                            else
                                            {
                                                Program.LogMessage("Chapter " + chapterNumber + " contains reference to image file " 
                                                    + target1File + " which does not exist in the archive.");

                                                Program.LogMessage(" image " + chunk.sValues[i] + " will not render");
                                            }
                                        }
                                        w.isImage = true;
                                        w.align = Word.Alignment.Center;
                                        w.lineBreakAfter = true;
                                        w.s = location1;
                                        chapters[chapterNumber].AddWord(w);
                                    }
                                }
                            }
                            else if (!inBody && chunk.sTag.Equals("style"))
                            {
                                // A single space marks that parsing is inside a <style> block; the
                                // text chunks that follow are appended to it.
                                styleText = " ";
                            }
                            else if (!inBody && chunk.sTag.Equals("link"))
                            {
                                string rel = "";
                                string linkType = "";
                                string href = "";
                                for (int i = 0; i < chunk.iParams; ++i)
                                {
                                    if (chunk.sParams[i].Equals("rel"))
                                    {
                                        rel = chunk.sValues[i];
                                    }
                                    if (chunk.sParams[i].Equals("type"))
                                    {
                                        linkType = chunk.sValues[i];
                                    }
                                    if (chunk.sParams[i].Equals("href"))
                                    {
                                        href = chunk.sValues[i];
                                    }
                                }
                                if (rel == "stylesheet" && linkType == "text/css")
                                {
                                    // The cache is keyed by the file name only, so every chapter
                                    // that links the same sheet reuses one parsed document.
                                    string styleLocation = Path.GetFileName(href);
                                    TrivialDocument target = null;
                                    if (_mCssFileCache.ContainsKey(styleLocation))
                                    {
                                        target = (TrivialDocument)_mCssFileCache[styleLocation];
                                    }
                                    else
                                    {
                                        // not already there...

                                        target = new TrivialDocument();
                                        // If the sheet cannot be found or parsed, this empty
                                        // document is still added to currentBookCss but is not
                                        // cached, so a later chapter tries to load it again.
                                        target.declarations = new List<TrivialDeclaration>();

                                        Freda2.CSS.CSSParser parser = new Freda2.CSS.CSSParser();


                                        // the css name may be specified with or without a leading folder even if there's none in the
                                        // file tree - hence this fall through to ensure it is where it is supposed to be before trying to locate it
                                        if (bookIsEpubArchive)
                                            EnsureExtractedFromArchive(styleLocation, htmlTargetFolder, localArchiveFile);
                                        // The same two locations as for images: first the temp
                                        // folder after extraction, then the folder of the local
                                        // book file.
                                        string location1 = Path.Combine(htmlTargetFolder, styleLocation);

                                        if (!File.Exists(location1))
                                        {
                                            string chapterFolder = Path.GetDirectoryName(localArchiveFile);
                                            string location2 = Path.Combine(chapterFolder, styleLocation);
                                            if (File.Exists(location2))
                                            {
                                                location1 = location2;
                                            }
                                            else
                                            {
                                                Program.LogMessage("Chapter " + chapterNumber + " contains reference to CSS file "
                                                    + styleLocation + " which does not exist in folder " + htmlTargetFolder);

                                                Program.LogMessage(" CSS definitions from" + styleLocation 
                                                    + " will not be applied");
                                            }
                                        }

                                        if (File.Exists(location1)) {
                                            try
                                            {
                                                parser.ParseFile(location1);
                                                // The parsed sheet is converted to simple
                                                // declarations and cached only after conversion
                                                // succeeds. Any exception is logged and leaves the
                                                // declarations empty.
                                                target.declarations = parser.CSSDocument.ConvertToTrivialDeclarations();
                                                _mCssFileCache[styleLocation] = target;
                                            }
                                            catch (Exception)
                                            {
                                                Program.LogMessage("Problem opening CSS file " + styleLocation);
                                            }
                                        }


                                    }


                                    
                                    currentBookCss.Add(target);
                                   


                                }
                            } else if (!inBody && chunk.sTag.Equals("body"))
                            {
                                // From here on, text becomes words and open tags feed the scope.
                                // The <body> tag's own CSS was already stored above, because tag
                                // == "body" passes that check.
                                inBody = true;
                            } else {

                                // we are interested in presenting various gubbins to whoever wants to read this book

                                if (inBody)
                                {
                                    // headers start on a new line
                                    if (chunk.sTag.Equals("h1") || chunk.sTag.Equals("h2") || chunk.sTag.Equals("h3")
                                        || chunk.sTag.Equals("h4") || chunk.sTag.Equals("h5") || chunk.sTag.Equals("h6"))
                                    {
                                        // Headings start on a new line. inHeader is passed to
                                        // HandleClosingTag, which handles the end of the heading.
                                        chapters[chapterNumber].SetLineBreakOnLastWord();
                                        inHeader = true;
                                    }
                                }
                                 if (inBody && chunk.sTag.Equals("p"))
                                {
                                    // A paragraph breaks the line, and lastTagWasParagraphEnd
                                    // makes the next text word the start of a paragraph, with
                                    // indentation if requested.
                                    chapters[chapterNumber].SetLineBreakOnLastWord();
                                    inDiv = true;
                                    lastTagWasParagraphEnd = true;
                                }
                                 else if (inBody && chunk.sTag.Equals("div"))
                                 {
                                     inDiv = true;
                                 }
                                 // if we've got a tag that marks beginning of a table or list, make sure we break and set a block context

                                    else if (inBody && (chunk.sTag.Length == 5 && chunk.sTag.Equals("table")
                                        || chunk.sTag.Length == 2 && chunk.sTag.Equals("ol")
                                        || chunk.sTag.Length == 2 && chunk.sTag.Equals("ul")
                                        || chunk.sTag.Length == 2 && chunk.sTag.Equals("dl")))
                                {
                                    // Tables and lists break the line and set the block flag. The
                                    // break leaves the switch, so no later branch runs for these
                                    // tags.
                                    chapters[chapterNumber].SetLineBreakOnLastWord();
                                    inTable = true;
                                    break;
                                }
                                else if (inBody && chunk.sTag.Equals("footnote"))
                                    {
                                        // open a footnote
                                        Word w = new Word(chapterNumber);
                                        // Footnote text is introduced by a literal opening word
                                        // that carries the current formatting.
                                        w.s = "[footnote: ";
                                        currentAttribs.SetWordAttribsFromSelf(w);
                                        chapters[chapterNumber].AddWord(w);
                                    }
                                 else if (inBody && chunk.sTag.Equals("br"))
                                 {
                                     // A <br> becomes a centred, image-flagged "parabreak" marker
                                     // word on its own line.
                                     chapters[chapterNumber].SetLineBreakOnLastWord();
                                     Word w = new Word(chapterNumber);
                                     w.isImage = true;
                                     w.align = Word.Alignment.Center;
                                     w.lineBreakAfter = true;
                                     w.s = "parabreak";
                                     chapters[chapterNumber].AddWord(w);
                                     
                                 }
                                 else if (inBody && chunk.sTag.Equals("hr"))
                                 {
                                     chapters[chapterNumber].SetLineBreakOnLastWord();
                                     Word w = new Word(chapterNumber);
                                     // A horizontal rule is shown as centred text on its own line,
                                     // not as an image word.
                                     w.s = "=O=";
                                     w.align = Word.Alignment.Center;
                                     w.lineBreakAfter = true;
                                     chapters[chapterNumber].AddWord(w);

                                 }
                                    else if (inBody)
                                 {
                                        if (chunk.sTag.Equals("li") || chunk.sTag.Equals("dd"))
                                        {
                                            // a list has been encountered.
                                            Word w = new Word(chapterNumber);
                                            // List items and definition descriptions are prefixed
                                            // with a bullet word that carries the current
                                            // formatting. Other tags inside the body need no
                                            // action here.
                                            w.s = "◊ ";
                                            currentAttribs.SetWordAttribsFromSelf(w);
                                            chapters[chapterNumber].AddWord(w);
                                        }
                                        else
                                        {
                                            // nothing in particular to be done with most tags
                                        }
                                 }
                            }





                            break;

#endregion
                        case HTMLchunkType.CloseTag:
#region Handle close tag

                            string endTagName = chunk.sTag;
                            // String strips all attributes out of a closing tag so nothing to find here.
                            currentAttribs = HandleClosingTag(endTagName, chapterNumber, ref scope, ref inHeader, ref inBody, ref inDiv, ref inTable, ref direction, ref currentChapterCss, ref styleText, ref currentHyperlink);

                            break;
#endregion
                        // Comments are kept by the parser but produce no output.
                        case HTMLchunkType.Comment:
                            break;
                        default:
                            break;
                    }
                    
                }
            }
            catch (InterruptRequestedException e)
            {
                // An interruption is passed on without logging; the chapter was already emptied
                // when it was detected.
                throw e;
            }
            catch (Exception expt)
            {
                // Any other failure is logged with the chapter URI. The partially built chapter is
                // emptied so that readers never see a truncated chapter, and the exception is
                // rethrown.
                Program.LogMessage("Unexpected exception loading chapter data from EPUB data: " + chapterUri, expt);
                chapters[chapterNumber].EmptyWords(chapterNumber);  // discard any partially loaded words of this chapter
                throw (expt);
            }
            finally
            {
                // Runs on success, on interruption and on error, so the shared parser is always
                // reset before the next chapter uses it.
                hp.Reset();
            }

           
            // A chapter whose body produced no words, for example one with no <body> tag, gets a
            // single plain blank word, so later code always has at least one word to work with.
            if (chapters[chapterNumber].WordCount() == 0)
            {
                Word w = new Word(chapterNumber);
                w.s = " ";
                w.italic = false;
                w.bold = false;
                w.align = Word.Alignment.Left;
                w.large = false;
                chapters[chapterNumber].AddWord(w);
            }
            return true;
		}
    }
}
