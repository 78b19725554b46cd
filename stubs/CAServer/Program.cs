// Stand-in for the CA server (the certificate authority's REST API is not served here): a small HttpListener
// program on 127.0.0.1 holding clients, their certificates and requests and the program versions in memory,
// loaded from data.json. Every API call's bearer token is checked with the sign-in server's userinfo endpoint; a
// refused token is answered 401. It also serves the update description (appcast) of each program.
// Certificate requests: a request's application is confirmed by the client's signature with a valid certificate
// of its own, or, for a client that has none, by the CA's operator at the office:
// POST operator/certificate-requests/{id}/approve (no token); the next push then issues the certificate.
// GET crl/root.crl (no token) is the root's CRL, made anew on each request from the revoked and suspended
// certificates; each certificate issued names that URL, under the --url address, as its CRL distribution point.
// root-ca.key is the private key of the CA root that the client ships as ROOT_PMR_CA.
// Start: CAServer.exe [--url http://127.0.0.1:8543/] [--data data.json] [--keycloak http://127.0.0.1:8180/realms/keyvora]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using CommonLib.Dto;
using CommonLib.Dto.Request;
using CommonLib.Dto.Result;
using CommonLib.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static StandIns.HttpStandIn;

namespace CAServer
{
    class Client : ClientDto
    {
        public string UserId { get; set; }
    }

    class StoredCertificate : CertificateDto
    {
        public Guid ClientId { get; set; }
        /// <summary>The application is signed, or the operator approved the request: a push issues the certificate.</summary>
        [JsonIgnore]
        public bool IsConfirmed { get; set; }
        [JsonIgnore]
        public bool IsValid => CertificateClientStatus == CertificateClientStatuses.Valid && NotBefore <= DateTime.UtcNow && DateTime.UtcNow <= NotAfter;
        public RevocationReasons RevocationReason { get; set; }
        public DateTime? RevocationDate { get; set; }
    }

    class CertificateRequestBody
    {
        public SubjectDto Subject { get; set; }
        public CertificateDto Certificate { get; set; }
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
        const string ApplicationTitle = "Заявление на выдачу сертификата";
        static Data _data;
        static string _keycloakRealmUrl;
        static int _statementCount;

