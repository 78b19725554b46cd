using System;
using System.Globalization;
using App.Licensing;
using Eagle._Components.Public;
using Licensing.Components.Public;
using Xunit;

namespace Licensing.Tests
{
    public sealed class LicenseIdentifierTests
    {
        [Fact]
        public void CreatedFromClientDataShowsItsPropertiesThenIsDisposed()
        {
            Interpreter interpreter = new Interpreter();
            object clientData = "client";
            Guid id = Guid.NewGuid();

            // The arguments are positional. For example, "token" becomes Location, "tag" becomes
            // the domain name, and the trailing 3 and 2 become ProcessId and ManagedThreadId.
            LicenseIdentifier license = new LicenseIdentifier(
                CultureInfo.GetCultureInfo("de-DE"), clientData, "name", id, "group", "description", "token",
                null, 10UL, null, null, null, interpreter, null, null, null, null, "vendor", "product",
                new byte[] { 1, 2, 3 }, null, "author", "comment", "key", "tag", null, null, null, "label",
                "summary", null, null, "checksum", ConfigurationPhase.Manual, TrustFlags.None, PolicyType.None,
                null, 3, 2, true, false, false, false, false, true, false, false, false, false, false);

            Assert.Equal("name", license.Name);
            Assert.Equal(IdentifierKind.Interpreter, license.Kind);
            Assert.Equal(id, license.Id);
            Assert.Equal("token", license.Location);
            Assert.Equal(ConfigurationPhase.Manual, license.Phase);
            Assert.Equal(2, license.Attempts);
            Assert.Same(clientData, license.ClientData);
            Assert.Same(interpreter, license.GetInterpreter());
            Assert.Equal("de-DE", license.CultureInfo.Name);
            Assert.Equal("tag", license.GetDomainName());

            string text = license.ToString();
            // WeakId shows the client data.
            Assert.StartsWith("{WeakId client} {Name name} {Kind Interpreter}", text);
            Assert.Contains("{LeaseTimeout 10}", text);
            // Patch is the byte array in Base64: {1, 2, 3} gives "AQID".
            Assert.Contains("{Patch AQID}", text);
            Assert.Contains("{DomainName tag}", text);
            Assert.Contains("{PolicyType None}", text);
            Assert.EndsWith("{ProcessId 3} {ManagedThreadId 2} {Interactive True} {SoftOnly True}", text);

            // No licence verifies in this build, so the licence object grants no permission.
            Assert.False(license.CheckPermission("any"));

            license.Dispose();
            Assert.Throws<ObjectDisposedException>(() => license.Name);
            Assert.Throws<ObjectDisposedException>(() => license.ToString());
            // A second Dispose must not throw.
            license.Dispose();
        }

        [Fact]
        public void ThePolicyCallbackRefusesWithoutTheHiddenResources()
        {
            Result result = null;

            // The refusal happens in a type initializer, so the message is on the inner exception
            // and result is never set.
            TypeInitializationException e = Assert.Throws<TypeInitializationException>(
                () => Licensing.Policies.License.PolicyCallback(new Interpreter(), null, null, ref result));
            Assert.Equal("hidden resource value 14180 is not in this build", e.InnerException.Message);
            Assert.Null(result);
        }
    }
}
