using System.IO;
using System.Text;
using DorreTia.Monitor;
using NewtonsoftJson = Newtonsoft.Json;

namespace DorreTia.Utility
{
    /// <summary>
    /// Per-monitor preferences, one entry for each model and service tag: input names and
    /// hotkeys, KVM choices, Easy Arrange layouts, power nap, menu launcher order and the export
    /// snapshot (display mode and VCP values). All entries live in one file under the user
    /// profile, read on first use and written back on every change.
    /// </summary>
    public class DDMMonitorSettings
    {
        private static readonly object Lock = new object();
        private static Dictionary<string, DDMMonitorSettings> allSettings;

        public static string FilePath => Path.Combine(ProgramDataHandler.UserProfilePth, "MonitorSettings");

        [NewtonsoftJson.JsonProperty("Version:")]
        public double Version { get; set; } = 1.0;
        public string Model { get; set; } = "";
        public string ServiceTag { get; set; } = "";
        public Dictionary<int, string> InputFriendlyNames { get; set; } = new Dictionary<int, string>();
        public Dictionary<int, int> SwitchInputHotkeys { get; set; } = new Dictionary<int, int>();
        public List<int> Toggle2InputHotkeys { get; set; } = new List<int>();
        public bool AutoSwitchUSB { get; set; }
        public int LastUsedKVM { get; set; }
        public int NetworkKVMLastSetupType { get; set; }
        public bool USBWizardRuned { get; set; }
        public bool NetworkWizardRuned { get; set; }
        public List<int> USBKVMPCs { get; set; } = new List<int>();
        public bool ProjectInExtend { get; set; }
        public int PowerNap { get; set; }
        public List<int> MenuLauncherItems { get; set; }
        public BriConSchedule BriConSchedule { get; set; }
        public Dictionary<string, int> ActiveLayouts { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, List<int>> LayoutMRU { get; set; } = new Dictionary<string, List<int>>();
        public MonitorDisplaySettings Display { get; set; } = new MonitorDisplaySettings();
        public EasyArrangementSettings EasyArrangement { get; set; } = new EasyArrangementSettings();
        public List<VCP> VCPs { get; set; } = new List<VCP>();

        /// <summary>
        /// The user's standing answer to applying imported settings to this monitor: null while
        /// the user is still asked each time.
        /// </summary>
        public bool? ApplicationSettingsImport { get; set; }

        /// <summary>
        /// The number of layouts that the most-recently-used list keeps.
        /// </summary>
        public const int LayoutMRUCount = 5;

        public bool IsAnyIllegal()
        {
            if (string.IsNullOrWhiteSpace(Model) || ServiceTag == null)
                return true;
            if (PowerNap < 0 || LastUsedKVM < 0)
                return true;
            return VCPs != null && VCPs.Any(v => v == null || v.Code < 0 || v.Code > 0xFF);
        }

        private static string Key(string model, string serviceTag) => $"{model}|{serviceTag}";

        private static bool Restore()
        {
            if (allSettings != null)
                return true;
            try
            {
                if (File.Exists(FilePath) && !MISCLibrary.IsSymbolic(FilePath))
                {
                    try
                    {
                        var plain = TryCacheLogger.Decrypt(File.ReadAllBytes(FilePath));
                        allSettings = NewtonsoftJson.JsonConvert.DeserializeObject<Dictionary<string, DDMMonitorSettings>>(Encoding.UTF8.GetString(plain));
                        if (allSettings != null)
                            return true;
                    }
                    catch (Exception)
                    {
                        Logger.LogLine(LogLevel.Debug, "DDMMonitorSettings restore error, defaults are used");
                    }
                }
                allSettings = new Dictionary<string, DDMMonitorSettings>();
                return true;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "DDMMonitorSettings restore Exception:" + e);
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
                File.WriteAllBytes(FilePath, TryCacheLogger.Encrypt(Encoding.UTF8.GetBytes(NewtonsoftJson.JsonConvert.SerializeObject(allSettings))));
                return true;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "DDMMonitorSettings store Exception:" + e);
            }
            return false;
        }

        private static DDMMonitorSettings Entry(string model, string serviceTag)
        {
            var key = Key(model, serviceTag);
            if (!allSettings.TryGetValue(key, out var entry))
                allSettings[key] = entry = new DDMMonitorSettings { Model = model, ServiceTag = serviceTag };
            return entry;
        }

        private static T Get<T>(string model, string serviceTag, Func<DDMMonitorSettings, T> read, T fallback)
        {
            lock (Lock)
            {
                if (!Restore())
                    return fallback;
                return allSettings.TryGetValue(Key(model, serviceTag), out var entry) ? read(entry) : fallback;
            }
        }

