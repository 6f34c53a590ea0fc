using System.Management;

// Kept in the SDK namespace its callers use; it lives here because the SDK project takes no System.Management.
namespace Torritix.TechHub.Sdk.Common.Utilities.Extensions;

public static class ManagementObjectExtensions
{
    /// <summary>The property's value as <typeparamref name="T"/>; the default when the object lacks it or holds another type.</summary>
    public static T GetValueOrDefault<T>(this ManagementBaseObject obj, string propertyName, T defaultValue = default)
    {
        try
        {
            return obj?[propertyName] is T value ? value : defaultValue;
        }
        catch (ManagementException)
        {
            return defaultValue;
        }
    }
}
