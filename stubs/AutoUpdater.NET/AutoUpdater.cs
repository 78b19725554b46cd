// Stand-in for AutoUpdater.NET (its published build is Windows-only): Start reads the update description
// (an XML "appcast" whose item holds version and url) in the background and, when it names a newer
// version than the calling program's, asks whether to open the download. Errors are not reported.
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Start(string appCast)
        {
            Version installed = Assembly.GetCallingAssembly().GetName().Version;
            TaskScheduler ui = SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default;
            Task.Run(() =>
            {
                using (var client = new WebClient())
                {
                    return XDocument.Parse(client.DownloadString(appCast));
                }
            }).ContinueWith(task =>
            {
                if (task.IsFaulted) return;
                XElement item = task.Result.Root.Element("item") ?? task.Result.Root;
                var version = new Version((string)item.Element("version"));
                string url = (string)item.Element("url");
                if (version <= installed) return;
                if (MessageBox.Show($"Update available: version {version} (installed: {installed}).\nOpen the download now?",
                        "Update", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                {
                    Process.Start(url);
                }
            }, ui);
        }
    }
}