        private static bool Set(string model, string serviceTag, Action<DDMMonitorSettings> write)
        {
            lock (Lock)
            {
                if (!Restore())
                    return false;
                write(Entry(model, serviceTag));
                return Store();
            }
        }

        public static bool getMonitorSettings(string model, string serviceTag, ref DDMMonitorSettings settings)
        {
            lock (Lock)
            {
                if (!Restore())
                    return false;
                var entry = Entry(model, serviceTag);
                settings = NewtonsoftJson.JsonConvert.DeserializeObject<DDMMonitorSettings>(NewtonsoftJson.JsonConvert.SerializeObject(entry));
                return true;
            }
        }

        public static bool importMonitorSettings(DDMMonitorSettings settings) => settings != null && Set(settings.Model, settings.ServiceTag, e => allSettings[Key(settings.Model, settings.ServiceTag)] = settings);

        public static string getInputFrendlyName(string model, string serviceTag, int inputId) => Get(model, serviceTag, e => e.InputFriendlyNames.TryGetValue(inputId, out var n) ? n : "", "");
        public static bool setInputFrendlyName(string model, string serviceTag, int inputId, string name) => Set(model, serviceTag, e => e.InputFriendlyNames[inputId] = name);
        public static bool setSwitchInputHotkeyInfo(string model, string serviceTag, int index, int inputId) => Set(model, serviceTag, e => e.SwitchInputHotkeys[index] = inputId);
        public static int getSwitchInputHotkeyInfo(string model, string serviceTag, int index) => Get(model, serviceTag, e => e.SwitchInputHotkeys.TryGetValue(index, out var v) ? v : 0, 0);
        public static int getFavoriteHotkeyInput(string model, string serviceTag) => Get(model, serviceTag, e => e.SwitchInputHotkeys.TryGetValue(0, out var v) ? v : 0, 0);
        public static List<int> getToogle2InputHotkeysInfo(string model, string serviceTag) => Get(model, serviceTag, e => e.Toggle2InputHotkeys.ToList(), new List<int>());
        public static bool setToogle2InputHotkeysInfo(string model, string serviceTag, int input1, int input2) => Set(model, serviceTag, e => e.Toggle2InputHotkeys = new List<int> { input1, input2 });
        public static bool isAutoSwitchUSB(string model, string serviceTag) => Get(model, serviceTag, e => e.AutoSwitchUSB, false);
        public static bool setAutoSwitchUSB(string model, string serviceTag, bool on) => Set(model, serviceTag, e => e.AutoSwitchUSB = on);
        public static int getLastUsedKVM(string model, string serviceTag) => Get(model, serviceTag, e => e.LastUsedKVM, 0);
        public static bool setLastUsedKVM(string model, string serviceTag, int kvm) => Set(model, serviceTag, e => e.LastUsedKVM = kvm);
        public static int getNetworkKVMLastSetupType(string model, string serviceTag) => Get(model, serviceTag, e => e.NetworkKVMLastSetupType, 0);
        public static bool setNetworkKVMLastSetupType(string model, string serviceTag, int type) => Set(model, serviceTag, e => e.NetworkKVMLastSetupType = type);
        public static bool isUSBWizardRuned(string model, string serviceTag) => Get(model, serviceTag, e => e.USBWizardRuned, false);
        public static bool setUSBWizardRuned(string model, string serviceTag, bool done) => Set(model, serviceTag, e => e.USBWizardRuned = done);
        public static bool isNetworkWizardRuned(string model, string serviceTag) => Get(model, serviceTag, e => e.NetworkWizardRuned, false);
        public static bool setNetworkWizardRuned(string model, string serviceTag, bool done) => Set(model, serviceTag, e => e.NetworkWizardRuned = done);
        public static List<int> getUSBKVMPCs(string model, string serviceTag) => Get(model, serviceTag, e => e.USBKVMPCs?.ToList(), null);
        public static bool setUSBKVMPCs(string model, string serviceTag, List<int> pcs) => Set(model, serviceTag, e => e.USBKVMPCs = pcs?.ToList());
        public static bool isProjectInExtend(string model, string serviceTag) => Get(model, serviceTag, e => e.ProjectInExtend, false);
        public static bool getProjectInExtend(string model, string serviceTag) => isProjectInExtend(model, serviceTag);
        public static bool setProjectInExtend(string model, string serviceTag, bool on) => Set(model, serviceTag, e => e.ProjectInExtend = on);
        public static bool isApplicationSettingsImportDoNotPrompt(string model, string serviceTag) => Get(model, serviceTag, e => e.ApplicationSettingsImport.HasValue, false);
        public static bool isApplicationSettingsImportYesOrNo(string model, string serviceTag) => Get(model, serviceTag, e => e.ApplicationSettingsImport ?? false, false);
        public static bool setApplicationSettingsImportYesOrNo(string model, string serviceTag, bool yes) => Set(model, serviceTag, e => e.ApplicationSettingsImport = yes);

