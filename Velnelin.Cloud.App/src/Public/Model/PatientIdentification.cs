namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// An identification a manufacturer gives a legacy patient.
    /// </summary>
    public class PatientIdentification
    {
    }
}
