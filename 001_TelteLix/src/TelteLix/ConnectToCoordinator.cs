using System;
using System.Threading;
using SerialSample;

namespace TelteLix
{
    /// <summary>
    /// Coordinator autodetect: opens every port the SerialManager creates, so a coordinator is
    /// heard without a click.
    /// </summary>
    class ConnectToCoordinator
    {
        public ConnectToCoordinator(SerialManager SM)
        {
            SM.SubscribeToPortHandler += new ReceiverMultiplexerUpdateHandler(SM_SubscribeToPortHandler);
        }

        private void SM_SubscribeToPortHandler(ISerialPortListProvider provider, IPort port)
        {
            // Port.Open waits on the line, so it never runs on the caller's thread.
            ThreadPool.QueueUserWorkItem(OpenPort, port);
        }

        private void OpenPort(Object portObj)
        {
            IPort port = portObj as IPort;
            port.Open();
        }
    }
}
