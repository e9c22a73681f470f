namespace Freda2
{
    partial class FormManageSettings
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItemActions;
        private System.Windows.Forms.MenuItem menuItemCancel;
        private SettingsListBox settingsListBox1;
        private System.Windows.Forms.PictureBox pictureBoxTextAppearance;
        private System.Windows.Forms.MenuItem menuItemUseSettings;
        private System.Windows.Forms.MenuItem menuItemLoadPreset;
        private System.Windows.Forms.MenuItem menuItemSavePreset;
        private System.Windows.Forms.MenuItem menuItemUsePreset;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemActions = new System.Windows.Forms.MenuItem();
            this.menuItemUseSettings = new System.Windows.Forms.MenuItem();
            this.menuItemLoadPreset = new System.Windows.Forms.MenuItem();
            this.menuItemSavePreset = new System.Windows.Forms.MenuItem();
            this.menuItemCancel = new System.Windows.Forms.MenuItem();
            this.pictureBoxTextAppearance = new System.Windows.Forms.PictureBox();
            this.settingsListBox1 = new SettingsListBox();
            this.menuItemUsePreset = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemActions);
            this.mainMenu1.MenuItems.Add(this.menuItemCancel);
            // 
            // menuItemActions
            // 
            this.menuItemActions.MenuItems.Add(this.menuItemUseSettings);
            this.menuItemActions.MenuItems.Add(this.menuItemUsePreset);
            this.menuItemActions.MenuItems.Add(this.menuItemLoadPreset);
            this.menuItemActions.MenuItems.Add(this.menuItemSavePreset);
            this.menuItemActions.Text = "Actions ...";
            // 
            // menuItemUseSettings
            // 
            this.menuItemUseSettings.Text = "Use These Settings";
            this.menuItemUseSettings.Click += new System.EventHandler(this.menuItemUseSettings_Click);
            // 
            // menuItemLoadPreset
            // 
            this.menuItemLoadPreset.Text = "Load Preset";
            this.menuItemLoadPreset.Click += new System.EventHandler(this.menuItemLoad_Click);
            // 
            // menuItemSavePreset
            // 
            this.menuItemSavePreset.Text = "Save Preset";
            this.menuItemSavePreset.Click += new System.EventHandler(this.menuItemSave_Click);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
            // 
            // pictureBoxTextAppearance
            // 
            this.pictureBoxTextAppearance.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBoxTextAppearance.BackColor = System.Drawing.Color.LightGray;
            this.pictureBoxTextAppearance.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxTextAppearance.Name = "pictureBoxTextAppearance";
            this.pictureBoxTextAppearance.Size = new System.Drawing.Size(240, 40);
            this.pictureBoxTextAppearance.Click += new System.EventHandler(this.pictureBoxTextAppearance_Click);
            // 
            // settingsListBox1
            // 
            this.settingsListBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.settingsListBox1.Location = new System.Drawing.Point(0, 40);
            this.settingsListBox1.Name = "settingsListBox1";
            this.settingsListBox1.Size = new System.Drawing.Size(240, 225);
            this.settingsListBox1.TabIndex = 1;
            this.settingsListBox1.ItemClicked += new System.EventHandler(this.settingsListBox1_ItemClicked);
            // 
            // menuItemUsePreset
            // 
            this.menuItemUsePreset.Text = "Use Preset ...";
            // 
            // FormManageSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.LightGray;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.pictureBoxTextAppearance);
            this.Controls.Add(this.settingsListBox1);
            this.Menu = this.mainMenu1;
            this.Name = "FormManageSettings";
            this.Text = "Freda";
            this.Load += new System.EventHandler(this.FormManageSettings_Load);
            this.Closed += new System.EventHandler(this.FormManageSettings_Closed);
            this.ResumeLayout(false);

        }
    }
}
