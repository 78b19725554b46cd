using System;
using System.IO;
using EVDERIA.Common;
using Mono.Data.Sqlite;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// Every test that points IXDAVIA_FOLDER somewhere belongs to this collection, so none runs beside another.
    /// </summary>
    [CollectionDefinition("IXDAVIA_FOLDER")]
    public class IxdaviaFolderCollection
    {
    }

    /// <summary>
    /// A root folder of the test's own under the temp path, named by IXDAVIA_FOLDER while the test runs, with
    /// the installer's part done: the empty database and the offline template in the EVDERIA folder.
    /// </summary>
    public sealed class IxdaviaRoot : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "db-test-" + Guid.NewGuid().ToString("N"));

        public IxdaviaRoot()
        {
            Environment.SetEnvironmentVariable("IXDAVIA_FOLDER", Path);
            foreach (string name in new[] { Config.EVDERIA_EMPTY_MDB, Config.EVDERIA_OFFLINE_XML })
                File.Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), System.IO.Path.Combine(Config.EvderiaFolderFullPath, name));
        }

        public string Evderia(string name)
        {
            return System.IO.Path.Combine(Config.EvderiaFolderFullPath, name);
        }

        /// <summary>
        /// Runs the job in an application domain of its own: Tools and its Log are singletons that keep
        /// their state (legacy mode, cached locale, the log file) for the life of a domain, as for the life
        /// of the application. The job hands back what it reads with SetData("result", ...).
        /// </summary>
        public string Run(CrossAppDomainDelegate job)
        {
            AppDomain domain = AppDomain.CreateDomain("Tools", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(job);
                return (string)domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Runs SQL on an SQLite database file and returns the first column of the first row as text.
        /// </summary>
        public static string Sql(string database, string sql)
        {
            using (var cn = new SqliteConnection("Data Source=" + database))
            using (var cm = new SqliteCommand(sql, cn))
            {
                cn.Open();
                return Convert.ToString(cm.ExecuteScalar());
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("IXDAVIA_FOLDER", null);
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
