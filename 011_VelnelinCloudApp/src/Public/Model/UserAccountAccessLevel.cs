namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// How much of the user accounts a product may access
    /// </summary>
    public enum UserAccountAccessLevel
    {
        None = 0,

        Read = 1,

        ReadWrite = 2
    }
}
