namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// The setup data a module keeps for a legacy patient, one per module.
    /// </summary>
    public class PatientSetup
    {
        public int LegacyPatientId { get; set; }

        public int ModuleId { get; set; }

        public byte[] SetupData { get; set; }
    }
}
