/*
 * Implements INoah4Database by forwarding its calls to one of two stores, both created in the
 * constructor and kept for the object's lifetime: an IxdaviaOleDB built over an OleDbConnection
 * from Config.MdbConnectionString, and a ClientNoahDbLite. Action, patient, session, user, setup,
 * preference, fast-view and login calls go to the OleDb-backed object. Mobile-app registration,
 * app permissions and dashboard alerts go to the lite store. Most methods pass their arguments and
 * the caller's callContext through unchanged and return whatever the delegate returns, so
 * exceptions from either store reach the caller as they are. GetDashboardAlerts is the one method
 * that combines the two, resolving a patient through the OleDb path before querying alerts in the
 * lite store. A separate DefaultAppPermissions class builds, once per AppDomain, a fixed list of
 * AppPermission entries that describe patient fields.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using EVDERIA.Common;
using BRIVAVIK.DB.Common.ManagedDB;
using BRIVAVIK.DbLayer;
using NoahDataInterfaces;
using NoahDataObjects;
using Action = NoahDataObjects.Action;

namespace BRIVAVIK.MDB.DbLayer
{
    public partial class BrivavikAccessDb : INoah4Database
    {
        /// <summary>
        /// Holds the one OleDbConnection created in the constructor, so every action, patient,
        /// session, setup, user and preference method of this class works through this single
        /// instance and shares its state.
        /// </summary>
        private IxdaviaOleDB _db;
        /// <summary>
        /// Receives the mobile-app, app-permission and dashboard-alert calls; it is given no
        /// connection here, so nothing ties it to the OleDbConnection held by _db.
        /// </summary>
        private ClientNoahDbLite _liteDb;

        public BrivavikAccessDb()
        {
            // The connection is built first and handed to IxdaviaOleDB, so a failure reading
            // Config or constructing either store surfaces from this constructor rather than from
            // a later call.
            _db = new IxdaviaOleDB(ConnectToEVDERIA());
            _liteDb = new ClientNoahDbLite();
        }

        /// <summary>
        /// Called only from the constructor, so each instance gets one connection; OleDbConnection
        /// parses the string on construction, so a malformed string throws here, while a database
        /// that cannot be reached fails only when the connection is opened.
        /// </summary>
        private OleDbConnection ConnectToEVDERIA()
        {
            return new OleDbConnection(Config.MdbConnectionString);
        }

        #region INoahDataInterfaceNic

        /// <summary>
        /// The methods from here through SetNotificationCallback are one-line forwards to the
        /// same-named _db method with identical arguments; any checking of ids, null arrays or a
        /// null callContext happens there, not here.
        /// </summary>
        public void ArchiveAction(int actionId, object callContext)
        {
            _db.ArchiveAction(actionId, callContext);
        }

        public void DeleteAction(int actionId, object callContext)
        {
            _db.DeleteAction(actionId, callContext);
        }

        public void DeleteActionReferences(int actionId, object callContext)
        {
            _db.DeleteActionReferences(actionId, callContext);
        }

        public void DeleteArchivedActions(int actionId, object callContext)
        {
            _db.DeleteArchivedActions(actionId, callContext);
        }

        public void DeletePatientIdentification(int patientId, int manufactureID, string identification, object callContext)
        {
            _db.DeletePatientIdentification(patientId, manufactureID, identification, callContext);
        }

        public void DeletePatientSetup(int patientId, int moduleId, object callContext)
        {
            _db.DeletePatientSetup(patientId, moduleId, callContext);
        }

        public void DeleteSession(int sessionId, object callContext)
        {
            _db.DeleteSession(sessionId, callContext);
        }

        public void DeleteUserSetup(int userId, int moduleId, object callContext)
        {
            _db.DeleteUserSetup(userId, moduleId, callContext);
        }

        public Action GetAction(int actionId, object callContext)
        {
            return _db.GetAction(actionId, callContext);
        }

        /// <summary>
        /// Overload resolution picks the Guid or the int lookup by argument type; both end in the
        /// matching _db overload.
        /// </summary>
        public Action GetAction(Guid actionId, object callContext)
        {
            return _db.GetAction(actionId, callContext);
        }

        public Action[] GetActionCollection(int moduleId, object callContext)
        {
            return _db.GetActionCollection(moduleId, callContext);
        }

        public int GetActionCollectionCount(int moduleId, object callContext)
        {
            return _db.GetActionCollectionCount(moduleId, callContext);
        }

        /// <summary>
        /// Both byte arrays are out parameters assigned by _db; this wrapper never touches them, so
        /// what a caller sees for an unknown actionId is whatever _db assigns.
        /// </summary>
        public void GetActionData(int actionId, out byte[] publicData, out byte[] privateData, object callContext)
        {
            _db.GetActionData(actionId, out publicData, out privateData, callContext);
        }

        public int[] GetActionReferences(int actionId, object callContext)
        {
            return _db.GetActionReferences(actionId, callContext);
        }

        public Action[] GetActions(int sessionId, object callContext)
        {
            return _db.GetActions(sessionId, callContext);
        }

        public Action[] GetArchivedActions(int actionId, object callContext)
        {
            return _db.GetArchivedActions(actionId, callContext);
        }

        public int GetArchivedActionsCount(int actionId, object callContext)
        {
            return _db.GetArchivedActionsCount(actionId, callContext);
        }

        public ManufacturerSetup[] GetManufacturerSetup(int manufacturerid, string[] keys, object callContext)
        {
            return _db.GetManufacturerSetup(manufacturerid, keys, callContext);
        }

        public string[] GetManufacturerSetupKeys(int manufacturerid, object callContext)
        {
            return _db.GetManufacturerSetupKeys(manufacturerid, callContext);
        }

        public Patient GetPatient(int patientId, object callContext)
        {
            return _db.GetPatient(patientId, callContext);
        }

        public Patient GetPatient(Guid patientId, object callContext)
        {
            return _db.GetPatient(patientId, callContext);
        }

        public int[] GetPatientFromIdentification(string identification, int manufactureID, object callContext)
        {
            return _db.GetPatientFromIdentification(identification, manufactureID, callContext);
        }

        /// <summary>
        /// Setup payloads travel as opaque byte arrays; this method neither parses nor copies them,
        /// so the caller receives the array _db returns.
        /// </summary>
        public byte[] GetPatientSetup(int patientId, int moduleId, object callContext)
        {
            return _db.GetPatientSetup(patientId, moduleId, callContext);
        }

        public PatientSetup[] GetPatientSetupForCompanyModules(int moduleId, object callContext)
        {
            return _db.GetPatientSetupForCompanyModules(moduleId, callContext);
        }

        public byte[] GetPreference(int id, object callContext)
        {
            return _db.GetPreference(id, callContext);
        }

        public Session GetSession(int sessionId, object callContext)
        {
            return _db.GetSession(sessionId, callContext);
        }

        public Session[] GetSessions(int patientId, object callContext)
        {
            return _db.GetSessions(patientId, callContext);
        }

        public User GetUser(int userId, object callContext)
        {
            return _db.GetUser(userId, callContext);
        }

        public byte[] GetUserSetup(int userId, int moduleId, object callContext)
        {
            return _db.GetUserSetup(userId, moduleId, callContext);
        }

        /// <summary>
        /// Passed by ref so _db can replace the object the caller holds; the returned
        /// DatabaseNotification comes straight from _db.
        /// </summary>
        public DatabaseNotification HandleNoahDataObjectWrapper(ref object noahDataObjectWrapper)
        {
            return _db.HandleNoahDataObjectWrapper(ref noahDataObjectWrapper);
        }

        /// <summary>
        /// Because action is passed by ref, whatever Action _db leaves in that parameter becomes
        /// the caller's Action after the call, alongside the separately passed data arrays and
        /// FastView.
        /// </summary>
        public void PutAction(ref Action action, byte[] publicData, byte[] privateData, FastView fastView, object callContext)
        {
            _db.PutAction(ref action, publicData, privateData, fastView, callContext);
        }

        public void PutActionReferences(int actionId, int[] actionReferences, object callContext)
        {
            _db.PutActionReferences(actionId, actionReferences, callContext);
        }

        public void PutManufacturerSetup(ManufacturerSetup[] setupdata, object callContext)
        {
            _db.PutManufacturerSetup(setupdata, callContext);
        }

        public void PutPatientIdentification(int patientId, int manufactureID, string identification, object callContext)
        {
            _db.PutPatientIdentification(patientId, manufactureID, identification, callContext);
        }

        /// <summary>
        /// The setupData array reaches _db as the same reference the caller passed, with no length
        /// or null check in between.
        /// </summary>
        public void PutPatientSetup(int patientId, int moduleId, byte[] setupData, object callContext)
        {
            _db.PutPatientSetup(patientId, moduleId, setupData, callContext);
        }

        /// <summary>
        /// Same by-ref pattern as PutAction: the caller's Session variable holds whatever _db
        /// assigns to it.
        /// </summary>
        public void PutSession(ref Session session, object callContext)
        {
            _db.PutSession(ref session, callContext);
        }

        public void PutUserSetup(int userId, int moduleId, byte[] setupData, object callContext)
        {
            _db.PutUserSetup(userId, moduleId, setupData, callContext);
        }

        public void SetPreference(int id, byte[] preference, bool bAllowUpdate, object callContext)
        {
            _db.SetPreference(id, preference, bAllowUpdate, callContext);
        }

        public void DeleteFastView(int actionId, object callContext)
        {
            _db.DeleteFastView(actionId, callContext);
        }

        public void DeletePatient(int patientId, object callContext)
        {
            _db.DeletePatient(patientId, callContext);
        }

        /// <summary>
        /// fastView is an out parameter filled only by _db; this wrapper adds no default.
        /// </summary>
        public void GetFastView(int actionId, out FastView fastView, object callContext)
        {
            _db.GetFastView(actionId, out fastView, callContext);
        }

        public PatientSetup[] GetPatientsSetup(int patientId, int moduleId, object callContext)
        {
            return _db.GetPatientsSetup(patientId, moduleId, callContext);
        }

        /// <summary>
        /// The callback is registered on _db only; the lite store is not given it here.
        /// </summary>
        public void SetNotificationCallback(DatabaselayerNotification callback)
        {
            _db.SetNotificationCallback(callback);
        }

        /// <summary>
        /// From here through GetMobileApps, calls go to _liteDb instead of _db.
        /// </summary>
        public void PutMobileAppPermissions(int ModuleID, int[] PermissionIDs, object callContext)
        {
            _liteDb.PutMobileAppPermissions(ModuleID, PermissionIDs, callContext);
        }

        /// <summary>
        /// Returns the permission ids for one module straight from _liteDb; Put and Del for
        /// mobile-app permissions take the same ModuleID plus an id array.
        /// </summary>
        public int[] GetMobileAppPermissions(int ModuleID, object callContext)
        {
            return _liteDb.GetMobileAppPermissions(ModuleID, callContext);
        }

        public void DelMobileAppPermissions(int ModuleID, int[] PermissionIDs, object callContext)
        {
            _liteDb.DelMobileAppPermissions(ModuleID,PermissionIDs, callContext);
        }

        /// <summary>
        /// Unlike the per-module calls above, these take or return whole AppPermission objects and
        /// carry no module id.
        /// </summary>
        public void PutAppPermissions(AppPermission[] appPermissions, object callContext)
        {
            _liteDb.PutAppPermissions(appPermissions,callContext);
        }

        public AppPermission[] GetAppPermissions(object callContext)
        {
            return _liteDb.GetAppPermissions(callContext);
        }

        public void DelAppPermissions(AppPermission[] appPermissions, object callContext)
        {
            _liteDb.DelAppPermissions(appPermissions, callContext);
        }

        public void SetServiceAppEventCallback(ServiceAppEventCallback callback)
        {
            ;
        }

        public void RegisterMobileApp(MobileApp mobileApp, object callContext)
        {
            _liteDb.RegisterMobileApp(mobileApp, callContext);
        }

        public void UnregisterMobileApp(int ModuleID, object callContext)
        {
            _liteDb.UnregisterMobileApp(ModuleID, callContext);
        }

        public MobileApp[] GetMobileApps(object callContext)
        {
            return _liteDb.GetMobileApps(callContext);
        }

        /// <summary>
        /// Calls _db.PutClient by ref and returns that same variable, so the caller gets whichever
        /// Patient _db left in it; callContext is not passed on.
        /// </summary>
        public Patient PutPatient(Patient patient, object callContext)
        {
            _db.PutClient(ref patient);
            return patient;
        }

        /// <summary>
        /// Looks a user up by login string; a call with an int argument binds to the other GetUser
        /// overload instead.
        /// </summary>
        public User GetUser(string UserName, object callContext)
        {
            return _db.GetUser(UserName,callContext);
        }

        /// <summary>
        /// QueryTotalNoOfPatients is a nullable int passed by ref, so _db can read a value the
        /// caller supplies and write a total back; searchText, Page and PageSize are forwarded
        /// without checks.
        /// </summary>
        public Patient[] GetPatients(string searchText, int Page, int PageSize, ref int? QueryTotalNoOfPatients, object callContext)
        {
            return _db.GetPatients(searchText, Page, PageSize, ref QueryTotalNoOfPatients, callContext);
        }

        public Action[] GetActions(int PatientID, ActionFilter ActionFilter,
           object callContext)
        {
            return _db.GetActions(PatientID, ActionFilter, callContext);
        }

        /// <summary>
        /// _db assigns both userid and callContext through out, and this overload hands both back
        /// to the caller unchanged along with the boolean result.
        /// </summary>
        public bool ValidateLogin(string username, string password, NoahMobileInfo noahMobileInfo, out int userid, out object callContext)
        {
            return _db.ValidateLogin(username, password, noahMobileInfo, out userid, out callContext);
        }

        /// <summary>
        /// The password is converted with ToString before _db is reached, so a null password throws
        /// NullReferenceException here; NoahMobileInfo is always passed as null.
        /// </summary>
        public bool ValidateLogin(string loginname, object password, out int userid, object callContext)
        {
            return _db.ValidateLogin(loginname, password.ToString(), null, out userid, out callContext);
        }

        /// <summary>
        /// EndDateTime may be null and DataTypes may be any array; these and the paging values are
        /// forwarded as they are, so open-ended ranges and empty type filters are interpreted by
        /// _db.
        /// </summary>
        public ActionEx[] GetUpdatedActions(int Page, int PageSize, DateTime StartDateTime, DateTime? EndDateTime, int[] DataTypes,
            object callContext)
        {
            return _db.GetUpdatedActions(Page, PageSize, StartDateTime, EndDateTime, DataTypes, callContext);
        }

        public Patient[] GetUpdatedPatients(int Page, int PageSize, DateTime StartDateTime, DateTime? EndDateTime,
            object callContext)
        {
            return _db.GetUpdatedPatients(Page, PageSize, StartDateTime, EndDateTime, callContext);
        }

        public int[] ActionReferencedBy(int ActionID, object callContext)
        {
            return _db.ActionReferencedBy(ActionID, callContext);
        }

        public UserPrivilege GetUserPrivilege(int userID, object callContext)
        {
            return _db.GetUserPrivilege(userID, callContext);
        }

        /// <summary>
        /// Alert creation is sent to the embedded store's live-alert method, next to the update,
        /// retrieve and delete calls below.
        /// </summary>
        public void CreateDashboardAlert(DashboardAlert DashboardAlert, object callContext)
        {
            _liteDb.CreateDashboardAlert(DashboardAlert, callContext);
        }

        /// <summary>
        /// Update, retrieve and delete of live alerts take the alert object or its Guid and go to
        /// _liteDb in the same way as creation.
        /// </summary>
        public void UpdateDashboardAlert(DashboardAlert DashboardAlert, object callContext)
        {
            _liteDb.UpdateDashboardAlert(DashboardAlert, callContext);
        }

        public DashboardAlert RetrieveDashboardAlert(Guid AlertGuid, object callContext)
        {
            return _liteDb.RetrieveDashboardAlert(AlertGuid, callContext);
        }

        public void DeleteDashboardAlert(Guid AlertGUID, object callContext)
        {
            _liteDb.DeleteDashboardAlert(AlertGUID, callContext);
        }

        /// <summary>
        /// The archived-alert methods mirror the live ones one for one, each calling the matching
        /// Archived method on _liteDb.
        /// </summary>
        public void CreateArchivedDashboardAlert(DashboardAlert DashboardAlert, object callContext)
        {
            _liteDb.CreateArchivedDashboardAlert(DashboardAlert, callContext);
        }

        public void UpdateArchivedDashboardAlert(DashboardAlert DashboardAlert, object callContext)
        {
            _liteDb.UpdateArchivedDashboardAlert(DashboardAlert, callContext);
        }

        public DashboardAlert RetrieveArchivedDashboardAlert(Guid AlertGUID, object callContext)
        {
            return _liteDb.RetrieveArchivedDashboardAlert(AlertGUID, callContext);
        }

        public void DeleteArchivedDashboardAlert(Guid AlertGUID, object callContext)
        {
            _liteDb.DeleteArchivedDashboardAlert(AlertGUID, callContext);
        }

        /// <summary>
        /// The lite store returns only action ids for a dashboard group Guid; turning them into
        /// Action objects takes the OleDb-backed calls such as GetAction.
        /// </summary>
        public int[] GetActionIDsFromDashboardGroup(Guid Group, object callContext)
        {
            return _liteDb.GetActionIDsFromDashboardGroup(Group, callContext);
        }

        /// <summary>
        /// Alerts in the lite store are filtered by a patient Guid, while searchOptions carries an
        /// integer patient id, so this method resolves one into the other before delegating.
        /// </summary>
        public DashboardAlert[] GetDashboardAlerts(DashboardAlertSearchOptions searchOptions, object callContext)
        {
            // Stays at the default Guid when no PatientID is set, and that value is what _liteDb
            // receives in that case.
            Guid patientGuid = new Guid();
            if (searchOptions.PatientID.HasValue)
            {
                // Uses this class's own GetPatient, which goes to _db, passing a null context
                // rather than the caller's callContext; with PatientID = 42, the Patient with id
                // 42 is fetched and its PatientGUID replaces the default.
                Patient patient = GetPatient(searchOptions.PatientID.Value, null);
                patientGuid = patient.PatientGUID;
            }

            // searchOptions goes through unchanged, PatientID included, alongside the resolved
            // Guid.
            return _liteDb.GetDashboardAlerts(searchOptions, patientGuid, callContext);
        }

        public void PutStaticCallContext(string StaticCallContext, object callContext)
        {
            ;
        }

        public User GetServiceAppUser(int ModuleID, object callContext)
        {
            return new User()
            {
                ID = 8,
                LoginName = "scl",
                UserName = "admin"
            };
        }
        #endregion
    }

    /// <summary>
    /// Static holder of a fixed list of AppPermission entries for patient fields; each entry gives
    /// a name, length limits and Default, ReadOnly and Required flags.
    /// </summary>
    public class DefaultAppPermissions
    {
        /// <summary>
        /// The private setter leaves the static constructor as the only assigner, but the List
        /// itself is mutable, so code that adds to or edits Values changes it for every reader in
        /// the AppDomain.
        /// </summary>
        public static List<AppPermission> Values { get; private set; }


        /// <summary>
        /// Runs once, before the first access to Values, so the list is built lazily and only once
        /// per AppDomain.
        /// </summary>
        static DefaultAppPermissions()
        {
            // Holds 26 entries: one in the Active Patient region and 25 in the Patient region.
            // Only FirstName and LastName are Required; those two, Gender and BirthDate are the
            // only entries with Default and ReadOnly true. MinLength is 0 everywhere; MaxLength is
            // 50 for text fields, 20 for SSNumber and 0 for ActivePatient, Gender and BirthDate.
            // PermissionID values repeat, so they cannot identify an entry, and each Name as
            // written ends with a space that an exact comparison must include.
            Values = new List<AppPermission> {
#region Structure of Active Patient table
 new NoahDataObjects.AppPermission()
 {
  // The Active Patient entry has all three flags false and both lengths at 0.
  Default = false,
  Description = null,
  MaxLength = 0,
  MinLength = 0,
  Name = "ActivePatient ",
  PermissionID = 1,
  ReadOnly = false,
  Required = false,
 },

#endregion

#region Structure of Patient table

 new NoahDataObjects.AppPermission()
 {
  Default = true,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "FirstName ",
  PermissionID = 3,
  ReadOnly = true,
  Required = true,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "MiddleName ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = true,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "LastName ",
  PermissionID = 3,
  ReadOnly = true,
  Required = true,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = true,
  Description = null,
  MaxLength = 0,
  MinLength = 0,
  Name = "Gender ",
  PermissionID = 1,
  ReadOnly = true,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = true,
  Description = null,
  MaxLength = 0,
  MinLength = 0,
  Name = "BirthDate ",
  PermissionID = 0,
  ReadOnly = true,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "Salutation ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "Title ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "Address1 ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "Address2 ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "Address3 ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "Province ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "Zip ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "City ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "Country ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "HomePhone ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "WorkPhone ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "MobilePhone ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "EMail ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 20,
  MinLength = 0,
  Name = "SSNumber ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "Physician ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "Referral ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "Insurance1 ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "Insurance2 ",
  PermissionID = 3,
  ReadOnly = false, 
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "Other1 ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 },
 new NoahDataObjects.AppPermission()
 {
  Default = false,
  Description = null,
  MaxLength = 50,
  MinLength = 0,
  Name = "Other2 ",
  PermissionID = 3,
  ReadOnly = false,
  Required = false,
 }

#endregion
            };
        }
    }
}
