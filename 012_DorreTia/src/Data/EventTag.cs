namespace DorreTia.Data
{
    /// <summary>
    /// Telemetry event tags; the ushort hex values identify the event category and must stay
    /// stable.
    /// </summary>
    public enum EventTag : ushort
    {
        Undefined = 0x00,
        OTP = 0x01,
        HB = 0x02,
        Log = 0x03,
        AppSession = 0x04,
        AppTelemetry = 0x05,
        DisplayFeatures = 0x06,
        DisplayInformation = 0x07,
        Camera = 0x08,
        Device_Type_Connected = 0x09,
        DisplaySettings = 0x0A,
        ScreenTime = 0x0B,
        TORRITIX_CP_Device = 0x0C,
        SoftwareUpdate = 0x0D,
        SoftwareFailure = 0x0E,
        ApplicationSettings = 0x0F,
        MonitorFW_Update = 0x10,
        CameraFW_UpdateSuccess = 0x11,
        CameraFW_UpdateFail = 0x12,
        NetworkKVM = 0x13,
        ScreenTimeInfo = 0x14,
    }
}
