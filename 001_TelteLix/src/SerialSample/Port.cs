using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;

namespace SerialSample
{
    /// <summary>
    /// Wraps one SerialPort and reports state changes, errors and received bytes through
    /// PortMessage.
    /// </summary>
    public class Port : IPort
    {
        #region Properties
        private SerialPort serialPort;
        private SerialPort SerialPort
        {
            get { return serialPort; }
            set { serialPort = value; }
        }
        private List<SerialMessage> pendingMessages = new List<SerialMessage>();
        private PortState state;

        /// <summary>
        /// Setting the same state again is silent; only a real transition emits PORT_STATECHANGE.
        /// </summary>
        public PortState State
        {
            get { return state; }
            private set {
                PortState oldstate = state;
                state = value;
                if (oldstate != state)
                    AddToPendingMessages(new SerialMessage(SerialMessageTypes.PORT_STATECHANGE, this));
            }
        }
        private String name;

        public String Name
        {
            get { return name; }
            private set { name = value; }
        }
        private Dictionary<String, IPortProperty> properties = new Dictionary<string, IPortProperty>();

        public Dictionary<String, IPortProperty> Properties
        {
            get { return properties; }
            private set { properties = value; }
        }
        #endregion Properties
               
        #region Events
        /// <summary> Fires when anything gets the port (UART or property)
        /// Fires an event when a port message is received (UART).
        /// </summary>
        public event PortMessageEventHandler PortMessage;

        #endregion Events
        /// <summary>
        /// Messages are delivered synchronously on the caller's thread, which may be a serial or
        /// pool thread; with no subscriber they are dropped.
        /// </summary>
        private void AddToPendingMessages(SerialMessage message)
        {
            if (PortMessage != null)
            {
                PortMessage(this, message);
                return;
            }

        }
        /// <summary> Constructor.
        /// The name to be used initiating and openinging the serial port.
        /// </summary>
        public Port(String portName)
        {
            Name = portName;
            // Set before any handler can subscribe, so this first state change reaches nobody.
            State = PortState.Closed;
            StartSerialPort(Name);
            // Waits until the pool has built the serial port object, so the port can be used on return.
            while (SerialPort == null)
                Thread.Sleep(100);
        }
        private void StartSerialPort(string name)
        {
            ThreadPool.QueueUserWorkItem(StartSerialPortAsynk1, Name);
        }

        /// <summary> Creates, sets and wire a serial port object to the port adapter.
        /// The port parameters are set to the drafult values.
        /// </summary>
        public void StartSerialPortAsynk1(Object nameObj)
        {

            // Any port except COM1 is opened and closed once as a probe; failure is ignored and
            // setup continues.
            if (Name.ToLower() != Constants.COM1_STRING.ToLower())
            {
                SerialPort newport = new SerialPort(Name, 57600, Parity.None, 8, StopBits.One);
                try
                {
                    newport.Open();
                    Thread.Sleep(20);
                    newport.Close();
                    Thread.Sleep(20);
                }
                catch (Exception)
                {
                    //nothing to do in case the port can't be opened
                }
                
            }
            // Queued as a second work item so the probe's close completes before the lasting
            // SerialPort object is built.
            ThreadPool.QueueUserWorkItem(StartSerialPortAsynk2, nameObj);
        }

        public void StartSerialPortAsynk2(Object nameObj)
        {
            // Created closed; Open must be called before any data flows.
            SerialPort = new SerialPort(Name, 57600, Parity.None, 8, StopBits.One); 
            SerialPort.Handshake = Handshake.None;
            SerialPort.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
            SerialPort.ErrorReceived += new SerialErrorReceivedEventHandler(serialPort_ErrorReceived);
            SerialPort.PinChanged += new SerialPinChangedEventHandler(SerialPort_PinChanged);

        }
        /// <summary>
        /// Raises DTR, then RTS, and waits for the device to answer with DSR and CTS; each wait
        /// gives up after WriteTimeout, so a line with no device still returns.
        /// </summary>
        public void SetDtrRtsPort()
        {
            if (this.SerialPort != null)
            {
                SerialPort.WriteTimeout = 5000;
                SerialPort.Parity = Parity.None;
                SerialPort.Handshake = Handshake.None;
                SerialPort.DataBits = 8;
                SerialPort.StopBits = StopBits.One;
                SerialPort.DtrEnable = true;
                try
                {
                    // wait until the device sets the DSR flag
                    for (int waited = 0; !SerialPort.DsrHolding && waited < SerialPort.WriteTimeout; waited += 100)
                    {
                        Thread.Sleep(100);
                    }
                }
                catch (Exception) { } // catch Exception for internal error which sometimes occurs...
                SerialPort.RtsEnable = true;
                try
                {
                    // wait until the device sets the CTS flag
                    for (int waited = 0; !SerialPort.CtsHolding && waited < SerialPort.WriteTimeout; waited += 100)
                    {
                        Thread.Sleep(100);
                    }
                }
                catch (Exception) { } // catch Exception for internal error which sometimes occurs...
            }
        }

