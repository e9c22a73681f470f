/*
 * FredaControl turns each UI command into calls on Program.Book, Program.Display, Bookshelf and
 * FredaLibrary. UIAction catches every exception, sending out-of-memory to the display's handler
 * and anything else to Program.HandleUnexpectedError. It owns the settings, saving them to
 * freda.fst after every change and passing them to the book, and the open book's id is itself the
 * "bookname" setting. Navigation works on WordRef values: invalid targets are logged, TBD targets
 * in unloaded chapters become deferred positions on the book, and ready targets update the
 * bookshelf and set Program.Book.position. Jumps by chapter, label, href or word push the prior
 * position on a WordRefStack for GoBack, while page moves do not, and opening or closing a book
 * clears that stack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Ionic.Zip;


namespace Freda2
{
    public class FredaControl
    {
        /// <summary>
        /// None and Custom are accepted by UIAction and do nothing; any value without a case is
        /// logged.
        /// </summary>
        public enum Command
        {
            None, MostRecentBook, Bookshelf, Library, FontSize,
            Settings, ChapterForward, ChapterBackward, PageForward,
            PageBackward, GoTo, GoBack, TOC, Find,
            AddBookmark, ViewBookmarks, Autoscroll, CloseBook,
            CloseAndForgetBook, ExitApp, Custom
        }

        // FredaControl holds the rsvp mode, a stack of wordrefs to go back to and the current settings.

        public FredaControl()
        {
            _mSettings = new Settings();
            _mGoToStack = new WordRefStack();
            _mRsvp = RSVPMode.Off;
        }

        /// <summary>
        /// Autoscroll in UIAction toggles this between Off and Play only, so Pause is reached only
        /// through the public setter.
        /// </summary>
        private RSVPMode _mRsvp;
        private Settings _mSettings;
        /// <summary>
        /// History for GoBack; it holds positions from before jumps, with the most recent on top.
        /// </summary>
        private WordRefStack _mGoToStack;

        public enum RSVPMode
        {
            Off, Play, Pause
        }

        public RSVPMode rsvp
        {
            get { return _mRsvp; }
            set { _mRsvp = value; }
        }


        /// <summary>
        /// The argument is read per command: an int for FontSize; an int chapter, WordRef or href
        /// string for GoTo; FindParameters or null for Find; a Bookmark or null for AddBookmark.
        /// Any other type is logged and ignored. Commands that need a book do nothing when
        /// Program.Book.noBook is true.
        /// </summary>
        public void UIAction(Command command, object argument)
        {
            try
            {
                switch (command)
                {
                    case Command.MostRecentBook:
                        {
                            OpenMostRecentBook();
                            break;
                        }
                    case Command.Bookshelf:
                        {
                            OpenBookshelf();
                            break;
                        }
                    case Command.Library:
                        {
                            OpenLibrary();
                            break;
                        }
                    case Command.FontSize:
                        {
                            if (argument != null)
                            {
                                // This is an exact type test, so a boxed long or short is rejected
                                // and logged rather than converted.
                                if (argument.GetType() == typeof(int))
                                {
                                    int changeBy = (int)argument;
                                    int pointSize = (int)_mSettings["fontsize"].value;
                                    int maxSize = (int)_mSettings["fontsize"].maxValue;
                                    int minSize = (int)_mSettings["fontsize"].minValue;

                                    // Example: size 10, min 6, max 24 with changeBy +2 gives 12,
                                    // which is applied. At 24, +2 gives 26, which is out of range
                                    // and ignored without clamping or logging.
                                    if (pointSize + changeBy >= minSize
                                        && pointSize + changeBy <= maxSize)
                                    {
                                        ApplySetting("fontsize", pointSize + changeBy);
                                    }
                                }
                                else
                                {
                                    Program.LogMessage("UIAction: failed - wrong argument type for: " + command.ToString());
                                }
                            }

                            break;
                        }
                    case Command.Settings:
                        {
                            // Ask the display for new settings
                            Settings newSettings = Program.Display.GetNewSettings(_mSettings);
                            // A null result leaves the current settings untouched.
                            if (newSettings != null)
                            {
                                ApplySettings(newSettings);
                            }
                            break;
                        }
                    case Command.ChapterForward:
                        {
                            if (!Program.Book.noBook)
                            {
                                ChapterForward();
                            }
                            break;
                        }
                    case Command.ChapterBackward:
                        {
                            if (!Program.Book.noBook)
                            {
                                ChapterBackward();
                            }
                            break;
                        }
                    case Command.PageForward:
                        {
                            if (!Program.Book.noBook)
                            {
                                PageForward();
                            }
                            break;
                        }
                    case Command.PageBackward:
                        {
                            if (!Program.Book.noBook)
                            {
                                PageBackward();
                            }
                            break;
                        }
                    case Command.GoTo:
                        {
                            if (!Program.Book.noBook && argument != null)
                            {
                                if (argument.GetType() == typeof(int))
                                {
                                    GoToChapter((int)argument);
                                }
                                else if (argument.GetType() == typeof(WordRef))
                                {
                                    GoToWordRef((WordRef)argument);
                                }
                                else if (argument.GetType() == typeof(string))
                                {
                                    GoToHref((string)argument);
                                }
                                else
                                {
                                    Program.LogMessage("UIAction: failed - wrong argument type for: " + command.ToString());
                                }
                            }

                            break;
                        }
                    case Command.GoBack:
                        {
                            if (!Program.Book.noBook)
                            {
                                // go back to previous wordref if any
                                WordRef previousWordRef = _mGoToStack.Pop();
                                if (previousWordRef != null)
                                {
                                    // The bookshelf is updated before the position is set, the
                                    // same order the other navigation paths use.
                                    Bookshelf.Update((string)Program.Control.GetSettingValue("bookname"), previousWordRef);
                                    Program.Book.position = previousWordRef;
                                }
                            }
                            break;
                        }
                    case Command.Find:
                        {
                            if (!Program.Book.noBook)
                            {
                                if (argument == null)
                                {
                                    FindAgain();
                                }
                                else if (argument.GetType() == typeof(FindParameters))
                                {
                                    FindText(((FindParameters)argument).searchFor, ((FindParameters)argument).startAt, ((FindParameters)argument).searchForwards);
                                }
                                else
                                {
                                    Program.LogMessage("UIAction: failed - wrong argument type for: " + command.ToString());
                                }
                            }
                            break;
                        }

                    case Command.AddBookmark:
                        {
                            if (!Program.Book.noBook)
                            {
                                if (argument == null)
                                {
                                    // With no argument, a bookmark is built at the current
                                    // position, labelled with the word text there and an empty
                                    // third field.
                                    Bookmark b = new Bookmark(Program.Book.position, Program.Book.GetWordText(Program.Book.position), "");
                                    SetBookmark(b);
                                }
                                else if (argument.GetType() == typeof(Bookmark))
                                {
                                    SetBookmark((Bookmark)argument);
                                }
                                else
                                {
                                    Program.LogMessage("UIAction: failed - wrong argument type for: " + command.ToString());
                                }
                            }
                            break;
                        }
                    case Command.ViewBookmarks:
                        {
                            // A WordRef argument is accepted here but not used; the bookmark list
                            // comes from the book either way.
                            if (argument == null || argument.GetType() == typeof(WordRef))
                            {
                                if (!Program.Book.noBook)
                                {
                                    Bookmarks bookmarks = Program.Book.CopyBookmarks();

                                    Bookmark gotoBookmark = Program.Display.ShowBookmarks(bookmarks);

                                    if (gotoBookmark != null)
                                    {
                                        GoToWordRef(gotoBookmark.wr);
                                    }
                                }
                            }
                            else
                            {
                                Program.LogMessage("UIAction: failed - wrong argument type for: " + command.ToString());
                            }


                            break;
                        }
                    case Command.TOC:
                        {
                            if (!Program.Book.noBook)
                            {
                                FredaLabel gotoLabel = Program.Display.ShowToc(Program.Book.toc);
                                if (gotoLabel != null)
                                {
                                    GoToLabel(gotoLabel);
                                }
                            }
                            break;
                        }
                    case Command.Autoscroll:
                        {
                            // Both Play and Pause switch to Off, and only Off switches to Play.
                            if (rsvp == RSVPMode.Off)
                            {
                                rsvp = RSVPMode.Play;
                            }
                            else
                            {
                                rsvp = RSVPMode.Off;
                            }
                            break;
                        }
                    case Command.CloseBook:
                        {
                            CloseBook();
                            break;
                        }
                    case Command.CloseAndForgetBook:
                        {
                            CloseAndForgetBook();
                            break;
                        }
                    case Command.ExitApp:
                        {
                            CloseApplication();
                            break;
                        }
                    case Command.None:
                        {
                            break;
                        }
                    case Command.Custom:
                        {
                            break;
                        }
                    default:
                        {
                            Program.LogMessage("UIAction: failed - no code to handle command: " + command.ToString());
                            break;
                        }
                }
            }
            catch (OutOfMemoryException)
            {
                // The exception is handled and UIAction returns normally, so the UI loop keeps
                // running after the display has reacted to low memory.
                Program.LogMessage("OOM in UIAction: calling OnHandleOom.");
                Program.Display.OnHandleOom();
                Program.LogMessage("OOM in UIAction: OnHandleOom has returned.");
            }
            catch (Exception e)
            {
                Program.HandleUnexpectedError("in UIAction", e);
            }
        }

        #region Settings

        /// <summary>
        /// Every change writes the whole settings file and notifies the book. Each FontSize step or
        /// bookname change therefore means a disk write plus a book refresh.
        /// </summary>
        public void ApplySetting(string name, object value)
        {
            _mSettings[name].value = value;
            SaveSettings();
            Program.Book.NotifyNewSettings(_mSettings);
        }

        public void ApplySetting(Setting s)
        {
            ApplySetting(s.name, s.value);
        }

        public void ApplySettings(Settings s)
        {
            // The held settings object stays the one in use; s is imported into it rather than
            // replacing it.
            _mSettings.Import(s);
            SaveSettings();
            Program.Book.NotifyNewSettings(_mSettings);
        }

        public object GetSettingValue(string name)
        {
            return _mSettings[name].value;
        }

        public double GetSettingMinValue(string name)
        {
            return _mSettings[name].minValue;
        }

        public double GetSettingMaxValue(string name)
        {
            return _mSettings[name].maxValue;
        }

        /// <summary>
        /// Failures are logged, not rethrown, so a change still applies in memory even when the
        /// file cannot be written.
        /// </summary>
        public void SaveSettings()
        {
            string savePath = Path.Combine(Program.SettingsFolder, "freda.fst");
            try
            {
                _mSettings.SaveToFile(savePath);
            }
            catch (Exception e)
            {
                Program.LogMessage("SaveSettings failed to save to file " + savePath, e);
            }
        }

        #endregion

        #region Library access

        public void OpenMostRecentBook()
        {
            // Entry 0 is treated as the most recent book; an empty bookshelf makes this a no-op.
            if (Bookshelf.numEntries > 0)
            {
                OpenBook(Bookshelf.GetId(0));
            }
        }

        private void OpenBookshelf()
        {
            string chosenBook = Program.Display.ChooseBookFromBookshelf();

            // A null or empty id means nothing was chosen, so the current book stays open.
            if (chosenBook != null && chosenBook != "")
            {
                OpenBook(chosenBook);
            }
        }

        private void OpenLibrary()
        {
            string chosenBookId = Program.Display.ChooseBookFromLibrary();

            if (chosenBookId != null && chosenBookId != "")
            {
                OpenBook(chosenBookId);
            }
        }

        public void OpenBook(string bookId)
        {
            // The fields start empty because they are ref arguments. If Get leaves uri empty, it
            // does not start with "http:" and no network prompt is shown.
            string uri = "", thumbnail = "", title = "", author = "", series = "", source = "", language = "", metadata = "";
            // get all the book's details:
            FredaLibrary.Get(bookId, ref uri, ref thumbnail, ref title, ref author, ref series,
                                                         ref source, ref language, ref metadata);

            // Short-circuit order: the prompt is shown only when the uri starts with "http:" and
            // promptbeforenetworkaccess is true.
            if (!uri.StartsWith("http:")  // no need to ask permission for local file uri
                || !(bool)GetSettingValue("promptbeforenetworkaccess")
                || Program.Display.AskPermissionToAccessNetwork("open book"))
            {
                // Order: clear history, let the bookshelf open the book and give its start
                // position, record bookname (which saves and notifies the book), then set the
                // position.
                _mGoToStack.Clear();
                WordRef defaultStartPos = Bookshelf.Open(bookId);
                ApplySetting("bookname", bookId);
                Program.Book.position = defaultStartPos;
            }
            else
            {
                // Refusing network access closes whatever book was open rather than leaving it
                // showing.
                CloseBook();
            }
        }

        public void OpenBookURI(string uri)
        {
            // The loops block the calling thread until FredaLibrary.loaded is true. Each pass asks
            // the book to start loading, enters and leaves libraryLoadLock empty (which waits
            // while a loader holds it), then sleeps 100 ms before checking again.
            if (!(bool)GetSettingValue("promptbeforenetworkaccess") || Program.Display.AskPermissionToAccessNetwork("open book"))
            {
                // wait on a lock for the library to load
                while (!FredaLibrary.loaded)
                {
                    if (!FredaLibrary.loaded)
                    {
                        // In the small window of opportunity here, the loadthread could have completed
                        Program.Book.NotifyLibraryNeedsLoading();
                        while (!FredaLibrary.loaded)
                        {
                            lock (FredaLibrary.libraryLoadLock)
                            {
                            }
                            if (!FredaLibrary.loaded)
                            {
                                Thread.Sleep(100);
                            }
                        }
                    }
                }


                // attempt to look the book up
                string bookId = FredaLibrary.BookIdForURI(uri);
                // A URI already in the library opens its existing entry, so no second entry is
                // added.
                if (bookId != null && bookId != "")
                {
                    // open the book via bookshelf
                    OpenBook(bookId);
                    return;
                }

                // otherwise then the book needs adding to the library
                // we'll have to make up some details (author, title, etc)
                // we'll just make up a default book id from it's URI
                // (but gloss it first)
                // fill in details and open
                string thumbnail = "";
                // The folder name derived from the uri serves as both the library key and the
                // folder. thumbnail stays "".
                string folderName = FredaBook.BookIdToFolderName(uri);
                string author = "(unknown)";
                string series = "(unknown)";
                string source = uri;
                string language = "(unknown)";
                string metadata = "";
                // folderName is also passed in the slot where FredaLibrary.Get's field order puts
                // the title.
                FredaLibrary.Add(folderName, uri, thumbnail, folderName, author, series,
                                 source, language, metadata);
                // The library is saved before opening. OpenBook then looks the entry up by id and
                // applies its own network-permission check.
                FredaLibrary.Save();
                OpenBook(folderName);
                return;

            }
            else // permission denied
            {
                CloseBook();
            }
        }

        /// <summary>
        /// Clearing bookname is what closes the book: ApplySetting saves it and notifies the book.
        /// The bookshelf entry is kept, unlike in CloseAndForgetBook.
        /// </summary>
        public void CloseBook()
        {
            _mGoToStack.Clear();
            ApplySetting("bookname", "");
        }

        public void CloseAndForgetBook()
        {
            Program.Display.SetHourglassCursor();
            _mGoToStack.Clear();
            // bookname is read before it is cleared, because it names the bookshelf entry to
            // delete.
            string bookId = (string)GetSettingValue("bookname");
            Bookshelf.Delete(bookId);
            ApplySetting("bookname", "");
            Program.Display.ClearHourglassCursor();
        }


        private void CloseApplication()
        {
            Program.Exit();
        }


        #endregion

        #region Reading

        /// <summary>
        /// Page moves do not push history. On the TBD path the bookshelf is not updated, and only
        /// the top of the chapter is set as the position.
        /// </summary>
        private void PageForward()
        {
            WordRef wr = Program.Book.position;
            WordRef next = wr.NextPage();
            if (next.isInvalid)
            {
                Program.LogMessage("PageForward from wordref (" + wr.c.ToString() + "," + wr.w.ToString() + ") failed (invalid)");
            }
            else if (next.isTBD)
            {
                // the next page is the top of an unloaded chapter
                // jump to the chapter and defer the page jump
                WordRef topOfChapter = new WordRef(next.c, 0);
                Program.Book.DeferredSetPosition(next.c, false);
                Program.Book.position = topOfChapter;
            }
            else
            {
                Bookshelf.Update((string)Program.Control.GetSettingValue("bookname"), next);
                Program.Book.position = next;
            }
        }

        private void PageBackward()
        {
            WordRef wr = Program.Book.position;
            WordRef previous = wr.PreviousPage();
            if (previous.isInvalid)
            {
                Program.LogMessage("PageBackward from wordref (" + wr.c.ToString() + "," + wr.w.ToString() + ") failed (invalid)");
            }
            else if (previous.isTBD)
            {
                // the previous page is the end of an unloaded chapter
                // jump to the chapter and defer the page jump
                WordRef topOfChapter = new WordRef(previous.c, 0);
                // true here and false in PageForward, matching the end-of-chapter and
                // top-of-chapter targets described above.
                Program.Book.DeferredSetPosition(previous.c, true);
                Program.Book.position = topOfChapter;
            }
            else
            {
                Bookshelf.Update((string)Program.Control.GetSettingValue("bookname"), previous);
                Program.Book.position = previous;
            }
        }

        private void ChapterForward()
        {
            WordRef wr = Program.Book.position;
            WordRef newWordRef = wr.NextChapter();

            if (newWordRef.isInvalid)
            {
                Program.LogMessage("ChapterForward from wordref (" + wr.c.ToString() + "," + wr.w.ToString() + ") failed (invalid)");
            }
            else if (newWordRef.isTBD)
            {
                // For an unloaded chapter, history is pushed and a deferred position is requested.
                // Program.Book.position is not changed here, unlike on the page-move TBD path.
                _mGoToStack.Push(wr);
                Program.Book.DeferredSetPosition(newWordRef.c, false);
            }
            else
            {
                // The ready case goes through GoToWordRef, which pushes history and updates the
                // bookshelf.
                GoToWordRef(newWordRef);
            }

        }

        private void ChapterBackward()
        {
            WordRef currentWordRef = Program.Book.position;

            WordRef newWordRef = currentWordRef.PreviousChapter();

            if (newWordRef.isInvalid)
            {
                Program.LogMessage("ChapterBackward from wordref (" + currentWordRef.c.ToString() + "," + currentWordRef.w.ToString() + ") failed (invalid)");
            }
            else if (newWordRef.isTBD)
            {
                _mGoToStack.Push(currentWordRef);
                Program.Book.DeferredSetPosition(newWordRef.c, false);
            }
            else
            {
                GoToWordRef(newWordRef);
            }

        }

        // Going somewhere...

        private void GoToChapter(int ch)
        {
            WordRef currentWordRef = Program.Book.position;

            // In order to get chapter start densities, we have to have loaded that chapter
            // BUT if the chapter has not been loaded, things still work OK
            // just defer position setting

            if (Program.Book.ReadyToRenderChapter(ch))
            {
                // Example: ch = 3 with the chapter ready jumps to WordRef(3, 0), the chapter's
                // first word.
                GoToWordRef(new WordRef(ch, 0));
            }
            else
            {
                _mGoToStack.Push(currentWordRef);
                Program.Book.DeferredSetPosition(ch, false);
            }

        }

        private void GoToHref(string href)
        {
            WordRef currentWordRef = Program.Book.position;
            // The href is resolved against the current chapter number.
            FredaLabel gotoLabel = Program.Book.HrefToLabel(href, currentWordRef.c);

            if (gotoLabel.wr.isInvalid)
            {
                Program.LogMessage("GoToHref '" + href + "' failed (invalid)");
            }
            else if (gotoLabel.wr.isTBD)
            {
                // In order to go to the label, have to load that chapter
                // Safer to temporarily set position to the top of that chapter
                // Really it's the next page that you'll see, of course
                WordRef tmpWordRef = new WordRef(gotoLabel.wr.c, 0);   // top of chapter
                // The temporary top-of-chapter position is set after currentWordRef was captured,
                // so history keeps the pre-jump position, not this one.
                Program.Book.position = tmpWordRef;

                _mGoToStack.Push(currentWordRef);
                Program.Book.DeferredSetPosition(gotoLabel);
            }
            else
            {
                GoToWordRef(gotoLabel.wr);
            }
        }

        /// <summary>
        /// Same three-way handling as GoToHref, starting from an already resolved label.
        /// </summary>
        private void GoToLabel(FredaLabel label)
        {
            WordRef currentWordRef = Program.Book.position;

            if (label.wr.isInvalid)
            {
                Program.LogMessage("GoLabel '" + label.id + "' failed (invalid)");
            }
            else if (label.wr.isTBD)
            {
                // In order to go to the label, have to load that chapter
                // Safer to temporarily set position to the top of that chapter
                // Really it's the next page that you'll see, of course
                WordRef tmpWordRef = new WordRef(label.wr.c, 0);   // top of chapter
                Program.Book.position = tmpWordRef;

                _mGoToStack.Push(currentWordRef);
                Program.Book.DeferredSetPosition(label);
            }
            else
            {
                GoToWordRef(label.wr);
            }
        }

        /// <summary>
        /// Example: at (2,40), going to (5,0) pushes (2,40), records (5,0) on the bookshelf and
        /// sets the position to (5,0); a later GoBack pops (2,40). Invalid or TBD targets change
        /// nothing.
        /// </summary>
        private void GoToWordRef(WordRef wr)
        {
            // note the current position on the undo stack and go to the indicated position

            WordRef currentWordRef = Program.Book.position;

            if (wr.isInvalid)
            {
                Program.LogMessage("GoToWordRef failed (Invalid)");
            }
            else if (wr.isTBD)
            {
                Program.LogMessage("GoToWordRef failed (TBD)");
            }
            else
            {
                _mGoToStack.Push(currentWordRef);
                // update bookshelf with current position
                Bookshelf.Update((string)Program.Control.GetSettingValue("bookname"), wr);
                Program.Book.position = wr;
            }
        }

        #endregion


        #region Searching

        private void FindText(string searchText, WordRef startAt, bool searchForward)
        {
            Program.Book.StartSearch(searchText, startAt, searchForward);
        }

        private void FindAgain()
        {
            // With no arguments, this search is used when Find is given a null argument.
            Program.Book.StartSearch();
        }

        #endregion

        #region Bookmarking

        private void SetBookmark(Bookmark bookmark)
        {
            Program.Book.SetBookmark(bookmark);
        }

        #endregion


    }


    /// <summary>
    /// A last-in, first-out stack over a List, with the top at the list's end so push and pop touch
    /// only the last slot.
    /// </summary>
    public class WordRefStack
    {
        private List<WordRef> _mStack;

        public WordRefStack()
        {
            _mStack = new List<WordRef>();
        }

        public bool IsEmpty()
        {
            return (_mStack.Count == 0);
        }

        /// <summary>
        /// Returns null on an empty stack instead of throwing, and callers check for that.
        /// </summary>
        public WordRef Pop()
        {
            WordRef wr;
            if (!IsEmpty())
            {
                int top = _mStack.Count - 1;
                wr = _mStack[top];
                _mStack.RemoveAt(top);
            }
            else
            {
                wr = null;
            }

            return wr;
        }

        public void Push(WordRef wr)
        {
            // Stores a new WordRef constructed from wr, not the reference passed in.
            _mStack.Add(new WordRef(wr));
        }

        public void Clear()
        {
            _mStack.Clear();
        }
    }
}
