namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// Payload entity for creating the setup of a module for a legacy patient
    /// </summary>
    public class CreatePatientSetupLegacyRequest
    {
        public int ModuleId { get; set; }

        public byte[] SetupData { get; set; }
    }
}
