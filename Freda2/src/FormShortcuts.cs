/*
 * Lays out a black full-screen panel with the go-to slider flanked by chapter buttons, a Go
 * button, and a grid of command buttons, each tagged with a Command and its argument. Each choice
 * sets one public flag (applyButtonClicked, returnButtonClicked, commandClicked or
 * goToSliderMoved), and command buttons also set command and commandArgument, before the panel
 * closes itself. This class never resets those flags. The slider's range, the page-or-chapter mode
 * and selectedWord are set from outside before the panel is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Freda2
{
    /// <summary>
    /// The shortcuts panel: the book commands, the go-to slider and the custom commands. It only
    /// records what was chosen and closes; FredaDisplay cancels the close, hides it and carries
    /// the command out, so one panel serves every invocation.
    /// </summary>
    public class FormShortcuts : Form
    {
        /// <summary>
        /// The word the panel was opened on; when it is null, both Look up and View image are
        /// disabled.
        /// </summary>
        public WordDetails selectedWord;
        public bool goToSliderMoved;
        public bool applyButtonClicked;
        public bool returnButtonClicked;
        public bool commandClicked;
        public bool pageNumbersUnavailableforGoTo;
        public FredaControl.Command command;
        public object commandArgument;

        public TrackBar trackBar1;
        public Button buttonChapterBack;
        public Button buttonChapterFwd;
        private Button buttonGoTo;
        private Button buttonReturn;
        private Button buttonFind;
        private Button buttonLookUp;
        private Button buttonViewImage;
        private Label labelGoTo;

        public FormShortcuts()
        {
            InitializeComponent();
        }

        private void FormShortcuts_Activated(object sender, EventArgs e)
        {
            Program.GreyScreen.Hide();
        }

        // The panel is re-used: the word it was opened on is only known when it is shown.
        private void FormShortcuts_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                // Look up and View image exclude each other: a text word enables only the first
                // and an image enables only the second.
                buttonLookUp.Enabled = (selectedWord != null && !selectedWord.isImage);
                buttonViewImage.Enabled = (selectedWord != null && selectedWord.isImage);
                UpdateGoToLabel();
            }
        }

        private void UpdateGoToLabel()
        {
            if (!trackBar1.Visible)
            {
                labelGoTo.Text = "";
            }
            else if (pageNumbersUnavailableforGoTo)
            {
                labelGoTo.Text = "Go to chapter " + trackBar1.Value + " of " + trackBar1.Maximum;
            }
            else
            {
                labelGoTo.Text = "Go to page " + trackBar1.Value + " of " + trackBar1.Maximum;
            }
        }

        private void trackBar1_ValueChanged(object sender, EventArgs e)
        {
            UpdateGoToLabel();
        }

        /// <summary>
        /// Scroll fires only when the user moves the slider, unlike ValueChanged, so setting Value
        /// from code does not mark the slider as moved.
        /// </summary>
        private void trackBar1_Scroll(object sender, EventArgs e)
        {
            goToSliderMoved = true;
        }

        private void buttonGoTo_Click(object sender, EventArgs e)
        {
            applyButtonClicked = true;
            CloseItself();
        }

        private void buttonReturn_Click(object sender, EventArgs e)
        {
            returnButtonClicked = true;
            CloseItself();
        }

        private void commandButton_Click(object sender, EventArgs e)
        {
            // Tag is the two-item array set by AddCommandButton: [0] is the Command and [1] is its
            // argument, so Font + gives FontSize with 1.
            object[] tag = (object[])((Button)sender).Tag;
            command = (FredaControl.Command)tag[0];
            commandArgument = tag[1];
            commandClicked = true;
            CloseItself();
        }

        private void buttonFind_Click(object sender, EventArgs e)
        {
            // When the search text is null or empty, Find does nothing and the panel stays open.
            FindParameters findParameters = Program.Display.GetFindParameters();
            if (findParameters.searchFor != null && findParameters.searchFor != "")
            {
                // Forwards from the top of the page; backwards from the word before it, so that
                // a word just found is not found again.
                findParameters.startAt = Program.Book.position;
                if (!findParameters.searchForwards)
                {
                    // For example, a page starting at chapter 2, word 40 starts a backward search
                    // at word 39 of chapter 2, and a page starting at word 0 gives -1.
                    findParameters.startAt = new WordRef(findParameters.startAt.c, findParameters.startAt.w - 1);
                }
                command = FredaControl.Command.Find;
                commandArgument = findParameters;
                commandClicked = true;
                CloseItself();
            }
        }

        // The panel closes itself to hand its command on; FredaDisplay cancels that close and
        // carries the command out. Any other close (the application exiting, even from this
        // panel's own Exit) goes ahead without the command being handed on again.
        private bool _mClosingItself;

        private void CloseItself()
        {
            _mClosingItself = true;
            Close();
            _mClosingItself = false;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Only a self-close reaches base.OnClosing and raises the Closing event, which is
            // where a handler can cancel the close. Any other close skips that event and goes
            // ahead.
            if (_mClosingItself)
            {
                _mClosingItself = false;
                base.OnClosing(e);
            }
        }

        private Button AddCommandButton(string text, FredaControl.Command cmd, object argument, int column, int row)
        {
            Button button = new Button();
            button.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            // Grid cells map to pixels with columns 158 px apart and rows 62 px apart from (6,
            // 150), so column 2, row 3 lands at (322, 336).
            button.Location = new Point(6 + column * 158, 150 + row * 62);
            button.Size = new Size(150, 54);
            button.Text = text;
            button.Tag = new object[] { cmd, argument };
            button.Click += new EventHandler(this.commandButton_Click);
            this.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// buttonChapterBack and buttonChapterFwd are created as command buttons and then moved
        /// beside the slider. Find's generic handler is swapped for buttonFind_Click, which builds
        /// its own argument.
        /// </summary>
        private void InitializeComponent()
        {
            this.trackBar1 = new TrackBar();
            this.labelGoTo = new Label();
            this.SuspendLayout();
            // 
            // labelGoTo
            // 
            this.labelGoTo.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this.labelGoTo.ForeColor = Color.White;
            this.labelGoTo.Location = new Point(6, 6);
            this.labelGoTo.Size = new Size(468, 28);
            this.labelGoTo.Name = "labelGoTo";
            this.Controls.Add(this.labelGoTo);
            // 
            // buttonChapterBack, trackBar1, buttonChapterFwd
            // 
            this.buttonChapterBack = AddCommandButton("|<", FredaControl.Command.ChapterBackward, null, 0, 0);
            this.buttonChapterBack.Location = new Point(6, 40);
            this.buttonChapterBack.Size = new Size(60, 48);
            this.trackBar1.Location = new Point(72, 40);
            this.trackBar1.Size = new Size(336, 48);
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.TickStyle = TickStyle.None;
            this.trackBar1.Scroll += new EventHandler(this.trackBar1_Scroll);
            this.trackBar1.ValueChanged += new EventHandler(this.trackBar1_ValueChanged);
            this.Controls.Add(this.trackBar1);
            this.buttonChapterFwd = AddCommandButton(">|", FredaControl.Command.ChapterForward, null, 0, 0);
            this.buttonChapterFwd.Location = new Point(414, 40);
            this.buttonChapterFwd.Size = new Size(60, 48);
            // 
            // buttonGoTo
            // 
            this.buttonGoTo = new Button();
            this.buttonGoTo.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this.buttonGoTo.Location = new Point(164, 92);
            this.buttonGoTo.Size = new Size(150, 48);
            this.buttonGoTo.Text = "Go";
            this.buttonGoTo.Click += new EventHandler(this.buttonGoTo_Click);
            this.Controls.Add(this.buttonGoTo);
            // 
            // the commands
            // 
            AddCommandButton("Recent book", FredaControl.Command.MostRecentBook, null, 0, 0);
            AddCommandButton("Bookshelf", FredaControl.Command.Bookshelf, null, 1, 0);
            AddCommandButton("Library", FredaControl.Command.Library, null, 2, 0);
            AddCommandButton("Contents", FredaControl.Command.TOC, null, 0, 1);
            AddCommandButton("Go back", FredaControl.Command.GoBack, null, 1, 1);
            this.buttonFind = AddCommandButton("Find...", FredaControl.Command.Find, null, 2, 1);
            this.buttonFind.Click -= new EventHandler(this.commandButton_Click);
            this.buttonFind.Click += new EventHandler(this.buttonFind_Click);
            AddCommandButton("Add bookmark", FredaControl.Command.AddBookmark, null, 0, 2);
            AddCommandButton("Bookmarks", FredaControl.Command.ViewBookmarks, null, 1, 2);
            AddCommandButton("Autoscroll", FredaControl.Command.Autoscroll, null, 2, 2);
            AddCommandButton("Font -", FredaControl.Command.FontSize, -1, 0, 3);
            AddCommandButton("Font +", FredaControl.Command.FontSize, 1, 1, 3);
            AddCommandButton("Settings", FredaControl.Command.Settings, null, 2, 3);
            this.buttonLookUp = AddCommandButton("Look up", FredaControl.Command.Custom, "LookUp", 0, 4);
            this.buttonViewImage = AddCommandButton("View image", FredaControl.Command.Custom, "ViewImage", 1, 4);
            AddCommandButton("Backlight", FredaControl.Command.Custom, "Backlight", 2, 4);
            AddCommandButton("Rotate", FredaControl.Command.Custom, "Rotate", 0, 5);
            AddCommandButton("Close book", FredaControl.Command.CloseBook, null, 1, 5);
            AddCommandButton("Close, forget", FredaControl.Command.CloseAndForgetBook, null, 2, 5);
            AddCommandButton("Exit", FredaControl.Command.ExitApp, null, 0, 6);
            // 
            // buttonReturn
            // 
            this.buttonReturn = new Button();
            this.buttonReturn.Font = new Font("Tahoma", 12F, FontStyle.Bold);
            this.buttonReturn.Location = new Point(164, 522);
            this.buttonReturn.Size = new Size(308, 54);
            this.buttonReturn.Text = "Return to book";
            this.buttonReturn.Click += new EventHandler(this.buttonReturn_Click);
            this.Controls.Add(this.buttonReturn);
            // 
            // FormShortcuts
            // 
            this.AutoScroll = true;
            this.BackColor = Color.Black;
            this.ForeColor = Color.White;
            this.ClientSize = new Size(480, 800);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.WindowState = FormWindowState.Maximized;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(0, 0);
            this.Name = "FormShortcuts";
            this.Text = "Freda";
            this.Activated += new EventHandler(this.FormShortcuts_Activated);
            this.VisibleChanged += new EventHandler(this.FormShortcuts_VisibleChanged);
            this.ResumeLayout(false);
        }
    }
}
