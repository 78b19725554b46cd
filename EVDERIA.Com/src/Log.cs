/*
 * Wraps one EVDERIA.Common.Log that writes to a fixed file name inside the configured logs folder,
 * shared through the static Instance created when the type initializes. If building it throws, the
 * message is shown in a message box and _log stays null, so every write method silently does
 * nothing. LogError adds an "ERROR - " prefix.
 */
using System;
using System.IO;
using EVDERIA.Common;

namespace EVDERIA.Com
{
	public class Log
	{
		#region Local Variables

		private const string FILE_NAME = "ValvaVexNetwork.log";
		/// <summary>
		/// Static, but assigned by the private instance constructor while _instance is initialized.
		/// </summary>
		private static EVDERIA.Common.Log _log = null;
		private static Log _instance = new Log();

		#endregion

		#region Constructor

		private Log()
		{
			try
			{
				_log = new EVDERIA.Common.Log(Path.Combine(EVDERIA.Common.Config.LogsFolderFullPath, FILE_NAME));
			}
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show(e.Message);
			}
		}

		#endregion

		#region Public Methods

		public void LogAction(string action)
		{
			if (_log != null) _log.Write(action);
		}

		public void LogError(string error)
		{
			if (_log != null) _log.Write("ERROR - " + error);
		}

        public void LogException(string error, Exception e)
        {
            Write(error, e);
        }

		internal void Write(string error)
		{
			if (_log != null) _log.Write(error);
		}

		internal void Write(string error, Exception e)
		{
			if (_log != null) _log.Write(error, e);
		}

		public static Log Instance
		{
			get
			{
				return _instance;
			}
		}

		#endregion
	}
}
