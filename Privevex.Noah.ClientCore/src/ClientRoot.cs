using System;
using System.Threading;

namespace Privevex.Noah.ClientCore
{
	/// <summary>
	/// The root of a running Noah client (Global.g_Root): its instance id, its link to the Noah
	/// server, the ping timer that keeps that link alive, and the current patient and user.
	/// Stand-in part: the Noah server is not in this tree, so the link is only a state of this object
	/// (connected from the start, closed by Standby, opened again by Resume), the instance id is
	/// counted here instead of given by the server, and a ping is counted (PingCount) and logged.
	/// </summary>
	public class ClientRoot : ClientIF.INoahClient, IDisposable
	{
		/// <summary>Milliseconds from one ping to the next.</summary>
		public static int PingInterval = 30000;

		private static int lastInstanceID = 0;
		private readonly Timer pingTimer;
		private bool pingEnabled = false;

		public int InstanceID { get; private set; }
		public bool Connected { get; private set; }
		public int PingCount { get; private set; }
		public string CurrentPatient { get; set; }
		public string CurrentUser { get; set; }

		public ClientRoot()
		{
			InstanceID = Interlocked.Increment(ref lastInstanceID);
			Connected = true;
			pingTimer = new Timer(Ping, null, Timeout.Infinite, Timeout.Infinite);
		}

		public void PingTimerEnable(bool enable)
		{
			lock (pingTimer)
			{
				pingEnabled = enable;
				int due = enable ? PingInterval : Timeout.Infinite;
				pingTimer.Change(due, due);
			}
			log4net.l.log.InfoFormat("ClientRoot.PingTimerEnable({0}) instance:{1}", enable, InstanceID);
		}

		/// <summary>
		/// The ping takes the data lock, so it never overlaps a resume; once the timer is disabled no
		/// ping counts, not even one the timer had already queued.
		/// </summary>
		private void Ping(object state)
		{
			int writeLock;
			Lock.dl.EnterWriteLock(InstanceID, "Ping", out writeLock, PingInterval, null);
			try
			{
				lock (pingTimer)
				{
					if (!pingEnabled || !Connected)
						return;
					PingCount++;
				}
				if (log4net.l.log.IsDebugEnabled) log4net.l.log.DebugFormat("ClientRoot.Ping instance:{0} count:{1}", InstanceID, PingCount);
			}
			finally
			{
				Lock.dl.ExitWriteLock(InstanceID, "Ping", writeLock);
			}
		}

		/// <summary>The machine goes to sleep: the server link is closed.</summary>
		public void Standby()
		{
			Connected = false;
			log4net.l.log.InfoFormat("ClientRoot.Standby instance:{0}", InstanceID);
		}

		/// <summary>The machine woke up: with reconnect the server link is opened again.</summary>
		public void Resume(bool reconnect)
		{
			if (reconnect)
				Connected = true;
			log4net.l.log.InfoFormat("ClientRoot.Resume({0}) instance:{1} connected:{2}", reconnect, InstanceID, Connected);
		}

		/// <summary>The user logged off: no patient and no user stay selected.</summary>
		public void ResetPatientAndUser()
		{
			CurrentPatient = null;
			CurrentUser = null;
			log4net.l.log.InfoFormat("ClientRoot.ResetPatientAndUser instance:{0}", InstanceID);
		}

		public void Dispose()
		{
			PingTimerEnable(false);
			pingTimer.Dispose();
		}
	}
}
