namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// How much of the user accounts a product may access
    /// </summary>
    public enum UserAccountAccessLevel
    {
    }
}
