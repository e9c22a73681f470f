/*
 * Keeps a saved most-recently-used list of book ids, each paired with a reading position, in two
 * parallel lists guarded by one lock. Load fills the lists from the shelf file. Open, Update,
 * Delete and ChangeBookId each change the lists under the lock and then call Save, which writes
 * the whole shelf to a side file and moves it over the real one. Load has to run before the first
 * change, because the lists start empty and that change's Save replaces the stored shelf with only
 * what is in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Freda2
{
    /// <summary>
    /// The recently opened books, most recent first, each with the last position read. Kept in
    /// settings2\bookshelf.dat, which is rewritten on every change.
    /// </summary>
    public static class Bookshelf
    {
        /// <summary>
        /// _mIds and _mPositions always have the same length, and index i of one belongs to index i
        /// of the other; every insert or removal is done on both.
        /// </summary>
        private static List<string> _mIds = new List<string>();
        private static List<WordRef> _mPositions = new List<WordRef>();
        /// <summary>
        /// Every public member holds this lock. Save takes no lock of its own and is only called
        /// while it is held.
        /// </summary>
        private static object _mLock = new object();

        private static string BookshelfFileName
        {
            get { return Path.Combine(Program.SettingsFolder, "bookshelf.dat"); }
        }

        public static int numEntries
        {
            get { lock (_mLock) { return _mIds.Count; } }
        }

        /// <summary>
        /// Entry 0 is the most recently opened book.
        /// </summary>
        public static string GetId(int i)
        {
            lock (_mLock)
            {
                return _mIds[i];
            }
        }

        public static void Load()
        {
            lock (_mLock)
            {
                _mIds = new List<string>();
                _mPositions = new List<WordRef>();
                string fileName = BookshelfFileName;
                // With no file the shelf starts empty.
                if (!File.Exists(fileName))
                    return;
                try
                {
                    using (BinaryReader reader = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)))
                    {
                        // The file starts with the program's major and minor version. Any mismatch
                        // discards the whole file and leaves the shelf empty, and the next Save
                        // overwrites it.
                        int majorVersion = reader.ReadInt32();
                        int minorVersion = reader.ReadInt32();
                        if (majorVersion != Program.VersionMajor || minorVersion != Program.VersionMinor)
                        {
                            Program.LogMessage("Bookshelf file '" + fileName + "' has incompatible version " + majorVersion.ToString() + "." + minorVersion.ToString() + ".");
                            return;
                        }
                        int numBooks = reader.ReadInt32();
                        // Each record is the id, then c, w and the validity as three Int32 values,
                        // in the same order Save writes them.
                        for (int i = 0; i < numBooks; i++)
                        {
                            string id = reader.ReadString();
                            int c = reader.ReadInt32();
                            int w = reader.ReadInt32();
                            WordRefValidity v = (WordRefValidity)reader.ReadInt32();
                            _mIds.Add(id);
                            _mPositions.Add(new WordRef(v, c, w));
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                    // A truncated file keeps the records read before the end; no other exception
                    // is caught here.
                    Program.LogMessage("Bookshelf file incomplete. ");
                }
            }
        }

        private static void Save()
        {
            string fileName2 = BookshelfFileName;
            // The new shelf is written to bookshelf.da1 first, so a failure while writing leaves
            // bookshelf.dat as it was; the old file is deleted only after the new one is complete,
            // since File.Move will not replace an existing file.
            string fileName = Path.ChangeExtension(fileName2, ".da1");
            using (BinaryWriter writer = new BinaryWriter(File.Open(fileName, FileMode.Create)))
            {
                writer.Write(Program.VersionMajor);
                writer.Write(Program.VersionMinor);
                writer.Write(_mIds.Count);
                for (int i = 0; i < _mIds.Count; i++)
                {
                    writer.Write(_mIds[i]);
                    writer.Write(_mPositions[i].c);
                    writer.Write(_mPositions[i].w);
                    // When the position's flags become the stored WordRefValidity, Invalid takes
                    // precedence over TBD, and TBD over Valid.
                    writer.Write((int)(_mPositions[i].isInvalid ? WordRefValidity.Invalid : (_mPositions[i].isTBD ? WordRefValidity.TBD : WordRefValidity.Valid)));
                }
            }
            if (File.Exists(fileName2))
                File.Delete(fileName2);
            File.Move(fileName, fileName2);
        }

        /// <summary>
        /// Moves the book to the front (adding it at the start of the book when it is new) and
        /// returns the position it was left at.
        /// </summary>
        public static WordRef Open(string id)
        {
            lock (_mLock)
            {
                // A book not yet on the shelf starts at WordRef(0, 0).
                WordRef position = new WordRef(0, 0);
                int i = _mIds.IndexOf(id);
                if (i != -1)
                {
                    position = _mPositions[i];
                    // Removing the entry before inserting it at 0 keeps the ids unique: [a, b, c]
                    // opened with c becomes [c, a, b], and c keeps its old position.
                    _mIds.RemoveAt(i);
                    _mPositions.RemoveAt(i);
                }
                _mIds.Insert(0, id);
                _mPositions.Insert(0, position);
                Save();
                // The caller gets a new WordRef built from the stored one, not the list entry
                // itself.
                return new WordRef(position);
            }
        }

        /// <summary>
        /// Records the position of a book on the shelf; the order stays as it is.
        /// </summary>
        public static void Update(string id, WordRef position)
        {
            lock (_mLock)
            {
                int i = _mIds.IndexOf(id);
                // An id not on the shelf, or a null position, changes nothing and skips the save.
                if (i == -1 || position == null)
                    return;
                _mPositions[i] = new WordRef(position);
                Save();
            }
        }

        public static void Delete(string id)
        {
            lock (_mLock)
            {
                int i = _mIds.IndexOf(id);
                if (i == -1)
                    return;
                _mIds.RemoveAt(i);
                _mPositions.RemoveAt(i);
                Save();
            }
        }

        /// <summary>
        /// The entry keeps its place and position under the new id.
        /// </summary>
        public static void ChangeBookId(string oldId, string newId)
        {
            lock (_mLock)
            {
                int i = _mIds.IndexOf(oldId);
                if (i == -1 || oldId == newId)
                    return;
                int j = _mIds.IndexOf(newId);
                // If newId is already on the shelf, that entry is dropped so the ids stay unique,
                // and i moves down when the dropped entry came before it. For example, renaming c
                // to a in [a, b, c] removes a at index 0, so i goes from 2 to 1, giving [b, a]
                // with c's position.
                if (j != -1)
                {
                    _mIds.RemoveAt(j);
                    _mPositions.RemoveAt(j);
                    if (j < i)
                        i--;
                }
                _mIds[i] = newId;
                Save();
            }
        }
    }
}
