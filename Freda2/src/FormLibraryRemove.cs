/*
 * Lists library sources and removes every book from the one the user picks. The opening form is
 * kept in returnTo and shown again when this form closes through Dismiss or after a removal.
 * Removal asks for confirmation when FredaLibrary.CountSource reports more than one book. Entries
 * must be in listBoxSources before Load runs, because Load measures them to size the list.
 */
using System;
using System.Windows.Forms;

namespace Freda2
{
    public class FormLibraryRemove : Form
    {
        /// <summary>
        /// Dismiss and a completed removal both call Show on this form, so it must be set to a real
        /// form.
        /// </summary>
        public Form returnTo;

        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuItemRemove;
        public ListBox listBoxSources;
        private MenuItem menuItemDismiss;
        private Panel panel1;
        private Label label1;

        public FormLibraryRemove(Form f)
        {
            returnTo = f;
            InitializeComponent();
        }

        private void menuItemDismiss_Click(object sender, EventArgs e)
        {
            Close();
            returnTo.Show();
        }

        private void menuItemDeleteSource_Click(object sender, EventArgs e)
        {
            // -1 means nothing is selected, and the click is ignored.
            if (listBoxSources.SelectedIndex != -1)
            {

                // Each item is cast to string, so every entry added to the list must be a string.
                string source = (string)listBoxSources.Items[listBoxSources.SelectedIndex];
                int n = FredaLibrary.CountSource(source);
                bool doIt = true;
                // Confirmation is asked only when more than one book would go. A source with one
                // or no books is removed without asking. No is the default button.
                if (n > 1)
                {
                    DialogResult yesnoAnswer;
                    yesnoAnswer = MessageBox.Show("Do you really want to remove " + n.ToString() + " books from the library?", "Freda",
                                                        MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                                        MessageBoxDefaultButton.Button2);
                    if (yesnoAnswer == DialogResult.No)
                    {
                        doIt = false;
                    }

                }
                if (doIt)
                {
                    // The grey screen covers the display while DeleteSource runs, and is hidden
                    // before control returns.
                    Program.GreyScreen.Show();
                    FredaLibrary.DeleteSource(source);
                    Close();
                    Program.GreyScreen.Hide();
                    returnTo.Show();
                }
            }
        }

        private void FormLibraryRemove_Load(object sender, EventArgs e)
        {
            // The list is at least the client width less 10 and widens to the widest entry, so
            // panel1 can scroll sideways. A 240 client with short names gives 230 + 5 = 235.
            int maxWidth = ClientRectangle.Width - 10; // (allow for padding)
            System.Drawing.Graphics g = CreateGraphics();
            foreach (string s in listBoxSources.Items)
            {
                // MeasureString gives a float width, and the cast drops the fraction before the
                // comparison.
                maxWidth = Math.Max(maxWidth, (int)g.MeasureString(s, listBoxSources.Font).Width);
            }
            g.Dispose();
            listBoxSources.Width = maxWidth + 5;   // (+5 fudge factor!)
        }

        private void FormLibraryRemove_Activated(object sender, EventArgs e)
        {
            // The grey screen is hidden every time this form becomes active, including its first
            // showing.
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

        /// <summary>
        /// Remove Source is wired to menuItemDeleteSource_Click. panel1 scrolls automatically, so a
        /// list widened in Load can be scrolled sideways inside it.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.menuItemRemove = new MenuItem();
            this.menuItemDismiss = new MenuItem();
            this.listBoxSources = new ListBox();
            this.panel1 = new Panel();
            this.label1 = new Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemRemove);
            this.mainMenu1.MenuItems.Add(this.menuItemDismiss);
            // 
            // menuItemRemove
            // 
            this.menuItemRemove.Text = "Remove Source";
            this.menuItemRemove.Click += new EventHandler(this.menuItemDeleteSource_Click);
            // 
            // menuItemDismiss
            // 
            this.menuItemDismiss.Text = "Dismiss";
            this.menuItemDismiss.Click += new EventHandler(this.menuItemDismiss_Click);
            // 
            // listBoxSources
            // 
            this.listBoxSources.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.listBoxSources.Location = new System.Drawing.Point(3, 3);
            this.listBoxSources.Name = "listBoxSources";
            this.listBoxSources.Size = new System.Drawing.Size(161, 184);
            this.listBoxSources.TabIndex = 3;
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.panel1.AutoScroll = true;
            this.panel1.BackColor = System.Drawing.Color.LightGray;
            this.panel1.Controls.Add(this.listBoxSources);
            this.panel1.Location = new System.Drawing.Point(4, 54);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(233, 211);
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label1.Location = new System.Drawing.Point(4, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(232, 48);
            this.label1.Text = "All books from the selected source will be removed.  Please select a source from the list:";
            // 
            // FormLibraryRemove
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.LightGray;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.Menu = this.mainMenu1;
            this.Name = "FormLibraryRemove";
            this.Text = "Freda";
            this.Load += new EventHandler(this.FormLibraryRemove_Load);
            this.Activated += new EventHandler(this.FormLibraryRemove_Activated);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }
}
