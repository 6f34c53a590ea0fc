using System.IO;
using Serilog;

namespace ShareMouseUtility
{
    /// <summary>
    /// Sets up the process-wide Serilog logger of a helper process, writing one rolling file per process name.
    /// </summary>
    public static class LogHelper
    {
        public static string LogFolder { get; private set; } = Path.GetTempPath();

        /// <summary>Points the log folder at the display manager's log folder under ProgramData.</summary>
        public static void SetDdmLogFolder()
        {
            LogFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Constant.LogFolderName);
        }

        public static void InitLogger(string name)
        {
            FileHelper.CreateIfNotExists(LogFolder);
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.Async(x => x.File(Path.Combine(LogFolder, name + ".log"), rollingInterval: RollingInterval.Day, retainedFileCountLimit: 7))
                .CreateLogger();
        }
    }
}
