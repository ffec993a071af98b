/*
 * Draws one row of the network list: an icon chosen by node kind and a title. For an end device it
 * adds a report line that is redrawn each time the device stores a report.
 */
using System;
using System.Windows.Forms;

namespace TelteLix
{
    /// <summary>
    /// One node of the network view; an end device also shows the values of its latest report.
    /// </summary>
    public class NodeListControl : UserControl
    {
        public INode Node;
        private Label titleLabel = new Label();
        private Label reportLabel = new Label();

        public NodeListControl(EvderiaCustomList list, INode node, String text)
        {
            Node = node;
            Height = 40;
            PictureBox picture = new PictureBox();
            picture.SetBounds(4, 4, 16, 16);
            picture.Image = (node is Coordinator) ? Properties.Resources.coordsmall : Properties.Resources.edsmall;
            titleLabel.SetBounds(24, 2, 300, 16);
            titleLabel.Text = text;
            reportLabel.SetBounds(24, 20, 400, 16);
            Controls.AddRange(new Control[] { picture, titleLabel, reportLabel });
            // Only end devices have reports. The label is filled once here, so a report stored
            // before the row existed shows at once.
            if (node is ENDDevice)
            {
                showReport();
                (node as ENDDevice).ReportChanged += new EventHandler(device_ReportChanged);
            }
        }

        private void device_ReportChanged(object sender, EventArgs e)
        {
            try
            {
                // ReportChanged is raised on whichever thread stored the report, so the update is
                // posted to the control's thread. An exception from posting is dropped, and that
                // report is not shown.
                if (InvokeRequired)
                    BeginInvoke(new MethodInvoker(showReport));
                else
                    showReport();
            }
            catch (Exception) { }
        }

        private void showReport()
        {
            ENDDevice device = Node as ENDDevice;
            // Until the first report is stored, the label stays empty.
            if (device.HasReport)
                reportLabel.Text = String.Format("Temp: {0} Batt: {1} On/Off: {2} Acc: {3},{4},{5} Pressure: {6} Ctrl: {7}",
                    device.Temperature, device.Battery, device.OnOff, device.AccelerometerX, device.AccelerometerY,
                    device.AccelerometerZ, device.Pressure, device.CtrlInfo);
        }

        protected override void Dispose(bool disposing)
        {
            // Unhooking lets the device drop its reference to this disposed row.
            if (Node is ENDDevice)
                (Node as ENDDevice).ReportChanged -= device_ReportChanged;
            base.Dispose(disposing);
        }
    }
}
