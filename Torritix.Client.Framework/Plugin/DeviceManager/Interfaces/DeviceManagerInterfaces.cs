using System.Net;
using System.Security.Cryptography.X509Certificates;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Interfaces;

/// <summary>
/// Checks that the device management service made of this device.
/// </summary>
[Flags]
public enum DeviceValidations
{
    None = 0,
}

public enum ReregisterStatus
{
    Success,
    GenericFailure,
}

public enum DeviceManagerError
{
    None,
    TorritixDeviceProcessing,
    NoPhysicalTPM,
    PluginDependencyError,
    PluginInitialization,
    RegistrationFailure,
}

/// <summary>
/// The outcome of a registration with the device management service.
/// </summary>
public interface IRegistrationResponse
{
    string Server { get; }

    bool Success { get; }

    DeviceManagerError Error { get; }

    string Message { get; }
}

public class ResponseEventArgs : EventArgs
{
    public IRegistrationResponse Response { get; set; }
}

/// <summary>
/// The device facts that a registration sends.
/// </summary>
public interface IDeviceProperties
{
    string ServiceTag { get; set; }

    bool? IsTorritixManufactured { get; set; }

    /// <summary>
    /// Reads the facts from the machine.
    /// </summary>
    void Gather();
}

/// <summary>
/// This device's registration with one server and tenant.
/// </summary>
public interface IDeviceRegistration
{
    event EventHandler<ResponseEventArgs> RegistrationResponse;

    string TenantID { get; }

    Guid AgentID { get; }

    DeviceValidations DeviceValidations { get; }

    IEnumerable<string> GetTenantCertificate();
}

/// <summary>
/// One server (and tenant) that the device manager works with.
/// </summary>
public interface IDeviceManagerContext
{
    Guid ContextId { get; }
}

/// <summary>
/// The paths of the registration service below its server.
/// </summary>
public class EnhancedRegistrationResourcePaths
{
    public string Register { get; set; }

    public string Challenge { get; set; }
}

/// <summary>
/// An identifier of this machine that does not change between runs.
/// </summary>
public interface IUniqueIdentifier
{
    /// <summary>
    /// The facts that the identifier is computed from, as JSON.
    /// </summary>
    string InputCriteria();

    void Refresh();
}

public interface IDurableUniqueIdentifier : IUniqueIdentifier
{
}

/// <summary>
/// Device manager of the built-in device management service; an agent plugin.
/// </summary>
public interface IEnhancedDeviceManagerSimple : IAgentPlugin, IFrameworkPlugin, IDisposable
{
    event EventHandler<ResponseEventArgs> RegistrationResponse;

    Task<string> GetJwt(string server, IDictionary<string, string> extraClaims = null);

    Task<string> GetJwt(string server, IWebProxy webProxy, IDictionary<string, string> extraClaims = null);

    Task<string> GetJwt(string server, IWebProxy webProxy, TimeSpan? utcOffset, IDictionary<string, string> extraClaims = null);

    Task<byte[]> GetJwtSourceInfo(string server);

    Task<ReregisterStatus> Reregister(string server);

    Task<ReregisterStatus> Reregister(string server, IWebProxy webProxy);

    Task<(byte[], byte[])> Sign(byte[] data, string server);

    Task<(byte[], byte[])> Sign(byte[] data, string server, IWebProxy webProxy);

    Task<byte[]> Decrypt(byte[] ciphertext, string server);

    Task<byte[]> Decrypt(byte[] ciphertext, string server, IWebProxy webProxy);

    Task<string> GetTenantId(string server);
}

/// <summary>
/// Device manager of a device management service at custom paths and pinned certificates.
/// </summary>
public interface IEnhancedDeviceManagerCustom
{
    Task<string> GetJwt(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList, IDictionary<string, string> extraClaims = null);

    Task<string> GetJwt(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList, IWebProxy webProxy, IDictionary<string, string> extraClaims = null);

    Task<string> GetJwt(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList, IWebProxy webProxy, TimeSpan? utcOffset, IDictionary<string, string> extraClaims = null);

    Task<ReregisterStatus> Reregister(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList);

    Task<ReregisterStatus> Reregister(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList, IWebProxy webProxy);

    Task<(byte[], byte[])> Sign(byte[] data, string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList);

    Task<(byte[], byte[])> Sign(byte[] data, string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList, IWebProxy webProxy);

    Task<byte[]> Decrypt(byte[] ciphertext, string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList);

    Task<byte[]> Decrypt(byte[] ciphertext, string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList, IWebProxy webProxy);

    Task<string> GetAgentId(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList);

    Task<string> GetTenantId(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList);

    Task<IEnumerable<string>> GetTenantCertChain(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList);

    Task<DeviceValidations> GetDeviceValidationFlags(string server, EnhancedRegistrationResourcePaths resourcePaths, List<string> certPinList);

    Task<X509Certificate2> GetEkRsaCert();
}
