// Stands in for MAPIdotnet, the device's MAPI message store (not served as a package). The stores,
// their folders and messages are read from an XML file of this machine, named by the environment
// variable MAPI_STORE_FILE (default: MessageStore.xml beside the program):
//
//   <stores>
//     <store name="SMS" receive="Inbox" sent="Sent Items" outbox="Outbox">
//       <folder name="Inbox">
//         <message from="+4917012345" time="2024-05-01T10:00:00" subject="Hello" />
//       </folder>
//       <folder name="Sent Items">
//         <message time="2024-05-01T10:05:00" subject="Hi"><to>+4917012345</to></message>
//       </folder>
//     </store>
//   </stores>
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MAPIdotnet
{
    /// <summary>
    /// Serves message stores from the XML file, which is parsed anew on each read of MessageStores,
    /// so objects from one read don't reflect later edits of the file. A folder ID carries only a
    /// folder name, which OpenFolder matches against the store's folder elements, throwing
    /// IOException when none matches. Each opened Folder keeps a cursor: GetNextMessages(2) on
    /// three messages gives two, then one, then none. LocalDeliveryTime and Subject stay at their
    /// defaults until PopulateProperties is called with their flags.
    /// </summary>
    [Flags]
    public enum EMessageProperties
    {
        MESSAGE_INT_PROPERTIES = 1,
        MESSAGE_LOCALTIME_PROPERTIES = 2,
        MESSAGE_SUBJECT_PROPERY = 4
    }

    public interface IMAPIFolderID
    {
    }

    public interface IMAPIContact
    {
        string FullAddress { get; }
    }

    public interface IMAPIMessage
    {
        void PopulateProperties(EMessageProperties properties);
        IMAPIContact Sender { get; }
        IMAPIContact[] Recipients { get; }
        DateTime LocalDeliveryTime { get; }
        string Subject { get; }
    }

    public interface IMAPIFolder
    {
        string DisplayName { get; }
        int NumSubItems { get; }
        IMAPIMessage[] GetNextMessages(int count);
    }

    public interface IMAPIMsgStore
    {
        string DisplayName { get; }
        IMAPIFolderID ReceiveFolder { get; }
        IMAPIFolderID SentMailFolder { get; }
        IMAPIFolderID OutboxFolder { get; }
        IMAPIFolder OpenFolder(IMAPIFolderID id);
    }

    public class MAPI
    {
        public static string StoreFile
        {
            get
            {
                return Environment.GetEnvironmentVariable("MAPI_STORE_FILE")
                    ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MessageStore.xml");
            }
        }

        // Read anew at each call, as the device's stores are.
        public IMAPIMsgStore[] MessageStores
        {
            get { return XDocument.Load(StoreFile).Root.Elements("store").Select(s => (IMAPIMsgStore)new MsgStore(s)).ToArray(); }
        }

        class FolderID : IMAPIFolderID
        {
            public readonly string Name;
            public FolderID(string name) { Name = name; }
        }

        class MsgStore : IMAPIMsgStore
        {
            readonly XElement store;
            public MsgStore(XElement store) { this.store = store; }
            public string DisplayName { get { return (string)store.Attribute("name"); } }
            public IMAPIFolderID ReceiveFolder { get { return new FolderID((string)store.Attribute("receive")); } }
            public IMAPIFolderID SentMailFolder { get { return new FolderID((string)store.Attribute("sent")); } }
            public IMAPIFolderID OutboxFolder { get { return new FolderID((string)store.Attribute("outbox")); } }

            public IMAPIFolder OpenFolder(IMAPIFolderID id)
            {
                var name = ((FolderID)id).Name;
                var folder = store.Elements("folder").FirstOrDefault(f => (string)f.Attribute("name") == name);
                if (folder == null)
                    throw new IOException("The folder '" + name + "' of the store '" + DisplayName + "' can't be opened");
                return new Folder(folder);
            }
        }

        class Folder : IMAPIFolder
        {
            readonly XElement[] messages;
            int next;
            public Folder(XElement folder)
            {
                DisplayName = (string)folder.Attribute("name");
                messages = folder.Elements("message").ToArray();
            }
            public string DisplayName { get; private set; }
            public int NumSubItems { get { return messages.Length; } }

            public IMAPIMessage[] GetNextMessages(int count)
            {
                var result = messages.Skip(next).Take(count).Select(m => (IMAPIMessage)new Message(m)).ToArray();
                next += result.Length;
                return result;
            }
        }

        class Contact : IMAPIContact
        {
            public Contact(string address) { FullAddress = address; }
            public string FullAddress { get; private set; }
        }

        class Message : IMAPIMessage
        {
            readonly XElement message;
            public Message(XElement message) { this.message = message; }
            public IMAPIContact Sender { get { return new Contact((string)message.Attribute("from")); } }
            public IMAPIContact[] Recipients { get { return message.Elements("to").Select(t => (IMAPIContact)new Contact(t.Value)).ToArray(); } }
            public DateTime LocalDeliveryTime { get; private set; }
            public string Subject { get; private set; }

            // A property the store can't read makes the whole call fail, as on the device.
            public void PopulateProperties(EMessageProperties properties)
            {
                try
                {
                    if ((properties & EMessageProperties.MESSAGE_LOCALTIME_PROPERTIES) != 0)
                        LocalDeliveryTime = DateTime.Parse((string)message.Attribute("time"), CultureInfo.InvariantCulture);
                    if ((properties & EMessageProperties.MESSAGE_SUBJECT_PROPERY) != 0)
                        Subject = (string)message.Attribute("subject") ?? "";
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException("The message properties can't be read", e);
                }
            }
        }
    }
}
