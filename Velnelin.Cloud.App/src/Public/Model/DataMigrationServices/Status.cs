/*
 * Lifecycle states of a status file; Undefined is zero, so it is the default value of an unset
 * Status.
 */
namespace Velnelin.Cloud.App.Public.Model.DataMigrationServices
{
    public enum Status
    {
        Undefined = 0,
        Waiting = 1,
        Processing = 2,
        Failed = 3,
        Completed = 4
    }
}
