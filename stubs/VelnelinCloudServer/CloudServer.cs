// Stand-in for the cloud app tools API server and its token endpoint, which cannot be had here.
// Serves the 13 calls of VelnelinCloudAppToolsApiClient over in-memory records (seeded from a
// records file), with bearer tokens from POST /token (client_credentials, refresh_token).
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Velnelin.Cloud.App.Public.Model;
using Velnelin.Cloud.App.Tools.Public.Model;
using Velnelin.Cloud.Common.Public.Model;
using Action = Velnelin.Cloud.App.Public.Model.Action;

[assembly: System.Reflection.AssemblyVersion("1.0.0.0")]

namespace VelnelinCloudServer
{
    public class CloudServer : IDisposable
    {
        public const string ApiVersion = "1.0";
        private static readonly TimeSpan TokenLifetime = TimeSpan.FromMinutes(5);

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { Converters = { new StringEnumConverter() } };

        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly Records records;
        private readonly Dictionary<string, Grant> accessTokens = new Dictionary<string, Grant>();
        private readonly Dictionary<string, string> refreshTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, int> versions = new Dictionary<string, int>();
        private readonly HashSet<string> idempotentIds = new HashSet<string>();

        public CloudServer(string prefix, string recordsFile)
        {
            records = JsonConvert.DeserializeObject<Records>(File.ReadAllText(recordsFile), Settings);
            listener.Prefixes.Add(prefix);
        }

