/*
 * Identifies the component that produced an activity log record, stored in
 * ActivityLogRecord.Origin.
 */
namespace Velnelin.Cloud.App.Tools.Public.Model
{
    public enum ActivityLogOriginType
    {
        IdP = 0,

        VelnelinESApi = 1,

        VelnelinESApp = 2
    }
}