        /// <summary>
        /// After user settings are imported: each desktop's recently used profiles keep only the
        /// imported profiles, and its profiles only those too.
        /// </summary>
        public static bool sortoutLayoutMRUAndProfiles(List<int> custLayoutIds, List<int> profileIds)
        {
            lock (Lock)
            {
                if (!Restore())
                    return false;
                foreach (var desktop in allSettings.Values.SelectMany(e => e.EasyArrangement?.Desktops ?? new List<EADesktopSettings>()))
                {
                    desktop.ProfileMRU?.RemoveAll(id => !profileIds.Contains(id));
                    desktop.Profiles?.RemoveAll(p => !profileIds.Contains(p.ID));
                }
                return Store();
            }
        }
        public static int getPowerNap(string model, string serviceTag) => Get(model, serviceTag, e => e.PowerNap, 0);
        public static bool setPowerNap(string model, string serviceTag, int state) => Set(model, serviceTag, e => e.PowerNap = state);
        public static List<int> getMeunLauncherItem(string model, string serviceTag) => Get(model, serviceTag, e => e.MenuLauncherItems?.ToList(), null);
        public static bool setMenuLauncherItem(string model, string serviceTag, List<int> items) => Set(model, serviceTag, e => e.MenuLauncherItems = items?.ToList());
        public static BriConSchedule getBriConSchedule(string model, string serviceTag) => Get(model, serviceTag, e => e.BriConSchedule, null);
        public static int getActiveLayout(string model, string serviceTag, string desktopId) => Get(model, serviceTag, e => e.ActiveLayouts.TryGetValue(desktopId ?? "", out var v) ? v : 0, 0);
        public static bool setActiveLayout(string model, string serviceTag, string desktopId, int layout) => Set(model, serviceTag, e => e.ActiveLayouts[desktopId ?? ""] = layout);
        public static List<int> getLayoutMRU(string model, string serviceTag, string desktopId) => Get(model, serviceTag, e => e.LayoutMRU.TryGetValue(desktopId ?? "", out var v) ? v.ToList() : new List<int>(), new List<int>());

        /// <summary>
        /// Puts the layout first in the desktop's most-recently-used list, which keeps
        /// LayoutMRUCount entries.
        /// </summary>
        public static bool addtoLayoutMRU(string model, string serviceTag, string desktopId, int layout) => Set(model, serviceTag, e =>
        {
            var key = desktopId ?? "";
            if (!e.LayoutMRU.TryGetValue(key, out var list))
                e.LayoutMRU[key] = list = new List<int>();
            list.Remove(layout);
            list.Insert(0, layout);
            if (list.Count > LayoutMRUCount)
                list.RemoveRange(LayoutMRUCount, list.Count - LayoutMRUCount);
        });
    }

    /// <summary>
    /// A monitor's display mode in the settings export.
    /// </summary>
    public class MonitorDisplaySettings
    {
        public DEVMODE devmode { get; set; }
        public uint scale { get; set; }
        public DisplayConfigStructure.DisplayConfigRotation orientation { get; set; }
        public bool SmartHDR { get; set; }
    }

    /// <summary>
    /// Easy Arrange settings of a monitor, one entry for each virtual desktop.
    /// </summary>
    public class EasyArrangementSettings
    {
        public List<EADesktopSettings> Desktops { get; set; } = new List<EADesktopSettings>();
    }

    public class EADesktopSettings
    {
        public string DesktopID { get; set; }
        public List<int> ProfileMRU { get; set; } = new List<int>();
        public List<EAProfile> Profiles { get; set; } = new List<EAProfile>();
        public List<ProfileSetting> ProfileSettings { get; set; } = new List<ProfileSetting>();
    }

    /// <summary>
    /// The layout an Easy Arrange profile applies to one application.
    /// </summary>
    public class ProfileSetting
    {
        public string Application { get; set; }
        public int LayoutID { get; set; }
        public int Zone { get; set; }
    }

    /// <summary>
    /// A brightness and contrast schedule.
    /// </summary>
    public class BriConSchedule
    {
        public bool IsEnabled { get; set; }
    }
}
