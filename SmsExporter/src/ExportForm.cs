/*
 * Exports the SMS messages on the device to an XML file through a form with Export and Close
 * menus. Export walks every MAPI message store, keeps the one whose display name is "SMS", and
 * reads its receive, sent and outbox folders. For each message it passes the address, local
 * delivery time and subject to an Exporter. The Exporter is opened with StartWriting before any
 * message is added, and StopWriting runs in a finally block after all folders.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using log4net;
using MAPIdotnet;

namespace SmsExporter
{
	/// <summary>
	/// Main form that exports the SMS messages of the device to an XML file.
	/// </summary>
	public class ExportForm : Form
	{
        /// <summary>
        /// The {0} placeholder is filled with ExportFileName in the constructor.
        /// </summary>
        private const string HelpText = "Click the Export Menu to start exporting the SMS Messages. The messages will be exported to '{0}' file.";
        private const string ApplicationName = "SMS Exporter";
        private static readonly ILog Log = LogManager.GetLogger(typeof(ExportForm));
        /// <summary>
        /// The CodeBase URI is turned into a file path through Uri.LocalPath, so the output goes
        /// next to the executable; for an executable in \Program Files\SmsExporter this gives
        /// \Program Files\SmsExporter\SMS.xml.
        /// </summary>
        private static readonly string ExportFileName = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + Path.DirectorySeparatorChar + "SMS.xml";

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.MainMenu mMainMenu;
		private System.Windows.Forms.MenuItem mExportMenu;
		private System.Windows.Forms.MenuItem mCloseMenu;
		private System.Windows.Forms.Label mHelpLabel;
		private System.Windows.Forms.Label mVersionLabel;
        private System.Windows.Forms.Label mStatusLabel;

		public ExportForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Replaces the fixed help text the designer sets in InitializeComponent.
            mHelpLabel.Text = string.Format(HelpText, ExportFileName);
            mVersionLabel.Text = "v" + Assembly.GetExecutingAssembly().GetName().Version;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Event Handlers

		private void mCloseMenu_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void mExportMenu_Click(object sender, System.EventArgs e)
		{
            mStatusLabel.Text = "Exporting...";
		    // The export blocks the UI thread, so DoEvents lets the status label repaint before it
		    // starts.
		    Application.DoEvents();
            Export(ExportFileName);
            // Export catches its own exceptions, so the status is reset even when the export
            // fails.
            mStatusLabel.Text = "Ready...";
            Application.DoEvents();
		}

		#endregion

        /// <summary>
        /// The Exporter is created inside the try block, so a failing constructor is also reported
        /// in a message box. StopWriting is called only if construction succeeded, and it runs
        /// after errors too. A file written before a failure is therefore closed with only the
        /// messages added so far.
        /// </summary>
        private static void Export(string fileName)
        {
            var mapi = new MAPI();
            Exporter exporter = null;
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                exporter = new Exporter(fileName);
                exporter.StartWriting();
                
                foreach (var msgStore in mapi.MessageStores)
                {
                    // The name must match exactly. Every other store is only logged.
                    if (msgStore.DisplayName == "SMS")
                    {
                        Log.Debug("Processing MSGStore: " + msgStore.DisplayName);

                        WriteMessageForFolder(msgStore.OpenFolder(msgStore.ReceiveFolder), exporter, Exporter.MessageType.Received);
                        WriteMessageForFolder(msgStore.OpenFolder(msgStore.SentMailFolder), exporter, Exporter.MessageType.Sent);
                        // Outbox messages are written with the Sent type, the same as sent items.
                        WriteMessageForFolder(msgStore.OpenFolder(msgStore.OutboxFolder), exporter, Exporter.MessageType.Sent);
                    }
                    else
                    {
                        Log.Debug("Ignoring MSGStore: " + msgStore.DisplayName);
                    }
                }

                Log.DebugFormat("Exported {0} messages to {1}", exporter.MessageCount, fileName);
                // MessageCount is the total across all three folders.
                MessageBox.Show(string.Format("Exported {0} messages to {1}", exporter.MessageCount, fileName), ApplicationName);
            }
            catch (Exception ex)
            {
                Log.Error("Error Exporting Messages: ", ex);
                MessageBox.Show("Error Exporting Messages: " + ex.Message, ApplicationName);
            }
            finally
            {
                if (exporter != null)
                {
                    exporter.StopWriting();
                }

                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Reads every message of one folder and adds each one to the exporter.
        /// </summary>
        private static void WriteMessageForFolder(IMAPIFolder folder, Exporter exporter, Exporter.MessageType messageType)
        {
            Log.Debug("Processing folder: " + folder.DisplayName + " Items: " + folder.NumSubItems);

            // Asks for NumSubItems messages in a single call.
            var messageList = folder.GetNextMessages(folder.NumSubItems);
            foreach (var msg in messageList)
            {
                try
                {
                    // The properties must be populated before LocalDeliveryTime and Subject are
                    // read below.
                    msg.PopulateProperties(EMessageProperties.MESSAGE_INT_PROPERTIES |
                                           EMessageProperties.MESSAGE_LOCALTIME_PROPERTIES |
                                           EMessageProperties.MESSAGE_SUBJECT_PROPERY);

                    var emailId = "";
                    // For received messages the address is the sender's. Otherwise only the first
                    // recipient is used, and the address stays empty when there are no recipients.
                    if (messageType == Exporter.MessageType.Received)
                    {
                        emailId = msg.Sender.FullAddress;
                    }
                    else
                    {
                        if (msg.Recipients != null && msg.Recipients.Length > 0)
                        {
                            emailId = msg.Recipients[0].FullAddress;
                        }
                    }

                    // A message without an address is still exported with an empty address. The
                    // problem is only logged.
                    if (string.IsNullOrEmpty(emailId))
                    {
                        Log.Error("No address found for message: " + msg.Subject);
                    }

                    exporter.AddMessage(emailId, msg.LocalDeliveryTime, msg.Subject, messageType);
                }
                catch (InvalidOperationException ex)
                {
                    Log.Error("Invalid Operation Exception", ex);
                }
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
            this.mMainMenu = new System.Windows.Forms.MainMenu();
            this.mExportMenu = new System.Windows.Forms.MenuItem();
            this.mCloseMenu = new System.Windows.Forms.MenuItem();
            this.mHelpLabel = new System.Windows.Forms.Label();
            this.mVersionLabel = new System.Windows.Forms.Label();
            this.mStatusLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // mMainMenu
            //
            this.mMainMenu.MenuItems.Add(this.mExportMenu);
            this.mMainMenu.MenuItems.Add(this.mCloseMenu);
            //
            // mExportMenu
            //
            this.mExportMenu.Text = "Export";
            this.mExportMenu.Click += new System.EventHandler(this.mExportMenu_Click);
            //
            // mCloseMenu
            //
            this.mCloseMenu.Text = "Close";
            this.mCloseMenu.Click += new System.EventHandler(this.mCloseMenu_Click);
            //
            // mHelpLabel
            //
            this.mHelpLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mHelpLabel.Location = new System.Drawing.Point(3, 5);
            this.mHelpLabel.Name = "mHelpLabel";
            this.mHelpLabel.Size = new System.Drawing.Size(234, 137);
            this.mHelpLabel.Text = "Click the Export Menu to start exporting the SMS Messages. The messages will be e" +
                "xported to sms.xml file in the application folder.";
            //
            // mVersionLabel
            //
            this.mVersionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mVersionLabel.Location = new System.Drawing.Point(120, 236);
            this.mVersionLabel.Name = "mVersionLabel";
            this.mVersionLabel.Size = new System.Drawing.Size(117, 30);
            this.mVersionLabel.Text = "v0.0.0.0";
            this.mVersionLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            // mStatusLabel
            //
            this.mStatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mStatusLabel.Location = new System.Drawing.Point(0, 236);
            this.mStatusLabel.Name = "mStatusLabel";
            this.mStatusLabel.Size = new System.Drawing.Size(123, 30);
            this.mStatusLabel.Text = "Ready...";
            //
            // ExportForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 266);
            this.Controls.Add(this.mStatusLabel);
            this.Controls.Add(this.mVersionLabel);
            this.Controls.Add(this.mHelpLabel);
            this.Menu = this.mMainMenu;
            this.Name = "ExportForm";
            this.Text = "SMS Exporter";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
