using System;
using System.Management;

// Kept in the SDK namespace its callers use; it lives here because the SDK project takes no System.Management.
namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

/// <summary>Runs WMI queries on one computer and holds the rows of the last one; disposing frees them.</summary>
public sealed class WmiHelper : IDisposable
{
    private readonly string _computerName;

    /// <summary>Queries every instance of <paramref name="wmiClass"/> in <paramref name="wmiNamespace"/> when both are given.</summary>
    public WmiHelper(string wmiNamespace, string wmiClass, string computerName)
    {
        _computerName = string.IsNullOrEmpty(computerName) ? "." : computerName;
        if (!string.IsNullOrEmpty(wmiNamespace) && !string.IsNullOrEmpty(wmiClass))
        {
            ConnectAndQueryObjects(wmiNamespace, wmiClass, true);
        }
    }

    /// <summary>The rows of the last query; null when it failed.</summary>
    public ManagementObjectCollection Collection { get; private set; }

    /// <summary>
    /// Runs <c>SELECT * FROM <paramref name="classAndCondition"/></c>; a failure throws when <paramref name="throwOnError"/>
    /// is set, else it leaves <see cref="Collection"/> null and answers false.
    /// </summary>
    public bool ConnectAndQueryObjects(string wmiNamespace, string classAndCondition, bool throwOnError)
    {
        Collection?.Dispose();
        Collection = null;
        try
        {
            var scope = new ManagementScope($@"\\{_computerName}\{wmiNamespace}");
            scope.Connect();
            using var searcher = new ManagementObjectSearcher(scope, new ObjectQuery($"SELECT * FROM {classAndCondition}"));
            Collection = searcher.Get();
            return true;
        }
        catch (Exception) when (!throwOnError)
        {
            return false;
        }
    }

    public void Dispose()
    {
        Collection?.Dispose();
        Collection = null;
    }
}
