using System.Net;
using Torritix.Client.Framework.Plugin.DeviceManager.Interfaces;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common
{
    /// <summary>
    /// A registration that can issue signed device claims (JWT).
    /// </summary>
    public interface IDeviceClaimIssuer
    {
        string GetDeviceClaimJwt(IWebProxy webProxy, TimeSpan? utcOffset, IDictionary<string, string> extraClaims);

        byte[] GetDeviceClaimJwtSourceInfo();
    }

    /// <summary>
    /// What the device manager holds for one server and tenant.
    /// </summary>
    public interface IDeviceContextManager
    {
        IDeviceProperties DeviceProperties { get; set; }

        IDeviceRegistration DeviceRegistration { get; set; }

        /// <summary>
        /// A device claim signed by this device's registration; empty when there is none.
        /// </summary>
        string GetDeviceClaimJwt(IWebProxy webProxy, TimeSpan? utcOffset, IDictionary<string, string> extraClaims);

        byte[] GetDeviceClaimJwtSourceInfo();
    }

    public class DeviceContextManager : IDeviceContextManager
    {
        public IDeviceProperties DeviceProperties { get; set; }

        public IDeviceRegistration DeviceRegistration { get; set; }

        public string GetDeviceClaimJwt(IWebProxy webProxy, TimeSpan? utcOffset, IDictionary<string, string> extraClaims)
        {
            return (DeviceRegistration as IDeviceClaimIssuer)?.GetDeviceClaimJwt(webProxy, utcOffset, extraClaims) ?? string.Empty;
        }

        public byte[] GetDeviceClaimJwtSourceInfo()
        {
            return (DeviceRegistration as IDeviceClaimIssuer)?.GetDeviceClaimJwtSourceInfo() ?? Array.Empty<byte>();
        }
    }

    /// <summary>
    /// A server and tenant, named by the GUID that CommonFunctionality.UniqueRecordName gives them.
    /// </summary>
    public sealed class DeviceManagerContext : IDeviceManagerContext, IEquatable<DeviceManagerContext>
    {
        public DeviceManagerContext(Guid contextId)
        {
            ContextId = contextId;
        }

        public Guid ContextId { get; }

        public bool Equals(DeviceManagerContext other) => other != null && other.ContextId == ContextId;

        public override bool Equals(object obj) => Equals(obj as DeviceManagerContext);

        public override int GetHashCode() => ContextId.GetHashCode();
    }
}
