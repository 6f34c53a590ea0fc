using System.IO;
using System.Text;
using NewtonsoftJson = Newtonsoft.Json;

namespace DorreTia.Utility
{
    /// <summary>
    /// The user's preferences: hotkeys, language, notifications, telemetry consent, Easy Arrange
    /// options and custom layouts. One copy is read from the user profile on first use (upgraded
    /// by DDMUserSettingsVersionControl when older) and written back on every change.
    /// </summary>
    public class DDMUserSettings
    {
        public enum NetworkDataAccessState
        {
            Unknow = 0,
            Yes = 1,
            No = 2,
            NotChinaSKU = 3,
            // The UI's (071) names: not asked yet, and refused.
            NotAsking = Unknow, Denied = No,
        }

        public enum Languages
        {
            en = 12,
            de_DE, es_ES, fr_FR, fr_CA, jp_JA, pb_BR, ru_RU, zn_HANS_CN, zh_HANT_TW, ko_KR, it_IT,
            // The UI (071) and the logon helper (037) spell the same languages in other ways.
            en_US = en, ENG = en, English = en, German = de_DE, Spanish = es_ES, French = fr_FR,
            French_Canada = fr_CA, Japanese = jp_JA, BrazilPortuguese = pb_BR, Russian = ru_RU,
            SimpChinese = zn_HANS_CN, TraditionalChinese = zh_HANT_TW, Korean = ko_KR, Italian = it_IT,
        }

        private static readonly object Lock = new object();
        private static DDMUserSettings userSettings;

        public static string FilePath => Path.Combine(ProgramDataHandler.UserProfilePth, "UserSettings");

        [NewtonsoftJson.JsonProperty("Version:")]
        public double Version { get; set; }
        public List<Hotkey> Hotkeys { get; set; } = new List<Hotkey>();
        public List<EAProfile> Profiles { get; set; } = new List<EAProfile>();
        public List<CustLayout> CustLayouts { get; set; } = new List<CustLayout>();
        public NetworkDataAccessState NetworkDataAccess { get; set; } = NetworkDataAccessState.Unknow;
        public int Language { get; set; } = (int)Languages.en;
        public int ColorSchemes { get; set; }
        public bool AutoStart { get; set; } = true;
        public bool OnScreenNotification { get; set; } = true;
        public bool AutoCheckUpdate { get; set; } = true;
        public bool AllowTelemetry { get; set; }
        public bool TelemetryInit { get; set; }
        public bool ShowTelemetryUI { get; set; } = true;
        public bool SilentShowTelemetry { get; set; }
        public bool EASpan { get; set; }
        public bool EAWithoutGap { get; set; }
        public bool DisplayMatrixEnable { get; set; }
        public bool LockRotate { get; set; }
        public bool ImportPermission { get; set; } = true;
        public string OTANextCheckTime { get; set; } = "";
        public string LastImportedMonitor { get; set; } = "";

        public DDMUserSettings()
        {
        }

        /// <summary>
        /// The defaults of the newest version: one empty hotkey for each function.
        /// </summary>
        public static DDMUserSettings CreateDefault()
        {
            var settings = new DDMUserSettings { Version = DDMUserSettingsVersionControl.NewestVersion };
            for (int i = 0; i <= 20; i++)
                settings.Hotkeys.Add(new Hotkey(i, new List<int>()));
            return settings;
        }

        /// <summary>
        /// Reads the settings JSON, upgrading it when its version is older than the newest.
        /// </summary>
        public static DDMUserSettings FromJson(string json)
        {
            var settings = NewtonsoftJson.JsonConvert.DeserializeObject<DDMUserSettings>(json);
            if (DDMUserSettingsVersionControl.IsNeedUpgrade(settings.Version))
                DDMUserSettingsVersionControl.VersionControl(ref settings);
            return settings;
        }

        public string ToJson() => NewtonsoftJson.JsonConvert.SerializeObject(this);

        /// <summary>
        /// A hotkey number outside the known functions or a version newer than this program's
        /// makes the settings illegal for import.
        /// </summary>
        public bool IsAnyIllegal()
        {
            if (Version > DDMUserSettingsVersionControl.NewestVersion || Version <= 0)
                return true;
            if (Hotkeys == null || Hotkeys.Any(h => h == null || h.Function < 0 || h.Keys == null))
                return true;
            return !Enum.IsDefined(typeof(NetworkDataAccessState), NetworkDataAccess);
        }

        private static bool Restore()
        {
            if (userSettings != null)
                return true;
            try
            {
                if (File.Exists(FilePath) && !MISCLibrary.IsSymbolic(FilePath))
                {
                    try
                    {
                        var plain = TryCacheLogger.Decrypt(File.ReadAllBytes(FilePath));
                        userSettings = FromJson(Encoding.UTF8.GetString(plain));
                        Store();
                        return true;
                    }
                    catch (Exception)
                    {
                        Logger.LogLine(LogLevel.Debug, "DDMUserSettings restore error, defaults are used");
                    }
                }
                userSettings = CreateDefault();
                Store();
                return true;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "DDMUserSettings restore Exception:" + e);
            }
            return false;
        }

