using System;
using System.IO;
using System.Xml.Serialization;

namespace TelteLix
{
    /// <summary>
    /// The user's settings, kept in config.xml; a missing or unreadable file leaves the defaults.
    /// </summary>
    public class Settings
    {
        public bool showLog = true;
        /// <summary>
        /// 0 maximized, 1 minimized, 2 normal.
        /// </summary>
        public int windowState = 2;
        public bool onlyUseVirtualPorts = false;
        private String fileName;

        public void loadFromXMLFile(String fileName)
        {
            this.fileName = fileName;
            try
            {
                using (FileStream stream = File.OpenRead(fileName))
                {
                    Settings loaded = (Settings)new XmlSerializer(typeof(Settings)).Deserialize(stream);
                    showLog = loaded.showLog;
                    windowState = loaded.windowState;
                    onlyUseVirtualPorts = loaded.onlyUseVirtualPorts;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Writes to the file the settings were loaded from.
        /// </summary>
        public void saveToXMLFile()
        {
            try
            {
                using (FileStream stream = File.Create(fileName))
                {
                    new XmlSerializer(typeof(Settings)).Serialize(stream, this);
                }
            }
            catch (Exception) { }
        }
    }
}