        static void Main(string[] args)
        {
            string url = Arg(args, "--url", "http://127.0.0.1:8543/");
            _keycloakRealmUrl = Arg(args, "--keycloak", "http://127.0.0.1:8180/realms/keyvora").TrimEnd('/');
            _data = JsonConvert.DeserializeObject<Data>(File.ReadAllText(Arg(args, "--data", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"))));
            CertificateAuthority.Load(AppDomain.CurrentDomain.BaseDirectory, url.TrimEnd('/') + "/crl/root.crl");
            Serve(url, "CA server stand-in", Handle);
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
            if (request.HttpMethod == "POST" && path.Length == 4 && path[0] == "operator" && path[3] == "approve")
            {
                var pending = _data.Certificates.FirstOrDefault(x => x.RequestId.ToString() == path[2] && x.CertificateClientStatus == CertificateClientStatuses.InProcess);
                if (pending == null)
                {
                    Reply(context, 404, "text/plain", "Not found");
                    return;
                }
                pending.IsConfirmed = true;
                Reply(context, 200, "text/plain", "Approved");
                return;
            }
            if (request.HttpMethod == "GET" && path.Length == 2 && path[0] == "crl" && path[1] == "root.crl")
            {
                context.Response.ContentType = "application/pkix-crl";
                context.Response.Close(CertificateAuthority.Crl(_data.Certificates.Where(x => x.CertificateClientStatus == CertificateClientStatuses.Revoke || x.CertificateClientStatus == CertificateClientStatuses.Pause)), false);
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
            else if (path.Length > 1 && (path[1] == "certificate-requests" || path[1] == "certificates" || path[1] == "reports"))
            {
                HandleCertificates(context, _data.Clients.FirstOrDefault(x => x.UserId == userId), path);
            }
            else
            {
                Reply(context, 404, "text/plain", "Not found");
            }
        }

        /// <summary>The certificate workflow of the signed-in user's client.</summary>
        static void HandleCertificates(HttpListenerContext context, Client client, string[] path)
        {
            var request = context.Request;
            var clientCertificates = _data.Certificates.Where(x => x.ClientId == client?.Id).ToList();
            var byRequestId = path.Length == 4 ? clientCertificates.FirstOrDefault(x => x.RequestId.ToString() == path[2]) : null;
            if (request.HttpMethod == "POST" && path.Length == 2 && path[1] == "certificate-requests" && client != null)
            {
                var body = Body<CertificateRequestBody>(request);
                if (CertificateAuthority.ReadRequest(body.Certificate.CSR) == null)
                {
                    Reply(context, 400, "text/plain", "Подпись запроса на сертификат (CSR) неверна.");
                    return;
                }
                var certificate = new StoredCertificate
                {
                    ClientId = client.Id,
                    Id = Guid.NewGuid(),
                    RequestId = _data.Certificates.Max(x => x.RequestId) + 1,
                    CommonName = body.Subject.CommonName,
                    SubjectDN = body.Subject.SubjectName,
                    SubjectSubTypeId = body.Subject.SubjectSubTypeId,
                    PrivateKeyDeviceTypeId = body.Certificate.PrivateKeyDeviceTypeId,
                    PrivateKeyDeviceTypeName = "Смарт-карта",
                    PrivateKeyDeviceName = body.Certificate.PrivateKeyDeviceName,
                    TokenSerialNumber = body.Certificate.TokenSerialNumber,
                    CSR = body.Certificate.CSR,
                    CertificateClientStatus = CertificateClientStatuses.InProcess
                };
                _data.Certificates.Add(certificate);
                Json(context, new AddCertificateRequestToCAResultDto { RequestId = certificate.RequestId, ReportBody = Application(certificate).ToList(), DocumentTitle = ApplicationTitle, DocumentRegistryCode = ApplicationCode(certificate) });
            }
            else if (request.HttpMethod == "POST" && path.Length == 4 && path[1] == "certificate-requests" && path[3] == "confirm" && byRequestId?.CertificateClientStatus == CertificateClientStatuses.InProcess)
            {
                var dto = Body<ConfirmCertificateRequestRequestDto>(request);
                if (!IsValidSigner(clientCertificates, CertificateAuthority.DocumentSigner(dto.PdfSignedBytes, Application(byRequestId))))
                {
                    Reply(context, 400, "text/plain", "Заявление не подписано действительным сертификатом клиента.");
                    return;
                }
                byRequestId.IsConfirmed = true;
                Json(context, new ConfirmCertificateRequestResultDto { BillReportPdfBytes = CertificateAuthority.Pdf("Keyvora CA", $"Invoice No. {byRequestId.RequestId}", "Issue of a qualified certificate: 1 x 100.00 MDL", "Total: 100.00 MDL") });
            }
            else if (request.HttpMethod == "POST" && path.Length == 4 && path[1] == "certificate-requests" && path[3] == "push" && byRequestId != null)
            {
                var result = new PushCertificateRequestResultDto { RequestId = byRequestId.RequestId };
                if (byRequestId.CertificateClientStatus != CertificateClientStatuses.InProcess)
                {
                    result.WarningMessage = $"Запрос {byRequestId.RequestId} уже обработан.";
                }
                else if (byRequestId.IsConfirmed)
                {
                    var issued = new System.Security.Cryptography.X509Certificates.X509Certificate2(CertificateAuthority.Issue(CertificateAuthority.ReadRequest(byRequestId.CSR)));
                    byRequestId.RawCertificate = Convert.ToBase64String(issued.RawData);
                    byRequestId.SerialNumber = issued.SerialNumber;
                    byRequestId.NotBefore = issued.NotBefore.ToUniversalTime();
                    byRequestId.NotAfter = issued.NotAfter.ToUniversalTime();
                    byRequestId.CertificateClientStatus = CertificateClientStatuses.Valid;
                    result.IsCertificateApproved = true;
                }
                else
                {
                    result.ReportsDocumentsType = ReportsDocumentsTypes.PKI_USER_WITH_REQ_1;
                    result.ReportBody = Application(byRequestId);
                    result.DocumentTitle = ApplicationTitle;
                    result.DocumentRegistryCode = ApplicationCode(byRequestId);
                }
                Json(context, result);
            }
            else if (request.HttpMethod == "GET" && path.Length == 4 && path[1] == "certificates" && path[3] == "status")
            {
                Json(context, Status(_data.Certificates.FirstOrDefault(x => x.SerialNumber == path[2])));
            }
            else if (request.HttpMethod == "POST" && path.Length == 3 && path[1] == "certificates" && (path[2] == "revoke" || path[2] == "resume"))
            {
                bool isRevoke = path[2] == "revoke";
                var document = new XmlDocument { PreserveWhitespace = true };
                document.LoadXml(Body<CertificateSignedRequestDto>(request).SignedXmlString);
                var revocation = isRevoke ? Deserialize<CertificateRevocationRequestDto>(document) : null;
                string serialNumber = isRevoke ? revocation.SerialNumber : Deserialize<ResumePausedCertificateRequestDto>(document).SerialNumber;
                var certificate = clientCertificates.FirstOrDefault(x => x.SerialNumber == serialNumber);
                if (!IsValidSigner(clientCertificates, CertificateAuthority.XmlSigner(document)))
                {
                    Reply(context, 400, "text/plain", "Запрос не подписан действительным сертификатом клиента.");
                }
                else if (certificate?.CertificateClientStatus != (isRevoke ? CertificateClientStatuses.Valid : CertificateClientStatuses.Pause))
                {
                    Reply(context, 400, "text/plain", $"Сертификат {serialNumber} не найден или находится в другом статусе.");
                }
                else
                {
                    certificate.CertificateClientStatus = !isRevoke ? CertificateClientStatuses.Valid
                        : revocation.RevocationReason == RevocationReasons.CertificateHold ? CertificateClientStatuses.Pause : CertificateClientStatuses.Revoke;
                    certificate.RevocationReason = isRevoke ? revocation.RevocationReason : RevocationReasons.Unspecified;
                    certificate.RevocationDate = isRevoke ? DateTime.UtcNow : (DateTime?)null;
                    Json(context, new { });
                }
            }
            else if (request.HttpMethod == "POST" && path.Length == 3 && path[1] == "reports" && path[2] == "revoke-resume-statement")
            {
                var dto = Body<CreateStatementForRevokeResumeCertificateReportRequestDto>(request);
                var certificate = clientCertificates.FirstOrDefault(x => x.Id == dto.CertificateId);
                if (certificate == null)
                {
                    Reply(context, 404, "text/plain", "Not found");
                    return;
                }
                bool isRevoke = dto.RevokeResumeAction == RevokeResumeActions.Revoke;
                var registry = new DocumentRegistryDto
                {
                    Title = isRevoke ? "Заявление на отзыв (приостановление) сертификата" : "Заявление на возобновление действия сертификата",
                    Code = $"{dto.RevokeResumeAction}-{certificate.SerialNumber}-{++_statementCount}"
                };
                Json(context, new CreateStatementForRevokeResumeCertificateReportResultDto
                {
                    // Without a valid certificate the statement is signed on paper, at the CA's office.
                    IsNeedToVisitCAOffice = !clientCertificates.Any(x => x.IsValid),
                    DocumentRegistryDto = registry,
                    ReportPdfBytes = CertificateAuthority.Pdf("Keyvora CA", "Statement of the certificate's holder", isRevoke ? "I ask to revoke (or suspend) the certificate" : "I ask to resume the certificate",
                        $"Serial number: {certificate.SerialNumber}", $"Document: {registry.Code}", $"Date: {DateTime.UtcNow:yyyy-MM-dd}")
                });
            }
            else
            {
                Reply(context, 404, "text/plain", "Not found");
            }
        }

        /// <summary>The application for the request's certificate that the client signs.</summary>
        static byte[] Application(StoredCertificate certificate)
        {
            return CertificateAuthority.Pdf("Keyvora CA", "Application for a certificate (PKI_USER_WITH_REQ_1)", $"Request No. {certificate.RequestId}",
                $"Token serial number: {certificate.TokenSerialNumber}", $"Document: {ApplicationCode(certificate)}");
        }

        static string ApplicationCode(StoredCertificate certificate)
        {
            return "PKI_USER_WITH_REQ_1-" + certificate.RequestId;
        }

        /// <summary>Whether the signer's certificate (DER) is a valid certificate of the client.</summary>
        static bool IsValidSigner(List<StoredCertificate> clientCertificates, byte[] signer)
        {
            return signer != null && clientCertificates.Any(x => x.IsValid && x.RawCertificate == Convert.ToBase64String(signer));
        }

        static CertificateStatuses Status(StoredCertificate certificate)
        {
            switch (certificate?.CertificateClientStatus)
            {
                case CertificateClientStatuses.Valid:
                    return certificate.NotAfter < DateTime.UtcNow ? CertificateStatuses.Expired : CertificateStatuses.Valid;
                case CertificateClientStatuses.Revoke:
                case CertificateClientStatuses.Pause:
                    return CertificateStatuses.Revoked;
                case CertificateClientStatuses.InProcess:
                case CertificateClientStatuses.InProcessForResume:
                    return CertificateStatuses.Pending;
                default:
                    return CertificateStatuses.NotDetermined;
            }
        }

        static T Body<T>(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }

        /// <summary>The request a signed XML document holds (the signature element is skipped).</summary>
        static T Deserialize<T>(XmlDocument document)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(new XmlNodeReader(document));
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
    }
}