        private static bool Store()
        {
            try
            {
                if (ProgramDataHandler.GetSystmService() || MISCLibrary.IsSymbolic(FilePath))
                    return false;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllBytes(FilePath, TryCacheLogger.Encrypt(Encoding.UTF8.GetBytes(userSettings.ToJson())));
                return true;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "DDMUserSettings store Exception:" + e);
            }
            return false;
        }

        private static T Get<T>(Func<DDMUserSettings, T> read, T fallback)
        {
            lock (Lock)
                return Restore() ? read(userSettings) : fallback;
        }

        private static bool Set(Action<DDMUserSettings> write)
        {
            lock (Lock)
            {
                if (!Restore())
                    return false;
                write(userSettings);
                return Store();
            }
        }

        public static bool getUserSettings(ref DDMUserSettings settings)
        {
            lock (Lock)
            {
                if (!Restore())
                    return false;
                settings = NewtonsoftJson.JsonConvert.DeserializeObject<DDMUserSettings>(userSettings.ToJson());
                return true;
            }
        }

        public static bool importUserSettings(DDMUserSettings settings) => Set(s => userSettings = settings);

        public static List<int> getHotKey(int function) => Get(s => s.Hotkeys.FirstOrDefault(h => h.Function == function)?.Keys?.ToList() ?? new List<int>(), new List<int>());

        public static bool setHotKey(int function, List<int> keys) => Set(s =>
        {
            var hotkey = s.Hotkeys.FirstOrDefault(h => h.Function == function);
            if (hotkey == null)
                s.Hotkeys.Add(new Hotkey(function, keys ?? new List<int>()));
            else
                hotkey.Keys = keys ?? new List<int>();
        });

        public static List<CustLayout> getCustLayouts() => Get(s => s.CustLayouts.ToList(), new List<CustLayout>());
        public static NetworkDataAccessState getNetworkDataAccess() => Get(s => s.NetworkDataAccess, NetworkDataAccessState.Unknow);
        public static bool setNetworkDataAccess(NetworkDataAccessState state) => Set(s => s.NetworkDataAccess = state);
        public static int getLanguage() => Get(s => s.Language, (int)Languages.en);
        public static bool setLanguage(int language) => Set(s => s.Language = language);
        public static bool setColorSchemes(int scheme) => Set(s => s.ColorSchemes = scheme);
        public static bool isAutoStart() => Get(s => s.AutoStart, true);
        public static bool setAutoStart(bool on) => Set(s => s.AutoStart = on);
        public static bool isOnScreenNotification() => Get(s => s.OnScreenNotification, true);
        public static bool setOnScreenNotification(bool on) => Set(s => s.OnScreenNotification = on);
        public static bool isAutoCheckUpdate() => Get(s => s.AutoCheckUpdate, true);
        public static bool setAutoCheckUpdate(bool on) => Set(s => s.AutoCheckUpdate = on);
        public static bool isAllowTelemetry() => Get(s => s.AllowTelemetry, false);
        public static bool setAllowTelemetry(bool on) => Set(s => s.AllowTelemetry = on);
        public static bool isTelemetryInit() => Get(s => s.TelemetryInit, false);
        public static bool setTelemetryInit(bool on) => Set(s => s.TelemetryInit = on);
        public static bool isShowTelemetryUI() => Get(s => s.ShowTelemetryUI, true);
        public static bool setShowTelemetryUI(bool on) => Set(s => s.ShowTelemetryUI = on);
        public static bool setSilentShowTelemetry(bool on) => Set(s => s.SilentShowTelemetry = on);
        public static bool isEASpan() => Get(s => s.EASpan, false);
        public static bool isEAWithoutGap() => Get(s => s.EAWithoutGap, false);
        public static bool isDisplayMatrixEnable() => Get(s => s.DisplayMatrixEnable, false);
        public static bool isLockRotate() => Get(s => s.LockRotate, false);
        public static bool setLockRotate(bool on) => Set(s => s.LockRotate = on);
        public static bool setImportPermission(bool on) => Set(s => s.ImportPermission = on);
        public static bool isImportRequirePermission() => Get(s => s.ImportPermission, true);
        public static bool setLastImportedMonitor(string monitor) => Set(s => s.LastImportedMonitor = monitor);
        public static List<EAProfile> getProfiles() => Get(s => s.Profiles.ToList(), new List<EAProfile>());
        public static string getOTANextCheckTime() => Get(s => s.OTANextCheckTime, "");
        public static bool SetOTANextCheckTime(string time = "") => Set(s => s.OTANextCheckTime = time);
    }

    /// <summary>
    /// The keys of one hotkey function.
    /// </summary>
    public partial class Hotkey
    {
        public int Function { get; set; }
        public List<int> Keys { get; set; }

        public Hotkey()
        {
        }

        public Hotkey(int function, List<int> keys)
        {
            Function = function;
            Keys = keys;
        }
    }

    /// <summary>
    /// A user-drawn Easy Arrange layout: its id and window rectangles.
    /// </summary>
    public class CustLayout
    {
        public int ID { get; set; }
        public List<EARect> Rects { get; set; } = new List<EARect>();
        public bool Overlap { get; set; }
    }

    public class EARect
    {
        public double x { get; set; }
        public double y { get; set; }
        public double w { get; set; }
        public double h { get; set; }
    }

    /// <summary>
    /// An Easy Arrange profile saved in the user settings.
    /// </summary>
    public class EAProfile
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int LayoutID { get; set; }
    }
}
