using Torritix.Client.Framework.Security;

namespace Torritix.Client.Framework.Plugin.SecureStorage.Interfaces;

public enum HardwareSecurityType
{
    Unknown,
    Tpm,
}

public enum SecurityContextType
{
    Device,
    User,
}

public enum EncryptionType
{
    Aes128,
    Aes256,
}

/// <summary>
/// Whose keys protect a store, with what encryption and hardware.
/// </summary>
public sealed class SecurityContext : IDisposable
{
    public SecurityContext(SecurityContextType contextType, EncryptionType encryptionType, HardwareSecurityType hardwareSecurityType)
    {
        ContextType = contextType;
        EncryptionType = encryptionType;
        HardwareSecurityType = hardwareSecurityType;
    }

    public SecurityContextType ContextType { get; }

    public EncryptionType EncryptionType { get; }

    public HardwareSecurityType HardwareSecurityType { get; }

    public void Dispose()
    {
    }
}

/// <summary>
/// An open store.
/// </summary>
public class SecureStoreContext
{
    public SecureStoreContext(string storeName)
    {
        StoreName = storeName;
    }

    public string StoreName { get; }
}

/// <summary>
/// A named value of a store.
/// </summary>
public sealed class SecureDataInfo : IDisposable
{
    private readonly SecureByteArray _data;

    public SecureDataInfo(string name, byte[] data)
    {
        Name = name;
        _data = new SecureByteArray(data);
    }

    public string Name { get; }

    /// <summary>
    /// The plain bytes, a copy of their own each time: disposing the info clears its masked copy, not the bytes
    /// that a caller has read.
    /// </summary>
    public DecryptedBytes Bytes => _data.ToDecryptedBytes();

    public void Dispose() => _data.Dispose();
}

public class StoreDataNotFoundException : Exception
{
    public StoreDataNotFoundException(string message)
        : base(message)
    {
    }
}

/// <summary>
/// Encrypted named stores of named values, offered by a secure storage plugin.
/// </summary>
public interface ISecureDataStorageAsync
{
    Task<bool> IsHardwareSecurityTypeAvailableAsync(HardwareSecurityType hardwareSecurityType);

    Task<bool> StoreExistsAsync(string storeName);

    Task<SecureStoreContext> CreateStoreAsync(string storeName, SecureByteArray storeKey = null, SecurityContext securityContext = null);

    Task<SecureStoreContext> OpenStoreAsync(string storeName, SecureByteArray storeKey = null, SecurityContext securityContext = null);

    Task CloseStoreAsync(SecureStoreContext context);

    Task DeleteStoreAsync(SecureStoreContext context);

    Task<bool> DataExistsAsync(SecureStoreContext context, string name);

    Task<SecureDataInfo> GetDataAsync(SecureStoreContext context, string name);

    Task SetDataAsync(SecureStoreContext context, SecureDataInfo data);
}

/// <summary>
/// The secure storage that a plugin of another process publishes.
/// </summary>
public interface IPublicSecureDataStorageAsync : ISecureDataStorageAsync
{
}
