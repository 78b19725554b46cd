using System;
using System.IO;
using Eagle._Components.Public;
using Eagle._Interfaces.Public;
using Licensing.Interfaces.Public;
using Xunit;

namespace Licensing.Tests
{
    public sealed class LicenseConfigurationTests
    {
        [Fact]
        public void AnOverrideIsUsedOnlyWhileItsFolderExists()
        {
            IConfiguration configuration = ConfigurationProbe.Load();

            using (TempFolder folder = new TempFolder())
            {
                try
                {
                    // The override is read from domain data on every call, which is why one
                    // configuration object gives different results.
                    AppDomain.CurrentDomain.SetData("ConfigurationDirectory", folder.Path);
                    Assert.Equal(folder.Path, configuration.GetConfigurationDirectory());

                    AppDomain.CurrentDomain.SetData("ConfigurationDirectory", Path.Combine(folder.Path, "missing"));
                    // A path to a missing folder gives null, with no fallback to another folder.
                    Assert.Null(configuration.GetConfigurationDirectory());
                }
                finally
                {
                    // Cleared in finally so that other tests in this domain do not see the
                    // override.
                    AppDomain.CurrentDomain.SetData("ConfigurationDirectory", null);
                }
            }
        }

        [Fact]
        public void TheConfigurationsFolderBesideTheBinariesElseTheBinaryPath()
        {
            using (TempFolder folder = new TempFolder())
            {
                // The binaries are copied to a folder of the test's own, and the job runs in a domain based there.
                string binaries = Path.GetDirectoryName(typeof(LicenseConfigurationTests).Assembly.Location);

                // These assemblies are copied so that the probe's domain loads them from its own
                // base folder.
                foreach (string name in new[] { "Eagle.dll", "Licensing.dll", "LicensePlugins.dll", "Licensing.Tests.dll" })
                    File.Copy(Path.Combine(binaries, name), Path.Combine(folder.Path, name));

                // With no Configurations subfolder, the base folder itself is returned; once the
                // subfolder exists, the subfolder is returned.
                Assert.Equal(folder.Path, ConfigurationProbe.Run(folder.Path));

                string configurations = Directory.CreateDirectory(Path.Combine(folder.Path, "Configurations")).FullName;
                Assert.Equal(configurations, ConfigurationProbe.Run(folder.Path));
            }
        }
    }

    /// <summary>Runs GetConfigurationDirectory in a new application domain based in the given folder.</summary>
    internal static class ConfigurationProbe
    {
        /// <summary>
        /// Loads the configuration plug-in as the example host does: LicensePlugins.dll beside the binaries.
        /// </summary>
        public static IConfiguration Load()
        {
            IPlugin plugin = null;
            Result error = null;

            if (new Interpreter().LoadPlugin(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicensePlugins.dll"),
                    "LicensePlugins.LicenseConfiguration", null, ref plugin, ref error) != ReturnCode.Ok)
            {
                // The Result converts to the exception's message text.
                throw new InvalidOperationException(error);
            }

            return (IConfiguration)plugin;
        }

        public static string Run(string applicationBase)
        {
            // ApplicationBase sets BaseDirectory in the new domain, and Load uses it to find
            // LicensePlugins.dll.
            AppDomain domain = AppDomain.CreateDomain("probe", null, new AppDomainSetup { ApplicationBase = applicationBase });

            try
            {
                // Probe is static, so no object has to be marshaled into the domain. Its answer
                // comes back as a string through domain data.
                domain.DoCallBack(Probe);
                return (string)domain.GetData("result");
            }
            finally
            {
                // Unloaded in finally so that the probe's assemblies do not stay loaded in the
                // process, even when the probe throws.
                AppDomain.Unload(domain);
            }
        }

        private static void Probe()
        {
            AppDomain.CurrentDomain.SetData("result", Load().GetConfigurationDirectory());
        }
    }
}
