using System.Security.Cryptography;

namespace DorreTia.Utility
{
    /// <summary>
    /// Wraps Windows DPAPI for the current user; both methods return null when the operation fails.
    /// </summary>
    public class DataProteciton
    {
        public static byte[] Protect(byte[] data)
        {
            try
            {
                // Encrypt the data using DataProtectionScope.CurrentUser. The result can be decrypted
                //  only by the same current user.
                return ProtectedData.Protect(data, s_additionalEntropy, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException e)
            {
                Logger.LogLine(LogLevel.Debug, "Data was not encrypted. An error occurred.");
                Logger.LogLine(LogLevel.Debug, e.ToString());
                return null;
            }
        }

        public static byte[] Unprotect(byte[] data)
        {
            try
            {
                //Decrypt the data using DataProtectionScope.CurrentUser.
                return ProtectedData.Unprotect(data, s_additionalEntropy, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException e)
            {
                Logger.LogLine(LogLevel.Debug, "Data was not decrypted. An error occurred.");
                Logger.LogLine(LogLevel.Debug, e.ToString());
                return null;
            }
        }

        public static byte[] CreateRandomEntropy()
        {
            // 16 random bytes of extra entropy.
            byte[] entropy = new byte[16];

            new RNGCryptoServiceProvider().GetBytes(entropy);

            return entropy;
        }

        /// <summary>
        /// No additional entropy, so data protected in one run can be unprotected in a later run.
        /// </summary>
        private static byte[] s_additionalEntropy = null;
    }
}
