/*
 * Holds a fixed registry key, an install path, the application name, and -1 sentinels for an
 * invalid command ID and monitor index.
 */
namespace DdmCommon
{
    public static class Constants
    {
        // NKVM
        public const string ConstantNKVMRegKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Torritix\\DDPMW-NKVM";
        public const string ConstantNKVMProgPath = "C:\\Program Files\\Torritix\\Torritix Display and Peripheral Manager\\Plugins\\NKVM";
        public const string AppName = "DDPMW-NKVM";
        public const int INVALID_COMMAND_CID = -1;
        public const int INVALID_MONITOR_INDEX = -1;
    }
}
