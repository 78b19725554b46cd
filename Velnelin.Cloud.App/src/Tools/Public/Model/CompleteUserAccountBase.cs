namespace Velnelin.Cloud.App.Tools.Public.Model
{
    /// <summary>
    /// Base settings of a complete user account
    /// </summary>
    public class CompleteUserAccountBase
    {
        /// <summary>
        /// Sent with both the create and the update user account requests.
        /// </summary>
        public bool TwoFactorEnabled { get; set; }

        public int? TenantSsoMethodId { get; set; }
    }
}
