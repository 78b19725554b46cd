// Declarations of the Noah 4 data layer over the MDB that BrivavikAccessDb forwards to, so that the
// database layer (015) and the EVDERIA tools (013) that use its LiteDB store compile. The bodies,
// SQL on the schema of 013_EVDERIACom/data/EVDERIA.Empty.sql, are the database layer issue's work;
// until then each call throws.
using System;
using System.Data.OleDb;
using NoahDataInterfaces;
using NoahDataObjects;
using Action = NoahDataObjects.Action;

namespace BRIVAVIK.DB.Common.ManagedDB
{
    public class IxdaviaOleDB
    {
        private readonly OleDbConnection _cn;

        /// <summary>
        /// Takes the unopened connection and owns it.
        /// </summary>
        public IxdaviaOleDB(OleDbConnection cn)
        {
            _cn = cn;
        }

        public void ArchiveAction(int actionId, object callContext)
        {
            throw new NotImplementedException();
        }

        public void DeleteAction(int actionId, object callContext)
        {
            throw new NotImplementedException();
        }

        public void DeleteActionReferences(int actionId, object callContext)
        {
            throw new NotImplementedException();
        }

        public void DeleteArchivedActions(int actionId, object callContext)
        {
            throw new NotImplementedException();
        }

        public void DeletePatientIdentification(int patientId, int manufactureID, string identification, object callContext)
        {
            throw new NotImplementedException();
        }

        public void DeletePatientSetup(int patientId, int moduleId, object callContext)
        {
            throw new NotImplementedException();
        }

        public void DeleteSession(int sessionId, object callContext)
        {
            throw new NotImplementedException();
        }

        public void DeleteUserSetup(int userId, int moduleId, object callContext)
        {
            throw new NotImplementedException();
        }

        public Action GetAction(int actionId, object callContext)
        {
            throw new NotImplementedException();
        }

        public Action GetAction(Guid actionId, object callContext)
        {
            throw new NotImplementedException();
        }

        public Action[] GetActionCollection(int moduleId, object callContext)
        {
            throw new NotImplementedException();
        }

        public int GetActionCollectionCount(int moduleId, object callContext)
        {
            throw new NotImplementedException();
        }

        public void GetActionData(int actionId, out byte[] publicData, out byte[] privateData, object callContext)
        {
            throw new NotImplementedException();
        }

        public int[] GetActionReferences(int actionId, object callContext)
        {
            throw new NotImplementedException();
        }

        public Action[] GetActions(int sessionId, object callContext)
        {
            throw new NotImplementedException();
        }

        public Action[] GetArchivedActions(int actionId, object callContext)
        {
            throw new NotImplementedException();
        }

        public int GetArchivedActionsCount(int actionId, object callContext)
        {
            throw new NotImplementedException();
        }

        public ManufacturerSetup[] GetManufacturerSetup(int manufacturerid, string[] keys, object callContext)
        {
            throw new NotImplementedException();
        }

        public string[] GetManufacturerSetupKeys(int manufacturerid, object callContext)
        {
            throw new NotImplementedException();
        }

        public Patient GetPatient(int patientId, object callContext)
        {
            throw new NotImplementedException();
        }

        public Patient GetPatient(Guid patientId, object callContext)
        {
            throw new NotImplementedException();
        }

        public int[] GetPatientFromIdentification(string identification, int manufactureID, object callContext)
        {
            throw new NotImplementedException();
        }

        public byte[] GetPatientSetup(int patientId, int moduleId, object callContext)
        {
            throw new NotImplementedException();
        }

        public PatientSetup[] GetPatientSetupForCompanyModules(int moduleId, object callContext)
        {
            throw new NotImplementedException();
        }

        public byte[] GetPreference(int id, object callContext)
        {
            throw new NotImplementedException();
        }

        public Session GetSession(int sessionId, object callContext)
        {
            throw new NotImplementedException();
        }

        public Session[] GetSessions(int patientId, object callContext)
        {
            throw new NotImplementedException();
        }

        public User GetUser(int userId, object callContext)
        {
            throw new NotImplementedException();
        }

        public byte[] GetUserSetup(int userId, int moduleId, object callContext)
        {
            throw new NotImplementedException();
        }

        public DatabaseNotification HandleNoahDataObjectWrapper(ref object noahDataObjectWrapper)
        {
            throw new NotImplementedException();
        }

        public void PutAction(ref Action action, byte[] publicData, byte[] privateData, FastView fastView, object callContext)
        {
            throw new NotImplementedException();
        }

        public void PutActionReferences(int actionId, int[] actionReferences, object callContext)
        {
            throw new NotImplementedException();
        }

        public void PutManufacturerSetup(ManufacturerSetup[] setupdata, object callContext)
        {
            throw new NotImplementedException();
        }

        public void PutPatientIdentification(int patientId, int manufactureID, string identification, object callContext)
        {
            throw new NotImplementedException();
        }

        public void PutPatientSetup(int patientId, int moduleId, byte[] setupData, object callContext)
        {
            throw new NotImplementedException();
        }

        public void PutSession(ref Session session, object callContext)
        {
            throw new NotImplementedException();
        }

        public void PutUserSetup(int userId, int moduleId, byte[] setupData, object callContext)
        {
            throw new NotImplementedException();
        }

        public void SetPreference(int id, byte[] preference, bool bAllowUpdate, object callContext)
        {
            throw new NotImplementedException();
        }

        public void DeleteFastView(int actionId, object callContext)
        {
            throw new NotImplementedException();
        }

        public void DeletePatient(int patientId, object callContext)
        {
            throw new NotImplementedException();
        }

        public void GetFastView(int actionId, out FastView fastView, object callContext)
        {
            throw new NotImplementedException();
        }

        public PatientSetup[] GetPatientsSetup(int patientId, int moduleId, object callContext)
        {
            throw new NotImplementedException();
        }

        public void SetNotificationCallback(DatabaselayerNotification callback)
        {
            throw new NotImplementedException();
        }

        public void PutClient(ref Patient patient)
        {
            throw new NotImplementedException();
        }

        public User GetUser(string UserName, object callContext)
        {
            throw new NotImplementedException();
        }

        public Patient[] GetPatients(string searchText, int Page, int PageSize, ref int? QueryTotalNoOfPatients, object callContext)
        {
            throw new NotImplementedException();
        }

        public Action[] GetActions(int PatientID, ActionFilter ActionFilter, object callContext)
        {
            throw new NotImplementedException();
        }

        public bool ValidateLogin(string username, string password, NoahMobileInfo noahMobileInfo, out int userid, out object callContext)
        {
            throw new NotImplementedException();
        }

        public ActionEx[] GetUpdatedActions(int Page, int PageSize, DateTime StartDateTime, DateTime? EndDateTime, int[] DataTypes, object callContext)
        {
            throw new NotImplementedException();
        }

        public Patient[] GetUpdatedPatients(int Page, int PageSize, DateTime StartDateTime, DateTime? EndDateTime, object callContext)
        {
            throw new NotImplementedException();
        }

        public int[] ActionReferencedBy(int ActionID, object callContext)
        {
            throw new NotImplementedException();
        }

        public UserPrivilege GetUserPrivilege(int userID, object callContext)
        {
            throw new NotImplementedException();
        }
    }
}
