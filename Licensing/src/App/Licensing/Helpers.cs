using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Licensing.Components.Private;

namespace App.Licensing
{
    /// <summary>
    /// Helpers that the add-on calls under short or numbered names. Each does the plain work that
    /// its callers show.
    /// </summary>
    internal static class InstanceHolder424
    {
        /// <summary>
        /// A new identifier for a new object.
        /// </summary>
        internal static Guid kcv(Identifier identifier)
        {
            return Guid.NewGuid();
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal static class InstanceHolder201
    {
        /// <summary>
        /// The text of a key ring: its name, else its kind.
        /// </summary>
        internal static string iln(KeyRing keyRing)
        {
            return (keyRing.Name != null) ? keyRing.Name : keyRing.Kind.ToString();
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal static class Data
    {
        internal static string GetTypeName(object value)
        {
            return value.GetType().FullName;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal static class FlagConverter
    {
        /// <summary>
        /// Key bytes as hexadecimal digits, two a byte.
        /// </summary>
        internal static string ToHexadecimalString(byte[] bytes, bool upperCase)
        {
            if (bytes == null)
                return null;

            StringBuilder builder = new StringBuilder(bytes.Length * 2);

            foreach (byte value in bytes)
                builder.Append(value.ToString(upperCase ? "X2" : "x2", CultureInfo.InvariantCulture));

            return builder.ToString();
        }

        internal static string BytesToString(byte[] bytes, bool upperCase) { return ToHexadecimalString(bytes, upperCase); }
        internal static string HashToString(byte[] bytes) { return ToHexadecimalString(bytes, false); }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Reads hexadecimal digits, two a byte.
        /// </summary>
        internal static ReturnCode ParseHexadecimal(string text, ref byte[] bytes, ref Result error)
        {
            if ((text == null) || ((text.Length % 2) != 0))
            {
                error = "expected an even number of hexadecimal digits";
                return ReturnCode.Error;
            }

            byte[] localBytes = new byte[text.Length / 2];

            for (int index = 0; index < localBytes.Length; index++)
            {
                if (!Byte.TryParse(text.Substring(index * 2, 2), NumberStyles.HexNumber,
                        CultureInfo.InvariantCulture, out localBytes[index]))
                {
                    error = String.Format("invalid hexadecimal digits \"{0}\"", text.Substring(index * 2, 2));
                    return ReturnCode.Error;
                }
            }

            bytes = localBytes;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Reads bytes given as base64 text (a licence certificate).
        /// </summary>
        internal static ReturnCode GetBytes(string text, ref byte[] bytes, ref Result error)
        {
            return WebOps.DecodeBase64(null, null, text, null, false, ref bytes, ref error) ?
                ReturnCode.Ok : ReturnCode.Error;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// A value for a trace: bytes as hexadecimal digits, a list of values as a list, any
        /// other value as its text.
        /// </summary>
        internal static string Format(object value, bool wrap)
        {
            byte[] bytes = value as byte[];
            System.Collections.IEnumerable values = value as System.Collections.IEnumerable;
            string text;

            if (bytes != null)
                text = ToHexadecimalString(bytes, false);
            else if ((values != null) && !(value is string))
            {
                StringList list = new StringList();

                foreach (object item in values)
                    list.Add(Format(item, false));

                text = list.ToString();
            }
            else
                text = (value != null) ? value.ToString() : null;

            return wrap ? FormatOps.WrapOrNull(text) : text;
        }

        internal static string Format(object value) { return Format(value, false); }
        internal static string FormatValue(object value) { return Format(value, true); }

        internal static string FormatInterpreter(Interpreter interpreter, bool unused1, bool unused2)
        {
            return (interpreter != null) ? String.Format("interpreter#{0}", interpreter.GetHashCode()) : "<null>";
        }

        /// <summary>
        /// The licence object of the interpreter, for a trace.
        /// </summary>
        internal static string LicensingFlags(Interpreter interpreter, bool unused1, bool unused2)
        {
            return FormatOps.WrapOrNull(ClientContextFactory.Find(interpreter));
        }

        ///////////////////////////////////////////////////////////////////////

        internal static Encoding GetDefault() { return Encoding.UTF8; }
        internal static string GetFullPath(string path) { return System.IO.Path.GetFullPath(path); }
        internal static string GetFileName(string path) { return GetFullPath(path); }

        internal static bool ReadBytes(Interpreter interpreter, Encoding encoding, string fileName, int? level,
            bool locked, ref byte[] bytes, ref Result error)
        {
            try
            {
                bytes = System.IO.File.ReadAllBytes(fileName);
                return true;
            }
            catch (Exception e)
            {
                error = e;
                return false;
            }
        }

        internal static bool ReadFile(Interpreter interpreter, Encoding encoding, string fileName, int? timeout,
            bool locked, ref byte[] bytes, ref Result error)
        {
            return ReadBytes(interpreter, encoding, fileName, timeout, locked, ref bytes, ref error);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal static class PluginLookupRunner
    {
        /// <summary>
        /// The keys of the loaded assemblies named: the public key each is strong-named with.
        /// </summary>
        internal static ReturnCode GetEntityTuples(
            object unused1, PolicyType policyType, bool unused2, IEnumerable<string> names,
            IEnumerable<string> alternateNames, object unused3, object unused4, bool unused5,
            Interpreter interpreter, global::Licensing.Components.Public.EntityType entityType, bool unused6,
            bool unused7, bool unused8, bool unused9, bool unused10, ref IEnumerable<IKeyFile> keyFiles,
            ref Result error)
        {
            List<IKeyFile> list = new List<IKeyFile>();
            List<string> allNames = new List<string>(names);

            allNames.AddRange(alternateNames);

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                AssemblyName name = assembly.GetName();

                if (!allNames.Contains(name.Name))
                    continue;

                byte[] publicKey = name.GetPublicKey();

                if ((publicKey == null) || (publicKey.Length == 0))
                    continue; /* not strong-named: no key */

                KeyPair keyPair = new KeyPair();

                keyPair.SetPublicKey(publicKey);
                keyPair.SetKeyOwner(name.Name);
                list.Add(keyPair);
            }

            keyFiles = list;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The keys whose public key is the one given, or null when none is.
        /// </summary>
        internal static IEnumerable<IKeyFile> CheckEntityTuples(
            IEnumerable<IKeyFile> keyFiles, byte[] publicKey, bool unused, ref Result error)
        {
            List<IKeyFile> list = new List<IKeyFile>(dce(keyFiles, publicKey, false, ref error));

            return (list.Count > 0) ? list : null;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The key files whose public key equals the one given. Its callers read their switch (the
        /// third argument) from the hidden resource store, so in this build they stop before calling
        /// this; what the switch changes is not known, and it is not used here.
        /// </summary>
        internal static IEnumerable<IKeyFile> dce(
            IEnumerable<IKeyFile> keyPairs,
            byte[] publicBytes,
            bool hidden,
            ref Result error
            )
        {
            List<IKeyFile> list = new List<IKeyFile>();

            foreach (IKeyFile keyPair in keyPairs)
            {
                if ((keyPair != null) && (keyPair.PublicBytes != null) &&
                    MarshalOps.SequenceEqual(keyPair.PublicBytes, publicBytes))
                {
                    list.Add(keyPair);
                }
            }

            return list;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The key files whose name matches the pattern ("*" and "?" wildcards). As above, the
        /// callers stop at the hidden switch before reaching this.
        /// </summary>
        internal static IEnumerable<IKeyFile> dce(
            IEnumerable<IKeyFile> keyPairs,
            string pattern,
            bool noCase,
            bool hidden,
            ref Result error
            )
        {
            List<IKeyFile> list = new List<IKeyFile>();
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(
                "^" + System.Text.RegularExpressions.Regex.Escape(pattern ?? String.Empty).Replace(
                "\\*", ".*").Replace("\\?", ".") + "$", noCase ?
                System.Text.RegularExpressions.RegexOptions.IgnoreCase :
                System.Text.RegularExpressions.RegexOptions.None);

            foreach (IKeyFile keyPair in keyPairs)
            {
                if ((keyPair != null) && regex.IsMatch(keyPair.MakeName() ?? String.Empty))
                    list.Add(keyPair);
            }

            return list;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal static partial class BootstrapTypeTable
    {
        /// <summary>
        /// Loads the key files of a group. Its callers read their switches from the hidden
        /// resource store and stop there; the key file source is not in this build either.
        /// </summary>
        internal static ReturnCode csp(
            Interpreter interpreter,
            ExecutionPolicy? policy,
            string group,
            CultureInfo cultureInfo,
            bool hidden1,
            object unused,
            bool hidden2,
            bool hidden3,
            bool duplicate,
            bool hidden4,
            ref Dictionary<string, IKeyFile> keyPairs,
            ref Result error
            )
        {
            error = "no key file source is in this build";
            return ReturnCode.Error;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal static class AssemblyLocator
    {
        /// <summary>
        /// The add-on's own assembly.
        /// </summary>
        internal static Assembly GetAssembly()
        {
            return typeof(AssemblyLocator).Assembly;
        }

        internal static string GetLocation() { return GetAssembly().Location; }

        /// <summary>
        /// The names of the add-on's assemblies: its own, and (alternate) its plug-ins'.
        /// </summary>
        internal static IEnumerable<string> GetNames() { return new string[] { GetAssembly().GetName().Name }; }
        internal static IEnumerable<string> GetAlternateNames() { return new string[] { "LicensePlugins" }; }

        /// <summary>
        /// The certificate store beside the machine's: the current user's.
        /// </summary>
        internal static string GetFileStoreName()
        {
            return System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser.ToString();
        }

        /// <summary>
        /// The build number of the plug-in's assembly.
        /// </summary>
        internal static long? GetAssemblyValue(Interpreter interpreter, Eagle._Interfaces.Public.IPluginData pluginData, bool unused)
        {
            return (pluginData != null) ? (long?)pluginData.GetType().Assembly.GetName().Version.Build : null;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal static class ArrayFactory
    {
        internal static string[] CreateStringArray(int length)
        {
            return new string[length];
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal static class InstanceHolder426
    {
        internal static StringList CreateStringList(string[] values)
        {
            return new StringList(values);
        }
    }

    ///////////////////////////////////////////////////////////////////////////
    // Licence object state and its release on Dispose
    ///////////////////////////////////////////////////////////////////////////

    internal static class SharedHolder170
    {
        /// <summary>
        /// What the licence object was created for: its client data.
        /// </summary>
        internal static object GetWeakId(LicenseObjectBase value)
        {
            return value.ClientData;
        }
    }

    internal static class SharedHolder062
    {
        internal static PolicyType? GetPolicyType(LicenseObjectBase value)
        {
            return value.PolicyType;
        }
    }

    internal static class SharedHolder087
    {
        internal static ExecutionPolicy? GetExecutionPolicy(LicenseObjectBase value)
        {
            return value.ExecutionPolicy;
        }
    }

    internal static class InstanceHolder345
    {
        internal static void Dispose(SharedEventWaitHandle waitHandle)
        {
            waitHandle.Dispose();
        }
    }

    internal static class SharedHandlerOneHundredFortyThree
    {
        internal static void CleanupWheels(LongList ids)
        {
            ids.Clear();
        }
    }

    internal static class SharedHolder002
    {
        /// <summary>
        /// Forgets the sandbox locations; their events are shared with the sandbox, which closes
        /// them.
        /// </summary>
        internal static void DisposeHandles(Dictionary<long, SandboxHandle> handles)
        {
            handles.Clear();
        }
    }

    internal static class TripletListCleaner
    {
        internal static void Clear(List<AnyTriplet<string, byte[], string>> triplets)
        {
            triplets.Clear();
        }
    }

    internal static class InstanceHolder446
    {
        internal static void Dispose(StringList strings)
        {
            strings.Clear();
        }
    }

    internal static class SharedHolder112
    {
        internal static void Dispose(ObjectDictionary objects)
        {
            foreach (object value in objects.Values)
            {
                IDisposable disposable = value as IDisposable;

                if (disposable != null)
                    disposable.Dispose();
            }

            objects.Clear();
        }
    }

    internal static class StringDictionaryCleaner
    {
        internal static void Clear(StringDictionary settings)
        {
            settings.Clear();
        }
    }

    ///////////////////////////////////////////////////////////////////////////
    // ResourceMapTable.ILReader
    ///////////////////////////////////////////////////////////////////////////

    internal static class ben
    {
        internal static int isr(byte[] bytes) { return bytes.Length; }
    }

    internal static class abx
    {
        internal static OpCode[] gtb(int length) { return new OpCode[length]; }
    }

    internal static class bds
    {
        internal static RuntimeTypeHandle irg() { return typeof(OpCodes).TypeHandle; }
    }

    internal static class alf
    {
        internal static int hju(FieldInfo[] fields) { return fields.Length; }
    }

    internal static class cgg
    {
        internal static OpCode ksg(object value) { return (OpCode)value; }
    }

    internal static class bkr
    {
        internal static ConstructorInfo jdx(MethodBase method) { return method as ConstructorInfo; }
    }
}