        public List<ActivityLogRecord> ActivityLogs => records.ActivityLogs;

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                lock (sync)
                    Serve(context.Request, context.Response);
            }
            catch (Exception e)
            {
                Reply(context.Response, 500, e.Message);
            }
            finally
            {
                context.Response.Close();
            }
        }

        private void Serve(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.RawUrl.Split('?')[0].Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var method = request.HttpMethod;
            if (method == "POST" && path.Length == 1 && path[0] == "token")
            {
                ServeToken(request, response);
                return;
            }

            Grant grant = null;
            var authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || !accessTokens.TryGetValue(authorization.Substring(7), out grant) || grant.Expiry < DateTime.UtcNow)
            {
                Reply(response, 401, "A valid bearer token is required.");
                return;
            }
            if (path.Length < 3 || path[1] != "api")
            {
                Reply(response, 404, "No such call.");
                return;
            }
            if (path[0] != records.TenantId.ToString())
            {
                Reply(response, 403, new HttpStatus403Forbidden { Message = "The client has no access to tenant " + path[0] + "." });
                return;
            }

            var idempotentId = request.Headers["X-Idempotent-ID"];
            if (idempotentId != null && idempotentIds.Contains(idempotentId))
            {
                Reply(response, 409, new HttpStatus409Conflict { Message = "The request " + idempotentId + " has already been processed." });
                return;
            }

            var call = method + " " + string.Join("/", path.Skip(2));
            string[] v;
            if (Match(call, "GET VersionInfo/GetVersionInfo", out v))
                Reply(response, 200, new VersionInfo { Version = typeof(CloudServer).Assembly.GetName().Version.ToString(), ApiVersion = ApiVersion });
            else if (Match(call, "GET Patients/legacy/*/Setup/bymodule/*", out v))
                ReplyRecord(response, records.Setups.FirstOrDefault(s => s.LegacyPatientId == int.Parse(v[0]) && s.ModuleId == int.Parse(v[1])), "setup/" + v[0] + "/" + v[1]);
            else if (Match(call, "POST Patients/legacy/patient/*/Setup", out v))
            {
                var body = ReadBody<CreatePatientSetupLegacyRequest>(request, response);
                if (body == null)
                    return;
                var key = "setup/" + v[0] + "/" + body.ModuleId;
                if (records.Setups.FirstOrDefault(s => s.LegacyPatientId == int.Parse(v[0]) && s.ModuleId == body.ModuleId) != null)
                {
                    Reply(response, 409, new HttpStatus409Conflict { Message = "The patient already has a setup for module " + body.ModuleId + "." });
                    return;
                }
                var setup = new PatientSetup { LegacyPatientId = int.Parse(v[0]), ModuleId = body.ModuleId, SetupData = body.SetupData };
                records.Setups.Add(setup);
                versions[key] = 1;
                ReplyRecord(response, setup, key);
            }
            else if (Match(call, "PUT Patients/legacy/patient/*/Setup/*", out v))
            {
                var setup = records.Setups.FirstOrDefault(s => s.LegacyPatientId == int.Parse(v[0]) && s.ModuleId == int.Parse(v[1]));
                var body = Updatable<UpdatePatientSetupLegacyRequest>(request, response, setup, "setup/" + v[0] + "/" + v[1]);
                if (body == null)
                    return;
                setup.SetupData = body.SetupData;
                ReplyRecord(response, setup, "setup/" + v[0] + "/" + v[1]);
            }
            else if (Match(call, "DELETE Patients/legacy/patient/*/Setup/*", out v))
                Remove(response, records.Setups, records.Setups.FirstOrDefault(s => s.LegacyPatientId == int.Parse(v[0]) && s.ModuleId == int.Parse(v[1])));
            else if (Match(call, "PUT Patients/legacy/patient/session/action/*", out v))
            {
                var action = records.Actions.FirstOrDefault(a => a.LegacyActionId == int.Parse(v[0]));
                var body = Updatable<UpdateActionLegacyRequest>(request, response, action, "action/" + v[0]);
                if (body == null)
                    return;
                action.Description = body.Description;
                action.PublicData = body.PublicData;
                action.PrivateData = body.PrivateData;
                action.LastModifiedDate = DateTime.UtcNow;
                ReplyRecord(response, action, "action/" + v[0]);
            }
            else if (Match(call, "DELETE Patients/legacy/patient/session/action/*", out v))
                Remove(response, records.Actions, records.Actions.FirstOrDefault(a => a.LegacyActionId == int.Parse(v[0])));
            else if (Match(call, "GET Patients/legacy/*/Metadata/bycontext/*", out v))
            {
                var all = records.Metadata.Where(m => m.LegacyPatientId == int.Parse(v[0]) && m.Context == v[1]).ToList();
                var skip = int.Parse(request.QueryString["skip"] ?? "0");
                var take = int.Parse(request.QueryString["take"] ?? "100");
                Reply(response, 200, new PagedCollection<PatientMetadata> { Items = all.Skip(skip).Take(take).ToList(), TotalCount = all.Count });
            }
            else if (Match(call, "GET Patients/legacy/*/Metadata/bycontextandname/*/*/*", out v))
                ReplyRecord(response, records.Metadata.FirstOrDefault(m => m.LegacyPatientId == int.Parse(v[0]) && m.ModuleId == int.Parse(v[1]) && m.Context == v[2] && m.Name == v[3]), null);
            else if (Match(call, "GET Users/complete/*", out v))
                ReplyRecord(response, records.Users.FirstOrDefault(u => u.UserAccountId == Guid.Parse(v[0])), null);
            else if (Match(call, "GET Users/legacy/*", out v))
                ReplyRecord(response, records.Users.FirstOrDefault(u => u.LegacyUserAccountId == int.Parse(v[0])), null);
            else if (Match(call, "POST ActivityLogs", out v) || Match(call, "POST ActivityLogs/noreturn", out v))
            {
                var record = ReadBody<ActivityLogRecord>(request, response);
                if (record == null)
                    return;
                record.ActivityLogRecordId = Guid.NewGuid();
                record.ClientPrivateIp = request.Headers["X-Client-Private-Ip"];
                record.ClientPublicIp = request.Headers["X-Client-Public-Ip"];
                record.ClientComputerName = request.Headers["X-Client-Computer-Name"];
                record.AppVersion = request.Headers["X-App-Version"];
                record.AppModuleName = request.Headers["X-App-Module-Name"];
                record.AppModuleVersion = request.Headers["X-App-Module-Version"];
                record.Origin = ActivityLogOriginType.VelnelinESApi;
                record.ClientId = grant.ClientId;
                record.TenantId = records.TenantId;
                record.CorrelationId = request.Headers["X-Correlation-ID"];
                record.EventDate = DateTime.UtcNow;
                records.ActivityLogs.Add(record);
                Reply(response, call.EndsWith("noreturn") ? 202 : 200, call.EndsWith("noreturn") ? null : record);
            }
            else
                Reply(response, 404, "No such call.");

            if (idempotentId != null && response.StatusCode < 300)
                idempotentIds.Add(idempotentId);
        }

        private void ServeToken(HttpListenerRequest request, HttpListenerResponse response)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in new StreamReader(request.InputStream).ReadToEnd().Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2))
                form[Uri.UnescapeDataString(pair[0].Replace('+', ' '))] = Uri.UnescapeDataString(pair[1].Replace('+', ' '));
            form.TryGetValue("grant_type", out var grantType);
            form.TryGetValue("client_id", out var clientId);
            form.TryGetValue("client_secret", out var clientSecret);
            form.TryGetValue("refresh_token", out var refreshToken);

            string refreshedClientId;
            if (grantType == "client_credentials" && records.Clients.Any(c => c.ClientId == clientId && c.ClientSecret == clientSecret)
                || grantType == "refresh_token" && refreshToken != null && refreshTokens.TryGetValue(refreshToken, out refreshedClientId) && refreshedClientId == clientId)
            {
                if (refreshToken != null)
                    refreshTokens.Remove(refreshToken);
                var accessToken = Guid.NewGuid().ToString("N");
                var newRefreshToken = Guid.NewGuid().ToString("N");
                accessTokens[accessToken] = new Grant { ClientId = clientId, Expiry = DateTime.UtcNow + TokenLifetime };
                refreshTokens[newRefreshToken] = clientId;
                Reply(response, 200, new Dictionary<string, object> { { "access_token", accessToken }, { "token_type", "Bearer" }, { "expires_in", (int)TokenLifetime.TotalSeconds }, { "refresh_token", newRefreshToken } });
            }
            else
                Reply(response, 400, new Dictionary<string, string> { { "error", grantType == "refresh_token" ? "invalid_grant" : "invalid_client" } });
        }

        private static bool Match(string call, string pattern, out string[] values)
        {
            var callParts = call.Split('/');
            var patternParts = pattern.Split('/');
            var found = new List<string>();
            values = null;
            if (callParts.Length != patternParts.Length)
                return false;
            for (var i = 0; i < callParts.Length; i++)
            {
                if (patternParts[i] == "*")
                    found.Add(callParts[i]);
                else if (patternParts[i] != callParts[i])
                    return false;
            }
            values = found.ToArray();
            return true;
        }

        /// <summary>
        /// The body of a PUT, once the record exists and If-Match names its current version ("*" names any).
        /// </summary>
        private T Updatable<T>(HttpListenerRequest request, HttpListenerResponse response, object record, string key) where T : class
        {
            if (record == null)
            {
                Reply(response, 404, "Not found.");
                return null;
            }
            var etag = ETag(key);
            var ifMatch = request.Headers["If-Match"];
            if (ifMatch != "*" && ifMatch != etag)
            {
                Reply(response, 412, new ResourceErrorResponse<ModelValidationError>
                {
                    Message = "The record has changed since it was read.",
                    Errors = new List<ModelValidationError> { new ModelValidationError { Field = "If-Match", Message = "The current version is " + etag + "." } }
                });
                return null;
            }
            var body = ReadBody<T>(request, response);
            if (body != null)
                versions[key] = (versions.TryGetValue(key, out var version) ? version : 1) + 1;
            return body;
        }

        private void Remove<T>(HttpListenerResponse response, List<T> list, T record) where T : class
        {
            if (record == null)
            {
                Reply(response, 404, "Not found.");
                return;
            }
            list.Remove(record);
            Reply(response, 200, null);
        }

        private T ReadBody<T>(HttpListenerRequest request, HttpListenerResponse response) where T : class
        {
            T body = null;
            try { body = JsonConvert.DeserializeObject<T>(new StreamReader(request.InputStream).ReadToEnd(), Settings); }
            catch (JsonException) { }
            var results = new List<ValidationResult>();
            if (body != null && Validator.TryValidateObject(body, new ValidationContext(body), results, true))
                return body;
            Reply(response, 400, new ResourceErrorResponse<ModelValidationError>
            {
                Message = body == null ? "The body could not be read." : "The body is not valid.",
                Errors = results.Select(r => new ModelValidationError { Field = string.Join(",", r.MemberNames), Message = r.ErrorMessage }).ToList()
            });
            return null;
        }

        private string ETag(string key)
        {
            return "\"" + (versions.TryGetValue(key, out var version) ? version : 1) + "\"";
        }

        private void ReplyRecord(HttpListenerResponse response, object record, string key)
        {
            if (record == null)
            {
                Reply(response, 404, "Not found.");
                return;
            }
            if (key != null)
                response.AddHeader("ETag", ETag(key));
            Reply(response, 200, record);
        }

        private static void Reply(HttpListenerResponse response, int status, object body)
        {
            response.StatusCode = status;
            if (body == null)
                return;
            var text = body as string ?? JsonConvert.SerializeObject(body, Settings);
            var bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = body is string ? "text/plain; charset=utf-8" : "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private class Grant
        {
            public string ClientId { get; set; }

            public DateTime Expiry { get; set; }
        }

        private class Client
        {
            public string ClientId { get; set; }

            public string ClientSecret { get; set; }
        }

        /// <summary>
        /// The tenant this server serves, the clients that may sign in, and its records.
        /// </summary>
        private class Records
        {
            public Guid TenantId { get; set; }

            public List<Client> Clients { get; set; } = new List<Client>();

            public List<CompleteUserAccount> Users { get; set; } = new List<CompleteUserAccount>();

            public List<Action> Actions { get; set; } = new List<Action>();

            public List<PatientMetadata> Metadata { get; set; } = new List<PatientMetadata>();

            public List<PatientSetup> Setups { get; set; } = new List<PatientSetup>();

            public List<ActivityLogRecord> ActivityLogs { get; set; } = new List<ActivityLogRecord>();
        }
    }
}
