using System;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using log4net.Appender;
using log4net.Config;
using Privevex.Noah.ClientCore;
using Privevex.Noah.ClientService;
using Xunit;

namespace NoahClient.Tests
{
    /// <summary>
    /// The service's events in this process (Mono never raises power or session events), the
    /// single-instance check and the data lock. The lines the code logs are kept in memory.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// One appender for the whole class, so every test can read the lines logged by the code
        /// under test.
        /// </summary>
        static readonly MemoryAppender Logged = new MemoryAppender();

        static ServiceTests()
        {
            // The static constructor runs once, so logging is set up before the first test and
            // never twice.
            BasicConfigurator.Configure(Logged);
        }

        class TestService : NCService
        {
            public void Start() { OnStart(new string[0]); }
            public void Stop() { OnStop(); }
            public void Power(PowerBroadcastStatus status) { OnPowerEvent(status); }
            public void Session(SessionChangeReason reason)
            {
                // SessionChangeDescription has no public constructor, so it is built by reflection
                // from the reason and session id 1.
                OnSessionChange((SessionChangeDescription)Activator.CreateInstance(typeof(SessionChangeDescription),
                    BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { reason, 1 }, null));
            }
        }

        static object CallProgram(string name, params object[] args)
        {
            // Program is not public, so its static methods are found by name and called through
            // reflection.
            return typeof(NCService).Assembly.GetType("Privevex.Noah.ClientService.Program")
                .GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        static void WaitForPing(ClientRoot root, int after)
        {
            // Waits up to 100 × 50 ms = 5 s for the count to pass after.
            for (int i = 0; i < 100 && root.PingCount <= after; i++)
                Thread.Sleep(50);
            Assert.True(root.PingCount > after, "no ping");
        }

        [Fact]
        public void SuspendStopsThePingsResumeRestartsThemLogoffResetsPatientAndUser()
        {
            ClientRoot.PingInterval = 20;
            var service = new TestService();
            service.Start();
            // Start sets Global.g_Root; Stop must clear it again, which is checked after the
            // finally.
            ClientRoot root = Global.g_Root;
            try
            {
                WaitForPing(root, 0);

                service.Power(PowerBroadcastStatus.Suspend);
                Assert.False(root.Connected);
                int pings = root.PingCount;
                // Long enough for pings to arrive if the suspend had not stopped them.
                Thread.Sleep(200);
                Assert.Equal(pings, root.PingCount);

                service.Power(PowerBroadcastStatus.ResumeSuspend);
                Assert.True(root.Connected);
                WaitForPing(root, pings);
                // The resume holds the data lock under the client's own instance id.
                string[] resume = Logged.GetEvents().Select(e => e.RenderedMessage).Where(m => m.StartsWith("C34Resume")).ToArray();
                Assert.Equal(new[] { "C34Resume EnterWriteLock instance:" + root.InstanceID, "C34Resume ExitWriteLock instance:" + root.InstanceID }, resume);

                root.CurrentPatient = "P1";
                root.CurrentUser = "U1";
                // A lock keeps the patient; only a logoff clears patient and user.
                service.Session(SessionChangeReason.SessionLock);
                Assert.Equal("P1", root.CurrentPatient);
                service.Session(SessionChangeReason.SessionLogoff);
                Assert.Null(root.CurrentPatient);
                Assert.Null(root.CurrentUser);
            }
            finally
            {
                service.Stop();
            }
            Assert.Null(Global.g_Root);
        }

        [Fact]
        public void ASecondStartIsRefusedWhileTheFirstHoldsTheMutex()
        {
            // This check takes the mutex, so Main2 then finds a client running and returns 1.
            Assert.False((bool)CallProgram("IsNoahClientRunning"));
            try
            {
                Assert.Equal(1, (int)CallProgram("Main2", new object[] { new string[0] }));
            }
            finally
            {
                // Releases the mutex so the next check finds it free; the last Cleanup releases
                // the one that check takes.
                CallProgram("Cleanup");
            }
            Assert.False((bool)CallProgram("IsNoahClientRunning"));
            CallProgram("Cleanup");
        }

        [Fact]
        public void TheWriteLockExcludesOthersUntilItIsLeft()
        {
            // Starts at -1 so a thread that never assigns it fails both asserts.
            int held, other = -1;
            Lock.dl.EnterWriteLock(7, "Test", out held, -1, null);
            // On another thread instance 8 gives up after 100, and 0 means it did not get the
            // lock.
            var t = new Thread(() => Lock.dl.EnterWriteLock(8, "Test", out other, 100, null));
            t.Start();
            t.Join();
            Assert.Equal(0, other);
            // The refused wait logs which instance holds the lock.
            Assert.Contains(Logged.GetEvents(), e => e.RenderedMessage.Contains("held by instance:7"));
            Lock.dl.ExitWriteLock(7, "Test", held);

            // Once 7 has left, 8 gets it (1) and leaves it again so no later test is blocked.
            t = new Thread(() => { Lock.dl.EnterWriteLock(8, "Test", out other, 100, null); Lock.dl.ExitWriteLock(8, "Test", other); });
            t.Start();
            t.Join();
            Assert.Equal(1, other);
        }
    }
}
