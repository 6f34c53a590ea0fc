/*
 * Keeps the UI-wide state in one lazily created instance: the current page, sub-page and
 * visibility flags, plus the single MainMenu window. On first access, the last page, sub-page and
 * monitor info are restored from the DDMSettings registry key. GetCurrentShowWindow uses curPage
 * to decide which window counts as the one in front.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using BRANOVIO._0_UX.ViewPage;
using BRANOVIO._0_UX.ViewPage.NetworkKVM;
using DDMextension.Utility;
using DorreTia;
using DorreTia.Utility;
using DorreTia.Communication;

namespace BRANOVIO._0_UX
{
    public partial class FormHandler
    {
        /// <summary>
        /// Guards only MainMenu creation; GetInstance itself runs without a lock.
        /// </summary>
        private static object locker = new object();
        private static FormHandler INSTANCE=null;

        public bool BasicShow = false;
        public bool FullShow = false;


        public bool APPVisable = false;

        public enum SplashUI : byte
        {
            Hide = 0,
            Basic,
            Full
        }
        public SplashUI SplashVisable = SplashUI.Hide;

        public bool NavigationWindowShow = false;
        public string curPage = "";
        public string lastTabPageType = "";

		public string curPageType = "";
        public int curSubPage = 0;
        public bool bSwitchPage = false;
        public string LastUsedMonitorInfo = "";

        public MainMenu FullUIForm { get; private set; }
		public NetworkKvmShowPinPage NetworkKvmShowPinPage;
        public FormHandler() { }
		public bool keyIsDown;
        
		/// <summary>
		/// INSTANCE must be assigned before GetcurPageType runs, because that method calls
		/// GetInstance again; the non-null check then returns this same object instead of
		/// recursing.
		/// </summary>
		public static FormHandler GetInstance()
        {
            if (INSTANCE == null)
            {
                global::DorreTia.Logger.LogLine(LogLevel.Debug, "New FormHandler");
                INSTANCE = new FormHandler();
                GetcurPageType();
            }
            return INSTANCE;
        }

        /// <summary>
        /// The lock and null check make sure only one MainMenu is built, and RunCliQueue runs only
        /// on that first creation.
        /// </summary>
        public void CreateMainMenu()
        {
            lock (locker)
            {
                if (FullUIForm == null)
                {
                    FullUIForm = new MainMenu(MonitorLocationUtils.GetInstance());

                    DdmCommon.Utilities.Misc misc_ = new DdmCommon.Utilities.Misc();
                    misc_.RunCliQueue();
                }
            }
        }
        
        /// <summary>
        /// Walks Application.Current.Windows from the end and returns the first match, falling back
        /// to FullUIForm, which is null before CreateMainMenu. BasicUI only counts when curPage is
        /// Basic, and MainMenu only when curPage is Full.
        /// </summary>
        public System.Windows.Window GetCurrentShowWindow()
        {
            System.Windows.Window res = FullUIForm;
            if (Application.Current !=null && Application.Current.Windows.Count > 0)
            {
                for (int i = Application.Current.Windows.Count - 1; i >= 0; i--)
                {
                    string name = Application.Current.Windows[i].GetType().Name;
                    if (name.Equals("CustomWindow") || name.Equals("NavigationWindowTmp") || name.Equals("CustomWindowRepositionScreen") ||
                        (name.Equals("BasicUI") && (GetInstance().curPage == "Basic")) || (name.Equals("MainMenu") && (GetInstance().curPage == "Full"))||
                        name.Equals("expEASave"))
                    {
                        res = Application.Current.Windows[i];
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Missing values fall back to EasyArrange and 0, and LastUsedMonitorInfo keeps its empty
        /// default. A stored value of another type makes a cast throw; the error is logged, and
        /// fields read before it keep their new values.
        /// </summary>
        private static void GetcurPageType()
        {
            try
            {
                string testKey = "DDMSettings\\";

                object res = RegistryHandler.ReadRegistry(testKey, "LastPageName");
                if (res != null)
                    GetInstance().curPageType = (string)res;
                else
                    GetInstance().curPageType ="EasyArrange";

                res = RegistryHandler.ReadRegistry(testKey, "LastSubPage");
                if (res != null)
                    GetInstance().curSubPage = (int)res;
                else
                    GetInstance().curSubPage = 0;

                res = RegistryHandler.ReadRegistry(testKey, "LastUsedMonitorInfo");
                if (res != null)
                    GetInstance().LastUsedMonitorInfo = (string)res;
            }
            catch(Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[GetcurPageType]error:" + ex.Message);
            }
        }
    }
}
