using System;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;
using Ionic.Zip;

namespace Freda2 {
  public partial class FredaBook {

    private void DoWork() {
      while (true) {
        // The record of the last chapter that ran out of memory is cleared each time the worker
        // wakes, so a chapter gets one fresh out-of-memory retry per wake-up before it is reported
        // as too large.
        _mPreviousOomChapterNumber = -1;

        //Do work until idle:
        while (DoSomeWork()) { Program.Display.OnBookChangeProgress(); }

        //Decide update frequency:
        bool isSearching = false;
        // A find that has been requested but has not yet produced a word keeps the worker awake
        // until the search resolves.
        if (_mFindRequested && _mFoundWord == null) { isSearching = true; }
        bool isFirstChapterReady = false;
        bool isCurrentChapterReady = false;
        bool isAllChaptersReady = false;
        int c;
        int d;

        lock (settingsLock) {
          if (noBook) {
            isAllChaptersReady = false;
            isCurrentChapterReady = false;
            isFirstChapterReady = false;
          }
          else if (BookNeedsLoading()) {
            isAllChaptersReady = true;
            isCurrentChapterReady = true;
            isFirstChapterReady = false;
          }
          else {
            // we order the following tests in order of (perceived) decending priority
            //  so that if they all fail our interrupt probe might have a chance to succeed
            for (c = 0; c < chapters.Count; c++) {
              if (!ReadyToRenderChapter(c)) {
                isAllChaptersReady = true;
                break;
              }
            }
            if (position.c > -1 && position.c < chapters.Count) {
              if (!ReadyToRenderChapter(position.c)) { isCurrentChapterReady = true; }
            }
            if (position.c > -1 && position.c < (chapters.Count - 1)) {
              if (!ReadyToRenderChapter(position.c + 1)) { isFirstChapterReady = true; }
            }
            d = -1;
            // A deferred label overrides a deferred chapter number, because its chapter is
            // assigned last.
            if (_mDeferredTargetChapter != -1) { d = _mDeferredTargetChapter; }
            if (_mDeferredTargetLabel != null) { d = _mDeferredTargetLabel.wr.c; }
            if (d != -1) {
              if (!ReadyToRenderChapter(d)) { isCurrentChapterReady = true; }
            }
          }
        }

        bool memoryTooLow = false;
        // Threshold -1 means "never treat memory as low": the worker then idles only when nothing
        // at all is pending, as in the normal branch below.
        if (Program.OomThreshold == -1) { // The user merely wants Freda to bypass the native-code OOM handling dialog box, so don't signal idle state if the heap is very full
          memoryTooLow = false;
        }
        else {
          long memUsed;
          memUsed = GC.GetTotalMemory(false); // note that for WinMo we might consider .forceFullCollection=true since .NET heap is often not fully compacted and native OOM condition might exist yet GC.GetTotal would report something shy of Program.OomThreshold
          // Memory counts as low above 80% of the threshold, e.g. a threshold of 10,000,000 bytes
          // gives a cutoff of 8,000,000. The multiply comes before the divide, so small thresholds
          // are not truncated to zero first.
          if (memUsed > ((Program.OomThreshold * 4) / 5)) { memoryTooLow = true; } else { memoryTooLow = false; }
        }


        // When memory is fine, any unready chapter keeps the worker busy. When memory is low, only
        // the current, next and deferred-target chapters do, so background loading of far chapters
        // stops.
        if (memoryTooLow == false) {  // Allow background processing, so don't signal idle state when first chapter not ready
          if (interruptBackgroundProcessing || isAllChaptersReady || isSearching) {
            // Skip idle, we have work to do
          }
          else {
            RaiseWorkerPriority(); // most of the time we don't care about performance here but this could slow down front-end actions, and hence we raise our priority only while processing
            OnBookNotifyFinished();
            // A signal raised since the state was checked is kept, so it ends the wait at once and
            // the state is rechecked on the next pass.
            _mBackgroundThreadWakeUpEvent.WaitOne(); // blocks the thread until another signals it

            LowerWorkerPriority();  // we were suspended, alert the user to user input availability
          }
          // The interrupt flag is cleared after each pass whether or not the thread slept. An
          // interrupt only forces one more pass of the state checks.
          interruptBackgroundProcessing = false;
        }
        else { // Don't allow background processing, so signal idle state when first chapter not ready
          if (interruptBackgroundProcessing || isCurrentChapterReady || isFirstChapterReady || isSearching) {
            // Skip idle, we have work to do
          }
          else {
            RaiseWorkerPriority(); // most of the time we don't care about performance here but this could slow down front-end actions, and hence we raise our priority only while processing
            OnBookNotifyFinished();
            _mBackgroundThreadWakeUpEvent.WaitOne(); // blocks the thread until another signals it

            LowerWorkerPriority();  // we were suspended, alert the user to user input availability
          }
          // The interrupt flag is cleared here as well, so it only forces one more pass of the
          // state checks.
          interruptBackgroundProcessing = false;
        }
      }
    }

