// Stand-in for the Keycloak sign-in server (a sign-in service is not rebuilt): a small HttpListener program
// on 127.0.0.1 that walks a user through the pages the CA client's LoginForm reads (login form, access code
// with resend, forced password change), then swaps the authorization code for a signed JWT, and answers
// userinfo for the CA server stand-in. Users come from users.txt; the access code is "sent" by printing it.
// Start: KeycloakServer.exe [--url http://127.0.0.1:8180/] [--users users.txt] [--token-lifetime 300]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using static StandIns.HttpStandIn;

namespace KeycloakServer
{
    class User
    {
        public string Name, Password, Id, Channel;
        public bool MustChangePassword;
    }

    class Session
    {
        public string Id, Realm, ClientId, RedirectUri, State, Nonce, AccessCode;
        public User User;
    }

    class Program
    {
        static readonly ConcurrentDictionary<string, Session> Sessions = new ConcurrentDictionary<string, Session>();
        static readonly ConcurrentDictionary<string, Session> AuthorizationCodes = new ConcurrentDictionary<string, Session>();
        static readonly byte[] SigningKey = Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray();
        static readonly Random Random = new Random();
        static Dictionary<string, User> _users;
        static string _baseUrl;
        static int _tokenLifetime;

        static void Main(string[] args)
        {
            string url = Arg(args, "--url", "http://127.0.0.1:8180/");
            _baseUrl = url.TrimEnd('/');
            _tokenLifetime = int.Parse(Arg(args, "--token-lifetime", "300"));
            _users = File.ReadAllLines(Arg(args, "--users", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.txt")))
                .Where(x => x.Trim().Length > 0 && !x.StartsWith("#"))
                .Select(x => x.Split(';'))
                .ToDictionary(x => x[0], x => new User { Name = x[0], Password = x[1], Id = x[2], Channel = x[3], MustChangePassword = x[4] == "yes" });
            Serve(url, "Keycloak stand-in", Handle);
        }

        static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
            var query = request.QueryString;
            var form = request.HasEntityBody ? HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd()) : new System.Collections.Specialized.NameValueCollection();
            string action = path.Length >= 3 && path[0] == "realms" ? string.Join("/", path.Skip(2)) : string.Join("/", path);
            string realm = path.Length >= 2 ? path[1] : null;
            Console.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath);

