namespace Velnelin.Cloud.App.Public.Model.VelnelinClient
{
    /// <summary>
    /// The events an external velnelin client reports
    /// </summary>
    public enum VelnelinClientEventType
    {
    }
}
