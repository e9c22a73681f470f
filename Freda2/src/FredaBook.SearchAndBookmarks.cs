using System;
using System.Collections.Generic;

namespace Freda2
{
    // Searching and bookmarking: the requests come from the UI thread; the search itself is run by
    // the worker thread (SearchChapter), the bookmarks are kept in bookmark.dat.
    public partial class FredaBook
    {
        public void StartSearch(string searchFor, WordRef startAt, bool searchForwards)
        {
            FindParameters findParameters = new FindParameters();
            findParameters.searchFor = searchFor;
            findParameters.startAt = new WordRef(startAt ?? position);
            findParameters.searchForwards = searchForwards;

            _mFindParameters = findParameters;
            _mFoundWord = null;
            _mFoundStringLength = 0;
            _mFindRequested = true;
            NotifySearchRequested();
        }

        // Find again: go on from the word after (or before) the one found last, or from where the
        // last unsuccessful search left off.
        public void StartSearch()
        {
            if (_mFindParameters == null || _mFindParameters.searchFor == null)
            {
                return;
            }

            if (_mFoundWord != null)
            {
                if (_mFindParameters.searchForwards)
                {
                    _mFindParameters.startAt = new WordRef(_mFoundWord.c, _mFoundWord.w + 1);
                }
                else
                {
                    _mFindParameters.startAt = new WordRef(_mFoundWord.c, _mFoundWord.w - 1);
                }
            }
            _mFoundWord = null;
            _mFoundStringLength = 0;
            _mFindRequested = true;
            NotifySearchRequested();
        }

        // Adds a bookmark, replacing any bookmark already on the same word.
        public void SetBookmark(Bookmark bookmark)
        {
            Bookmarks newBookmarks = BookmarksExcept(bookmark.wr);
            newBookmarks.Add(new Bookmark(bookmark.wr, bookmark.word ?? "", bookmark.annotation ?? ""));
            UseBookmarks(newBookmarks);
        }

        public void ClearBookmark(WordRef wr)
        {
            UseBookmarks(BookmarksExcept(wr));
        }

        private Bookmarks BookmarksExcept(WordRef wr)
        {
            Bookmarks newBookmarks = new Bookmarks();
            foreach (Bookmark bm in _mBookmarks.items)
            {
                if (bm.wr.c != wr.c || bm.wr.w != wr.w)
                {
                    newBookmarks.Add(bm);
                }
            }
            return newBookmarks;
        }

        public Bookmarks CopyBookmarks()
        {
            Bookmarks result = new Bookmarks();
            foreach (Bookmark bm in _mBookmarks.items)
            {
                result.Add(new Bookmark(bm));
            }
            return result;
        }

        // The list is replaced, never changed in place, as the worker may be drawing from it.
        private void UseBookmarks(Bookmarks newBookmarks)
        {
            _mBookmarks = newBookmarks;
            _mRenderCache.ClearCache();

            string bookId;
            lock (settingsLock)
            {
                bookId = (string)_mTargetSettings["bookname"].value;
            }
            if (!noBook && bookId != null && bookId != "")
            {
                SaveBookmarksToDatFile(bookId, _mBookmarks);
            }
        }
    }
}
