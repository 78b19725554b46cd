/*
 * Keeps a lazily built list of converters that turn a typed data blob from one numeric format into
 * another, and runs conversions with them. The list combines a fixed set of COM converters, added
 * only when their ProgID is registered, with converters reported by the .NET host; a COM entry
 * hides a host entry for the same type and format pair. Convert first looks for one direct
 * converter for the requested pair. If there is none, it walks the data type's ordered format
 * array one position at a time and chains single-step conversions. Formats of 500 and above are
 * handled as XML: such input must be strict UTF-8 and have no prefixed elements. When the host
 * raises Updated, the list and the per-type table of the lowest reachable XML format are rebuilt,
 * and this class's own Updated event is then raised.
 */
using CommonUtil;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using static log4net.l;

namespace PRIVEVEX.Noah.CommonUtil
{
    public static class ActionConvert
    {
        /// <summary>
        /// Serializes Convert, so only one conversion, including the worker thread of a COM
        /// conversion, runs through Convert at a time.
        /// </summary>
        private static readonly object ConvertDataLockObject = new object();
        /// <summary>
        /// Built once by GetActionConverterInfCOM and then reused for the life of the process. A
        /// host reload does not rebuild it.
        /// </summary>
        private static List<CActionConverter> ActionConvertersCOM = null;
        /// <summary>
        /// When false, the COM list stays empty and host converters are not checked against it for
        /// duplicates.
        /// </summary>
        private static bool UseCOMConverters = true;
        /// <summary>
        /// Null until the first GetActionConverters, Convert or ConvertionToXMLExists call.
        /// UpdateActionConverterInf replaces it with a new list that holds the COM entries first,
        /// so Convert2's first-match search finds a COM converter before any .NET one.
        /// </summary>
        private static List<CActionConverter> ActionConverters = null; //<-- COM and .NET converters
        /// <summary>
        /// Maps a data type code to the lowest XML format (500 or above) that a single converter
        /// reaches from a non-XML format.
        /// </summary>
        private static Dictionary<short, short> XMLConverterDic = null;
        /// <summary>
        /// Guards rebuilding of the converter lists. The reload path takes it and then takes it
        /// again through GetActionConverterInfNET, which works because C# locks are re-entrant on
        /// the same thread.
        /// </summary>
        private static object ActionConvertersNETLock = new object();
        /// <summary>
        /// Starts with an empty handler, so raising the event never needs a null check for
        /// subscribers.
        /// </summary>
        public static event EventHandler Updated = delegate { };

        #region - Update of .NET converters -

        /// <summary>
        /// Default constructor
        /// </summary>
        static ActionConvert()
        {
            // Register for events relating to updated conversion methods
            global::CommonUtil.ActionConverterHost.Instance.Updated += ReloadActionConverterInfNET;
            // The setting is read once here, so a later change to it has no effect until the
            // process restarts.
            UseCOMConverters = NoahSettings.UseCOMConverters;
            if (log.IsDebugEnabled) log.DebugFormat("ActionConvert.ActionConvert: UseCOMConverters {0}", UseCOMConverters);
        }

