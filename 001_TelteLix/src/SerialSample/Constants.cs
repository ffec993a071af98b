/*
 * Compile-time settings kept as constants. Of these, this document reads only COM1_STRING.
 */
namespace SerialSample
{
    class Constants
    {
        public const bool DELAY_PROCESSING_UART_EVENT = true; //delay del processamento del messaggio ricevuto in caso di evento sistema sleep
        public const int DELAY_TIME_FOR_PROCESSING_UART_EVENT = 500; 
        public const int NO_EVENT = 0;
        public const int NEW_DEVICE_EVENT = 1;
        public const int DEVICE_REMOVED_EVENT = 2;
        /// <summary>
        /// Port compares this case-insensitively and skips its opening probe of the port with this
        /// name.
        /// </summary>
        public const string COM1_STRING = "COM1";
        public const int MAX_MESSAGE_LENGTH = 1000;
        public const int BYTE_ARRAY_TERMINATOR = -1;
        public const int UART_TIMEOUT_INTERVAL = 200;
        public const bool CONSOLE_DEBUG_ACTIVATED = false;
    }
}
