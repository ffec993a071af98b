/*
 * Keeps an EvderiaCustomList of NodeListControls in step with a VALDANIXMonitor's coordinators and
 * their connected devices. Subscribe attaches a handler to the monitor's node list event, and each
 * event is marshalled onto the list's thread through Invoke and handled by UpdateList. On
 * UPDATE_NETWORK it removes controls for nodes the monitor no longer finds, then adds controls for
 * new ones. The Controls dictionary, keyed by address and PAN, records which nodes already have a
 * control.
 */
using SerialMonitorSample;
using System;
using System.Collections.Generic;

namespace TelteLix {
    internal class GuiNodeList {
        private delegate void UpdateListDelegate(VALDANIXMonitor monitor, NodeListEvent nodeListEvent, IncomingMessage message);

        private EvderiaCustomList CustomNodeList;

        private VALDANIXMonitor Monitor;

        /// <summary>
        /// Key equality comes from AddressPanPairComparer, so there is one control per address and
        /// PAN combination as that comparer defines it.
        /// </summary>
        private Dictionary<AddressPanPair, NodeListControl> Controls = new Dictionary<AddressPanPair, NodeListControl>(new AddressPanPairComparer());

        public GuiNodeList(EvderiaCustomList list) {
            CustomNodeList = list;
        }

        public bool Subscribe(VALDANIXMonitor monitor) {
            // Detaches from any earlier monitor first, so events from two monitors never drive the
            // same list.
            if (Monitor != null) {
                Unsubscribe();
            }

            Monitor = monitor;
            Monitor.valdanixNodeListEventHandler += new NodeListEventHandler(Monitor_valdanixEventHandler);

            return true;
        }

        private void Monitor_valdanixEventHandler(VALDANIXMonitor valdanixMonitor, NodeListEvent nodeListEvent, IncomingMessage message) {
            try {
                // Invoke runs UpdateList synchronously on the thread that owns the list, since
                // WinForms controls must be changed there; any exception from the call is
                // discarded.
                this.CustomNodeList.Invoke(new UpdateListDelegate(this.UpdateList), new object[] { valdanixMonitor, nodeListEvent, message });
            }
            catch (Exception) {
            }
        }

        public void UpdateList(VALDANIXMonitor provider, NodeListEvent nodeListEvent, IncomingMessage message) {
            // Layout is suspended so that many add and remove calls cause a single relayout at
            // ResumeLayout.
            this.CustomNodeList.SuspendLayout();

            switch (nodeListEvent.Type) {
                case NodeListEventType.UPDATE_NETWORK:
                    this.UpdateNodes(provider);
                    break;
                case NodeListEventType.REMOVE_NETWORK:
                    break;
            }

            this.CustomNodeList.ResumeLayout();
        }

        private void UpdateNodes(VALDANIXMonitor monitor) {
            /* Remove Nodes that don't exist anymore */
            List<AddressPanPair> removeList = new List<AddressPanPair>();
            // Removals are collected and applied after this loop because changing Controls while
            // enumerating its Keys would throw.
            foreach (AddressPanPair key in this.Controls.Keys) {

                /* If the Node does not exist anymore, remove it from list
                 * and add it to Remove List
                 */
                if (monitor.GetNodeByAddressAndPan(key.Address, key.Pan) == null) {
                    this.CustomNodeList.RemoveControl(Controls[key]);
                    removeList.Add(key);
                }
            }

            /* Remove nodes in Remove List from controls Dictionnary */
            foreach (AddressPanPair key in removeList) {
                this.Controls.Remove(key);
            }

            /* Check all coordinators
             * 1. If the coordinator is not already registered 
             *    add ie to the control list
             * 2. For all connected devices of the coordinator : 
             *     a - if the device is not already registered yet, add it
             */
            foreach (Coordinator coord in monitor.coordinatorsList) {
                this.AddNodeIfNotPresent(coord);

                foreach (ENDDevice device in coord.connectedDevices) {
                    this.AddNodeIfNotPresent(device);
                }
            }
        }

        private void AddNodeIfNotPresent(INode node) {
            AddressPanPair addressPair = new AddressPanPair(node.Address, node.Pan);

            if (!this.Controls.ContainsKey(addressPair)) {
                // The label joins address and PAN, so address 5 on PAN 12 gives "5 (PAN: 12)".
                NodeListControl ctrl = new NodeListControl(this.CustomNodeList, node, node.Address + " (PAN: " + node.Pan + ")");
                this.CustomNodeList.AddControl(ctrl);
                this.Controls.Add(addressPair, ctrl);
            }
        }

        public bool Unsubscribe() {
            if (null != Monitor) {
                Monitor.valdanixNodeListEventHandler -= Monitor_valdanixEventHandler;
            }
            return true;
        }
    }
}