    /// <summary>
    /// This method performs one step of work and returns true when the caller should loop again
    /// without idling. The chapter order is: deferred target, then the current chapter, then the
    /// next chapter, and then, only while memory is not low, the first chapter, the previous
    /// chapter, the last chapter, and finally every chapter in between.
    /// </summary>
    private bool DoSomeWork() {
      try {
        bool br = false;
        if (!FredaLibrary.loaded) {
          FredaLibrary.BackgroundLoad();
          // Returning true makes the caller come back right away, so loading the book can start on
          // the next call.
          br = true; // do something so our caller wakes us up gain
        }
        if (BookNeedsLoading()) {
          LoadBook();
          br = true;
        }
        // The chapter count comes from the per-chapter settings list that LoadBook fills, not from
        // chapters.Count. Until that list exists, no chapter work is scheduled.
        int numChapters = _mLoadChapterSettingsLastDone.Count;

        bool findUnderway = false;
        if (_mFindRequested && _mFoundWord == null) { findUnderway = true; }

        if (findUnderway) {
          SearchChapter(_mFindParameters.startAt.c, _mFindParameters.startAt.w, _mFindParameters.searchFor, _mFindParameters.searchForwards);
          br = true;
        }

        if (numChapters != 0) {
          int firstNotYetMeasuredChapter = -1;

          if (_mDeferredTargetChapter != -1) {
            firstNotYetMeasuredChapter = _mDeferredTargetChapter; // go to chapter asap even if bg-work hasn't yet gotten that far
          }
          if (_mDeferredTargetLabel != null) {
            firstNotYetMeasuredChapter = _mDeferredTargetLabel.wr.c; // go to chapter asap even if bg-work hasn't yet gotten that far
          }

          bool memoryTooLow = false;
          if (Program.OomThreshold == -1) { // The user merely wants Freda to bypass the native-code OOM handling dialog box, so don't consider the memory to be too low if the heap is very full
            memoryTooLow = false;
          }
          else {
            long memUsed;
            memUsed = GC.GetTotalMemory(false); // note that for WinMo we might consider .forceFullCollection=true since .NET heap is often not fully compacted and native OOM condition might exist yet GC.GetTotal would report something shy of Program.OomThreshold
            if (memUsed > ((Program.OomThreshold * 4) / 5)) { memoryTooLow = true; } else { memoryTooLow = false; }
          }

          int c;
          // An index beyond the chapter count (for example after a chapter has been removed) is
          // dropped, and the position is reset to the start, before any of these indexes is used
          // to pick a chapter lock.
          if (firstNotYetMeasuredChapter >= numChapters) { firstNotYetMeasuredChapter = -1; } //A deleted chapter might leave us in an invalid condition
          if (_mPosition.c >= numChapters) { _mPosition = new WordRef(0, 0); }

          // The else-if chain means at most one of these calls does work per pass. An earlier
          // chapter that still reports work starves the later candidates until it is done.
          if (firstNotYetMeasuredChapter != -1 && DoSomeWorkOnChapter(firstNotYetMeasuredChapter)) { br = true; }
          else if (_mPosition.c != -1 && DoSomeWorkOnChapter(_mPosition.c)) { br = true; }
          else if (_mPosition.c != -1 && _mPosition.c != numChapters - 1 && DoSomeWorkOnChapter(_mPosition.c + 1)) { br = true; }
          else if (memoryTooLow == false && DoSomeWorkOnChapter(0)) { br = true; }
          else if (memoryTooLow == false && _mPosition.c > 0 && DoSomeWorkOnChapter(_mPosition.c - 1)) { br = true; }
          else if (memoryTooLow == false && DoSomeWorkOnChapter(numChapters - 1)) { br = true; }
          else if (numChapters > 2) {
            // Chapters 0 and numChapters-1 are already covered above, so this range skips both
            // ends. Memory is sampled again before each chapter, because each load can raise heap
            // use.
            for (c = 1; c < numChapters - 1; c++) {
              if (c != firstNotYetMeasuredChapter && c != _mPosition.c) {
                memoryTooLow = false;
                if (Program.OomThreshold == -1) { // The user merely wants Freda to bypass the native-code OOM handling dialog box, so don't consider the memory to be too low if the heap is very full
                  memoryTooLow = false;
                }
                else {
                  long memUsed;
                  memUsed = GC.GetTotalMemory(false); // note that for WinMo we might consider .forceFullCollection=true since .NET heap is often not fully compacted and native OOM condition might exist yet GC.GetTotal would report something shy of Program.OomThreshold
                  if (memUsed > ((Program.OomThreshold * 4) / 5)) { memoryTooLow = true; } else { memoryTooLow = false; }
                }
                if (memoryTooLow == false && DoSomeWorkOnChapter(c)) { br = true; }
              }
            }
          }
        }
        return br;

      }
      catch (InterruptRequestedException e) { 
        // An interrupt abandons the current step, and returning true makes the loop re-evaluate
        // state immediately.
        return true; 
      } catch (OutOfMemoryException e) {
        _mPreviousOomChapterNumber = -1; // if .DoSomeWorkOnChapter fails with OOM, we know it's not our fault and can request the oom dialog again
        Program.Display.OnHandleOom();
        return true;
      } catch (System.Threading.ThreadAbortException e) {
        // The thread abort is rethrown so that the general Exception handler below does not
        // swallow thread shutdown.
        throw e;
      } catch (Exception e) {
        Program.HandleUnexpectedError("while loading book data", e);
        return true;
      }
    }


