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
        private bool _mCancelButtonClicked;

        private Form returnTo;

        public FormChooseColour(Form f)
        {
            returnTo = f;
            InitializeComponent();
        }

        public void UpdateColourLabel()
        {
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
            t.LargeChange = 16;
            t.TickFrequency = 32;
            t.TabIndex = tabIndex;
            t.ValueChanged += new EventHandler(trackBar_ValueChanged);
            return t;
        }

        private Label NewLabel(string name, int y)
        {
            Label l = new Label();
            l.Location = new Point(4, y + 6);
            l.Name = name;
            l.Size = new Size(60, 20);
            return l;
        }

        private void InitializeComponent()
        {
            mainMenu1 = new MainMenu();
            menuItemOK = new MenuItem();
            menuItemCancel = new MenuItem();
            labelName = new Label();
            labelDocString = new Label();
            labelColour = new Label();
            trackBarRed = NewTrackBar("trackBarRed", 120, 0);
            trackBarGreen = NewTrackBar("trackBarGreen", 160, 1);
            trackBarBlue = NewTrackBar("trackBarBlue", 200, 2);
            labelRed = NewLabel("labelRed", 120);
            labelGreen = NewLabel("labelGreen", 160);
            labelBlue = NewLabel("labelBlue", 200);
            SuspendLayout();
            //
            // mainMenu1
            //
            mainMenu1.MenuItems.Add(menuItemOK);
            mainMenu1.MenuItems.Add(menuItemCancel);
            //
            // menuItemOK
            //
            menuItemOK.Text = "OK";
            menuItemOK.Click += new EventHandler(menuItemOK_Click);
            //
            // menuItemCancel
            //
            menuItemCancel.Text = "Cancel";
            menuItemCancel.Click += new EventHandler(menuItemCancel_Click);
            //
            // labelName
            //
            labelName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelName.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            labelName.Location = new Point(4, 4);
            labelName.Name = "labelName";
            labelName.Size = new Size(232, 20);
            //
            // labelDocString
            //
            labelDocString.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelDocString.Location = new Point(4, 26);
            labelDocString.Name = "labelDocString";
            labelDocString.Size = new Size(232, 44);
            //
            // labelColour
            //
            labelColour.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelColour.BorderStyle = BorderStyle.FixedSingle;
            labelColour.Location = new Point(4, 74);
            labelColour.Name = "labelColour";
            labelColour.Size = new Size(232, 40);
            //
            // FormChooseColour
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = true;
            BackColor = Color.LightGray;
            ClientSize = new Size(240, 268);
            Controls.Add(labelName);
            Controls.Add(labelDocString);
            Controls.Add(labelColour);
            Controls.Add(labelRed);
            Controls.Add(trackBarRed);
            Controls.Add(labelGreen);
            Controls.Add(trackBarGreen);
            Controls.Add(labelBlue);
            Controls.Add(trackBarBlue);
            Menu = mainMenu1;
            Name = "FormChooseColour";
            Text = "Freda";
            Load += new EventHandler(FormChooseColour_Load);
            Closed += new EventHandler(FormChooseColour_Closed);
            Activated += new EventHandler(FormChooseColour_Activated);
            ResumeLayout(false);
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
