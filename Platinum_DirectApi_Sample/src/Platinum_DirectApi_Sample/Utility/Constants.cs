namespace Platinum_DirectApi_Sample.Utility
{
    /// <summary>
    /// The WMI queries that ProfileHelper runs, the property names it reads from their results, and
    /// the name of the device id file.
    /// </summary>
    public static class Constants
    {
        public const string DeviceIdFileName = "DeviceId.txt";

        public const string HardwareIdString = "SELECT Manufacturer, Model FROM Win32_ComputerSystem";
        public const string SerialNumberQuery = "SELECT SerialNumber FROM Win32_BaseBoard";
        public const string ServiceTagQuery = "SELECT SerialNumber FROM Win32_BIOS";
        public const string OSDetailsQuery = "SELECT Version, OperatingSystemSKU FROM Win32_OperatingSystem";

        public const string ManufacturerRegKey = "Manufacturer";
        public const string ModelRegKey = "Model";
        public const string SerialNoRegKey = "SerialNumber";
        public const string ServiceTagRegKey = "SerialNumber";
        public const string OSVersionRegKey = "Version";
        public const string OSSKURegKey = "OperatingSystemSKU";
    }
}
