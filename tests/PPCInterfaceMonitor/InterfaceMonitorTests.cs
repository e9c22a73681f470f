using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using PPC_InterfaceMonitor;
using Xunit;

namespace Tests.PPCInterfaceMonitor
{
    public class InterfaceMonitorTests : IDisposable
    {
        /// <summary>
        /// Adapter name as it appears in the interface combo box; most tests select it and expect
        /// its counters to change.
        /// </summary>
        const string Loopback = "MS Loopback Adapter";
        /// <summary>
        /// Covers private and static members, which is what every reflection lookup here needs.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// Read once from the static HISTORY_FILE field during this class's type initialization;
        /// the restart test compares it with Data.xml beside the assembly.
        /// </summary>
        static readonly string DefaultHistoryFile = (string)typeof(PPC_InterfaceMonitor_Haupt).GetField("HISTORY_FILE", Any).GetValue(null);
        /// <summary>
        /// Unique per test instance, because xUnit constructs the class anew for every test.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "ifmon-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set by Start and closed in Dispose.
        /// </summary>
        PPC_InterfaceMonitor_Haupt form;

        public InterfaceMonitorTests()
        {
            Directory.CreateDirectory(dir);
            // These fields are static, so they outlive the instance; every constructor sets them
            // again to its own directory before the form is created.
            typeof(PPC_InterfaceMonitor_Haupt).GetField("HISTORY_FILE", Any).SetValue(null, Path.Combine(dir, "Data.xml"));
            typeof(PPC_InterfaceMonitor_Haupt).GetField("SETTINGS_FILE", Any).SetValue(null, Path.Combine(dir, "Settings.xml"));
        }

        public void Dispose()
        {
            // Skips a form that is already disposed, so Close and Dispose run at most once.
            if (form != null && !form.IsDisposed) { form.Close(); form.Dispose(); }
            // Recursive delete, which also removes the directory that the restart test creates in
            // place of Data.xml.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Works for any object, including dialogs; GetField returns null for an unknown name, so a
        /// misspelt name ends in an exception.
        /// </summary>
        static T Get<T>(object o, string name) { return (T)o.GetType().GetField(name, Any).GetValue(o); }
        T Get<T>(string name) { return Get<T>(form, name); }
        /// <summary>
        /// Calls a handler with the (sender, e) shape; e falls back to EventArgs.Empty, and any
        /// exception from the handler arrives wrapped in TargetInvocationException.
        /// </summary>
        void Handle(string name, object sender = null, EventArgs e = null) { form.GetType().GetMethod(name, Any).Invoke(form, new object[] { sender, e ?? EventArgs.Empty }); }
        /// <summary>
        /// Looked up on every access because muiReset_Click replaces the tGraph object.
        /// </summary>
        TrafficGraph Graph { get { return Get<TrafficGraph>("tGraph"); } }
        Interface History(string name) { return Get<TrafficHistory>("history").getInterface(name); }
        /// <summary>
        /// One manual update, so tests never wait for the real timer interval.
        /// </summary>
        void Tick() { Handle("tiTUpdate_Tick"); }

        PPC_InterfaceMonitor_Haupt Start(string iface = Loopback)
        {
            form = new PPC_InterfaceMonitor_Haupt();
            // Show runs the form's Load, which restores the saved settings before the interface is
            // chosen below.
            form.Show();
            // Null keeps whatever interface the restored settings selected; the restart tests rely
            // on this.
            if (iface != null)
                Get<ComboBox>("cbISSelectInterface").SelectedItem = iface;
            return form;
        }

        static void SendOverLoopback(int bytes)
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (TcpClient client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                using (TcpClient server = listener.AcceptTcpClient())
                {
                    // The reader runs in parallel so the write cannot stall once socket buffers
                    // fill; it counts bytes until Read returns 0.
                    Task<int> read = Task.Run(() => { int n, all = 0; byte[] b = new byte[65536]; while ((n = server.GetStream().Read(b, 0, b.Length)) > 0) all += n; return all; });
                    client.GetStream().Write(new byte[bytes], 0, bytes);
                    // Ending the send side is what makes the reader's Read return 0.
                    client.Client.Shutdown(SocketShutdown.Send);
                    // Blocks until every byte has arrived, so the next Tick sees the whole
                    // transfer.
                    Assert.Equal(bytes, read.Result);
                }
            }
            listener.Stop();
        }

