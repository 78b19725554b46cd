using System.Globalization;
using System.Threading;
using ValvaVex.BusinessSytem;
using ValvaVex.BusinessSytem.Localization;
using Xunit;

namespace Installer.Tests
{
    public class LocalizedStringTableTests
    {
        [Fact]
        public void EnglishLabelsComeFromTheEmbeddedTranslation()
        {
            var saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                LocalizedStringTable.ReloadLocale();
                Assert.Equal("NOAH 4 install", LocalizedStringTable.Installer_Status_Noah4_Install_Component);
                Assert.Equal("Upgrading NOAH 4 from version 4.15", string.Format(LocalizedStringTable.Installer_Status_Noah4_Upgrade_Description, "4.15"));
                Assert.Equal("An error occurred: disk full", LocalizedStringTable.GetGenericErrorMessage("disk full"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }

        [Fact]
        public void AMissingKeyGivesAnEmptyString()
        {
            Assert.Equal("", new USStringProvider().GetLocalizedString("NoSuchLabel"));
        }

        [Fact]
        public void ALocaleWithoutItsOwnFileGivesEmptyLabels()
        {
            Assert.Equal("", new GBStringProvider().GetLocalizedString("Installer_Close"));
        }
    }
}
