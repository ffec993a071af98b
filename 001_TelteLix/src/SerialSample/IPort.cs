/*
 * Declares how a serial line looks to the rest of the program. It has a name, a state, named
 * string properties, speed, flow control, open, close and send. A single PortMessage event brings
 * received data, state changes, property values and errors to every listener.
 */
using System;
using System.Collections.Generic;

namespace SerialSample
{
    /// <summary>
    /// A serial line as the monitors see it; Port is the implementation.
    /// </summary>
    public interface IPort
    {
        String Name { get; }
        PortState State { get; }
        Dictionary<String, IPortProperty> Properties { get; }
        event PortMessageEventHandler PortMessage;
        void Open();
        void Close();
        int BaudRate { get; set; }
        bool FlowControl { get; set; }
        bool Send(byte[] data);
    }

    public interface IPortProperty
    {
        String Name { get; }
        String Value { get; set; }
    }

    public enum PortState
    {
        Closed,
        Opened,
        Unplugged
    }

    public enum SerialMessageTypes
    {
        MESSAGE_RECEIVED,
        PORT_STATECHANGE,
        PORT_PROPERTY_VALUE,
        PORT_ERROR
    }

    public delegate void PortMessageEventHandler(IPort sender, SerialMessage message);
}
