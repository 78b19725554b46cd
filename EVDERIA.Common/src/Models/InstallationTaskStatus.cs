namespace EVDERIA.Common.Models
{
    /// <summary>
    /// State of one step of the installation, as the setup shows it.
    /// </summary>
    public enum InstallationTaskStatus
    {
        RUNNING,
        COMPLETE,
        ERROR
    }
}
