/*
 * Stores mobile app registrations, their permissions, app permissions and dashboard alerts in a
 * local LiteDB file. Each public method opens its own LiteDatabase from LiteDBConnString, which a
 * derived class must set before any call. It then works on one or two named collections and
 * disposes the database when it returns. Dashboard alerts live in a live collection and an archive
 * collection, and both are keyed by AlertGUID. No method reads its callContext argument.
 */
using System;
using System.Linq;
using System.Reflection;
using LiteDB;
using NoahDataInterfaces;
using NOAHErrorLib;
using NoahDataObjects;
using BRIVAVIK.MDB.DbLayer;

namespace BRIVAVIK.DbLayer
{
    /// <summary>
    /// One document per module and permission pair in the MobileAppPermissions collection, so a
    /// module with three permissions has three documents.
    /// </summary>
    public class AppMobilePermission
    {
        public int Module { get; set; }
        public int Permission { get; set; }
    }

    public abstract class ValvaVexLiteDB
    {
        /// <summary>
        /// Passed as-is to every LiteDatabase constructor; it is null until a derived class assigns
        /// it, so it must be set in the derived constructor.
        /// </summary>
        protected string LiteDBConnString;
        protected const string DashboardTable = "Dashboards";
        const string DashboardArchiveTable = "DashboardsArchive";
        const string MobileAppTable = "MobileApp";
        const string MobileAppPermissionsTable = "MobileAppPermissions";
        const string AppPermisionTable = "AppPermission";

        public ValvaVexLiteDB()
        {
            // The handler is added to the process-wide BsonMapper.Global on each construction, so
            // every LiteDB mapping in the process stores DateTime members as Int64 ticks.
            BsonMapper.Global.ResolveMember += (type, memberInfo, member) =>
            {

                if (member.DataType == typeof(DateTime))
                {
                    // Reading goes through AsInt64, so stored values must be ticks written by the
                    // Serialize line; new DateTime(ticks) gives Kind Unspecified, so the UTC or
                    // local kind is not kept.
                    member.Deserialize = (v, m) => DbLiteDateTimeExtensions.TicksToDatetime(v.AsInt64);
                    member.Serialize = (o, m) => new BsonValue(((DateTime)o).TicksFromDatetime());
                }
            };
        }

        public void PutMobileAppPermissions(int ModuleID, int[] PermissionIDs, object callContext)
        {
            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<AppMobilePermission>(MobileAppPermissionsTable);
                // Inserts a new document per id without looking for an existing pair, so calling
                // twice with id 7 leaves two documents for 7.
                foreach (var p in PermissionIDs)
                {
                    var ap = new AppMobilePermission() { Module = ModuleID, Permission = p };
                    col.Insert(ap);
                }
                // Runs after the inserts; an empty PermissionIDs array still creates the index.
                col.EnsureIndex("Module");
            }
        }

