namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// A legacy session, which groups the actions of one visit.
    /// </summary>
    public class Session
    {
    }
}
