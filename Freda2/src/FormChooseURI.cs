/*
 * Shows a Windows Forms dialog that collects a URI or file path in a text box and checks it,
 * according to the public validation field, when OK is chosen. It records whether Cancel was used.
 * On close it shows the form it was opened from again and sets DialogResult to OK or Cancel from
 * that record. Callers must set validation after construction, because the constructor resets it
 * to None.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Freda2
{
    public class FormChooseURI : Form
    {
        public enum ValidationType { URI, Path, None };
        public ValidationType validation = ValidationType.None;


        /// <summary>
        /// Set true only by the Cancel menu item. It is cleared on Load and by each accepted OK,
        /// then read by the Closed handler to choose DialogResult.
        /// </summary>
        private bool _mCancelButtonClicked;


        public Form returnTo;

        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuItemOK;
        private MenuItem menuItemCancel;
        public Label labelName;
        public Label labelDocString;
        public TextBox textBoxURI;


        public FormChooseURI(Form f)
        {
            returnTo = f;
            InitializeComponent();
            validation = ValidationType.None;
        }

        /// <summary>
        /// Any close that does not go through Cancel, such as closing the window directly, leaves
        /// the flag false and so reports OK.
        /// </summary>
        private void FormChooseURI_Closed(object sender, EventArgs e)
        {
            returnTo.Show();
            if (_mCancelButtonClicked)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
            else
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }


        private void FormChooseURI_Load(object sender, EventArgs e)
        {
            _mCancelButtonClicked = false;
        }

        private void menuItemOK_Click(object sender, EventArgs e)
        {
            // check input
            string input = this.textBoxURI.Text;
            if (validation == ValidationType.URI)
            {
                if (input.StartsWith("http://") || input.StartsWith("file://"))
                {
                    _mCancelButtonClicked = false;
                    this.Close();
                }
                else
                {
                    Program.Display.ShowMessageBox("Enter a URI - it must begin 'http://' or 'file://'.");
                }
            }
            else if (validation == ValidationType.Path)
            {
                // Path mode accepts only an existing file. A directory or a missing path makes
                // File.Exists false, so the dialog stays open.
                if (System.IO.File.Exists(input))
                {
                    _mCancelButtonClicked = false;
                    this.Close();
                }
                else
                {
                    Program.Display.ShowMessageBox("The file '" + input + "' does not exist.");
                }
            }
            else
            {
                _mCancelButtonClicked = false;
                this.Close();
            }

        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            _mCancelButtonClicked = true;
            this.Close();
        }

        private void FormChooseURI_Activated(object sender, EventArgs e)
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
            this.menuItemOK = new MenuItem();
            this.menuItemCancel = new MenuItem();
            this.labelName = new Label();
            this.labelDocString = new Label();
            this.textBoxURI = new TextBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemOK);
            this.mainMenu1.MenuItems.Add(this.menuItemCancel);
            // 
            // menuItemOK
            // 
            this.menuItemOK.Text = "OK";
            this.menuItemOK.Click += new EventHandler(this.menuItemOK_Click);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new EventHandler(this.menuItemCancel_Click);
            // 
            // labelName
            // 
            this.labelName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelName.BackColor = Color.White;
            this.labelName.Font = new Font("Tahoma", 11F, FontStyle.Regular);
            this.labelName.Location = new Point(3, 10);
            this.labelName.Name = "labelName";
            this.labelName.Size = new Size(234, 37);
            this.labelName.Text = "label1";
            // 
            // labelDocString
            // 
            this.labelDocString.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.labelDocString.Location = new Point(3, 74);
            this.labelDocString.Name = "labelDocString";
            this.labelDocString.Size = new Size(234, 184);
            this.labelDocString.Text = "label1";
            // 
            // textBoxURI
            // 
            this.textBoxURI.Location = new Point(3, 50);
            this.textBoxURI.Name = "textBoxURI";
            this.textBoxURI.Size = new Size(234, 21);
            this.textBoxURI.TabIndex = 4;
            // 
            // FormChooseURI
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = Color.LightGray;
            this.ClientSize = new Size(240, 268);
            this.Controls.Add(this.textBoxURI);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.labelDocString);
            this.Menu = this.mainMenu1;
            this.Name = "FormChooseURI";
            this.Text = "Freda";
            this.Load += new EventHandler(this.FormChooseURI_Load);
            this.Closed += new EventHandler(this.FormChooseURI_Closed);
            this.Activated += new EventHandler(this.FormChooseURI_Activated);
            this.ResumeLayout(false);
        }
    }
}
