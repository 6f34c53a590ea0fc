namespace Torritix.Client.Framework.Plugin.DeviceManager.Interfaces.Exceptions;

/// <summary>
/// Which registration value could not be stored.
/// </summary>
public enum RegistrationStoreFailure
{
    IdentityCertificate = 1,
    AgentId,
    TenantId,
    TenantPublicKey,
    TenantPrivateKey,
    TenantCertificate,
    DeviceValidation,
    RegistrationPublicKey,
    RegistrationPrivateKey,
    EkPublicKey,
    EkCert,
    EncryptionPublicKey,
    EncryptionPrivateKey,
    ServerDateTimeOffset,
    ServiceTag,
}

public class RegistrationStoreException : Exception
{
    public RegistrationStoreException(string message, long errorCode, Exception innerException)
        : base(message, innerException)
    {
        ErrorCode = errorCode;
    }

    public long ErrorCode { get; }
}
