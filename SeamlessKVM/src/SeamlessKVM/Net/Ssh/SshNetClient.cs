/*
 * Opens an SSH session to one endpoint using credentials and a key supplied by the security
 * controller, then provides a shell stream over it. Connect tries public-key authentication first,
 * retrying transient failures within the caller's timeout. Unless told to use keys only, it falls
 * back to password authentication. Host keys offered during the key-based attempt are accepted or
 * refused by the security controller. KeepAlive must be called before Connect for its interval to
 * reach the created client.
 */
using App.Kvm;
using ClusterHost;
using Renci.SshNet;
using Renci.SshNet.Common;
using SeamlessKVM.Common;
using static SeamlessKVM.Common.SKvmException;
using SeamlessKVM.Utils;
using System;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;


namespace SeamlessKVM.Net.Ssh
{
    /// <summary>
    /// ssh async client
    /// <br/>Important: when the ssh authentication fails, the SshClient object is disposable.
    /// </summary>
    class SshNetClient
    {
        private readonly IPEndPoint _remoteEp = null!;
        private readonly string _username = string.Empty;
        private readonly string _password = string.Empty;
        private readonly SecurityControllerBase _securityManager = null!;
        /// <summary>
        /// A -1 ms interval leaves SSH.NET keep-alive messages off until KeepAlive sets a real
        /// interval.
        /// </summary>
        private TimeSpan _interval = TimeSpan.FromMilliseconds(-1);
        private SshClient _client = null!;

        public SshNetClient(IPEndPoint remoteEp, SecurityControllerBase securityManager)
        {
            _remoteEp = remoteEp;
            _username = securityManager.GetCredentials().Item1;
            _password = securityManager.GetCredentials().Item2;
            _securityManager = securityManager;
        }

        /// <summary>
        /// Only keepAliveInterval is used; onOff and keepAliveTime have no effect.
        /// </summary>
        public void KeepAlive(int onOff, int keepAliveTime, int keepAliveInterval)
        {
            _interval = TimeSpan.FromMilliseconds(keepAliveInterval);
        }

        /// <summary>
        /// Returns true once a client reports connected. Returns false only when the password
        /// attempt completes without error but reports not connected. Failures surface as the
        /// specific Connect exceptions or as the original exception.
        /// </summary>
        public bool Connect(TimeSpan timeout, bool pubkeyAuthOnly)
        {
            Stopwatch sw = new();
            sw.Start();

            /* (1) pubkey auth */
            bool keepTry = true;
            while (keepTry)
            {
                try {
                    _client = UserAuthenticatePubkeyAuto(timeout);
                    if (_client.IsConnected) {
                        sw.Stop();
                        SKvmLogger.Info($"Connection established, ip={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new(_remoteEp) })} time={sw.ElapsedMilliseconds}");
                        return true;
                    }
                    // fail status break out, not exception, skip auth other options
                    // i.e. for host key fail
                    else keepTry = false;
                } catch (SshException ex) {
                    // A timeout aborts the whole call; any other SSH error either ends the call
                    // when keys are required or drops through to password auth.
                    SKvmLogger.Warning(ex, $"User auth pubkey failed");
                    if (ex is SshOperationTimeoutException) throw new ConnectTimeoutException();
                    // skip auth other options option
                    else if (pubkeyAuthOnly) throw new ConnectAuthFailedException();
                    else keepTry = false;
                } catch (Exception ex) {
                    SKvmLogger.Warning(ex, $"Session failed");
                    // Non-SSH failures are retried after SSH_CONNECT_RETRY_WAIT while elapsed time
                    // plus that wait stays below timeout. For example, with a 10 s timeout and a
                    // wait of 2 s, an error at 8.5 s is rethrown because 10.5 s is not below 10 s.
                    // Invalid-operation and disposed-object errors are rethrown at once.
                    TimeSpan ts = sw.Elapsed.Add(ConnectionConstants.SSH_CONNECT_RETRY_WAIT);
                    if (ex is InvalidOperationException | ex is ObjectDisposedException | ts.CompareTo(timeout) >= 0)
                        throw; // nothing we can do, break out
                    else Task.Delay(ConnectionConstants.SSH_CONNECT_RETRY_WAIT).Wait();
                }
            }
            /* (2) password auth */
            try {
                // The password attempt is made once, with no retry loop.
                _client = UserAuthenticatePassword();
                if (_client.IsConnected) {
                    sw.Stop();
                    SKvmLogger.Info($"Connection established, ip={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new(_remoteEp) })} time={sw.ElapsedMilliseconds}");
                    return true;
                }
            } catch (SshException ex) {
                // A refusal whose message is "No suitable authentication method found" maps to its
                // own exception, separate from other authentication failures.
                SKvmLogger.Warning(ex, $"User auth password failed");
                if (ex is SshOperationTimeoutException) throw new ConnectTimeoutException();
                else if (ex is SshAuthenticationException && ex.Message.Contains("No suitable authentication method found"))
                    throw new ConnectNoSuitableAuthException();
                else throw new ConnectAuthFailedException();
            } catch (Exception ex) {
                SKvmLogger.Warning(ex, $"Session failed");
                throw;
            }

            return false;
        }

