using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace PPC_InterfaceMonitor
{
    /// <summary>
    /// In-memory list of per-interface records, looked up by name with case ignored; each name is
    /// held at most once only when added through addInterface.
    /// </summary>
    public class TrafficHistory : IEnumerable<Interface>
    {
        [XmlArray]
        private List<Interface> _history = new List<Interface>();
        
        /// <summary>
        /// Loads the history from a local file
        /// </summary>
        /// <param name="path">the path and the filename of where to read the file from.</param>
        /// <returns>true if it could be read, otherwise false.</returns>
        public bool load(String path)
        {
            StreamReader reader = null; 
            try
            {
                reader = new StreamReader(path);
                // The serializer is built from the list's runtime type, so the file root is a list
                // of Interface elements and must match on save and load.
                XmlSerializer serializer = new XmlSerializer(_history.GetType());
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are ignored and no resolver is set, so the file cannot pull in external
                // entities or documents while being read.
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;
                // The list is replaced only after a full parse; on any failure the previous
                // history stays in place.
                _history = (List<Interface>)serializer.Deserialize(XmlReader.Create(reader, settings));
                reader.Close();
            }
            catch (Exception)
            {
                // Any error, including a missing file, lands here and is reported as false rather
                // than thrown.
                if (reader != null)
                {
                    reader.Close();
                }
                return false;
            }
            return true;            
        }
        
        /// <summary>
        /// Saves the history to the specified path.
        /// </summary>
        /// <param name="path">the path to save.</param>
        /// <returns>true if the file was successfull.</returns>
        public bool save(String path)
        {
            StreamWriter writer = null;
            try
            {
                // StreamWriter overwrites an existing file at this path.
                writer = new StreamWriter(path);
                XmlSerializer serializer = new XmlSerializer(_history.GetType());
                serializer.Serialize(writer, _history);
                writer.Close();
            }
            catch (Exception)
            {
                if (writer != null)
                {
                    writer.Close();
                } 
                // Like load, a failed save closes the file and returns false to the caller.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Retrievies the data to the special interface from the history.
        /// </summary>
        /// <param name="interfaceName">The special interface's name.</param>
        /// <returns>The interface data if there is data available. Otherwise null is returned</returns>
        public Interface getInterface(String interfaceName)
        {
            foreach (Interface i in _history)
            {
                // Ordinal, case-insensitive match: "GSM" and "gsm" name the same record. Throws if
                // a stored record has a null name.
                if (i.InterfaceName.Equals(interfaceName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }            
            }
            return null;
        }

        /// <summary>
        /// Adds a new interface to the history, if it is not already in the history.
        /// </summary>
        /// <param name="newInterface">The interface to add to the history.</param>
        public void addInterface(Interface newInterface)
        {
            // Keeps names unique; a second record with an existing name is dropped, not merged.
            if (getInterface(newInterface.InterfaceName) == null)
            {
                _history.Add(newInterface);
            }
        }
        /// <summary>
        /// Adds a new interface to the history, if it is not already in the history.
        /// </summary>
        /// <param name="interfaceName">The interface to add to the history.</param>
        public void addInterface(String interfaceName)
        {
            if (getInterface(interfaceName) == null)
            {
                _history.Add(new Interface( interfaceName ));
            }
        }

        public IEnumerator<Interface> GetEnumerator()
        {
            return _history.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _history.GetEnumerator();
        }
    }
}
