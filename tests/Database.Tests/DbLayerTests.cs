using System;
using System.IO;
using System.Linq;
using BRIVAVIK.MDB.DbLayer;
using BRIVAVIK.Migrations.Commons;
using BRIVAVIK.Migrations.Noah4;
using EVDERIA.Com;
using EVDERIA.Common;
using NoahDataObjects;
using Xunit;
using Action = NoahDataObjects.Action;

namespace Database.Tests
{
    /// <summary>
    /// The Noah 4 database layer (BRIVAVIK.MDB.DbLayer) and export (BRIVAVIK.Migrations.Noah4) as the Noah 4 server and a migration call them, on the
    /// working database that the EVDERIA tools make from the empty one.
    /// </summary>
    [Collection("IXDAVIA_FOLDER")]
    public class DbLayerTests
    {
        /// <summary>
        /// Copies the empty database over the working file before opening. File.Copy does not
        /// overwrite, so each test needs a fresh IxdaviaRoot.
        /// </summary>
        static BrivavikAccessDb Open(IxdaviaRoot root)
        {
            File.Copy(root.Evderia(Config.EVDERIA_EMPTY_MDB), root.Evderia(Config.EVDERIA_MDB));
            return new BrivavikAccessDb();
        }

        [Fact]
        public void UsersAreReadByIdAndLoginNameAndLogInWithTheirPassword()
        {
            using (var root = new IxdaviaRoot())
            using (var db = Open(root))
            {
                db.PutPatient(new Patient { LastName = "Muster" }, null);
                // The tools give a database without users the administrator.
                root.Run(() => Tools.Instance.CheckAndFixUserIDConsistence());

                // The administrator has id 4 and login "scl". An unknown id gives null, and its
                // privilege rights are 255.
                User user = db.GetUser(4, null);
                Assert.Equal("scl Administrator", user.LoginName + " " + user.UserName);
                Assert.Equal(4, db.GetUser("scl", null).ID);
                Assert.Null(db.GetUser(5, null));
                Assert.Equal(255, db.GetUserPrivilege(4, null).Rights);

                int userId;
                object context;
                Assert.False(db.ValidateLogin("scl", "wrong", null, out userId, out context));
                // A failed login leaves userId at 0.
                Assert.Equal(0, userId);
                Assert.True(db.ValidateLogin("scl", "pwd", null, out userId, out context));
                Assert.Equal(4, userId);
                // The overload taking the password as an object.
                Assert.True(db.ValidateLogin("scl", (object)"pwd", out userId, null));
            }
        }

        [Fact]
        public void PatientsAreCreatedFoundByIdGuidSearchAndIdentificationAndDeleted()
        {
            using (var root = new IxdaviaRoot())
            using (var db = Open(root))
            {
                // PutPatient returns the patient with its ID assigned. Putting max again updates
                // that row (City) rather than adding one.
                Patient max = db.PutPatient(new Patient { FirstName = "Max", LastName = "Muster", PatientNo = "C-1", BirthDate = new DateTime(1950, 3, 4), Physician = "Dr. W" }, null);
                db.PutPatient(new Patient { FirstName = "Eva", LastName = "Muster" }, null);
                db.PutPatient(new Patient { FirstName = "Otto", LastName = "Other" }, null);
                max.City = "Munich";
                db.PutPatient(max, null);

                Assert.Equal(1, max.ID);
                Patient read = db.GetPatient(1, null);
                Assert.Equal("Max Muster C-1 1950-03-04 Dr. W Munich", string.Join(" ", read.FirstName, read.LastName, read.PatientNo, read.BirthDate.ToString("yyyy-MM-dd"), read.Physician, read.City));
                Assert.Equal(1, db.GetPatient(max.PatientGUID, null).ID);
                // The GUID is checked in the Client table with raw SQL, apart from the layer's own
                // read.
                Assert.Equal(max.PatientGUID.ToString(), IxdaviaRoot.Sql(root.Evderia(Config.EVDERIA_MDB), "select PatientGuid from Client where ClientID = 1"));

                int? total = null;
                // Two patients are named Muster; one row comes back, but total counts both
                // matches.
                Assert.Equal("Max", db.GetPatients("Muster", 2, 1, ref total, null).Single().FirstName);
                Assert.Equal(2, total);

                db.PutPatientIdentification(1, 12, "HA-778", null);
                Assert.Equal(new[] { 1 }, db.GetPatientFromIdentification("HA-778", 12, null));
                db.DeletePatientIdentification(1, 12, "HA-778", null);
                Assert.Empty(db.GetPatientFromIdentification("HA-778", 12, null));

                db.DeletePatient(1, null);
                Assert.Null(db.GetPatient(1, null));
                // An empty search matches every patient; two remain after deleting patient 1.
                Assert.Equal(2, db.GetPatients("", 1, 10, ref total, null).Length);
            }
        }

