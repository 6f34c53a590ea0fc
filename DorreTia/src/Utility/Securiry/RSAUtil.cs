using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace DorreTia.Utility.Securiry
{
    /// <summary>
    /// The RSA key pair of this user for the data the display manager stores encrypted: made on
    /// first use and kept beside the AES key, protected with DPAPI on Windows.
    /// </summary>
    public class RSAUtil
    {
        private static readonly Lazy<RSAUtil> _instance = new Lazy<RSAUtil>(() => new RSAUtil());
        private readonly RSA _rsa;

        public static string KeyPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DorreTia", "rsa.key");

        public static RSAUtil GetInstance() => _instance.Value;

        private RSAUtil()
        {
            _rsa = RSA.Create(2048);
            if (File.Exists(KeyPath))
            {
                _rsa.ImportRSAPrivateKey(Unprotect(File.ReadAllBytes(KeyPath)), out _);
            }
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(KeyPath));
                File.WriteAllBytes(KeyPath, Protect(_rsa.ExportRSAPrivateKey()));
            }
        }

        public bool Encrypt(bool oaep, byte[] data, out byte[] encrypted)
        {
            encrypted = _rsa.Encrypt(data, oaep ? RSAEncryptionPadding.OaepSHA1 : RSAEncryptionPadding.Pkcs1);
            return true;
        }

        public bool Decrypt(bool oaep, byte[] data, out byte[] decrypted)
        {
            decrypted = _rsa.Decrypt(data, oaep ? RSAEncryptionPadding.OaepSHA1 : RSAEncryptionPadding.Pkcs1);
            return true;
        }

        private static byte[] Protect(byte[] key) =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? ProtectedData.Protect(key, null, DataProtectionScope.CurrentUser) : key;

        private static byte[] Unprotect(byte[] data) =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser) : data;
    }
}
