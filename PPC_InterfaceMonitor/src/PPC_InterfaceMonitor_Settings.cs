/*
 * Lets the user edit each interface's traffic and duration limits on a copy of the settings, so
 * cancel leaves the caller's settings untouched. The combo box lists the interfaces. Each change
 * of selection first stores the values on screen for the interface in shownInterface, then loads
 * the values of the newly chosen one. Ok stores the interface still on screen. Traffic appears as
 * a number plus a unit from Util.MEASURE_DATA and duration as hours, minutes and seconds, and both
 * are turned back into plain counts when stored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PPC_InterfaceMonitor
{
    /// <summary>
    /// file > settings: the traffic limit and the duration limit of each interface in the history,
    /// worked on a copy of the settings. Settings gives the changed copy after ok, null otherwise.
    /// </summary>
    public class PPC_InterfaceMonitor_Settings : System.Windows.Forms.Form
    {
        private Settings settings;
        private string shownInterface;

        public PPC_InterfaceMonitor_Settings(Settings settings, List<string> interfaces, string currentInterface)
        {
            InitializeComponent();
            // All later edits go through this.settings, the object that copy() returns.
            this.settings = settings.copy();

            foreach (string measure in Util.MEASURE_DATA)
            {
                // Items are trimmed, and showInterfaceSettings finds the unit with IndexOf, so
                // only an exact match with a trimmed entry selects a unit.
                this.cbTrafficUnit.Items.Add(measure.Trim());
            }

            // The current interface comes first, then the rest of the history.
            if (!String.IsNullOrEmpty(currentInterface))
            {
                this.cbInterface.Items.Add(currentInterface);
            }
            foreach (string iface in interfaces)
            {
                // Contains skips duplicates, including the current interface that was added first.
                if (!this.cbInterface.Items.Contains(iface))
                {
                    this.cbInterface.Items.Add(iface);
                }
            }
            if (this.cbInterface.Items.Count > 0)
            {
                // Setting index 0 raises SelectedIndexChanged, which shows that interface's
                // limits. With no items, shownInterface stays null and the ok click stores
                // nothing.
                this.cbInterface.SelectedIndex = 0;
            }
        }

        public Settings Settings
        {
            get
            {
                return (this.DialogResult == DialogResult.OK) ? this.settings : null;
            }
        }

        private void showInterfaceSettings(string interfaceName)
        {
            // An interface with no stored settings shows zero for both limits.
            long trafficLimit = 0, durationLimit = 0;
            InterfaceSettings iSettings = this.settings.getInterfaceSettings(interfaceName);
            if (iSettings != null)
            {
                trafficLimit = iSettings.TrafficLimit;
                durationLimit = iSettings.DurationLimit;
            }

            string format;
            this.nudTraffic.Value = Util.formatData(trafficLimit, out format);
            // If formatData's unit is not among the items, IndexOf gives -1 and no unit is
            // selected.
            this.cbTrafficUnit.SelectedIndex = this.cbTrafficUnit.Items.IndexOf(format);

            // For example, durationLimit 3725 gives 3725 / 3600 = 1 hour, 3725 / 60 % 60 = 2
            // minutes and 3725 % 60 = 5 seconds.
            this.nudHours.Value = durationLimit / 3600;
            this.nudMinutes.Value = durationLimit / 60 % 60;
            this.nudSeconds.Value = durationLimit % 60;
            // This is set last, so storeInterfaceSettings writes back to the interface whose
            // values are now in the controls.
            this.shownInterface = interfaceName;
        }

        private void storeInterfaceSettings()
        {
            // Before the first selection nothing has been shown, so there is nothing to store.
            if (String.IsNullOrEmpty(this.shownInterface))
            {
                return;
            }
            InterfaceSettings iSettings = new InterfaceSettings();
            iSettings.Name = this.shownInterface;
            // The number and the selected unit text are turned back into one traffic count by
            // Util.unformatData.
            iSettings.TrafficLimit = Util.unformatData((long)this.nudTraffic.Value, this.cbTrafficUnit.Text);
            // For example, 1 h 2 m 5 s gives 3600 + 120 + 5 = 3725 seconds, the inverse of the
            // split in showInterfaceSettings.
            iSettings.DurationLimit = (long)this.nudHours.Value * 3600 + (long)this.nudMinutes.Value * 60 + (long)this.nudSeconds.Value;

            // An interface only looked at keeps having no limits.
            if (this.settings.getInterfaceSettings(this.shownInterface) != null
                || iSettings.TrafficLimit != 0 || iSettings.DurationLimit != 0)
            {
                this.settings.updateInterfaceSettings(iSettings);
            }
        }

        private void cbInterface_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Order matters: the controls must be read for the old interface before
            // showInterfaceSettings overwrites them with the new one's values.
            storeInterfaceSettings();
            showInterfaceSettings(this.cbInterface.Text);
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            // No selection change has saved the interface on screen, so it is stored here; the
            // button's DialogResult of OK then closes the form.
            storeInterfaceSettings();
        }

        #region Vom Windows Form-Designer generierter Code

        private void InitializeComponent() {
			this.label1 = new System.Windows.Forms.Label();
			this.cbInterface = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.nudTraffic = new System.Windows.Forms.NumericUpDown();
			this.cbTrafficUnit = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.nudHours = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.nudMinutes = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.nudSeconds = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.btOk = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(0, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(60, 13);
			this.label1.Text = "interface:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbInterface
			// 
			this.cbInterface.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbInterface.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular);
			this.cbInterface.Location = new System.Drawing.Point(64, 4);
			this.cbInterface.Name = "cbInterface";
			this.cbInterface.Size = new System.Drawing.Size(172, 21);
			this.cbInterface.TabIndex = 0;
			this.cbInterface.SelectedIndexChanged += new System.EventHandler(this.cbInterface_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(0, 36);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(60, 13);
			this.label2.Text = "traffic limit:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// nudTraffic
			// 
			this.nudTraffic.Location = new System.Drawing.Point(64, 32);
			this.nudTraffic.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
			this.nudTraffic.Name = "nudTraffic";
			this.nudTraffic.Size = new System.Drawing.Size(100, 22);
			this.nudTraffic.TabIndex = 1;
			// 
			// cbTrafficUnit
			// 
			this.cbTrafficUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTrafficUnit.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular);
			this.cbTrafficUnit.Location = new System.Drawing.Point(168, 32);
			this.cbTrafficUnit.Name = "cbTrafficUnit";
			this.cbTrafficUnit.Size = new System.Drawing.Size(68, 21);
			this.cbTrafficUnit.TabIndex = 2;
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label3.Location = new System.Drawing.Point(0, 64);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(60, 13);
			this.label3.Text = "time limit:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// nudHours
			// 
			this.nudHours.Location = new System.Drawing.Point(64, 60);
			this.nudHours.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
			this.nudHours.Name = "nudHours";
			this.nudHours.Size = new System.Drawing.Size(48, 22);
			this.nudHours.TabIndex = 3;
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label4.Location = new System.Drawing.Point(112, 64);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(12, 13);
			this.label4.Text = "h";
			// 
			// nudMinutes
			// 
			this.nudMinutes.Location = new System.Drawing.Point(124, 60);
			this.nudMinutes.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
			this.nudMinutes.Name = "nudMinutes";
			this.nudMinutes.Size = new System.Drawing.Size(40, 22);
			this.nudMinutes.TabIndex = 4;
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label5.Location = new System.Drawing.Point(164, 64);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(12, 13);
			this.label5.Text = "m";
			// 
			// nudSeconds
			// 
			this.nudSeconds.Location = new System.Drawing.Point(176, 60);
			this.nudSeconds.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
			this.nudSeconds.Name = "nudSeconds";
			this.nudSeconds.Size = new System.Drawing.Size(40, 22);
			this.nudSeconds.TabIndex = 5;
			// 
			// label6
			// 
			this.label6.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label6.Location = new System.Drawing.Point(216, 64);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(12, 13);
			this.label6.Text = "s";
			// 
			// btOk
			// 
			this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOk.Location = new System.Drawing.Point(40, 96);
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(72, 24);
			this.btOk.TabIndex = 6;
			this.btOk.Text = "ok";
			this.btOk.Click += new System.EventHandler(this.btOk_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(128, 96);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(72, 24);
			this.btCancel.TabIndex = 7;
			this.btCancel.Text = "cancel";
			// 
			// PPC_InterfaceMonitor_Settings
			// 
			this.AcceptButton = this.btOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(240, 128);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cbInterface);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.nudTraffic);
			this.Controls.Add(this.cbTrafficUnit);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.nudHours);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.nudMinutes);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.nudSeconds);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.btOk);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PPC_InterfaceMonitor_Settings";
			this.Text = "settings";
			this.ResumeLayout(false);

        }

        #endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbInterface;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown nudTraffic;
		private System.Windows.Forms.ComboBox cbTrafficUnit;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown nudHours;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown nudMinutes;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.NumericUpDown nudSeconds;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button btOk;
		private System.Windows.Forms.Button btCancel;
    }
}
