/*
 * A colour dialog: the caller sets the three sliders and the labels, shows the form, and reads
 * labelColour.BackColor after it closes. Each slider change calls UpdateColourLabel, which
 * repaints the swatch and the three value labels. The OK and Cancel items set
 * _mCancelButtonClicked and close the form. The Closed handler shows returnTo again and turns the
 * flag into the DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Freda2
{
    /// <summary>
    /// Chooses a colour with three sliders; labelColour shows it, and its BackColor is the result
    /// when the dialog closes with OK.
    /// </summary>
    public class FormChooseColour : Form
    {
        /// <summary>
        /// Reset to false on Load, so closing the form any way other than Cancel ends with
        /// DialogResult OK.
        /// </summary>
        private bool _mCancelButtonClicked;

        private Form returnTo;

        public FormChooseColour(Form f)
        {
            returnTo = f;
            InitializeComponent();
        }

        /// <summary>
        /// Public so that a caller setting slider values can bring the swatch and labels in line.
        /// Setting a value that differs from the current one also raises ValueChanged, which calls
        /// this.
        /// </summary>
        public void UpdateColourLabel()
        {
            // NewTrackBar limits slider values to 0–255, which is the range Color.FromArgb accepts
            // for each channel.
            labelColour.BackColor = Color.FromArgb(trackBarRed.Value, trackBarGreen.Value, trackBarBlue.Value);
            labelRed.Text = "Red " + trackBarRed.Value.ToString();
            labelGreen.Text = "Green " + trackBarGreen.Value.ToString();
            labelBlue.Text = "Blue " + trackBarBlue.Value.ToString();
        }

        private void trackBar_ValueChanged(object sender, EventArgs e)
        {
            UpdateColourLabel();
        }

        private void menuItemOK_Click(object sender, EventArgs e)
        {
            _mCancelButtonClicked = false;
            Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            _mCancelButtonClicked = true;
            Close();
        }

        private void FormChooseColour_Closed(object sender, EventArgs e)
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

        private void FormChooseColour_Load(object sender, EventArgs e)
        {
            _mCancelButtonClicked = false;
            // Activated needs a window manager to give the focus; without one only this hides
            // the grey screen.
            Program.GreyScreen.Hide();
        }

        private void FormChooseColour_Activated(object sender, EventArgs e)
        {
            Program.GreyScreen.Hide();
        }

        private TrackBar NewTrackBar(string name, int y, int tabIndex)
        {
            TrackBar t = new TrackBar();
            t.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            t.Location = new Point(64, y);
            t.Name = name;
            t.Size = new Size(172, 30);
            t.Minimum = 0;
            t.Maximum = 255;
            t.SmallChange = 1;
            // With TickFrequency 32 the 0–255 range shows eight tick steps; each page step moves
            // 16.
            t.LargeChange = 16;
            t.TickFrequency = 32;
            t.TabIndex = tabIndex;
            t.ValueChanged += new EventHandler(trackBar_ValueChanged);
            return t;
        }

        private Label NewLabel(string name, int y)
        {
            Label l = new Label();
            // The label sits 6 pixels below its slider's top so its text lines up with the slider.
            l.Location = new Point(4, y + 6);
            l.Name = name;
            l.Size = new Size(60, 20);
            return l;
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.menuItemOK = new MenuItem();
            this.menuItemCancel = new MenuItem();
            this.labelName = new Label();
            this.labelDocString = new Label();
            this.labelColour = new Label();
            this.trackBarRed = NewTrackBar("trackBarRed", 120, 0);
            this.trackBarGreen = NewTrackBar("trackBarGreen", 160, 1);
            this.trackBarBlue = NewTrackBar("trackBarBlue", 200, 2);
            this.labelRed = NewLabel("labelRed", 120);
            this.labelGreen = NewLabel("labelGreen", 160);
            this.labelBlue = NewLabel("labelBlue", 200);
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
            this.labelName.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            this.labelName.Location = new Point(4, 4);
            this.labelName.Name = "labelName";
            this.labelName.Size = new Size(232, 20);
            //
            // labelDocString
            //
            this.labelDocString.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelDocString.Location = new Point(4, 26);
            this.labelDocString.Name = "labelDocString";
            this.labelDocString.Size = new Size(232, 44);
            //
            // labelColour
            //
            this.labelColour.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelColour.BorderStyle = BorderStyle.FixedSingle;
            this.labelColour.Location = new Point(4, 74);
            this.labelColour.Name = "labelColour";
            this.labelColour.Size = new Size(232, 40);
            //
            // FormChooseColour
            //
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = Color.LightGray;
            this.ClientSize = new Size(240, 268);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.labelDocString);
            this.Controls.Add(this.labelColour);
            this.Controls.Add(this.labelRed);
            this.Controls.Add(this.trackBarRed);
            this.Controls.Add(this.labelGreen);
            this.Controls.Add(this.trackBarGreen);
            this.Controls.Add(this.labelBlue);
            this.Controls.Add(this.trackBarBlue);
            this.Menu = this.mainMenu1;
            this.Name = "FormChooseColour";
            this.Text = "Freda";
            this.Load += new EventHandler(this.FormChooseColour_Load);
            this.Closed += new EventHandler(this.FormChooseColour_Closed);
            this.Activated += new EventHandler(this.FormChooseColour_Activated);
            this.ResumeLayout(false);
        }

        private MainMenu mainMenu1;
        private MenuItem menuItemOK;
        private MenuItem menuItemCancel;
        public Label labelName;
        public Label labelDocString;
        public Label labelColour;
        private Label labelRed;
        private Label labelGreen;
        private Label labelBlue;
        public TrackBar trackBarRed;
        public TrackBar trackBarGreen;
        public TrackBar trackBarBlue;
    }
}
