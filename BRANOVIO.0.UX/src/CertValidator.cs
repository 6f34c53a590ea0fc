using System.Security.Cryptography.X509Certificates;
using DorreTia;
using Torritix.Client.Framework.Security;

namespace BRANOVIO._0_UX
{
    /// <summary>
    /// Checks, before the display manager loads a DLL, that the DLL carries a valid Authenticode
    /// signature whose certificate chain is trusted on this machine and whose signer is the named
    /// maker (the organization of the signer's certificate).
    /// </summary>
    public static class CertValidator
    {
        public static bool VerifyTorlatoSigned(string path) => VerifySignedBy(path, "Torlato");

        public static bool VerifyTorritixSigned(string path) => VerifySignedBy(path, "Torritix");

        private static bool VerifySignedBy(string path, string maker)
        {
            try
            {
                using var fileLock = new FileLock(path);
                var verifier = new PeAuthenticodeVerifier();
                int result = verifier.Verify(fileLock, true);
                if (result != PeAuthenticodeVerifier.Valid)
                {
                    Logger.LogLine(LogLevel.Warn, $"[CertValidator] {path}: signature check result {result}");
                    return false;
                }
                return Organization(verifier.SignerCertificate)?.StartsWith(maker, StringComparison.OrdinalIgnoreCase) == true;
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Warn, $"[CertValidator] {path}: {ex.Message}");
                return false;
            }
        }

        /// <summary>The O= part of the certificate's subject.</summary>
        private static string Organization(X509Certificate2 certificate)
        {
            if (certificate == null)
                return null;
            foreach (var rdn in certificate.SubjectName.EnumerateRelativeDistinguishedNames())
            {
                if (rdn.GetSingleElementType().Value == "2.5.4.10")
                    return rdn.GetSingleElementValue();
            }
            return null;
        }
    }
}
