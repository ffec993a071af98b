using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using SerialSample;

namespace SerialMonitorSample
{
    /* SerialMonitorSample.DataUpdater is an abstract class that must
     * be truely implemented in order to provide classes that will integrate
     * the received messages
     */

    public abstract class DataUpdater {
        /// <summary>
        /// Called with the port list monitor so an updater can attach itself to it; the monitor
        /// itself never calls this.
        /// </summary>
        public abstract void addToSerialMonitor(ISerialPortListMonitor SM);
        /// <summary>
        /// Only declared here; this class never calls it, so when an updater sees a message depends
        /// on the subclass.
        /// </summary>
        public abstract void messageReceived(SerialMessage MM);
    }

    /* This is the main monitor which will manage the serial connection. It's based on the 
     * ISerialPortListMonitor interface which provides the ability
     * to subscribe to the SerialPortListProvider class, this last class giving maximum
     * flexibility on which port to use.
     */
    public class SerialStarNetworkMonitor: ISerialPortListMonitor {
        /* An event that has to be triggered when a new device set is detected (i.e COM list updated)     
         */

        public event EventHandler DeviceListRefreshNeeded;

        /* The SerialManager object is the one who will 
         * handle the TinyOS message reception and sending. It provides both byte
         * and object based interface to TinyOS messages. Here the Object interface is used.
         */
        public SerialManager SM = null;


        /* The list of the updaters which will integrate the updated data */
        List<DataUpdater> DataUpdaterList;


        /* The constructor in charge of 
         * - initializing some variables 
         * - registering the device list refresh handler
         */
        public SerialStarNetworkMonitor(SerialManager SM) {
            this.SM = SM;

            // The monitor subscribes to its own event with an empty handler, so raising it never
            // meets a null delegate list even with no outside subscriber.
            DeviceListRefreshNeeded += new EventHandler(SerialStarNetworkMonitor_DeviceListRefreshNeeded);

            DataUpdaterList = new List<DataUpdater>();
        }

        void SerialStarNetworkMonitor_DeviceListRefreshNeeded(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Updaters are kept in insertion order and duplicates are not rejected, so adding the same
        /// one twice keeps two entries.
        /// </summary>
        public void addDataUpdater(DataUpdater DU) {
            DataUpdaterList.Add(DU);
        }

        #region ISerialPortListMonitor Members

        /// <summary>
        /// Always reports success without keeping the provider, so no port refresh reaches this
        /// monitor.
        /// </summary>
        public bool Subscribe(ISerialPortListProvider provider)
        {
            Console.WriteLine("try to suscribe");
            return true;
        }

        /// <summary>
        /// Returns false even though nothing was subscribed, unlike the other monitors, which
        /// return true.
        /// </summary>
        public bool Unsubscribe()
        {
            Console.WriteLine("try to suscribe");
            return false;
        }

        #endregion

        #region StarSerialMonitorAdditions

        /* Empty Methods */
        public void suscribeToCoordinator()
        {
            Console.WriteLine("try to suscribe");
        }

        public void suscribeToPort(String portName)
        {

        }
       
        #endregion
    }
}