        /// <summary>
        ///     Gets the installed COM action converters
        /// </summary>
        /// <param name="reduceLoging"></param>
        /// <returns></returns>
        internal static List<CActionConverter> GetActionConverterInfCOM(bool reduceLoging)
        {
            // Returns the cached list on every call after the first, even when it is empty, so
            // later calls do no logging at all.
            if (ActionConvertersCOM != null) return ActionConvertersCOM;
            ActionConvertersCOM = new List<CActionConverter>();

            if (UseCOMConverters)
            {
                var progID = "NoahAudiogramConverter.ConvertAction";
                var classID = "9D25F71A-1774-4B7A-B95E-D482B8B65D5B";
                // GetTypeFromProgID returns null when the ProgID is not registered, and in that
                // case no COM converters are added.
                if (Type.GetTypeFromProgID(progID) != null)
                {
                    // The six entries cover every ordered pair among formats 100, 200 and 500 for
                    // data type 1 and share one COM class. The last argument is the slot that
                    // carries the host's validate flag for .NET converters.
                    ActionConvertersCOM.Add(new CActionConverter(true, classID, progID, 1, 100,
                        200, false)); // 1 = audiogram (100 => 200)
                    ActionConvertersCOM.Add(new CActionConverter(true, classID, progID, 1, 200,
                        100, false)); // 1 = audiogram (200 => 100)
                    ActionConvertersCOM.Add(new CActionConverter(true, classID, progID, 1, 100,
                        500, false)); // 1 = audiogram (100 => 500)
                    ActionConvertersCOM.Add(new CActionConverter(true, classID, progID, 1, 500,
                        100, false)); // 1 = audiogram (500 => 100)
                    ActionConvertersCOM.Add(new CActionConverter(true, classID, progID, 1, 200,
                        500, false)); // 1 = audiogram (200 => 500)
                    ActionConvertersCOM.Add(new CActionConverter(true, classID, progID, 1, 500,
                        200, false)); // 1 = audiogram (500 => 200)
                }
                else
                {
                    log.DebugFormat("ActionConvert.GetActionConverterInfCOM: ProgID {0} with classid {1} not installed", progID,
                        classID);
                }
            }

            // The converter list is logged only when reduced logging is off and the list is being
            // built for the first time.
            if (!reduceLoging)
            {
                foreach (var c in ActionConvertersCOM)
                {
                    log.DebugFormat("ActionConvert.GetActionConvertersCOM: datatype {0}, FromFormat={1}, ToFormat={2}", c.DataType, c.FromDataFmt,
                        c.ToDataFmt);
                }
            }

            return ActionConvertersCOM;
        }

        /// <summary>
        /// Handles the host's Updated event. Handlers of this class's Updated event run while
        /// ActionConvertersNETLock is still held.
        /// </summary>
        public static void ReloadActionConverterInfNET(object sender, EventArgs e)
        {
            lock (ActionConvertersNETLock)
            {
                UpdateActionConverterInf(false);

                if (Updated != null)
                    Updated(typeof(ActionConvert), null);
            }
        }

