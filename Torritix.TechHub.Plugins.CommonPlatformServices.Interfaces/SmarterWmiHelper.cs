using System.Linq;
using System.Management;

// Kept in the Sdk.Common namespace its callers use; it lives here because the SDK project takes no System.Management.
namespace Torritix.TechHub.Sdk.Common;

/// <summary>Queries every instance of one WMI class; the caller disposes the result.</summary>
public class SmarterWmiHelper(string wmiNamespace, string className)
{
    public DisposableEnumerable<ManagementObject> Get()
    {
        using var searcher = new ManagementObjectSearcher(new ManagementScope(wmiNamespace), new SelectQuery(className));
        return new DisposableEnumerable<ManagementObject>(searcher.Get().OfType<ManagementObject>());
    }
}
