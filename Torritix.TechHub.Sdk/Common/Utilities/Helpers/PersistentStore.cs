using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

/// <summary>
/// A key-value store that outlives the process.
/// </summary>
public interface IPersistentStore
{
    bool ContainsKey(string key);

    T GetValue<T>(string key);

    (bool Success, T Value) TryGetValue<T>(string key);

    bool SetValue<T>(string key, T value);

    bool Remove(string key);
}

/// <summary>
/// The agent's persistent store: one JSON file of keys and values, written on every change. The file lies in the
/// folder the <c>TORRITIX_TECHHUB_DATA</c> environment variable names, else in the machine's common application data.
/// </summary>
public class PersistentStore : IPersistentStore
{
    private static readonly object FileLock = new();

    private readonly IDtpLog _log;

    private readonly string _path;

    public PersistentStore(IDtpLog log) : this(log, DefaultPath) { }

    public PersistentStore(IDtpLog log, string path)
    {
        _log = log;
        _path = path;
    }

    public static string DefaultPath => Path.Combine(
        Environment.GetEnvironmentVariable("TORRITIX_TECHHUB_DATA") is { Length: > 0 } folder
            ? folder
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "TechHub"),
        "PersistentStore.json");

    public bool ContainsKey(string key) => Read().ContainsKey(key);

    public T GetValue<T>(string key) => Read().TryGetValue(key, out var token) ? token.ToObject<T>() : default;

    public (bool Success, T Value) TryGetValue<T>(string key)
    {
        try
        {
            return Read().TryGetValue(key, out var token) ? (true, token.ToObject<T>()) : (false, default);
        }
        catch (Exception e) when (e is JsonException or FormatException or InvalidCastException or ArgumentException)
        {
            _log?.Debug(e, $"Value of {key} is not a {typeof(T).Name}");
            return (false, default);
        }
    }

    public bool SetValue<T>(string key, T value) =>
        Update(values => values[key] = value is null ? JValue.CreateNull() : JToken.FromObject(value));

    public bool Remove(string key) => Update(values => values.Remove(key));

    private JObject Read()
    {
        lock (FileLock)
        {
            try
            {
                return File.Exists(_path) ? JObject.Parse(File.ReadAllText(_path)) : new JObject();
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException)
            {
                _log?.Warning(e, $"Could not read the persistent store {_path}");
                return new JObject();
            }
        }
    }

    private bool Update(Action<JObject> change)
    {
        lock (FileLock)
        {
            try
            {
                var values = Read();
                change(values);
                Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
                File.WriteAllText(_path, values.ToString(Formatting.Indented));
                return true;
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                _log?.Warning(e, $"Could not write the persistent store {_path}");
                return false;
            }
        }
    }
}
