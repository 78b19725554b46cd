using System;
using System.ComponentModel.DataAnnotations;
using Velnelin.Cloud.App.Public.Model;

namespace Velnelin.Cloud.App.Tools.Public.Model
{
    /// <summary>
    /// Payload entity for requesting the creation of a new user account inside the tenant
    /// </summary>
    public class CreateUserAccountRequest : UserAccountBase
    {
        /// <summary>
        /// Id of the Patient Group the acccount is in initially
        /// </summary>
        [Required]
        public Guid InitialPatientGroupId { get; set; }

        /// <summary>
        /// Email address of the new user
        /// </summary>
        [Required]
        [EmailAddress]
        [DataType(DataType.EmailAddress)]
        [MaxLength(254)]
        public string EmailAddress { get; set; }

        /// <summary>
        /// To use the user account that exists with this id in the current tenant, if any
        /// </summary>
        public Guid? UserAccountId { get; set; }

        /// <summary>
        /// Initial Status of the new account
        /// </summary>
        public bool InitiallyDeactivated { get; set; }
        
        /// <summary>
        /// A completebase of the new account
        /// </summary>
        [Required]
        public CompleteUserAccountBase CompleteBase { get; set; }
    }
}
