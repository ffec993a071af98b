using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using Microsoft.Win32;
using TelteLix;

namespace SerialSample
{
    /// <summary>
    /// Keeps one entry per port name for the process lifetime; removed ports stay listed as
    /// Unplugged rather than being deleted.
    /// </summary>
    public class SerialManager : ISerialPortListProvider
    {
        public bool IgnoreFirstCOMPorts = true;
        private DeviceChangeMessageListener DeviceEventListener;
        private Dictionary<String, IPort> comList = new Dictionary<string, IPort>();

        public Dictionary<String, IPort> ComList
        {
            get { return comList; }
            private set { comList = value; }
        }

        #region Events
        public event DeviceListRefreshEventHandler DeviceListRefreshNeeded;
        /// <summary>
        ///  This event fires when the a new port is attached to the system. it must be registered via SubscribeToPortHandler, or it will 
        /// not be able to add the  port to its multiplexer.
        /// </summary>
        public event ReceiverMultiplexerUpdateHandler SubscribeToPortHandler;
        #endregion Events

        /// <summary> Starts the Serial Manager Server.
        /// The server sets internal windows hook procedures in order to 'know' when a new 
        /// device pops in the system. When a new port is been detected, it is inserted in the 
        /// devices list by the server itself.  
        /// </summary>
        public void StartEventListener()
        {
            // The native window must exist before device-change messages can reach it; without a
            // handle no refresh is triggered automatically.
            DeviceEventListener = new DeviceChangeMessageListener(this);
            DeviceEventListener.CreateHandle(new CreateParams() { Caption = "" });
        }

        /// <summary> Synchronizes the device list to the port listin the system.
        ///  Use this method to get an updated list of the port's in the system. The list is kept syncronized to the port
        /// list in the system. When a port is removed, it is flagged in the list as not present but still visible. if it is attached 
        /// again to the system, it is set again as active. The methods use System.IO.Ports.SerialPort.GetPortNames to get a  
        /// list of the activ port.
        /// </summary>
        public void RefreshPorts()
        {
            SynchronizePortList(true);
        }
        /// <summary> Synchronizes the device list to the sport name list in the system.
        /// Use this method to get an updated list of the port's in the system. The list is kept syncronized to the port
        /// list in the system. When a port is removed it is flagged in the list as not present but still visible. if it is attached 
        /// again to the system, it is set again as active. The methods use System.IO.Ports.SerialPort.GetPortNames() to get a  
        /// list of the activ port.
        /// </summary>
        private void SynchronizePortList(Boolean alwaysReportToMonitors)
        {
            Boolean portListChanged = false;
            // Names are trimmed and uppercased, and duplicates dropped, so they match the keys
            // stored in ComList.
            String[] portList = System.IO.Ports.SerialPort.GetPortNames();
            Dictionary<string, string> strippedPortList = new Dictionary<string, string>();
            for (int i = 0; i < portList.Length; i++)
            {
                portList[i] = portList[i].Trim().ToUpper();
                if (!strippedPortList.ContainsKey(portList[i]))
                    strippedPortList.Add(portList[i], portList[i]);
            }


            // Detect the removed port(s).
            foreach (string port in ComList.Keys)
            {
                // Only entries of type Port can be flagged; other IPort implementations stay as
                // they are.
                if (!strippedPortList.ContainsKey(port))
                    if (ComList[port] is Port)
                    {
                        (ComList[port] as Port).Unplug(); //flags the remove but doesn't remove it from the list
                        portListChanged = true;
                    }
            }
            // Detect if there are new port or just new port names
            foreach (string portName in strippedPortList.Keys)
            {
                // A known name only changes state when it was Unplugged; ports already present are
                // left alone.
                if (ComList.ContainsKey(portName))
                {
                    // Only replug the port if it is not to be hidden
                    if ((!Program.CurrentSettings.onlyUseVirtualPorts || IsNXPBoard(portName)) && (ComList[portName] is Port && ((ComList[portName] as Port).State == PortState.Unplugged)))
                    {
                        (ComList[portName] as Port).RePlug(); //flags again the port
                        portListChanged = true;
                    }
                }
                else
                {
                    if (!Program.CurrentSettings.onlyUseVirtualPorts || IsNXPBoard(portName))
                    {
                        Port port = CreateNewPort(portName);
                        // The Add can throw on a duplicate key if two refreshes race; the
                        // exception is swallowed and a refresh is still reported.
                        try
                        {
                            ComList.Add(portName, port);
                        }
                        catch (Exception) { };
                        portListChanged = true;
                    }
                }

            }
            // Throws NullReferenceException when nobody subscribed to DeviceListRefreshNeeded.
            if (portListChanged || alwaysReportToMonitors)
                DeviceListRefreshNeeded(this);
        }

        /// <summary>
        /// Looks up the SERIALCOMM registry map: a value whose data starts with the port name and
        /// whose value name holds "vcp" or "slab" counts as a match.
        /// </summary>
        private Boolean IsNXPBoard(string newPortName)
        {
            var inkeys = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");
            var valNames = inkeys.GetValueNames();

            foreach (var valName in valNames)
            {
                if ((inkeys.GetValueKind(valName) == RegistryValueKind.String) &&
                    (inkeys.GetValue(valName).ToString().ToLower().StartsWith(newPortName.ToLower())))
                {
                    if (valName.ToLower().Contains("vcp") || (valName.ToLower().Contains("slab")))
                    { //different value names for OBC HW versions: VCP for legacy ones, Silicon Labs for new ones
                        inkeys.Close();
                        return true;
                    }
                }
            }
            inkeys.Close();
            return false;
        }

        private void SynchronizePortList()
        {
            SynchronizePortList(false);
        }

        /// <summary>
        /// Creates a new port and informs the multiplexer of the external receiver.
        /// </summary>
        private Port CreateNewPort(string portName)
        {
            Port prt = new Port(portName);
            SubscribeToPortHandler(this, prt);
            return prt;
        }

        private void printDevicesList()
        {
            Console.WriteLine("-------------------PORTS--------------------");
            foreach (String key in ComList.Keys)
            {
                Console.WriteLine("port name: " + ComList[key].Name);
            }
        }


    }
}
