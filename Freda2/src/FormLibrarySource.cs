/*
 * Lets the user add books to FredaLibrary from a folder, an OPDS catalog, a single file path or a
 * single URL, plus a hidden button that adds test books. Each source handler shows the grey
 * screen, hides this form, runs a child dialog and, on OK, reads the dialog's fields and calls a
 * FredaLibrary add method before closing. The menu items forward to the same button handlers.
 * Closing re-shows the form given to the constructor, and openBookIdWhenDone hands back the id of
 * a single added book, or stays empty.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Freda2
{
    public partial class FormLibrarySource : Form
    {
        /// <summary>
        /// f must not be null, because the Closed handler calls Show on it.
        /// </summary>
        public FormLibrarySource(Form f)
        {
            returnTo = f;
            InitializeComponent();
            this.openBookIdWhenDone = "";
        }

        /// <summary>
        /// Clears the result so the caller sees an empty id unless a handler sets one.
        /// </summary>
        private void FormLibrarySource_Load(object sender, EventArgs e)
        {
            openBookIdWhenDone = "";
        }

        private void buttonTestBooks_Click(object sender, EventArgs e)
        {
            try
            {
                // The finally block restores the cursor even when AddTestBooks throws, but the
                // exception then leaves the method before Close runs.
                Cursor.Current = Cursors.WaitCursor;
                FredaLibrary.AddTestBooks();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            this.Close();
        }

        private void buttonFolder_Click(object sender, EventArgs e)
        {
            FormLibraryAddFolder f = new FormLibraryAddFolder(this);
            // The folder dialog starts at the file system root, for example "\" where the
            // separator is a backslash.
            f.rootFolder = Path.DirectorySeparatorChar.ToString();
            f.labelFolder.Text = null;
            Program.GreyScreen.Show();
            this.Hide();

            // On cancel or an empty folder name nothing is added, but the form still closes below.
            if (f.ShowDialog() == DialogResult.OK)
            {
                string folderName = f.labelFolder.Text;
                bool recurseSubfolders = f.checkBoxAddSubfolders.Checked;
                bool authorIsFolder = f.checkBoxFolderIsAuthor.Checked;

                if (folderName != null && folderName != "")
                {
                    try
                    {
                        Program.GreyScreen.Show();
                        Cursor.Current = Cursors.WaitCursor;
                        FredaLibrary.AddFolder(folderName, recurseSubfolders, authorIsFolder, "file://" + folderName);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        Cursor.Current = Cursors.Default;
                        Program.GreyScreen.Hide();
                    }
                }
            }

            this.Close();
        }

        private void buttonOpdsCatalog_Click(object sender, EventArgs e)
        {
            // The permission question is asked only when the promptbeforenetworkaccess setting is
            // true. If the user declines, the method returns without closing, so this form stays
            // open.
            if ((bool)Program.Control.GetSettingValue("promptbeforenetworkaccess") == false ||
                Program.Display.AskPermissionToAccessNetwork("open catalog"))
            {
                FormChooseOPDS f = new FormChooseOPDS(this);
                f.comboBoxURI.Text = (string)Program.Control.GetSettingValue("defaultopdscatalog");
                Program.GreyScreen.Show();
                this.Hide();

                if (f.ShowDialog() == DialogResult.OK)
                {
                    OPDSCatalog catalog = f.catalog;
                    string catalogURI = f.comboBoxURI.Text;

                    // The catalog is added only when the URI is non-empty and the catalog has at
                    // least one entry.
                    if (catalogURI != null && catalogURI != "" && catalog != null && catalog.entries != null && catalog.entries.Count != 0)
                    {
                        FredaLibrary.AddOpdsCatalog(catalog, catalogURI);
                    }

                    // When the dialog asked to open the result and the catalog has exactly one
                    // entry, that entry's id is handed back so the caller can open it.
                    if (f.openWhenDone && catalog.entries != null && catalog.entries.Count == 1)
                    {
                        this.openBookIdWhenDone = catalog.entries[0].id;
                    }
                }

                this.Close();
            }
        }

        private void buttonFile_Click(object sender, EventArgs e)
        {
            FormChooseURI f = new FormChooseURI(this);
            f.labelName.Text = "File to open";
            f.labelDocString.Text = "Enter the full path to the book you want to open, for instance '\\My Documents\\My New Book.epub'";
            f.validation = FormChooseURI.ValidationType.Path;
            Program.GreyScreen.Show();
            this.Hide();

            if (f.ShowDialog() == DialogResult.OK)
            {
                string long_fileName = f.textBoxURI.Text;

                // For a missing file, a message is shown and nothing is added. The form still
                // closes.
                if (long_fileName != null && long_fileName != "" &&
                    File.Exists(long_fileName))
                {
                    string short_fileName = Path.GetFileNameWithoutExtension(long_fileName);
                    string fileExtension = Path.GetExtension(long_fileName);

                    string fn_id = "file://" + long_fileName;
                    string accessURI = fn_id;

                    string coverGraphic = "";

                    string title = short_fileName;
                    string author = "(unknown)";
                    string series = "(unknown)";
                    string source = long_fileName;
                    string language = "(unknown)";
                    string metadata = "";

                    FredaLibrary.Add(fn_id, accessURI, coverGraphic, title, author, series,
                                source, language, metadata);
                    this.openBookIdWhenDone = fn_id;
                }
                else
                {
                    Program.Display.ShowMessageBox("File name '" + long_fileName + "' could not be found");
                }
            }

            this.Close();
        }

        private void buttonURL_Click(object sender, EventArgs e)
        {
            // This uses the same network permission gate as the catalog handler. If the user
            // declines, the form is left open.
            if ((bool)Program.Control.GetSettingValue("promptbeforenetworkaccess") == false ||
                Program.Display.AskPermissionToAccessNetwork("open URL"))
            {
                FormChooseURI f = new FormChooseURI(this);
                f.labelName.Text = "URL to open";
                f.labelDocString.Text = "Enter the full URL for the book you want to open, for instance 'http://mylibrary.com/ebook1.epub'";
                f.validation = FormChooseURI.ValidationType.URI;
                Program.GreyScreen.Show();
                this.Hide();

                if (f.ShowDialog() == DialogResult.OK)
                {
                    string URL = f.textBoxURI.Text;
                    Uri URI = new Uri(URL);

                    if (URL != null && URL != "")
                    {
                        string fn_id = URL;
                        string coverGraphic = "";

                        string title = Path.GetFileNameWithoutExtension(URI.LocalPath);

                        string author = "(unknown)";
                        string series = "(unknown)";
                        string source = URL;
                        string language = "(unknown)";
                        string metadata = "";

                        // The URL itself serves as both the book id and its access URI.
                        FredaLibrary.Add(fn_id, URL, coverGraphic, title, author, series, source,
                                    language, metadata);
                        this.openBookIdWhenDone = fn_id;
                    }
                    else
                    {
                        Program.Display.ShowMessageBox("URI appears to be empty.");
                    }
                }

                this.Close();
            }
        }

        /// <summary>
        /// The menu items forward to the button handlers, so both routes behave the same.
        /// </summary>
        private void menuItemAddFolder_Click(object sender, EventArgs e)
        {
            buttonFolder_Click(sender, e);
        }

        private void menuItemAddOpdsCatalog_Click(object sender, EventArgs e)
        {
            buttonOpdsCatalog_Click(sender, e);
        }

        private void menuItemAddFile_Click(object sender, EventArgs e)
        {
            buttonFile_Click(sender, e);
        }

        private void menuItemAddURL_Click(object sender, EventArgs e)
        {
            buttonURL_Click(sender, e);
        }

        #region Dismiss

        /// <summary>
        /// Closing raises Closed, which shows returnTo again.
        /// </summary>
        private void Dismiss(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion

        #region Open/Close Events

        /// <summary>
        /// Hides the grey screen that the handlers show before their dialogs whenever this form
        /// becomes active.
        /// </summary>
        private void FormLibrarySource_Activated(object sender, EventArgs e)
        {
            Program.GreyScreen.Hide();
        }

        /// <summary>
        /// Returns control to the form that opened this one, which can then read
        /// openBookIdWhenDone.
        /// </summary>
        private void FormLibrarySource_Closed(object sender, EventArgs e)
        {
            returnTo.Show();
        }

        #endregion
    }
}
