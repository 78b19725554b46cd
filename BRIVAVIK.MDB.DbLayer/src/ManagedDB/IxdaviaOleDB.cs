// The Noah 4 data layer over the MDB that BrivavikAccessDb forwards to: patients (table Client), their
// sessions, actions with their data, references, fast views and archived copies, setups, preferences and
// users, with SQL on the schema of EVDERIA.Com/data/EVDERIA.Empty.sql. Values go in as parameters.
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using BRIVAVIK.Common.ManagedDB;
using NoahDataInterfaces;
using NoahDataObjects;
using Action = NoahDataObjects.Action;

namespace BRIVAVIK.DB.Common.ManagedDB
{
    /// <summary>
    /// Each statement runs on its own opening of the connection, so the statements of one method
    /// are separate and not undone together when a later one fails.
    /// </summary>
    public class IxdaviaOleDB : IDisposable
    {
        /// <summary>
        /// An archived copy is a row of its own, flagged IsArchived, whose OriginalActionID names the action it
        /// was taken from; the lists of actions leave the copies out. Takes one parameter, false.
        /// </summary>
        private const string LiveActions = " and (IsArchived is null or IsArchived = ?)";
        /// <summary>
        /// Action rows carry no ClientID, so the join through Session supplies it. An action whose
        /// SessionID has no session row drops out of these results.
        /// </summary>
        private const string ActionsOfPatients = "select [Action].*, [Session].ClientID from [Action] inner join [Session] on [Action].SessionID = [Session].SessionID";
        private readonly OleDbConnection _cn;

        /// <summary>
        /// Takes the unopened connection and owns it. Each call opens it and closes it again, so the EVDERIA
        /// tools may replace the database file between calls.
        /// </summary>
        public IxdaviaOleDB(OleDbConnection cn)
        {
            _cn = cn;
        }

        public void Dispose()
        {
            _cn.Dispose();
        }

        /// <summary>
        /// The values follow the order of the placeholders: the IsArchived value in the select list
        /// comes first, the action id in the where clause second. ActionGuid is not copied, so
        /// GetAction by GUID only finds the action itself. An unknown id inserts nothing.
        /// </summary>
        public void ArchiveAction(int actionId, object callContext)
        {
            // The action keeps its id, its GUID and its references; the copy gets a new id.
            Execute("insert into [Action] (SessionID, UserID, CreateDate, LastModifiedDate, ModuleID, DevTypeCode, DataTypeCode, DataFmtCodeStd, DataFmtCodePriv,"
                + " Description, PublicData, PrivateData, Removed, Hidden, ActionGroup, ActionGroupGuid, IsArchived, OriginalActionID)"
                + " select SessionID, UserID, CreateDate, LastModifiedDate, ModuleID, DevTypeCode, DataTypeCode, DataFmtCodeStd, DataFmtCodePriv,"
                + " Description, PublicData, PrivateData, Removed, Hidden, ActionGroup, ActionGroupGuid, ?, ActionID from [Action] where ActionID = ?", true, actionId);
        }

        public void DeleteAction(int actionId, object callContext)
        {
            Execute("delete from [Action] where ActionID = ?", actionId);
        }

        public void DeleteActionReferences(int actionId, object callContext)
        {
            Execute("delete from ActionReference where ActionID = ?", actionId);
        }

        public void DeleteArchivedActions(int actionId, object callContext)
        {
            // Only the copies taken from the action go; the action itself stays.
            Execute("delete from [Action] where OriginalActionID = ? and IsArchived = ?", actionId, true);
        }

        public void DeletePatientIdentification(int patientId, int manufactureID, string identification, object callContext)
        {
            Execute("delete from PatientIdentification where PatientID = ? and ManufacturerID = ? and Identification = ?", patientId, manufactureID, identification);
        }

        public void DeletePatientSetup(int patientId, int moduleId, object callContext)
        {
            Execute("delete from [Client Setup] where ClientID = ? and ModuleID = ?", patientId, moduleId);
        }

        /// <summary>
        /// The session goes with its actions.
        /// </summary>
        public void DeleteSession(int sessionId, object callContext)
        {
            // Archived copies keep the SessionID of their action, so they go with the session too.
            Execute("delete from [Action] where SessionID = ?", sessionId);
            Execute("delete from [Session] where SessionID = ?", sessionId);
        }

