/*
 * Collects the serial text of each port the SerialManager announces and cuts it into lines at
 * '\n', keeping any partial tail per port until more text arrives. Each complete line goes to the
 * VALDANIXParser, and the recognised message types build, update or drop a Coordinator with its
 * ENDDevice list in coordinatorsList. Each change of a network is announced through
 * valdanixNodeListEventHandler with the message that caused it. Unless UnsubscribeFromPortHandler
 * is called, every announced port stays hooked.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ProtocolTemplate;
using SerialSample;

namespace TelteLix
{
    /// <summary>
    /// Reads the text of every port the SerialManager creates, hands each complete line to the
    /// VALDANIXParser and keeps the star networks that the coordinators describe.
    /// </summary>
    public class VALDANIXMonitor
    {
        public delegate void messageReceivedHandler(IPort port, String text, DateTime time);
        /// <summary>
        /// Every piece of text as it was received, before it is joined into lines.
        /// </summary>
        public event messageReceivedHandler messageReceived;
        public event NodeListEventHandler valdanixNodeListEventHandler;

        public List<Coordinator> coordinatorsList = new List<Coordinator>();
        private SerialManager SM;
        private VALDANIXParser parser = new VALDANIXParser();
        /// <summary>
        /// Text after the last '\n' of each port, waiting for the rest of its line; it is dropped
        /// when the port stops being open.
        /// </summary>
        private Dictionary<IPort, String> lineBuffers = new Dictionary<IPort, String>();

        public VALDANIXMonitor(SerialManager SM)
        {
            this.SM = SM;
            SM.SubscribeToPortHandler += new ReceiverMultiplexerUpdateHandler(SM_SubscribeToPortHandler);
        }

        private void SM_SubscribeToPortHandler(ISerialPortListProvider provider, IPort port)
        {
            port.PortMessage += new PortMessageEventHandler(port_PortMessage);
        }

        public void UnsubscribeFromPortHandler()
        {
            SM.SubscribeToPortHandler -= SM_SubscribeToPortHandler;
            // Only ports still in ComList are unhooked here.
            foreach (IPort port in SM.ComList.Values)
            {
                port.PortMessage -= port_PortMessage;
            }
        }

        /// <summary>
        /// Messages come on the ports' own threads; one lock keeps the networks consistent while
        /// a message is applied and the node list is told.
        /// </summary>
        internal void port_PortMessage(IPort port, SerialMessage message)
        {
            lock (this)
            {
                if (message.Type == SerialMessageTypes.MESSAGE_RECEIVED)
                {
                    String text = Encoding.ASCII.GetString(message.Body);
                    if (messageReceived != null)
                        messageReceived(port, text, message.Time);

                    // Example: a held "AB" plus new text "C\r\nDE" gives the line "ABC", with the
                    // '\r' trimmed, and keeps "DE" for the next message.
                    String buffer = (lineBuffers.ContainsKey(port) ? lineBuffers[port] : "") + text;
                    int end;
                    while ((end = buffer.IndexOf('\n')) >= 0)
                    {
                        lineReceived(port, buffer.Substring(0, end).TrimEnd('\r'), message.Time);
                        buffer = buffer.Substring(end + 1);
                    }
                    lineBuffers[port] = buffer;
                }
                else if (message.Type == SerialMessageTypes.PORT_STATECHANGE && port.State != PortState.Opened)
                {
                    // A closed or unplugged port takes its network with it.
                    lineBuffers.Remove(port);
                    // The message passed on has an empty line and no DeviceMessage, since no line
                    // caused the drop.
                    dropNetwork(port, new IncomingMessage(port, "", message.Time, null));
                }
            }
        }

        private void lineReceived(IPort port, String line, DateTime time)
        {
            // A null result means the line matched no known message; such lines change nothing and
            // raise no event.
            DeviceMessage dm = parser.updateMatchedMessage(line);
            if (dm == null)
                return;
            IncomingMessage incoming = new IncomingMessage(port, line, time, dm);
            List<string> values = dm.returnValues;
            // A port holds at most one network here, so the coordinator is found by its port.
            Coordinator coordinator = coordinatorsList.Find(c => c.Port == port);

            switch (dm.messageType)
            {
                case 2: // the coordinator application restarted
                    dropNetwork(port, incoming);
                    return;
                case 6: // started the coordinator with PAN ID and short address
                    if (coordinator == null)
                    {
                        // values[1] is the PAN and values[2] the short address, as the update
                        // branch below also shows.
                        coordinatorsList.Add(new Coordinator(port, hexValue(values[2]), hexValue(values[1])));
                    }
                    else
                    {
                        coordinator.Pan = hexValue(values[1]);
                        coordinator.Address = hexValue(values[2]);
                    }
                    break;
                case 7: // device associated
                    // Device lines seen before their coordinator started are ignored.
                    if (coordinator == null)
                        return;
                    // Only makes sure the device exists, with no report values.
                    getDevice(coordinator, hexValue(values[1]));
                    break;
                case 8: // device report
                    if (coordinator == null)
                        return;
                    ENDDevice device = getDevice(coordinator, hexValue(values[1]));
                    device.CtrlInfo = hexValue(values[2]);
                    device.OnOff = hexValue(values[3]);
                    device.Temperature = hexValue(values[4]);
                    device.AccelerometerX = hexValue(values[5]);
                    device.AccelerometerY = hexValue(values[6]);
                    device.AccelerometerZ = hexValue(values[7]);
                    device.Pressure = hexValue(values[8]);
                    device.Battery = hexValue(values[9]);
                    // Indexes 1 to 9 must be present, or the indexing throws.
                    device.reportStored();
                    break;
                case 14: // a coordinator named with its board, short address and PAN
                    setBoard(port, values[0]);
                    // Both coordinators and end devices are searched, so an address and PAN
                    // already known as any node adds no second coordinator.
                    if (GetNodeByAddressAndPan(hexValue(values[2]), hexValue(values[3])) == null)
                        coordinatorsList.Add(new Coordinator(port, hexValue(values[2]), hexValue(values[3])));
                    break;
                case 15: // an end device named with its board
                    setBoard(port, values[0]);
                    // Only the port's property changes, so no node list event is raised.
                    return;
                default:
                    return;
            }
            // Only cases 6, 7, 8 and 14 reach here.
            raiseNodeListEvent(NodeListEventType.UPDATE_NETWORK, incoming);
        }

        private ENDDevice getDevice(Coordinator coordinator, int address)
        {
            ENDDevice device = coordinator.connectedDevices.Find(d => d.Address == address);
            if (device == null)
            {
                // A new device takes its coordinator's current PAN.
                device = new ENDDevice(address, coordinator.Pan);
                coordinator.connectedDevices.Add(device);
            }
            return device;
        }

        private void dropNetwork(IPort port, IncomingMessage incoming)
        {
            // The REMOVE_NETWORK event is raised only when a network was really removed, so a
            // second drop or a port without a network stays silent.
            if (coordinatorsList.RemoveAll(c => c.Port == port) > 0)
                raiseNodeListEvent(NodeListEventType.REMOVE_NETWORK, incoming);
        }

        /// <summary>
        /// The board name is kept as the port's "board" property, which the port list shows.
        /// </summary>
        private void setBoard(IPort port, String boardName)
        {
            // The property can only be set on a Port; other IPort implementations keep no board
            // name.
            if (port is Port)
                (port as Port).SetProperty("board", boardName);
        }

        private void raiseNodeListEvent(NodeListEventType type, IncomingMessage incoming)
        {
            if (valdanixNodeListEventHandler != null)
                valdanixNodeListEventHandler(this, new NodeListEvent(type), incoming);
        }

        /// <summary>
        /// Values come with or without "0x".
        /// </summary>
        private static int hexValue(String value)
        {
            // Example: "1A" and "0x1A" both give 26; text that is not hex throws a
            // FormatException.
            return Convert.ToInt32(value, 16);
        }

        public INode GetNodeByAddressAndPan(int address, int pan)
        {
            // Coordinators are checked in list order, each before its own devices, and the first
            // match wins.
            foreach (Coordinator coordinator in coordinatorsList)
            {
                if (coordinator.Address == address && coordinator.Pan == pan)
                    return coordinator;
                foreach (ENDDevice device in coordinator.connectedDevices)
                {
                    if (device.Address == address && device.Pan == pan)
                        return device;
                }
            }
            return null;
        }
    }
}
