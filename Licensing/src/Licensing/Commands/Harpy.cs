/*
 * Implements a script command for the interpreter that checks its arguments and a license, then
 * picks one of a fixed set of subcommands from its second argument. The constructor builds two
 * tables: one of every subcommand name and one of the names the policy allows. The inherited
 * ensemble machinery reads both through the SubCommands and AllowedSubCommands properties. Execute
 * first lets InstanceHolder126.TryExecuteSubCommand handle the call, and runs its own switch only
 * when that helper returns Ok without having tried anything. Many cases report state for seven
 * policy categories, registry names, log, cache or lock contents and timeouts, while a few call
 * activation, enable or URI-check helpers. Calls that get past the argument and license checks
 * finish by passing the result to TraceRunner.Trace.
 */
namespace Licensing.Commands
{
    #region Dependencies
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using App.Licensing;
    using Eagle._Attributes;
    using Eagle._Components.Public;
    using Eagle._Constants;
    using Eagle._Containers.Public;
    using Eagle._Interfaces.Public;

    using IPluginData = Eagle._Interfaces.Public.IPluginData;

    using Result = Eagle._Components.Public.Result;

    using ConfigurationFileFlags = Licensing.Components.Private.ConfigurationFileFlags;
    using HarpyPlugin = Licensing.Components.Private.Harpy;
    using HarpyPolicy = Licensing.Policies.Harpy;
    using UriType = Licensing.Components.Private.UriType;

    using ConfigurationPhase = Licensing.Components.Public.ConfigurationPhase;
    #endregion

    ///////////////////////////////////////////////////////////////////////////

