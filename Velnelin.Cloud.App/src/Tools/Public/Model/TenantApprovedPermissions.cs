using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Velnelin.Cloud.App.Public.Model;

namespace Velnelin.Cloud.App.Tools.Public.Model
{
    /// <summary>
    /// Payload entity for getting the permissions of an es client
    /// </summary>
    public class TenantApprovedPermissions
    {
        /// <summary>
        /// Unique Permission
        /// </summary>
        public Guid TenantApprovedPermissionId { get; set; }
        /// <summary>
        /// Id of the ES client under which the user launched velnelin
        /// </summary>
        public string ClientId { get; set; }
        /// <summary>
        /// Responsible tenant for the es client
        /// </summary>
        public Guid TenantId { get; set; }
        /// <summary>
        /// Which Patient fields the not launched product should request
        /// </summary>
        public ISet<PatientField> RequestedPatientFields { get; set; }
        /// <summary>
        /// Which data types the not launched product should request
        /// </summary>
        public ISet<short> RequestedDataTypes { get; set; }
        /// <summary>
        /// Which Access Level should the not launched product request
        /// </summary>
        public UserAccountAccessLevel RequestedUserAccountAccessLevel { get; set; }
        /// <summary>
        /// Which Patient fields the not launched product is approved to access
        /// </summary>
        public ISet<PatientField> ApprovedPatientFields { get; set; }
        /// <summary>
        /// Which data types the not launched product is approved to access
        /// </summary>
        public ISet<short> ApprovedDataTypes { get; set; }
        /// <summary>
        /// Which Access Level is the not launched product approved to access
        /// </summary>
        public UserAccountAccessLevel ApprovedUserAccountAccessLevel { get; set; }
        /// <summary>
        /// The user who approved the permissions
        /// </summary>
        public Guid ApprovedByUserAccountId { get; set; }

        /// <summary>
        /// The requested value is kept next to the granted one, as with the fields, data types and
        /// access level above.
        /// </summary>
        public bool RequestedControlPatientManagement { get; set; }

        public bool GrantedControlPatientManagement { get; set; }

        /// <summary>
        /// Separate from GrantedControlPatientManagement; the two flags can differ.
        /// </summary>
        public bool PatientManagementAllowed { get; set; }
    }
}
