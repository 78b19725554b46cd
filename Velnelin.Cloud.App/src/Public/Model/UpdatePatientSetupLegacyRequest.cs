namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// Payload entity for replacing the setup data of a module for a legacy patient
    /// </summary>
    public class UpdatePatientSetupLegacyRequest
    {
        public byte[] SetupData { get; set; }
    }
}
