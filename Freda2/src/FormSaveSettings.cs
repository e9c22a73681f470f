/*
 * Shows each setting that has a friendly name as a checkbox in a scrolling panel and lets the user
 * pick or type a preset name. Picking a name loads that preset's settings file and ticks exactly
 * the boxes whose settings the file defines. The constructor builds the boxes from a Settings
 * object. The OK and Cancel menu items set a flag and close the form. The Closed handler shows the
 * calling form again and turns the flag into the DialogResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Freda2
{
    public class FormSaveSettings : Form
    {
        /// <summary>
        /// Set by the OK and Cancel handlers and reset to false on Load. The Closed handler reads
        /// it to choose the DialogResult.
        /// </summary>
        private bool _mCancelButtonClicked;       
        
        /// <summary>
        /// Names of only the settings that got a checkbox, in the order of ss.
        /// </summary>
        public List<string> saveableSettingNames;
        public List<CheckBox> checkBoxes;
        
        /// <summary>
        /// Stored by the constructor and shown again when this form closes.
        /// </summary>
        private Form returnTo;
        
        private void InitializeComponent()
        {
            mainMenu1 = new MainMenu();
            menuItemOK = new MenuItem();
            menuItemCancel = new MenuItem();
            comboBoxPresetName = new ComboBox();
            label1 = new Label();
            panel1 = new Panel();
            label2 = new Label();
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
            // comboBoxPresetName
            //
            comboBoxPresetName.Anchor = ((AnchorStyles.Top 
                        | AnchorStyles.Left) 
                        | AnchorStyles.Right);
            comboBoxPresetName.DropDownStyle = ComboBoxStyle.DropDown;
            comboBoxPresetName.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            comboBoxPresetName.Location = new Point(3, 40);
            comboBoxPresetName.Name = "comboBoxPresetName";
            comboBoxPresetName.Size = new Size(234, 27);
            comboBoxPresetName.TabIndex = 0;
            comboBoxPresetName.SelectedIndexChanged += new EventHandler(comboBoxPresetName_SelectedIndexChanged);
            //
            // label1
            //
            label1.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right);
            label1.Location = new Point(3, 6);
            label1.Name = "label1";
            label1.Size = new Size(233, 31);
            label1.Text = "Please select an existing preset name, or enter a new one";
            //
            // panel1
            //
            panel1.Anchor = (((AnchorStyles.Top 
                        | AnchorStyles.Bottom) 
                        | AnchorStyles.Left) 
                        | AnchorStyles.Right);
            panel1.AutoScroll = true;
            panel1.BackColor = System.Drawing.Color.White;
            panel1.Location = new Point(3, 102);
            panel1.Name = "panel1";
            panel1.Size = new Size(233, 163);
            //
            // label2
            //
            label2.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right);
            label2.Location = new Point(4, 70);
            label2.Name = "label2";
            label2.Size = new Size(232, 29);
            label2.Text = "Check the settings you want to save under this preset";
            //
            // FormSaveSettings
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = true;
            BackColor = Color.LightGray;
            ClientSize = new Size(240, 268);
            Controls.Add(label2);
            Controls.Add(panel1);
            Controls.Add(label1);
            Controls.Add(comboBoxPresetName);
            Menu = mainMenu1;
            Name = "FormSaveSettings";
            Text = "Freda";
            Load += new EventHandler(FormSaveSettings_Load);
            Closed += new EventHandler(FormSaveSettings_Closed);
            Activated += new EventHandler(FormSaveSettings_Activated);
            ResumeLayout(false);
        }

        public FormSaveSettings(Form f, Settings ss)
        {
            returnTo = f;
            // InitializeComponent must run before the loop below, because each checkbox's width is
            // taken from panel1.Width.
            this.InitializeComponent();
            
            saveableSettingNames = new List<string>();
            checkBoxes = new List<CheckBox>();

            int y = 4;
            for(int i=0; i<ss.Count; i++)
            {
                // ss indexed by a number yields a setting name; indexed by that name it yields the
                // entry holding the friendly name and value.
                string name = ss[i];
                string friendlyName = ss[name].friendlyName;
                string friendlyValue = ss[name].friendlyValueString;
                // Settings with no friendly name get no checkbox, so list positions can skip
                // indexes of ss. The control name keeps the ss index.
                if (friendlyName != "" && friendlyName != null)
                {
                    // saveableSettingNames and checkBoxes are only ever appended together, so
                    // index i in one matches index i in the other. The preset handler relies on
                    // this pairing.
                    saveableSettingNames.Add(name);

                    CheckBox c = new CheckBox();
                    c.Location = new Point(4, y);
                    c.Name = "checkBox" + i.ToString();
                    // With panel1's designed width of 233, each box is 221 wide.
                    c.Size = new Size(panel1.Width - 12, 30);
                    // Offsetting by 10 keeps the checkboxes after the preset combo box, which has
                    // TabIndex 0, in tab order.
                    c.TabIndex = i + 10;
                    // A setting named "Font size" with value "12" is labelled "Font size (12)".
                    c.Text = friendlyName + " (" + friendlyValue + ")";
                    // Boxes stack 4 pixels apart: with a height of 30, the first sits at y=4 and
                    // the second at y=38.
                    y += c.Height + 4;
                    panel1.Controls.Add(c);
                    checkBoxes.Add(c);
                }
            }
        }

        private void comboBoxPresetName_SelectedIndexChanged(object sender, EventArgs e)
        {
            string name = comboBoxPresetName.Text;
            if (name != null && name != "")
            {
                string filepath = "";
                // This entry selects the current book's own settings file rather than a preset
                // file.
                if (name != "-Whenever this book is opened-")
                {
                    // A preset called "Night" maps to Night.fst inside the presets folder.
                    filepath = Path.Combine(Program.PresetsFolder, name + ".fst");
                }
                else
                {
                    // With no book name, filepath stays empty, and File.Exists then returns false.
                    string bookName = (string)Program.Control.GetSettingValue("bookname");
                    if (bookName != null && bookName != "")
                    {
                        filepath = Program.BookSettingsFileName(bookName);
                    }
                }
                // If there is no matching file, the ticks are left as they were.
                if (File.Exists(filepath))
                {
                    Settings ss = new Settings();
                    ss.LoadFromFile(filepath);
                    // Every box is set, not only the defined ones, so the ticks match the file
                    // exactly rather than adding to earlier ticks.
                    for (int i = 0; i < checkBoxes.Count; i++)
                    {
                        if (ss.Defines(saveableSettingNames[i]))
                        {
                            checkBoxes[i].Checked = true; 
                        }
                        else
                        {
                            checkBoxes[i].Checked = false;
                        }
                    }
                }
            }
        }
        
        private void menuItemOK_Click(object sender, EventArgs e)
        {
            _mCancelButtonClicked = false;
            Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            this._mCancelButtonClicked = true;
            this.Close();
        }

        private void FormSaveSettings_Closed(object sender, EventArgs e)
        {
            // The calling form is shown again whether the user pressed OK or Cancel.
            returnTo.Show();
            // Closing the form any other way leaves the flag false from Load, so that counts as
            // OK.
            if(this._mCancelButtonClicked)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void FormSaveSettings_Load(object sender, EventArgs e)
        {
            _mCancelButtonClicked = false;
            // Activated needs a window manager to give the focus; without one only this hides
            // the grey screen.
            Program.GreyScreen.Hide();
        }

        private void FormSaveSettings_Activated(object sender, EventArgs e)
        {
            Program.GreyScreen.Hide();
        }

        #region Designer generated code
        private IContainer components = null;

        /// <summary>
        /// Releases the designer's component container, if one was created, before the base form is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private MainMenu mainMenu1;
        private MenuItem menuItemOK;
        private MenuItem menuItemCancel;
        private Label label1;
        private Panel panel1;
        /// <summary>
        /// Unlike the other controls, this one is public, so code outside the form can read the
        /// chosen preset name.
        /// </summary>
        public ComboBox comboBoxPresetName;
        private Label label2;

        #endregion
    }
}
