using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    /// <summary>
    /// The "Noah machine" collection runs these tests one at a time. This test changes the
    /// process-wide default proxy and the thread culture.
    /// </summary>
    [Collection("Noah machine")]
    public class GeoLocationTests
    {
        /// <summary>
        /// Local HTTP stand-in for the two geo location services, reached as the proxy: it answers
        /// by the requested URL and records it.
        /// </summary>
        static Task<List<string>> ServeGeoServices(TcpListener listener, int requests)
        {
            return Task.Run(() =>
            {
                var urls = new List<string>();
                for (int i = 0; i < requests; i++)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        // Through a proxy the request line carries the absolute URL, so the second
                        // field is the full URL compared below.
                        string url = reader.ReadLine().Split(' ')[1];
                        // Headers are read up to the blank line before replying.
                        while (reader.ReadLine() != "") { }
                        urls.Add(url);
                        string body = url == "http://ipinfo.io/geo"
                            ? "{\"ip\": \"192.0.2.7\", \"country\": \"DK\", \"region\": \"Capital Region\", \"loc\": \"55.67,12.56\"}"
                            : "<Response><IP>198.51.100.4</IP><CountryCode>US</CountryCode><CountryName>United States</CountryName><City>Denver</City><TimeZone>America/Denver</TimeZone></Response>";
                        byte[] content = Encoding.UTF8.GetBytes(body);
                        // Content-Length and Connection: close make each request end on its own
                        // connection. That matches one AcceptTcpClient per request.
                        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(content, 0, content.Length);
                    }
                }
                return urls;
            });
        }

        [Fact]
        public void LocationAndContinentComeFromTheGeoServices()
        {
            // Port 0 lets the system pick a free port. It is read back when the proxy is set.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The proxy and culture are saved so the finally block can restore them for later
            // tests.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                // Exactly two requests are served, and the listener is running before GeoLocation
                // is made. Its constructor makes the first request.
                var served = ServeGeoServices(listener, 2);

                var geo = new GeoLocation();
                Assert.Equal("DK", geo.CountryCode);
                Assert.Equal("Capital Region", geo.RegionName);
                Assert.Equal(Continent.Europe, geo.GetContinent());

                Assert.True(geo.GetGeoLocationFreegeoip("198.51.100.4"));
                Assert.Equal("Denver", geo.City);
                // A reply without a zip element leaves ZipCode empty rather than null.
                Assert.Equal("", geo.ZipCode);
                Assert.Equal("North America", geo.GetContinentAsString());

                // The constructor's ipinfo request comes first, then freegeoip with the given IP
                // in the path.
                Assert.Equal(new[] { "http://ipinfo.io/geo", "http://freegeoip.net/xml/198.51.100.4" }, served.Result);

                Thread.CurrentThread.CurrentCulture = new CultureInfo("ja-JP");
                Assert.Equal(Continent.Asia, geo.GetContinentFromCurrentCulture());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                WebRequest.DefaultWebProxy = proxy;
                listener.Stop();
            }
        }
    }
}
