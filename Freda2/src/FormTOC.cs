/*
 * Flattens the nested contents into one list box and keeps _mEntries in the same order, so a
 * selected row index finds its TocEntry. Go to or a double-click turns that entry's href into lbl
 * through Program.Book.HrefToLabel and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Freda2
{
    /// <summary>
    /// The table of contents: the entries with their sub-entries indented under them. Choosing one
    /// gives its label (lbl), resolved against the current chapter.
    /// </summary>
    public class FormTOC : Form
    {
        public FredaLabel lbl;

        private Form returnTo;
        private List<TocEntry> _mEntries;

        private MainMenu mainMenu1;
        private MenuItem menuItemGoTo;
        private MenuItem menuItemCancel;
        public ListBox listBoxToc;

        public FormTOC(Form f, TableOfContents toc)
        {
            returnTo = f;
            lbl = null;
            InitializeComponent();

            _mEntries = new List<TocEntry>();
            AddEntries(toc, "");
        }

        /// <summary>
        /// Works depth-first: each entry is added before its sub-entries, and each level is
        /// indented four more spaces, so A, A.1, B lists as "A", "    A.1", "B". A null contents or
        /// a null entry list adds nothing.
        /// </summary>
        private void AddEntries(TableOfContents toc, string indent)
        {
            if (toc == null || toc.entries == null) return;
            foreach (TocEntry entry in toc.entries)
            {
                _mEntries.Add(entry);
                listBoxToc.Items.Add(indent + entry.text);
                AddEntries(entry.subEntries, indent + "    ");
            }
        }

        private void menuItemGoTo_Click(object sender, EventArgs e)
        {
            // With nothing selected, the dialog stays open and lbl stays null.
            if (listBoxToc.SelectedIndex != -1)
            {
                TocEntry entry = _mEntries[listBoxToc.SelectedIndex];
                lbl = Program.Book.HrefToLabel(entry.href, Program.Book.position.c);
                this.DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            // Cancel leaves lbl null.
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void FormTOC_Closed(object sender, EventArgs e)
        {
            returnTo.Show();
        }

        private void FormTOC_Activated(object sender, EventArgs e)
        {
            Program.GreyScreen.Hide();
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.menuItemGoTo = new MenuItem();
            this.menuItemCancel = new MenuItem();
            this.listBoxToc = new ListBox();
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
            // listBoxToc
            // 
            this.listBoxToc.Dock = DockStyle.Fill;
            this.listBoxToc.Font = new Font("Tahoma", 14F, FontStyle.Regular);
            this.listBoxToc.Name = "listBoxToc";
            this.listBoxToc.DoubleClick += new EventHandler(this.menuItemGoTo_Click);
            // 
            // FormTOC
            // 
            this.BackColor = Color.White;
            this.ClientSize = new Size(480, 800);
            this.Controls.Add(this.listBoxToc);
            this.Menu = this.mainMenu1;
            this.WindowState = FormWindowState.Maximized;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(0, 0);
            this.Name = "FormTOC";
            this.Text = "Contents";
            this.Activated += new EventHandler(this.FormTOC_Activated);
            this.Closed += new EventHandler(this.FormTOC_Closed);
            this.ResumeLayout(false);
        }
    }
}
