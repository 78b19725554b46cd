/*
 * Works out where the program is running and turns that into a continent. The constructor calls an
 * external IP geolocation web service at once and synchronously. It deserializes the JSON reply
 * through GeoInfo and copies the country, IP and region into the read-only properties.
 * GetGeoLocationFreegeoip can be called afterwards to look up a given IP through an XML service,
 * and that call overwrites all properties. Continent queries take a two-letter country code,
 * either the stored CountryCode or the current culture's region, and map it to a continent
 * abbreviation through a static table. That abbreviation is then turned into the Continent enum or
 * a display name.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Globalization;
using System.Threading;
using log4net;
using System.Web.Script.Serialization;

namespace PRIVEVEX.Noah.CommonUtil
{
    /// <summary>
    /// With no explicit values the members number 0 to 6 in declared order, so Europe is also
    /// default(Continent).
    /// </summary>
    public enum Continent
    {
        Europe,
        Asia,
        NorthAmerica,
        Africa,
        Antarctica,
        SouthAmerica,
        AustraliaOceania
    }

    /// <summary>
    /// Target type for deserializing the JSON reply. SetValues only copies IP, Country and Region
    /// onward; Loc is never read in this class.
    /// </summary>
    public class GeoInfo
    {
        public string IP { get; set; }
        public string Country { get; set; }
        public string Region { get; set; }
        public string Loc { get; set; }
    }

    /// <summary>
    /// Data structure for the continentcode of noah 
    /// </summary>
    public class GeoLocation
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(GeoLocation));

        // IP and ISO 3166 country code, with latitude and longitude.
        public string IP { get; private set; }
        /// <summary>
        /// Set from the JSON "Country" value or the XML "CountryCode" element. This is the input to
        /// GetContinent and GetContinentAsString.
        /// </summary>
        public String CountryCode { get; private set; }
        public String CountryName { get; private set; }

        public string RegionCode { get; private set; }
        /// <summary>
        /// The JSON lookup fills RegionName from its region value but never sets RegionCode.
        /// </summary>
        public string RegionName { get; private set; }

        public string City { get; private set; }
        public string ZipCode { get; private set; }

        /// <summary>
        /// http://en.wikipedia.org/wiki/List_of_tz_database_time_zones
        /// </summary>
        public string TimeZone { get; private set; }

        /// <summary>
        /// Latitude and Longitude are kept as the service's raw text and are only filled by the XML
        /// lookup.
        /// </summary>
        public string Latitude { get; private set; }
        public string Longitude { get; private set; }
        public string MetroCode { get; private set; }

        /// <summary>
        /// Performs a network call during construction. If the call fails, every property stays
        /// null and the object is still usable: continent lookups on a null CountryCode fall back
        /// to Europe.
        /// </summary>
        public GeoLocation()
        {
            // use API service from ipinfo.io
            var json = GetGeoLocation();

            if (json != null)
            {
                SetValues(json);
            }
        }

        /// <summary>
        /// JavaScriptSerializer maps the JSON object onto GeoInfo's properties, and the result is
        /// cast back to GeoInfo.
        /// </summary>
        private void SetValues(string json)
        {
            var serializer = new JavaScriptSerializer();
            var geoInfo = (GeoInfo)serializer.Deserialize(json, typeof(GeoInfo));

            if (geoInfo != null)
            {
                // Each value is copied only when it is present, so a missing key leaves the
                // matching property at whatever it held before, which is null on a new object.
                if (geoInfo.Country != null)
                    CountryCode = geoInfo.Country;
                if (geoInfo.IP != null)
                    IP = geoInfo.IP;
                if (geoInfo.Region != null)
                    RegionName = geoInfo.Region;
            }
        }

        /// <summary>
        /// get the information from the API service
        /// </summary>
        private string GetGeoLocation()
        {
            try
            {
                var url = "http://ipinfo.io/geo";
                var request = (HttpWebRequest)WebRequest.Create(url);

                try
                {
                    // On success the whole body is read as UTF-8 text and returned unparsed;
                    // SetValues does the parsing.
                    var response = request.GetResponse();

                    using (var stream = response.GetResponseStream())
                    {
                        var reader = new StreamReader(stream, Encoding.UTF8);
                        return reader.ReadToEnd();
                    }
                }
                catch (WebException ex)
                {
                    // For an HTTP error reply the server's response body is read and logged.
                    // Execution then falls through to the final return null.
                    var response = ex.Response;
                    using (var stream = response.GetResponseStream())
                    {
                        var reader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                        var strXml = reader.ReadToEnd();
                        log.ErrorFormat("GeoLocation.GetGeoLocation: error: {0}", strXml);
                    }
                }
            }
            catch (Exception err)
            {
                // Any other failure, such as no network connection, is logged here, and the method
                // still returns null.
                log.ErrorFormat("GeoLocation.GetGeoLocation: {0}", err);
            }
            return null;
        }

        /// <summary>
        /// Returns the text of the first element with the given tag
        /// </summary>
        private static string GetXMLValue(XmlDocument doc, string Tag)
        {
            string TagValue;
            try
            {
                // Takes the first element with that tag anywhere in the document. When no such
                // element exists, reading it throws, and the catch below turns that into a logged
                // error.
                TagValue = doc.GetElementsByTagName(Tag)[0].InnerText;
            }
            catch (Exception err)
            {
                log.ErrorFormat("GeoLocation.GetXMLValue: ex: {0}", err);
                // A missing or unreadable tag gives an empty string, not null. So after an XML
                // lookup, absent fields read as "".
                TagValue = "";
            }
            return TagValue;
        }

        /// <summary>
        /// Retrieves geolocation for an IP address from Freegeoip.net
        /// 
        /// NOTE: This interface is done in a synchronous style
        /// </summary>
        /// <param name="ip">IP to look up</param>
        private void GetGeoLocationFreegeoip1(string ip)
        {
            try
            {
                if (log.IsDebugEnabled) log.DebugFormat("GeoLocation.GetGeoLocationFreegeoip1: ip: {0} ", ip);

                // The IP is appended to the request path as given. With an empty string the
                // service's path ends after the slash.
                var request = WebRequest.Create(new Uri("http://freegeoip.net/xml/" + ip)) as HttpWebRequest;
                if (request != null)
                {
                    request.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.0; SLCC1; .NET CLR 2.0.50727)";
                    using (var response = request.GetResponse() as HttpWebResponse)
                    {
                        if (response != null)
                        {
                            using (var reader = new StreamReader(response.GetResponseStream()))
                            {
                                var xmldoc = new XmlDocument();
                                // With no resolver, loading the document does not fetch DTDs or
                                // other external resources that the reply refers to.
                                xmldoc.XmlResolver = null;
                                xmldoc.Load(reader);

                                // Every property is assigned from the XML, which replaces any
                                // values the constructor's JSON lookup set, including CountryCode
                                // and RegionName.
                                this.IP = GetXMLValue(xmldoc, "IP");

                                // ISO 3166-1 (2 alpha digit) country code for mapping
                                this.CountryCode = GetXMLValue(xmldoc, "CountryCode");
                                this.CountryName = GetXMLValue(xmldoc, "CountryName");

                                // FIPS 10-4 (2 alpha digit) region code. FIPS110-4 Code: http://en.wikipedia.org/wiki/List_of_FIPS_region_codes
                                this.RegionCode = GetXMLValue(xmldoc, "RegionCode");
                                this.RegionName = GetXMLValue(xmldoc, "RegionName");

                                this.City = GetXMLValue(xmldoc, "City");
                                this.ZipCode = GetXMLValue(xmldoc, "ZipCode");
                                this.TimeZone = GetXMLValue(xmldoc, "TimeZone");

                                this.Latitude = GetXMLValue(xmldoc, "Latitude");
                                this.Longitude = GetXMLValue(xmldoc, "Longitude");

                                this.MetroCode = GetXMLValue(xmldoc, "MetroCode");
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                log.ErrorFormat("GeoLocation.GetGeoLocationFreegeoip1: ex:{0} ", err);
                // The error is logged and rethrown so the public wrapper can report failure as
                // false.
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the XML lookup and all property assignments finished without an
        /// exception. On false, properties may be partly updated, because assignments run one by
        /// one.
        /// </summary>
        public Boolean GetGeoLocationFreegeoip(string IP)
        {
            Boolean desired = false;
            try
            {
                this.GetGeoLocationFreegeoip1(IP);
                desired = true;
            }
            catch (Exception e)
            {
                log.ErrorFormat("GeoLocation.GetGeoLocationFreegeoip: ex:{0}", e);
            }
            return desired;
        }

        private string GetContinentFromCountry(string CountryCode)
        {
            // Fallback result. A code that is not in the table, an empty string, or null all yield
            // "EU", because the string comparison never matches any table row.
            string continentcode = "EU";
            try
            {
                // Scans the table rows in order and returns the first match, for example "JP"
                // finds the row {"JP","AS"} and gives "AS".
                for (int i = 0; i < ContryContinent.GetLength(0); i++)
                {
                    if (ContryContinent[i, 0] == CountryCode)
                        return ContryContinent[i, 1];
                }
            }
            catch (Exception)
            { }
            return continentcode;
        }

        private string ContinentFullNameFromAbb(string abb)
        {
            // Same row-by-row scan over the seven continent rows. For example "OC" gives
            // "Australia/Oceania".
            for (int i = 0; i < ContinentToFullName.GetLength(0); i++)
                if (ContinentToFullName[i, 0] == abb)
                    return ContinentToFullName[i, 1];
            // Returned for any abbreviation that is not in the table.
            return "<not found>";
        }

        /// <summary>
        /// Maps the seven two-letter continent abbreviations that the tables use onto the enum.
        /// </summary>
        public Continent ContinentFromAbb(string abb)
        {
            Continent c;

            switch (abb)
            {
                case "EU":
                    c = Continent.Europe;
                    break;
                case "AS":
                    c = Continent.Asia;
                    break;
                case "NA":
                    c = Continent.NorthAmerica;
                    break;
                case "AF":
                    c = Continent.Africa;
                    break;
                case "AN":
                    c = Continent.Antarctica;
                    break;
                case "SA":
                    c = Continent.SouthAmerica;
                    break;
                case "OC":
                    c = Continent.AustraliaOceania;
                    break;
                // Any other input, including null, is logged and raises ArgumentException. Callers
                // that build the abbreviation through GetContinentFromCountry get table values or
                // "EU".
                default:
                    log.ErrorFormat("GeoLocation.ContinentFromAbb: Unknown continent abbreviation {0}", abb);
                    throw new ArgumentException();
            }

            return c;
        }


        /// <summary>
        /// Two lookups in a row: country code to abbreviation, then abbreviation to display name.
        /// For example "BR" gives "SA", which gives "South America".
        /// </summary>
        public string GetContinentAsString()
        {
            return ContinentFullNameFromAbb(GetContinentFromCountry(this.CountryCode));
        }

        /// <summary>
        /// Same first step, then ContinentFromAbb. For example "AU" gives "OC", which gives
        /// Continent.AustraliaOceania; a null CountryCode gives Europe.
        /// </summary>
        public Continent GetContinent()
        {
            return ContinentFromAbb(GetContinentFromCountry(CountryCode));
        }

        /// <summary>
        /// Does not use any web lookup. The culture name, for example "de-DE", gives region "DE",
        /// which maps to "EU" and then Continent.Europe.
        /// </summary>
        public Continent GetContinentFromCurrentCulture()
        {
            return ContinentFromAbb(GetContinentFromCountry(new RegionInfo(Thread.CurrentThread.CurrentCulture.Name).TwoLetterISORegionName));
        }

        /// <summary>
        /// Each row holds a continent abbreviation in column 0 and its display name in column 1.
        /// Lookups match column 0 exactly, so the comparison is case-sensitive.
        /// </summary>
        private static string[,] ContinentToFullName =
        {
        { "EU", "Europe" },
        { "AS", "Asia"},
        { "NA", "North America" },
        { "AF", "Africa" },
        { "AN", "Antarctica" },
        { "SA", "South America" },
        { "OC", "Australia/Oceania" }
    };

        /// <summary>
        /// Each row holds an upper-case two-letter country code in column 0 and a continent
        /// abbreviation in column 1. Lookups compare exactly, so a lower-case code such as "de"
        /// finds no row and falls back to "EU".
        /// </summary>
        private static string[,] ContryContinent =
        {
            { "AD", "EU" },
            { "AE", "AS" },
            { "AF", "AS" },
            { "AG", "NA" },
            { "AI", "NA" },
            { "AL", "EU" },
            { "AM", "AS" },
            { "AN", "NA" },
            { "AO", "AF" },
            { "AP", "AS" },
            { "AQ", "AN" },
            { "AR", "SA" },
            { "AS", "OC" },
            { "AT", "EU" },
            { "AU", "OC" },
            { "AW", "NA" },
            { "AX", "EU" },
            { "AZ", "AS" },
            { "BA", "EU" },
            { "BB", "NA" },
            { "BD", "AS" },
            { "BE", "EU" },
            { "BF", "AF" },
            { "BG", "EU" },
            { "BH", "AS" },
            { "BI", "AF" },
            { "BJ", "AF" },
            { "BL", "NA" },
            { "BM", "NA" },
            { "BN", "AS" },
            { "BO", "SA" },
            { "BR", "SA" },
            { "BS", "NA" },
            { "BT", "AS" },
            { "BV", "AN" },
            { "BW", "AF" },
            { "BY", "EU" },
            { "BZ", "NA" },
            { "CA", "NA" },
            { "CC", "AS" },
            { "CD", "AF" },
            { "CF", "AF" },
            { "CG", "AF" },
            { "CH", "EU" },
            { "CI", "AF" },
            { "CK", "OC" },
            { "CL", "SA" },
            { "CM", "AF" },
            { "CN", "AS" },
            { "CO", "SA" },
            { "CR", "NA" },
            { "CU", "NA" },
            { "CV", "AF" },
            { "CX", "AS" },
            { "CY", "AS" },
            { "CZ", "EU" },
            { "DE", "EU" },
            { "DJ", "AF" },
            { "DK", "EU" },
            { "DM", "NA" },
            { "DO", "NA" },
            { "DZ", "AF" },
            { "EC", "SA" },
            { "EE", "EU" },
            { "EG", "AF" },
            { "EH", "AF" },
            { "ER", "AF" },
            { "ES", "EU" },
            { "ET", "AF" },
            { "EU", "EU" },
            { "FI", "EU" },
            { "FJ", "OC" },
            { "FK", "SA" },
            { "FM", "OC" },
            { "FO", "EU" },
            { "FR", "EU" },
            { "FX", "EU" },
            { "GA", "AF" },
            { "GB", "EU" },
            { "GD", "NA" },
            { "GE", "AS" },
            { "GF", "SA" },
            { "GG", "EU" },
            { "GH", "AF" },
            { "GI", "EU" },
            { "GL", "NA" },
            { "GM", "AF" },
            { "GN", "AF" },
            { "GP", "NA" },
            { "GQ", "AF" },
            { "GR", "EU" },
            { "GS", "AN" },
            { "GT", "NA" },
            { "GU", "OC" },
            { "GW", "AF" },
            { "GY", "SA" },
            { "HK", "AS" },
            { "HM", "AN" },
            { "HN", "NA" },
            { "HR", "EU" },
            { "HT", "NA" },
            { "HU", "EU" },
            { "ID", "AS" },
            { "IE", "EU" },
            { "IL", "AS" },
            { "IM", "EU" },
            { "IN", "AS" },
            { "IO", "AS" },
            { "IQ", "AS" },
            { "IR", "AS" },
            { "IS", "EU" },
            { "IT", "EU" },
            { "JE", "EU" },
            { "JM", "NA" },
            { "JO", "AS" },
            { "JP", "AS" },
            { "KE", "AF" },
            { "KG", "AS" },
            { "KH", "AS" },
            { "KI", "OC" },
            { "KM", "AF" },
            { "KN", "NA" },
            { "KP", "AS" },
            { "KR", "AS" },
            { "KW", "AS" },
            { "KY", "NA" },
            { "KZ", "AS" },
            { "LA", "AS" },
            { "LB", "AS" },
            { "LC", "NA" },
            { "LI", "EU" },
            { "LK", "AS" },
            { "LR", "AF" },
            { "LS", "AF" },
            { "LT", "EU" },
            { "LU", "EU" },
            { "LV", "EU" },
            { "LY", "AF" },
            { "MA", "AF" },
            { "MC", "EU" },
            { "MD", "EU" },
            { "ME", "EU" },
            { "MF", "NA" },
            { "MG", "AF" },
            { "MH", "OC" },
            { "MK", "EU" },
            { "ML", "AF" },
            { "MM", "AS" },
            { "MN", "AS" },
            { "MO", "AS" },
            { "MP", "OC" },
            { "MQ", "NA" },
            { "MR", "AF" },
            { "MS", "NA" },
            { "MT", "EU" },
            { "MU", "AF" },
            { "MV", "AS" },
            { "MW", "AF" },
            { "MX", "NA" },
            { "MY", "AS" },
            { "MZ", "AF" },
            { "NA", "AF" },
            { "NC", "OC" },
            { "NE", "AF" },
            { "NF", "OC" },
            { "NG", "AF" },
            { "NI", "NA" },
            { "NL", "EU" },
            { "NO", "EU" },
            { "NP", "AS" },
            { "NR", "OC" },
            { "NU", "OC" },
            { "NZ", "OC" },
            { "OM", "AS" },
            { "PA", "NA" },
            { "PE", "SA" },
            { "PF", "OC" },
            { "PG", "OC" },
            { "PH", "AS" },
            { "PK", "AS" },
            { "PL", "EU" },
            { "PM", "NA" },
            { "PN", "OC" },
            { "PR", "NA" },
            { "PS", "AS" },
            { "PT", "EU" },
            { "PW", "OC" },
            { "PY", "SA" },
            { "QA", "AS" },
            { "RE", "AF" },
            { "RO", "EU" },
            { "RS", "EU" },
            { "RU", "EU" },
            { "RW", "AF" },
            { "SA", "AS" },
            { "SB", "OC" },
            { "SC", "AF" },
            { "SD", "AF" },
            { "SE", "EU" },
            { "SG", "AS" },
            { "SH", "AF" },
            { "SI", "EU" },
            { "SJ", "EU" },
            { "SK", "EU" },
            { "SL", "AF" },
            { "SM", "EU" },
            { "SN", "AF" },
            { "SO", "AF" },
            { "SR", "SA" },
            { "ST", "AF" },
            { "SV", "NA" },
            { "SY", "AS" },
            { "SZ", "AF" },
            { "TC", "NA" },
            { "TD", "AF" },
            { "TF", "AN" },
            { "TG", "AF" },
            { "TH", "AS" },
            { "TJ", "AS" },
            { "TK", "OC" },
            { "TL", "AS" },
            { "TM", "AS" },
            { "TN", "AF" },
            { "TO", "OC" },
            { "TR", "EU" },
            { "TT", "NA" },
            { "TV", "OC" },
            { "TW", "AS" },
            { "TZ", "AF" },
            { "UA", "EU" },
            { "UG", "AF" },
            { "UM", "OC" },
            { "US", "NA" },
            { "UY", "SA" },
            { "UZ", "AS" },
            { "VA", "EU" },
            { "VC", "NA" },
            { "VE", "SA" },
            { "VG", "NA" },
            { "VI", "NA" },
            { "VN", "AS" },
            { "VU", "OC" },
            { "WF", "OC" },
            { "WS", "OC" },
            { "YE", "AS" },
            { "YT", "AF" },
            { "ZA", "AF" },
            { "ZM", "AF" },
            { "ZW", "AF" }
        };
    }
}
