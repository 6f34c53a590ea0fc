/*
 * Shared enumerations: the kinds of monitor events, three log levels with many alias names, and
 * the release kinds.
 */
namespace DorreTia
{
    public enum EventType
    {
        SourceChange = 0,
        PBPLocationChange = 1,
        PxPModeChange = 2,
        NetworkSupportCT_Nto0 = 3,
        NetworkSupportCT_0toN = 4,
        ChangeInputPort = 5,
        Disable = 6,
        Enable = 7,
        KVMEvents = 8,
        OsdChange = 9,
        SubSourceChange = 10,
    }

    /// <summary>
    /// Each alias shares the numeric value of its level, so LogLevel.Error equals LogLevel.Official
    /// and compares as the same level; ToString on such a value may return any name mapped to it.
    /// </summary>
    public enum LogLevel
    {
        Debug = 0,
        Release = 1,
        Official = 2,
        // The parts spell the same three levels in other ways.
        DEBUG = Debug, DEBUG_INFORM = Debug, VERBATIM = Debug, Trace = Debug, Verbose = Debug,
        INFO = Release, Info = Release, INFORM = Release, INFORMATION = Release, Normal = Release,
        L_INFO = Release, LOG_LEVEL_INFO = Release, CALIBRATION = Release,
        WARN = Official, Warn = Official, WARNING = Official, Warning = Official, L_WARNING = Official,
        ERROR = Official, Error = Official, LOG_LEVEL_ERRO = Official, Sys = Official,
        TRACE = Debug, info = Release, Information = Release, Exception = Official,
    }

    public enum ReleaseType
    {
        Official = 0,
        Develop = 1,
    }
}