        public void DeleteUserSetup(int userId, int moduleId, object callContext)
        {
            Execute("delete from [User Setup] where UserID = ? and ModuleID = ?", userId, moduleId);
        }

        public Action GetAction(int actionId, object callContext)
        {
            return Query(ReadAction, "select * from [Action] where ActionID = ?", actionId).FirstOrDefault();
        }

        public Action GetAction(Guid actionId, object callContext)
        {
            // The GUID is compared as text, in the form Guid.ToString gives: hyphens and no
            // braces. A row written in another form does not match.
            return Query(ReadAction, "select * from [Action] where ActionGuid = ?", actionId.ToString()).FirstOrDefault();
        }

        public Action[] GetActionCollection(int moduleId, object callContext)
        {
            // LiveActions takes the last placeholder, so false must follow the module id in the
            // values.
            return Query(ReadAction, "select * from [Action] where ModuleID = ?" + LiveActions + " order by ActionID", moduleId, false).ToArray();
        }

        public int GetActionCollectionCount(int moduleId, object callContext)
        {
            return Number("select count(*) from [Action] where ModuleID = ?" + LiveActions, moduleId, false);
        }

        public void GetActionData(int actionId, out byte[] publicData, out byte[] privateData, object callContext)
        {
            // With no row both blocks come back null. A null column also reads as null, because
            // DBNull is no byte array.
            byte[][] data = Query(dr => new[] { dr["PublicData"] as byte[], dr["PrivateData"] as byte[] },
                "select PublicData, PrivateData from [Action] where ActionID = ?", actionId).FirstOrDefault() ?? new byte[2][];
            publicData = data[0];
            privateData = data[1];
        }

        public int[] GetActionReferences(int actionId, object callContext)
        {
            return Query(dr => Int(dr["Reference"]), "select Reference from ActionReference where ActionID = ?", actionId).ToArray();
        }

        public Action[] GetActions(int sessionId, object callContext)
        {
            return Query(ReadAction, "select * from [Action] where SessionID = ?" + LiveActions + " order by ActionID", sessionId, false).ToArray();
        }

        public Action[] GetArchivedActions(int actionId, object callContext)
        {
            return Query(ReadAction, "select * from [Action] where OriginalActionID = ? and IsArchived = ? order by ActionID", actionId, true).ToArray();
        }

        public int GetArchivedActionsCount(int actionId, object callContext)
        {
            return Number("select count(*) from [Action] where OriginalActionID = ? and IsArchived = ?", actionId, true);
        }

        public ManufacturerSetup[] GetManufacturerSetup(int manufacturerid, string[] keys, object callContext)
        {
            // All setups of the manufacturer are read, then filtered here by exact, case-sensitive
            // key. Empty keys give an empty result, and null keys throw.
            return Query(dr => new ManufacturerSetup { ManufacturerID = Int(dr["ManufacturerID"]), Key = dr["Key"] as string, SetupData = dr["SetupData"] as byte[] },
                "select * from ManufacturerSetup where ManufacturerID = ?", manufacturerid).Where(s => keys.Contains(s.Key)).ToArray();
        }

        public string[] GetManufacturerSetupKeys(int manufacturerid, object callContext)
        {
            // Key is a reserved word in Access SQL, hence the brackets wherever the column is
            // named.
            return Query(dr => dr["Key"] as string, "select [Key] from ManufacturerSetup where ManufacturerID = ?", manufacturerid).ToArray();
        }

        public Patient GetPatient(int patientId, object callContext)
        {
            return Query(ReadPatient, "select * from [Client] where ClientID = ?", patientId).FirstOrDefault();
        }

        public Patient GetPatient(Guid patientId, object callContext)
        {
            return Query(ReadPatient, "select * from [Client] where PatientGuid = ?", patientId.ToString()).FirstOrDefault();
        }

        public int[] GetPatientFromIdentification(string identification, int manufactureID, object callContext)
        {
            // One identification may belong to several patients; every match is returned, and an
            // empty array when there is none.
            return Query(dr => Int(dr["PatientID"]), "select PatientID from PatientIdentification where Identification = ? and ManufacturerID = ?", identification, manufactureID).ToArray();
        }

