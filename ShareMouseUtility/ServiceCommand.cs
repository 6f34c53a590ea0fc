namespace ShareMouseUtility
{
    /// <summary>
    /// Custom commands the display manager sends to the service; Windows passes only 128 to 255.
    /// </summary>
    public enum ServiceCommand
    {
        StartProcess = 128,
        StopProcess = 129,
        StartMouseAndKeyeventOnSystem = 130,
        StartReceiveKMEventWinLogon = 131,
    }
}
