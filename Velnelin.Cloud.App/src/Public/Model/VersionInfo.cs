namespace Velnelin.Cloud.App.Public.Model
{
    /// <summary>
    /// Version of the running service and of the API it offers.
    /// </summary>
    public class VersionInfo
    {
        public string Version { get; set; }

        public string ApiVersion { get; set; }
    }
}
