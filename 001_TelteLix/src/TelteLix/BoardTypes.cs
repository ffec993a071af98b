/*
 * A fixed table of known board kinds, each pairing an id string, a display name and a resource
 * image. Because the constructor is private, only this class creates entries.
 */
using System.Drawing;

namespace TelteLix
{
    public class BoardTypes
    {
        public string BoardId;
        public string BoardType;
        public Image BoardImage;

        private BoardTypes(string id, string type, Image image)
        {
            BoardId = id;
            BoardType = type;
            BoardImage = image;
        }

        /// <summary>
        /// Types is a public static array, so other code can change its entries or replace it.
        /// </summary>
        public static BoardTypes[] Types = new [] {
            new BoardTypes("MC1322xSRB", "MC1322x Sensor Node", Properties.Resources.srb40),
            new BoardTypes("MC1322xNCB", "MC1322x Network Node", Properties.Resources.ncb40),
            new BoardTypes("MC1322xUSB", "MC1322x USB Dongle/Zniffer", Properties.Resources.usb40),
            new BoardTypes("MC1322xLPB", "MC1322x Low Power Board", Properties.Resources.lpb40),
            new BoardTypes("", "Unknwon Board", Properties.Resources.diam40)
            };
    }
}
