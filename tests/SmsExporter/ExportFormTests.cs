/*
 * Tests ExportForm's private static Export end to end. Export builds an XML message store, points
 * MAPI_STORE_FILE at it, writes SMS.xml in the test directory, and the test reads the result back
 * as "type address text" strings. A WinForms timer answers every message box the export shows and
 * records its title and text in boxes, so the blocking call can return. Dispose clears the
 * environment variable so no later test reads this store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using SmsExporter;
using Xunit;

namespace Tests.SmsExporter
{
    // Runs ExportForm's own export on a message store file (MAPI_STORE_FILE) the test makes.
    public class ExportFormTests : IDisposable
    {
        /// <summary>
        /// {0} fills the inbox and {1} the sent folder.
        /// </summary>
        const string Folders = "<folder name='Inbox'>{0}</folder><folder name='Sent Items'>{1}</folder>";
        /// <summary>
        /// Of these four, the one with an unparsable time is expected to be left out, and the one
        /// without a sender is written with an empty address.
        /// </summary>
        const string Received =
            "<message from='+4911' time='2024-05-01T10:00:00' subject='Hello &amp; welcome' />" +
            "<message from='+4922' time='not a time' subject='unreadable' />" +
            "<message time='2024-05-02T11:30:00' subject='no sender' />" +
            "<message from='+4933' time='2024-05-03T12:00:00' subject='third' />";
        /// <summary>
        /// The first message has two recipients, but the export is expected to keep only the first.
        /// </summary>
        const string Sent =
            "<message time='2024-05-01T10:05:00' subject='Hi'><to>+4911</to><to>+4999</to></message>" +
            "<message time='2024-05-02T11:35:00' subject='Yes'><to>+4922</to></message>";
        readonly string dir = Path.Combine(Path.GetTempPath(), "sms-" + Guid.NewGuid().ToString("N"));
        readonly List<string> boxes = new List<string>();
        readonly Timer answerer = new Timer { Interval = 50 };

        public ExportFormTests()
        {
            Directory.CreateDirectory(dir);
            answerer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                // Skips a box that has already been answered but is still visible, so each box is
                // recorded once.
                if (box == null || box.DialogResult == DialogResult.OK) return;
                boxes.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                // Setting DialogResult ends the modal box and lets Export go on.
                box.DialogResult = DialogResult.OK;
            };
        }

        public void Dispose()
        {
            answerer.Dispose();
            Environment.SetEnvironmentVariable("MAPI_STORE_FILE", null);
            Directory.Delete(dir, true);
        }

        // Exports the stores to SMS.xml and returns (type, address, text) of each message written.
        string[] Export(string stores)
        {
            var store = Path.Combine(dir, "store.xml");
            File.WriteAllText(store, "<stores>" + stores + "</stores>");
            Environment.SetEnvironmentVariable("MAPI_STORE_FILE", store);
            // Started before Export because Export blocks on its message boxes.
            answerer.Start();
            typeof(ExportForm).GetMethod("Export", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { Path.Combine(dir, "SMS.xml") });
            // Every exported message has to carry type, address and text children.
            return XDocument.Load(Path.Combine(dir, "SMS.xml")).Root.Elements("message")
                .Select(m => m.Element("type").Value + " " + m.Element("address").Value + " " + m.Element("text").Value).ToArray();
        }

        [Fact]
        public void ExportWritesTheSmsStoreAndShowsTheCount()
        {
            var exportFile = typeof(ExportForm).GetField("ExportFileName", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(Path.Combine(Path.GetDirectoryName(typeof(ExportForm).Assembly.Location), "SMS.xml"), exportFile);
            // Only the store named SMS is exported; its Outbox message is written with type Sent.
            // That gives 3 received, 2 sent and 1 outbox message, 6 in all.
            var messages = Export(
                "<store name='ActiveSync' receive='Inbox' sent='Sent Items' outbox='Outbox'>" + string.Format(Folders, Received, Sent) + "<folder name='Outbox' /></store>" +
                "<store name='SMS' receive='Inbox' sent='Sent Items' outbox='Outbox'>" + string.Format(Folders, Received, Sent) +
                "<folder name='Outbox'><message time='2024-05-04T08:00:00' subject='Pending'><to>+4944</to></message></folder></store>");
            Assert.Equal(new[] { "Received +4911 Hello & welcome", "Received  no sender", "Received +4933 third", "Sent +4911 Hi", "Sent +4922 Yes", "Sent +4944 Pending" }, messages);
            // The time is written exactly as it stands in the store.
            Assert.Equal("2024-05-01T10:00:00", XDocument.Load(Path.Combine(dir, "SMS.xml")).Root.Element("message").Element("time").Value);
            Assert.Equal(new[] { "SMS Exporter: Exported 6 messages to " + Path.Combine(dir, "SMS.xml") }, boxes);
        }

        [Fact]
        public void AStoreThatCantBeReadEndsInTheErrorAndTheFileIsClosed()
        {
            // This store has no Outbox folder: the 5 messages before it are written, and SMS.xml
            // still loads, so the file was closed despite the error.
            var messages = Export("<store name='SMS' receive='Inbox' sent='Sent Items' outbox='Outbox'>" + string.Format(Folders, Received, Sent) + "</store>");
            Assert.Equal(5, messages.Length);
            Assert.StartsWith("SMS Exporter: Error Exporting Messages: The folder 'Outbox'", Assert.Single(boxes));
        }
    }
}
