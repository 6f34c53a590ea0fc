using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Torritix.Client.Framework.Common;

namespace Torritix.Client.Framework.Security;

/// <summary>
/// SHA-256 hashes (hex) of certificates' SubjectPublicKeyInfo: the keys that a TLS chain is pinned to.
/// </summary>
public class SubjectPublicKeyInfoHashes : IEnumerable<string>
{
    private readonly HashSet<string> _hashes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public void Add(IEnumerable<string> hashes)
    {
        foreach (string hash in hashes ?? Enumerable.Empty<string>())
        {
            _hashes.Add(hash);
        }
    }

    public bool Contains(X509Certificate2 certificate) => _hashes.Contains(Hash(certificate));

    public static string Hash(X509Certificate2 certificate)
        => Convert.ToHexString(SHA256.HashData(certificate.PublicKey.ExportSubjectPublicKeyInfo()));

    public IEnumerator<string> GetEnumerator() => _hashes.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>
/// A rule that a server's certificate chain must meet.
/// </summary>
public interface IConstraints
{
    bool IsSatisfied(X509Certificate2 certificate, X509Chain chain);
}

/// <summary>
/// The chain is pinned: one certificate of it (or, with RequireAllCerts, every one) has a listed key.
/// </summary>
public class RootCertConstraints : IConstraints
{
    private readonly SubjectPublicKeyInfoHashes _hashes;

    public RootCertConstraints(SubjectPublicKeyInfoHashes hashes)
    {
        _hashes = hashes ?? throw new ArgumentNullException(nameof(hashes));
    }

    public bool RequireAllCerts { get; set; } = true;

    public bool IsSatisfied(X509Certificate2 certificate, X509Chain chain)
    {
        var certificates = chain?.ChainElements.Select(e => e.Certificate).ToList() ?? new List<X509Certificate2> { certificate };
        return RequireAllCerts ? certificates.All(_hashes.Contains) : certificates.Any(_hashes.Contains);
    }
}

/// <summary>
/// The server's certificate names the host (subject alternative name or common name).
/// </summary>
public class LeafSANCertConstraint : IConstraints
{
    private readonly string _host;
    private readonly ILog _log;

    public LeafSANCertConstraint(string host, ILog log)
    {
        _host = host;
        _log = log;
    }

    public bool IsSatisfied(X509Certificate2 certificate, X509Chain chain)
    {
        bool matches = certificate != null && certificate.MatchesHostname(_host);
        if (!matches)
        {
            _log?.Warning($"Server certificate does not name {_host}");
        }

        return matches;
    }
}

/// <summary>
/// Every one of the rules holds.
/// </summary>
public class AllCertConstraint : IConstraints
{
    private readonly List<IConstraints> _constraints;

    public AllCertConstraint(IEnumerable<IConstraints> constraints)
    {
        _constraints = constraints?.ToList() ?? new List<IConstraints>();
    }

    public bool IsSatisfied(X509Certificate2 certificate, X509Chain chain) => _constraints.All(c => c.IsSatisfied(certificate, chain));
}

/// <summary>
/// Checks a server's TLS certificate: a valid chain whose root key is trusted, and the extra rules.
/// </summary>
public class SslCertVerifier
{
    public SubjectPublicKeyInfoHashes TrustedRootCerts { get; set; }

    public IConstraints Constraints { get; set; }

    public bool Verify(X509Certificate2 certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        // A root that the system does not trust is trusted by its pin, which is checked below.
        bool onlyUntrustedRoot = sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors && TrustedRootCerts != null
            && chain != null && chain.ChainStatus.All(status => status.Status == X509ChainStatusFlags.UntrustedRoot);
        if ((sslPolicyErrors != SslPolicyErrors.None && !onlyUntrustedRoot) || certificate == null || chain == null || chain.ChainElements.Count == 0)
        {
            return false;
        }

        X509Certificate2 root = chain.ChainElements[^1].Certificate;
        if (TrustedRootCerts != null && !TrustedRootCerts.Contains(root))
        {
            return false;
        }

        return Constraints?.IsSatisfied(certificate, chain) ?? true;
    }
}
