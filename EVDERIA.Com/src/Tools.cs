/*
 * Moves one client's record between an OleDb database file and an XML document, in both
 * directions. ExtractXmlFileFromSclFile places the XML at the fixed working path under
 * Config.EvderiaFolderFullPath. For a legacy archive it instead unpacks a database and a legacy
 * XML. FillDBFromXmlFile resets the working database from a blank template and loads that XML into
 * it, and CreateXmlFromDB reads a database back out into an XML file in an output folder. The
 * shared singleton carries state between these calls (the tracking User node, parent company ids,
 * the implantable flag, cached locale and post URL), so what ExtractXmlFileFromSclFile reads
 * changes how the other two behave. InsertIntoXml and InsertIntoDB are generic mappers driven by
 * Triplet lists, and placeholder rows marked with a Dummy child are written on export and skipped
 * on import.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using ValvaVex.BusinessSytem;
using System.Windows.Forms;
using EVDERIA.Common;
using System.Xml;
using System.Xml.Linq;
using System.Diagnostics;
using NoahDataObjects;
using BRIVAVIK.DbLayer;
using System.Linq;

namespace EVDERIA.Com
{
    public class Tools
    {
        private const bool ADD_DUMMY = true;

        /// <summary>
        /// Every caller gets the one instance built by the static initializer below. Fields set by
        /// one call, such as the tracking node or the legacy parent company, therefore stay in
        /// effect for every later call in the process.
        /// </summary>
        public static Tools Instance
        {
            get { return _instance; }
        }

        // SCL File Names
        string XML_FILE_NAME = EVDERIA.Common.Config.EVDERIA_XML;
        /// <summary>
        /// MDB_FILE_NAME is the working database that FillDBFromXmlFile overwrites with
        /// MDB_EMPTY_FILE_NAME, the blank template. XML_FILE_NAME is the working XML that
        /// ExtractXmlFileFromSclFile writes and FillDBFromXmlFile and ReadAttributeFromXml read.
        /// All of them resolve under Config.EvderiaFolderFullPath.
        /// </summary>
        string MDB_FILE_NAME = EVDERIA.Common.Config.EVDERIA_MDB;
        string MDB_EMPTY_FILE_NAME = EVDERIA.Common.Config.EVDERIA_EMPTY_MDB;
        /// <summary>
        /// Template XML that CreateMdbFromLegacyXML copies to the working XML path before filling
        /// in the legacy client's demographics.
        /// </summary>
        private string XML_OFFLINE_FILE_NAME = EVDERIA.Common.Config.EVDERIA_OFFLINE_XML;

        // Init
        string MDB_PWD = "<MDB_PASSWORD>";

        /// <summary>
        /// Deep copy of the root User element from the last non-offline XML file extracted. While
        /// it is non-null, CreateXmlFromDB emits this node instead of reading the User table.
        /// ReadTrackingInfo either replaces it with a new clone or throws, so once set it stays
        /// non-null for the life of the singleton.
        /// </summary>
        private XmlNode _trackingInfo;
        /// <summary>
        /// Set only in the legacy archive branch of ExtractXmlFileFromSclFile, from the legacy
        /// Client's ParentCompanyNo attribute. While non-empty, GetLocale returns "en-US",
        /// GetPostURL uses the configured URL, FixLegacyDB runs, and the parameterless
        /// CreateXmlFromDB passes it as the parent company.
        /// </summary>
        string _legacyParentCoID = "";    // when a noah client is sync'ing then leave this blank
        /// <summary>
        /// Assigned from User/parentco_id of a non-offline XML download. It becomes null when the
        /// file has no root User element or that element has no parentco_id child.
        /// </summary>
        string _currentParentCoID = "";      // otherwise populate with parent co

        /// <summary>
        /// Set by ExtractXmlFileFromSclFile for non-offline XML files. It is true only when the
        /// root has an AllowImplantableHearingDialog child whose text is exactly "1".
        /// </summary>
        bool _allowImplantableHearingDialog = false;  // by default do not show 'allow adding implantable' dialog unless otherwise specified in xml from dispensary
        /// <summary>
        /// Exposes the parent company read from the last non-offline XML download; it is empty
        /// until such a download has been extracted.
        /// </summary>
        public string CurrentParentCoID
        {
            get { return _currentParentCoID; }
            private set { _currentParentCoID = value; }
        }
        /// <summary>
        /// Empty means not yet read. Once GetLocale has stored a value, it never rereads the file.
        /// </summary>
        string _locale = "";
        /// <summary>
        /// Cache for GetPostURL. Because a missing or empty postURL attribute yields "", the cache
        /// stays empty in that case and the XML file is read again on every call.
        /// </summary>
        string _postURL = "";

        // Singleton
        private static Tools _instance = new Tools();

        /// <summary>
        /// Reads the same field as AllowImplantableDialog.
        /// </summary>
        public bool ImplantableDialogEnabled
        {
            get { return _allowImplantableHearingDialog; }
        }

        /// <summary>
        /// When true, CreateXmlFromDB names its output "&lt;clientId&gt;_&lt;guid&gt;.xml", with
        /// the GUID's hyphens turned into underscores. Client 42 thus gets "42_" followed by the
        /// GUID, instead of a plain "42.xml".
        /// </summary>
        bool _randomOutputFileName = false;
        /// <summary>
        /// When true, GetLocale returns "en-US" without reading or caching the XML attribute.
        /// </summary>
        bool _skipLocale = false;
        /// <summary>
        /// When true, GetPostURL returns Config.SyncServicePostUrl without reading the XML
        /// attribute.
        /// </summary>
        bool _readPostUrlFromConfigFile = false;

        public bool AllowImplantableDialog
        {
            get { return _allowImplantableHearingDialog; }
            private set { _allowImplantableHearingDialog = value; }
        }

        public bool RandomOutputFileName
        {
            get { return _randomOutputFileName; }
            set { _randomOutputFileName = value; }
        }

        public bool SkipLocale
        {
            get { return _skipLocale; }
            set { _skipLocale = value; }
        }

        public bool ReadPostUrlFromConfigFile
        {
            get { return _readPostUrlFromConfigFile; }
            set { _readPostUrlFromConfigFile = value; }
        }

        /// <summary>
        /// TRUE indicates no popups.
        /// </summary>
        public bool SilentMode { get; set; }

        /// <summary>
        /// Private, so the static _instance field is the only place a Tools is built. Popups start
        /// enabled.
        /// </summary>
        private Tools()
        {
            SilentMode = false;
        }

        /// <summary>
        /// Returns the cached or freshly read locale. A legacy parent company or SkipLocale
        /// short-circuits to "en-US" without touching the cache. A read value is kept only if
        /// CultureInfo.CreateSpecificCulture accepts it; otherwise it is replaced by
        /// Config.DefaultLocale. Because ReadAttributeFromXml throws when the working XML is
        /// missing, that FileNotFoundException reaches callers of this method.
        /// </summary>
        public string GetLocale()
        {
            if (!string.IsNullOrEmpty(_legacyParentCoID) || _skipLocale)
                return "en-US";

            if (!string.IsNullOrEmpty(_locale))
                return _locale;

            // The attribute's default is the configured locale, so both a missing attribute and an
            // empty attribute store Config.DefaultLocale here.
            this._locale = this.ReadAttributeFromXml("locale", EVDERIA.Common.Config.DefaultLocale);

            try
            { System.Globalization.CultureInfo.CreateSpecificCulture(_locale); }
            catch
            { _locale = EVDERIA.Common.Config.DefaultLocale; }

            return _locale;
        }

        /// <summary>
        /// Returns the configured sync URL for legacy clients or when ReadPostUrlFromConfigFile is
        /// set; otherwise it returns the root postURL attribute of the working XML. No validation
        /// is done. An empty result is not cached, and like GetLocale this can throw
        /// FileNotFoundException when the working XML is absent.
        /// </summary>
        public string GetPostURL()
        {
            if (!string.IsNullOrEmpty(_legacyParentCoID) || _readPostUrlFromConfigFile)
                return EVDERIA.Common.Config.SyncServicePostUrl;

            if (!string.IsNullOrEmpty(_postURL))
                return _postURL;

            this._postURL = this.ReadAttributeFromXml("postURL", "");
            return _postURL;
        }

        /// <summary>
        /// Reads one attribute from the root EVDERIA element by streaming only up to the first element.
        /// A missing SCL file throws; read or parse errors are logged and give the default. An
        /// empty attribute also gives the default.
        /// </summary>
        private string ReadAttributeFromXml(string attributeName, string defaultValue)
        {
            // The working XML written by ExtractXmlFileFromSclFile; the same path
            // FillDBFromXmlFile reads.
            string scl = Path.Combine(Config.EvderiaFolderFullPath, XML_FILE_NAME);

            // The check sits outside the try, so this exception is not logged here and reaches the
            // caller. CreateXmlFromDB, for instance, then fails at debugReference "0".
            if (!File.Exists(scl))
                throw new FileNotFoundException("SCL file not found.", scl);

            try
            {
                // A DTD in the file is parsed, but with a null XmlResolver no external resource it
                // names is fetched.
                XmlReaderSettings settings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
                using (XmlReader xmlReader = XmlReader.Create(scl, settings))
                {
                    // Skips the declaration, comments and whitespace, and stops at the first
                    // element or at end of file. Only the root's attributes are inspected, so the
                    // rest of a large file is never parsed.
                    while (xmlReader.Read() && xmlReader.NodeType != XmlNodeType.Element)
                    { };  // Moving XML Cursor until coming to the Main Element "EVDERIA"

                    // If the root element has any other name, or the file has no element at all,
                    // control falls through to the default value.
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "EVDERIA")
                    {
                        string val = xmlReader.GetAttribute(attributeName);
                        return string.IsNullOrEmpty(val) ? defaultValue : val;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Write("Error reading XML attribute: " + attributeName, ex);
            }
            
            return defaultValue;
        }

        /// <summary>
        /// Kills every running process whose name is "NoahClient" and waits up to 3 seconds for
        /// each to exit. A failure on one process is logged, and the loop goes on to the next. The
        /// method does not report whether any process actually ended.
        /// </summary>
        public void KillNoahClient()
        {
            foreach (Process p in Process.GetProcessesByName("NoahClient"))
            {
                try
                {
                    p.Kill();
                    p.WaitForExit(3000);
                }
                catch (Exception ex)
                {
                    Log.Instance.Write("Error trying to kill noahClient.exe", ex);
                }
            }
        }
        /// <summary>
        /// Loads the whole file and returns the ClientID text of the root's Client child. It
        /// returns null when there is no Client element, and also when Client has no ClientID,
        /// because casting a null XElement to string yields null.
        /// </summary>
        private string GetClientIDFromXmlFile(string filePath)
        {
            var root = XElement.Load(filePath);
            var user = root.Element("Client");
            if (user == null)
                return null;
            else
            {
                return (string)user.Element("ClientID");
            }
        }

        /// <summary>
        /// Same pattern as GetClientIDFromXmlFile, reading User/parentco_id from the root. Null is
        /// returned when either element is absent.
        /// </summary>
        private string GetParentCoFromXmlFile(string filePath)
        {
            var root = XElement.Load(filePath);
            var user = root.Element("User");
            if (user == null)
                return null;
            else
            {
                return (string)user.Element("parentco_id");
            }
        }

        /// <summary>
        /// Only the exact text "1" gives true. A missing element is treated as "0", and values such
        /// as "true" or " 1" also give false.
        /// </summary>
        private bool GetAllowImplantableDialogFromXml(string filePath)
        {
            var root = XElement.Load(filePath);
            var val = (string)root.Element("AllowImplantableHearingDialog");
            return (val == null ? "0" : val) == "1";
        }

        /// <summary>
        /// Checks whether a file exists, but only while holding the SyncSvcFilesMutex wrapper. Each
        /// retry waits up to Config.EvderiaMutexTimeoutInMilliseconds. If the mutex is never
        /// acquired within Config.EvderiaMutexRetries tries, or the retry count is zero or
        /// negative, the method returns false as if no file were there.
        /// </summary>
        private bool PendingDataFileExist(string filePath)
        {
            bool exists = false;
            using (SyncSvcFilesMutex filesMutex = new SyncSvcFilesMutex())
            {
                for (int retries = Config.EvderiaMutexRetries; retries > 0; retries--)
                {
                    if (filesMutex.WaitOne(Config.EvderiaMutexTimeoutInMilliseconds))
                    {
                        exists = File.Exists(filePath);
                        break;
                    }
                }
            }
            return exists;
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row, so with several Client rows
        /// this returns the first one's ClientID. An empty table gives null, and the method then
        /// returns -1.
        /// </summary>
        public int GetClientIDFromDB()
        {
            string connectionString = EVDERIA.Common.Config.MdbConnectionString;

            object result = null;
            using (OleDbConnection cn = new OleDbConnection(connectionString))
            {
                cn.Open();
                OleDbCommand cm = new OleDbCommand();
                cm.Connection = cn;
                cm.CommandText = "Select ClientID from Client";
                cm.CommandType = CommandType.Text;
                result = cm.ExecuteScalar();
            }

            if (result != null)
                return Convert.ToInt32(result);
            else
                return -1;
        }

        /// <summary>
        /// Same query pattern for the User table, returning -1 when it has no rows. It always opens
        /// Config.MdbConnectionString, which matters to CreateXmlFromDB, because that method calls
        /// this even when it was handed a different connection string.
        /// </summary>
        public int GetUserIDFromDB()
        {
            string connectionString = EVDERIA.Common.Config.MdbConnectionString;

            object result = null;
            using (OleDbConnection cn = new OleDbConnection(connectionString))
            {
                cn.Open();
                OleDbCommand cm = new OleDbCommand();
                cm.Connection = cn;
                cm.CommandText = "Select UserID from [User]";
                cm.CommandType = CommandType.Text;
                result = cm.ExecuteScalar();
            }

            if (result != null)
                return Convert.ToInt32(result);
            else
                return -1;
        }

        /// <summary>
        /// Makes the UserID stored on Client rows match the first User row. If the User table is
        /// empty, an administrator user with ID 4 is created first through CreateUserOnDB. Any
        /// exception is logged and swallowed, so callers see no failure.
        /// </summary>
        public void CheckAndFixUserIDConsistence()
        {
            string connectionString = EVDERIA.Common.Config.MdbConnectionString;
            object resultUser = null;
            object resultClient = null;

            try
            {
                using (OleDbConnection cn = new OleDbConnection(connectionString))
                {
                    cn.Open();
                    using (OleDbCommand cm = new OleDbCommand())
                    {
                        cm.Connection = cn;
                        cm.CommandText = "Select UserID from [User]";
                        cm.CommandType = CommandType.Text;
                        resultUser = cm.ExecuteScalar();
                    }

                    using (OleDbCommand cm = new OleDbCommand())
                    {
                        cm.Connection = cn;
                        cm.CommandText = "Select UserID from [Client]";
                        cm.CommandType = CommandType.Text;
                        resultClient = cm.ExecuteScalar();
                    }

                    // ExecuteScalar returns null only when the query yields no rows.
                    if (resultUser == null) //User table is empty
                    {
                        resultUser = 4; //Set admin's userID 4
                        CreateUserOnDB(resultUser + "", cn);
                    }

                    // The comparison is done on string forms. With User 4 and Client 7, "7"
                    // differs from "4" and the update runs. An empty Client table leaves
                    // resultClient null; ToString then throws into the catch, which only logs, and
                    // nothing is updated.
                    if (resultClient.ToString() != resultUser.ToString())
                    {
                        using (OleDbCommand cm = new OleDbCommand())
                        {
                            cm.Connection = cn;
                            // There is no WHERE clause, so every Client row is set to the User's
                            // ID. The single ? is filled positionally by the one parameter added
                            // next.
                            cm.CommandText = "Update [Client] set UserID = ?";
                            cm.CommandType = CommandType.Text;
                            AddParameter(cm, "UserID", resultUser, DbType.Int32);
                            cm.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Write("CheckAndFixUserIDConsistence", ex);
            }
        }

        /// <summary>
        /// Builds a fixed administrator User element in memory and sends it through InsertIntoDB,
        /// so it gets the same parsing as imported data. The CreateDate text matches the
        /// "yyyy-MM-dd HH:mm:ss" pattern that InsertIntoDB's DateTime branch parses. Initials, Name
        /// and Password are cut to 3, 30 and 20 characters. The connection must already be open,
        /// since it belongs to the caller.
        /// </summary>
        private void CreateUserOnDB(string UserId, OleDbConnection cn)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<User>" +
                                "<UserID>" + UserId + "</UserID> " +
                                "<Password>pwd</Password> " +
                                "<Initials>scl</Initials> " +
                                "<Name>Administrator</Name> " +
                                "<CreateDate>2006-08-23 00:00:00</CreateDate> " +
                                "<Rights>255</Rights> " +
                            "</User>");
            InsertIntoDB(cn, xmlDoc.DocumentElement, "[User]", new List<Field>(), new Triplet("UserID", "UserID", DbType.Int32),
                                                                                    new Triplet("Initials", "Initials", DbType.String, 3),
                                                                                    new Triplet("Name", "Name", DbType.String, 30),
                                                                                    new Triplet("Password", "Password", DbType.String, 20),
                                                                                    new Triplet("CreateDate", "CreateDate", DbType.DateTime),
                                                                                    new Triplet("Rights", "Rights", DbType.Int32)
                                                                                   );
        }

        /// <summary>
        /// Runs only after a legacy archive was extracted, when _legacyParentCoID is set. It adds
        /// the columns and tables that CreateXmlFromDB reads: Action.IsArchived,
        /// Action.OriginalActionID, Client.Comments, ManufacturerSetup and PatientIdentification.
        /// It also adds ArchivedActions and Preference. Each statement has its own try, so one that
        /// throws (for example, because the column or table already exists) is logged and the rest
        /// still run. Calling it twice therefore only logs errors the second time.
        /// </summary>
        public void FixLegacyDB()
        {
            // A non-legacy client returns before any connection is opened.
            if (string.IsNullOrEmpty(_legacyParentCoID))
                return;

            string connectionString = EVDERIA.Common.Config.MdbConnectionString;

            try
            {
                using (OleDbConnection cn = new OleDbConnection(connectionString))
                {
                    cn.Open();

                    try
                    {
                        using (OleDbCommand cm = new OleDbCommand("ALTER TABLE [Action] ADD COLUMN isArchived bit", cn))
                        {
                            cm.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.LogException("error upgrading legacy table Action", ex);
                    }

                    try
                    {
                        using (OleDbCommand cm = new OleDbCommand("ALTER TABLE [Client] ADD COLUMN Comments text", cn))
                        {
                            cm.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.LogException("error upgrading legacy table Client", ex);
                    }

                    try
                    {
                        using (OleDbCommand cm = new OleDbCommand("ALTER TABLE [Action] ADD COLUMN OriginalActionID int", cn))
                        {
                            cm.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.LogException("error upgrading legacy table Action", ex);
                    }

                    try
                    {
                        using (OleDbCommand cm = new OleDbCommand("CREATE TABLE ArchivedActions (OriginalActionID int, ArchivedActionID int)", cn))
                        {
                            cm.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.LogException("error upgrading legacy table ArchivedActions", ex);
                    }

                    try
                    {
                        using (OleDbCommand cm = new OleDbCommand("CREATE TABLE ManufacturerSetup (ManufacturerID int, [Key] text, SetupData Binary)", cn))
                        {
                            cm.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.LogException("error upgrading legacy table ManufacturerSetup", ex);
                    }

                    try
                    {
                        using (OleDbCommand cm = new OleDbCommand("CREATE TABLE PatientIdentification (ManufacturerID int, PatientID int, Identification text)", cn))
                        {
                            cm.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.LogException("error upgrading legacy table PatientIdentification", ex);
                    }

                    try
                    {
                        using (OleDbCommand cm = new OleDbCommand("CREATE TABLE Preference (ID int, Preference Binary, AllowUpdate bit)", cn))
                        {
                            cm.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.LogException("error upgrading legacy table Preference", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only when opening the connection fails, because each schema statement
                // catches its own errors.
                Log.Instance.Write("FixLegacyDB", ex);
            }
        }

        /// <summary>
        /// Tells the user that more recent information will be used; returns false in silent mode
        /// </summary>
        private bool HandleOldDataDialog()
        {
            if (SilentMode)
                return false;

            MessageBox.Show(LocalizedStringTable.Msg_MoreRecentInformation, 
                LocalizedStringTable.GenericMessageBoxCaption, MessageBoxButtons.OK);
            return true;
        }

        /// <summary>
        /// Clears the given bits and keeps the rest. For example, ReadOnly|Archive with ReadOnly
        /// removed leaves Archive.
        /// </summary>
        private FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
        {
            return attributes & ~attributesToRemove;
        }

        /// <summary>
        /// Extracts XML as text file from a download SCL file.
        /// 
        /// Special Cases:
        /// - If SCL has embedded mdb (EVDERIA.mdb), we need to create a NOAH.MDB with no
        ///   demographic info as they have been backed up in the client already
        ///   6.2.4 Noah transition
        ///   Return value 2: NOAH.mdb file was created (new clients)
        /// </summary>
        /// <param name="sclFileFullPath">downloaded SCL file</param>
        /// <param name="isOffline">true when reading an offline file</param>
        /// <returns>
        /// 0 failed
        /// 1 success
        /// 2 NOAH.mdb extracted from old transition
        /// </returns>
        public int ExtractXmlFileFromSclFile(string sclFileFullPath, bool isOffline)
        {
            // The argument check is outside the try, so a null or empty path throws instead of
            // returning 0.
            if (string.IsNullOrEmpty(sclFileFullPath))
                throw new ArgumentException("Input file path must be provided");

            try
            {
                string folderPath = Config.EvderiaFolderFullPath;
                string tmpFileName = Path.Combine(folderPath, XML_FILE_NAME);
                // brivavikLocal.db is deleted on every extraction, before the new data is copied
                // in.
                string localDBFileName = Path.Combine(Config.EvderiaFolderFullPath, "brivavikLocal.db");

                // Remove existing XML to prevent data mixing
                if (File.Exists(tmpFileName))
                {
                    // File.Delete throws on a read-only file, so the attributes are reset to
                    // Normal first.
                    File.SetAttributes(tmpFileName, FileAttributes.Normal);
                    File.Delete(tmpFileName);
                }

                //Remove Local DB
                if (File.Exists(localDBFileName))
                    File.Delete(localDBFileName);

                // Holds the path "<working folder>\<clientId>.xml". When the XML has no ClientID,
                // clientId is null and the path ends in just ".xml".
                string sclPendingDataFilename = "";
                // isXmlFile only looks at the first line. Anything that does not start like XML is
                // treated as a legacy archive.
                if (isXmlFile(sclFileFullPath))
                {
                    string clientId = GetClientIDFromXmlFile(sclFileFullPath); // read ClientId from Root Xml element
                    sclPendingDataFilename = Path.Combine(Config.SyncServiceWorkingFolderFullPath, clientId + ".xml");

                    // If we are reading an offline file, don't perform the below comparisons or the above attributes
                    if (!isOffline)
                    {
                        // ReadTrackingInfo throws when the root has no User element. The outer
                        // catch then logs the error and the method returns 0.
                        ReadTrackingInfo(sclFileFullPath);
                        _currentParentCoID = GetParentCoFromXmlFile(sclFileFullPath);
                        _allowImplantableHearingDialog = GetAllowImplantableDialogFromXml(sclFileFullPath);
                    }

                    // A non-offline file is replaced by a pending copy in the sync working folder
                    // if one exists, or else by a copy in the backup folder. Offline files skip
                    // both checks and are always copied as they are. In silent mode the dialog
                    // returns false, so the downloaded file wins even when a pending copy exists.
                    if (!isOffline && PendingDataFileExist(sclPendingDataFilename))
                    {
                        if (HandleOldDataDialog())
                            File.Copy(sclPendingDataFilename, tmpFileName, true);
                        else
                            File.Copy(sclFileFullPath, tmpFileName, true);

                    }
                    else
                    {
                        string sclBackupFilename = Path.Combine(Config.SyncServiceBackupFolderFullPath, clientId + ".xml");

                        if (!isOffline && PendingDataFileExist(sclBackupFilename))
                        {
                            if (HandleOldDataDialog())
                            {
                                File.Copy(sclBackupFilename, tmpFileName, true);
                                // The copy is also put back into the working folder. Its path is
                                // derived by replacing every "Backup" in the full backup path with
                                // "WorkingFolder", so a path ending in \Backup\42.xml becomes one
                                // ending in \WorkingFolder\42.xml.
                                File.Copy(sclBackupFilename, sclBackupFilename.Replace("Backup", "WorkingFolder"), true);
                            }
                            else
                                File.Copy(sclFileFullPath, tmpFileName, true);
                        }
                        else
                            File.Copy(sclFileFullPath, tmpFileName, true);
                    }
                }
                else
                {
                    #region Old Transition

                    // Stale files are removed before unpacking. File.Move below throws if its
                    // destination already exists, and old NOAH files could otherwise be picked up
                    // instead of the extracted ones.
                    if (File.Exists(Path.Combine(folderPath, EVDERIA.Common.Config.EVDERIA_MDB)))
                        File.Delete(Path.Combine(folderPath, EVDERIA.Common.Config.EVDERIA_MDB));
                    if (File.Exists(Path.Combine(folderPath, "NOAH.MDB")))
                        File.Delete(Path.Combine(folderPath, "NOAH.MDB"));
                    if (File.Exists(Path.Combine(folderPath, "NOAH.xml")))
                        File.Delete(Path.Combine(folderPath, "NOAH.xml"));

                    // After Util.ExtractTar, the code expects NOAH.MDB and NOAH.xml in folderPath.
                    // If NOAH.MDB is missing, the Move throws and the method returns 0.
                    Util.ExtractTar(sclFileFullPath, folderPath);
                    File.Move(Path.Combine(folderPath, "NOAH.MDB"), Path.Combine(folderPath, EVDERIA.Common.Config.EVDERIA_MDB));
                    if (File.Exists(Path.Combine(folderPath, EVDERIA.Common.Config.EVDERIA_MDB)))
                    {
                        string xmlLegacyFile = Path.Combine(EVDERIA.Common.Config.EvderiaFolderFullPath, "NOAH.xml");
                        // folderPath and Config.EvderiaFolderFullPath are the same folder, so this
                        // is the NOAH.xml extracted just above.
                        if (!File.Exists(xmlLegacyFile))
                            throw new Exception("Noah.XML file not found!");

                        //Get Client ID From Legacy Noah.xml
                        XmlDocument legacyXmlDoc = new XmlDocument();
                        legacyXmlDoc.Load(xmlLegacyFile);
                        // Setting the legacy parent company here changes later behaviour:
                        // GetLocale returns "en-US", GetPostURL uses the configured URL, and
                        // FixLegacyDB becomes active. Every attribute read below must exist on the
                        // first Client element, or the Value access throws and the method returns
                        // 0.
                        _legacyParentCoID = legacyXmlDoc.SelectSingleNode("//Client").Attributes["ParentCompanyNo"].Value;
                        string ClientNo = legacyXmlDoc.SelectSingleNode("//Client").Attributes["ClientNo"].Value;
                        sclPendingDataFilename = Path.Combine(Config.SyncServiceWorkingFolderFullPath, ClientNo + ".xml");

                        // The attribute is compared case-insensitively, so "True" and "TRUE" also
                        // select the seed path.
                        bool isSeedDB = legacyXmlDoc.SelectSingleNode("//Client").Attributes["UseSeedMDB"].Value.ToLower() == "true";

                        // The dialog is shown only when a pending file exists, because &&
                        // short-circuits. In silent mode it returns false, so a pending file is
                        // then ignored and the legacy XML is used. Unlike the XML branch, this
                        // check does not depend on isOffline.
                        if (PendingDataFileExist(sclPendingDataFilename) && HandleOldDataDialog()) // if have pending data, then use the working folder xml instead of extracting the legacy xml
                        {
                            File.Copy(sclPendingDataFilename, tmpFileName, true);
                        }
                        else // otherwise create a new folder using the legacy xml
                        {
                            // A seed database is rebuilt from the offline template through
                            // CreateMdbFromLegacyXML, which also resets the mdb from the blank
                            // template. Otherwise the extracted mdb is kept and only its Client
                            // row is updated. The int returned by FillDBFromXmlFile is not used,
                            // and 2 is returned once either call returns.
                            if (isSeedDB)
                                CreateMdbFromLegacyXML(xmlLegacyFile);
                            else
                                ReadDemographicsFromLegacyXML(xmlLegacyFile);

                            return 2;
                        }
                    }

                    #endregion
                }

                // Reached by every XML branch, and by the legacy branch when pending data was
                // copied in.
                return 1;
            }
            catch (Exception ex)
            {
                // Every failure inside the try, including missing XML elements and failed copies,
                // is logged and reported as 0.
                Log.Instance.Write("ExtractXmlFileFromSclFile", ex);
            }

            return 0;
        }

        /// <summary>
        /// Saves User Node from the XML file to be persisted later once BRIVAVIKIntegrator phone home
        /// </summary>
        private void ReadTrackingInfo(string xmlfile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlfile);
            XmlNode node = null;
            node = doc.DocumentElement.SelectSingleNode("User");
            _trackingInfo = node.CloneNode(true);
        }

        /// <summary>
        /// Converts the date string from
        /// noah2 format "03/24/1956 12:00:00 PM" to
        /// noah other apps format "2006-04-24 00:00:00"
        /// </summary>
        private string GetDateTimeFromLegacy(string legacyDt)
        {
            DateTime dt;
            if (DateTime.TryParse(legacyDt, CultureInfo.CreateSpecificCulture("en-US"), DateTimeStyles.None,out dt))
            {
                return dt.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                return "0000-00-00 00:00:00";
            }
        }

        /// <summary>
        /// Read Client Demographics into DB
        /// </summary>
        private void ReadDemographicsFromLegacyXML(string xmlLegacyFile)
        {
            XmlDocument legacyDoc = new XmlDocument();
            legacyDoc.Load(xmlLegacyFile);
            int gender = 0;
            DateTime birthDate;
            string sex = legacyDoc.SelectSingleNode("//Client").Attributes["Gender"].Value.ToLower();

            switch (sex) 
            { 
                case "male": gender = 1; break;
                case "female": gender = 2; break;
            }

            // Year 9999 is kept as the unknown-date marker when the legacy BirthDate starts with
            // "00". AddElement later writes such a value as "0000-00-00".
            birthDate = new DateTime(9999, 12, 12);
            if (!legacyDoc.SelectSingleNode("//Client").Attributes["BirthDate"].Value.StartsWith("00"))
                birthDate = DateTime.ParseExact(GetDateTimeFromLegacy(legacyDoc.SelectSingleNode("//Client").Attributes["BirthDate"].Value),
                                                                                       "yyyy-MM-dd HH:mm:ss", new CultureInfo("EN-us", false),
                                                                                       DateTimeStyles.AllowWhiteSpaces);


            // Opens Config.MdbConnectionString, which is the working mdb the legacy NOAH.MDB was
            // renamed to. The update targets ClientID equal to the legacy ClientNo, so if no row
            // matches, nothing changes and no error is raised.
            using (OleDbConnection cn = new OleDbConnection(EVDERIA.Common.Config.MdbConnectionString))
            {
                cn.Open();
                LoadDemographicsIntoDB(cn,
                    legacyDoc.SelectSingleNode("//Client").Attributes["PatientFirstName"].Value,
                    legacyDoc.SelectSingleNode("//Client").Attributes["PatientLastName"].Value,
                    legacyDoc.SelectSingleNode("//Client").Attributes["PatientMiddleName"].Value,
                    gender,
                    birthDate,
                     legacyDoc.SelectSingleNode("//Client").Attributes["Address1"].Value,
                     legacyDoc.SelectSingleNode("//Client").Attributes["Address2"].Value,
                     legacyDoc.SelectSingleNode("//Client").Attributes["State"].Value,
                     legacyDoc.SelectSingleNode("//Client").Attributes["PostalCode"].Value,
                     legacyDoc.SelectSingleNode("//Client").Attributes["City"].Value,
                     legacyDoc.SelectSingleNode("//Client").Attributes["HomeTelephone"].Value,
                     legacyDoc.SelectSingleNode("//Client").Attributes["WorkTelephone"].Value,
                     legacyDoc.SelectSingleNode("//Client").Attributes["Insurance1"].Value,
                     legacyDoc.SelectSingleNode("//Client").Attributes["Insurance2"].Value,
                     legacyDoc.SelectSingleNode("//Client").Attributes["Physician"].Value,
                     legacyDoc.SelectSingleNode("//Client").Attributes["Referral"].Value,
                     Convert.ToInt32(legacyDoc.SelectSingleNode("//Client").Attributes["ClientNo"].Value));
                 cn.Close();
            }

        }

        /// <summary>
        /// Newly created clients do not have the mdb updated: build the xml from the offline
        /// template and the legacy demographics, then fill the mdb from it.
        /// </summary>
        private void CreateMdbFromLegacyXML(string xmlLegacyFile)
        {
            string tmpEmptyFileName = Path.Combine(Config.EvderiaFolderFullPath, XML_OFFLINE_FILE_NAME);

            string tmpFileName = Path.Combine(Config.EvderiaFolderFullPath, XML_FILE_NAME);

            File.Copy(tmpEmptyFileName, tmpFileName);


            XmlDocument legacyDoc = new XmlDocument();
            legacyDoc.Load(xmlLegacyFile);

            XmlDocument noahDoc = new XmlDocument();
            noahDoc.Load(tmpFileName);

            ReadDemograpchis(legacyDoc, noahDoc);
            noahDoc.Save(tmpFileName);

            FillDBFromXmlFile();
        }

        /// <summary>
        /// Create a Xml file using demographic information coming from the legacy Xml file
        /// </summary>
        private void ReadDemograpchis(XmlDocument legacyDoc, XmlDocument noahDoc)
        {
            noahDoc.SelectSingleNode("//Client/ClientID").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["ClientNo"].Value;
            noahDoc.SelectSingleNode("//Client/ClientNo").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["ClientNo"].Value;
            noahDoc.SelectSingleNode("//Client/CreateDate").InnerText = GetDateTimeFromLegacy(legacyDoc.SelectSingleNode("//Client").Attributes["CreateDate"].Value);
            noahDoc.SelectSingleNode("//Client/FirstName").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["PatientFirstName"].Value;
            noahDoc.SelectSingleNode("//Client/LastName").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["PatientLastName"].Value;
            noahDoc.SelectSingleNode("//Client/MiddleName").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["PatientMiddleName"].Value;
            // An unparseable legacy birth date becomes "0000-00-00 00:00:00" here. Because that
            // text starts with "0", InsertIntoDB stores it as its base date.
            noahDoc.SelectSingleNode("//Client/BirthDate").InnerText = GetDateTimeFromLegacy(legacyDoc.SelectSingleNode("//Client").Attributes["BirthDate"].Value);
            noahDoc.SelectSingleNode("//Client/Address1").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["Address1"].Value;
            noahDoc.SelectSingleNode("//Client/Address2").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["Address2"].Value;
            noahDoc.SelectSingleNode("//Client/Province").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["State"].Value;
            noahDoc.SelectSingleNode("//Client/PostalCode").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["PostalCode"].Value;
            noahDoc.SelectSingleNode("//Client/City").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["City"].Value;
            noahDoc.SelectSingleNode("//Client/HomeTelephone").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["HomeTelephone"].Value;
            noahDoc.SelectSingleNode("//Client/WorkTelephone").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["WorkTelephone"].Value;
            noahDoc.SelectSingleNode("//Client/Insurance1").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["Insurance1"].Value;
            noahDoc.SelectSingleNode("//Client/Insurance2").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["Insurance2"].Value;
            noahDoc.SelectSingleNode("//Client/Physician").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["Physician"].Value;
            noahDoc.SelectSingleNode("//Client/Referral").InnerText = legacyDoc.SelectSingleNode("//Client").Attributes["Referral"].Value;
            switch (legacyDoc.SelectSingleNode("//Client").Attributes["Gender"].Value.ToLower())
            {
                case "male": noahDoc.SelectSingleNode("//Client/Gender").InnerText = "1"; break;
                case "female": noahDoc.SelectSingleNode("//Client/Gender").InnerText = "2"; break;
                // Anything other than male or female, including an empty attribute, is written as
                // "0".
                default: noahDoc.SelectSingleNode("//Client/Gender").InnerText = "0"; break;
            }
        }

        /// <summary>
        /// Decides by the first line only: an XML declaration or an &lt;EVDERIA root start means XML,
        /// anything else is a legacy archive.
        /// </summary>
        private bool isXmlFile(string sclFileFullPath)
        {
            bool isXml = false;
            using (TextReader tr = File.OpenText(sclFileFullPath))
            {
                string line = tr.ReadLine();
                isXml = line.StartsWith("<?xml") || line.StartsWith("<EVDERIA");
                tr.Close();
            }
            return isXml;
        }

        /// <summary>
        /// Exports the configured mdb to the sync working folder. It uses the legacy parent company
        /// (empty for non-legacy clients), no clinic id, ImportDemographics "1", and no rethrow.
        /// The returned path is dropped.
        /// </summary>
        public void CreateXmlFromDB()
        {
            CreateXmlFromDB(Config.MdbConnectionString, Config.SyncServiceWorkingFolderFullPath, Config.EvderiaID, _legacyParentCoID, null, true);
        }

        /// <summary>
        /// Like the parameterless overload, but with an explicit parent company and clinic, which
        /// are used only when the tracking User node lacks them.
        /// </summary>
        public void CreateXmlFromDB(string parentCo, string clinicId)
        {
            CreateXmlFromDB(Config.MdbConnectionString, Config.SyncServiceWorkingFolderFullPath, Config.EvderiaID, parentCo, clinicId, true);
        }

        /// <summary>
        /// Failures are not rethrown through this overload; the seven-argument version returns ""
        /// instead, and that result is discarded here.
        /// </summary>
        public void CreateXmlFromDB(string mdbConnString, string outputDir, string evderiaId, string parentCo, string clinicId,bool ImportDemographics)
        {
            CreateXmlFromDB(mdbConnString, outputDir, evderiaId, parentCo, clinicId, ImportDemographics, false);
        }

        /// <summary>
        /// Builds an XML document from the database and writes it to outputDir, returning the
        /// file's path. The root carries locale and postURL attributes. Under it come User, the
        /// setups, Client, the identifications, and the action references; Sessions with their
        /// Actions, and DashBoards, sit under Client. The result is the same shape that
        /// FillDBFromXmlFile reads back.
        /// </summary>
        public string CreateXmlFromDB(string mdbConnString, string outputDir, string evderiaId, string parentCo, string clinicId,bool ImportDemographics, bool throwOnError)
        {
            // Progress marker reported in the error box, the log, and the rethrown message. "5" is
            // assigned both before and after the user-setup step, so a failure in the UserSetup
            // query reports "4".
            string debugReference = "0";

            string folderPath = Config.EvderiaFolderFullPath;
            string tmpFileName = Path.Combine(folderPath, XML_FILE_NAME);
            string tmpMdbName = Path.Combine(folderPath, MDB_FILE_NAME);

            try
            {
                // SecurityElement.Escape turns quotes, apostrophes, ampersands and angle brackets
                // into entities, so the values cannot break the single-quoted attributes. Both
                // getters read the working XML, so if it is missing the export fails at
                // debugReference "0".
                string xmlold = string.Format("<EVDERIA locale='{0}' postURL='{1}'/>", System.Security.SecurityElement.Escape(GetLocale()), System.Security.SecurityElement.Escape(GetPostURL()));

                XmlDocument xml1 = new XmlDocument();
                xml1.LoadXml(xmlold);
                XmlNode node = xml1.DocumentElement;

                // Compact Access Database
                try{ MDBUtil.CompactAccessDB(mdbConnString);}
                catch(Exception ex)
                {
                    Log.Instance.Write("CreateXmlFromDB - Error compacting MDB:", ex);
                }

                List<Field> context = new List<Field>();
                string connectionString = mdbConnString;
                bool userMatched = true; // assume the same user
                string fileName;
                int clientId;

                debugReference = "1";

                // create database connection
                using (OleDbConnection cn = new OleDbConnection(connectionString))
                {
                    // The database file's base name is used for the output name only when the
                    // exported ClientID is -1.
                    fileName = Path.GetFileNameWithoutExtension(cn.DataSource);

                    cn.Open();

                    
                    XmlNode nodeUser;

                    // With a tracking node from the last download, the User element comes from
                    // that node rather than from the User table. Its UserID is then replaced with
                    // the database's value. GetUserIDFromDB opens Config.MdbConnectionString, not
                    // mdbConnString.
                    if (_trackingInfo != null)
                    {
                        // if we have a copy of user for this file then use it
                        nodeUser = xml1.ImportNode(_trackingInfo, true/*Deep Copy*/);
                        node.AppendChild(nodeUser);

                        // always use the userID from database and not the xml file for audit purposes
                        node.SelectSingleNode("User/UserID").InnerText = GetUserIDFromDB().ToString();

                        // This compares the tracking node's UserID against the database, not the
                        // overwritten copy. A mismatch sets userMatched false, and the UserSetups
                        // element is then left out of the output entirely.
                        userMatched = _trackingInfo.SelectSingleNode("UserID").InnerText == GetUserIDFromDB().ToString();
                    }
                    else
                    {
                        debugReference = "2";

                        // otherwise create a new node for it from user table
                        InsertIntoXml(cn, false, node, "User", "User", null, new Triplet("UserID", "UserID", DbType.Int32),
                                                                              new Triplet("Initials", "Initials", DbType.String),
                                                                              new Triplet("Name", "Name", DbType.String),
                                                                              new Triplet("Password", "Password", DbType.String),
                                                                              new Triplet("CreateDate", "CreateDate", DbType.DateTime),
                                                                              new Triplet("Rights", "Rights", DbType.Int32)
                                                                             );
                    }


                    debugReference = "3";

                    /*Create trackin info if not extracted from the file*/
                    if (!NodeExistAndHasValue(node, "User/parentco_id"))
                    {
                        // Both branches add the element; an empty parentCo only means the
                        // element's text is empty.
                        if (!string.IsNullOrEmpty(parentCo))
                            AddElement(node.SelectSingleNode("User"), "parentco_id", parentCo, node.SelectSingleNode("User/CreateDate"));
                        else
                            AddElement(node.SelectSingleNode("User"), "parentco_id", "", node.SelectSingleNode("User/CreateDate"));
                    }

                    // clinic_id is placed directly after parentco_id, which the previous step
                    // guarantees exists.
                    if (!NodeExistAndHasValue(node, "User/clinic_id"))
                    {
                        if (!string.IsNullOrEmpty(clinicId))
                            AddElement(node.SelectSingleNode("User"), "clinic_id", clinicId, node.SelectSingleNode("User/parentco_id"));
                        else
                            AddElement(node.SelectSingleNode("User"), "clinic_id", "", node.SelectSingleNode("User/parentco_id"));
                    }

                    // always use the evderiaID from .config file not from the .scl/xml
                    if(!NodeExistAndHasValue(node.SelectSingleNode("User"), "SNNID"))
                        AddElement(node.SelectSingleNode("User"), "SNNID", evderiaId);
                    else
                        node.SelectSingleNode("User/SNNID").InnerText = evderiaId;

                    // userId comes from the User element's UserID. In the tracking case that text
                    // was just replaced with the database value.
                    int userId = int.Parse(node.SelectSingleNode("User/UserID").InnerText);

                    XmlNode current = null;
                    context.Clear();
                    context.Add(new Field("UserID", userId, DbType.Int32));


                    debugReference = "5";
                    // if user is the same sync user setup
                    if (userMatched)
                    {
                        debugReference = "4";
                        // The UserSetups container gets one placeholder entry with a Dummy child
                        // before any real rows. FillDBFromXmlFile's count(Dummy)=0 filter skips
                        // it.
                        current = AddElement(node, "UserSetups", null);
                        InsertIntoXml(cn, true, current, "UserSetup", "User Setup", context.ToArray(), new Triplet("UserID", "UserID", DbType.Int32),
                                                                                                        new Triplet("ModuleID", "ModuleID", DbType.Int32),
                                                                                                        new Triplet("SetupData", "SetupData", DbType.Binary)
                                                                                                      );
                    }

                    debugReference = "5";

                    // sync manufacturer setup (aNoah, dispensary)
                    current = AddElement(node, "ManufacturerSetups", null);
                    context.Clear();
                    InsertIntoXml(cn, true, current, "ManufacturerSetup", "ManufacturerSetup", context.ToArray(), new Triplet("ManufacturerID", "ManufacturerID", DbType.Int32),
                                                                                       new Triplet("Key", "Key", DbType.String),
                                                                                       new Triplet("SetupData", "SetupData", DbType.Binary));

                    debugReference = "6";

                    // client demographics
                    InsertIntoXml(cn, false, node, "Client", "Client", context.ToArray(), new Triplet("ClientID", "ClientID", DbType.Int32),
                                                                   new Triplet("ClientNo", "ClientNo", DbType.String),
                                                                   new Triplet("CreateDate", "CreateDate", DbType.DateTime),
                                                                   new Triplet("FirstName", "FirstName", DbType.String),
                                                                   new Triplet("MiddleName", "MiddleName", DbType.String),
                                                                   new Triplet("LastName", "LastName", DbType.String),
                                                                   new Triplet("Gender", "Sex", DbType.Int32),
                                                                   new Triplet("BirthDate", "BirthDate", DbType.DateTime),
                                                                   new Triplet("Address1", "Address1", DbType.String),
                                                                   new Triplet("Address2", "Address2", DbType.String),
                                                                   new Triplet("Province", "State", DbType.String),
                                                                   new Triplet("PostalCode", "Zip", DbType.String),
                                                                   new Triplet("City", "City", DbType.String),
                                                                   new Triplet("HomeTelephone", "PhoneHome", DbType.String),
                                                                   new Triplet("WorkTelephone", "PhoneWork", DbType.String),
                                                                   new Triplet("PhoneFax", "PhoneFax", DbType.String),
                                                                   new Triplet("Insurance1", "Alpha 1", DbType.String),
                                                                   new Triplet("Insurance2", "Alpha 2", DbType.String),
                                                                   new Triplet("Physician", "Alpha 3", DbType.String),
                                                                   new Triplet("Referral", "Alpha 4", DbType.String),
                                                                   new Triplet("CreatedBy", "Alpha 5", DbType.String),
                                                                   new Triplet("Comments", "Comments", DbType.String),
                                                                   new Triplet("PatientGuid", "PatientGuid", DbType.String)
                                                                  );
                    // Only the first Client element is used from here on. If the Client table is
                    // empty, there is no such element, and the next line throws into the outer
                    // catch.
                    XmlNode nodeClient = node.SelectSingleNode("Client");
                    clientId = int.Parse(nodeClient.SelectSingleNode("ClientID").InnerText);


                    debugReference = "7";

                    // ImportDemographics is inserted after CreatedBy as "1" or "0", or appended if
                    // there is no CreatedBy.
                    AddElement(node.SelectSingleNode("Client"), "ImportDemographics", ImportDemographics ? "1" : "0", node.SelectSingleNode("Client/CreatedBy"));


                    debugReference = "8";

                    // Client setup
                    current = AddElement(node, "ClientSetups", null);
                    context.Clear();
                    context.Add(new Field("ClientID", clientId, DbType.Int32));


                    debugReference = "9";

                    InsertIntoXml(cn, true, current, "ClientSetup", "Client Setup", context.ToArray(), new Triplet("ClientID", "ClientID", DbType.Int32),
                                                                                                       new Triplet("ModuleID", "ModuleID", DbType.Int32),
                                                                                                       new Triplet("SetupData", "SetupData", DbType.Binary)
                                                                                                      );

                    debugReference = "9.5";

                    // A new empty list means no WHERE clause, so every PatientIdentification row
                    // is exported. FillDBFromXmlFile writes all of them back with PatientID set to
                    // the imported client's ID.
                    context = new List<Field>();
                    current = AddElement(node, "PatientIdentifications", null);
                    InsertIntoXml(cn, true, current, "PatientIdentification", "PatientIdentification", context.ToArray(), new Triplet("PatientID", "PatientID", DbType.Int32),
                                                                                                                                       new Triplet("ManufacturerID", "ManufacturerID", DbType.Int32),
                                                                                                                                       new Triplet("Identification", "Identification", DbType.String)
                                                                                                                                      );

                    debugReference = "10";
                    // Sessions are nested under Client, not under the root, and are filtered to
                    // this client's ClientID.
                    current = AddElement(nodeClient, "Sessions", null);
                    context.Clear();
                    context.Add(new Field("ClientID", clientId, DbType.Int32));

                    debugReference = "11";
                    InsertIntoXml(cn, true, current, "Session", "Session", context.ToArray(), new Triplet("SessionID", "SessionID", DbType.Int32),
                                                                                               new Triplet("CreateDate", "CreateDate", DbType.DateTime)
                                                                                              );

                    // For each session append action data
                    XmlNodeList nodeAll = current.SelectNodes("Session[count(Dummy)=0]");

                    debugReference = "12";
                    // nodeAll was selected with count(Dummy)=0, so the placeholder Session is
                    // skipped and only real sessions get an Actions child.
                    foreach (XmlNode nodeSession in nodeAll)
                    {
                        int sessionId = int.Parse(nodeSession.SelectSingleNode("SessionID").InnerText);

                        current = AddElement(nodeSession, "Actions", null);
                        context.Clear();
                        context.Add(new Field("SessionID", sessionId, DbType.Int32));

                        debugReference = "13";
                        // Each session's actions are selected by SessionID. The DbType values in
                        // these triplets are not used by InsertIntoXml; formatting depends only on
                        // the runtime type of each column value.
                        InsertIntoXml(cn, true, current, "Action", "Action", context.ToArray(), new Triplet("ActionID", "ActionID", DbType.Int32),
                                                                                                 new Triplet("CreateDate", "CreateDate", DbType.DateTime),
                                                                                                 new Triplet("LastModifiedDate", "LastModifiedDate", DbType.DateTime2),
                                                                                                 new Triplet("ModuleID", "ModuleID", DbType.Int32),
                                                                                                 new Triplet("DevTypeCode", "DevTypeCode", DbType.Int16),
                                                                                                 new Triplet("DataTypeCode", "DataTypeCode", DbType.Int16),
                                                                                                 new Triplet("DataFmtCodeStd", "DataFmtCodeStd", DbType.Int16),
                                                                                                 new Triplet("DataFmtCodePriv", "DataFmtCodePriv", DbType.Int16),
                                                                                                 new Triplet("Description", "Description", DbType.String),
                                                                                                 new Triplet("PublicData", "PublicData", DbType.Binary),
                                                                                                 new Triplet("PrivateData", "PrivateData", DbType.Binary),
                                                                                                 new Triplet("Removed", "Removed", DbType.Boolean),
                                                                                                 new Triplet("Hidden", "Hidden", DbType.Boolean),
                                                                                                 new Triplet("Archived", "IsArchived", DbType.Boolean),
                                                                                                 new Triplet("ActionGroup", "ActionGroup", DbType.DateTime),
                                                                                                 new Triplet("OriginalActionID", "OriginalActionID", DbType.Int32),
                                                                                                 new Triplet("ActionGuid", "ActionGuid", DbType.String),
                                                                                                 new Triplet("ActionGroupGuid", "ActionGroupGuid", DbType.String)
                                                                                                );
                    }

                    // add references at the docuemnt level (after sessions)
                    debugReference = "14";
                    // References are exported for the whole database with no condition, at root
                    // level. FillDBFromXmlFile keeps only those whose two ActionIDs it has
                    // imported.
                    current = AddElement(node, "ActionReferences", null);

                    InsertIntoXml(cn, true, current, "ActionReference", "ActionReference", null, new Triplet("ActionID", "ActionID", DbType.Int32),
                                                                                              new Triplet("Reference", "Reference", DbType.Int32));

                    debugReference = "15";

                    try
                    {
                        // Dashboard export is best-effort. Any exception here is logged with the
                        // current debugReference and the file is still written. If the failure
                        // happens after the next AddElement, an empty DashBoards element remains.
                        ClientNoahDbLite db = new ClientNoahDbLite();
                        DashboardAlertSearchOptions options = new DashboardAlertSearchOptions()
                        {
                            Assignee = AlertAssignee.Any
                        };

                        // DashBoards sits under the Client element; FillDBFromXmlFile finds it
                        // with a descendant search.
                        current = AddElement(nodeClient, "DashBoards", null);

                        InsertDashboardsIntoXml(db.GetDashboardAlerts(options, Guid.Empty, null), current, "DashBoard");
                    }
                    catch (Exception exSave)
                    {
                        Log.Instance.LogException("CreateXmlFromDB - non fatal error saving dashboard data" + debugReference, exSave);
                    }
                }


                debugReference = "16";

                /*Correct filename when import file to trasnittion. Or when file has duplicted filename*/
                string fileNameXml;
                // clientId was parsed from the exported Client element, so only a ClientID of -1
                // falls back to the database file name.
                if (clientId != -1)
                {
                    if (_randomOutputFileName)
                    {
                        fileNameXml = Path.Combine(outputDir, string.Format("{0}_{1}.xml", clientId.ToString(),
                                                                                Guid.NewGuid().ToString().Replace("-", "_")));
                    }
                    else
                    {
                        fileNameXml = Path.Combine(outputDir, clientId.ToString() + ".xml");
                    }
                }
                else
                    fileNameXml = Path.Combine(outputDir, fileName + ".xml");

                // Any existing output file with the same name is replaced.
                if (File.Exists(fileNameXml))
                {
                    File.Delete(fileNameXml);
                }

                // The same-named file in the sync backup folder is deleted too. After that,
                // ExtractXmlFileFromSclFile's backup check for "<clientId>.xml" no longer finds an
                // older copy.
                string fileNameXmlBck = Path.Combine(Config.SyncServiceBackupFolderFullPath, Path.GetFileName(fileNameXml));
                if (File.Exists(fileNameXmlBck))
                {
                    File.Delete(fileNameXmlBck);
                }

                XmlWriterSettings settings = new XmlWriterSettings();
                // Newline characters that an XML reader would otherwise normalize are written as
                // character references, so line breaks in text values survive being read back.
                settings.NewLineHandling = NewLineHandling.Entitize;
                using (XmlWriter writer = XmlWriter.Create(fileNameXml, settings))
                {
                    xml1.Save(writer);
                    writer.Close();
                }

                return fileNameXml;
            }
            catch (Exception ex)
            {
                // The message box appears only when popups are allowed. In all cases the error is
                // logged and the working mdb (not the exported database) is copied to the logs
                // folder without a client prefix.
                if (!SilentMode)
                {
                    MessageBox.Show(string.Format(ValvaVex.BusinessSytem.LocalizedStringTable.Msg_ErrorClosingBRIVAVIK_Format, debugReference, ex.Message));
                }

                Log.Instance.Write("CreateXmlFromDB - debugReference:" + debugReference, ex);
                LogBrokenFile(tmpMdbName, 0);
                
                // With throwOnError set, the debugReference is folded into the new exception's
                // message and the original is kept as its inner exception.
                if (throwOnError)
                    throw new Exception(string.Format("ref: {0} - {1}", debugReference, ex.Message), ex);
                else
                    return "";
            }
        }

        /// <summary>
        /// return true if node exist and has value
        /// </summary>
        private bool NodeExistAndHasValue(XmlNode root, string xpath)
        {
            XmlNode node = root.SelectSingleNode(xpath);
            if (node == null) return false;
            return !string.IsNullOrEmpty(node.InnerXml);
        }

        /// <summary>
        /// Detected inconsistence file. Don't send to server but save for bugsID
        /// </summary>
        private void LogBrokenFile(string filePath, int clientID)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath))
                    return;

                //Save log file
                string destFolder = Path.Combine(Config.IxdaviaFolderFullPath, "Logs");
                // "hh" is the 12-hour clock. At 14:05:09 the time part reads 020509, the same as
                // at 02:05:09, and such a name collision makes the copy throw and be ignored.
                string destFileName = DateTime.Now.ToString("ddMMyyyyhhmmss") + Path.GetFileName(filePath);
                // A positive id is added as a prefix, so client 42 produces "42-" followed by the
                // timestamped name.
                if (clientID > 0)
                    destFileName = clientID.ToString() + "-" + destFileName;

                string destFullPath = Path.Combine(destFolder, destFileName);
                File.Copy(filePath, destFullPath);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Extract XML data from SCL archive file to DB. This includes synchronization case.
        /// </summary>
        public int FillDBFromXmlFile()
        {
            int clientId = -1;

            // at declaration in case of premature exit
            string tmpFileName = null;
            try
            {
                Dictionary<int, int> niRefs = new Dictionary<int, int>();

                string folderPath = Config.EvderiaFolderFullPath;
                tmpFileName = Path.Combine(folderPath, XML_FILE_NAME);
                // The blank template is copied over the working mdb next. Any earlier content is
                // therefore discarded even if a later step fails.
                string tmpEmptyFileName = Path.Combine(folderPath, MDB_EMPTY_FILE_NAME);
                string tmpMdbFileName = Path.Combine(folderPath, MDB_FILE_NAME);

                /* Restore Database to Original */
                File.Copy(tmpEmptyFileName, tmpMdbFileName, true);

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(tmpFileName);
                XmlNode element = null;
                List<Field> context = new List<Field>();

                // Open DB
                using (OleDbConnection cn = new OleDbConnection(Config.MdbConnectionString))
                {
                    cn.Open();

                    int userId;
                    element = xmlDoc.DocumentElement.SelectSingleNode("User");
                    // The User element must exist and hold a numeric UserID, or int.Parse throws.
                    // This ID is written explicitly through context, not through the triplets.
                    userId = int.Parse(element.SelectSingleNode("UserID").InnerText);
                    context.Clear();
                    context.Add(new Field("UserID", userId, DbType.Int32));
                    InsertIntoDB(cn, element, "[User]", context, new Triplet("Initials", "Initials", DbType.String, 3),
                                                          new Triplet("Name", "Name", DbType.String, 30),
                                                          new Triplet("Password", "Password", DbType.String, 20),
                                                          new Triplet("CreateDate", "CreateDate", DbType.DateTime),
                                                          new Triplet("Rights", "Rights", DbType.Int32)
                                                         );

                    // Placeholder rows carrying a Dummy child are skipped. Every real setup is
                    // inserted with the UserID from context.
                    XmlNodeList nodeAll = xmlDoc.SelectNodes("//UserSetups/UserSetup[count(Dummy)=0]");
                    foreach (XmlNode nodeUserSetup in nodeAll)
                    {
                        InsertIntoDB(cn, nodeUserSetup, "[User Setup]", context, new Triplet("ModuleID", "ModuleID", DbType.Int32),
                                                                                 new Triplet("SetupData", "SetupData", DbType.Binary)
                                     
                        );
                    }

                    // context still holds the UserID, so the Client row also gets a UserID column.
                    // ClientID is taken from the XML rather than generated, and most strings are
                    // cut to 255 characters.
                    element = xmlDoc.DocumentElement.SelectSingleNode("Client");
                    InsertIntoDB(cn, element, "[Client]", context, new Triplet("ClientID", "ClientID", DbType.Int32),
                                                                   new Triplet("ClientNo", "ClientNo", DbType.String, 255),
                                                                   new Triplet("CreateDate", "CreateDate", DbType.DateTime),
                                                                   new Triplet("FirstName", "FirstName", DbType.String, 255),
                                                                   new Triplet("MiddleName", "MiddleName", DbType.String, 255),
                                                                   new Triplet("LastName", "LastName", DbType.String, 255),
                                                                   new Triplet("Gender", "Sex", DbType.Int32),
                                                                   new Triplet("BirthDate", "BirthDate", DbType.DateTime),
                                                                   new Triplet("Address1", "Address1", DbType.String, 255),
                                                                   new Triplet("Address2", "Address2", DbType.String, 255),
                                                                   new Triplet("Province", "State", DbType.String, 255),
                                                                   new Triplet("PostalCode", "Zip", DbType.String, 255),
                                                                   new Triplet("City", "City", DbType.String, 255),
                                                                   new Triplet("HomeTelephone", "PhoneHome", DbType.String, 255),       
                                                                   new Triplet("WorkTelephone", "PhoneWork", DbType.String, 255),
                                                                   new Triplet("PhoneFax", "PhoneFax", DbType.String, 255),
                                                                   new Triplet("Insurance1", "Alpha 1", DbType.String, 255),
                                                                   new Triplet("Insurance2", "Alpha 2", DbType.String, 255),
                                                                   new Triplet("Physician", "Alpha 3", DbType.String, 255),
                                                                   new Triplet("Referral", "Alpha 4", DbType.String, 255),
                                                                   new Triplet("CreatedBy", "Alpha 5", DbType.String),
                                                                   new Triplet("Comments", "Comments", DbType.String),
                                                                   new Triplet("PatientGuid", "PatientGuid", DbType.String)
                                                                  );
                    clientId = int.Parse(element.SelectSingleNode("ClientID").InnerText);

                    context.Clear();
                    context.Add(new Field("ClientID", clientId, DbType.Int32));

                    // Client setups are written with the imported ClientID taken from context.
                    nodeAll = xmlDoc.DocumentElement.SelectNodes("//ClientSetups/ClientSetup[count(Dummy)=0]");
                    foreach (XmlNode nodeClSetup in nodeAll)
                    {
                        InsertIntoDB(cn, nodeClSetup, "[Client Setup]", context, new Triplet("ModuleID", "ModuleID", DbType.Int32),
                                                                                 new Triplet("SetupData", "SetupData", DbType.Binary)
                                    );
                    }

                    context.Clear();
                    // Every identification row is written with PatientID set to this client,
                    // whatever PatientID it was exported with.
                    context.Add(new Field("PatientID", clientId, DbType.Int32));

                    XmlNodeList nodePatIdents = xmlDoc.DocumentElement.SelectNodes("//PatientIdentifications/PatientIdentification[count(Dummy)=0]");
                    foreach (XmlNode patIdent in nodePatIdents)
                    {
                        InsertIntoDB(cn, patIdent, "[PatientIdentification]", context, new Triplet("ManufacturerID", "ManufacturerID", DbType.Int32),
                                                                                      new Triplet("Identification", "Identification", DbType.String, 255)
                                        );
                    }

                    // Manufacturer setups get no context column; all their values come from the
                    // XML.
                    XmlNodeList nodeMfrAll = xmlDoc.SelectNodes("//ManufacturerSetups/ManufacturerSetup[count(Dummy)=0]");
                    context.Clear();
                    foreach (XmlNode xNode in nodeMfrAll)
                    {
                        InsertIntoDB(cn, xNode, "[ManufacturerSetup]", context, new Triplet("ManufacturerID", "ManufacturerID", DbType.Int32),
                                                                                    new Triplet("Key", "Key", DbType.String),
                                                                                    new Triplet("SetupData", "SetupData", DbType.Binary)
                                    );
                    }

                    // Sessions are inserted without a SessionID. The new ID is read back with
                    // GetMaxOf, which relies on the new row having the largest SessionID in the
                    // table.
                    nodeAll = xmlDoc.DocumentElement.SelectNodes("//Sessions/Session[count(Dummy)=0]");
                    foreach (XmlNode nodeSession in nodeAll)
                    {
                        context.Clear();
                        context.Add(new Field("ClientID", clientId, DbType.Int32));

                        InsertIntoDB(cn, nodeSession, "[Session]", context, new Triplet("CreateDate", "CreateDate", DbType.DateTime));

                        int sessionId = GetMaxOf("Session", "SessionID", cn);

                        context.Clear();
                        // Actions get the importing user and the new SessionID. The old SessionID
                        // never reaches the database.
                        context.Add(new Field("UserID", userId, DbType.Int32));
                        context.Add(new Field("SessionID", sessionId, DbType.Int32));

                        // Each session's actions are inserted in order of their exported ActionID
                        // number, so an original (a lower ID) is inserted before the actions that
                        // name it, and the OriginalActionID remap below finds it.
                        foreach (XmlNode node in from XmlNode n in nodeSession.SelectNodes("Actions/Action[count(Dummy)=0]")
                                                 let actionId = int.Parse(n.SelectSingleNode("ActionID").InnerText)
                                                 orderby actionId
                                                 select n)
                        {
                            // oActId stays 0 when OriginalActionID is absent, empty or not
                            // numeric.
                            int oActId = 0;
                            string sId = node.SelectSingleNode("OriginalActionID") != null ?
                                node.SelectSingleNode("OriginalActionID").InnerText : "";
                            int.TryParse(sId, out oActId);

                            int aid = 0;
                            // OriginalActionID is carried through context rather than the triplet
                            // list, so it holds the new ActionID of the original and not the
                            // exported one. An action without a known original gets none.
                            if (niRefs.ContainsKey(oActId))
                            {
                                aid = niRefs[oActId];
                                // context is reused for every action in the session, so a previous
                                // action's OriginalActionID would otherwise carry over. The Find
                                // updates it in place, and the RemoveAll in the else branch clears
                                // it.
                                Field f = context.Find((f1) => { return f1.Name == "OriginalActionID"; });
                                if (f != null)
                                {
                                    f.Value = aid;
                                }
                                else
                                {
                                    context.Add(new Field("OriginalActionID", aid, DbType.Int32));
                                }
                            }
                            else
                                context.RemoveAll((f1) => { return f1.Name == "OriginalActionID"; });
                            // ActionID is not listed, so the database assigns it. Description is
                            // cut to 64 characters. LastModifiedDate is read as DateTime here,
                            // because InsertIntoDB handles only Binary, String, Boolean, Int16,
                            // Int32 and DateTime.
                            InsertIntoDB(cn, node, "[Action]", context,
                                                                    new Triplet("CreateDate", "CreateDate", System.Data.DbType.DateTime),
                                                                    new Triplet("LastModifiedDate", "LastModifiedDate", System.Data.DbType.DateTime),
                                                                    new Triplet("ModuleID", "ModuleID", System.Data.DbType.Int32),
                                                                    new Triplet("DevTypeCode", "DevTypeCode", System.Data.DbType.Int16),
                                                                    new Triplet("DataTypeCode", "DataTypeCode", System.Data.DbType.Int16),
                                                                    new Triplet("DataFmtCodeStd", "DataFmtCodeStd", System.Data.DbType.Int16),
                                                                    new Triplet("DataFmtCodePriv", "DataFmtCodePriv", System.Data.DbType.Int16),
                                                                    new Triplet("Description", "Description", System.Data.DbType.String, 64),
                                                                    new Triplet("PublicData", "PublicData", System.Data.DbType.Binary),
                                                                    new Triplet("PrivateData", "PrivateData", System.Data.DbType.Binary),
                                                                    new Triplet("Removed", "Removed", System.Data.DbType.Boolean),
                                                                    new Triplet("Hidden", "Hidden", System.Data.DbType.Boolean),
                                                                    new Triplet("Archived", "IsArchived", System.Data.DbType.Boolean),
                                                                    new Triplet("ActionGroup", "ActionGroup", System.Data.DbType.DateTime),
                                                                    new Triplet("ActionGuid", "ActionGuid", System.Data.DbType.String),
                                                                    new Triplet("ActionGroupGuid", "ActionGroupGuid", System.Data.DbType.String)
                                                                    );

                            // Like sessions, the new ActionID is taken as the largest in the
                            // table.
                            int newActionID = GetMaxOf("Action", "ActionID", cn);
                            int refID = int.Parse(node.SelectSingleNode("ActionID").InnerText);
                            // niRefs spans all sessions, so references and originals across
                            // sessions resolve. A duplicate exported ActionID makes Add throw, and
                            // the whole load fails with -1.
                            niRefs.Add(refID, newActionID);
                        }

                    }

                    // Workaround to associate references after all actions inserted
                    nodeAll = xmlDoc.DocumentElement.SelectNodes("//ActionReferences/ActionReference[count(Dummy)=0]");
                    // Both ends are remapped through niRefs. With niRefs {8→101, 10→103}, the
                    // exported pair ActionID 10 and Reference 8 is inserted as 103 and 101. Pairs
                    // with an unknown end are dropped silently.
                    foreach (XmlNode reference in nodeAll)
                    {
                        int actionID = int.Parse(reference.SelectSingleNode("ActionID").InnerText);
                        int refID = int.Parse(reference.SelectSingleNode("Reference").InnerText);

                        if (niRefs.ContainsKey(actionID) && niRefs.ContainsKey(refID))
                        {
                            context.Clear();
                            context.Add(new Field("ActionID", niRefs[actionID], DbType.Int32));
                            context.Add(new Field("Reference", niRefs[refID], DbType.Int32));
                            // No triplets are passed, so the insert columns come only from
                            // context.
                            InsertIntoDB(cn, reference, "ActionReference", context);
                        }
                    }

                    // No Dummy filter is needed here, because InsertDashboardsIntoXml writes no
                    // placeholder rows. Alerts are saved through ClientNoahDbLite, not through cn.
                    XmlNodeList dashBoards = xmlDoc.DocumentElement.SelectNodes("//DashBoards/DashBoard");

                    ClientNoahDbLite db = new ClientNoahDbLite();

                    foreach (XmlNode node in dashBoards)
                    {
                        #region Read Dashboard from XML
                        DashboardAlert alert = new DashboardAlert();

                        // These element names and forms mirror InsertDashboardsIntoXml. Dates come
                        // from AddElement's DateTime branch, GUIDs from ToString, and text values
                        // are unescaped here after EscapeXML on export.
                        alert.LastModifiedUtc = DateTime.Parse(node.SelectSingleNode("LastModifiedUtc").InnerText);
                        alert.ReceivedUtc = DateTime.Parse(node.SelectSingleNode("ReceivedUtc").InnerText);
                        alert.AppModuleID = int.Parse(node.SelectSingleNode("AppModuleId").InnerText);
                        alert.IconUrl = Util.UnescapeXML(node.SelectSingleNode("IconUrl").InnerText);
                        alert.AlertGUID = Guid.Parse(node.SelectSingleNode("Guid").InnerText);
                        alert.ModuleParameter = Util.UnescapeXML(node.SelectSingleNode("ModuleParameter").InnerText);
                        alert.ModuleID = int.Parse(node.SelectSingleNode("ModuleId").InnerText);
                        alert.Url = Util.UnescapeXML(node.SelectSingleNode("Url").InnerText);
                        // Empty elements, which InsertDashboardsIntoXml writes for null values,
                        // become null here.
                        alert.ActionID = string.IsNullOrEmpty(node.SelectSingleNode("ActionId").InnerText) ? (int?)null : int.Parse(node.SelectSingleNode("ActionId").InnerText);
                        alert.PatientGUID = Guid.Parse(node.SelectSingleNode("PatientGuid").InnerText);
                        alert.Description = Util.UnescapeXML(node.SelectSingleNode("Description").InnerText);
                        alert.Category = Util.UnescapeXML(node.SelectSingleNode("Category").InnerText);
                        alert.NotificationActionID = string.IsNullOrEmpty(node.SelectSingleNode("NotificationActionId").InnerText) ? (int?)null : int.Parse(node.SelectSingleNode("NotificationActionId").InnerText);
                        alert.AssigneeUserID = string.IsNullOrEmpty(node.SelectSingleNode("AssigneeUserId").InnerText) ? (int?)null : int.Parse(node.SelectSingleNode("AssigneeUserId").InnerText);
                        // Only "T" counts as read; "F" or anything else gives false.
                        alert.IsRead = (node.SelectSingleNode("IsRead").InnerText == "T");

                        alert.Group = string.IsNullOrEmpty(node.SelectSingleNode("Group").InnerText) ? (Guid?)null : Guid.Parse(node.SelectSingleNode("Group").InnerText);

                        // An empty Priority element falls back to Priority.Low; otherwise the
                        // integer is cast to the enum.
                        alert.Priority = !string.IsNullOrEmpty(node.SelectSingleNode("Priority").InnerText) ? (Priority)(int.Parse(node.SelectSingleNode("Priority").InnerText)) : Priority.Low;
                        #endregion

                        db.CreateDashboardAlert(alert, null);
                    }

                    cn.Close();
                }

                // Returned only after every step, including dashboards, has succeeded.
                return clientId;
            }
            catch (Exception ex)
            {
                 // The working XML, not the mdb, is saved to the logs folder. It gets a client
                 // prefix only if the failure came after the ClientID was parsed.
                 LogBrokenFile(tmpFileName, clientId);
                 Log.Instance.Write("FillDBFromXmlFile", ex);
            }

            return -1;
        }

        /// <summary>
        /// Get max value of field for the given table
        /// </summary>
        private int GetMaxOf(string table, string field, OleDbConnection cn)
        {
            using (OleDbCommand cm = cn.CreateCommand())
            {
                StringBuilder sb = new StringBuilder(256);
                sb.Append("select top 1 [");
                sb.Append(field);
                sb.Append("] from [");
                sb.Append(table);
                sb.Append("] order by [");
                sb.Append(field);
                sb.Append("] desc");
                cm.CommandType = CommandType.Text;
                cm.CommandText = sb.ToString();

                using (OleDbDataReader reader = cm.ExecuteReader())
                {
                    if (reader.Read())
                        return reader.GetInt32(0);
                    else
                        return 0;
                }
            }
 
        }

        private void InsertIntoDB(OleDbConnection cn, XmlNode node, string table, List<Field> context, params Triplet[] list)
        {
            try
            {
                StringBuilder sb = new StringBuilder(2 * 1024);
                StringBuilder sbvals = new StringBuilder(2 * 1024);

                sb.Append("insert into ");
                sb.Append(table);
                sb.Append(" (");

                using (OleDbCommand cm = cn.CreateCommand())
                {
                    // Despite its name, first becomes true once any column has been written, and
                    // from then on a comma is placed before each later one.
                    bool first = false;

                    // write context first
                    foreach (Field f in context)
                    {
                        if (first)
                            sb.Append(",[");
                        else
                        {
                            sb.Append('[');
                            first = true;
                        }

                        sb.Append(f.Name);
                        sb.Append(']');

                        // Parameters are added while the column list is built, so their order
                        // matches the placeholders written in the values loop.
                        AddParameter(cm, f.Name, f.Value, f.Type);
                    }

                    // write node part
                    foreach (Triplet t in list)
                    {
                        if (first)
                            sb.Append(",[");
                        else
                        {
                            sb.Append('[');
                            first = true;
                        }

                        sb.Append(t.Field);
                        sb.Append(']');

                        string text = string.Empty;
                        // A missing element gives empty text. When several elements match, the
                        // first is used.
                        if (node.SelectNodes(t.Element).Count != 0)
                            text = node.SelectSingleNode(t.Element).InnerText;

                        switch (t.Type)
                        {
                            case DbType.Binary:
                                {
                                    // Export writes byte arrays as Base64, so they are decoded
                                    // here. Empty text becomes DBNull. Text that is not valid
                                    // Base64 throws, and the outer catch wraps it.
                                    byte[] block = (string.IsNullOrEmpty(text)) ? null : Convert.FromBase64String(text);
                                    if (block != null)
                                        AddParameter(cm, t.Field, block, DbType.Binary);
                                    else
                                        AddParameter(cm, t.Field, DBNull.Value, DbType.Binary);
                                    break;
                                }
                            case DbType.String:
                                {
                                    
                                    // Empty text is stored as an empty string, not NULL. Other
                                    // text is unescaped and then cut by Left, so "abcdef" with
                                    // length 3 becomes "abc".
                                    if (string.IsNullOrEmpty(text))
                                        AddParameter(cm, t.Field, string.Empty, DbType.String);
                                    else
                                    {
                                        text = Util.UnescapeXML(text);
                                        if (t.Length != -1)
                                            AddParameter(cm, t.Field, Left(text, t.Length), DbType.String);
                                        else
                                            AddParameter(cm, t.Field, text, DbType.String);
                                    }
                                    break;
                                }
                            case DbType.Boolean:
                                {
                                    // Empty text gives a DBNull parameter; other text goes through
                                    // ToBool.
                                    if (string.IsNullOrEmpty(text))
                                        AddParameter(cm, t.Field, DBNull.Value, DbType.Date);
                                    else
                                        AddParameter(cm, t.Field, ToBool(text), DbType.Boolean);
                                    break;
                                }
                            case DbType.Int16:
                                {
                                    // Empty text gives DBNull. Otherwise short.Parse throws on
                                    // anything outside -32768..32767 or not numeric.
                                    if (string.IsNullOrEmpty(text))
                                        AddParameter(cm, t.Field, DBNull.Value, DbType.Date);
                                    else
                                        AddParameter(cm, t.Field, short.Parse(text), DbType.Int16);
                                    break;
                                }
                            case DbType.Int32:
                                {
                                    // Empty text gives DBNull; otherwise int.Parse requires a
                                    // plain integer.
                                    if (string.IsNullOrEmpty(text))
                                        AddParameter(cm, t.Field, DBNull.Value, DbType.Date);
                                    else
                                        AddParameter(cm, t.Field, int.Parse(text), DbType.Int32);
                                    break;
                                }
                            case DbType.DateTime:
                                {
                                    if (string.IsNullOrEmpty(text))
                                        AddParameter(cm, t.Field, DBNull.Value, DbType.Date);
                                    else
                                    {
                                        // Text starting with "0", such as the "0000-00-00"
                                        // AddElement writes for unknown dates, is stored as this
                                        // base date. All other text must match "yyyy-MM-dd
                                        // HH:mm:ss" exactly, apart from surrounding whitespace.
                                        DateTime dt = new DateTime(1899, 12, 30, 0, 0, 0);
                                        if (!text.StartsWith("0"))
                                            dt = DateTime.ParseExact(text, "yyyy-MM-dd HH:mm:ss",
                                                     new CultureInfo("EN-us", false), DateTimeStyles.AllowWhiteSpaces);
                                        AddParameter(cm, t.Field, dt, DbType.DateTime);
                                    }
                                    break;
                                }
                            default:
                                // Any other DbType is rejected with FormatException, so a new
                                // column type needs a case here.
                                throw new FormatException();
                        }
                    }

                    // first is reset so the values list starts without a comma.
                    sb.Append(") values (");

                    first = false;

                    // write context part
                    foreach (Field f in context)
                    {
                        if (first)
                            sb.Append(",[@");
                        else
                        {
                            sb.Append("[@");
                            first = true;
                        }

                        sb.Append(f.Name);
                        sb.Append(']');
                    }

                    // write node part
                    foreach (Triplet t in list)
                    {
                        if (first)
                            sb.Append(",[@");
                        else
                        {
                            sb.Append("[@");
                            first = true;
                        }

                        sb.Append(t.Field);
                        sb.Append(']');
                    }

                    sb.Append(")");
                    cm.CommandType = CommandType.Text;
                    cm.CommandText = sb.ToString();
                    cm.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The failing node's OuterXml is put in the message. Nested failures in
                // FillDBFromXmlFile end up in its catch, which logs this text.
                throw new Exception("Error InsertIntoDB, failing node: " + node.OuterXml, ex);
            }
        }

        /// <summary>
        /// A single character counts as true only when it is "t", "T" or "1"; any other single
        /// character is false. Longer text goes to Convert.ToBoolean, which accepts "True" or
        /// "False" in any case and throws otherwise. Booleans exported by AddElement arrive as
        /// "True" or "False".
        /// </summary>
        private bool ToBool(string str)
        {
            bool result = true;

            if (str.Length == 1)
                result = str.ToLower() == "t" || str.ToLower() == "1"; // this is for access, accepts 't' or 1=true
            else
                result = Convert.ToBoolean(str);

            return result;
        }

        /// <summary>
        /// Text shorter than or equal to length comes back whole. Longer text is cut, so
        /// Left("abcdef", 3) returns "abc".
        /// </summary>
        private string Left(string value, int length)
        {
            if (value.Length < length)
                return value;
            return value.Substring(0, length);
        }

        /// <summary>
        /// Maps an XML element name to a database column with a DbType. Length is -1 for no limit
        /// and is applied only to String columns on import; the export side uses only Element and
        /// Field.
        /// </summary>
        private class Triplet
        {
            public string Element;
            public string Field;
            public DbType Type;
            public int Length;

            public Triplet(string element, string field, DbType type)
            {
                this.Element = element;
                this.Field = field;
                this.Type = type;
                this.Length = -1;
            }

            public Triplet(string element, string field, DbType type, int length)
            {
                this.Element = element;
                this.Field = field;
                this.Type = type;
                this.Length = length;
            }
        }

        /// <summary>
        /// A fixed column value. On import it is written as an extra insert column; on export it
        /// becomes a WHERE equality. Value is mutable so FillDBFromXmlFile can update
        /// OriginalActionID in place.
        /// </summary>
        private class Field
        {
            public string Name;
            public object Value;
            public DbType Type;

            public Field(string name, object value, DbType type)
            {
                this.Name = name;
                this.Value = value;
                this.Type = type;
            }
        }

        /// <summary>
        /// Size is set from the actual length for non-null byte arrays and strings; an empty string
        /// gets size 0. DBNull and other values leave Size unset.
        /// </summary>
        private void AddParameter(OleDbCommand cm, string name, object value, DbType type)
        {
            OleDbParameter p = new OleDbParameter(name, value);
            p.DbType = type;
            // OleDb does like this, possibly due to OleDb bug with OleDbParameters
            // whenever you provide a DbType, always set parameter size as well
            if (type == DbType.Binary)
            {
                byte[] bvalue = value as byte[];
                if (bvalue != null)
                    p.Size = bvalue.Length;
            }

            if (type == DbType.String)
            {
                string svalue = value as string;
                if (svalue != null)
                    p.Size = svalue.Length;
            }

            cm.Parameters.Add(p);
        }


        // Xml-DB Helper methods


        XmlNode AddElement(XmlNode parent, string name, object value)
        {
            // Appends the new element as parent's last child.
            return AddElement(parent, name, value, null);
        }


        /// <summary>
        /// Add element
        /// </summary>
        XmlNode AddElement(XmlNode parent, string name, object value, XmlNode insertAfterThis)
        {
            // The element is created in the parent's own document. insertAfterThis must be a child
            // of parent, or InsertAfter throws.
            XmlNode add = parent.OwnerDocument.CreateElement(name);

            if (insertAfterThis == null)
                parent.AppendChild(add);
            else parent.InsertAfter(add, insertAfterThis);

            // if value is null, the data will be absent

            if (value is byte[])
            {
                // byte[] values become Base64, which InsertIntoDB decodes. Other non-null values
                // use ToString, have non-printable characters replaced by "?", and are escaped
                // with Util.EscapeXML; InsertIntoDB undoes the escaping with Util.UnescapeXML. A
                // bool thus becomes "True" or "False". A null value leaves an empty element.
                add.InnerText = Convert.ToBase64String(value as byte[]);
            }
            else if (value is DateTime)
            {
                // Year 9999 (see ReadDemographicsFromLegacyXML) and the Access zero date that
                // InsertIntoDB stores for "0000-00-00" are the "unknown date" markers. Both are
                // written as "0000-00-00".
                if (((DateTime)value).Year == 9999 || (DateTime)value == new DateTime(1899, 12, 30))
                {
                    add.InnerText = "0000-00-00";
                }
                else
                {
                    // Written in 24-hour form, so 2:05:09 PM becomes "14:05:09" after the date.
                    // This matches the exact pattern InsertIntoDB parses.
                    add.InnerText = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
            else if (value != null)
                add.InnerText = Util.EscapeXML(Util.ReplaceNonPrintableChars(value.ToString(), "?"));

            return add;
        }

        /// <summary>
        /// Run SQL command and store the resulting rs to an XML tree
        /// </summary>
        void InsertIntoXml(OleDbConnection cn, bool addDummy, XmlNode parent, string element, string table, Field[] condition, params Triplet[] list)
        {
            StringBuilder sb = new StringBuilder(1024);
            sb.Append("select ");

            bool first = false;

            using (OleDbCommand cm = cn.CreateCommand())
            {
                // build the SQL command first
                foreach (Triplet t in list)
                {
                    if (first)
                        sb.Append(",[");
                    else
                    {
                        sb.Append('[');
                        first = true;
                    }

                    sb.Append(t.Field);
                    sb.Append(']');
                }

                sb.Append(" from [");
                sb.Append(table);
                sb.Append(']');

                if (condition != null && condition.Length != 0)
                {
                    first = false;
                    sb.Append(" where ");

                    foreach (Field f in condition)
                    {
                        if (first)
                            sb.Append(" and [");
                        else
                        {
                            sb.Append('[');
                            first = true;
                        }

                        sb.Append(f.Name);
                        sb.Append("] = [@");
                        sb.Append(f.Name);
                        sb.Append(']');

                        AddParameter(cm, f.Name, f.Value, f.Type);
                    }
                }

                cm.CommandType = CommandType.Text;
                cm.CommandText = sb.ToString();
                using (OleDbDataReader rs = cm.ExecuteReader())
                {
                    if (addDummy)
                    {
                        // When addDummy is set, the placeholder is written even if the query
                        // returns no rows. Importers skip it with count(Dummy)=0.
                        XmlNode nodeDummy = AddElement(parent, element, null);
                        AddElement(nodeDummy, "Dummy", 1);
                    }

                    if (rs.Read())
                    {
                        // move over records writing to the xml structure
                        do
                        {
                            XmlNode nodeResult = AddElement(parent, element, null);
                            foreach (Triplet t in list)
                            {
                                // Columns are looked up by name. The runtime type of the value
                                // (byte[], DateTime, other) decides how AddElement formats it.
                                object value = rs[t.Field];
                                if (value != null && value != DBNull.Value)
                                {
                                         AddElement(nodeResult, t.Element, value);   
                                }
                                else
                                {
                                        // A NULL column becomes an empty element. InsertIntoDB
                                        // reads that back as DBNull, or as an empty string for
                                        // String columns.
                                        AddElement(nodeResult, t.Element, string.Empty);
                                }
                            }
                        } while (rs.Read());
                    }
                    rs.Close();
                }
            }
        }

        /// <summary>
        /// Dashboard fields are written with the same element names and value forms
        /// FillDBFromXmlFile reads back. Null ints and Group become empty elements, and IsRead is
        /// written "T" or "F".
        /// </summary>
        private void InsertDashboardsIntoXml(DashboardAlert[] alerts, XmlNode parent, string element)
        {
            foreach (DashboardAlert alert in alerts)
            {
                XmlNode nodeResult = AddElement(parent, element, null);

                // DateTime values go through AddElement's date branch, so a year-9999 value would
                // be written as "0000-00-00".
                AddElement(nodeResult, "LastModifiedUtc", alert.LastModifiedUtc);
                AddElement(nodeResult, "ReceivedUtc", alert.ReceivedUtc);
                AddElement(nodeResult, "AppModuleId", alert.AppModuleID);
                AddElement(nodeResult, "Guid", alert.AlertGUID);
                AddElement(nodeResult, "IconUrl", alert.IconUrl);
                AddElement(nodeResult, "ModuleParameter", alert.ModuleParameter);
                AddElement(nodeResult, "ModuleId", alert.ModuleID);
                AddElement(nodeResult, "Url", alert.Url);
                // A null ActionID reaches AddElement as null, leaving an empty element.
                AddElement(nodeResult, "ActionId", alert.ActionID);
                AddElement(nodeResult, "PatientGuid", alert.PatientGUID);
                AddElement(nodeResult, "Description", alert.Description);
                AddElement(nodeResult, "Category", alert.Category);
                AddElement(nodeResult, "NotificationActionId", alert.NotificationActionID);
                AddElement(nodeResult, "AssigneeUserId", alert.AssigneeUserID);
                // "T" is the only text FillDBFromXmlFile reads as true.
                AddElement(nodeResult, "IsRead", alert.IsRead ? "T" : "F");
                AddElement(nodeResult, "Group", alert.Group);
                // Written as the enum's integer value; the importer casts it back.
                AddElement(nodeResult, "Priority", (int)alert.Priority);
            }
        }

        /// <summary>
        /// Updates one Client row with positional ? placeholders. The parameter array must stay in
        /// the same order as the placeholders in the SQL, and the "?Name" labels are only labels.
        /// Failures are logged here and rethrown, so ExtractXmlFileFromSclFile logs them again and
        /// returns 0.
        /// </summary>
        private void LoadDemographicsIntoDB(OleDbConnection cn, string fn, string ln, string mn,
                                            int gender, DateTime dob, string add1, string add2,
                                            string st, string zip, string city, string ph, string pw,
                                            string ins1, string ins2, string phi, string rfr, int clientNo)
        {
            try
            {
                // The spaced column names Alpha 1 to Alpha 4 need brackets. The WHERE uses the
                // legacy ClientNo passed in as clientNo.
                string sql = "Update [Client] set FirstName=? , LastName=?,MiddleName= ?,Sex= ?,BirthDate= ?,Address1=?,Address2= ?,State= ?,Zip= ?,City= ?,PhoneHome= ?,PhoneWork= ?, [Alpha 1]= ?, [Alpha 2]= ? , [Alpha 3]= ? , [Alpha 4]= ? where ClientID=?";

                OleDbParameter[] param = 
                {
                    MDBUtil.GetParameter("?FirstName", fn, DbType.String),
                    MDBUtil.GetParameter("?LastName", ln, DbType.String),
                    MDBUtil.GetParameter("?MiddleName", mn, DbType.String),
                    MDBUtil.GetParameter("?Sex", gender, DbType.Int16),
                    MDBUtil.GetParameter("?BirthDate", dob, DbType.Date),
                    MDBUtil.GetParameter("?Address1", add1, DbType.String),
                    MDBUtil.GetParameter("?Address2", add2, DbType.String),
                    MDBUtil.GetParameter("?State", st, DbType.String),
                    MDBUtil.GetParameter("?Zip", zip, DbType.String),
                    MDBUtil.GetParameter("?City", city, DbType.String),
                    MDBUtil.GetParameter("?PhoneHome", ph, DbType.String),
                    MDBUtil.GetParameter("?PhoneWork", pw, DbType.String),
                    MDBUtil.GetParameter("?Alpha1", ins1, DbType.String),
                    MDBUtil.GetParameter("?Alpha2", ins2, DbType.String),
                    MDBUtil.GetParameter("?Alpha3", phi, DbType.String),
                    MDBUtil.GetParameter("?Alpha4", rfr, DbType.String),
                    MDBUtil.GetParameter("?ClientID", clientNo, DbType.Int32)
                };

                string connectionString = Config.MdbConnectionString;

                // Runs on the caller's open connection, which ReadDemographicsFromLegacyXML closes
                // afterwards.
                MDBUtil.ExecuteNonQuery(sql, cn, param);
            }
            catch (Exception ex)
            {
                Log.Instance.Write("LoadDemographicsIntoDB", ex);
                throw ex;
            }
        }
    }
}
