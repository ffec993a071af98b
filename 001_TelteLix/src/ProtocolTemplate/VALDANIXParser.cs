/*
 * Recognises lines of device text by testing them against a fixed list of regular expressions, in
 * list order, and turning the first hit into a new DeviceMessage. The constructor builds one
 * template per pattern. updateMatchedMessage uses findMessageMatch to find the first matching
 * template, then copies its type, every group value and the match end into a fresh result, so the
 * templates themselves are never changed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ProtocolTemplate
{
    class VALDANIXParser
    {
        /// <summary>
        /// Order matters because the first pattern that matches wins. The patterns are not
        /// anchored, so each can match anywhere inside a line. Each parenthesised group becomes one
        /// returned value.
        /// </summary>
        private static readonly string[] MessageFormats = {
            /* 0 */ "Press any switch on board to start running the application",
            /* 1 */ "MyStarNetworkDemo-Coordinator application is initialized and ready",
            /* 2 */ "Initiating the Energy Detection Scan",
            /* 3 */ "Based on the ED scan the logical channel (0x[A-Fa-f0-9]+) was selected",   // logchannel
            /* 4 */ "Starting as PAN coordinator on channel (0x[A-Fa-f0-9]+)",   // logchannel
            /* 5 */ "Started the coordinator with PAN ID (0x[A-Fa-f0-9]+), and short address (0x[A-Fa-f0-9]+)",   // panid,shortaddress
            /* 6 */ "Device associated with address ([A-Fa-f0-9]+)", // short address
            /* 7 */ "Device address: ([A-Fa-f0-9]+) Ctrl info:([A-Fa-f0-9]+) On/Off:([A-Fa-f0-9]+) Temperature:([A-Fa-f0-9]+) Accelerometer:([A-Fa-f0-9]+),([A-Fa-f0-9]+),([A-Fa-f0-9]+), Pressure:([A-Fa-f0-9]+) Battery level:([A-Fa-f0-9]+)",
            /* 8 */ "Message allocation failed",
            /* 9 */ "Invalid parameter",
            /* 10 */ "Received Poll Request",
            /* 11 */ "Packet dropped",
            /* 12 */  "Found a coordinator with the following properties:",
            /* 13 */ "([A-Za-z0-9_]+) Coordinator Short address:([A-Fa-f0-9]+) PAN Id:([A-Fa-f0-9]+) Channel:([A-Fa-f0-9]+)",
            /* 14 */ "([A-Za-z0-9]+) End Device"
        };
        public List<DeviceMessage> messages;

        public VALDANIXParser()
        {
             // setup all messages
            messages = new List<DeviceMessage>();
            for (int i = 0; i < MessageFormats.Length; i++)
            {
                // The type number is the position plus one, so the pattern at index 5 gets type 6.
                messages.Add(new DeviceMessage(MessageFormats[i], (i + 1)));
            }
        }

        class MatchResult
        {
            internal Match match;
            internal int index;

            internal MatchResult(Match m, int i)
            {
                match = m;
                index = i;
            }
        }

        private MatchResult findMessageMatch(string line)
        {
            
            for( int i = 0 ; i < messages.Count ; i++ )
            {
                // No match options are passed, so matching is case sensitive.
                Match m = Regex.Match(line, messages[i].pattern);
                if (m.Success)
                {
                    return new MatchResult(m, i);
                }
            }
            // A null result means that no pattern matched the line.
            return null;
        }

        public DeviceMessage updateMatchedMessage(string line)
        {
            MatchResult match = findMessageMatch(line);
            if (match == null) {
                return null;
            }

            // endOfMatch is the offset just past the matched text. For the line "xxInvalid
            // parameter", the match starts at 2 and is 17 characters long, so endOfMatch is 19.
            DeviceMessage newDm = new DeviceMessage(messages[match.index].messageType, match.match.Index + match.match.Length);
            GroupCollection groups = match.match.Groups;
                            // Group 0 is the whole match, so returnValues[0] is the matched text
                            // and the captures start at index 1. For pattern 5 there are three
                            // entries: the text, the PAN ID and the short address.
                            for( int j = 0 ; j < groups.Count ; j++ ){
                                Group g = groups[j];
                                newDm.returnValues.Add(g.Value);
                            }
            return newDm;
        }
    }
}
