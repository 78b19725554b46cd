/*
 * Describes one migration upload; FileId, the serialized time zone info and the patient group id
 * are marked Required for data-annotation validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velnelin.Cloud.App.Public.Model.DataMigrationServices
{
    public class UploadInfo
    {
        /// <summary>
        /// A string here, unlike the Guid FileId of the status reply types.
        /// </summary>
        [Required]
        public string FileId { get; set; }
        public string Password { get; set; }
        [Required]
        public string SerializedTimeZoneInfo { get; set; }
        public string FilePath { get; set; }
        public byte[] FileData { get; set; }
        [Required]
        public Guid PatientGroupId { get; set; }
        public List<string> Tags { get; set; }
    }
}
