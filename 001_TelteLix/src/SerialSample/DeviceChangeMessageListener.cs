/*
 * Watches window messages for device-node changes and, on each one, refreshes its SerialManager's
 * port list on a BackgroundWorker. SerialManager.StartEventListener creates the hidden window
 * handle that receives these messages. Every message, handled or not, is still passed on to the
 * base procedure.
 */
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;

namespace SerialSample
{
    class DeviceChangeMessageListener : NativeWindow 
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVNODES_CHANGED = 0x0007;
        private SerialManager SM;
        internal DeviceChangeMessageListener(SerialManager SM)
        {
            this.SM = SM;
        }
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_DEVICECHANGE)
            {
                if ((int)m.WParam == DBT_DEVNODES_CHANGED)
                {
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += new DoWorkEventHandler(workerThread_DoWork);
                    bw.RunWorkerAsync();

                }
            }
            base.WndProc(ref m);
        }
        
        
        void workerThread_DoWork(object sender, DoWorkEventArgs e)
        {
            // Waits 200 ms before rescanning. RefreshPorts then runs on the worker thread, not the
            // window thread.
            Thread.Sleep(200);
            SM.RefreshPorts();
        }
        ~DeviceChangeMessageListener()
        {
	        DestroyHandle();
        }
    }
}
