// Example for the cloud app tools API client (Velnelin.Cloud.App.Tools.ApiClient): signs in with client credentials and makes
// each call once. Start the stand-in server stubs/VelnelinCloudServer first (see README).
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Velnelin.Cloud.App.Public.Model;
using Velnelin.Cloud.App.Tools.ApiClient;
using Velnelin.Cloud.App.Tools.Public.Model;

namespace CloudApiExample
{
    public static class Program
    {
        /// <summary>
        /// CloudApiExample.exe [base url] [tenant id] [client id] [client secret]
        /// </summary>
        public static int Main(string[] args)
        {
            var baseUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
            // A malformed tenant id makes the Guid constructor throw here, before the try block,
            // so the process ends with an unhandled exception rather than exit code 1.
            var tenantId = new Guid(args.Length > 1 ? args[1] : "5b0e2c8e-6f51-4a8b-9a3e-2d7c1f4e9a10");
            var client = new VelnelinCloudAppToolsApiClient(baseUrl, true, baseUrl.TrimEnd('/') + "/token",
                args.Length > 2 ? args[2] : "tools-example", args.Length > 3 ? args[3] : "example-secret", "tools", tenantId);
            client.AppModuleName = "CloudApiExample";
            try
            {
                // GetAwaiter().GetResult() blocks until Run finishes and rethrows a failing call's
                // exception unwrapped rather than as an AggregateException, so the catch prints
                // that exception's own message.
                Run(client).GetAwaiter().GetResult();
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                // Exit code 1 covers a failure of any call in Run; 0 means all of them completed.
                return 1;
            }
        }

        private static async Task Run(IVelnelinCloudAppToolsApiClient client)
        {
            // The awaited call yields an ApiResult, whose Result property is the reply body, not
            // the result of a Task.
            var version = (await client.GetVersionInfoAsync()).Result;
            Console.WriteLine("Version " + version.Version + ", API " + version.ApiVersion);

            var created = await client.PatientSetupsPostCreateLegacyAsync(1, new CreatePatientSetupLegacyRequest { ModuleId = 30, SetupData = Encoding.UTF8.GetBytes("gain=10") }, Guid.NewGuid().ToString());
            // The read comes after the create so that its ETag header belongs to the setup as it
            // stands now.
            var read = await client.PatientSetupsGetByLegacyIdAndModuleIdAsync(1, 30);
            // Headers["ETag"] throws KeyNotFoundException when the read reply had no such header,
            // and First throws when it had no value; each write call also gets a fresh GUID
            // string.
            var updated = await client.PatientSetupsPutUpdateLegacyAsync(1, 30, new UpdatePatientSetupLegacyRequest { SetupData = Encoding.UTF8.GetBytes("gain=12") }, read.Headers["ETag"].First(), Guid.NewGuid().ToString());
            Console.WriteLine("Setup of module 30: " + Encoding.UTF8.GetString(created.Result.SetupData) + " -> " + Encoding.UTF8.GetString(updated.Result.SetupData));
            await client.PatientSetupsDeleteByLegacyIdAndModuleIdAsync(1, 30, Guid.NewGuid().ToString());
            Console.WriteLine("Setup of module 30 deleted");

            // Here "*" is passed where the setup update passed a read ETag, so no read comes
            // first; only Description is set, and PublicData and PrivateData stay null.
            var action = await client.ActionPutUpdateLegacyAsync(102, new UpdateActionLegacyRequest { Description = "Fitting, checked" }, "*", Guid.NewGuid().ToString());
            Console.WriteLine("Action 102: " + action.Result.Description);
            await client.ActionDeleteByLegacyIdAsync(102, Guid.NewGuid().ToString());
            Console.WriteLine("Action 102 deleted");

            var page = (await client.PatientMetadatasLegacyGetPagedByContextAsync(1, "Fitting", 0, 10)).Result;
            // TotalCount counts all items of the collection, so it can exceed the number of pairs
            // printed from this single page.
            Console.WriteLine("Fitting metadata (" + page.TotalCount + "): " + string.Join(", ", page.Items.Select(m => m.Name + "=" + m.Value)));
            var side = (await client.PatientMetadatasLegacyGetByContextAndNameAsync(1, 20, "Fitting", "Side")).Result;
            Console.WriteLine("Side: " + side.Value);

            var user = (await client.UserAccountsGetByLegacyIdAsync(7)).Result;
            // The legacy id 7 is first mapped to the account's Guid, which the complete-account
            // call takes.
            var complete = (await client.CompleteUserAccountsGetByIdAsync(user.UserAccountId)).Result;
            Console.WriteLine("User 7: " + complete.FirstName + " " + complete.LastName + " (" + complete.Initials + ")");

            var log = new CreateActivityLogRequest { ActivityType = ActivityLogActivityType.External, ActivityName = "ExampleRun", Message = "Calls made" };
            // The same request object is sent twice: this call returns the created record, the
            // next returns no body.
            var record = (await client.ActivityLogsPostCreateAsync(log, Guid.NewGuid().ToString())).Result;
            // The "u" format writes the value as it is with a Z suffix; it does not convert it to
            // UTC.
            Console.WriteLine("Activity log " + record.ActivityLogRecordId + " at " + record.EventDate.ToString("u"));
            await client.ActivityLogsPostCreateNoReturnValueAsync(log, Guid.NewGuid().ToString());
            Console.WriteLine("Activity log sent without reply");
        }
    }
}
