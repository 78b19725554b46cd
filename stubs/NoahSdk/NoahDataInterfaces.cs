// Stand-in for the Noah SDK's NoahDataInterfaces (the SDK is not served by any registry): the
// database interface that the Noah 4 server loads (015 implements it) and what its calls pass.
using System;
using NoahDataObjects;
using Action = NoahDataObjects.Action;

namespace NoahDataInterfaces
{
    /// <summary>
    /// The Noah 4 database interface: the calls that the database layer (015) offers the server.
    /// </summary>
    public interface INoah4Database
    {
        void ArchiveAction(int actionId, object callContext);
        void DeleteAction(int actionId, object callContext);
        void DeleteActionReferences(int actionId, object callContext);
        void DeleteArchivedActions(int actionId, object callContext);
        void DeletePatientIdentification(int patientId, int manufactureID, string identification, object callContext);
        void DeletePatientSetup(int patientId, int moduleId, object callContext);
        void DeleteSession(int sessionId, object callContext);
        void DeleteUserSetup(int userId, int moduleId, object callContext);
        Action GetAction(int actionId, object callContext);
        Action GetAction(Guid actionId, object callContext);
        Action[] GetActionCollection(int moduleId, object callContext);
        int GetActionCollectionCount(int moduleId, object callContext);
        void GetActionData(int actionId, out byte[] publicData, out byte[] privateData, object callContext);
        int[] GetActionReferences(int actionId, object callContext);
        Action[] GetActions(int sessionId, object callContext);
        Action[] GetArchivedActions(int actionId, object callContext);
        int GetArchivedActionsCount(int actionId, object callContext);
        ManufacturerSetup[] GetManufacturerSetup(int manufacturerid, string[] keys, object callContext);
        string[] GetManufacturerSetupKeys(int manufacturerid, object callContext);
        Patient GetPatient(int patientId, object callContext);
        Patient GetPatient(Guid patientId, object callContext);
        int[] GetPatientFromIdentification(string identification, int manufactureID, object callContext);
        byte[] GetPatientSetup(int patientId, int moduleId, object callContext);
        PatientSetup[] GetPatientSetupForCompanyModules(int moduleId, object callContext);
        byte[] GetPreference(int id, object callContext);
        Session GetSession(int sessionId, object callContext);
        Session[] GetSessions(int patientId, object callContext);
        User GetUser(int userId, object callContext);
        byte[] GetUserSetup(int userId, int moduleId, object callContext);
        DatabaseNotification HandleNoahDataObjectWrapper(ref object noahDataObjectWrapper);
        void PutAction(ref Action action, byte[] publicData, byte[] privateData, FastView fastView, object callContext);
        void PutActionReferences(int actionId, int[] actionReferences, object callContext);
        void PutManufacturerSetup(ManufacturerSetup[] setupdata, object callContext);
        void PutPatientIdentification(int patientId, int manufactureID, string identification, object callContext);
        void PutPatientSetup(int patientId, int moduleId, byte[] setupData, object callContext);
        void PutSession(ref Session session, object callContext);
        void PutUserSetup(int userId, int moduleId, byte[] setupData, object callContext);
        void SetPreference(int id, byte[] preference, bool bAllowUpdate, object callContext);
        void DeleteFastView(int actionId, object callContext);
        void DeletePatient(int patientId, object callContext);
        void GetFastView(int actionId, out FastView fastView, object callContext);
        PatientSetup[] GetPatientsSetup(int patientId, int moduleId, object callContext);
        void SetNotificationCallback(DatabaselayerNotification callback);
        void PutMobileAppPermissions(int ModuleID, int[] PermissionIDs, object callContext);
        int[] GetMobileAppPermissions(int ModuleID, object callContext);
        void DelMobileAppPermissions(int ModuleID, int[] PermissionIDs, object callContext);
        void PutAppPermissions(AppPermission[] appPermissions, object callContext);
        AppPermission[] GetAppPermissions(object callContext);
        void DelAppPermissions(AppPermission[] appPermissions, object callContext);
        void SetServiceAppEventCallback(ServiceAppEventCallback callback);
        void RegisterMobileApp(MobileApp mobileApp, object callContext);
        void UnregisterMobileApp(int ModuleID, object callContext);
        MobileApp[] GetMobileApps(object callContext);
        Patient PutPatient(Patient patient, object callContext);
        User GetUser(string UserName, object callContext);
        Patient[] GetPatients(string searchText, int Page, int PageSize, ref int? QueryTotalNoOfPatients, object callContext);
        Action[] GetActions(int PatientID, ActionFilter ActionFilter, object callContext);
        bool ValidateLogin(string username, string password, NoahMobileInfo noahMobileInfo, out int userid, out object callContext);
        bool ValidateLogin(string loginname, object password, out int userid, object callContext);
        ActionEx[] GetUpdatedActions(int Page, int PageSize, DateTime StartDateTime, DateTime? EndDateTime, int[] DataTypes, object callContext);
        Patient[] GetUpdatedPatients(int Page, int PageSize, DateTime StartDateTime, DateTime? EndDateTime, object callContext);
        int[] ActionReferencedBy(int ActionID, object callContext);
        UserPrivilege GetUserPrivilege(int userID, object callContext);
        void CreateDashboardAlert(DashboardAlert DashboardAlert, object callContext);
        void UpdateDashboardAlert(DashboardAlert DashboardAlert, object callContext);
        DashboardAlert RetrieveDashboardAlert(Guid AlertGuid, object callContext);
        void DeleteDashboardAlert(Guid AlertGUID, object callContext);
        void CreateArchivedDashboardAlert(DashboardAlert DashboardAlert, object callContext);
        void UpdateArchivedDashboardAlert(DashboardAlert DashboardAlert, object callContext);
        DashboardAlert RetrieveArchivedDashboardAlert(Guid AlertGUID, object callContext);
        void DeleteArchivedDashboardAlert(Guid AlertGUID, object callContext);
        int[] GetActionIDsFromDashboardGroup(Guid Group, object callContext);
        DashboardAlert[] GetDashboardAlerts(DashboardAlertSearchOptions searchOptions, object callContext);
        void PutStaticCallContext(string StaticCallContext, object callContext);
        User GetServiceAppUser(int ModuleID, object callContext);
    }

    public class DatabaseNotification
    {
        public object NotificationData { get; set; }
    }

    public delegate void DatabaselayerNotification(DatabaseNotification notification);

    public delegate void ServiceAppEventCallback(object eventData);
}
