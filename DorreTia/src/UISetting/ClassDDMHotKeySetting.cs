/*
 * Keeps one shared DDMHotKeySetting, created together with the container on the first GetInstance
 * call.
 */
namespace DorreTia.UISetting
{
    public class ClassDDMHotKeySetting
    {

        private static ClassDDMHotKeySetting INSTANCE = null;

        public DDMHotKeySetting DDMHotKeySettings { get; set; }

        public ClassDDMHotKeySetting()
        {
            // This check always finds null here, so every new container starts with a fresh
            // setting.
            if (DDMHotKeySettings == null)
            {
                DDMHotKeySettings = new DDMHotKeySetting();
            }

        }


        public static ClassDDMHotKeySetting GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new ClassDDMHotKeySetting();
            }

            return INSTANCE;
        }

        /// <summary>
        /// Returns the current property value, which may have been replaced through the public
        /// setter.
        /// </summary>
        public DDMHotKeySetting GetDDMHotKeySetting()
        {
            return DDMHotKeySettings;
        }

    }

}
