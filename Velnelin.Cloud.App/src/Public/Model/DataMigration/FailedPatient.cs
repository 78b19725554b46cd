/*
 * Holds one failed patient entry from a migration: patient number and id, a UTC timestamp, a
 * migration count and a description. The constructor sets all five properties, and they stay
 * settable afterwards.
 */
using System;

namespace Velnelin.Cloud.App.Public.Model.DataMigration
{
    public class FailedPatient
    {
        public FailedPatient(string patientNo, Guid patientGuid, DateTime utcTimeStamp, int migrationCount, string description)
        {
            this.PatientNo = patientNo;
            this.PatientGuid = patientGuid;
            this.UtcTimeStamp = utcTimeStamp;
            this.MigrationCount = migrationCount;
            this.Description = description;
        }

        public string PatientNo { get; set; }
        public Guid PatientGuid { get; set; }
        public DateTime UtcTimeStamp { get; set; }
        public int MigrationCount { get; set; }
        public string Description { get; set; }
    }
}
