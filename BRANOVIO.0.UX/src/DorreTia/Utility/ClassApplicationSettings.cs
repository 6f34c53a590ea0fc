/*
 * Lazily builds one shared ApplicationSettings on the first GetInstance call, attaches a new CLI
 * to it, and returns that same object afterwards.
 */
using DorreTia;

namespace BRANOVIO._0_UX.DorreTia.Utility
{
    public class ClassApplicationSettings
    {
        static ApplicationSettings INSTANCE;
        public ClassApplicationSettings() { }

        public static ApplicationSettings GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new ApplicationSettings();
                INSTANCE.SetCli(new CLI());
            }
            return INSTANCE;
        }
    }
}
