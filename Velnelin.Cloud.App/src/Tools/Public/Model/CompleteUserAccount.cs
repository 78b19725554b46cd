using System;
using System.ComponentModel.DataAnnotations;
using Velnelin.Cloud.App.Public.Model;

namespace Velnelin.Cloud.App.Tools.Public.Model
{
    /// <summary>
    /// A complete user account entry, not just what is needed for display purposes, but everything
    /// that might be needed to reproduce the existing account in a new tenant.
    /// </summary>
    public class CompleteUserAccount : UserAccount
    {
        /// <summary>
        /// Short, unique username
        /// </summary>
        public string Initials { get; set; }

        /// <summary>
        /// Contains if the email address of the user account has been verified.
        /// </summary>
        public bool IsEmailVerified { get; set; }

        /// <summary>
        /// Contains if the account is currently locked, so the user can not login with it.
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// Contains the last time the password was reset by the user
        /// </summary>
        public DateTime? LastPasswordReset { get; set; }

        /// <summary>
        /// Last login date
        /// </summary>
        public DateTime? LastLogin { get; set; }

        /// <summary>
        /// A base definition of this User Profile
        /// </summary>
        public CompleteUserAccountBase CompleteBase { get; set; }
    }
}
