namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// An identification a manufacturer gives a legacy patient.
    /// </summary>
    public class PatientIdentification
    {
        public int LegacyPatientId { get; set; }

        public int ManufacturerId { get; set; }

        public string Identification { get; set; }
    }
}
