// Stand-in for the CA server (the certificate authority's REST API is not served here): a small HttpListener
// program on 127.0.0.1 holding clients, their certificates and the program versions in memory, loaded from
// data.json. Every API call's bearer token is checked with the sign-in server's userinfo endpoint; a
// refused token is answered 401. It also serves the update description (appcast) of each program.
// root-ca.key is the private key of the CA root that the client ships as ROOT_PMR_CA.
// Start: CAServer.exe [--url http://127.0.0.1:8543/] [--data data.json] [--keycloak http://127.0.0.1:8180/realms/keyvora]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using CommonLib.Dto;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CAServer
{
    class Client
    {
        public Guid Id { get; set; }
        public string UserId { get; set; }
        public string CommonName { get; set; }
    }

    class StoredCertificate : CertificateDto
    {
        public Guid ClientId { get; set; }
    }

    class SoftVersion
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Url { get; set; }
    }

    class Data
    {
        public List<Client> Clients { get; set; } = new List<Client>();
        public List<StoredCertificate> Certificates { get; set; } = new List<StoredCertificate>();
        public List<SoftVersion> SoftVersions { get; set; } = new List<SoftVersion>();
    }

    class Program
    {
        static Data _data;
        static string _keycloakRealmUrl;

        static void Main(string[] args)
        {
            string url = Arg(args, "--url", "http://127.0.0.1:8543/");
            _keycloakRealmUrl = Arg(args, "--keycloak", "http://127.0.0.1:8180/realms/keyvora").TrimEnd('/');
            _data = JsonConvert.DeserializeObject<Data>(File.ReadAllText(Arg(args, "--data", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"))));
            var listener = new HttpListener();
            listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
            listener.Start();
            Console.WriteLine("CA server stand-in listening on " + url);
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    Reply(context, 500, "text/plain", ex.Message);
                }
            }
        }

        static string Arg(string[] args, string name, string defaultValue)
        {
            int i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : defaultValue;
        }

        static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
            Console.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath);

            if (request.HttpMethod == "GET" && path.Length == 2 && path[0] == "updates" && path[1].EndsWith(".xml"))
            {
                var soft = _data.SoftVersions.FirstOrDefault(x => x.Name + ".xml" == path[1]);
                if (soft == null)
                {
                    Reply(context, 404, "text/plain", "Not found");
                    return;
                }
                Reply(context, 200, "text/xml", $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><item><version>{SecurityElement.Escape(soft.Version)}</version><url>{SecurityElement.Escape(soft.Url)}</url></item>");
                return;
            }
            if (path[0] != "api")
            {
                Reply(context, 404, "text/plain", "Not found");
                return;
            }
            string userId = UserIdOfToken(request.Headers["Authorization"]);
            if (userId == null)
            {
                Reply(context, 401, "text/plain", "Unauthorized");
                return;
            }

            if (request.HttpMethod == "GET" && path.Length == 4 && path[1] == "clients" && path[2] == "by-user")
            {
                if (path[3] != userId)
                {
                    Reply(context, 403, "text/plain", "Forbidden");
                    return;
                }
                var client = _data.Clients.FirstOrDefault(x => x.UserId == userId);
                if (client == null) Reply(context, 404, "text/plain", "Not found");
                else Json(context, client);
            }
            else if (request.HttpMethod == "GET" && path.Length == 4 && path[1] == "clients" && path[3] == "certificates")
            {
                var client = _data.Clients.FirstOrDefault(x => x.Id.ToString() == path[2] && x.UserId == userId);
                if (client == null) Reply(context, 404, "text/plain", "Not found");
                else Json(context, _data.Certificates.Where(x => x.ClientId == client.Id).ToList<CertificateDto>());
            }
            else if (request.HttpMethod == "GET" && path.Length == 3 && path[1] == "soft-versions")
            {
                var soft = _data.SoftVersions.FirstOrDefault(x => x.Name == path[2]);
                if (soft == null) Reply(context, 404, "text/plain", "Not found");
                else Json(context, new { soft.Version });
            }
            else
            {
                Reply(context, 404, "text/plain", "Not found");
            }
        }

        /// <summary>The "sub" the sign-in server's userinfo gives for the bearer token, or null when it refuses the token.</summary>
        static string UserIdOfToken(string authorization)
        {
            if (string.IsNullOrEmpty(authorization)) return null;
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.Authorization] = authorization;
                try
                {
                    return (string)JObject.Parse(client.DownloadString(_keycloakRealmUrl + "/protocol/openid-connect/userinfo"))["sub"];
                }
                catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return null;
                }
            }
        }

        static void Json(HttpListenerContext context, object value)
        {
            Reply(context, 200, "application/json; charset=utf-8", JsonConvert.SerializeObject(value));
        }

        static void Reply(HttpListenerContext context, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
