using System;
using System.IO;
using EVDERIA.Common;

namespace BRIVAVIK.DbLayer
{
    public class ClientNoahDbLite : ValvaVexLiteDB
    {
        public ClientNoahDbLite()
        {
            // The store is a single file under the shared folder, and each operation opens and
            // closes it on its own.
            LiteDBConnString = Path.Combine(Config.EvderiaFolderFullPath, "brivavikLocal.db");
            // The delete only runs in a process whose name contains the tester name, and only when
            // the file exists, so a missing file is left for LiteDB to create on first open.
            if (System.Diagnostics.Process.GetCurrentProcess().ProcessName.Contains(@"Noah 4 Database Tester") && File.Exists(LiteDBConnString))
            {
                // If database tester is running, we shall reset the DB every time.
                // This way we can be sure we're not running the tests against unsynced changes.
                File.Delete(LiteDBConnString);
            }
        }
    }
    internal static class DbLiteDateTimeExtensions
    {
        /// <summary>
        /// Returns object because the BSON mapper's Deserialize delegate expects object.
        /// </summary>
        internal static object TicksToDatetime(long ticks)
        {
            return new DateTime(ticks);
        }

        internal static long TicksFromDatetime(this DateTime datetime)
        {
            return datetime.Ticks;
        }
    }
}
