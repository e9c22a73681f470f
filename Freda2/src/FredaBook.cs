using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Ionic.Zip;

namespace Freda2
{
    // FredaBook represents the entire book and all of its rendered components
    public partial class FredaBook
    {
        // Variables to do with book navigation
        private FredaLabel _mDeferredTargetLabel;
        private int _mDeferredTargetChapter;
        private bool _mDeferredTargetGoToLastPage;

        private Hashtable _mCssFileCache;

        private static Bitmap _MErrorBitmap;
        private static Bitmap _MMeasureBitmap;

        public bool interruptBackgroundProcessing = false;
        private Thread _mWorkerThread;
        public List<BookLock> chapterLocks;
        private AutoResetEvent _mBackgroundThreadWakeUpEvent;

        // Supporting objects (place holders whilst the book is being loaded etc) 
        public BookLock settingsLock;
        private string _mOpfFolderName;

        // Chapters in the book.
        public List<Chapter> chapters;

        // The book's Contents (toc)
        public TableOfContents toc;

        private Bookmarks _mBookmarks;
        private WordRef _mPosition;

        private RenderCache _mRenderCache;
        private int _mPreviousOomChapterNumber;

        private WordRef _mFoundWord;
        private int _mFoundStringLength;
        private FindParameters _mFindParameters;
        private bool _mFindRequested;

        // Settings information for the current book
        private Settings _mTargetSettings = new Settings();

        // These settings represent the setting that have been used for the progress that we have so-far applied on the Book data
        private Settings _mLoadBookSettingsLastDone = new Settings();
        private List<Settings> _mLoadChapterSettingsLastDone = new List<Settings>();
        private List<Settings> _mMeasureSettingsLastDone = new List<Settings>();
        private List<Settings> _mPaginateSettingsLastDone = new List<Settings>();

        /// <summary>
        /// Fields are set up before the worker thread starts at the end, because DoWork may begin
        /// running as soon as Start returns.
        /// </summary>
        public FredaBook()
        {
            _mPosition = new WordRef(WordRefValidity.Invalid);
            _mBackgroundThreadWakeUpEvent = new AutoResetEvent(false);
            interruptBackgroundProcessing = false;
            _mDeferredTargetChapter = -1;
            _mDeferredTargetLabel = null;

            chapters = new List<Chapter>();
            chapterLocks = new List<BookLock>();
            settingsLock = new BookLock();
            _mBookmarks = new Bookmarks();
            toc = new TableOfContents();

            _mFoundWord = null;
            _mFoundStringLength = 0;

            _mCssFileCache = new Hashtable();
            _mRenderCache = new RenderCache();

            // Start the background thread.
            ThreadStart threadMethod = new ThreadStart(DoWork);
            _mWorkerThread = new Thread(threadMethod);
            // Below-normal priority keeps page preparation from competing with the reader's own
            // drawing and input.
            _mWorkerThread.Priority = ThreadPriority.BelowNormal;
            // As a background thread it does not keep the process alive once the foreground
            // threads end.
            _mWorkerThread.IsBackground = true;
            _mWorkerThread.Start();
        }

        /* -----------------------BOOK POSITION-----------
         * Encapsulates the current book and its actions
         * 
         * */

        // Set position (causes change in page), or get position

        public WordRef position
        {
            get
            {
                return _mPosition;
            }
            set
            {
                // Setting an equal position does nothing, so repeated assignments of the same
                // place cause no interrupt or wake-up.
                if (!value.Equals(_mPosition))
                {
                    // The old position is copied before the field is overwritten, so
                    // NotifyChangedPosition can compare old and new chapters.
                    WordRef oldPosition = new WordRef(_mPosition);
                    _mPosition = value;
                    // The value is still stored and the notification still sent; this check only
                    // logs it.
                    if ((value.isTBD) || (value.isInvalid) || (value.w == -1)) {
                        Program.LogMessage("Bug: book position is being set to a dangerous value!");
                    }
                    NotifyChangedPosition(oldPosition, _mPosition);
                }
            }
        }

        // We can afford to spend some time sorting things out here, because the reader draws from cache anyway, and applies the new position when it is done
        // but the background thread must be interrupted so that the new chapter is downloaded and prepared (if not already)
        public void NotifyChangedPosition(WordRef oldPosition, WordRef newPosition)
        {
            // Only a chapter change interrupts the worker; moving within one chapter needs no new
            // chapter preparation.
            if (oldPosition.c != newPosition.c)
            {
                // The interrupt flag is raised before the event is set, so the worker sees the
                // flag as soon as it wakes.
                interruptBackgroundProcessing = true;
                _mBackgroundThreadWakeUpEvent.Set();
            }
        }