        [Fact]
        public void SessionsAndActionsAreSavedReadArchivedAndDeleted()
        {
            using (var root = new IxdaviaRoot())
            using (var db = Open(root))
            {
                DateTime before = DateTime.Now;
                Patient patient = db.PutPatient(new Patient { LastName = "Muster" }, null);
                Session session = new Session { PatientID = patient.ID };
                // Passed by ref so the new session ID is written back.
                db.PutSession(ref session, null);
                Action audiogram = new Action { SessionID = session.ID, ModuleID = 3, DataTypeCode = 1, Description = "audiogram" };
                db.PutAction(ref audiogram, new byte[] { 1 }, new byte[] { 2 }, new FastView { Data = new byte[] { 3 } }, null);
                Action fitting = new Action { SessionID = session.ID, ModuleID = 4, DataTypeCode = 2 };
                db.PutAction(ref fitting, null, null, null, null);
                // fitting references audiogram; ActionReferencedBy gives the reverse direction.
                db.PutActionReferences(fitting.ID, new[] { audiogram.ID }, null);

                Assert.Equal(session.ID, db.GetSessions(patient.ID, null).Single().ID);
                Assert.Equal(patient.ID, db.GetSession(session.ID, null).PatientID);
                Assert.Equal(audiogram.ID, db.GetAction(audiogram.ActionGUID, null).ID);
                byte[] publicData, privateData;
                db.GetActionData(audiogram.ID, out publicData, out privateData, null);
                Assert.Equal(new byte[] { 1, 2 }, publicData.Concat(privateData));
                FastView fastView;
                db.GetFastView(audiogram.ID, out fastView, null);
                Assert.Equal(new byte[] { 3 }, fastView.Data);
                Assert.Equal(new[] { audiogram.ID }, db.GetActionReferences(fitting.ID, null));
                Assert.Equal(new[] { fitting.ID }, db.ActionReferencedBy(audiogram.ID, null));

                // The archived copy stays out of every list of actions.
                db.ArchiveAction(audiogram.ID, null);
                audiogram.Description = "edited";
                // The edit replaces the live action while the archive keeps "audiogram". Fitting
                // has no description, so its module id 4 is shown.
                db.PutAction(ref audiogram, null, null, null, null);
                Assert.Equal("audiogram", db.GetArchivedActions(audiogram.ID, null).Single().Description);
                Assert.Equal("edited 4", string.Join(" ", db.GetActions(session.ID, null).Select(a => a.Description ?? a.ModuleID.ToString())));
                Assert.Equal(fitting.ID, db.GetActions(patient.ID, new ActionFilter { DataTypes = new[] { 2 } }, null).Single().ID);
                Assert.Equal(1, db.GetActionCollectionCount(3, null));
                // Only actions of data type 1 changed since before: the audiogram, with its
                // patient id.
                ActionEx updated = db.GetUpdatedActions(1, 10, before, null, new[] { 1 }, null).Single();
                Assert.Equal(audiogram.ID + " " + patient.ID, updated.ID + " " + updated.PatientID);
                // A start time after now finds nothing.
                Assert.Empty(db.GetUpdatedActions(1, 10, DateTime.Now.AddMinutes(1), null, null, null));
                Assert.Equal(patient.ID, db.GetUpdatedPatients(1, 10, before, null, null).Single().ID);

                db.DeleteArchivedActions(audiogram.ID, null);
                Assert.Equal(0, db.GetArchivedActionsCount(audiogram.ID, null));
                db.DeleteActionReferences(fitting.ID, null);
                Assert.Empty(db.GetActionReferences(fitting.ID, null));
                db.DeleteFastView(audiogram.ID, null);
                db.GetFastView(audiogram.ID, out fastView, null);
                Assert.Null(fastView);
                db.DeleteAction(fitting.ID, null);
                Assert.Null(db.GetAction(fitting.ID, null));
                db.DeleteSession(session.ID, null);
                Assert.Empty(db.GetSessions(patient.ID, null));
                // Deleting the session also removes the audiogram, which was never deleted on its
                // own.
                Assert.Null(db.GetAction(audiogram.ID, null));
            }
        }