    // returns true if:
    // - we changed something and need to recheck the whole state,
    // - background thread needs to loop again without idling
    private bool DoSomeWorkOnChapter(int ch) {
      try {
        bool somethingFound = false;

        string localSavedAnchorString = "";
        string localSavedSizesString = "";
        string localSavedLinesString = "";

        // The per-chapter lock is held across all three stages, so another thread never sees a
        // chapter only partly rebuilt. settingsLock is always taken inside the chapter lock, which
        // sets the lock order for this path.
        lock (chapterLocks[ch]) {
          if (ChapterNeedsLoading(ch)) {
            lock (settingsLock) {
              // The cache key is taken from the current target settings, and that same string is
              // later stored with the freshly built data, so the key matches the settings the data
              // was built from.
              string settingString = _mTargetSettings.KeyString(Setting.Invalidates.Words);
              if (LoadChapterFromDatFile(ch, settingString)) {
                _mLoadChapterSettingsLastDone[ch].Import(_mTargetSettings);
              }
              else {
                if (LoadChapter(ch)) { // will send chapter title and hrefs too
                  _mLoadChapterSettingsLastDone[ch].Import(_mTargetSettings);
                  // A key is remembered only for data newly built here, not read from the cache,
                  // so cache hits are never written back.
                  localSavedAnchorString = settingString;
                }
              }
            }
            somethingFound = true;
            Program.Display.OnBookChangeProgress();
          }


          if (ChapterNeedsMeasuring(ch)) {
            lock (settingsLock) {
              string settingString = _mTargetSettings.KeyString(Setting.Invalidates.Sizes);
              if (LoadWordSizesFromDatFile(ch, settingString)) {
                _mMeasureSettingsLastDone[ch].Import(_mTargetSettings);
              }
              else {
                if (MeasureChapter(ch)) {
                  _mMeasureSettingsLastDone[ch].Import(_mTargetSettings);
                  localSavedSizesString = settingString;
                }
              }
            }
            somethingFound = true;
            Program.Display.OnBookChangeProgress();
          }

          if (ChapterNeedsPaginating(ch)) {
            lock (settingsLock) {
              string settingString = _mTargetSettings.KeyString(Setting.Invalidates.Positions);
              if (LoadLinesFromDatFile(ch, settingString)) {
                _mPaginateSettingsLastDone[ch].Import(_mTargetSettings);
              }
              else {
                if (PaginateChapter(ch)) {
                  _mPaginateSettingsLastDone[ch].Import(_mTargetSettings);
                  localSavedLinesString = settingString;
                }
              }
            }
            somethingFound = true;
            Program.Display.OnBookChangeProgress();
          }
        }

        if (somethingFound) {
          // The jump to a deferred chapter happens only once that chapter can render. Going to the
          // last page needs its page count, which exists only after pagination.
          if (_mDeferredTargetChapter != -1 && _mDeferredTargetChapter == ch && ReadyToRenderChapter(ch)) {
            int numChapterPages = NumPagesInChapter(ch);
            WordRef newPos;
            if (_mDeferredTargetGoToLastPage) {
              newPos = Program.Book.FirstWordOnPage(ch, numChapterPages - 1);
            }
            else {
              newPos = new WordRef(ch, 0);
            }
            _mDeferredTargetChapter = -1;
            position = newPos;
            Program.Display.OnBookChangeState();
          }

          if (_mDeferredTargetLabel != null && _mDeferredTargetLabel.wr.c == ch && ReadyToRenderChapter(ch)) {
            string thisChapterId = chapters[ch].id;
            string combinedHrefStringWithid = thisChapterId + "#" + _mDeferredTargetLabel.id;
            FredaLabel lab = HrefToLabel(combinedHrefStringWithid, ch);
            // An unresolved label stays deferred and is retried the next time this chapter does
            // work.
            if (!lab.wr.isInvalid && !lab.wr.isTBD) { // in this release, not trying to fix buggy links, so that page isn't even in the library
              _mDeferredTargetLabel = null;
              position = lab.wr;
              Program.Display.OnBookChangeState();
            }
          }

          if (somethingFound && ch == Program.Book.position.c && ReadyToRenderChapter(position.c)) { Program.Display.OnBookChangeState(); }
        }

        // save the chapter if it's dirty and we're not shutting down
        if (interruptBackgroundProcessing) { interruptBackgroundProcessing = false; throw new InterruptRequestedException(); }
        if (localSavedAnchorString != "") {
          SaveChapterToDatFile(ch, localSavedAnchorString);
        }
        if (interruptBackgroundProcessing) { interruptBackgroundProcessing = false; throw new InterruptRequestedException(); }
        if (localSavedSizesString != "") {
          SaveWordSizesToDatFile(ch, localSavedSizesString);
        }
        if (interruptBackgroundProcessing) { interruptBackgroundProcessing = false; throw new InterruptRequestedException(); }
        if (localSavedLinesString != "") {
          SaveLinesToDatFile(ch, localSavedLinesString);
        }
        return somethingFound;
      }
      catch (InterruptRequestedException e) {
        throw e;
      }
      catch (OutOfMemoryException e) { // it may be a soft failure (fails on old handsets, but succeeds on new ones or vice-versa) so let's try & recover and reschedule the chapter
        // The first out-of-memory failure for a chapter asks the display to handle low memory and
        // retries. A second failure in a row on the same chapter is reported as the chapter being
        // too large.
        if (ch == _mPreviousOomChapterNumber) {
          Program.HandleUnexpectedError("while loading chapter: chapter #" + ch.ToString() + "is too large to load", e); 
          return true; 
        }
        else {
          _mPreviousOomChapterNumber = ch;
          Program.Display.OnHandleOom();
          return true;
        }
      }
      catch (System.Threading.ThreadAbortException e) {
        throw e;
      }
      catch (Exception e) {
        Program.HandleUnexpectedError("while loading chapter #" + ch.ToString(), e);
        return true;
      }
      
    }

