using System.Collections.Generic;
using Eagle._Components.Public;

namespace App.Licensing
{
    /// <summary>
    /// A ring of key files by name; KeyRing implements it.
    /// </summary>
    internal interface IScriptLoader
    {
        ReturnCode LoadScripts(ref IEnumerable<IKeyFile> keyPairs, ref Result error);
    }
}