        public byte[] GetPatientSetup(int patientId, int moduleId, object callContext)
        {
            // With several rows for the patient and module, the first read is taken; null when
            // there is none.
            return GetPatientsSetup(patientId, moduleId, callContext).Select(s => s.SetupData).FirstOrDefault();
        }

        /// <summary>
        /// The setups of every patient for the module.
        /// </summary>
        public PatientSetup[] GetPatientSetupForCompanyModules(int moduleId, object callContext)
        {
            return Query(ReadPatientSetup, "select * from [Client Setup] where ModuleID = ? order by ClientID", moduleId).ToArray();
        }

        public byte[] GetPreference(int id, object callContext)
        {
            return Query(dr => dr["Preference"] as byte[], "select Preference from Preference where ID = ?", id).FirstOrDefault();
        }

        public Session GetSession(int sessionId, object callContext)
        {
            return Query(ReadSession, "select * from [Session] where SessionID = ?", sessionId).FirstOrDefault();
        }

        public Session[] GetSessions(int patientId, object callContext)
        {
            return Query(ReadSession, "select * from [Session] where ClientID = ? order by SessionID", patientId).ToArray();
        }

        public User GetUser(int userId, object callContext)
        {
            return Query(ReadUser, "select * from [User] where UserID = ?", userId).FirstOrDefault();
        }

        public byte[] GetUserSetup(int userId, int moduleId, object callContext)
        {
            return Query(dr => dr["SetupData"] as byte[], "select SetupData from [User Setup] where UserID = ? and ModuleID = ?", userId, moduleId).FirstOrDefault();
        }

        /// <summary>
        /// Answers the commands of the ManagedDB component; the patient list is the ids of all patients.
        /// Anything else gets no notification.
        /// </summary>
        public DatabaseNotification HandleNoahDataObjectWrapper(ref object noahDataObjectWrapper)
        {
            IxdaviaCommand command = noahDataObjectWrapper as IxdaviaCommand;
            if (command == null || command.CommandType != IxdaviaCommandType.GetPatientListCmd)
                return null;
            return new DatabaseNotification { NotificationData = Query(dr => Int(dr["ClientID"]), "select ClientID from [Client] order by ClientID").ToArray() };
        }

        /// <summary>
        /// A new action (ID 0) gets its id, a GUID unless it brings one, and its creation date unless it
        /// brings one; every save sets LastModifiedDate. The data blocks and a given fast view are saved with it.
        /// </summary>
        public void PutAction(ref Action action, byte[] publicData, byte[] privateData, FastView fastView, object callContext)
        {
            // This is set before a new action takes its creation date, so both dates of a new
            // action are equal.
            action.LastModifiedDate = DateTime.Now;
            if (action.ID == 0)
            {
                if (action.ActionGUID == Guid.Empty)
                    action.ActionGUID = Guid.NewGuid();
                if (action.CreateDate == default(DateTime))
                    action.CreateDate = action.LastModifiedDate;
                // Only a live shell with the GUID is inserted; the update below fills in the rest
                // for new and old actions alike.
                Execute("insert into [Action] (ActionGuid, IsArchived) values (?, ?)", action.ActionGUID.ToString(), false);
                // The new row is taken to be the one with the highest ActionID.
                action.ID = Number("select max(ActionID) from [Action]");
            }
            // ActionGuid, IsArchived, OriginalActionID and the group columns are left untouched.
            // Data blocks passed as null are stored as null, so a save without them clears them.
            // The values follow the placeholders, with the id last.
            Execute("update [Action] set SessionID = ?, UserID = ?, CreateDate = ?, LastModifiedDate = ?, ModuleID = ?, DevTypeCode = ?, DataTypeCode = ?, DataFmtCodeStd = ?,"
                + " DataFmtCodePriv = ?, Description = ?, PublicData = ?, PrivateData = ?, Removed = ?, Hidden = ? where ActionID = ?",
                action.SessionID, action.UserID, action.CreateDate, action.LastModifiedDate, action.ModuleID, action.DevTypeCode, action.DataTypeCode, action.DataFmtCodeStd,
                action.DataFmtCodePriv, action.Description, publicData, privateData, action.Removed, action.Hidden, action.ID);
            // A null fast view leaves any stored one in place. A given one replaces it, so this
            // path keeps at most one per action.
            if (fastView != null)
            {
                DeleteFastView(action.ID, callContext);
                Execute("insert into FastView (ActionID, Data) values (?, ?)", action.ID, fastView.Data);
            }
        }