        // Closes the next dialog of type T from a timer once the modal loop runs, after act.
        static void WhenShown<T>(Action<T> act) where T : Form
        {
            // This timer fires on the UI thread, so it still runs inside the modal loop that
            // ShowDialog starts.
            Timer t = new Timer { Interval = 100 };
            t.Tick += (s, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal);
                // Polls until the dialog is actually up, which is why the helper can be armed
                // before the dialog opens.
                if (dialog == null || !dialog.Visible) return;
                // Stopped before act so a slow act or a further dialog cannot trigger it a second
                // time.
                t.Stop();
                act(dialog);
            };
            t.Start();
        }

        [Fact]
        public void TrafficOverLoopbackShowsInGraphAndTabs()
        {
            Start();
            Assert.Equal(Loopback, Graph.getSelectedInterfaceName());
            TabControl tabs = Get<TabControl>("tabTafficValues");
            // Tab 1 is the one whose session and traffic labels the checks below read.
            tabs.SelectedIndex = 1;
            // Baseline tick before the transfer.
            Tick();
            long historyBefore = History(Loopback).Sent;

            SendOverLoopback(300000);
            Tick();

            Assert.True(Graph.Active);
            // Loopback counts each byte once sent and once received: 2 × 300000 × 8 = 4,800,000
            // bits at least.
            Assert.True(Graph.getCKBits() >= 2 * 300000 * 8);
            // Shifting right by 3 divides by 8, turning bits into bytes.
            long sessionSent = Graph.getBits(TrafficGraph.specTraffic.completeSent) >> 3;
            Assert.True(sessionSent >= 300000);
            Assert.Equal(Util.formatData(sessionSent, 3), Get<Label>("lbTSentSession").Text);
            Assert.True(History(Loopback).Sent - historyBefore >= 300000);
            Assert.Equal(Util.formatData(History(Loopback).Traffic, 3), Get<Label>("lbICompleteTraffic").Text);

            // The max labels on tab 3 and the interface labels on tab 4 only match after a tick
            // with that tab selected.
            tabs.SelectedIndex = 3;
            Tick();
            Assert.True(Graph.getBits(TrafficGraph.specTraffic.maxComplete) >= 2 * 300000 * 8);
            Assert.Equal(Util.formatDataRate(Graph.getBits(TrafficGraph.specTraffic.maxComplete), 2), Get<Label>("lbMMaxComplete").Text);
            tabs.SelectedIndex = 4;
            Tick();
            Assert.Equal(Util.formatData(Graph.getBits(TrafficGraph.specTraffic.interfaceSent) >> 3, 3), Get<Label>("lbISent").Text);
            Assert.True(Get<CheckBox>("chIActive").Checked);
        }

        [Fact]
        public void ContextMenuActionsReset()
        {
            Start();
            Tick();
            SendOverLoopback(100000);
            Tick();

            Handle("muiResetSession_Click");
            Assert.Equal(0, Graph.getBits(TrafficGraph.specTraffic.completeSent));
            // The tick after the reset lets the history take up the cleared counter, so Sent drops
            // below the 100000 sent earlier.
            Handle("muiResetTrafficCounter_Click");
            Tick();
            Assert.True(History(Loopback).Sent < 100000);
            Get<Label>("lbMMaxComplete").ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "reset").PerformClick();
            Assert.Equal(0, Graph.getBits(TrafficGraph.specTraffic.maxComplete));

            // muiPause_Click toggles the timer and flips its sender's text, so a free-standing
            // MenuItem is enough to observe it.
            MenuItem item = new MenuItem("pause");
            Handle("muiPause_Click", item);
            Assert.False(Get<Timer>("tiTUpdate").Enabled);
            Assert.Equal("resume", item.Text);
            Handle("muiPause_Click", item);
            Assert.True(Get<Timer>("tiTUpdate").Enabled);
            Handle("muiGraphDisable_Click", item);
            Assert.False(Get<bool>("isGraphEnabled"));
            Assert.Equal("enable graph", item.Text);

            TrafficGraph old = Graph;
            Handle("muiReset_Click");
            // The reset builds a new graph object but keeps the selected interface.
            Assert.NotSame(old, Graph);
            Assert.Equal(Loopback, Graph.getSelectedInterfaceName());

