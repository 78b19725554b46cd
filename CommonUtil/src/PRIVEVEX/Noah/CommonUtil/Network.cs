/*
 * Inspects local network adapters through System.Net.NetworkInformation and the Windows IP helper
 * library. GetIPv4Address resolves a host name, or takes a literal IPv4 address, and asks
 * GetBestInterface which local interface index would route to it. GetAddressfromAdapterIndex then
 * looks for an up, non-loopback IPv4 adapter with a gateway on that index and returns its first
 * IPv4 unicast address, which is the local address used to reach the endpoint. The last successful
 * name lookup is cached in two static fields. LogNetworkInterfaces writes a report for each
 * adapter, and IsNetworkAvailable checks whether a suitable adapter is up; failures are mostly
 * logged and turned into empty strings or false.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using static log4net.l;

namespace PRIVEVEX.Noah.CommonUtil
{
    public static class Network
    {
        #region unmanaged dll

        /// <summary>
        /// The value GetBestInterface returns on success. Any other value is treated as an error
        /// code.
        /// </summary>
        public const int NO_ERROR = 0;

        /// <summary>
        /// Returns the error code directly, and on success writes the index of the interface that
        /// would route to DestAddr.
        /// </summary>
        [DllImport("iphlpapi.dll", SetLastError = true)]
        // ReSharper disable once IdentifierTypo
        private static extern int GetBestInterface(uint DestAddr, out uint BestIfIndex);

        #endregion

        #region get ip

        /// <summary>
        /// Returns the last IPv4 and the last IPv6 unicast address in the adapter's list, since
        /// later matches overwrite earlier ones, together with the adapter's index for that
        /// protocol. Defaults are "" and -1 when nothing is found.
        /// </summary>
        private static void GetIPaddressesAndIndex(IPInterfaceProperties properties,
            out string IPv4,
            out int IPv4Index,
            out string IPv6,
            out int IPv6Index)
        {
            IPv4 = IPv6 = "";
            IPv4Index = IPv6Index = -1;

            var addresses = properties.UnicastAddresses;
            if (addresses == null) return;

            foreach (var ip in addresses)
            {
                if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                {
                    IPv4 = ip.Address.ToString();
                    // The index belongs to the whole adapter, not to the individual address.
                    var ipv4Properties = properties.GetIPv4Properties();
                    if (ipv4Properties != null)
                        IPv4Index = ipv4Properties.Index;
                }
                if (ip.Address.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    IPv6 = ip.Address.ToString();
                    IPv6Index = properties.GetIPv6Properties().Index;
                    var ipv6Properties = properties.GetIPv6Properties();
                    if (ipv6Properties != null)
                        IPv6Index = ipv6Properties.Index;
                }
            }
        }

        /// <summary>
        /// Writes one block per adapter to the log. Some fields are written without an
        /// IsInfoEnabled check, and log4net filters those by level.
        /// </summary>
        public static void LogNetworkInterfaces()
        {
            try
            {
                var ipproperties = IPGlobalProperties.GetIPGlobalProperties();
                var nics = NetworkInterface.GetAllNetworkInterfaces();
                if (log.IsInfoEnabled) log.InfoFormat("Network.LogNetworkInterfaces: ");

                log.InfoFormat("Network.LogNetworkInterfaces: Interface information for {0}.{1}     ",
                    ipproperties.HostName,
                    ipproperties.DomainName);
                // When no interfaces are found, the message goes to the console, not to the log.
                if (nics == null || nics.Length < 1)
                {
                    Console.WriteLine("  No network interfaces found.");
                    return;
                }

                log.InfoFormat("  Number of interfaces .................... : {0}", nics.Length);
                foreach (var adapter in nics)
                {
                    var IPv4 = false;
                    var IPv6 = false;

                    var properties = adapter.GetIPProperties();
                    log.InfoFormat("");
                    log.InfoFormat(adapter.Description);
                    // Underlines the description with '=' characters of the same length.
                    log.InfoFormat(string.Empty.PadLeft(adapter.Description.Length, '='));
                    log.InfoFormat("  Interface type .......................... : {0}", adapter.NetworkInterfaceType);
                    log.InfoFormat("  Physical Address ........................ : {0}",
                        adapter.GetPhysicalAddress().ToString());
                    log.InfoFormat("  Operational status ...................... : {0}", adapter.OperationalStatus);
                    var versions = "";

                    if (adapter.Supports(NetworkInterfaceComponent.IPv4))
                    {
                        versions = "IPv4";
                        IPv4 = true;
                    }

                    if (adapter.Supports(NetworkInterfaceComponent.IPv6))
                    {
                        if (versions.Length > 0)
                        {
                            versions += " ";
                        }
                        versions += "IPv6";
                        IPv6 = true;
                    }

                    // The addresses come from the unicast list, while IPv4 and IPv6 support come
                    // from Supports, so an adapter can support a protocol and still show "(not
                    // found)".
                    int IPv4Index, IPv6Index;
                    string IPv4Address, IPv6Address;
                    GetIPaddressesAndIndex(properties, out IPv4Address, out IPv4Index, out IPv6Address, out IPv6Index);
                    log.InfoFormat("  IP version .............................. : {0}", versions);
                    if (IPv4)
                    {
                        log.InfoFormat("  IPv4 address ............................ : {0}",
                            IPv4Address != "" ? IPv4Address : "(not found)");
                    }
                    if (IPv6)
                    {
                        log.InfoFormat("  IPv6 address ............................ : {0}",
                            IPv6Address != "" ? IPv6Address : "(not found)");
                    }

                    var sIndex = "";

                    // With both protocols supported, one index is printed only when both are known
                    // and equal. For example, 12 and 12 prints "12", while 12 and -1 prints the
                    // suspicious message with both values.
                    if (IPv4 & IPv6)
                    {
                        if (IPv4Index == -1 || IPv6Index == -1 || IPv4Index != IPv6Index)
                            sIndex = string.Format("suspicious adapter indexes: IPv4Index {0},  IPv6Index {1}",
                                IPv4Index, IPv6Index);
                        else sIndex = IPv4Index.ToString();
                    }
                    else if (IPv4 | IPv6)
                    {
                        // With only one protocol supported, the IPv4 index is preferred, falling
                        // back to the IPv6 index, which may be -1.
                        sIndex = IPv4Index != -1 ? IPv4Index.ToString() : IPv6Index.ToString();
                    }
                    if (sIndex != "") log.InfoFormat("  Adapter index ........................... : {0}", sIndex);
                    // The remaining fields are skipped for loopback adapters.
                    if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        // network.DnsSuffix does not work with Loopback devices
                        // see http://social.microsoft.com/Forums/hu-HU/netfxnetcom/thread/4871de2c-8e25-48f2-8276-2f58bf89911b
                        continue;
                    }
                    log.InfoFormat("  DNS suffix .............................. : {0}", properties.DnsSuffix);
                    // Loopback devices do not define IPv4 properties
                    if (adapter.Supports(NetworkInterfaceComponent.IPv4))
                    {
                        var ipv4 = properties.GetIPv4Properties();
                        log.InfoFormat("  MTU...................................... : {0}", ipv4.Mtu);
                        // WINS servers are listed, space-separated, only when the adapter uses
                        // WINS and has at least one server.
                        if (ipv4.UsesWins)
                        {
                            var WINSServers = properties.WinsServersAddresses;
                            if (WINSServers.Count > 0)
                            {
                                var winsAddresses = "";
                                foreach (IPAddress ip in WINSServers)
                                {
                                    winsAddresses += ip + " ";
                                }

                                winsAddresses = winsAddresses.TrimEnd(' ');
                                log.InfoFormat("  WINS Servers ............................ : {0} ", winsAddresses);
                            }
                        }
                    }

                    log.InfoFormat("  DNS enabled ............................. : {0}", properties.IsDnsEnabled);
                    log.InfoFormat("  Dynamically configured DNS .............. : {0}",
                        properties.IsDynamicDnsEnabled);
                    log.InfoFormat("  Receive Only ............................ : {0}", adapter.IsReceiveOnly);
                    log.InfoFormat("  Multicast ............................... : {0}", adapter.SupportsMulticast);
                    log.InfoFormat("");
                }
            }
            catch (Exception e)
            {
                // An exception stops the report, so adapters after the failing one are not logged.
                log.ErrorFormat("Network.LogNetworkInterfaces: Exception caught: {0}", e);
            }
        }
            
        /// <summary>
        /// Returns "" when no adapter matches. Candidates must be up, not loopback, support IPv4,
        /// have IPv4 properties and have at least one gateway.
        /// </summary>
        private static string GetAddressfromAdapterIndex(uint adapterIndex)
        {
            // find adapter
            var adapters = NetworkInterface.GetAllNetworkInterfaces()
                .Where(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .ToArray();

            foreach (var adapter in adapters)
            {
                try
                {
                    if (adapter.Supports(NetworkInterfaceComponent.IPv4) == false)
                    {
                        if (log.IsDebugEnabled) log.DebugFormat("Network.GetAddressfromAdapterIndex: AdapterName {0},  IPv4 not supported", adapter.Name);
                        continue;
                    }

                    // use index to lookup ip address
                    // Get this adapter's IP configuration.
                    var adapterProperties = adapter.GetIPProperties();
                    if (adapterProperties == null)
                    {
                        if (log.IsDebugEnabled) log.DebugFormat("Network.GetAddressfromAdapterIndex: AdapterName {0}, Could not retrieve adapter properties", adapter.Name);
                        continue;
                    }
                        
                    var properties = adapterProperties.GetIPv4Properties();
                    if (properties == null)
                    {
                        if (log.IsDebugEnabled) log.DebugFormat("Network.DisplayIPv4NetworkInterfaces: AdapterName {0}, No IPv4 properties", adapter.Name);
                        continue;
                    }

                    var gateways = adapterProperties.GatewayAddresses;
                    // Adapters without a gateway are skipped, so an index that belongs to a
                    // gateway-less adapter yields "".
                    if (gateways == null || gateways.Count < 1)
                    {
                        if (log.IsDebugEnabled) log.DebugFormat("Network.GetAddressfromAdapterIndex: AdapterName {0}, No gateway addresses", adapter.Name);
                        continue;
                    }                        

                    // Get the first IPv4 address that is associated with this adapter.
                    var unicastAddresses = adapterProperties.UnicastAddresses;
                    if (unicastAddresses == null)
                    {
                        if (log.IsDebugEnabled) log.DebugFormat("Network.GetIP: AdapterName {0}, No unicast addresses", adapter.Name);
                        continue;
                    }

                    foreach (var unicastAddress in adapterProperties.UnicastAddresses)
                    {
                        // Determine if this address is IPv4 and belongs to the adapter with the given index.
                        if (unicastAddress.Address.AddressFamily == AddressFamily.InterNetwork && properties.Index == adapterIndex)
                        {
                            // Discontinue the search, since an IPv4 address was
                            // found. Return the currently referenced IPAddress object.
                            var ip = unicastAddress.Address.ToString();
                            return ip;
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure on one adapter is logged, and the search continues with the next
                    // one.
                    log.ErrorFormat("Network.GetAddressfromAdapterIndex: AdapterName {0}, Exception caught: {1}", adapter.Name, e);
                }
            }

            log.ErrorFormat("Network.GetAddressfromAdapterIndex: No adapter found for index {0}", adapterIndex);
            return "";
        }

        /// <summary>
        /// A cache with one entry: the last host name that resolved to an IPv4 address, and that
        /// address.
        /// </summary>
        private static string EndPointDomainName;
        private static string IPEndPointDomainName;

        /// <summary>
        /// obtain ip address, either by using a known domain name or by supplying an existing ip
        /// </summary>
        /// <param name="endpointDomainNameOrIP"></param>
        /// <param name="isDomainName"></param>
        public static string GetIPv4Address(string endpointDomainNameOrIP, bool isDomainName = true)
        {
            uint adapterIndex;
            string ip4Address = null;
            try
            {
                if (isDomainName) // if not isDomainName, this is expected to be a valid ipv4 address
                {
                    // DNS is queried when the cache is empty or the name differs. For example, two
                    // calls with the same name perform only one lookup.
                    if (EndPointDomainName == null || IPEndPointDomainName == null || endpointDomainNameOrIP != EndPointDomainName)
                    {
                        var hostEntry = Dns.GetHostEntry(endpointDomainNameOrIP);
                        var addresses = hostEntry.AddressList;
                        // When the name has several IPv4 addresses, the last one in the list is
                        // kept.
                        foreach (var ipAddress in addresses)
                        {
                            if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
								ip4Address = ipAddress.ToString();
                        }
                        // The cache is updated only when an IPv4 address was found, so a failed
                        // lookup leaves the previous entry in place.
                        if (ip4Address != null)
                        {
                            EndPointDomainName = endpointDomainNameOrIP; // store key and value
                            IPEndPointDomainName = ip4Address;
                        }
                    }
                    else ip4Address = IPEndPointDomainName;
                }
                else
                    ip4Address = endpointDomainNameOrIP;

                if (ip4Address == null)
                {
                    log.ErrorFormat("Network.GetIPv4: Error finding IP4 for endpoint {0}", endpointDomainNameOrIP);
                    return "";
                }

                // IPAddress.Parse throws on text that is not an address. The catch block then
                // returns "".
                var destinyIpInterface = IPAddress.Parse(ip4Address);
                // Reading the address bytes in order into a uint keeps them in network byte order
                // in memory on a little-endian machine, which is the form the IP helper call
                // takes.
                var destinyIpAddress = BitConverter.ToUInt32(destinyIpInterface.GetAddressBytes(), 0);
                var result = GetBestInterface(destinyIpAddress, out adapterIndex);
                if (result != NO_ERROR)
                {
                    log.ErrorFormat("Network.GetIPv4Address: GetBestInterface error {0}", result);
                    return "";
                }

                // May still be "" when the chosen interface fails the adapter filters in
                // GetAddressfromAdapterIndex.
                var boundIp = GetAddressfromAdapterIndex(adapterIndex);
                return boundIp;
            }
            catch (Exception exception)
            {
                // Every failure in this method ends in an empty string, so callers test for ""
                // rather than catching exceptions.
                log.WarnFormat("Network.GetIPv4: Error finding IP4 for endpoint {0}, Exception {1}", endpointDomainNameOrIP, exception);
                return ""; 
            }
        }


        #endregion

        #region instance methods

        public static bool IsNetworkAvailable()
        {
            // A minimum speed of zero lets adapters of any reported speed pass the speed filter.
            return IsNetworkAvailable(0);
        }

        /// <summary>
        /// minimumSpeed is compared with NetworkInterface.Speed, which is in bits per second. An
        /// adapter passes when it is up, is not loopback or tunnel, is fast enough, has no
        /// "virtual" in its name or description and is not the loopback adapter matched by
        /// description.
        /// </summary>
        public static bool IsNetworkAvailable(long minimumSpeed)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                return false;

            foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Operational Status tells us if the interface is enabled; loopback interfaces are skipped
                if ((ni.OperationalStatus != OperationalStatus.Up)
                    || (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback))
                    continue;

                // Tunnel type should be excluded to avoid VPNs
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                    continue;

                // Set a minimum speed, if one is desired (default is zero)
                if (ni.Speed < minimumSpeed)
                    continue;

                // Exclude virtual network adapters
                if (ni.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0
                    || ni.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0)
                    continue;

                // Exclude the Microsoft Loopback Adapter
                if (ni.Description.Equals("Microsoft Loopback Adapter",
                    StringComparison.OrdinalIgnoreCase))
                    continue;

                // The first adapter that passes every filter ends the search.
                return true;
            }

            // Reached when the system reports a network but every adapter was filtered out.
            return false;
        }

        #endregion
    }
}
