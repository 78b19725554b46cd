/*
 * Reads two embedded manifest resources into byte stores when their types first initialize, and
 * most numeric and string constants below are then fetched from those stores by numeric key. Two
 * interpreter commands in the policyEngine group derive their flags from plugin and command data.
 * Security runs a fixed chain of checks before parsing an optional option word and a nullable
 * boolean, then hands them to PolicyTypeTable.ChangePolicy. An object equality comparer handles
 * byte arrays, comparable values and everything else in three tiers. Several static classes set up
 * lock objects, dictionaries, streams and small type tables in their static constructors.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Text;
using System.IO.Compression;
using System.Collections.Generic;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Numerics;
using Eagle._Attributes;
using Eagle._Components.Private;
using Eagle._Containers.Public;
using Eagle._Components.Public;
using Eagle._Containers.Private;
using Eagle._Constants;
using Eagle._Interfaces.Private;
using Eagle._Interfaces.Public;
using App.Licensing;

namespace App.Licensing
{
    internal partial class BasicResourceStore
    {
        /// <summary>
        /// Filled once by the static constructor with the full contents of an embedded resource.
        /// Elsewhere GetInt32 takes keys such as 4080, 4084 and 4088, which step by 4. The key
        /// after GetUInt64(4124) is 4132, eight higher.
        /// </summary>
        internal static readonly byte[] ResourceBytes;
        internal readonly int FirstValue;
        internal readonly int SecondValue;

        /// <summary>
        /// Static constructors run once per type, before the first member access, so ResourceBytes
        /// is loaded before any other code reads it.
        /// </summary>
        static BasicResourceStore()
        {
            if (BasicResourceStore.ResourceBytes == null)
            {
                // The Base64 text is decoded to bytes and then to a UTF-8 string, and that string
                // is used as the manifest resource name.
                string text = "SGFycHkuQmFzaWMl";
                byte[] array = Convert.FromBase64String(text);
                text = Encoding.UTF8.GetString(array, 0, array.Length);
                // GetManifestResourceStream returns null when the executing assembly has no
                // resource with that name. What then happens is up to ReadAll.
                global::System.IO.Stream manifestResourceStream = global::System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(text);
                BasicResourceStore.ResourceBytes = global::App.Licensing.StreamBuffers.ReadAll(97L, manifestResourceStream);
            }
        }

        public BasicResourceStore()
            : base()
        {
            
        }
    }
}

namespace Licensing.Commands
{
    /// <summary>
    /// Command marked Safe that defines no Execute of its own here; it supplies only its flags and
    /// a Features string.
    /// </summary>
    [Eagle._Attributes.ObjectGroup("policyEngine")]
    [Eagle._Attributes.CommandFlags(Eagle._Components.Public.CommandFlags.Safe)]
    [Eagle._Attributes.ObjectId("1ce44a82-3b58-4b27-82d3-cfb1fb09fd3b")]
    internal sealed class Ksource : global::App.Licensing.LicenseCommand
    {
        public Ksource(Eagle._Interfaces.Public.ICommandData commandData)
            : base(commandData)
        {
            // Combines the current flags, the flags converted from the owning plugin's flags and
            // the command's own flags by bitwise OR, then stores the result. Flags are only added
            // here, never cleared.
            global::App.Licensing.InstanceHolder363.SetFlags(this, global::App.Licensing.ZenithNinth.GetFlags(this) | (global::App.Licensing.EmberThird.ToCommandFlags(global::App.Licensing.IndexSecond.GetPluginFlags(global::App.Licensing.InstanceHolder418.GetPlugin(this))) | global::App.Licensing.YokeFourth.GetCommandFlags(this)));
        }

        public override string Features
        {
            // Features text is looked up in the string index under key 5382.
            get { return BasicResourceIndex.GetString(5382);  }
        }
    }
}

namespace App.Licensing
{
    internal partial class BasicResourceIndex
    {
        /// <summary>
        /// Loaded exactly like ResourceBytes, but from a second resource whose name comes from a
        /// different Base64 string.
        /// </summary>
        internal static readonly byte[] IndexBytes;
        internal readonly int IndexValue;

        static BasicResourceIndex()
        {
            if (global::App.Licensing.BasicResourceIndex.IndexBytes == null)
            {
                string text = "SGFycHkuQmFzaWMk";
                byte[] array = Convert.FromBase64String(text);
                text = Encoding.UTF8.GetString(array, 0, array.Length);
                global::System.IO.Stream manifestResourceStream = global::System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(text);
                global::App.Licensing.BasicResourceIndex.IndexBytes = global::App.Licensing.StreamBuffers.ReadAll(97L, manifestResourceStream);
            }
        }

        public BasicResourceIndex()
            : base()
        {
            
        }

    }
}

namespace Licensing.Commands
{
    /// <summary>
    /// Command marked Unsafe that changes a policy setting on the interpreter once it has checked
    /// its arguments and the license.
    /// </summary>
    [Eagle._Attributes.CommandFlags(Eagle._Components.Public.CommandFlags.Unsafe)]
    [Eagle._Attributes.ObjectGroup("policyEngine")]
    [Eagle._Attributes.ObjectId("275dc4e3-40ec-4ff6-937b-6dac2ff85801")]
    internal sealed class Security : global::App.Licensing.LicenseCommand
    {
        public Security(Eagle._Interfaces.Public.ICommandData commandData)
            : base(commandData)
        {
            global::App.Licensing.InstanceHolder363.SetFlags(this, global::App.Licensing.ZenithNinth.GetFlags(this) | (global::App.Licensing.EmberThird.ToCommandFlags(global::App.Licensing.IndexSecond.GetPluginFlags(global::App.Licensing.InstanceHolder418.GetPlugin(this))) | global::App.Licensing.YokeFourth.GetCommandFlags(this)));
        }

        public override string Features
        {
            get { return BasicResourceIndex.GetString(6090); }
        }

        /// <summary>
        /// Checks run in a fixed order: interpreter, arguments, argument count, license. Each
        /// failure returns its own stored return code and leaves its message in result. Only after
        /// all of them pass are the option and value parsed.
        /// </summary>
        public override Eagle._Components.Public.ReturnCode Execute(Eagle._Components.Public.Interpreter interpreter, Eagle._Interfaces.Public.IClientData clientData, Eagle._Containers.Public.ArgumentList arguments, ref Eagle._Components.Public.Result result)
        {
            if (interpreter == null)
            {
                result = global::App.Licensing.InstanceHolder079.MakeResult(BasicResourceIndex.GetString(2734));
                return (ReturnCode)BasicResourceStore.GetInt32(4080);
            }

            if (arguments == null)
            {
                result = global::App.Licensing.InstanceHolder079.MakeResult(BasicResourceIndex.GetString(2773));
                return (ReturnCode)BasicResourceStore.GetInt32(4084);
            }

            int num = global::App.Licensing.InstanceHolder291.GetCount(arguments);
            // The argument count must equal one of two stored values. Any other count gets a usage
            // message formatted with this command's name.
            if (num != BasicResourceStore.GetInt32(4088) && num != BasicResourceStore.GetInt32(4092))
            {
                result = global::App.Licensing.InstanceHolder079.MakeResult(global::App.Licensing.InstanceHolder206.Format(BasicResourceIndex.GetString(6097), global::App.Licensing.InstanceHolder035.GetName(this)));
                return (ReturnCode)BasicResourceStore.GetInt32(4096);
            }

            // Because the license is checked after argument validation, a malformed call fails
            // with a usage error even without a license. On a license failure, result holds
            // whatever CheckLicense set.
            if (global::App.Licensing.AnchorFourth.CheckLicense(this, interpreter, ref result) != ReturnCode.Ok)
            {
                return (ReturnCode)BasicResourceStore.GetInt32(4100);
            }

            // Default transient setting and the index of the argument to read next, both taken
            // from the store.
            bool transient = BasicResourceStore.GetInt32(4104) != 0;
            int num2 = BasicResourceStore.GetInt32(4108);
            // Only when the count equals the value at key 4112 and the argument at the current
            // index matches the option string at 6188 is that option consumed. transient is then
            // switched and the index advanced, so the following argument is read as the value.
            if (num == BasicResourceStore.GetInt32(4112)
                && global::App.Licensing.RepositoryCache.Matches(global::App.Licensing.QuillSixth.ArgumentStringReader(global::App.Licensing.PrismFirst.GetArgument(arguments, num2)), BasicResourceIndex.GetString(6188)))
            {
                transient = (BasicResourceStore.GetInt32(4116) != 0);
                num2 += BasicResourceStore.GetInt32(4120);
            }

            // A null or empty value argument is replaced by StringHolder.Text before parsing.
            string text = global::App.Licensing.QuillSixth.ArgumentStringReader(global::App.Licensing.PrismFirst.GetArgument(arguments, num2));
            if (global::App.Licensing.InstanceHolder105.IsNullOrEmpty(text))
            {
                text = global::App.Licensing.StringHolder.Text;
            }

            // The value starts as null and is reset before parsing. The parse uses the stored
            // ValueFlags and the interpreter's culture, and a parse failure returns with the
            // parser's message in result.
            bool? value = null;
            global::App.Licensing.NullableReset.Reset(ref value);
            if (global::App.Licensing.InstanceHolder082.GetNullableBoolean(text, (Eagle._Components.Public.ValueFlags)BasicResourceStore.GetUInt64(4124), global::App.Licensing.InstanceHolder058.GetCulture(interpreter), ref value, ref result) != ReturnCode.Ok)
            {
                return (ReturnCode)BasicResourceStore.GetInt32(4132);
            }

            // The parsed nullable boolean, the plugin data, two stored booleans and the transient
            // setting go to ChangePolicy, whose return code becomes the command's.
            return global::App.Licensing.PolicyTypeTable.ChangePolicy(interpreter, (Eagle._Interfaces.Public.IPluginData)global::App.Licensing.InstanceHolder242.GetPluginData(this), value, BasicResourceStore.GetInt32(4136) != 0, BasicResourceStore.GetInt32(4140) != 0, transient, ref result);
        }
    }
}

namespace App.Licensing
{
    /// <summary>
    /// Equality comparer for arbitrary objects. Byte arrays are compared by content, comparable
    /// values through BridgeFactory, and anything else through the default comparer.
    /// </summary>
    [Eagle._Attributes.ObjectId("abeb4a17-5769-43f4-9535-44a11401e65d")]
    internal sealed class ObjectEqualityComparer : global::System.Collections.Generic.IEqualityComparer<object>
    {
        public ObjectEqualityComparer()
            : base()
        {
            
        }

        /// <summary>
        /// The byte-array tier is used only when both sides are byte arrays. If only left is one,
        /// the comparison falls through to the comparable and default tiers.
        /// </summary>
        public bool Equals(object left, object right)
        {
            if (ByteArrayCasts.AsByteArray(left) != null)
            {
                if (ByteArrayCasts.AsByteArray(right) != null)
                {
                    byte[] array = global::App.Licensing.ByteArrayConverter.ToByteArray(left);
                    byte[] array2 = global::App.Licensing.ByteArrayConverter.ToByteArray(right);
                    // Different lengths end the comparison at once, before any byte is read, so
                    // the element loop never indexes past the shorter array.
                    if (global::App.Licensing.ArrayLengths.GetLength(array) != global::App.Licensing.ArrayLengths.GetLength(array2))
                    {
                        return BasicResourceStore.GetInt32(4144) != 0;
                    }

                    int num = BasicResourceStore.GetInt32(4148);
                    while (num < global::App.Licensing.ArrayLengths.GetLength(array))
                    {
                        // The first mismatching byte returns at once. Reaching the end of the loop
                        // means every visited position matched.
                        if (array[num] != array2[num])
                        {
                            return BasicResourceStore.GetInt32(4152) != 0;
                        }

                        num += BasicResourceStore.GetInt32(4156);
                    }

                    return BasicResourceStore.GetInt32(4160) != 0;
                }

            }

            // Both sides must pass AsComparable for BridgeFactory.AreEqual to be used; otherwise
            // the default comparer decides.
            if (NullChecks.AsComparable(left) != null)
            {
                if (NullChecks.AsComparable(right) != null)
                {
                    return global::App.Licensing.BridgeFactory.AreEqual(left, right);
                }

            }

            return ProxyFactory.AreEqual(WriteAheadLog.GetDefaultComparer(), left, right);
        }

        /// <summary>
        /// Uses the same three tiers as Equals, so values treated as equal there take the same
        /// hashing path.
        /// </summary>
        public int GetHashCode(object value)
        {
            if (ByteArrayCasts.AsByteArray(value) != null)
            {
                byte[] array = global::App.Licensing.ByteArrayConverter.ToByteArray(value);
                int num = BasicResourceStore.GetInt32(4164);
                // The hash starts from a stored seed XORed with the length, then XORs in each
                // visited byte. It depends only on the length and the byte values, so arrays equal
                // under Equals hash alike. Arrays holding the same bytes in a different order also
                // collide.
                num ^= global::App.Licensing.ArrayLengths.GetLength(array);
                int num2 = BasicResourceStore.GetInt32(4168);
                while (num2 < global::App.Licensing.ArrayLengths.GetLength(array))
                {
                    num ^= array[num2];
                    num2 += BasicResourceStore.GetInt32(4172);
                }

                return num;
            }

            if (NullChecks.AsComparable(value) != null)
            {
                return global::App.Licensing.SpecificationSet.ComputeHashCode(value);
            }

            return global::App.Licensing.UnitOfWorkScope.ComputeHashCode(WriteAheadLog.GetDefaultComparer(), value);
        }
    }
}


namespace App.Licensing
{
    [Eagle._Attributes.ObjectId("1808bab3-28bf-41d0-ae95-e3f4f37122ab")]
    internal static partial class ObjectCaches
    {
        /// <summary>
        /// Lock object, enabled switch and two interpreter object dictionaries, all set once by the
        /// static constructor below; enabled starts from the value at key 4404.
        /// </summary>
        private static readonly object syncRoot;
        private static bool enabled;
        private static readonly global::Eagle._Containers.Public.InterpreterObjectDictionary firstCache;
        private static readonly global::Eagle._Containers.Public.InterpreterObjectDictionary secondCache;

        static ObjectCaches()
        {
            global::App.Licensing.ObjectCaches.syncRoot = global::App.Licensing.InstanceHolder136.CreateSyncRoot();
            global::App.Licensing.ObjectCaches.enabled = global::App.Licensing.BasicResourceStore.GetInt32(4404) != 0;
            global::App.Licensing.ObjectCaches.firstCache = global::App.Licensing.JsonPatchDocument.CreateDictionary();
            global::App.Licensing.ObjectCaches.secondCache = global::App.Licensing.JsonPatchDocument.CreateDictionary();
        }
    }

    internal partial class StreamBuffers
    {
        private static readonly object syncRoot;
        /// <summary>
        /// Seeded with int.MaxValue and int.MinValue, so any int value is at or below lowestValue
        /// and at or above highestValue.
        /// </summary>
        private static readonly int lowestValue;
        private static readonly int highestValue;
        private static readonly MemoryStream firstStream;
        private static readonly MemoryStream secondStream;
        private static readonly byte padding;

        static StreamBuffers()
        {
            global::App.Licensing.StreamBuffers.firstStream = global::App.Licensing.MemoryStreamHolder.Buffer;
            global::App.Licensing.StreamBuffers.secondStream = global::App.Licensing.MemoryStreamHolder.Buffer;
            global::App.Licensing.StreamBuffers.lowestValue = int.MaxValue;
            global::App.Licensing.StreamBuffers.highestValue = int.MinValue;
            // These assignments replace the ones from MemoryStreamHolder.Buffer just above. When
            // the constructor ends, both fields hold streams from MemoryStreams.Create(0).
            global::App.Licensing.StreamBuffers.firstStream = MemoryStreams.Create(0);
            global::App.Licensing.StreamBuffers.secondStream = MemoryStreams.Create(0);
            global::App.Licensing.StreamBuffers.syncRoot = global::App.Licensing.InstanceHolder136.CreateSyncRoot();
        }

        public StreamBuffers()
        {
        }
    }

    [Eagle._Attributes.ObjectId("a4e84389-8903-4ced-861d-a0e18226b2f1")]
    internal static partial class BootstrapTypeTable
    {
        /// <summary>
        /// Array whose length comes from key 5732, with three slots filled from stored index and
        /// value pairs. Slots not assigned keep whatever BootstrapTypeArrays.Create put there.
        /// </summary>
        private static global::Licensing.Components.Private.BootstrapType[] types;

        static BootstrapTypeTable()
        {
            // Each assignment reads its index from one key and its value from the next key, four
            // higher, such as index 5736 with value 5740.
            global::Licensing.Components.Private.BootstrapType[] array = global::App.Licensing.BootstrapTypeArrays.Create(BasicResourceStore.GetInt32(5732));
            array[BasicResourceStore.GetInt32(5736)] = (global::Licensing.Components.Private.BootstrapType)BasicResourceStore.GetInt32(5740);
            array[BasicResourceStore.GetInt32(5744)] = (global::Licensing.Components.Private.BootstrapType)BasicResourceStore.GetInt32(5748);
            array[BasicResourceStore.GetInt32(5752)] = (global::Licensing.Components.Private.BootstrapType)BasicResourceStore.GetInt32(5756);
            global::App.Licensing.BootstrapTypeTable.types = array;
        }
    }

    [Eagle._Attributes.ObjectId("359d1f77-abf9-4c7e-8786-61f63136d535")]
    internal static partial class ObjectRegistry
    {
        /// <summary>
        /// Set by field initializers, which run as part of static initialization before any member
        /// of the class is used.
        /// </summary>
        private static readonly object syncRoot = global::App.Licensing.InstanceHolder136.CreateSyncRoot();
        private static readonly global::Eagle._Containers.Public.InterpreterObjectDictionary firstRegistry = global::App.Licensing.JsonPatchDocument.CreateDictionary();
        private static readonly global::Eagle._Containers.Public.InterpreterObjectDictionary secondRegistry = global::App.Licensing.JsonPatchDocument.CreateDictionary();
    }

    [Eagle._Attributes.ObjectId("d32ad573-1508-436d-b2e2-efeae211139d")]
    internal static partial class PolicyTypeTable
    {
        /// <summary>
        /// Seven slots are filled from index and value key pairs, from 12992 and 12996 through
        /// 13040 and 13044. The array length comes from key 12988.
        /// </summary>
        private static readonly global::Eagle._Components.Public.PolicyType[] types;

        static PolicyTypeTable()
        {
            global::Eagle._Components.Public.PolicyType[] array = global::App.Licensing.PolicyTypeArrays.Create(BasicResourceStore.GetInt32(12988));
            array[BasicResourceStore.GetInt32(12992)] = (global::Eagle._Components.Public.PolicyType)BasicResourceStore.GetInt32(12996);
            array[BasicResourceStore.GetInt32(13000)] = (global::Eagle._Components.Public.PolicyType)BasicResourceStore.GetInt32(13004);
            array[BasicResourceStore.GetInt32(13008)] = (global::Eagle._Components.Public.PolicyType)BasicResourceStore.GetInt32(13012);
            array[BasicResourceStore.GetInt32(13016)] = (global::Eagle._Components.Public.PolicyType)BasicResourceStore.GetInt32(13020);
            array[BasicResourceStore.GetInt32(13024)] = (global::Eagle._Components.Public.PolicyType)BasicResourceStore.GetInt32(13028);
            array[BasicResourceStore.GetInt32(13032)] = (global::Eagle._Components.Public.PolicyType)BasicResourceStore.GetInt32(13036);
            array[BasicResourceStore.GetInt32(13040)] = (global::Eagle._Components.Public.PolicyType)BasicResourceStore.GetInt32(13044);
            // The field is assigned only after all slots are set, so it never refers to a partly
            // filled array.
            global::App.Licensing.PolicyTypeTable.types = array;
        }
    }

    [Eagle._Attributes.ObjectId("e8608de8-9ffb-4149-84a3-2f5f9f079b08")]
    internal static partial class FlagsDefaults
    {
        /// <summary>
        /// Lock object, enabled switch and two nullable flag defaults, set by the static
        /// constructor; enabled starts from the value at key 13160.
        /// </summary>
        private static readonly object syncRoot;
        private static bool enabled;
        private static System.Nullable<global::Eagle._Components.Public.PathFlags> pathFlags;
        private static System.Nullable<global::Eagle._Components.Public.NetworkFlags> networkFlags;

        static FlagsDefaults()
        {
            global::App.Licensing.FlagsDefaults.syncRoot = global::App.Licensing.InstanceHolder136.CreateSyncRoot();
            global::App.Licensing.FlagsDefaults.enabled = global::App.Licensing.BasicResourceStore.GetInt32(13160) != 0;
            // Both nullable flag defaults are passed by ref to their clearers, which set the
            // fields themselves rather than copies.
            global::App.Licensing.PathFlagsClearer.Clear(ref global::App.Licensing.FlagsDefaults.pathFlags);
            global::App.Licensing.NetworkFlagsClearer.Clear(ref global::App.Licensing.FlagsDefaults.networkFlags);
        }
    }
}