        /// <summary>
        /// Builds a new list from the host's tuples of data type, from format, to format and
        /// validate flag. When COM converters are enabled, it expects ActionConvertersCOM to be
        /// filled already, which UpdateActionConverterInf does by loading COM first.
        /// </summary>
        internal static List<CActionConverter> LoadActionConverterInfNET(bool reduceLoging)
        {
            var returnActionConverters = new List<CActionConverter>();
            List<Tuple<short, short, short, bool>> actionConverterInf;

            try
            {
                actionConverterInf = global::CommonUtil.ActionConverterHost.Instance.GetActionConverterInf();

                foreach (var ci in actionConverterInf)
                {
                    if (UseCOMConverters)
                    {
                        // A COM converter for the same type and format pair takes priority, so the
                        // host's entry for that pair is dropped.
                        if (ActionConvertersCOM.Exists(x => x.DataType == ci.Item1 && x.FromDataFmt == ci.Item2 && x.ToDataFmt == ci.Item3))
                        {
                            if (log.IsDebugEnabled) log.DebugFormat("ActionConvert.LoadActionConverterInfNET: Skip dataType {0}, ci.Item2 {1}, ci.Item3 {2} ", ci.Item1, ci.Item2, ci.Item3);
                            continue;
                        }
                    }

                    returnActionConverters.Add(new CActionConverter(false, "", "", ci.Item1, ci.Item2, ci.Item3, ci.Item4));

                    if (log.IsDebugEnabled && reduceLoging == false)
                        log.DebugFormat("ActionConvert.LoadActionConverterInfNET: datatype {0}, FromFormat {1}, ToFormat {2}, Validate {3} ", ci.Item1, ci.Item2,
                            ci.Item3, ci.Item4);
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("ActionConvert.LoadActionConverterInfNET: Exception caught: {0}", e);
                // A host failure is logged and rethrown, so it reaches callers of
                // GetActionConverters and Convert.
                throw;
            }

            return returnActionConverters;
        }

        internal static List<CActionConverter> GetActionConverterInfNET(bool reducedLogging)
        {
            lock (ActionConvertersNETLock)
            {
                return LoadActionConverterInfNET(reducedLogging);
            }
        }

        #endregion

        #region - Action conversion methods -

        /// <summary>
        /// Converts the data from one format to another using the provided converter
        /// </summary>
        /// <param name="actionConverter">The converter to use</param>
        /// <param name="data">The input data</param>
        /// <returns>The output data</returns>
        private static byte[] COMConvert(CActionConverter actionConverter, byte[] data)
        {
            // Receives the result from the worker thread. It stays null when the COM call throws,
            // so the caller gets null instead of an exception.
            object converted = null;
            // The COM object is created and used on a dedicated STA thread, and Join blocks the
            // caller until the conversion ends.
            var thread = new Thread(arg =>
            {
                Type comConvert = null;
                object convert = null;
                try
                {
                    /* V2.0 of HINT Data Type Handling Specification: all COM converters MUST use apartment threading. */
                    comConvert = Type.GetTypeFromProgID(actionConverter.ProgID);
                    convert = Activator.CreateInstance(comConvert);
                    // The argument order is target format, source format, input blob, then an
                    // output slot that the call fills.
                    var args = new object[] {actionConverter.ToDataFmt, actionConverter.FromDataFmt, data, converted};
                    // Only the fourth argument is marked by-reference, so InvokeMember writes the
                    // COM method's output back into args[3].
                    var outOnlyOnSecondParam = new ParameterModifier(4) {[0] = false, [1] = false, [2] = false, [3] = true};
                    var ArgModifiersUsedForOutPublicData = new[] {outOnlyOnSecondParam};
                    comConvert.InvokeMember("ConvertDataBlob", BindingFlags.Public | BindingFlags.InvokeMethod, null, convert, args,
                        ArgModifiersUsedForOutPublicData, null, null);
                    converted = args[3];
                }
                catch (Exception e)
                {
                    log.ErrorFormat("ActionConvert.COMConvert: Exception caught: {0}", e);
                }
                finally
                {
                    // The COM object is released on the STA thread that created it, before the
                    // thread exits.
                    if (convert != null)
                    {
                        if (Marshal.IsComObject(convert))
                        {
                            Marshal.ReleaseComObject(convert);
                        }
                        convert = null;
                    }
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // The as cast yields null when the COM output is not a byte array.
            return (converted as byte[]);
        }

        /// <summary>
        /// Converts the data from one format to another using the provided converter
        /// </summary>
        /// <param name="actionConverter">The converter to use</param>
        /// <param name="data">The input data</param>
        /// <returns>The output data</returns>
        private static byte[] NETConvert(CActionConverter actionConverter, byte[] data)
        {
            try
            {
                // Unlike COMConvert, a failure here is rethrown, so a .NET converter error
                // propagates out of Convert.
                return global::CommonUtil.ActionConverterHost.Instance.ConvertData(actionConverter.DataType, actionConverter.FromDataFmt,
                    actionConverter.ToDataFmt, data);
            }
            catch (Exception e)
            {
                log.ErrorFormat("ActionConvert.NETConvert: datatypecode {0}, fromFmt {1}, toFmt {2}, Exception caught: {3}", actionConverter.DataType,
                    actionConverter.FromDataFmt, actionConverter.ToDataFmt, e);
                throw;
            }
        }

        /// <summary>
        /// Returns null for null input, when no converter matches, and when a COM conversion fails,
        /// so callers cannot tell these cases apart.
        /// </summary>
        private static byte[] Convert2(short dataTypeCode, short fromFormat, short toFormat, byte[] data)
        {
            if (data == null) return null;

            foreach (var c in ActionConverters)
            {
                if (c.DataType == dataTypeCode)
                {
                    if (c.FromDataFmt == fromFormat && c.ToDataFmt == toFormat)
                    {
                        if (log.IsDebugEnabled)
                            log.DebugFormat(
                                "ConvertNoahAction.Convert2: Conerting using {0} converter, Converting from {1} to {2} using converter {3}",
                                c.isCOMConverter ? "COM" : ".NET", fromFormat, toFormat, c.ClassIDorPath);
                        if (c.isCOMConverter)
                        {
                            return COMConvert(c, data);
                        }
                        else
                        {
                            return NETConvert(c, data);
                        }
                    }
                }
            }
            return null; // no direct converters defined
        }

        /// <summary>
        /// Marks a format that FindStartStopIndex could not locate, for use in the warning message.
        /// </summary>
        private static string GetText(int index)
        {
            return index == -1 ? " (illegal format)" : "";
        }

        /// <summary>
        /// Finds the positions of both formats in the data type's Formats array. For example,
        /// Formats {100, 200, 500} with from 500 and to 100 gives startIndex 2 and stopIndex 0.
        /// </summary>
        private static bool FindStartStopIndex(List<CDataType> dataTypes, short dataTypeCode, short fromFormat, short toFormat, out int startIndex,
            out int stopIndex, out CDataType dataType)
        {
            startIndex = -1;
            stopIndex = -1;
            dataType = null;

            dataType = dataTypes.Find(dt => dt.Code == dataTypeCode);
            if (dataType == null)
            {
                log.WarnFormat("ConvertNoahAction.FindStartStopIndex: dataType {0} unknown", dataTypeCode);
                return false;
            }

            // FindIndex returns the first position that matches, or -1 when the format is absent.
            startIndex = Array.FindIndex(dataType.Formats, item => item == fromFormat);
            stopIndex = Array.FindIndex(dataType.Formats, item => item == toFormat);
            if (startIndex == -1 || stopIndex == -1)
            {
                log.WarnFormat("ConvertNoahAction.FindStartStopIndex: Error converting {0} from {1}{2} to {3}{4}", dataType.Code, fromFormat,
                    GetText(startIndex), toFormat, GetText(stopIndex));
                return false;
            }

            if (log.IsDebugEnabled) log.DebugFormat("ConvertNoahAction.FindStartStopIndex: startIndex {0}, stopIndex {1}", startIndex, stopIndex);

            return true;
        }

        /// <summary>
        ///     Converts data of the given data type from one format to another
        /// </summary>
        /// <param name="dataTypes"></param>
        /// <param name="dataTypeCode"></param>
        /// <param name="fromFmt"></param>
        /// <param name="toFmt"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Convert(List<CDataType> dataTypes, short dataTypeCode, short fromFmt, short toFmt, byte[] data)
        {
            // Builds the converter list on first use, before the conversion lock is taken.
            if (ActionConverters == null) GetActionConverters(false);

            lock (ConvertDataLockObject)
            {
                // Verify format and data
                if (data == null)
                {
                    log.WarnFormat("ActionConvert.Convert: No conversion public data == null (null is return)");

                    return null;
                }

                // Only the source format is checked. Output in an XML format is not validated
                // here.
                if (fromFmt >= 500 && !IsUtf8CompatibleEncoding(data))
                {
                    log.ErrorFormat("ActionConvert.Convert: Data is not UTF-8 encoded data - (null is returned): dataTypeCode {0}, fromFmt {1}, toFmt {2}",
                        dataTypeCode, fromFmt, toFmt);

                    return null;
                }

                // DoElementsHaveNamespacePrefixes also returns true when the XML cannot be parsed,
                // so malformed XML input is rejected at this step too.
                if (fromFmt >= 500 && DoElementsHaveNamespacePrefixes(data))
                {
                    log.ErrorFormat(
                        "ActionConvert.Convert: Data contains Namespace Prefixes - (null is returned): dataTypeCode {0}, fromFmt {1}, toFmt {2}", dataTypeCode,
                        fromFmt, toFmt);

                    return null;
                }

                // Returns the caller's array itself, not a copy. This step comes after the XML
                // checks, so invalid XML input is rejected even when no conversion is needed.
                if (fromFmt == toFmt)
                {
                    if (log.IsInfoEnabled) log.InfoFormat("ConvertNoahAction.Convert: Called with equal from/to format {0}", fromFmt);
                    return data;
                }

                // A single direct converter is tried before any chained path.
                var converted = Convert2(dataTypeCode, fromFmt, toFmt, data);
                if (converted == null)
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("ConvertNoahAction.Convert: InstanceID No direct converters from {0} to {1}, try iterate through converter", fromFmt,
                            toFmt);

                    CDataType dataType;
                    int startIndex, stopIndex;
                    if (!FindStartStopIndex(dataTypes, dataTypeCode, fromFmt, toFmt, out startIndex, out stopIndex, out dataType))
                        return null;

                    converted = data;
                    // The direction is chosen by comparing the format codes, and the loop then
                    // walks indices between the two positions. For example, with Formats {100,
                    // 200, 500}, going from 100 to 500 without a direct converter runs 100→200 and
                    // then 200→500.
                    if (fromFmt < toFmt)
                    {
                        for (var i = startIndex; i < stopIndex; i++)
                        {
                            // When a step returns null, every later Convert2 call returns null at
                            // once, so the chain ends with null.
                            converted = Convert2(dataTypeCode, dataType.Formats[i], dataType.Formats[i + 1], converted);
                        }
                    }
                    else
                    {
                        for (var i = startIndex; i > stopIndex; i--)
                        {
                            converted = Convert2(dataTypeCode, dataType.Formats[i], dataType.Formats[i - 1], converted);
                        }
                    }
                }

                // Null covers every failed path above.
                if (converted == null)
                    log.ErrorFormat("ActionConvert.Convert: Failed to convert: dataTypeCode {0}, fromFmt {1}, toFmt {2} (null is returned)", dataTypeCode,
                        fromFmt, toFmt);

                return converted;
            }
        }

        #endregion

        #region - Data validation -

        /// <summary>
        /// True only when the blob parses as XML, has no prefixed element and decodes as strict
        /// UTF-8. An empty array fails to parse, so it counts as invalid.
        /// </summary>
        public static bool IsPublicBlobXmlDataValid(byte[] publicData)
        {
            return !DoElementsHaveNamespacePrefixes(publicData) &&
                   IsUtf8CompatibleEncoding(publicData);
        }
        
        /// <summary>
        /// Accepts input with or without a UTF-8 byte order mark. Decoding with throwOnInvalidBytes
        /// raises DecoderFallbackException, which derives from ArgumentException and is caught
        /// below. An empty array decodes to an empty string and passes.
        /// </summary>
        private static bool IsUtf8CompatibleEncoding(byte[] bytes)
        {
            // Throws an exception if the bytes contain data which is invalid for UTF8 encoding
            var utf8NoPreamble = new UTF8Encoding(false, true);

            // Defines the UTF-8 encoding format with byte order marker (BOM)
            var utf8YesPreamble = new UTF8Encoding(true, true);

            // Check for the UTF-8 BOM prefix
            var preamble = utf8YesPreamble.GetPreamble();
            // Compares the leading bytes with the three-byte UTF-8 BOM. Arrays shorter than the
            // BOM cannot contain it.
            var containsBOM = bytes.Length >= preamble.Length && preamble.SequenceEqual(bytes.Take(preamble.Length));

            if (containsBOM)
            {
                try
                {
                    // Decodes only the bytes after the BOM.
                    utf8YesPreamble.GetString(bytes, preamble.Length, bytes.Length - preamble.Length); // Throws an ArgumentException where there are problems with the input
                    return true;
                }
                catch (ArgumentException)
                {
                    // Handle the error (it might be ASCII or some other unknown encoding) 
                    return false;
                }
            }

            try
            {
                utf8NoPreamble.GetString(bytes); // Throws an ArgumentException where there are problems with the input
                return true;
            }
            catch (ArgumentException)
            {
                // Handle the error (it might be ASCII or some other unknown encoding) 
                return false;
            }
        }

        /// <summary>
        /// Parses the blob as XML and reports whether any element, including the root, has a prefix
        /// declared for its namespace. Attributes are not checked.
        /// </summary>
        private static bool DoElementsHaveNamespacePrefixes(byte[] publicData)
        {
            try
            {
                using (var memoryStream = new MemoryStream(publicData))
                {
                    // Any parse error jumps to the catch block, which leads to a true result.
                    var xElement = XElement.Load(memoryStream);

                    foreach (var e in xElement.DescendantNodesAndSelf().OfType<XElement>())
                        if (e.GetPrefixOfNamespace(e.Name.Namespace) != null)
                            return true;

                    return false;
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("ActionConvert.DoElementsHaveNamespacePrefixes: Failed to GetPrefixOfNamespace: Exception: {0}", ex.Message);


            }

            // Reached only after an exception, so data that cannot be parsed is reported as having
            // prefixes.
            return true;
        }
        #endregion

        #region - Other -

        /// <summary>
        ///     Get actionconverter package version handled by action converter host.
        /// </summary>
        /// <returns>
        ///     actionconverter package version
        /// </returns>
        public static int ActionConverterPackageVersion
        {
            // Read from the host on every access, not cached.
            get { return global::CommonUtil.ActionConverterHost.Instance.HostingSystemUpdateVersion; }
        }

        /// <summary>
        ///     Set or update Dictionary of supported convertions to XML
        /// </summary>
        private static void UpdateXMLConverterDic()
        {
            // Rebuilt from the current ActionConverters, which must already be set.
            XMLConverterDic = new Dictionary<short, short>();

            // scan through ActionConvertors and add all convertions to XML to dictionary
            foreach (CActionConverter CC in ActionConverters)
            {
                // Only converters that go from a non-XML format straight to an XML format count.
                // For example, converters 100→600 and 200→500 for one type store 500.
                if (CC.FromDataFmt < 500 && CC.ToDataFmt >= 500)
                {
                    if (XMLConverterDic.ContainsKey(CC.DataType))
                    {
                        if (XMLConverterDic[CC.DataType] > CC.ToDataFmt) XMLConverterDic[CC.DataType] = CC.ToDataFmt;
                    }
                    else
                        XMLConverterDic[CC.DataType] = CC.ToDataFmt;
                }
            }

            if (log.IsDebugEnabled)
            {
                foreach(KeyValuePair<short, short> kvp in XMLConverterDic)
                    if (log.IsDebugEnabled) log.DebugFormat("ActionConvert.UpdateXMLConverterList: DataType {0}, DataFmt {1}", kvp.Key, kvp.Value);
            }
        }


        /// <summary>
        ///     Fetches all COM and .NET action converters and updates the supported conversions to XML
        /// </summary>
        /// <param name="reduceLogging"></param>
        private static void UpdateActionConverterInf(bool reduceLogging)
        {
            // Fetch all supported action converters COM and .net
            ActionConverters = new List<CActionConverter>();
            // COM first: this order gives COM entries priority in Convert2 and fills
            // ActionConvertersCOM before LoadActionConverterInfNET uses it.
            ActionConverters.AddRange(GetActionConverterInfCOM(reduceLogging));
            ActionConverters.AddRange(GetActionConverterInfNET(reduceLogging));
            UpdateXMLConverterDic(); // update Dictionary of supported convertions to XML
        }

        #endregion

        #region - Conversion checks -

        /// <summary>
        ///     Checks if the specified data type can be converted to XML format (e.g. for saving in the database)
        /// </summary>
        /// <param name="dataType">Data type to compare with</param>
        /// <returns>
        ///     0 = data type can not be converted to XML format or cannot be converted at all,
        ///     otherwise the lowest XML format the data type can be converted to
        /// </returns>
        public static short ConvertionToXMLExists(short dataType)
        {
            // 0 means no single-step conversion to XML exists, or the type is unknown. Chained
            // paths are not considered. If the table has not been built yet, the next line builds
            // it.
            short XMLToDataFormat = 0;

            // if there are no action converters, set default 
            if (XMLConverterDic == null) UpdateActionConverterInf(false);

            // For example, with the COM converters registered, data type 1 returns 500.
            if (XMLConverterDic.ContainsKey(dataType)) XMLToDataFormat = XMLConverterDic[dataType];

            if (log.IsDebugEnabled) log.DebugFormat("ActionConvert.ConvertionToXMLExists: DataType {0}, {1}", dataType,
            XMLToDataFormat == 0 ? "cannot be converted to XML" : $"can be converted to XML format {XMLToDataFormat}");
            return XMLToDataFormat;
        }

        /// <summary>
        ///     Get action converters
        /// </summary>
        /// <param name="reduceLogging"></param>
        /// <returns>List of the COM and .NET action converters</returns>
        public static List<CActionConverter> GetActionConverters(bool reduceLogging)
        {
            try
            {
                lock (ActionConvertersNETLock)
                {
                    // The shared list is returned, not a copy, and a later reload replaces the
                    // field with a different list instance.
                    if (ActionConverters == null) UpdateActionConverterInf(reduceLogging);
                    return ActionConverters;
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("ActionConvert.GetActionConverters: Exception caught: {0}", e);
                throw;
            }
        }
        #endregion
    }
}
