using Xunit;

namespace Licensing.Tests
{
    /// <summary>
    /// The add-on's commands through the stand-in host, one test a purpose. A command behind the
    /// licence gate ends at it: the gate reads its settings from the hidden resource store, which
    /// is not in this build, and no licence verifies without it.
    /// </summary>
    public sealed class CommandTests
    {
        private const string Refused = "Error hidden resource value 0 is not in this build";

        [Fact]
        public void KeyManagementRefusesWithoutAVerifiedLicence()
        {
            Host host = new Host("RemovePublicKey", "RequirePublicKey");

            host.Add("addPublicKey", typeof(global::Licensing.Transient.Commands.AddPublicKey));

            Assert.Equal("Error wrong # args: should be \"addpublickey [-noerror] [-noconsole] publicKey ?type ?variable??\"",
                host.Eval("addPublicKey"));

            Assert.Equal(Refused, host.Eval("addPublicKey 0A0B"));
            Assert.Equal(Refused, host.Eval("removePublicKey k"));
            Assert.Equal(Refused, host.Eval("requirePublicKey Identity 0A0B"));
        }

        [Fact]
        public void LicenceRequirementsRefuseAndTheEnvironmentIsChecked()
        {
            Host host = new Host();

            Assert.Equal(Refused, host.Eval("licensing requireLicense"));
            Assert.Equal(Refused, host.Eval("licensing requireComponent core"));
            Assert.Equal(Refused, host.Eval("licensing requireVersion 1.0"));
            Assert.Equal("Ok ", host.Eval("licensing requireEnvironment PATH"));
            Assert.Equal("Ok environment variable {NO_SUCH_VARIABLE_42} is not set",
                host.Eval("licensing requireEnvironment NO_SUCH_VARIABLE_42"));
        }

        [Fact]
        public void PolicyChangesRefuseWithoutAVerifiedLicence()
        {
            Host host = new Host("ChangeNetworkFlags", "ChangeLicensePolicy");

            host.Add("harpy", typeof(global::Licensing.Commands.Harpy));
            host.Add("security", typeof(global::Licensing.Commands.Security));

            Assert.Equal("Error wrong # args: should be \"harpy option ?arg ...?\"", host.Eval("harpy"));
            Assert.Equal(Refused, host.Eval("harpy activate"));
            Assert.Equal("Error hidden resource value 4088 is not in this build", host.Eval("security on"));
            Assert.Equal(Refused, host.Eval("changeNetworkFlags Identity"));
            Assert.Equal(Refused, host.Eval("changeLicensePolicy identity"));
        }

        [Fact]
        public void ScriptsAreEvaluatedWithCleanupWithoutErrorAndInASandbox()
        {
            Host host = new Host("DemoMode", "EvaluateInSandbox", "WaitForSandbox", "CleanupForSandbox");

            Assert.Equal("Ok True", host.Eval("licensing evaluateWithCleanup {demoMode 1} {}"));
            Assert.Equal("Error invalid cleanup script, must be empty", host.Eval("licensing evaluateWithCleanup {demoMode} x"));
            Assert.Equal("Ok Error {invalid command name \"nosuch\"}", host.Eval("licensing evaluateWithoutError nosuch"));
            Assert.Equal(Refused, host.Eval("licensing evaluateWithScope demoMode"));

            string id = host.Eval("evaluateInSandbox {} cookie").Substring("Ok ".Length);

            Assert.Equal("Ok True", host.Eval("waitForSandbox " + id + " 10000"));
            Assert.Equal("Ok ", host.Eval("cleanupForSandbox " + id));
            Assert.StartsWith("Error ", host.Eval("waitForSandbox " + id));
        }

        [Fact]
        public void LicenceStateModesAreSetAndReadBackAndOfflineModeRefuses()
        {
            Host host = new Host("DemoMode", "TestMode", "UnsetVariable", "OfflineMode", "WriteStatus");

            Assert.Equal("Ok ", host.Eval("demoMode"));
            Assert.Equal("Ok True", host.Eval("demoMode yes"));
            Assert.Equal("Ok True", host.Eval("demoMode"));
            Assert.Equal("Ok False", host.Eval("testMode off"));
            Assert.Equal("Error wrong # args: should be \"testMode [option]\"", host.Eval("testMode a b"));
            Assert.Equal("Ok demoMode", host.Eval("unsetVariable demoMode"));
            Assert.Equal("Ok ", host.Eval("demoMode"));
            Assert.Equal(Refused, host.Eval("offlineMode on"));
            Assert.StartsWith("Ok Interpreter: interpreter#", host.Eval("writeStatus Current"));
        }

        [Fact]
        public void TicketsAndLicenceRequestsAreRefused()
        {
            Host host = new Host("IssueTicket", "RedeemTicket");

            Assert.Equal(Refused, host.Eval("issueTicket machine"));
            Assert.Equal("Error hidden resource value 47280 is not in this build", host.Eval("redeemTicket ticket"));
            Assert.Equal(Refused, host.Eval("licensing requestLicense 5b5bcbad-0a8f-4c0e-8a4c-7ad1c3ae1c39"));
            Assert.Equal("Ok http://server.invalid/base/request/id",
                host.Eval("licensing joinUriParts http://server.invalid/base/ request/id"));
        }

        [Fact]
        public void DateBoundsRefuseWithoutAVerifiedLicence()
        {
            Host host = new Host("NotAfter", "NotBefore");

            Assert.Equal("Error wrong # args: should be \"notBefore date\"", host.Eval("notBefore"));
            Assert.Equal(Refused, host.Eval("notAfter 2099-01-01"));
            Assert.Equal(Refused, host.Eval("notBefore 2000-01-01"));
        }
    }
}
