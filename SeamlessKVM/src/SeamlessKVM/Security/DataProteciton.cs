/*
 * Wraps Windows DPAPI (ProtectedData) with current-user scope and a 16-byte random entropy value.
 * When encryption or decryption fails, it logs the error and returns null.
 */
using App.Kvm;
using System.Security.Cryptography;

namespace SeamlessKVM.Security {
    public class DataProteciton {
        public static byte[] CreateRandomEntropy() {
            byte[] randomNumbers = new byte[16];
            // Bytes come from a cryptographic random generator. This method runs once per process,
            // through the static field below.
            new RNGCryptoServiceProvider().GetBytes(randomNumbers);

            return randomNumbers;
        }

        public static byte[]? Protect(byte[] data) {
            try {
                // s_additionalEntropy is generated anew each time the process starts, so data
                // protected here can be unprotected only in the same process run and by the same
                // Windows user.
                return System.Security.Cryptography.ProtectedData.Protect(data, s_additionalEntropy, DataProtectionScope.CurrentUser);
            } catch (CryptographicException e) {
                // Only CryptographicException is caught; other exceptions, such as for a null
                // argument, propagate to the caller.
                SKvmLogger.Error("Data was not encrypted. An error occurred.");
                SKvmLogger.Error(e.ToString());
                return null;
            }
        }

        public static byte[]? Unprotect(byte[] data) {
            try {
                return System.Security.Cryptography.ProtectedData.Unprotect(data, s_additionalEntropy, DataProtectionScope.CurrentUser);
            } catch (CryptographicException e) {
                // A null result also covers data protected under a different entropy value or
                // user.
                SKvmLogger.Error("Data was not decrypted. An error occurred.");
                SKvmLogger.Error(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Add entropy to make it even more difficult for other apps running under the same user to decrypt your data.
        /// </summary>
        private static byte[] s_additionalEntropy = CreateRandomEntropy();
    }
}
