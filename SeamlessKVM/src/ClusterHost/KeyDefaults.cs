using System.Security.Cryptography;
using App.Kvm;
using Renci.SshNet;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Security;
using ShareMouseUtility;

namespace ClusterHost
{
    /// <summary>
    /// The machine keys of this client: the host key the listener presents and the identity key the
    /// client signs in with, both RSA keys kept in machine key containers, and the public key files
    /// written from them.
    /// </summary>
    internal class KeyDefaults
    {
        public const string RSA_KEY_TYPE = "ssh-rsa";
        public const int RSA_KEY_LENGTH = 2048;
        public const string HostGuid = "3F5C0E7A-6B1D-4C2E-9A47-1E8B2D6F0C91";
        public const string IdentityGuid = "8D2A4B6C-0E1F-4A3B-B5C7-D9E0F1A2B3C4";

        public static readonly KeyDescriptor[] MachineLevelKeyParameters =
        {
            new KeyDescriptor(RSA_KEY_TYPE, RSA_KEY_LENGTH, HostGuid),
            new KeyDescriptor(RSA_KEY_TYPE, RSA_KEY_LENGTH, IdentityGuid),
        };

        private readonly ISKvmSettings _settings;
        private readonly KeyPathManager _paths;
        private readonly KeyDescriptor[] _keys;

        public KeyDefaults(ISKvmSettings settings, KeyPathManager paths, KeyDescriptor[] keys)
        {
            _settings = settings;
            _paths = paths;
            _keys = keys;
        }

        private KeyDescriptor HostKey => _keys[0];
        private KeyDescriptor IdentityKey => _keys[1];

        /// <summary>Creates the machine keys that do not exist yet.</summary>
        public void GeneratePrivateKey()
        {
            KeyExporter.RequestPublicKeys(_keys);
        }

        /// <summary>Creates empty authorized keys and known hosts files where there are none.</summary>
        public void GenerateAuthorizedKeys()
        {
            foreach (var file in new[] { _paths.AuthorizedKeysFile(), _paths.KnownHostsFile() })
            {
                if (File.Exists(file)) continue;
                FileHelper.CheckDirectoryOrCreate(file);
                File.WriteAllText(file, string.Empty);
            }
        }

        /// <summary>The identity public key line, tagged with the local client id.</summary>
        public string GetPrivateKeyContents() => IdentityPublicKeyLine(true);

        /// <summary>The host public key line, tagged with the local client id.</summary>
        public string GetAuthorizedKeysContents() => HostPublicKeyLine(true);

        /// <summary>The host key the listener presents.</summary>
        public RSAParameters GetPublicRsaKey() => KeyExporter.GetKeyParameters(HostKey);

        /// <summary>The identity key the client signs in with.</summary>
        public IPrivateKeySource GetPrivateKeySource() => KeyExporter.GetPrivateKeyFile(IdentityKey);

        /// <summary>Replaces the machine keys with new ones and rewrites their public key files.</summary>
        public void UpdateAuthorizedKeys()
        {
            KeyExporter.DeleteKeys(_keys);
            GeneratePrivateKey();
            WritePublicKeyFile(IdentityPublicKeyLine(true), _paths.IdentityPublicKeyFile());
            WritePublicKeyFile(HostPublicKeyLine(true), _paths.HostPublicKeyFile());
        }

        /// <summary>An expired key is replaced.</summary>
        public void UpdateExpiration(SKvmSecurityForUi security)
        {
            if (security?.Action == SKvmSecurityForUi.SecurityAction.KeyExpired)
                UpdateAuthorizedKeys();
        }

        /// <summary>The identity public key line; with the client id when withClientId is set.</summary>
        public string IdentityPublicKeyLine(bool withClientId) => PublicKeyLine(IdentityKey, withClientId);

        /// <summary>The host public key line; with the client id when withClientId is set.</summary>
        public string HostPublicKeyLine(bool withClientId) => PublicKeyLine(HostKey, withClientId);

        /// <summary>Writes a public key line to a file; an empty line leaves the file as it is.</summary>
        public void WritePublicKeyFile(string contents, string path)
        {
            if (string.IsNullOrEmpty(contents)) return;
            try
            {
                FileHelper.CheckDirectoryOrCreate(path);
                File.WriteAllText(path, contents + Environment.NewLine);
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex, "Write public key file failed");
            }
        }

        private string PublicKeyLine(KeyDescriptor key, bool withClientId)
        {
            var base64 = KeyExporter.GetPublicKey(key);
            if (string.IsNullOrEmpty(base64)) return string.Empty;
            return new PublicKeyFile(key.Type, base64, withClientId ? _settings.LocalClientId : string.Empty).ToString();
        }
    }
}
