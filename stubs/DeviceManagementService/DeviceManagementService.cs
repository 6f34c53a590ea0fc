// Stand-in for the device management service (a server that can't be had here). The device
// manager plugin (081) registers this device with it and gets its JWT through the challenge path.
// HTTPS on localhost with a certificate of its own, made at start; registrations are kept in
// memory. Not the real service.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace DeviceManagementService;

/// <summary>
/// Registers a device (service tag and TPM endorsement key) with a tenant and answers its agent id,
/// the tenant's certificate and keys, an identity certificate for the device and the server time.
/// A JWT takes two posts to the challenge path: the first answers a challenge, the second carries
/// the device's claims naming that challenge, signed with its endorsement key, and is answered with
/// a JWT that the tenant's certificate signs.
/// </summary>
public sealed class DeviceManagementService : IAsyncDisposable
{
    public const string RegisterPath = "devicesvc/api/v2/register";
    public const string ChallengePath = "devicesvc/api/v1/challenge";
    private static readonly TimeSpan AllowedClockSkew = TimeSpan.FromMinutes(5);

    private readonly WebApplication _app;
    private readonly ConcurrentDictionary<string, Tenant> _tenants = new ConcurrentDictionary<string, Tenant>();
    private readonly ConcurrentDictionary<Guid, Device> _devices = new ConcurrentDictionary<Guid, Device>();
    private readonly ConcurrentDictionary<string, Guid> _challenges = new ConcurrentDictionary<string, Guid>();
    private int _registrations;

    private DeviceManagementService(WebApplication app, X509Certificate2 certificate)
    {
        _app = app;
        Pin = Convert.ToHexString(SHA256.HashData(certificate.PublicKey.ExportSubjectPublicKeyInfo()));
        app.MapPost("/" + RegisterPath, Register);
        app.MapPost("/" + ChallengePath, Challenge);
    }

    /// <summary>
    /// The server's address, https://localhost:{port}/.
    /// </summary>
    public string Address { get; private set; }

    /// <summary>
    /// SHA-256 (hex) of the server certificate's public key: the pin that a caller trusts it by.
    /// </summary>
    public string Pin { get; }

    /// <summary>
    /// How many registrations were answered.
    /// </summary>
    public int Registrations => _registrations;

