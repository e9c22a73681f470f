using System;
using System.IO;
using System.Net;
using System.Collections.Generic;

namespace Freda2
{
    /// <summary>
    /// One record in the persisted cache index. refCount is not saved and starts at zero after
    /// every Load.
    /// </summary>
    public class URICacheEntry
    {
        /// The full URI of the file that the entry corresponds to
        public string uri;
        /// The file name of our cached file, located in Program.URICacheFolder.
        /// This is just a name plus extension, not a full path.
        /// The base name is a number one higher than any base name already in the cache.
        public string cacheFileName;

        /// The number of references to the file - URIs currently being looked up
        /// in the cache by some method just before adding them to the file cache.
        /// An entry must have a zero reference count if it will be deleted from
        /// the cache.
        public int refCount;

        /// The last-used time, in ticks of local time; it is only used for relative
        /// comparisons.
        public long lastUsedTime;
    }

    /// <summary>
    /// Class URICache implements cache for files downloaded from www
    /// </summary>
    public class URICache
    {
        /// enum DownloadBehaviour controls whether nonexisting files are downloaded immediately, or
        /// an empty string is returned instead, so the calling thread need not block on the download.
        public enum DownloadBehaviour
        {
            /// <summary>
            /// Lets UI code ask without blocking: a cache miss returns "" instead of downloading.
            /// </summary>
            No,
            Immediate
        };

        /// <summary>
        /// Initialises the cache entry data and shrinks the cache to at most 20 entries.
        /// </summary>
        public static void Init()
        {
            // Load replaces the in-memory index, so this must run before any other cache use.
            Load();

            if (URICache._mEntries.Count > 20)
            {
                while (URICache._mEntries.Count > 20)
                {
                    // Eviction stops early when every entry is still referenced, so the cache can
                    // stay above 20 entries.
                    if (DeleteLRU() == false)
                    {
                        return;
                    }
                }
            }
        }
        private static List<URICacheEntry> _mEntries = new List<URICacheEntry>();

        /// This lock (a monitor) is taken whenever the cache index is being read or written to, i.e.
        /// the structure _mEntries is being accessed.
        private class URICacheLock { }
        /// <summary>
        /// Only GetLocalFile takes this lock. FinishWithFile, Save, Load and DeleteLRU touch
        /// _mEntries without it, so callers must not run them alongside GetLocalFile.
        /// </summary>
        private static URICacheLock _mLock = new URICacheLock();