            Tick();
            // Sleeps past one second so the session duration is provably at least 1 before the
            // reset.
            System.Threading.Thread.Sleep(1100);
            Assert.True(Graph.getSessionConnectionDuration().TotalSeconds >= 1);
            Handle("muiResetSessionTime_Click");
            Assert.True(Graph.getSessionConnectionDuration().TotalSeconds < 1);
            // Sets a known duration of 60 so the reset to 0 is visible.
            History(Loopback).ConnectionDuration = 60;
            Handle("muiResetTime_Click");
            Assert.Equal(0, History(Loopback).ConnectionDuration);
        }

        [Fact]
        public void SettingsDialogSetsLimitsShownAsLeft()
        {
            Start();
            SettingsManager manager = Get<SettingsManager>("settingsManager");
            // Armed before mainMenu_Settings, whose call only returns once btOk has closed the
            // dialog.
            WhenShown<PPC_InterfaceMonitor_Settings>(d =>
            {
                Assert.Equal(Loopback, Get<ComboBox>(d, "cbInterface").Items[0]);
                Get<NumericUpDown>(d, "nudTraffic").Value = 3;
                Get<ComboBox>(d, "cbTrafficUnit").SelectedItem = "TB";
                Get<NumericUpDown>(d, "nudHours").Value = 1;
                Get<NumericUpDown>(d, "nudMinutes").Value = 30;
                Get<Button>(d, "btOk").PerformClick();
            });
            Handle("mainMenu_Settings");

            InterfaceSettings limits = manager.getInterfaceSettings(Loopback);
            // TB is taken as 1024⁴ bytes: 3 << 40 = 3,298,534,789,120.
            Assert.Equal(3L << 40, limits.TrafficLimit);
            // One hour and 30 minutes is 3600 + 1800 = 5400 seconds.
            Assert.Equal(5400, limits.DurationLimit);

            TabControl tabs = Get<TabControl>("tabTafficValues");
            tabs.SelectedIndex = 1;
            Tick();
            // The residual shown is the limit minus the history's total traffic.
            Assert.Equal(Util.formatData((3L << 40) - History(Loopback).Traffic, 3), Get<Label>("lbTrResidual").Text);
            tabs.SelectedIndex = 2;
            Tick();
            Assert.Equal(Util.durationToString(TimeSpan.FromSeconds(5400 - History(Loopback).ConnectionDuration)), Get<Label>("lbTResidual").Text);

            Settings before = manager.Settings;
            WhenShown<PPC_InterfaceMonitor_Settings>(d =>
            {
                Get<NumericUpDown>(d, "nudTraffic").Value = 1;
                Get<Button>(d, "btCancel").PerformClick();
            });
            Handle("mainMenu_Settings");
            // Cancel keeps the very same Settings object, so the value typed in the dialog never
            // reaches it.
            Assert.Same(before, manager.Settings);
            Assert.Equal(3L << 40, manager.getInterfaceSettings(Loopback).TrafficLimit);
        }

        [Fact]
        public void HistoryAndSettingsSurviveExitAndRestart()
        {
            Start();
            // Saved as the last tab on exit and expected back after the restart.
            Get<TabControl>("tabTafficValues").SelectedIndex = 2;
            SendOverLoopback(50000);
            Tick();
            long traffic = History(Loopback).Traffic;
            InterfaceSettings limits = new InterfaceSettings { Name = Loopback, TrafficLimit = 1000, DurationLimit = 60 };
            Get<SettingsManager>("settingsManager").updateInterfaceSettings(limits);
            // Exit writes both files into the test directory.
            Handle("mainMenu_Exit");
            Assert.True(File.Exists(Path.Combine(dir, "Data.xml")) && File.Exists(Path.Combine(dir, "Settings.xml")));

            Assert.Equal(Path.Combine(Path.GetDirectoryName(typeof(PPC_InterfaceMonitor_Haupt).Assembly.Location), "Data.xml"), DefaultHistoryFile);

            Start(null);
            Assert.Equal(Loopback, Graph.getSelectedInterfaceName());
            Assert.Equal(2, Get<TabControl>("tabTafficValues").SelectedIndex);
            Assert.Equal(traffic, History(Loopback).Traffic);
            Assert.Equal(1000, Get<SettingsManager>("settingsManager").getInterfaceSettings(Loopback).TrafficLimit);
            Assert.Equal(60, Get<SettingsManager>("settingsManager").getInterfaceSettings(Loopback).DurationLimit);

            File.Delete(Path.Combine(dir, "Data.xml"));
            // A directory named Data.xml makes saving the history fail.
            Directory.CreateDirectory(Path.Combine(dir, "Data.xml"));
            string message = null;
            // Form matches any modal form, here the message box that exit shows; its text is read
            // from the private msgbox_text field.
            WhenShown<Form>(d => { message = Get<string>(d, "msgbox_text"); d.Close(); });
            Handle("mainMenu_Exit");
            Assert.Equal("Error saving settings to XML.", message);
        }

        [Fact]
        public void MissingOrCorruptSettingsFallBackToDefaults()
        {
            SettingsManager manager = new SettingsManager();
            // load returns false for a file that does not exist, and the defaults stay in place.
            Assert.False(manager.load(Path.Combine(dir, "none.xml")));
            Assert.Equal("WLN", manager.Settings.LastInterface);

            // Truncated XML, so loading at startup fails.
            File.WriteAllText(Path.Combine(dir, "Settings.xml"), "<Settings><LastTab>3</Las");
            Start(null);
            // With nothing restored, the form falls back to the first interface, tab 0 and an
            // empty list of per-interface settings.
            Assert.Equal(Graph.getFirstInterfaceName(), Graph.getSelectedInterfaceName());
            Assert.Equal(0, Get<TabControl>("tabTafficValues").SelectedIndex);
            Assert.Empty(Get<SettingsManager>("settingsManager").Settings.InterfaceSettings);
        }

        [Fact]
        public void HeldKeyOpensSpecialFunctions()
        {
            Start();
            Timer sf = Get<Timer>("tSpecialFunctions");
            // A key held down starts tSpecialFunctions and releasing it stops it, so only a held
            // key lets the timer fire.
            Handle("PPC_InterfaceMonitor_Haupt_KeyDown", form, new KeyEventArgs(Keys.A));
            Assert.True(sf.Enabled);
            Handle("PPC_InterfaceMonitor_Haupt_KeyUp", form, new KeyEventArgs(Keys.A));
            Assert.False(sf.Enabled);
            // Calling the tick directly stands in for the key being held long enough.
            Handle("tSpecialFunctions_Tick", sf);
            TabControl tabs = Get<TabControl>("tabTafficValues");
            Assert.Contains(Get<TabPage>("tbSpecialFunctions"), tabs.TabPages.Cast<TabPage>());

            Get<NumericUpDown>("sfNudInterval").Value = 2;
            // The interval box is in seconds: 2 becomes 2000 ms.
            Assert.Equal(2000, Get<Timer>("tiTUpdate").Interval);
            Get<NumericUpDown>("sfNudJarX").Value = 8;
            Assert.Equal(8, Graph.getJarX());
            Handle("sfBtReset_Click");
            // The reset brings the jar X value back to 4.
            Assert.Equal(4, Graph.getJarX());
            SendOverLoopback(200000);
            Handle("sfBTRepaint_Click");
            Tick();
            Assert.True(Get<Label>("lbRepaint").Visible);
            // After the repaint and a tick, the Y box mirrors the graph's value, which the
            // 200000-byte transfer has raised above 1.
            Assert.Equal(Graph.getJarY(), (int)Get<NumericUpDown>("sfNudJarY").Value);
            Assert.True(Graph.getJarY() > 1);

            tabs.SelectedTab = Get<TabPage>("tbSpecialFunctions");
            Get<NumericUpDown>("sfNudJarX").Focus();
            // A second tick while the page is already shown removes it again.
            Handle("tSpecialFunctions_Tick", sf);
            Assert.DoesNotContain(Get<TabPage>("tbSpecialFunctions"), tabs.TabPages.Cast<TabPage>());
        }

        [Fact]
        public void AboutAndChangelogNameTheBuild()
        {
            Start();
            string about = null, changelog = null;
            WhenShown<PPC_InterfaceMonitor_Info>(d => { about = Get<Label>(d, "lbName").Text + " " + Get<Label>(d, "lbBuild").Text; d.Close(); });
            // The handler returns only after the dialog has closed, so the changelog's WhenShown
            // is armed after the info dialog is gone.
            Handle("menuItem2_Click");
            WhenShown<PPC_InterfaceMonitor_Changelog>(d => { changelog = Get<TextBox>(d, "tbChangelog").Text; d.Close(); });
            Handle("menuItem4_Click");
            Assert.Equal("PPC_InterfaceMonitor build: " + PPC_InterfaceMonitor_Haupt.BUILD_DATE, about);
            Assert.Contains(PPC_InterfaceMonitor_Haupt.BUILD_DATE, changelog);
        }
    }
}
