using App.Kvm;
using ClusterHost;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Security;
using SeamlessKVM.Utils;
using System;
using System.Security.Cryptography;

namespace AuthHandlers
{
    /// <summary>
    /// Security of the desktop's cluster engine. Trust rests on authorized client keys and known
    /// host keys, as at the logon screen; a PIN pairs two PCs that don't trust each other yet: a
    /// multi-display login by password, with no PIN shown, makes one and has the PIN page show it;
    /// a login with it is then accepted, and the PC that joins trades its key and host key with the
    /// other (SshCopyId, SshKeyScan), which ends the PIN, so that later links sign in with keys alone.
    /// The stores of keys and known hosts, and the checks against them, are the key handler's.
    /// </summary>
    class SecurityManager : SshKeyAuthHandler
    {
        /// <summary>The wrong PINs after which logins are forbidden (SecurityAction.ForbidPinCode).</summary>
        public const int PinCodeAttempt = 3;
        /// <summary>How long they then stay forbidden (the action's 1 - 100 seconds).</summary>
        public static readonly TimeSpan PinCodeForbidTime = TimeSpan.FromSeconds(100);

        private Tuple<string, string> _userAuthAccount = new Tuple<string, string>(USERNAME_MD, string.Empty);
        private string _pairPin = string.Empty;
        private int _wrongPins;
        private DateTime _forbiddenUntil = DateTime.MinValue;
        private object _userAuthLock = new object();

        public SecurityManager(IAppController core, SeamlessKVM.ISKvmSystemManager sKvmSystemManager, SeamlessKVM.ISKvmSettings sKvmSettings) : base(core, sKvmSystemManager, sKvmSettings)
        {
        }

        /// <summary>A fresh PC makes its machine keys first, so that their public lines are written.</summary>
        public override void RefreshSecurityState()
        {
            KeyInitializer.GeneratePrivateKey();
            base.RefreshSecurityState();
        }

        /// <summary>The links of a setup sign in under its user name, with no password.</summary>
        public override void ApplySetup(SetupType setupType)
        {
            ApplyKeyCredentials(setupType == SetupType.MultipleDisplays ? USERNAME_MD : USERNAME_SD, string.Empty);
        }

        /// <summary>The PIN that the user typed becomes the password of the next links.</summary>
        public override void ApplyKeyCredentials(string user, string pass)
        {
            lock (_userAuthLock)
            {
                _userAuthAccount = new Tuple<string, string>(user, pass ?? string.Empty);
            }
        }

        public override Tuple<string, string> GetCredentials()
        {
            lock (_userAuthLock)
            {
                return new Tuple<string, string>(_userAuthAccount.Item1, _userAuthAccount.Item2);
            }
        }

        /// <summary>
        /// The PIN that the PIN page shows; an empty one ends it (the page closed), and the next
        /// password login makes another.
        /// </summary>
        public void ApplyPairResponse(string pin)
        {
            lock (_userAuthLock)
            {
                _pairPin = pin ?? string.Empty;
            }
        }

        /// <summary>
        /// A multi-display login with the PIN, in the form the SSH client sends it (the SHA-256 of
        /// its shifted hex). With no PIN yet, the login makes a six-digit one and has the UI show it
        /// (ShowPinCode); the first login with it hides it (HidePinCode), and it stays good for the
        /// join's other link until the keys are traded. The PinCodeAttempt-th wrong one ends it and
        /// forbids every login until the time the UI is told (ForbidPinCode).
        /// </summary>
        public override bool ValidateCredentials(string user, string pass)
        {
            if (user != USERNAME_MD) return false;
            SKvmSecurityForUi state;
            lock (_userAuthLock)
            {
                if (DateTime.Now < _forbiddenUntil) return false;
                if (string.IsNullOrEmpty(_pairPin))
                {
                    _pairPin = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
                    _wrongPins = 0;
                    state = new SKvmSecurityForUi(SKvmSecurityForUi.SecurityAction.ShowPinCode, _pairPin);
                }
                else if (pass == CommonUtils.SHA256Hash(CommonUtils.GetShiftedHex(_pairPin)))
                {
                    state = new SKvmSecurityForUi(SKvmSecurityForUi.SecurityAction.HidePinCode);
                }
                else if (++_wrongPins < PinCodeAttempt)
                {
                    return false;
                }
                else
                {
                    _pairPin = string.Empty;
                    _forbiddenUntil = DateTime.Now + PinCodeForbidTime;
                    state = new SKvmSecurityForUi(SKvmSecurityForUi.SecurityAction.ForbidPinCode, _forbiddenUntil);
                }
            }

            PushSecurityState(state);
            return state.Action == SKvmSecurityForUi.SecurityAction.HidePinCode;
        }

        /// <summary>A known key signs in, unless wrong PINs forbid every login for now.</summary>
        public override bool IsKeyAuthorized(string user, string keyType, string key)
        {
            lock (_userAuthLock)
            {
                if (DateTime.Now < _forbiddenUntil) return false;
            }

            return base.IsKeyAuthorized(user, keyType, key);
        }

