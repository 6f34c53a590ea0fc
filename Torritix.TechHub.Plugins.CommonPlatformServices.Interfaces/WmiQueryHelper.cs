using System.Linq;
using System.Management;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;

// Kept in the SDK namespace its callers use; it lives here because the SDK project takes no System.Management.
namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

/// <summary>Single-value WMI look-ups.</summary>
public static class WmiQueryHelper
{
    /// <summary>The image path of the system driver that runs as the given service; null when there is none.</summary>
    public static string QuerySystemDriverProperty(string serviceName)
    {
        using var drivers = new SmarterWmiHelper(@"root\CIMV2", "Win32_SystemDriver").Get();
        return drivers.FirstOrDefault(d => string.Equals(d.GetValueOrDefault<string>("Name"), serviceName, System.StringComparison.OrdinalIgnoreCase))
            ?.GetValueOrDefault<string>("PathName");
    }
}
