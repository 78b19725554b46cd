/*
 * Selects status files by a list of ids and an optional time window bounded by NotBefore and
 * NotAfter.
 */
using System;
using System.Collections.Generic;

namespace Velnelin.Cloud.App.Public.Model.DataMigrationServices
{
    public class StatusRequest
    {
        public List<Guid> FileIds { get; set; }
        public DateTime? NotBefore { get; set; }
        public DateTime? NotAfter { get; set; }
    }
}
