namespace PRIVEVEX.Noah.CommonUtil
{
    /// <summary>
    /// Holds only the shared static lock object; instances carry no state.
    /// </summary>
    public class NoahLicenseLock
    {
        public NoahLicenseLock()
        {
        }

        /// <summary>
        /// Lockobject for noah license lock
        /// </summary>
        public static object NoahLicenseLockObject = new object();
    }
}
