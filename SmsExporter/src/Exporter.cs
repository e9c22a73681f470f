using System;
using System.Text;
using System.Xml;

namespace SmsExporter
{
    /// <summary>
    /// Writes the exported messages to an XML file, one message element each, with its type,
    /// address, time and text.
    /// </summary>
    public class Exporter
    {
        public enum MessageType
        {
            Received,
            Sent
        }

        private readonly string mFileName;
        private XmlWriter mWriter;

        public Exporter(string fileName)
        {
            mFileName = fileName;
        }

        public int MessageCount { get; private set; }

        public void StartWriting()
        {
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            mWriter = XmlWriter.Create(mFileName, settings);
            mWriter.WriteStartDocument();
            mWriter.WriteStartElement("messages");
            MessageCount = 0;
        }

        public void AddMessage(string address, DateTime time, string text, MessageType type)
        {
            mWriter.WriteStartElement("message");
            mWriter.WriteElementString("type", type.ToString());
            mWriter.WriteElementString("address", address);
            mWriter.WriteElementString("time", time.ToString("s"));
            mWriter.WriteElementString("text", text);
            mWriter.WriteEndElement();
            MessageCount++;
        }

        /// <summary>
        /// Ends the document and closes the file; does nothing when no file is open.
        /// </summary>
        public void StopWriting()
        {
            if (mWriter == null)
            {
                return;
            }
            mWriter.WriteEndDocument();
            mWriter.Close();
            mWriter = null;
        }
    }
}
