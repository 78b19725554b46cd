/*
 * Declares configuration for a licensing SDK wrapper. TraceWriter2 holds compile-time constants:
 * flag sets for creating, initializing and running an Eagle interpreter, variable names, package
 * and command strings, and reflection type and member names with their binding flags. It also
 * holds static state that all callers share. A set of small holder classes each exposes static
 * fields that start as null. The only code that runs is the static constructor of
 * DefaultArguments. The readonly fields of TraceWriter2 have no initializer, so only a static
 * constructor of that class can set them.
 */
namespace App.Licensing
{
  using System;
  using System.Collections.Generic;
  using System.Reflection;
  using System.Text;
  using Eagle._Attributes;
  using Eagle._Components.Public;
  using Eagle._Containers.Public;
  using Eagle._Interfaces.Public;
  
  [ObjectId("18b3548d-98b2-4c1b-b36a-c0d0fb64bd2e")]
  internal static partial class TraceWriter2 {
    /// <summary>
    /// Each flag constant casts a raw number to its enum, so editing one number changes every bit
    /// in that set at once.
    /// </summary>
    private const CreateFlags DefaultCreateFlags = (CreateFlags)(63155999036843068UL);
    
    private const CreateFlags AlternateCreateFlags = (CreateFlags)(503946499768885308UL);
    
    private const CreateFlags DisableCreateFlags = (CreateFlags)(67108864UL);
    
    /// <summary>
    /// Equals DefaultCreateFlags plus DisableCreateFlags: 63155999036843068 + 67108864 =
    /// 63155999103951932. If either source value changes, this one must be recomputed.
    /// </summary>
    private const CreateFlags DefaultCreateFlagsWithDisable = (CreateFlags)(63155999103951932UL);
    
    /// <summary>
    /// Same pairing for the alternate set: 503946499768885308 + 67108864 = 503946499835994172.
    /// </summary>
    private const CreateFlags AlternateCreateFlagsWithDisable = (CreateFlags)(503946499835994172UL);
    
    private const HostCreateFlags DefaultHostCreateFlags = (HostCreateFlags)(72066390131195904UL);
    
    private const InitializeFlags DefaultInitializeFlags = (InitializeFlags)(317415263043584UL);
    
    private const InitializeFlags AlternateInitializeFlags = (InitializeFlags)(335007451389952UL);
    
    private const InterpreterFlags DefaultInterpreterFlags = (InterpreterFlags)(3626312898511094280UL);
    
    private const ScriptFlags DefaultScriptFlags = (ScriptFlags)(1048578UL);
    
    private const PluginFlags DefaultPluginFlags = (PluginFlags)(1275433488220160UL);
    
    private const CacheFlags DefaultCacheFlags = (CacheFlags)(212994UL);
    
    private const DisableFlags DefaultDisableFlags = (DisableFlags)(8448);
    
    private const TrustFlags DefaultTrustFlags = (TrustFlags)(24);
    
    private const int DefaultRetries = 40;
    
    private const int DefaultRetryWait = 50;
    
    /// <summary>
    /// Command and package names are stored with their exact spelling, including the leading "::"
    /// on command names.
    /// </summary>
    private const string LoadCommandName = "::load";
    
    private const string CorePackageName = "Licensing.Core";
    
    private const string CorePackageVersion = "1.0";
    
    private const string IfNeededSubCommand = "ifneeded";
    
    private const string PublicKeyTokenOption = "-publickeytoken";
    
    private const string AnyThreadOption = "-anythread";
    
    private const string LockedFlag = "+Locked";
    
    /// <summary>
    /// Takes two arguments. For example, formatting it with "package" and CorePackageName gives
    /// "package require Licensing.Core;".
    /// </summary>
    private const string RequireFormat = "{0} require {1};";
    
    private const string IdName = "Id";
    
    private const string EntityNameName = "EntityName";
    
    private const string CertificateCommandName = "::certificate";
    
    private const string MetadataName = "metadata";
    
    /// <summary>
    /// Variable names are kept as constants so every lookup uses one spelling. All of them except
    /// OverrideCertificateVariable start with "Harpy", so a search on that prefix will miss it.
    /// </summary>
    private const string ForceOfflineModeVariable = "HarpyForceOfflineMode";
    
    private const string AllowAnyThreadVariable = "HarpyAllowAnyThread";
    
    private const string BinaryPathVariable = "HarpyBinaryPath";
    
    private const string MaximumRetriesVariable = "HarpyMaximumRetries";
    
    /// <summary>
    /// This is the only public constant in the class, so code outside TraceWriter2 can refer to it.
    /// Every other constant is private.
    /// </summary>
    public const string SkipAuthorizationOption = "skipAuthorization";
    
    private const string ConcatFormat = "{0}{1}";
    
    private const string RetryCreationVariable = "HarpyRetryCreation";
    
    private const string OverrideCertificateVariable = "Override_Harpy_Certificate";
    
    private const string NoAutoAcquireVariable = "HarpyNoAutoAcquire";
    
