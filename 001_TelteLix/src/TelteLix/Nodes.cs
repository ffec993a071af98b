/*
 * Holds the network model that is built from parsed lines. Each coordinator is tied to the port it
 * was heard on and owns its list of end devices, and each end device carries the fields of its
 * latest report. AddressPanPair with its comparer lets address and PAN together serve as one
 * lookup key. NodeListEvent tells listeners whether a network was updated or removed, and
 * IncomingMessage bundles a received line with its port, time and parse result.
 */
using System;
using System.Collections.Generic;
using SerialSample;

namespace TelteLix
{
    public interface INode
    {
        int Address { get; }
        int Pan { get; }
    }

    /// <summary>
    /// The PAN coordinator heard on Port, with the end devices associated with it.
    /// </summary>
    public class Coordinator : INode
    {
        public int Address { get; set; }
        public int Pan { get; set; }
        public IPort Port;
        public List<ENDDevice> connectedDevices = new List<ENDDevice>();

        public Coordinator(IPort port, int address, int pan)
        {
            Port = port;
            Address = address;
            Pan = pan;
        }
    }

    /// <summary>
    /// An end device and the values of its latest report; ReportChanged fires when a report is
    /// stored.
    /// </summary>
    public class ENDDevice : INode
    {
        public int Address { get; set; }
        public int Pan { get; set; }
        public int CtrlInfo;
        public int OnOff;
        public int Temperature;
        public int AccelerometerX;
        public int AccelerometerY;
        public int AccelerometerZ;
        public int Pressure;
        public int Battery;
        public bool HasReport;
        public event EventHandler ReportChanged;

        public ENDDevice(int address, int pan)
        {
            Address = address;
            Pan = pan;
        }

        /// <summary>
        /// Call this after all report fields are written. HasReport turns on the report line of a
        /// NodeListControl, and the listeners run synchronously on the caller's thread.
        /// </summary>
        public void reportStored()
        {
            HasReport = true;
            if (ReportChanged != null)
                ReportChanged(this, EventArgs.Empty);
        }
    }

    public class AddressPanPair
    {
        public int Address;
        public int Pan;

        public AddressPanPair(int address, int pan)
        {
            Address = address;
            Pan = pan;
        }
    }

    public class AddressPanPairComparer : IEqualityComparer<AddressPanPair>
    {
        public bool Equals(AddressPanPair x, AddressPanPair y)
        {
            // Both parts must match, so the same address on another PAN counts as another node.
            return x.Address == y.Address && x.Pan == y.Pan;
        }

        public int GetHashCode(AddressPanPair pair)
        {
            // Pan goes to the upper bits: Pan 2 with Address 5 gives 0x20005. Values wider than 16
            // bits can share a hash, and Equals still tells those apart.
            return (pair.Pan << 16) ^ pair.Address;
        }
    }

    public enum NodeListEventType
    {
        UPDATE_NETWORK,
        REMOVE_NETWORK
    }

    public class NodeListEvent
    {
        public NodeListEventType Type;

        public NodeListEvent(NodeListEventType type)
        {
            Type = type;
        }
    }

    public delegate void NodeListEventHandler(VALDANIXMonitor monitor, NodeListEvent nodeListEvent, IncomingMessage message);

    /// <summary>
    /// A line heard on Port at Time, with what the parser made of it.
    /// </summary>
    public class IncomingMessage
    {
        public IPort Port;
        public String Text;
        public DateTime Time;
        public ProtocolTemplate.DeviceMessage Message;

        public IncomingMessage(IPort port, String text, DateTime time, ProtocolTemplate.DeviceMessage message)
        {
            Port = port;
            Text = text;
            Time = time;
            Message = message;
        }
    }
}
