using System;

namespace PRIVEVEX.Noah.CommonUtil
{
    /// <summary>
    /// Description of a action converter in Noah Action Setup.
    /// </summary>
    public class CActionConverter
    {
        /// <summary>
        /// Indication whether this is a COM or .Net converter.
        ///true means COM, false .Net.
        /// </summary>
        public bool isCOMConverter;

        /// <summary>
        /// Class ID or path of assembly of the converter.
        /// </summary>
        public string ClassIDorPath;
        
        /// <summary>
        /// Prog ID for COM converters
        /// </summary>
        public string ProgID;

        /// <summary>
        /// DataType code
        /// </summary>
        public short DataType;

        /// <summary>
        /// Source data format.
        /// </summary>
        public short FromDataFmt;

        /// <summary>
        /// Target data format
        /// </summary>
        public short ToDataFmt;

        /// <summary>
        /// Should the converter validate the data?
        /// </summary>
        public bool Validate;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CActionConverter(bool comconverter, string classidorpath, string progid, short datatype,
    short fromdatafmt, short todataformat, bool validate)
        {
            // ProgID is only meaningful when comconverter is true; the other values are stored
            // unchecked.
            isCOMConverter = comconverter;
            // Holds a class ID for a COM converter or an assembly path for a .NET one, as chosen
            // by isCOMConverter.
            ClassIDorPath = classidorpath;
            ProgID = progid;
            DataType = datatype;
            FromDataFmt = fromdatafmt;
            ToDataFmt = todataformat;
            Validate = validate;
        }
    }
}
