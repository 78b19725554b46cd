using System.Linq;
using System.Net.NetworkInformation;
using log4net.Appender;
using log4net.Config;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    [Collection("Noah machine")]
    public class NetworkTests
    {
        [Fact]
        public void InterfacesAreLoggedAndAvailabilityChecked()
        {
            var memory = new MemoryAppender();
            // Log lines are captured in memory. The configuration is reset in finally so later
            // tests do not log into this appender.
            BasicConfigurator.Configure(memory);
            try
            {
                Network.LogNetworkInterfaces();
            }
            finally
            {
                log4net.LogManager.ResetConfiguration();
            }
            string[] lines = memory.GetEvents().Select(e => e.RenderedMessage).ToArray();
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            // The rendered messages are compared exactly, including the leading spaces and dot
            // padding.
            Assert.Contains("  Number of interfaces .................... : " + nics.Length, lines);
            // Mono has no GetIPv6Properties: the first adapter's IPv6 index ends the log there.
            Assert.Contains(nics[0].Description, lines);
            Assert.Contains("  Interface type .......................... : " + nics[0].NetworkInterfaceType, lines);

            Assert.False(Network.IsNetworkAvailable(long.MaxValue));
            // The best interface comes from iphlpapi.dll, which Mono has not.
            Assert.Equal("", Network.GetIPv4Address("127.0.0.1", false));
        }
    }
}
