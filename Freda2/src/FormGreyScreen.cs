using System;
using System.Drawing;
using System.Windows.Forms;

namespace Freda2
{
    // A plain grey full-screen backdrop, shown behind a dialog while it is open so the page
    // under it is not seen half-drawn.
    public class FormGreyScreen : Form
    {
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // FormGreyScreen
            //
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.Gray;
            this.ClientSize = Screen.PrimaryScreen.Bounds.Size;
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "FormGreyScreen";
            this.ShowInTaskbar = false;
            this.Text = "Freda";
            this.WindowState = FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        public FormGreyScreen()
        {
            InitializeComponent();
        }
    }
}
