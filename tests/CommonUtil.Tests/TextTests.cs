using System.IO;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    [Collection("Noah machine")]
    public class TextTests
    {
        [Fact]
        public void WithoutTheResourceAssembliesTextsFallBackToTheFatalErrorText()
        {
            // Without the resource assemblies, lookups return this fatal-error text with id 50125
            // instead of throwing.
            Assert.StartsWith("50125: Fatal error loading PatientName.. Fatal eror occured", Text.Get("PatientName"));

            int id;
            string title, message;
            Text.GetError("DbLocked", out id, out title, out message);
            Assert.Equal(50125, id);
            Assert.Equal("Fatal error loading ErrorMessagesRes:DbLocked.", title);
        }

        [Fact]
        public void HelpIsLookedUpInTheLanguageSet()
        {
            // SetLanguage returns the previous language. The language is process-wide, so it is
            // restored in finally.
            int previous = Text.SetLanguage(1030);
            try
            {
                Assert.Equal(1030, Text.GetLanguage());
                using (var temp = new TempFolder())
                {
                    File.WriteAllText(Path.Combine(temp.Sub("en-US"), "NoahHelp.chm"), "");
                    // Only an en-US folder exists: under 1030 no help file is found, and under
                    // 1033 (en-US) it is.
                    Assert.False(Text.LoadHelpText(default(HelpTextID), temp.Path, "NoahHelp.chm"));
                    Assert.Equal(1030, Text.SetLanguage(1033));
                    Assert.True(Text.LoadHelpText(default(HelpTextID), temp.Path, "NoahHelp.chm"));
                }
            }
            finally
            {
                Text.SetLanguage(previous);
            }
        }
    }
}
