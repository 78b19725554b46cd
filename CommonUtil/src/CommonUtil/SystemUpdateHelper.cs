/*
 * Keeps a local schema archive in the system update folder current and installs its schema files.
 * A new archive arrives as Schemas_new.zip, for example through PutSystemUpdateFile. A
 * FileSystemWatcher started by the singleton's constructor calls SystemUpdateChange, which copies
 * that file over Schemas.zip when the version in its version.txt is higher, then raises
 * SystemUpdateEventHandler. Versions are also read from a zip embedded in an assembly loaded
 * through AssemblySandBox. ExtractAndInstallSchemaFiles installs from whichever source is newer,
 * unpacking WSI/ and Actions/ entries and running folder migrations. C# locks are reentrant, so
 * the nested locked calls on _locker don't deadlock.
 */
using PRIVEVEX.Noah.CommonUtil;
using ICSharpCode.SharpZipLib.Zip;
using log4net;
using NoahDataInterfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CommonUtil
{
	public sealed class SystemUpdateHelper
	{
		#region Singleton construction and management ...

		/// <summary>
		/// Lazy&lt;T&gt; in its default mode builds one instance even under concurrent first
		/// access, so the watcher starts on the first read of Instance.
		/// </summary>
		private static readonly Lazy<SystemUpdateHelper> _instance = new Lazy<SystemUpdateHelper>(
			() => new SystemUpdateHelper()
		);

		public static SystemUpdateHelper Instance
		{
			get
			{
				return _instance.Value;
			}
		}
		#endregion

		private static readonly ILog log = LogManager.GetLogger(typeof(SystemUpdateHelper));

		readonly object _locker = new object();
		/// <summary>
		/// The empty delegate means Invoke never meets a null event when nobody has subscribed.
		/// </summary>
		public event EventHandler<EventArgs> SystemUpdateEventHandler = delegate { };

		/// <summary>
		/// Password set on archives opened by ExtractFileFromZip and, when non-empty, by
		/// InstallSchemaFiles2.
		/// </summary>
		private readonly string _schemaAccess;
		private readonly string _schemaFolder;
		/// <summary>
		/// Starting at MinValue lets the first watcher event through the 2-second filter in
		/// SystemUpdateChange.
		/// </summary>
		private DateTime _lastSystemUpdateTime = DateTime.MinValue;

		private SystemUpdateHelper()
		{
			try
			{
				if (!Directory.Exists(Util.GetSystemUpdatePath()))
				{
					Directory.CreateDirectory(Util.GetSystemUpdatePath());
				}
			}
			catch (Exception)
			{
				// This can happen while switching from Pro4 to Noah5
			}

			string s = "<schema-zip-password>";
			_schemaAccess = s;
			_schemaFolder = Util.GetSchemaFolderBase();

			StartSystemUpdateWatcher();
		}

		private void StartSystemUpdateWatcher()
		{
			// Only Schemas_new.zip is watched; both creation and later writes are handled.
			FileSystemWatcher watcher = new FileSystemWatcher(Util.GetSystemUpdatePath(), NewSystemUpdateFilename);
			watcher.Created += SystemUpdateChange;
			watcher.Changed += SystemUpdateChange;
			watcher.EnableRaisingEvents = true;
		}

		/// <summary>
		/// Waits 15 seconds on a timer, then in a continuation copies Schemas_new.zip over
		/// Schemas.zip if it is newer. The lock covers only scheduling; the copy takes the lock
		/// itself when it runs.
		/// </summary>
		internal void PerformRequiredUpdate()
		{
			lock (this._locker)
			{
				try
				{
					if (log.IsDebugEnabled) log.Debug("SystemUpdateHelper.PerformForcedUpdate: Before delay");
					Delay(TimeSpan.FromSeconds(15)).ContinueWith(prevTask =>
					{
						string sourceFile = Path.Combine(Util.GetSystemUpdatePath(), NewSystemUpdateFilename);
						string destinationFile = Path.Combine(Util.GetSystemUpdatePath(), SystemUpdateFilename);

						bool newCopied = CopySystemUpdateFileIfNewer(sourceFile, destinationFile);
						string convertersPath = Path.Combine(Util.GetSystemUpdatePath(), "Converters");
						// New update was available and was copied 
						// or no new update was available but there was an existing update file
						// and there is no converters dir -> needs conversion to old format
						if (newCopied ||
							(File.Exists(sourceFile) && File.Exists(destinationFile) && !Directory.Exists(convertersPath)))
						{
							log.Debug("SystemUpdateHelper.PerformForcedUpdate: Update is required");
							// When only the second condition holds, the event is raised although
							// nothing was copied.
							SystemUpdateEventHandler.Invoke(this, new SystemUpdateEventArgs() { Change = SystemUpdateChangeEvent.Changed, FullPath = sourceFile });
						}
						else
						{
							log.Debug("SystemUpdateHelper.PerformForcedUpdate: Update is not required");
						}
					});
				}
				catch (Exception e)
				{
					log.Error(e);
				}
			}
		}

		/// <summary>
		/// Versions are read from the fixed Schemas.zip and Schemas_new.zip in the update folder;
		/// the parameters only drive the existence check and the copy. Example: current -1 (no
		/// Schemas.zip) and new 3 copies and returns true, while a new version of -1, or one not
		/// above the current, returns false. Any exception, including a version parse error, is
		/// logged and gives false.
		/// </summary>
		private bool CopySystemUpdateFileIfNewer(string sourceFile, string destinationFile)
		{
			lock (this._locker)
			{
				try
				{
					if (File.Exists(sourceFile))
					{
						int currentExternalVersion = this.GetCurrentExternalVersion();
						int newExternalVersion = this.GetNewExternalVersion();

						if (log.IsInfoEnabled) log.InfoFormat("SystemUpdateHelper.CopySystemUpdateFileIfNewer: currentExternalVersion={0}, newExternalVersion={1}", currentExternalVersion, newExternalVersion);
						if (newExternalVersion > 0 && newExternalVersion > currentExternalVersion)
						{
							// The overwriting copy is wrapped in Retry.Do with a 0.25-second
							// interval and a count of 20.
							Retry.Do(() => File.Copy(sourceFile, destinationFile, true), TimeSpan.FromSeconds(0.25), 20);
							return true;
						}
					}
				}
				catch (Exception e)
				{
					log.ErrorFormat("SystemUpdateHelper.CopySystemUpdateFileIfNewer: Exception caught: {0}", e);
				}
				return false;
			}
		}

		/// <summary>
		/// The external Schemas.zip is used only when it is strictly newer than the embedded zip; a
		/// tie or a missing file installs the embedded one. Example: embedded 2 and external 3
		/// installs the external zip with old version max(2,3)=3, so no migration runs.
		/// </summary>
		internal void ExtractAndInstallSchemaFiles()
		{
			int currentVersion = this.GetCurrentExternalVersion();
			int currentMaxVersion = this.GetCurrentMaxVersion();
			int newSchemaVersion = this.GetVersionFromEmbeddedSystemUpdate();

			// Check if we should install from resource file or external file
			if (newSchemaVersion < currentVersion && File.Exists(Path.Combine(Util.GetSystemUpdatePath(), SystemUpdateFilename)))
			{
				byte[] ba = File.ReadAllBytes(Path.Combine(Util.GetSystemUpdatePath(), SystemUpdateFilename));
				int version;
				this.InstallSchemaFilesFromByteArray(ba, currentMaxVersion, out version);
			}
			else
			{
				int version;
				this.InstallSchemaFilesFromResource(currentMaxVersion, out version);
			}
		}

		private void SystemUpdateChange(object sender, FileSystemEventArgs e)
		{
			try
			{
				// If the previous SystemUpdate is currently running ignore this immediately
				if (DateTime.Now.Subtract(_lastSystemUpdateTime).TotalSeconds < 2)
				{
					// Refreshing the time for dropped events extends the window: events at 0, 1.5
					// and 3 seconds process only the first, since each later one is under 2
					// seconds after the one before.
					_lastSystemUpdateTime = DateTime.Now;
					return;
				}
				_lastSystemUpdateTime = DateTime.Now;

				if (log.IsInfoEnabled) log.InfoFormat("SystemUpdateHelper.SystemUpdateChange: Name={0}, ChangeType={1}, FullPath='{2}'", e.Name, e.ChangeType, e.FullPath);

				SystemUpdateEventArgs systemUpdateEventArgs = null;
				// Created maps to Added and Changed to Changed; any other change type leaves the
				// args null and returns.
				if (e.ChangeType == WatcherChangeTypes.Created)
				{
					systemUpdateEventArgs = new SystemUpdateEventArgs() { FullPath = e.FullPath, Change = SystemUpdateChangeEvent.Added };
				}

				if (e.ChangeType == WatcherChangeTypes.Changed)
				{
					systemUpdateEventArgs = new SystemUpdateEventArgs() { FullPath = e.FullPath, Change = SystemUpdateChangeEvent.Changed };
				}

				if (systemUpdateEventArgs == null) return;

				var sourceFile = systemUpdateEventArgs.FullPath;
				var folder = Path.GetDirectoryName(systemUpdateEventArgs.FullPath);
				if (folder == null) return;

				var destinationFile = Path.Combine(folder, SystemUpdateFilename);
				// Subscribers hear of the change only when a higher version was actually copied.
				if (CopySystemUpdateFileIfNewer(sourceFile, destinationFile))
				{
					SystemUpdateEventHandler.Invoke(this, systemUpdateEventArgs);
				}
			}
			catch (Exception ex)
			{
				// Logged and swallowed so no failure escapes the watcher callback.
				Trace.WriteLine(ex.Message);
				log.Error(ex);
			}
		}

		#region Public methods

		/// <summary>
		/// Ties count as external: embedded 2 and external 2 give 2 with isExternalVersion true.
		/// </summary>
		public void GetCurrentMaxVersion(out bool isExternalVersion, out int version)
		{
			lock (this._locker)
			{
				var v = this.GetVersionFromEmbeddedSystemUpdate();
				var r = this.GetCurrentExternalVersion();
				version = Math.Max(v, r);
				isExternalVersion = version == r;
			}
		}

		public int GetCurrentMaxVersion()
		{
			lock (this._locker)
			{
				var v = this.GetVersionFromEmbeddedSystemUpdate();
				var r = GetCurrentExternalVersion();
				return Math.Max(v, r);
			}
		}

		/// <summary>
		/// Returns -1 when the resource assembly can't be loaded.
		/// </summary>
		public int GetVersionFromEmbeddedSystemUpdate()
		{
			lock (this._locker)
			{
				return Retry.Do(() => this.GetVersionFromResourceSystemUpdateFile(), TimeSpan.FromSeconds(0.25), 20);
			}
		}

		/// <summary>
		/// Returns -1 when Schemas.zip is absent, otherwise the version parsed from its
		/// version.txt.
		/// </summary>
		public int GetCurrentExternalVersion()
		{
			lock (this._locker)
			{
				return Retry.Do(() => this.GetVersionFromFileSystemUpdateFile(), TimeSpan.FromSeconds(0.25), 20);
			}
		}

		public int GetNewExternalVersion()
		{
			lock (this._locker)
			{
				return Retry.Do(() => this.GetVersionFromFileSystemUpdateFile(NewSystemUpdateFilename), TimeSpan.FromSeconds(0.25), 20);
			}
		}

		/// <summary>
		/// A missing file, a version below minimumVersion or any error gives null.
		/// </summary>
		public byte[] GetSystemUpdateFile(int minimumVersion)
		{
			lock (this._locker)
			{
				try
				{
					if (!File.Exists(Path.Combine(Util.GetSystemUpdatePath(), SystemUpdateFilename)))
						return null;

					return (this.GetCurrentExternalVersion() >= minimumVersion) ? File.ReadAllBytes(Path.Combine(Util.GetSystemUpdatePath(), SystemUpdateFilename)) : null;
				}
				catch (Exception e)
				{
					log.Error(e);
				}
				return null;
			}
		}

		public void PutSystemUpdateFile(byte[] fileData)
		{
			lock (this._locker)
			{
				try
				{
					// Writes the incoming name, not Schemas.zip, so the watcher decides whether to
					// promote it.
					File.WriteAllBytes(Path.Combine(Util.GetSystemUpdatePath(), NewSystemUpdateFilename), fileData);
				}
				catch (Exception e)
				{
					log.Error(e);
				}
			}
		}
		#endregion

		const string AssemblyWithEmbeddedResouce = "CoreUtil.dll";
		readonly string FullEmbeddedResouceName = "CoreUtil.Resources.Schemas.zip";
		const string SystemUpdateFilename = "Schemas.zip";
		const string NewSystemUpdateFilename = "Schemas_new.zip";

		public class SystemUpdateEventArgs : EventArgs
		{
			public string FullPath { get; set; }
			public SystemUpdateChangeEvent Change { get; set; }
		}

		public enum SystemUpdateChangeEvent
		{
			Unknown,
			Added,
			Changed
		};

		#region Private methods

		/// <summary>
		/// The task completes once after the delay; AutoReset false makes the timer fire a single
		/// time, and the handler disposes it.
		/// </summary>
		private static Task Delay(TimeSpan delay)
		{
			var tcs = new TaskCompletionSource<bool>();
			var timer = new System.Timers.Timer();
			timer.Elapsed += (obj, args) =>
			{
				timer.Dispose();
				tcs.TrySetResult(true);
			};
			timer.Interval = delay.TotalMilliseconds;
			timer.AutoReset = false;
			timer.Start();
			return tcs.Task;
		}

		internal byte[] GetFileFromExternalSystemUpdate(string file)
		{
			lock (this._locker)
			{
				return GetFileFromZip(Path.Combine(Util.GetSystemUpdatePath(), SystemUpdateFilename), file);
			}
		}

		internal byte[] GetFileFromEmbeddedResource(string file)
		{
			lock (this._locker)
			{
				return GetFileFromResource(Path.Combine(Util.GetNoah4InstallationPath(), AssemblyWithEmbeddedResouce), FullEmbeddedResouceName, file);
			}
		}

		/// <summary>
		/// With saveFiles false the install routine only reads version.txt; the result is 0 if the
		/// resource assembly fails to load.
		/// </summary>
		public int SchemaFilesFromResourceVersion()
		{
			int version;
			this.InstallSchemaFilesFromResource(false, null, out version);
			return version;
		}

		public void InstallSchemaFilesFromResource(int oldVersion, out int newVersion)
		{
			this.InstallSchemaFilesFromResource(true, oldVersion, out newVersion);
		}
		
		/// <summary>
		/// Both overloads close the ZipFile in finally so the archive is released even when
		/// extraction throws.
		/// </summary>
		private byte[] GetFileFromZip(Stream stream, string filename)
		{
			ZipFile zipFile = null;
			try
			{
				zipFile = new ZipFile(stream);
				return this.ExtractFileFromZip(zipFile, filename);
			}
			finally
			{
				if (zipFile != null) zipFile.Close();
			}
		}
		private byte[] GetFileFromZip(string zipPath, string filename)
		{
			ZipFile zipFile = null;
			try
			{
				zipFile = new ZipFile(zipPath);
				return this.ExtractFileFromZip(zipFile, filename);
			}
			finally
			{
				if (zipFile != null) zipFile.Close();
			}
		}
		
		private byte[] GetFileFromResource(string resourceFile, string fullResourceName, string filename)
		{
			using (AssemblySandBox assemblySandBox = new AssemblySandBox("ResourceContainer"))
			{
				if (!assemblySandBox.LoadAssembly(Path.Combine(Util.GetNoah4InstallationPath(), resourceFile)))
					return null;
				using (Stream stream = assemblySandBox.GetResourceStream(fullResourceName))
				{
					var result = this.GetFileFromZip(stream, filename);
					return result;
				}
			}
		}

		/// <summary>
		/// Sets the password before GetInputStream so encrypted entries can be read; reads the
		/// whole entry into memory, or returns null when the entry is absent.
		/// </summary>
		private byte[] ExtractFileFromZip(ZipFile zipFile, string filename)
		{
			zipFile.Password = _schemaAccess;
			var zipEntry = zipFile.GetEntry(filename);
			if (zipEntry == null) return null;
			using (Stream entryStream = zipFile.GetInputStream(zipEntry))
			{
				using (MemoryStream os = new MemoryStream())
				{
					entryStream.CopyTo(os);
					return os.ToArray();
				}
			}
		}

		/// <summary>
		/// Skips lines that start with // after trimming and parses each line containing "version"
		/// in any case as name=value. The last such line wins, and no such line gives -1. Example:
		/// "Version = 3" splits into "Version " and " 3" and gives 3, while "a=b=c" has three parts
		/// and throws InvalidOperationException.
		/// </summary>
		private int GetVersionInfo(byte[] data)
		{
			int version = -1;
			string text = System.Text.Encoding.UTF8.GetString(data);
			string[] lines = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
			foreach (string line in lines)
			{
				if (line.Trim().StartsWith("//"))
				{
					continue;
				}
				if (!line.ToLower(CultureInfo.InvariantCulture).Contains("version"))
				{
					continue;
				}
				string[] arr = line.Split(new string[] { "=" }, StringSplitOptions.None);
				if (arr.Length != 2)
				{
					string err = string.Format("Illegal format in version {0}", line);
					log.ErrorFormat("SystemUpdateHelper.GetVersionInfo: {0}", err);
					throw new InvalidOperationException(err);
				}
				if (!int.TryParse(arr[1].Trim(), out version))
				{
					string err = string.Format("Error parsing version {0}", line);
					log.ErrorFormat("SystemUpdateHelper.GetVersionInfo: {0}", err);
					throw new InvalidOperationException(err);
				}
			}
			return version;
		}

		private int GetVersionFromFileSystemUpdateFile(string systemUpdateFilename = SystemUpdateFilename)
		{
			string path = Path.Combine(Util.GetSystemUpdatePath(), systemUpdateFilename);

			if (!File.Exists(path)) return -1;

			var data = this.GetFileFromZip(path, "version.txt");
			return this.GetVersionInfo(data);
		}

		private int GetVersionFromResourceSystemUpdateFile()
		{
			using (AssemblySandBox assemblySandBox = new AssemblySandBox("ResourceContainer"))
			{
				if (!assemblySandBox.LoadAssembly(Path.Combine(Util.GetNoah4InstallationPath(), AssemblyWithEmbeddedResouce)))
					return -1;
				using (Stream stream = assemblySandBox.GetResourceStream(this.FullEmbeddedResouceName))
				{
					var data = this.GetFileFromZip(stream, "version.txt");
					return this.GetVersionInfo(data);
				}
			}
		}

		/// <summary>
		/// newVersion stays 0 and the method returns quietly when the resource assembly can't be
		/// loaded.
		/// </summary>
		private void InstallSchemaFilesFromResource(bool saveFiles, int? oldVersion, out int newVersion)
		{
			newVersion = 0;
			using (AssemblySandBox assemblySandBox = new AssemblySandBox("ResourceContainer"))
			{
				if (!assemblySandBox.LoadAssembly(Path.Combine(Util.GetNoah4InstallationPath(), Path.Combine(Util.GetNoah4InstallationPath(), AssemblyWithEmbeddedResouce))))
				{
					return;
				}
				using (Stream stream = assemblySandBox.GetResourceStream(this.FullEmbeddedResouceName))
				{
					this.InstallSchemaFiles(stream, this._schemaFolder, saveFiles, oldVersion, out newVersion);
				}
			}
		}

		/// <summary>
		/// Only reads the version from an in-memory zip; nothing is written.
		/// </summary>
		public int SchemaFilesFromByteArrayVersion(byte[] ba)
		{
			int version;
			using (Stream stream = new MemoryStream(ba))
			{
				this.InstallSchemaFiles(stream, this._schemaFolder, false, null, out version);
			}
			return version;
		}

		public void InstallSchemaFilesFromByteArray(byte[] ba, int oldVersion, out int newVersion)
		{
			using (Stream stream = new MemoryStream(ba))
			{
				this.InstallSchemaFiles(stream, this._schemaFolder, true, oldVersion, out newVersion);
			}
		}

		/// <summary>
		/// Deletes Actions schemas dropped in version 2; a failed delete is logged and the loop
		/// continues.
		/// </summary>
		private void UpdateToVersion2()
		{
			var obsolete = new string[]
			{
				"1-500.xsd",
				"129-130-500.xsd",
				"131-132-500.xsd",
				"133-500.xsd",
				"15-16-500.xsd",
				"3-4-500.xsd",
				"5-6-500.xsd"
			};
			foreach (var file in obsolete)
			{
				var filename = Path.Combine(_schemaFolder, "Actions", file);
				var deleted = File.Exists(filename);
				if (deleted)
				{
					try
					{
						File.Delete(filename);
					}
					catch (Exception ex)
					{
						log.ErrorFormat("SystemUpdateHelper.UpdateToVersion2: Deleting file {0} caused an exception: {1}", filename, ex);
					}
				}
				if (log.IsDebugEnabled) log.DebugFormat("SystemUpdateHelper.UpdateToVersion2: File {0} {1}", filename, deleted ? "removed" : "not found");
			}
		}

		/// <summary>
		/// Steps run as a chain, each bumping oldVersion so the next check can match. Example: old
		/// 1 and new 3 run UpdateToVersion2, then the version 2 step, ending at 3.
		/// </summary>
		private void UpdateSchemaDir(int oldVersion, int newVersion)
		{
			if (oldVersion == newVersion) return;
			if (oldVersion == 1)
			{
				this.UpdateToVersion2();
				oldVersion++;
			}
			if (oldVersion == 2)
			{
				// nothing to do here but it is kept for next time we have to make a change. See version 1 as an example!
				oldVersion++;
			}
		}
		#endregion

		/// <summary>
		/// Appending the separator keeps a sibling such as "Schemas2" from matching the base
		/// "Schemas", and the comparison ignores case. An entry such as "../x.xsd" resolves outside
		/// and gives false.
		/// </summary>
		private static bool IsInsideFolder(string folder, string path)
		{
			string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				basePath += Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Every install path enters here, so extraction runs under the shared lock.
		/// </summary>
		private void InstallSchemaFiles(Stream stream, string outFolder, bool saveFiles, int? oldVersion, out int newVersion)
		{
			lock (this._locker)
			{
				this.InstallSchemaFiles2(stream, outFolder, saveFiles, oldVersion, out newVersion);
			}
		}

		/// <summary>
		/// Any entry ending in version.txt sets newVersion; with saveFiles, only WSI/ and Actions/
		/// entries are written and others are ignored. Without saveFiles it returns as soon as a
		/// version file is parsed, skipping the checks after the loop.
		/// </summary>
		private void InstallSchemaFiles2(Stream stream, string outFolder, bool saveFiles, int? oldVersion, out int newVersion)
		{
			var foundVersionFile = false;
			newVersion = 0;
			ZipFile zipFile = null;
			if (log.IsDebugEnabled) log.DebugFormat("SystemUpdateHelper.InstallSchemaFiles2: outFolder {0}, SaveFiles {1}", outFolder, saveFiles);

			try
			{
				zipFile = new ZipFile(stream);
				if (!string.IsNullOrEmpty(_schemaAccess))
				{
					zipFile.Password = _schemaAccess;
				}

				foreach (ZipEntry zipEntry in zipFile)
				{
					if (!zipEntry.IsFile)
					{
						// Ignore directories
						continue;
					}
					string entryFileName = zipEntry.Name;

					using (Stream zipStream = zipFile.GetInputStream(zipEntry))
					{
						string fullZipToPath = Path.Combine(outFolder, entryFileName);
						// Entries that would land outside outFolder are logged and skipped.
						if (!IsInsideFolder(outFolder, fullZipToPath))
						{
							log.ErrorFormat("SystemUpdateHelper.InstallSchemaFiles2: Entry {0} is outside the schema folder and is skipped", entryFileName);
							continue;
						}
						string directoryName = Path.GetDirectoryName(fullZipToPath);
						// Directories are created only for the two subfolders whose entries are
						// written below.
						if ((entryFileName.StartsWith("WSI/") || entryFileName.StartsWith("Actions/")) && directoryName.Length > 0)
							System.IO.Directory.CreateDirectory(directoryName);

						// Ok here we have to see what kind of file it is to determine where to save it
						// and if changes are required, schema and stylesheet versions checked against the Noah version

						// We deal with the version file first
						if (fullZipToPath.ToLower(CultureInfo.InvariantCulture).EndsWith("version.txt"))
						{
							byte[] buffer;
							using (var ms = new MemoryStream())
							{
								zipStream.CopyTo(ms);
								buffer = ms.ToArray();
							}

							string text = System.Text.Encoding.UTF8.GetString(buffer, 0, buffer.Length);
							string[] lines = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
							foreach (string line in lines)
							{
								// Only spaces are trimmed before the comment check; the value is
								// then trimmed of spaces and tabs.
								if (line.Trim(new[] {' '}).StartsWith("//"))
								{
									// Skip comments
									continue;	
								}
								if (line.ToLower(CultureInfo.InvariantCulture).Contains("version"))
								{
									string[] arr = line.Split(new string[] { "=" }, StringSplitOptions.None);
									if (arr.Length != 2)
									{
										string err = string.Format("Illegal format in version {0}", line);
										log.ErrorFormat("SystemUpdateHelper.InstallSchemaFiles2: {0}", err);
										throw new InvalidOperationException(err);
									}
									if (!Int32.TryParse(arr[1].Trim(new Char[]{' ', '\t'}), out newVersion))
									{
										string err = string.Format("Error parsing version {0}", line);
										log.ErrorFormat("SystemUpdateHelper.InstallSchemaFiles2: {0}", err);
										throw new InvalidOperationException(err);
									}
								}
							}
							// Version file is always the same for schemas and stylesheets so we don't have to specify path
							foundVersionFile = true;
							if (!saveFiles)
								return;

						}
						else if (saveFiles)
						{
							if (entryFileName.StartsWith("WSI/") || entryFileName.StartsWith("Actions/"))
							{
								// It is a schema or stylesheet file;
								FileInfo fileInfo = new FileInfo(fullZipToPath);
								// A read-only existing file is made writable so File.Create can
								// overwrite it.
								if (fileInfo.Exists && fileInfo.IsReadOnly)
								{
									fileInfo.IsReadOnly = false;
								}
								using (var streamWriter = File.Create(fullZipToPath))
								{
									zipStream.CopyTo(streamWriter);
								}
								if (log.IsDebugEnabled) log.DebugFormat("SystemUpdateHelper.InstallSchemaFiles2: Schema file {0} installed", fullZipToPath);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				log.ErrorFormat("SystemUpdateHelper.InstallSchemaFiles2: Exception caught: {0}", e);
				// Rethrown after logging; finally still closes the zip.
				throw;
			}
			finally
			{
				if (zipFile != null) zipFile.Close();
			}

			// Migration runs after every entry is written, and only for a save with a known old
			// version.
			if (foundVersionFile && saveFiles && oldVersion.HasValue)
			{
				UpdateSchemaDir(oldVersion.Value, newVersion);
			}

			// With saveFiles, a zip lacking version.txt still has its files written before this
			// throws.
			if (!foundVersionFile)
			{
				string err = String.Format("Version file missing in zip file");
				log.ErrorFormat("SystemUpdateHelper.InstallSchemaFiles2: {0}", err);
				throw new System.IO.FileNotFoundException(err);
			}
		}
	}
}
