using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Plugin.Communication.Interfaces;
using Torritix.Client.Framework.Plugin.DeviceManager.Common;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Helpers;
using Torritix.Client.Framework.Plugin.DeviceManager.Interfaces;
using Torritix.Client.Framework.Plugin.SecureStorage.Interfaces;
using Torritix.Client.Framework.Security;
using Torritix.Client.Framework.Security.Interfaces;
using Tpm2Lib;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Helpers
{
    /// <summary>
    /// A registration that registers with the service, signs and decrypts with the TPM's key.
    /// </summary>
    public interface IEnhancedDeviceRegistration : IDeviceRegistration
    {
        ReregisterStatus RegisterEndpoint(ITenantInfo tenant, bool force, IWebProxy webProxy);

        void Sign(byte[] data, out byte[] certificate, out byte[] signature, IWebProxy webProxy);

        void Decrypt(byte[] ciphertext, out byte[] data, IWebProxy webProxy);

        X509Certificate2 GetEkRsaCert();

        /// <summary>
        /// Reads back the registration with the tenant that secure storage keeps; false when none is kept.
        /// </summary>
        bool TryRestore(ITenantInfo tenant);
    }

    /// <summary>
    /// This device's registration with one device management service: the service tag and the
    /// TPM's endorsement key are posted to the service's register path; its answer (agent id,
    /// tenant, tenant certificates and keys, the device's identity certificate) is kept in secure
    /// storage, where there is one, and read back when the registration is first used. The JWT comes
    /// from the service's challenge path, answered with the device's claims signed by the TPM.
    /// </summary>
    public sealed class EnhancedDeviceRegistration : IEnhancedDeviceRegistration, IDeviceClaimIssuer, IDisposable
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        private readonly string _server;
        private readonly EnhancedRegistrationResourcePaths _resourcePaths;
        private readonly Tpm2 _tpm;
        private readonly string _serviceTag;
        private readonly bool? _isTorritixManufactured;
        private readonly SecureStorageHelper _storage;
        private readonly ICommunicationProvider _communicationProvider;
        private readonly ILog _log;
        private readonly object _sync = new object();
        private List<X509Certificate2> _tenantCertificates = new List<X509Certificate2>();
        private TimeSpan _serverDateTimeOffset;

        public EnhancedDeviceRegistration(string server, EnhancedRegistrationResourcePaths resourcePaths, Tpm2Device tpm2Device, string serviceTag, bool? isTorritixManufactured, ISecureDataStorageAsync secureStorage, ICertificateStore certificateStore, ICommunicationProvider communicationProvider, ILog log)
        {
            _server = server ?? throw new ArgumentNullException(nameof(server));
            _resourcePaths = resourcePaths ?? throw new ArgumentNullException(nameof(resourcePaths));
            _tpm = new Tpm2(tpm2Device);
            _serviceTag = serviceTag;
            _isTorritixManufactured = isTorritixManufactured;
            _communicationProvider = communicationProvider ?? throw new ArgumentNullException(nameof(communicationProvider));
            _log = log;
            _storage = secureStorage != null && certificateStore != null && log != null ? new SecureStorageHelper(secureStorage, log, certificateStore) : null;
        }

        public event EventHandler<ResponseEventArgs> RegistrationResponse;

        public string TenantID { get; private set; } = string.Empty;

        public Guid AgentID { get; private set; }

        public DeviceValidations DeviceValidations { get; private set; }

        public IEnumerable<string> GetTenantCertificate() => _tenantCertificates.Select(c => Convert.ToBase64String(c.RawData)).ToList();

        public ReregisterStatus RegisterEndpoint(ITenantInfo tenant, bool force, IWebProxy webProxy)
        {
            ArgumentNullException.ThrowIfNull(tenant);
            lock (_sync)
            {
                if (!force && (AgentID != Guid.Empty || TryRestore(tenant)))
                {
                    return ReregisterStatus.Success;
                }

                try
                {
                    var request = new RegisterRequest
                    {
                        ServiceTag = _serviceTag,
                        IsTorritixManufactured = _isTorritixManufactured,
                        TenantId = tenant.TenantId,
                        EkPublic = Convert.ToBase64String(_tpm.ReadPublicEk()),
                        EkCertificate = Convert.ToBase64String(_tpm.ReadEkCertificate()),
                    };
                    RegisterResponse response = Post<RegisterResponse>(_resourcePaths.Register, request, webProxy);
                    if (response == null || response.AgentId == Guid.Empty)
                    {
                        throw new InvalidDataException("The registration service answered without an agent id");
                    }

                    AgentID = response.AgentId;
                    TenantID = response.TenantUuid ?? tenant.TenantId;
                    DeviceValidations = (DeviceValidations)response.DeviceValidations;
                    _tenantCertificates = (response.TenantCertificates ?? Array.Empty<string>()).Select(c => X509CertificateLoader.LoadCertificate(Convert.FromBase64String(c))).ToList();
                    _serverDateTimeOffset = response.ServerTime.HasValue ? response.ServerTime.Value - DateTimeOffset.UtcNow : TimeSpan.Zero;
                    Store(tenant, response);
                    _log?.Info($"Registered with {_server} as agent {AgentID}");
                    Raise(new SuccessRegistrationResponse(_server, "Registered"));
                    return ReregisterStatus.Success;
                }
                catch (Exception e)
                {
                    _log?.Error(e, $"Registration with {_server} failed");
                    Raise(new ExceptionRegistrationResponse(_server, e));
                    return ReregisterStatus.GenericFailure;
                }
            }
        }

        public void Sign(byte[] data, out byte[] certificate, out byte[] signature, IWebProxy webProxy)
        {
            signature = _tpm.Sign(SHA256.HashData(data));
            certificate = _tpm.ReadEkCertificate();
        }

        public void Decrypt(byte[] ciphertext, out byte[] data, IWebProxy webProxy)
        {
            data = _tpm.RsaDecrypt(ciphertext);
        }

        public X509Certificate2 GetEkRsaCert() => X509CertificateLoader.LoadCertificate(_tpm.ReadEkCertificate());

        /// <summary>
        /// A JWT that the service signs for this agent: the service answers a challenge, and the
        /// device answers it with its claims (agent, tenant, service tag, the extra claims and the
        /// challenge, at the server's time), signed by the TPM (RS256). Empty while the device is
        /// not registered or when the service refuses.
        /// </summary>
        public string GetDeviceClaimJwt(IWebProxy webProxy, TimeSpan? utcOffset, IDictionary<string, string> extraClaims)
        {
            if (AgentID == Guid.Empty)
            {
                _log?.Warning($"No device claim for {_server}: the device is not registered");
                return string.Empty;
            }

            string challenge = PostChallenge(new ChallengeRequest { AgentId = AgentID }, webProxy)?.Challenge;
            if (challenge == null)
            {
                return string.Empty;
            }

            DateTimeOffset now = DateTimeOffset.UtcNow + (utcOffset ?? _serverDateTimeOffset);
            var claims = new Dictionary<string, object>
            {
                ["sub"] = AgentID.ToString(),
                ["tid"] = TenantID,
                ["svctag"] = _serviceTag,
                ["iat"] = now.ToUnixTimeSeconds(),
                ["exp"] = now.AddHours(1).ToUnixTimeSeconds(),
            };
            foreach (var claim in extraClaims ?? new Dictionary<string, string>())
            {
                claims[claim.Key] = claim.Value;
            }

            claims["nonce"] = challenge;
            string unsigned = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new { alg = "RS256", typ = "JWT" })) + "." + Base64Url(JsonSerializer.SerializeToUtf8Bytes(claims));
            string answer = unsigned + "." + Base64Url(_tpm.Sign(SHA256.HashData(Encoding.ASCII.GetBytes(unsigned))));
            return PostChallenge(new ChallengeRequest { AgentId = AgentID, Answer = answer }, webProxy)?.Jwt ?? string.Empty;
        }

        /// <summary>
        /// The service's answer on its challenge path; null, and logged, where the post fails.
        /// </summary>
        private ChallengeResponse PostChallenge(ChallengeRequest request, IWebProxy webProxy)
        {
            try
            {
                return Post<ChallengeResponse>(_resourcePaths.Challenge, request, webProxy);
            }
            catch (Exception e)
            {
                _log?.Error(e, $"The challenge path of {_server} failed");
                return null;
            }
        }

        /// <summary>
        /// The public key that verifies the device claims.
        /// </summary>
        public byte[] GetDeviceClaimJwtSourceInfo() => _tpm.ReadPublicEk();

        private static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private T Post<T>(string path, object body, IWebProxy webProxy)
        {
            string answer = _communicationProvider.PostAsync(path, JsonSerializer.Serialize(body, JsonOptions), webProxy).GetAwaiter().GetResult();
            return JsonSerializer.Deserialize<T>(answer, JsonOptions);
        }

        public bool TryRestore(ITenantInfo tenant)
        {
            if (_storage == null)
            {
                return false;
            }

            var serverUri = new Uri(_server);
            Guid agentId = _storage.LoadAgentId(serverUri, tenant.TenantId).GetAwaiter().GetResult();
            if (agentId == Guid.Empty)
            {
                return false;
            }

            AgentID = agentId;
            TenantID = _storage.LoadTenantId(serverUri, tenant.TenantId).GetAwaiter().GetResult();
            DeviceValidations = _storage.LoadDeviceValidations(serverUri, tenant.TenantId).GetAwaiter().GetResult();
            _tenantCertificates = _storage.LoadTenantCertificate(serverUri, tenant.TenantId).GetAwaiter().GetResult().ToList();
            _serverDateTimeOffset = _storage.LoadServerDateTimeOffset(serverUri, tenant.TenantId).GetAwaiter().GetResult();
            _log?.Info($"Registration with {_server} restored from secure storage: agent {AgentID}");
            return true;
        }

        private void Store(ITenantInfo tenant, RegisterResponse response)
        {
            if (_storage == null)
            {
                return;
            }

            try
            {
                using X509Certificate2 identity = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(response.IdentityCertificate ?? string.Empty));
                using var tenantPublicKey = new SecureByteArray(Convert.FromBase64String(response.TenantPublicKey ?? string.Empty));
                using var tenantPrivateKey = new SecureByteArray(Convert.FromBase64String(response.TenantPrivateKey ?? string.Empty));
                using var ekPublicKey = new SecureByteArray(_tpm.ReadPublicEk());
                _storage.Store(new Uri(_server), tenant.TenantId, identity, AgentID, TenantID, tenantPublicKey, tenantPrivateKey,
                    new X509Certificate2Collection(_tenantCertificates.ToArray()), DeviceValidations, null, null, ekPublicKey, null, null,
                    string.Empty, _serverDateTimeOffset).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                _log?.Warning(e, $"Registration with {_server} is not kept in secure storage");
            }
        }

        private void Raise(IRegistrationResponse response)
        {
            try
            {
                RegistrationResponse?.Invoke(this, new ResponseEventArgs { Response = response });
            }
            catch (Exception e)
            {
                _log?.Error(e, "A listener of the registration response failed");
            }
        }

        public void Dispose()
        {
            _storage?.Dispose();
            _tpm.Dispose();
            foreach (X509Certificate2 certificate in _tenantCertificates)
            {
                certificate.Dispose();
            }
        }

        private sealed class RegisterRequest
        {
            public string ServiceTag { get; set; }

            public bool? IsTorritixManufactured { get; set; }

            public string TenantId { get; set; }

            public string EkPublic { get; set; }

            public string EkCertificate { get; set; }
        }

        private sealed class RegisterResponse
        {
            public Guid AgentId { get; set; }

            public string TenantUuid { get; set; }

            public int DeviceValidations { get; set; }

            public string[] TenantCertificates { get; set; }

            public string TenantPublicKey { get; set; }

            public string TenantPrivateKey { get; set; }

            public DateTimeOffset? ServerTime { get; set; }

            /// <summary>
            /// The certificate that the service issues to this agent for its endorsement key.
            /// </summary>
            public string IdentityCertificate { get; set; }
        }

        private sealed class ChallengeRequest
        {
            public Guid AgentId { get; set; }

            /// <summary>
            /// The device's signed claims that name the challenge; none to ask for a challenge.
            /// </summary>
            public string Answer { get; set; }
        }

        private sealed class ChallengeResponse
        {
            public string Challenge { get; set; }

            public string Jwt { get; set; }
        }
    }
}
