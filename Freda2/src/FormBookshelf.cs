/*
 * Shows the bookshelf's ids in a BookshelfListBox and reports which one the user picked. Load
 * copies the ids from Bookshelf into _mRows, which the list box displays, so the list is a
 * snapshot taken when the form loads. Changing the selection relabels the Open menu item with the
 * book's title from FredaLibrary. Either menu item then closes the form and shows returnTo,
 * leaving bookId for the caller to read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Freda2
{
    /// <summary>
    /// Lists the bookshelf, most recent first. bookId holds the chosen book once this form
    /// closes, or null when the user dismisses it.
    /// </summary>
    public class FormBookshelf : Form
    {
        public string bookId;
        /// <summary>
        /// The form shown again when this one closes.
        /// </summary>
        public Form returnTo;

        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuItemOpenBook;
        private MenuItem menuItemDismiss;
        public BookshelfListBox bookshelfListBox1;

        /// <summary>
        /// Row i is the shelf entry at index i when the form loaded, most recent first.
        /// </summary>
        private List<string> _mRows;

        public FormBookshelf(Form f)
        {
            returnTo = f;
            InitializeComponent();
        }

        private void FormBookshelf_Load(object sender, EventArgs e)
        {
            bookId = null;
            int screenMin = Math.Min(
                (int)Program.Control.GetSettingValue("screenwidth"),
                (int)Program.Control.GetSettingValue("screenheight")
                );
            bookshelfListBox1.SetFont((string)Program.Control.GetSettingValue("fontname"));
            // The line length is two and a half times the smaller screen side, for example 600 for
            // a 240-pixel width.
            bookshelfListBox1.LineLength = 5 * screenMin / 2;

            _mRows = new List<string>();
            for (int i = 0; i < Bookshelf.numEntries; i++)
            {
                _mRows.Add(Bookshelf.GetId(i));
            }
            bookshelfListBox1.RowsToDisplay = _mRows;
            RefreshLabels();
        }

        private void RefreshLabels()
        {
            int i = bookshelfListBox1.SelectedIndex;
            // With no valid selection the item is disabled, so it cannot return a book id.
            if (_mRows == null || i < 0 || i >= _mRows.Count)
            {
                menuItemOpenBook.Text = "Open Book";
                menuItemOpenBook.Enabled = false;
                return;
            }
            // title starts as the id, so whatever FredaLibrary.Get leaves in it is what the menu
            // shows.
            string uri = "", thumbnail = "", title = _mRows[i], author = "", series = "", source = "", language = "", metadata = "";
            FredaLibrary.Get(_mRows[i], ref uri, ref thumbnail, ref title, ref author, ref series, ref source, ref language, ref metadata);
            menuItemOpenBook.Text = "Open '" + title + "'";
            menuItemOpenBook.Enabled = true;
        }

        private void bookshelfListBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshLabels();
        }

        private void menuItemOpenBook_Click(object sender, EventArgs e)
        {
            int i = bookshelfListBox1.SelectedIndex;
            // With no selection the form still closes, and bookId stays null from Load.
            if (_mRows != null && i >= 0 && i < _mRows.Count)
            {
                bookId = _mRows[i];
            }
            Close();
            returnTo.Show();
        }

        private void menuItemDismiss_Click(object sender, EventArgs e)
        {
            bookId = null;
            Close();
            returnTo.Show();
        }

        private void FormBookshelf_Activated(object sender, EventArgs e)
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
            this.menuItemOpenBook = new MenuItem();
            this.menuItemDismiss = new MenuItem();
            this.bookshelfListBox1 = new BookshelfListBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemOpenBook);
            this.mainMenu1.MenuItems.Add(this.menuItemDismiss);
            // 
            // menuItemOpenBook
            // 
            this.menuItemOpenBook.Text = "Open Book";
            this.menuItemOpenBook.Click += new EventHandler(this.menuItemOpenBook_Click);
            // 
            // menuItemDismiss
            // 
            this.menuItemDismiss.Text = "Dismiss";
            this.menuItemDismiss.Click += new EventHandler(this.menuItemDismiss_Click);
            // 
            // bookshelfListBox1
            // 
            this.bookshelfListBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.bookshelfListBox1.Font = new Font("Tahoma", 8F, FontStyle.Regular);
            this.bookshelfListBox1.Location = new Point(3, 3);
            this.bookshelfListBox1.Name = "bookshelfListBox1";
            this.bookshelfListBox1.Size = new Size(234, 262);
            this.bookshelfListBox1.TabIndex = 0;
            this.bookshelfListBox1.SelectedIndexChanged += new EventHandler(this.bookshelfListBox1_SelectedIndexChanged);
            // 
            // FormBookshelf
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = Color.LightGray;
            this.ClientSize = new Size(240, 268);
            this.Controls.Add(this.bookshelfListBox1);
            this.Menu = this.mainMenu1;
            this.Name = "FormBookshelf";
            this.Text = "Freda";
            this.Load += new EventHandler(this.FormBookshelf_Load);
            this.Activated += new EventHandler(this.FormBookshelf_Activated);
            this.ResumeLayout(false);
        }
    }
}
