using System;
using System.Collections;
using System.Configuration.Install;
using System.Reflection;
using BRIVAVIK.CustomActions;

namespace CustomActionsHost
{
    /// <summary>
    /// Does Windows Installer's part for the sync MSI's custom actions:
    /// CustomActionsHost install|uninstall|rollback Name=Value...
    /// The values (InstallDir, SNSID, INSTALLMODE, Reinstall, removeprop, upgradeprop) go into Context as the
    /// MSI's CustomActionData does, then the events the actions handle are raised in Windows Installer's order.
    /// Mono's Installer raises no events from Install, Uninstall or Rollback, so they are raised here.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            CustomActions actions = new CustomActions();
            actions.Context = new InstallContext();
            for (int i = 1; i < args.Length; i++)
            {
                string[] parameter = args[i].Split(new[] { '=' }, 2);
                actions.Context.Parameters[parameter[0]] = parameter[1];
            }

            IDictionary savedState = new Hashtable();
            switch (args[0])
            {
                case "install":
                    Raise(actions, "OnBeforeInstall", savedState);
                    Raise(actions, "OnAfterInstall", savedState);
                    break;
                case "uninstall":
                    Raise(actions, "OnBeforeUninstall", savedState);
                    Raise(actions, "OnAfterUninstall", savedState);
                    break;
                case "rollback":
                    Raise(actions, "OnAfterRollback", savedState);
                    break;
            }
        }

        static void Raise(Installer installer, string method, IDictionary savedState)
        {
            typeof(Installer).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, new object[] { savedState });
        }
    }
}
