using System;
using System.ComponentModel.DataAnnotations;
using Velnelin.Cloud.App.Public.Model;
using Velnelin.Cloud.Common.Public.Model;

namespace Velnelin.Cloud.App.Tools.Public.Model
{
    /// <summary>
    /// Payload entity for requesting the update of an existing user account
    /// </summary>
    public class UpdateUserAccountRequest : UserAccountBase
    {
        /// <summary>
        /// Id of the user account that should be updated
        /// </summary>
        [Required]
        public Guid UserAccountId { get; set; }

        /// <summary>
        /// The role id the user has
        /// </summary>
        [Required]
        public VelnelinRoleId VelnelinRoleId { get; set; }

        /// <summary>
        /// A completebase of the new account
        /// </summary>
        [Required]
        public CompleteUserAccountBase CompleteBase { get; set; }
    }
}
