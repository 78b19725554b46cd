-- The empty EVDERIA database (EVDERIA.Empty.mdb), as an SQLite file in place of the Access one: the
-- tables and columns that the SQL of the EVDERIA tools reads and writes. Columns are declared with
-- Access's type names, so values read through the OleDb stand-in come back typed as from Jet
-- (datetime, bit, binary, int); Session and Action number their rows as Access's autonumber does.
-- Client.LastModifiedDate and FastView are the Noah 4 data layer's (015): when a patient was last
-- saved, and the fast view saved with an action.
CREATE TABLE [User] (UserID int, Initials text(3), Name text(30), Password text(20), CreateDate datetime, Rights int);
CREATE TABLE [User Setup] (UserID int, ModuleID int, SetupData binary);
CREATE TABLE [Client] (ClientID int, ClientNo text(255), CreateDate datetime, FirstName text(255), MiddleName text(255),
    LastName text(255), Sex smallint, BirthDate datetime, Address1 text(255), Address2 text(255), State text(255),
    Zip text(255), City text(255), PhoneHome text(255), PhoneWork text(255), PhoneFax text(255), [Alpha 1] text(255),
    [Alpha 2] text(255), [Alpha 3] text(255), [Alpha 4] text(255), [Alpha 5] text(255), [Alpha 6] text(255),
    Comments text, PatientGuid text(38), UserID int, LastModifiedDate datetime);
CREATE TABLE [Client Setup] (ClientID int, ModuleID int, SetupData binary);
CREATE TABLE PatientIdentification (ManufacturerID int, PatientID int, Identification text(255));
CREATE TABLE ManufacturerSetup (ManufacturerID int, [Key] text, SetupData binary);
CREATE TABLE [Session] (SessionID integer PRIMARY KEY AUTOINCREMENT, ClientID int, CreateDate datetime);
CREATE TABLE [Action] (ActionID integer PRIMARY KEY AUTOINCREMENT, SessionID int, UserID int, CreateDate datetime,
    LastModifiedDate datetime, ModuleID int, DevTypeCode smallint, DataTypeCode smallint, DataFmtCodeStd smallint,
    DataFmtCodePriv smallint, Description text(64), PublicData binary, PrivateData binary, Removed bit, Hidden bit,
    IsArchived bit, ActionGroup datetime, OriginalActionID int, ActionGuid text(38), ActionGroupGuid text(38));
CREATE TABLE ActionReference (ActionID int, Reference int);
CREATE TABLE ArchivedActions (OriginalActionID int, ArchivedActionID int);
CREATE TABLE Preference (ID int, Preference binary, AllowUpdate bit);
CREATE TABLE FastView (ActionID int, Data binary);
