namespace Velnelin.Cloud.App.Tools.ApiClient
{
    using System = global::System;

    /// <summary>
    /// The calls of the cloud app tools API.
    /// </summary>
    public partial interface IVelnelinCloudAppToolsApiClient
    {
        System.Threading.Tasks.Task<Velnelin.Cloud.Common.Public.Model.ApiResult<Velnelin.Cloud.App.Public.Model.VersionInfo>> GetVersionInfoAsync(string if_None_Match = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Velnelin.Cloud.Common.Public.Model.ApiResult<Velnelin.Cloud.App.Public.Model.PatientSetup>> PatientSetupsGetByLegacyIdAndModuleIdAsync(int legacyId, int moduleId, string if_None_Match = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Velnelin.Cloud.Common.Public.Model.ApiResult<Velnelin.Cloud.App.Public.Model.PatientSetup>> PatientSetupsPutUpdateLegacyAsync(int legacyPatientId, int moduleId, Velnelin.Cloud.App.Public.Model.UpdatePatientSetupLegacyRequest body, string if_Match, string x_Idempotent_ID, string x_Correlation_ID = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task PatientSetupsDeleteByLegacyIdAndModuleIdAsync(int legacyPatientId, int moduleId, string x_Idempotent_ID, string x_Correlation_ID = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Velnelin.Cloud.Common.Public.Model.ApiResult<Velnelin.Cloud.App.Public.Model.PatientSetup>> PatientSetupsPostCreateLegacyAsync(int legacyPatientId, Velnelin.Cloud.App.Public.Model.CreatePatientSetupLegacyRequest body, string x_Idempotent_ID, string x_Correlation_ID = null, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Completes only on HTTP 200. Every other status, including 404, throws ApiException. For
        /// 400, 402, 403, 409 and 429 the exception carries the parsed error body, and a missing
        /// body throws as well. x_Idempotent_ID and x_Correlation_ID are sent as headers only when
        /// not null.
        /// </summary>
        System.Threading.Tasks.Task ActionDeleteByLegacyIdAsync(int legacyActionId, string x_Idempotent_ID, string x_Correlation_ID = null, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// body and if_Match must not be null, or ArgumentNullException is thrown before any
        /// request is sent. if_Match is the concurrency token from the last read of the action. A
        /// rejected token comes back as 412 and throws ApiException. The body is sent as
        /// application/json-patch+json and may be partial. Only a 200 with a non-null body returns
        /// a result.
        /// </summary>
        System.Threading.Tasks.Task<Velnelin.Cloud.Common.Public.Model.ApiResult<Velnelin.Cloud.App.Public.Model.Action>> ActionPutUpdateLegacyAsync(int legacyActionId, Velnelin.Cloud.App.Public.Model.UpdateActionLegacyRequest body, string if_Match, string x_Idempotent_ID, string x_Correlation_ID = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Velnelin.Cloud.Common.Public.Model.ApiResult<PagedCollectionOfPatientMetadata>> PatientMetadatasLegacyGetPagedByContextAsync(int legacyId, string context, int skip, int take, string if_None_Match = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Velnelin.Cloud.Common.Public.Model.ApiResult<Velnelin.Cloud.App.Public.Model.PatientMetadata>> PatientMetadatasLegacyGetByContextAndNameAsync(int legacyId, int moduleId, string context, string name, string if_None_Match = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Velnelin.Cloud.Common.Public.Model.ApiResult<Velnelin.Cloud.App.Tools.Public.Model.CompleteUserAccount>> CompleteUserAccountsGetByIdAsync(System.Guid userAccountId, string if_None_Match = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Velnelin.Cloud.Common.Public.Model.ApiResult<Velnelin.Cloud.App.Tools.Public.Model.CompleteUserAccount>> UserAccountsGetByLegacyIdAsync(int legacyUserAccountId, string if_None_Match = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Velnelin.Cloud.Common.Public.Model.ApiResult<Velnelin.Cloud.App.Tools.Public.Model.ActivityLogRecord>> ActivityLogsPostCreateAsync(Velnelin.Cloud.App.Tools.Public.Model.CreateActivityLogRequest body, string x_Idempotent_ID, string x_Correlation_ID = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task ActivityLogsPostCreateNoReturnValueAsync(Velnelin.Cloud.App.Tools.Public.Model.CreateActivityLogRequest body, string x_Idempotent_ID, string x_Correlation_ID = null, System.Threading.CancellationToken cancellationToken = default);
    }
}