        // Notifies the book that changed to specified settings have been made.
        // The book will determine for itself whether it needs to repaginate, load new chapters etc.
        public void NotifyNewSettings(Settings s)
        {
            Setting.Invalidates invalidates = Setting.Invalidates.None;
            // Different fills invalidates with the kind of background work the changed settings
            // undo; None means only the stored values change.
            bool anyChanged = _mTargetSettings.Different(s, ref invalidates);
            if (anyChanged)
            {
                if (invalidates == Setting.Invalidates.None) // The setting changes don't require any background work to be re-done
                {
                    // If the lock is free, no background step is holding the settings, so they are
                    // imported without disturbing the worker.
                    if (Monitor.TryEnter(settingsLock)) // No point in triggering an interrupt if there is no background thread working
                    {
                        try
                        {
                            _mTargetSettings.Import(s);
                        }
                        finally
                        {
                            Monitor.Exit(settingsLock);
                        }
                    }
                    else
                    {
                        // The lock is busy, so the worker is asked to stop early and release it,
                        // rather than this thread waiting for a whole step to finish.
                        interruptBackgroundProcessing = true;
                        lock (settingsLock) 
                        {
                            _mTargetSettings.Import(s);
                        }
                    }
                }
                else // OK we need to do something about this setting change, and indeed the background thread needs an interrupt.
                {
                    // The interrupt is raised before taking the lock so the worker lets go of
                    // settingsLock sooner.
                    interruptBackgroundProcessing = true;
                    lock (settingsLock)
                    {
                        _mTargetSettings.Import(s);
                    }
                    // Raised again after the import, in case the worker cleared the flag while
                    // this thread waited for the lock.
                    interruptBackgroundProcessing = true;
                    // The worker is woken so it redoes the invalidated work with the newly
                    // imported settings.
                    _mBackgroundThreadWakeUpEvent.Set();
                }
            }
        }

        private void NotifySearchRequested()
        {
            // Cached renderings are cleared so pages drawn with the old search state are not shown
            // again.
            _mRenderCache.ClearCache();
            interruptBackgroundProcessing = true;
            _mBackgroundThreadWakeUpEvent.Set();
        }

        public void NotifyLibraryNeedsLoading()
        {
            interruptBackgroundProcessing = true;
            _mBackgroundThreadWakeUpEvent.Set();
        }

