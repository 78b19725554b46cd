/*
 * Request payload with exactly the fields and validation rules of ActivityLogRecordBase, adding
 * nothing.
 */
namespace Velnelin.Cloud.App.Tools.Public.Model
{
    public class CreateActivityLogRequest : ActivityLogRecordBase
    {
    }
}
