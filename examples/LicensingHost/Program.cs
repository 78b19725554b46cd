using System;
using System.IO;
using Eagle._Components.Public;
using Eagle._Interfaces.Public;

namespace LicensingHost
{
    /// <summary>
    /// Does the script engine's part for the licensing add-on: LicensingHost '&lt;command line&gt;'
    /// creates an interpreter, loads the add-on's plug-in (Licensing.dll beside this program) into it,
    /// evaluates the command line and prints the return code and the result.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            Interpreter interpreter = new Interpreter();
            IPlugin plugin = null;
            Result result = null;

            ReturnCode code = interpreter.LoadPlugin(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Licensing.dll"),
                "Licensing.Components.Private.Harpy", null, ref plugin, ref result);

            if (code == ReturnCode.Ok)
                code = interpreter.EvaluateScript(String.Join(" ", args), ref result);

            Console.WriteLine("{0} {1}", code, result);
            return (code == ReturnCode.Ok) ? 0 : 1;
        }
    }
}