    private void OnBookNotifyFinished() {
      _mRenderCache.ClearCache();
      Program.Display.OnBookNotifyFinished();
    }
    private void OnSearchCompleted() {
      _mRenderCache.ClearCache();
      if (_mFoundWord == null) { Program.Display.OnSearchCompleted(false); }
      else { position = _mFoundWord; Program.Display.OnSearchCompleted(true); }
    }


    private bool BookNeedsLoading() {
      if (_mLoadBookSettingsLastDone.Empty()) { return true; }
      Setting.Invalidates iv = Setting.Invalidates.None;
      // Only differences that invalidate the whole book force a reload. Smaller differences are
      // left to the per-chapter checks below.
      if (_mLoadBookSettingsLastDone.SignificantlyDifferent(_mTargetSettings, ref iv) && iv == Setting.Invalidates.Book) {
        _mLoadBookSettingsLastDone.Clear();
        return true;
      }
      return false;
    }

    private bool ChapterNeedsLoading(int ch) {
      // Any index or data that does not fit counts as "needs loading", so callers never act on a
      // chapter that is not there.
      if (ch < 0 || ch >= _mLoadChapterSettingsLastDone.Count) { return true; }
      if (chapters == null || ch >= chapters.Count) { return true; }
      if (chapters[ch].words == null || chapters[ch].words.Count == 0) { return true; }

      if (_mLoadChapterSettingsLastDone[ch].Empty()) { return true; }
      Setting.Invalidates iv = Setting.Invalidates.None;
      // Invalidation levels are ordered: a change at the Words level or above discards the loaded
      // words, and the record of what was done is cleared so the chapter reloads.
      if (_mLoadChapterSettingsLastDone[ch].SignificantlyDifferent(_mTargetSettings, ref iv) && iv >= Setting.Invalidates.Words) {
        _mLoadChapterSettingsLastDone[ch].Clear();
        return true;
      }
      return false;
    }
    private bool ChapterNeedsMeasuring(int ch) {
      if (ch < 0 || ch >= _mMeasureSettingsLastDone.Count) { return true; }
      if (chapters == null || ch >= chapters.Count) { return true; }

      if (_mMeasureSettingsLastDone[ch].Empty()) { return true; }
      // An empty sizes list forces measuring again, even when the recorded settings match.
      if (chapters[ch].wordSizes == null || chapters[ch].wordSizes.Count == 0) { return true; }
      Setting.Invalidates iv = Setting.Invalidates.None;
      if (_mMeasureSettingsLastDone[ch].SignificantlyDifferent(_mTargetSettings, ref iv) && iv >= Setting.Invalidates.Sizes) {
        _mMeasureSettingsLastDone[ch].Clear();
        return true;
      }
      return false;
    }
    private bool ChapterNeedsPaginating(int ch) {
      if (ch < 0 || ch >= _mPaginateSettingsLastDone.Count) { return true; }
      if (chapters == null || ch >= chapters.Count) { return true; }

      if (_mPaginateSettingsLastDone[ch].Empty()) { return true; }
      if (chapters[ch].pagesFirstLines == null || chapters[ch].pagesFirstLines.Count == 0) { return true; }
      Setting.Invalidates iv = Setting.Invalidates.None;
      // Only changes at the Positions level or above require paginating again.
      if (_mPaginateSettingsLastDone[ch].SignificantlyDifferent(_mTargetSettings, ref iv) && iv >= Setting.Invalidates.Positions) {
        _mPaginateSettingsLastDone[ch].Clear();
        return true;
      }
      return false;
    }
    private bool ReadyToLoadChapter(int ch) {
      if (BookNeedsLoading()) { return false; }
      return true;
    }
    private bool ReadyToMeasureChapter(int ch) {
      if (BookNeedsLoading()) { return false; }
      if (ChapterNeedsLoading(ch)) { return false; }
      return true;
    }
    private bool ReadyToPaginateChapter(int ch) {
      if (BookNeedsLoading()) { return false; }
      if (ChapterNeedsLoading(ch)) { return false; }
      if (ChapterNeedsMeasuring(ch)) { return false; }
      return true;
    }
    /// <summary>
    /// The checks run in pipeline order, so the first stage that is missing decides the result.
    /// </summary>
    public bool ReadyToRenderChapter(int ch) {
      bool isReady = true;
      if (BookNeedsLoading()) { isReady = false; }
      else if (ChapterNeedsLoading(ch)) { isReady = false; }
      else if (ChapterNeedsMeasuring(ch)) { isReady = false; }
      else if (ChapterNeedsPaginating(ch)) { isReady = false; }
      if (!isReady) { return false; }
      return true;
    }


