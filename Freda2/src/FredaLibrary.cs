using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Freda2
{
    /// <summary>
    /// The library: one record per book, kept in settings2\library.dat. Each record holds, in
    /// this order: id, uri (file://, http:// or freda:), thumbnail uri ("" for none), title,
    /// author, series, source, language and metadata. Used from the UI and from the worker
    /// thread, so every access takes libraryLoadLock.
    /// </summary>
    public static class FredaLibrary
    {
        /// <summary>
        /// Set once BackgroundLoad has finished, whether or not the file could be read.
        /// </summary>
        public static bool loaded = false;
        /// <summary>
        /// Held by BackgroundLoad for the whole load; waiters take and release it.
        /// </summary>
        public static object libraryLoadLock = new object();

        private const int ID = 0, URI = 1, THUMBNAIL = 2, TITLE = 3, AUTHOR = 4, SERIES = 5, SOURCE = 6, LANGUAGE = 7, METADATA = 8;
        private const int NUM_FIELDS = 9;

        private static List<string[]> _mBooks = new List<string[]>();

        /// <summary>
        /// File extensions AddFolder takes as books.
        /// </summary>
        private static string[] _mBookExtensions = { ".epub", ".txt", ".htm", ".html", ".xhtml" };

        private static string LibraryFileName
        {
            get { return Path.Combine(Program.SettingsFolder, "library.dat"); }
        }

        // -------------------------------------------------------
        // Loading and saving
        // -------------------------------------------------------

        /// <summary>
        /// Called on the worker thread. The worker starts before Main has found the program
        /// folder, so the load waits for that folder first. Whatever happens, loaded ends true.
        /// </summary>
        public static void BackgroundLoad()
        {
            lock (libraryLoadLock)
            {
                if (loaded)
                {
                    return;
                }
                try
                {
                    while (!Directory.Exists(Program.ProgramFolder))
                    {
                        Thread.Sleep(100);
                    }
                    List<string[]> books = new List<string[]>();
                    string fileName = LibraryFileName;
                    if (File.Exists(fileName))
                    {
                        using (BinaryReader reader = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)))
                        {
                            int majorVersion = reader.ReadInt32();
                            int minorVersion = reader.ReadInt32();
                            if (majorVersion != Program.VersionMajor || minorVersion != Program.VersionMinor)
                            {
                                Program.LogMessage("Library file '" + fileName + "' has incompatible version " + majorVersion.ToString() + "." + minorVersion.ToString() + ".");
                            }
                            else
                            {
                                int numBooks = reader.ReadInt32();
                                for (int i = 0; i < numBooks; i++)
                                {
                                    string[] book = new string[NUM_FIELDS];
                                    for (int f = 0; f < NUM_FIELDS; f++)
                                    {
                                        book[f] = reader.ReadString();
                                    }
                                    books.Add(book);
                                }
                            }
                        }
                    }
                    _mBooks = books;
                    Program.LogMessage("Library loaded: " + _mBooks.Count.ToString() + " books.");
                }
                catch (Exception e)
                {
                    Program.LogMessage("Exception while loading the library.", e);
                }
                finally
                {
                    loaded = true;
                }
            }
        }

        /// <summary>
        /// Writes library.da1 and swaps it in as library.dat, as the book caches do.
        /// </summary>
        public static void Save()
        {
            lock (libraryLoadLock)
            {
                string fileName2 = LibraryFileName;
                string fileName = Path.ChangeExtension(fileName2, ".da1");
                using (BinaryWriter writer = new BinaryWriter(File.Open(fileName, FileMode.Create)))
                {
                    writer.Write(Program.VersionMajor);
                    writer.Write(Program.VersionMinor);
                    writer.Write(_mBooks.Count);
                    foreach (string[] book in _mBooks)
                    {
                        for (int f = 0; f < NUM_FIELDS; f++)
                        {
                            writer.Write(book[f] == null ? "" : book[f]);
                        }
                    }
                }
                if (File.Exists(fileName2))
                    File.Delete(fileName2);
                File.Move(fileName, fileName2);
            }
        }

        // -------------------------------------------------------
        // Access by id
        // -------------------------------------------------------

        private static int RowOf(string id)
        {
            for (int r = 0; r < _mBooks.Count; r++)
            {
                if (_mBooks[r][ID] == id)
                {
                    return r;
                }
            }
            return -1;
        }

        /// <summary>
        /// Fills every field but the id. Returns false, leaving the fields as they were, when
        /// the id is unknown.
        /// </summary>
        public static bool Get(string id, ref string uri, ref string thumbnail, ref string title, ref string author,
                               ref string series, ref string source, ref string language, ref string metadata)
        {
            lock (libraryLoadLock)
            {
                int r = RowOf(id);
                if (r == -1)
                {
                    return false;
                }
                string dummyId = "";
                Get(r, ref dummyId, ref uri, ref thumbnail, ref title, ref author, ref series, ref source, ref language, ref metadata);
                return true;
            }
        }

        /// <summary>
        /// A book already in the library under the same id is replaced.
        /// </summary>
        public static void Add(string id, string uri, string thumbnail, string title, string author,
                               string series, string source, string language, string metadata)
        {
            lock (libraryLoadLock)
            {
                string[] book = { id, uri, thumbnail, title, author, series, source, language, metadata };
                int r = RowOf(id);
                if (r == -1)
                {
                    _mBooks.Add(book);
                }
                else
                {
                    _mBooks[r] = book;
                }
            }
        }

        public static void Update(string id, string uri, string thumbnail, string title, string author,
                                  string series, string source, string language, string metadata)
        {
            Add(id, uri, thumbnail, title, author, series, source, language, metadata);
        }

        public static void Delete(string id)
        {
            lock (libraryLoadLock)
            {
                int r = RowOf(id);
                if (r != -1)
                {
                    _mBooks.RemoveAt(r);
                }
            }
        }

        /// <summary>
        /// Gives the book a new id; a record already held under the new id gives way to it.
        /// </summary>
        public static void ChangeBookId(string oldId, string newId)
        {
            lock (libraryLoadLock)
            {
                int r = RowOf(oldId);
                if (r == -1 || oldId == newId)
                {
                    return;
                }
                string[] book = _mBooks[r];
                Delete(newId);
                book[ID] = newId;
            }
        }

        /// <summary>
        /// The id of the first book with this uri, or null when there is none.
        /// </summary>
        public static string BookIdForURI(string uri)
        {
            lock (libraryLoadLock)
            {
                foreach (string[] book in _mBooks)
                {
                    if (book[URI] == uri)
                    {
                        return book[ID];
                    }
                }
                return null;
            }
        }

        // -------------------------------------------------------
        // Access by row
        // -------------------------------------------------------

        public static int GetRowCount()
        {
            lock (libraryLoadLock)
            {
                return _mBooks.Count;
            }
        }

        /// <summary>
        /// A list may still hold rows of books just removed until it refreshes: such a row gives
        /// null here, and leaves the fields unchanged below.
        /// </summary>
        public static string Get(int row)
        {
            lock (libraryLoadLock)
            {
                if (row < 0 || row >= _mBooks.Count)
                {
                    return null;
                }
                return _mBooks[row][ID];
            }
        }

        public static void Get(int row, ref string id, ref string uri, ref string thumbnail, ref string title, ref string author,
                               ref string series, ref string source, ref string language, ref string metadata)
        {
            lock (libraryLoadLock)
            {
                if (row < 0 || row >= _mBooks.Count)
                {
                    return;
                }
                string[] book = _mBooks[row];
                id = book[ID];
                uri = book[URI];
                thumbnail = book[THUMBNAIL];
                title = book[TITLE];
                author = book[AUTHOR];
                series = book[SERIES];
                source = book[SOURCE];
                language = book[LANGUAGE];
                metadata = book[METADATA];
            }
        }

        // -------------------------------------------------------
        // Authors and sources
        // -------------------------------------------------------

        private static List<string> ListField(int field)
        {
            lock (libraryLoadLock)
            {
                List<string> result = new List<string>();
                foreach (string[] book in _mBooks)
                {
                    if (!result.Contains(book[field]))
                    {
                        result.Add(book[field]);
                    }
                }
                result.Sort();
                return result;
            }
        }

        public static List<string> ListAuthors()
        {
            return ListField(AUTHOR);
        }

        public static List<string> ListSources()
        {
            return ListField(SOURCE);
        }

        public static int CountSource(string source)
        {
            lock (libraryLoadLock)
            {
                int n = 0;
                foreach (string[] book in _mBooks)
                {
                    if (book[SOURCE] == source)
                    {
                        n++;
                    }
                }
                return n;
            }
        }

        public static void DeleteSource(string source)
        {
            lock (libraryLoadLock)
            {
                _mBooks.RemoveAll(delegate(string[] book) { return book[SOURCE] == source; });
            }
        }

        // -------------------------------------------------------
        // Adding many books at once
        // -------------------------------------------------------

        /// <summary>
        /// Adds every book file in the folder (and its subfolders when recurse is set), each
        /// under the id file://path. With folderIsAuthor the name of the folder holding the
        /// file becomes the author.
        /// </summary>
        public static void AddFolder(string folder, bool recurse, bool folderIsAuthor, string source)
        {
            foreach (string fileName in Directory.GetFiles(folder))
            {
                if (Array.IndexOf(_mBookExtensions, Path.GetExtension(fileName).ToLower()) == -1)
                {
                    continue;
                }
                string id = "file://" + fileName;
                string author = "(unknown)";
                if (folderIsAuthor)
                {
                    author = Path.GetFileName(Path.GetDirectoryName(fileName));
                }
                Add(id, id, "", Path.GetFileNameWithoutExtension(fileName), author, "(unknown)",
                    source, "(unknown)", "");
            }
            if (recurse)
            {
                foreach (string subFolder in Directory.GetDirectories(folder))
                {
                    AddFolder(subFolder, recurse, folderIsAuthor, source);
                }
            }
        }

        /// <summary>
        /// Adds the catalogue's book entries, each under its OPDS id (its link when it has
        /// none). Links relative to a catalogue file are made absolute against it.
        /// </summary>
        public static void AddOpdsCatalog(OPDSCatalog catalog, string catalogUri)
        {
            foreach (OPDSEntry entry in catalog.entries)
            {
                if (!entry.isBookHref || entry.href == null || entry.href == "")
                {
                    continue;
                }
                string href = entry.href;
                string thumbnail = entry.thumbnailHref == null ? "" : entry.thumbnailHref;
                if (!href.Contains("://"))
                {
                    href = new Uri(new Uri(catalogUri), href).ToString();
                }
                if (thumbnail != "" && !thumbnail.Contains("://"))
                {
                    thumbnail = new Uri(new Uri(catalogUri), thumbnail).ToString();
                }
                string id = entry.id == "" ? href : entry.id;
                Add(id, href, thumbnail, entry.title, entry.author, "", catalogUri, entry.language, entry.summary);
            }
        }

        /// <summary>
        /// The four generated test books, from a 420-page pamphlet to a 20040-page tome.
        /// </summary>
        public static void AddTestBooks()
        {
            string[] names = { "pamphlet", "novella", "novel", "tome" };
            foreach (string name in names)
            {
                string id = "freda:test-" + name;
                Add(id, id, "", "Test " + name, "Freda", "Test books", "Freda test books", "en", "");
            }
        }
    }
}
