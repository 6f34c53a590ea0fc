/// <summary>
/// Holds startup flags whose values are not set by this constructor.
/// </summary>
public class StartupArgs : IStartupArgs
{
    public bool SilentMode { get; private set; }
    public string ConfigFilePath { get; private set; }

    public StartupArgs(string[] args)
    {
    }
}
