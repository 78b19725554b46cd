/*
 * Maps and unmaps Windows network drives through the mpr.dll WNet functions. A single lazily
 * created instance reads the drive definitions through XMLReader when it is constructed. MapDrive
 * looks up a drive's NetworkInfoProperties entry and hands its share path and credentials to
 * WNetAddConnection, which can first drop an existing mapping through WNetCancelConnection. The
 * logger setter must be called before any of these methods, because each of them uses the log
 * field.
 */
using log4net;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;

namespace   PRIVEVEX.Noah.CommonUtil   // NOTE: Assembly is "CommonUtil" because Networkhelper.cs is separated from Common.cs
{
    public class NetworkHelper
    {

        /// <summary>
        /// Marshaled by reference to WNetAddConnection2A, so the field order and sequential layout
        /// must stay as the native NETRESOURCE structure expects. Strings are marshaled as ANSI
        /// because of the import's CharSet.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct NetResource
        {
            public int Scope;
            public int Type;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }
        
        /// <summary>
        /// Defines the object.
        /// </summary>
        private static NetworkHelper m_object;

        private log4net.ILog log;

        #region WinAPIs and constants

        /// <summary>
        /// Returns zero on success or a Win32 error code, which WNetAddConnection turns into a
        /// Win32Exception.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int WNetAddConnection2A(ref NetResource
            netresource, string password, string username, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int WNetCancelConnection2(string drivename, int flag, bool force);

        /// <summary>
        /// These values mirror the Win32 scope, type, usage and display-type codes;
        /// WNetAddConnection combines them to describe a connectable disk share.
        /// </summary>
        private const int RESOURCE_CONNECTED = 1;
        private const int RESOURCE_GLOBALNET = 2;
        private const int RESOURCE_REMEMBERED = 3;

        private const int RESOURCETYPE_ANY = 0;
        private const int RESOURCETYPE_DISK = 1;
        private const int RESOURCETYPE_PRINT = 2;

        private const int RESOURCEUSAGE_CONNECTABLE = 0x00000001;
        private const int RESOURCEUSAGE_CONTAINER = 0x00000002;

        private const int RESOURCEDISPLAYTYPE_GENERIC = 0;
        private const int RESOURCEDISPLAYTYPE_DOMAIN = 1;
        private const int RESOURCEDISPLAYTYPE_SERVER = 2;
        private const int RESOURCEDISPLAYTYPE_SHARE = 3;
        private const int RESOURCEDISPLAYTYPE_FILE = 4;
        private const int RESOURCEDISPLAYTYPE_GROUP = 5;

        /// <summary>
        /// Flag bits that can be combined with OR. WNetAddConnection passes CONNECT_TEMPORARY, so
        /// the mapping is not remembered across logons. WNetCancelConnection passes
        /// CONNECT_UPDATE_PROFILE.
        /// </summary>
        private const int CONNECT_UPDATE_PROFILE = 0x00000001;
        private const int CONNECT_UPDATE_RECENT = 0x00000002;
        private const int CONNECT_TEMPORARY = 0x00000004;
        private const int CONNECT_INTERACTIVE = 0x00000008;
        private const int CONNECT_PROMPT = 0x00000010;
        private const int CONNECT_NEED_DRIVE = 0x00000020;

        #endregion WinAPIs and constants

        /// <summary>
        /// Shared reader instance; its HashList holds the NetworkInfoProperties entries that
        /// MapDrive looks up by its LocalDrive argument.
        /// </summary>
        private XMLReader xmlreader = XMLReader.GetInstance();

        /// <summary>
        /// Initializes a new instance of the NetworkHelper class.
        /// Default Constructor
        /// </summary>
        private NetworkHelper()
        {
            // Loads the drive definitions when the singleton is first created; later MapDrive
            // calls use whatever was loaded here.
            bool temp = xmlreader.ReadXML();
        }

        /// <summary>
        /// The GetInstance.Retrives Singleton Instance of NetworkHelper Object
        /// </summary>
        /// <returns> Instance of NetworkHelper class.</returns>
        public static NetworkHelper GetInstance()
        {
            // The instance is created on the first call and returned on later calls, so this class
            // triggers ReadXML only once.
            if (m_object == null)
            {
                m_object = new NetworkHelper();
            }
            return m_object;
        }

        public log4net.ILog logger { set { log = value; } }

