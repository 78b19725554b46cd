namespace Velnelin.Cloud.Common.Public.Model
{
    /// <summary>
    /// The role a user account has in its tenant.
    /// </summary>
    public enum VelnelinRoleId
    {
    }
}