    private const string NoIsolatedVariable = "HarpyNoIsolated";
    
    private const string NoProbePluginsVariable = "HarpyNoProbePlugins";
    
    private const string WellKnownPluginsVariable = "HarpyWellKnownPlugins";
    
    private const string NoDisableCreationVariable = "HarpyNoDisableCreation";
    
    private const string NoTrustedHashesVariable = "HarpyNoTrustedHashes";
    
    private const string EvaluateWithConsoleVariable = "HarpyEvaluateWithConsole";
    
    private const string VerifyWithConsoleVariable = "HarpyVerifyWithConsole";
    
    private const string UnderscoreFormat = "{0}_{1}";
    
    private const bool DefaultEnabled = true;
    
    private const string IsolatedName = "Isolated";
    
    private const string NoIsolatedName = "NoIsolated";
    
    private const string UseAnyPackageName = "UseAnyPackage";
    
    /// <summary>
    /// The same token appears literally inside AssemblyPattern, so the two strings must be changed
    /// together to keep naming the same key.
    /// </summary>
    private const string PublicKeyToken = "8bf43b4749e46a0b";
    
    private const string AssemblyPattern = "*, Harpy*, *, PublicKeyToken=8bf43b4749e46a0b";
    
    /// <summary>
    /// These are fully qualified names held as strings. Renaming the target type or member breaks
    /// the lookup only at run time, not at compile time.
    /// </summary>
    private const string LicenseManagerTypeName = "Licensing.Components.Public.LicenseManager";
    
    private const string RenewCallbackTypeName = "Licensing.Components.Public.Delegates.RenewCallback";
    
    private const string AboutCertificateMethodName = "AboutCertificate";
    
    private const string GetCertificateMethodName = "GetCertificate";
    
    private const string RenewCertificateMethodName = "RenewCertificate";
    
    private const string VerifyCertificateMethodName = "VerifyCertificate";
    
    private const string MatchCertificateFlagsMethodName = "MatchCertificateFlags";
    
    private const string EvaluateFileMethodName = "EvaluateFile";
    
    /// <summary>
    /// Every set requires public instance members, so static or non-public members are not found.
    /// The sets used for member invocation add InvokeMethod, while the two type-level sets for the
    /// license manager and the renew callback leave it out.
    /// </summary>
    private const BindingFlags LicenseManagerBindingFlags = (BindingFlags.Public | BindingFlags.Instance);
    
    private const BindingFlags AboutCertificateBindingFlags = (BindingFlags.InvokeMethod | (BindingFlags.Public | BindingFlags.Instance));
    
    private const BindingFlags GetCertificateBindingFlags = (BindingFlags.InvokeMethod | (BindingFlags.Public | BindingFlags.Instance));
    
    private const BindingFlags RenewCallbackBindingFlags = (BindingFlags.Public | BindingFlags.Instance);
    
    private const BindingFlags RenewCertificateBindingFlags = (BindingFlags.InvokeMethod | (BindingFlags.Public | BindingFlags.Instance));
    
    private const BindingFlags VerifyCertificateBindingFlags = (BindingFlags.InvokeMethod | (BindingFlags.Public | BindingFlags.Instance));
    
    private const BindingFlags MatchCertificateFlagsBindingFlags = (BindingFlags.InvokeMethod | (BindingFlags.Public | BindingFlags.Instance));
    
    private const ObjectOptionType DefaultObjectOptionType = (ObjectOptionType)(1048576UL);
    
    private const ObjectFlags DefaultObjectFlags = (ObjectFlags)(288230377527443456UL);
    
    private const string PluginCertificateName = "pluginCertificate";
    
    private const string KindName = "Kind";
    
    private const string CertificateName = "Certificate";
    
    private const InterpreterType DefaultInterpreterType = (InterpreterType)(130);
    
    private const string ForceEnableTraceName = "ForceEnableTrace";

    private const string ForceEnableTraceLogFileName = "ForceEnableTraceLogFile";
    
    /// <summary>
    /// Takes three placeholders. For example, the arguments "A", "B" and ".log" give
    /// "HarpyLicensingSdk_A_B.log".
    /// </summary>
    private const string TraceLogFileNameFormat = "HarpyLicensingSdk_{0}_{1}{2}";
    
    private const string TraceLogFileNameName = "TraceLogFileName";
    
    private const string TraceLogNameName = "TraceLogName";
    
    /// <summary>
    /// These static readonly fields have no initializer, so they hold null (or the type's default)
    /// until a static constructor of TraceWriter2 assigns them. After that they cannot be
    /// reassigned.
    /// </summary>
    private static readonly Assembly ThisAssembly;
    
    private static readonly AssemblyName ThisAssemblyName;
    
    private static readonly Random RandomGenerator;
    
    private static readonly string DefaultName;
    
    private static readonly string DefaultPath;
    
    private static readonly string[] DefaultNames;
    
    private static readonly string[] DefaultPaths;
    
    private static readonly string AssemblyLocation;
    
    private static readonly string AssemblyDirectory;
    
