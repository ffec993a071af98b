using SerialMonitorSample;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SerialSample;

namespace TelteLix {
    internal class GuiPortList : UIPortList {

        private delegate void UpdateListDelegate(ISerialPortListProvider provider);

        /* A reference to the 'X' custom list */
        private EvderiaCustomList PortList;
        private Dictionary<String, PortListControl> Controls = new Dictionary<string, PortListControl>();

        /* This list MUST BE called when Initializing the application */
        public GuiPortList(EvderiaCustomList list, ContextMenuStrip menuStrip) {
            /* Store the reference of the list */
            this.PortList = list;
            this.PortList.ContextMenuStrip = menuStrip;
        }

        public override void DeviceListRefreshHandler(ISerialPortListProvider provider) {
            try {
                // Refreshes may come from a device-watching thread, so the update runs on the
                // list's UI thread; any failure, for example a handle not yet created, is dropped.
                this.PortList.Invoke(new UpdateListDelegate(this.UpdateList), provider);
            }
            catch (Exception) {
                
            }
        }

        public void UpdateList(ISerialPortListProvider provider) {
            List<string> itemsToRemove = new List<string>();
            
            this.PortList.SuspendLayout();

            /* Check if there are existing Controls */
            foreach (string key in this.Controls.Keys) {
                /* If the item is registered in provider
                 * and has an empty state, then it has been unplugged
                 * so it must be removed
                 */
                if (provider.ComList.ContainsKey(key) && (provider.ComList[key].State == PortState.Unplugged)) {
                    this.PortList.RemoveControl(this.Controls[key]);
                    itemsToRemove.Add(key);
                }
                /* If the item is not registered in provider, then it 
                 * must be removed
                 */
                else if (!provider.ComList.ContainsKey(key)) {
                    this.PortList.RemoveControl(this.Controls[key]);
                    itemsToRemove.Add(key);
                }
            }

            /* Remove Extra Items */
            foreach (string key in itemsToRemove) {
                this.Controls.Remove(key);
            }

            /* For each port registered in the provider, check if 
             * port has already been added ie receivec, in this case
             * then it must be ignored,
             * otherwise the port must be added to the list since a 
             * new port has been created
             */
            foreach (IPort port in provider.ComList.Values) {
                // Controls are keyed by port name, so two ports with the same name share one
                // control and the second is ignored.
                if (!this.Controls.ContainsKey(port.Name) && port.State != PortState.Unplugged) {
                    PortListControl ctrl = new PortListControl(this.PortList, port, port.Name);
                    this.PortList.AddControl(ctrl);
                    this.Controls.Add(port.Name, ctrl);
                }
            }

            this.PortList.ResumeLayout();
        }
    }
}
