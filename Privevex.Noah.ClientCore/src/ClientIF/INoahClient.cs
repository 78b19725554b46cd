namespace Privevex.Noah.ClientIF
{
	/// <summary>
	/// The running Noah client, as ClientApp.Start hands it out. Nothing in this tree calls it beyond
	/// taking it from Start, so it declares no members.
	/// </summary>
	public interface INoahClient
	{
	}
}