    private static readonly Version AssemblyVersion;

    private static readonly byte[] PublicKeyTokenBytes;
    
    private static readonly object SyncRoot;
    
    /// <summary>
    /// These mutable counters are static, so a single copy is shared across the whole application
    /// domain. As plain ints they carry no synchronization of their own.
    /// </summary>
    private static int CreateCount;
    
    private static int FailureCount;
    
    /// <summary>
    /// Null means no value has been recorded yet. HasValue tells that state apart from a recorded
    /// value of 0.
    /// </summary>
    private static ulong? LastCreateTicks;
    
    private static ulong? LastRenewTicks;
    
    private static ulong? LastVerifyTicks;
    
    private static int CreateLevels;
    
    private static int VerifyLevels;
    
    [ObjectId("4aa7e242-effc-439b-904c-c9a13d76ea18")]
    private static class DefaultArguments {
      /// <summary>
      /// Assigned once by the static constructor below. The readonly modifier fixes only the
      /// reference, not the list's contents.
      /// </summary>
      public static readonly StringList Arguments;
      
      /// <summary>
      /// Runs once, before the first access to Arguments, as any static constructor does. It sizes
      /// an array from one resource value, fills one slot whose index comes from another resource
      /// value, and passes the array to InstanceHolder426.CreateStringList.
      /// </summary>
      static DefaultArguments() {
        string[] d;
        d = ArrayFactory.CreateStringArray(BasicResourceStore.GetInt32(59592));
        d[BasicResourceStore.GetInt32(59596)] = BasicResourceIndex.GetString(42233);
        Arguments = InstanceHolder426.CreateStringList(d);
      }
    }
  }
  
  /// <summary>
  /// Each holder below is a sealed class that exposes one or two static fields. The fields start as
  /// null, either explicitly through default or implicitly with no initializer, so readers must
  /// handle null until other code assigns a value.
  /// </summary>
  internal sealed class HandleTableHolder {
    /// <summary>
    /// Keyed by a long id. There is no initializer, so the table is null rather than empty.
    /// </summary>
    internal static Dictionary<long, SandboxHandle> BhByIdTable;
  }
  
  /// <summary>
  /// The field is a plain null object reference. The class name does not cause any instance to be
  /// created.
  /// </summary>
  internal sealed class EmptyObjects {
    internal static object Value = default(object);
  }
  
  internal sealed class StringBuilderHolder {
    /// <summary>
    /// One StringBuilder is shared by every user of this field. Text left behind by one user is
    /// still there for the next unless it is cleared.
    /// </summary>
    internal static StringBuilder SharedStringBuilder = default(StringBuilder);
  }
  
  internal sealed class UriFlagHolder {
    internal static UriDictionary<bool> UriFlagMap;
  }
  
  internal sealed class ByteBufferHolder {
    internal static ByteList ByteBuffer;
  }
  
  internal sealed class ClientDataHolder {
    internal static IClientData ClientDataProvider = default(IClientData);
  }
  
  internal sealed class KeyMetadataHolder {
    internal static IKeyMetadata CgHandler = default(IKeyMetadata);
  }
  
  /// <summary>
  /// Holds two independent fields, and assigning one does not affect the other.
  /// </summary>
  internal sealed class StringListHolder {
    internal static Dictionary<string, StringList> StringListsByName = default(Dictionary<string, StringList>);
    
    internal static StringList Strings = default(StringList);
  }
  
  internal sealed class RuleSetHolder {
    internal static IRuleSet RuleSetProvider = default(IRuleSet);
  }
  
  internal sealed class PolicyContextHolder {
    internal static IPolicyContext PolicyContextProvider;
  }
  
  internal sealed class TypeHolder {
    internal static Type CachedType;
  }
  
  internal sealed class ObjectTableHolder {
    internal static Dictionary<ulong, object> ObjectsById;
  }
  
  internal sealed class KeyFileTableHolder {
    internal static Dictionary<string, IKeyFile> CiByName = default(Dictionary<string, IKeyFile>);
  }
  
  /// <summary>
  /// Whatever the class name suggests, the field can hold a Uri with any scheme, or null.
  /// </summary>
  internal sealed class UriSchemeHttp {
    internal static Uri ServiceUri = default(Uri);
  }
  
  /// <summary>
  /// Whatever the class name suggests, the field starts as null, not as an empty dictionary.
  /// </summary>
  internal sealed class EmptyStringDictionary {
    internal static StringDictionary StringSettings = default(StringDictionary);
  }
  
  internal sealed class StringNameListHolder {
    internal static IList<string> StringNameList = default(IList<string>);
  }
  
  internal sealed class PluginDataSelectorHolder {
    internal static PluginDataSelector BgHandler = default(PluginDataSelector);
  }
  
  /// <summary>
  /// Follows the same pattern as the other holders: a static field that stays null until it is
  /// assigned.
  /// </summary>
  internal sealed class ObjectSettingsHolder {
    internal static ObjectDictionary ObjectSettings = default(ObjectDictionary);
  }
}
