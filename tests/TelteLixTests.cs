/*
 * Drives the serial monitor by feeding text straight into its port handler, as if a port had
 * received it. It checks what the network model, node list, port list, log box, settings file and
 * main window make of that text. xUnit builds a new instance for each test, so every test starts
 * with its own manager, monitor, unopened port and empty event record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SerialSample;
using TelteLix;
using Xunit;

namespace Tests
{
    public class TelteLixTests
    {
        private SerialManager manager = new SerialManager();
        private VALDANIXMonitor monitor;
        private Port port = new Port("/nonexistent/ttyTEST");
        private List<NodeListEventType> events = new List<NodeListEventType>();

        public TelteLixTests()
        {
            monitor = new VALDANIXMonitor(manager);
            // Records the type of each node list event the monitor raises, in order.
            monitor.valdanixNodeListEventHandler += (m, e, message) => events.Add(e.Type);
        }

        private void receive(string text)
        {
            // Bypasses the serial line: the bytes go directly to the monitor's handler as a
            // received message.
            monitor.port_PortMessage(port, new SerialMessage(SerialMessageTypes.MESSAGE_RECEIVED, port, Encoding.ASCII.GetBytes(text)));
        }

        private static string[] texts(Control control)
        {
            return control.Controls.Cast<Control>().Select(c => c.Text).ToArray();
        }

        private void startNetwork()
        {
            // Starts a coordinator with short address 5 on PAN 2 and associates device 7 with it.
            receive("Started the coordinator with PAN ID 0x0002, and short address 0x0005\r\n");
            receive("Device associated with address 0007\r\n");
        }

        [Fact]
        public void WindowStartsWithItsListsAndClosingSavesItsState()
        {
            // The random file does not exist, so loading keeps the defaults and the later save
            // creates it.
            string config = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Program.CurrentSettings = new Settings();
            Program.CurrentSettings.loadFromXMLFile(config);
            Assert.True(Program.CurrentSettings.showLog);
            Program.AppSessionManager = new SessionManager();
            Program.CurrentForm = new VALDANIXForm();

            // Showing the form raises Load, which starts the session and adds one port row per
            // entry in ComList.
            Program.CurrentForm.Show();
            Control portList = Program.CurrentForm.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<GroupBox>())
                .Single(g => g.Text == "Ports").Controls[0];
            Assert.Equal(Program.AppSessionManager.SerialManagerInstance.ComList.Count, portList.Controls.Count);
            // With the log hidden and the window left normal, the saved file must hold showLog
            // false and windowState 2.
            Program.CurrentForm.setShowLog(false);
            Program.CurrentForm.Close();

            Settings saved = new Settings();
            saved.loadFromXMLFile(config);
            Assert.False(saved.showLog);
            Assert.Equal(2, saved.windowState);
        }

        [Fact]
        public void PortListShowsEachPortAndSelectsTheClickedOne()
        {
            EvderiaCustomList list = new EvderiaCustomList();
            ContextMenuStrip menu = new ContextMenuStrip();
            manager.ComList.Add(port.Name, port);

            GuiPortList gui = new GuiPortList(list, menu);
            gui.UpdateList(manager);

            PortListControl item = list.Controls.Cast<PortListControl>().Single();
            // The picture box has empty text, and with no board property the board label falls
            // back to the catch-all type.
            Assert.Equal(new[] { "", "/nonexistent/ttyTEST", "Closed", "Unknwon Board" }, texts(item));
            Control stateLabel = item.Controls[2];
            // OnMouseDown is protected, so it is called by reflection to raise MouseDown on the
            // state label, as a real click would.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(stateLabel, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0) });
            Assert.Same(item, list.ClickedItem);
            Assert.Same(menu, stateLabel.ContextMenuStrip);

            port.Unplug();
            // The pause lets the unplug settle before the list is rebuilt, and the rebuilt list
            // leaves the unplugged port out.
            Thread.Sleep(300);
            gui.UpdateList(manager);
            Assert.Equal(PortState.Unplugged, port.State);
            Assert.Empty(list.Controls);
        }

        [Fact]
        public void NewPortIsReadyWhileThePoolIsBusy()
        {
            ManualResetEvent release = new ManualResetEvent(false);
            AutoResetEvent started = new AutoResetEvent(false);
            // Every idle pool thread is kept waiting, so the port's own work items queue up.
            do
                ThreadPool.QueueUserWorkItem(delegate { started.Set(); release.WaitOne(); });
            while (started.WaitOne(100));

            // The port is built while no pool thread is free. Its baud rate must already be set,
            // so construction cannot depend on a queued work item.
            Port busy = new Port("/nonexistent/ttyBUSY");
            release.Set();

            Assert.Equal(57600, busy.BaudRate);
        }

        [Fact]
        public void BoardNamedOnThePortIsShownByType()
        {
            PortListControl item = new PortListControl(new EvderiaCustomList(), port, port.Name);

            // Each parsed line that names a board changes the label at once, and setting an
            // unknown board by hand falls back to the catch-all type.
            receive("MC1322xNCB Coordinator Short address:0005 PAN Id:0002 Channel:0B\r\n");
            Assert.Equal("MC1322x Network Node", item.Controls[3].Text);
            receive("MC1322xSRB End Device\r\n");
            Assert.Equal("MC1322x Sensor Node", item.Controls[3].Text);
            port.SetProperty("board", "XYZ board");
            Assert.Equal("Unknwon Board", item.Controls[3].Text);
        }

        [Fact]
        public void ReceivedTextReachesTheLogAsLines()
        {
            VALDANIXForm form = new VALDANIXForm();
            // Reading Handle creates the window, which the Invoke in networkStateMessageReceived
            // needs.
            IntPtr handle = form.Handle;
            ZentaTec.LogBox log = form.Controls.OfType<ZentaTec.LogBox>().Single();
            monitor.messageReceived += form.networkStateMessageReceived;

            // Fragments without a line break are joined into one line, and text received while
            // paused is not added.
            receive("Press any switch");
            receive(" on board\nMyStar");
            log.SetPaused(true);
            receive("dropped");

            Assert.Equal(new[] { "Press any switch on board", "MyStar" }, log.lineList.Items.Select(l => l.Text));
        }

        [Fact]
        public void NodeListShowsTheNetworkAndTheLatestReport()
        {
            EvderiaCustomList list = new EvderiaCustomList();
            IntPtr handle = list.Handle;
            new GuiNodeList(list).Subscribe(monitor);

            startNetwork();
            // Report fields are read as hex: Temperature 19 becomes 25, Battery level 5A becomes
            // 90 and Pressure 64 becomes 100.
            receive("Device address: 0007 Ctrl info:01 On/Off:01 Temperature:19 Accelerometer:1,2,3, Pressure:64 Battery level:5A\r\n");

            Assert.Equal(new[] { "5 (PAN: 2)", "7 (PAN: 2)" }, list.Controls.Cast<Control>().Select(c => c.Controls[1].Text));
            Assert.Equal("Temp: 25 Batt: 90 On/Off: 1 Acc: 1,2,3 Pressure: 100 Ctrl: 1", list.Controls[1].Controls[2].Text);
            // A second report updates the same row: Temperature 1A shows as 26 and On/Off 00 as 0.
            receive("Device address: 0007 Ctrl info:01 On/Off:00 Temperature:1A Accelerometer:1,2,3, Pressure:64 Battery level:5A\r\n");
            Assert.StartsWith("Temp: 26 Batt: 90 On/Off: 0", list.Controls[1].Controls[2].Text);
        }

        [Fact]
        public void ParsedLinesBuildTheNetwork()
        {
            // An association heard before any coordinator, an error line and an unknown line build
            // nothing and raise no event.
            receive("Device associated with address 0003\r\n");
            receive("Invalid parameter\r\nnot a message\r\n");
            Assert.Empty(monitor.coordinatorsList);
            Assert.Empty(events);

            startNetwork();
            Coordinator coordinator = monitor.coordinatorsList.Single();
            Assert.Equal(new[] { 5, 2 }, new[] { coordinator.Address, coordinator.Pan });
            Assert.Same(coordinator.connectedDevices.Single(), monitor.GetNodeByAddressAndPan(7, 2));
            Assert.Null(monitor.GetNodeByAddressAndPan(7, 3));

            // A report from device 9, never associated, still adds it under the PAN 2 coordinator,
            // and Temperature 10 reads as 16.
            receive("Device address: 0009 Ctrl info:0 On/Off:1 Temperature:10 Accelerometer:0,0,0, Pressure:0 Battery level:0\r\n");
            Assert.Equal(16, ((ENDDevice)monitor.GetNodeByAddressAndPan(9, 2)).Temperature);

            receive("MC1322xNCB Coordinator Short address:0001 PAN Id:0004 Channel:0B\r\n");
            // A coordinator on a new address and PAN is added, but the known 5 on PAN 2 is not.
            // Each of the five recognised lines raised one UPDATE_NETWORK.
            receive("MC1322xNCB Coordinator Short address:0005 PAN Id:0002 Channel:0B\r\n");
            Assert.Equal(2, monitor.coordinatorsList.Count);
            Assert.Equal(Enumerable.Repeat(NodeListEventType.UPDATE_NETWORK, 5), events);
        }

        [Fact]
        public void RestartOrClosedPortDropsThePortsNetwork()
        {
            startNetwork();
            // The coordinator's start-up banner drops the network heard on this port, and so does
            // the port state change that follows. Each removal raises REMOVE_NETWORK.
            receive("MyStarNetworkDemo-Coordinator application is initialized and ready\r\n");
            Assert.Empty(monitor.coordinatorsList);
            Assert.Null(monitor.GetNodeByAddressAndPan(7, 2));

            startNetwork();
            monitor.port_PortMessage(port, new SerialMessage(SerialMessageTypes.PORT_STATECHANGE, port));
            Assert.Empty(monitor.coordinatorsList);
            Assert.Equal(NodeListEventType.REMOVE_NETWORK, events.Last());
            Assert.Equal(2, events.Count(e => e == NodeListEventType.REMOVE_NETWORK));
        }

        [Fact]
        public void UnreadableConfigLeavesTheDefaults()
        {
            string config = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The XML is cut short and holds a non-boolean value, so deserialisation fails and
            // every field keeps its default.
            File.WriteAllText(config, "<Settings><showLog>maybe</showLog>");
            Settings settings = new Settings();

            settings.loadFromXMLFile(config);

            Assert.True(settings.showLog);
            Assert.Equal(2, settings.windowState);
            Assert.False(settings.onlyUseVirtualPorts);
        }
    }
}
