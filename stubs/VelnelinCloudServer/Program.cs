// Stand-in for the cloud app tools API server: starts CloudServer until the process is stopped.
using System;
using System.IO;
using System.Threading;

namespace VelnelinCloudServer
{
    public static class Program
    {
        /// <summary>
        /// VelnelinCloudServer.exe [prefix, default http://127.0.0.1:5080/] [records file, default records.json beside the exe]
        /// </summary>
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            var recordsFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "records.json");
            using (var server = new CloudServer(prefix, recordsFile))
            {
                server.Start();
                Console.WriteLine("Cloud app tools API stand-in listening on " + prefix + " (token endpoint " + prefix + "token)");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
