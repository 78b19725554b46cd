namespace PRIVEVEX.Noah.CommonUtil  // NOTE: Assembly is "CommonUtil" because XMLReader.cs is separated from Common.cs
{
    using log4net;
    using System.Reflection;
    using NoahDataInterfaces;
    using System.IO;


    /// <summary>
    /// Contains variables for user name, password, local drive and network folder path.
    /// </summary>
    internal class NetworkInfoProperties
    {
        #region Fields

        /// <summary>
        /// Contains variable for UserName
        /// </summary>
        private string username;
          /// <summary>
        /// Contains variable for Password
        /// </summary>
        private string password;

          /// <summary>
        /// Contains variable for Local Drive for network.
        /// </summary>
        private  string localdrive;

        /// <summary>
        /// Contains the Network Folder Path.
        /// </summary>
        private string networkfolderpath;

        #endregion

        #region Properties

        /// <summary>
        /// One drive entry from the XML list, keyed by drive name.
        /// </summary>
        public string UserName 
        {
            get { return username; }
            set { username = value; }
        }

        /// <summary>
        /// Passed to WNetAddConnection2A as plain text. If it or UserName is null or empty, the
        /// mapping is made without credentials.
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
      

        public string LocalDrive
        {
            get { return localdrive; }
            set { localdrive = value; }
        }

        /// <summary>
        /// The UNC share that MapDrive connects to LocalDrive.
        /// </summary>
        public string NetworkfolderPath
        {
            get { return networkfolderpath; }
            set { networkfolderpath = value; }
        }
        #endregion
    }
}
