using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BRIVAVIK.Sync;
using EVDERIA.Common;
using SyncServer;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// The sync service's jobs: one pass of BRIVAVIK.SyncService, with its app.config, over the files of the
    /// working folder, against the stand-in upload server.
    /// </summary>
    [Collection("IXDAVIA_FOLDER")]
    public class SyncServiceTests
    {
        static readonly int Port = FreePort();

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string Url(string path)
        {
            return "http://127.0.0.1:" + Port + "/" + path;
        }

        /// <summary>
        /// An upload file as the EVDERIA tools write it; a null postURL leaves the attribute out.
        /// </summary>
        static string Upload(string name, string postUrl)
        {
            string file = Path.Combine(Config.SyncServiceWorkingFolderFullPath, name);
            File.WriteAllText(file, "<?xml version='1.0' encoding='utf-8'?><EVDERIA locale='de-DE'"
                + (postUrl == null ? "" : " postURL='" + postUrl + "'") + "><Client><ClientID>" + name + "</ClientID></Client></EVDERIA>");
            return File.ReadAllText(file);
        }

        static string[] Files(string folder)
        {
            return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        /// <summary>
        /// Runs one pass of the service in an application domain that reads the service's app.config, and
        /// returns what the server kept, without the post counter when the posts ran in parallel.
        /// </summary>
        static string[] Synchronize(IxdaviaRoot root, bool numbered = false)
        {
            string received = Path.Combine(root.Path, "received");
            using (var server = new UploadServer(Url(""), received))
            {
                server.Start();
                AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
                setup.ConfigurationFile = Path.Combine(setup.ApplicationBase, "BRIVAVIK.SyncService.exe.config");
                AppDomain domain = AppDomain.CreateDomain("SyncService", null, setup);
                try
                {
                    domain.DoCallBack(() => new SyncService().Synchronize());
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
            }
            return Files(received).Select(n => numbered ? n : n.Substring(5)).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void FilesAreUploadedAndRemovedOnOk()
        {
            using (var root = new IxdaviaRoot())
            {
                // A file without a postURL, or without an EVDERIA element, goes to the configured IxdaviaUrl.
                File.WriteAllText(Config.ConfigFilePath, "<configuration><appSettings><add key='IxdaviaUrl' value='" + Url("config") + "'/></appSettings></configuration>");
                string text = Upload("1234.xml", Url("sync"));
                Upload("77.xml", null);
                File.WriteAllText(Path.Combine(Config.SyncServiceWorkingFolderFullPath, "other.xml"), "<Other><Client/></Other>");

                Assert.Equal(new[] { "config.xml", "config.xml", "sync.xml" }, Synchronize(root));
                string received = Directory.GetFiles(Path.Combine(root.Path, "received"), "*_sync.xml").Single();
                Assert.Equal(text, File.ReadAllText(received));
                Assert.Empty(Files(Config.SyncServiceWorkingFolderFullPath));
                Assert.Empty(Files(Config.SyncServiceBackupFolderFullPath));
            }
        }

        [Fact]
        public void ServerErrorOrNoAnswerKeepsTheFileAndAnotherAnswerMovesItToBackup()
        {
            using (var root = new IxdaviaRoot())
            {
                Upload("1.xml", Url("sync/503"));
                Upload("2.xml", "http://127.0.0.1:" + FreePort() + "/sync");
                string text = Upload("3.xml", Url("sync/500"));
                // An earlier backup of the same client stays, under another name.
                File.WriteAllText(Path.Combine(Config.SyncServiceBackupFolderFullPath, "3.xml"), "earlier");

                Assert.Equal(new[] { "sync_500.xml", "sync_503.xml" }, Synchronize(root));
                Assert.Equal(new[] { "1.xml", "2.xml" }, Files(Config.SyncServiceWorkingFolderFullPath));
                string[] backup = Files(Config.SyncServiceBackupFolderFullPath);
                Assert.Equal(2, backup.Length);
                Assert.Equal(text, File.ReadAllText(Path.Combine(Config.SyncServiceBackupFolderFullPath, "3.xml")));
                Assert.Matches("^3_[0-9a-f]{32}\\.xml$", backup.Single(n => n != "3.xml"));
            }
        }

        [Fact]
        public void SeveralPostUrlsAreEachPostedAndOneOkIsEnough()
        {
            using (var root = new IxdaviaRoot())
            {
                Upload("5.xml", Url("first/503") + "," + Url("second") + "," + Url("third"));
                Assert.Equal(new[] { "0001_first_503.xml", "0002_second.xml", "0003_third.xml" }, Synchronize(root, true));
                Assert.Empty(Files(Config.SyncServiceWorkingFolderFullPath));

                // When none answers ok, the last one's error decides: 503 keeps the file after a 500.
                Upload("6.xml", Url("a/500") + "," + Url("b/503"));
                Synchronize(root);
                Assert.Equal(new[] { "6.xml" }, Files(Config.SyncServiceWorkingFolderFullPath));
                Assert.Empty(Files(Config.SyncServiceBackupFolderFullPath));
            }
        }

        [Fact]
        public void TheServiceDoesNotStartWithoutItsLog()
        {
            using (var root = new IxdaviaRoot())
            {
                File.WriteAllText(Path.Combine(root.Path, "Logs"), "not a folder");
                Assert.Throws<IOException>(() => new SyncService());
            }
        }
    }
}
