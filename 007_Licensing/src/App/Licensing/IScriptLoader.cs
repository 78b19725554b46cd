using System.Collections.Generic;
using System.Globalization;
using Eagle._Components.Public;
using Eagle._Containers.Public;

namespace App.Licensing
{
    /// <summary>
    /// A ring of key files by name; KeyRing implements it.
    /// </summary>
    internal interface IScriptLoader
    {
        bool IsReady();
        bool CheckSignature(byte[] publicBytes);
        ReturnCode ClearKeyPairs(ref Result error);
        ReturnCode LoadScripts(ref StringList names, ref Result error);
        ReturnCode AddScript(string name, IKeyFile keyPair, bool duplicate, bool force, ref int modified, ref Result error);
        ReturnCode GetScript(string name, bool force, ref IKeyFile keyPair, ref int modified, ref Result error);
        ReturnCode ContainsScript(IScriptLoader ring, bool duplicate, bool force, ref int modified, ref Result error);

        ReturnCode EvaluateScript(Interpreter interpreter, ExecutionPolicy? policy, string group,
            CultureInfo cultureInfo, bool duplicate, bool force, ref Result error);

        ReturnCode LoadScripts(ref IEnumerable<IKeyFile> keyPairs, ref Result error);
        ReturnCode ParseScripts(byte[] publicBytes, ref IEnumerable<IKeyFile> keyPairs, ref Result error);
        ReturnCode FindScripts(string pattern, bool noCase, ref IEnumerable<IKeyFile> keyPairs, ref Result error);
    }
}
