/*
 * Main form of a network interface traffic monitor. On load it builds a TrafficGraph for the
 * interface saved in Settings.xml, loads per-interface history from Data.xml and starts the update
 * timer. Each tick rebinds a lost adapter, redraws the graph or only updates the counters, and
 * fills the labels of the selected tab. Totals kept across runs come from passing raw interface
 * byte counts through the history entry, while session and max values come straight from the
 * graph. Context menus reset counters or pause the timer, holding a key for the SF timer's
 * interval toggles a diagnostics page, and closing writes both XML files back.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace PPC_InterfaceMonitor
{
    public class PPC_InterfaceMonitor_Haupt : System.Windows.Forms.Form
    {
        public static string BUILD_DATE = "2009/10/04";
        /// <summary>
        /// Both XML files sit in the directory of the executing assembly.
        /// </summary>
        private static string HISTORY_FILE = Path.Combine(Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath), "Data.xml");
        /// <summary>
        /// CodeBase is a URI string, so it goes through Uri.LocalPath to get a file system path
        /// before the directory is taken.
        /// </summary>
        private static string SETTINGS_FILE = Path.Combine(Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath), "Settings.xml");

        /// <summary>
        /// Replaced by every init call; the graph image and all traffic, max and session values
        /// shown on the form come from it.
        /// </summary>
        private TrafficGraph tGraph;
        /// <summary>
        /// Name of the watched interface. It keys both the history entry and the per-interface
        /// settings, and each place that changes it also copies it into Settings.LastInterface.
        /// </summary>
        private string interfaceName = "";
        /// <summary>
        /// Flipped by the disable graph menu item. While false, the tick only updates traffic
        /// values and the picture box keeps its last image.
        /// </summary>
        private bool isGraphEnabled = true;
        /// <summary>
        /// Toggled by tSpecialFunctions_Tick. When true, the SF page is shown and diagnostics
        /// update on every tick.
        /// </summary>
        private bool enableSpecialFunctions;

        /// <summary>
        /// Read from and written to Data.xml; enumerating it yields Interface entries, which feed
        /// the combo box and the settings dialog.
        /// </summary>
        private TrafficHistory history = new TrafficHistory();
        /// <summary>
        /// Holds the Settings object read from Settings.xml; the settings dialog may replace that
        /// object as a whole.
        /// </summary>
        private SettingsManager settingsManager = new SettingsManager();

        // InitializeComponent aufrufen
        public PPC_InterfaceMonitor_Haupt()
        {
            // Only builds the controls; the graph, the files and the timer are set up later in
            // Load.
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the form loads. The order is context menus, page removal, init, then the
        /// timer, so the first tick always finds tGraph built.
        /// </summary>
        private void PPC_InterfaceMonitor_Haupt_Load(object sender, EventArgs e)
        {
            initContextMenu();

            // The SF page is taken out at start and only added back, at the end, by
            // tSpecialFunctions_Tick, so the indices of the other pages stay 0 to 4.
            tabTafficValues.TabPages.RemoveAt(tabTafficValues.TabPages.IndexOf(tbSpecialFunctions));
            init();
            
            // Started last. InitializeComponent leaves this timer disabled, so no tick can run
            // before init has created the graph.
            tiTUpdate.Enabled = true;
        }




        /// <summary>
        /// Builds the context menu items in code and wires each one to its handler. The traffic and
        /// time menus each get a session reset and a full reset, the graph menu gets reset, pause
        /// and disable graph, and the max menu gets a single reset.
        /// </summary>
        private void initContextMenu()
        {
            MenuItem m = new MenuItem();

            m.Text = "reset (session)";
            this.contextMenuTraffic.MenuItems.Add(m);
            m.Click += new EventHandler(this.muiResetSession_Click);

            m = new MenuItem();
            m.Text = "reset";
            this.contextMenuTraffic.MenuItems.Add(m);
            m.Click += new EventHandler(this.muiResetTrafficCounter_Click);

            m = new MenuItem();
            m.Text = "reset";
            this.contextMenuSGraphs.MenuItems.Add(m);
            m.Click += new EventHandler(this.muiReset_Click);

            m = new MenuItem();
            m.Text = "pause";
            this.contextMenuSGraphs.MenuItems.Add(m);
            m.Click += new EventHandler(this.muiPause_Click);

            m = new MenuItem();
            m.Text = "disable graph";
            this.contextMenuSGraphs.MenuItems.Add(m);
            m.Click += new EventHandler(this.muiGraphDisable_Click);

            m = new MenuItem();
            m.Text = "reset";
            this.contextMenuMax.MenuItems.Add(m);
            m.Click += new EventHandler(this.muiMaxReset_Click);

            m = new MenuItem();
            m.Text = "reset (session)";
            this.contextMenuTime.MenuItems.Add(m);
            m.Click += new EventHandler(this.muiResetSessionTime_Click);

            m = new MenuItem();
            m.Text = "reset";
            this.contextMenuTime.MenuItems.Add(m);
            m.Click += new EventHandler(this.muiResetTime_Click);
        }



        // Initialisierung
        private void init()
        {
            // The graph must exist before the interface is set on it; this also replaces any graph
            // from an earlier init.
            this.tGraph = new TrafficGraph(this.CurrentAutoScaleDimensions);

            // An image is assigned at once, before the history, the settings or the interface are
            // known.
            this.pBGraph.Image = this.tGraph.updateGraph();

            this.history.load(HISTORY_FILE);

            this.settingsManager.load(SETTINGS_FILE);

            // Whatever the settings hold is tried first; only setInterfaceName's result below
            // decides whether it can be used.
            this.interfaceName = this.settingsManager.Settings.LastInterface;

            // If the saved interface cannot be set, the first available one is used and saved as
            // the new last interface.
            if (!this.tGraph.setInterfaceName(this.interfaceName))
            {
                this.interfaceName = this.tGraph.getFirstInterfaceName();

                this.tGraph.setInterfaceName(this.interfaceName);

                this.settingsManager.Settings.LastInterface = this.interfaceName;
            }

            // Applied while the SF page is removed, so the stored index refers only to the five
            // regular pages.
            this.tabTafficValues.SelectedIndex = this.settingsManager.Settings.LastTab;

            // The field is read back from the graph so it names the interface the graph is
            // actually using.
            this.interfaceName = this.tGraph.getSelectedInterfaceName();

            // Initialised only after the interface is settled, since it works on the selected
            // interface.
            this.tGraph.initTrafficGraph();

            // The list is rebuilt with the settled name so that the combo box selects it.
            this.updateInterfaceList(this.interfaceName);
        }


        /// <summary>
        /// Refreshes the graph's adapter list, merges the current adapter names into the history,
        /// refills the combo box from the history and selects interfaceName. It is called with the
        /// settled name from init and with null from the GotFocus handler.
        /// </summary>
        private void updateInterfaceList(string iName)
        {
            // Adapters are read again here so that getInterfaces below reflects their present
            // state.
            this.tGraph.updateInterfaces();

            // A null or empty name keeps whatever the combo box currently shows.
            if (String.IsNullOrEmpty(iName))
            {
                this.interfaceName = this.cbISSelectInterface.Text;
            }
            else
            {
                this.interfaceName = iName;
            }

            this.cbISSelectInterface.Items.Clear();



            // The adapter table holds a count and an array, and only the first numAdapters entries
            // are read.
            PPC_SysInfo.InterfaceInfo._IP_INTERFACE_INFO interfaces = this.tGraph.getInterfaces();
            // Every current adapter is added to the history, and the list is then filled from the
            // history, so it can also hold interfaces seen in earlier runs.
            for (int i = 0; i < interfaces.numAdapters; i++)
            {
                this.history.addInterface(interfaces._IP_ADAPTER_INDEX_MAP[i].Name);
            }

            // The history's enumeration order becomes the order of the combo box items.
            foreach (Interface iface in this.history)
            {
                this.cbISSelectInterface.Items.Add(iface.InterfaceName);
            }

            // IndexOf returns -1 for a name missing from the list, which leaves the combo box with
            // no selection.
            this.cbISSelectInterface.SelectedIndex = this.cbISSelectInterface.Items.IndexOf(this.interfaceName);

            // Runs even when the name matched no item in the list, so the current name is always
            // what gets saved.
            this.settingsManager.Settings.LastInterface = this.interfaceName;
        }

        // Ereignisprozedur für Fenster_OnClose
        private void PPC_InterfaceMonitor_Haupt_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Because of the short-circuit, settings are only written if the history was saved;
            // either failure shows the same message.
            if (!this.history.save(HISTORY_FILE) || !this.settingsManager.save(SETTINGS_FILE))
            {
                // Only a message is shown; e.Cancel is not set, so the form still closes.
                MessageBox.Show("Error saving settings to XML.", "Error", 
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, 
                    System.Windows.Forms.MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Runs on every update interval, 1 s unless changed on the SF page. It first keeps the
        /// adapter bound, then updates the graph or the counters and the scale labels, then only
        /// the labels of the selected tab, and finally the diagnostics in SF mode.
        /// </summary>
        private void tiTUpdate_Tick(object sender, System.EventArgs e)
        {
            // If the adapter stopped being valid, binding by name is retried on every tick; only a
            // successful rebind restores the session traffic, so session counts carry on instead
            // of starting again.
            if (!this.tGraph.IsValideInterface && this.tGraph.setInterfaceName(this.interfaceName))
            {
                this.tGraph.restoreSessionTraffic();
            }

            bool repainted = false;
            // repainted is set true before the call, and updateGraph may clear it through the ref;
            // the result is shown only in special-function mode.
            if (this.isGraphEnabled && this.tGraph.Active)
            {
                repainted = true;
                this.pBGraph.Image = this.tGraph.updateGraph(ref repainted);
            }
            else
            {
                // With the graph off or the adapter inactive, traffic values are still updated so
                // the counters keep running.
                this.tGraph.updateTrafficValues();
            }

            // The middle scale label shows this percentage of the adapter speed and the top label
            // shows twice it. Example: 25 and a speed of 1,000,000 give 250,000 (25%) in the
            // middle and 500,000 (50%) at the top.
            float percent = this.tGraph.getPercentage(100);
            this.lbPercentMiddle.Text = Util.formatDataRate(percent / 100 * this.tGraph.getInterfaceSpeed(), 0) + "\r\n" +
                "(" + Util.formatPercentage(percent, 0) + ")";

            percent *= 2;
            // lbPercentBottom is never updated here and keeps its initial text of 0%.
            this.lbPercentTop.Text = Util.formatDataRate(percent / 100 * this.tGraph.getInterfaceSpeed(), 0) + "\r\n" +
                "(" + Util.formatPercentage(percent, 0) + ")";


            // Tab-specific labels are only filled while their tab is selected. Indices 0 to 4
            // follow the designer page order current, traffic, duration, max, interface, so
            // reordering pages breaks these checks.
            if (this.tabTafficValues.SelectedIndex == 0)
            {
                // Current usage and current data rate, each with two decimals.
                this.lbCPercentage.Text = Util.formatPercentage(this.tGraph.getPercentage(), 2);
                this.lbCKBits.Text = Util.formatDataRate(this.tGraph.getCKBits(), 2);
            }

            // getInterface can return null; in that case the totals, the traffic tab and all
            // duration labels below keep their previous text.
            Interface iface = this.history.getInterface(this.interfaceName);
            if (iface != null)
            {
                // Shifting right by 3 turns bits into bytes and drops the remainder, e.g.
                // 8,000,003 bits become 1,000,000 bytes.
                long traf = this.tGraph.getBits(TrafficGraph.specTraffic.interfaceTraffic) >> 3;
                long vrf = this.tGraph.getBits(TrafficGraph.specTraffic.interfaceSent) >> 3;
                long empf = this.tGraph.getBits(TrafficGraph.specTraffic.interfaceReceived) >> 3;

                // The raw interface bytes are passed through the history entry, and what it
                // returns is what is shown and what the traffic limit is measured against.
                traf = iface.getDeltaTraffic(traf);
                this.lbICompleteTraffic.Text = Util.formatData(traf, 3);
                vrf = iface.getDeltaSent(vrf);
                this.lbICompleteSent.Text = Util.formatData(vrf, 3);
                empf = iface.getDeltaReceived(empf);
                this.lbICompleteReceived.Text = Util.formatData(empf, 3);


                // Session totals come from the graph rather than from the history entry, and they
                // too are bits shifted down to bytes.
                if (this.tabTafficValues.SelectedIndex == 1)
                {
                    this.lbTSentSession.Text = Util.formatData(this.tGraph.getBits(TrafficGraph.specTraffic.completeSent) >> 3, 3);
                    this.lbTReceivedSession.Text = Util.formatData(this.tGraph.getBits(TrafficGraph.specTraffic.completeReceived) >> 3, 3);
                    this.lbTCompleteSession.Text = Util.formatData(this.tGraph.getBits(TrafficGraph.specTraffic.completeTraffic) >> 3, 3);

                    InterfaceSettings iSettings;
                    // A null result means this interface has no settings, and the residual label
                    // is then cleared.
                    iSettings = this.settingsManager.getInterfaceSettings(this.interfaceName);

                    string verbleibend = "";
                    if (iSettings != null)
                    {
                        // The remaining traffic goes negative once the limit is exceeded.
                        verbleibend = Util.formatData(iSettings.TrafficLimit - traf, 3);
                    }
                    this.lbTrResidual.Text = verbleibend;
                }
            }


            // TimeSpan.MinValue marks that no duration was computed; it is replaced only inside
            // the null check below.
            TimeSpan dur = TimeSpan.MinValue;
            if (iface != null)
            {
                string connTime = "";
                DateTime crTime = this.tGraph.getLastConnectionTime;
                // DateTime.MinValue stands for no known connection time and leaves the label
                // empty.
                if (!crTime.Equals(DateTime.MinValue))
                {
                    connTime = crTime.ToString();
                }
                this.lbtConnTime.Text = connTime;

                // The session duration comes from the graph and is refreshed on every tick while a
                // history entry exists, whichever tab is selected.
                this.lbtDurationSession.Text = Util.durationToString(this.tGraph.getSessionConnectionDuration());

                connTime = "00:00:00";
                // The history entry turns the last connection time into the accumulated duration,
                // and the residual time below is measured against this value.
                dur = iface.getConnectionDuration(crTime);
                connTime = Util.durationToString(dur);
                this.lbtDuration.Text = connTime;

                

                if (this.tabTafficValues.SelectedIndex == 2)
                {
                    InterfaceSettings iSettings = this.settingsManager.getInterfaceSettings(this.interfaceName);
                    connTime = "00:00:00";
                    if (iSettings != null)
                    {
                        // The remaining time is the duration limit minus the accumulated duration
                        // and is negative once the limit is passed.
                        connTime = Util.durationToString(iSettings.DurationLimit_EX.Subtract(dur));
                    }
                    this.lbTResidual.Text = connTime;
                }
            }


                


            // Max values are rates, so they go through formatDataRate without the bit-to-byte
            // shift.
            if (this.tabTafficValues.SelectedIndex == 3)
            {
                this.lbMMaxPercentage.Text = Util.formatPercentage(this.tGraph.getMaxPercentage(), 2);
                this.lbMMaxComplete.Text = Util.formatDataRate(this.tGraph.getBits(TrafficGraph.specTraffic.maxComplete), 2);
                this.lbMMaxReceived.Text = Util.formatDataRate(this.tGraph.getBits(TrafficGraph.specTraffic.maxReceived), 2);
                this.lbMMaxSent.Text = Util.formatDataRate(this.tGraph.getBits(TrafficGraph.specTraffic.maxSent), 2);
            }


            // Shows the raw interface counters in bytes, not the history totals.
            if (this.tabTafficValues.SelectedIndex == 4)
            {
                this.lbISent.Text = Util.formatData(this.tGraph.getBits(TrafficGraph.specTraffic.interfaceSent) >> 3, 3);
                this.lbIReceived.Text = Util.formatData(this.tGraph.getBits(TrafficGraph.specTraffic.interfaceReceived) >> 3, 3);
                this.lbITraffic.Text = Util.formatData(this.tGraph.getBits(TrafficGraph.specTraffic.interfaceTraffic) >> 3, 3);
                this.lbIIMaxSpeed.Text = Util.formatTransferrate(this.tGraph.getInterfaceSpeed(), 2);
                // chIActive has AutoCheck off and is disabled, so only this line changes its
                // state.
                this.chIActive.Checked = this.tGraph.Active;
            }


            if (this.enableSpecialFunctions)
            {
                // repainted stays false whenever the graph is off or the adapter is inactive,
                // because that branch never sets it.
                this.lbRepaint.Visible = repainted;

                // Setting these values raises ValueChanged, which passes the same values back to
                // the graph.
                this.sfNudJarX.Value = this.tGraph.getJarX();
                this.sfNudJarY.Value = this.tGraph.getJarY();

                // GetTotalMemory(false) reports the estimated managed heap size without forcing a
                // collection.
                this.sfLbAppSize.Text = GC.GetTotalMemory(false).ToString() + " Byte";
            }
        }





        /// <summary>
        /// All three graph check boxes share this handler. Each change passes the states of all
        /// three boxes, in received, sent, complete order.
        /// </summary>
        private void chCDrawSentT_CheckStateChanged(object sender, System.EventArgs e)
        {
            this.tGraph.setSelectedGraphs(this.chCDrawReceivedT.Checked, this.chCDrawSentT.Checked, this.chCDrawCompleteT.Checked);
        }

        private void muiMaxReset_Click(object sender, EventArgs e)
        {
            // All three maxima are reset together.
            this.tGraph.resetMaxTraffic(true, true, true);
        }

        /// <summary>
        /// Wired to the full reset item of the traffic menu; the session reset item only touches
        /// the graph's session counters.
        /// </summary>
        private void muiResetTrafficCounter_Click(object sender, EventArgs e)
        {
            // The current interface counters, in bytes, are handed to the history entry for this
            // interface.
            this.history.getInterface(this.interfaceName).reset(
                this.tGraph.getBits(TrafficGraph.specTraffic.interfaceSent) >> 3,
                this.tGraph.getBits(TrafficGraph.specTraffic.interfaceReceived) >> 3,
                this.tGraph.getBits(TrafficGraph.specTraffic.interfaceTraffic) >> 3);
        }


        private void muiResetSession_Click(object sender, EventArgs e)
        {
            this.tGraph.resetSessionTraffic();
        }

        private void muiGraphDisable_Click(object sender, EventArgs e)
        {
            // The menu text always names the action the next click performs.
            this.isGraphEnabled = !this.isGraphEnabled;
            ((MenuItem)sender).Text = (this.isGraphEnabled == true) ? "disable graph" : "enable graph";
        }

        /// <summary>
        /// Because init builds a new TrafficGraph, the session and max values held by the old graph
        /// are dropped.
        /// </summary>
        private void muiReset_Click(object sender, EventArgs e)
        {
            // This reset runs the whole init again: a new graph and both XML files read again.
            this.init();
        }

        private void muiPause_Click(object sender, EventArgs e)
        {
            // Pausing stops the update timer, so no counters or labels change until it is resumed.
            this.tiTUpdate.Enabled = !this.tiTUpdate.Enabled;
            ((MenuItem)sender).Text = (this.tiTUpdate.Enabled == true) ? "pause" : "resume";
        }

        /// <summary>
        /// Resets only the graph's session duration; the full reset in the time menu goes to the
        /// history entry instead.
        /// </summary>
        private void muiResetSessionTime_Click(object sender, EventArgs e)
        {
            this.tGraph.resetConnectionDuration();
        }


        private void muiResetTime_Click(object sender, EventArgs e)
        {
            this.history.getInterface(this.interfaceName).resetConnectionDuration(this.tGraph.getLastConnectionTime);
        }

        /// <summary>
        /// KeyPreview is on, so key presses on any child control also reach this handler. Holding a
        /// key starts the 2000 ms timer that toggles SF mode.
        /// </summary>
        private void PPC_InterfaceMonitor_Haupt_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            this.tSpecialFunctions.Enabled = true;
        }

        private void PPC_InterfaceMonitor_Haupt_KeyUp(object sender, KeyEventArgs e)
        {
            // Releasing a key stops tSpecialFunctions, so the mode only toggles if the timer
            // reaches its 2000 ms interval first.
            this.tSpecialFunctions.Enabled = false;
        }

        /// <summary>
        /// Each tick toggles special-function mode once and then disables the timer.
        /// </summary>
        private void tSpecialFunctions_Tick(object sender, EventArgs e)
        {
            this.enableSpecialFunctions = !this.enableSpecialFunctions;



            if (this.enableSpecialFunctions)
            {
                this.tabTafficValues.TabPages.Add(this.tbSpecialFunctions);
            }
            else
            {
                // Focus leaves the page first: during RemoveAt Mono moves it from a removed box
                // to the tab control before the selected index is updated, which then throws.
                this.tabTafficValues.Select();
                this.tabTafficValues.TabPages.RemoveAt(this.tabTafficValues.TabPages.IndexOf(this.tbSpecialFunctions));
            }

            // The two refreshes and the lbSF flag make the mode change visible at once.
            this.tabTafficValues.Refresh();
            this.tbSpecialFunctions.Refresh();
            this.lbSF.Visible = this.enableSpecialFunctions;

            // Disabling the timer here means a key held longer than one interval toggles the mode
            // only once, until it is released and pressed again.
            this.tSpecialFunctions.Enabled = false;
        }

        /// <summary>
        /// Also fires when the tick handler writes the graph's own value back. The box's range of 1
        /// to 10000 keeps the cast within int.
        /// </summary>
        private void sfNudJarX_ValueChanged(object sender, EventArgs e)
        {
            this.tGraph.setJarX((int)this.sfNudJarX.Value);
        }

        /// <summary>
        /// The box allows values up to int.MaxValue, so the cast to int cannot overflow.
        /// </summary>
        private void sfNudJarY_ValueChanged(object sender, EventArgs e)
        {
            this.tGraph.setJarY((int)this.sfNudJarY.Value);
        }

        private void sfBTRepaint_Click(object sender, EventArgs e)
        {
            this.tGraph.repaint();
        }

        private void sfBtReset_Click(object sender, EventArgs e)
        {
            // Setting the value already calls setJarX through ValueChanged; the explicit call and
            // the repaint come after it.
            this.sfNudJarX.Value = 4;
            this.tGraph.setJarX((int)this.sfNudJarX.Value);
            this.tGraph.repaint();

            // jarY is read back from the graph after the repaint instead of being set to a fixed
            // value.
            this.sfNudJarY.Value = this.tGraph.getJarY();
        }

        /// <summary>
        /// The box holds seconds, from 1 to 10000. For example, 5 gives a 5000 ms tick, and the
        /// initial 1 matches the timer's 1000 ms.
        /// </summary>
        private void sfNudInterval_ValueChanged(object sender, EventArgs e)
        {
            this.tiTUpdate.Interval = ((int)this.sfNudInterval.Value) * 1000;
        }


        /// <summary>
        /// The about dialog is shown modally and disposed right after it closes.
        /// </summary>
        private void menuItem2_Click(object sender, EventArgs e)
        {
            PPC_InterfaceMonitor_Info inf = new PPC_InterfaceMonitor_Info();
            inf.ShowDialog();
            inf.Dispose();
        }

        /// <summary>
        /// The changelog dialog is also modal and is disposed after it closes.
        /// </summary>
        private void menuItem4_Click(object sender, EventArgs e)
        {
            PPC_InterfaceMonitor_Changelog chl = new PPC_InterfaceMonitor_Changelog();
            chl.ShowDialog();
            chl.Dispose();
        }

        private void mainMenu_Exit(object sender, EventArgs e)
        {
            // Close raises Closing, and that handler saves both XML files.
            this.Close();
        }

        /// <summary>
        /// The dialog receives the current settings, every interface name held in the history and
        /// the current interface.
        /// </summary>
        private void mainMenu_Settings(object sender, EventArgs e)
        {
            List<string> iFacesHis = new List<string>();
            foreach(Interface iface in this.history)
            {
                iFacesHis.Add(iface.InterfaceName);
            }
            
            PPC_InterfaceMonitor_Settings dialog 
                = new PPC_InterfaceMonitor_Settings(this.settingsManager.Settings, iFacesHis, this.interfaceName);
            dialog.ShowDialog();

            // A null result from the dialog leaves the current settings as they are.
            if (dialog.Settings != null)
            {
                this.settingsManager.Settings = dialog.Settings;
            }
            dialog.Dispose();
        }

        /// <summary>
        /// The list is rebuilt whenever the box gets focus, so adapters that appeared since the
        /// last rebuild are offered.
        /// </summary>
        private void cbISSelectInterface_GotFocus(object sender, EventArgs e)
        {
            this.updateInterfaceList(null);
        }

        /// <summary>
        /// String.Equals(object) is false for a null SelectedItem, so an empty selection counts as
        /// different from the current interface.
        /// </summary>
        private void cbISSelectInterface_SelectedValueChanged(object sender, EventArgs e)
        {
            // Reinitialising happens only when the selection really differs from the current
            // interface. The choice is saved as the last interface, and a full repaint is forced.
            if (!this.interfaceName.Equals(this.cbISSelectInterface.SelectedItem) )
            {
                // Text is taken rather than SelectedItem, so the name is whatever the combo box
                // displays.
                this.interfaceName = this.cbISSelectInterface.Text;

                this.settingsManager.Settings.LastInterface = this.interfaceName;


                this.tGraph.setInterfaceName(this.interfaceName);
                // initTrafficGraph follows setInterfaceName, the same order that init uses.
                this.tGraph.initTrafficGraph();

                bool repaint = true;
                this.pBGraph.Image = this.tGraph.updateGraph(ref repaint);
            }
        }

        private void tabTafficValues_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changes made before the form is shown, such as the initial index from
            // InitializeComponent or removing the SF page during Load, must not overwrite the
            // stored tab before init reads it back, so only changes on a visible form are saved.
            if (this.Visible)
            {
                this.settingsManager.Settings.LastTab = this.tabTafficValues.SelectedIndex;
            }
        }




        #region main stuff

        /// <summary> 
        /// Die nicht mehr benötigten Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        // Fenster Initialisieren 
        private void InitializeComponent() {
			this.tiTUpdate = new System.Windows.Forms.Timer();
			this.pBGraph = new System.Windows.Forms.PictureBox();
			this.contextMenuSGraphs = new System.Windows.Forms.ContextMenu();
			this.lbPercentTop = new System.Windows.Forms.Label();
			this.lbPercentMiddle = new System.Windows.Forms.Label();
			this.lbPercentBottom = new System.Windows.Forms.Label();
			this.contextMenuTraffic = new System.Windows.Forms.ContextMenu();
			this.contextMenuTime = new System.Windows.Forms.ContextMenu();
			this.contextMenuMax = new System.Windows.Forms.ContextMenu();
			this.lbRepaint = new System.Windows.Forms.Label();
			this.tSpecialFunctions = new System.Windows.Forms.Timer();
			this.lbSF = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tabTafficValues = new System.Windows.Forms.TabControl();
			this.tbCurrent = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
			this.cbISSelectInterface = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.chCDrawSentT = new System.Windows.Forms.CheckBox();
			this.chCDrawReceivedT = new System.Windows.Forms.CheckBox();
			this.chCDrawCompleteT = new System.Windows.Forms.CheckBox();
			this.lbCKBits = new System.Windows.Forms.Label();
			this.lbCPercentage = new System.Windows.Forms.Label();
			this.tbTraffic = new System.Windows.Forms.TabPage();
			this.lbTrResidual = new System.Windows.Forms.Label();
			this.lbICompleteSent = new System.Windows.Forms.Label();
			this.label19 = new System.Windows.Forms.Label();
			this.lbTSentSession = new System.Windows.Forms.Label();
			this.lbTReceivedSession = new System.Windows.Forms.Label();
			this.lbTBSession = new System.Windows.Forms.Label();
			this.lbTCompleteSession = new System.Windows.Forms.Label();
			this.lbICompleteTraffic = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.lbICompleteReceived = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.tbTime = new System.Windows.Forms.TabPage();
			this.lbTResidual = new System.Windows.Forms.Label();
			this.label18 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.lbtConnTime = new System.Windows.Forms.Label();
			this.lbtDurationSession = new System.Windows.Forms.Label();
			this.lbtDuration = new System.Windows.Forms.Label();
			this.label21 = new System.Windows.Forms.Label();
			this.button2 = new System.Windows.Forms.Button();
			this.label25 = new System.Windows.Forms.Label();
			this.lbtbeschreibung = new System.Windows.Forms.Label();
			this.tbMax = new System.Windows.Forms.TabPage();
			this.lbMMaxComplete = new System.Windows.Forms.Label();
			this.lbMMaxReceived = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.lbMMaxSent = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.lbMMaxPercentage = new System.Windows.Forms.Label();
			this.tbInterface = new System.Windows.Forms.TabPage();
			this.lbIISpeed = new System.Windows.Forms.Label();
			this.chIActive = new System.Windows.Forms.CheckBox();
			this.lbIBActive = new System.Windows.Forms.Label();
			this.lbITraffic = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.lbIReceived = new System.Windows.Forms.Label();
			this.lbISent = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.lbIIMaxSpeed = new System.Windows.Forms.Label();
			this.tbSpecialFunctions = new System.Windows.Forms.TabPage();
			this.label16 = new System.Windows.Forms.Label();
			this.sfNudInterval = new System.Windows.Forms.NumericUpDown();
			this.sfBtReset = new System.Windows.Forms.Button();
			this.sfLbAppSize = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.sfBTRepaint = new System.Windows.Forms.Button();
			this.sfNudJarX = new System.Windows.Forms.NumericUpDown();
			this.sfNudJarY = new System.Windows.Forms.NumericUpDown();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.panel1.SuspendLayout();
			this.tabTafficValues.SuspendLayout();
			this.tbCurrent.SuspendLayout();
			this.tbTraffic.SuspendLayout();
			this.tbTime.SuspendLayout();
			this.tbMax.SuspendLayout();
			this.tbInterface.SuspendLayout();
			this.tbSpecialFunctions.SuspendLayout();
			this.SuspendLayout();
			// 
			// tiTUpdate
			// 
			this.tiTUpdate.Interval = 1000;
			this.tiTUpdate.Tick += new System.EventHandler(this.tiTUpdate_Tick);
			// 
			// pBGraph
			// 
			this.pBGraph.ContextMenu = this.contextMenuSGraphs;
			this.pBGraph.Location = new System.Drawing.Point(39, 0);
			this.pBGraph.Name = "pBGraph";
			this.pBGraph.Size = new System.Drawing.Size(201, 200);
			// 
			// lbPercentTop
			// 
			this.lbPercentTop.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbPercentTop.Location = new System.Drawing.Point(0, 0);
			this.lbPercentTop.Name = "lbPercentTop";
			this.lbPercentTop.Size = new System.Drawing.Size(40, 54);
			this.lbPercentTop.Text = "0 bs(0%)";
			this.lbPercentTop.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbPercentMiddle
			// 
			this.lbPercentMiddle.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbPercentMiddle.Location = new System.Drawing.Point(0, 96);
			this.lbPercentMiddle.Name = "lbPercentMiddle";
			this.lbPercentMiddle.Size = new System.Drawing.Size(40, 56);
			this.lbPercentMiddle.Text = "0 bs(0%)";
			this.lbPercentMiddle.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbPercentBottom
			// 
			this.lbPercentBottom.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbPercentBottom.Location = new System.Drawing.Point(0, 187);
			this.lbPercentBottom.Name = "lbPercentBottom";
			this.lbPercentBottom.Size = new System.Drawing.Size(40, 13);
			this.lbPercentBottom.Text = "0%";
			this.lbPercentBottom.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbRepaint
			// 
			this.lbRepaint.BackColor = System.Drawing.Color.Transparent;
			this.lbRepaint.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.lbRepaint.ForeColor = System.Drawing.Color.Red;
			this.lbRepaint.Location = new System.Drawing.Point(0, 70);
			this.lbRepaint.Name = "lbRepaint";
			this.lbRepaint.Size = new System.Drawing.Size(40, 16);
			this.lbRepaint.Text = "repaint";
			this.lbRepaint.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.lbRepaint.Visible = false;
			// 
			// tSpecialFunctions
			// 
			this.tSpecialFunctions.Interval = 2000;
			this.tSpecialFunctions.Tick += new System.EventHandler(this.tSpecialFunctions_Tick);
			// 
			// lbSF
			// 
			this.lbSF.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.lbSF.ForeColor = System.Drawing.Color.Blue;
			this.lbSF.Location = new System.Drawing.Point(0, 54);
			this.lbSF.Name = "lbSF";
			this.lbSF.Size = new System.Drawing.Size(32, 16);
			this.lbSF.Text = "SF";
			this.lbSF.Visible = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.tabTafficValues);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 200);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(240, 68);
			// 
			// tabTafficValues
			// 
			this.tabTafficValues.Controls.Add(this.tbCurrent);
			this.tabTafficValues.Controls.Add(this.tbTraffic);
			this.tabTafficValues.Controls.Add(this.tbTime);
			this.tabTafficValues.Controls.Add(this.tbMax);
			this.tabTafficValues.Controls.Add(this.tbInterface);
			this.tabTafficValues.Controls.Add(this.tbSpecialFunctions);
			this.tabTafficValues.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.tabTafficValues.Location = new System.Drawing.Point(0, 0);
			this.tabTafficValues.Name = "tabTafficValues";
			this.tabTafficValues.SelectedIndex = 0;
			this.tabTafficValues.Size = new System.Drawing.Size(240, 68);
			this.tabTafficValues.TabIndex = 0;
			this.tabTafficValues.SelectedIndexChanged += new System.EventHandler(this.tabTafficValues_SelectedIndexChanged);
			// 
			// tbCurrent
			// 
			this.tbCurrent.Controls.Add(this.label1);
			this.tbCurrent.Controls.Add(this.cbISSelectInterface);
			this.tbCurrent.Controls.Add(this.label3);
			this.tbCurrent.Controls.Add(this.chCDrawSentT);
			this.tbCurrent.Controls.Add(this.chCDrawReceivedT);
			this.tbCurrent.Controls.Add(this.chCDrawCompleteT);
			this.tbCurrent.Controls.Add(this.lbCKBits);
			this.tbCurrent.Controls.Add(this.lbCPercentage);
			this.tbCurrent.Location = new System.Drawing.Point(0, 0);
			this.tbCurrent.Name = "tbCurrent";
			this.tbCurrent.Size = new System.Drawing.Size(240, 45);
			this.tbCurrent.Text = "current";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(0, 21);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(37, 13);
			this.label1.Text = "usage:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbISSelectInterface
			// 
			this.cbISSelectInterface.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular);
			this.cbISSelectInterface.Location = new System.Drawing.Point(0, 0);
			this.cbISSelectInterface.Name = "cbISSelectInterface";
			this.cbISSelectInterface.Size = new System.Drawing.Size(155, 21);
			this.cbISSelectInterface.TabIndex = 8;
			this.cbISSelectInterface.GotFocus += new System.EventHandler(this.cbISSelectInterface_GotFocus);
			this.cbISSelectInterface.SelectedValueChanged += new System.EventHandler(this.cbISSelectInterface_SelectedValueChanged);
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label3.Location = new System.Drawing.Point(0, 32);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(37, 13);
			this.label3.Text = "traffic:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// chCDrawSentT
			// 
			this.chCDrawSentT.Checked = true;
			this.chCDrawSentT.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chCDrawSentT.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.chCDrawSentT.ForeColor = System.Drawing.Color.Red;
			this.chCDrawSentT.Location = new System.Drawing.Point(161, 30);
			this.chCDrawSentT.Name = "chCDrawSentT";
			this.chCDrawSentT.Size = new System.Drawing.Size(72, 15);
			this.chCDrawSentT.TabIndex = 1;
			this.chCDrawSentT.Text = "sent";
			this.chCDrawSentT.CheckStateChanged += new System.EventHandler(this.chCDrawSentT_CheckStateChanged);
			// 
			// chCDrawReceivedT
			// 
			this.chCDrawReceivedT.Checked = true;
			this.chCDrawReceivedT.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chCDrawReceivedT.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.chCDrawReceivedT.ForeColor = System.Drawing.Color.Blue;
			this.chCDrawReceivedT.Location = new System.Drawing.Point(161, 15);
			this.chCDrawReceivedT.Name = "chCDrawReceivedT";
			this.chCDrawReceivedT.Size = new System.Drawing.Size(72, 15);
			this.chCDrawReceivedT.TabIndex = 2;
			this.chCDrawReceivedT.Text = "received";
			this.chCDrawReceivedT.CheckStateChanged += new System.EventHandler(this.chCDrawSentT_CheckStateChanged);
			// 
			// chCDrawCompleteT
			// 
			this.chCDrawCompleteT.Checked = true;
			this.chCDrawCompleteT.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chCDrawCompleteT.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.chCDrawCompleteT.ForeColor = System.Drawing.Color.Lime;
			this.chCDrawCompleteT.Location = new System.Drawing.Point(161, 0);
			this.chCDrawCompleteT.Name = "chCDrawCompleteT";
			this.chCDrawCompleteT.Size = new System.Drawing.Size(79, 15);
			this.chCDrawCompleteT.TabIndex = 3;
			this.chCDrawCompleteT.Text = "complete";
			this.chCDrawCompleteT.CheckStateChanged += new System.EventHandler(this.chCDrawSentT_CheckStateChanged);
			// 
			// lbCKBits
			// 
			this.lbCKBits.BackColor = System.Drawing.Color.Transparent;
			this.lbCKBits.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbCKBits.Location = new System.Drawing.Point(40, 32);
			this.lbCKBits.Name = "lbCKBits";
			this.lbCKBits.Size = new System.Drawing.Size(62, 13);
			this.lbCKBits.Text = "0,00 bs";
			this.lbCKBits.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbCPercentage
			// 
			this.lbCPercentage.BackColor = System.Drawing.Color.Transparent;
			this.lbCPercentage.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbCPercentage.Location = new System.Drawing.Point(40, 21);
			this.lbCPercentage.Name = "lbCPercentage";
			this.lbCPercentage.Size = new System.Drawing.Size(62, 13);
			this.lbCPercentage.Text = "0,00%";
			this.lbCPercentage.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// tbTraffic
			// 
			this.tbTraffic.ContextMenu = this.contextMenuTraffic;
			this.tbTraffic.Controls.Add(this.lbTrResidual);
			this.tbTraffic.Controls.Add(this.lbICompleteSent);
			this.tbTraffic.Controls.Add(this.label19);
			this.tbTraffic.Controls.Add(this.lbTSentSession);
			this.tbTraffic.Controls.Add(this.lbTReceivedSession);
			this.tbTraffic.Controls.Add(this.lbTBSession);
			this.tbTraffic.Controls.Add(this.lbTCompleteSession);
			this.tbTraffic.Controls.Add(this.lbICompleteTraffic);
			this.tbTraffic.Controls.Add(this.button1);
			this.tbTraffic.Controls.Add(this.lbICompleteReceived);
			this.tbTraffic.Controls.Add(this.label10);
			this.tbTraffic.Controls.Add(this.label8);
			this.tbTraffic.Controls.Add(this.label9);
			this.tbTraffic.Location = new System.Drawing.Point(0, 0);
			this.tbTraffic.Name = "tbTraffic";
			this.tbTraffic.Size = new System.Drawing.Size(232, 41);
			this.tbTraffic.Text = "traffic";
			// 
			// lbTrResidual
			// 
			this.lbTrResidual.BackColor = System.Drawing.Color.Transparent;
			this.lbTrResidual.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbTrResidual.Location = new System.Drawing.Point(70, -1);
			this.lbTrResidual.Name = "lbTrResidual";
			this.lbTrResidual.Size = new System.Drawing.Size(87, 13);
			this.lbTrResidual.Text = "0,000 B";
			this.lbTrResidual.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbICompleteSent
			// 
			this.lbICompleteSent.BackColor = System.Drawing.Color.Transparent;
			this.lbICompleteSent.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbICompleteSent.Location = new System.Drawing.Point(70, 10);
			this.lbICompleteSent.Name = "lbICompleteSent";
			this.lbICompleteSent.Size = new System.Drawing.Size(87, 13);
			this.lbICompleteSent.Text = "0,000 B";
			this.lbICompleteSent.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label19
			// 
			this.label19.BackColor = System.Drawing.Color.Transparent;
			this.label19.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label19.Location = new System.Drawing.Point(0, -1);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(50, 13);
			this.label19.Text = "left:";
			this.label19.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbTSentSession
			// 
			this.lbTSentSession.BackColor = System.Drawing.Color.Transparent;
			this.lbTSentSession.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbTSentSession.Location = new System.Drawing.Point(165, 10);
			this.lbTSentSession.Name = "lbTSentSession";
			this.lbTSentSession.Size = new System.Drawing.Size(72, 13);
			this.lbTSentSession.Text = "0,000 B";
			this.lbTSentSession.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbTReceivedSession
			// 
			this.lbTReceivedSession.BackColor = System.Drawing.Color.Transparent;
			this.lbTReceivedSession.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbTReceivedSession.Location = new System.Drawing.Point(168, 21);
			this.lbTReceivedSession.Name = "lbTReceivedSession";
			this.lbTReceivedSession.Size = new System.Drawing.Size(69, 13);
			this.lbTReceivedSession.Text = "0,000 B";
			this.lbTReceivedSession.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbTBSession
			// 
			this.lbTBSession.BackColor = System.Drawing.Color.Transparent;
			this.lbTBSession.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbTBSession.Location = new System.Drawing.Point(168, -1);
			this.lbTBSession.Name = "lbTBSession";
			this.lbTBSession.Size = new System.Drawing.Size(51, 13);
			this.lbTBSession.Text = "session:";
			// 
			// lbTCompleteSession
			// 
			this.lbTCompleteSession.BackColor = System.Drawing.Color.Transparent;
			this.lbTCompleteSession.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbTCompleteSession.Location = new System.Drawing.Point(168, 32);
			this.lbTCompleteSession.Name = "lbTCompleteSession";
			this.lbTCompleteSession.Size = new System.Drawing.Size(69, 13);
			this.lbTCompleteSession.Text = "0,000 B";
			this.lbTCompleteSession.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbICompleteTraffic
			// 
			this.lbICompleteTraffic.BackColor = System.Drawing.Color.Transparent;
			this.lbICompleteTraffic.ContextMenu = this.contextMenuTraffic;
			this.lbICompleteTraffic.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbICompleteTraffic.Location = new System.Drawing.Point(70, 32);
			this.lbICompleteTraffic.Name = "lbICompleteTraffic";
			this.lbICompleteTraffic.Size = new System.Drawing.Size(87, 13);
			this.lbICompleteTraffic.Text = "0,000 B";
			this.lbICompleteTraffic.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.button1.Enabled = false;
			this.button1.Location = new System.Drawing.Point(163, 0);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(2, 49);
			this.button1.TabIndex = 12;
			// 
			// lbICompleteReceived
			// 
			this.lbICompleteReceived.BackColor = System.Drawing.Color.Transparent;
			this.lbICompleteReceived.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbICompleteReceived.Location = new System.Drawing.Point(70, 21);
			this.lbICompleteReceived.Name = "lbICompleteReceived";
			this.lbICompleteReceived.Size = new System.Drawing.Size(87, 13);
			this.lbICompleteReceived.Text = "0,000 B";
			this.lbICompleteReceived.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label10
			// 
			this.label10.BackColor = System.Drawing.Color.Transparent;
			this.label10.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label10.Location = new System.Drawing.Point(0, 21);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(50, 13);
			this.label10.Text = "received:";
			this.label10.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label8
			// 
			this.label8.BackColor = System.Drawing.Color.Transparent;
			this.label8.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label8.Location = new System.Drawing.Point(10, 10);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(40, 13);
			this.label8.Text = "sent:";
			this.label8.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label9
			// 
			this.label9.BackColor = System.Drawing.Color.Transparent;
			this.label9.ContextMenu = this.contextMenuTraffic;
			this.label9.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label9.Location = new System.Drawing.Point(0, 32);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(50, 13);
			this.label9.Text = "complete:";
			this.label9.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// tbTime
			// 
			this.tbTime.ContextMenu = this.contextMenuTime;
			this.tbTime.Controls.Add(this.lbTResidual);
			this.tbTime.Controls.Add(this.label18);
			this.tbTime.Controls.Add(this.label11);
			this.tbTime.Controls.Add(this.lbtConnTime);
			this.tbTime.Controls.Add(this.lbtDurationSession);
			this.tbTime.Controls.Add(this.lbtDuration);
			this.tbTime.Controls.Add(this.label21);
			this.tbTime.Controls.Add(this.button2);
			this.tbTime.Controls.Add(this.label25);
			this.tbTime.Controls.Add(this.lbtbeschreibung);
			this.tbTime.Location = new System.Drawing.Point(0, 0);
			this.tbTime.Name = "tbTime";
			this.tbTime.Size = new System.Drawing.Size(232, 41);
			this.tbTime.Text = "duration";
			// 
			// lbTResidual
			// 
			this.lbTResidual.BackColor = System.Drawing.Color.Transparent;
			this.lbTResidual.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbTResidual.Location = new System.Drawing.Point(56, 10);
			this.lbTResidual.Name = "lbTResidual";
			this.lbTResidual.Size = new System.Drawing.Size(101, 13);
			this.lbTResidual.Text = "00:00:00";
			this.lbTResidual.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label18
			// 
			this.label18.BackColor = System.Drawing.Color.Transparent;
			this.label18.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label18.Location = new System.Drawing.Point(0, 10);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(50, 13);
			this.label18.Text = "left:";
			this.label18.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label11
			// 
			this.label11.BackColor = System.Drawing.Color.Transparent;
			this.label11.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label11.Location = new System.Drawing.Point(0, 21);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(50, 13);
			this.label11.Text = "con. time:";
			this.label11.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbtConnTime
			// 
			this.lbtConnTime.BackColor = System.Drawing.Color.Transparent;
			this.lbtConnTime.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbtConnTime.Location = new System.Drawing.Point(56, 21);
			this.lbtConnTime.Name = "lbtConnTime";
			this.lbtConnTime.Size = new System.Drawing.Size(101, 13);
			this.lbtConnTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbtDurationSession
			// 
			this.lbtDurationSession.BackColor = System.Drawing.Color.Transparent;
			this.lbtDurationSession.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbtDurationSession.Location = new System.Drawing.Point(168, 32);
			this.lbtDurationSession.Name = "lbtDurationSession";
			this.lbtDurationSession.Size = new System.Drawing.Size(69, 13);
			this.lbtDurationSession.Text = "00:00:00";
			this.lbtDurationSession.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbtDuration
			// 
			this.lbtDuration.BackColor = System.Drawing.Color.Transparent;
			this.lbtDuration.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbtDuration.Location = new System.Drawing.Point(56, 32);
			this.lbtDuration.Name = "lbtDuration";
			this.lbtDuration.Size = new System.Drawing.Size(101, 13);
			this.lbtDuration.Text = "00:00:00";
			this.lbtDuration.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label21
			// 
			this.label21.BackColor = System.Drawing.Color.Transparent;
			this.label21.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.label21.Location = new System.Drawing.Point(168, -1);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(51, 13);
			this.label21.Text = "session:";
			// 
			// button2
			// 
			this.button2.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.button2.Enabled = false;
			this.button2.Location = new System.Drawing.Point(163, 0);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(2, 50);
			this.button2.TabIndex = 12;
			// 
			// label25
			// 
			this.label25.BackColor = System.Drawing.Color.Transparent;
			this.label25.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label25.Location = new System.Drawing.Point(10, 11);
			this.label25.Name = "label25";
			this.label25.Size = new System.Drawing.Size(40, 15);
			this.label25.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbtbeschreibung
			// 
			this.lbtbeschreibung.BackColor = System.Drawing.Color.Transparent;
			this.lbtbeschreibung.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.lbtbeschreibung.Location = new System.Drawing.Point(0, 32);
			this.lbtbeschreibung.Name = "lbtbeschreibung";
			this.lbtbeschreibung.Size = new System.Drawing.Size(50, 13);
			this.lbtbeschreibung.Text = "duration:";
			this.lbtbeschreibung.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// tbMax
			// 
			this.tbMax.ContextMenu = this.contextMenuMax;
			this.tbMax.Controls.Add(this.lbMMaxComplete);
			this.tbMax.Controls.Add(this.lbMMaxReceived);
			this.tbMax.Controls.Add(this.label13);
			this.tbMax.Controls.Add(this.lbMMaxSent);
			this.tbMax.Controls.Add(this.label12);
			this.tbMax.Controls.Add(this.label4);
			this.tbMax.Controls.Add(this.label2);
			this.tbMax.Controls.Add(this.lbMMaxPercentage);
			this.tbMax.Location = new System.Drawing.Point(0, 0);
			this.tbMax.Name = "tbMax";
			this.tbMax.Size = new System.Drawing.Size(232, 41);
			this.tbMax.Text = "max";
			// 
			// lbMMaxComplete
			// 
			this.lbMMaxComplete.BackColor = System.Drawing.Color.Transparent;
			this.lbMMaxComplete.ContextMenu = this.contextMenuMax;
			this.lbMMaxComplete.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbMMaxComplete.Location = new System.Drawing.Point(56, 32);
			this.lbMMaxComplete.Name = "lbMMaxComplete";
			this.lbMMaxComplete.Size = new System.Drawing.Size(76, 13);
			this.lbMMaxComplete.Text = "0,00 bs";
			this.lbMMaxComplete.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbMMaxReceived
			// 
			this.lbMMaxReceived.BackColor = System.Drawing.Color.Transparent;
			this.lbMMaxReceived.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbMMaxReceived.Location = new System.Drawing.Point(56, 21);
			this.lbMMaxReceived.Name = "lbMMaxReceived";
			this.lbMMaxReceived.Size = new System.Drawing.Size(76, 13);
			this.lbMMaxReceived.Text = "0,00 bs";
			this.lbMMaxReceived.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label13
			// 
			this.label13.BackColor = System.Drawing.Color.Transparent;
			this.label13.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label13.Location = new System.Drawing.Point(0, 21);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(50, 13);
			this.label13.Text = "received:";
			this.label13.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbMMaxSent
			// 
			this.lbMMaxSent.BackColor = System.Drawing.Color.Transparent;
			this.lbMMaxSent.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbMMaxSent.Location = new System.Drawing.Point(56, 10);
			this.lbMMaxSent.Name = "lbMMaxSent";
			this.lbMMaxSent.Size = new System.Drawing.Size(76, 13);
			this.lbMMaxSent.Text = "0,00 bs";
			this.lbMMaxSent.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label12
			// 
			this.label12.BackColor = System.Drawing.Color.Transparent;
			this.label12.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label12.Location = new System.Drawing.Point(10, 10);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(40, 13);
			this.label12.Text = "sent:";
			this.label12.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.Transparent;
			this.label4.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label4.Location = new System.Drawing.Point(0, 32);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(50, 13);
			this.label4.Text = "complete:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(138, 10);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(41, 13);
			this.label2.Text = "usage:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbMMaxPercentage
			// 
			this.lbMMaxPercentage.BackColor = System.Drawing.Color.Transparent;
			this.lbMMaxPercentage.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbMMaxPercentage.Location = new System.Drawing.Point(174, 10);
			this.lbMMaxPercentage.Name = "lbMMaxPercentage";
			this.lbMMaxPercentage.Size = new System.Drawing.Size(66, 13);
			this.lbMMaxPercentage.Text = "0,00%";
			this.lbMMaxPercentage.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// tbInterface
			// 
			this.tbInterface.Controls.Add(this.lbIISpeed);
			this.tbInterface.Controls.Add(this.chIActive);
			this.tbInterface.Controls.Add(this.lbIBActive);
			this.tbInterface.Controls.Add(this.lbITraffic);
			this.tbInterface.Controls.Add(this.label7);
			this.tbInterface.Controls.Add(this.lbIReceived);
			this.tbInterface.Controls.Add(this.lbISent);
			this.tbInterface.Controls.Add(this.label6);
			this.tbInterface.Controls.Add(this.label5);
			this.tbInterface.Controls.Add(this.lbIIMaxSpeed);
			this.tbInterface.Location = new System.Drawing.Point(0, 0);
			this.tbInterface.Name = "tbInterface";
			this.tbInterface.Size = new System.Drawing.Size(232, 41);
			this.tbInterface.Text = "interface";
			// 
			// lbIISpeed
			// 
			this.lbIISpeed.BackColor = System.Drawing.Color.Transparent;
			this.lbIISpeed.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.lbIISpeed.Location = new System.Drawing.Point(137, 10);
			this.lbIISpeed.Name = "lbIISpeed";
			this.lbIISpeed.Size = new System.Drawing.Size(40, 13);
			this.lbIISpeed.Text = "speed:";
			this.lbIISpeed.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// chIActive
			// 
			this.chIActive.AutoCheck = false;
			this.chIActive.BackColor = System.Drawing.Color.Transparent;
			this.chIActive.Enabled = false;
			this.chIActive.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.chIActive.Location = new System.Drawing.Point(225, 21);
			this.chIActive.Name = "chIActive";
			this.chIActive.Size = new System.Drawing.Size(15, 15);
			this.chIActive.TabIndex = 10;
			// 
			// lbIBActive
			// 
			this.lbIBActive.BackColor = System.Drawing.Color.Transparent;
			this.lbIBActive.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.lbIBActive.Location = new System.Drawing.Point(137, 21);
			this.lbIBActive.Name = "lbIBActive";
			this.lbIBActive.Size = new System.Drawing.Size(40, 13);
			this.lbIBActive.Text = "active:";
			this.lbIBActive.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbITraffic
			// 
			this.lbITraffic.BackColor = System.Drawing.Color.Transparent;
			this.lbITraffic.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbITraffic.Location = new System.Drawing.Point(52, 32);
			this.lbITraffic.Name = "lbITraffic";
			this.lbITraffic.Size = new System.Drawing.Size(77, 13);
			this.lbITraffic.Text = "0,000 B";
			this.lbITraffic.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label7
			// 
			this.label7.BackColor = System.Drawing.Color.Transparent;
			this.label7.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label7.Location = new System.Drawing.Point(0, 32);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(50, 13);
			this.label7.Text = "complete:";
			this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbIReceived
			// 
			this.lbIReceived.BackColor = System.Drawing.Color.Transparent;
			this.lbIReceived.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbIReceived.Location = new System.Drawing.Point(52, 21);
			this.lbIReceived.Name = "lbIReceived";
			this.lbIReceived.Size = new System.Drawing.Size(77, 13);
			this.lbIReceived.Text = "0,000 B";
			this.lbIReceived.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbISent
			// 
			this.lbISent.BackColor = System.Drawing.Color.Transparent;
			this.lbISent.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbISent.Location = new System.Drawing.Point(52, 10);
			this.lbISent.Name = "lbISent";
			this.lbISent.Size = new System.Drawing.Size(77, 13);
			this.lbISent.Text = "0,000 B";
			this.lbISent.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label6
			// 
			this.label6.BackColor = System.Drawing.Color.Transparent;
			this.label6.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label6.Location = new System.Drawing.Point(0, 21);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(50, 13);
			this.label6.Text = "received:";
			this.label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label5
			// 
			this.label5.BackColor = System.Drawing.Color.Transparent;
			this.label5.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label5.Location = new System.Drawing.Point(0, 10);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(50, 13);
			this.label5.Text = "sent:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbIIMaxSpeed
			// 
			this.lbIIMaxSpeed.BackColor = System.Drawing.Color.Transparent;
			this.lbIIMaxSpeed.Font = new System.Drawing.Font("Times New Roman", 8F, System.Drawing.FontStyle.Regular);
			this.lbIIMaxSpeed.Location = new System.Drawing.Point(176, 10);
			this.lbIIMaxSpeed.Name = "lbIIMaxSpeed";
			this.lbIIMaxSpeed.Size = new System.Drawing.Size(64, 13);
			this.lbIIMaxSpeed.Text = "0,00 bs";
			this.lbIIMaxSpeed.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// tbSpecialFunctions
			// 
			this.tbSpecialFunctions.Controls.Add(this.label16);
			this.tbSpecialFunctions.Controls.Add(this.sfNudInterval);
			this.tbSpecialFunctions.Controls.Add(this.sfBtReset);
			this.tbSpecialFunctions.Controls.Add(this.sfLbAppSize);
			this.tbSpecialFunctions.Controls.Add(this.label17);
			this.tbSpecialFunctions.Controls.Add(this.label14);
			this.tbSpecialFunctions.Controls.Add(this.label15);
			this.tbSpecialFunctions.Controls.Add(this.sfBTRepaint);
			this.tbSpecialFunctions.Controls.Add(this.sfNudJarX);
			this.tbSpecialFunctions.Controls.Add(this.sfNudJarY);
			this.tbSpecialFunctions.Location = new System.Drawing.Point(0, 0);
			this.tbSpecialFunctions.Name = "tbSpecialFunctions";
			this.tbSpecialFunctions.Size = new System.Drawing.Size(232, 41);
			this.tbSpecialFunctions.Text = "SF";
			// 
			// label16
			// 
			this.label16.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label16.Location = new System.Drawing.Point(160, 24);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(24, 16);
			this.label16.Text = "int.:";
			// 
			// sfNudInterval
			// 
			this.sfNudInterval.Location = new System.Drawing.Point(184, 24);
			this.sfNudInterval.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.sfNudInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sfNudInterval.Name = "sfNudInterval";
			this.sfNudInterval.Size = new System.Drawing.Size(48, 22);
			this.sfNudInterval.TabIndex = 1;
			this.sfNudInterval.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sfNudInterval.ValueChanged += new System.EventHandler(this.sfNudInterval_ValueChanged);
			// 
			// sfBtReset
			// 
			this.sfBtReset.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.sfBtReset.Location = new System.Drawing.Point(96, 0);
			this.sfBtReset.Name = "sfBtReset";
			this.sfBtReset.Size = new System.Drawing.Size(37, 24);
			this.sfBtReset.TabIndex = 2;
			this.sfBtReset.Text = "reset";
			this.sfBtReset.Click += new System.EventHandler(this.sfBtReset_Click);
			// 
			// sfLbAppSize
			// 
			this.sfLbAppSize.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.sfLbAppSize.Location = new System.Drawing.Point(184, 0);
			this.sfLbAppSize.Name = "sfLbAppSize";
			this.sfLbAppSize.Size = new System.Drawing.Size(48, 16);
			this.sfLbAppSize.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label17
			// 
			this.label17.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label17.Location = new System.Drawing.Point(136, 0);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(56, 16);
			this.label17.Text = "app. size:";
			// 
			// label14
			// 
			this.label14.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label14.Location = new System.Drawing.Point(0, 24);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(32, 16);
			this.label14.Text = "jarY:";
			this.label14.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label15
			// 
			this.label15.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.label15.Location = new System.Drawing.Point(0, 0);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(32, 16);
			this.label15.Text = "jarX:";
			this.label15.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// sfBTRepaint
			// 
			this.sfBTRepaint.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Regular);
			this.sfBTRepaint.Location = new System.Drawing.Point(96, 24);
			this.sfBTRepaint.Name = "sfBTRepaint";
			this.sfBTRepaint.Size = new System.Drawing.Size(56, 22);
			this.sfBTRepaint.TabIndex = 7;
			this.sfBTRepaint.Text = "repaint";
			this.sfBTRepaint.Click += new System.EventHandler(this.sfBTRepaint_Click);
			// 
			// sfNudJarX
			// 
			this.sfNudJarX.Location = new System.Drawing.Point(32, 0);
			this.sfNudJarX.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.sfNudJarX.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sfNudJarX.Name = "sfNudJarX";
			this.sfNudJarX.Size = new System.Drawing.Size(64, 22);
			this.sfNudJarX.TabIndex = 8;
			this.sfNudJarX.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sfNudJarX.ValueChanged += new System.EventHandler(this.sfNudJarX_ValueChanged);
			// 
			// sfNudJarY
			// 
			this.sfNudJarY.Location = new System.Drawing.Point(32, 24);
			this.sfNudJarY.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
			this.sfNudJarY.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sfNudJarY.Name = "sfNudJarY";
			this.sfNudJarY.Size = new System.Drawing.Size(64, 22);
			this.sfNudJarY.TabIndex = 9;
			this.sfNudJarY.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sfNudJarY.ValueChanged += new System.EventHandler(this.sfNudJarY_ValueChanged);
			// 
			// menuItem1
			// 
			this.menuItem1.MenuItems.Add(this.menuItem7);
			this.menuItem1.MenuItems.Add(this.menuItem6);
			this.menuItem1.Text = "file";
			// 
			// menuItem7
			// 
			this.menuItem7.Text = "settings";
			this.menuItem7.Click += new System.EventHandler(this.mainMenu_Settings);
			// 
			// menuItem6
			// 
			this.menuItem6.Text = "exit";
			this.menuItem6.Click += new System.EventHandler(this.mainMenu_Exit);
			// 
			// menuItem4
			// 
			this.menuItem4.Text = "changelog";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "about";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.MenuItems.Add(this.menuItem4);
			this.menuItem3.MenuItems.Add(this.menuItem2);
			this.menuItem3.Text = "help";
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add(this.menuItem1);
			this.mainMenu.MenuItems.Add(this.menuItem3);
			// 
			// PPC_InterfaceMonitor_Haupt
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.pBGraph);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.lbPercentBottom);
			this.Controls.Add(this.lbPercentMiddle);
			this.Controls.Add(this.lbPercentTop);
			this.Controls.Add(this.lbRepaint);
			this.Controls.Add(this.lbSF);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu;
			this.Name = "PPC_InterfaceMonitor_Haupt";
			this.Text = "PPC_InterfaceWatcher";
			this.Load += new System.EventHandler(this.PPC_InterfaceMonitor_Haupt_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PPC_InterfaceMonitor_Haupt_Closing);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PPC_InterfaceMonitor_Haupt_KeyUp);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PPC_InterfaceMonitor_Haupt_KeyDown);
			this.panel1.ResumeLayout(false);
			this.tabTafficValues.ResumeLayout(false);
			this.tbCurrent.ResumeLayout(false);
			this.tbTraffic.ResumeLayout(false);
			this.tbTime.ResumeLayout(false);
			this.tbMax.ResumeLayout(false);
			this.tbInterface.ResumeLayout(false);
			this.tbSpecialFunctions.ResumeLayout(false);
			this.ResumeLayout(false);

        }
		
		#endregion

        #endregion

        /// <summary>
        /// Set to 1000 ms in InitializeComponent, changed by sfNudInterval and switched on and off
        /// by the pause item.
        /// </summary>
        private System.Windows.Forms.Timer tiTUpdate;
        private System.Windows.Forms.PictureBox pBGraph;
        private System.Windows.Forms.Label lbPercentTop;
        private System.Windows.Forms.Label lbPercentMiddle;
        private System.Windows.Forms.Label lbPercentBottom;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenu contextMenuTraffic;
        private System.Windows.Forms.ContextMenu contextMenuSGraphs;
        /// <summary>
        /// Red label, hidden at start; it is shown only in SF mode, when the last updateGraph call
        /// left the repaint flag true.
        /// </summary>
        private System.Windows.Forms.Label lbRepaint;
        /// <summary>
        /// Runs for 2000 ms and fires once. KeyDown starts it, and KeyUp or its own tick stops it.
        /// </summary>
        private System.Windows.Forms.Timer tSpecialFunctions;
        /// <summary>
        /// Blue SF marker, made visible only while special-function mode is on.
        /// </summary>
        private System.Windows.Forms.Label lbSF;
        private System.Windows.Forms.ContextMenu contextMenuMax;
        private System.Windows.Forms.ContextMenu contextMenuTime;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// The tick handler's index checks rely on this page order. tbSpecialFunctions is added
		/// last in InitializeComponent and removed again in Load.
		/// </summary>
		private System.Windows.Forms.TabControl tabTafficValues;
		private System.Windows.Forms.TabPage tbCurrent;
		/// <summary>
		/// Filled only from history entries, which updateInterfaceList extends with the current
		/// adapters.
		/// </summary>
		private System.Windows.Forms.ComboBox cbISSelectInterface;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox chCDrawSentT;
		private System.Windows.Forms.CheckBox chCDrawReceivedT;
		private System.Windows.Forms.CheckBox chCDrawCompleteT;
		private System.Windows.Forms.Label lbCKBits;
		private System.Windows.Forms.Label lbCPercentage;
		private System.Windows.Forms.TabPage tbTraffic;
		private System.Windows.Forms.Label lbTCompleteSession;
		private System.Windows.Forms.Label lbTReceivedSession;
		private System.Windows.Forms.Label lbICompleteTraffic;
		private System.Windows.Forms.Label lbTSentSession;
		private System.Windows.Forms.Label lbTBSession;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label lbICompleteReceived;
		private System.Windows.Forms.Label lbICompleteSent;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TabPage tbTime;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label lbtConnTime;
		private System.Windows.Forms.Label lbtDurationSession;
		private System.Windows.Forms.Label lbtDuration;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label lbtbeschreibung;
		private System.Windows.Forms.TabPage tbMax;
		private System.Windows.Forms.Label lbMMaxComplete;
		private System.Windows.Forms.Label lbMMaxReceived;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label lbMMaxSent;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lbMMaxPercentage;
		private System.Windows.Forms.TabPage tbInterface;
		private System.Windows.Forms.Label lbIISpeed;
		private System.Windows.Forms.CheckBox chIActive;
		private System.Windows.Forms.Label lbIBActive;
		private System.Windows.Forms.Label lbITraffic;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label lbIReceived;
		private System.Windows.Forms.Label lbISent;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lbIIMaxSpeed;
		/// <summary>
		/// Kept as a field while it is detached from the tab control, so tSpecialFunctions_Tick can
		/// add it back.
		/// </summary>
		private System.Windows.Forms.TabPage tbSpecialFunctions;
		private System.Windows.Forms.Label label16;
		/// <summary>
		/// Sets the update interval in whole seconds.
		/// </summary>
		private System.Windows.Forms.NumericUpDown sfNudInterval;
		private System.Windows.Forms.Button sfBtReset;
		private System.Windows.Forms.Label sfLbAppSize;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Button sfBTRepaint;
		/// <summary>
		/// Range 1 to 10000; the SF reset button sets it to 4.
		/// </summary>
		private System.Windows.Forms.NumericUpDown sfNudJarX;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label lbTResidual;
		private System.Windows.Forms.Label lbTrResidual;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem6;
		/// <summary>
		/// Written from the graph on every tick in SF mode, and its ValueChanged sends the value
		/// back to the graph.
		/// </summary>
		private System.Windows.Forms.NumericUpDown sfNudJarY;
    }
}
