/*
 * Lets the user browse an OPDS catalogue and pick books from it. LoadCatalog builds an OPDSCatalog
 * from a URL or path, keeps it as _mShownCatalog, and fills listBoxEntries with one row per entry
 * in the same order, so a row index is also an entry index. Open (from the menu or a double-click)
 * either loads a sub-catalogue in place or picks one book; Add All picks every book entry. Both
 * picks build a fresh OPDSCatalog in catalog, clear _mCancelButtonClicked and close. The Closed
 * handler turns that flag into the DialogResult and shows returnTo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Freda2
{
    /// <summary>
    /// Reads an OPDS catalogue from the URL or file named in comboBoxURI and lists its entries.
    /// Opening a sub-catalogue entry reads that catalogue in its place. On OK, catalog holds the
    /// books to add: every book of the catalogue shown (Add All), or just the selected book (Open
    /// Book, which also sets openWhenDone). comboBoxURI then names the catalogue they came from.
    /// </summary>
    public class FormChooseOPDS : Form
    {
        /// <summary>
        /// Null until Open on a book or Add All; Cancel leaves it unchanged.
        /// </summary>
        public OPDSCatalog catalog;
        public bool openWhenDone;
        public Form returnTo;

        /// <summary>
        /// The catalogue now listed; the menu handlers index its entries with the list box's
        /// selection.
        /// </summary>
        private OPDSCatalog _mShownCatalog;
        private bool _mCancelButtonClicked;

        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuItemAddAll;
        private MenuItem menuItemMenu;
        private MenuItem menuItemOpen;
        private MenuItem menuItemCancel;
        public ComboBox comboBoxURI;
        public Button buttonGo;
        public Label labelTitle;
        public ListBox listBoxEntries;

        public FormChooseOPDS(Form f)
        {
            returnTo = f;
            InitializeComponent();
            catalog = null;
            openWhenDone = false;
        }

        private void FormChooseOPDS_Load(object sender, EventArgs e)
        {
            // Starts as cancelled, so closing by any route except Open on a book or Add All gives
            // DialogResult Cancel.
            _mCancelButtonClicked = true;
            // A URI put in comboBoxURI by the caller before showing the form is loaded at once.
            if (comboBoxURI.Text != null && comboBoxURI.Text != "")
            {
                LoadCatalog(comboBoxURI.Text);
            }
        }

        /// <summary>
        /// Reads the catalogue at a URL or file path and lists its entries; sub-catalogues are
        /// marked with "&gt;".
        /// </summary>
        public void LoadCatalog(string uri)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                comboBoxURI.Text = uri;
                // Each URI is added to the drop-down history only once.
                if (!comboBoxURI.Items.Contains(uri))
                {
                    comboBoxURI.Items.Add(uri);
                }
                _mShownCatalog = new OPDSCatalog(uri);
                labelTitle.Text = _mShownCatalog.catalogTitle;
                listBoxEntries.BeginUpdate();
                listBoxEntries.Items.Clear();
                foreach (OPDSEntry entry in _mShownCatalog.entries)
                {
                    if (entry.isBookHref)
                    {
                        listBoxEntries.Items.Add(entry.title + (entry.author != "" ? " - " + entry.author : ""));
                    }
                    else
                    {
                        listBoxEntries.Items.Add("> " + entry.title);
                    }
                }
                listBoxEntries.EndUpdate();
                // An empty catalogue shows "(no entries)" in place of its title.
                if (_mShownCatalog.entries.Count == 0)
                {
                    labelTitle.Text = "(no entries)";
                }
            }
            finally
            {
                // The wait cursor is reset even when reading the catalogue throws; the exception
                // still reaches the caller.
                Cursor.Current = Cursors.Default;
            }
        }

        private void buttonGo_Click(object sender, EventArgs e)
        {
            if (comboBoxURI.Text != null && comboBoxURI.Text != "")
            {
                LoadCatalog(comboBoxURI.Text);
            }
        }

        /// <summary>
        /// A sub-catalogue is opened in this window; a book is chosen and the window closes.
        /// </summary>
        private void menuItemOpen_Click(object sender, EventArgs e)
        {
            int i = listBoxEntries.SelectedIndex;
            // With no catalogue or no valid selection, nothing happens and the form stays open.
            if (_mShownCatalog == null || i < 0 || i >= _mShownCatalog.entries.Count)
            {
                return;
            }
            OPDSEntry entry = _mShownCatalog.entries[i];
            if (!entry.isBookHref)
            {
                string href = entry.href;
                // A relative href is resolved against comboBoxURI.Text, which LoadCatalog set to
                // the catalogue now shown, using the standard Uri rules; that text has to be an
                // absolute URI or path for the base Uri to be built.
                if (!href.Contains("://"))
                {
                    href = new Uri(new Uri(comboBoxURI.Text), href).ToString();
                }
                LoadCatalog(href);
                return;
            }
            // The chosen book goes into a new one-entry catalogue that keeps the shown catalogue's
            // title.
            catalog = new OPDSCatalog();
            catalog.catalogTitle = _mShownCatalog.catalogTitle;
            catalog.entries.Add(entry);
            openWhenDone = true;
            _mCancelButtonClicked = false;
            this.Close();
        }

        private void menuItemAddAll_Click(object sender, EventArgs e)
        {
            if (_mShownCatalog == null)
            {
                return;
            }
            catalog = new OPDSCatalog();
            catalog.catalogTitle = _mShownCatalog.catalogTitle;
            // Sub-catalogue entries are left out, so a catalogue with no books still closes with
            // OK and an empty entry list.
            foreach (OPDSEntry entry in _mShownCatalog.entries)
            {
                if (entry.isBookHref)
                {
                    catalog.entries.Add(entry);
                }
            }
            openWhenDone = false;
            _mCancelButtonClicked = false;
            this.Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            _mCancelButtonClicked = true;
            this.Close();
        }

        private void FormChooseOPDS_Closed(object sender, EventArgs e)
        {
            returnTo.Show();
            if (_mCancelButtonClicked)
            {
                this.DialogResult = DialogResult.Cancel;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        private void FormChooseOPDS_Activated(object sender, EventArgs e)
        {
            Program.GreyScreen.Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.menuItemAddAll = new MenuItem();
            this.menuItemMenu = new MenuItem();
            this.menuItemOpen = new MenuItem();
            this.menuItemCancel = new MenuItem();
            this.comboBoxURI = new ComboBox();
            this.buttonGo = new Button();
            this.labelTitle = new Label();
            this.listBoxEntries = new ListBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemAddAll);
            this.mainMenu1.MenuItems.Add(this.menuItemMenu);
            // 
            // menuItemAddAll
            // 
            this.menuItemAddAll.Text = "Add All";
            this.menuItemAddAll.Click += new EventHandler(this.menuItemAddAll_Click);
            // 
            // menuItemMenu
            // 
            this.menuItemMenu.MenuItems.Add(this.menuItemOpen);
            this.menuItemMenu.MenuItems.Add(this.menuItemCancel);
            this.menuItemMenu.Text = "Menu";
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Text = "Open";
            this.menuItemOpen.Click += new EventHandler(this.menuItemOpen_Click);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new EventHandler(this.menuItemCancel_Click);
            // 
            // comboBoxURI
            // 
            this.comboBoxURI.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBoxURI.DropDownStyle = ComboBoxStyle.DropDown;
            this.comboBoxURI.Font = new Font("Tahoma", 10F, FontStyle.Regular);
            this.comboBoxURI.Location = new Point(3, 3);
            this.comboBoxURI.Name = "comboBoxURI";
            this.comboBoxURI.Size = new Size(194, 24);
            this.comboBoxURI.TabIndex = 0;
            // 
            // buttonGo
            // 
            this.buttonGo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonGo.Location = new Point(200, 3);
            this.buttonGo.Name = "buttonGo";
            this.buttonGo.Size = new Size(37, 24);
            this.buttonGo.TabIndex = 1;
            this.buttonGo.Text = "Go";
            this.buttonGo.Click += new EventHandler(this.buttonGo_Click);
            // 
            // labelTitle
            // 
            this.labelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelTitle.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            this.labelTitle.Location = new Point(3, 30);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(234, 20);
            // 
            // listBoxEntries
            // 
            this.listBoxEntries.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listBoxEntries.Font = new Font("Tahoma", 10F, FontStyle.Regular);
            this.listBoxEntries.Location = new Point(3, 53);
            this.listBoxEntries.Name = "listBoxEntries";
            this.listBoxEntries.Size = new Size(234, 212);
            this.listBoxEntries.TabIndex = 2;
            this.listBoxEntries.DoubleClick += new EventHandler(this.menuItemOpen_Click);
            // 
            // FormChooseOPDS
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = Color.LightGray;
            this.ClientSize = new Size(240, 268);
            this.Controls.Add(this.comboBoxURI);
            this.Controls.Add(this.buttonGo);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.listBoxEntries);
            this.Menu = this.mainMenu1;
            this.Name = "FormChooseOPDS";
            this.Text = "Freda";
            this.Load += new EventHandler(this.FormChooseOPDS_Load);
            this.Closed += new EventHandler(this.FormChooseOPDS_Closed);
            this.Activated += new EventHandler(this.FormChooseOPDS_Activated);
            this.ResumeLayout(false);
        }
    }
}
