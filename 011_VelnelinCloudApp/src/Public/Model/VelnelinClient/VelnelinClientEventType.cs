namespace Velnelin.Cloud.App.Public.Model.VelnelinClient
{
    /// <summary>
    /// The events an external velnelin client reports
    /// </summary>
    public enum VelnelinClientEventType
    {
        Started = 0,

        Closed = 1,

        PatientSelected = 2
    }
}
