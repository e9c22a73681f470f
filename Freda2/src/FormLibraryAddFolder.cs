/*
 * Lets the user browse a folder tree and pick one folder to add to the library, with two options
 * the caller reads from the check boxes. The caller must set rootFolder before showing the form,
 * because Load lists it first. _mCurrentFolder holds the folder being listed, so the bare names in
 * the list box can be turned back into full paths. Add and Cancel both only close the form; the
 * Closed handler then chooses OK or Cancel and shows the calling form again.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace Freda2
{
    /// <summary>
    /// Picks a folder to add to the library, browsing down from rootFolder. The chosen folder is
    /// left in labelFolder.Text; selecting a folder in the list chooses it, and opening it (a
    /// double tap or Open) lists its own subfolders.
    /// </summary>
    public class FormLibraryAddFolder : Form
    {
        /// <summary>
        /// Browsing never goes above this folder, because no ".." entry is offered while it is
        /// listed.
        /// </summary>
        public string rootFolder = "";
        public Form returnTo;

        private string _mCurrentFolder;
        private bool _mCancelButtonClicked;

        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuItemAdd;
        private MenuItem menuItemMenu;
        private MenuItem menuItemOpenFolder;
        private MenuItem menuItemCancel;
        public Label labelFolder;
        public ListBox listBoxFolders;
        public CheckBox checkBoxAddSubfolders;
        public CheckBox checkBoxFolderIsAuthor;

        public FormLibraryAddFolder(Form f)
        {
            returnTo = f;
            InitializeComponent();
        }

        private void FormLibraryAddFolder_Load(object sender, EventArgs e)
        {
            _mCancelButtonClicked = false;
            ShowFolder(rootFolder);
        }

        /// <summary>
        /// Lists the subfolders of a folder, with ".." first unless it is the root.
        /// </summary>
        public void ShowFolder(string folder)
        {
            string[] subFolders;
            // If listing fails, nothing changes: the list and _mCurrentFolder still show the
            // previous folder.
            try
            {
                subFolders = Directory.GetDirectories(folder);
            }
            catch (Exception e)
            {
                Program.LogMessage("FormLibraryAddFolder cannot list folder " + folder, e);
                return;
            }
            // Set only after the listing succeeds, so SelectedFolder always joins names to the
            // folder they were listed from.
            _mCurrentFolder = folder;
            Array.Sort(subFolders);
            listBoxFolders.BeginUpdate();
            listBoxFolders.Items.Clear();
            // GetDirectoryName is null at a filesystem root, so ".." is left out there as well as
            // at rootFolder.
            if (Path.GetDirectoryName(folder) != null && folder != rootFolder)
            {
                listBoxFolders.Items.Add("..");
            }
            foreach (string s in subFolders)
            {
                listBoxFolders.Items.Add(Path.GetFileName(s));
            }
            listBoxFolders.EndUpdate();
        }

        /// <summary>
        /// Maps the selected entry back to a full path. ".." gives the parent of the current
        /// folder, and any other name is joined to it, so "Poe" listed under \Books gives
        /// \Books\Poe. It returns null when nothing is selected.
        /// </summary>
        private string SelectedFolder()
        {
            if (listBoxFolders.SelectedIndex == -1)
            {
                return null;
            }
            string name = (string)listBoxFolders.Items[listBoxFolders.SelectedIndex];
            if (name == "..")
            {
                return Path.GetDirectoryName(_mCurrentFolder);
            }
            return Path.Combine(_mCurrentFolder, name);
        }

        private void listBoxFolders_SelectedIndexChanged(object sender, EventArgs e)
        {
            string folder = SelectedFolder();
            if (folder != null)
            {
                // Selecting only chooses the folder; it does not descend into it.
                labelFolder.Text = folder;
            }
        }

        private void menuItemOpenFolder_Click(object sender, EventArgs e)
        {
            string folder = SelectedFolder();
            if (folder != null)
            {
                labelFolder.Text = folder;
                // Also wired to a double tap on the list. The label is updated before the listing,
                // so it changes even if ShowFolder fails.
                ShowFolder(folder);
            }
        }

        private void menuItemAdd_Click(object sender, EventArgs e)
        {
            // Add accepts whatever labelFolder shows, which stays empty if nothing was ever
            // selected.
            _mCancelButtonClicked = false;
            this.Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            _mCancelButtonClicked = true;
            this.Close();
        }

        private void FormLibraryAddFolder_Closed(object sender, EventArgs e)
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

        private void FormLibraryAddFolder_Activated(object sender, EventArgs e)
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
            this.menuItemAdd = new MenuItem();
            this.menuItemMenu = new MenuItem();
            this.menuItemOpenFolder = new MenuItem();
            this.menuItemCancel = new MenuItem();
            this.labelFolder = new Label();
            this.listBoxFolders = new ListBox();
            this.checkBoxAddSubfolders = new CheckBox();
            this.checkBoxFolderIsAuthor = new CheckBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemAdd);
            this.mainMenu1.MenuItems.Add(this.menuItemMenu);
            // 
            // menuItemAdd
            // 
            this.menuItemAdd.Text = "Add";
            this.menuItemAdd.Click += new EventHandler(this.menuItemAdd_Click);
            // 
            // menuItemMenu
            // 
            this.menuItemMenu.MenuItems.Add(this.menuItemOpenFolder);
            this.menuItemMenu.MenuItems.Add(this.menuItemCancel);
            this.menuItemMenu.Text = "Menu";
            // 
            // menuItemOpenFolder
            // 
            this.menuItemOpenFolder.Text = "Open Folder";
            this.menuItemOpenFolder.Click += new EventHandler(this.menuItemOpenFolder_Click);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new EventHandler(this.menuItemCancel_Click);
            // 
            // labelFolder
            // 
            this.labelFolder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelFolder.BackColor = Color.White;
            this.labelFolder.Font = new Font("Tahoma", 9F, FontStyle.Regular);
            this.labelFolder.Location = new Point(3, 3);
            this.labelFolder.Name = "labelFolder";
            this.labelFolder.Size = new Size(234, 34);
            // 
            // listBoxFolders
            // 
            this.listBoxFolders.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listBoxFolders.Font = new Font("Tahoma", 10F, FontStyle.Regular);
            this.listBoxFolders.Location = new Point(3, 40);
            this.listBoxFolders.Name = "listBoxFolders";
            this.listBoxFolders.Size = new Size(234, 166);
            this.listBoxFolders.TabIndex = 1;
            this.listBoxFolders.SelectedIndexChanged += new EventHandler(this.listBoxFolders_SelectedIndexChanged);
            this.listBoxFolders.DoubleClick += new EventHandler(this.menuItemOpenFolder_Click);
            // 
            // checkBoxAddSubfolders
            // 
            this.checkBoxAddSubfolders.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.checkBoxAddSubfolders.Location = new Point(3, 212);
            this.checkBoxAddSubfolders.Name = "checkBoxAddSubfolders";
            this.checkBoxAddSubfolders.Size = new Size(234, 24);
            this.checkBoxAddSubfolders.TabIndex = 2;
            this.checkBoxAddSubfolders.Text = "Add subfolders too";
            // 
            // checkBoxFolderIsAuthor
            // 
            this.checkBoxFolderIsAuthor.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.checkBoxFolderIsAuthor.Location = new Point(3, 240);
            this.checkBoxFolderIsAuthor.Name = "checkBoxFolderIsAuthor";
            this.checkBoxFolderIsAuthor.Size = new Size(234, 24);
            this.checkBoxFolderIsAuthor.TabIndex = 3;
            this.checkBoxFolderIsAuthor.Text = "Folder name is the author";
            // 
            // FormLibraryAddFolder
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = Color.LightGray;
            this.ClientSize = new Size(240, 268);
            this.Controls.Add(this.labelFolder);
            this.Controls.Add(this.listBoxFolders);
            this.Controls.Add(this.checkBoxAddSubfolders);
            this.Controls.Add(this.checkBoxFolderIsAuthor);
            this.Menu = this.mainMenu1;
            this.Name = "FormLibraryAddFolder";
            this.Text = "Freda";
            this.Load += new EventHandler(this.FormLibraryAddFolder_Load);
            this.Closed += new EventHandler(this.FormLibraryAddFolder_Closed);
            this.Activated += new EventHandler(this.FormLibraryAddFolder_Activated);
            this.ResumeLayout(false);
        }
    }
}
