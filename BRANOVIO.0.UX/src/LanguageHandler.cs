/*
 * Maps the installed Windows UI culture to a DDMUserSettings language and applies it through
 * LanguageLibrary. When the applied language differs from the one applied before, it sends an
 * UpdateLanguage job to the local DDMHandler. checkLanguage acts at most once per five seconds:
 * lockcheck is set on entry and cleared from the UI dispatcher by a background thread after the
 * delay.
 */
using DorreTia;
using DorreTia.Communication;
using DorreTia.Utility;
using DDMextension.Utility;
using BRANOVIO._0_UX.ViewPage;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using static DorreTia.Utility.DDMUserSettings;
using ModernWpf.Controls;

namespace BRANOVIO._0_UX
{
    public partial class LanguageHandler : Window
    {
        private const string TAG = "LanguageHandler";

        private static object locker = new object();

        private static bool lockcheck { get; set; } = false;

        /// <summary>
        /// Language applied by the last checkLanguage call; before the first call it holds the
        /// enum's default value.
        /// </summary>
        private static DDMUserSettings.Languages lan { get; set; }
        public LanguageHandler()
        {            
            InitializeComponent();
        }

        /// <summary>
        /// Only the exact culture names listed match, so en-GB or de-AT falls to the default
        /// branch, which logs a warning and uses en_US.
        /// </summary>
        private static DDMUserSettings.Languages GetCurrentLanguage()
        {
            CultureInfo currentCulture = System.Globalization.CultureInfo.InstalledUICulture;
            switch (currentCulture.Name)
            {
                case "zh-TW":
                    return Languages.zh_HANT_TW;
                case "en-US":
                    return Languages.en_US;
                case "ja-JP":
                    return Languages.jp_JA;
                case "ko-KR":
                    return Languages.ko_KR;
                case "de-DE":
                    return Languages.de_DE;
                case "es-ES":
                    return Languages.es_ES;
                case "fr-FR":
                    return Languages.fr_FR;
                case "fr-CA":
                    return Languages.fr_CA;
                case "pt-BR":
                    return Languages.pb_BR;
                case "ru-RU":
                    return Languages.ru_RU;
                case "zh-CN":
                    return Languages.zn_HANS_CN;
                case "it-IT":
                    return Languages.it_IT;
                default:
                    Logger.LogLine(LogLevel.Warning, string.Format("[GetCurrentLanguage], unexpected language:{0}", System.Globalization.CultureInfo.InstalledUICulture.Name));
                    return Languages.en_US;
            }
        }

        public static void checkLanguage()
        {
            if (lockcheck == false)
            {
                lockcheck = true;
                Languages preLanguage = GetCurrentLanguage();

                Languages res1 = lan;

                lan = LanguageLibrary.changeLanguage(preLanguage, false);

                Languages res2 = lan;

                // Calls that arrive during those five seconds are ignored. The reset goes through
                // Application.Current.Dispatcher, so it needs a running WPF application.
                Thread thread = new Thread(() => { Thread.Sleep(5000); Application.Current.Dispatcher.BeginInvoke(() => { lockcheck = false; }); });
                thread.Start();

                // res1 and res2 are the languages before and after changeLanguage; only a change
                // triggers the refresh.
                if (res1 != res2)
                {                
                    var sendData = new CommunityDataStruct();
                    sendData.AddVal("Job", (byte)TargetJob.UpdateLanguage);
                    DDMExtension.DDMHandler.DDMHandler.Clinet_RecieveEvent(sendData);
                }
            }
        }
    }
}
