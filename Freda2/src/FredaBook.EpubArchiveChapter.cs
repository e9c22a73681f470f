using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Win32;
using System.IO;
using System.Security.Cryptography;
using System.Xml.XPath;
using Ionic.Zip;
using NetZip = System.IO.Compression.GZipStream; //System.IO.Compression
using System.IO.Compression;
using Microsoft.WindowsCE.Forms; // You have to add the reference.
using Microsoft.WindowsMobile.Status;

namespace Freda2
{
    public partial class FredaBook
    {
        /////<summary>
        ///// Load one chapter of the EPUB Archive into the in-memory reader list of chapters
        /////</summary>
        private bool LoadEpubChapterFromArchive(int chapterNumber, string bookId)
        {
            // Tries three lookups in order: the exact chapter name, the name under the OPF folder,
            // then any entry with the same file name. Returns false only when all three miss.
            string bookUri = chapters[chapterNumber].bookUri;

            //Get a local copy of the EPUB (Zip) file
            string localEpubArchiveName = URICache.GetLocalFile(bookUri, URICache.DownloadBehaviour.Immediate);
            //Extract the ChapterName from fullName
            string chapterNameLower = Path.GetFileName(chapters[chapterNumber].chapterName.ToLower(CultureInfo.InvariantCulture));

            // Ensure a temporary directory has been allocated for the BookId
            Program.BookTempFolder(bookId);

            // Read the whole decompressed stream into byte arrays

            chapters[chapterNumber].words = new List<Word>();
            // The lists are reset before the lookup, so even a failed load leaves this chapter
            // with empty words and labels.
            chapters[chapterNumber].labels = new List<FredaLabel>();

            byte[] byteStreamDecompressed = null;
            Int64 streamCrcLength = -1;

            // Have to use Ionic.Zip v1.7 compact framework as the file names contains UTF-8 encoded directory names.
            Ionic.Zip.ZipFile archive = Ionic.Zip.ZipFile.Read(localEpubArchiveName);
            Ionic.Zip.ZipEntry entryExists = archive[chapters[chapterNumber].chapterName];
            // The EPUB file is zipped with a rootfolder, containing mimetype, META-INF, OEBPS or whatever
            // hence the chapter name is also tried relative to the opfFolderName
            if (entryExists == null && (_mOpfFolderName != ""))
            {
                string localEpubChapterName = Path.Combine(_mOpfFolderName, chapters[chapterNumber].chapterName);
                entryExists = archive[localEpubChapterName];
            }
            if (entryExists == null)
            {
                // If the HTML file is not found, it's a fubar ePub and we execute an expensive slow-ass search:
                // We just compare the file name, ignoring case and path. This way we don't assume anything about the structure.
                // The expensive search iterates each file in the entire ZipArchive.
                foreach (Ionic.Zip.ZipEntry cmpEntry in archive.Entries)
                {
                    // The comparison ignores folder and case, and the first matching entry wins. A
                    // file of the same name in another folder may be picked instead.
                    if (Path.GetFileName(cmpEntry.FileName).ToLower(CultureInfo.InvariantCulture).CompareTo(chapterNameLower) == 0)
                    {
                        // Was there a hit? Well, almost...
                        entryExists = cmpEntry;
                        break;
                    }
                }
                if (entryExists == null)
                {
                    // Still no hit? Sigh...
                    Program.LogMessage("Problem reading chapter file in the EPUB archive '" +
                        chapters[chapterNumber].bookUri + "' - could not find '" +
                        chapters[chapterNumber].chapterName + "' using the archive indexer; even using  a brute-force search.");
                    // The archive holds no entry by that name. The caller gets false and no text
                    // is handed to the page builder.
                    archive.Dispose();
                    return false;
                }
            }

            // Retrieve the file name of the entry. 
            string chapterEntryFileName = Path.GetFileName(entryExists.FileName);
            using (Ionic.Crc.CrcCalculatorStream entryReader = entryExists.OpenReader())
            {
                // Read the decompressed stream into the byte array byteStreamDecompressed
                List<byte[]> bigStream = new List<byte[]>();
                List<int> bigStreamSize = new List<int>();
                streamCrcLength = 0;
                while (true)
                {
                    // A fresh buffer is needed for each chunk because every array is kept in
                    // bigStream.
                    byte[] moreStream = new byte[2048];
                    int nRead = entryReader.Read(moreStream, 0, 2048);
                    if (nRead <= 0)
                    {
                        break;
                    }
                    bigStream.Add(moreStream);
                    // Each chunk's real byte count is stored, so the unused tail of a 2048-byte
                    // buffer is never copied.
                    bigStreamSize.Add(nRead);
                    streamCrcLength += nRead;
                }
                // The reader's CRC only covers the bytes read so far, so this check must come
                // after the loop. A mismatch is only logged, and the chapter still loads.
                if (entryReader.Crc != entryExists.Crc)
                {
                    Program.LogMessage("Warning: EPUB file " + bookUri + ":" +
                        string.Format("The Zip Entry failed the CRC Check. (0x{0:X8}!=0x{1:X8})",
                        entryReader.Crc, entryExists.Crc));
                }
                // The total of all reads gives the size. An empty entry gives a zero-length array.
                byteStreamDecompressed = new byte[streamCrcLength];
                int offset = 0;
                for (int i = 0; i < bigStream.Count; i++)
                {
                    for (int j = 0; j < bigStreamSize[i]; j++)
                    {
                        // Each chunk follows the bytes of the chunks before it, as a read may
                        // return fewer than 2048 bytes before the end of the entry.
                        byteStreamDecompressed[offset++] = bigStream[i][j];
                    }
                }
            }
            archive.Dispose();
            // Load the HTML chapter file into the FredaBook.chapters[chapterNumber] instance.
            return LoadHtmlChapterFromByteArray(chapterNumber, byteStreamDecompressed, bookId, true);
        }
    }
}
