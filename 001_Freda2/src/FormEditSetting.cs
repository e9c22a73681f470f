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
        public object result;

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

            object v = s.value;
            if (v is bool)
            {
                checkBoxValue.Checked = (bool)v;
                checkBoxValue.Visible = true;
            }
            else if ((v is int) || (v is float))
            {
                textBoxValue.Text = Setting.ValueToFriendlyString(v);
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
                    foreach (string file in Directory.GetFiles(Program.TexturesFolder, "*.bmp"))
                    {
                        choices.Add(Path.GetFileNameWithoutExtension(file));
                    }
                    choices.Add("(none)");
                }
                foreach (object o in choices)
                {
                    comboBoxChoice.Items.Add(Setting.ValueToFriendlyString(o));
                    if (Setting.SameValue(o, v))
                    {
                        comboBoxChoice.SelectedIndex = comboBoxChoice.Items.Count - 1;
                    }
                }
                comboBoxChoice.Visible = true;
            }
            else
            {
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
                d = setting.minValue + Math.Round((d - setting.minValue) / setting.stepSize) * setting.stepSize;
                d = Math.Min(d, setting.maxValue);
            }
            labelError.Text = "";
            if (setting.value is int)
            {
                return (int)Math.Round(d);
            }
            return (float)Math.Round(d, 4);
        }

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
            mainMenu1 = new MainMenu();
            menuItemOK = new MenuItem();
            menuItemCancel = new MenuItem();
            labelName = new Label();
            labelDocString = new Label();
            checkBoxValue = new CheckBox();
            textBoxValue = new TextBox();
            buttonMinus = new Button();
            buttonPlus = new Button();
            labelLimits = new Label();
            comboBoxChoice = new ComboBox();
            labelError = new Label();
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
            labelDocString.Size = new Size(232, 50);
            //
            // checkBoxValue
            //
            checkBoxValue.Location = new Point(4, 82);
            checkBoxValue.Name = "checkBoxValue";
            checkBoxValue.Size = new Size(232, 30);
            checkBoxValue.TabIndex = 0;
            checkBoxValue.Text = "On";
            checkBoxValue.Visible = false;
            //
            // textBoxValue
            //
            textBoxValue.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxValue.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            textBoxValue.Location = new Point(4, 82);
            textBoxValue.Name = "textBoxValue";
            textBoxValue.Size = new Size(232, 27);
            textBoxValue.TabIndex = 0;
            textBoxValue.Visible = false;
            //
            // buttonMinus
            //
            buttonMinus.Location = new Point(130, 82);
            buttonMinus.Name = "buttonMinus";
            buttonMinus.Size = new Size(50, 27);
            buttonMinus.TabIndex = 1;
            buttonMinus.Text = "-";
            buttonMinus.Visible = false;
            buttonMinus.Click += new EventHandler(buttonMinus_Click);
            //
            // buttonPlus
            //
            buttonPlus.Location = new Point(186, 82);
            buttonPlus.Name = "buttonPlus";
            buttonPlus.Size = new Size(50, 27);
            buttonPlus.TabIndex = 2;
            buttonPlus.Text = "+";
            buttonPlus.Visible = false;
            buttonPlus.Click += new EventHandler(buttonPlus_Click);
            //
            // labelLimits
            //
            labelLimits.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelLimits.Location = new Point(4, 114);
            labelLimits.Name = "labelLimits";
            labelLimits.Size = new Size(232, 20);
            labelLimits.Visible = false;
            //
            // comboBoxChoice
            //
            comboBoxChoice.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            comboBoxChoice.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxChoice.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            comboBoxChoice.Location = new Point(4, 82);
            comboBoxChoice.Name = "comboBoxChoice";
            comboBoxChoice.Size = new Size(232, 27);
            comboBoxChoice.TabIndex = 0;
            comboBoxChoice.Visible = false;
            //
            // labelError
            //
            labelError.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelError.ForeColor = Color.DarkRed;
            labelError.Location = new Point(4, 140);
            labelError.Name = "labelError";
            labelError.Size = new Size(232, 40);
            //
            // FormEditSetting
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = true;
            BackColor = Color.LightGray;
            ClientSize = new Size(240, 268);
            Controls.Add(labelName);
            Controls.Add(labelDocString);
            Controls.Add(checkBoxValue);
            Controls.Add(textBoxValue);
            Controls.Add(buttonMinus);
            Controls.Add(buttonPlus);
            Controls.Add(labelLimits);
            Controls.Add(comboBoxChoice);
            Controls.Add(labelError);
            Menu = mainMenu1;
            Name = "FormEditSetting";
            Text = "Freda";
            Load += new EventHandler(FormEditSetting_Load);
            Closed += new EventHandler(FormEditSetting_Closed);
            Activated += new EventHandler(FormEditSetting_Activated);
            ResumeLayout(false);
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