        [Fact]
        public void SetupsAndPreferencesAreReplacedReadAndDeleted()
        {
            using (var root = new IxdaviaRoot())
            using (var db = Open(root))
            {
                db.PutPatientSetup(1, 3, new byte[] { 1 }, null);
                // A second put for the same patient and module replaces the setup; the
                // company-module list holds one entry per patient.
                db.PutPatientSetup(1, 3, new byte[] { 2 }, null);
                db.PutPatientSetup(2, 3, new byte[] { 3 }, null);
                Assert.Equal(new byte[] { 2 }, db.GetPatientSetup(1, 3, null));
                Assert.Equal("1:2 2:3", string.Join(" ", db.GetPatientSetupForCompanyModules(3, null).Select(s => s.PatientID + ":" + s.SetupData[0])));
                db.DeletePatientSetup(1, 3, null);
                Assert.Empty(db.GetPatientsSetup(1, 3, null));

                db.PutUserSetup(4, 3, new byte[] { 1 }, null);
                db.PutUserSetup(4, 3, new byte[] { 2 }, null);
                Assert.Equal(new byte[] { 2 }, db.GetUserSetup(4, 3, null));
                db.DeleteUserSetup(4, 3, null);
                Assert.Null(db.GetUserSetup(4, 3, null));

                db.PutManufacturerSetup(new[] { new ManufacturerSetup { ManufacturerID = 12, Key = "fit", SetupData = new byte[] { 4 } },
                    new ManufacturerSetup { ManufacturerID = 12, Key = "room", SetupData = new byte[] { 5 } } }, null);
                // Putting only "fit" replaces that key and keeps "room".
                db.PutManufacturerSetup(new[] { new ManufacturerSetup { ManufacturerID = 12, Key = "fit", SetupData = new byte[] { 6 } } }, null);
                Assert.Equal(new[] { "fit", "room" }, db.GetManufacturerSetupKeys(12, null).OrderBy(k => k));
                Assert.Equal(new byte[] { 6 }, db.GetManufacturerSetup(12, new[] { "fit" }, null).Single().SetupData);

                // A preference saved without AllowUpdate keeps its value.
                db.SetPreference(1, new byte[] { 7 }, true, null);
                db.SetPreference(1, new byte[] { 8 }, false, null);
                db.SetPreference(1, new byte[] { 9 }, true, null);
                Assert.Equal(new byte[] { 8 }, db.GetPreference(1, null));
            }
        }

