using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Freda2
{
    /// <summary>
    /// A set of named settings. A new Settings defines none of them, yet any known name can be
    /// read (it answers the factory value) or given a value; only the settings given a value count
    /// as defined, and only those are listed (Count, this[int]), imported, compared and saved.
    /// Used from both the UI and the book's worker thread.
    /// </summary>
    public class Settings
    {
        private Dictionary<string, Setting> _mSettings = new Dictionary<string, Setting>();
        private object _mLock = new object();

        public Setting this[string name]
        {
            get
            {
                lock (_mLock)
                {
                    Setting s;
                    if (!_mSettings.TryGetValue(name, out s))
                    {
                        s = Setting.Factory(name);
                        if (s == null)
                        {
                            throw new ArgumentException("Unknown setting '" + name + "'");
                        }
                        _mSettings[name] = s;
                    }
                    return s;
                }
            }
        }

        /// <summary>
        /// The name of the i-th defined setting, in the factory order.
        /// </summary>
        public string this[int i]
        {
            get { return DefinedNames()[i]; }
        }

        public int Count
        {
            get { return DefinedNames().Count; }
        }

        private List<string> DefinedNames()
        {
            List<string> names = new List<string>();
            lock (_mLock)
            {
                foreach (string name in Setting.FactoryNames)
                {
                    Setting s;
                    if (_mSettings.TryGetValue(name, out s) && s.isSet)
                    {
                        names.Add(name);
                    }
                }
            }
            return names;
        }

        public bool Defines(string name)
        {
            lock (_mLock)
            {
                Setting s;
                return _mSettings.TryGetValue(name, out s) && s.isSet;
            }
        }

        public bool Empty()
        {
            return Count == 0;
        }

        public void Clear()
        {
            lock (_mLock)
            {
                _mSettings.Clear();
            }
        }

        /// <summary>
        /// Copies the values of the settings s defines, and nothing else.
        /// </summary>
        public void Import(Settings s)
        {
            foreach (string name in s.DefinedNames())
            {
                this[name].value = s[name].value;
            }
        }

        public void Import(Setting s)
        {
            this[s.name].value = s.value;
        }

        /// <summary>
        /// Gives every listed setting its factory value. The internal ones (the open book, the
        /// screen size, the temp folder) describe this machine and this session rather than a
        /// choice, so they keep a value they already have.
        /// </summary>
        public void LoadFactorySettings()
        {
            foreach (string name in Setting.FactoryNames)
            {
                Setting factory = Setting.Factory(name);
                if ((factory.friendlyName != "") || !Defines(name))
                {
                    this[name].value = factory.value;
                }
            }
        }

        /// <summary>
        /// True when s defines a setting that this one lacks or holds with another value;
        /// invalidates is raised to the highest level among those settings.
        /// </summary>
        public bool Different(Settings s, ref Setting.Invalidates invalidates)
        {
            return Compare(s, ref invalidates, false);
        }

        /// <summary>
        /// As Different, but only settings whose change undoes some work on the book count.
        /// </summary>
        public bool SignificantlyDifferent(Settings s, ref Setting.Invalidates invalidates)
        {
            return Compare(s, ref invalidates, true);
        }

        private bool Compare(Settings s, ref Setting.Invalidates invalidates, bool significantOnly)
        {
            bool different = false;
            foreach (string name in s.DefinedNames())
            {
                Setting mine = this[name];
                if (significantOnly && mine.invalidates == Setting.Invalidates.None)
                {
                    continue;
                }
                if (!Defines(name) || !Setting.SameValue(mine.value, s[name].value))
                {
                    different = true;
                    if (mine.invalidates > invalidates)
                    {
                        invalidates = mine.invalidates;
                    }
                }
            }
            return different;
        }

        /// <summary>
        /// A short key for the values of every setting whose change undoes work at this level or
        /// above: the caches built under these settings are named with it. The same values always
        /// give the same key, made of hexadecimal digits only, so it is safe in a file name.
        /// </summary>
        public string KeyString(Setting.Invalidates level)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string name in Setting.FactoryNames)
            {
                Setting s = this[name];
                if (s.invalidates >= level)
                {
                    sb.Append(name).Append('=').Append(Setting.ValueToFileString(s.value)).Append('\n');
                }
            }
            byte[] hash;
            using (MD5 md5 = MD5.Create())
            {
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
            }
            StringBuilder key = new StringBuilder();
            for (int i = 0; i < 8; i++)
            {
                key.Append(hash[i].ToString("x2"));
            }
            return key.ToString();
        }

        #region Files

        // A .fst file is text, one defined setting a line: name, type and value separated by tabs.
        // Lines of unknown settings, or whose type is not the setting's own, are skipped.

        /// <summary>
        /// Reads the settings a file defines over the present ones; a missing file changes nothing.
        /// </summary>
        public void LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            using (StreamReader reader = new StreamReader(path, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith("#") || (line.Trim() == ""))
                    {
                        continue;
                    }
                    string[] parts = line.Split(new char[] { '\t' }, 3);
                    if (parts.Length != 3)
                    {
                        continue;
                    }
                    Setting factory = Setting.Factory(parts[0]);
                    if ((factory == null) || (Setting.TypeName(factory.value) != parts[1]))
                    {
                        Program.LogMessage("Settings.LoadFromFile: skipped line '" + line + "' of " + path);
                        continue;
                    }
                    try
                    {
                        this[parts[0]].value = Setting.ValueFromFileString(factory.value.GetType(), Unescape(parts[2]));
                    }
                    catch (Exception e)
                    {
                        Program.LogMessage("Settings.LoadFromFile: bad value in line '" + line + "' of " + path, e);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the defined settings. The open book is left out: the bookshelf remembers it, and
        /// autoopenlastbook decides whether it opens again at start.
        /// </summary>
        public void SaveToFile(string path)
        {
            using (StreamWriter writer = new StreamWriter(path, false, new UTF8Encoding(false)))
            {
                writer.WriteLine("# Freda settings");
                foreach (string name in DefinedNames())
                {
                    if (name == "bookname")
                    {
                        continue;
                    }
                    object v = this[name].value;
                    writer.WriteLine(name + "\t" + Setting.TypeName(v) + "\t" + Escape(Setting.ValueToFileString(v)));
                }
            }
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if ((s[i] == '\\') && (i + 1 < s.Length))
                {
                    i++;
                    switch (s[i])
                    {
                        case 't': sb.Append('\t'); break;
                        case 'r': sb.Append('\r'); break;
                        case 'n': sb.Append('\n'); break;
                        default: sb.Append(s[i]); break;
                    }
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        #endregion
    }
}
