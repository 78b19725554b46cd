using Privevex.Utility;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    [Collection("Noah machine")]
    public class SettingsTests
    {
        [Fact]
        public void SettingsAreSavedWithTheirTypesAndReadBack()
        {
            NoahSettings.NoahInstallationGuid = "6f1c2a52-0000-4000-8000-000000000001";
            // The "x" is not a number, so it is dropped when the setting is read back as integers.
            NoahSettings.LegacyValidationUncheckedDT = "5,x,16";

            // The settings file is read directly, under the same mutex, to check what is stored.
            var file = new SettingsCollection(NoahMachine.SettingsFile, NoahMachine.SettingsMutex);
            Assert.Equal("6f1c2a52-0000-4000-8000-000000000001", file["NoahInstallationGuid"]);
            // This setting is stored Base64-encoded under the key "WSIDTB".
            Assert.Equal(Util.Base64Encode("5,x,16"), file["WSIDTB"]);
            Assert.Equal(4, file["Version"]);
            Assert.Equal(new[] { 5, 16 }, NoahSettings.GetLegacyValidationUncheckedDT());
            Assert.False(NoahSettings.UseCOMConverters);
        }
    }
}
