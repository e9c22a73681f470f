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
        private bool _mCancelButtonClicked;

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

        private void FormLoadSettings_Activated(object sender, EventArgs e)
        {
            Program.GreyScreen.Hide();
        }

        private void InitializeComponent()
        {
            mainMenu1 = new MainMenu();
            menuItemLoad = new MenuItem();
            menuItemCancel = new MenuItem();
            label1 = new Label();
            listBoxSettingsName = new ListBox();
            SuspendLayout();
            //
            // mainMenu1
            //
            mainMenu1.MenuItems.Add(menuItemLoad);
            mainMenu1.MenuItems.Add(menuItemCancel);
            //
            // menuItemLoad
            //
            menuItemLoad.Text = "Load";
            menuItemLoad.Click += new EventHandler(menuItemLoad_Click);
            //
            // menuItemCancel
            //
            menuItemCancel.Text = "Cancel";
            menuItemCancel.Click += new EventHandler(menuItemCancel_Click);
            //
            // label1
            //
            label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label1.Location = new Point(3, 6);
            label1.Name = "label1";
            label1.Size = new Size(233, 31);
            label1.Text = "Please select the preset to load";
            //
            // listBoxSettingsName
            //
            listBoxSettingsName.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listBoxSettingsName.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            listBoxSettingsName.Location = new Point(3, 40);
            listBoxSettingsName.Name = "listBoxSettingsName";
            listBoxSettingsName.Size = new Size(233, 225);
            listBoxSettingsName.TabIndex = 0;
            //
            // FormLoadSettings
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = true;
            BackColor = Color.LightGray;
            ClientSize = new Size(240, 268);
            Controls.Add(listBoxSettingsName);
            Controls.Add(label1);
            Menu = mainMenu1;
            Name = "FormLoadSettings";
            Text = "Freda";
            Load += new EventHandler(FormLoadSettings_Load);
            Closed += new EventHandler(FormLoadSettings_Closed);
            Activated += new EventHandler(FormLoadSettings_Activated);
            ResumeLayout(false);
        }

        private MainMenu mainMenu1;
        private MenuItem menuItemLoad;
        private MenuItem menuItemCancel;
        private Label label1;
        public ListBox listBoxSettingsName;
    }
}
