using NoahDataObjects;

namespace BRIVAVIK.Migrations.Commons
{
    /// <summary>
    /// A source of Noah 4 data for a migration: the ids of all patients, then each patient with its
    /// sessions, their actions with data and references, and the modules' patient setups.
    /// </summary>
    public interface INoah4Export
    {
        int GetMaxConcurrentConnections();
        void Initialize(IExportCfg cfg = null);
        int[] GetAllPatientIDs();
        Patient GetPatient(int Client_ID);
        Session[] GetSessions(int Client_ID);
        Action[] GetActions(int sessionID);
        void GetActionData(int actionID, out byte[] publicData, out byte[] privateData);
        int[] GetActionReferences(int actionID);
        PatientSetup[] GetPatientSetupForCompanyModules(int moduleID);
    }
}
