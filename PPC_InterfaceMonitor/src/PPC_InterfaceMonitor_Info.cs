/*
 * Shows a fixed-size dialog with the program name and a build line, which the constructor fills
 * in; ok closes it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PPC_InterfaceMonitor
{
    /// <summary>
    /// help > about: the program's name and its build date.
    /// </summary>
    public class PPC_InterfaceMonitor_Info : System.Windows.Forms.Form
    {
        public PPC_InterfaceMonitor_Info()
        {
            InitializeComponent();
            // This must follow InitializeComponent, because lbBuild is only created there.
            this.lbBuild.Text = "build: " + PPC_InterfaceMonitor_Haupt.BUILD_DATE;
        }

        #region Vom Windows Form-Designer generierter Code

        private void InitializeComponent() {
			this.lbName = new System.Windows.Forms.Label();
			this.lbBuild = new System.Windows.Forms.Label();
			this.btOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbName
			// 
			this.lbName.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Bold);
			this.lbName.Location = new System.Drawing.Point(0, 8);
			this.lbName.Name = "lbName";
			this.lbName.Size = new System.Drawing.Size(240, 20);
			this.lbName.Text = "PPC_InterfaceMonitor";
			this.lbName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lbBuild
			// 
			this.lbBuild.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbBuild.Location = new System.Drawing.Point(0, 32);
			this.lbBuild.Name = "lbBuild";
			this.lbBuild.Size = new System.Drawing.Size(240, 13);
			this.lbBuild.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// btOk
			// 
			this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOk.Location = new System.Drawing.Point(84, 56);
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(72, 24);
			this.btOk.TabIndex = 0;
			this.btOk.Text = "ok";
			// 
			// PPC_InterfaceMonitor_Info
			// 
			this.AcceptButton = this.btOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 88);
			this.Controls.Add(this.lbName);
			this.Controls.Add(this.lbBuild);
			this.Controls.Add(this.btOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PPC_InterfaceMonitor_Info";
			this.Text = "about";
			this.ResumeLayout(false);

        }

        #endregion

		private System.Windows.Forms.Label lbName;
		private System.Windows.Forms.Label lbBuild;
		private System.Windows.Forms.Button btOk;
    }
}
