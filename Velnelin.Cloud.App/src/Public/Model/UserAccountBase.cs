namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// The display fields of a user account, sent when one is created or updated
    /// </summary>
    public class UserAccountBase
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
