/*
 * Maps the operating system's installed UI culture to the DDM language used for the logon boot
 * notice. Only exact culture names match, so a regional variant such as en-GB or de-AT falls to
 * the default, logs a warning and gets English, like any culture not listed.
 */
using DorreTia;
using DorreTia.Utility;
using System.Globalization;

namespace ReceiveKMEventWinLogon
{
    class DdmLogonLanguageHandler
    {
        public static DDMUserSettings.Languages GetCurrentLanguage()
        {
            // InstalledUICulture is the language Windows was installed with, not the current
            // user's display language, so its value does not depend on who is logged in.
            switch (CultureInfo.InstalledUICulture.Name)
            {
                case "zh-TW":
                    return DDMUserSettings.Languages.TraditionalChinese;

                case "en-US":
                    return DDMUserSettings.Languages.English;

                case "ja-JP":
                    return DDMUserSettings.Languages.Japanese;

                case "ko-KR":
                    return DDMUserSettings.Languages.Korean;

                case "de-DE":
                    return DDMUserSettings.Languages.German;

                case "es-ES":
                    return DDMUserSettings.Languages.Spanish;

                case "fr-FR":
                    return DDMUserSettings.Languages.French;

                case "fr-CA":
                    return DDMUserSettings.Languages.French_Canada;

                case "pt-BR":
                    return DDMUserSettings.Languages.BrazilPortuguese;

                case "ru-RU":
                    return DDMUserSettings.Languages.Russian;

                case "zh-CN":
                    return DDMUserSettings.Languages.SimpChinese;

                case "it-IT":
                    return DDMUserSettings.Languages.Italian;

                default:
                    Logger.LogLine(LogLevel.Warning, string.Format("[GetCurrentLanguage], unexpected language:{0}", CultureInfo.InstalledUICulture.Name));
                    return DDMUserSettings.Languages.English;
            }
        }
    }
}
