/*
 * Records one event raised by a Port: its type, the port, an optional byte payload or text, and
 * the local time it was built. Port uses the byte form for received data, the text form for errors
 * and property changes, and the bare form for state changes. It passes each message straight to
 * its PortMessage subscribers. All properties have private setters, so only the constructors fill
 * them.
 */
using System;

namespace SerialSample
{
    public class SerialMessage
    {
        #region Properties
        private SerialMessageTypes type;
        public SerialMessageTypes Type
        {
            get { return type; }
            private set { type = value; }
        }
        private IPort port;
        public IPort Port
        {
            get { return port; }
            private set { port = value; }
        }
        private Byte[] body;
        public Byte[] Body
        {
            get { return body; }
            private set { body = value; }
        }
        private String info;
        public String Info
        {
        	get { return info;}
	        private set { info = value;}
        }
        private DateTime time;
        public DateTime Time
        {
            get { return time; }
            private set { time = value; }
        }
        #endregion Properties

        /// <summary>
        /// Generic Message.
        /// Body: Byte[]
        /// </summary>
        public SerialMessage(SerialMessageTypes type, IPort port, Byte[] body)
        {
            // Info stays null in this form, as Body does in the text form.
            this.Type = type;
            this.Port = port;
            this.Body = body;
            // Time is taken here, so for received data it is the moment just after Port read the
            // bytes.
            this.Time = DateTime.Now;
        }
        /// <summary>
        /// Information Message.
        /// Information: String
        /// </summary>
        public SerialMessage(SerialMessageTypes type, IPort port, String info)
        {
            this.Type = type;
            this.Port = port;
            this.Info = info;
            this.Time = DateTime.Now;
        }
        /// <summary>
        /// Control message.
        /// The serial manager cannot handle any payload.
        /// </summary>
        public SerialMessage(SerialMessageTypes type, IPort port)
        {
            this.Type = type;
            this.Port = port;
            // Both payload fields are null, so a consumer must check Type before reading Body or
            // Info.
            this.Body = null;
            this.Info = null;
            this.Time = DateTime.Now;
        }

    }
}
