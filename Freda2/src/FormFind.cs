/*
 * A full-screen dialog that asks for search text and a direction. Find closes with OK and Cancel
 * closes with Cancel. The caller reads textBoxSearchFor and the radio buttons, with forwards
 * checked at the start. Closing always shows the calling form again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Freda2
{
    // Asks for the text to find and the direction to search in.
    public class FormFind : Form
    {
        private Form returnTo;

        private MainMenu mainMenu1;
        private MenuItem menuItemFind;
        private MenuItem menuItemCancel;
        private Label label1;
        public TextBox textBoxSearchFor;
        public RadioButton radioButtonSearchForwards;
        public RadioButton radioButtonSearchBackwards;

        public FormFind(Form f)
        {
            returnTo = f;
            InitializeComponent();
        }

        private void menuItemFind_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void FormFind_Closed(object sender, EventArgs e)
        {
            returnTo.Show();
        }

        private void FormFind_Activated(object sender, EventArgs e)
        {
            Program.GreyScreen.Hide();
            // Focus moves to the text box on every activation, so typing can start at once.
            textBoxSearchFor.Focus();
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.menuItemFind = new MenuItem();
            this.menuItemCancel = new MenuItem();
            this.label1 = new Label();
            this.textBoxSearchFor = new TextBox();
            this.radioButtonSearchForwards = new RadioButton();
            this.radioButtonSearchBackwards = new RadioButton();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemFind);
            this.mainMenu1.MenuItems.Add(this.menuItemCancel);
            // 
            // menuItemFind
            // 
            this.menuItemFind.Text = "Find";
            this.menuItemFind.Click += new EventHandler(this.menuItemFind_Click);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new EventHandler(this.menuItemCancel_Click);
            // 
            // label1
            // 
            this.label1.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this.label1.Location = new Point(6, 10);
            this.label1.Size = new Size(468, 28);
            this.label1.Text = "Find text:";
            // 
            // textBoxSearchFor
            // 
            this.textBoxSearchFor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxSearchFor.Font = new Font("Tahoma", 14F, FontStyle.Regular);
            this.textBoxSearchFor.Location = new Point(6, 42);
            this.textBoxSearchFor.Name = "textBoxSearchFor";
            this.textBoxSearchFor.Size = new Size(468, 32);
            // 
            // radioButtonSearchForwards
            // 
            this.radioButtonSearchForwards.Checked = true;
            this.radioButtonSearchForwards.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this.radioButtonSearchForwards.Location = new Point(6, 90);
            this.radioButtonSearchForwards.Name = "radioButtonSearchForwards";
            this.radioButtonSearchForwards.Size = new Size(468, 36);
            this.radioButtonSearchForwards.Text = "Search forwards";
            // 
            // radioButtonSearchBackwards
            // 
            this.radioButtonSearchBackwards.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this.radioButtonSearchBackwards.Location = new Point(6, 130);
            this.radioButtonSearchBackwards.Name = "radioButtonSearchBackwards";
            this.radioButtonSearchBackwards.Size = new Size(468, 36);
            this.radioButtonSearchBackwards.Text = "Search backwards";
            // 
            // FormFind
            // 
            this.BackColor = Color.LightGray;
            this.ClientSize = new Size(480, 800);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxSearchFor);
            this.Controls.Add(this.radioButtonSearchForwards);
            this.Controls.Add(this.radioButtonSearchBackwards);
            this.Menu = this.mainMenu1;
            this.WindowState = FormWindowState.Maximized;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(0, 0);
            this.Name = "FormFind";
            this.Text = "Find";
            this.Activated += new EventHandler(this.FormFind_Activated);
            this.Closed += new EventHandler(this.FormFind_Closed);
            this.ResumeLayout(false);
        }
    }
}
