/*
 * Activity fields shared by create requests and stored records, with data-annotation limits that
 * apply when the model is validated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velnelin.Cloud.App.Tools.Public.Model
{
    public class ActivityLogRecordBase
    {
        [Required]
        public ActivityLogActivityType ActivityType { get; set; }

        /// <summary>
        /// Required rejects a null or empty name, and MinLength(2) rejects a one-character name
        /// such as "A".
        /// </summary>
        [Required]
        [MinLength(2)]
        public string ActivityName { get; set; }

        public string ActivityTargetId { get; set; }

        public Guid? PatientId { get; set; }

        public string PatientNo { get; set; }

        /// <summary>
        /// Each name part is capped at 30 characters, so a 31-character name fails validation.
        /// </summary>
        [MaxLength(30)]
        public string PatientFirstName { get; set; }

        [MaxLength(30)]
        public string PatientMiddleName { get; set; }

        [MaxLength(30)]
        public string PatientLastName { get; set; }

        [MaxLength(1024)]
        public string Message { get; set; }

        public List<ActivityLogProperty> Properties { get; set; }
    }
}
