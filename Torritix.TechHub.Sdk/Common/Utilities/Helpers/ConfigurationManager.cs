using Microsoft.Win32;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

/// <summary>
/// Configuration kept under registry keys named by their full path (see <see cref="RegistryHelper"/>).
/// </summary>
public interface IConfigurationManager
{
    bool ExistsKey(string key);

    void CreateKey(string key);

    void DeleteKey(string key);

    /// <summary>
    /// The value of that name under the key, or null when the key or the value does not exist.
    /// </summary>
    object GetValue(string key, string valueName);

    /// <summary>
    /// Calls <paramref name="onChanged"/> (key, value name, new value) each time the value changes, until the returned
    /// handle is disposed.
    /// </summary>
    IDisposable Watch(string key, string valueName, Action<string, string, object> onChanged);
}

/// <summary>
/// The registry-backed <see cref="IConfigurationManager"/>. A watch reads the value again every
/// <see cref="WatchInterval"/> and reports it when it differs from the last one read.
/// </summary>
public class ConfigurationManager : IConfigurationManager
{
    public static readonly TimeSpan WatchInterval = TimeSpan.FromSeconds(5);

    public bool ExistsKey(string key)
    {
        using var opened = RegistryHelper.OpenRegistryKeyFromFullName(key);
        return opened != null;
    }

    public void CreateKey(string key)
    {
        var (hive, subKey) = RegistryHelper.SplitFullName(key);
        hive.CreateSubKey(subKey, true)?.Dispose();
    }

    public void DeleteKey(string key)
    {
        var (hive, subKey) = RegistryHelper.SplitFullName(key);
        hive.DeleteSubKeyTree(subKey, false);
    }

    public object GetValue(string key, string valueName)
    {
        using var opened = RegistryHelper.OpenRegistryKeyFromFullName(key);
        return opened?.GetValue(valueName);
    }

    public IDisposable Watch(string key, string valueName, Action<string, string, object> onChanged)
    {
        ArgumentNullException.ThrowIfNull(onChanged);
        var last = GetValue(key, valueName);
        return new Timer(_ =>
        {
            var current = GetValue(key, valueName);
            if (!Same(last, current))
            {
                last = current;
                onChanged(key, valueName, current);
            }
        }, null, WatchInterval, WatchInterval);
    }

    private static bool Same(object a, object b) =>
        Equals(a, b) || (a is Array x && b is Array y && x.Cast<object>().SequenceEqual(y.Cast<object>()));
}
