namespace Privevex.Noah.ClientCore
{
	public static class Global
	{
		/// <summary>
		/// The root of the running client: set by ClientApp.Start, cleared by ClientApp.Stop.
		/// </summary>
		public static ClientRoot g_Root = null;
	}
}
