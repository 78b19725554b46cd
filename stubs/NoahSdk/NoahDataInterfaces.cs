// Stand-in for the Noah SDK's NoahDataInterfaces (the SDK is not served by any registry): the
// database interface that BRIVAVIK.MDB.DbLayer implements, with the calls BRIVAVIK.Migrations.Noah4 makes, and what the calls of BRIVAVIK.MDB.DbLayer pass.
using NoahDataObjects;
using Action = NoahDataObjects.Action;

namespace NoahDataInterfaces
{
    /// <summary>
    /// The Noah 4 database interface that the database layer (BRIVAVIK.MDB.DbLayer) implements: the calls that the Noah 4
    /// export (BRIVAVIK.Migrations.Noah4) makes through it.
    /// </summary>
    public interface INoah4Database
    {
        void GetActionData(int actionId, out byte[] publicData, out byte[] privateData, object callContext);
        int[] GetActionReferences(int actionId, object callContext);
        Action[] GetActions(int sessionId, object callContext);
        Patient GetPatient(int patientId, object callContext);
        PatientSetup[] GetPatientSetupForCompanyModules(int moduleId, object callContext);
        Session[] GetSessions(int patientId, object callContext);
        DatabaseNotification HandleNoahDataObjectWrapper(ref object noahDataObjectWrapper);
    }

    public class DatabaseNotification
    {
        public object NotificationData { get; set; }
    }

    public delegate void DatabaselayerNotification(DatabaseNotification notification);

    public delegate void ServiceAppEventCallback(object eventData);
}
