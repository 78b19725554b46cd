namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// The patient fields a product may request access to
    /// </summary>
    public enum PatientField
    {
        FirstName = 0,

        LastName = 1,

        DateOfBirth = 2,

        Gender = 3,

        Address = 4
    }
}
