using System.Security.Cryptography;
using System.Text.Json;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Plugin.SecureStorage.Interfaces;
using Torritix.Client.Framework.Security;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;

namespace Torritix.Client.Framework.Plugin.SecureStorage;

/// <summary>
/// The agent's secure storage: named stores of named values. Each store is one file (<c>name.store</c>) in the
/// folder <c>SecureStorage</c> beside the SDK's persistent store, encrypted whole. On Windows DPAPI protects it, with
/// the machine's key for a device context and the user's for a user context; elsewhere AES-GCM does, under a key kept
/// in the file <c>StoreKey</c> of that folder that only the agent's user may read. A store key, where one is given,
/// is the extra entropy (the associated data). The stores are not sealed by the TPM, and both ciphers choose their own
/// key size, so a context's hardware and encryption types are not used.
/// </summary>
[Plugin("{AFBAF2B0-9485-418D-9710-D325A8FD1B39}", "Secure Data Storage Plugin", Version = "3.6.7.9056", Description = "Keeps named values encrypted at rest")]
[PublishedInterface(typeof(IPublicSecureDataStorageAsync))]
public class SecureDataStorage : BaseAgentPlugin, IPublicSecureDataStorageAsync
{
    private const int NonceSize = 12;
    private const int TagSize = 16;
    private readonly object _sync = new();
    private readonly string _folder;

    public SecureDataStorage(IAgent agent)
        : base(agent, "SecureStorage")
    {
        _folder = Path.Combine(Path.GetDirectoryName(PersistentStore.DefaultPath), "SecureStorage");
    }

    public Task<bool> IsHardwareSecurityTypeAvailableAsync(HardwareSecurityType hardwareSecurityType) =>
        Task.FromResult(hardwareSecurityType == HardwareSecurityType.Unknown);

    public Task<bool> StoreExistsAsync(string storeName) => Task.FromResult(File.Exists(StorePath(storeName)));

    public Task<SecureStoreContext> CreateStoreAsync(string storeName, SecureByteArray storeKey = null, SecurityContext securityContext = null)
    {
        var context = new StoreContext(storeName, StorePath(storeName), storeKey, securityContext);
        lock (_sync)
        {
            if (File.Exists(context.Path))
            {
                throw new IOException($"The secure store {storeName} exists already");
            }

            Write(context, new Dictionary<string, byte[]>());
        }

        Log.Info($"Created secure store {storeName}");
        return Task.FromResult<SecureStoreContext>(context);
    }

    public Task<SecureStoreContext> OpenStoreAsync(string storeName, SecureByteArray storeKey = null, SecurityContext securityContext = null)
    {
        var context = new StoreContext(storeName, StorePath(storeName), storeKey, securityContext);
        if (!File.Exists(context.Path))
        {
            throw new StoreDataNotFoundException($"There is no secure store {storeName}");
        }

        return Task.FromResult<SecureStoreContext>(context);
    }

    public Task CloseStoreAsync(SecureStoreContext context)
    {
        Opened(context).Close();
        return Task.CompletedTask;
    }

    public Task DeleteStoreAsync(SecureStoreContext context)
    {
        var opened = Opened(context);
        lock (_sync)
        {
            File.Delete(opened.Path);
        }

        opened.Close();
        Log.Info($"Deleted secure store {context.StoreName}");
        return Task.CompletedTask;
    }

    public Task<bool> DataExistsAsync(SecureStoreContext context, string name) => Task.FromResult(Read(Opened(context)).ContainsKey(name));

    public Task<SecureDataInfo> GetDataAsync(SecureStoreContext context, string name) =>
        Read(Opened(context)).TryGetValue(name, out byte[] data)
            ? Task.FromResult(new SecureDataInfo(name, data))
            : throw new StoreDataNotFoundException($"The secure store {context.StoreName} holds no {name}");

    public Task SetDataAsync(SecureStoreContext context, SecureDataInfo data)
    {
        var opened = Opened(context);
        lock (_sync)
        {
            var values = Read(opened);
            values[data.Name] = data.Bytes.Data;
            Write(opened, values);
        }

        return Task.CompletedTask;
    }

    protected override void OnPluginStarting()
    {
        PluginCondition = new PluginRunningCondition();
    }

