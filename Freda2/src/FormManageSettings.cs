/*
 * Shows a Settings object as a list plus a drawn preview of the text appearance, and lets the user
 * edit single settings, load or save presets, or apply one directly. The constructor calls both
 * refresh methods with true to snapshot the starting values; every later refresh passes false, so
 * the list and preview compare against that first snapshot. Each editing dialog is opened after
 * showing Program.GreyScreen and hiding this form. Edits are written straight into the shared
 * Settings object; Cancel only changes the DialogResult the caller sees, and on close the form
 * passed as returnTo is shown again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using OpenNETCF.Drawing;

namespace Freda2
{
    public partial class FormManageSettings : Form
    {

        /// <summary>
        /// The same Settings instance the caller passed in, so changes here are visible to the
        /// caller without copying back.
        /// </summary>
        public Settings settings;
        /// <summary>
        /// Read in the Closed handler to choose between DialogResult.Cancel and OK; only
        /// menuItemCancel_Click sets it to true.
        /// </summary>
        bool _mCancelButtonClicked = false;

        /// <summary>
        /// Snapshot of the appearance settings taken on the first RefreshAppearanceImage call, used
        /// later to decide whether the preview frame turns black.
        /// </summary>
        private Color bgColourInitial;
        private Color fgColourInitial;
        private Color hrefColourInitial;
        private string fontNameInitial;
        private int fontSizeInitial;
        private string textureNameInitial;

        /// <summary>
        /// Form shown again from the Closed handler, whichever way this form closes.
        /// </summary>
        private Form returnTo;


        public FormManageSettings(Form f, Settings s)
        {
            returnTo = f;
            settings = s;
            InitializeComponent();

            int smallScreenDimension = Math.Min((int)Program.Control.GetSettingValue("screenwidth"),
                (int)Program.Control.GetSettingValue("screenheight"));

            // Passing true here must happen before any edit, because these calls store the
            // baseline values later refreshes compare against.
            this.RefreshSettingsList(true);
            this.RefreshAppearanceImage(true);
            this.RefreshPresetsMenu();
            this.settingsListBox1.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds the Use Preset submenu with one item per file in the presets folder, labelled
        /// by file name without extension; menuItemPreset_Click turns the label back into a path by
        /// appending ".fst".
        /// </summary>
        private void RefreshPresetsMenu()
        {
            this.menuItemUsePreset.MenuItems.Clear();
            foreach (string filePath in Directory.GetFiles(Program.PresetsFolder))
            {
                MenuItem item = new MenuItem();
                item.Text = Path.GetFileNameWithoutExtension(filePath);
                item.Click += new EventHandler(menuItemPreset_Click);
                menuItemUsePreset.MenuItems.Add(item);
            }
        }


        /// <summary>
        /// With recordInitialValues false, only SettingsToDisplay is rebuilt and
        /// InitialSettingValues keeps the values from the earlier call; both lists are filled in
        /// the same settings order and under the same filter.
        /// </summary>
        private void RefreshSettingsList(bool recordInitialValues)
        {

            this.settingsListBox1.SettingsToDisplay.Clear();
            if (recordInitialValues == true)
            {
                this.settingsListBox1.InitialSettingValues.Clear();
            }

            for (int i = 0; i < settings.Count; i++)
            {
                string settingName = settings[i];
                string friendlyName = settings[settingName].friendlyName;
                string friendlyValueString = settings[settingName].friendlyValueString;

                // On a non-touch UI every setting with a friendly name is listed; otherwise the
                // six font, texture and colour settings are left out because they are edited
                // through the preview picture instead.
                bool nontouch = (bool)Program.Control.GetSettingValue("nontouchscreenui");
                if (nontouch)
                {
                    if ((friendlyName != "") && (friendlyName != null)) // don't show settings with no friendly name
                    {
                        this.settingsListBox1.SettingsToDisplay.Add(settings[settingName]);
                        if (recordInitialValues == true)
                        {
                            this.settingsListBox1.InitialSettingValues.Add(friendlyValueString);
                        }
                    }
                }
                else
                {
                    if ((friendlyName != "") && (friendlyName != null) && (settingName != "fontname") &&
                        (settingName != "fontsize") && (settingName != "texture") && (settingName != "bgcolor") &&
                        (settingName != "fgcolor") && (settingName != "hrefcolor")) // don't show settings with no friendly name or these with their own place
                    {
                        this.settingsListBox1.SettingsToDisplay.Add(settings[settingName]);
                        if (recordInitialValues == true)
                        {
                            this.settingsListBox1.InitialSettingValues.Add(friendlyValueString);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Draws four nested rectangles, each Inflate(-3, -3) shrinking 3 pixels per side. For the
        /// 240x40 picture: white at (3,3,234,34), a marker ring at (6,6,228,28), white at
        /// (9,9,222,22), and the background area at (12,12,216,16) where the text is drawn.
        /// </summary>
        private void RefreshAppearanceImage(bool recordInitialValues)
        {
            string fontName = (string)settings["fontname"].value;
            int fontSize = (int)settings["fontsize"].value;
            string textureName = (string)settings["texture"].value;
            Color bgColour = (Color)settings["bgcolor"].value;
            Color fgColour = (Color)settings["fgcolor"].value;
            Color hrefColour = (Color)settings["hrefcolor"].value;

            // used to see if settings changed, so the displayed colours can be altered
            bool changed = false;
            // True stores the current values as the baseline; false compares against the stored
            // baseline, so changed is true if any of the six values differs from when the form
            // opened.
            if (recordInitialValues == true)
            {
                fontNameInitial = fontName;
                fontSizeInitial = fontSize;
                bgColourInitial = bgColour;
                fgColourInitial = fgColour;
                hrefColourInitial = hrefColour;
                textureNameInitial = textureName;
            }
            else
            {
                if ((fontNameInitial != fontName) || (fontSizeInitial != fontSize) ||
                    (bgColourInitial != bgColour) || (fgColourInitial != fgColour) ||
                    (hrefColourInitial != hrefColour) || (textureNameInitial != textureName))
                {
                    changed = true;
                }
            }


            // The brushes made with new SolidBrush are not disposed.
            Font font = new Font(fontName, (float)fontSize, FontStyle.Regular);

            int height = this.pictureBoxTextAppearance.Height;
            int width = this.pictureBoxTextAppearance.Width;
            Bitmap bmp = new Bitmap(width, height);
            Graphics gr = Graphics.FromImage(bmp);

            Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            rect.Inflate(-3, -3);
            gr.FillRectangle(new SolidBrush(Color.White), rect);

            rect.Inflate(-3, -3);
            // The second ring is black when the appearance differs from the baseline and light
            // grey, matching the form background, when it does not.
            if (changed)
            {
                gr.FillRectangle(new SolidBrush(Color.Black), rect);
            }
            else
            {
                gr.FillRectangle(new SolidBrush(Color.LightGray), rect);
            }


            rect.Inflate(-3, -3);
            gr.FillRectangle(new SolidBrush(Color.White), rect);

            rect.Inflate(-3, -3);
            // An empty, null or "(none)" texture fills with the background colour; any other name
            // loads "<name>.bmp" from the textures folder and tiles it as a TextureBrush.
            if ((textureName == null) || (textureName == "") || (textureName == "(none)"))
            {
                gr.FillRectangle(new SolidBrush(bgColour), rect);
            }
            else
            {
                string filePath = Path.Combine(Program.TexturesFolder, textureName + ".bmp");
                Bitmap texture = new Bitmap(filePath);
                TextureBrush brush = new TextureBrush(texture);
                gr.FillRectangle(brush, rect);
                brush.Dispose();
                texture.Dispose();
            }

            string text = "Text Appearance";

            SizeF stringSize = gr.MeasureString(text, font);
            // Centres the text in the innermost rectangle, e.g. a 100-pixel-wide string gives left
            // = 12 + (216 - 100) / 2 = 70.
            int left = rect.Left + (rect.Width - (int)stringSize.Width) / 2;
            int top = rect.Top + (rect.Height - (int)stringSize.Height) / 2;

            gr.DrawString(text, font, new SolidBrush(fgColour), left, top);
            font.Dispose();


            // The previous preview bitmap is disposed before the new one replaces it, so each
            // refresh releases the old image.
            if (this.pictureBoxTextAppearance.Image != null)
            {
                this.pictureBoxTextAppearance.Image.Dispose();
            }
            this.pictureBoxTextAppearance.Image = bmp;
            gr.Dispose();
        }


        /// <summary>
        /// Loads the chosen preset into the settings immediately and closes with the OK result,
        /// without reopening the list.
        /// </summary>
        private void menuItemPreset_Click(object sender, EventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            string preset = item.Text;
            string filePath = Path.Combine(Program.PresetsFolder, preset + ".fst");
            this.settings.LoadFromFile(filePath);
            this._mCancelButtonClicked = false;
            this.Close();
        }

        private void menuItemUseSettings_Click(object sender, EventArgs e)
        {
            this._mCancelButtonClicked = false;
            this.Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            this._mCancelButtonClicked = true;
            this.Close();
        }

        /// <summary>
        /// DialogResult is set here from the flag, so a caller waiting on ShowDialog receives
        /// Cancel only after the Cancel menu item.
        /// </summary>
        private void FormManageSettings_Closed(object sender, EventArgs e)
        {
            this.returnTo.Show();
            if (this._mCancelButtonClicked)
            {
                this.DialogResult = DialogResult.Cancel;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Clears the flag each time the form loads.
        /// </summary>
        private void FormManageSettings_Load(object sender, EventArgs e)
        {
            this._mCancelButtonClicked = false;
        }

        /// <summary>
        /// After FormTextAppearance returns OK, the preview is redrawn against the baseline so the
        /// ring shows whether the appearance now differs.
        /// </summary>
        private void pictureBoxTextAppearance_Click(object sender, EventArgs e)
        {
            FormTextAppearance form = new FormTextAppearance(this, this.settings);
            Program.GreyScreen.Show();
            this.Hide();
            if (form.ShowDialog() == DialogResult.OK)
            {
                this.RefreshAppearanceImage(false);
            }
        }

        /// <summary>
        /// Offers existing preset names plus, when a book is open, a special entry that saves to
        /// that book's settings file instead of the presets folder.
        /// </summary>
        private void menuItemSave_Click(object sender, EventArgs e)
        {
            FormSaveSettings form = new FormSaveSettings(this, this.settings);
            form.comboBoxPresetName.Items.Clear();
            foreach (string filePath in Directory.GetFiles(Program.PresetsFolder))
            {
                form.comboBoxPresetName.Items.Add(Path.GetFileNameWithoutExtension(filePath));
            }
            if (!Program.Book.noBook)
            {
                form.comboBoxPresetName.Items.Add("-Whenever this book is opened-");
            }


            Program.GreyScreen.Show();
            this.Hide();
            if (form.ShowDialog() == DialogResult.OK)
            {
                string presetName = form.comboBoxPresetName.Text;
                if ((presetName != null) && (presetName != ""))
                {
                    Settings differenceSettings = new Settings();
                    // checkBoxes[i] and saveableSettingNames[i] are paired by index; only checked
                    // settings are copied into a new Settings object, so a preset holds just those
                    // values.
                    for (int i = 0; i < form.checkBoxes.Count; i++)
                    {
                        if (form.checkBoxes[i].Checked)
                        {
                            string name = form.saveableSettingNames[i];
                            Setting setting = settings[name];
                            differenceSettings.Import(setting);
                        }
                    }
                    if (presetName != "-Whenever this book is opened-")
                    {
                        string filePath = Path.Combine(Program.PresetsFolder, presetName + ".fst");
                        differenceSettings.SaveToFile(filePath);
                    }
                    else
                    {
                        string bookName = (string)settings["bookname"].value;
                        // With no book name stored, the book entry saves nothing.
                        if ((bookName != null) && (bookName != ""))
                        {
                            string filePath = Program.BookSettingsFileName(bookName);
                            differenceSettings.SaveToFile(filePath);
                        }
                    }
                }
                // Runs after any OK, even when the name was empty and nothing was saved.
                this.RefreshPresetsMenu();
            }
        }


        private void menuItemLoad_Click(object sender, EventArgs e)
        {
            FormLoadSettings form = new FormLoadSettings(this);
            form.listBoxSettingsName.Items.Clear();
            foreach (string filePath in Directory.GetFiles(Program.PresetsFolder))
            {
                form.listBoxSettingsName.Items.Add(Path.GetFileNameWithoutExtension(filePath));
            }
            // The factory entry is matched by its exact text below and reloads factory values
            // instead of reading a file.
            form.listBoxSettingsName.Items.Add("-Restore Factory Settings-");
            Program.GreyScreen.Show();
            this.Hide();
            if (form.ShowDialog() == DialogResult.OK)
            {
                // OK with no selection leaves the settings and display untouched.
                if (form.listBoxSettingsName.SelectedIndex != -1)
                {
                    string presetName = (string)form.listBoxSettingsName.SelectedItem;
                    if (presetName == "-Restore Factory Settings-") { this.settings.LoadFactorySettings(); }
                    else
                    {
                        string filePath = Path.Combine(Program.PresetsFolder, presetName + ".fst");
                        this.settings.LoadFromFile(filePath);
                    }

                    this.RefreshSettingsList(false);

                    this.RefreshAppearanceImage(false);
                }
            }
        }

        private void settingsListBox1_ItemClicked(object sender, EventArgs e)
        {
            int index = this.settingsListBox1.SelectedIndex;
            // Guards against no selection and against an index past the displayed settings.
            if ((index != -1) && (index < this.settingsListBox1.SettingsToDisplay.Count))
            {
                Setting setting = this.settingsListBox1.SettingsToDisplay[index];
                string settingName = setting.name;

                Program.GreyScreen.Show();
                this.Hide();
                // A null result means the setting dialog produced no value, and the setting is
                // left as it was.
                object result = setting.ShowSettingDialog(this);


                if (result != null) 
                { 
                    // The value is written both through the Settings lookup by name and onto the
                    // listed Setting object.
                    this.settings[settingName].value = result;
                    setting.value = result;
                }
                // Both refreshes run even when nothing changed, redrawing the list and preview
                // against the baseline.
                this.RefreshSettingsList(false);
                this.RefreshAppearanceImage(false);
            }
        }
    }
}
