namespace Freda2
{
    partial class FormLibrarySource
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemAdd = new System.Windows.Forms.MenuItem();
            this.menuItemAddFolder = new System.Windows.Forms.MenuItem();
            this.menuItemAddOpdsCatalog = new System.Windows.Forms.MenuItem();
            this.menuItemAddFile = new System.Windows.Forms.MenuItem();
            this.menuItemAddURL = new System.Windows.Forms.MenuItem();
            this.menuItemDismiss = new System.Windows.Forms.MenuItem();
            this.mainMenu2 = new System.Windows.Forms.MainMenu();
            this.buttonTestBooks = new System.Windows.Forms.Button();
            this.buttonFolder = new System.Windows.Forms.Button();
            this.buttonOpdsCatalog = new System.Windows.Forms.Button();
            this.buttonFile = new System.Windows.Forms.Button();
            this.buttonURL = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemAdd);
            this.mainMenu1.MenuItems.Add(this.menuItemDismiss);
            // 
            // menuItemAdd
            // 
            this.menuItemAdd.MenuItems.Add(this.menuItemAddFolder);
            this.menuItemAdd.MenuItems.Add(this.menuItemAddOpdsCatalog);
            this.menuItemAdd.MenuItems.Add(this.menuItemAddFile);
            this.menuItemAdd.MenuItems.Add(this.menuItemAddURL);
            this.menuItemAdd.Text = "Add...";
            // 
            // menuItemAddFolder
            // 
            this.menuItemAddFolder.Text = "Add Folder";
            this.menuItemAddFolder.Click += new System.EventHandler(this.menuItemAddFolder_Click);
            // 
            // menuItemAddOpdsCatalog
            // 
            this.menuItemAddOpdsCatalog.Text = "Add Opds Catalog";
            this.menuItemAddOpdsCatalog.Click += new System.EventHandler(this.menuItemAddOpdsCatalog_Click);
            // 
            // menuItemAddFile
            // 
            this.menuItemAddFile.Text = "Add File";
            this.menuItemAddFile.Click += new System.EventHandler(this.menuItemAddFile_Click);
            // 
            // menuItemAddURL
            // 
            this.menuItemAddURL.Text = "Add URL";
            this.menuItemAddURL.Click += new System.EventHandler(this.menuItemAddURL_Click);
            // 
            // menuItemDismiss
            // 
            this.menuItemDismiss.Text = "Dismiss";
            this.menuItemDismiss.Click += new System.EventHandler(this.Dismiss);
            // 
            // buttonTestBooks
            // 
            this.buttonTestBooks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right)));
            this.buttonTestBooks.Location = new System.Drawing.Point(7, 195);
            this.buttonTestBooks.Name = "buttonTestBooks";
            this.buttonTestBooks.Size = new System.Drawing.Size(222, 41);
            this.buttonTestBooks.TabIndex = 0;
            this.buttonTestBooks.Text = "Add Lorem Ipsum Test Books";
            this.buttonTestBooks.Visible = false;
            this.buttonTestBooks.Click += new System.EventHandler(this.buttonTestBooks_Click);
            // 
            // buttonFolder
            // 
            this.buttonFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFolder.Location = new System.Drawing.Point(7, 7);
            this.buttonFolder.Name = "buttonFolder";
            this.buttonFolder.Size = new System.Drawing.Size(222, 41);
            this.buttonFolder.TabIndex = 1;
            this.buttonFolder.Text = "Add Folder";
            this.buttonFolder.Click += new System.EventHandler(this.buttonFolder_Click);
            // 
            // buttonOpdsCatalog
            // 
            this.buttonOpdsCatalog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOpdsCatalog.Location = new System.Drawing.Point(7, 54);
            this.buttonOpdsCatalog.Name = "buttonOpdsCatalog";
            this.buttonOpdsCatalog.Size = new System.Drawing.Size(222, 41);
            this.buttonOpdsCatalog.TabIndex = 2;
            this.buttonOpdsCatalog.Text = "Add OPDS Catalog";
            this.buttonOpdsCatalog.Click += new System.EventHandler(this.buttonOpdsCatalog_Click);
            // 
            // buttonFile
            // 
            this.buttonFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFile.Location = new System.Drawing.Point(7, 101);
            this.buttonFile.Name = "buttonFile";
            this.buttonFile.Size = new System.Drawing.Size(222, 41);
            this.buttonFile.TabIndex = 3;
            this.buttonFile.Text = "Add Single File";
            this.buttonFile.Click += new System.EventHandler(this.buttonFile_Click);
            // 
            // buttonURL
            // 
            this.buttonURL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right)));
            this.buttonURL.Location = new System.Drawing.Point(7, 148);
            this.buttonURL.Name = "buttonURL";
            this.buttonURL.Size = new System.Drawing.Size(222, 41);
            this.buttonURL.TabIndex = 4;
            this.buttonURL.Text = "Add Single URL";
            this.buttonURL.Click += new System.EventHandler(this.buttonURL_Click);
            // 
            // FormLibrarySource
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.LightGray;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.buttonURL);
            this.Controls.Add(this.buttonFile);
            this.Controls.Add(this.buttonOpdsCatalog);
            this.Controls.Add(this.buttonFolder);
            this.Controls.Add(this.buttonTestBooks);
            this.Menu = this.mainMenu1;
            this.Name = "FormLibrarySource";
            this.Text = "Freda";
            this.Load += new System.EventHandler(this.FormLibrarySource_Load);
            this.Closed += new System.EventHandler(this.FormLibrarySource_Closed);
            this.Activated += new System.EventHandler(this.FormLibrarySource_Activated);
            this.ResumeLayout(false);

        }

        public string openBookIdWhenDone = "";
        public System.Windows.Forms.Form returnTo;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MainMenu mainMenu2;
        private System.Windows.Forms.Button buttonTestBooks;
        private System.Windows.Forms.Button buttonFolder;
        private System.Windows.Forms.Button buttonOpdsCatalog;
        private System.Windows.Forms.Button buttonFile;
        private System.Windows.Forms.Button buttonURL;

        private System.Windows.Forms.MenuItem menuItemAdd;
        private System.Windows.Forms.MenuItem menuItemAddFolder;
        private System.Windows.Forms.MenuItem menuItemAddOpdsCatalog;
        private System.Windows.Forms.MenuItem menuItemAddFile;
        private System.Windows.Forms.MenuItem menuItemAddURL;
        private System.Windows.Forms.MenuItem menuItemDismiss;
    }
}