        /// <summary>
        /// Get the local file for the specified file URI.  If it's not cached, download it and
        /// add it to the cache.
        /// </summary>
        /// <param name="uriString">file to find locally, or cache and return locally</param>
        /// <param name="d">behaviour if not currently found in cache: should we block and download
        /// now, or should we just return an empty string?</param>
        /// <returns>local file name for the file that corresponds to specified file name, or an
        /// empty string if it is not available.</returns>
        public static string GetLocalFile(string uriString, URICache.DownloadBehaviour d)
        {
            lock (_mLock)
            {
                try
                {
                    // Quick test for an obviously local file.
                    Uri uri = new Uri(uriString);
                    // file: URIs are never copied into the cache and never get a reference count;
                    // one whose file is missing is not available.
                    if (uri.IsFile)
                    {
                        return System.IO.File.Exists(uri.LocalPath) ? uri.LocalPath : "";
                    }

                    URICacheEntry e = null;
                    foreach (URICacheEntry ent in _mEntries)
                    {
                        // Matching is by exact string, so URIs that differ only in spelling or
                        // case get separate cached copies.
                        if (ent.uri == uriString)
                        {
                            e = ent;
                            break;
                        }
                    }
                    if (e != null)
                    {
                        // Found in cache - just bump the last used time, increment the ref-count and return
                        // the local file.
                        e.refCount++;
                        // DateTime.Now ticks are local time, so a clock change can reorder which
                        // entry counts as least recently used.
                        e.lastUsedTime = DateTime.Now.Ticks;
                        // The index is rewritten on every hit so the new last-used time survives a
                        // restart.
                        Save();

                        return System.IO.Path.Combine(Program.URICacheFolder,e.cacheFileName);
                    }

                    // Not found in cache.  Download it, unless told not to.
                    if (d == DownloadBehaviour.No)
                    {
                        return "";
                    }

                    // Choose an unused file name in the cache folder: the next free number plus the
                    // extension of the URI.
                    string extension = System.IO.Path.GetExtension(uri.AbsolutePath);
                    // The name is the largest numeric base name plus one. For example, entries
                    // "3.epub" and "7.jpg" give "8". The extension comes from the URI path and may
                    // be empty.
                    string basename = nextFileNameBase;
                    string filename = basename + extension;
                    string localFileName = System.IO.Path.Combine(Program.URICacheFolder,filename);

                    // The lock is let go for the transfer, so a caller asking with
                    // DownloadBehaviour.No is not held up; only the book thread downloads.
                    System.Threading.Monitor.Exit(_mLock);
                    try
                    {
                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uriString);
                        req.Method = "GET";
                        // The download always bypasses any system proxy.
                        req.Proxy = GlobalProxySelection.GetEmptyWebProxy();
                        using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                        {
                            using (Stream stream = resp.GetResponseStream())
                            {
                                // FileMode.Create overwrites any stray file with the same number
                                // left from a lost index.
                                using (FileStream s = new FileStream(localFileName, FileMode.Create))
                                {
                                    byte[] buff = new byte[2048];
                                    int numRead;
                                    int sum = 0;

                                    while ((numRead = stream.Read(buff, 0, buff.Length)) > 0)
                                    {
                                        sum += numRead;
                                        s.Write(buff, 0, numRead);

                                        // Called once for every 2048-byte block read, for progress
                                        // display.
                                        Program.Display.OnBookChangeProgress();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e2)
                    {
                        // Just rethrow this exception.
                        throw e2;
                    }
                    finally
                    {
                        System.Threading.Monitor.Enter(_mLock);
                    }

                    // Make a cache entry to record the new file in!
                    URICacheEntry c = new URICacheEntry();
                    c.uri = uriString;
                    c.cacheFileName = filename;
                    c.lastUsedTime = DateTime.Now.Ticks;
                    // The caller holds the first reference and should release it through
                    // FinishWithFile.
                    c.refCount = 1;
                    _mEntries.Add(c);
                    Save();
                    return localFileName;
                }
                catch (Exception x)
                {
                    Program.LogMessage("URICache.GetLocalFile(" + uriString + ") encountered exception ", x);
                    return "";
                }
            }
        }

        /// <summary>
        /// Decrement the reference count of the specified local file.  The local file should
        /// be a 'result' from GetLocalFile.
        /// </summary>
        /// <param name="localFileName">Local file to decrement reference count of.</param>
        public static void FinishWithFile(string localFileName)
        {
            foreach (URICacheEntry e in _mEntries)
            {
                if (e.cacheFileName == Path.GetFileName(localFileName) && e.refCount > 0) // If refcount is 0, DO NOT reduce it - an earlier reset will have done this already.
                {
                    e.refCount -= 1;
                    break;
                }
            }
        }

        private static void Save()
        {
            // The index is deleted and then rewritten. An interruption in between loses the index,
            // and Load then starts with an empty cache while the files stay on disk.
            string filename = Path.Combine(Program.URICacheFolder, "fredacache.dat");
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            int count = _mEntries.Count;
            using (BinaryWriter s = new BinaryWriter(File.Open(filename, FileMode.Create)))
            {
                // A version stamp lets Load throw away indexes written by a different build.
                s.Write(Program.VersionMajor);
                s.Write(Program.VersionMinor);
                s.Write(count);
                for (int i = 0; i < count; i++)
                {
                    s.Write(_mEntries[i].uri);
                    s.Write(_mEntries[i].cacheFileName);
                    s.Write(_mEntries[i].lastUsedTime);
                }
            }
        }

        public static void Load()
        {
            _mEntries = new List<URICacheEntry>();

            string filename = Path.Combine(Program.URICacheFolder, "fredacache.dat");
            if (File.Exists(filename))
            {
                BinaryReader s = null;
                try
                {
                    s = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read));

                    int maj = s.ReadInt32();
                    int min = s.ReadInt32();

                    // When the version differs, only the index is deleted. The numbered cache
                    // files remain and can be overwritten later, because numbering starts again
                    // from 1.
                    if (maj != Program.VersionMajor || min != Program.VersionMinor)
                    {
                        Program.LogMessage("URI cache file '" + filename + "' has incompatible version " + maj.ToString() + "." + min.ToString()+ " - deleting it.");
                        s.Close();
                        s = null;

                        File.Delete(filename);
                        return;
                    }

                    // Entries go into a temporary list first, so a truncated file leaves the cache
                    // empty rather than half-loaded.
                    List<URICacheEntry> e = new List<URICacheEntry>();
                    int count = s.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        string uriString = s.ReadString();
                        string localFileName = s.ReadString();
                        long lastUsedTime = s.ReadInt64();

                        URICacheEntry c = new URICacheEntry();
                        c.uri = uriString;
                        c.cacheFileName = localFileName;
                        c.lastUsedTime = lastUsedTime;
                        c.refCount = 0;
                        e.Add(c);
                    }
                    _mEntries = e;
                }
                catch (EndOfStreamException)
                {
                    Program.LogMessage("URI Cache file is incomplete; leaving cache uninitialised.");
                    return;
                }
                catch (Exception iox)
                {
                    Program.LogMessage("Exception in URICache.Load; leaving cache uninitialised.", iox);
                    return;
                }
                finally
                {
                    if (s != null)
                    {
                        s.Close();
                    }
                }
            }
        }

        private static string nextFileNameBase
        {
            get
            {
                int mx = 0;

                foreach (URICacheEntry e in _mEntries)
                {
                    string b = Path.GetFileNameWithoutExtension(e.cacheFileName);
                    // A cache file name whose base is not a number throws here, which makes
                    // GetLocalFile fail.
                    int i = Convert.ToInt32(b);
                    if (i > mx)
                    {
                        mx = i;
                    }
                }
                return (mx + 1).ToString();
            }
        }

        /// <summary>
        /// Delete the Least Recently Used cache entry.  This only occurs when the cache needs shrinking.
        /// </summary>
        /// <returns>true if an entry was deleted, false if nothing could be deleted.</returns>
        private static bool DeleteLRU()
        {
            if (_mEntries.Count == 0)
            {
                return false;
            }

            // Find an unused entry.
            int si = -1;
            for (int i = 0; i < _mEntries.Count; i++)
            {
                // The first unreferenced entry is only a starting point for the search below.
                if (_mEntries[i].refCount == 0)
                {
                    si = i;
                    break;
                }
            }
            if (si == -1)
            {
                return false;
            }

            // Find the LRU item.
            for (int i = 0; i < _mEntries.Count; i++)
            {
                if (_mEntries[i].refCount == 0 && _mEntries[i].lastUsedTime < _mEntries[si].lastUsedTime)
                {
                    si = i;
                }
            }

            // Delete it.
            string localFilename = System.IO.Path.Combine(Program.URICacheFolder, _mEntries[si].cacheFileName);
            // File.Delete does not fail when the file is already gone, so a missing cached file
            // still lets the entry be removed.
            File.Delete(localFilename);
            _mEntries.RemoveAt(si);
            Save();
            return true;
        }
    }
}
