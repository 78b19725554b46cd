using System.IO;
using Xunit;

namespace CommonUtil.Tests
{
    /// <summary>
    /// The clock file serves only an executable signed with the library's key; the example is not
    /// signed with it, so reading and setting the clock refuse.
    /// </summary>
    [Collection("Noah machine")]
    public class ClockTests
    {
        [Fact]
        public void ClockRefusesAnUnsignedCallerAndResets()
        {
            using (var temp = new TempFolder())
            {
                string clockFile = Path.Combine(Path.GetDirectoryName(NoahMachine.SettingsFile), "cl.bin");
                File.WriteAllText(clockFile, "set by a signed Noah program");

                Assert.Contains("Clock: not set", NoahMachine.RunExample(temp.Path, "clock"));
                string output;
                Assert.NotEqual(0, NoahMachine.RunExample(temp.Path, out output, "clock", "set"));
                Assert.Contains("System.AccessViolationException: Only PRIVEVEX can access this method", output);
                Assert.True(File.Exists(clockFile));

                NoahMachine.RunExample(temp.Path, "clock", "reset");
                Assert.False(File.Exists(clockFile));
            }
        }
    }
}
