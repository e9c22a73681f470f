namespace Manilla_Customizer
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.TopBarSelect = new System.Windows.Forms.MenuItem();
            this.BottomBarSelect = new System.Windows.Forms.MenuItem();
            this.ClockSelect = new System.Windows.Forms.MenuItem();
            this.IconsSelect = new System.Windows.Forms.MenuItem();
            this.SlidersSelect = new System.Windows.Forms.MenuItem();
            this.WallpaperSelect = new System.Windows.Forms.MenuItem();
            this.TouchFocusClick = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.UndoTopCurtain = new System.Windows.Forms.MenuItem();
            this.UndoBottomCurtain = new System.Windows.Forms.MenuItem();
            this.UndoClock = new System.Windows.Forms.MenuItem();
            this.UndoIcons = new System.Windows.Forms.MenuItem();
            this.UndoSlider = new System.Windows.Forms.MenuItem();
            this.UndoWallpaper = new System.Windows.Forms.MenuItem();
            this.TouchFocusUndo = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.CompleteManilaBackup = new System.Windows.Forms.MenuItem();
            this.CompleteManilaRestore = new System.Windows.Forms.MenuItem();
            this.ResetManilaButton = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.AboutSelect = new System.Windows.Forms.MenuItem();
            this.HelpSelect = new System.Windows.Forms.MenuItem();
            this.ExitSelect = new System.Windows.Forms.MenuItem();
            this.label7 = new System.Windows.Forms.Label();
            this.CurrentItemText = new System.Windows.Forms.TextBox();
            this.ItemNameText = new System.Windows.Forms.TextBox();
            this.ItemImage = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ItemApplyButton = new System.Windows.Forms.Button();
            this.WallPaperBack = new System.Windows.Forms.PictureBox();
            this.HeaderButton = new System.Windows.Forms.Button();
            this.StartupImage = new System.Windows.Forms.PictureBox();
            this.ManilaButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem3);
            // 
            // menuItem1
            // 
            this.menuItem1.MenuItems.Add(this.menuItem2);
            this.menuItem1.MenuItems.Add(this.menuItem7);
            this.menuItem1.MenuItems.Add(this.menuItem4);
            this.menuItem1.Text = "Options";
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.TopBarSelect);
            this.menuItem2.MenuItems.Add(this.BottomBarSelect);
            this.menuItem2.MenuItems.Add(this.ClockSelect);
            this.menuItem2.MenuItems.Add(this.IconsSelect);
            this.menuItem2.MenuItems.Add(this.SlidersSelect);
            this.menuItem2.MenuItems.Add(this.WallpaperSelect);
            this.menuItem2.MenuItems.Add(this.TouchFocusClick);
            this.menuItem2.Text = "Change";
            // 
            // TopBarSelect
            // 
            this.TopBarSelect.Text = "Top Curtain";
            this.TopBarSelect.Click += new System.EventHandler(this.TopBarSelect_Click);
            // 
            // BottomBarSelect
            // 
            this.BottomBarSelect.Text = "Bottom Curtain";
            this.BottomBarSelect.Click += new System.EventHandler(this.BottomBarSelect_Click);
            // 
            // ClockSelect
            // 
            this.ClockSelect.Text = "Clock";
            this.ClockSelect.Click += new System.EventHandler(this.ClockSelect_Click);
            // 
            // IconsSelect
            // 
            this.IconsSelect.Text = "Icons";
            this.IconsSelect.Click += new System.EventHandler(this.IconsSelect_Click);
            // 
            // SlidersSelect
            // 
            this.SlidersSelect.Text = "Slider";
            this.SlidersSelect.Click += new System.EventHandler(this.SlidersSelect_Click);
            // 
            // WallpaperSelect
            // 
            this.WallpaperSelect.Text = "Wall Paper";
            this.WallpaperSelect.Click += new System.EventHandler(this.WallPaperChange_Click);
            // 
            // TouchFocusClick
            // 
            this.TouchFocusClick.Text = "Touch Focus";
            this.TouchFocusClick.Click += new System.EventHandler(this.TouchFocusClick_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.MenuItems.Add(this.UndoTopCurtain);
            this.menuItem7.MenuItems.Add(this.UndoBottomCurtain);
            this.menuItem7.MenuItems.Add(this.UndoClock);
            this.menuItem7.MenuItems.Add(this.UndoIcons);
            this.menuItem7.MenuItems.Add(this.UndoSlider);
            this.menuItem7.MenuItems.Add(this.UndoWallpaper);
            this.menuItem7.MenuItems.Add(this.TouchFocusUndo);
            this.menuItem7.Text = "Undo";
            // 
            // UndoTopCurtain
            // 
            this.UndoTopCurtain.Text = "Top Curtain";
            this.UndoTopCurtain.Click += new System.EventHandler(this.UndoTopCurtain_Click);
            // 
            // UndoBottomCurtain
            // 
            this.UndoBottomCurtain.Text = "Bottom Curtain";
            this.UndoBottomCurtain.Click += new System.EventHandler(this.UndoBottomCurtain_Click);
            // 
            // UndoClock
            // 
            this.UndoClock.Text = "Clock";
            this.UndoClock.Click += new System.EventHandler(this.UndoClock_Click);
            // 
            // UndoIcons
            // 
            this.UndoIcons.Text = "Icons";
            this.UndoIcons.Click += new System.EventHandler(this.UndoIcons_Click);
            // 
            // UndoSlider
            // 
            this.UndoSlider.Text = "Slider";
            this.UndoSlider.Click += new System.EventHandler(this.UndoSlider_Click);
            // 
            // UndoWallpaper
            // 
            this.UndoWallpaper.Text = "Wall Paper";
            this.UndoWallpaper.Click += new System.EventHandler(this.UndoWallpaper_Click_1);
            // 
            // TouchFocusUndo
            // 
            this.TouchFocusUndo.Text = "Touch Focus";
            this.TouchFocusUndo.Click += new System.EventHandler(this.TouchFocusUndo_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.MenuItems.Add(this.CompleteManilaBackup);
            this.menuItem4.MenuItems.Add(this.CompleteManilaRestore);
            this.menuItem4.MenuItems.Add(this.ResetManilaButton);
            this.menuItem4.Text = "Current Manila Theme";
            // 
            // CompleteManilaBackup
            // 
            this.CompleteManilaBackup.Text = "Backup Current Theme";
            this.CompleteManilaBackup.Click += new System.EventHandler(this.CompleteManilaBackup_Click);
            // 
            // CompleteManilaRestore
            // 
            this.CompleteManilaRestore.Text = "Restore Saved Theme";
            this.CompleteManilaRestore.Click += new System.EventHandler(this.CompleteManilaRestore_Click);
            // 
            // ResetManilaButton
            // 
            this.ResetManilaButton.Text = "Reset to Rom Default";
            this.ResetManilaButton.Click += new System.EventHandler(this.ResetManilaButton_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.MenuItems.Add(this.AboutSelect);
            this.menuItem3.MenuItems.Add(this.HelpSelect);
            this.menuItem3.MenuItems.Add(this.ExitSelect);
            this.menuItem3.Text = "Exit";
            // 
            // AboutSelect
            // 
            this.AboutSelect.Text = "About";
            this.AboutSelect.Click += new System.EventHandler(this.AboutSelect_Click);
            // 
            // HelpSelect
            // 
            this.HelpSelect.Text = "Help";
            this.HelpSelect.Click += new System.EventHandler(this.HelpSelect_Click);
            // 
            // ExitSelect
            // 
            this.ExitSelect.Text = "Exit and Start TF3D";
            this.ExitSelect.Click += new System.EventHandler(this.ExitSelect_Click);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(3, 240);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(94, 21);
            this.label7.Text = "Current Item :";
            // 
            // CurrentItemText
            // 
            this.CurrentItemText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CurrentItemText.Location = new System.Drawing.Point(111, 240);
            this.CurrentItemText.Name = "CurrentItemText";
            this.CurrentItemText.Size = new System.Drawing.Size(118, 21);
            this.CurrentItemText.TabIndex = 21;
            // 
            // ItemNameText
            // 
            this.ItemNameText.Location = new System.Drawing.Point(111, 213);
            this.ItemNameText.Name = "ItemNameText";
            this.ItemNameText.Size = new System.Drawing.Size(118, 21);
            this.ItemNameText.TabIndex = 19;
            // 
            // ItemImage
            // 
            this.ItemImage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ItemImage.Location = new System.Drawing.Point(7, 32);
            this.ItemImage.Name = "ItemImage";
            this.ItemImage.Size = new System.Drawing.Size(220, 144);
            this.ItemImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ItemImage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_MouseMove);
            this.ItemImage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_MouseDown);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 213);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 20);
            this.label1.Text = "Item Name :";
            // 
            // ItemApplyButton
            // 
            this.ItemApplyButton.Location = new System.Drawing.Point(6, 185);
            this.ItemApplyButton.Name = "ItemApplyButton";
            this.ItemApplyButton.Size = new System.Drawing.Size(223, 22);
            this.ItemApplyButton.TabIndex = 15;
            this.ItemApplyButton.Text = "Select Item from Menu";
            this.ItemApplyButton.Click += new System.EventHandler(this.ItemApplyButton_Click);
            // 
            // WallPaperBack
            // 
            this.WallPaperBack.BackColor = System.Drawing.Color.Black;
            this.WallPaperBack.Location = new System.Drawing.Point(5, 30);
            this.WallPaperBack.Name = "WallPaperBack";
            this.WallPaperBack.Size = new System.Drawing.Size(224, 149);
            this.WallPaperBack.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // HeaderButton
            // 
            this.HeaderButton.Location = new System.Drawing.Point(8, 4);
            this.HeaderButton.Name = "HeaderButton";
            this.HeaderButton.Size = new System.Drawing.Size(221, 20);
            this.HeaderButton.TabIndex = 26;
            // 
            // StartupImage
            // 
            this.StartupImage.BackColor = System.Drawing.Color.Black;
            this.StartupImage.Location = new System.Drawing.Point(0, 0);
            this.StartupImage.Name = "StartupImage";
            this.StartupImage.Size = new System.Drawing.Size(240, 268);
            this.StartupImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.StartupImage.Click += new System.EventHandler(this.ClockSelect_Click);
            // 
            // ManilaButton
            // 
            this.ManilaButton.Location = new System.Drawing.Point(10, 240);
            this.ManilaButton.Name = "ManilaButton";
            this.ManilaButton.Size = new System.Drawing.Size(219, 25);
            this.ManilaButton.TabIndex = 32;
            this.ManilaButton.Text = "Removing Manila Files ...";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.HeaderButton);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.CurrentItemText);
            this.Controls.Add(this.ItemNameText);
            this.Controls.Add(this.ItemImage);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ItemApplyButton);
            this.Controls.Add(this.WallPaperBack);
            this.Controls.Add(this.StartupImage);
            this.Controls.Add(this.ManilaButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.Text = "Manilla Customizer";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem HelpSelect;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem ClockSelect;
        private System.Windows.Forms.MenuItem IconsSelect;
        private System.Windows.Forms.MenuItem SlidersSelect;
        private System.Windows.Forms.MenuItem TopBarSelect;
        private System.Windows.Forms.MenuItem BottomBarSelect;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox CurrentItemText;
        private System.Windows.Forms.TextBox ItemNameText;
        private System.Windows.Forms.PictureBox ItemImage;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button ItemApplyButton;
        private System.Windows.Forms.PictureBox WallPaperBack;
        private System.Windows.Forms.MenuItem ExitSelect;
        private System.Windows.Forms.Button HeaderButton;
        private System.Windows.Forms.PictureBox StartupImage;
        private System.Windows.Forms.MenuItem AboutSelect;
        private System.Windows.Forms.MenuItem ResetManilaButton;
        private System.Windows.Forms.Button ManilaButton;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem CompleteManilaBackup;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem UndoClock;
        private System.Windows.Forms.MenuItem UndoIcons;
        private System.Windows.Forms.MenuItem UndoSlider;
        private System.Windows.Forms.MenuItem UndoTopCurtain;
        private System.Windows.Forms.MenuItem UndoBottomCurtain;
        private System.Windows.Forms.MenuItem CompleteManilaRestore;
        private System.Windows.Forms.MenuItem WallpaperSelect;
        private System.Windows.Forms.MenuItem UndoWallpaper;
        private System.Windows.Forms.MenuItem TouchFocusClick;
        private System.Windows.Forms.MenuItem TouchFocusUndo;

        public string MyTheme
        {
            get { return myTheme; }
            set { myTheme = value; }
        }
        private string myTheme;
    }
}