        [Fact]
        public void DashboardsMobileAppsAndAppPermissionsAreKeptInTheEmbeddedStore()
        {
            using (var root = new IxdaviaRoot())
            using (var db = Open(root))
            {
                // A new store starts with the DefaultAppPermissions.
                Assert.Equal(DefaultAppPermissions.Values.Count, db.GetAppPermissions(null).Length);
                db.PutAppPermissions(new[] { new AppPermission { PermissionID = 40, Name = "Notes" } }, null);
                db.DelAppPermissions(new[] { new AppPermission { PermissionID = 0 } }, null);
                string[] names = db.GetAppPermissions(null).Select(p => p.Name).ToArray();
                Assert.Contains("Notes", names);
                // The name is checked with its trailing space.
                Assert.DoesNotContain("BirthDate ", names);

                db.RegisterMobileApp(new MobileApp { ModuleID = 7 }, null);
                db.PutMobileAppPermissions(7, new[] { 3, 40 }, null);
                db.DelMobileAppPermissions(7, new[] { 3 }, null);
                Assert.Equal(new[] { 40 }, db.GetMobileAppPermissions(7, null));
                Assert.Equal(7, db.GetMobileApps(null).Single().ModuleID);
                db.UnregisterMobileApp(7, null);
                Assert.Empty(db.GetMobileApps(null));
                // Unregistering the app also removes its permissions.
                Assert.Empty(db.GetMobileAppPermissions(7, null));

                Patient patient = db.PutPatient(new Patient { LastName = "Muster" }, null);
                Guid group = Guid.NewGuid();
                DashboardAlert alert = new DashboardAlert { AlertGUID = Guid.NewGuid(), PatientGUID = patient.PatientGUID, ActionID = 5, Group = group, Description = "check" };
                db.CreateDashboardAlert(alert, null);
                Assert.Equal("check", db.RetrieveDashboardAlert(alert.AlertGUID, null).Description);
                // Not archived yet, so there is no archived copy.
                Assert.Null(db.RetrieveArchivedDashboardAlert(alert.AlertGUID, null));
                db.UpdateDashboardAlert(alert, null);
                Assert.Equal(alert.AlertGUID, db.GetDashboardAlerts(new DashboardAlertSearchOptions { Assignee = AlertAssignee.Any, PatientID = patient.ID }, null).Single().AlertGUID);
                // Each filter narrows the search: an unread alert without the patient is left out.
                db.CreateDashboardAlert(new DashboardAlert { AlertGUID = Guid.NewGuid(), ActionID = 6 }, null);
                Assert.Equal(alert.AlertGUID, db.GetDashboardAlerts(new DashboardAlertSearchOptions { Assignee = AlertAssignee.Shared, PatientID = patient.ID, IsRead = false }, null).Single().AlertGUID);
                Assert.Equal(new[] { 5 }, db.GetActionIDsFromDashboardGroup(group, null));
                db.DeleteDashboardAlert(alert.AlertGUID, null);
                // Both the live and the archived copy are deleted before the group is empty.
                db.DeleteArchivedDashboardAlert(alert.AlertGUID, null);
                Assert.Empty(db.GetActionIDsFromDashboardGroup(group, null));
            }
        }

        [Fact]
        public void Noah4ExportReadsEveryPatientWithSessionsActionsDataAndReferences()
        {
            using (var root = new IxdaviaRoot())
            {
                int actionId, referenceId;
                using (var db = Open(root))
                {
                    db.PutPatient(new Patient { LastName = "Muster" }, null);
                    Patient patient = db.PutPatient(new Patient { LastName = "Other" }, null);
                    Session session = new Session { PatientID = patient.ID };
                    db.PutSession(ref session, null);
                    Action first = new Action { SessionID = session.ID, ModuleID = 3 };
                    db.PutAction(ref first, new byte[] { 1 }, new byte[] { 2 }, null, null);
                    Action second = new Action { SessionID = session.ID, ModuleID = 3 };
                    db.PutAction(ref second, null, null, null, null);
                    db.PutActionReferences(second.ID, new[] { first.ID }, null);
                    db.PutPatientSetup(patient.ID, 3, new byte[] { 4 }, null);
                    actionId = second.ID;
                    referenceId = first.ID;
                }

                // The export opens the same working file after the db layer has been disposed.
                using (var export = new IxdaviaMDB())
                {
                    INoah4Export source = export;
                    // Every patient is listed, including one without sessions.
                    Assert.Equal(new[] { 1, 2 }, source.GetAllPatientIDs());
                    Assert.Equal("Other", source.GetPatient(2).LastName);
                    Session session = source.GetSessions(2).Single();
                    // Actions come back in the order they were created.
                    Assert.Equal(new[] { referenceId, actionId }, source.GetActions(session.ID).Select(a => a.ID));
                    byte[] publicData, privateData;
                    source.GetActionData(referenceId, out publicData, out privateData);
                    Assert.Equal(new byte[] { 1, 2 }, publicData.Concat(privateData));
                    Assert.Equal(new[] { referenceId }, source.GetActionReferences(actionId));
                    Assert.Equal(2, source.GetPatientSetupForCompanyModules(3).Single().PatientID);
                }
            }
        }
    }
}
