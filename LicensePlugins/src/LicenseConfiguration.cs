/*
 * Finds the directory that holds licensing configuration for a plugin class that implements
 * several licensing data interfaces. It tries an app-domain override first, then a
 * "Configurations" folder under the binary path, then the binary path itself, and returns null
 * unless the chosen directory exists.
 */
using System;
using System.IO;
using Eagle._Attributes;
using Eagle._Components.Public;
using Eagle._Plugins;
namespace LicensePlugins
{
    [ObjectId("1ec90b73-6b3a-44d8-b864-53d0159fcc23")]
    class LicenseConfiguration : Default, Licensing.Interfaces.Public.IConfiguration, Licensing.Interfaces.Public.ILicensePluginData, Licensing.Interfaces.Public.ILicenseFlagsData, Licensing.Interfaces.Public.ILicenseCertificateData, Licensing.Interfaces.Public.ILicensePluginManagerData
    {
        public virtual string GetConfigurationDirectory()
        {
            // A value stored under this key that is not a string becomes null through "as", so it
            // is treated as no override.
            string directory = AppDomain.CurrentDomain.GetData("ConfigurationDirectory") as string;
            if(!string.IsNullOrEmpty(directory))
            {
                Utility.DebugTrace(String.Format("GetConfigurationDirectory: overridden {0}", Utility.FormatWrapOrNull(directory)), typeof(LicenseConfiguration).Name, TracePriority.High);
            }
            else
            {
                directory = Path.Combine(Utility.GetBinaryPath(), "Configurations");
                if(!Directory.Exists(directory))
                {
                    directory = Utility.GetBinaryPath();
                }
            }
            // An override is checked here but never falls back, so an override naming a missing
            // directory yields null.
            if(Directory.Exists(directory))
            {
                Utility.DebugTrace(String.Format("GetConfigurationDirectory: using {0}", Utility.FormatWrapOrNull(directory)), typeof(LicenseConfiguration).Name, TracePriority.Medium);
                return directory;
            }
            Utility.DebugTrace(String.Format("GetConfigurationDirectory: missing {0}", Utility.FormatWrapOrNull(directory)), typeof(LicenseConfiguration).Name, TracePriority.High);
            // Callers must handle null, which means no usable configuration directory was found.
            return null;
        }
    }
}
