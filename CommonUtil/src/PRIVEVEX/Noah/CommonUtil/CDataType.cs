using System;

namespace PRIVEVEX.Noah.CommonUtil
{
    /// <summary>
    /// Description of a datatype.
    /// </summary>
    public class CDataType
    {
        /// <summary>
        /// Datatype code
        /// </summary>
        public Int16 Code { get; set; }

        /// <summary>
        /// Valid data formats for the datatype.
        /// </summary>
        public Int16[] Formats { get; set; }
    }
}
