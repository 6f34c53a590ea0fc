/*
 * Static helpers that open an RSA key described by a KeyDescriptor and convert it into the forms
 * other code needs: a Base64 SSH public key, an SSH.NET private-key source that signs with
 * rsa-sha2-256, a Base64 CSP blob, or raw RSAParameters. Each method acts only when the key's type
 * contains "rsa" in any case and disposes the provider it opens. Exceptions are logged rather than
 * thrown, and the method returns an empty string, null or default parameters instead. DeleteKeys
 * applies the same type filter to each key.
 */
using System;
using App.Kvm;

namespace ClusterHost
{
    class KeyExporter
    {
        /// <summary>
        /// The private constructor leaves the static members as the only way to use the class.
        /// </summary>
        private KeyExporter()
        {

        }

        public static void RequestPublicKeys(KeyDescriptor[] keys)
        {
            foreach (KeyDescriptor key in keys)
            {
                string empty = GetPublicKey(key);
            }
        }

        public static string GetPublicKey(KeyDescriptor key)
        {
            string text = string.Empty;
            try
            {
                // This is a case-insensitive substring test, so any type string containing "rsa"
                // qualifies; other types fall through and the empty string is returned.
                if (key.Type.Contains("rsa", StringComparison.OrdinalIgnoreCase))
                {
                    using (System.Security.Cryptography.RSACryptoServiceProvider rSACryptoServiceProvider = key.Open())
                    {
                        Microsoft.DevTunnels.Ssh.Algorithms.Rsa.KeyPair keyPair = new Microsoft.DevTunnels.Ssh.Algorithms.Rsa.KeyPair(key.Bits);
                        // Only the public parameters are exported (false); the DevTunnels key
                        // pair, sized by key.Bits, encodes them as SSH public key bytes for
                        // key.Type before they are Base64-encoded.
                        keyPair.ImportParameters(rSACryptoServiceProvider.ExportParameters(false));
                        text = keyPair.GetPublicKeyBytes(key.Type).ToBase64();
                    }
                }
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex, "Request public key error");
            }

            return text;
        }

        public static Renci.SshNet.IPrivateKeySource GetPrivateKeyFile(KeyDescriptor key)
        {
            Renci.SshNet.IPrivateKeySource result = null;
            try
            {
                if (key.Type.Contains("rsa", StringComparison.OrdinalIgnoreCase))
                {
                    using (System.Security.Cryptography.RSACryptoServiceProvider rSACryptoServiceProvider = key.Open())
                    {
                        // ExportRSAPrivateKey yields the PKCS#1 DER private key for RsaKey to
                        // parse, and the signature pairs that key with SHA-256 to agree with the
                        // "rsa-sha2-256" name given to the key source below.
                        Renci.SshNet.Security.RsaKey rsaKey = new Renci.SshNet.Security.RsaKey(rSACryptoServiceProvider.ExportRSAPrivateKey());
                        Renci.SshNet.Security.Cryptography.RsaDigitalSignature digitalSignature = new Renci.SshNet.Security.Cryptography.RsaDigitalSignature(rsaKey, System.Security.Cryptography.HashAlgorithmName.SHA256);
                        result = new SeamlessKVM.Net.Ssh.PrivateKeySource(rsaKey, "rsa-sha2-256", digitalSignature);
                    }
                }
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex, "Request private key file error");
            }

            return result;
        }

        public static string GetKeyBlob(KeyDescriptor key)
        {
            string result = string.Empty;
            try
            {
                if (key.Type.Contains("rsa", StringComparison.OrdinalIgnoreCase))
                {
                    using (System.Security.Cryptography.RSACryptoServiceProvider rSACryptoServiceProvider = key.Open())
                    {
                        // The true flag puts the private parameters in the blob, so the Base64
                        // string carries the whole key pair.
                        result = Convert.ToBase64String(rSACryptoServiceProvider.ExportCspBlob(true));
                    }
                }
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex, "Request key blob error");
            }

            return result;
        }

        public static System.Security.Cryptography.RSAParameters GetKeyParameters(KeyDescriptor key)
        {
            System.Security.Cryptography.RSAParameters result = default(System.Security.Cryptography.RSAParameters);
            try
            {
                if (key.Type.Contains("rsa", StringComparison.OrdinalIgnoreCase))
                {
                    using (System.Security.Cryptography.RSACryptoServiceProvider rSACryptoServiceProvider = key.Open())
                    {
                        result = rSACryptoServiceProvider.ExportParameters(true);
                    }
                }
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex, "Request key parameters error");
            }

            return result;
        }

        /// <summary>
        /// A failure on one key is logged and the loop goes on to the next.
        /// </summary>
        public static void DeleteKeys(KeyDescriptor[] keys)
        {
            foreach (KeyDescriptor key in keys)
            {
                try
                {
                    // Keys that are not RSA are skipped without a log entry, so they are neither
                    // deleted nor reported.
                    if (key.Type.Contains("rsa", StringComparison.OrdinalIgnoreCase))
                    {
                        key.Delete();
                    }
                }
                catch (Exception ex)
                {
                    SKvmLogger.Error(ex, "Delete key error");
                }
            }
        }
    }
}
