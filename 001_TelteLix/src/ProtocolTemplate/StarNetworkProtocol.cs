/*
 * A concrete Protocol subclass that overrides both the decode and encode hooks.
 */
namespace ProtocolTemplate
{
    class StarNetworkProtocol :Protocol
    {
        public override void decodeMessage(UARTMessage m)
        {
        }
        public override void encodeMessage(UARTMessage m)
        { }
    }
}
