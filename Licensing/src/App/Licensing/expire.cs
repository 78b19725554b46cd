/*
 * Declares a set of sealed internal classes that each carry one static field, so one value of a
 * licensing, Eagle or framework type is held per application domain and can be reached from any
 * code in the assembly. None of the fields has an initializer, so each reads as null until some
 * other code assigns it. The file ends with a delegate that turns plugin data into a string and an
 * interface that bundles client, interpreter, plugin, file name and execution policy members with
 * a permission check.
 */
#region Imports
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Xml;
using Eagle._Attributes;
using Eagle._Components.Public;
using Eagle._Interfaces.Public;
using Licensing.Components.Public;
using Licensing.Interfaces.Public;
#endregion

namespace App.Licensing
{
    internal sealed class SharedHolder018
    {
        internal static KeyFormatReader Handle;
    }

    internal sealed class SharedHolder019
    {
        /// <summary>
        /// Built with the default comparer, so string keys match case-sensitively; a Dictionary can
        /// serve many readers at once but needs outside locking if more than one thread fills it.
        /// </summary>
        internal static Dictionary<string, IScriptLoader> EntryMap;
    }

    internal sealed class SharedHolder026
    {
        internal static Dictionary<EntityType, AnyTriplet<string, bool, bool>> PolicyMap;
    }

    internal sealed class SharedHolder042
    {
        internal static Delegate Callback;
    }

    internal sealed class SharedHolder064
    {
        internal static XmlNode XmlRoot;
    }

    internal sealed class SharedHolder076
    {
        internal static ICertificateXml CertificateXml;
    }

    internal sealed class SharedHolder080
    {
        internal static IEnumerable<string> Names;
    }

    internal sealed class SharedHolder083
    {
        internal static Version ProductVersion;
    }

    internal sealed class SharedHolder098
    {
        internal static ExecutionContext Context;
    }

    internal sealed class SharedHolder103
    {
        internal static KeyFileReader Options;
    }

    internal sealed class SharedHolder104
    {
        internal static IClientContext Client;
    }

    internal sealed class SharedHolder106
    {
        internal static IEnumerable<IKeyFile> Items;
    }

    internal sealed class SharedHolder110
    {
        internal static IExecute Executor;
    }

    internal sealed class SharedHolder111
    {
        internal static IPlugin Plugin;
    }

    internal sealed class SharedHolder114
    {
        internal static IObject TargetObject;
    }

    internal sealed class SharedHolder161
    {
        internal static TextWriter Writer;
    }

    internal sealed class SharedHolder163
    {
        /// <summary>
        /// An array reference, so every reader shares the same elements, and changing one element
        /// is seen by all code that reads this field.
        /// </summary>
        internal static Type[] Types;
    }

    internal sealed class SharedHolder165
    {
        internal static ICertificate Certificate;
    }

    internal sealed class SharedHolder172
    {
        internal static IList<IKeyFile> ItemList;
    }

    internal sealed class SharedHolder174
    {
        /// <summary>
        /// Keys are long values, so a lookup must use the exact number; a missing key makes the
        /// indexer throw KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        internal static Dictionary<long, IPlugin> PluginMap;
    }

    internal sealed class SharedHolder272
    {
        internal static List<ExecutionContext> Contexts;
    }

    internal sealed class SharedHolder284
    {
        internal static EventWaitHandle Signal;
    }

    internal sealed class SharedHolder328
    {
        internal static EventWaitHandleSecurity SignalSecurity;
    }

    internal sealed class SharedHolder336
    {
        internal static Dictionary<Guid, string> GuidNames;
    }

    internal sealed class SharedHolder338
    {
        internal static Interpreter Interpreter;
    }

    internal sealed class SharedHolder342
    {
        internal static X509Certificate2 SigningCertificate;
    }

    [ObjectId("df17f62c-260e-4b6e-a4cb-ea281075dad5")]
    internal delegate string PluginDataSelector(
        IPluginData pluginData
    );

    [ObjectId("5bf38d7e-e9f4-45af-a2de-0c42fbe04389")]
    internal interface IClientContext :
            IClientData, IMaybeDisposed, IDisposable, IHaveCultureInfo,
            IHaveInterpreter, IGetInterpreter, ISetInterpreter, IHavePlugin,
            IHaveFileName, IHaveExecutionPolicy
    {
        /// <summary>
        /// Gives a yes or no answer for the given name; what a name stands for is left to each
        /// implementation.
        /// </summary>
        bool CheckPermission(string name);
    }
}
