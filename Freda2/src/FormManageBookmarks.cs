/*
 * Shows each bookmark as one list line built from its chapter, word and annotation, and hands the
 * chosen Bookmark back in selectedBookmark with DialogResult OK. Rows are added in the same order
 * as _mBookmarks.items, so a row's index is also its bookmark's index. Cancel leaves
 * selectedBookmark null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Freda2
{
    // Lists the book's bookmarks in reading order; the one chosen is the one to go to.
    public class FormManageBookmarks : Form
    {
        public Bookmark selectedBookmark;

        private Form returnTo;
        private Bookmarks _mBookmarks;

        private MainMenu mainMenu1;
        private MenuItem menuItemGoTo;
        private MenuItem menuItemCancel;
        public ListBox listBoxBookmarks;

        public FormManageBookmarks(Form f, Bookmarks bookmarks)
        {
            returnTo = f;
            _mBookmarks = bookmarks;
            selectedBookmark = null;
            InitializeComponent();

            foreach (Bookmark bm in _mBookmarks.items)
            {
                // Chapters are shown counting from 1, so a bookmark with wr.c 0 reads "Ch. 1:
                // word".
                string text = "Ch. " + (bm.wr.c + 1).ToString() + ": " + bm.word;
                // The annotation is appended only when it is not empty, as in "Ch. 3: storm - read
                // again".
                if (bm.annotation != null && bm.annotation != "")
                {
                    text += " - " + bm.annotation;
                }
                listBoxBookmarks.Items.Add(text);
            }
        }

        private void menuItemGoTo_Click(object sender, EventArgs e)
        {
            // With no row chosen, Go to and double-click do nothing and the form stays open.
            if (listBoxBookmarks.SelectedIndex != -1)
            {
                selectedBookmark = _mBookmarks.items[listBoxBookmarks.SelectedIndex];
                this.DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void FormManageBookmarks_Closed(object sender, EventArgs e)
        {
            returnTo.Show();
        }

        private void FormManageBookmarks_Activated(object sender, EventArgs e)
        {
            Program.GreyScreen.Hide();
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.menuItemGoTo = new MenuItem();
            this.menuItemCancel = new MenuItem();
            this.listBoxBookmarks = new ListBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemGoTo);
            this.mainMenu1.MenuItems.Add(this.menuItemCancel);
            // 
            // menuItemGoTo
            // 
            this.menuItemGoTo.Text = "Go to";
            this.menuItemGoTo.Click += new EventHandler(this.menuItemGoTo_Click);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new EventHandler(this.menuItemCancel_Click);
            // 
            // listBoxBookmarks
            // 
            this.listBoxBookmarks.Dock = DockStyle.Fill;
            this.listBoxBookmarks.Font = new Font("Tahoma", 14F, FontStyle.Regular);
            this.listBoxBookmarks.Name = "listBoxBookmarks";
            this.listBoxBookmarks.DoubleClick += new EventHandler(this.menuItemGoTo_Click);
            // 
            // FormManageBookmarks
            // 
            this.BackColor = Color.White;
            this.ClientSize = new Size(480, 800);
            this.Controls.Add(this.listBoxBookmarks);
            this.Menu = this.mainMenu1;
            this.WindowState = FormWindowState.Maximized;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(0, 0);
            this.Name = "FormManageBookmarks";
            this.Text = "Bookmarks";
            this.Activated += new EventHandler(this.FormManageBookmarks_Activated);
            this.Closed += new EventHandler(this.FormManageBookmarks_Closed);
            this.ResumeLayout(false);
        }
    }
}
