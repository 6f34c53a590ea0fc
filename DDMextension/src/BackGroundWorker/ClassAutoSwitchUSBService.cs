/*
 * Lazily creates one AutoSwitchUSBService and initializes it on first request. Static calls then
 * forward timer registration and unregistration to that shared instance.
 */
using DdmCommon;
using DorreTia;
using System.ServiceProcess;
using FortifyUtils;

namespace DDMextension.BackGroundWorker
{
    public class ClassAutoSwitchUSBService
    {
        private static AutoSwitchUSBService INSTANCE;

        public ClassAutoSwitchUSBService() { }

        /// <summary>
        /// Init runs only on the call that creates the instance; later calls return the same object
        /// without initializing it again.
        /// </summary>
        public static AutoSwitchUSBService GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new AutoSwitchUSBService();
                INSTANCE.Init();
            }
            return INSTANCE;
        }

        public static void RegisterTimer()
        {
            GetInstance()?.RegisterTimer();
        }

        public static void UnregisterTimer()
        {
            GetInstance()?.UnregisterTimer();
        }
    }
}
