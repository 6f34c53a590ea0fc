using System.Text;
using DorreTia.Utility;
using Xunit;

namespace DorreTia.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void Old_user_settings_are_upgraded_step_by_step()
        {
            var json = "{\"Version:\":1.0,\"Hotkeys\":[{\"Function\":0,\"Keys\":[17,49]}]}";

            var settings = DDMUserSettings.FromJson(json);

            Assert.Equal(DDMUserSettingsVersionControl.NewestVersion, settings.Version);
            Assert.Equal(new[] { 0, 14, 15, 16, 17, 18, 20, 11, 19 }, settings.Hotkeys.Select(h => h.Function));
            Assert.Equal(new List<int> { 17, 49 }, settings.Hotkeys[0].Keys);
            Assert.NotNull(settings.Profiles);
            Assert.Equal(DDMUserSettings.NetworkDataAccessState.NotChinaSKU, settings.NetworkDataAccess);
        }

        [Fact]
        public void Current_user_settings_survive_a_json_round_trip_unchanged()
        {
            var settings = DDMUserSettings.CreateDefault();
            settings.Hotkeys[3].Keys = new List<int> { 18, 65 };
            settings.EASpan = true;

            var again = DDMUserSettings.FromJson(settings.ToJson());

            Assert.Equal(settings.ToJson(), again.ToJson());
            Assert.False(again.IsAnyIllegal());
        }

        [Fact]
        public void Exported_settings_import_back_and_a_changed_file_is_refused()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ddm");
            try
            {
                var user = DDMUserSettings.CreateDefault();
                var monitor = new DDMMonitorSettings { Model = "X2700", ServiceTag = "TAG1", PowerNap = 3 };
                Assert.True(DDMSettings.exportSettingstoFile(path, new DDMAppSettings(), user, monitor));

                DDMAppSettings app2 = null; DDMUserSettings user2 = null; DDMMonitorSettings monitor2 = null;
                Assert.True(DDMSettings.getSettingsforImport(path, ref app2, ref user2, ref monitor2));
                Assert.Equal("TAG1", monitor2.ServiceTag);
                Assert.Equal(3, monitor2.PowerNap);
                Assert.Equal(user.Hotkeys.Count, user2.Hotkeys.Count);

                var bytes = File.ReadAllBytes(path);
                bytes[10] ^= 0x01;
                File.WriteAllBytes(path, bytes);
                Assert.False(DDMSettings.getSettingsforImport(path, ref app2, ref user2, ref monitor2));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Settings_from_a_newer_version_are_illegal_for_import()
        {
            var settings = DDMUserSettings.CreateDefault();
            settings.Version = DDMUserSettingsVersionControl.NewestVersion + 1;

            Assert.True(settings.IsAnyIllegal());
        }
    }
}
