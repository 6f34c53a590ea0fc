using SeamlessKVM;

namespace ClusterHost
{
    /// <summary>
    /// Where the key files live: the public key files and known hosts in the user's authentication
    /// folder, the authorized keys in the system's.
    /// </summary>
    internal class KeyPathManager
    {
        private readonly ISKvmSettings _settings;

        public KeyPathManager(ISKvmSettings settings)
        {
            _settings = settings;
        }

        /// <summary>The identity public key file.</summary>
        public string IdentityPublicKeyFile() => Path.Combine(_settings.AuthenticationUserFolder, "id_rsa.pub");

        /// <summary>The host public key file.</summary>
        public string HostPublicKeyFile() => Path.Combine(_settings.AuthenticationSystemFolder, "ssh_host_rsa_key.pub");

        /// <summary>The authorized keys file.</summary>
        public string AuthorizedKeysFile() => Path.Combine(_settings.AuthenticationSystemFolder, "authorized_keys");

        /// <summary>The known hosts file.</summary>
        public string KnownHostsFile() => Path.Combine(_settings.AuthenticationUserFolder, "known_hosts");
    }
}