        public void PutActionReferences(int actionId, int[] actionReferences, object callContext)
        {
            // References are added to those already stored; none are removed. A null array throws.
            foreach (int reference in actionReferences)
                Execute("insert into ActionReference (ActionID, Reference) values (?, ?)", actionId, reference);
        }

        public void PutManufacturerSetup(ManufacturerSetup[] setupdata, object callContext)
        {
            foreach (ManufacturerSetup setup in setupdata)
            {
                // Delete, then insert, so each manufacturer and key is left with the one setup
                // just given.
                Execute("delete from ManufacturerSetup where ManufacturerID = ? and [Key] = ?", setup.ManufacturerID, setup.Key);
                Execute("insert into ManufacturerSetup (ManufacturerID, [Key], SetupData) values (?, ?, ?)", setup.ManufacturerID, setup.Key, setup.SetupData);
            }
        }

        public void PutPatientIdentification(int patientId, int manufactureID, string identification, object callContext)
        {
            Execute("insert into PatientIdentification (PatientID, ManufacturerID, Identification) values (?, ?, ?)", patientId, manufactureID, identification);
        }

        public void PutPatientSetup(int patientId, int moduleId, byte[] setupData, object callContext)
        {
            // Every row of the patient and module goes first, so one setup remains after the save.
            DeletePatientSetup(patientId, moduleId, callContext);
            Execute("insert into [Client Setup] (ClientID, ModuleID, SetupData) values (?, ?, ?)", patientId, moduleId, setupData);
        }

        /// <summary>
        /// A new session (ID 0) gets its id, and its creation date unless it brings one.
        /// </summary>
        public void PutSession(ref Session session, object callContext)
        {
            if (session.ID == 0)
            {
                if (session.CreateDate == default(DateTime))
                    session.CreateDate = DateTime.Now;
                Execute("insert into [Session] (ClientID, CreateDate) values (?, ?)", session.PatientID, session.CreateDate);
                // The new session is taken to be the one with the highest SessionID.
                session.ID = Number("select max(SessionID) from [Session]");
            }
            else
                Execute("update [Session] set ClientID = ?, CreateDate = ? where SessionID = ?", session.PatientID, session.CreateDate, session.ID);
        }

        public void PutUserSetup(int userId, int moduleId, byte[] setupData, object callContext)
        {
            DeleteUserSetup(userId, moduleId, callContext);
            Execute("insert into [User Setup] (UserID, ModuleID, SetupData) values (?, ?, ?)", userId, moduleId, setupData);
        }

        /// <summary>
        /// A preference saved without AllowUpdate keeps its value.
        /// </summary>
        public void SetPreference(int id, byte[] preference, bool bAllowUpdate, object callContext)
        {
            // A new id is inserted with AllowUpdate as given.
            if (Number("select count(*) from Preference where ID = ?", id) == 0)
                Execute("insert into Preference (ID, Preference, AllowUpdate) values (?, ?, ?)", id, preference, bAllowUpdate);
            else
                Execute("update Preference set Preference = ?, AllowUpdate = ? where ID = ? and AllowUpdate = ?", preference, bAllowUpdate, id, true);
        }

        public void DeleteFastView(int actionId, object callContext)
        {
            Execute("delete from FastView where ActionID = ?", actionId);
        }

        /// <summary>
        /// The patient goes with the sessions and actions, setups and identifications.
        /// </summary>
        public void DeletePatient(int patientId, object callContext)
        {
            // The actions go first, because they are found through the patient's sessions. Once
            // those are gone, the subquery finds nothing.
            Execute("delete from [Action] where SessionID in (select SessionID from [Session] where ClientID = ?)", patientId);
            Execute("delete from [Session] where ClientID = ?", patientId);
            Execute("delete from [Client Setup] where ClientID = ?", patientId);
            Execute("delete from PatientIdentification where PatientID = ?", patientId);
            Execute("delete from [Client] where ClientID = ?", patientId);
        }

