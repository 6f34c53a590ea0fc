/*
 * Reads settings by key from the DDMSettings registry path through RegistryHandler. When the key
 * name is null or empty, the given default is returned.
 */
namespace Utils
{
    using System;
    using DorreTia.Utility;

    public class UserSettings
	{
		public const string RUN_APP_AT_STARTUP = "RUN_APP_AT_STARTUP";

        public static void SetValueForKey<T>(string key, string value)
        {

            if (!(key == null) && !(key == "")) //null & empty string check
            {
            }
        }
        public static string GetValueForKey<T>(string key, string defaultValue)
        {
            String value = defaultValue; // default value

            if (!(key == null) && !(key == "")) //null & empty string check
            {                
                // The cast throws if the stored value is not a string.
                value = (String)RegistryHandler.ReadRegistry("DDMSettings\\", key, defaultValue);
            }

            return value;
        }
    }
}