        /// <summary>
        /// Static because it is reached through Program.Book; it works on that shared book, not on
        /// a given instance.
        /// </summary>
        public static void OomReleaseMemory()
        {
            // function to release memory proactively before we get out of memory conditions
            // NB includes trigger to SCAN the stack from other threads, so these should be PAUSED on entry to this function

            Program.OomThreshold = GC.GetTotalMemory(false);
            Program.LogMessage("OomReleaseMemory called; setting OomThreshold to " + Program.OomThreshold);
            // n is the number of chapters the current load set up, one per entry in the
            // per-chapter settings list.
            int n = Program.Book._mLoadChapterSettingsLastDone.Count;
            long memoryInUse;

            // First discard wordsizes from un-needed chapters

            for (int chapterNumber = 0; chapterNumber < n; chapterNumber++)
            {
                // The book doesn't work unless chapter 0, chapter 1, position.c-1, position.c, position.c+1 and last chapter have words
                if ((chapterNumber != Program.Book.position.c) && (chapterNumber != Program.Book.position.c + 1) && (chapterNumber != Program.Book.position.c - 1) && (chapterNumber != 0) && (chapterNumber != n - 1))
                {
                    // Word sizes are skipped for any chapter whose lock is held, so a chapter
                    // being worked on is never stripped here.
                    if (Monitor.TryEnter(Program.Book.chapterLocks[chapterNumber]))
                    {
                        try
                        {
                            Program.Book.DiscardWordSizes(chapterNumber);
                        }
                        finally
                        {
                            Monitor.Exit(Program.Book.chapterLocks[chapterNumber]);
                        }
                    }
                    // A full collection runs about every fifth of the book; for 23 chapters count
                    // is 4, so it runs at chapters 0, 4, 8 and so on.
                    int count = n / 5;
                    // Books with fewer than 5 chapters would give count 0 and a modulo by zero, so
                    // 1 is used and every chapter is checked.
                    if (count == 0) count = 1;
                    if (chapterNumber % count == 0)
                    {
                        GC.Collect();
                        memoryInUse = GC.GetTotalMemory(true);
                        // Freeing stops once usage falls below half the threshold, so no more
                        // chapters lose data than needed.
                        if (memoryInUse < Program.OomThreshold / 2)
                        {
                            break;
                        }
                    }
                }
            }

            memoryInUse = GC.GetTotalMemory(false);

            // Then discard words from un-needed chapters if necessary

            if (memoryInUse > Program.OomThreshold / 2)
            {
                // The render cache is cleared first because its pages are built from the words
                // about to be discarded.
                Program.Book._mRenderCache.ClearCache();
                for (int chapterNumber = 0; chapterNumber < n; chapterNumber++)
                {
                    // Only the chapter being read keeps its words in this pass; the neighbours
                    // kept in the first pass may lose theirs.
                    if (chapterNumber != Program.Book.position.c)
                    {
                        // The worker is interrupted on each chapter so that it releases the lock
                        // and lock below does not wait a whole step.
                        Program.Book.interruptBackgroundProcessing = true;
                        // Unlike the first pass this waits for the lock, since words must be freed
                        // from every other chapter.
                        lock (Program.Book.chapterLocks[chapterNumber])
                        {
                            Program.Book.DiscardWords(chapterNumber);
                        }
                        int count = n / 5;
                        if (count == 0) count = 1;
                        if (chapterNumber % count == 0)
                        {
                            GC.Collect();
                            memoryInUse = GC.GetTotalMemory(true);
                            if (memoryInUse < Program.OomThreshold / 2)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // Then collect garbage memory
            GC.Collect();
           
            // Passing true lets finalizers run before the size is taken, so the figure is as low
            // as the collector can make it.
            memoryInUse = GC.GetTotalMemory(true);
            Program.LogMessage("OomReleaseMemory has freed memory.  Memory used = " + memoryInUse);

            // Finally check that we HAVE freed memory

            if (memoryInUse > Program.OomThreshold * 9 / 10)
            {
                throw new OutOfMemoryException("Cannot free enough memory to continue");
            }
        }

        /// <summary>
        /// Builds the whole new book in locals and only installs them at the end; it returns true,
        /// or recurses, or throws InterruptRequestedException.
        /// </summary>
        public bool LoadBook()
        {
            // On invocation:
            // The background thread has been halted.
            // Nothing else can access the book

            int chapterNumber;

            // Clear the cache files, and make space for new files
            _mCssFileCache.Clear();
            _mRenderCache.ClearCache();
            _mOpfFolderName = "";

            // The settings are copied under the lock and recorded as done once this book is in
            // place, so a book named while this one loads is loaded next. An empty book name
            // loads the empty book with no chapters and an invalid position.
            Settings newLoadBookSettingsLastDone = new Settings();
            lock (settingsLock)
            {
                newLoadBookSettingsLastDone.Import(_mTargetSettings);
            }
            string bookId = (string)newLoadBookSettingsLastDone["bookname"].value;
            Program.LogMessage("LoadBook: bookId='" + bookId + "'");

            if (!FredaLibrary.loaded)
            {
                FredaLibrary.BackgroundLoad();
            }
 
            // Total amount of memory we are allowed to consume - we begin cleaning at half this amount.
            Program.OomThreshold = -1;

            // Prepare to hold local copies of the book we are loading, and the different settings that will be applied
            List<Settings> newLoadChapterSettingsLastDone     = new List<Settings>();
            List<Settings> newMeasureSettingsLastDone = new List<Settings>();
            List<Settings> newPaginateSettingsLastDone  = new List<Settings>();
            List<BookLock> newChapterLocks = new List<BookLock>();
            _mDeferredTargetChapter = -1;
            _mDeferredTargetLabel = null;

            // Try to load the book
            List<Chapter> newChapters = null;
            Bookmarks newBookmarks = null;
            TableOfContents newToc = null;

            if (bookId != "")
            {
                // Look up the book in the freda library

                string bookURI = "";
                string thumbnailURI = "";
                string title = "";
                string author = "";
                string series = "";
                string source = "";
                string language = "";
                string metadata = "";

                if (!FredaLibrary.Get(bookId, ref bookURI,
                                              ref thumbnailURI, ref title, ref author, ref series, ref source,
                                              ref language, ref metadata))
                {
                    Program.LogMessage("Book Id was not found in the library: " + bookId);
                }

                // Load the OPF info and cache the chapters
                string newBookId = "";
                bool opfLoaderUpdatedBookDetails = false;
                // Each interrupt check clears the flag before throwing, so the next pass of the
                // worker starts with a fresh request.
                if (interruptBackgroundProcessing) 
                {
                    interruptBackgroundProcessing = false;
                    throw new InterruptRequestedException();
                }

                newChapters = LoadOpf(bookId, bookURI,
                      ref newBookId, ref opfLoaderUpdatedBookDetails, ref thumbnailURI, ref title, ref author, ref series, ref language, ref metadata);
                Program.Display.OnBookChangeProgress();
                // On failure the book name is set to empty and the method recurses; that call
                // takes the empty-book branch and so does not recurse again.
                if (newChapters == null)
                {
                    Program.LogMessage("LoadBook: LoadOpf for book id " + bookId + ", URI " + bookURI + " has failed to load the book.  The empty book will now be loaded ... ");
                    Program.Display.ShowErrorNotification("Failed to load book.");
                    Settings s = new Settings();
                    s["bookname"].value = "";
                    Program.Control.ApplySettings(s);
                    return this.LoadBook(); // Recurse back to the empty book
                }

                // If LoadOpf changed the book ID (perhaps because it chose a different opf), migrate to the new id
                if (newBookId != "")
                {
                    Program.LogMessage("LoadBook: OPF file has provided a new ID (" + newBookId + ") for the book formerly known as '" + bookId + "'.  Changing ID.");
                    FredaLibrary.ChangeBookId(bookId, newBookId);
                    FredaLibrary.Save();
                    Bookshelf.ChangeBookId(bookId, newBookId);
                    string oldFolder = Program.BookTempFolder(bookId);
                    string newFolder = Program.BookTempFolder(newBookId);
                    // The old temporary folder replaces any folder already under the new id,
                    // keeping files extracted under the old one.
                    if (Directory.Exists(newFolder))
                    {
                        Directory.Delete(newFolder, true);
                        Directory.Move(oldFolder, newFolder);
                        // Remove the OPF file recording the current settings, so that the actual opf will be reloaded
                        string s = _mTargetSettings.KeyString(Setting.Invalidates.Words);
                        string cachedOpfFileName = Path.Combine(newFolder, s + "OPF.DAT");
                        if (File.Exists(cachedOpfFileName))
                        {
                            File.Delete(cachedOpfFileName);
                        }
                    }
                    // From here on the library, bookshelf and folders all use the new id.
                    bookId = newBookId;
                }

                if (opfLoaderUpdatedBookDetails)
                {
                    FredaLibrary.Update(bookId, bookURI,
                      thumbnailURI, title, author, series, source, language, metadata);
                    FredaLibrary.Save();
                }

                // The settings must carry the new id before loading again; the second pass finds
                // the book under that id and LoadOpf returns no new id.
                if (newBookId != "")
                {
                    Settings s = new Settings();
                    s["bookname"].value = newBookId;
                    Program.Control.ApplySettings(s);
                    return this.LoadBook(); // Recurse back with the new book id
                }

                Program.Display.OnBookChangeProgress();
                // Load Bookmarks
                newBookmarks = LoadBookmarks(bookId, bookURI);

                Program.Display.OnBookChangeProgress();
                newToc = LoadNcx(bookId, bookURI);

                // If we didn't load a toc, use the chapters to build a placeholder toc
                if ((newToc == null) || (newToc.entries == null) || (newToc.entries.Count == 0))
                {
                    newToc = BuildTocFromChapters(bookId, bookURI, newChapters);
                }

                if (interruptBackgroundProcessing)
                {
                    interruptBackgroundProcessing = false;
                    throw new InterruptRequestedException();
                }

                if (newBookmarks == null)
                {
                    newBookmarks = new Bookmarks();
                    Program.LogMessage("LoadBook: bookId='" + bookId + "' : problem loading bookmarks.");
                }

                if (newToc == null)
                {
                    newToc = new TableOfContents();
                    Program.LogMessage("LoadBook: bookId='" + bookId + "' : problem loading TOC.");
                }

                int chapterCount = 0;
                if (newChapters != null)
                {
                    chapterCount = newChapters.Count;
                }
                else
                {
                    newChapters = new List<Chapter>();
                    newBookmarks = new Bookmarks();
                    newToc = new TableOfContents();
                    this._mPosition = new WordRef(WordRefValidity.Invalid);
                    Program.Display.ShowErrorNotification("Failed to load book.");
                    Program.LogMessage("LoadBook: bookId='" + bookId + "' : unable to find any chapters for the book");
                }

                // Called with the chapter count before any words are created, including 0 for the
                // empty book.
                Word.PrepareForChapters(chapterCount);
                // Settings records and locks are made one per chapter, so all these lists are
                // indexed by chapter number like chapters.
                for (chapterNumber = 0; chapterNumber < chapterCount; chapterNumber++)
                {
                    newLoadChapterSettingsLastDone.Add(new Settings());
                    newMeasureSettingsLastDone.Add(new Settings());
                    newPaginateSettingsLastDone.Add(new Settings());
                    newChapterLocks.Add(new BookLock());
                }
            }
            else
            {
                newChapters = new List<Chapter>();
                newBookmarks = new Bookmarks();
                newToc = new TableOfContents();
                Word.PrepareForChapters(0);
                // Not where a book has been opened meanwhile: its start position is already set.
                lock (settingsLock)
                {
                    if (noBook)
                    {
                        this._mPosition = new WordRef(WordRefValidity.Invalid);
                    }
                }
            }

            if (interruptBackgroundProcessing)
            {
                interruptBackgroundProcessing = false;
                throw new InterruptRequestedException();
            }

            // Ok we have loaded the book.
            // Now let's make these local variables the real ones.
            // This is less likely to leave the book in an inconsistent state if interrupted

            _mLoadBookSettingsLastDone = newLoadBookSettingsLastDone;
            _mLoadChapterSettingsLastDone = newLoadChapterSettingsLastDone;
            _mMeasureSettingsLastDone = newMeasureSettingsLastDone;
            _mPaginateSettingsLastDone = newPaginateSettingsLastDone;
            chapterLocks = newChapterLocks;
            _mBookmarks = newBookmarks;
            toc = newToc;
            chapters = newChapters;

            _mFoundWord = null;
            _mFoundStringLength = 0;

            // Load any book-specific settings
            // One that changes how the book is read (such as its encoding) was not in force for
            // this load, so the worker loads the book again with it.
            string newSettingsFileName = Program.BookSettingsFileName(bookId);
            if (File.Exists(newSettingsFileName))
            {
                Settings s = new Settings();
                s.LoadFromFile(newSettingsFileName);
                Program.Control.ApplySettings(s);
            }
            
            return true;
        }

        // Try and extract the matching file from a zip archive
        // Returns true if the file already exists, or is extracted
        // The file is matched ignoring case and stored under its lowercase name
        private bool EnsureExtractedFromArchive(string fileToExtract, string folderForFile, string archiveToSearch)
        {
            // The name is lowercased with the invariant culture so that matching does not depend
            // on the device's language.
            string name = Path.GetFileName(fileToExtract.ToLower(CultureInfo.InvariantCulture));
            string foundFileName = Path.Combine(folderForFile, name);
            string tempFileName = Path.Combine(folderForFile, "EXTRACT.TMP");

            // Once extracted, a file is reused and the archive is not opened again.
            if (File.Exists(foundFileName)) return true;

            ZipFile z = ZipFile.Read(archiveToSearch);
            bool found = false;
            foreach (ZipEntry e in z)
            {
                string entryFileName = Path.GetFileName(e.FileName);
                if (entryFileName.ToLower(CultureInfo.InvariantCulture).CompareTo(name) == 0)
                {
                    // Extraction goes to a temporary file first; only a finished file is moved to
                    // the final name, so a half-written file is never taken as extracted.
                    using (FileStream fileToBeExtracted = File.Create(tempFileName))
                    {
                        e.Extract(fileToBeExtracted);
                    }
                    found = true;
                    break;
                }
            }
            z.Dispose();

            if (found)
            {
                File.Move(tempFileName, foundFileName);
                return true;
            }
            else
            {
                Program.LogMessage("EnsureExtractedFromArchive failed to find '" + name + "' in archive '" + archiveToSearch + "'");
                return false;
            }
        }

        // This function extracts all files from an archive to a folder
        private void ExtractFilesFromArchive(string folderForFiles, string archiveToSearch)
        {
            // Every entry is written to this one temporary file and then moved, so only complete
            // files appear under their own names.
            string tempFileName = Path.Combine(folderForFiles, "EXTRACT.TMP");

            ZipFile z = ZipFile.Read(archiveToSearch);
            foreach (ZipEntry e in z)
            {
                // Get all files to a temp location
                using (FileStream fileToBeExtracted = File.Create(tempFileName))
                {
                    e.Extract(fileToBeExtracted);
                }

                string entryFileName = Path.GetFileName(e.FileName);
                // Entries with no file name, such as folder entries, are extracted to the
                // temporary file but not moved.
                if ((entryFileName != null) && (entryFileName != ""))
                {
                    string extractedFileName = Path.Combine(folderForFiles, entryFileName);

                    // If file already exists then delete it, as we are supposed to ensure EVERY file is extracted here VERY CAREFULLY
                    if (File.Exists(extractedFileName)) File.Delete(extractedFileName);
                    File.Move(tempFileName, extractedFileName);

                    // Check specific filetypes that we need later, and store a known location - with special names so that we can find them
                    if (entryFileName.EndsWith("opf", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string newFileName = Path.Combine(folderForFiles, "_freda.opf");
                        // If file already exists then delete it
                        if (File.Exists(newFileName)) File.Delete(newFileName);
                        File.Copy(extractedFileName, newFileName);
                    }

                    if (entryFileName.EndsWith("ncx", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string newFileName = Path.Combine(folderForFiles, "_freda.ncx");
                        // If file already exists then delete it
                        if (File.Exists(newFileName)) File.Delete(newFileName);
                        File.Copy(extractedFileName, newFileName);
                    }


                }
            }
            z.Dispose();
        }


        //------------------------------------------------------------------------------------

        // LoadOpf handles all files including epubs, html etc, and calls the relevant 
        // low-level functions to load specialised file formats if they are found.
        private List<Chapter> LoadOpf(
                                    string bookId, string bookURI,    // IN parameters
                                    ref string newBookId,
                                    ref bool opfLoaderUpdatedBookDetails,    // OUT parameters
                                    ref string newThumbnailURI,
                                    ref string newTitle,
                                    ref string newAuthor,
                                    ref string newSeries,
                                    ref string newLanguage,
                                    ref string newMetadata
                                     )
        {
            // test if we already have a list of chapters stored from a previous time that we read this book.  Return that if so
            List<Chapter> chapters = LoadChaptersFromDatFile(bookId);
            if (chapters != null)
            {
                return chapters;
            }

            if (bookURI.StartsWith("freda:", StringComparison.InvariantCultureIgnoreCase))
            {
                // freda: URIs produce a fixed 20-chapter book whose chapters are named by number
                // only.
                const int BOOK_SIZE = 20;

                chapters = new List<Chapter>();
                for (int count = 0; count < BOOK_SIZE; count++)
                {
                    chapters.Add(new Chapter(bookURI, "test-chapter-" + count.ToString() + ".freda", count.ToString(), count));
                }
                if (interruptBackgroundProcessing)
                {
                    interruptBackgroundProcessing = false;
                    throw new InterruptRequestedException();
                }
                SaveChaptersToDatFile(bookId, chapters);
                return chapters;
            }

            // Plain text is split into chapter files under the book's temporary folder, then the
            // list is saved like other formats.
            if (bookURI.EndsWith("txt", StringComparison.InvariantCultureIgnoreCase))
            {
                chapters = new List<Chapter>();
                chapters = LoadChaptersFromTxtFile(bookURI, bookId);

                if (chapters != null)
                {
                    if (interruptBackgroundProcessing)
                    {
                        interruptBackgroundProcessing = false;
                        throw new InterruptRequestedException();
                    }
                    SaveChaptersToDatFile(bookId, chapters);
                }
                else
                {
                    Program.LogMessage("LoadOpf for +'" + bookURI + "' returns null (no chapters)");
                }

                return chapters;
            }

            // Test if ebook has already been extracted and has an OPF
            if (bookURI.ToLower().Contains("epub"))
            {
                string _bookTempFolder = Program.BookTempFolder(bookId);
                string opfFileName = Path.Combine(_bookTempFolder, "_freda.opf");
                if (File.Exists(opfFileName))
                {
                    chapters = LoadOpfFromFile(opfFileName, bookId, bookURI,
                         ref newBookId, ref opfLoaderUpdatedBookDetails, ref newThumbnailURI, ref newTitle,
                         ref newAuthor, ref newSeries, ref newLanguage, ref newMetadata
                         );
                }
                else
                {
                    chapters = LoadOpfFromEpub(bookId, bookURI,
                         ref newBookId, ref opfLoaderUpdatedBookDetails, ref newThumbnailURI, ref newTitle,
                         ref newAuthor, ref newSeries, ref newLanguage, ref newMetadata
                         );
                }

                if (chapters != null)
                {
                    if (interruptBackgroundProcessing)
                    {
                        interruptBackgroundProcessing = false;
                        throw new InterruptRequestedException();
                    }
                    SaveChaptersToDatFile(bookId, chapters);
                }
                else
                {
                    Program.LogMessage("LoadOpf for +'" + bookURI + "' returns null (no chapters)");
                }

                return chapters;
            }

            // Here is a general file format

            chapters = new List<Chapter>();
            string tempFileName = URICache.GetLocalFile(bookURI, URICache.DownloadBehaviour.Immediate);
            // A file that is missing or cannot be downloaded gives no chapters, as for an EPUB.
            if (tempFileName == "") return null;
            Chapter c = new Chapter(bookURI, tempFileName, "0", 0);
            chapters.Add(c);
            if (interruptBackgroundProcessing)
            {
                interruptBackgroundProcessing = false;
                throw new InterruptRequestedException();
            }
            SaveChaptersToDatFile(bookId, chapters);
            return chapters;
        }

        private List<Chapter> LoadChaptersFromTxtFile(string bookURI, string bookId)
        {
            List<Chapter> chapters = new List<Chapter>();
            string tempFileName = URICache.GetLocalFile(bookURI, URICache.DownloadBehaviour.Immediate);
            Encoding enc = Encoding.Default;
            try
            {
                // If the encoding setting cannot be read as an Encoding, the system default is
                // kept and the error only logged.
                enc = (Encoding)_mTargetSettings["encoding"].value;
            }
            catch (Exception)
            {
                Program.LogMessage("Error: LoadChaptersFromTxtFile failed to set Encoding, value= " + enc.ToString());
            }

            TextReader ir = null;
            string inputLine;
            int count = 0;
            int sizeSoFar = 0;
            int newChapterCount = 0;
            StreamWriter ow = null;
            try
            {
                ir = new StreamReader(tempFileName,enc);

                while ((inputLine = ir.ReadLine()) != null)
                {
                    // A new chapter file is opened on line 0 and every 1000 lines after; chapters
                    // are numbered 0.txt, 1.txt and so on.
                    if (count % 1000 == 0)
                    {
                        Program.Display.OnBookChangeProgress();

                        string tempFileName2 = Path.Combine(Program.BookTempFolder(bookId), newChapterCount.ToString() + ".txt");
                        if (File.Exists(tempFileName2)) File.Delete(tempFileName2);
                        ow = new StreamWriter(tempFileName2, false, Encoding.Unicode);
                        Chapter c = new Chapter(bookURI, newChapterCount.ToString() + ".txt", newChapterCount.ToString(), newChapterCount);
                        chapters.Add(c);
                        newChapterCount = newChapterCount + 1;
                    }

                    ow.WriteLine(inputLine);
                    sizeSoFar = sizeSoFar + inputLine.Length;
                    // After more than 50000 characters, count is forced to 999, so this chapter
                    // closes on this line and the next line starts a new one.
                    if (sizeSoFar > 50000)
                    {
                        sizeSoFar = 0;
                        count = 999;
                    }

                    // This is to force a new chapter every 1000 lines OR 50000 letters
                    if (count % 1000 == 999)
                    {
                        ow.Close();
                        ow = null;
                    }

                    count = count + 1;
                }
            }
            catch (Exception e)
            {
                // Any read or write error gives null, which LoadOpf logs as no chapters.
                Program.LogMessage("LoadChaptersFromTxtFile failed to read file - ", e);
                return null;
            }
            finally
            {
                // A writer still open at the end holds the last, shorter chapter, and is closed
                // here.
                if (ow != null) ow.Close();
                if (ir != null) ir.Close();
            }

            return chapters;
        }

        // loads everything about the book that is provided on the OPF file
        private List<Chapter> LoadOpfFromFile(
            string opfFileName, string bookId, string bookURI, // IN parameters
            ref string newBookId,
            ref bool opfLoaderUpdatedBookDetails,    // OUT parameters
            ref string newThumbnailURI,
            ref string newTitle,
            ref string newAuthor,
            ref string newSeries,
            ref string newLanguage,
            ref string newMetadata
             )
        {

            // Open the file, and read it into a byte array
            FileStream fs = new FileStream(opfFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryReader br = new BinaryReader(fs);
            long fileSize = (new System.IO.FileInfo(opfFileName)).Length;
            // The whole OPF is read into memory; the cast to int limits this to files under 2 GB.
            byte[] buffer = br.ReadBytes((int)fileSize);
            br.Close();

            return LoadOpfFromByteArray(bookId, bookURI, buffer,
                ref newBookId, ref opfLoaderUpdatedBookDetails, ref newThumbnailURI, ref newTitle,
                ref newAuthor, ref newSeries, ref newLanguage, ref newMetadata
                );
        }

        private List<Chapter> LoadOpfFromEpub(
                                    string bookId, string bookURI,    // IN parameters
                                    ref string newBookId,
                                    ref bool opfLoaderUpdatedBookDetails,    // OUT parameters
                                    ref string newThumbnailURI,
                                    ref string newTitle,
                                    ref string newAuthor,
                                    ref string newSeries,
                                    ref string newLanguage,
                                    ref string newMetadata
                                     )
        {
            Program.Display.OnBookChangeProgress();
            string epubFileName = URICache.GetLocalFile(bookURI, URICache.DownloadBehaviour.Immediate);

            //  Check for existence of ebook
            if (epubFileName == "")
            {
                Program.LogMessage("LoadOpfFromEpub: The bookURI '" + bookURI + "' does not exist in the local file system, and could not be downloaded");
                Settings s = new Settings();
                // The book name is set to whatever newBookId holds, which is empty unless a caller
                // has set it.
                s["bookname"].value = newBookId;
                Program.Control.ApplySettings(s);
                return null;
            }

            // Calculate the folder in which we will work to analyse the ePUB
            string _bookTempFolder = Program.BookTempFolder(bookId);

            // If an opf already exists, used the already updated files (no need to extract again)
            string opfFileName = Path.Combine(_bookTempFolder, "_freda.opf");
            // An OPF extracted earlier is reused so the archive does not need unpacking again.
            if (File.Exists(opfFileName))
            {
                Program.LogMessage("LoadOpfFromEpub has found OPF file in folder '" + _bookTempFolder + "'.");
                return LoadOpfFromFile(opfFileName, bookId, bookURI,
                    ref newBookId, ref opfLoaderUpdatedBookDetails, ref newThumbnailURI, ref newTitle,
                    ref newAuthor, ref newSeries, ref newLanguage, ref newMetadata);
            }

            // Otherwise extract files (if configured to do that)
            if ((bool)_mTargetSettings["unzipfilesfromepub"].value)
            {
                ExtractFilesFromArchive(_bookTempFolder, epubFileName);
                return LoadOpfFromFile(opfFileName, bookId, bookURI,
                    ref newBookId, ref opfLoaderUpdatedBookDetails, ref newThumbnailURI, ref newTitle,
                    ref newAuthor, ref newSeries, ref newLanguage, ref newMetadata);
            }

            // Otherwise try to find the OPF file in the archive, and extract only that
            // Scan archive for the first OPF file, taking it to be our reference
            byte[] buffer = null;
            long fileSize = 0;

            ZipFile z = ZipFile.Read(epubFileName);
            foreach (ZipEntry e in z)
            {
                string fileName = Path.GetFileName(e.FileName);
                if (fileName.EndsWith("opf", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The folder holding the OPF is kept because paths inside the OPF are relative
                    // to it.
                    _mOpfFolderName = Path.GetDirectoryName(e.FileName);

                    using (Ionic.Crc.CrcCalculatorStream reader = e.OpenReader())
                    {
                        List<byte[]> buffers = new List<byte[]>();
                        List<int> sizes = new List<int>();
                        fileSize = 0;
                        const int BUFFER_SIZE = 2048;

                        // Extract it to a byte array buffer
                        while (true)
                        {
                            byte[] currentBuffer = new byte[BUFFER_SIZE];
                            int sizeRead = reader.Read(currentBuffer, 0, BUFFER_SIZE);
                            if (sizeRead <= 0) break;
                            buffers.Add(currentBuffer);
                            sizes.Add(sizeRead);
                            fileSize = fileSize + sizeRead;
                        }

                        // A CRC mismatch is only logged; the data read is still used.
                        if (reader.Crc != e.Crc)
                        {
                            Program.LogMessage("Warning: EPUB file " + bookURI + ":" +
                                               String.Format("The Zip Entry failed the CRC Check. (0x{0:X8}!=0x{1:X8})", reader.Crc, e.Crc));
                        }

                        // Copy the entire file into a contiguous buffer, so we can close the zipfile
                        buffer = new byte[fileSize];
                        int offset = 0;
                        for (int j = 0; j < buffers.Count; j++)
                        {
                            for (int k = 0; k < sizes[j]; k++)
                            {
                                buffer[offset++] = buffers[j][k];
                            }
                        }
                    }
                    // Only the first OPF found in the archive is used.
                    break;
                }
            }
            z.Dispose();

            
            // If the archive holds no OPF, buffer is still null when passed on.
            return LoadOpfFromByteArray(bookId, bookURI, buffer,
                ref newBookId, ref opfLoaderUpdatedBookDetails, ref newThumbnailURI, ref newTitle,
                ref newAuthor, ref newSeries, ref newLanguage, ref newMetadata);
        }

    }
}
