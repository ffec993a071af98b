/*
 * Declares the decode and encode pair that each protocol subclass supplies.
 */
namespace ProtocolTemplate
{
    abstract class Protocol
    {
        public abstract void decodeMessage(UARTMessage m);
        public abstract void encodeMessage(UARTMessage m);
    }
}
