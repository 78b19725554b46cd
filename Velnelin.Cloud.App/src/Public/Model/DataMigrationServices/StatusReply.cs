/*
 * Reports one status file's migration progress: state, creation and update times, processing
 * window, total and processed patient counts, failed patients, error text and tags.
 */
using Velnelin.Cloud.App.Public.Model.DataMigration;
using System;
using System.Collections.Generic;

namespace Velnelin.Cloud.App.Public.Model.DataMigrationServices
{
    public class StatusReply
    {
        public Guid FileId { get; set; }
        public Guid DataMigratorId { get; set; }
        public Status Status { get; set; }
        public DateTime StatusCreated { get; set; }
        public DateTime StatusUpdated { get; set; }
        /// <summary>
        /// Nullable, so a file whose processing has not started or finished can leave these unset.
        /// </summary>
        public DateTime? ProcessingStartedUTC { get; set; }
        public DateTime? ProcessingFinishedUTC { get; set; }
        public FailedPatient[] FailedPatients { get; set; }
        public int TotalPatients { get; set; }
        public int ProcessedPatients { get; set; }
        public string ErrorDescription { get; set; }
        public List<string> Tags { get; set; }
    }
}
