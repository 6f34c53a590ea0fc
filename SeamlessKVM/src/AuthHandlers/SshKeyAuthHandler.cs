/*
 * Handles SSH key authentication for the security controller. On refresh it writes the identity
 * and host public key files, then reloads the authorized-keys and known-hosts stores from disk. A
 * client key passes if the authorized-keys store holds it, and the stricter check also requires
 * the core to have that key's client. A server key is checked against the known-hosts store by
 * exact endpoint. Password validation always returns false.
 */
using App.Kvm;
using ClusterHost;
using SeamlessKVM.Common.Proto;
using System;

namespace AuthHandlers
{
    class SshKeyAuthHandler : SecurityControllerBase
    {
        protected readonly IAppController _core;
        /// <summary>
        /// Returned by GetCredentials and reset on every refresh to the base's USERNAME_MD with an
        /// empty password; it stays null until the first RefreshSecurityState, so GetCredentials
        /// throws if called earlier.
        /// </summary>
        private Tuple<string, string> _userAuthAccount;
        private object _userAuthLock = new object();

        protected AuthorizedKeyStore _authorizedKeysStore = new AuthorizedKeyStore();
        protected KnownHostsStore _knownHostsStore = new KnownHostsStore();
        public SshKeyAuthHandler(IAppController core, SeamlessKVM.ISKvmSystemManager sKvmSystemManager, SeamlessKVM.ISKvmSettings sKvmSettings) : base(core, sKvmSystemManager, sKvmSettings, KeyDefaults.MachineLevelKeyParameters)
        {
            _core = core;
        }

        public override void RefreshSecurityState()
        {
            base.RefreshSecurityState();
            KeyInitializer.WritePublicKeyFile(KeyInitializer.IdentityPublicKeyLine(true), KeyPathManager.IdentityPublicKeyFile());
            KeyInitializer.WritePublicKeyFile(KeyInitializer.HostPublicKeyLine(true), KeyPathManager.HostPublicKeyFile());
            _userAuthAccount = new Tuple<string, string>(USERNAME_MD, string.Empty);

            // Each store is cleared before its import, so a refresh mirrors the files instead of
            // merging them into entries left from the previous refresh.
            _authorizedKeysStore.ClearKeys();
            _authorizedKeysStore.ImportKeyFile(KeyPathManager.AuthorizedKeysFile());
            _knownHostsStore.Clear();
            _knownHostsStore.ImportFile(KeyPathManager.KnownHostsFile());
        }
        public override void PrepareKeys()
        {
            base.PrepareKeys();
            KeyInitializer.WritePublicKeyFile(KeyInitializer.IdentityPublicKeyLine(true), KeyPathManager.IdentityPublicKeyFile());
            KeyInitializer.WritePublicKeyFile(KeyInitializer.HostPublicKeyLine(true), KeyPathManager.HostPublicKeyFile());
        }

        public override void ApplySetup(SetupType setupType)
        {
        }

        public override void ApplyKeyCredentials(string user, string pass)
        {
        }

        public override Tuple<string, string> GetCredentials()
        {
            lock (_userAuthLock)
            {
                return new Tuple<string, string>(_userAuthAccount.Item1, _userAuthAccount.Item2);
            }
        }

        public override bool ValidateCredentials(string user, string pass)
        {
            return false;
        }

        /// <summary>
        /// The user name is never consulted, so a key found in the store passes for whatever
        /// account is requested.
        /// </summary>
        public override bool IsKeyAuthorized(string user, string keyType, string key)
        {
            string s = "";
            return _authorizedKeysStore.TryGetClientId(keyType, key, ref s);
        }

        public override bool IsKeyAuthorizedForClient(string user, string keyType, string key)
        {
            string s = "";
            // s starts empty and receives the owning client id on a hit; because & does not
            // short-circuit, HasClient still runs after a miss.
            bool isAuthorized = _authorizedKeysStore.TryGetClientId(keyType, key, ref s);
            bool hasClient = _core.HasClient(s);

            return isAuthorized & hasClient;
        }

        public override void SetUserLock(string user, bool locked)
        {
        }

        public override SeamlessKVM.Common.Proto.BaseClusterCommand CreateClusterCommand(ulong id, string data)
        {
            return CommandFactory.CreateSshCopyIdResponse(id, string.Empty);
        }

        public override void SendClusterCommand(string clientId, string target, BaseClusterCommand command)
        {
        }

        public override bool SendDataPacket(string host, int port, string keyType, byte[] key)
        {
            // The raw key bytes are Base64-encoded to match the stored form, and the lookup is for
            // the exact "[host]:port" endpoint, so a key known only for another port of the same
            // host returns false.
            return _knownHostsStore.HasKnownHost(host, port, keyType, Convert.ToBase64String(key));
        }

        public override void SetRemoteState(string clientId, bool state)
        {
        }

        public override SeamlessKVM.Common.Proto.BaseClusterCommand CreateSshKeyScanCommand(ulong id, CommandSshKeyScan command)
        {
            return CommandFactory.CreateSshKeyScanResponse(id, string.Empty);
        }
    }
}
