using System;
using App.Licensing;
using Eagle._Components.Public;
using Eagle._Interfaces.Public;

namespace Licensing.Tests
{
    /// <summary>
    /// The host's part for the tests, as the example host does it: an interpreter into which the
    /// add-on's plug-in is loaded, which registers the commands with the licence object.
    /// </summary>
    public sealed class Host
    {
        public readonly Interpreter Interpreter = new Interpreter();

        public Host()
        {
            IPlugin plugin = null;
            Result error = null;

            if (Interpreter.LoadPlugin(typeof(LicenseCommand).Assembly.Location,
                    "Licensing.Components.Private.Harpy", null, ref plugin, ref error) != ReturnCode.Ok)
            {
                throw new InvalidOperationException(error);
            }
        }

        /// <summary>
        /// Evaluates a command line: the code and the result text.
        /// </summary>
        public string Eval(string text)
        {
            Result result = null;
            ReturnCode code = Interpreter.EvaluateScript(text, ref result);

            return code + " " + result;
        }
    }
}
