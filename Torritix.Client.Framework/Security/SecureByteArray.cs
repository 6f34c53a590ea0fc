using System.Security.Cryptography;

namespace Torritix.Client.Framework.Security;

/// <summary>
/// Bytes kept masked in memory (XOR with a random pad of the same length) until they are asked for.
/// </summary>
public sealed class SecureByteArray : IDisposable
{
    private byte[] _masked;
    private byte[] _pad;

    public SecureByteArray(byte[] data)
    {
        data ??= Array.Empty<byte>();
        _pad = RandomNumberGenerator.GetBytes(data.Length);
        _masked = new byte[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            _masked[i] = (byte)(data[i] ^ _pad[i]);
        }
    }

    public int Length => _masked?.Length ?? 0;

    /// <summary>
    /// The plain bytes, in a holder that clears them when disposed.
    /// </summary>
    public DecryptedBytes ToDecryptedBytes()
    {
        ObjectDisposedException.ThrowIf(_masked == null, this);
        var data = new byte[_masked.Length];
        for (int i = 0; i < data.Length; i++)
        {
            data[i] = (byte)(_masked[i] ^ _pad[i]);
        }

        return new DecryptedBytes(data);
    }

    public void Dispose()
    {
        if (_masked != null)
        {
            CryptographicOperations.ZeroMemory(_masked);
            CryptographicOperations.ZeroMemory(_pad);
            _masked = null;
            _pad = null;
        }
    }
}

/// <summary>
/// Plain bytes that are cleared on disposal.
/// </summary>
public sealed class DecryptedBytes : IDisposable
{
    public DecryptedBytes(byte[] data)
    {
        Data = data;
    }

    public byte[] Data { get; }

    public void Dispose() => CryptographicOperations.ZeroMemory(Data);
}
