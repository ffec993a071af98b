/*
 * Base for port list views: Subscribe detaches from any earlier provider, attaches the subclass's
 * DeviceListRefreshHandler to the provider's refresh event, and then calls RefreshPorts.
 */
using SerialMonitorSample;
using SerialSample;

namespace TelteLix
{
    public abstract class UIPortList : ISerialPortListMonitor
    {
        SerialSample.ISerialPortListProvider SerialListProvider = null;
        #region ISerialPortListMonitor Members

        public abstract void DeviceListRefreshHandler(SerialSample.ISerialPortListProvider sender);     

        public bool Subscribe(SerialSample.ISerialPortListProvider provider)
        {
            //!\ Bug correction : if more than one subscribe, 
            //   don't forget to unsubsribe before
            if (SerialListProvider != null)
            {
                Unsubscribe();
            }

            SerialListProvider = provider;
            provider.DeviceListRefreshNeeded += new SerialSample.DeviceListRefreshEventHandler(DeviceListRefreshHandler);
            // Called after the handler is attached, so a refresh raised here already reaches the
            // subclass.
            provider.RefreshPorts();
            return true;
        }

        public bool Unsubscribe()
        {
            if (SerialListProvider != null)
            {
                // Only the handler is detached; the provider reference stays set.
                SerialListProvider.DeviceListRefreshNeeded -= DeviceListRefreshHandler;
            }
            return true;
        }


        #endregion

    }
}