        public int[] GetMobileAppPermissions(int ModuleID, object callContext)
        {
            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<AppMobilePermission>(MobileAppPermissionsTable);
                // Returns an empty array when the module has no documents; duplicate pairs show up
                // as repeated ids.
                return col.Find(x => x.Module == ModuleID).Select(x => x.Permission).ToArray();
            }
        }

        public void DelMobileAppPermissions(int ModuleID, int[] PermissionIDs, object callContext)
        {
            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<AppMobilePermission>(MobileAppPermissionsTable);
                // Deletes every document matching each pair, so a duplicated pair is removed in
                // full by one id.
                PermissionIDs.ToList().ForEach(p => col.Delete(x => x.Module == ModuleID && x.Permission == p));
            }
        }

        /// <summary>
        /// Inserts the given objects as they are, with no check for existing PermissionIDs, and
        /// indexes a Module field.
        /// </summary>
        public void PutAppPermissions(AppPermission[] appPermissions, object callContext)
        {
            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<AppPermission>(AppPermisionTable);
                foreach (var ap in appPermissions)
                {
                    col.Insert(ap);
                }
                col.EnsureIndex("Module");
            }
        }

        public AppPermission[] GetAppPermissions(object callContext)
        {
            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<AppPermission>(AppPermisionTable);
                // An empty collection is seeded from DefaultAppPermissions.Values on first read.
                // If every permission is deleted, the next read restores the defaults.
                if (col.Count() == 0)
                {
                    DefaultAppPermissions.Values.ForEach( p=> col.Insert(p));
                    col.EnsureIndex("PermissionID");
                }
                return col.FindAll().ToArray();
            }
        }

        public void DelAppPermissions(AppPermission[] appPermissions, object callContext)
        {
            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<AppPermission>(AppPermisionTable);
                // Matches only on PermissionID; other fields of the passed objects are ignored.
                appPermissions.Select(p => p.PermissionID).ToList().ForEach(p => col.Delete(ap => ap.PermissionID == p));
            }
        }

        public void RegisterMobileApp(MobileApp mobileApp, object callContext)
        {
            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<MobileApp>(MobileAppTable);
                col.Insert(mobileApp);
                col.EnsureIndex("ModuleID");
            }
        }

        public void UnregisterMobileApp(int ModuleID, object callContext)
        {
            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<MobileApp>(MobileAppTable);
                // Deleting the app also deletes all of its module permission documents within the
                // same open database, so GetMobileAppPermissions then returns an empty array for
                // that module.
                col.Delete(m => m.ModuleID == ModuleID);
                var colP = db.GetCollection<AppMobilePermission>(MobileAppPermissionsTable);
                colP.Delete(m => m.Module == ModuleID);
            }
        }

        public MobileApp[] GetMobileApps(object callContext)
        {

            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<MobileApp>(MobileAppTable);
                return col.FindAll().ToArray();
            }

        }

        public void CreateDashboardAlert(DashboardAlert DashboardAlert, object callContext)
        {
            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<DashboardAlert>(DashboardTable);
                col.Insert(DashboardAlert);
                // Insert comes before EnsureIndex, so the first insert also creates the index.
                col.EnsureIndex("AlertGUID");
            }
        }
        public void UpdateDashboardAlert(DashboardAlert DashboardAlert, object callContext)
        {
            // An update is a delete by AlertGUID followed by an insert. Each step opens and closes
            // the database on its own, and an alert that did not exist is simply created.
            DeleteDashboardAlert(DashboardAlert.AlertGUID, null);
            CreateDashboardAlert(DashboardAlert, null);
        }
        public DashboardAlert RetrieveDashboardAlert(Guid AlertGuid, object callContext)
        {
            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<DashboardAlert>(DashboardTable);
                // FindOne returns null when no alert has this GUID; if several share it, one of
                // them is returned.
                var q = col.FindOne(d => d.AlertGUID == AlertGuid);

                return q;
            }
        }
        public void DeleteDashboardAlert(Guid AlertGUID, object callContext)
        {
            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<DashboardAlert>(DashboardTable);

                col.Delete(d => d.AlertGUID == AlertGUID);
            }
        }

        #region Archived Actions
        /// <summary>
        /// Mirrors CreateDashboardAlert but targets the archive collection; the live collection is
        /// not touched.
        /// </summary>
        public void CreateArchivedDashboardAlert(DashboardAlert DashboardAlert, object callContext)
        {
            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<DashboardAlert>(DashboardArchiveTable);
                col.Insert(DashboardAlert);
                col.EnsureIndex("AlertGUID");
            }
        }

        /// <summary>
        /// Same delete-then-insert pattern as UpdateDashboardAlert, applied to the archive
        /// collection only.
        /// </summary>
        public void UpdateArchivedDashboardAlert(DashboardAlert DashboardAlert, object callContext)
        {
            DeleteArchivedDashboardAlert(DashboardAlert.AlertGUID, null);
            CreateArchivedDashboardAlert(DashboardAlert, null);
        }

        public DashboardAlert RetrieveArchivedDashboardAlert(Guid AlertGUID, object callContext)
        {
            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<DashboardAlert>(DashboardArchiveTable);
                var q = col.FindOne(d => d.AlertGUID == AlertGUID);

                return q;
            }
        }

        public void DeleteArchivedDashboardAlert(Guid AlertGUID, object callContext)
        {
            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<DashboardAlert>(DashboardArchiveTable);

                col.Delete(d => d.AlertGUID == AlertGUID);
            }
        }
        #endregion

        #region Dasboard Alert Relations
        /// <summary>
        /// Searches for actions ids
        /// </summary>
        public int[] GetActionIDsFromDashboardGroup(Guid Group, object callContext)
        {
            // Collects both ActionID and NotificationActionID values from the live and archived
            // alerts of one group.
            var actionIDs = new System.Collections.Generic.List<int>();

            using (var db = new LiteDatabase(LiteDBConnString))
            {
                //Check the dashboard table
                var col = db.GetCollection<DashboardAlert>(DashboardTable);

                // Each FindAll reads the whole collection and the Group filter runs in memory.
                actionIDs.AddRange(col.FindAll().Where(d => d.ActionID.HasValue && d.Group == Group).Select(d => d.ActionID.Value));
                actionIDs.AddRange(col.FindAll().Where(d => d.NotificationActionID.HasValue && d.Group == Group).Select(d => d.NotificationActionID.Value));

                var colA = db.GetCollection<DashboardAlert>(DashboardArchiveTable);

                actionIDs.AddRange(colA.FindAll().Where(d => d.ActionID.HasValue && d.Group == Group).Select(d => d.ActionID.Value));
                actionIDs.AddRange(colA.FindAll().Where(d => d.NotificationActionID.HasValue && d.Group == Group).Select(d => d.NotificationActionID.Value));
            }

            // Zero ids are dropped and repeats removed. For example, a live alert with ActionID 5
            // and NotificationActionID 0 plus an archived alert with ActionID 5 yields [5].
            return actionIDs.Where(i => i != 0).Distinct().ToArray();
        }
        #endregion

        /// <summary>
        /// A default patientGUID means no patient filter, and a null IsRead means no read filter.
        /// </summary>
        public DashboardAlert[] GetDashboardAlerts(DashboardAlertSearchOptions searchOptions, Guid patientGUID, object callContext)
        {
            DashboardAlert[] retArr = null;

            using (var db = new LiteDatabase(LiteDBConnString))
            {
                var col = db.GetCollection<DashboardAlert>(DashboardTable);

                // An Undefined assignee throws. An enum value not listed here leaves retArr null,
                // and the filters below then start from the full collection.
                switch (searchOptions.Assignee)
                {
                    case AlertAssignee.Undefined: throw new NoahDatabaseException(new Exception("'Undefined' assignee in search options"), NOAHErrorType.DatabaseOperationFailed);
                    case AlertAssignee.Any: retArr = col.FindAll().ToArray(); break;
                    case AlertAssignee.Specific: retArr = col.Find(x => x.AssigneeUserID == searchOptions.UserID).ToArray();  break;
                    // Shared means unassigned, stored either as null or as user id 0.
                    case AlertAssignee.Shared: retArr = col.Find(x => x.AssigneeUserID == null || x.AssigneeUserID == 0).ToArray(); break;
                }

                // These filters narrow the earlier result.
                if (patientGUID != default(Guid))
                    retArr = (retArr ?? col.FindAll().ToArray()).Where(x => x.PatientGUID == patientGUID).ToArray();

                // Applied after the patient filter. For example, Assignee Shared with IsRead false
                // keeps unassigned alerts, then only the unread ones.
                if (searchOptions.IsRead != null)                
                    retArr = (retArr ?? col.FindAll().ToArray()).Where(x => x.IsRead == searchOptions.IsRead).ToArray();
                
            }            
            // Null when the assignee is not handled by the switch and neither filter applies;
            // otherwise an array that may be empty.
            return retArr;
        }
    }
}
