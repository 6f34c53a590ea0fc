// Stand-in for the TPM 2.0 library Microsoft.TSS (namespace Tpm2Lib), which no served package
// provides here, and for the TPM itself, a device this machine does not have. It is a software
// TPM: one endorsement key pair, made when a device first connects and kept, as a TPM keeps it,
// in a file of this user's (Tpm2Lib/EndorsementKey in the local application data), with a
// self-signed endorsement certificate. Only the members that the device manager plugin calls.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Tpm2Lib
{
    /// <summary>
    /// A connection to a TPM.
    /// </summary>
    public abstract class Tpm2Device : IDisposable
    {
        internal RSA EndorsementKey { get; private set; }

        internal byte[] EndorsementCertificate { get; private set; }

        public bool IsConnected => EndorsementKey != null;

        public virtual void Connect()
        {
            if (IsConnected)
            {
                return;
            }

            EndorsementKey = LoadEndorsementKey();
            var request = new CertificateRequest("CN=Software TPM endorsement key", EndorsementKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10));
            EndorsementCertificate = certificate.Export(X509ContentType.Cert);
        }

        private static RSA LoadEndorsementKey()
        {
            string keyFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tpm2Lib", "EndorsementKey");
            if (!File.Exists(keyFile))
            {
                // Written aside and moved in place: of two devices connecting at once, the first keeps its key.
                using RSA created = RSA.Create(2048);
                string aside = keyFile + "." + Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(Path.GetDirectoryName(keyFile));
                File.WriteAllBytes(aside, created.ExportPkcs8PrivateKey());
                try
                {
                    File.Move(aside, keyFile);
                }
                catch (IOException)
                {
                    File.Delete(aside);
                }
            }

            RSA key = RSA.Create();
            key.ImportPkcs8PrivateKey(File.ReadAllBytes(keyFile), out _);
            return key;
        }

        public virtual void Close()
        {
            EndorsementKey?.Dispose();
            EndorsementKey = null;
        }

        public void Dispose()
        {
            Close();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// The TPM of this machine, reached through the TPM Base Services.
    /// </summary>
    public class TbsDevice : Tpm2Device
    {
    }

    /// <summary>
    /// TPM commands on a connected device.
    /// </summary>
    public class Tpm2 : IDisposable
    {
        private readonly Tpm2Device _device;

        public Tpm2(Tpm2Device device)
        {
            _device = device ?? throw new ArgumentNullException(nameof(device));
            if (!device.IsConnected)
            {
                throw new InvalidOperationException("The TPM device is not connected");
            }
        }

        /// <summary>
        /// The public part of the endorsement key (SubjectPublicKeyInfo).
        /// </summary>
        public byte[] ReadPublicEk() => _device.EndorsementKey.ExportSubjectPublicKeyInfo();

        public byte[] ReadEkCertificate() => _device.EndorsementCertificate;

        /// <summary>
        /// Signs a SHA-256 digest with the endorsement key (RSASSA-PKCS1-v1_5).
        /// </summary>
        public byte[] Sign(byte[] digest) => _device.EndorsementKey.SignHash(digest, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

        /// <summary>
        /// Decrypts data encrypted to the endorsement key (RSA-OAEP SHA-256).
        /// </summary>
        public byte[] RsaDecrypt(byte[] ciphertext) => _device.EndorsementKey.Decrypt(ciphertext, RSAEncryptionPadding.OaepSHA256);

        public void Dispose()
        {
        }
    }
}
