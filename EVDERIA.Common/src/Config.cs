using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace EVDERIA.Common
{
    /// <summary>
    /// Folders and settings of the EVDERIA data. The settings live in the appSettings of the file at
    /// ConfigFilePath and are read from it on every access, so a value one process writes (the setup,
    /// the custom actions) is what another process (the application, the sync service) reads.
    /// </summary>
    public static class Config
    {
        public const string EVDERIA_XML = "EVDERIA.xml";
        public const string EVDERIA_MDB = "EVDERIA.mdb";
        public const string EVDERIA_EMPTY_MDB = "EVDERIA.Empty.mdb";
        public const string EVDERIA_OFFLINE_XML = "EVDERIA.Offline.xml";
        public const string EVDERIA_OFFLINE_DUMMY_XML = "EVDERIA.Offline.Dummy.xml";

        /// <summary>
        /// Environment variable naming another root folder, in place of CommonApplicationData\Ixdavia.
        /// </summary>
        private const string IXDAVIA_FOLDER_VARIABLE = "IXDAVIA_FOLDER";

        #region Folders

        /// <summary>
        /// Root of the application data; every other folder and the config file are under it.
        /// </summary>
        public static string IxdaviaFolderFullPath
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(IXDAVIA_FOLDER_VARIABLE);
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ixdavia");
                return CreatedFolder(folder);
            }
        }

        public static string EvderiaFolderFullPath
        {
            get { return CreatedFolder(Path.Combine(IxdaviaFolderFullPath, "EVDERIA")); }
        }

        public static string LogsFolderFullPath
        {
            get { return CreatedFolder(Path.Combine(IxdaviaFolderFullPath, "Logs")); }
        }

        /// <summary>
        /// Files waiting to be uploaded by the sync service. Its path differs from the backup folder's
        /// only in the last word, as the callers rely on.
        /// </summary>
        public static string SyncServiceWorkingFolderFullPath
        {
            get { return CreatedFolder(Path.Combine(IxdaviaFolderFullPath, "SyncService", "WorkingFolder")); }
        }

        public static string SyncServiceBackupFolderFullPath
        {
            get { return CreatedFolder(Path.Combine(IxdaviaFolderFullPath, "SyncService", "Backup")); }
        }

        public static string ConfigFilePath
        {
            get { return Path.Combine(IxdaviaFolderFullPath, "EVDERIA.config"); }
        }

        public static string MdbConnectionString
        {
            get { return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.Combine(EvderiaFolderFullPath, EVDERIA_MDB) + ";Jet OLEDB:Database Password="; }
        }

        private static string CreatedFolder(string folder)
        {
            Directory.CreateDirectory(folder);
            return folder;
        }

        #endregion

        #region Settings

        public static string InstallMode
        {
            get { return GetSetting("InstallMode", ""); }
        }

        /// <summary>
        /// The serial number (SNSID) given at installation.
        /// </summary>
        public static string EvderiaID
        {
            get { return GetSetting("EvderiaID", ""); }
        }

        /// <summary>
        /// The server the sync service posts to, as set by SetIxdaviaUrlParam.
        /// </summary>
        public static string SyncServicePostUrl
        {
            get { return GetSetting("IxdaviaUrl", ""); }
        }

        public static string DefaultLocale
        {
            get { return GetSetting("DefaultLocale", "en-US"); }
        }

        public static int EvderiaMutexRetries
        {
            get { return int.Parse(GetSetting("EvderiaMutexRetries", "3")); }
        }

        public static int EvderiaMutexTimeoutInMilliseconds
        {
            get { return int.Parse(GetSetting("EvderiaMutexTimeoutInMilliseconds", "1000")); }
        }

        public static void SetInstallationParams(string snsid, string installMode)
        {
            SetSetting("EvderiaID", snsid);
            SetSetting("InstallMode", installMode);
        }

        public static void SetIxdaviaUrlParam(string url)
        {
            SetSetting("IxdaviaUrl", url);
        }

        /// <summary>
        /// The value of the appSettings key, or the default when the file or the key is missing.
        /// </summary>
        private static string GetSetting(string key, string defaultValue)
        {
            string path = ConfigFilePath;
            if (!File.Exists(path))
                return defaultValue;
            XElement add = FindSetting(XDocument.Load(path), key);
            return add == null ? defaultValue : (string)add.Attribute("value");
        }

        private static void SetSetting(string key, string value)
        {
            string path = ConfigFilePath;
            XDocument doc = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("configuration"));
            XElement add = FindSetting(doc, key);
            if (add == null)
            {
                XElement appSettings = doc.Root.Element("appSettings");
                if (appSettings == null)
                    doc.Root.Add(appSettings = new XElement("appSettings"));
                appSettings.Add(add = new XElement("add", new XAttribute("key", key)));
            }
            add.SetAttributeValue("value", value ?? "");
            doc.Save(path);
        }

        private static XElement FindSetting(XDocument doc, string key)
        {
            return doc.Root.Elements("appSettings").Elements("add").FirstOrDefault(a => (string)a.Attribute("key") == key);
        }

        #endregion
    }
}
