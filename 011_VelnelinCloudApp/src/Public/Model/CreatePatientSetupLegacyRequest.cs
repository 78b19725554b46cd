using System.ComponentModel.DataAnnotations;

namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// Payload entity for creating the setup of a module for a legacy patient
    /// </summary>
    public class CreatePatientSetupLegacyRequest
    {
        [Required]
        public int ModuleId { get; set; }

        [Required]
        public byte[] SetupData { get; set; }
    }
}
