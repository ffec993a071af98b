/*
 * Holds one message kind: as a template it carries a regex pattern and a type number, and as a
 * parse result it carries the type, the captured values and where the match ended.
 */
using System.Collections.Generic;

namespace ProtocolTemplate
{
    public class DeviceMessage
    {
        public DeviceMessage(int messageType, int endOfMatch)
        {
            pattern = "";
            this.messageType = messageType;
            this.endOfMatch = endOfMatch;
            returnValues = new List<string>();
        }
        public DeviceMessage(string pattern, int messageType) {
            this.pattern = pattern;
            this.messageType = messageType;
            returnValues = new List<string>();
        }
        public string pattern;
        public int messageType;
        public List<string> returnValues;
        public int endOfMatch;
    }
}
