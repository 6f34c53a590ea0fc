namespace Personalize
{
    /// <summary>
    /// The menu pages in the order of MonitorCategoryTable.totalFuncs.
    /// </summary>
    public enum Menu
    {
        Brightness = 0,
        Color = 1,
        Display = 2,
        EasyArrangement = 3,
        Gaming = 4,
        KVM = 5,
        Audio = 6,
        WebCam = 7,
        // The menu launcher's (071) pages.
        AutoKVM = 8,
        EcoPower = 9,
    }
}
