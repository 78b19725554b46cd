using System;
using System.ServiceProcess;
using Privevex.Noah.ClientCore;
using Debug = System.Diagnostics.Debug;

namespace Privevex.Noah.ClientService
{
	static class Program
	{
		static private string NoahClientMutexName;
		static private bool Locked;
		static private System.Threading.Mutex mutex;
		static private System.Threading.ManualResetEvent ConsoleStop;

		/// <summary>
		///  互斥量的内核对象名，必须是以'\'字符分割的两个部分。
		///  Microsoft Windows 2000: \'字符之前的部分不能是Global或Local。
		///  The name can have a "Global\" or "Local\" prefix to explicitly create the object in the 
		///  global or session name space. The remainder of the name can contain any character except 
		///  the backslash character (\). For more information, see Kernel Object Name Spaces.
		///  Microsoft Windows 2000:  The "Global\" and "Local\" prefixes are not supported. 
		///  The portion of the name before the \ character cannot be Global or Local.
		/// </summary>
		static Program() {
			// The "Global\" prefix places the mutex in the global namespace, so the service's
			// session and user sessions share one object. The rest of the name must not contain a
			// backslash.
			NoahClientMutexName = "Global\\MutexNoahClient";
			Locked = false;
			mutex = null;
			ConsoleStop = new System.Threading.ManualResetEvent(false);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void CtrlCHandler(object sender, ConsoleCancelEventArgs args)
		{
			// Ctrl+C does not end the process here: RunAsConsoleProgram stops the client first.
			args.Cancel = true;
			ConsoleStop.Set();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static int RunAsConsoleProgram(string[] args)
		{
			ClientApp nc = new ClientApp();
			Privevex.Noah.ClientIF.INoahClient iclient;
			int instanceID;
			if (!nc.Start(args, out iclient, out instanceID))
			{
				LogError("ClientApp.Start failed in console mode");
				return 1;
			}

			Console.CancelKeyPress += CtrlCHandler;
			LogInfo(string.Format("Console mode instance:{0}, Ctrl+C stops it", instanceID));
			ConsoleStop.WaitOne();

			nc.Stop();
			LogInfo("Console mode stopped");
			return 0;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static System.Threading.Mutex MutexSessionIndepend(bool InitialOwned, string MutexName, out bool CreatedNew)
		{
			// Precondition: the name must be non-empty.
			Utility.Assert(!string.IsNullOrEmpty(MutexName));
			// The mutex grants full control to the Everyone SID, so processes under other accounts
			// and in other sessions can open it.
			System.Security.AccessControl.MutexSecurity objSecurity = new System.Security.AccessControl.MutexSecurity();
			System.Security.Principal.SecurityIdentifier sid = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
			// Translate throws if the SID cannot be mapped to an account name, so creation fails
			// before any mutex exists.
			System.Security.Principal.NTAccount assertname = (System.Security.Principal.NTAccount)sid.Translate(typeof(System.Security.Principal.NTAccount));
			//add mutex rule
			System.Security.AccessControl.MutexAccessRule rule = new System.Security.AccessControl.MutexAccessRule(assertname, System.Security.AccessControl.MutexRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);
			objSecurity.AddAccessRule(rule);
			// If a mutex with this name already exists, CreatedNew comes back false, the existing
			// object is opened, and its security is left as it was. InitialOwned only takes effect
			// when this call creates the mutex.
			System.Threading.Mutex m = new System.Threading.Mutex(InitialOwned, MutexName, out CreatedNew, objSecurity);
			return m;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static private bool IsNoahClientRunning()
		{
			bool createdNew;
			System.Threading.Mutex m = MutexSessionIndepend(true, NoahClientMutexName, out createdNew);
			if (!createdNew)
			{
				m.Close();
				return true;
			}

			mutex = m;
			Locked = true;
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void Cleanup()
		{
			if (mutex == null)
				return;

			if (Locked)
				mutex.ReleaseMutex();
			mutex.Close();
			mutex = null;
			Locked = false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void LogInfo(string s) { log4net.l.log.Info(s); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void LogError(string s) { log4net.l.log.Error(s); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void LogError(string s, System.Exception err) { log4net.l.log.Error(s, err); }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void LoadConfigFile()
		{
			// The client's config file is its application config, NoahClient.exe.config (mono-service
			// gives the service's domain the same file). Configured once; the file is watched.
			if (log4net.LogManager.GetRepository().Configured)
				return;

			System.IO.FileInfo config = new System.IO.FileInfo(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
			if (config.Exists)
				log4net.Config.XmlConfigurator.ConfigureAndWatch(config);
			else
				log4net.Config.BasicConfigurator.Configure();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static int Main(string[] args)
		{
			return Main2(args);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static int Main2(string[] args)
		{
			LoadConfigFile();

			// Under Mono named mutexes are per process: this refuses a second start in the same
			// process only. mono-service's lock file (-l:) refuses a second service.
			if (IsNoahClientRunning())
			{
				LogError("NoahClient is already running: this start is refused");
				return 1;
			}

			try
			{
				// Console mode is asked for by the switch -console (Environment.UserInteractive
				// cannot tell: under Mono it is false even in a terminal).
				if (Array.Exists(args, a => string.Equals(a, "-console", StringComparison.OrdinalIgnoreCase)))
					return RunAsConsoleProgram(args);

				ServiceBase.Run(new NCService());
				return 0;
			}
			finally
			{
				Cleanup();
			}
		}
	}
}
