using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Text;
using Torritix.Client.Framework.Plugin.Communication.Interfaces;
using Torritix.Client.Framework.Security;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common
{
    /// <summary>
    /// Talks HTTPS to the device management service, accepting only the certificates that the
    /// verifier accepts.
    /// </summary>
    public class DeviceManagerCommunicationProvider : ICommunicationProvider
    {
        private readonly SslCertVerifier _sslCertVerifier;

        public DeviceManagerCommunicationProvider(IServerInfo serverInfo, SslCertVerifier sslCertVerifier)
        {
            ServerInfo = serverInfo ?? throw new ArgumentNullException(nameof(serverInfo));
            _sslCertVerifier = sslCertVerifier ?? throw new ArgumentNullException(nameof(sslCertVerifier));
        }

        public IServerInfo ServerInfo { get; }

        /// <summary>
        /// Only TLS 1.2 where set; else what the system offers.
        /// </summary>
        public bool UseTLS12 { get; set; }

        public async Task<string> PostAsync(string path, string jsonBody, IWebProxy webProxy = null)
        {
            using var handler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (_, certificate, chain, errors) => _sslCertVerifier.Verify(certificate, chain, errors),
                SslProtocols = UseTLS12 ? SslProtocols.Tls12 : SslProtocols.None,
                Proxy = webProxy,
                UseProxy = webProxy != null,
            };
            using var client = new HttpClient(handler);
            using var content = new StringContent(jsonBody ?? "{}", Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await client.PostAsync(new Uri(new Uri(ServerInfo.ServerUrl), path), content).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
    }
}
