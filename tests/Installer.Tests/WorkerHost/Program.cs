using System;
using BRIVAVIK.Installer;

namespace WorkerHost
{
    /// <summary>
    /// WorkerHost version: runs DoInstall and prints "status|Component|isComplete|StatusMessage|Error" for
    /// each StatusChanged, then "success|" and the flag the setup keeps as CanLaunchLicenseUpgrade.
    /// WorkerHost version license: runs MigrateLicense (the setup's Upgrade license button) and prints "license|"
    /// and its result.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            Worker worker = new Worker(args[0]);
            if (args.Length > 1 && args[1] == "license")
            {
                Console.WriteLine("license|" + worker.MigrateLicense());
                return;
            }
            worker.StatusChanged += (sender, e) => Console.WriteLine("status|" + e.Component + "|" + e.isComplete + "|" + e.StatusMessage + "|" + (e.Error == null ? "" : e.Error.Message));
            bool success;
            worker.DoInstall(out success);
            Console.WriteLine("success|" + success);
        }
    }
}
