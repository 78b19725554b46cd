using System.Reflection;

using Eagle._Attributes;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

using Licensing.Components.Public.Delegates;
using Licensing.Interfaces.Public;

using App.Licensing;

namespace Licensing.Policies
{
    [ObjectId("fc9a509c-936c-48f8-94e8-b6a1308a1ce3")]
    internal static class License
    {
        #region Public Fields
        /// <summary>
        /// Every policy setting is read from the embedded resource store when the class is first
        /// used, so changing a value at run time lasts only until the process restarts.
        /// </summary>
        public static ExecutionPolicy CurrentPolicy = (ExecutionPolicy)BasicResourceStore.GetInt64(14180);
        public static string KeyName = StringHolder.Text;
        public static string KeyRingName = StringHolder.Text;
        public static ScriptFlags ScriptFlags = (ScriptFlags)BasicResourceStore.GetInt64(14188);
        public static PathFlags PathFlags = (PathFlags)BasicResourceStore.GetInt32(14196);
        public static NetworkFlags NetworkFlags = (NetworkFlags)(uint)BasicResourceStore.GetInt32(14200);
        public static RenewCallback RenewCallback = RenewCallbackHolder.RenewCallback;
        public static IPluginData PluginData = PluginDataHolder.PluginData;
        public static ICertificate Certificate = SharedHolder165.Certificate;
        public static Assembly Assembly = AssemblyLocator.GetAssembly();
        #endregion

        #region Public Methods
        [MethodFlags(MethodFlags.PluginPolicy)]
        public static ReturnCode PolicyCallback(
            Interpreter interpreter,     /* in */
            IClientData clientData,      /* in */
            ArgumentList arguments,      /* in */
            ref Result result            /* out */
        )
        {
            // The interpreter, client data and arguments are ignored, and result is left
            // untouched; the return code comes only from the resource store.
            return (ReturnCode)BasicResourceStore.GetInt32(14176);
        }
        #endregion
    }
}