        /// <summary>
        /// Sends this PC's key to a peer (with relay, the peer passes it on to the rest of its
        /// cluster) and authorizes the key that the peer answers with.
        /// </summary>
        public override void SetRemoteState(string clientId, bool relay)
        {
            var response = _core.ExchangeClusterCommand(clientId, CommandFactory.CreateSshCopyId(KeyInitializer.IdentityPublicKeyLine(true), _core.GetLocalClient().ClientId, relay));
            if (response?.Type == BaseClusterCommand.Types.Type.SshCopyIdResponse) AddIdentities(response.SshCopyIdResponse.DestIdentities);
        }

        /// <summary>
        /// Sends this PC's host key to a peer and keeps the host keys that it answers with (with
        /// scanAll, those of its whole cluster).
        /// </summary>
        public override void SetUserLock(string clientId, bool scanAll)
        {
            var response = _core.ExchangeClusterCommand(clientId, CommandFactory.CreateSshKeyScan(OwnKnownHosts(), _core.GetLocalClient().ClientId, scanAll));
            if (response?.Type == BaseClusterCommand.Types.Type.SshKeyScanResponse) AddKnownHosts(response.SshKeyScanResponse.DestKnownHosts);
        }

        /// <summary>A peer's key is authorized; the answer carries this PC's key.</summary>
        public override BaseClusterCommand CreateClusterCommand(ulong id, string identities)
        {
            AddIdentities(identities);
            return CommandFactory.CreateSshCopyIdResponse(id, KeyInitializer.IdentityPublicKeyLine(true));
        }

        /// <summary>
        /// Passes a peer's key on to the other members that are linked, waiting for each, and then
        /// answers the peer, so that it can link to them next.
        /// </summary>
        public override void SendClusterCommand(string clientId, string identities, BaseClusterCommand response)
        {
            foreach (var other in _core.GetCluster().GetRemoteClientIds())
            {
                if (other != clientId && _core.HasClient(other))
                    _core.ExchangeClusterCommand(other, CommandFactory.CreateSshCopyId(identities, clientId, false));
            }

            _core.SendClusterCommand(clientId, response);
        }

        /// <summary>A peer's host key is kept; the answer carries this PC's (and, asked for all, the other members').</summary>
        public override BaseClusterCommand CreateSshKeyScanCommand(ulong id, CommandSshKeyScan command)
        {
            AddKnownHosts(command.SourceKnownHosts);
            string knownHosts = OwnKnownHosts();
            if (command.RequestScanAll)
            {
                foreach (var clientId in _core.GetCluster().GetRemoteClientIds())
                {
                    var client = _core.GetCluster().GetRemote(clientId);
                    if (clientId == command.SourceClientId || client?.Ep == null) continue;
                    foreach (var entry in _knownHostsStore.FindHostsByName(client.Ep.Address.ToString()))
                        knownHosts += "\n" + entry;
                }
            }

            return CommandFactory.CreateSshKeyScanResponse(id, knownHosts);
        }

        /// <summary>This PC's host key at its address and both cluster ports, one for each link.</summary>
        private string OwnKnownHosts()
        {
            string address = _core.GetLocalClient().PreferredEp?.Address.ToString();
            string hostKey = KeyInitializer.HostPublicKeyLine(true);
            return $"[{address}]:{_core.NetworkWritePort} {hostKey}\n[{address}]:{_core.NetworkPort} {hostKey}";
        }

        /// <summary>
        /// Each client's keys are replaced by those given, on disk too. The peer signs in with its
        /// key from now on, so the PIN that paired it ends.
        /// </summary>
        private void AddIdentities(string identities)
        {
            if (string.IsNullOrEmpty(identities)) return;
            _authorizedKeysStore.RemoveKeysByClientId(Lines(identities).Select(line => new IdentityKeyFile(line)).ToList());
            _authorizedKeysStore.ExportKeys(KeyPathManager.AuthorizedKeysFile());
            ApplyPairResponse(string.Empty);
        }

        /// <summary>Each client's known hosts are replaced by those given, on disk too.</summary>
        private void AddKnownHosts(string knownHosts)
        {
            if (string.IsNullOrEmpty(knownHosts)) return;
            _knownHostsStore.RemoveClients(Lines(knownHosts).Select(line => new KnownHostEntry(line)).ToList());
            _knownHostsStore.ExportToFile(KeyPathManager.KnownHostsFile());
        }

        private static string[] Lines(string text) => text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        /// <summary>
        /// Drops every trusted key and known host, on disk too, and replaces the machine keys, so
        /// peers must be trusted anew.
        /// </summary>
        public void ReinitializeKeys()
        {
            _authorizedKeysStore.ClearKeys();
            _authorizedKeysStore.ExportKeys(KeyPathManager.AuthorizedKeysFile());
            _knownHostsStore.Clear();
            _knownHostsStore.ExportToFile(KeyPathManager.KnownHostsFile());
            KeyExporter.DeleteKeys(KeyDefaults.MachineLevelKeyParameters);
        }

        /// <summary>Removes the keys and known hosts of the given clients, on disk too.</summary>
        public void CleanAccessKeys(List<string> clientIds)
        {
            if (clientIds == null || clientIds.Count == 0) return;
            _authorizedKeysStore.RemoveKeysByClientId(clientIds);
            _authorizedKeysStore.ExportKeys(KeyPathManager.AuthorizedKeysFile());
            _knownHostsStore.RemoveClients(clientIds);
            _knownHostsStore.ExportToFile(KeyPathManager.KnownHostsFile());
        }
    }
}
