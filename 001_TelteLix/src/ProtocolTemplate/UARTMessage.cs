using System.Text;

namespace ProtocolTemplate
{
    /* Each protocol has different structure which can be seen in protocol specifications.
     *  To achieve decoding/encoding capabilities, we need a class which is able 
     *  to handle different types of protocols.
     *  Encoding and decoding can be achieved using derived classes Protocol which are
     *  defined in respective protocol directories.
     *  UARTMessage defines the data field of the message to be sent on UART.
     * 
     */

    abstract class UARTMessage
    {
        private byte[] data;
        /// <summary>
        /// Returns the stored array itself, not a copy; callers can change the content through it.
        /// </summary>
        public byte[] getContent()
        {
            return data;
        }
        /// <summary>
        /// Copies element by element, so later changes to the caller's array do not reach the
        /// stored content.
        /// </summary>
        public void setContent( byte[] byteArray)
        {
            data = new byte[byteArray.Length];
            for (int i = 0; i < byteArray.Length; i++)
            {
                data[i] = byteArray[i];
            }
        }


    }
}
