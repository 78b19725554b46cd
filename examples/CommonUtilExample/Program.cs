/*
 * Parses the first argument as a subcommand, calls the matching CommonUtil feature and returns an
 * exit code: 0 on success, 1 when the work could not be done, 2 for unknown commands or wrong
 * argument counts. Before any subcommand runs, log4net is configured so that library warnings and
 * errors go to standard error and standard output carries only the printed results. Update is the
 * only step that depends on an event: it must subscribe to ActionConvert.Updated before it hands
 * over the zip, then wait for the converters to be reloaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CommonUtil;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using Privevex.Utility;
using PRIVEVEX.Noah.CommonUtil;

namespace CommonUtilExample
{
    /// <summary>
    /// Example caller of CommonUtil:
    ///   settings [name=value ...]  stores the given settings (true/false and numbers keep their type), prints the Noah settings
    ///   update &lt;zip&gt;              hands a system update zip (version.txt, WSI/, Actions/, Converters/*.dll) to the system
    ///                              update and prints the versions and the action converters once they are reloaded
    ///   convert &lt;dataType&gt; &lt;fromFormat&gt; &lt;toFormat&gt; &lt;inFile&gt; &lt;outFile&gt;
    ///                              converts action data with the installed converters
    ///   clock [set|reset]          sets or removes the clock file, then prints the clock
    ///   info                       prints the system information and the Noah installation from the registry
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // Only messages at Warn level or above are written, to standard error; ActivateOptions
            // must run after the properties are set, otherwise log4net does not apply them.
            var appender = new ConsoleAppender { Target = ConsoleAppender.ConsoleError, Threshold = Level.Warn, Layout = new PatternLayout("%level %message%newline") };
            appender.ActivateOptions();
            BasicConfigurator.Configure(appender);

            // With no arguments the switch sees an empty string, matches no case and falls through
            // to the usage message.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "settings":
                    return Settings(args.Skip(1).ToArray());
                case "update":
                    // Any argument count other than exactly one zip path breaks out of the switch
                    // to the usage message.
                    if (args.Length == 2) return Update(args[1]);
                    break;
                case "convert":
                    // short.Parse throws on text that is not a number or lies outside
                    // -32768..32767, and that exception is not caught, so it ends the process
                    // rather than returning an exit code.
                    if (args.Length == 6) return Convert(short.Parse(args[1]), short.Parse(args[2]), short.Parse(args[3]), args[4], args[5]);
                    break;
                case "clock":
                    // Without a second argument the action is an empty string, so the clock is
                    // only printed and left unchanged.
                    return Clock(args.Length > 1 ? args[1] : "");
                case "info":
                    return Info();
            }
            Console.Error.WriteLine("usage: CommonUtilExample settings [name=value ...] | update <zip> | convert <dataType> <fromFormat> <toFormat> <inFile> <outFile> | clock [set|reset] | info");
            return 2;
        }

        static int Settings(string[] assignments)
        {
            // With no assignments nothing is written and the command only prints the current
            // values.
            if (assignments.Length > 0)
            {
                // The file and lock that NoahSettings reads.
                var settings = new SettingsCollection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"PRIVEVEX\Noah", "NoahSettings.xml"),
                                                      @"Global\PRIVEVEX_NOAH_Settings_GlobalLock");
                foreach (string assignment in assignments)
                {
                    // The split stops after the first '=', so "Path=a=b" gives the name "Path" and
                    // the value "a=b"; an argument with no '=' yields one element and nameValue[1]
                    // throws.
                    string[] nameValue = assignment.Split(new[] { '=' }, 2);
                    bool b;
                    int i;
                    // The value is tried as a bool first, then as an int, else kept as text, so
                    // "UseCOMConverters=false" stores bool false, "Retries=3" stores int 3 and "1"
                    // stores int 1, not true; the (object) cast gives the nested conditional a
                    // common type.
                    settings[nameValue[0]] = bool.TryParse(nameValue[1], out b) ? b : int.TryParse(nameValue[1], out i) ? (object)i : nameValue[1];
                }
                settings.Save();
            }
            Console.WriteLine("NoahInstallationGuid: {0}", NoahSettings.NoahInstallationGuid);
            Console.WriteLine("LegacyValidationUncheckedDT: {0}", NoahSettings.LegacyValidationUncheckedDT);
            Console.WriteLine("NotValidatedDataTypes: {0}", NoahSettings.NotValidatedDataTypes);
            Console.WriteLine("UseCOMConverters: {0}", NoahSettings.UseCOMConverters);
            return 0;
        }

        static int Update(string zipPath)
        {
            // The whole zip is read into memory, because both the version check and the hand-over
            // take the bytes.
            byte[] update = File.ReadAllBytes(zipPath);
            int installed = SystemUpdateHelper.Instance.GetCurrentExternalVersion();
            // A zip whose version equals the installed one is rejected too: with 5 installed, a
            // zip of version 5 returns exit code 1.
            if (SystemUpdateHelper.Instance.SchemaFilesFromByteArrayVersion(update) <= installed)
            {
                Console.Error.WriteLine("The system update is not newer than the installed version {0}", installed);
                return 1;
            }

            var updated = new ManualResetEventSlim();
            // The handler is attached before the zip is handed over, so a reload that fires during
            // PutSystemUpdateFile still sets the event.
            ActionConvert.Updated += (sender, e) => updated.Set();
            SystemUpdateHelper.Instance.PutSystemUpdateFile(update);
            // If no reload is reported within 60 seconds the command fails with exit code 1, and
            // nothing below is printed.
            if (!updated.Wait(TimeSpan.FromSeconds(60)))
            {
                Console.Error.WriteLine("The action converters were not reloaded");
                return 1;
            }

            bool isExternal;
            int version;
            // Both results come back through out parameters: the highest version and whether it
            // belongs to an external update.
            SystemUpdateHelper.Instance.GetCurrentMaxVersion(out isExternal, out version);
            Console.WriteLine("System update version {0} ({1}), embedded version {2}", version, isExternal ? "external" : "embedded",
                              SystemUpdateHelper.Instance.GetVersionFromEmbeddedSystemUpdate());
            Console.WriteLine("Schemas installed in {0}", Util.GetSchemaFolderBase());
            Console.WriteLine("Action converter package version {0}", ActionConvert.ActionConverterPackageVersion);
            foreach (CActionConverter c in ActionConvert.GetActionConverters(true))
            {
                // Each converter is listed with its data type and its source and target formats.
                Console.WriteLine("  {0} converter: datatype {1}, format {2} -> {3}", c.isCOMConverter ? "COM" : ".NET", c.DataType, c.FromDataFmt, c.ToDataFmt);
            }
            return 0;
        }

        static int Convert(short dataType, short fromFormat, short toFormat, string inPath, string outPath)
        {
            // The data type's formats in ascending order, as far as the installed converters know them.
            short[] formats = ActionConvert.GetActionConverters(true).Where(c => c.DataType == dataType)
                .SelectMany(c => new[] { c.FromDataFmt, c.ToDataFmt }).Distinct().OrderBy(f => f).ToArray();
            // Only one data type is passed, with the formats collected above; for converters 2→3
            // and 3→5 of that type the list is {2, 3, 5}, and with no converter for the type it is
            // empty.
            byte[] converted = ActionConvert.Convert(new List<CDataType> { new CDataType { Code = dataType, Formats = formats } },
                                                     dataType, fromFormat, toFormat, File.ReadAllBytes(inPath));
            // A null result means no conversion was produced; the output file is then not written.
            if (converted == null)
            {
                Console.Error.WriteLine("No conversion of datatype {0} from format {1} to {2}", dataType, fromFormat, toFormat);
                return 1;
            }
            File.WriteAllBytes(outPath, converted);
            Console.WriteLine("Converted datatype {0} from format {1} to {2}", dataType, fromFormat, toFormat);
            return 0;
        }

        static int Clock(string action)
        {
            var time = new Time();
            // The two checks are separate, so any other action text changes nothing and only the
            // clock is read.
            if (action == "set") time.SetClock();
            if (action == "reset") time.ResetClock();
            DateTime clock = time.GetClock();
            // DateTime.MinValue is the value that is printed as "not set"; any other clock is
            // written in the round-trip "o" format.
            Console.WriteLine("Clock: {0}", clock == DateTime.MinValue ? "not set" : clock.ToString("o"));
            return 0;
        }

        static int Info()
        {
            // Each line returned by GetSystemInfo is printed as it comes, before the two paths
            // below.
            foreach (string line in Util.GetSystemInfo("CommonUtilExample"))
            {
                Console.WriteLine(line);
            }
            Console.WriteLine("Noah installation path: {0}", Util.GetNoah4InstallationPath());
            Console.WriteLine("Noah license upgrade: {0}", Util.GetNoahLicenseUpgradePath());
            return 0;
        }
    }
}
