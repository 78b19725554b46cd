using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using KeycloakAuth;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CAClient.Tests
{
    /// <summary>
    /// Starts the sign-in and CA server stand-ins at the addresses of the tests' app.config, the CA server
    /// with its data.json where CAClient's newest version is 1.1.0.0; stops them at the end. A user of the tests'
    /// own, sidorov, is a client with no certificates yet.
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        public const int TokenLifetimeSeconds = 20;
        private const string SidorovUserId = "3f2c9d4e-7a1b-4c5d-8e9f-0a1b2c3d4e33";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "caclient-test-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> _keycloakOutput = new List<string>();
        private readonly Process _keycloak;
        private readonly Process _caServer;

        public StandIns()
        {
            // Mono's System.Web, first used in an AppDomain other than the default one (xunit runs tests in
            // one), swaps the configuration system for a web one without the appSettings. Let it swap now and
            // put the application's back, so the code under test keeps reading the tests' app.config.
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object appConfigSystem = configSystem.GetValue(null);
            System.Web.HttpUtility.ParseQueryString("a=b");
            configSystem.SetValue(null, appConfigSystem);
            var settings = ConfigurationManager.AppSettings;
            Keycloak = new KeycloakSettings
            {
                BaseUrl = settings["KeycloakBaseUrl"],
                Realm = settings["KeycloakRealm"],
                Client = settings["KeycloakClient"],
                SuccessPageUrl = settings["KeycloakSuccessPageUrl"]
            };
            Directory.CreateDirectory(_folder);
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            var data = JObject.Parse(File.ReadAllText(Path.Combine(bin, "data.json")));
            data["SoftVersions"][0]["Version"] = "1.1.0.0";
            ((JArray)data["Clients"]).Add(JObject.FromObject(new { Id = Guid.NewGuid(), UserId = SidorovUserId, CommonName = "Сидоров Олег Иванович", Email = "sidorov@mail.example", Organization = "Keyvora", Locality = "Tiraspol", Country = "MD" }));
            string dataFile = Path.Combine(_folder, "data.json");
            File.WriteAllText(dataFile, data.ToString());
            string usersFile = Path.Combine(_folder, "users.txt");
            File.WriteAllLines(usersFile, File.ReadAllLines(Path.Combine(bin, "users.txt")).Concat(new[] { $"sidorov;sidorov-pass;{SidorovUserId};EMAIL;no" }));
            _keycloak = Start(Path.Combine(bin, "KeycloakServer.exe"), $"--url {Keycloak.BaseUrl}/ --users \"{usersFile}\" --token-lifetime {TokenLifetimeSeconds}", _keycloakOutput);
            _caServer = Start(Path.Combine(bin, "CAServer.exe"), $"--url {settings["CaApiUrl"]} --data \"{dataFile}\" --keycloak {Keycloak.BaseUrl}/realms/{Keycloak.Realm}", new List<string>());
        }

        public KeycloakSettings Keycloak { get; }

        /// <summary>How many access codes the sign-in stand-in has sent to the user.</summary>
        public int AccessCodeCount(string user)
        {
            return AccessCodes(user).Count;
        }

        /// <summary>The access code sent to the user after the first previousCount ones (waits for it).</summary>
        public string WaitAccessCode(string user, int previousCount)
        {
            Ui.Pump(() => AccessCodeCount(user) > previousCount);
            return AccessCodes(user).Last();
        }

        private List<string> AccessCodes(string user)
        {
            lock (_keycloakOutput)
            {
                string prefix = $"Access code for {user}: ";
                return _keycloakOutput.Where(x => x.StartsWith(prefix)).Select(x => x.Substring(prefix.Length, 6)).ToList();
            }
        }

        private static Process Start(string exe, string arguments, List<string> output)
        {
            var process = new Process { StartInfo = new ProcessStartInfo("mono", $"\"{exe}\" {arguments}") { UseShellExecute = false, RedirectStandardOutput = true } };
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            Ui.Pump(() => { lock (output) return output.Any(x => x.Contains("listening")); });
            return process;
        }

        public void Dispose()
        {
            foreach (var process in new[] { _keycloak, _caServer })
            {
                if (process != null && !process.HasExited) process.Kill();
            }
            Directory.Delete(_folder, true);
        }
    }

    [CollectionDefinition("StandIns")]
    public class StandInsCollection : ICollectionFixture<StandIns>
    {
    }
}
