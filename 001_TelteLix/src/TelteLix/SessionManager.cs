/*
 * Keeps one serial manager and settings for the app, and between InitAppSession and
 * CloseAppSession attaches a network monitor and coordinator autodetection to that one serial
 * manager.
 */
using TelteLix;

namespace TelteLix
{
    class SessionManager
    {
        public Settings CurrentSettings;
        public SerialSample.SerialManager SerialManagerInstance;
        public ConnectToCoordinator CoordAutodetectManager;
        public VALDANIXMonitor StarNetworkMonitor;

        public SessionManager()
        {
            SerialManagerInstance = new SerialSample.SerialManager();
            CurrentSettings = new Settings();
        }
       

        public void InitAppSession()
        {
            StarNetworkMonitor = new VALDANIXMonitor(SerialManagerInstance);
            StarNetworkMonitor.messageReceived += new VALDANIXMonitor.messageReceivedHandler(Program.CurrentForm.networkStateMessageReceived);
            CoordAutodetectManager = new ConnectToCoordinator(SerialManagerInstance);     
            // The listener starts last, after both consumers hold this serial manager.
            SerialManagerInstance.StartEventListener();
        }

        public void CloseAppSession()
        {
            // Needs InitAppSession first, because StarNetworkMonitor is null until then; a new
            // delegate still removes the handler because delegates compare by target and method.
            StarNetworkMonitor.messageReceived -= new VALDANIXMonitor.messageReceivedHandler(Program.CurrentForm.networkStateMessageReceived);
            StarNetworkMonitor.UnsubscribeFromPortHandler();
        }
    }
}
