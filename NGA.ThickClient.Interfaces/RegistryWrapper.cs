using Microsoft.Win32;

namespace NGA.ThickClient.Interfaces
{
  /// <summary>
  /// Reads and writes registry values of one hive.
  /// </summary>
  public interface IRegistryWrapper
  {
    bool SubKeyExists(string subKey);

    int GetRegKeyInt(string subKey, string valueName, int defaultValue);

    bool GetRegKeyBoolean(string subKey, string valueName, bool defaultValue);

    void SetRegKeyBoolean(string subKey, string valueName, bool value);
  }

  /// <summary>
  /// The registry's local machine hive.
  /// </summary>
  public interface IRegistryLocalMachine : IRegistryWrapper
  {
  }

  /// <summary>
  /// The registry as the console's plugins use it.
  /// </summary>
  public class RegistryWrapper : IRegistryLocalMachine
  {
    private readonly RegistryHive _hive;

    private RegistryWrapper(RegistryHive hive)
    {
      _hive = hive;
    }

    /// <summary>
    /// The local machine hive; settable so that a test can put another store in its place.
    /// </summary>
    public static IRegistryLocalMachine LocalMachine { get; set; } = new RegistryWrapper(RegistryHive.LocalMachine);

    public bool SubKeyExists(string subKey)
    {
      using RegistryKey key = OpenBaseKey().OpenSubKey(subKey);
      return key != null;
    }

    public int GetRegKeyInt(string subKey, string valueName, int defaultValue)
    {
      object value = GetValue(subKey, valueName);
      return value switch
      {
        int number => number,
        string text when int.TryParse(text, out int number) => number,
        _ => defaultValue,
      };
    }

    public bool GetRegKeyBoolean(string subKey, string valueName, bool defaultValue)
    {
      object value = GetValue(subKey, valueName);
      return value switch
      {
        int number => number != 0,
        string text when bool.TryParse(text, out bool flag) => flag,
        string text when int.TryParse(text, out int number) => number != 0,
        _ => defaultValue,
      };
    }

    public void SetRegKeyBoolean(string subKey, string valueName, bool value)
    {
      using RegistryKey key = OpenBaseKey().CreateSubKey(subKey);
      key.SetValue(valueName, value ? 1 : 0, RegistryValueKind.DWord);
    }

    private object GetValue(string subKey, string valueName)
    {
      using RegistryKey key = OpenBaseKey().OpenSubKey(subKey);
      return key?.GetValue(valueName);
    }

    private RegistryKey OpenBaseKey() => RegistryKey.OpenBaseKey(_hive, RegistryView.Default);
  }
}
