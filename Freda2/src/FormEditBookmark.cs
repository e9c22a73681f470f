/*
 * A full-screen dialog that shows the bookmarked word and lets the user edit its annotation or
 * delete the bookmark. OK and Delete both close with DialogResult.OK, so the caller tells them
 * apart by deletePressed and reads the edited text from textBoxAnnotation. Cancel closes with
 * Cancel. Every way of closing shows the form passed in again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Freda2
{
    // Edits a bookmark's annotation, or deletes the bookmark.
    public class FormEditBookmark : Form
    {
        public bool deletePressed;

        private Form returnTo;

        private MainMenu mainMenu1;
        private MenuItem menuItemOK;
        private MenuItem menuItemDelete;
        private MenuItem menuItemCancel;
        private Label labelWord;
        public TextBox textBoxAnnotation;

        public FormEditBookmark(Form f, Bookmark bm)
        {
            returnTo = f;
            deletePressed = false;
            InitializeComponent();

            labelWord.Text = "Bookmark on '" + bm.word + "'.  Annotation:";
            textBoxAnnotation.Text = bm.annotation;
        }

        private void menuItemOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void menuItemDelete_Click(object sender, EventArgs e)
        {
            // Set before Close so the caller sees it once the dialog has returned OK.
            deletePressed = true;
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void FormEditBookmark_Closed(object sender, EventArgs e)
        {
            returnTo.Show();
        }

        private void FormEditBookmark_Activated(object sender, EventArgs e)
        {
            // Hides the shared grey screen once this form has become the active window.
            Program.GreyScreen.Hide();
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.menuItemOK = new MenuItem();
            this.menuItemDelete = new MenuItem();
            this.menuItemCancel = new MenuItem();
            this.labelWord = new Label();
            this.textBoxAnnotation = new TextBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemOK);
            this.mainMenu1.MenuItems.Add(this.menuItemDelete);
            this.mainMenu1.MenuItems.Add(this.menuItemCancel);
            // 
            // menuItemOK
            // 
            this.menuItemOK.Text = "OK";
            this.menuItemOK.Click += new EventHandler(this.menuItemOK_Click);
            // 
            // menuItemDelete
            // 
            this.menuItemDelete.Text = "Delete";
            this.menuItemDelete.Click += new EventHandler(this.menuItemDelete_Click);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new EventHandler(this.menuItemCancel_Click);
            // 
            // labelWord
            // 
            this.labelWord.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this.labelWord.Location = new Point(6, 10);
            this.labelWord.Size = new Size(468, 56);
            this.labelWord.Name = "labelWord";
            // 
            // textBoxAnnotation
            // 
            this.textBoxAnnotation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxAnnotation.Font = new Font("Tahoma", 14F, FontStyle.Regular);
            this.textBoxAnnotation.Location = new Point(6, 70);
            this.textBoxAnnotation.Multiline = true;
            this.textBoxAnnotation.Name = "textBoxAnnotation";
            this.textBoxAnnotation.Size = new Size(468, 200);
            // 
            // FormEditBookmark
            // 
            this.BackColor = Color.LightGray;
            this.ClientSize = new Size(480, 800);
            this.Controls.Add(this.labelWord);
            this.Controls.Add(this.textBoxAnnotation);
            this.Menu = this.mainMenu1;
            this.WindowState = FormWindowState.Maximized;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(0, 0);
            this.Name = "FormEditBookmark";
            this.Text = "Bookmark";
            this.Activated += new EventHandler(this.FormEditBookmark_Activated);
            this.Closed += new EventHandler(this.FormEditBookmark_Closed);
            this.ResumeLayout(false);
        }
    }
}