        public void GetFastView(int actionId, out FastView fastView, object callContext)
        {
            fastView = Query(dr => new FastView { Data = dr["Data"] as byte[] }, "select Data from FastView where ActionID = ?", actionId).FirstOrDefault();
        }

        public PatientSetup[] GetPatientsSetup(int patientId, int moduleId, object callContext)
        {
            return Query(ReadPatientSetup, "select * from [Client Setup] where ClientID = ? and ModuleID = ?", patientId, moduleId).ToArray();
        }

        /// <summary>
        /// This layer has no changes of its own to announce, so the callback is not kept.
        /// </summary>
        public void SetNotificationCallback(DatabaselayerNotification callback)
        {
            ;
        }

        /// <summary>
        /// A new patient (ID 0) gets the next free ClientID, a GUID unless it brings one, and today as its
        /// creation date; every save sets LastModifiedDate.
        /// </summary>
        public void PutClient(ref Patient patient)
        {
            if (patient.ID == 0)
            {
                // With an empty table max gives null, which reads as 0, so the first patient gets
                // ClientID 1.
                patient.ID = Number("select max(ClientID) from [Client]") + 1;
                if (patient.PatientGUID == Guid.Empty)
                    patient.PatientGUID = Guid.NewGuid();
                // Unlike actions and sessions, a creation date brought by a new patient is always
                // replaced.
                patient.CreateDate = DateTime.Now;
                Execute("insert into [Client] (ClientID, PatientGuid, CreateDate) values (?, ?, ?)", patient.ID, patient.PatientGUID.ToString(), patient.CreateDate);
            }
            // The column mapping (State, Alpha 1 to 4) must stay in step with ReadPatient.
            Execute("update [Client] set ClientNo = ?, FirstName = ?, MiddleName = ?, LastName = ?, Sex = ?, BirthDate = ?, Address1 = ?, Address2 = ?, State = ?, Zip = ?,"
                + " City = ?, PhoneHome = ?, PhoneWork = ?, [Alpha 1] = ?, [Alpha 2] = ?, [Alpha 3] = ?, [Alpha 4] = ?, LastModifiedDate = ? where ClientID = ?",
                patient.PatientNo, patient.FirstName, patient.MiddleName, patient.LastName, patient.Gender, patient.BirthDate, patient.Address1, patient.Address2,
                patient.Province, patient.Zip, patient.City, patient.HomePhone, patient.WorkPhone, patient.Insurance1, patient.Insurance2, patient.Physician,
                patient.Referral, DateTime.Now, patient.ID);
        }

        /// <summary>
        /// The user by login name.
        /// </summary>
        public User GetUser(string UserName, object callContext)
        {
            // Initials holds the login name; ReadUser reads it into LoginName.
            return Query(ReadUser, "select * from [User] where Initials = ?", UserName).FirstOrDefault();
        }

        /// <summary>
        /// Patients whose first or last name or number contains the text, by name, one page (from 1) of
        /// PageSize; the total counts every match.
        /// </summary>
        public Patient[] GetPatients(string searchText, int Page, int PageSize, ref int? QueryTotalNoOfPatients, object callContext)
        {
            // "ann" becomes "%ann%". Percent signs and underscores in the text act as wildcards.
            // Empty text matches every row with a first name, last name or number.
            string like = "%" + searchText + "%";
            List<Patient> patients = Query(ReadPatient, "select * from [Client] where FirstName like ? or LastName like ? or ClientNo like ? order by LastName, FirstName, ClientID", like, like, like);
            // All matches are read and counted, then paged in memory.
            QueryTotalNoOfPatients = patients.Count;
            return OnePage(patients, Page, PageSize);
        }

        public Action[] GetActions(int PatientID, ActionFilter ActionFilter, object callContext)
        {
            // A null filter, or one without data types, keeps every live action of the patient.
            return Query(ReadAction, ActionsOfPatients + " where ClientID = ?" + LiveActions + " order by ActionID", PatientID, false)
                .Where(a => OfDataTypes(a, ActionFilter == null ? null : ActionFilter.DataTypes)).ToArray();
        }