    #region Harpy Command Class
    [ObjectId("fb38bddd-1b38-4cf5-b381-41a97943bed6")]
    [ObjectGroup("policyEngine")]
    [CommandFlags((CommandFlags)0x10000)]
    internal sealed class Harpy : LicenseCommand
    {
        #region Private Data
        /// <summary>
        /// Table of all subcommand names this command recognizes. The constructor fills it, and the
        /// SubCommands property can replace it.
        /// </summary>
        private EnsembleDictionary subCommands;
        /// <summary>
        /// Names taken from the policy's allowed list rather than from the table above, so the two
        /// tables can differ. The AllowedSubCommands property exposes it and can replace it.
        /// </summary>
        private EnsembleDictionary allowedSubCommands;
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Public Constructors
        public Harpy(
            ICommandData commandData /* in: REQUIRED */
            )
            : base(commandData)
        {
            // Each name here has a matching case label in Execute's switch. A name added here
            // without a new case is sent to the default branch, which reports a bad subcommand. A
            // case added without a name here may never be reached, depending on how the dispatch
            // helper uses this table.
            subCommands = new EnsembleDictionary(
                new string[] {
                    HarpyPlugin.ActivateName,
                    HarpyPlugin.DeactivateName,
                    HarpyPlugin.EnableName,
                    HarpyPlugin.DisableName,
                    HarpyPlugin.InspectName,
                    HarpyPlugin.IgnoreErrorsName,
                    HarpyPlugin.MonitorName,
                    HarpyPlugin.NoMonitorName,
                    HarpyPlugin.GetName,
                    HarpyPlugin.SetName,
                    HarpyPlugin.SetProperty,
                    HarpyPlugin.CheckName,
                    HarpyPlugin.FullCheckName,
                    HarpyPlugin.FailNoReadName,
                    HarpyPlugin.FailNoExistName,
                    HarpyPlugin.NoFailName,
                    HarpyPlugin.SecureName,
                    HarpyPlugin.NoIgnoreName,
                    HarpyPlugin.MustCheckName,
                    HarpyPlugin.NoMustCheckName,
                    HarpyPlugin.LockName,
                    HarpyPlugin.UnlockName,
                    HarpyPlugin.ShowName,
                    HarpyPlugin.ClearName,
                    HarpyPlugin.ExcludeName,
                    HarpyPlugin.NoExcludeName
                });

            // Built from HarpyPolicy.AllowedSubCommandNames, not from the list above. Whoever
            // edits either list must keep the two consistent.
            allowedSubCommands = new EnsembleDictionary(
                HarpyPolicy.AllowedSubCommandNames);

            // The compound OR keeps any flags the base constructor already set. It then adds
            // whatever Utility.GetCommandFlags reports for the base type and for this instance, so
            // flags declared at either level are combined.
            this.Flags |= Utility.GetCommandFlags(GetType().BaseType) |
                Utility.GetCommandFlags(this);
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Caller Feature Support
        public override string Features
        {
            get
            {
                // Callers that query this command's features get the policy feature name.
                return FeatureName.Policy;
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Command Options
        public override EnsembleDictionary SubCommands
        {
            // Passes the field straight through, with no copy and no null check. Assigning a new
            // table, or null, replaces the one the constructor built for every later call.
            get { return subCommands; }
            set { subCommands = value; }
        }

        ///////////////////////////////////////////////////////////////////////

        public override EnsembleDictionary AllowedSubCommands
        {
            // Same pass-through as SubCommands. This table is separate and is never derived from
            // the full subcommand table after construction.
            get { return allowedSubCommands; }
            set { allowedSubCommands = value; }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Command Execution Support
        public override ReturnCode Execute(
            Interpreter interpreter,   /* in */
            IClientData clientData,    /* in */
            ArgumentList arguments,    /* in */
            ref Result result          /* out */
            )
        {
            // Almost every branch below reads interpreter.CultureInfo or passes the interpreter to
            // a helper, so a null interpreter is rejected before any other work.
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            // Without an argument list there is no subcommand to read and nothing to check.
            if (arguments == null)
            {
                result = "invalid arguments";
                return ReturnCode.Error;
            }

            // Element 0 is the command name and element 1 is the subcommand. A count under two
            // means no subcommand was given, for example the command typed alone.
            if (arguments.Count < 2)
            {
                // The message is formatted with this command's own name, so it stays correct under
                // any name the command is registered with.
                result = String.Format(
                    HarpyPlugin.WrongArgumentsFormat, this.Name);

                return ReturnCode.Error;
            }

            // The license check runs after the cheap syntax checks and before any subcommand work.
            // On failure its message stays in result and the method returns at once, so this
            // failure, like the argument failures above, never reaches the trace call at the end.
            if (AnchorFourth.CheckLicense(
                    this, interpreter, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // Left unassigned here because the dispatch helper always supplies the first value.
            ReturnCode code;
            // Passed by reference below, so the helper may replace it before the switch reads it.
            // The switch matches whatever value is left.
            string subCommand = arguments[1];
            // Set by the helper to say whether it handled the subcommand itself.
            bool tried = false;

            // This is the first and only dispatch attempt. Its code and result stand unless the
            // switch below runs and overwrites them.
            code = InstanceHolder126.TryExecuteSubCommand(
                interpreter, this, clientData, arguments,
                false, null, ref subCommand, ref tried,
                ref result);

            // The helper can end the call in one of three ways. An error code is returned as it
            // is, with the helper's message. Ok with tried set means the helper already produced
            // the result. Ok with tried clear enters the switch. Inside the switch code starts as
            // Ok, and a case changes it only on failure or by taking a helper's return code.
            if ((code == ReturnCode.Ok) && !tried)
            {
                // Each case follows the same form: an exact or bounded argument count check, the
                // work, then a syntax error for any other count.
                switch (subCommand)
                {
                    // Takes no extra arguments. The outcome is entirely MantleSeventh.Activate's
                    // code and result for this command's plugin.
                    case HarpyPlugin.ActivateName:
                        {
                            if (arguments.Count == 2)
                            {
                                // Read once into a local so the null check and the call use the
                                // same value.
                                IPlugin plugin = this.Plugin;

                                if (plugin != null)
                                {
                                    code = MantleSeventh.Activate(
                                        plugin, interpreter, ref result);
                                }
                                else
                                {
                                    // A command with no plugin cannot be activated, so this is
                                    // reported as an error rather than treated as a no-op.
                                    result = "no plugin";
                                    code = ReturnCode.Error;
                                }
                            }
                            else
                            {
                                // Any count other than exactly two gets the generic syntax
                                // message, naming this command and the subcommand that was
                                // matched.
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.DeactivateName:
                        {
                            if (arguments.Count == 2)
                            {
                                // Reports the text DialNinth.Format builds from every entry
                                // Timestamps.GetAll yields. Nothing is written, so code stays Ok.
                                result = DialNinth.Format(Timestamps.GetAll());
                                code = ReturnCode.Ok;
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.EnableName:
                        {
                            // Takes up to two optional booleans: element 2 sets intent and element
                            // 3 sets overwrite. For example, passing true alone gives intent true
                            // and overwrite null, and a call with no extra arguments passes both
                            // as null.
                            if ((arguments.Count >= 2) && (arguments.Count <= 4))
                            {
                                // Null, not false, marks an omitted value, so Enable can tell "not
                                // given" apart from an explicit false.
                                bool? intent = null;

                                // code is always Ok here, because the switch is entered only on
                                // Ok. The guard keeps the same form as the overwrite parse below.
                                if (code == ReturnCode.Ok)
                                {
                                    if (arguments.Count >= 3)
                                    {
                                        // The value is read using the interpreter's culture. A bad
                                        // value sets code to Error and leaves the parse message in
                                        // result.
                                        code = InstanceHolder082.GetNullableBoolean(
                                            arguments[2], ValueFlags.AnyBoolean,
                                            interpreter.CultureInfo, ref intent,
                                            ref result);
                                    }
                                }

                                // Declared after the first parse, but it still starts as null
                                // whether or not that parse succeeded.
                                bool? overwrite = null;

                                // Skipped once the intent parse has failed, so the message in
                                // result belongs to the first bad value.
                                if (code == ReturnCode.Ok)
                                {
                                    if (arguments.Count >= 4)
                                    {
                                        code = InstanceHolder082.GetNullableBoolean(
                                            arguments[3], ValueFlags.AnyBoolean,
                                            interpreter.CultureInfo, ref overwrite,
                                            ref result);
                                    }
                                }

                                // This break ends the switch case, not a loop. The parse error in
                                // code and result is what the command returns.
                                if (code != ReturnCode.Ok) /* intent, overwrite */
                                {
                                    break;
                                }

                                // Enable fills this by reference, but the count is never reported.
                                // Only Enable's code and result come back.
                                int symbols = 0;

                                // Uses this command's plugin and the caller's client data. The
                                // true and the three false arguments are fixed, and only intent
                                // and overwrite vary with the input.
                                code = ClientDataChecker.Enable(
                                    interpreter, this.Plugin, clientData,
                                    interpreter.CultureInfo, true, intent,
                                    overwrite, false, false, false, ref symbols,
                                    ref result);
                            }
                            else
                            {
                                // Uses the enable-specific format rather than the generic one,
                                // because this subcommand takes optional values. The error covers
                                // counts outside two to four.
                                result = String.Format(
                                    HarpyPlugin.EnableSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.DisableName:
                        {
                            // Element 2, when present, is parsed as ConfigurationFileFlags and
                            // replaces the default.
                            if (arguments.Count == 2 || arguments.Count == 3)
                            {
                                // This default is used when no flags argument is given, and its
                                // text is also passed to the parser.
                                ConfigurationFileFlags configurationFileFlags =
                                    ConfigurationFileFlags.Plugin;

                                // With only two elements, parsing is skipped entirely and code
                                // stays Ok.
                                if (arguments.Count == 3)
                                {
                                    // The three true arguments are fixed. The method returns an
                                    // object, and the type test below decides whether parsing
                                    // worked.
                                    object localResult = HingeEighth.TryParseFlags(
                                        interpreter, typeof(ConfigurationFileFlags),
                                        configurationFileFlags.ToString(), arguments[2],
                                        interpreter.CultureInfo, true, true, true, ref result);

                                    // Any return that is not a ConfigurationFileFlags value,
                                    // including null, counts as failure. Whatever the parser wrote
                                    // into result is kept as the message.
                                    if (localResult is ConfigurationFileFlags)
                                    {
                                        configurationFileFlags =
                                            (ConfigurationFileFlags)localResult;
                                    }
                                    else
                                    {
                                        code = ReturnCode.Error;
                                    }
                                }

                                // Ends the case on a failed parse, before any configuration or
                                // registry lookup runs.
                                if (code != ReturnCode.Ok) /* configurationFileFlags */
                                {
                                    break;
                                }

                                // Both lists start from StringListHolder.Strings and keep that
                                // value if no branch below replaces them, for example when the
                                // registry lookup fails.
                                StringList regularNameList = StringListHolder.Strings;
                                StringList customNameList = StringListHolder.Strings;

                                // Stays Count.Invalid unless the Link flag is set and a count is
                                // read, so the reported index value shows whether a count was
                                // taken.
                                int symbols = Count.Invalid;

                                // With Related set, names come from configuration file data.
                                // Without it, names come from the license registry found for this
                                // command's plugin.
                                if (AppDomainResolver.HasFlags(
                                        configurationFileFlags,
                                        ConfigurationFileFlags.Related, true))
                                {
                                    // Chosen from one of two sources just below and used only for
                                    // the name lookups.
                                    IPluginData pluginData;

                                    // CurrentPlugin selects this command's own plugin as the
                                    // source.
                                    if (AppDomainResolver.HasFlags(
                                            configurationFileFlags,
                                            ConfigurationFileFlags.CurrentPlugin, true))
                                    {
                                        pluginData = this.Plugin;
                                    }
                                    else
                                    {
                                        // Without CurrentPlugin, the data held by PluginDataHolder
                                        // is used.
                                        pluginData = PluginDataHolder.PluginData;
                                    }

                                    // Regular and custom names are read with the same plugin data
                                    // and flags, each converted to a string list by
                                    // YokeTenth.ToStringList.
                                    regularNameList = YokeTenth.ToStringList(
                                        ConfigurationFile.GetRegularNames(
                                            pluginData, configurationFileFlags));

                                    customNameList = YokeTenth.ToStringList(
                                        ConfigurationFile.GetCustomNames(
                                            pluginData, configurationFileFlags));

                                    if (AppDomainResolver.HasFlags(
                                            configurationFileFlags,
                                            ConfigurationFileFlags.Link, true))
                                    {
                                        // The link count always comes from
                                        // PluginDataHolder.PluginData, even when CurrentPlugin
                                        // chose this command's plugin for the names above.
                                        symbols = ConfigurationFile.GetLinkCount(
                                            PluginDataHolder.PluginData);
                                    }
                                }
                                else
                                {
                                    // Only this branch can fail. A missing registry sets an error,
                                    // while the Related branch has no failure path.
                                    ILicenseRegistry registry = LicenseRegistries.Find(
                                        this.Plugin);

                                    if (registry != null)
                                    {
                                        // The registry's Names become the regular list and its
                                        // Aliases become the custom list.
                                        regularNameList = YokeTenth.ToStringList(registry.Names);
                                        customNameList = YokeTenth.ToStringList(registry.Aliases);

                                        if (AppDomainResolver.HasFlags(
                                                configurationFileFlags,
                                                ConfigurationFileFlags.Link, true))
                                        {
                                            // Read only when Link is set. Otherwise symbols stays
                                            // Count.Invalid, even though a registry exists.
                                            symbols = registry.Count();
                                        }
                                    }
                                    else
                                    {
                                        // The lists keep their starting values, but the error
                                        // stops them from being reported.
                                        result = HarpyPlugin.NoRegistryError;
                                        code = ReturnCode.Error;
                                    }
                                }

                                // Here code can be Error only because no registry was found, and
                                // that message is kept.
                                if (code != ReturnCode.Ok) /* registry */
                                {
                                    break;
                                }

                                // Builds a flat list of key and value pairs whose keys are the
                                // return codes themselves. Ok is paired with the regular names,
                                // Error with the custom names, and the index name with symbols.
                                // For example, a registry with names a and b and alias c, without
                                // Link, gives Ok {a b} Error c, then the index name with
                                // Count.Invalid.
                                result = MantleFourth.MakeList(new object[] {
                                    ReturnCode.Ok, regularNameList,
                                    ReturnCode.Error, customNameList,
                                    HarpyPlugin.IndexName, symbols });
                            }
                            else
                            {
                                // Uses the flags format because this subcommand takes one optional
                                // flags argument. Four or more elements land here.
                                result = String.Format(
                                    HarpyPlugin.FlagsSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.InspectName:
                        {
                            // Read-only report. code stays Ok because only result is assigned.
                            if (arguments.Count == 2)
                            {
                                // Whatever LicenseSummary.Inspect returns is converted by
                                // InstanceHolder366.ToResult.
                                result = InstanceHolder366.ToResult(
                                    LicenseSummary.Inspect());
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.IgnoreErrorsName:
                        {
                            // Takes no extra arguments. The full entry list is reported as it
                            // stands.
                            if (arguments.Count == 2)
                            {
                                result = InstanceHolder366.ToResult(
                                    ErrorLog.GetEntries());
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.MonitorName:
                        {
                            // An optional boolean chooses between reporting the number of entries
                            // and reporting the recent entries themselves.
                            if (arguments.Count == 2 || arguments.Count == 3)
                            {
                                // Defaults to false, so without an argument the recent entries are
                                // returned.
                                bool countOnly = false;

                                // Any boolean form the parser accepts under the interpreter's
                                // culture is allowed. A bad value sets Error with its message.
                                if (arguments.Count == 3)
                                {
                                    code = SignalTenth.GetBoolean(
                                        arguments[2], ValueFlags.AnyBoolean,
                                        interpreter.CultureInfo, ref countOnly,
                                        ref result);
                                }

                                // A parse failure ends the case here, before either log query
                                // runs.
                                if (code != ReturnCode.Ok) /* countOnly */
                                {
                                    break;
                                }

                                // For example, passing true returns only the number from
                                // ErrorLog.GetCount. The break skips the entry listing below, so
                                // only one of the two queries ever runs.
                                if (countOnly)
                                {
                                    result = InstanceHolder268.ToResult(
                                        ErrorLog.GetCount());

                                    break;
                                }

                                // Reached only when countOnly is false. This reports the recent
                                // entries, not the full log that the ignore-errors case lists.
                                result = InstanceHolder366.ToResult(
                                    ErrorLog.GetRecentEntries());
                            }
                            else
                            {
                                // Uses the boolean-specific syntax format because this subcommand
                                // takes one optional boolean.
                                result = String.Format(
                                    HarpyPlugin.BooleanSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.NoMonitorName:
                        {
                            if (arguments.Count == 2)
                            {
                                // The string from Timestamps.Describe is assigned directly, with
                                // no list formatting applied.
                                result = Timestamps.Describe();
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.GetName:
                        {
                            // Needs this command's plugin. InstanceHolder198.Describe builds the
                            // description from the interpreter and that plugin.
                            if (arguments.Count == 2)
                            {
                                IPlugin plugin = this.Plugin;

                                if (plugin != null)
                                {
                                    result = InstanceHolder366.ToResult(
                                        InstanceHolder198.Describe(interpreter, plugin));
                                }
                                else
                                {
                                    // Same missing-plugin error as the activate case, with the
                                    // same message.
                                    result = "no plugin";
                                    code = ReturnCode.Error;
                                }
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.SetName:
                        {
                            if (arguments.Count == 2)
                            {
                                // Reads text for the seven policy categories in a fixed order.
                                // Each lookup starts from StringHolder.Text. When TryGetText fails
                                // for this plugin, the table's default text for that category is
                                // used instead, so every key is paired with either the plugin's
                                // value or the default.
                                IPluginData pluginData = this.Plugin;

                                // Each value starts from the same holder text, and a failed lookup
                                // then replaces it with the default.
                                string apis = StringHolder.Text;

                                if (!PolicyTypeTable.TryGetText(
                                        pluginData, PolicyTypeTable.Apis, ref apis))
                                {
                                    // This fallback runs whenever TryGetText returns false,
                                    // whatever the reason. A plugin with no stored value and a
                                    // null plugin both end here.
                                    apis = PolicyTypeTable.GetDefaultText(
                                        PolicyTypeTable.Apis);
                                }

                                string uris = StringHolder.Text;

                                if (!PolicyTypeTable.TryGetText(
                                        pluginData, PolicyTypeTable.Uris, ref uris))
                                {
                                    uris = PolicyTypeTable.GetDefaultText(
                                        PolicyTypeTable.Uris);
                                }

                                string paths = StringHolder.Text;

                                if (!PolicyTypeTable.TryGetText(
                                        pluginData, PolicyTypeTable.Paths, ref paths))
                                {
                                    paths = PolicyTypeTable.GetDefaultText(
                                        PolicyTypeTable.Paths);
                                }

                                string assemblies = StringHolder.Text;

                                if (!PolicyTypeTable.TryGetText(
                                        pluginData, PolicyTypeTable.Assemblies, ref assemblies))
                                {
                                    assemblies = PolicyTypeTable.GetDefaultText(
                                        PolicyTypeTable.Assemblies);
                                }

                                string directory = StringHolder.Text;

                                if (!PolicyTypeTable.TryGetText(
                                        pluginData, PolicyTypeTable.Directory, ref directory))
                                {
                                    directory = PolicyTypeTable.GetDefaultText(
                                        PolicyTypeTable.Directory);
                                }

                                string namespaces = StringHolder.Text;

                                if (!PolicyTypeTable.TryGetText(
                                        pluginData, PolicyTypeTable.Namespaces, ref namespaces))
                                {
                                    namespaces = PolicyTypeTable.GetDefaultText(
                                        PolicyTypeTable.Namespaces);
                                }

                                string methods = StringHolder.Text;

                                if (!PolicyTypeTable.TryGetText(
                                        pluginData, PolicyTypeTable.Methods, ref methods))
                                {
                                    methods = PolicyTypeTable.GetDefaultText(
                                        PolicyTypeTable.Methods);
                                }

                                // Keys and values alternate, giving a fourteen-element list in
                                // this order: APIs, URIs, paths, assemblies, directory,
                                // namespaces, methods. To add a category, add a lookup above and a
                                // pair here.
                                result = TokenFifth.MakeList(new string[] {
                                    HarpyPlugin.APIsName, apis,
                                    HarpyPlugin.URIsName, uris,
                                    HarpyPlugin.PathsName, paths,
                                    HarpyPlugin.AssembliesName, assemblies,
                                    HarpyPlugin.DirectoryName, directory,
                                    HarpyPlugin.NamespacesName, namespaces,
                                    HarpyPlugin.MethodsName, methods });
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.SetProperty:
                        {
                            if (arguments.Count == 2)
                            {
                                // Same seven categories, order and fallback rule as the previous
                                // case, but the values are patterns read through TryGetPattern and
                                // GetDefaultPattern.
                                IPluginData pluginData = this.Plugin;

                                string apis = StringHolder.Text;

                                if (!PolicyTypeTable.TryGetPattern(
                                        pluginData, PolicyTypeTable.Apis, ref apis))
                                {
                                    // The default pattern replaces the holder text only when the
                                    // plugin has no pattern of its own for this category.
                                    apis = PolicyTypeTable.GetDefaultPattern(
                                        PolicyTypeTable.Apis);
                                }

                                string uris = StringHolder.Text;

                                if (!PolicyTypeTable.TryGetPattern(
                                        pluginData, PolicyTypeTable.Uris, ref uris))
                                {
                                    uris = PolicyTypeTable.GetDefaultPattern(
                                        PolicyTypeTable.Uris);
                                }

                                string paths = StringHolder.Text;

                                if (!PolicyTypeTable.TryGetPattern(
                                        pluginData, PolicyTypeTable.Paths, ref paths))
                                {
                                    paths = PolicyTypeTable.GetDefaultPattern(
                                        PolicyTypeTable.Paths);
                                }

                                string assemblies = StringHolder.Text;

                                if (!PolicyTypeTable.TryGetPattern(
                                        pluginData, PolicyTypeTable.Assemblies, ref assemblies))
                                {
                                    assemblies = PolicyTypeTable.GetDefaultPattern(
                                        PolicyTypeTable.Assemblies);
                                }

                                string directory = StringHolder.Text;

                                if (!PolicyTypeTable.TryGetPattern(
                                        pluginData, PolicyTypeTable.Directory, ref directory))
                                {
                                    directory = PolicyTypeTable.GetDefaultPattern(
                                        PolicyTypeTable.Directory);
                                }

                                string namespaces = StringHolder.Text;

                                if (!PolicyTypeTable.TryGetPattern(
                                        pluginData, PolicyTypeTable.Namespaces, ref namespaces))
                                {
                                    namespaces = PolicyTypeTable.GetDefaultPattern(
                                        PolicyTypeTable.Namespaces);
                                }

                                string methods = StringHolder.Text;

                                if (!PolicyTypeTable.TryGetPattern(
                                        pluginData, PolicyTypeTable.Methods, ref methods))
                                {
                                    methods = PolicyTypeTable.GetDefaultPattern(
                                        PolicyTypeTable.Methods);
                                }

                                // The key order matches the text listing, so the two outputs line
                                // up pair by pair.
                                result = TokenFifth.MakeList(new string[] {
                                    HarpyPlugin.APIsName, apis,
                                    HarpyPlugin.URIsName, uris,
                                    HarpyPlugin.PathsName, paths,
                                    HarpyPlugin.AssembliesName, assemblies,
                                    HarpyPlugin.DirectoryName, directory,
                                    HarpyPlugin.NamespacesName, namespaces,
                                    HarpyPlugin.MethodsName, methods });
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.CheckName:
                        {
                            if (arguments.Count == 2 || arguments.Count == 3)
                            {
                                // Path flags start from FlagsDefaults.GetPathFlags, and an
                                // optional third element replaces them after parsing.
                                PathFlags pathFlags = FlagsDefaults.GetPathFlags();

                                if (arguments.Count == 3)
                                {
                                    // Parsed the same way as the configuration flags in the
                                    // disable case, but as PathFlags, with the default's text
                                    // passed to the parser.
                                    object localResult = HingeEighth.TryParseFlags(
                                        interpreter, typeof(PathFlags),
                                        pathFlags.ToString(), arguments[2],
                                        interpreter.CultureInfo, true, true, true, ref result);

                                    // A return of any other type, or null, counts as a failed
                                    // parse, and the parser's message stays in result.
                                    if (localResult is PathFlags)
                                    {
                                        pathFlags = (PathFlags)localResult;
                                    }
                                    else
                                    {
                                        code = ReturnCode.Error;
                                    }
                                }

                                // A parse failure ends the case before any paths are gathered.
                                if (code != ReturnCode.Ok) /* pathFlags */
                                {
                                    break;
                                }

                                // Starts as the holder list, and GetPaths fills or replaces it by
                                // reference.
                                StringList paths = StringListHolder.Strings;

                                // Uses the interpreter, its culture and the chosen flags. Its
                                // error code and message are returned unchanged.
                                code = PolicyTypeTable.GetPaths(
                                    interpreter, interpreter.CultureInfo, pathFlags,
                                    ref paths, ref result);

                                // On failure, result still holds GetPaths' message, and the list
                                // is not reported.
                                if (code != ReturnCode.Ok) /* paths */
                                {
                                    break;
                                }

                                // Reached only on success, so the converted path list overwrites
                                // anything GetPaths left in result.
                                result = InstanceHolder245.ToResult(paths);
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.FlagsSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.FullCheckName:
                        {
                            if (arguments.Count == 2)
                            {
                                // Reads network flags for each category. Each starts at None and
                                // falls back to the table default when the plugin has none. The
                                // values are flag enums, not strings, so they go to the
                                // object-array list builder.
                                IPluginData pluginData = this.Plugin;

                                NetworkFlags apis = NetworkFlags.None;

                                if (!PolicyTypeTable.TryGetNetworkFlags(
                                        pluginData, PolicyTypeTable.Apis, ref apis))
                                {
                                    // None is only a starting value. A failed lookup always
                                    // replaces it with the default, so None appears in the output
                                    // only if the plugin's value or the default is None.
                                    apis = PolicyTypeTable.GetDefaultNetworkFlags(
                                        PolicyTypeTable.Apis);
                                }

                                NetworkFlags uris = NetworkFlags.None;

                                if (!PolicyTypeTable.TryGetNetworkFlags(
                                        pluginData, PolicyTypeTable.Uris, ref uris))
                                {
                                    uris = PolicyTypeTable.GetDefaultNetworkFlags(
                                        PolicyTypeTable.Uris);
                                }

                                NetworkFlags paths = NetworkFlags.None;

                                if (!PolicyTypeTable.TryGetNetworkFlags(
                                        pluginData, PolicyTypeTable.Paths, ref paths))
                                {
                                    paths = PolicyTypeTable.GetDefaultNetworkFlags(
                                        PolicyTypeTable.Paths);
                                }

                                NetworkFlags assemblies = NetworkFlags.None;

                                if (!PolicyTypeTable.TryGetNetworkFlags(
                                        pluginData, PolicyTypeTable.Assemblies, ref assemblies))
                                {
                                    assemblies = PolicyTypeTable.GetDefaultNetworkFlags(
                                        PolicyTypeTable.Assemblies);
                                }

                                NetworkFlags directory = NetworkFlags.None;

                                if (!PolicyTypeTable.TryGetNetworkFlags(
                                        pluginData, PolicyTypeTable.Directory, ref directory))
                                {
                                    directory = PolicyTypeTable.GetDefaultNetworkFlags(
                                        PolicyTypeTable.Directory);
                                }

                                NetworkFlags namespaces = NetworkFlags.None;

                                if (!PolicyTypeTable.TryGetNetworkFlags(
                                        pluginData, PolicyTypeTable.Namespaces, ref namespaces))
                                {
                                    namespaces = PolicyTypeTable.GetDefaultNetworkFlags(
                                        PolicyTypeTable.Namespaces);
                                }

                                NetworkFlags methods = NetworkFlags.None;

                                if (!PolicyTypeTable.TryGetNetworkFlags(
                                        pluginData, PolicyTypeTable.Methods, ref methods))
                                {
                                    methods = PolicyTypeTable.GetDefaultNetworkFlags(
                                        PolicyTypeTable.Methods);
                                }

                                // Same seven keys in the same order as the other listings, with
                                // enum values in place of text.
                                result = MantleFourth.MakeList(new object[] {
                                    HarpyPlugin.APIsName, apis,
                                    HarpyPlugin.URIsName, uris,
                                    HarpyPlugin.PathsName, paths,
                                    HarpyPlugin.AssembliesName, assemblies,
                                    HarpyPlugin.DirectoryName, directory,
                                    HarpyPlugin.NamespacesName, namespaces,
                                    HarpyPlugin.MethodsName, methods });
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.FailNoReadName:
                        {
                            if (arguments.Count == 2)
                            {
                                // Calls InstanceHolder012.Deactivate for this command's plugin and
                                // returns its code and result unchanged.
                                IPlugin plugin = this.Plugin;

                                if (plugin != null)
                                {
                                    code = InstanceHolder012.Deactivate(
                                        plugin, interpreter, ref result);
                                }
                                else
                                {
                                    // Missing plugin gives the same error as the activate and get
                                    // cases.
                                    result = "no plugin";
                                    code = ReturnCode.Error;
                                }
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.FailNoExistName:
                        {
                            if (arguments.Count == 2)
                            {
                                // Same lookup and fallback form, this time for PathFlags for each
                                // category.
                                IPluginData pluginData = this.Plugin;

                                PathFlags apis = PathFlags.None;

                                if (!PolicyTypeTable.TryGetPathFlags(
                                        pluginData, PolicyTypeTable.Apis, ref apis))
                                {
                                    // The default path flags apply only when this plugin has no
                                    // setting of its own for the category.
                                    apis = PolicyTypeTable.GetDefaultPathFlags(
                                        PolicyTypeTable.Apis);
                                }

                                PathFlags uris = PathFlags.None;

                                if (!PolicyTypeTable.TryGetPathFlags(
                                        pluginData, PolicyTypeTable.Uris, ref uris))
                                {
                                    uris = PolicyTypeTable.GetDefaultPathFlags(
                                        PolicyTypeTable.Uris);
                                }

                                PathFlags paths = PathFlags.None;

                                if (!PolicyTypeTable.TryGetPathFlags(
                                        pluginData, PolicyTypeTable.Paths, ref paths))
                                {
                                    paths = PolicyTypeTable.GetDefaultPathFlags(
                                        PolicyTypeTable.Paths);
                                }

                                PathFlags assemblies = PathFlags.None;

                                if (!PolicyTypeTable.TryGetPathFlags(
                                        pluginData, PolicyTypeTable.Assemblies, ref assemblies))
                                {
                                    assemblies = PolicyTypeTable.GetDefaultPathFlags(
                                        PolicyTypeTable.Assemblies);
                                }

                                PathFlags directory = PathFlags.None;

                                if (!PolicyTypeTable.TryGetPathFlags(
                                        pluginData, PolicyTypeTable.Directory, ref directory))
                                {
                                    directory = PolicyTypeTable.GetDefaultPathFlags(
                                        PolicyTypeTable.Directory);
                                }

                                PathFlags namespaces = PathFlags.None;

                                if (!PolicyTypeTable.TryGetPathFlags(
                                        pluginData, PolicyTypeTable.Namespaces, ref namespaces))
                                {
                                    namespaces = PolicyTypeTable.GetDefaultPathFlags(
                                        PolicyTypeTable.Namespaces);
                                }

                                PathFlags methods = PathFlags.None;

                                if (!PolicyTypeTable.TryGetPathFlags(
                                        pluginData, PolicyTypeTable.Methods, ref methods))
                                {
                                    methods = PolicyTypeTable.GetDefaultPathFlags(
                                        PolicyTypeTable.Methods);
                                }

                                // Seven key and value pairs in the shared category order, with
                                // PathFlags values.
                                result = MantleFourth.MakeList(new object[] {
                                    HarpyPlugin.APIsName, apis,
                                    HarpyPlugin.URIsName, uris,
                                    HarpyPlugin.PathsName, paths,
                                    HarpyPlugin.AssembliesName, assemblies,
                                    HarpyPlugin.DirectoryName, directory,
                                    HarpyPlugin.NamespacesName, namespaces,
                                    HarpyPlugin.MethodsName, methods });
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.NoFailName:
                        {
                            if (arguments.Count == 2)
                            {
                                // Reports, for each category, the boolean IsEnabled returns for
                                // this plugin. It uses the two-argument form, while the lock case
                                // below uses a four-argument form of the same method.
                                IPluginData pluginData = this.Plugin;

                                // These values are computed while the list is built, in the order
                                // the keys appear.
                                result = MantleFourth.MakeList(new object[] {
                                    HarpyPlugin.APIsName, PolicyTypeTable.IsEnabled(
                                        pluginData, PolicyTypeTable.Apis),
                                    HarpyPlugin.URIsName, PolicyTypeTable.IsEnabled(
                                        pluginData, PolicyTypeTable.Uris),
                                    HarpyPlugin.PathsName, PolicyTypeTable.IsEnabled(
                                        pluginData, PolicyTypeTable.Paths),
                                    HarpyPlugin.AssembliesName, PolicyTypeTable.IsEnabled(
                                        pluginData, PolicyTypeTable.Assemblies),
                                    HarpyPlugin.DirectoryName, PolicyTypeTable.IsEnabled(
                                        pluginData, PolicyTypeTable.Directory),
                                    HarpyPlugin.NamespacesName, PolicyTypeTable.IsEnabled(
                                        pluginData, PolicyTypeTable.Namespaces),
                                    HarpyPlugin.MethodsName, PolicyTypeTable.IsEnabled(
                                        pluginData, PolicyTypeTable.Methods) });
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.SecureName:
                        {
                            if (arguments.Count == 2)
                            {
                                // Activation goes through the registry found for this command's
                                // plugin. With no registry the case fails with the
                                // activation-specific message.
                                ILicenseRegistry registry = LicenseRegistries.Find(
                                    this.Plugin);

                                if (registry != null)
                                {
                                    // Name and version start as StringHolder.Text and stay that
                                    // way if no license source is found for the registry, so
                                    // activation still runs without a source.
                                    string name = StringHolder.Text;
                                    string version = StringHolder.Text;

                                    // The source is looked up from the registry, not from the
                                    // plugin.
                                    ILicenseSource source = LicenseSources.Find(registry);

                                    if (source != null)
                                    {
                                        // Both values come from the same source object, so name
                                        // and version always belong together.
                                        name = source.GetName();
                                        version = source.GetVersion();
                                    }

                                    // A null timeout type is passed on, and whatever GetTimeout
                                    // returns is handed to Activate as the timeout.
                                    TimeoutType? timeoutType = null;

                                    // The caller's client data goes through
                                    // YieldTracker.ToAnyClientData before use. The phase is
                                    // ConfigurationPhase.Manual and both trailing flags are false.
                                    // The registry's code and result become the command's.
                                    code = registry.Activate(
                                        interpreter,
                                        YieldTracker.ToAnyClientData(clientData, false),
                                        ConfigurationPhase.Manual, name, version,
                                        AppDomainResolver.GetTimeout(interpreter, timeoutType),
                                        false, false, ref result);
                                }
                                else
                                {
                                    result = HarpyPlugin.NoActivationRegistryError;
                                    code = ReturnCode.Error;
                                }
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.NoIgnoreName:
                        {
                            if (arguments.Count == 2)
                            {
                                // For each category, reports whether the callback the table holds
                                // is the same object as RenewCallbackHolder.RenewCallback.
                                // ReferenceEquals compares identity, so a separate delegate
                                // instance that wraps the same method still reports false, and two
                                // nulls report true.
                                result = MantleFourth.MakeList(new object[] {
                                    HarpyPlugin.APIsName, Object.ReferenceEquals(
                                        PolicyTypeTable.GetCallback(PolicyTypeTable.Apis),
                                        RenewCallbackHolder.RenewCallback),
                                    HarpyPlugin.URIsName, Object.ReferenceEquals(
                                        PolicyTypeTable.GetCallback(PolicyTypeTable.Uris),
                                        RenewCallbackHolder.RenewCallback),
                                    HarpyPlugin.PathsName, Object.ReferenceEquals(
                                        PolicyTypeTable.GetCallback(PolicyTypeTable.Paths),
                                        RenewCallbackHolder.RenewCallback),
                                    HarpyPlugin.AssembliesName, Object.ReferenceEquals(
                                        PolicyTypeTable.GetCallback(PolicyTypeTable.Assemblies),
                                        RenewCallbackHolder.RenewCallback),
                                    HarpyPlugin.DirectoryName, Object.ReferenceEquals(
                                        PolicyTypeTable.GetCallback(PolicyTypeTable.Directory),
                                        RenewCallbackHolder.RenewCallback),
                                    HarpyPlugin.NamespacesName, Object.ReferenceEquals(
                                        PolicyTypeTable.GetCallback(PolicyTypeTable.Namespaces),
                                        RenewCallbackHolder.RenewCallback),
                                    HarpyPlugin.MethodsName, Object.ReferenceEquals(
                                        PolicyTypeTable.GetCallback(PolicyTypeTable.Methods),
                                        RenewCallbackHolder.RenewCallback) });
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.MustCheckName:
                        {
                            if (arguments.Count == 2)
                            {
                                // Lists the registry's handles for this command's plugin.
                                ILicenseRegistry registry = LicenseRegistries.Find(
                                    this.Plugin);

                                if (registry != null)
                                {
                                    // A null sequence is reported as an error, while a non-null
                                    // empty one gives an empty list.
                                    IEnumerable<ulong> handles = registry.Handles;

                                    if (handles != null)
                                    {
                                        // Each ulong handle is turned into a string before
                                        // conversion to the result.
                                        result = InstanceHolder245.ToResult(
                                            InputFilter.ToStringList(handles));
                                    }
                                    else
                                    {
                                        // This error differs from the no-registry error below, so
                                        // a caller can tell which lookup failed.
                                        result = HarpyPlugin.NoHandlesError;
                                        code = ReturnCode.Error;
                                    }
                                }
                                else
                                {
                                    // Same message the disable case uses when no registry is
                                    // found.
                                    result = HarpyPlugin.NoRegistryError;
                                    code = ReturnCode.Error;
                                }
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.NoMustCheckName:
                        {
                            if (arguments.Count == 2)
                            {
                                // Reads script flags for each category with the same lookup,
                                // fallback and key order as the other flag listings.
                                IPluginData pluginData = this.Plugin;

                                ScriptFlags apis = ScriptFlags.None;

                                if (!PolicyTypeTable.TryGetScriptFlags(
                                        pluginData, PolicyTypeTable.Apis, ref apis))
                                {
                                    // The default script flags are used only when the plugin has
                                    // none for the category.
                                    apis = PolicyTypeTable.GetDefaultScriptFlags(
                                        PolicyTypeTable.Apis);
                                }

                                ScriptFlags uris = ScriptFlags.None;

                                if (!PolicyTypeTable.TryGetScriptFlags(
                                        pluginData, PolicyTypeTable.Uris, ref uris))
                                {
                                    uris = PolicyTypeTable.GetDefaultScriptFlags(
                                        PolicyTypeTable.Uris);
                                }

                                ScriptFlags paths = ScriptFlags.None;

                                if (!PolicyTypeTable.TryGetScriptFlags(
                                        pluginData, PolicyTypeTable.Paths, ref paths))
                                {
                                    paths = PolicyTypeTable.GetDefaultScriptFlags(
                                        PolicyTypeTable.Paths);
                                }

                                ScriptFlags assemblies = ScriptFlags.None;

                                if (!PolicyTypeTable.TryGetScriptFlags(
                                        pluginData, PolicyTypeTable.Assemblies, ref assemblies))
                                {
                                    assemblies = PolicyTypeTable.GetDefaultScriptFlags(
                                        PolicyTypeTable.Assemblies);
                                }

                                ScriptFlags directory = ScriptFlags.None;

                                if (!PolicyTypeTable.TryGetScriptFlags(
                                        pluginData, PolicyTypeTable.Directory, ref directory))
                                {
                                    directory = PolicyTypeTable.GetDefaultScriptFlags(
                                        PolicyTypeTable.Directory);
                                }

                                ScriptFlags namespaces = ScriptFlags.None;

                                if (!PolicyTypeTable.TryGetScriptFlags(
                                        pluginData, PolicyTypeTable.Namespaces, ref namespaces))
                                {
                                    namespaces = PolicyTypeTable.GetDefaultScriptFlags(
                                        PolicyTypeTable.Namespaces);
                                }

                                ScriptFlags methods = ScriptFlags.None;

                                if (!PolicyTypeTable.TryGetScriptFlags(
                                        pluginData, PolicyTypeTable.Methods, ref methods))
                                {
                                    methods = PolicyTypeTable.GetDefaultScriptFlags(
                                        PolicyTypeTable.Methods);
                                }

                                result = MantleFourth.MakeList(new object[] {
                                    HarpyPlugin.APIsName, apis,
                                    HarpyPlugin.URIsName, uris,
                                    HarpyPlugin.PathsName, paths,
                                    HarpyPlugin.AssembliesName, assemblies,
                                    HarpyPlugin.DirectoryName, directory,
                                    HarpyPlugin.NamespacesName, namespaces,
                                    HarpyPlugin.MethodsName, methods });
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.LockName:
                        {
                            if (arguments.Count == 2 || arguments.Count == 3)
                            {
                                // Defaults to false. When a third element is given, it must parse
                                // as a boolean, for example false, to be accepted.
                                bool force = false;

                                if (arguments.Count == 3)
                                {
                                    code = SignalTenth.GetBoolean(
                                        arguments[2], ValueFlags.AnyBoolean,
                                        interpreter.CultureInfo, ref force,
                                        ref result);
                                }

                                // A bad boolean ends the case here, before any policy table is
                                // queried.
                                if (code != ReturnCode.Ok) /* force */
                                {
                                    break;
                                }

                                // The same plugin data is used for all seven queries below.
                                IPluginData pluginData = this.Plugin;

                                // Calls the four-argument IsEnabled with true and force for each
                                // category. The keys match the other listings in number and order.
                                result = MantleFourth.MakeList(new object[] {
                                    HarpyPlugin.APIsName, PolicyTypeTable.IsEnabled(
                                        pluginData, PolicyTypeTable.Apis, true, force),
                                    HarpyPlugin.URIsName, PolicyTypeTable.IsEnabled(
                                        pluginData, PolicyTypeTable.Uris, true, force),
                                    HarpyPlugin.PathsName, PolicyTypeTable.IsEnabled(
                                        pluginData, PolicyTypeTable.Paths, true, force),
                                    HarpyPlugin.AssembliesName, PolicyTypeTable.IsEnabled(
                                        pluginData, PolicyTypeTable.Assemblies, true, force),
                                    HarpyPlugin.DirectoryName, PolicyTypeTable.IsEnabled(
                                        pluginData, PolicyTypeTable.Directory, true, force),
                                    HarpyPlugin.NamespacesName, PolicyTypeTable.IsEnabled(
                                        pluginData, PolicyTypeTable.Namespaces, true, force),
                                    HarpyPlugin.MethodsName, PolicyTypeTable.IsEnabled(
                                        pluginData, PolicyTypeTable.Methods, true, force) });
                            }
                            else
                            {
                                // Uses the force-specific syntax format because this subcommand
                                // takes one optional boolean.
                                result = String.Format(
                                    HarpyPlugin.ForceSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.UnlockName:
                        {
                            if (arguments.Count == 2)
                            {
                                // All entries from LicenseLocks.GetAll are converted to a result.
                                // Nothing is locked or unlocked here.
                                result = InstanceHolder366.ToResult(
                                    LicenseLocks.GetAll());
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.ShowName:
                        {
                            if (arguments.Count == 2)
                            {
                                // The located assembly is compared with AssemblyHolder.Assembly
                                // using the == operator. Name and location are reported only when
                                // the two match. Otherwise the case returns a mismatch error.
                                Assembly assembly = AssemblyLocator.GetAssembly();

                                if (assembly == AssemblyHolder.Assembly)
                                {
                                    // Two-element list: the name from LanternSecond.GetName, then
                                    // the location from HingeThird.GetLocation.
                                    result = TokenFifth.MakeList(new string[] {
                                        LanternSecond.GetName(assembly),
                                        HingeThird.GetLocation(assembly) });
                                }
                                else
                                {
                                    // Neither name nor location is reported when the assemblies
                                    // differ.
                                    result = HarpyPlugin.AssemblyMismatchError;
                                    code = ReturnCode.Error;
                                }
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.ClearName:
                        {
                            if (arguments.Count == 2)
                            {
                                // All LicenseCache entries are reported. Nothing is removed here.
                                result = InstanceHolder366.ToResult(
                                    LicenseCache.GetEntries());
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.ExcludeName:
                        {
                            if (arguments.Count == 2)
                            {
                                // Same null timeout type the secure case passes, so both cases see
                                // the same timeout.
                                TimeoutType? timeoutType = null;

                                int? timeout = AppDomainResolver.GetTimeout(
                                    interpreter, timeoutType);

                                // When GetTimeout has no value, result becomes null while code
                                // stays Ok. An empty result here means no timeout, not a failure.
                                result = timeout.HasValue ?
                                    InstanceHolder268.ToResult(timeout.Value) : null;
                            }
                            else
                            {
                                result = String.Format(
                                    HarpyPlugin.SubCommandSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    case HarpyPlugin.NoExcludeName:
                        {
                            // With two elements, ShowUris produces the result. With three, the
                            // extra element is parsed as UriType flags and CheckUri checks against
                            // them.
                            if (arguments.Count == 2 || arguments.Count == 3)
                            {
                                if (arguments.Count == 3)
                                {
                                    // None is the starting value, and its text goes to the parser
                                    // along with the argument.
                                    UriType uriType = UriType.None;

                                    object localResult = HingeEighth.TryParseFlags(
                                        interpreter, typeof(UriType),
                                        uriType.ToString(), arguments[2],
                                        interpreter.CultureInfo, true, true, true, ref result);

                                    // Any return that is not a UriType, including null, counts as
                                    // failure, and the parser's message is kept.
                                    if (localResult is UriType)
                                    {
                                        uriType = (UriType)localResult;
                                    }
                                    else
                                    {
                                        code = ReturnCode.Error;
                                    }

                                    // This break sits inside the nested if, but it still leaves
                                    // the switch case, so CheckUri is skipped after a bad parse.
                                    if (code != ReturnCode.Ok) /* uriType */
                                    {
                                        break;
                                    }

                                    // Uses this command's plugin, the interpreter's culture and
                                    // the parsed flags. Its code and result are returned as they
                                    // are.
                                    code = AppDomainResolver.CheckUri(
                                        interpreter, this.Plugin,
                                        interpreter.CultureInfo, uriType,
                                        ref result);
                                }
                                else
                                {
                                    // Without an argument, only ShowUris' code and result are
                                    // returned, and no plugin is involved.
                                    code = AppDomainResolver.ShowUris(ref result);
                                }
                            }
                            else
                            {
                                // Uses the URI-specific syntax format because this subcommand
                                // takes one optional type argument.
                                result = String.Format(
                                    HarpyPlugin.UriSyntaxFormat,
                                    this.Name, subCommand);

                                code = ReturnCode.Error;
                            }
                            break;
                        }
                    default:
                        {
                            // A name that matches no case gets a bad-subcommand message from
                            // OutboxQueue.BadSubCommand. The message is built for this command and
                            // the unmatched name, with the remaining arguments passed as null or
                            // holder text.
                            result = OutboxQueue.BadSubCommand(
                                interpreter, null, null, subCommand, this,
                                null, StringHolder.Text);

                            code = ReturnCode.Error;
                            break;
                        }
                }
            }

            // Runs for every outcome that reaches this point: results from the dispatch helper,
            // results and errors from the switch, and null results. The early argument and license
            // failures return before this and are never traced.
            TraceRunner.Trace(interpreter, this.Plugin, result);

            // The helper's code when it failed or handled the call, otherwise whatever the
            // matching case left, which is Ok unless that case set an error or took a helper's
            // code.
            return code;
        }
        #endregion
    }
    #endregion
}
