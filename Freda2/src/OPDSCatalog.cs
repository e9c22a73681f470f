/*
 * Reads an Atom-based OPDS catalog from a local path or an http URL into a catalog title and a
 * flat list of OPDSEntry objects. A single forward pass with XmlReader tracks three things: the
 * entry being built (item), the latest entry title, and whether the reader is inside an author
 * element. An entry is added to the list when its closing tag is seen. Catalog-level navigation
 * and epub links become entries of their own as they are met, so the list keeps document order.
 * Relative hrefs are made absolute against the catalog URL when that URL starts with http.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace Freda2
{
    /// <summary>
    /// Holds the result of one parse; its public fields are filled only by Load, which only the
    /// path constructor calls.
    /// </summary>
    public class OPDSCatalog
    {
        /// <summary>
        /// catalog title (if any)
        /// </summary>
        public string catalogTitle;
        /// <summary>
        /// entries within the catalog file
        /// </summary>
        public List<OPDSEntry> entries;
        /// <summary>
        /// Empty catalog with a blank title and no entries; nothing is read.
        /// </summary>
        public OPDSCatalog()
        {
            catalogTitle = "";
            entries = new List<OPDSEntry>();
        }
        public OPDSCatalog(string filePath)
        {
            catalogTitle = "";
            entries = new List<OPDSEntry>();
            // Load's true/false result is not kept; after a failed read the catalog holds whatever
            // entries were parsed before the error.
            Load(filePath);
        }

        /// <summary>
        /// Parses fileName, which XmlReader.Create takes as a path or URI, appending to entries and
        /// setting catalogTitle; returns true when the whole document was read, and false after
        /// logging any exception, closing the reader in both cases.
        /// </summary>
        private bool Load(String fileName)
        {
            XmlReader reader = null;
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                
                reader = XmlReader.Create(fileName, settings);
                // MoveToContent stops on the root element, and the first Read in the loop moves
                // past it, so the root itself never reaches the switch.
                reader.MoveToContent();
                // item is non-null only between an entry start tag and its end tag; the branches
                // below use this to tell entry-level elements from catalog-level ones.
                OPDSEntry item = null;
                // The entry's title is held here rather than in item.title and is copied only when
                // a usable link is met. A title that comes after the links is therefore not
                // attached, and an entry with no usable link keeps an empty title.
                string title = "";
                // Set by any author start tag, inside or outside an entry, and cleared by its end
                // tag; name elements count only while it is set.
                bool inAuthorElement = false;
                // ReadElementString leaves the reader on the node after the element, which the
                // loop must then take as it is rather than read past.
                bool onNextNode = false;
                while (onNextNode || reader.Read())
                {
                    onNextNode = false;
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name == "entry")
                            {
                                // A new entry start replaces item and clears the title, so a title
                                // from an earlier entry cannot leak into this one.
                                item = new OPDSEntry();
                                item.author = "";
                                title = "";
                            }
                            else if (item != null && reader.Name == "title")
                            {
                                try
                                {
                                    title = reader.ReadElementString();
                                    onNextNode = true;
                                }
                                catch(Exception)
                                {
                                    // A failed read marks the value as [-] instead of ending the
                                    // load; language, content, summary and author use the same
                                    // fallback.
                                    title = "[-]";
                                }
                            }
                            else if (item == null && reader.Name == "title")
                            {
                                string t = reader.ReadElementString();
                                onNextNode = true;
                                // Only the first non-empty catalog-level title is kept; a later
                                // title outside any entry leaves it in place.
                                if(catalogTitle == "")
                                {
                                    catalogTitle = t;
                                }
                            }                            
                            else if (item != null && reader.Name.Contains("language"))
                            {
                                try
                                {
                                    // Contains rather than equality lets a prefixed name such as
                                    // dc:language match.
                                    item.language = reader.ReadElementString();
                                    onNextNode = true;
                                }
                                catch (Exception)
                                {
                                    item.language = "[-]";
                                }
                            }
                            else if(item != null && reader.Name == "content")
                            {
                                try
                                {
                                    item.content = reader.ReadElementString();
                                    onNextNode = true;
                                }
                                catch (Exception)
                                {
                                    item.content = "[-]";
                                }
                            }
                            else if (item != null && reader.Name == "summary")
                            {
                                try
                                {
                                    item.summary = reader.ReadElementString();
                                    onNextNode = true;
                                }
                                catch (Exception)
                                {
                                    item.summary = "[-]";
                                }
                            }
                            else if (item != null && reader.Name == "id")
                            {
                                // Unlike the other fields, this read has no local fallback, so an
                                // exception here goes to the outer catch and ends the whole load.
                                item.id = reader.ReadElementString();
                                onNextNode = true;
                            }
                            else if (item != null && reader.Name == "link")
                            {
                                // Missing attributes come back as null; a link without a type
                                // counts as one with an empty type.
                                string type = reader.GetAttribute("type") ?? "";
                                string href = reader.GetAttribute("href");
                                string relAttribute = reader.GetAttribute("rel");
                                // A navigation link sets href only while no book link has been
                                // taken, so a later navigation link does not replace a book link
                                // found earlier.
                                if (type.Contains("application/atom+xml") && !item.isBookHref)
                                {
                                    item.title = title;
                                    item.href = href;
                                    item.isBookHref = false;
                                }
                                else if (type == "application/epub+zip" && relAttribute == "http://opds-spec.org/acquisition")
                                {
                                    if (fileName.StartsWith("http") && !href.StartsWith("http"))
                                    {
                                        Uri newURI = new Uri(new Uri(fileName), href);
                                        href = newURI.ToString();
                                    }
                                    // This branch does not check isBookHref, so a proper
                                    // acquisition link replaces a navigation link or a guessed
                                    // epub link met earlier in the same entry.
                                    item.title = title;
                                    item.href = href;
                                    item.isBookHref = true;
                                }
                                else if (type.Contains("image") && relAttribute == "http://opds-spec.org/thumbnail")
                                {
                                    // The thumbnail is stored on its own and leaves href, title
                                    // and isBookHref unchanged.
                                    item.thumbnailHref = href;
                                }
                                else if ((href.EndsWith(".epub") || type.Contains("epub")) && !item.isBookHref)
                                { //pseudo-OPDS catalog where no rel="http://opds-spec.org/acquisition" attribute is specified.
                                    if (fileName.StartsWith("http") && !href.StartsWith("http"))
                                    {
                                        Uri newURI = new Uri(new Uri(fileName), href);
                                        href = newURI.ToString();
                                    }
                                    item.href = href;
                                    // The title is wrapped to mark a guessed book link; e.g. Emma
                                    // becomes [?Emma].
                                    item.title = "[?" + title + "]";
                                    item.isBookHref = true;
                                }
                            }
                            else if (item == null && reader.Name == "link")
                            {
                                // Catalog-level links become entries at once, placed before or
                                // between the regular entries in document order; links lacking a
                                // non-empty href or title attribute are skipped.
                                string type = reader.GetAttribute("type") ?? "";
                                string href = reader.GetAttribute("href");
                                string relAttribute = reader.GetAttribute("rel");
                                string hrefTitle = reader.GetAttribute("title");

                                if(type.Contains("application/atom+xml"))
                                {
                                    //global link
                                    if (href != null && href != "" && hrefTitle != null && hrefTitle != "")
                                    {
                                        if (fileName.StartsWith("http") && !href.StartsWith("http"))
                                        {
                                            Uri newURI = new Uri(new Uri(fileName), href);
                                            href = newURI.ToString();
                                        }

                                        OPDSEntry result = new OPDSEntry();
                                        result.href = href;
                                        // rel is copied into both rel and content, so these link
                                        // entries carry the relation in content rather than text;
                                        // e.g. a title attribute of Popular gives [Link: Popular].
                                        result.title = "[Link: " + hrefTitle + "]";
                                        result.isBookHref = false;
                                        result.rel = relAttribute;
                                        result.content = relAttribute;
                                        entries.Add(result);
                                    }
                                }
                                else if (href != null && href != "" && href.EndsWith(".epub") &&
                                    hrefTitle != null && hrefTitle != "")
                                {
                                    if (fileName.StartsWith("http") && !href.StartsWith("http"))
                                    {
                                        Uri newURI = new Uri(new Uri(fileName), href);
                                        href = newURI.ToString();
                                    }
                                    OPDSEntry result = new OPDSEntry();
                                    result.href = href;
                                    // A catalog-level epub link becomes a book entry marked with
                                    // [?? ] to show it came from outside any entry.
                                    result.title = "[?? " + hrefTitle + "]";
                                    result.isBookHref = true;
                                    result.rel = relAttribute;
                                    result.content = relAttribute;
                                    entries.Add(result);
                                }
                            }        
                            else if(reader.Name=="author")
                            {
                                // author is tested only after the link branches, and none of them
                                // match it, so it is reached both in entries and at catalog level.
                                inAuthorElement = true;
                            }
                            else if (reader.Name == "name")
                            {
                                if (inAuthorElement && item != null)
                                {
                                    try
                                    {
                                        //we can have several <author> elements.  <name> elements repeated within the same author element are allowed.
                                        if (item.author == null || item.author == "")
                                        {
                                            item.author = reader.ReadElementString();
                                        }
                                        else
                                        {
                                            // Each further name is appended after a comma, across
                                            // one or several author elements; e.g. names A then B
                                            // give A, B.
                                            item.author = item.author + ", " + reader.ReadElementString();
                                        }
                                        onNextNode = true;
                                    }
                                    catch (Exception)
                                    {
                                        item.author = "[-]";
                                    }
                                }
                            }
                            break;          
                        case XmlNodeType.EndElement:
                            // The entry is added only at its end tag, after all its child elements
                            // have been read; resetting item makes following elements count as
                            // catalog-level.
                            if (reader.Name == "entry" && item != null)
                            {
                                entries.Add(item);
                                item = null;
                            }
                            else if (reader.Name == "author")
                            {
                                inAuthorElement = false;
                            }
                            break;
                        // Text and CDATA nodes are ignored here, since element text is taken only
                        // through ReadElementString in the branches above.
                        case XmlNodeType.CDATA:
                            break;
                        case XmlNodeType.Text:
                            break;
                    }
                }
                // Any exception while reading, including from Uri resolution or the id read, jumps
                // to the catch below; entries added before that point stay in the list.
                reader.Close();
                return true;
            }
            catch (Exception e)
            {
                Program.LogMessage("OPDSCatalog.Load failed to load file " + fileName, e);
                if (reader != null)
                {
                    reader.Close();
                }
                return false;
            }
        }
    }
    /// <summary>
    /// One catalog item, either from an entry element or from a catalog-level link; isBookHref
    /// separates final books from links to further catalogs.
    /// </summary>
    public class OPDSEntry
    {
        /// <summary>
        /// dc:title element
        /// </summary>
        public String title;
        /// <summary>
        /// dc:creator element
        /// </summary>
        public String author;
        /// <summary>
        /// href attribute for searching on atom:entry element
        /// </summary>
        public String href;       
        /// <summary>
        /// rel attribute
        /// </summary>
        public String rel;        
        /// <summary>
        /// dc:language element
        /// </summary>
        public String language;
        /// <summary>
        /// dc:summary element
        /// </summary>
        public String summary;
        /// <summary>
        /// dc:content element
        /// </summary>
        public String content;
        /// <summary>
        /// any <link> to a thumbnail
        /// </summary>
        public String thumbnailHref;
        /// <summary>
        /// dc:id element
        /// </summary>        
        public String id;
        /// <summary>
        /// the href attribute was on a final book instead of a catalog that points to a set of more specific catalogs
        /// </summary>
        public bool isBookHref;

        /// <summary>
        /// Every string starts empty rather than null, so fields an entry never set can still be
        /// compared or concatenated; rel stays empty for entries built from entry elements, since
        /// only catalog-level links set it.
        /// </summary>
        public OPDSEntry()
        {
            title = "";
            author = "";
            href = "";
            rel = "";
            summary = "";
            language = "";
            content = "";
            thumbnailHref = "";
            id = "";
            isBookHref = false;
        }
    }
}
