using System;
using System.IO;
using Eagle._Components.Public;
using Eagle._Interfaces.Public;
using Licensing.Interfaces.Public;

namespace LicensingHost
{
    /// <summary>
    /// Does the script engine's part for the licensing add-on: LicensingHost '&lt;command line&gt;'
    /// creates an interpreter, loads the add-on's plug-in (Licensing.dll beside this program) into it,
    /// evaluates the command line and prints the return code and the result. LicensingHost -configuration
    /// loads the configuration plug-in (LicensePlugins.dll beside this program) instead and prints the
    /// licensing configuration directory that it answers.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            Interpreter interpreter = new Interpreter();
            IPlugin plugin = null;
            Result result = null;
            bool configuration = (args.Length == 1) && (args[0] == "-configuration");

            ReturnCode code = interpreter.LoadPlugin(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configuration ? "LicensePlugins.dll" : "Licensing.dll"),
                configuration ? "LicensePlugins.LicenseConfiguration" : "Licensing.Components.Private.Harpy", null,
                ref plugin, ref result);

            if ((code == ReturnCode.Ok) && configuration)
                result = ((IConfiguration)plugin).GetConfigurationDirectory();
            else if (code == ReturnCode.Ok)
                code = interpreter.EvaluateScript(String.Join(" ", args), ref result);

            Console.WriteLine("{0} {1}", code, result);
            return (code == ReturnCode.Ok) ? 0 : 1;
        }
    }
}
