using System;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    public class CmdLineTests
    {
        [Fact]
        public void BusinessApiCommandLineRoundTrips()
        {
            string arg = Util.MakeCmdLineBusinessAPI(new CmdLineBusinessAPI(CmdLineBusinessAPI.AppToConnectType.UserManager, 4001, true, "Vendor.PlugIn"));
            // The module id, StartHidden as 1 and the plug-in name follow their keys with no
            // separators. The plug-in comes last, so it may contain dots.
            Assert.Equal("-NoahBusinessAPIAppToConnect2Module4001StartHidden1PlugInVendor.PlugIn", arg);

            // The parser looks through all arguments, so an unrelated "-x" before it is skipped.
            CmdLineBusinessAPI parsed = Util.ParseCmdLineBusinessAPI(new[] { "-x", arg });
            Assert.Equal(CmdLineBusinessAPI.AppToConnectType.UserManager, parsed.AppToConnect);
            Assert.Equal(4001, parsed.ModuleID);
            Assert.True(parsed.StartHidden);
            Assert.Equal("Vendor.PlugIn", parsed.PlugIn);
            // The prefix alone, with no values, is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => Util.ParseCmdLineBusinessAPI(new[] { "-NoahBusinessAPIModule" }));
        }

        [Fact]
        public void ModuleApiCommandLineRoundTrips()
        {
            // Milliseconds and DateTimeKind.Local must survive the round trip, as checked below.
            var actionGroup = new DateTime(2024, 3, 5, 14, 30, 15, 250, DateTimeKind.Local);
            string arg = Util.MakeCmdLineModuleAPI(new CmdLineModuleAPI(4001, 17, null, null, actionGroup, true));

            CmdLineModuleAPI parsed = Util.ParseCmdLineModuleAPI(new[] { arg });
            Assert.Equal(4001, parsed.ModuleID);
            Assert.Equal(17, parsed.ActionID);
            Assert.Null(parsed.UnboundActionID);
            Assert.Equal(actionGroup, parsed.ActionGroup);
            Assert.Equal(DateTimeKind.Local, parsed.ActionGroup.Value.Kind);
            Assert.True(parsed.Print);
            // Action and UnboundAction in one argument are refused.
            Assert.Throws<ArgumentException>(() => Util.ParseCmdLineModuleAPI(new[] { "-NoahModuleAPIAction=1UnboundAction=2" }));
        }
    }
}
