using System;
using System.Collections.Generic;

namespace SerialSample
{
    /// <summary>
    /// Keeps the list of the system's ports and tells its monitors when it changed.
    /// </summary>
    public interface ISerialPortListProvider
    {
        Dictionary<String, IPort> ComList { get; }
        event DeviceListRefreshEventHandler DeviceListRefreshNeeded;
        void RefreshPorts();
    }

    public interface ISerialPortListMonitor
    {
        bool Subscribe(ISerialPortListProvider provider);
        bool Unsubscribe();
    }

    public delegate void DeviceListRefreshEventHandler(ISerialPortListProvider sender);

    /// <summary>
    /// Raised with each port the provider creates, so a receiver can hook its messages.
    /// </summary>
    public delegate void ReceiverMultiplexerUpdateHandler(ISerialPortListProvider sender, IPort port);
}
