namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// The patient fields a product may request access to
    /// </summary>
    public enum PatientField
    {
    }
}
