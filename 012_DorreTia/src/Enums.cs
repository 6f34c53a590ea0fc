namespace DorreTia
{
    /// <summary>
    /// Event kinds identified by fixed integer values.
    /// </summary>
    public enum EventType
    {
        SourceChange = 0,
        PBPLocationChange = 1,
        PxPModeChange = 2,
        NetworkSupportCT_Nto0 = 3,
        NetworkSupportCT_0toN = 4,
    }

    /// <summary>
    /// Severity order from Debug up to Official.
    /// </summary>
    public enum LogLevel
    {
        Debug = 0,
        Release = 1,
        Official = 2,
    }

    public enum ReleaseType
    {
        Official = 0,
        Develop = 1,
    }
}
