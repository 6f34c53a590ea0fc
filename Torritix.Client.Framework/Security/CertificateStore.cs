using System.Security.Cryptography.X509Certificates;
using Torritix.Client.Framework.Security.Interfaces;

namespace Torritix.Client.Framework.Security;

/// <summary>
/// Names and opens a certificate store.
/// </summary>
public class CertificateStoreSettings
{
    public CertificateStoreSettings(string name, StoreType storeType, OpenFlags openFlags)
    {
        Name = name;
        StoreType = storeType;
        OpenFlags = openFlags;
    }

    public string Name { get; }

    public StoreType StoreType { get; }

    public OpenFlags OpenFlags { get; }
}

public static class CertificateStoreFactory
{
    public static ICertificateStore Create(CertificateStoreSettings settings) => new X509CertificateStore(settings);

    /// <summary>
    /// An X509Store, opened on first use.
    /// </summary>
    private sealed class X509CertificateStore : ICertificateStore
    {
        private readonly CertificateStoreSettings _settings;
        private X509Store _store;

        public X509CertificateStore(CertificateStoreSettings settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        private X509Store Store
        {
            get
            {
                if (_store == null)
                {
                    _store = new X509Store(_settings.Name, _settings.StoreType == StoreType.System ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
                    _store.Open(_settings.OpenFlags);
                }

                return _store;
            }
        }

        public void Add(X509Certificate2 certificate) => Store.Add(certificate);

        public bool TryGet(Func<X509Certificate2, bool> match, out X509Certificate2 certificate)
        {
            certificate = Store.Certificates.FirstOrDefault(match);
            return certificate != null;
        }

        public void Dispose() => _store?.Dispose();
    }
}

public static class CertificateExtensions
{
    /// <summary>
    /// The certificate's SHA-1 thumbprint in hex.
    /// </summary>
    public static string GetThumbprint(this X509Certificate2 certificate) => certificate.Thumbprint;
}
