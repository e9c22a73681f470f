/*
 * A modal preset picker that reports only OK or Cancel: the two menu items set a flag and close,
 * and the Closed handler turns that flag into the DialogResult after showing again the form passed
 * to the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Freda2
{
    /// <summary>
    /// Lets the user pick a preset; the caller fills listBoxSettingsName and reads its selection
    /// when the dialog closes with OK.
    /// </summary>
    public class FormLoadSettings : Form
    {
        /// <summary>
        /// True only after Cancel and reset on Load, so any close that does not come through Cancel
        /// ends as OK.
        /// </summary>
        private bool _mCancelButtonClicked;

        /// <summary>
        /// The form shown again when this one closes.
        /// </summary>
        private Form returnTo;

        public FormLoadSettings(Form f)
        {
            returnTo = f;
            InitializeComponent();
        }

        private void menuItemLoad_Click(object sender, EventArgs e)
        {
            _mCancelButtonClicked = false;
            Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            _mCancelButtonClicked = true;
            Close();
        }

        private void FormLoadSettings_Closed(object sender, EventArgs e)
        {
            returnTo.Show();
            if (_mCancelButtonClicked)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void FormLoadSettings_Load(object sender, EventArgs e)
        {
            _mCancelButtonClicked = false;
            // Activated needs a window manager to give the focus; without one only this hides
            // the grey screen.
            Program.GreyScreen.Hide();
        }

        /// <summary>
        /// Hides the grey screen again each time the dialog regains the focus.
        /// </summary>
        private void FormLoadSettings_Activated(object sender, EventArgs e)
        {
            Program.GreyScreen.Hide();
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.menuItemLoad = new MenuItem();
            this.menuItemCancel = new MenuItem();
            this.label1 = new Label();
            this.listBoxSettingsName = new ListBox();
            this.SuspendLayout();
            //
            // mainMenu1
            //
            this.mainMenu1.MenuItems.Add(this.menuItemLoad);
            this.mainMenu1.MenuItems.Add(this.menuItemCancel);
            //
            // menuItemLoad
            //
            this.menuItemLoad.Text = "Load";
            this.menuItemLoad.Click += new EventHandler(this.menuItemLoad_Click);
            //
            // menuItemCancel
            //
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new EventHandler(this.menuItemCancel_Click);
            //
            // label1
            //
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label1.Location = new Point(3, 6);
            this.label1.Name = "label1";
            this.label1.Size = new Size(233, 31);
            this.label1.Text = "Please select the preset to load";
            //
            // listBoxSettingsName
            //
            this.listBoxSettingsName.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listBoxSettingsName.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this.listBoxSettingsName.Location = new Point(3, 40);
            this.listBoxSettingsName.Name = "listBoxSettingsName";
            this.listBoxSettingsName.Size = new Size(233, 225);
            this.listBoxSettingsName.TabIndex = 0;
            //
            // FormLoadSettings
            //
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = Color.LightGray;
            this.ClientSize = new Size(240, 268);
            this.Controls.Add(this.listBoxSettingsName);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu1;
            this.Name = "FormLoadSettings";
            this.Text = "Freda";
            this.Load += new EventHandler(this.FormLoadSettings_Load);
            this.Closed += new EventHandler(this.FormLoadSettings_Closed);
            this.Activated += new EventHandler(this.FormLoadSettings_Activated);
            this.ResumeLayout(false);
        }

        private MainMenu mainMenu1;
        private MenuItem menuItemLoad;
        private MenuItem menuItemCancel;
        private Label label1;
        public ListBox listBoxSettingsName;
    }
}