        /// <summary>
        /// The login name and password must match a user; the call context is then that user.
        /// </summary>
        public bool ValidateLogin(string username, string password, NoahMobileInfo noahMobileInfo, out int userid, out object callContext)
        {
            User user = Query(ReadUser, "select * from [User] where Initials = ? and Password = ?", username, password).FirstOrDefault();
            // With no match, the user id is 0 and the call context null.
            userid = user == null ? 0 : user.ID;
            callContext = user;
            return user != null;
        }

        /// <summary>
        /// Actions saved within the dates (no end date: until now), of the given data types (none: all), in
        /// the order they were saved, one page (from 1) of PageSize.
        /// </summary>
        public ActionEx[] GetUpdatedActions(int Page, int PageSize, DateTime StartDateTime, DateTime? EndDateTime, int[] DataTypes, object callContext)
        {
            // Without an end date the range runs to DateTime.MaxValue.
            List<ActionEx> actions = Query(dr => FillAction(new ActionEx { PatientID = Int(dr["ClientID"]) }, dr),
                ActionsOfPatients + " where LastModifiedDate >= ? and LastModifiedDate <= ?" + LiveActions + " order by LastModifiedDate, ActionID",
                StartDateTime, EndDateTime ?? DateTime.MaxValue, false);
            // The data types are filtered before paging, so a page holds only matching actions.
            return OnePage(actions.Where(a => OfDataTypes(a, DataTypes)).ToList(), Page, PageSize);
        }

        /// <summary>
        /// Patients saved within the dates; one that this layer never saved counts from its creation date.
        /// </summary>
        public Patient[] GetUpdatedPatients(int Page, int PageSize, DateTime StartDateTime, DateTime? EndDateTime, object callContext)
        {
            DateTime end = EndDateTime ?? DateTime.MaxValue;
            // A patient with neither date set never matches.
            return OnePage(Query(ReadPatient, "select * from [Client] where (LastModifiedDate >= ? and LastModifiedDate <= ?)"
                + " or (LastModifiedDate is null and CreateDate >= ? and CreateDate <= ?) order by ClientID", StartDateTime, end, StartDateTime, end), Page, PageSize);
        }

        /// <summary>
        /// The actions whose references name this one.
        /// </summary>
        public int[] ActionReferencedBy(int ActionID, object callContext)
        {
            return Query(dr => Int(dr["ActionID"]), "select ActionID from ActionReference where Reference = ?", ActionID).ToArray();
        }

        public UserPrivilege GetUserPrivilege(int userID, object callContext)
        {
            // An unknown user gives null.
            return Query(dr => new UserPrivilege { Rights = Int(dr["Rights"]) }, "select Rights from [User] where UserID = ?", userID).FirstOrDefault();
        }

        private static T[] OnePage<T>(List<T> rows, int page, int pageSize)
        {
            // Page 3 of 20 skips 40 rows and returns rows 41 to 60. Page 0 or less skips nothing
            // and gives the first page, and a page size of 0 gives nothing.
            return rows.Skip((page - 1) * pageSize).Take(pageSize).ToArray();
        }

        private static bool OfDataTypes(Action action, int[] dataTypes)
        {
            return dataTypes == null || dataTypes.Length == 0 || dataTypes.Contains(action.DataTypeCode);
        }

        private static Patient ReadPatient(OleDbDataReader dr)
        {
            return new Patient
            {
                ID = Int(dr["ClientID"]),
                PatientGUID = ToGuid(dr["PatientGuid"]),
                PatientNo = dr["ClientNo"] as string,
                CreateDate = Date(dr["CreateDate"]),
                FirstName = dr["FirstName"] as string,
                MiddleName = dr["MiddleName"] as string,
                LastName = dr["LastName"] as string,
                Gender = Int(dr["Sex"]),
                BirthDate = Date(dr["BirthDate"]),
                Address1 = dr["Address1"] as string,
                Address2 = dr["Address2"] as string,
                Province = dr["State"] as string,
                Zip = dr["Zip"] as string,
                City = dr["City"] as string,
                HomePhone = dr["PhoneHome"] as string,
                WorkPhone = dr["PhoneWork"] as string,
                Insurance1 = dr["Alpha 1"] as string,
                Insurance2 = dr["Alpha 2"] as string,
                Physician = dr["Alpha 3"] as string,
                Referral = dr["Alpha 4"] as string
            };
        }

