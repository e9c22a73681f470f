/*
 * Reads an EPUB's OPF package data into an ordered chapter list and a set of book details (title,
 * author, language, series, a metadata text block and a cover image), and reads the NCX table of
 * contents as a tree of entries. Chapters, bookmarks and the table of contents are cached in
 * per-book binary .dat files in the book temp folder, each starting with the program's major and
 * minor version. Each loader returns null when its file is missing, has another version or is cut
 * short, so the caller can rebuild from the source. Each writer first writes a ".da1" sibling,
 * then deletes the old ".dat" and moves the new file into its place. The OPF and NCX parsers both
 * use the shared Majestic12 parser instance, configure it the same way and Reset it in finally.
 * LoadFromNavPoint pulls chunks from that same parser recursively, so the entry tree follows
 * navPoint nesting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zip;

namespace Freda2 {
    public partial class FredaBook {

        /// <summary>
        /// Walks the OPF chunk by chunk as a flag-driven state machine. Manifest items whose href
        /// looks like markup become chapters with a sentinel order. Spine itemrefs then give those
        /// chapters their reading order, and a final sort and renumbering makes that order dense.
        /// The ref parameters are written only when a value was found, so otherwise the caller's
        /// values stand. Any parse exception is logged and rethrown, and no list is returned.
        /// </summary>
        List<Chapter> LoadOpfFromByteArray(string bookId, string bookURI, byte[] opfData,
                                           ref string newBookId, ref bool opfLoaderUpdatedBookDetails, ref string newThumbnailURI,
                                           ref string newTitle, ref string newAuthor, ref string newSeries,
                                           ref string newLanguage, ref string newMetadata) {
            // This is the same instance that LoadNcxFromByteArray uses, and its flags are instance
            // state, so they are set again on every call.
            Majestic12.HTMLparser oP = Majestic12.HTMLparser.SharedParserInstance;
            oP.SetChunkHashMode(true);
            oP.bKeepRawHTML = false;
            oP.bDecodeEntities = true;
            oP.bDecodeMiniEntities = false;
            // With the flag values just assigned this test is false and InitMiniEntities is not
            // called; it only comes into play if the two flags above are changed.
            if (!oP.bDecodeEntities && oP.bDecodeMiniEntities)
                oP.InitMiniEntities();
            oP.bAutoExtractBetweenTagsOnly = true;
            oP.bAutoKeepComments = true;
            oP.bAutoKeepScripts = true;
            oP.bCompressWhiteSpaceBeforeTag = true;
            // Self-closing elements such as item, itemref and meta are handled only in the OpenTag
            // branch below, so they must keep arriving as open tags.
            oP.bAutoMarkClosedTagsWithParamsAsOpen = true;
            oP.bThrowExceptionOnEncodingSetFailure = false;

            // Each flag is set when its open tag is seen and cleared when its close tag is seen.
            // Tags are matched with EndsWith, so a prefixed name such as "dc:creator" or
            // "opf:manifest" matches as well.
            bool inManifest = false;
            bool inSpine = false;
            bool inMetadata = false;
            bool inCreator = false;
            bool inSeries = false;
            bool inLanguage = false;
            bool inTitle = false;
            bool inIdentifier = false;
            // Counts spine itemrefs in document order: the first itemref gets 0, the next 1, and
            // so on.
            int order = 0;

            List<Chapter> chaps = new List<Chapter>();
            String title = "";
            String creator = "";
            String identifier = "";
            String series = "";
            String language = "";
            // There are three cover candidates. "cover" holds the manifest id named by a meta
            // name="cover" element. coverJpg is the image whose id equals that value. coverHref is
            // the first image whose href contains "cover" or "Cover". firstJpg is the first image
            // of any name. After the parse they are tried in the order coverJpg, coverHref,
            // firstJpg.
            String cover = null;
            String coverJpg = null;
            String firstJpg = null;
            String coverHref = null;
            String metadata = "";

            Majestic12.HTMLchunk oC = null;
            try {
                oP.Init(opfData);
                while ((oC = oP.ParseNext()) != null) {
                    switch (oC.oType) {
                        case Majestic12.HTMLchunkType.OpenTag:
                            // The else-if order matters little here, because none of the names
                            // tested earlier is a suffix of a later one; "itemref", for example,
                            // does not end with "item".
                            if (oC.sTag.EndsWith("manifest")){
                                inManifest= true;
                            } else if (oC.sTag.EndsWith("spine")){
                                inSpine = true;
                            } else if (oC.sTag.EndsWith("metadata")){
                                inMetadata = true;
                            } else if (oC.sTag == "?xml"){
                                string encodingName = (string)oC.oParams["encoding"];
                                if (encodingName != null) {
                                    System.Text.Encoding encoding;
                                    try {
                                        if (encodingName == "us-ascii")
                                            encoding = System.Text.Encoding.ASCII;
                                        else if (encodingName == "utf-16")
                                            encoding = System.Text.Encoding.Unicode;
                                        else if (encodingName == "windows-1252")
                                            encoding = System.Text.Encoding.GetEncoding(1252);
                                        else if (encodingName == "utf-8")
                                            encoding = System.Text.Encoding.UTF8;
                                        else
                                            encoding = System.Text.Encoding.GetEncoding(encodingName);
                                    } catch (Exception) {
                                        // An unsupported name falls back to the platform default
                                        // rather than aborting the parse.
                                        encoding = System.Text.Encoding.Default;
                                        Program.LogMessage("LoadOpfFromEpub, while reading OPF data, failed to set encoding: " + encodingName);
                                    }
                                    oP.SetEncoding(encoding);
                                } else {
                                    // Nothing explicityly set, so use 'Default' encoding
                                    // (which is typically (either windows-1252 or iso-8859-1)).
                                    oP.SetEncoding(System.Text.Encoding.Default);
                                }
                            } else if (oC.sTag.EndsWith("meta") && inMetadata) {
                                // A missing attribute comes back as null, as the encoding check
                                // above assumes, so ToString throws and the empty catch skips that
                                // meta element.
                                try {
                                    string metaName = oC.oParams["name"].ToString();
                                    String metaContent = oC.oParams["content"].ToString();
                                    // Only the cover meta is kept. Its content is a manifest item
                                    // id, and it is compared against each later item, so it has an
                                    // effect only if the metadata block comes before the manifest
                                    // items.
                                    if (metaName == "cover")
                                        cover = metaContent;
                                } catch (Exception) {
                                }
                            } else if (oC.sTag.EndsWith("item") && inManifest != false) {
                                String id = oC.oParams["id"].ToString();
                                String href = oC.oParams["href"].ToString();
                                // The four tests are case-insensitive suffix tests.
                                // "Text/ch01.xhtml" passes the first one, and any href ending in
                                // "xml" is also taken as a chapter.
                                if (href.EndsWith("html", StringComparison.InvariantCultureIgnoreCase) ||
                                    href.EndsWith("htm", StringComparison.InvariantCultureIgnoreCase) ||
                                    href.EndsWith("xhtml", StringComparison.InvariantCultureIgnoreCase) ||
                                    href.EndsWith("xml", StringComparison.InvariantCultureIgnoreCase)) {
                                    string chapterName = href;
                                    // Int16.MaxValue (32767) stands as the order of any chapter
                                    // the spine never mentions, so after sorting such chapters
                                    // come after every spine chapter.
                                    Chapter chap = new Chapter(bookURI, chapterName, id, Int16.MaxValue);
                                    chaps.Add(chap);

                                } else if (href.EndsWith("ncx", StringComparison.InvariantCultureIgnoreCase)) {
                                    // This isn't a chapter, it's the NCX file.
                                    // Do nothing.
                                } else {
                                    // This block runs only until the first image is seen, because
                                    // it sets firstJpg. Only the file name is kept, with the
                                    // directories dropped.
                                    if (firstJpg == null && (
                                            href.EndsWith("jpeg", StringComparison.InvariantCultureIgnoreCase) ||
                                            href.EndsWith("jpg", StringComparison.InvariantCultureIgnoreCase) ||
                                            href.EndsWith("png", StringComparison.InvariantCultureIgnoreCase) ||
                                            href.EndsWith("gif", StringComparison.InvariantCultureIgnoreCase))){
                                        firstJpg = Path.GetFileName(href);
                                        // Guard against cover image names of the form:
                                        // "glorificationpr_1151_1_cover_AC.jpg"
                                        // "files/image/cbq_1240_1_cover_AC.jpg"
                                        // i.e. don't explicity select such a jpg
                                        // unless the cover meta set isn't present.
                                        if (href.IndexOf("cover")!= -1 || href.IndexOf("Cover")!= -1){
                                            coverHref = Path.GetFileName(href);
                                            // To cater for this iBook file,
                                            // which has no "cover" meta element:
                                            //    <item href="files/image/cover.jpg" id="item4" media-type="image/jpeg"/>
                                            // make sure the first (and possibly only) cover.jpg
                                            // that's in the file, if there is one, doesn't
                                            // get swamped by whichever other cover*.jpg
                                            // happens to also appear in the file.
                                            // i.e. first jpg or first jpg with name containing "cover"
                                            // wins over subsequent jpgs containing the name "cover",
                                            // but a jpeg or "cover.jpg" really ought to win over all that.
                                        }
                                    }
                                    // This picks up a "cover" image that appears after the first
                                    // image. For example, manifest images "a.png", "img/cover.jpg"
                                    // and "cover2.jpg" give firstJpg = "a.png" and coverHref =
                                    // "cover.jpg", and "cover2.jpg" is ignored because coverHref
                                    // is already set.
                                    if (coverHref == null){
                                        if (href.EndsWith("jpeg", StringComparison.InvariantCultureIgnoreCase) ||
                                            href.EndsWith("jpg", StringComparison.InvariantCultureIgnoreCase) ||
                                            href.EndsWith("png", StringComparison.InvariantCultureIgnoreCase) ||
                                            href.EndsWith("gif", StringComparison.InvariantCultureIgnoreCase)){
                                            // Guard against cover image names of the form:
                                            // "glorificationpr_1151_1_cover_AC.jpg"
                                            // "files/image/cbq_1240_1_cover_AC.jpg"
                                            if (href.IndexOf("cover") != -1 || href.IndexOf("Cover") != -1){
                                                coverHref = Path.GetFileName(href);
                                            }
                                        }
                                    }
                                }
                                // Runs for every manifest item, including chapters, but the
                                // extension test limits it to images. A later image with the same
                                // id would overwrite coverJpg.
                                if (cover != null) {
                                    if (id == cover &&
                                            (href.EndsWith("jpeg", StringComparison.InvariantCultureIgnoreCase) ||
                                             href.EndsWith("jpg", StringComparison.InvariantCultureIgnoreCase) ||
                                             href.EndsWith("png", StringComparison.InvariantCultureIgnoreCase) ||
                                             href.EndsWith("gif", StringComparison.InvariantCultureIgnoreCase))) {
                                        coverJpg = Path.GetFileName(href);
                                    }
                                }
                            } else if (oC.sTag.EndsWith("itemref") && inSpine != false) {
                                // Every chapter whose id equals idref gets the current count. The
                                // count grows even when nothing matches, for example an itemref to
                                // a non-chapter item, so gaps can appear; the renumbering after
                                // the sort removes them. An itemref without idref throws and
                                // aborts the load.
                                String idRef = oC.oParams["idref"].ToString();
                                foreach (Chapter chap in chaps)
                                    if (idRef == chap.id) {
                                        chap.order = order;
                                    }
                                order++;
                            } else if (oC.sTag.EndsWith("title")) {
                                inTitle = true;
                            } else if (oC.sTag.EndsWith("creator")) {
                                inCreator = true;
                            } else if (oC.sTag.EndsWith("identifier")) {
                                inIdentifier = true;
                            } else if (oC.sTag.EndsWith("series")) {
                                inSeries = true;
                            } else if (oC.sTag.EndsWith("language")) {
                                inLanguage = true;
                            }
                            break;
                        case Majestic12.HTMLchunkType.CloseTag:
                            if (oC.sTag.EndsWith("manifest")) {
                                inManifest = false;
                            } else if (oC.sTag.EndsWith("spine")) {
                                inSpine = false;
                            } else if (oC.sTag.EndsWith("metadata")) {
                                inMetadata = false;
                            } else if (oC.sTag.EndsWith("title")) {
                                inTitle = false;
                            } else if (oC.sTag.EndsWith("creator")) {
                                inCreator = false;
                            } else if (oC.sTag.EndsWith("identifier")) {
                                inIdentifier = false;
                            } else if (oC.sTag.EndsWith("series")) {
                                inSeries = false;
                            } else if (oC.sTag.EndsWith("language")) {
                                inLanguage = false;
                            }
                            break;
                        case Majestic12.HTMLchunkType.Text:
                            // Every text chunk inside metadata except a lone space is added,
                            // followed by CRLF. For example, a title "T" and a creator "A" build
                            // "T\r\nA\r\n".
                            if (inMetadata && oC.oHTML != " "){
                                metadata = metadata + oC.oHTML + "\r\n";
                            }
                            // Title, identifier, series and language keep their last text chunk.
                            // Creators are joined, so two creator elements "A" and "B" give "A,
                            // B".
                            if (inTitle) {
                                title = oC.oHTML;
                            } else if (inCreator) {
                                if (creator == "")
                                    creator = oC.oHTML;
                                else
                                    creator = creator + ", " + oC.oHTML;
                            } else if (inIdentifier) {
                                identifier = oC.oHTML;
                            } else if (inSeries) {
                                series = oC.oHTML;
                            } else if (inLanguage) {
                                language = oC.oHTML;
                            }
                            break;
                        case Majestic12.HTMLchunkType.Comment:
                            break;
                    }
                }
            } catch (Exception expt) {
                // The exception goes on to the caller after logging; the finally block still
                // resets the shared parser.
                Program.LogMessage("Unexpected exception loading OPF data from EPUB archive: " + bookURI, expt);
                throw expt;
            } finally {
                // Resetting in finally releases the shared parser for the next user, whether the
                // parse succeeded or failed.
                oP.Reset();
            }
            // List.Sort is not stable, so chapters with the same order, such as all the non-spine
            // ones at 32767, may end up in any order relative to each other.
            chaps.Sort(CompareChapters);
            // Renumbers the orders to 0..n-1. For example, spine orders 0, 2 and 3 plus one
            // non-spine chapter become 0, 1, 2 and 3.
            for (int n = 0; n < chaps.Count; n++)
                chaps[n].order = n;

            // An empty string means no cover was found, and it is tested that way below.
            String coverName = "";
            // See comments above for preference logic when there are several jpegs in the file:
            if (coverJpg != null){
                coverName = coverJpg;
            } else if (coverHref != null){
                coverName = coverHref;
            } else if (firstJpg != null){
                // Take first loaded jpeg if one is to be found in file:
                coverName = firstJpg;
            }
            // An empty identifier leaves newBookId untouched. A different identifier is reported
            // to the caller through newBookId.
            if (identifier != "" && identifier != bookId) {
                Program.LogMessage("LoadOpfFromEpub has found a new bookId for book " + bookURI + " (previous id: " + bookId + ", new id: " + identifier + ")");
                newBookId = identifier;
            }
            // The identifier alone does not set opfLoaderUpdatedBookDetails; at least one of these
            // fields has to be non-empty.
            if (coverName != "" || title != "" || creator != "" || metadata != "" || language != "" || series != "") {
                opfLoaderUpdatedBookDetails = true;
                if (coverName != "") {
                    // The cover is extracted into the temp folder keyed by the OPF identifier when
                    // one was read, which matches newBookId; otherwise the current bookId is used.
                    String bookId2 = bookId;
                    if (identifier != "")
                        bookId2 = identifier;
                    String tempFolder = Program.BookTempFolder(bookId2);
                    // coverName is a bare file name, so the cover is placed directly in the temp
                    // folder, whatever its path inside the archive.
                    String coverLocation = Path.Combine(tempFolder, coverName);
                    newThumbnailURI = ("file://" + coverLocation);
                    String localFile = URICache.GetLocalFile(bookURI, URICache.DownloadBehaviour.Immediate);
                    EnsureExtractedFromArchive(coverName, tempFolder, localFile);
                }
                if (title != "") {
                    newTitle = title;

                }
                if (creator != "") {                    
                    newAuthor = creator;

                }
                if (language != ""){
                    newLanguage = language;
                }
                if (series != ""){
                    newSeries = series;
                }
                if (metadata != ""){
                    newMetadata = metadata;
                }
            }
            return chaps;
        }

        /// <summary>
        /// Orders lie between 0 and 32767, so the subtraction cannot overflow. A negative result
        /// puts c1 first.
        /// </summary>
        private static int CompareChapters(Chapter c1, Chapter c2) {
            return (c1.order - c2.order);
        }


        /// <summary>
        /// The file holds an int32 major version, an int32 minor version, the OPF folder name
        /// string, an int32 chapter count, and for each chapter three length-prefixed strings: book
        /// URI, chapter name and id. It returns null when the file is missing, has another version
        /// or is cut short; any other exception is logged and rethrown.
        /// </summary>
        List<Chapter> LoadChaptersFromDatFile(String bookId) {
            // Before version 2.0, the OPF data was stored with a .opf extension
            // (and the cover preconfigured with .jpg extension, as guessed from EPUB).
            // Now, this method assumes OPF data containing all details is stored with a 
            // .dat extension, but any cover image, as specified in the file, has to be computed afresh.
            String _sFontSubDir = _mTargetSettings.KeyString(Setting.Invalidates.Words);
            // The settings key string is put directly in front of "opf.dat", with no separator, so
            // each key held by the target settings has its own chapter cache in the same book
            // folder.
            String bookFolder = Program.BookTempFolder(bookId);
            String opfDatFileName = Path.Combine(bookFolder, (_sFontSubDir + "opf.dat"));
            if (!File.Exists(opfDatFileName))
                return null; // It will be loaded later if available (e.g. from re-expanding archive).
            BinaryReader reader = null;
            try {
                reader = new BinaryReader(File.Open(opfDatFileName, FileMode.Open, FileAccess.Read, FileShare.Read));
                // Check dat file is usable:
                int majorVersion;
                int minorVersion;
                majorVersion = reader.ReadInt32();
                minorVersion = reader.ReadInt32();
                // Both numbers must match exactly, so any change to the program's version makes
                // every existing cache unusable and forces a reload from the source.
                if (majorVersion != Program.VersionMajor || minorVersion != Program.VersionMinor) {
                    Program.LogMessage("OPF.DAT file '" + opfDatFileName + "' has incompatible version " + majorVersion.ToString() + "." + minorVersion.ToString() + ".");
                    return null;
                }
                // This sets an instance field as a side effect. If the file turns out to be cut
                // short after this point, the field stays changed even though null is returned.
                _mOpfFolderName = reader.ReadString();
                List<Chapter> chaps = new List<Chapter>();
                int numChapters = reader.ReadInt32();
                for (int i = 0; i < numChapters; i++) {
                    String bookUri = reader.ReadString();
                    String chapterName = reader.ReadString();
                    String id = reader.ReadString();
                    // Order is stored nowhere in the file. The chapters are written already
                    // sorted, so the list index becomes the order.
                    Chapter chap = new Chapter(bookUri, chapterName, id, i);
                    chaps.Add(chap);
                }
                return chaps;
            } catch (EndOfStreamException) {
                Program.LogMessage("OPF.DAT file incomplete. ");
                return null;
            } catch (Exception expt) {
                Program.LogMessage("Exception in LoadChaptersFromDatFile.");
                throw expt;
            } finally {
                if (reader != null)
                    reader.Close();
            }
        }
        /// <summary>
        /// Writes the same layout that LoadChaptersFromDatFile reads, field for field.
        /// BinaryWriter.Write(string) rejects null, so _mOpfFolderName and each chapter's bookUri,
        /// chapterName and id must be non-null.
        /// </summary>
        void SaveChaptersToDatFile(String bookId, List<Chapter> chapters) {
            String _sFontSubDir = _mTargetSettings.KeyString(Setting.Invalidates.Words);
            String bookFolder = Program.BookTempFolder(bookId);
            String opfDatFileName = Path.Combine(bookFolder, (_sFontSubDir + "opf.da1"));
            String opfDatFileName2 = Path.Combine(bookFolder, (_sFontSubDir + "opf.dat"));
            int cbChaps = chapters.Count;
            // An empty bookId is rejected as well as a null one.
            if (bookId == null || bookId == "")
                throw new Exception("SaveChaptersToDatFile called when bookId is null");
            if (!Directory.Exists(bookFolder))
                Directory.CreateDirectory(bookFolder);
            // FileMode.Create truncates any ".da1" left over from an earlier write.
            using (BinaryWriter writer = new BinaryWriter(File.Open(opfDatFileName, FileMode.Create))) {
                writer.Write(Program.VersionMajor);
                writer.Write(Program.VersionMinor);
                writer.Write(_mOpfFolderName);
                writer.Write(cbChaps);
                for (int cChap = 0; cChap < cbChaps; ++cChap) {
                    writer.Write(chapters[cChap].bookUri);
                    writer.Write(chapters[cChap].chapterName);
                    writer.Write(chapters[cChap].id);
                }
            }
            // File.Move throws if the target already exists, so the old file is deleted first.
            // Between the delete and the move there is no .dat file; the loader then returns null
            // and the data is rebuilt.
            if (File.Exists(opfDatFileName2))
                File.Delete(opfDatFileName2);
            File.Move(opfDatFileName, opfDatFileName2);

        }

        /// <summary>
        /// Uses the cached bookmarks when there are any. Otherwise it starts with an empty set; for
        /// "freda:" URIs that set is filled with generated entries. Nothing built here is saved.
        /// </summary>
        private Bookmarks LoadBookmarks(string bookId, string bookURI) {
            Bookmarks bms = LoadBookmarksFromDatFile(bookId);
            if (bms == null) {
                bms = new Bookmarks();
                if (bookURI.StartsWith("freda:", StringComparison.InvariantCultureIgnoreCase)) {
                    // Builds 20 entries. Entry i refers to WordRef(i, 1), its word is i as text,
                    // and its annotation names that number.
                    int nWords = 20;
                    for (int i= 0; i<nWords; i++){
                        Bookmark bm = new Bookmark();
                        bm.wr = new WordRef(i, 1);
                        bm.word= i.ToString();
                        bm.annotation = "this should be the number " + i.ToString();
                        bms.Add(bm);
                    }
                } 

            }
            return bms;
        }

        /// <summary>
        /// The file holds int32 major and minor versions, an int32 count, and for each bookmark an
        /// int32 c, an int32 w, a word string and an annotation string. It returns null when the
        /// file is missing, has another version or is cut short.
        /// </summary>
        private Bookmarks LoadBookmarksFromDatFile(string bookId) {
            String bookFolder = Program.BookTempFolder(bookId);
            String bookmarkDatFileName = Path.Combine(bookFolder, "bookmark.dat");
            if (!File.Exists(bookmarkDatFileName))
                return null; // It will be loaded later if available (e.g. from re-expanding archive).
            BinaryReader reader = null;
            try {
                reader = new BinaryReader(File.Open(bookmarkDatFileName, FileMode.Open, FileAccess.Read, FileShare.Read));
                // Check dat file is usable:
                int majorVersion;
                int minorVersion;
                majorVersion = reader.ReadInt32();
                minorVersion = reader.ReadInt32();
                if (majorVersion != Program.VersionMajor || minorVersion != Program.VersionMinor) {
                    Program.LogMessage("Bookmark.DAT file '" + bookmarkDatFileName + "' has incompatible version " + majorVersion.ToString() + "." + minorVersion.ToString() + ".");
                    return null;
                }
                Bookmarks bms = new Bookmarks();
                int numBookmarks = reader.ReadInt32();
                for (int i = 0; i < numBookmarks; i++) {
                    int wC = reader.ReadInt32();
                    int wW = reader.ReadInt32();
                    WordRef wR = new WordRef(wC, wW);
                    String word = reader.ReadString();
                    String annotation = reader.ReadString();
                    Bookmark bookmark = new Bookmark(wR, word, annotation);
                    bms.Add(bookmark);
                }
                return bms;
            } catch (EndOfStreamException) {
                Program.LogMessage("Bookmark.DAT file incomplete. ");
                return null;
            } catch (Exception expt) {
                Program.LogMessage("Exception in LoadBookmarksFromDatFile.");
                throw expt;
            } finally {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Writes the layout that LoadBookmarksFromDatFile reads. Each word and annotation must be
        /// non-null, because BinaryWriter.Write(string) rejects null.
        /// </summary>
        private void SaveBookmarksToDatFile(String bookId, Bookmarks bms) {
            String bookFolder = Program.BookTempFolder(bookId);
            String datFileName = Path.Combine(bookFolder, "bookmark.da1");
            String datFileName2 = Path.Combine(bookFolder, "bookmark.dat");
            int cBms = bms.items.Count;
            if (!Directory.Exists(bookFolder))
                Directory.CreateDirectory(bookFolder);
            using (BinaryWriter writer = new BinaryWriter(File.Open(datFileName, FileMode.Create))) {
                writer.Write(Program.VersionMajor);
                writer.Write(Program.VersionMinor);
                writer.Write(cBms);
                for (int cBm = 0; cBm < cBms; ++cBm) {
                    int wC = bms.items[cBm].wr.c;
                    int wW = bms.items[cBm].wr.w;
                    String word = bms.items[cBm].word;
                    String annotation = bms.items[cBm].annotation;

                    writer.Write(wC);
                    writer.Write(wW);
                    writer.Write(word);
                    writer.Write(annotation);
                }
            }
            if (File.Exists(datFileName2))
                File.Delete(datFileName2);
            File.Move(datFileName, datFileName2);
        }

        /// <summary>
        /// Tries the ncx.dat cache first and then builds by URI type. Everything it builds is saved
        /// to the cache, so the next call finds the cache. An unknown type returns null and saves
        /// nothing.
        /// </summary>
        private TableOfContents LoadNcx(string bookId, string bookURI) {
            // Load TOC from data saved in dat file in book_cache folder:
            TableOfContents toc = LoadTocFromDatFile(bookId);
            // If it's not there, load it from ncx file in epub (if applicable) or elsewhere:
            if (toc == null) {
                // Builds 20 synthetic chapters, each with a start entry and an end entry below it.
                // Entry i has playOrder 3i and its two children have 3i+1 and 3i+2; for i = 2 that
                // gives 6, 7 and 8. Both children of chapter i share the id (20 + i), for example
                // "22".
                if (bookURI.StartsWith("freda:", StringComparison.InvariantCultureIgnoreCase)) {
                    toc = new TableOfContents();
                    int nChapters = 20;
                    for (int i = 0; i < nChapters; i++) {
                        TableOfContents subEntries = new TableOfContents();
                        // TocEntry is a struct declared without initialisation, so each of its
                        // five fields has to be assigned before it is used.
                        TocEntry startEntry;
                        startEntry.href = "test-chapter-" + i.ToString() + ".freda#start";
                        startEntry.text = "Chapter " + i.ToString() + " (start)";
                        startEntry.id = (nChapters + i).ToString();
                        startEntry.playOrder = (3 * i) + 1;
                        startEntry.subEntries = null;
                        subEntries.entries.Add(startEntry);
                        TocEntry endEntry;
                        endEntry.href = "test-chapter-" + i.ToString() + ".freda#end";
                        endEntry.text = "Chapter " + i.ToString() + " (end)";
                        endEntry.id = (nChapters + i).ToString();
                        endEntry.playOrder = (3 * i) + 2;
                        endEntry.subEntries = null;
                        subEntries.entries.Add(endEntry);

                        TocEntry entry;
                        entry.href = "test-chapter-" + i.ToString() + ".freda";
                        entry.text = "Chapter " + i.ToString();
                        entry.id = i.ToString();
                        entry.playOrder = (3 * i);
                        entry.subEntries = subEntries;
                        toc.entries.Add(entry);
                    }
                    SaveTocToDatFile(bookId, toc);
                } else if (bookURI.EndsWith("epub", StringComparison.InvariantCultureIgnoreCase)) {
                    // For either a local file or a (cached) URI, check cache file contains OPF/NCX data or not.
                    // First, presume the cached file is this to begin with:
                    String bookFolder = Program.BookTempFolder(bookId);
                    // A "_freda.ncx" file already in the book folder is used before the EPUB
                    // archive is opened.
                    String ncxFileName = Path.Combine(bookFolder, "_freda.ncx");
                    if (File.Exists(ncxFileName)) {
                        // Open it to load OPF/ NCX content directly:
                        toc = LoadNcxFromFile(ncxFileName, bookId, bookURI);
                    } else {
                        // Otherwise load the table of contents from the EPUB archive itself.
                        toc = LoadNcxFromEpub(bookId, bookURI);
                    }
                    if (toc != null) {
                        // A failed load is only logged and not cached, so the next call tries
                        // again.
                        SaveTocToDatFile(bookId, toc);
                    } else {
                        Program.LogMessage("LoadNcx failed to load table of contents for book " + bookURI);
                    }
                } else if (bookURI.EndsWith("ml", StringComparison.InvariantCultureIgnoreCase) ||
                           bookURI.EndsWith("htm", StringComparison.InvariantCultureIgnoreCase)) {
                    toc = new TableOfContents();
                    SaveTocToDatFile(bookId, toc);
                } else if (bookURI.EndsWith("txt", StringComparison.InvariantCultureIgnoreCase)) {
                    toc = new TableOfContents();
                    SaveTocToDatFile(bookId, toc);
                } else {
                    Program.LogMessage("LoadNcx does not recognise the file type for " + bookURI);
                }

            }
            return toc;
        }

        /// <summary>
        /// Any read or parse error yields null, after logging.
        /// </summary>
        private TableOfContents LoadNcxFromFile(string ncxFileName, string bookId, string bookURI) {
            // Reads the whole file into memory and parses it. Any exception, whether from reading
            // or from the parser, is logged and turned into null.
            try {
                FileStream ncxFileStream = new FileStream(ncxFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                BinaryReader binReader = new BinaryReader(ncxFileStream);
                // The byte count comes from the file's length, and the whole file is read in one
                // call.
                long byteCount = new FileInfo(ncxFileName).Length;
                byte[] ncxData = binReader.ReadBytes((int)byteCount);
                binReader.Close();
                return LoadNcxFromByteArray(bookId, bookURI, ncxData);
            } catch (Exception expt) {
                Program.LogMessage("Problem loading TOC file '" + ncxFileName + "' for book " + bookId + " (" + bookURI + ")", expt);
                return null;
            }
        }

        /// <summary>
        /// Uses the first zip entry whose file name, without its folder, ends with "ncx", whatever
        /// folder it is in. The local copy comes from URICache and is downloaded at once if needed.
        /// Errors are logged and give null.
        /// </summary>
        private TableOfContents LoadNcxFromEpub(string bookId, string bookURI) {
            try {
                String localFile = URICache.GetLocalFile(bookURI, URICache.DownloadBehaviour.Immediate);
                byte[] ncxData = null;
                long byteCount = 0;

                ZipFile zf = ZipFile.Read(localFile);
                foreach (ZipEntry e in zf) {
                    string shortName = Path.GetFileName(e.FileName);
                    if (shortName.EndsWith("ncx", StringComparison.InvariantCultureIgnoreCase)) {
                        using (Ionic.Crc.CrcCalculatorStream s = e.OpenReader()) {
                            List<byte[]> blocks = new List<byte[]>();
                            List<int> actualLength = new List<int>();

                            byteCount = 0;
                            byte[] block;
                            // Each block is stored with its real byte count and the count is added
                            // to the running total. If every read filled its block, a 5000-byte
                            // entry would give blocks of 2048, 2048 and 904 bytes, and byteCount
                            // would be 5000.
                            while (true) {
                                int n;
                                // A fresh 2048-byte block is used for each read, with the count
                                // it holds, as a read may return fewer bytes before the end.
                                block = new byte[2048];
                                n = s.Read(block, 0, block.Length);
                                if (n <= 0) break;
                                blocks.Add(block);
                                actualLength.Add(n);
                                byteCount += n;
                            }
                            // The stream's CRC is complete only after the whole entry has been
                            // read. A mismatch is only logged, and the data is still parsed.
                            if (s.Crc != e.Crc)
                                Program.LogMessage("Warning: EPUB file " + bookURI + ":" +
                                                                String.Format("The NCX Entry failed the CRC Check. (0x{0:X8}!=0x{1:X8})", s.Crc, e.Crc));
                            // Copies the stored blocks, in order and using only their real counts,
                            // into one array of exactly byteCount bytes.
                            ncxData = new byte[byteCount];
                            int offset = 0;
                            for (int i = 0; i < blocks.Count; i++)
                                for (int j = 0; j < actualLength[i]; ++j)
                                    ncxData[offset++] = blocks[i][j];
                        }
                        // Stops at the first NCX entry; any later ones are ignored.
                        break;
                    }
                }
                zf.Dispose();
                return LoadNcxFromByteArray(bookId, bookURI, ncxData);
            } catch (Exception expt) {
                Program.LogMessage("Problem loading TOC from EPUB for book " + bookId + " (" + bookURI + ")", expt);
                return null;
            }

        }

        /// <summary>
        /// Goes through the NCX and hands each top-level navPoint to LoadFromNavPoint. That call
        /// takes in chunks up to and including its closing tag, so this loop sees only top-level
        /// navPoints. Any exception gives null rather than a partial table.
        /// </summary>
        private TableOfContents LoadNcxFromByteArray(String bookId, String bookURI, byte[] ncxData) {
            TableOfContents topTocEntry = new TableOfContents();
            Majestic12.HTMLparser oP = Majestic12.HTMLparser.SharedParserInstance;
            try {

                oP.SetChunkHashMode(true);
                oP.bKeepRawHTML = false;
                oP.bDecodeEntities = true;
                oP.bDecodeMiniEntities = false;
                // The settings match those in LoadOpfFromByteArray, so this test is false as well.
                if (!oP.bDecodeEntities && oP.bDecodeMiniEntities)
                    oP.InitMiniEntities();
                oP.bAutoExtractBetweenTagsOnly = true;
                oP.bAutoKeepComments = true;
                oP.bAutoKeepScripts = true;
                oP.bCompressWhiteSpaceBeforeTag = true;
                oP.bAutoMarkClosedTagsWithParamsAsOpen = true;
                oP.bThrowExceptionOnEncodingSetFailure = false;

                Majestic12.HTMLchunk oC = null;

                oP.Init(ncxData);
                while ((oC = oP.ParseNext()) != null) {
                    switch (oC.oType) {
                        case Majestic12.HTMLchunkType.OpenTag:
                            // Handles the encoding exactly as the OPF loader does, so both files
                            // are decoded by the same rules.
                            if (oC.sTag == "?xml") {
                                string encodingName = (string)oC.oParams["encoding"];
                                if (encodingName != null) {
                                    System.Text.Encoding encoding;
                                    try {
                                        if (encodingName == "us-ascii")
                                            encoding = System.Text.Encoding.ASCII;
                                        else if (encodingName == "utf-16")
                                            encoding = System.Text.Encoding.Unicode;
                                        else if (encodingName == "windows-1252")
                                            encoding = System.Text.Encoding.GetEncoding(1252);
                                        else if (encodingName == "utf-8")
                                            encoding = System.Text.Encoding.UTF8;
                                        else
                                            encoding = System.Text.Encoding.GetEncoding(encodingName);
                                    } catch (Exception) {
                                        encoding = System.Text.Encoding.Default;
                                        Program.LogMessage("LoadNcxFromEpub, while reading TOC data, failed to set encoding: " + encodingName);
                                    }
                                    oP.SetEncoding(encoding);
                                } else {
                                    // Nothing explicityly set, so use 'Default' encoding
                                    // (which is typically (either windows-1252 or iso-8859-1)),
                                    // but allow failure in setting the encoding to still reveal the content.
                                    oP.SetEncoding(System.Text.Encoding.Default);
                                }
                            } else if (oC.sTag.EndsWith("head")) {

                            } else if (oC.sTag.EndsWith("doctitle")) {

                            } else if (oC.sTag.EndsWith("navpoint")) {
                                try {
                                    // Tag and attribute names are compared in lower case
                                    // ("navpoint", "playorder").
                                    String navPointId = oC.oParams["id"].ToString();
                                    // Convert.ToInt32 throws on text that is not a number, and the
                                    // catch handles that in the same way as a missing attribute.
                                    int navPointPlayOrder = Convert.ToInt32(oC.oParams["playorder"].ToString());
                                    topTocEntry.entries.Add(LoadFromNavPoint(oP, navPointId, navPointPlayOrder));
                                } catch {
                                    // Because LoadFromNavPoint was not called, the children of the
                                    // bad navPoint are then met by this loop and added as
                                    // top-level entries.
                                    Program.LogMessage("Problem with navpoint in TOC data: id or playorder missing; no TOC entry will be created");
                                }
                            }
                            break;
                        case Majestic12.HTMLchunkType.CloseTag:
                            if (oC.sTag.EndsWith("head")) {
                            } else if (oC.sTag.EndsWith("doctitle")) {
                            }
                            break;
                        case Majestic12.HTMLchunkType.Text:
                            break;
                        case Majestic12.HTMLchunkType.Comment:
                            break;
                    }
                }
            } catch (Exception expt) {
                Program.LogMessage("Problem opening TOC data in archive " + bookURI, expt);
                // A failure partway through discards the entries already read.
                return null;
            } finally {
                oP.Reset();
            }
            return topTocEntry;


        }
        /// <summary>
        /// Reads chunks from the shared parser until the close tag of the navPoint that has just
        /// been opened. Each nested navPoint is handled by a recursive call, which takes in its own
        /// closing tag, so the next close tag seen here belongs to this entry. The text defaults to
        /// "-" when no navLabel text is present.
        /// </summary>
        TocEntry LoadFromNavPoint(Majestic12.HTMLparser oP, String id, int playOrder) {
            TocEntry entry;
            // The struct is initialised in full, so href stays null and subEntries stays null
            // until a content tag or a child navPoint sets them.
            entry = new TocEntry();
            entry.id = id;
            entry.text = "-";
            entry.playOrder = playOrder;

            Majestic12.HTMLchunk oC = null;
            bool inLabel = false;
            bool inText = false;
            while ((oC = oP.ParseNext()) != null) {
                switch (oC.oType) {
                    case Majestic12.HTMLchunkType.OpenTag:
                        if (oC.sTag.EndsWith("navpoint")) {
                            try {
                                String navPointId = oC.oParams["id"].ToString();
                                int navPointPlayOrder = Convert.ToInt32(oC.oParams["playorder"].ToString());
                                if (entry.subEntries == null)
                                    entry.subEntries = new TableOfContents();
                                // subEntries is created only when the first child arrives, so a
                                // leaf entry keeps null. SaveTocToWriter writes that null as
                                // false.
                                entry.subEntries.entries.Add(LoadFromNavPoint(oP, navPointId, navPointPlayOrder));
                            } catch {
                                // The catch also receives any exception thrown inside the
                                // recursive call itself, such as one from a content tag without
                                // src, and the same message is logged for it.
                                Program.LogMessage("Problem with nested navpoint in TOC data: id or playorder missing; no TOC entry will be created");
                                // A bad nested navPoint is skipped; its own children are then read
                                // into this entry's scope.
                                if (entry.subEntries == null)
                                    entry.subEntries = new TableOfContents();
                            }

                        } else if (oC.sTag.EndsWith("navlabel")) {
                            inLabel = true;
                        } else if (oC.sTag.EndsWith("text")) {
                            inText = true;
                        } else if (oC.sTag.EndsWith("content")) {
                            // A content tag without src makes this line throw. In a nested entry
                            // the parent's catch handles that; in a top-level entry it reaches the
                            // catch in LoadNcxFromByteArray.
                            String contentHref = oC.oParams["src"].ToString();
                            entry.href = contentHref;
                        }
                        break;
                    case Majestic12.HTMLchunkType.CloseTag:
                        // Returning here, after the nested calls above have taken in their own
                        // close tags, keeps the parser position in step with the tree.
                        if (oC.sTag.EndsWith("navpoint")) {
                            // This is just the end of an empty navpoint; 
                            // either that, or it's the matching end of the
                            // last /navpoint, in which case sub entry 
                            // handling has taken care of itself.
                            // Either way, normal processing is the same.
                            return entry;
                        } else if (oC.sTag.EndsWith("navlabel")) {
                            inLabel = false;
                        } else if (oC.sTag.EndsWith("text")) {
                            inText = false;
                            // text is finished - this could be the text for
                            // a label, or otherwise just spare text. 
                            // Either way, it's not handled here.
                        }
                        break;
                    case Majestic12.HTMLchunkType.Text:
                        // The entry's text is set only when a text chunk is inside both navLabel
                        // and text. If there are several such chunks, the last one wins.
                        if (inLabel) {
                            if (inText) {
                                // This is most likely the chapter text we want to display in this TOC entry.
                                entry.text = oC.oHTML;
                            }
                        }
                        break;
                    case Majestic12.HTMLchunkType.Comment:
                        break;
                }
            }
            // I suppose this can only ever be an empty entry,
            // but it doesn't matter too much here.
            Program.LogMessage("Problem reading TOC file: navpoint entity not closed for id = " + id);
            // The data ran out before the close tag. A default TocEntry is returned, with null
            // href, id and text and playOrder 0.
            return new TocEntry();
        }

        /// <summary>
        /// Checks that the file exists and that its version matches, then reads the recursive table
        /// with LoadTocFromReader. It returns null when the file is missing, has another version or
        /// is cut short; any other exception is logged and rethrown.
        /// </summary>
        TableOfContents LoadTocFromDatFile(String bookId) {
            String bookFolder = Program.BookTempFolder(bookId);
            String tocDatFileName = Path.Combine(bookFolder, "ncx.dat");
            if (!File.Exists(tocDatFileName))
                return null; // It will be loaded later if available (e.g. from re-expanding archive).
            BinaryReader reader = null;
            try {
                reader = new BinaryReader(File.Open(tocDatFileName, FileMode.Open, FileAccess.Read, FileShare.Read));
                // Check dat file is usable:
                int majorVersion;
                int minorVersion;
                majorVersion = reader.ReadInt32();
                minorVersion = reader.ReadInt32();
                if (majorVersion != Program.VersionMajor || minorVersion != Program.VersionMinor) {
                    Program.LogMessage("NCX.DAT file '" + tocDatFileName + "' has incompatible version " + majorVersion.ToString() + "." + minorVersion.ToString() + ".");
                    return null;
                }

                return LoadTocFromReader(reader);
            } catch (EndOfStreamException) {
                Program.LogMessage("NCX.DAT file incomplete. ");
                return null;
            } catch (Exception expt) {
                Program.LogMessage("Exception in LoadTocFromDatFile.");
                throw expt;
            } finally {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Each table is an int32 count followed by entries. Each entry is an href, id and text
        /// string, an int32 playOrder and a bool. When the bool is true, a nested table follows at
        /// once. For example, one entry with two leaf children is stored as 1, entry, true, 2,
        /// child, false, child, false.
        /// </summary>
        private TableOfContents LoadTocFromReader(BinaryReader binReader) {
            TableOfContents toc = new TableOfContents();
            int numEntries = binReader.ReadInt32();
            for (int i = 0; i < numEntries; i++) {
                TocEntry entry = new TocEntry();
                string href = binReader.ReadString();
                string id = binReader.ReadString();
                string text = binReader.ReadString();
                int playOrder = binReader.ReadInt32();
                bool hasSubEntries = binReader.ReadBoolean();
                entry.href = href;
                entry.id = id;
                entry.text = text;
                entry.playOrder = playOrder;
                if (hasSubEntries){
                    entry.subEntries = LoadTocFromReader(binReader);
                }
                else {
                    entry.subEntries = null;
                }
                toc.entries.Add(entry);
            }
            return toc;
        }

        /// <summary>
        /// Makes one flat entry per chapter, in list order, and caches it. With three chapters the
        /// texts are "Chapter 1" to "Chapter 3", and the ids and playOrders are 1 to 3; each href
        /// is the chapter's name.
        /// </summary>
        private TableOfContents BuildTocFromChapters(string bookId, string bookURI, List<Chapter> chapters) {
            TableOfContents toc = new TableOfContents();
            int numEntries = chapters.Count;
            for (int i = 0; i < numEntries; i++) {
                TocEntry entry;
                entry.href = chapters[i].chapterName;
                entry.text = "Chapter " + (i + 1).ToString();
                entry.id = (i + 1).ToString(); ;
                entry.playOrder = (i + 1);
                entry.subEntries = null;
                toc.entries.Add(entry);
            }
            SaveTocToDatFile(bookId, toc);
            return toc;
        }

        /// <summary>
        /// Uses the same write-then-replace steps as the other savers: the data goes to ncx.da1,
        /// any old ncx.dat is deleted, and the new file is moved into its place.
        /// </summary>
        private void SaveTocToDatFile(string bookId, TableOfContents TOC) {
            String bookFolder = Program.BookTempFolder(bookId);
            String tocDatFileName = Path.Combine(bookFolder, "ncx.da1");
            String tocDatFileName2 = Path.Combine(bookFolder, "ncx.dat");
            if (!Directory.Exists(bookFolder))
                Directory.CreateDirectory(bookFolder);
            using (BinaryWriter writer = new BinaryWriter(File.Open(tocDatFileName, FileMode.Create))) {
                writer.Write(Program.VersionMajor);
                writer.Write(Program.VersionMinor);
                SaveTocToWriter(TOC, writer);
            }
            if (File.Exists(tocDatFileName2))
                File.Delete(tocDatFileName2);
            File.Move(tocDatFileName, tocDatFileName2);
        }

        /// <summary>
        /// Writes the tree depth-first in the field order that LoadTocFromReader reads, so a change
        /// to one must be matched in the other. BinaryWriter.Write(string) rejects null, so every
        /// href, id and text must be non-null. A non-null but empty subEntries table is written as
        /// true followed by a count of 0, and it reads back as an empty table rather than null.
        /// </summary>
        private void SaveTocToWriter(TableOfContents TOC, BinaryWriter binWriter) {
            int nEntries = TOC.entries.Count;
            binWriter.Write(nEntries);
            for (int n = 0; n < nEntries; n++) {
                TocEntry entry = TOC.entries[n];
                binWriter.Write(entry.href);
                binWriter.Write(entry.id);
                binWriter.Write(entry.text);
                binWriter.Write(entry.playOrder);
                if (entry.subEntries == null) {
                    binWriter.Write(false);
                } else {
                    binWriter.Write(true);
                    SaveTocToWriter(entry.subEntries, binWriter);
                }
            }

        }
    }
}