    /// <summary>
    /// Listens on the loopback address at the port (0: one the system picks).
    /// </summary>
    public static async Task<DeviceManagementService> StartAsync(int port = 0)
    {
        X509Certificate2 certificate = CreateServerCertificate();
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(certificate)));
        var service = new DeviceManagementService(builder.Build(), certificate);
        await service._app.StartAsync().ConfigureAwait(false);
        string bound = service._app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        service.Address = $"https://localhost:{new Uri(bound).Port}/";
        return service;
    }

    private static X509Certificate2 CreateServerCertificate()
    {
        using RSA key = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("localhost");
        names.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(names.Build());
        using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        // Exported and loaded again, as the TLS stack of some systems uses no ephemeral key.
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
    }

    private IResult Register(RegisterRequest request)
    {
        if (string.IsNullOrWhiteSpace(request?.ServiceTag) || string.IsNullOrWhiteSpace(request.TenantId))
        {
            return Results.BadRequest("A service tag and a tenant id are needed");
        }

        byte[] ekPublic = Convert.FromBase64String(request.EkPublic ?? string.Empty);
        using (X509Certificate2 ekCertificate = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(request.EkCertificate ?? string.Empty)))
        {
            if (!ekCertificate.PublicKey.ExportSubjectPublicKeyInfo().AsSpan().SequenceEqual(ekPublic))
            {
                return Results.BadRequest("The endorsement certificate does not hold the endorsement key");
            }
        }

        Tenant tenant = _tenants.GetOrAdd(request.TenantId, id => new Tenant(id));
        // The same device (service tag and endorsement key) keeps its agent id when it registers again.
        Device device = _devices.Values.FirstOrDefault(d => d.Tenant == tenant && d.ServiceTag == request.ServiceTag && d.EkPublic.AsSpan().SequenceEqual(ekPublic))
            ?? new Device(Guid.NewGuid(), tenant, request.ServiceTag, ekPublic);
        _devices[device.AgentId] = device;
        Interlocked.Increment(ref _registrations);
        return Results.Json(new
        {
            agentId = device.AgentId,
            tenantUuid = tenant.Uuid.ToString(),
            deviceValidations = 0,
            tenantCertificates = new[] { Convert.ToBase64String(tenant.Certificate.RawData) },
            tenantPublicKey = Convert.ToBase64String(tenant.Keys.ExportSubjectPublicKeyInfo()),
            tenantPrivateKey = Convert.ToBase64String(tenant.Keys.ExportPkcs8PrivateKey()),
            identityCertificate = Convert.ToBase64String(tenant.IssueIdentity(device)),
            serverTime = DateTimeOffset.UtcNow,
        });
    }

    private IResult Challenge(ChallengeRequest request)
    {
        if (request == null || !_devices.TryGetValue(request.AgentId, out Device device))
        {
            return Results.NotFound();
        }

        if (string.IsNullOrEmpty(request.Answer))
        {
            string challenge = Base64Url(RandomNumberGenerator.GetBytes(32));
            _challenges[challenge] = device.AgentId;
            return Results.Json(new { challenge });
        }

        // The answer: the device's claims as a JWT that its endorsement key signs (RS256).
        string[] parts = request.Answer.Split('.');
        using RSA ek = RSA.Create();
        ek.ImportSubjectPublicKeyInfo(device.EkPublic, out _);
        if (parts.Length != 3 || !ek.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), FromBase64Url(parts[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
        {
            return Results.Unauthorized();
        }

        JsonObject claims = JsonNode.Parse(FromBase64Url(parts[1])).AsObject();
        DateTimeOffset now = DateTimeOffset.UtcNow;
        bool answersChallenge = claims["nonce"]?.GetValue<string>() is string nonce && _challenges.TryRemove(new KeyValuePair<string, Guid>(nonce, device.AgentId));
        bool current = claims["iat"]?.GetValue<long>() is long issued && (DateTimeOffset.FromUnixTimeSeconds(issued) - now).Duration() <= AllowedClockSkew;
        if (!answersChallenge || !current || claims["sub"]?.GetValue<string>() != device.AgentId.ToString())
        {
            return Results.Unauthorized();
        }

        claims.Remove("nonce");
        claims["iss"] = Address;
        claims["tid"] = device.Tenant.Uuid.ToString();
        claims["svctag"] = device.ServiceTag;
        claims["iat"] = now.ToUnixTimeSeconds();
        claims["exp"] = now.AddHours(1).ToUnixTimeSeconds();
        return Results.Json(new { jwt = device.Tenant.Sign(claims) });
    }

    private static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private static byte[] FromBase64Url(string text)
    {
        string base64 = text.Replace('-', '+').Replace('_', '/');
        return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
    }

    public async ValueTask DisposeAsync()
    {
        await _app.DisposeAsync().ConfigureAwait(false);
    }

    public static async Task Main(string[] args)
    {
        await using DeviceManagementService service = await StartAsync(args.Length > 0 ? int.Parse(args[0]) : 0);
        Console.WriteLine($"Device management service stand-in on {service.Address}");
        Console.WriteLine($"Pin (SHA-256 of its key): {service.Pin}");
        Console.WriteLine($"Paths: {RegisterPath}, {ChallengePath}. Ctrl+C stops it.");
        await service._app.WaitForShutdownAsync();
    }

    public sealed class RegisterRequest
    {
        public string ServiceTag { get; set; }

        public bool? IsTorritixManufactured { get; set; }

        public string TenantId { get; set; }

        public string EkPublic { get; set; }

        public string EkCertificate { get; set; }
    }

    public sealed class ChallengeRequest
    {
        public Guid AgentId { get; set; }

        public string Answer { get; set; }
    }

    private sealed record Device(Guid AgentId, Tenant Tenant, string ServiceTag, byte[] EkPublic);

    /// <summary>
    /// A tenant: its certificate (a CA that signs the JWTs and the devices' identities) and the
    /// key pair that its devices share.
    /// </summary>
    private sealed class Tenant
    {
        private readonly RSA _signingKey = RSA.Create(2048);

        public Tenant(string tenantId)
        {
            var request = new CertificateRequest($"CN={tenantId} tenant", _signingKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            Certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
        }

        public Guid Uuid { get; } = Guid.NewGuid();

        public X509Certificate2 Certificate { get; }

        public RSA Keys { get; } = RSA.Create(2048);

        /// <summary>
        /// A certificate that names the agent, for its endorsement key.
        /// </summary>
        public byte[] IssueIdentity(Device device)
        {
            var request = new CertificateRequest(new X500DistinguishedName($"CN={device.AgentId}"), PublicKey.CreateFromSubjectPublicKeyInfo(device.EkPublic, out _), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 identity = request.Create(Certificate, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), RandomNumberGenerator.GetBytes(16));
            return identity.RawData;
        }

        public string Sign(JsonObject claims)
        {
            string unsigned = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new { alg = "RS256", typ = "JWT" })) + "." + Base64Url(Encoding.UTF8.GetBytes(claims.ToJsonString()));
            return unsigned + "." + Base64Url(_signingKey.SignData(Encoding.ASCII.GetBytes(unsigned), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }
    }
}