        private static Action ReadAction(OleDbDataReader dr)
        {
            return FillAction(new Action(), dr);
        }

        private static T FillAction<T>(T action, OleDbDataReader dr) where T : Action
        {
            action.ID = Int(dr["ActionID"]);
            action.ActionGUID = ToGuid(dr["ActionGuid"]);
            action.SessionID = Int(dr["SessionID"]);
            action.UserID = Int(dr["UserID"]);
            action.ModuleID = Int(dr["ModuleID"]);
            action.CreateDate = Date(dr["CreateDate"]);
            action.LastModifiedDate = Date(dr["LastModifiedDate"]);
            action.DevTypeCode = Int(dr["DevTypeCode"]);
            action.DataTypeCode = Int(dr["DataTypeCode"]);
            action.DataFmtCodeStd = Int(dr["DataFmtCodeStd"]);
            action.DataFmtCodePriv = Int(dr["DataFmtCodePriv"]);
            action.Description = dr["Description"] as string;
            action.Hidden = dr["Hidden"] is bool && (bool)dr["Hidden"];
            action.Removed = dr["Removed"] is bool && (bool)dr["Removed"];
            return action;
        }

        private static Session ReadSession(OleDbDataReader dr)
        {
            return new Session { ID = Int(dr["SessionID"]), PatientID = Int(dr["ClientID"]), CreateDate = Date(dr["CreateDate"]) };
        }

        private static PatientSetup ReadPatientSetup(OleDbDataReader dr)
        {
            return new PatientSetup { PatientID = Int(dr["ClientID"]), ModuleID = Int(dr["ModuleID"]), SetupData = dr["SetupData"] as byte[] };
        }

        private static User ReadUser(OleDbDataReader dr)
        {
            return new User { ID = Int(dr["UserID"]), LoginName = dr["Initials"] as string, UserName = dr["Name"] as string };
        }

        private static int Int(object value)
        {
            // A null reads as 0. Convert takes the narrower integer types Access returns, and
            // throws on values outside the range of int.
            return value is DBNull ? 0 : Convert.ToInt32(value);
        }

        private static DateTime Date(object value)
        {
            // A null reads as default(DateTime), which PutAction and PutSession take as no date
            // given.
            return value is DBNull ? default(DateTime) : (DateTime)value;
        }

        /// <summary>
        /// The GUID columns are text that the tools fill from the download as it comes (also empty): what is
        /// no GUID reads as none.
        /// </summary>
        private static Guid ToGuid(object value)
        {
            Guid guid;
            // DBNull is no string, so a null column also gives Guid.Empty.
            return Guid.TryParse(value as string, out guid) ? guid : Guid.Empty;
        }

        private int Number(string sql, params object[] values)
        {
            // An empty result, or a max over no rows, gives 0.
            return Query(dr => Int(dr[0]), sql, values).FirstOrDefault();
        }

        private List<T> Query<T>(Func<OleDbDataReader, T> read, string sql, params object[] values)
        {
            List<T> rows = new List<T>();
            Run(sql, values, cm =>
            {
                // The reader is read to the end and closed inside the job, before Run closes the
                // connection.
                using (OleDbDataReader dr = cm.ExecuteReader())
                    while (dr.Read())
                        rows.Add(read(dr));
                return rows.Count;
            });
            return rows;
        }

        private int Execute(string sql, params object[] values)
        {
            return Run(sql, values, cm => cm.ExecuteNonQuery());
        }

        /// <summary>
        /// Runs the SQL with the values bound in order to its ? placeholders, on the connection opened for it.
        /// </summary>
        private int Run(string sql, object[] values, Func<OleDbCommand, int> job)
        {
            using (OleDbCommand cm = new OleDbCommand(sql, _cn))
            {
                foreach (object value in values)
                    cm.Parameters.Add(new OleDbParameter("?", value ?? DBNull.Value));
                // Open throws if the connection is already open, so a read callback must not call
                // Query or Execute.
                _cn.Open();
                try
                {
                    return job(cm);
                }
                finally
                {
                    // It is closed even after a failure, so the next call can open it again.
                    _cn.Close();
                }
            }
        }
    }
}
