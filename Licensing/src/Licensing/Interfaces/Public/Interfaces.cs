namespace Licensing.Interfaces.Public
{
    // Roles of the add-on's plug-in objects and of licence certificates. The add-on only implements, passes or
    // holds them; it calls nothing through them.
    public interface IConfiguration { string GetConfigurationDirectory(); }
    public interface ILicenseCommand { }
    public interface ILicenseCommandData { }
    public interface ILicensePluginData { }
    public interface ILicenseFlagsData { }
    public interface ILicenseCertificateData { }
    public interface ILicensePluginManagerData { }
    public interface ICertificate { }
    public interface ICertificateXml { }
}
