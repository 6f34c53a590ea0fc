using System.Security.Cryptography;
using System.Text;

namespace ShareMouseUtility
{
    /// <summary>
    /// AES session between the display manager and the service's helpers. The session key arrives
    /// wrapped with the receiver's RSA public key (OAEP); each message is Base64 of a fresh IV followed
    /// by the AES-CBC cipher text of its UTF-8 bytes.
    /// </summary>
    public class SessionCipher
    {
        private byte[] _key;

        /// <summary>Unwraps the session key with the RSA private key in XML form; false when it can't.</summary>
        public bool SetKey(byte[] wrappedKey, string rsaPrivateKeyXml)
        {
            try
            {
                using var rsa = RSA.Create();
                rsa.FromXmlString(rsaPrivateKeyXml);
                var key = rsa.Decrypt(wrappedKey, RSAEncryptionPadding.OaepSHA1);
                if (key.Length != 16 && key.Length != 24 && key.Length != 32)
                    return false;
                _key = key;
                return true;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        /// <summary>Makes a new session key and returns it wrapped with the RSA public key in XML form, as Base64.</summary>
        public string CreateKey(string rsaPublicKeyXml)
        {
            using var rsa = RSA.Create();
            rsa.FromXmlString(rsaPublicKeyXml);
            _key = RandomNumberGenerator.GetBytes(32);
            return Convert.ToBase64String(rsa.Encrypt(_key, RSAEncryptionPadding.OaepSHA1));
        }

        public string Encrypt(string message)
        {
            using var aes = Aes.Create();
            aes.Key = _key;
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(message), aes.IV);
            return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
        }

        public string Decrypt(string message)
        {
            var data = Convert.FromBase64String(message);
            using var aes = Aes.Create();
            aes.Key = _key;
            var iv = data.AsSpan(0, 16).ToArray();
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), iv));
        }
    }
}
