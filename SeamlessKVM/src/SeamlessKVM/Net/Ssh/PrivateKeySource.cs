using Renci.SshNet;
using Renci.SshNet.Security;
using Renci.SshNet.Security.Cryptography;

namespace SeamlessKVM.Net.Ssh
{
    /// <summary>
    /// A private key offered under one signature algorithm only, such as rsa-sha2-256: the listeners'
    /// SSH package ends the session when a key is offered as ssh-rsa.
    /// </summary>
    sealed class PrivateKeySource : IPrivateKeySource
    {
        public PrivateKeySource(Key key, string algorithmName, DigitalSignature signature)
        {
            HostKeyAlgorithms = new HostAlgorithm[] { new KeyHostAlgorithm(algorithmName, key, signature) };
        }

        public IReadOnlyCollection<HostAlgorithm> HostKeyAlgorithms { get; }
    }
}
