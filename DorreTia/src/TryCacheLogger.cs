using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace DorreTia
{
    /// <summary>
    /// The encrypted caches' key and cipher: AES-256-CBC with a random IV written before the data.
    /// The key lives in the user's key container, a file under the local application data that is
    /// protected with DPAPI on Windows; it is made on first use. Also a log line for the callers
    /// that report from inside a try.
    /// </summary>
    public static class TryCacheLogger
    {
        /// <summary>
        /// The hotkey id that the hotkey handlers reserve for this logger's own hotkey.
        /// </summary>
        public const int win32ID = 0x7FFF;

        private static readonly object _lock = new object();

        public static string KeyContainerPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DorreTia", "cache.key");

        public static void LogLine(string message) => Logger.LogLine(LogLevel.Official, message);

        public static byte[] GetAESKeyFromKeyContainer()
        {
            lock (_lock)
            {
                if (File.Exists(KeyContainerPath))
                    return Unprotect(File.ReadAllBytes(KeyContainerPath));

                var key = RandomNumberGenerator.GetBytes(32);
                Directory.CreateDirectory(Path.GetDirectoryName(KeyContainerPath));
                File.WriteAllBytes(KeyContainerPath, Protect(key));
                return key;
            }
        }

        public static byte[] Encrypt(byte[] plain) => Encrypt(plain, GetAESKeyFromKeyContainer());

        public static byte[] Encrypt(byte[] plain, byte[] key)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(plain, aes.IV);
            var result = new byte[aes.IV.Length + cipher.Length];
            Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
            Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
            return result;
        }

        public static byte[] Decrypt(byte[] data) => Decrypt(data, GetAESKeyFromKeyContainer());

        public static byte[] Decrypt(byte[] data, byte[] key)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            var iv = data.AsSpan(0, 16).ToArray();
            return aes.DecryptCbc(data.AsSpan(16), iv);
        }

        private static byte[] Protect(byte[] key) =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? ProtectedData.Protect(key, null, DataProtectionScope.CurrentUser) : key;

        private static byte[] Unprotect(byte[] data) =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser) : data;
    }
}
