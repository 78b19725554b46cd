using System.Globalization;
using System.Threading;
using ValvaVex.BusinessSytem;
using ValvaVex.BusinessSytem.Localization;
using Xunit;

namespace Installer.Tests
{
    public class LocalizedStringTableTests
    {
        [Theory]
        [InlineData("en-US", "Proceed", "NOAH 4 install", "Upgrading NOAH 4 from version 4.15", "Zip code")]
        [InlineData("en-GB", "Proceed", "NOAH 4 install", "Upgrading NOAH 4 from version 4.15", "Postcode")]
        [InlineData("es-ES", "Continuar", "Instalación de NOAH 4", "Actualizando NOAH 4 desde la versión 4.15", "Código postal")]
        [InlineData("ja-JP", "続行", "NOAH 4 のインストール", "NOAH 4 をバージョン 4.15 からアップグレードしています", "郵便番号")]
        public void SetupLabelsAndWorkerStatusesComeInTheUiLanguage(string culture, string proceed, string component, string upgrade, string zipCode)
        {
            // CurrentUICulture belongs to the thread. It is restored in finally so that later
            // tests on this thread keep their language.
            var saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                // The table is reloaded after the culture change, so it reads strings for the
                // culture just set.
                LocalizedStringTable.ReloadLocale();
                Assert.Equal(proceed, LocalizedStringTable.Installer_Proceed);
                Assert.Equal(component, LocalizedStringTable.Installer_Status_Noah4_Install_Component);
                Assert.Equal(upgrade, string.Format(LocalizedStringTable.Installer_Status_Noah4_Upgrade_Description, "4.15"));
                Assert.Equal(zipCode, LocalizedStringTable.ZipCodeLabel);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }

        [Fact]
        public void AMissingKeyGivesAnEmptyString()
        {
            // A missing key gives an empty string, not null and not an exception.
            Assert.Equal("", new USStringProvider().GetLocalizedString("NoSuchLabel"));
        }
    }
}
