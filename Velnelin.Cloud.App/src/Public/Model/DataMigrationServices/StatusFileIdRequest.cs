/*
 * Filters status files by state; every flag starts true, so all four states are included unless a
 * caller clears some.
 */
namespace Velnelin.Cloud.App.Public.Model.DataMigrationServices
{
    public class StatusFileIdRequest
    {
        public bool IncludeWaiting = true;
        public bool IncludeProcessing = true;
        public bool IncludeFailed = true;
        public bool IncludeCompleted = true;
    }
}
