using PRIVEVEX.Noah.CommonUtil;

namespace CommonUtil
{
    public static class Common
    {
        /// <summary>
        /// True when the calling executable is signed with the same key as this library; the check
        /// stands in Util.ValidateCaller.
        /// </summary>
        public static bool ValidateCaller()
        {
            return Util.ValidateCaller();
        }
    }
}
