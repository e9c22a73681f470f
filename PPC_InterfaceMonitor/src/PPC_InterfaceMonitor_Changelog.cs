/*
 * Shows a small fixed dialog with a read-only, scrolling text box listing what the current build
 * adds, headed by the build date from the main form. Its ok button closes the dialog with
 * DialogResult.OK, and Enter presses that button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PPC_InterfaceMonitor
{
    /// <summary>
    /// help > changelog: what this build brings.
    /// </summary>
    public class PPC_InterfaceMonitor_Changelog : System.Windows.Forms.Form
    {
        public PPC_InterfaceMonitor_Changelog()
        {
            InitializeComponent();
            // The text is set after InitializeComponent, because the text box only exists once
            // that method has run.
            this.tbChangelog.Text = "PPC_InterfaceMonitor, build " + PPC_InterfaceMonitor_Haupt.BUILD_DATE + "\r\n" +
                "- settings: traffic and duration limit for each interface\r\n" +
                "- traffic and duration tabs show what is left of the limits\r\n" +
                "- traffic and duration of each interface kept in Data.xml\r\n" +
                "- last interface and tab kept in Settings.xml\r\n" +
                "- reset of session, counter, graph, max and time from the context menus";
        }

        #region Vom Windows Form-Designer generierter Code

        private void InitializeComponent() {
			this.tbChangelog = new System.Windows.Forms.TextBox();
			this.btOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// tbChangelog
			// 
			this.tbChangelog.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.tbChangelog.Location = new System.Drawing.Point(0, 0);
			this.tbChangelog.Multiline = true;
			this.tbChangelog.Name = "tbChangelog";
			this.tbChangelog.ReadOnly = true;
			this.tbChangelog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbChangelog.Size = new System.Drawing.Size(240, 124);
			this.tbChangelog.TabIndex = 1;
			// 
			// btOk
			// 
			this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOk.Location = new System.Drawing.Point(84, 128);
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(72, 24);
			this.btOk.TabIndex = 0;
			this.btOk.Text = "ok";
			// 
			// PPC_InterfaceMonitor_Changelog
			// 
			this.AcceptButton = this.btOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 156);
			this.Controls.Add(this.tbChangelog);
			this.Controls.Add(this.btOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PPC_InterfaceMonitor_Changelog";
			this.Text = "changelog";
			this.ResumeLayout(false);

        }

        #endregion

		private System.Windows.Forms.TextBox tbChangelog;
		private System.Windows.Forms.Button btOk;
    }
}
