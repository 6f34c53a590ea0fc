using System.IO;
using System.Text;
using NewtonsoftJson = Newtonsoft.Json;

namespace DorreTia.Utility
{
    /// <summary>
    /// The application-wide settings in the settings export: kept in one file under the program
    /// data folder, read on first use.
    /// </summary>
    public class DDMAppSettings
    {
        public const double NewestVersion = 1.0;

        private static readonly object Lock = new object();
        private static DDMAppSettings appSettings;

        public static string FilePath => Path.Combine(ProgramDataHandler.ProgramDataRootPth, "AppSettings");

        [NewtonsoftJson.JsonProperty("Version:")]
        public double Version { get; set; } = NewestVersion;

        public bool IsAnyIllegal() => Version <= 0 || Version > NewestVersion;

        public static bool getAppSettings(ref DDMAppSettings settings)
        {
            lock (Lock)
            {
                try
                {
                    if (appSettings == null)
                    {
                        if (File.Exists(FilePath) && !MISCLibrary.IsSymbolic(FilePath))
                            appSettings = NewtonsoftJson.JsonConvert.DeserializeObject<DDMAppSettings>(Encoding.UTF8.GetString(TryCacheLogger.Decrypt(File.ReadAllBytes(FilePath))));
                        appSettings ??= new DDMAppSettings();
                    }
                    settings = NewtonsoftJson.JsonConvert.DeserializeObject<DDMAppSettings>(NewtonsoftJson.JsonConvert.SerializeObject(appSettings));
                    return true;
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.Debug, "getAppSettings Exception:" + e.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Takes imported settings as this program's and writes them to the settings file.
        /// </summary>
        public static bool importAppSettings(DDMAppSettings settings)
        {
            if (settings == null || settings.IsAnyIllegal())
                return false;
            lock (Lock)
            {
                try
                {
                    if (ProgramDataHandler.GetSystmService() || MISCLibrary.IsSymbolic(FilePath))
                        return false;
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.WriteAllBytes(FilePath, TryCacheLogger.Encrypt(Encoding.UTF8.GetBytes(NewtonsoftJson.JsonConvert.SerializeObject(settings))));
                    appSettings = settings;
                    return true;
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.Debug, "importAppSettings Exception:" + e.Message);
                    return false;
                }
            }
        }
    }
}

namespace DorreTia.Utility
{
    /// <summary>
    /// The camera presets in the settings export, one entry for each camera.
    /// </summary>
    public class DDMCameraSettings
    {
        public List<EVRANOCameraSettings> Cameras { get; set; } = new List<EVRANOCameraSettings>();
    }
}
