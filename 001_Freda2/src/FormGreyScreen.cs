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
            SuspendLayout();
            //
            // FormGreyScreen
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.Gray;
            ClientSize = Screen.PrimaryScreen.Bounds.Size;
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Location = new Point(0, 0);
            MinimizeBox = false;
            Name = "FormGreyScreen";
            ShowInTaskbar = false;
            Text = "Freda";
            WindowState = FormWindowState.Maximized;
            ResumeLayout(false);
        }

        public FormGreyScreen()
        {
            InitializeComponent();
        }
    }
}
