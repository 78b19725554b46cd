/*
 * Tests the EVDERIA Tools singleton end to end. Each test makes an IxdaviaRoot (a temp root named
 * by IXDAVIA_FOLDER, holding the empty database and the offline template) and writes the config
 * file and a download at the SCL path. It then runs the Tools calls through root.Run in an
 * application domain of their own, which hands back a single result string. The test then checks
 * that string, the SQLite database through IxdaviaRoot.Sql, and the upload XML that
 * CreateXmlFromDB writes to the sync service working folder. The cases are a plain XML download,
 * settings fallbacks, a legacy tar download with and without the seed database, and ending a
 * process named NoahClient.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using EVDERIA.Com;
using EVDERIA.Common;
using ICSharpCode.SharpZipLib.Tar;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// IxdaviaRoot sets IXDAVIA_FOLDER for the whole process, so these tests share that collection
    /// and run one at a time, both here and alongside the sync service tests.
    /// </summary>
    [Collection("IXDAVIA_FOLDER")]
    public class EvderiaToolsTests
    {
        // A download as the server writes it: text escaped once more inside the XML (a dashboard alert's too), a
        // post URL with a query, Base64 binaries, placeholder rows with a Dummy child, an unknown birth date, an
        // action that is the edit (10) of an archived one (9), and a reference from 11 to 10.
        const string Download = @"<?xml version='1.0' encoding='utf-8'?>
<EVDERIA locale='fr-CA' postURL='http://127.0.0.1:9/scl?id=1&amp;k=2'>
<User><UserID>7</UserID><Initials>ABCD</Initials><Name>Anna</Name><Password>pw</Password><parentco_id>PC-100</parentco_id><clinic_id>CL-7</clinic_id><CreateDate>2020-01-15 09:30:00</CreateDate><Rights>255</Rights></User>
<AllowImplantableHearingDialog>1</AllowImplantableHearingDialog>
<UserSetups><UserSetup><Dummy>1</Dummy></UserSetup><UserSetup><UserID>7</UserID><ModuleID>3</ModuleID><SetupData>AQID</SetupData></UserSetup></UserSetups>
<ManufacturerSetups><ManufacturerSetup><ManufacturerID>12</ManufacturerID><Key>fit</Key><SetupData>BAUG</SetupData></ManufacturerSetup></ManufacturerSetups>
<Client><ClientID>1234</ClientID><ClientNo>C-1234</ClientNo><CreateDate>2019-05-02 10:00:00</CreateDate><FirstName>Max</FirstName><LastName>Muster &amp;amp; Sohn</LastName><Gender>1</Gender><BirthDate>0000-00-00</BirthDate><City>Munich</City><Insurance1>AOK</Insurance1><Physician>Dr. W</Physician><Comments>mornings</Comments><PatientGuid>3f2b6c1e-0d4a-4e7b-9a51-2c8e7f1d0b93</PatientGuid>
<Sessions><Session><SessionID>55</SessionID><CreateDate>2021-02-03 11:00:00</CreateDate><Actions>
<Action><ActionID>10</ActionID><CreateDate>2021-02-03 11:07:00</CreateDate><ModuleID>3</ModuleID><Description>edited</Description><PublicData>DQ4P</PublicData><Removed>False</Removed><Hidden>False</Hidden><Archived>False</Archived><OriginalActionID>9</OriginalActionID></Action>
<Action><ActionID>11</ActionID><CreateDate>2021-02-03 11:09:00</CreateDate><ModuleID>4</ModuleID><Description>fitting</Description><Removed>False</Removed><Hidden>True</Hidden><Archived>False</Archived><OriginalActionID></OriginalActionID></Action>
<Action><ActionID>9</ActionID><CreateDate>2021-02-03 11:05:00</CreateDate><ModuleID>3</ModuleID><Description>audiogram</Description><PublicData>CgsM</PublicData><Removed>False</Removed><Hidden>False</Hidden><Archived>True</Archived><OriginalActionID></OriginalActionID></Action>
</Actions></Session></Sessions>
<DashBoards><DashBoard><LastModifiedUtc>2021-02-04 08:00:00</LastModifiedUtc><ReceivedUtc>2021-02-04 07:59:00</ReceivedUtc><AppModuleId>3</AppModuleId><Guid>0c9d8e7f-1a2b-4c3d-8e9f-a0b1c2d3e4f5</Guid><IconUrl></IconUrl><ModuleParameter></ModuleParameter><ModuleId>3</ModuleId><Url></Url><ActionId>10</ActionId><PatientGuid>3f2b6c1e-0d4a-4e7b-9a51-2c8e7f1d0b93</PatientGuid><Description>check &amp;amp; call</Description><Category>task</Category><NotificationActionId></NotificationActionId><AssigneeUserId>7</AssigneeUserId><IsRead>T</IsRead><Group></Group><Priority>2</Priority></DashBoard></DashBoards>
</Client>
<ClientSetups><ClientSetup><ModuleID>3</ModuleID><SetupData>BwgJ</SetupData></ClientSetup></ClientSetups>
<PatientIdentifications><PatientIdentification><ManufacturerID>12</ManufacturerID><Identification>HA-778</Identification></PatientIdentification></PatientIdentifications>
<ActionReferences><ActionReference><ActionID>11</ActionID><Reference>10</Reference></ActionReference></ActionReferences>
</EVDERIA>";

        static string Scl
        {
            // The variable is read on every call, so the path follows the current test's root,
            // including inside the job's domain, which shares the process environment; outside an
            // IxdaviaRoot the variable is null and Path.Combine throws.
            get { return Path.Combine(Environment.GetEnvironmentVariable("IXDAVIA_FOLDER"), "download.scl"); }
        }

        static void WriteConfig(string root)
        {
            // The fallbacks asserted below come from here: EvderiaID SN-1 becomes the exported
            // SNNID, es-ES stands in for an unusable download locale, and the cfg URL is used when
            // the download gives no post URL or is told to be ignored.
            File.WriteAllText(Path.Combine(root, "EVDERIA.config"), "<configuration><appSettings><add key='EvderiaID' value='SN-1'/>"
                + "<add key='IxdaviaUrl' value='http://127.0.0.1:9/cfg'/><add key='DefaultLocale' value='es-ES'/></appSettings></configuration>");
        }

        static XElement Export(string clientId)
        {
            // CreateXmlFromDB names the upload file after the client ID, e.g. 1234.xml.
            return XElement.Load(Path.Combine(Config.SyncServiceWorkingFolderFullPath, clientId + ".xml"));
        }

        [Fact]
        public void DownloadFillsTheDatabaseAndComesBackInTheUploadFile()
        {
            using (var root = new IxdaviaRoot())
            {
                WriteConfig(root.Path);
                // A plain XML file at the SCL path; the legacy tests write a tar there instead.
                File.WriteAllText(Scl, Download);

                // The lambda runs in the other domain and can pass back only what it stores with
                // SetData("result"), so the values are packed into one string.
                string result = root.Run(() =>
                {
                    Tools tools = Tools.Instance;
                    tools.SilentMode = true;
                    // Expected to be 1 for this XML download; the two-entry legacy tar yields 2.
                    int extracted = tools.ExtractXmlFileFromSclFile(Scl, false);
                    int clientId = tools.FillDBFromXmlFile();
                    tools.CreateXmlFromDB();
                    AppDomain.CurrentDomain.SetData("result", extracted + "|" + clientId);
                });

                Assert.Equal("1|1234", result);
                string mdb = root.Evderia(Config.EVDERIA_MDB);
                // The download's ABCD comes back as ABC.
                Assert.Equal("ABC", IxdaviaRoot.Sql(mdb, "select Initials from [User]"));
                // The download holds &amp;amp;, which XML parsing turns into &amp;; the fill
                // unescapes once more, so the database stores a bare &.
                Assert.Equal("Muster & Sohn", IxdaviaRoot.Sql(mdb, "select LastName from Client"));

                XElement xml = Export("1234");
                // Attribute values come back XML-decoded, so &amp;k=2 in the file reads as &k=2.
                Assert.Equal("fr-CA http://127.0.0.1:9/scl?id=1&k=2", xml.Attribute("locale").Value + " " + xml.Attribute("postURL").Value);
                XElement user = xml.Element("User");
                // SNNID is not in the download at all; it is SN-1 from the config file.
                Assert.Equal("7 PC-100 CL-7 SN-1", string.Join(" ", new[] { "UserID", "parentco_id", "clinic_id", "SNNID" }.Select(n => user.Element(n).Value)));
                // In the download the Dummy placeholder row comes before the real UserSetup, so
                // Last() picks the real one.
                Assert.Equal("AQID", xml.Element("UserSetups").Elements().Last().Element("SetupData").Value);
                Assert.Equal("BwgJ", xml.Element("ClientSetups").Elements().Last().Element("SetupData").Value);
                Assert.Equal("HA-778", xml.Element("PatientIdentifications").Elements().Last().Element("Identification").Value);

                XElement client = xml.Element("Client");
                // The export escapes the text once more, as the server sent it, so UnescapeXML is
                // needed to get back the plain name.
                Assert.Equal("Muster & Sohn", Util.UnescapeXML(client.Element("LastName").Value));
                // The unknown birth date 0000-00-00 passes through unchanged.
                Assert.Equal("0000-00-00 mornings AOK Dr. W", string.Join(" ", new[] { "BirthDate", "Comments", "Insurance1", "Physician" }.Select(n => client.Element(n).Value)));

                // Inserted in ID order 9, 10, 11 as 1, 2, 3: the edit names its original by the new ID.
                var actions = client.Descendants("Action").Where(a => a.Element("Dummy") == null)
                    .Select(a => string.Join(" ", new[] { "ActionID", "Description", "OriginalActionID", "Archived", "PublicData" }.Select(n => a.Element(n).Value)));
                // Trace: 9, 10 and 11 get IDs 1, 2 and 3; action 10's original 9 becomes 1; only 9
                // is archived; 11 is hidden but not archived and has no PublicData, hence the
                // empty last field.
                Assert.Equal(new[] { "1 audiogram  True CgsM", "2 edited 1 False DQ4P", "3 fitting  False " }, actions.ToArray());
                XElement reference = xml.Element("ActionReferences").Elements().Last();
                // The reference from 11 to 10 is renumbered to 3 to 2.
                Assert.Equal("3 2", reference.Element("ActionID").Value + " " + reference.Element("Reference").Value);

                XElement dashboard = client.Element("DashBoards").Element("DashBoard");
                // The Description is escaped again like LastName; IsRead T and Priority 2 pass
                // through as given.
                Assert.Equal("check & call T 2", Util.UnescapeXML(dashboard.Element("Description").Value) + " " + dashboard.Element("IsRead").Value + " " + dashboard.Element("Priority").Value);
            }
        }

        [Fact]
        public void SettingsComeFromTheDownloadOrTheConfigFile()
        {
            using (var root = new IxdaviaRoot())
            {
                WriteConfig(root.Path);
                // An invalid culture in the download, so the locale must come from the config's
                // DefaultLocale.
                File.WriteAllText(Scl, Download.Replace("fr-CA", "not-a-culture"));

                string result = root.Run(() =>
                {
                    Tools tools = Tools.Instance;
                    tools.SilentMode = true;
                    string missing;
                    // Before any extraction there is no SCL to read the locale from, and GetLocale
                    // throws.
                    try { tools.GetLocale(); missing = "read"; }
                    catch (FileNotFoundException) { missing = "no SCL"; }
                    tools.ExtractXmlFileFromSclFile(Scl, false);
                    // GetLocale is called twice to check that the second call returns the same
                    // es-ES; the post URL, parent company and the implantable dialog flag (1 in
                    // the download) come from the extracted download.
                    string read = string.Join(" ", missing, tools.GetLocale(), tools.GetLocale(), tools.GetPostURL(), tools.CurrentParentCoID,
                        tools.AllowImplantableDialog, tools.ImplantableDialogEnabled);
                    // With these two flags set, the same Tools instance returns en-US and the
                    // config's cfg URL instead of the download's values.
                    tools.SkipLocale = true;
                    tools.ReadPostUrlFromConfigFile = true;
                    AppDomain.CurrentDomain.SetData("result", read + " " + tools.GetLocale() + " " + tools.GetPostURL());
                });

                // Trace: "no SCL", es-ES twice, the download's post URL, PC-100, True, True, then
                // en-US and the cfg URL.
                Assert.Equal("no SCL es-ES es-ES http://127.0.0.1:9/scl?id=1&k=2 PC-100 True True en-US http://127.0.0.1:9/cfg", result);
            }
        }

        /// <summary>
        /// A legacy (Noah 2) download: a tar of the client's NOAH.MDB, without the tables and columns that
        /// came later and without a user, and NOAH.xml with the demographics.
        /// </summary>
        static void WriteLegacyDownload(IxdaviaRoot root, bool useSeedMdb)
        {
            string folder = Path.Combine(root.Path, "legacy");
            Directory.CreateDirectory(folder);
            string mdb = Path.Combine(folder, "NOAH.MDB");
            // The database starts from the installer's empty one and is cut back to the legacy
            // shape.
            File.Copy(root.Evderia(Config.EVDERIA_EMPTY_MDB), mdb);
            // Removes four tables and three columns from the current schema, then adds client 77
            // with one session and one action, so the tests can see whether this data is kept.
            IxdaviaRoot.Sql(mdb, "drop table ArchivedActions; drop table ManufacturerSetup; drop table PatientIdentification; drop table Preference;"
                + "alter table [Action] drop column IsArchived; alter table [Action] drop column OriginalActionID; alter table Client drop column Comments;"
                + "insert into Client (ClientID, ClientNo, FirstName) values (77, '77', 'old');"
                + "insert into [Session] (ClientID, CreateDate) values (77, '2004-01-01 09:00:00');"
                + "insert into [Action] (SessionID, ModuleID, Description) values (1, 3, 'legacy audiogram');");
            // The bool concatenates as True or False; the rest is the demographics that the export
            // should show.
            File.WriteAllText(Path.Combine(folder, "NOAH.xml"), "<NOAH><Client ParentCompanyNo='PC-9' ClientNo='77' UseSeedMDB='" + useSeedMdb
                + "' Gender='Female' BirthDate='03/24/1956 12:00:00 PM' CreateDate='01/02/2003 10:00:00 AM' PatientFirstName='Eva'"
                + " PatientLastName='Lind' PatientMiddleName='M' Address1='1 Main St' Address2='' State='ON' PostalCode='K1A' City='Ottawa'"
                + " HomeTelephone='613 1' WorkTelephone='613 2' Insurance1='INS1' Insurance2='INS2' Physician='DOC' Referral='REF'/></NOAH>");
            // Overwrites the SCL path with a tar of the two files.
            using (TarArchive tar = TarArchive.CreateOutputTarArchive(File.Create(Scl), Encoding.UTF8))
            {
                foreach (string file in new[] { mdb, Path.Combine(folder, "NOAH.xml") })
                {
                    TarEntry entry = TarEntry.CreateEntryFromFile(file);
                    // The entry is renamed to the bare file name so the archive holds NOAH.MDB and
                    // NOAH.xml at its top level, not under the temp folder path.
                    entry.Name = Path.GetFileName(file);
                    tar.WriteEntry(entry, false);
                }
            }
        }

        [Fact]
        public void LegacyDownloadWithSeedIsFilledFromTheOfflineTemplate()
        {
            using (var root = new IxdaviaRoot())
            {
                WriteConfig(root.Path);
                WriteLegacyDownload(root, true);

                string result = root.Run(() =>
                {
                    Tools tools = Tools.Instance;
                    tools.SilentMode = true;
                    int extracted = tools.ExtractXmlFileFromSclFile(Scl, false);
                    tools.CreateXmlFromDB();
                    AppDomain.CurrentDomain.SetData("result", extracted + "|" + tools.GetClientIDFromDB() + "|" + tools.GetUserIDFromDB());
                });

                // Trace: two tar entries, client 77, and user ID 4 for a download that carried no
                // user.
                Assert.Equal("2|77|4", result);
                XElement xml = Export("77");
                // The legacy XML has no locale or post URL, so en-US and the config URL are used;
                // parentco_id is ParentCompanyNo from NOAH.xml.
                Assert.Equal("en-US http://127.0.0.1:9/cfg PC-9", xml.Attribute("locale").Value + " " + xml.Attribute("postURL").Value + " " + xml.Element("User").Element("parentco_id").Value);
                XElement client = xml.Element("Client");
                // Female is stored as gender 2, and the US-style birth date becomes 1956-03-24
                // 12:00:00.
                Assert.Equal("Eva Lind 2 1956-03-24 12:00:00 Ottawa INS1 INS2 DOC REF", string.Join(" ", new[] { "FirstName", "LastName", "Gender", "BirthDate",
                    "City", "Insurance1", "Insurance2", "Physician", "Referral" }.Select(n => client.Element(n).Value)));
                // With the seed in use, the legacy database's action is not carried over; only
                // Dummy placeholder rows may appear.
                Assert.DoesNotContain(client.Descendants("Action"), a => a.Element("Dummy") == null);
            }
        }

        [Fact]
        public void LegacyDatabaseIsUpgradedGetsItsUserAndKeepsItsData()
        {
            using (var root = new IxdaviaRoot())
            {
                WriteConfig(root.Path);
                WriteLegacyDownload(root, false);

                string result = root.Run(() =>
                {
                    Tools tools = Tools.Instance;
                    tools.SilentMode = true;
                    int extracted = tools.ExtractXmlFileFromSclFile(Scl, false);
                    // Without the seed, the legacy database is kept; these two calls are made in
                    // this order before the export.
                    tools.FixLegacyDB();
                    tools.CheckAndFixUserIDConsistence();
                    tools.CreateXmlFromDB();
                    AppDomain.CurrentDomain.SetData("result", extracted + "|" + tools.GetClientIDFromDB() + "|" + tools.GetUserIDFromDB());
                });

                Assert.Equal("2|77|4", result);
                string mdb = root.Evderia(Config.EVDERIA_MDB);
                // The client row is tied to user 4, the same ID that GetUserIDFromDB returns.
                Assert.Equal("4", IxdaviaRoot.Sql(mdb, "select UserID from Client"));
                // All four dropped tables are back.
                Assert.Equal("4", IxdaviaRoot.Sql(mdb, "select count(*) from sqlite_master where name in ('ArchivedActions', 'ManufacturerSetup', 'PatientIdentification', 'Preference')"));
                // The two dropped Action columns and Client.Comments are back, so the sum is 3.
                Assert.Equal("3", IxdaviaRoot.Sql(mdb, "select (select count(*) from pragma_table_info('Action') where name in ('isArchived', 'OriginalActionID'))"
                    + " + (select count(*) from pragma_table_info('Client') where name = 'Comments')"));
                XElement client = Export("77").Element("Client");
                // CreatedBy is expected to be empty, which leaves the trailing space in the joined
                // string.
                Assert.Equal("Eva Lind 2 1956-03-24 12:00:00 Ottawa INS1 INS2 DOC REF ", string.Join(" ", new[] { "FirstName", "LastName", "Gender", "BirthDate", "City",
                    "Insurance1", "Insurance2", "Physician", "Referral", "CreatedBy" }.Select(n => client.Element(n).Value)));
                // The legacy audiogram inserted into the cut-down database survives the upgrade.
                Assert.Equal("legacy audiogram", client.Descendants("Action").Last().Element("Description").Value);
            }
        }

        [Fact]
        public void KillNoahClientEndsAProcessOfThatName()
        {
            using (var root = new IxdaviaRoot())
            {
                string program = Path.Combine(root.Path, "NoahClient");
                // A copy of sleep named NoahClient gives a process with that name that stays up
                // for 60 seconds unless something ends it.
                File.Copy("/bin/sleep", program);
                using (Process noahClient = Process.Start(program, "60"))
                {
                    root.Run(() => Tools.Instance.KillNoahClient());
                    // Exiting within five seconds shows that KillNoahClient ended it; sleep alone
                    // would run for 60.
                    Assert.True(noahClient.WaitForExit(5000));
                }
            }
        }
    }
}
