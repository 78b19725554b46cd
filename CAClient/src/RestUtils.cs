using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Threading.Tasks;
using CommonLib.Dto;
using CommonLib.Dto.Request;
using CommonLib.Dto.Result;
using CommonLib.Enums;
using KeycloakAuth;
using Newtonsoft.Json;
using RestSharp;

namespace CAClient
{
    /// <summary>
    /// The CA server's REST API (base URL: appSettings "CaApiUrl"). Every call carries the signed-in
    /// user's access token; a refused token gives the session-expired message that MainForm.WriteLog
    /// recognises.
    /// </summary>
    public static class RestUtils
    {
        private const string SessionExpiredMessage = "Ваша сессия истекла, пожалуйста выполните повторный вход в программу!";
        /// <summary>
        /// Created on the first Send from appSettings and then reused, so a later change of
        /// CaApiUrl is not picked up.
        /// </summary>
        private static RestClient _restClient;

        public static AuthResult AuthResult { get; set; }

        /// <summary>
        /// Null when the server knows no client for the user.
        /// </summary>
        public static Task<ClientDto> GetClientByUserId(string userId)
        {
            return Send<ClientDto>(Method.Get, "api/clients/by-user/" + userId, isNotFoundNull: true);
        }

        public static async Task<IEnumerable<CertificateDto>> GetCertificates(Guid clientId)
        {
            // Awaited because Task<List<T>> does not convert to Task<IEnumerable<T>>; an empty
            // response body gives null, not an empty sequence.
            return await Send<List<CertificateDto>>(Method.Get, $"api/clients/{clientId}/certificates");
        }

        public static Task<AddCertificateRequestToCAResultDto> AddCertificateRequestToCA(SubjectDto subjectDto, CertificateDto certificateDto)
        {
            return Send<AddCertificateRequestToCAResultDto>(Method.Post, "api/certificate-requests", new { Subject = subjectDto, Certificate = certificateDto });
        }

        public static Task<ConfirmCertificateRequestResultDto> ConfirmCertificateRequest(ConfirmCertificateRequestRequestDto dto)
        {
            return Send<ConfirmCertificateRequestResultDto>(Method.Post, $"api/certificate-requests/{dto.RequestId}/confirm", dto);
        }

        public static Task<PushCertificateRequestResultDto> PushCertificateRequest(int requestId)
        {
            return Send<PushCertificateRequestResultDto>(Method.Post, $"api/certificate-requests/{requestId}/push");
        }

        public static Task<CertificateStatuses> CheckIsValidCertificate(string serialNumber)
        {
            return Send<CertificateStatuses>(Method.Get, $"api/certificates/{serialNumber}/status");
        }

        public static Task RevokeCertificate(CertificateSignedRequestDto dto)
        {
            // The response body is ignored; only a failed status matters, and it throws.
            return Send<object>(Method.Post, "api/certificates/revoke", dto);
        }

        public static Task ResumeCertificate(CertificateSignedRequestDto dto)
        {
            return Send<object>(Method.Post, "api/certificates/resume", dto);
        }

        public static Task<CreateStatementForRevokeResumeCertificateReportResultDto> CreateStatementForRevokeResumeCertificateReport(CreateStatementForRevokeResumeCertificateReportRequestDto dto)
        {
            return Send<CreateStatementForRevokeResumeCertificateReportResultDto>(Method.Post, "api/reports/revoke-resume-statement", dto);
        }

        public static Task<SoftVersionDto> GetSoftVersion(string softName)
        {
            return Send<SoftVersionDto>(Method.Get, "api/soft-versions/" + softName);
        }

        private static async Task<T> Send<T>(Method method, string resource, object body = null, bool isNotFoundNull = false)
        {
            if (_restClient == null)
            {
                _restClient = new RestClient(ConfigurationManager.AppSettings["CaApiUrl"]);
            }
            var request = new RestRequest(resource, method);
            // The token is read on every call, so a token replaced in AuthResult applies to the
            // next request; with no AuthResult the header holds "Bearer " alone.
            request.AddHeader("Authorization", "Bearer " + AuthResult?.AccessToken);
            if (body != null)
            {
                request.AddStringBody(JsonConvert.SerializeObject(body), DataFormat.Json);
            }
            var response = await _restClient.ExecuteAsync(request);
            // Checked before the 404 and success checks, so an expired session always gives the
            // message MainForm.WriteLog recognises.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new Exception(SessionExpiredMessage);
            }
            // Only callers that opt in get null for 404; for all others it throws below.
            if (isNotFoundNull && response.StatusCode == HttpStatusCode.NotFound)
            {
                return default(T);
            }
            if (!response.IsSuccessful)
            {
                // The transport error is preferred; the response body is shown only when there is
                // none.
                throw new Exception($"Ошибка запроса к серверу УЦ ({(int)response.StatusCode}): {response.ErrorMessage ?? response.Content}");
            }
            // An empty body gives default(T): null for classes, and for CertificateStatuses its
            // first member, NotDetermined.
            return string.IsNullOrEmpty(response.Content) ? default(T) : JsonConvert.DeserializeObject<T>(response.Content);
        }
    }
}
