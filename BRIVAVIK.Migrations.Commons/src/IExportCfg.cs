namespace BRIVAVIK.Migrations.Commons
{
    /// <summary>
    /// The settings a migration hands to an export source when it initializes it.
    /// </summary>
    public interface IExportCfg
    {
    }
}