    private string StorePath(string storeName)
    {
        if (string.IsNullOrWhiteSpace(storeName) || Path.GetFileName(storeName) != storeName)
        {
            throw new ArgumentException($"{storeName} does not name a secure store", nameof(storeName));
        }

        return Path.Combine(_folder, storeName + ".store");
    }

    private static StoreContext Opened(SecureStoreContext context) =>
        context is StoreContext { IsOpen: true } opened ? opened : throw new InvalidOperationException("The secure store is not open");

    private Dictionary<string, byte[]> Read(StoreContext context)
    {
        lock (_sync)
        {
            byte[] plain = Unprotect(context, File.ReadAllBytes(context.Path));
            try
            {
                return JsonSerializer.Deserialize<Dictionary<string, byte[]>>(plain);
            }
            finally
            {
                CryptographicOperations.ZeroMemory(plain);
            }
        }
    }

    /// <summary>
    /// Replaces the store's file as a whole (written beside it, then moved over it).
    /// </summary>
    private void Write(StoreContext context, Dictionary<string, byte[]> values)
    {
        byte[] plain = JsonSerializer.SerializeToUtf8Bytes(values);
        try
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllBytes(context.Path + ".new", Protect(context, plain));
            File.Move(context.Path + ".new", context.Path, true);
        }
        finally
        {
            CryptographicOperations.ZeroMemory(plain);
        }
    }

    private byte[] Protect(StoreContext context, byte[] plain)
    {
        if (OperatingSystem.IsWindows())
        {
            return ProtectedData.Protect(plain, context.Entropy, context.Scope);
        }

        var stored = new byte[NonceSize + TagSize + plain.Length];
        RandomNumberGenerator.Fill(stored.AsSpan(0, NonceSize));
        using var aes = new AesGcm(StoreKey(), TagSize);
        aes.Encrypt(stored.AsSpan(0, NonceSize), plain, stored.AsSpan(NonceSize + TagSize), stored.AsSpan(NonceSize, TagSize), context.Entropy);
        return stored;
    }

    private byte[] Unprotect(StoreContext context, byte[] stored)
    {
        if (OperatingSystem.IsWindows())
        {
            return ProtectedData.Unprotect(stored, context.Entropy, context.Scope);
        }

        var plain = new byte[stored.Length - NonceSize - TagSize];
        using var aes = new AesGcm(StoreKey(), TagSize);
        aes.Decrypt(stored.AsSpan(0, NonceSize), stored.AsSpan(NonceSize + TagSize), stored.AsSpan(NonceSize, TagSize), plain, context.Entropy);
        return plain;
    }

    /// <summary>
    /// Where there is no DPAPI, the stores' key: 32 random bytes in a file made on first use that only the agent's
    /// user may read and write (as 049 keeps its machine keys in files where there is no key store).
    /// </summary>
    private byte[] StoreKey()
    {
        string path = Path.Combine(_folder, "StoreKey");
        if (!File.Exists(path))
        {
            Directory.CreateDirectory(_folder);
            using var file = new FileStream(path, new FileStreamOptions
            {
                Mode = FileMode.CreateNew,
                Access = FileAccess.Write,
                UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite,
            });
            file.Write(RandomNumberGenerator.GetBytes(32));
        }

        return File.ReadAllBytes(path);
    }

    /// <summary>
    /// A store opened or created by this plugin: its file, the entropy and the DPAPI scope of its context.
    /// </summary>
    private sealed class StoreContext : SecureStoreContext
    {
        public StoreContext(string storeName, string path, SecureByteArray storeKey, SecurityContext securityContext)
            : base(storeName)
        {
            Path = path;
            using var key = storeKey?.ToDecryptedBytes();
            Entropy = key?.Data.ToArray();
            Scope = securityContext?.ContextType == SecurityContextType.User ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine;
        }

        public string Path { get; }

        public byte[] Entropy { get; }

        public DataProtectionScope Scope { get; }

        public bool IsOpen { get; private set; } = true;

        public void Close()
        {
            IsOpen = false;
            if (Entropy != null)
            {
                CryptographicOperations.ZeroMemory(Entropy);
            }
        }
    }
}