        /// <summary>
        /// Connects offering only the SSH none method, with the fixed CONNECT_TIMEOUT rather than a
        /// caller timeout.
        /// </summary>
        SshClient/*?*/ UserAuthenticateNone()
        {
            ConnectionInfo conInfo = new(_remoteEp.Address.ToString(), _remoteEp.Port, _username,
                new NoneAuthenticationMethod(_username));
            SshClient client = new(conInfo);
            conInfo.AcceptRsaHostKeysNamedBySignature();
            conInfo.Timeout = ConnectionConstants.CONNECT_TIMEOUT;
            client.KeepAliveInterval = _interval;
            client.Connect();

            return client;
        }

        SshClient/*?*/ UserAuthenticatePassword()
        {
            ConnectionInfo conInfo = null!;

            // For the user name SKvm_Multiple with a non-empty password, the password sent is
            // SHA256Hash of GetShiftedHex of the stored one; in every other case the stored
            // password is sent as is.
            if (!string.IsNullOrEmpty(_password) && _username == "SKvm_Multiple") { // M2D connection
                string pwd = CommonUtils.SHA256Hash(CommonUtils.GetShiftedHex(_password));
                conInfo = new(_remoteEp.Address.ToString(), _remoteEp.Port, _username,
                    new PasswordAuthenticationMethod(_username, pwd));
            } else {
                conInfo = new(_remoteEp.Address.ToString(), _remoteEp.Port, _username,
                    new PasswordAuthenticationMethod(_username, _password));
            }
            SshClient client = new(conInfo);
            conInfo.AcceptRsaHostKeysNamedBySignature();
            conInfo.Timeout = ConnectionConstants.CONNECT_TIMEOUT;
            client.KeepAliveInterval = _interval;
            client.Connect();

            return client;
        }

        /// <summary>
        /// Connects with the key file from the security controller and the caller's timeout; this
        /// is the only path that subscribes Client_HostKeyReceived.
        /// </summary>
        SshClient/*?*/ UserAuthenticatePubkeyAuto(TimeSpan timeout)
        {
            // try to auth with client private key of security manager
            var pkfKey = _securityManager.FileUtility();

            var client = new SshClient(_remoteEp.Address.ToString(), _remoteEp.Port, _username, pkfKey);
            client.ConnectionInfo.Timeout = timeout;
            client.ConnectionInfo.AcceptRsaHostKeysNamedBySignature();
            client.KeepAliveInterval = _interval;
            client.HostKeyReceived += Client_HostKeyReceived;
            client.Connect();

            return client;
        }

        private void Client_HostKeyReceived(object? sender, HostKeyEventArgs e)
        {
            // Whether the offered host key is trusted is decided by the security controller's
            // SendDataPacket, given host, port, key name and key bytes.
            e.CanTrust = _securityManager.SendDataPacket(
                _remoteEp.Address.ToString(), _remoteEp.Port, e.HostKeyName, e.HostKey);
        }

        public IPEndPoint GetLocalIPEndpoint()
        {
            // Valid only after Connect has assigned _client.
            return _client!.ConnectionInfo.LocalEndPoint;
        }

        public ShellStream CreateShellStream()
        {
            // The terminal name is the user name, with 1024 columns and rows, 1024 by 1024 pixels,
            // and a 1 MiB buffer.
            return _client.CreateShellStream(
                _username, 1024, 1024, 1024, 1024, 1048576);
        }

        /// <summary>
        /// Close _client
        /// <br/>if close fails, the NetworkStream referenced will not be cleaned up
        /// </summary>
        public void Close()
        {
            // Disconnects only a connected client; a client that never connected or is already
            // disconnected is left as is.
            if (_client != null && _client.IsConnected) {
                _client!.Disconnect();
            }
        }

        public override string ToString()
        {
            // Null-conditional access lets this run before Connect, while _client is still null.
            string localIP = SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new(_client?.ConnectionInfo.LocalEndPoint) });
            string remoteIP = SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new(_remoteEp) });
            return $"IP(local):{localIP} IP(remote):{remoteIP}";
        }
    }

}
