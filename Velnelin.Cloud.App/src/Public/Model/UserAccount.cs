using System;

namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// A user account entry as needed for display purposes
    /// </summary>
    public class UserAccount : UserAccountBase
    {
        public Guid UserAccountId { get; set; }

        /// <summary>
        /// Id of the user in the legacy database
        /// </summary>
        public int LegacyUserAccountId { get; set; }

        public string EmailAddress { get; set; }
    }
}
