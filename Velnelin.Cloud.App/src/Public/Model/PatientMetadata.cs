namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// A named value a module keeps for a patient, grouped by context.
    /// </summary>
    public class PatientMetadata
    {
        public int LegacyPatientId { get; set; }

        public int ModuleId { get; set; }

        public string Context { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
