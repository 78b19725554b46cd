/*
 * Hosts the client as a Windows service around one ClientApp. OnStart loads the logging config,
 * reports start-pending, starts the client through OnStart2 and then reports running; OnStop stops
 * the same instance. Power events park Global.g_Root on suspend and bring it back on resume, and a
 * Sleep flag guarded by SleepLock pairs each resume with an earlier suspend. On session logoff the
 * patient and user on g_Root are reset. The private SetServiceStatus overload builds the native
 * status record for the advapi32 call.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using Privevex.Noah.ClientIF;
using Privevex.Noah.ClientCore;
using Debug = System.Diagnostics.Debug;
using Trace = System.Diagnostics.Trace;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Runtime.InteropServices;

namespace Privevex.Noah.ClientService
{
	public class NCService : ServiceBase
	{
		public const string ClientServiceName = "NoahClient";
		/// <summary>
		/// Set by OnStart2, which also fills InstanceID through ClientApp.Start; InstanceID is
		/// later passed to the write lock taken on resume.
		/// </summary>
		private ClientCore.ClientApp nc = null;
		private int InstanceID = 0;

		/// <summary>
		/// True from a Suspend event until the first resume after it, and changed only while
		/// SleepLock is held.
		/// </summary>
		private bool Sleep = false;
		private object SleepLock;

		private System.ComponentModel.IContainer components;

		#region super-cool-powerful service pending pecker
		/// <summary>
		/// Sequential layout keeps these seven 32-bit fields in the order of the native
		/// SERVICE_STATUS record that SetServiceStatus reads.
		/// </summary>
		[StructLayoutAttribute(LayoutKind.Sequential)]
		struct SERVICE_STATUS
		{
			public System.Int32 serviceType;
			public System.Int32 currentState;
			public System.Int32 controlsAccepted;
			public System.Int32 win32ExitCode;
			public System.Int32 serviceSpecificExitCode;
			public System.Int32 checkPoint;
			public System.Int32 waitHint;
		};

		/// <summary>
		/// These values are the Win32 service state codes, which are stored unchanged in
		/// currentState.
		/// </summary>
		public enum State
		{
			SERVICE_STOPPED = 0x00000001,
			SERVICE_START_PENDING = 0x00000002,
			SERVICE_STOP_PENDING = 0x00000003,
			SERVICE_RUNNING = 0x00000004,
			SERVICE_CONTINUE_PENDING = 0x00000005,
			SERVICE_PAUSE_PENDING = 0x00000006,
			SERVICE_PAUSED = 0x00000007,
		}

		[DllImport("advapi32.dll")]
		private static extern bool SetServiceStatus(IntPtr hServiceStatus, ref SERVICE_STATUS lpServiceStatus);
		#endregion

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public NCService()
		{
			SleepLock = new object();

			InitializeComponent();
			ServiceName = NCService.ClientServiceName;
			// Both flags are set before the service runs; without them OnPowerEvent and
			// OnSessionChange would not be called.
			this.CanHandlePowerEvent = true;
			this.CanHandleSessionChangeEvent = true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnStart(string[] args)
		{
			// Status is only reported when a real service handle exists. The wait hint of
			// 1000*60*4 = 240000 ms allows four minutes before the next update, with checkpoint 1,
			// and 0 as the control value means no controls are accepted while starting.
			if (this.ServiceHandle != IntPtr.Zero)
				SetServiceStatus(this.ServiceHandle, State.SERVICE_START_PENDING, 0, 1000 * 60 * 4, 1);

			Program.LoadConfigFile();

			OnStart2(args);

			// Only reached if OnStart2 did not throw.
			if (this.ServiceHandle != IntPtr.Zero)
				SetServiceStatus(this.ServiceHandle, State.SERVICE_RUNNING, 0, 0, 1);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnStart2(string[] args)
		{
			bool bStarted = false;
			try
			{
				ClientIF.INoahClient iclient = null;
				nc = new ClientCore.ClientApp();
				// Start can fail by returning false as well as by throwing; the check below turns
				// a false result into an exception so the service start fails.
				bStarted = nc.Start(args, out iclient, out InstanceID);
			}
			catch (System.Exception e)
			{
				Program.LogError("Exception NCService.OnStart2", e);
				throw;
			}

			if (!bStarted)
			{
				string msg = "ERROR: Invalid return val from ClientApp.CheckPatientByRFID(): OpenCardReader:false, g_Reader==null";
				Program.LogError(msg);

				throw new System.Exception(msg);
			}

			Program.LogInfo(string.Format("OnStart2 MID:{0}", System.Threading.Thread.CurrentThread.ManagedThreadId));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnStop()
		{
			try
			{
				// A failure while stopping is logged and not rethrown, so OnStop still writes its
				// info line.
				nc.Stop();
			}
			catch (System.Exception e)
			{
				Program.LogError("Exception NCService.OnStop.", e);
			}

			Program.LogInfo(string.Format("OnStop MID:{0}", System.Threading.Thread.CurrentThread.ManagedThreadId));
		}

		/// <summary>
		/// 当计算机的电源状态发生更改时执行。这对应于 Windows Management Instrumentation (WMI) Win32_PowerManagementEvent 事件。
		/// 这只在运行 Windows XP 和更高版本的计算机上受支持。
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool OnPowerEvent(
		  System.ServiceProcess.PowerBroadcastStatus powerStatus)
		{
			try
			{
				log4net.l.log.DebugFormat("OnPowerEvent:{0} Sleep:{1}", powerStatus.ToString(), Sleep);
				// The lock serialises overlapping power events so Sleep and the suspend or resume
				// steps cannot interleave.
				lock (SleepLock)
				{
					if (powerStatus == System.ServiceProcess.PowerBroadcastStatus.Suspend)
					{
						if (Global.g_Root != null)
							Global.g_Root.PingTimerEnable(false);
						if (Global.g_Root != null)
							Global.g_Root.Standby();

						Sleep = true;
					}

					if (powerStatus == System.ServiceProcess.PowerBroadcastStatus.ResumeSuspend ||
						powerStatus == System.ServiceProcess.PowerBroadcastStatus.ResumeAutomatic)
					{
						// A resume with no earlier suspend does nothing. When a ResumeAutomatic
						// and a ResumeSuspend both arrive, only the first one acts, because it
						// clears Sleep.
						if (Sleep)
						{
							Sleep = false;

							int WriteLock;
							string LogPrefix = "C34Resume";
							// Resume and re-enabling the ping timer run under the write lock of
							// Lock.dl. The finally block releases that lock with the WriteLock
							// value set here, even if Resume throws.
							Lock.dl.EnterWriteLock(InstanceID, LogPrefix, out WriteLock, -1, null);
							try
							{
								if (Global.g_Root != null)
									Global.g_Root.Resume(true);

								if (Global.g_Root != null)
									Global.g_Root.PingTimerEnable(true);
							}
							catch (System.Exception e)
							{
								log4net.l.log.ErrorFormat("Exception OnPowerEvent:{0}", e);
							}
							finally
							{
								Lock.dl.ExitWriteLock(InstanceID, LogPrefix, WriteLock);
							}
						}
					}
				}
			}
			catch (System.Exception e)
			{
				log4net.l.log.ErrorFormat("Exception in OnPowerEvent {0}", e);
			}
			// The base result is returned even after a logged exception.
			return base.OnPowerEvent(powerStatus);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnSessionChange(
			  System.ServiceProcess.SessionChangeDescription ChangeDescription)
		{
			try
			{
				if (log4net.l.log.IsDebugEnabled) log4net.l.log.DebugFormat("OnSessionChange:{0}", ChangeDescription.Reason);

				// Only logoff is acted on; every other session change is just logged at debug
				// level.
				if (ChangeDescription.Reason == System.ServiceProcess.SessionChangeReason.SessionLogoff)
				{
					if (Global.g_Root != null)
						Global.g_Root.ResetPatientAndUser();
				}
			}
			catch (Exception e)
			{

				log4net.l.log.ErrorFormat("Exception in OnSessionChange {0}", e);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		bool SetServiceStatus(IntPtr handle, State state, ServiceControllerStatus scc, int waitHint, int checkPoint)
		{
			try
			{
				SERVICE_STATUS serviceStatus = new SERVICE_STATUS();
				serviceStatus.currentState = (int)state;
				serviceStatus.serviceType = (int)0x00000010;      // Service runs in its own process.
				serviceStatus.controlsAccepted = (int)scc;
				serviceStatus.win32ExitCode = 0;
				serviceStatus.serviceSpecificExitCode = 0;
				serviceStatus.checkPoint = checkPoint;
				serviceStatus.waitHint = waitHint;

				// The native result is not checked, so this returns true whenever the call does
				// not throw.
				SetServiceStatus(handle, ref serviceStatus);
				return true;
			}
			catch (System.Exception e)
			{
				System.Diagnostics.Trace.WriteLine("SetServiceStatus Exception:" + e.Message);
			}
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			// Only the managed container is released, and only on an explicit dispose.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
