using System.Security.Cryptography;
using System.Text;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common
{
    /// <summary>
    /// Names of the registrations that the device manager keeps: one record per server and tenant.
    /// </summary>
    public static class CommonFunctionality
    {
        /// <summary>
        /// A GUID (in its "D" form) that stands for the server and tenant; the same pair always gives the same GUID.
        /// </summary>
        public static string UniqueRecordName(Uri serverUri, string tenantId)
        {
            ArgumentNullException.ThrowIfNull(serverUri);
            string key = serverUri.GetLeftPart(UriPartial.Authority).ToLowerInvariant() + "|" + (tenantId ?? string.Empty).ToLowerInvariant();
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            return new Guid(hash.AsSpan(0, 16)).ToString("D");
        }

        /// <summary>
        /// The name under which one value of the server's and tenant's registration is stored.
        /// </summary>
        public static string UniqueValueName(Uri serverUri, string tenantId, string valueName)
        {
            return UniqueRecordName(serverUri, tenantId) + "_" + valueName;
        }
    }
}
