using System;

namespace CommonUtil
{
    /// <summary>
    /// Hands out values that are hidden from this repository: they come with the signed deployment
    /// and none is written here, so every member fails. Util.GetTotalTime* and GetExtendedTime*
    /// call it only behind Common.ValidateCaller.
    /// </summary>
    internal class ArrayUtil
    {
        public string GetTotalTime() { throw NotInRepository(); }
        public string GetTotalTimeX() { throw NotInRepository(); }
        public string GetTotalTimeXx() { throw NotInRepository(); }
        public string GetExtendedTime() { throw NotInRepository(); }
        public string GetExtendedTimeX() { throw NotInRepository(); }
        public string GetExtendedTimeXx() { throw NotInRepository(); }

        private static NotSupportedException NotInRepository()
        {
            return new NotSupportedException("ArrayUtil: the value comes with the deployment and is not in this repository");
        }
    }
}
