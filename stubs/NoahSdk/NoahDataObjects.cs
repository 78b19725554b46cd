// Stand-in for the Noah SDK's NoahDataObjects (the SDK is not served by any registry): the data
// objects that the EVDERIA tools (EVDERIA.Com), the database layer (BRIVAVIK.MDB.DbLayer) and the Noah 4 export (BRIVAVIK.Migrations.Noah4) use, with
// the members they call. The patient, action, session and setup objects carry the columns of the local
// database that the Noah 4 data layer (IxdaviaOleDB of BRIVAVIK.MDB.DbLayer) reads and writes.
using System;

namespace NoahDataObjects
{
    public enum Priority
    {
        Low
    }

    public enum AlertAssignee
    {
        Undefined,
        Any,
        Specific,
        Shared
    }

    /// <summary>
    /// A dashboard entry; stored in LiteDB, so every member is a settable property.
    /// </summary>
    public class DashboardAlert
    {
        public Guid AlertGUID { get; set; }
        public DateTime LastModifiedUtc { get; set; }
        public DateTime ReceivedUtc { get; set; }
        public int AppModuleID { get; set; }
        public string IconUrl { get; set; }
        public string ModuleParameter { get; set; }
        public int ModuleID { get; set; }
        public string Url { get; set; }
        public int? ActionID { get; set; }
        public Guid PatientGUID { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public int? NotificationActionID { get; set; }
        public int? AssigneeUserID { get; set; }
        public bool IsRead { get; set; }
        public Guid? Group { get; set; }
        public Priority Priority { get; set; }
    }

    public class DashboardAlertSearchOptions
    {
        public AlertAssignee Assignee { get; set; }
        public int? UserID { get; set; }
        public bool? IsRead { get; set; }
        public int? PatientID { get; set; }
    }

    public class AppPermission
    {
        public int PermissionID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Default { get; set; }
        public bool ReadOnly { get; set; }
        public bool Required { get; set; }
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
    }

    public class MobileApp
    {
        public int ModuleID { get; set; }
    }

    public class User
    {
        public int ID { get; set; }
        public string LoginName { get; set; }
        public string UserName { get; set; }
    }

    public class Patient
    {
        public int ID { get; set; }
        public Guid PatientGUID { get; set; }
        public string PatientNo { get; set; }
        public DateTime CreateDate { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public int Gender { get; set; }
        public DateTime BirthDate { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Province { get; set; }
        public string Zip { get; set; }
        public string City { get; set; }
        public string HomePhone { get; set; }
        public string WorkPhone { get; set; }
        public string Insurance1 { get; set; }
        public string Insurance2 { get; set; }
        public string Physician { get; set; }
        public string Referral { get; set; }
    }

    /// <summary>
    /// An action without its data blocks, which go separately (PutAction, GetActionData).
    /// </summary>
    public class Action
    {
        public int ID { get; set; }
        public Guid ActionGUID { get; set; }
        public int SessionID { get; set; }
        public int UserID { get; set; }
        public int ModuleID { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public int DevTypeCode { get; set; }
        public int DataTypeCode { get; set; }
        public int DataFmtCodeStd { get; set; }
        public int DataFmtCodePriv { get; set; }
        public string Description { get; set; }
        public bool Hidden { get; set; }
        public bool Removed { get; set; }
    }

    /// <summary>
    /// An action with the patient it belongs to.
    /// </summary>
    public class ActionEx : Action
    {
        public int PatientID { get; set; }
    }

    /// <summary>
    /// Which of a patient's actions to return; no data types given means all.
    /// </summary>
    public class ActionFilter
    {
        public int[] DataTypes { get; set; }
    }

    public class Session
    {
        public int ID { get; set; }
        public int PatientID { get; set; }
        public DateTime CreateDate { get; set; }
    }

    public class PatientSetup
    {
        public int PatientID { get; set; }
        public int ModuleID { get; set; }
        public byte[] SetupData { get; set; }
    }

    public class ManufacturerSetup
    {
        public int ManufacturerID { get; set; }
        public string Key { get; set; }
        public byte[] SetupData { get; set; }
    }

    public class FastView
    {
        public byte[] Data { get; set; }
    }

    public class UserPrivilege
    {
        public int Rights { get; set; }
    }

    public class NoahMobileInfo
    {
    }
}
