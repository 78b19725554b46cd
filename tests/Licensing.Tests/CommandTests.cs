using App.Licensing;
using Xunit;

namespace Licensing.Tests
{
    /// <summary>
    /// The add-on's commands through its plug-in in the stand-in host, one test a purpose. A command behind the
    /// licence gate ends at it: the gate reads its settings from the hidden resource store, which
    /// is not in this build, and no licence verifies without it.
    /// </summary>
    public sealed class CommandTests
    {
        /// <summary>
        /// The gate refuses at hidden value 0. A few commands stop at other values, and those are
        /// asserted literally.
        /// </summary>
        private const string Refused = "Error hidden resource value 0 is not in this build";

        [Fact]
        public void ThePluginRegistersTheSubCommandHandlersInTheLicensingEnsembleOnly()
        {
            Host host = new Host();

            Assert.Equal("Error wrong # args: should be \"licensing option ?arg ...?\"", host.Eval("licensing"));
            Assert.Equal("Ok True", host.Eval("licensing haveEnv PATH"));
            Assert.Equal("Ok False", host.Eval("licensing isDebuggerPresentOrAttached"));
            // Only the start of the option list is checked, so adding a sub-command does not break
            // this test.
            Assert.StartsWith("Error bad option \"nosuch\": must be continueWithNow, ", host.Eval("licensing nosuch"));
            // The sub-command handlers are not registered as top-level commands.
            Assert.Equal("Error invalid command name \"haveEnvironment\"", host.Eval("haveEnvironment PATH"));
        }

        [Fact]
        public void KeyManagementRefusesWithoutAVerifiedLicence()
        {
            Host host = new Host();

            // The argument count is checked before the gate, so a wrong count gives the usage
            // message instead of Refused.
            Assert.Equal("Error wrong # args: should be \"addpublickey [-noerror] [-noconsole] publicKey ?type ?variable??\"",
                host.Eval("addpublickey"));

            Assert.Equal(Refused, host.Eval("addpublickey 0A0B"));
            Assert.Equal(Refused, host.Eval("removepublickey k"));
            Assert.Equal(Refused, host.Eval("requirepublickey Identity 0A0B"));
        }

        [Fact]
        public void LicenceRequirementsRefuseAndTheEnvironmentIsChecked()
        {
            Host host = new Host();

            Assert.Equal(Refused, host.Eval("licensing requireLicense"));
            Assert.Equal(Refused, host.Eval("licensing requireComponent core"));
            Assert.Equal(Refused, host.Eval("licensing requireversion 1.0"));
            // requireEnvironment sits outside the gate. A set variable gives an empty Ok, and an
            // unset one gives an Ok carrying a message rather than an error.
            Assert.Equal("Ok ", host.Eval("licensing requireEnvironment PATH"));
            Assert.Equal("Ok environment variable {NO_SUCH_VARIABLE_42} is not set",
                host.Eval("licensing requireEnvironment NO_SUCH_VARIABLE_42"));
        }

        [Fact]
        public void PolicyChangesRefuseWithoutAVerifiedLicence()
        {
            Host host = new Host();

            Assert.Equal("Error wrong # args: should be \"harpy option ?arg ...?\"", host.Eval("harpy"));
            Assert.Equal(Refused, host.Eval("harpy activate"));
            Assert.Equal("Error hidden resource value 4088 is not in this build", host.Eval("security on"));
            Assert.Equal(Refused, host.Eval("changeNetworkFlags Identity"));
            Assert.Equal(Refused, host.Eval("changelicensepolicy identity"));
            // ksource is registered, but it has no body to run.
            Assert.Equal("Error command \"ksource\" has no body", host.Eval("ksource"));
        }

        [Fact]
        public void ScriptsAreEvaluatedWithCleanupWithoutErrorAndInASandbox()
        {
            Host host = new Host();

            Assert.Equal("Ok True", host.Eval("licensing evaluateWithCleanup {demoMode 1} {}"));
            // A cleanup script is accepted only when it is empty.
            Assert.Equal("Error invalid cleanup script, must be empty", host.Eval("licensing evaluateWithCleanup {demoMode} x"));
            // An error becomes an Ok that holds the error code and message as a list. The
            // following scripts still run.
            Assert.Equal("Ok Error {invalid command name \"nosuch\"}", host.Eval("licensing evaluateWithoutError nosuch"));
            Assert.Equal("Ok Error {invalid command name \"nosuch\"} Ok True", host.Eval("licensing evaluateWithoutError nosuch {demoMode 1}"));
            Assert.Equal(Refused, host.Eval("licensing evaluateWithScope demoMode"));

            // The sandbox's interpreter has the add-on's commands: its script fails into the error
            // log otherwise.
            string id = host.Eval("evaluate {demoMode 1} cookie").Substring("Ok ".Length);

            // True means the sandbox script finished within the given timeout.
            Assert.Equal("Ok True", host.Eval("wait " + id + " 10000"));
            Assert.DoesNotContain(ErrorLog.GetEntries(), entry => entry.StartsWith("sandbox " + id + ":"));
            Assert.Equal("Ok ", host.Eval("cleanup " + id));
            // After cleanup the id is unknown, so wait fails.
            Assert.StartsWith("Error ", host.Eval("wait " + id));
        }

        [Fact]
        public void LicenceStateModesAreSetAndReadBackAndOfflineModeRefuses()
        {
            Host host = new Host();

            // An unset mode reads back as an empty result, not as False.
            Assert.Equal("Ok ", host.Eval("demoMode"));
            Assert.Equal("Ok True", host.Eval("demoMode yes"));
            Assert.Equal("Ok True", host.Eval("demoMode"));
            Assert.Equal("Ok False", host.Eval("testMode off"));
            Assert.Equal("Error wrong # args: should be \"testMode [option]\"", host.Eval("testMode a b"));
            // unsetVariable returns the name it removed, and demoMode reads empty again
            // afterwards.
            Assert.Equal("Ok demoMode", host.Eval("unsetVariable demoMode"));
            Assert.Equal("Ok ", host.Eval("demoMode"));
            Assert.Equal(Refused, host.Eval("offlineMode on"));
            Assert.StartsWith("Ok Interpreter: interpreter#", host.Eval("writeStatus Current"));
        }

        [Fact]
        public void TicketsAndLicenceRequestsAreRefused()
        {
            Host host = new Host();

            Assert.Equal(Refused, host.Eval("issueTicket machine"));
            Assert.Equal("Error hidden resource value 47280 is not in this build", host.Eval("redeemTicket ticket"));
            Assert.Equal(Refused, host.Eval("licensing requestLicense 5b5bcbad-0a8f-4c0e-8a4c-7ad1c3ae1c39"));
            // The base's trailing slash and the relative part are joined without doubling the
            // slash.
            Assert.Equal("Ok http://server.invalid/base/request/id",
                host.Eval("licensing joinUriParts http://server.invalid/base/ request/id"));
        }

        [Fact]
        public void DateBoundsRefuseWithoutAVerifiedLicence()
        {
            Host host = new Host();

            Assert.Equal("Error wrong # args: should be \"notBefore date\"", host.Eval("notBefore"));
            Assert.Equal(Refused, host.Eval("notAfter 2099-01-01"));
            Assert.Equal(Refused, host.Eval("notBefore 2000-01-01"));
        }
    }
}
