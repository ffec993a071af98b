/*
 * Builds the main window in code and ties it to the session. On Load the session is started, and
 * the port and node lists subscribe to its serial manager and network monitor. On closing, the
 * window state is written to the settings file, the lists unsubscribe and the session closes.
 * Received text reaches the log box through networkStateMessageReceived, on the window's thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using SerialSample;
using ZentaTec;

namespace TelteLix
{
    /// <summary>
    /// Main window: the port list, the network's node list and the log of the coordinator's text.
    /// </summary>
    public class VALDANIXForm : Form
    {
        private EvderiaCustomList portList = new EvderiaCustomList();
        private EvderiaCustomList nodeList = new EvderiaCustomList();
        /// <summary>
        /// Its two items act on the port row last clicked in portList.
        /// </summary>
        private ContextMenuStrip portMenu = new ContextMenuStrip();
        private LogBox logBox = new LogBox();
        private CheckBox showLogCheckBox = new CheckBox();
        private CheckBox pauseCheckBox = new CheckBox();
        private CheckBox timestampsCheckBox = new CheckBox();
        private Button clearButton = new Button();
        private GuiPortList guiPortList;
        private GuiNodeList guiNodeList;

        public VALDANIXForm()
        {
            Text = "TelteLix - MyStarNetwork Monitor";
            Icon = Properties.Resources.board;
            ClientSize = new System.Drawing.Size(900, 600);

            portMenu.Items.Add("Open", null, openMenuItem_Click);
            portMenu.Items.Add("Close", null, closeMenuItem_Click);

            GroupBox portBox = new GroupBox();
            portBox.Text = "Ports";
            portBox.Dock = DockStyle.Top;
            portBox.Height = 250;
            portList.Dock = DockStyle.Fill;
            portBox.Controls.Add(portList);
            GroupBox nodeBox = new GroupBox();
            nodeBox.Text = "Network";
            nodeBox.Dock = DockStyle.Fill;
            nodeList.Dock = DockStyle.Fill;
            nodeBox.Controls.Add(nodeList);
            // WinForms docks controls in reverse order of adding, so portBox takes the top 250
            // pixels first and nodeBox fills the rest. In the form, listsPanel takes the left
            // edge, the log controls take the top of what remains, and logBox fills the remainder.
            Panel listsPanel = new Panel();
            listsPanel.Dock = DockStyle.Left;
            listsPanel.Width = 340;
            listsPanel.Controls.Add(nodeBox);
            listsPanel.Controls.Add(portBox);

            showLogCheckBox.Text = "Show log";
            showLogCheckBox.Checked = true;
            // setShowLog writes Checked back with the same value, which raises no further
            // CheckedChanged, so this cannot loop.
            showLogCheckBox.CheckedChanged += delegate { setShowLog(showLogCheckBox.Checked); };
            pauseCheckBox.Text = "Pause";
            pauseCheckBox.CheckedChanged += delegate { logBox.SetPaused(pauseCheckBox.Checked); };
            timestampsCheckBox.Text = "Timestamps";
            // The log box is repainted so the lines already shown gain or lose their timestamps.
            timestampsCheckBox.CheckedChanged += delegate { logBox.SetTimestamps(timestampsCheckBox.Checked); logBox.Invalidate(); };
            clearButton.Text = "Clear";
            clearButton.Click += delegate { logBox.ClearLog(); logBox.Invalidate(); };
            FlowLayoutPanel logControls = new FlowLayoutPanel();
            logControls.Dock = DockStyle.Top;
            logControls.Height = 32;
            logControls.Controls.AddRange(new Control[] { showLogCheckBox, pauseCheckBox, timestampsCheckBox, clearButton });
            logBox.Dock = DockStyle.Fill;

            Controls.Add(logBox);
            Controls.Add(logControls);
            Controls.Add(listsPanel);

            Load += new EventHandler(VALDANIXForm_Load);
            FormClosing += new FormClosingEventHandler(VALDANIXForm_FormClosing);
        }

        private void VALDANIXForm_Load(object sender, EventArgs e)
        {
            // The session must be initialised first, because both lists subscribe to managers read
            // from it.
            Program.AppSessionManager.InitAppSession();
            guiPortList = new GuiPortList(portList, portMenu);
            guiPortList.Subscribe(Program.AppSessionManager.SerialManagerInstance);
            guiNodeList = new GuiNodeList(nodeList);
            guiNodeList.Subscribe(Program.AppSessionManager.StarNetworkMonitor);
        }

        private void VALDANIXForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any window state other than maximized or minimized is saved as 2.
            switch (WindowState)
            {
                case FormWindowState.Maximized:
                    Program.CurrentSettings.windowState = 0;
                    break;
                case FormWindowState.Minimized:
                    Program.CurrentSettings.windowState = 1;
                    break;
                default:
                    Program.CurrentSettings.windowState = 2;
                    break;
            }
            Program.CurrentSettings.showLog = showLogCheckBox.Checked;
            Program.CurrentSettings.saveToXMLFile();
            // The lists stop listening before the session that feeds them is closed.
            guiNodeList.Unsubscribe();
            guiPortList.Unsubscribe();
            Program.AppSessionManager.CloseAppSession();
        }

        public void setShowLog(bool show)
        {
            showLogCheckBox.Checked = show;
            logBox.Visible = show;
        }

        /// <summary>
        /// Text comes on the ports' threads; the LogBox is filled on the window's thread.
        /// </summary>
        public void networkStateMessageReceived(IPort port, String text, DateTime time)
        {
            try
            {
                // Invoke waits until the line is added, so a port thread never runs ahead of the
                // log. If the window is gone, the call throws and the text is dropped.
                Invoke(new MethodInvoker(delegate
                {
                    logBox.Add(text, time);
                    logBox.Invalidate();
                }));
            }
            catch (Exception) { }
        }

        private void openMenuItem_Click(object sender, EventArgs e)
        {
            // The list sets ClickedItem on mouse-down, so a right click selects the row before
            // this menu item runs. Nothing happens if no port row was clicked.
            PortListControl item = portList.ClickedItem as PortListControl;
            // Port.Open waits on the line, so it runs off the window's thread.
            if (item != null)
                ThreadPool.QueueUserWorkItem(delegate { item.Port.Open(); });
        }

        private void closeMenuItem_Click(object sender, EventArgs e)
        {
            PortListControl item = portList.ClickedItem as PortListControl;
            // Unlike Open, Close is called directly on the window's thread.
            if (item != null)
                item.Port.Close();
        }
    }
}
