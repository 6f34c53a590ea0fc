/*
 * Holds the app-wide user preferences. ClassPersonalizeSetting lazily creates one shared holder.
 * Each new PersonalizeSetting loads its fields in its constructor from DDMUserSettings, from
 * ClassSetting storage under monitorID "DDM", and from ddm.ini. The separate Save methods then
 * write single fields back. Blocking user updates depends on two ddm.ini values. getPerLanguage
 * maps the installed UI culture to a DDMList.Language value, and getLan returns the text of
 * lan.txt in the user profile.
 */
using DorreTia.Utility;
using System;
using System.Collections.Generic;

namespace DorreTia.UISetting
{
    public class ClassPersonalizeSetting
    {
        /// <summary>
        /// Created by the first GetInstance call and reused afterwards.
        /// </summary>
        private static ClassPersonalizeSetting INSTANCE;
        public PersonalizeSetting PersonalizeSettings { get; set; }

        public ClassPersonalizeSetting()
        {
            if (PersonalizeSettings == null)
            {
                // Constructing PersonalizeSetting runs LoadPreference, so the holder starts with
                // the stored values.
                PersonalizeSettings = new PersonalizeSetting();
            }
        }

        public static ClassPersonalizeSetting GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new ClassPersonalizeSetting();
            }
            return INSTANCE;
        }

        /// <summary>
        /// Each call replaces the shared PersonalizeSettings with a freshly loaded object. Anyone
        /// still holding the old object keeps its unsaved edits apart from the new one.
        /// </summary>
        public PersonalizeSetting GetPersonalizeSetting()
        {
            PersonalizeSetting pSetting = new PersonalizeSetting();
            this.PersonalizeSettings = pSetting;
            return pSetting;
        }
    }


    public class PersonalizeSetting : ClassSetting
    {
        /// <summary>
        /// Stays null here; nothing in this class assigns it.
        /// </summary>
        public HotkeySetting hotkeySetting { get; set; }

        /// <summary>
        /// LoadPreference overwrites most of these initial values. Theme is reset to Dark, while
        /// LauncherConf, PerLanguage and bSilentShowTelemetry keep these values until set
        /// elsewhere.
        /// </summary>
        public ColorTheme Theme { get; set; } = ColorTheme.Dark;
        public List<int> LauncherConf { get; set; } = new List<int>();

        public bool runStartup { get; set; } = true;
        public bool bNotification { get; set; } = true;
        public int Language { get; set; } = 12;
        public int PerLanguage { get; set; } = 0;        
        public bool bAutoCheckUpdate { get; set; } = false;
        public bool bTelemetryinit { get; set; } = true;
        public bool bAllowTelemetry { get; set; } = false;
        public bool bSilentShowTelemetry { get; set; } = false;
        public bool bFirstLaunch { get; set; } = true;
        public bool bShowTelemetryUI { get; set; } = true;
        public bool BlockUserUpdate { get; set; }

        public PersonalizeSetting()
        {
            // monitorID must be set before LoadPreference, because the bFirstLaunch lookup is
            // keyed by it.
            monitorID = "DDM";
            LoadPreference();
        }

        /// <summary>
        /// 設定個人化設定
        /// </summary>
        public bool SavePreference()
        {
            // Only theme, startup, notification, language and auto-update are written here.
            // Telemetry, first launch and update blocking each have their own save call. The
            // result is always true.
            SaveThemePreference();
            SaveRunStartupPreference();
            SaveNotificationPreference();
            SaveLanguage();
            SaveAutoCheckUpdate();
            return true;
        }

        public bool SaveThemePreference()
        {
            DDMUserSettings.setColorSchemes((int)Theme);
            return true;
        }

        public bool SaveRunStartupPreference()
        {
            Utility.DDMUserSettings.setAutoStart(runStartup);
            return true;
        }

        public bool SaveNotificationPreference()
        {
            Utility.DDMUserSettings.setOnScreenNotification(bNotification);
            return true;
        }

        public bool SaveLanguage()
        {
            DorreTia.Utility.DDMUserSettings.setLanguage(Language);
            return true;
        }

        public bool SaveAutoCheckUpdate()
        {
            Utility.DDMUserSettings.setAutoCheckUpdate(bAutoCheckUpdate);
            return true;
        }
        public bool SaveAllowTelemetry()
        {
            Utility.DDMUserSettings.setAllowTelemetry(bAllowTelemetry);
            return true;
        }
        public bool SaveSilentShowTelemetry()
        {
            Utility.DDMUserSettings.setSilentShowTelemetry(bSilentShowTelemetry);
            return true;
        }

        public bool SaveTelemetryInit()
        {
            Utility.DDMUserSettings.setTelemetryInit(bTelemetryinit);
            return true;
        }

        public bool SaveFirstLaunch()
        {
            // Stored in ClassSetting under "_bFirstLaunch"; LoadPreference reads it back with true
            // as the default.
            this.SetValue(monitorID, "_bFirstLaunch", bFirstLaunch);
            return true;
        }

        public bool SaveinitTelemetry()
        {
            // Writes "_bTelemetryinit" to ClassSetting storage. LoadPreference, however, reads
            // bTelemetryinit from DDMUserSettings, which SaveTelemetryInit writes.
            this.SetValue(monitorID, "_bTelemetryinit", bTelemetryinit);
            return true;
        }
        public bool isBlockUserUpdate()
        {
            var ini = new IniFile(System.IO.Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddm.ini"));
            string status = ini.Read("LOCKUPDATE", "RunOnce");
            string OTA = ini.Read("NotifyUpdate", "RunOnce");
            // Updates count as blocked when LOCKUPDATE is "1" or NotifyUpdate is "disable", both
            // read with "RunOnce". Either condition alone is enough.
            BlockUserUpdate = (status == "1" || OTA == "disable") ? true : false;
            return BlockUserUpdate;
        }
        public bool SaveBlockUserUpdate(bool bBlockUserUpdate)
        {
            var ini = new IniFile(System.IO.Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddm.ini"));
            BlockUserUpdate = bBlockUserUpdate;
            string status = bBlockUserUpdate ? "1" : "0";
            // Only LOCKUPDATE is written. While NotifyUpdate is still "disable", isBlockUserUpdate
            // keeps returning true even after saving false, until UnlockNotifyUpdate clears it.
            ini.Write("LOCKUPDATE", status, "RunOnce");
            return BlockUserUpdate;
        }
        public void UnlockNotifyUpdate()
        {
            var ini = new IniFile(System.IO.Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddm.ini"));
            // Writes an empty NotifyUpdate, which no longer equals "disable".
            ini.Write("NotifyUpdate", "", "RunOnce");
        }

        public bool SaveShowTelemetryUI()
        {
            Utility.DDMUserSettings.setShowTelemetryUI(bShowTelemetryUI);
            return true;
        }


        public bool LoadPreference()
        {
            try
            {
                // The theme is not read from storage; every load sets it to Dark.
                this.Theme = ColorTheme.Dark;

                List<string> launcherConfig = new List<string>();
                launcherConfig.Add("lbBrightnessAndContrast");
                launcherConfig.Add("InputSourceInput");
                launcherConfig.Add("Color");
                launcherConfig.Add("Display");
                launcherConfig.Add("EasyArrange");
                launcherConfig.Add("Gaming");
                launcherConfig.Add("KVM");
                launcherConfig.Add("Audio");

                this.runStartup = Utility.DDMUserSettings.isAutoStart();
                this.bNotification = Utility.DDMUserSettings.isOnScreenNotification();
                this.Language = Utility.DDMUserSettings.getLanguage();

                this.bAutoCheckUpdate = Utility.DDMUserSettings.isAutoCheckUpdate();
                this.bAllowTelemetry = Utility.DDMUserSettings.isAllowTelemetry();
                this.bTelemetryinit = Utility.DDMUserSettings.isTelemetryInit();
                // Defaults to true when "_bFirstLaunch" has never been saved.
                this.bFirstLaunch = Convert.ToBoolean(GetValueWithDefault(monitorID, "_bFirstLaunch", true));
                var ini = new IniFile(System.IO.Path.Combine(ProgramDataHandler.ProgramDataRootPth, "ddm.ini"));
                string status = ini.Read("LOCKUPDATE", "RunOnce");
                string OTA = ini.Read("NotifyUpdate", "RunOnce");
                // Uses the same rule as isBlockUserUpdate.
                BlockUserUpdate = (status == "1" || OTA == "disable") ? true : false;
                this.bShowTelemetryUI = Utility.DDMUserSettings.isShowTelemetryUI();
                return true;
            }
            catch (Exception e)
            {
                // Fields assigned before the failure keep their loaded values, and the rest keep
                // their previous values.
                Logger.LogLine(LogLevel.Official, "[PersonalizeSetting LoadPreference] error:" + e.ToString());

                return false;
            }
        }

        public void GetPerLanguage()
        {
            // Derived from the operating system's culture, not from stored settings.
            this.PerLanguage = getPerLanguage();

        }


        static int getPerLanguage()
        {
            //Lan_en_US = 0,Lan_de_DE,Lan_es_ES, Lan_fr_FR, Lan_ja_JP, Lan_pt_BR,Lan_ru_RU,Lan_zh_CN,Lan_zh_TW, Lan_ko_KR, Lan_it_IT, Lan_fr_CA,Lan_Max
            try
            {
                // InstalledUICulture is the UI culture of the operating system installation, not
                // the current user's choice.
                var clturInfo = System.Globalization.CultureInfo.InstalledUICulture;
                var name = clturInfo.Name;
                int nLan = 0;
                if (name != null)
                {
                    Logger.LogLine(LogLevel.Debug, "[getlanguage]:" + name);
                    if (name.Length > 0)
                    {
                        // Lower-casing lets "fr-CA" match "fr-ca". Cases are tested in order, so
                        // the specific ones must stay above the prefix cases.
                        var nameReal = name.ToLower();
                        switch (nameReal)
                        {
                            case "en":
                            case string en when en.StartsWith("en-"):
                                {
                                    nLan = (int)DDMList.Language.Lan_en_US;
                                    break;
                                }
                            case "de":
                            case string de when de.StartsWith("de-"):
                                {
                                    nLan = (int)DDMList.Language.Lan_de_DE;
                                    break;
                                }
                            case "es":
                            case string es when es.StartsWith("es-"):
                                {
                                    nLan = (int)DDMList.Language.Lan_es_ES;
                                    break;
                                }
                            // Must come before the "fr-" prefix case, or Canadian French would map
                            // to Lan_fr_FR; "fr-BE", for example, still maps to Lan_fr_FR.
                            case "fr-ca":
                                {
                                    nLan = (int)DDMList.Language.Lan_fr_CA;
                                    break;
                                }

                            case "fr":
                            case string fr when fr.StartsWith("fr-"):
                                {
                                    nLan = (int)DDMList.Language.Lan_fr_FR;
                                    break;
                                }


                            case "ja":
                            case string ja when ja.StartsWith("ja-"):
                                {
                                    nLan = (int)DDMList.Language.Lan_ja_JP;
                                    break;
                                }
                            case "pt":
                            case string pt when pt.StartsWith("pt-"):
                                {
                                    nLan = (int)DDMList.Language.Lan_pt_BR;
                                    break;
                                }
                            case "ru":
                            case string ru when ru.StartsWith("ru-"):
                                {
                                    nLan = (int)DDMList.Language.Lan_ru_RU;
                                    break;
                                }
                            // These exact names must come before the "zh-" prefix case. For
                            // example, "zh-TW" maps to Lan_zh_TW, while "zh-CN" falls through to
                            // Lan_zh_CN.
                            case "zh-hant":
                            case "zh-tw":
                            case "zh-hk":
                            case "zh-mo":
                                {
                                    nLan = (int)DDMList.Language.Lan_zh_TW;
                                    break;
                                }
                            case "zh":
                            case string zh when zh.StartsWith("zh-"):
                                {
                                    nLan = (int)DDMList.Language.Lan_zh_CN;
                                    break;
                                }

                            case "it":
                            case string it when it.StartsWith("it-"):
                                {
                                    nLan = (int)DDMList.Language.Lan_it_IT;
                                    break;
                                }
                            case "ko":
                            case string ko when ko.StartsWith("ko-"):
                                {
                                    nLan = (int)DDMList.Language.Lan_ko_KR;
                                    break;
                                }
                            default:
                                {
                                    // Any unlisted culture, such as "nl-NL", maps to Lan_en_US.
                                    nLan = (int)DDMList.Language.Lan_en_US;
                                    break;
                                }
                        }
                    }
                }

                // A null or empty culture name skips the switch and returns 0.
                return nLan;
            }
            catch { }

            // Reached only when reading the culture throws.
            return (int)DDMList.Language.Lan_en_US;
        }
        public static string getLan()
        {
            // The file's whole text is returned unchanged. A missing file or a read error returns
            // "".
            string pathcomm = System.IO.Path.Combine(Utility.ProgramDataHandler.UserProfilePth, "lan.txt");
            try
            {
                if (System.IO.File.Exists(pathcomm))
                {
                    var lan = System.IO.File.ReadAllText(pathcomm);
                    Logger.LogLine(LogLevel.Official, "[getLan]:" + lan);
                    return lan;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Official, "[getLan]fail." + ex.ToString());

            }

            return "";
        }
    }
}