            if (request.HttpMethod == "GET" && action == "protocol/openid-connect/auth")
            {
                var session = new Session
                {
                    Id = Guid.NewGuid().ToString("N"), Realm = realm, ClientId = query["client_id"],
                    RedirectUri = query["redirect_uri"], State = query["state"], Nonce = query["nonce"]
                };
                Sessions[session.Id] = session;
                context.Response.AppendHeader("Set-Cookie", $"AUTH_SESSION_ID={session.Id}; Path=/realms/{realm}/; HttpOnly");
                Page(context, LoginPage(session, null));
            }
            else if (request.HttpMethod == "POST" && action == "login-actions/authenticate")
            {
                Session session = FindSession(context);
                if (session == null) return;
                if (query["execution"] == "login")
                {
                    _users.TryGetValue(form["username"] ?? "", out User user);
                    if (user == null || user.Password != form["password"])
                    {
                        Page(context, LoginPage(session, "Invalid username or password."));
                        return;
                    }
                    session.User = user;
                    SendAccessCode(session);
                    Page(context, AccessCodePage(session, null));
                }
                else if (form["resend"] == "resendCode")
                {
                    SendAccessCode(session);
                    Page(context, AccessCodePage(session, null));
                }
                else if (session.AccessCode == null || form["emailCode"] != session.AccessCode)
                {
                    Page(context, AccessCodePage(session, "Invalid access code."));
                }
                else if (session.User.MustChangePassword)
                {
                    Redirect(context, $"{_baseUrl}/realms/{realm}/login-actions/required-action?execution=UPDATE_PASSWORD&session_code={session.Id}");
                }
                else
                {
                    RedirectWithCode(context, session);
                }
            }
            else if (action == "login-actions/required-action" && query["execution"] == "UPDATE_PASSWORD")
            {
                Session session = FindSession(context, request.HttpMethod == "POST");
                if (session == null) return;
                if (request.HttpMethod == "GET")
                {
                    Page(context, UpdatePasswordPage(session, null));
                }
                else if (form["password-new"] != form["password-confirm"])
                {
                    Page(context, UpdatePasswordPage(session, "Passwords don't match."));
                }
                else if (string.IsNullOrEmpty(form["password-new"]) || form["password-new"] == session.User.Password)
                {
                    Page(context, UpdatePasswordPage(session, "Invalid password: must not be equal to any of last 1 passwords."));
                }
                else
                {
                    session.User.Password = form["password-new"];
                    session.User.MustChangePassword = false;
                    Console.WriteLine($"Password of {session.User.Name} changed");
                    RedirectWithCode(context, session);
                }
            }
            else if (request.HttpMethod == "POST" && action == "protocol/openid-connect/token")
            {
                AuthorizationCodes.TryRemove(form["code"] ?? "", out Session session);
                if (form["grant_type"] != "authorization_code" || session == null || session.ClientId != form["client_id"] || session.RedirectUri != form["redirect_uri"])
                {
                    Reply(context, 400, "application/json", "{\"error\":\"invalid_grant\",\"error_description\":\"Code not valid\"}");
                    return;
                }
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                string issuer = $"{_baseUrl}/realms/{session.Realm}";
                string accessToken = Jwt($"{{\"exp\":{now + _tokenLifetime},\"iat\":{now},\"jti\":\"{Guid.NewGuid()}\",\"iss\":\"{issuer}\",\"sub\":\"{session.User.Id}\",\"typ\":\"Bearer\",\"azp\":\"{session.ClientId}\",\"session_state\":\"{session.Id}\",\"preferred_username\":\"{session.User.Name}\",\"scope\":\"openid roles\"}}");
                string idToken = Jwt($"{{\"exp\":{now + _tokenLifetime},\"iat\":{now},\"iss\":\"{issuer}\",\"aud\":\"{session.ClientId}\",\"sub\":\"{session.User.Id}\",\"typ\":\"ID\",\"nonce\":\"{session.Nonce}\",\"preferred_username\":\"{session.User.Name}\"}}");
                string refreshToken = Jwt($"{{\"exp\":{now + 1800},\"iat\":{now},\"iss\":\"{issuer}\",\"sub\":\"{session.User.Id}\",\"typ\":\"Refresh\"}}");
                Reply(context, 200, "application/json",
                    $"{{\"access_token\":\"{accessToken}\",\"expires_in\":{_tokenLifetime},\"refresh_expires_in\":1800,\"refresh_token\":\"{refreshToken}\",\"token_type\":\"Bearer\",\"id_token\":\"{idToken}\",\"not-before-policy\":0,\"session_state\":\"{session.Id}\",\"scope\":\"openid roles\"}}");
            }
            else if (request.HttpMethod == "GET" && action == "protocol/openid-connect/userinfo")
            {
                string payload = VerifiedPayload((request.Headers["Authorization"] ?? "").Replace("Bearer ", ""));
                if (payload == null)
                {
                    Reply(context, 401, "application/json", "{\"error\":\"invalid_token\"}");
                    return;
                }
                Reply(context, 200, "application/json", payload);
            }
            else if (request.HttpMethod == "GET" && path[0] == "success")
            {
                Page(context, "<p>Signed in. You may close this page.</p>");
            }
            else
            {
                Reply(context, 404, "text/plain", "Not found");
            }
        }

        /// <summary>The session named in the query (posts must carry its cookie); else answers the error page.</summary>
        static Session FindSession(HttpListenerContext context, bool isCookieNeeded = true)
        {
            Sessions.TryGetValue(context.Request.QueryString["session_code"] ?? "", out Session session);
            if (session == null)
            {
                Page(context, "<p>Page has expired</p>");
                return null;
            }
            if (isCookieNeeded && context.Request.Cookies["AUTH_SESSION_ID"]?.Value != session.Id)
            {
                Page(context, "<p>Cookie not found. Please make sure cookies are enabled in your browser.</p>");
                return null;
            }
            return session;
        }