        /// <summary>
        /// Maps a network drive to the specified drive letter.
        /// Returns true if succeeded, false otherwise
        /// </summary>
        public bool WNetAddConnection(string LocalDrive, string NetworkFolderPath,
            string User, string Password, bool Force)
        {
            bool retVal = false;
            try
            {
                if (log.IsDebugEnabled) log.DebugFormat(@"Enter " + MethodBase.GetCurrentMethod().Name);
                NetResource netRes = new NetResource()
                {
                    Scope = RESOURCE_GLOBALNET,
                    Type = RESOURCETYPE_DISK,
                    Usage = RESOURCEUSAGE_CONNECTABLE,
                    DisplayType = RESOURCEDISPLAYTYPE_SHARE,
                    LocalName = LocalDrive,
                    RemoteName = NetworkFolderPath,
                    Comment = "",
                    Provider = ""
                };
                int iFlags = CONNECT_TEMPORARY;
                // With Force, any existing mapping of the drive is removed first. Its result is
                // overwritten below, so a failed cancel does not stop the new connection.
                if (Force)
                {
                    retVal = WNetCancelConnection(LocalDrive, true);
                }

                int result = 0;
                // If either credential is empty, both are sent as null, so the connection is made
                // with the current user's credentials.
                if (string.IsNullOrEmpty(User) || string.IsNullOrEmpty(Password))
                    result = WNetAddConnection2A(ref netRes, null, null, iFlags); //Map connection without user name and password
                else
                {
                    result = WNetAddConnection2A(ref netRes, Password, User, iFlags); //Map connection with user name and password
                }
                // A positive return code becomes a Win32Exception carrying that code. The first
                // catch logs it and rethrows it to the caller.
                if (result > 0)
                {
                    throw new Win32Exception(result);
                }
                retVal = true;

            }
            catch (Win32Exception e)
            {
                log.Error(@"HelperAPI.Networkhelper::WNetAddConnection" + e);
                throw;

            }
            catch (System.Exception ex)
            {
                // Other exceptions are only logged, so the method returns false instead of
                // throwing.
                log.Error(@"HelperAPI.Networkhelper::WNetAddConnection " + ex);
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat(@"Leave " + MethodBase.GetCurrentMethod().Name);
            }
            return retVal;
        }

        /// <summary>
        /// Deletes the specified drive mapping.
        /// Returns true if succeeded, false otherwise
        /// </summary>
        public bool WNetCancelConnection(string LocalDrive, bool Force)
        {
             // False is returned only when an exception is thrown, because the empty catch
             // swallows it.
             bool retVal = false;
            try
            {
                if (log.IsDebugEnabled) log.DebugFormat(@"Enter " + MethodBase.GetCurrentMethod().Name);
                int result = WNetCancelConnection2(LocalDrive, CONNECT_UPDATE_PROFILE, Force);
                // A failure code is only written to the debug log. retVal becomes true whenever
                // the native call returns, so true does not mean a mapping existed.
                if (result > 0)
                {
                    if (log.IsDebugEnabled) log.DebugFormat("WNetCancelConnection2 result {0}", result);
                }
                retVal=true;
            }
            catch
            {
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat(@"Leave " + MethodBase.GetCurrentMethod().Name);
            }
            return retVal;
        }

        /// <summary>
        /// To Map the Particular drive to folder
        /// </summary>
        /// <param name="LocalDrive">Name of the Drive</param>
        /// <param name="force">force</param>
        /// <returns>True or false status</returns>
        public bool MapDrive(string LocalDrive,   bool force)
        {
            bool retVal = false;
            try
            {
                if (log.IsDebugEnabled) log.DebugFormat(@"Enter " + MethodBase.GetCurrentMethod().Name);
                // The lookup and the cast are inside the try. A missing or mistyped entry throws
                // an exception other than Win32Exception, which is logged and becomes a false
                // result.
                NetworkInfoProperties obj = (NetworkInfoProperties)xmlreader.HashList[LocalDrive];
                
                retVal = WNetAddConnection(obj.LocalDrive , obj.NetworkfolderPath , obj.UserName, obj.Password, force);
            }
            catch (Win32Exception e)
            {
                log.Error(@"HelperAPI.Networkhelper::MapDrive" + e);
                // Connection errors from WNetAddConnection reach the caller; all other exceptions
                // are swallowed below.
                throw;
            }
            catch (System.Exception ex)
            {
                log.Error(@"HelperAPI.Networkhelper::MapDrive" + ex);
                log.Debug(ex.Message);
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat(@"Leave " + MethodBase.GetCurrentMethod().Name);
            }
            return retVal;
        }

    }
}
