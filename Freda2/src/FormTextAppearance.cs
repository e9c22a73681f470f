/*
 * Lets the user edit the text appearance settings (foreground, background and link colours, font
 * name, font size and background texture) and shows a live preview of them. The constructor copies
 * the three colours from the shared Settings into fields and fills the three combo boxes,
 * selecting the stored values. The colour buttons hide this form while a modal FormChooseColour
 * runs and keep the picked colour, and each accepted change redraws the preview through
 * RefreshAppearanceImage. When the form closes, returnTo is shown again and, unless Cancel was
 * chosen, the fields and combo selections are written back into settings.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Text;

namespace Freda2
{
	public class FormTextAppearance : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemOK;
		private System.Windows.Forms.MenuItem menuItemCancel;
		private System.Windows.Forms.Button buttonForeground;
		private System.Windows.Forms.Button buttonLink;
		private System.Windows.Forms.Button buttonBackground;
		private System.Windows.Forms.ComboBox comboBoxFontName;
		private System.Windows.Forms.ComboBox comboBoxFontSize;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBoxTexture;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.PictureBox pictureBoxAppearance;
			
	    /// <summary>
	    /// Shared settings object, read by the constructor and written only in
	    /// FormTextAppearance_Closed when the form was not cancelled.
	    /// </summary>
	    public Settings settings;

        /// <summary>
        /// Working copies of the colours; the colour buttons change these, and settings is updated
        /// only on close.
        /// </summary>
        public Color fgColour;
        public Color bgColour;
        public Color linkColour;
	
        /// <summary>
        /// Form shown again when this one closes, whether the user chose OK or Cancel.
        /// </summary>
        public System.Windows.Forms.Form returnTo;

        protected override void Dispose(bool disposing)
		{
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemOK = new System.Windows.Forms.MenuItem();
			this.menuItemCancel = new System.Windows.Forms.MenuItem();
			this.buttonForeground = new System.Windows.Forms.Button();
			this.buttonLink = new System.Windows.Forms.Button();
			this.buttonBackground = new System.Windows.Forms.Button();
			this.comboBoxFontName = new System.Windows.Forms.ComboBox();
			this.comboBoxFontSize = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxTexture = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.pictureBoxAppearance = new System.Windows.Forms.PictureBox();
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
			this.menuItemOK.Click += new System.EventHandler(this.menuItemOK_Click);
			// 
			// menuItemCancel
			// 
			this.menuItemCancel.Text = "Cancel";
			this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
			// 
			// buttonForeground
			// 
			this.buttonForeground.Location = new System.Drawing.Point(7, 6);
			this.buttonForeground.Name = "buttonForeground";
			this.buttonForeground.Size = new System.Drawing.Size(94, 28);
			this.buttonForeground.TabIndex = 0;
			this.buttonForeground.Text = "Foreground";
			this.buttonForeground.Click += new System.EventHandler(this.buttonForeground_Click);
			// 
			// buttonLink
			// 
			this.buttonLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonLink.Location = new System.Drawing.Point(142, 6);
			this.buttonLink.Name = "buttonLink";
			this.buttonLink.Size = new System.Drawing.Size(94, 28);
			this.buttonLink.TabIndex = 1;
			this.buttonLink.Text = "Link text";
			this.buttonLink.Click += new System.EventHandler(this.buttonLink_Click);
			// 
			// buttonBackground
			// 
			this.buttonBackground.Location = new System.Drawing.Point(7, 48);
			this.buttonBackground.Name = "buttonBackground";
			this.buttonBackground.Size = new System.Drawing.Size(94, 28);
			this.buttonBackground.TabIndex = 2;
			this.buttonBackground.Text = "Background";
			this.buttonBackground.Click += new System.EventHandler(this.buttonBackground_Click);
			// 
			// comboBoxFontName
			// 
			this.comboBoxFontName.Location = new System.Drawing.Point(28, 108);
			this.comboBoxFontName.Name = "comboBoxFontName";
			this.comboBoxFontName.Size = new System.Drawing.Size(136, 22);
			this.comboBoxFontName.TabIndex = 3;
			this.comboBoxFontName.SelectedIndexChanged += new System.EventHandler(this.comboBoxFontName_SelectedIndexChanged);
			// 
			// comboBoxFontSize
			// 
			this.comboBoxFontSize.Location = new System.Drawing.Point(180, 108);
			this.comboBoxFontSize.Name = "comboBoxFontSize";
			this.comboBoxFontSize.Size = new System.Drawing.Size(57, 22);
			this.comboBoxFontSize.TabIndex = 4;
			this.comboBoxFontSize.SelectedIndexChanged += new System.EventHandler(this.comboBoxFontSize_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(28, 87);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(94, 18);
			this.label1.Text = "Font Name";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(180, 87);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(57, 18);
			this.label2.Text = "Size";
			// 
			// comboBoxTexture
			// 
			this.comboBoxTexture.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxTexture.Location = new System.Drawing.Point(164, 54);
			this.comboBoxTexture.Name = "comboBoxTexture";
			this.comboBoxTexture.Size = new System.Drawing.Size(73, 22);
			this.comboBoxTexture.TabIndex = 5;
			this.comboBoxTexture.SelectedIndexChanged += new System.EventHandler(this.comboBoxTexture_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label3.Location = new System.Drawing.Point(111, 54);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(47, 22);
			this.label3.Text = "Texture";
			// 
			// pictureBoxAppearance
			// 
			this.pictureBoxAppearance.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBoxAppearance.Location = new System.Drawing.Point(7, 136);
			this.pictureBoxAppearance.Name = "pictureBoxAppearance";
            this.pictureBoxAppearance.Size = new System.Drawing.Size(228, 129);
			this.pictureBoxAppearance.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxAppearance_Paint);
			// 
			// FormTextAppearance
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.LightGray;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.pictureBoxAppearance);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.comboBoxTexture);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBoxFontSize);
			this.Controls.Add(this.comboBoxFontName);
			this.Controls.Add(this.buttonBackground);
			this.Controls.Add(this.buttonLink);
			this.Controls.Add(this.buttonForeground);
			this.Menu = this.mainMenu1;
			this.Name = "FormTextAppearance";
			this.Text = "Freda";
			this.Load += new System.EventHandler(this.FormTextAppearance_Load);
			this.Closed += new System.EventHandler(this.FormTextAppearance_Closed);
			this.Activated += new System.EventHandler(this.FormTextAppearance_Activated);
			this.ResumeLayout(false);
		}
		#endregion
		
		/// <summary>
		/// InitializeComponent must run before the combo boxes are filled. Setting their
		/// SelectedIndex fires the change handlers, but RefreshAppearanceImage does nothing until
		/// both font combos have a selection.
		/// </summary>
		public FormTextAppearance(Form fm, Settings s)
		{
            returnTo = fm;
			InitializeComponent();
			settings = s;

			fgColour = (Color)s["fgcolor"].value;
			bgColour = (Color)s["bgcolor"].value;
			linkColour = (Color)s["hrefcolor"].value;
			
			List<string> fonts = Setting.FontInformation.ListInstalledFonts();
			// Stays -1 if the stored font is not installed, which leaves no selection; on close
			// the stored font name is then kept.
			int index = -1;
			comboBoxFontName.Items.Clear();
			for (int i = 0; i < fonts.Count; i++)
			{
			    comboBoxFontName.Items.Add(fonts[i]);
			    if (fonts[i] == (string)settings["fontname"].value)
			    {
			        index = i;
			    }
			}
			comboBoxFontName.SelectedIndex = index;
			
			int h = 0;
			index = -1;
			comboBoxFontSize.Items.Clear();
			// Lists the allowed sizes from the setting's range; for example, min 8, max 12 and
			// step 2 give "8", "10", "12". h counts the items added, so index is the list position
			// of the stored size.
			for (int i = (int)settings["fontsize"].minValue; i <= (int)settings["fontsize"].maxValue; i += (int)settings["fontsize"].stepSize)
			{
			    comboBoxFontSize.Items.Add(i.ToString());
			    if (i == (int)settings["fontsize"].value)
			    {
			        index = h;
			    }
			    h++;
			}
			comboBoxFontSize.SelectedIndex = index;

            List<string> textures = new List<string>();
		    // Texture names are the .bmp file names without their extension; "(none)" is added
		    // last and means a plain background colour.
		    string[] files = Directory.GetFiles(Program.TexturesFolder, "*.bmp");
		    foreach (string file in files)
		    {
		        textures.Add(Path.GetFileNameWithoutExtension(file));
		    }
            textures.Add("(none)");
            
            index = -1;
            comboBoxTexture.Items.Clear();
            for (int i = 0; i < textures.Count; i++)
            {
                comboBoxTexture.Items.Add(textures[i]);
                if (textures[i] == (string)settings["texture"].value)
                {
                    index = i;
                }
            }

            // -1 if the stored texture file no longer exists, so the stored value stays unchanged
            // on close.
            comboBoxTexture.SelectedIndex = index;
            
            RefreshAppearanceImage();
		}

		/// <summary>
		/// Clears the cancel flag so that the close decision starts from "save".
		/// </summary>
		private void FormTextAppearance_Load(object sender, System.EventArgs e)
		{ _mCancelButtonClicked = false;
		    // Activated needs a window manager to give the focus; without one only this hides
		    // the grey screen.
		    Program.GreyScreen.Hide();
		
		    RefreshAppearanceImage();
		}
		
		/// <summary>
		/// Only the Cancel menu item sets this flag. Closing the form any other way leaves it
		/// false, so the settings are saved.
		/// </summary>
		bool _mCancelButtonClicked;
		private void menuItemOK_Click(object sender, System.EventArgs e)
		{ _mCancelButtonClicked = false;
			Close();
		}
		
		private void menuItemCancel_Click(object sender, System.EventArgs e)
		{ _mCancelButtonClicked = true;
			Close();
		}

		private void FormTextAppearance_Closed(object sender, System.EventArgs e)
		{
			// Shown before the cancel check so the calling form comes back on both paths.
			returnTo.Show();
			
			if (_mCancelButtonClicked)
			{ DialogResult = DialogResult.Cancel;
				return;
			}
			
			// save settings			
			settings["fgcolor"].value = fgColour;
			settings["bgcolor"].value = bgColour;
			settings["hrefcolor"].value = linkColour;
			// An index of -1 means nothing is selected, and the stored value is left as it was.
			if (comboBoxTexture.SelectedIndex != -1)
            {
                settings["texture"].value = (string)comboBoxTexture.Items[comboBoxTexture.SelectedIndex];
            }
            if (comboBoxFontName.SelectedIndex != -1)
            {
                settings["fontname"].value = (string)comboBoxFontName.Items[comboBoxFontName.SelectedIndex];
            }
            if (comboBoxFontSize.SelectedIndex != -1)
            {
                // Stored as an int parsed from the item text, which the constructor built from
                // integers.
                settings["fontsize"].value = Convert.ToInt32((string)comboBoxFontSize.Items[comboBoxFontSize.SelectedIndex]);
            }
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Opens the colour editor with its track bars set to the current RGB values; alpha is not
		/// carried over. The grey screen is shown and this form hidden during the modal dialog, and
		/// FormTextAppearance_Activated hides the grey screen again. On OK the colour is taken from
		/// labelColour.BackColor.
		/// </summary>
		private void buttonForeground_Click(object sender, EventArgs e)
		{ FormChooseColour fm = new FormChooseColour(this);
			fm.labelName.Text = settings["fgcolor"].friendlyName;
			fm.labelDocString.Text = settings["fgcolor"].documentationString;
			Color c = fgColour;
			fm.trackBarRed.Value = c.R;
			fm.trackBarGreen.Value = c.G;
			fm.trackBarBlue.Value = c.B;
			fm.UpdateColourLabel();
			Program.GreyScreen.Show();
			Hide();
			if (fm.ShowDialog() == DialogResult.OK)
			{	fgColour = fm.labelColour.BackColor;
				RefreshAppearanceImage();
			}
			fm.Dispose();
		}
		
		/// <summary>
		/// Same flow as the foreground button, for the link colour.
		/// </summary>
		private void buttonLink_Click(object sender, EventArgs e)
		{ FormChooseColour fm = new FormChooseColour(this);
			fm.labelName.Text = settings["hrefcolor"].friendlyName;
			fm.labelDocString.Text = settings["hrefcolor"].documentationString;
			Color c = linkColour;
			fm.trackBarRed.Value = c.R;
			fm.trackBarGreen.Value = c.G;
			fm.trackBarBlue.Value = c.B;
			fm.UpdateColourLabel();
			Program.GreyScreen.Show();
			Hide();
			if (fm.ShowDialog() == DialogResult.OK)
			{	linkColour = fm.labelColour.BackColor;
				RefreshAppearanceImage();
			}
			fm.Dispose();
		}
		
		/// <summary>
		/// Same flow as the foreground button, for the background colour.
		/// </summary>
		private void buttonBackground_Click(object sender, EventArgs e)
		{ FormChooseColour fm = new FormChooseColour(this);
			fm.labelName.Text = settings["bgcolor"].friendlyName;
			fm.labelDocString.Text = settings["bgcolor"].documentationString;
			Color c = bgColour;
			fm.trackBarRed.Value = c.R;
			fm.trackBarGreen.Value = c.G;
			fm.trackBarBlue.Value = c.B;
			fm.UpdateColourLabel();
			Program.GreyScreen.Show();
			Hide();
			if (fm.ShowDialog() == DialogResult.OK)
			{	bgColour = fm.labelColour.BackColor;
				RefreshAppearanceImage();
			}
			fm.Dispose();
		}

		private void comboBoxTexture_SelectedIndexChanged(object sender, EventArgs e)
		{
			RefreshAppearanceImage();
		}

		private void comboBoxFontName_SelectedIndexChanged(object sender, EventArgs e)
		{
			RefreshAppearanceImage();
		}

		private void comboBoxFontSize_SelectedIndexChanged(object sender, EventArgs e)
		{
			RefreshAppearanceImage();
		}

        /// <summary>
        /// Builds a new preview bitmap the size of the picture box, draws a two-pixel border, and
        /// fills the inside. For a 228x129 box, the two Inflate(-1,-1) calls leave r at
        /// (2,2,224,125).
        /// </summary>
        private void RefreshAppearanceImage()
        {
            if (comboBoxFontName.SelectedIndex == -1 || comboBoxFontName.Text == "" || comboBoxFontName.Text == null ||
                comboBoxFontSize.SelectedIndex == -1 || comboBoxFontSize.Text == "" || comboBoxFontSize.Text == null)
            {
                return;
            }

            int height = pictureBoxAppearance.Height;
            int width = pictureBoxAppearance.Width;

            Bitmap canvas = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(canvas);

            Rectangle r = new Rectangle(0, 0, canvas.Width, canvas.Height);
            g.DrawRectangle(new Pen(this.ForeColor), r);
            r.Inflate(-1, -1);
            g.DrawRectangle(new Pen(this.BackColor), r);
            r.Inflate(-1, -1);

            Font fontB = new Font(comboBoxFontName.Text, Convert.ToInt32(comboBoxFontSize.Text), FontStyle.Regular);
            Font fontO = new Font(comboBoxFontName.Text, Convert.ToInt32(comboBoxFontSize.Text), FontStyle.Bold);
            Font fontI = new Font(comboBoxFontName.Text, Convert.ToInt32(comboBoxFontSize.Text), FontStyle.Italic);
            // The heading is 3 points larger than the body text; size 10 gives 13.
            Font fontH = new Font(comboBoxFontName.Text, 3 + Convert.ToInt32(comboBoxFontSize.Text), FontStyle.Regular);

            string s = comboBoxTexture.Text;
            // Tiles the chosen .bmp over the inner area. The bitmap and brush are disposed right
            // after the fill, because the fill has already been drawn onto the canvas.
            if (s != null && s != "" && s != "(none)")
            {
                string path = System.IO.Path.Combine(Program.TexturesFolder, s + ".bmp");
                Bitmap bg = new Bitmap(path);
                TextureBrush b = new TextureBrush(bg);
                g.FillRectangle(b, r);
                b.Dispose();
                bg.Dispose();
            }
            else
            {
                g.FillRectangle(new SolidBrush(bgColour), r);
            }

            string message = "Heading";
            SizeF m = g.MeasureString(message, fontH);
            // Centres the heading using the inner width; for example, r.Width 224 and a heading 80
            // wide give x = 72.
            int x = (r.Width - (int)m.Width) / 2;
            int y = 0;
            g.DrawString(message, fontH, new SolidBrush(fgColour), x, (float)y);
            // Each sample line moves y down by its measured height, so the lines stack with no
            // gaps.
            y += (int)m.Height;
            
            message = "Regular text";
            SizeF l = g.MeasureString(message, fontB);
            g.DrawString(message, fontB, new SolidBrush(fgColour), 8, (float)y);
            y += (int)l.Height;
            
            message = "Link text";
            l = g.MeasureString(message, fontB);
            g.DrawString(message, fontB, new SolidBrush(linkColour), 8, (float)y);
            y += (int)l.Height;

            message = "Highlighted text";
            l = g.MeasureString(message, fontB);
            // Highlighted text is shown inverted: a foreground-coloured box with the text drawn in
            // the background colour.
            Rectangle h = new Rectangle(8, y, (int)l.Width, (int)l.Height);
            g.FillRectangle(new SolidBrush(fgColour), h);
            g.DrawString(message, fontB, new SolidBrush(bgColour), 8, (float)y);
            y += (int)l.Height;
            
            message = "Bold text";
            l = g.MeasureString(message, fontO);
            g.DrawString(message, fontO, new SolidBrush(fgColour), 8, (float)y);
            y += (int)l.Height;
            
            message = "Italic text";
            l = g.MeasureString(message, fontI);
            g.DrawString(message, fontI, new SolidBrush(fgColour), 8, (float)y);
            fontB.Dispose();
            fontO.Dispose();
            fontI.Dispose();
            fontH.Dispose();

            // The previous preview bitmap is disposed before being replaced, because the new
            // canvas now becomes the picture box image.
            if (pictureBoxAppearance.Image != null)
            {
                pictureBoxAppearance.Image.Dispose();
            }
            pictureBoxAppearance.Image = canvas;
            g.Dispose();
        }

        private void pictureBoxAppearance_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Runs when the form gets focus again after a colour dialog closes, and removes the grey
        /// screen shown by the colour buttons.
        /// </summary>
        private void FormTextAppearance_Activated(object sender, EventArgs e)
        {
            Program.GreyScreen.Hide();
        }
	}
}
