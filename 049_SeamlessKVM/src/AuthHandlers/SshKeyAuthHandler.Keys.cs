using ClusterHost;

namespace AuthHandlers
{
    /// <summary>
    /// Key renewal, pairing and trust clean-up of the SSH key handler.
    /// </summary>
    partial class SshKeyAuthHandler
    {
        /// <summary>
        /// Drops every trusted key and known host, on disk too, and replaces the machine keys, so
        /// peers must be trusted anew.
        /// </summary>
        public void ReinitializeKeys()
        {
            _authorizedKeysStore.ClearKeys();
            _authorizedKeysStore.ExportKeys(KeyPathManager.b());
            _knownHostsStore.Clear();
            _knownHostsStore.ExportToFile(KeyPathManager.B());
            KeyExporter.DeleteKeys(KeyDefaults.MachineLevelKeyParameters);
        }

        /// <summary>The pin of a pairing becomes the password of the multi-display account.</summary>
        public void ApplyPairResponse(string pin)
        {
            lock (_userAuthLock)
            {
                _userAuthAccount = new Tuple<string, string>(USERNAME_MD, pin ?? string.Empty);
            }
        }

        /// <summary>Removes the keys and known hosts of the given clients, on disk too.</summary>
        public void CleanAccessKeys(List<string> clientIds)
        {
            if (clientIds == null || clientIds.Count == 0) return;
            _authorizedKeysStore.RemoveKeysByClientId(clientIds);
            _authorizedKeysStore.ExportKeys(KeyPathManager.b());
            _knownHostsStore.RemoveClients(clientIds);
            _knownHostsStore.ExportToFile(KeyPathManager.B());
        }
    }
}
