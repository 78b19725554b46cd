using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Velnelin.Cloud.App.Public.Model;
using Velnelin.Cloud.App.Tools.ApiClient;
using Velnelin.Cloud.App.Tools.Public.Model;
using Velnelin.Cloud.Common.Public.Model;
using Xunit;

namespace CloudApi.Tests
{
    /// <summary>
    /// All tests in this class share one CloudServerFixture, so the server state stays between
    /// tests. Each test therefore uses its own legacy ids (2, 3, 101, 102) so one test's creates
    /// and deletes do not touch another's.
    /// </summary>
    public class ToolsApiClientTests : IClassFixture<CloudServerFixture>
    {
        private readonly CloudServerFixture fixture;
        private readonly VelnelinCloudAppToolsApiClient client;

        public ToolsApiClientTests(CloudServerFixture fixture)
        {
            this.fixture = fixture;
            client = fixture.Client;
        }

        /// <summary>
        /// A fresh id for every call. ErrorRepliesBecomeTypedApiExceptions passes the same value
        /// twice on purpose.
        /// </summary>
        private static string NewId() => Guid.NewGuid().ToString();

        [Fact]
        public async Task VersionInfoIsReadWithAClientCredentialsToken()
        {
            var version = (await client.GetVersionInfoAsync()).Result;

            Assert.Equal("1.0", version.ApiVersion);
            Assert.Equal("1.0.0.0", version.Version);

            // A client the caller hands in carries the requests.
            var handler = new CountingHandler();
            // Same arguments as wrongSecret further down, but with the right secret. The bool
            // selects the client-secret sign-in.
            var own = new VelnelinCloudAppToolsApiClient(fixture.BaseUrl, true, fixture.BaseUrl + "token", "tools-example", "example-secret", "tools", CloudServerFixture.TenantId);
            own.InitializeHttpClient(new HttpClient(handler));
            Assert.Equal("1.0", (await own.GetVersionInfoAsync()).Result.ApiVersion);
            // Only one request passes through the handed-in client for the whole sign-in and
            // version call.
            Assert.Equal(1, handler.Count);
        }

        /// <summary>
        /// Counts each request it forwards. The inner HttpClientHandler makes the requests reach
        /// the real fixture server.
        /// </summary>
        private sealed class CountingHandler : DelegatingHandler
        {
            public int Count;

            public CountingHandler() : base(new HttpClientHandler()) { }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
            {
                Count++;
                return base.SendAsync(request, cancellationToken);
            }
        }

        [Fact]
        public async Task PatientSetupIsCreatedReadUpdatedAndDeleted()
        {
            await client.PatientSetupsPostCreateLegacyAsync(2, new CreatePatientSetupLegacyRequest { ModuleId = 20, SetupData = new byte[] { 1, 2 } }, NewId());
            var read = await client.PatientSetupsGetByLegacyIdAndModuleIdAsync(2, 20);
            Assert.Equal(new byte[] { 1, 2 }, read.Result.SetupData);

            // The ETag from the read is sent as the precondition. A successful update must hand
            // back a different ETag.
            var updated = await client.PatientSetupsPutUpdateLegacyAsync(2, 20, new UpdatePatientSetupLegacyRequest { SetupData = new byte[] { 3 } }, read.Headers["ETag"].Single(), NewId());
            Assert.Equal(new byte[] { 3 }, updated.Result.SetupData);
            Assert.NotEqual(read.Headers["ETag"].Single(), updated.Headers["ETag"].Single());
            Assert.Equal(new byte[] { 3 }, (await client.PatientSetupsGetByLegacyIdAndModuleIdAsync(2, 20)).Result.SetupData);

            await client.PatientSetupsDeleteByLegacyIdAndModuleIdAsync(2, 20, NewId());
            var missing = await Assert.ThrowsAsync<ApiException>(() => client.PatientSetupsGetByLegacyIdAndModuleIdAsync(2, 20));
            Assert.Equal(404, missing.StatusCode);
        }

        [Fact]
        public async Task ActionIsUpdatedThenDeleted()
        {
            // "*" accepts whatever version action 101 currently has. ModuleId 20 is not in the
            // request and comes from the stored action.
            var updated = await client.ActionPutUpdateLegacyAsync(101, new UpdateActionLegacyRequest { Description = "Audiogram, checked", PublicData = new byte[] { 9 } }, "*", NewId());
            Assert.Equal("Audiogram, checked", updated.Result.Description);
            Assert.Equal(20, updated.Result.ModuleId);

            await client.ActionDeleteByLegacyIdAsync(101, NewId());
            // Deleting a second time shows that a deleted action answers 404.
            var missing = await Assert.ThrowsAsync<ApiException>(() => client.ActionDeleteByLegacyIdAsync(101, NewId()));
            Assert.Equal(404, missing.StatusCode);
        }

        [Fact]
        public async Task PatientMetadataIsPagedByContextAndFoundByModuleContextAndName()
        {
            var page = (await client.PatientMetadatasLegacyGetPagedByContextAsync(1, "Fitting", 1, 1)).Result;
            // Three matches in total, even though the page returned holds only one item.
            Assert.Equal(3, page.TotalCount);
            Assert.Equal("Program", page.Items.Single().Name);

            var volume = (await client.PatientMetadatasLegacyGetByContextAndNameAsync(1, 21, "Fitting", "Volume")).Result;
            Assert.Equal("3", volume.Value);
        }

