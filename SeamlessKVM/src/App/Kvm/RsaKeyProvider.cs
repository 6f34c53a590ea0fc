using System.Security.Cryptography;

namespace App.Kvm
{
    /// <summary>
    /// Makes the RSA key pair that wraps the service pipe's session key.
    /// </summary>
    internal static class RsaKeyProvider
    {
        public static RSACryptoServiceProvider GenerateRsaKey() => new RSACryptoServiceProvider(2048);
    }
}
