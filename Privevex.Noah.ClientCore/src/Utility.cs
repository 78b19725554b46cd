namespace Privevex.Noah.ClientCore
{
	public static class Utility
	{
		/// <summary>
		/// A failed assertion is a fault in the caller: it is logged with the stack and thrown.
		/// </summary>
		public static void Assert(bool condition)
		{
			if (condition)
				return;

			string msg = "Assertion failed at " + System.Environment.StackTrace;
			log4net.l.log.Error(msg);
			throw new System.InvalidOperationException(msg);
		}
	}
}
