using System.Security.Cryptography.X509Certificates;

namespace Torritix.Client.Framework.Security.Interfaces;

/// <summary>
/// Which certificate store: the machine's or the user's.
/// </summary>
public enum StoreType
{
    System,
    User,
}

/// <summary>
/// A certificate store.
/// </summary>
public interface ICertificateStore : IDisposable
{
    void Add(X509Certificate2 certificate);

    bool TryGet(Func<X509Certificate2, bool> match, out X509Certificate2 certificate);
}