        /// <summary>
        /// Removing a fresh delegate works because delegates of the same method and target compare
        /// equal.
        /// </summary>
        public void DestroyPort()
        {
            SerialPort.DataReceived -= new SerialDataReceivedEventHandler(port_DataReceived);
            SerialPort.ErrorReceived -= new SerialErrorReceivedEventHandler(serialPort_ErrorReceived);
            SerialPort.PinChanged -= new SerialPinChangedEventHandler(SerialPort_PinChanged);
        }
        /// <summary> Event fires when the application is idle.
        /// The serial port event fires in another thread, this compromise to able to manage a thread safe messaging.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {

            
                lock (pendingMessages)
                {
                    while (pendingMessages.Count > 0)
                    {
                        //Hand off the data.
                        PortMessage(this, pendingMessages[0]);
                        pendingMessages.RemoveAt(0);
                    }
                }

        }
        /// <summary>Sets the value for the property port. 
        /// Each port have several properties, and the set of port properties are multiplexed with the same CH1 descriptor, in the case of the MyStar project.
        /// </summary>
        public void SetProperty(String name, String value)
        {
            if (Properties.ContainsKey(name.ToLower()))
            {
                if (Properties[name.ToLower()].Value != value)
                {
                    Properties[name.ToLower()].Value = value;
                    AddToPendingMessages(new SerialMessage(SerialMessageTypes.PORT_PROPERTY_VALUE, this, name.ToLower()));
                }
            }
            else
            {
                Properties.Add(name.ToLower(), new PortProperty(name.ToLower(),value));
                AddToPendingMessages(new SerialMessage(SerialMessageTypes.PORT_PROPERTY_VALUE, this, name.ToLower()));
            }
        }
        private void SerialPort_PinChanged(object sender, SerialPinChangedEventArgs e)
        {
            try{
                // CTS dropping is read as the device going away and closes the port.
                if (e.EventType == System.IO.Ports.SerialPinChange.CtsChanged) if (!SerialPort.CtsHolding) Close();
            }
            catch (Exception ) { Close(); }
        }
        private void serialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
           
