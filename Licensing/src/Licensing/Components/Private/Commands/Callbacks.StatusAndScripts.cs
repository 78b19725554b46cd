/*
 * Implements four command callbacks that follow one pattern: check the interpreter and the
 * argument list, enforce an argument count taken from the resource store, and resolve the license
 * identifier attached to the client data before doing any work. QueryStatus parses a flags option
 * and returns one piece of status information chosen by that value. ReadScript loads a script
 * file, either through a license-aware loader or as a plain read, and returns a hash string joined
 * with the script text. RedeemTicket parses scope, policy, license bytes and an optional extra
 * issuer, then redeems them and returns the resulting file name. RefreshContextVariables pushes
 * the identifier's fields into context variables and returns their sorted names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using App.Licensing;
using Eagle._Attributes;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Licensing.Components.Private.Commands
{
    [ObjectId("263539a1-992b-4cfc-97bc-f05538d10d69")]
    internal static partial class Callbacks
    {
        /// <summary>
        /// Answers one status query per call. The option argument becomes a QueryStatusFlags value,
        /// which is widened to a signed 64-bit number and tested against a chain of constants from
        /// the resource store. The first constant that matches builds the result and returns Ok. A
        /// value that matches none of them, including a combination of flags that equals no listed
        /// constant, falls through to the error at the end.
        /// </summary>
        public static ReturnCode QueryStatus(
            Interpreter interpreter,   /* in */
            IClientData clientData,    /* in */
            ArgumentList arguments,    /* in */
            ref Result result          /* out */
            )
        {
            // These null checks run first so that later calls never see a null interpreter or
            // argument list. Each failure puts a resource message into result and returns Error.
            if (interpreter == null)
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(2734));

                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(2773));

                return ReturnCode.Error;
            }

            // The count must equal a stored constant exactly. Any other count yields a usage
            // message formatted from two resource strings.
            int length = InstanceHolder291.GetCount(arguments);

            if (length != BasicResourceStore.GetInt32(46388))
            {
                result = InstanceHolder079.MakeResult(
                    InstanceHolder206.Format(
                        BasicResourceIndex.GetString(104597),
                        BasicResourceIndex.GetString(95334)));

                return ReturnCode.Error;
            }

            #region Resolve Interpreter License Data

            // The identifier supplies the culture and every license field reported below, so
            // nothing can be answered without it. Verify can set its own message in result, and
            // that message is returned unchanged.
            LicenseIdentifier callbackData =
                ClientContextFactory.GetLicenseIdentifier(clientData);

            if (callbackData == null)
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(62670));

                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(
                    callbackData, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            #endregion

            CultureInfo cultureInfo = callbackData.CultureInfo;

            // An empty or null argument is swapped for StringHolder.Text. Parsing happens only
            // when the value left after that swap is not null; otherwise the flags stay None and
            // reach the final error unless None equals one of the constants.
            QueryStatusFlags queryStatusFlags = QueryStatusFlags.None;

            string localValue = QuillSixth.ArgumentStringReader(
                PrismFirst.GetArgument(arguments,
                    BasicResourceStore.GetInt32(46408)));

            if (InstanceHolder105.IsNullOrEmpty(localValue))
                localValue = StringHolder.Text;

            if (localValue != null)
            {
                // The text is parsed against the QueryStatusFlags entity type, starting from the
                // text of the current value (None). The culture and three switches read from the
                // resource store are also passed. On failure the message is left in result.
                object queryStatusFlagsValue = HingeEighth.GetOptionValue(
                    interpreter, InstanceHolder043.MakeTypeList(
                        QueryStatusTypeProvider.GetEntityType()),
                    InstanceHolder128.ToText(queryStatusFlags), localValue,
                    cultureInfo, BasicResourceStore.GetInt32(46412) != 0,
                    BasicResourceStore.GetInt32(46416) != 0,
                    BasicResourceStore.GetInt32(46420) != 0, ref result);

                // A null from the checker counts as a parse failure. The method then returns Error
                // and keeps whatever message GetOptionValue wrote.
                if (QueryStatusValueChecker.Check(queryStatusFlagsValue) == null)
                    return ReturnCode.Error;

                queryStatusFlags = QueryStatusFlagsConverter.ToFlags(
                    queryStatusFlagsValue);
            }

            // The double cast reinterprets the enum bits as a signed 64-bit value. This lets the
            // same variable be compared with the Int32 constants in the early branches and the
            // Int64 constants further down.
            long flagsValue = (long)(ulong)queryStatusFlags;

            if (flagsValue == BasicResourceStore.GetInt32(46452))
            {
                result = InstanceHolder079.MakeResult(
                    InstanceHolder128.ToText(callbackData.Phase));

                return ReturnCode.Ok;
            }

            // This constant is derived from the first one rather than read on its own. For
            // example, if the stored value were 4, this branch would match 6.
            if (flagsValue == BasicResourceStore.GetInt32(46452) + 2)
            {
                result = InstanceHolder079.MakeResult(
                    AssemblyLocator.GetLocation());

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46456))
            {
                // Unlike the timestamp branches below, this one reads the current time and wraps
                // it with MakeTimeResult instead of MakeResult.
                result = DialNinth.MakeTimeResult(Timestamps.GetNow());
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46460))
            {
                result = InstanceHolder079.MakeResult(callbackData.Author);
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46464))
            {
                result = InstanceHolder079.MakeResult(callbackData.Comment);
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46468))
            {
                // This branch and a later one read the same entries. Here they are passed through
                // Describe first; the later branch returns them as they are.
                result = InstanceHolder079.MakeResult(
                    InstanceHolder141.Describe(
                        EasingCurve.GetEntries(callbackData)));

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46472))
            {
                // The identifier's Data is formatted with a switch from the resource store. Other
                // formatting branches read their own switch, so changing one does not affect the
                // others.
                result = InstanceHolder079.MakeResult(
                    FlagConverter.Format(callbackData.Data,
                        BasicResourceStore.GetInt32(46892) != 0));

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46480))
            {
                result = InstanceHolder079.MakeResult(
                    EasingCurve.GetEntries(callbackData));

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46484))
            {
                Type targetType = callbackData.TargetType;

                // A target type equal to TypeDefaults.Empty produces a null result that still
                // returns Ok, so an empty answer is not treated as an error.
                if (InstanceHolder037.IsNotEqual(targetType, TypeDefaults.Empty))
                {
                    result = InstanceHolder079.MakeResult(
                        InstanceHolder128.ToText(targetType));
                }
                else
                {
                    result = null;
                }

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46488))
            {
                result = InstanceHolder079.MakeResult(callbackData.Location);
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46496))
            {
                result = InstanceHolder079.MakeResult(callbackData.Vendor);
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46500))
            {
                // The plugin data is cast explicitly to IPluginData. An object of another type
                // raises InvalidCastException instead of returning Error.
                result = InstanceHolder366.ListResult(
                    AppDomainResolver.GetPluginNames(interpreter,
                        (IPluginData)OutlineRenderer.GetPluginData(callbackData)));

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46504))
            {
                result = InstanceHolder079.MakeResult(Timestamps.GetStart());
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46508))
            {
                // The assembly value is returned as a number result. The boolean switch comes from
                // the resource store.
                result = InstanceHolder268.NumberResult(
                    AssemblyLocator.GetAssemblyValue(interpreter,
                        (IPluginData)OutlineRenderer.GetPluginData(callbackData),
                        BasicResourceStore.GetInt32(46924) != 0));

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46520))
            {
                // The list starts from StringListHolder.Strings and is filled through ref. If
                // GetPolicyNames fails, its message is already in result and only Error is
                // returned.
                StringList policyNames = StringListHolder.Strings;

                if (PolicyTypeTable.GetPolicyNames(
                        interpreter, cultureInfo,
                        LicenseSettings.GetDefaultOptions(),
                        ref policyNames, ref result) == ReturnCode.Ok)
                {
                    result = InstanceHolder245.ListToResult(policyNames);
                    return ReturnCode.Ok;
                }

                return ReturnCode.Error;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46524))
            {
                result = InstanceHolder366.ListResult(ObjectRegistry.GetNames());
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46528))
            {
                result = InstanceHolder366.ListResult(
                    LicenseSettings.GetKnownNames());

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46536))
            {
                // A missing header does not fail the query; StringHolder.Text is returned in place
                // of the formatted metadata.
                IKeyFile header = callbackData.Header;

                result = InstanceHolder079.MakeResult(header != null ?
                    FlagConverter.Format(MeshNode.GetMetadata(header),
                        BasicResourceStore.GetInt32(46948) != 0) :
                    StringHolder.Text);

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46540))
            {
                result = InstanceHolder079.MakeResult(
                    FlagConverter.Format(callbackData.Items,
                        BasicResourceStore.GetInt32(46956) != 0));

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46544))
            {
                result = InstanceHolder366.ListResult(
                    KnownNameProvider.GetNames());

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46548))
            {
                result = InstanceHolder366.ListResult(
                    ObjectRegistry.GetKnownNames());

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46556))
            {
                result = InstanceHolder366.ListResult(
                    LicenseSettings.GetKnownValues());

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46560))
            {
                result = InstanceHolder366.ListResult(
                    LicenseSettings.GetKnownItems());

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46564))
            {
                // The names start from SharedHolder080.Names and are replaced through ref. A
                // successful lookup that leaves them null is reported as StringListHolder.Strings
                // rather than as null.
                IEnumerable<string> snippetNames = SharedHolder080.Names;

                if (SharedHolder377.GetSnippetNames(
                        interpreter, null,
                        BasicResourceStore.GetInt32(46980) != 0,
                        (SnippetFlags)BasicResourceStore.GetInt32(46984),
                        (LookupFlags)BasicResourceStore.GetInt32(46988),
                        ref snippetNames, ref result) == ReturnCode.Ok)
                {
                    result = InstanceHolder245.ListToResult(
                        snippetNames != null ?
                            InstanceHolder109.ToStringList(snippetNames) :
                            StringListHolder.Strings);

                    return ReturnCode.Ok;
                }

                return ReturnCode.Error;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46572))
            {
                result = InstanceHolder079.MakeResult(Timestamps.GetLast());
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46576))
            {
                result = InstanceHolder366.ListResult(NameListSource.GetNames());
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46580))
            {
                result = InstanceHolder366.ListResult(
                    ValueListSource.GetValues());

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46584))
            {
                result = InstanceHolder366.ListResult(
                    EntryListSource.GetEntries());

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46608))
            {
                result = InstanceHolder366.ListResult(ItemListSource.GetItems());
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt32(46612))
            {
                // The flag is passed by ref, so Describe may change this local copy. Nothing reads
                // the copy afterwards.
                bool flag = InstanceHolder352.GetFlag();

                result = InstanceHolder079.MakeResult(
                    InstanceHolder392.Describe(ref flag));

                return ReturnCode.Ok;
            }

            // Here the Int32 constant is cast to uint before the comparison. A negative stored
            // value is therefore matched as its unsigned form, so -1 would compare as 4294967295.
            if (flagsValue == (uint)BasicResourceStore.GetInt32(46616))
            {
                result = InstanceHolder079.MakeResult(Timestamps.GetExpiry());
                return ReturnCode.Ok;
            }

            // From this branch on, the constants are read with GetInt64. That allows flag values
            // wider than 32 bits to be matched.
            if (flagsValue == BasicResourceStore.GetInt64(46620))
            {
                result = InstanceHolder079.MakeResult(
                    LicenseSettings.GetCurrentValue());

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46628))
            {
                result = InstanceHolder079.MakeResult(FlagsDefaults.GetDefault());
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46636))
            {
                result = InstanceHolder079.MakeResult(
                    LicenseSettings.GetCurrentText());

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46652))
            {
                result = InstanceHolder079.MakeResult(
                    FlagsDefaults.GetAlternate());

                return ReturnCode.Ok;
            }

            // This branch and two later ones return the same resource string, so these flag values
            // cannot be told apart by their output.
            if (flagsValue == BasicResourceStore.GetInt64(46660))
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(81202));

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46668))
            {
                result = InstanceHolder366.ListResult(FlagsDefaults.GetNames());
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46684))
            {
                result = InstanceHolder366.ListResult(ObjectCaches.GetNames());
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46692))
            {
                result = InstanceHolder366.ListResult(
                    ClientDataChecker.GetNames());

                return ReturnCode.Ok;
            }

            // This branch and the next return counts taken from the interpreter as number results,
            // not as text.
            if (flagsValue == BasicResourceStore.GetInt64(46700))
            {
                result = InstanceHolder268.NumberResult(
                    SharedHandlerSeventyOne.Count(interpreter));

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46708))
            {
                result = InstanceHolder268.NumberResult(
                    SharedHandlerThirtyNine.Count(interpreter));

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46732))
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(81202));

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46740))
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(81202));

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46748))
            {
                result = InstanceHolder366.ListResult(
                    DefaultProviderOneHundredEighteen.GetNames());

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46764))
            {
                result = InstanceHolder366.ListResult(
                    DefaultProviderOneHundredEighty.GetNames());

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46772))
            {
                result = InstanceHolder079.MakeResult(
                    DefaultProviderSeventyOne.GetValue());

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46780))
            {
                result = InstanceHolder079.MakeResult(SharedHolder218.GetValue());
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46788))
            {
                result = InstanceHolder079.MakeResult(SharedHolder273.GetValue());
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46804))
            {
                result = InstanceHolder079.MakeResult(
                    LanternFifth.Describe(interpreter));

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46812))
            {
                // The query fills queryResult through ref. On success, five resource strings and
                // five values are written into an array whose size and slot indices come from the
                // resource store, then joined into a single text result. On failure, result keeps
                // the message from Query.
                Result queryResult = ResultHolder.Result;

                if (SharedHolder035.Query(
                        interpreter, ref queryResult) == ReturnCode.Ok)
                {
                    object[] values = ObjectArrayFactory.Create(
                        BasicResourceStore.GetInt32(47100));

                    values[BasicResourceStore.GetInt32(47104)] =
                        BasicResourceIndex.GetString(107411);

                    values[BasicResourceStore.GetInt32(47108)] =
                        InstanceHolder047.GetInstance();

                    values[BasicResourceStore.GetInt32(47112)] =
                        BasicResourceIndex.GetString(107426);

                    values[BasicResourceStore.GetInt32(47116)] =
                        InstanceHolder367.GetValue();

                    values[BasicResourceStore.GetInt32(47120)] =
                        BasicResourceIndex.GetString(107445);

                    values[BasicResourceStore.GetInt32(47124)] =
                        BackoffTimer.GetValue();

                    values[BasicResourceStore.GetInt32(47128)] =
                        BasicResourceIndex.GetString(60629);

                    values[BasicResourceStore.GetInt32(47132)] =
                        SharedHandlerOneHundredTwentyEight.GetValue(interpreter);

                    values[BasicResourceStore.GetInt32(47136)] =
                        BasicResourceIndex.GetString(107458);

                    values[BasicResourceStore.GetInt32(47140)] = queryResult;

                    result = InstanceHolder079.MakeResult(
                        MantleFourth.Join(values));

                    return ReturnCode.Ok;
                }

                return ReturnCode.Error;
            }

            // The value is formatted with FormatValue rather than the two-argument Format used by
            // the other formatting branches.
            if (flagsValue == BasicResourceStore.GetInt64(46820))
            {
                result = InstanceHolder079.MakeResult(
                    FlagConverter.FormatValue(ZenithFifth.GetValue()));

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46836))
            {
                result = InstanceHolder079.MakeResult(VersionSource.GetVersion());
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46844))
            {
                result = InstanceHolder079.MakeResult(BuildSource.GetText());
                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46852))
            {
                // The timeout type starts as null, and Initialize may set it through ref. A
                // timeout with no value gives a null result with Ok.
                TimeoutType? timeoutType = null;

                TimeoutDefaults.Initialize(ref timeoutType);

                int? timeout = AppDomainResolver.GetTimeout(
                    interpreter, timeoutType);

                result = InstanceHolder405.HasValue(ref timeout) ?
                    InstanceHolder268.NumberResult(
                        InstanceHolder314.GetValue(ref timeout)) : null;

                return ReturnCode.Ok;
            }

            if (flagsValue == BasicResourceStore.GetInt64(46860))
            {
                // A resource string is resolved to a path, and the resolved value is returned as a
                // time result.
                result = DialNinth.MakeTimeResult(
                    PathSource.Resolve(BasicResourceIndex.GetString(90990)));

                return ReturnCode.Ok;
            }

            // Reached only when no constant matched. The error message includes the parsed flags
            // so the caller can see which value was rejected.
            result = InstanceHolder079.MakeResult(
                InstanceHolder206.Format(
                    BasicResourceIndex.GetString(107473), queryStatusFlags));

            return ReturnCode.Error;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode ReadScript(
            Interpreter interpreter,   /* in */
            IClientData clientData,    /* in */
            ArgumentList arguments,    /* in */
            ref Result result          /* out */
            )
        {
            // ReadScript returns the hash string of the allowed bytes joined with the script text.
            // It applies the same interpreter, argument, count and identifier checks as
            // QueryStatus before reading anything.
            if (interpreter == null)
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(2734));

                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(2773));

                return ReturnCode.Error;
            }

            int length = InstanceHolder291.GetCount(arguments);

            if (length != BasicResourceStore.GetInt32(47184))
            {
                result = InstanceHolder079.MakeResult(
                    InstanceHolder206.Format(
                        BasicResourceIndex.GetString(107528),
                        BasicResourceIndex.GetString(95380)));

                return ReturnCode.Error;
            }

            #region Resolve Interpreter License Data

            LicenseIdentifier callbackData =
                ClientContextFactory.GetLicenseIdentifier(clientData);

            if (callbackData == null)
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(62670));

                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(
                    callbackData, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            #endregion

            CultureInfo cultureInfo = callbackData.CultureInfo;

            // The loading mode starts from a resource default and is then set by a boolean
            // argument, parsed with the identifier's culture. A value that cannot be parsed
            // returns Error with the parser's message.
            bool normal = BasicResourceStore.GetInt32(47200) != 0;

            if (SignalTenth.GetBoolean(QuillSixth.ArgumentStringReader(
                    PrismFirst.GetArgument(arguments,
                    BasicResourceStore.GetInt32(47204))),
                    (ValueFlags)BasicResourceStore.GetInt64(47208),
                    cultureInfo, ref normal, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // An empty name is swapped for StringHolder.Text. No further check is made on it
            // before it is used as a path.
            string fileName = QuillSixth.ArgumentStringReader(
                PrismFirst.GetArgument(arguments,
                    BasicResourceStore.GetInt32(47220)));

            if (InstanceHolder105.IsNullOrEmpty(fileName))
                fileName = StringHolder.Text;

            // Both outputs start from shared defaults. On the plain-read path allowedBytes is
            // never reassigned, so the hash in the output then comes from that default.
            string text = StringHolder.Text;
            byte[] allowedBytes = ByteArrayHolder.Bytes;

            if (normal)
            {
                byte[] textBytes = ByteArrayHolder.Bytes;

                // The bytes are read from the full path, using the identifier's text encoding,
                // level and lock state. LoadScript below receives the name as given rather than
                // the full path.
                if (!FlagConverter.ReadBytes(
                        interpreter, callbackData.TextEncoding,
                        FlagConverter.GetFullPath(fileName),
                        callbackData.Level, callbackData.IsLocked,
                        ref textBytes, ref result))
                {
                    return ReturnCode.Error;
                }

                IKeyFile keyFile = RecordHolder.Record;

                // The loader turns the raw bytes into script text, allowed bytes and a key file,
                // all returned through ref. Any failure stops the read with the loader's message.
                if (SandboxLocator.LoadScript(
                        interpreter, callbackData, fileName, textBytes,
                        callbackData.Level, callbackData.IsLocked,
                        BasicResourceStore.GetInt32(47228) != 0,
                        ref text, ref allowedBytes, ref keyFile,
                        ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                string entityName = BasicResourceIndex.GetString(62723);

                // The entity check runs only when the resource string is present. It requires the
                // loaded key file to hold an entity of that name and of the stored entity type.
                if (entityName != null)
                {
                    if (SandboxLocator.CheckEntity(
                            keyFile, entityName,
                            (Licensing.Components.Public.EntityType)
                                BasicResourceStore.GetInt32(47236),
                            ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }
            else
            {
                // The plain path reads the file as text with engine flags from the resource store.
                // It produces no key file and no entity check.
                if (InstanceHolder300.ReadFile(
                        interpreter, fileName,
                        (EngineFlags)BasicResourceStore.GetInt64(47244),
                        ref text, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }
            }

            // The array size and both slot indices come from the resource store. The hash and the
            // text are placed in their slots and then joined into the single result.
            string[] values = ArrayFactory.CreateStringArray(
                BasicResourceStore.GetInt32(47256));

            values[BasicResourceStore.GetInt32(47260)] =
                FlagConverter.HashToString(allowedBytes);

            values[BasicResourceStore.GetInt32(47264)] = text;

            result = InstanceHolder079.MakeResult(TokenFifth.Join(values));

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode RedeemTicket(
            Interpreter interpreter,   /* in */
            IClientData clientData,    /* in */
            ArgumentList arguments,    /* in */
            ref Result result          /* out */
            )
        {
            // RedeemTicket parses a ticket scope, a policy type and license bytes, redeems them,
            // records marks, and returns the file name produced by redemption. Unlike the other
            // three callbacks, it checks the identifier only for null before reading its culture.
            if (interpreter == null)
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(2734));

                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(2773));

                return ReturnCode.Error;
            }

            int length = InstanceHolder291.GetCount(arguments);

            if (length != BasicResourceStore.GetInt32(47280))
            {
                result = InstanceHolder079.MakeResult(
                    InstanceHolder206.Format(
                        BasicResourceIndex.GetString(107611),
                        BasicResourceIndex.GetString(95401)));

                return ReturnCode.Error;
            }

            #region Resolve Interpreter License Data

            LicenseIdentifier callbackData =
                ClientContextFactory.GetLicenseIdentifier(clientData);

            if (callbackData == null)
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(62670));

                return ReturnCode.Error;
            }

            #endregion

            CultureInfo cultureInfo = callbackData.CultureInfo;

            // The scope starts as None and changes only when a non-null option text is present.
            // The text is parsed the same way as the status flags, using the TicketScope entity
            // type and its own three switches.
            TicketScope ticketScope = TicketScope.None;

            string localValue = QuillSixth.ArgumentStringReader(
                PrismFirst.GetArgument(arguments,
                    BasicResourceStore.GetInt32(47296)));

            if (InstanceHolder105.IsNullOrEmpty(localValue))
                localValue = StringHolder.Text;

            object optionValue;

            if (localValue != null)
            {
                optionValue = HingeEighth.GetOptionValue(
                    interpreter, InstanceHolder043.MakeTypeList(
                        TicketScopeTypeProvider.GetEntityType()),
                    InstanceHolder128.ToText(ticketScope), localValue,
                    cultureInfo, BasicResourceStore.GetInt32(47300) != 0,
                    BasicResourceStore.GetInt32(47304) != 0,
                    BasicResourceStore.GetInt32(47308) != 0, ref result);

                if (TicketScopeValueChecker.Check(optionValue) == null)
                    return ReturnCode.Error;

                ticketScope = TicketScopeConverter.ToScope(optionValue);
            }

            // The policy type is parsed against the entity type from CommandTypeProvider, and
            // NullChecker decides whether the parse failed. An absent argument leaves it as None.
            PolicyType policyType = PolicyType.None;

            localValue = QuillSixth.ArgumentStringReader(
                PrismFirst.GetArgument(arguments,
                    BasicResourceStore.GetInt32(47320)));

            if (InstanceHolder105.IsNullOrEmpty(localValue))
                localValue = StringHolder.Text;

            if (localValue != null)
            {
                optionValue = HingeEighth.GetOptionValue(
                    interpreter, InstanceHolder043.MakeTypeList(
                        CommandTypeProvider.GetEntityType()),
                    InstanceHolder128.ToText(policyType), localValue,
                    cultureInfo, BasicResourceStore.GetInt32(47324) != 0,
                    BasicResourceStore.GetInt32(47328) != 0,
                    BasicResourceStore.GetInt32(47332) != 0, ref result);

                if (NullChecker.Check(optionValue) == null)
                    return ReturnCode.Error;

                policyType = PolicyTypeResolver.ToPolicyType(optionValue);
            }

            // The license argument is converted to bytes using the culture. A conversion failure
            // returns Error with that message before any redemption is tried.
            byte[] licenseBytes = ByteArrayHolder.Bytes;

            if (InstanceHolder364.GetBytes(
                    QuillSixth.ArgumentStringReader(PrismFirst.GetArgument(
                    arguments, BasicResourceStore.GetInt32(47340))),
                    cultureInfo, ref licenseBytes, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // Protect rewrites licenseBytes through ref, so Redeem receives the protected form
            // rather than the bytes parsed from the argument.
            AppDomainResolver.Protect(
                InstanceHolder047.GetInstance(), ref licenseBytes);

            // The extra issuer starts as null, and Initialize may set a default. When a setting
            // exists under the resource name, its text replaces that default; if the text does not
            // parse, the method returns Error.
            Guid? extraIssuer = null;

            IssuerDefaults.Initialize(ref extraIssuer);

            string issuerText = StringHolder.Text;

            if (DefaultProviderThirty.TryGetValue(
                    BasicResourceIndex.GetString(105003), ref issuerText))
            {
                extraIssuer = FileHashes.ParseIssuer(
                    cultureInfo, issuerText, ref result);

                if (!InstanceHolder017.HasValue(ref extraIssuer))
                    return ReturnCode.Error;
            }

            // The file name is passed by ref, so Redeem may replace it. Whatever value it holds
            // afterwards is what this method returns.
            string fileName = QuillSixth.ArgumentStringReader(
                PrismFirst.GetArgument(arguments,
                    BasicResourceStore.GetInt32(47352)));

            if (FileHashes.Redeem(
                    interpreter, cultureInfo, FlagConverter.GetDefault(),
                    policyType, ticketScope, licenseBytes, extraIssuer,
                    ref fileName, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The message is formatted from the policy type and must be known to the provider.
            // This check runs after Redeem has already succeeded, so an unknown policy still ends
            // in Error once redemption has taken place.
            string message = InstanceHolder206.Format(
                BasicResourceIndex.GetString(104974), policyType);

            if (!DefaultProviderOneHundredThirtyEight.IsKnown(message))
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(107726));

                return ReturnCode.Error;
            }

            // The policy message is always marked. The issuer setting name is marked only when an
            // extra issuer value exists.
            InstanceHolder030.Mark(message);

            if (InstanceHolder017.HasValue(ref extraIssuer))
                InstanceHolder030.Mark(BasicResourceIndex.GetString(105003));

            Timestamps.GetTicks();

            result = InstanceHolder079.MakeResult(fileName);
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode RefreshContextVariables(
            Interpreter interpreter,   /* in */
            IClientData clientData,    /* in */
            ArgumentList arguments,    /* in */
            ref Result result          /* out */
            )
        {
            // RefreshContextVariables republishes the identifier's license fields as context
            // variables and returns the sorted variable names. It accepts a range of argument
            // counts, and an optional trailing argument controls invalidation.
            if (interpreter == null)
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(2734));

                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(2773));

                return ReturnCode.Error;
            }

            int length = InstanceHolder291.GetCount(arguments);

            // Both bounds are inclusive. A count outside them yields a usage message built from
            // two resource strings.
            if (length < BasicResourceStore.GetInt32(47376) ||
                length > BasicResourceStore.GetInt32(47380))
            {
                result = InstanceHolder079.MakeResult(
                    InstanceHolder206.Format(
                        BasicResourceIndex.GetString(107799),
                        BasicResourceIndex.GetString(95426)));

                return ReturnCode.Error;
            }

            #region Resolve Interpreter License Data

            LicenseIdentifier callbackData =
                ClientContextFactory.GetLicenseIdentifier(clientData);

            if (callbackData == null)
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(62670));

                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(
                    callbackData, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            #endregion

            // The call is refused when SandboxLocator reports a nested context for the current
            // call frame. Nothing is refreshed in that case.
            if (SandboxLocator.IsNested(interpreter, CallFrameHolder.CallFrame))
            {
                result = InstanceHolder079.MakeResult(
                    BasicResourceIndex.GetString(107880));

                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = callbackData.CultureInfo;

            // Invalidation keeps its resource default unless the argument count equals one
            // specific stored value. Only then is the optional argument read and parsed as a
            // boolean.
            bool invalidate = BasicResourceStore.GetInt32(47400) != 0;

            if (length == BasicResourceStore.GetInt32(47404))
            {
                string localValue = QuillSixth.ArgumentStringReader(
                    PrismFirst.GetArgument(arguments,
                        BasicResourceStore.GetInt32(47408)));

                if (InstanceHolder105.IsNullOrEmpty(localValue))
                    localValue = StringHolder.Text;

                if (localValue != null)
                {
                    if (SignalTenth.GetBoolean(localValue,
                            (ValueFlags)BasicResourceStore.GetInt64(47412),
                            cultureInfo, ref invalidate,
                            ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }

            #region Refresh Context Variables

            // The dictionary is filled through ref. Every license field of the identifier is
            // passed, along with two resource strings, the culture, phase, expiry and offline
            // state, a stored switch and the invalidate choice.
            ObjectDictionary objectDictionary = DictionaryHolder.Dictionary;

            if (ClientDataChecker.RefreshVariables(
                    interpreter,
                    (IPluginData)OutlineRenderer.GetPluginData(callbackData),
                    callbackData.TargetType, callbackData.Location,
                    callbackData.Vendor, BasicResourceIndex.GetString(107945),
                    BasicResourceIndex.GetString(107960), callbackData.Data,
                    EasingCurve.GetEntries(callbackData), callbackData.Items,
                    callbackData.Header, cultureInfo, callbackData.Phase,
                    callbackData.IsExpired, callbackData.IsOffline,
                    BasicResourceStore.GetInt32(47424) != 0, invalidate,
                    ref objectDictionary, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // A non-null dictionary yields its keys as a sorted list. A null dictionary gives a
            // null result, but the method still returns Ok.
            if (objectDictionary != null)
            {
                StringList list = InstanceHolder109.ToStringList(
                    SharedHandlerFive.GetKeys(objectDictionary));

                InstanceHolder432.Sort(list);
                result = InstanceHolder245.ListToResult(list);
            }
            else
            {
                result = null;
            }

            #endregion

            return ReturnCode.Ok;
        }
    }
}
