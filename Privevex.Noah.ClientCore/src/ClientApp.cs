namespace Privevex.Noah.ClientCore
{
	/// <summary>
	/// Starts and stops the Noah client core for its host (the NoahClient service or its console mode).
	/// </summary>
	public class ClientApp
	{
		private ClientRoot root = null;

		/// <summary>
		/// Creates the client root, makes it Global.g_Root and starts its ping timer.
		/// </summary>
		public bool Start(string[] args, out ClientIF.INoahClient client, out int instanceId)
		{
			root = new ClientRoot();
			Global.g_Root = root;
			root.PingTimerEnable(true);

			log4net.l.log.InfoFormat("ClientApp.Start instance:{0} args:{1}", root.InstanceID, string.Join(" ", args ?? new string[0]));
			client = root;
			instanceId = root.InstanceID;
			return true;
		}

		/// <summary>
		/// Stops the ping timer, closes the server link and clears Global.g_Root.
		/// </summary>
		public void Stop()
		{
			root.Standby();
			root.Dispose();
			if (Global.g_Root == root)
				Global.g_Root = null;

			log4net.l.log.InfoFormat("ClientApp.Stop instance:{0}", root.InstanceID);
		}
	}
}
