namespace BRIVAVIK.Common.ManagedDB
{
    public enum IxdaviaCommandType
    {
        GetPatientListCmd
    }

    /// <summary>
    /// A command of the ManagedDB component, handed to the data layer through HandleNoahDataObjectWrapper.
    /// </summary>
    public class IxdaviaCommand
    {
        public IxdaviaCommandType CommandType { get; set; }
    }
}
