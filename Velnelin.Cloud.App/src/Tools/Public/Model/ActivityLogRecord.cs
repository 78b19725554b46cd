/*
 * Stored form of an activity log entry: the shared base fields plus the record id, client and app
 * details, origin, tenant, initiating user, correlation id and event date.
 */
using System;

namespace Velnelin.Cloud.App.Tools.Public.Model
{
    public class ActivityLogRecord : ActivityLogRecordBase
    {
        public Guid ActivityLogRecordId { get; set; }

        public string ClientPrivateIp { get; set; }

        public string ClientPublicIp { get; set; }

        public string ClientComputerName { get; set; }

        public string AppVersion { get; set; }

        public string AppModuleName { get; set; }

        public string AppModuleVersion { get; set; }

        public ActivityLogOriginType Origin { get; set; }

        public string ClientId { get; set; }

        public Guid TenantId { get; set; }

        /// <summary>
        /// Nullable, so an entry with no initiating user account can leave it unset.
        /// </summary>
        public Guid? InitiatingUserAccountId { get; set; }

        public string CorrelationId { get; set; }

        public DateTime EventDate { get; set; }
    }
}
