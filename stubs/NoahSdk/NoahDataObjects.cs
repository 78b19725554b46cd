// Stand-in for the Noah SDK's NoahDataObjects (the SDK is not served by any registry): the data
// objects that the EVDERIA tools (013) and the database layer (015) use, with the members they call.
// The patient, action, session and setup objects get their members with the Noah 4 data layer.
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
        public Guid PatientGUID { get; set; }
    }

    public class Action
    {
    }

    public class ActionEx
    {
    }

    public class ActionFilter
    {
    }

    public class Session
    {
    }

    public class PatientSetup
    {
    }

    public class ManufacturerSetup
    {
    }

    public class FastView
    {
    }

    public class UserPrivilege
    {
    }

    public class NoahMobileInfo
    {
    }
}