            try
            {
                if (!SerialPort.IsOpen) Close();
            }
            catch (Exception ) { Close(); }
        }

        /// <summary>
        /// Returns a reattached port to Closed; it is not reopened here.
        /// </summary>
        internal void RePlug()
        {
            State = PortState.Closed;
        }
        internal void Unplug()
        {
            Close();
            State = PortState.Unplugged;
        }
        /// <summary>
        /// Up to three attempts; a failure that left the port open closes it, so every failure uses
        /// up an attempt and the next one starts afresh.
        /// </summary>
        public void Open()
        {
            int tries = 3;
            while (tries > 0)
            {
                try
                {
                    System.Threading.Thread.Sleep(100);
                    SerialPort.Open();
                    System.Threading.Thread.Sleep(100);
                    SetDtrRtsPort();
                    System.Threading.Thread.Sleep(100);
                    State = PortState.Opened;
                    break;
                }
                catch (Exception ex)
                {
                    // Errors whose stack trace mentions SetBufferSizes are not reported, though
                    // the retry logic still runs.
                    if (!ex.StackTrace.Contains("SetBufferSizes")) //ignore this error that seems to occur with some dongles
                        AddToPendingMessages(new SerialMessage(SerialMessageTypes.PORT_ERROR, this, ex.Message));
                    if (SerialPort.IsOpen)
                        SerialPort.Close();
                    if (!SerialPort.IsOpen)
                    {
                        State = PortState.Closed;
                        tries--;
                    }
                }
            }
           
        }
        /// <summary>
        /// Runs on its own thread; the 100 ms delay comes before closing, and Closed is set even if
        /// Close throws, unless the port was unplugged meanwhile.
        /// </summary>
        public void CloseAsync()
        {
            try
            {
                System.Threading.Thread.Sleep(100);
                SerialPort.Close();
            }
            catch (Exception)
            {
                
            }
            if (State != PortState.Unplugged)
                State = PortState.Closed;
        }
        /// <summary>
        /// Returns right away; State becomes Closed later, on the background thread.
        /// </summary>
        public void Close()
        {
            try
            {
                Thread t = new Thread(CloseAsync);
                t.Start();
                // We leave as soon as we tried to close the port, don't care about the result.
            }
            catch (Exception e)
            {
                AddToPendingMessages(new SerialMessage(SerialMessageTypes.PORT_ERROR, this, e.Message));
                if (!SerialPort.IsOpen)
                {
                    State = PortState.Closed;
                }
            }
        }
        private void port_DataReceived(object sender, SerialDataReceivedEventArgs args)
        {
            // Reads only what was buffered when the event ran; a zero count yields an empty
            // message.
            if (this.SerialPort != null && SerialPort.IsOpen)
            {
                // Lowers the priority of the serial event thread for the rest of its life, not
                // just for this call.
                Thread.CurrentThread.Priority = ThreadPriority.Lowest; //to avoid flickering on UI
                byte[] data;
                int bytesToRead = SerialPort.BytesToRead;
                data = new byte[bytesToRead];
                // Checked again because Close may run on another thread between the first check
                // and the read.
                if (SerialPort.IsOpen) //need to check again if the port is open (can be closed in another thread, for example for the firmware update)
                {
                    SerialPort.Read(data, 0, bytesToRead);
                    AddToPendingMessages(new SerialMessage(SerialMessageTypes.MESSAGE_RECEIVED, this, data));
                }
            }
        }
        public void sendChar(char c)
        {
            String message = "";
            message += c;

            try
            {
                SerialPort.Write(message);
            }
            catch (Exception e) { AddToPendingMessages(new SerialMessage(SerialMessageTypes.PORT_ERROR, this, e.Message)); }

        }
        public void setDefaultParameters()
        {
            // Unlike the 57600 used at creation, defaults here are 9600 baud, 8N1, no handshake.
            SerialPort.BaudRate = 9600;
            SerialPort.Parity = Parity.None;
            SerialPort.DataBits = 8;
            SerialPort.StopBits = StopBits.One;
            SerialPort.Handshake = Handshake.None;

        }
        public void setBaudRate(int BaudRate)
        {
            SerialPort.BaudRate = BaudRate;
        }
        public int getBaudRate()
        {
            return SerialPort.BaudRate;
        }
        public void setParity(Parity p)
        {
            SerialPort.Parity = p;
        }
        public Parity getParity()
        {
            return SerialPort.Parity;
        }

        public void setDataBits(int databits)
        {
            SerialPort.DataBits = databits;
        }
        public int getDataBits()
        {
            return SerialPort.DataBits;
        }

        public void setstopBits(StopBits stopBits)
        {
            SerialPort.StopBits = stopBits;
        }
        public StopBits getStopBits()
        {
            return SerialPort.StopBits;
        }

        public void setHandshake(Handshake HSK)
        {
            SerialPort.Handshake = HSK;
        }
        public Handshake getHandshake()
        {
            return SerialPort.Handshake;
        }

        #region IPort Members

        public int BaudRate
        {
            get
            {
                return SerialPort.BaudRate;
            }
            set
            {
                SerialPort.BaudRate = value;
            }
        }

        /// <summary>
        /// True only for RTS/CTS; XOnXOff and combined modes read as false.
        /// </summary>
        public bool FlowControl
        {
            get
            {
                return SerialPort.Handshake == Handshake.RequestToSend;
            }
            set
            {
                SerialPort.Handshake = value ? Handshake.RequestToSend : Handshake.None;
            }
        }

        /// <summary>
        /// An InvalidOperationException, such as the port being closed, closes the port and returns
        /// false at once; other exceptions are retried three times at 100 ms intervals, and only
        /// the last is reported.
        /// </summary>
        public bool Send(byte[] data)
        {
            int tries = 3;
            while (tries > 0)
            {
                try
                {

                    this.SerialPort.Write(data, 0 , data.Length);
                    return true; // Success
                }
                catch (InvalidOperationException)
                {
                    //not much can be done in this case, close the port and return.
                    Close();
                    return false;
                }
                catch (Exception e)
                {
                    // some exceptions fail the first time, keep trying...
                    tries--;
                    if (tries == 0)
                        AddToPendingMessages(new SerialMessage(SerialMessageTypes.PORT_ERROR, this, e.Message));
                    Thread.Sleep(100);
                }
            }
            return false;
        }

        #endregion
    }
}
