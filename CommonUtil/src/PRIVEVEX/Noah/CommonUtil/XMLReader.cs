using System.Collections;
using System.IO;
using System.Xml.Linq;

namespace PRIVEVEX.Noah.CommonUtil  // NOTE: Assembly is "CommonUtil" because XMLReader.cs is separated from Common.cs
{
    /// <summary>
    /// Reads the network drive definitions from ConfigFiles\NetworkDrives.xml:
    /// &lt;NetworkDrives&gt;&lt;NetworkDrive&gt;&lt;UserName/&gt;&lt;Password/&gt;&lt;LocalDrive&gt;X:&lt;/LocalDrive&gt;&lt;NetworkfolderPath&gt;\\server\share&lt;/NetworkfolderPath&gt;&lt;/NetworkDrive&gt;...
    /// HashList maps each LocalDrive to its NetworkInfoProperties.
    /// </summary>
    internal class XMLReader
    {
        private static XMLReader m_object;

        public Hashtable HashList { get; } = new Hashtable();

        public static XMLReader GetInstance()
        {
            if (m_object == null)
            {
                m_object = new XMLReader();
            }
            return m_object;
        }

        /// <summary>
        /// False when the file does not exist.
        /// </summary>
        public bool ReadXML()
        {
            string path = Path.Combine(Util.GetNoahDataPathConfigFiles(), "NetworkDrives.xml");
            if (!File.Exists(path)) return false;

            XDocument document;
            using (Stream stream = File.OpenRead(path))
            {
                document = XDocument.Load(stream);
            }
            HashList.Clear();
            foreach (XElement drive in document.Root.Elements("NetworkDrive"))
            {
                var properties = new NetworkInfoProperties
                {
                    UserName = (string)drive.Element("UserName"),
                    Password = (string)drive.Element("Password"),
                    LocalDrive = (string)drive.Element("LocalDrive"),
                    NetworkfolderPath = (string)drive.Element("NetworkfolderPath")
                };
                HashList[properties.LocalDrive] = properties;
            }
            return true;
        }
    }
}