        [Fact]
        public async Task UserAccountIsFoundByLegacyIdAndById()
        {
            var byLegacyId = (await client.UserAccountsGetByLegacyIdAsync(7)).Result;
            var complete = (await client.CompleteUserAccountsGetByIdAsync(byLegacyId.UserAccountId)).Result;

            Assert.Equal("AB", complete.Initials);
            Assert.Equal(7, complete.LegacyUserAccountId);
            Assert.True(complete.CompleteBase.TwoFactorEnabled);
        }

        [Fact]
        public async Task ActivityLogIsStoredWithAndWithoutReply()
        {
            // The AppModuleName set on the client is stamped into the stored record. ClientId is
            // the "tools-example" the client signed in with.
            client.AppModuleName = "CloudApi.Tests";
            var log = new CreateActivityLogRequest { ActivityType = ActivityLogActivityType.External, ActivityName = "Replied", Properties = new List<ActivityLogProperty> { new ActivityLogProperty { Name = "a", Value = "b" } } };

            var record = (await client.ActivityLogsPostCreateAsync(log, NewId(), "corr-1")).Result;
            Assert.Equal("Replied", record.ActivityName);
            Assert.Equal("tools-example", record.ClientId);
            Assert.Equal(CloudServerFixture.TenantId, record.TenantId);
            Assert.Equal("CloudApi.Tests", record.AppModuleName);
            Assert.Equal("corr-1", record.CorrelationId);
            Assert.Equal("b", record.Properties.Single().Value);

            log.ActivityName = "NotReplied";
            await client.ActivityLogsPostCreateNoReturnValueAsync(log, NewId());
            // The NoReturnValue call hands nothing back, so the record is looked for among the
            // fixture server's stored logs.
            Assert.Contains(fixture.Server.ActivityLogs, r => r.ActivityName == "NotReplied" && r.ActivityType == ActivityLogActivityType.External);
        }

        [Fact]
        public async Task ErrorRepliesBecomeTypedApiExceptions()
        {
            var id = NewId();
            await client.PatientSetupsPostCreateLegacyAsync(3, new CreatePatientSetupLegacyRequest { ModuleId = 20, SetupData = new byte[] { 1 } }, id);
            // The second create repeats the legacy id 3 and the request id with a different
            // ModuleId. It is refused with a typed 409.
            var repeated = await Assert.ThrowsAsync<ApiException<HttpStatus409Conflict>>(() =>
                client.PatientSetupsPostCreateLegacyAsync(3, new CreatePatientSetupLegacyRequest { ModuleId = 21, SetupData = new byte[] { 1 } }, id));
            Assert.Equal(409, repeated.StatusCode);

            // A stale ETag gives 412, and the body parses as a validation error response.
            var stale = await Assert.ThrowsAsync<ApiException<ResourceErrorResponse<ModelValidationError>>>(() =>
                client.ActionPutUpdateLegacyAsync(102, new UpdateActionLegacyRequest(), "\"0\"", NewId()));
            Assert.Equal(412, stale.StatusCode);

            // A request with only ActivityName "x" fails validation, and the single error names
            // the ActivityName field.
            var invalid = await Assert.ThrowsAsync<ApiException<ResourceErrorResponse<ModelValidationError>>>(() =>
                client.ActivityLogsPostCreateAsync(new CreateActivityLogRequest { ActivityName = "x" }, NewId()));
            Assert.Equal("ActivityName", invalid.Result.Errors.Single().Field);
        }

        [Fact]
        public async Task RefreshTokenSignsInAndAWrongSecretIsRefused()
        {
            string refreshToken;
            using (var http = new HttpClient())
            {
                // The token is fetched by hand only to take the refresh_token from the
                // client_credentials reply.
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "grant_type", "client_credentials" }, { "client_id", "tools-example" }, { "client_secret", "example-secret" } });
                var reply = await http.PostAsync(fixture.BaseUrl + "token", form);
                refreshToken = (string)JObject.Parse(await reply.Content.ReadAsStringAsync())["refresh_token"];
            }
            // This constructor signs in with the refresh token and no client secret.
            var refreshing = new VelnelinCloudAppToolsApiClient(fixture.BaseUrl, fixture.BaseUrl + "token", "tools-example", "tools", refreshToken, CloudServerFixture.TenantId);
            Assert.Equal("1.0", (await refreshing.GetVersionInfoAsync()).Result.ApiVersion);

            var wrongSecret = new VelnelinCloudAppToolsApiClient(fixture.BaseUrl, true, fixture.BaseUrl + "token", "tools-example", "wrong", "tools", CloudServerFixture.TenantId);
            var refused = await Assert.ThrowsAsync<ApiException>(() => wrongSecret.GetVersionInfoAsync());
            // A refused sign-in surfaces from the API call as an ApiException carrying the token
            // endpoint's 400.
            Assert.Equal(400, refused.StatusCode);
        }
    }
}
