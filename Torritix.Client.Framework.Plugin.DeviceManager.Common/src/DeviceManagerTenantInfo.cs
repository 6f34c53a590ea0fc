using Torritix.Client.Framework.Plugin.Communication.Interfaces;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common
{
    /// <summary>
    /// A tenant of the device management service, named by its id.
    /// </summary>
    public class DeviceManagerTenantInfo : ITenantInfo
    {
        public DeviceManagerTenantInfo(string tenantId)
        {
            TenantId = tenantId ?? throw new ArgumentNullException(nameof(tenantId));
        }

        public string TenantId { get; }

        public string GetRegistryKeyUUIDComponent() => TenantId;
    }
}
