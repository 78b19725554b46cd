// Example host of the EVDERIA tools (EVDERIA.Com): what the main application, which is not in this tree,
// does with them when it opens a client from a downloaded SCL file and closes it again. It first
// does the installer's part: the empty database and the offline template go into the EVDERIA folder.
using System;
using System.IO;
using EVDERIA.Com;
using EVDERIA.Common;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: EvderiaComExample.exe <downloaded SCL file>");
            return 2;
        }
        foreach (string name in new[] { Config.EVDERIA_EMPTY_MDB, Config.EVDERIA_OFFLINE_XML })
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(Config.EvderiaFolderFullPath, name), true);

        Tools tools = Tools.Instance;
        tools.SilentMode = true;

        // 1: the working XML is in place and fills the database; 2: a legacy archive filled it.
        int extracted = tools.ExtractXmlFileFromSclFile(Path.GetFullPath(args[0]), false);
        Console.WriteLine("extracted: " + extracted);
        if (extracted == 0)
            return 1;
        if (extracted == 1)
            Console.WriteLine("database filled for client " + tools.FillDBFromXmlFile());
        tools.FixLegacyDB();
        tools.CheckAndFixUserIDConsistence();
        Console.WriteLine("client " + tools.GetClientIDFromDB() + ", user " + tools.GetUserIDFromDB());
        Console.WriteLine("locale " + tools.GetLocale() + ", post URL " + tools.GetPostURL() + ", parent company "
            + tools.CurrentParentCoID + ", implantable dialog " + tools.AllowImplantableDialog);

        tools.CreateXmlFromDB();
        foreach (string file in Directory.GetFiles(Config.SyncServiceWorkingFolderFullPath))
            Console.WriteLine("for upload: " + file);

        tools.KillNoahClient();
        return 0;
    }
}