    private bool LoadChapter(int ch) {
      try {
        if (!ReadyToLoadChapter(ch)) { return false; }
        string chapterUri = chapters[ch].bookUri;
        string bookName = (string)_mTargetSettings["bookname"].value;
        // The URI prefix and suffix decide the loader, in this priority: test book, then .txt,
        // then anything containing "epub", and everything else is treated as HTML.
        if (chapterUri.StartsWith("freda:", StringComparison.InvariantCultureIgnoreCase)) { return LoadTestChapter(ch, bookName); }
        else if (chapterUri.EndsWith("txt", StringComparison.InvariantCultureIgnoreCase)) { return LoadTxtChapter(ch, bookName); }
        else if (chapterUri.ToLower().Contains("epub")) {
          string casedLocalChapterFileName = Path.GetFileName(chapters[ch].chapterName.ToLower(CultureInfo.InvariantCulture));
          string localChapterFileName = Path.Combine(Program.BookTempFolder(bookName), casedLocalChapterFileName);
          // A chapter file already extracted to the temp folder is read directly, and the archive
          // is opened only when no such file exists.
          if (File.Exists(localChapterFileName)) {
            return LoadEpubChapterFromFile(localChapterFileName, ch, bookName);
          }
          else {
            return LoadEpubChapterFromArchive(ch, bookName);
          }
        }
        else { return LoadHtmlChapter(ch, bookName); }
      } catch (Exception e) {
        // Partial words are dropped before rethrowing, so a failed load leaves the chapter empty
        // and ChapterNeedsLoading reports it as needing a load again.
        chapters[ch].EmptyWords(ch); // free up any memory we've allocated
        throw e; // re-throw the exception
      }
    }

    
    private bool LoadTestChapter(int ch, string bookName) { // note that this routine does *not* set chapters[ch].bookUri, or anchors
      // we generate pages of text: a heading, the number of the page, and then 50 more lines of text, trying different alignments, bold/italics, etc



      int extraMultiple = 0; // extend page length by this amount*Chapter#
      // Chapter ch gets 1 + extraMultiple*ch blocks of text. With extraMultiple 1, chapter 10 gets
      // 11 blocks of 69 words each.
      if (bookName == "freda:test-pamphlet") { extraMultiple = 1; } // we'll make the book 20 chapters * 21 per chapter = 420 pages
      else if (bookName == "freda:test-novella") { extraMultiple = 5; } // (20 * ((5*20)+2) = 2040 pages
      else if (bookName == "freda:test-novel") { extraMultiple = 20; } // (20 * ((20*20)+2) = 8040 pages
      else if (bookName == "freda:test-tome") { extraMultiple = 50; } // (20 * ((50*20)+2) = 20040 pages

      chapters[ch].labels.Add(new FredaLabel("start", new WordRef(ch, 0)));
      // Chapter 19 is the footnote chapter and the target of every "#laborum" link, so it holds
      // only a short footnote.
      if (ch != 19) {

        List<string> testWordsNoPunctuation = new List<string>();
        //                   01234567890123456789  <-- max word length (note that a word can never be longer than the paper width, or unlimited blocking will result)
        testWordsNoPunctuation.Add("Lorem");
        testWordsNoPunctuation.Add("ipsum");
        testWordsNoPunctuation.Add("dolor");
        testWordsNoPunctuation.Add("sit");
        testWordsNoPunctuation.Add("amet,");
        testWordsNoPunctuation.Add("consectetur");
        testWordsNoPunctuation.Add("adipisicing");
        testWordsNoPunctuation.Add("elit,");
        testWordsNoPunctuation.Add("sed");
        testWordsNoPunctuation.Add("do");
        testWordsNoPunctuation.Add("eiusmod");
        testWordsNoPunctuation.Add("tempor");
        testWordsNoPunctuation.Add("incididunt");
        testWordsNoPunctuation.Add("ut");
        testWordsNoPunctuation.Add("labore");
        testWordsNoPunctuation.Add("et");
        testWordsNoPunctuation.Add("dolore");
        testWordsNoPunctuation.Add("magna");
        testWordsNoPunctuation.Add("aliqua.");
        testWordsNoPunctuation.Add("Ut");
        testWordsNoPunctuation.Add("enim ");
        testWordsNoPunctuation.Add("ad");
        testWordsNoPunctuation.Add("minim");
        testWordsNoPunctuation.Add("veniam,");
        testWordsNoPunctuation.Add("quis");
        testWordsNoPunctuation.Add("nostrud");
        testWordsNoPunctuation.Add("exercitation");
        testWordsNoPunctuation.Add("ullamco");
        testWordsNoPunctuation.Add("laboris");
        testWordsNoPunctuation.Add("nisi");
        testWordsNoPunctuation.Add("ut");
        testWordsNoPunctuation.Add("aliquip");
        testWordsNoPunctuation.Add("ex");
        testWordsNoPunctuation.Add("ea");
        testWordsNoPunctuation.Add("commodo");
        testWordsNoPunctuation.Add("consequat.");
        testWordsNoPunctuation.Add("Duis");
        testWordsNoPunctuation.Add("aute");
        testWordsNoPunctuation.Add("irure");
        testWordsNoPunctuation.Add("dolor");
        testWordsNoPunctuation.Add("in");
        testWordsNoPunctuation.Add("reprehenderit");
        testWordsNoPunctuation.Add("in");
        testWordsNoPunctuation.Add("voluptate");
        testWordsNoPunctuation.Add("velit");
        testWordsNoPunctuation.Add("esse");
        testWordsNoPunctuation.Add("cillum");
        testWordsNoPunctuation.Add("dolore");
        testWordsNoPunctuation.Add("eu");
        testWordsNoPunctuation.Add("fugiat");
        testWordsNoPunctuation.Add("nulla");
        testWordsNoPunctuation.Add("pariatur.");
        testWordsNoPunctuation.Add("Excepteur");
        testWordsNoPunctuation.Add("sint");
        testWordsNoPunctuation.Add("occaecat");
        testWordsNoPunctuation.Add("cupidatat");
        testWordsNoPunctuation.Add("non");
        testWordsNoPunctuation.Add("proident,");
        testWordsNoPunctuation.Add("sunt");
        testWordsNoPunctuation.Add("in");
        testWordsNoPunctuation.Add("culpa");
        testWordsNoPunctuation.Add("qui");
        testWordsNoPunctuation.Add("officia");
        testWordsNoPunctuation.Add("deserunt");
        testWordsNoPunctuation.Add("mollit");
        testWordsNoPunctuation.Add("anim");
        testWordsNoPunctuation.Add("id");
        testWordsNoPunctuation.Add("est");
        testWordsNoPunctuation.Add("laborum.");




        // create the chapter Heading, send it to the appropriate chapter:
        Word headingWord;
        headingWord = new Word(ch);
        headingWord.s = "CHAPTER";
        headingWord.italic = false;
        headingWord.bold = false;
        headingWord.align = Word.Alignment.Center;
        headingWord.large = true;
        headingWord.indentBefore = false;
        headingWord.startOfPara = true;
        headingWord.lineBreakAfter = false;
        chapters[ch].AddWord(headingWord);

        // create the "Chapter number" word
        Word headingNumberWord;
        headingNumberWord = new Word(ch);
        headingNumberWord.s = ch.ToString();
        headingNumberWord.italic = false;
        headingNumberWord.bold = false;
        headingNumberWord.align = Word.Alignment.Center;
        headingNumberWord.large = true;
        headingNumberWord.indentBefore = false;
        headingNumberWord.startOfPara = false;
        headingNumberWord.lineBreakAfter = true;
        chapters[ch].AddWord(headingNumberWord);


        // let's throw in an image:
        Word imageWord;
        imageWord = new Word(ch);
        imageWord.s = Path.Combine(Program.ProgramFolder, "freda_image.jpeg");
        imageWord.isImage = true;
        imageWord.italic = false;
        imageWord.bold = false;
        imageWord.align = Word.Alignment.Center;
        imageWord.large = false;
        imageWord.indentBefore = false;
        imageWord.startOfPara = true;
        imageWord.lineBreakAfter = true;
        chapters[ch].AddWord(imageWord);

        // do more: create some random text, send it to the appropriate chapter:
        for (int j = 0; j < ((1 + (extraMultiple * ch))); j++) {
          // Progress is reported at j = 1, 11, 21 and so on, once every ten blocks.
          if ((j % 10) == 1) {
            Program.Display.OnBookChangeProgress();
          }
          for (int i = 0; i < testWordsNoPunctuation.Count; i++) {
            if (interruptBackgroundProcessing) {
              interruptBackgroundProcessing = false;
              chapters[ch].EmptyWords(ch); // free up any memory we've allocated
              throw new InterruptRequestedException();
            }
            Word newWord;
            newWord = new Word(ch);
            newWord.s = testWordsNoPunctuation[i];
            // Every third block is italic, and the alignment cycles through justify, left, center
            // and right with a period of four.
            if ((j % 3) == 1) {
              newWord.italic = true;
            }
            else {
              newWord.italic = false;
            }
            newWord.bold = false;
            if ((j % 4) == 0) {
              newWord.align = Word.Alignment.Justify;
            }
            else if ((j % 4) == 1) {
              newWord.align = Word.Alignment.Left;
            }
            else if ((j % 4) == 2) {
              newWord.align = Word.Alignment.Center;
            }
            else {
              newWord.align = Word.Alignment.Right;
            }
            newWord.large = false;
            newWord.indentBefore = false;
            if (i == 0) { newWord.startOfPara = true; } else { newWord.startOfPara = false; }
            if (i == testWordsNoPunctuation.Count - 1) { newWord.lineBreakAfter = true; } else { newWord.lineBreakAfter = false; }

            // Each block's last word links to the footnote label in chapter 19, which exercises
            // link jumping.
            if (i == testWordsNoPunctuation.Count - 1) { newWord.anchorHref = "test-chapter-19.freda#laborum"; }

            chapters[ch].AddWord(newWord);

            if (newWord.lineBreakAfter) {
              Word imageWord2;
              imageWord2 = new Word(ch);
              imageWord2.isImage = true;
              imageWord2.align = Word.Alignment.Center;
              imageWord2.lineBreakAfter = true;
              imageWord2.s = "parabreak";
              chapters[ch].AddWord(imageWord2);
            }
          }
        }

      }
      else {
        List<string> footnoteWords = new List<string>();
        footnoteWords.Add("Arbeit");
        footnoteWords.Add("macht");
        footnoteWords.Add("frei.");

        // The label points at word 1, the first footnote word right after the heading.
        chapters[ch].labels.Add(new FredaLabel("laborum", new WordRef(19,1)));

        // create the chapter Heading, send it to the appropriate chapter:
        Word headingWord;
        headingWord = new Word(ch);
        headingWord.s = "FOOTNOTES";
        headingWord.italic = false;
        headingWord.bold = false;
        headingWord.align = Word.Alignment.Center;
        headingWord.large = true;
        headingWord.indentBefore = false;
        headingWord.startOfPara = true;
        headingWord.lineBreakAfter = true;
        chapters[ch].AddWord(headingWord);

        for (int i = 0; i < footnoteWords.Count; i++) {
          if (interruptBackgroundProcessing) {
            interruptBackgroundProcessing = false;
            chapters[ch].EmptyWords(ch); // free up any memory we've allocated
            throw new InterruptRequestedException();
          }
          Word newWord;
          newWord = new Word(ch);
          newWord.s = footnoteWords[i];
          newWord.italic = false;
          newWord.bold = false;
          newWord.align = Word.Alignment.Left;
          newWord.large = false;
          newWord.indentBefore = false;
          if (i == 0) { newWord.startOfPara = true; } else { newWord.startOfPara = false; }
          if (i == footnoteWords.Count - 1) { newWord.lineBreakAfter = true; } else { newWord.lineBreakAfter = false; }

          chapters[ch].AddWord(newWord);
        }


      }

      // The end label uses Count-1. It is always valid here, because every branch above adds at
      // least one word.
      chapters[ch].labels.Add(new FredaLabel("end", new WordRef(ch, chapters[ch].words.Count - 1)));
      return true;
    }
    private bool LoadTxtChapter(int ch, string bookId) { // note that this routine does *not* set chapters[ch].bookUri, or anchors

      string uri = "";
      string thumbnail = "";
      string title = "(library not loaded)";
      string author = "";
      string series = "";
      string source = "";
      string language = "";
      string metadata = "";
      if (!FredaLibrary.Get(bookId, ref uri, ref thumbnail, ref title, ref author, ref series, ref source, ref language, ref metadata)) {// (re)load book information
        Program.LogMessage("LoadTxtChapter(" + ch.ToString() + "): library does not contain book with id = " + bookId);
        throw new Exception("Bug in LoadTxtChapter");
      };


      bool forceLogogrammode = (bool)_mTargetSettings["forcelogogrammode"].value;
      // Chinese language codes force one word per character, since such text has no spaces to
      // split on.
      if (language.ToUpper() == "ZH" || language.ToUpper() == "CN" || language.ToUpper() == "CHI" || language == "简体中文") {
        forceLogogrammode = true;
      }

      bool smartParaBreaksInTxtFiles = (bool)_mTargetSettings["smartparabreaksintxtfiles"].value;

      Chapter chap = chapters[ch];
      chap.words = new List<Word>();
      chap.labels = new List<FredaLabel>();

      string chapterFile = Path.Combine(Program.BookTempFolder(bookId), Path.GetFileName(chap.chapterName));
      if (!File.Exists(chapterFile)) {
        Program.LogMessage("Loading chapter #" + ch.ToString() + ": failed to find chapter file " + chapterFile + " ... trying to regenerate it.");
        // A missing chapter file is regenerated from the whole book before it is opened below.
        LoadChaptersFromTxtFile(chap.bookUri, bookId);
      }

      // The chapter file is read as UTF-16 (Encoding.Unicode).
      TextReader reader = new StreamReader(chapterFile, Encoding.Unicode);
      string line;
      bool startParaBeforeNextActualWord = true;
      while ((line = reader.ReadLine()) != null) { // .ReadLine() returns null on EOF
        if (interruptBackgroundProcessing) {
          interruptBackgroundProcessing = false;
          chapters[ch].EmptyWords(ch); // free up any memory we've allocated
          reader.Close();
          throw new InterruptRequestedException();
        }

        // Splitting on every whitespace character leaves empty entries, which the loop below
        // skips.
        string[] lineByWord = line.Split(" \n\r\t".ToCharArray()); // protect all white-space

        foreach (string wordString in lineByWord) {
          if (wordString.Length == 0) { continue; } // lines can be of length 0 (and have no other characters in them) for blank lines, also non-full size lines (in the source file) will get extra white-space characters (and hence result in zero-length  entries in the split results array) 

          if (forceLogogrammode) {
            // Text elements keep surrogate pairs and combining marks together as one word.
            TextElementEnumerator charByChar = StringInfo.GetTextElementEnumerator(wordString);
            while (charByChar.MoveNext()) {
              string thisCharacter = charByChar.GetTextElement(); // we're handling each character as a separate word

              Word singleWord = new Word(ch);
              singleWord.s = thisCharacter;                
              singleWord.italic = false;
              singleWord.bold = false;
              singleWord.align = Word.Alignment.Left;
              singleWord.large = false;
              singleWord.anchorHref = "";
              singleWord.indentBefore = false;
              singleWord.startOfPara = false;
              if (startParaBeforeNextActualWord == true) { singleWord.startOfPara = true; startParaBeforeNextActualWord = false; }
              chap.AddWord(singleWord);
            }
          } else { // don't force logogram mode
            Word singleWord = new Word(ch);
            singleWord.s = wordString;
            singleWord.italic = false;
            singleWord.bold = false;
            singleWord.align = Word.Alignment.Left;
            singleWord.large = false;
            singleWord.anchorHref = "";
            singleWord.indentBefore = false;
            singleWord.startOfPara = false;
            if (startParaBeforeNextActualWord == true) { singleWord.startOfPara = true; startParaBeforeNextActualWord = false; }
            chap.AddWord(singleWord);
          }

        }



        // add paragraph separators, but attempt to remove the silly hyphenation at the ends of lines
        if (line.Length == 0) { // there was no white-space, so this is a blank line, which is what we want
          Word paraBreakWord = new Word(ch);
          paraBreakWord.isImage = true;
          paraBreakWord.align = Word.Alignment.Center;
          paraBreakWord.lineBreakAfter = true;
          paraBreakWord.s = "parabreak";
          chap.AddWord(paraBreakWord);
          startParaBeforeNextActualWord = true;
        } else if (!smartParaBreaksInTxtFiles || line.EndsWith(".") || line.EndsWith("\"") || line.EndsWith("\'") || line.EndsWith("!") || line.EndsWith("?") || line.EndsWith(":")) {
          // Look for force line break OR need a maual paragraph break
          chap.SetLineBreakOnLastWord();
          Word imageWord;
          imageWord = new Word(ch);
          imageWord.isImage = true;
          imageWord.align = Word.Alignment.Center;
          imageWord.lineBreakAfter = true;
          imageWord.s = "parabreak";
          chap.AddWord(imageWord);
          startParaBeforeNextActualWord = true;
        }
      }

      reader.Close();

      // A chapter is never left with zero words, because ChapterNeedsLoading treats zero words as
      // unloaded and would keep reloading it.
      if (chap.WordCount() == 0) {
        Word oneWord;
        oneWord = new Word(ch);
        oneWord.s = " ";
        oneWord.italic = false;
        oneWord.bold = false;
        oneWord.align = Word.Alignment.Left;
        oneWord.large = false;
        oneWord.indentBefore = false;
        oneWord.startOfPara = false;
        chap.AddWord(oneWord);
      }
      return true;
    }
    private bool LoadHtmlChapter(int ch, string bookId) { // note that this routine does *not* set chapters[ch].bookUri, or anchors
      // get a local copy of the URI's contents, downloading it now if necessary
      string localFileName = URICache.GetLocalFile(chapters[ch].bookUri, URICache.DownloadBehaviour.Immediate);
      // A null, empty or missing local file is logged and reported as failure (false), not thrown,
      // so the chapter stays unloaded.
      if (localFileName == null || localFileName == "" || !File.Exists(localFileName)) {
        Program.LogMessage("LoadHtmlChapter(" + ch.ToString() + ", " + bookId + ") could not download a valid file from URI '" + chapters[ch].bookUri + "'.");
        return false;
      }

      FileStream htmlFileStream = null;
      try {
        htmlFileStream = new FileStream(localFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        BinaryReader br = new BinaryReader(htmlFileStream);
        long numBytes = (new FileInfo(localFileName)).Length;
        // The whole file is read into memory at once. The cast to int limits this to files under 2
        // GB.
        byte[] contentsArray = br.ReadBytes((int)numBytes);
        return LoadHtmlChapterFromByteArray(ch, contentsArray, bookId, false);
      }
      catch (Exception e) {
        Program.LogMessage("LoadHtmlChapter(" + ch.ToString() + ", " + bookId + ") failed to open file '" + localFileName + "' for read.  Exception:", e);
        return false;
      }
      finally {
        if (htmlFileStream != null) {
          htmlFileStream.Close(); // exceptions here can not be useful to the user
        }
      }
    }
    private bool LoadEpubChapterFromFile(string chapterFileName, int chapterNumber, string bookId) {
      FileStream epubFileStream = null;
      try {
        epubFileStream = new FileStream(chapterFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        BinaryReader br = new BinaryReader(epubFileStream);
        long numBytes = (new FileInfo(chapterFileName)).Length;
        byte[] file = br.ReadBytes((int)numBytes);
        // The final true marks the bytes as EPUB content, where the HTML path passes false.
        return LoadHtmlChapterFromByteArray(chapterNumber, file, bookId, true);

      }
      catch (Exception e) {
        Program.LogMessage("LoadEpubChapterFromFile(" + chapterFileName + ", " + chapterNumber.ToString() + ", " + bookId + ") failed to open file '" + chapterFileName + "' for read.  Exception:", e);
        return false;
      }
      finally {
        if (epubFileStream != null) {
          epubFileStream.Close(); // exceptions here can not be useful to the user
        }
      }
    }



  }
}
