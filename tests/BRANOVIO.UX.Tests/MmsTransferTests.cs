using System.Security.Cryptography;
using System.Text;
using BRANOVIO._0_UX.DorreTia.Utility.MMS;
using DorreTia.Utility;
using Xunit;

namespace BRANOVIO.UX.Tests
{
    /// <summary>
    /// The monitor settings (.mms) transfer: the import keeps the chosen file per model in the
    /// OSDClone folder, and each monitor of that model is given the settings read back from it.
    /// The export and import commands themselves name WinForms types, so they run on Windows only.
    /// </summary>
    public class MmsTransferTests : IDisposable
    {
        private const string Model = "U2725QE";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "mms-" + Guid.NewGuid());

        public MmsTransferTests()
        {
            // The data folders start from the Windows profile variables.
            Environment.SetEnvironmentVariable("USERPROFILE", folder);
            Environment.SetEnvironmentVariable("LOCALAPPDATA", folder);
            ProgramDataHandler.UserProfilePth = folder;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void An_exported_file_gives_back_its_settings_and_a_corrupted_checksum_is_refused()
        {
            byte[] settings = Enumerable.Range(1, DDMMMS.SETTINGS_LENGTH).Select(i => (byte)i).ToArray();
            // As the export writes it: version 1, model and service tag in 16 bytes each, the
            // settings, then the SHA-256 of all that.
            byte[] data = BitConverter.GetBytes(1).Concat(Field(Model)).Concat(Field("ST0001A")).Concat(settings).ToArray();
            byte[] file = data.Concat(SHA256.HashData(data)).ToArray();
            string stored = DDMMMSUX.GetOSDCloneBinFilePath(Model);
            File.WriteAllBytes(stored, file);

            Assert.Equal(settings, DDMMMS.ReadImportedSettings(Model));

            file[40] ^= 0x01;
            File.WriteAllBytes(stored, file);
            Assert.Null(DDMMMS.ReadImportedSettings(Model));
        }

        [Fact]
        public void A_version_0_file_is_read_in_the_version_1_layout()
        {
            byte[] settings = Enumerable.Range(1, 80).Select(i => (byte)i).ToArray();
            Assert.True(DDMSettings.exportMMStoFile(DDMMMSUX.GetOSDCloneBinFilePath(Model), Model, "ST0001A", settings));

            Assert.Equal(new byte[6].Concat(settings), DDMMMS.ReadImportedSettings(Model));
        }

        private static byte[] Field(string text)
        {
            byte[] field = new byte[16];
            Encoding.ASCII.GetBytes(text).CopyTo(field, 0);
            return field;
        }
    }
}
