/*
 * Lets the user edit one Setting's value with a control chosen by the value's runtime type, then
 * turns the input back into that same type. The constructor picks one group of controls and shows
 * it. OK reads the input back through the same type tests, with ReadNumber checking and snapping
 * numbers and Step moving them by stepSize. The Closed handler, not the menu handlers, sets
 * DialogResult. On Cancel it also clears result, and on every close it shows the calling form
 * again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Freda2
{
    /// <summary>
    /// The dialog Setting.ShowSettingDialog shows for every type but colours: a check box for
    /// on/off, a number with - and + for int and float (refused outside the setting's limits), a
    /// list for enums, encodings, fonts and textures, a text box for other text. result holds the
    /// new value, of the setting's own type, once the dialog closes with OK.
    /// </summary>
    public class FormEditSetting : Form
    {
        /// <summary>
        /// Null after Cancel, and also after OK when the choice list has nothing selected.
        /// </summary>
        public object result;

        /// <summary>
        /// Written by the menu handlers just before Close and read by the Closed handler. A close
        /// by any other route keeps the false set on Load and so counts as OK.
        /// </summary>
        private bool _mCancelButtonClicked;
        private Form returnTo;
        private Setting setting;
        // The values the choice list offers, index-aligned with comboBoxChoice.Items.
        private List<object> choices;

        public FormEditSetting(Form f, Setting s)
        {
            returnTo = f;
            setting = s;
            InitializeComponent();

            labelName.Text = s.friendlyName;
            labelDocString.Text = s.documentationString;

            // These type tests must stay in step with those in menuItemOK_Click, which reads the
            // value back by the same branches.
            object v = s.value;
            if (v is bool)
            {
                checkBoxValue.Checked = (bool)v;
                checkBoxValue.Visible = true;
            }
            else if ((v is int) || (v is float))
            {
                textBoxValue.Text = Setting.ValueToFriendlyString(v);
                // Narrowed to end at x 124, so the - and + buttons at x 130 and 186 fit beside it.
                textBoxValue.Width = 120;
                labelLimits.Text = "From " + s.minValue.ToString(CultureInfo.InvariantCulture) + " to " +
                    s.maxValue.ToString(CultureInfo.InvariantCulture) + ", in steps of " + s.stepSize.ToString(CultureInfo.InvariantCulture);
                textBoxValue.Visible = true;
                buttonMinus.Visible = true;
                buttonPlus.Visible = true;
                labelLimits.Visible = true;
            }
            else if ((v is Enum) || (v is Encoding) || (s.name == "fontname") || (s.name == "texture"))
            {
                // Font names and textures are plain strings, so they are recognised by the
                // setting's name rather than by type.
                choices = new List<object>();
                if (v is Enum)
                {
                    foreach (object o in Enum.GetValues(v.GetType()))
                    {
                        choices.Add(o);
                    }
                }
                else if (v is Encoding)
                {
                    // Names are collected without duplicates and sorted, so each encoding is
                    // offered once, in alphabetical order.
                    List<string> names = new List<string>();
                    foreach (EncodingInfo info in Encoding.GetEncodings())
                    {
                        if (!names.Contains(info.Name))
                        {
                            names.Add(info.Name);
                        }
                    }
                    names.Sort();
                    foreach (string name in names)
                    {
                        choices.Add(Encoding.GetEncoding(name));
                    }
                }
                else if (s.name == "fontname")
                {
                    choices.AddRange(Setting.FontInformation.ListInstalledFonts().ToArray());
                }
                else
                {
                    // Each .bmp file is offered by its name without the extension, so paper.bmp
                    // appears as paper. "(none)" always comes last.
                    foreach (string file in Directory.GetFiles(Program.TexturesFolder, "*.bmp"))
                    {
                        choices.Add(Path.GetFileNameWithoutExtension(file));
                    }
                    choices.Add("(none)");
                }
                foreach (object o in choices)
                {
                    comboBoxChoice.Items.Add(Setting.ValueToFriendlyString(o));
                    // Selects the entry equal to the current value. If several match, the last one
                    // wins. If none matches, nothing is selected and OK yields null.
                    if (Setting.SameValue(o, v))
                    {
                        comboBoxChoice.SelectedIndex = comboBoxChoice.Items.Count - 1;
                    }
                }
                comboBoxChoice.Visible = true;
            }
            else
            {
                // This cast requires any value not caught above to be a string.
                textBoxValue.Text = (string)v;
                textBoxValue.Visible = true;
            }
        }

        /// <summary>
        /// The number in the text box, or null (with the reason shown) when it is not a number
        /// within the setting's limits. A number between steps is taken to the nearest step.
        /// </summary>
        private object ReadNumber()
        {
            double d;
            if (!double.TryParse(textBoxValue.Text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                labelError.Text = "Please enter a number.";
                return null;
            }
            if ((d < setting.minValue) || (d > setting.maxValue))
            {
                labelError.Text = "The number must be from " + setting.minValue.ToString(CultureInfo.InvariantCulture) +
                    " to " + setting.maxValue.ToString(CultureInfo.InvariantCulture) + ".";
                return null;
            }
            if (setting.stepSize > 0)
            {
                // Counts whole steps from minValue. For example, with min 0, step 0.5 and input
                // 1.3, 1.3 / 0.5 = 2.6 rounds to 3, giving 1.5. Math.Round rounds halves to even,
                // so 2.5 steps becomes 2.
                d = setting.minValue + Math.Round((d - setting.minValue) / setting.stepSize) * setting.stepSize;
                // Rounding up can pass the top limit. With min 0, max 1, step 0.6 and input 1,
                // 1.67 rounds to 2 steps, giving 1.2, which is cut back to 1.
                d = Math.Min(d, setting.maxValue);
            }
            labelError.Text = "";
            // The result is boxed as the setting's own type. An int is rounded to whole, and a
            // float keeps 4 decimal places.
            if (setting.value is int)
            {
                return (int)Math.Round(d);
            }
            return (float)Math.Round(d, 4);
        }

        /// <summary>
        /// Moves the shown number one step down (-1) or up (1), kept within the limits. If the text
        /// is unreadable or out of range, it starts from the stored value instead, and the error
        /// ReadNumber wrote is cleared. For example, value 5, step 2 and max 6 gives 7, clamped to
        /// 6.
        /// </summary>
        private void Step(int direction)
        {
            object o = ReadNumber();
            double d = (o == null) ? Convert.ToDouble(setting.value) : Convert.ToDouble(o);
            d = Math.Max(setting.minValue, Math.Min(setting.maxValue, d + direction * setting.stepSize));
            if (setting.value is int)
            {
                textBoxValue.Text = ((int)Math.Round(d)).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                textBoxValue.Text = Setting.ValueToFriendlyString((float)Math.Round(d, 4));
            }
            labelError.Text = "";
        }

        private void buttonMinus_Click(object sender, EventArgs e)
        {
            Step(-1);
        }

        private void buttonPlus_Click(object sender, EventArgs e)
        {
            Step(1);
        }

        private void menuItemOK_Click(object sender, EventArgs e)
        {
            object v = setting.value;
            if (v is bool)
            {
                result = checkBoxValue.Checked;
            }
            else if ((v is int) || (v is float))
            {
                result = ReadNumber();
                // A number outside the limits is refused: the dialog stays open with the reason.
                if (result == null)
                {
                    return;
                }
            }
            else if (choices != null)
            {
                // The index maps straight into choices because both lists were filled in the same
                // order.
                result = (comboBoxChoice.SelectedIndex == -1) ? null : choices[comboBoxChoice.SelectedIndex];
            }
            else
            {
                result = textBoxValue.Text;
            }
            _mCancelButtonClicked = false;
            Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            _mCancelButtonClicked = true;
            Close();
        }

        private void FormEditSetting_Closed(object sender, EventArgs e)
        {
            returnTo.Show();
            // DialogResult is set here so that every close passes through one decision.
            if (_mCancelButtonClicked)
            {
                result = null;
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void FormEditSetting_Load(object sender, EventArgs e)
        {
            // Reset on each load, so a Cancel from an earlier showing does not carry over.
            _mCancelButtonClicked = false;
            // Activated needs a window manager to give the focus; without one only this hides
            // the grey screen.
            Program.GreyScreen.Hide();
        }

        private void FormEditSetting_Activated(object sender, EventArgs e)
        {
            Program.GreyScreen.Hide();
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.menuItemOK = new MenuItem();
            this.menuItemCancel = new MenuItem();
            this.labelName = new Label();
            this.labelDocString = new Label();
            this.checkBoxValue = new CheckBox();
            this.textBoxValue = new TextBox();
            this.buttonMinus = new Button();
            this.buttonPlus = new Button();
            this.labelLimits = new Label();
            this.comboBoxChoice = new ComboBox();
            this.labelError = new Label();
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
            this.labelDocString.Size = new Size(232, 50);
            //
            // checkBoxValue
            //
            this.checkBoxValue.Location = new Point(4, 82);
            this.checkBoxValue.Name = "checkBoxValue";
            this.checkBoxValue.Size = new Size(232, 30);
            this.checkBoxValue.TabIndex = 0;
            this.checkBoxValue.Text = "On";
            this.checkBoxValue.Visible = false;
            //
            // textBoxValue
            //
            this.textBoxValue.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxValue.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this.textBoxValue.Location = new Point(4, 82);
            this.textBoxValue.Name = "textBoxValue";
            this.textBoxValue.Size = new Size(232, 27);
            this.textBoxValue.TabIndex = 0;
            this.textBoxValue.Visible = false;
            //
            // buttonMinus
            //
            this.buttonMinus.Location = new Point(130, 82);
            this.buttonMinus.Name = "buttonMinus";
            this.buttonMinus.Size = new Size(50, 27);
            this.buttonMinus.TabIndex = 1;
            this.buttonMinus.Text = "-";
            this.buttonMinus.Visible = false;
            this.buttonMinus.Click += new EventHandler(this.buttonMinus_Click);
            //
            // buttonPlus
            //
            this.buttonPlus.Location = new Point(186, 82);
            this.buttonPlus.Name = "buttonPlus";
            this.buttonPlus.Size = new Size(50, 27);
            this.buttonPlus.TabIndex = 2;
            this.buttonPlus.Text = "+";
            this.buttonPlus.Visible = false;
            this.buttonPlus.Click += new EventHandler(this.buttonPlus_Click);
            //
            // labelLimits
            //
            this.labelLimits.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelLimits.Location = new Point(4, 114);
            this.labelLimits.Name = "labelLimits";
            this.labelLimits.Size = new Size(232, 20);
            this.labelLimits.Visible = false;
            //
            // comboBoxChoice
            //
            this.comboBoxChoice.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBoxChoice.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxChoice.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this.comboBoxChoice.Location = new Point(4, 82);
            this.comboBoxChoice.Name = "comboBoxChoice";
            this.comboBoxChoice.Size = new Size(232, 27);
            this.comboBoxChoice.TabIndex = 0;
            this.comboBoxChoice.Visible = false;
            //
            // labelError
            //
            this.labelError.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelError.ForeColor = Color.DarkRed;
            this.labelError.Location = new Point(4, 140);
            this.labelError.Name = "labelError";
            this.labelError.Size = new Size(232, 40);
            //
            // FormEditSetting
            //
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = Color.LightGray;
            this.ClientSize = new Size(240, 268);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.labelDocString);
            this.Controls.Add(this.checkBoxValue);
            this.Controls.Add(this.textBoxValue);
            this.Controls.Add(this.buttonMinus);
            this.Controls.Add(this.buttonPlus);
            this.Controls.Add(this.labelLimits);
            this.Controls.Add(this.comboBoxChoice);
            this.Controls.Add(this.labelError);
            this.Menu = this.mainMenu1;
            this.Name = "FormEditSetting";
            this.Text = "Freda";
            this.Load += new EventHandler(this.FormEditSetting_Load);
            this.Closed += new EventHandler(this.FormEditSetting_Closed);
            this.Activated += new EventHandler(this.FormEditSetting_Activated);
            this.ResumeLayout(false);
        }

        private MainMenu mainMenu1;
        private MenuItem menuItemOK;
        private MenuItem menuItemCancel;
        private Label labelName;
        private Label labelDocString;
        public CheckBox checkBoxValue;
        public TextBox textBoxValue;
        private Button buttonMinus;
        private Button buttonPlus;
        private Label labelLimits;
        public ComboBox comboBoxChoice;
        public Label labelError;
    }
}
