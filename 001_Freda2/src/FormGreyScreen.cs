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
            ClientSize = new Size(240, 320);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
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
