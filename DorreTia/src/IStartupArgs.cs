/// <summary>
/// Read-only startup options: a silent-mode flag and a configuration file path.
/// </summary>
public interface IStartupArgs
{
    bool SilentMode { get; }
    string ConfigFilePath { get; }
}
