namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// Payload entity for updating a legacy action
    /// </summary>
    public class UpdateActionLegacyRequest
    {
        public string Description { get; set; }

        public byte[] PublicData { get; set; }

        public byte[] PrivateData { get; set; }
    }
}
