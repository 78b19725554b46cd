/*
 * Pairs a status file id with that file's current Status.
 */
using System;

namespace Velnelin.Cloud.App.Public.Model.DataMigrationServices
{
    public class StatusFileIdReply
    {
        public Guid FileId { get; set; }
        public Status Status { get; set; }
    }
}