        static void SendAccessCode(Session session)
        {
            session.AccessCode = Random.Next(0, 1000000).ToString("D6");
            Console.WriteLine($"Access code for {session.User.Name}: {session.AccessCode} (sent by {session.User.Channel})");
        }

        static void RedirectWithCode(HttpListenerContext context, Session session)
        {
            string code = Guid.NewGuid().ToString("N");
            AuthorizationCodes[code] = session;
            Sessions.TryRemove(session.Id, out _);
            Redirect(context, $"{session.RedirectUri}#state={session.State}&session_state={session.Id}&code={code}");
        }

        static string ActionUrl(Session session, string execution)
        {
            return $"{_baseUrl}/realms/{session.Realm}/login-actions/authenticate?session_code={session.Id}&amp;execution={execution}&amp;client_id={session.ClientId}";
        }

        static string LoginPage(Session session, string error)
        {
            return $"<h1>Sign in to your account</h1>{Error(error)}<form id=\"kc-form-login\" action=\"{ActionUrl(session, "login")}\" method=\"post\">" +
                "<input name=\"username\"><input name=\"password\" type=\"password\"><input type=\"hidden\" name=\"credentialId\"><input type=\"submit\" value=\"Sign In\"></form>";
        }

        static string AccessCodePage(Session session, string error)
        {
            return $"<h1>Enter access code({session.User.Channel})</h1>{Error(error)}<form id=\"kc-otp-login-form\" action=\"{ActionUrl(session, "otp")}\" method=\"post\">" +
                "<input name=\"emailCode\"><input type=\"submit\" value=\"Submit\"><button name=\"resend\" value=\"resendCode\">Resend code</button></form>";
        }

        static string UpdatePasswordPage(Session session, string error)
        {
            return $"<h1>Update password</h1>{Error(error)}<form id=\"kc-passwd-update-form\" action=\"{_baseUrl}/realms/{session.Realm}/login-actions/required-action?execution=UPDATE_PASSWORD&amp;session_code={session.Id}\" method=\"post\">" +
                "<input name=\"username\" type=\"hidden\"><input name=\"password-new\" type=\"password\"><input name=\"password-confirm\" type=\"password\"><input type=\"submit\" value=\"Submit\"></form>";
        }

        static string Error(string error)
        {
            return error == null ? "" : $"<span class=\"kc-feedback-text\">{HttpUtility.HtmlEncode(error)}</span>";
        }

        static string Jwt(string payload)
        {
            string unsigned = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + Base64Url(Encoding.UTF8.GetBytes(payload));
            using (var hmac = new HMACSHA256(SigningKey))
            {
                return unsigned + "." + Base64Url(hmac.ComputeHash(Encoding.ASCII.GetBytes(unsigned)));
            }
        }

        /// <summary>The payload JSON of a token this server signed and that has not expired; else null.</summary>
        static string VerifiedPayload(string token)
        {
            string[] parts = token.Split('.');
            if (parts.Length != 3 || Jwt(FromBase64Url(parts[1])) != token) return null;
            string payload = FromBase64Url(parts[1]);
            int i = payload.IndexOf("\"exp\":") + 6;
            long exp = long.Parse(new string(payload.Skip(i).TakeWhile(char.IsDigit).ToArray()));
            return exp > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? payload : null;
        }

        static string Base64Url(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        static string FromBase64Url(string text)
        {
            text = text.Replace('-', '+').Replace('_', '/');
            return Encoding.UTF8.GetString(Convert.FromBase64String(text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=')));
        }

        static void Page(HttpListenerContext context, string body)
        {
            Reply(context, 200, "text/html; charset=utf-8", "<!DOCTYPE html><html><head><title>Sign in</title></head><body>" + body + "</body></html>");
        }

        static void Redirect(HttpListenerContext context, string location)
        {
            context.Response.StatusCode = 302;
            context.Response.RedirectLocation = location;
            context.Response.Close();
        }
    }
}
