namespace DDMExtension.Utility
{
    /// <summary>
    /// Virtual-key codes the background window sends with keybd_event.
    /// </summary>
    public static class APIEX
    {
        public const int VK_NONE = 0x00;
        public const int VK_SHIFT = 0x10;
        public const int VK_CONTROL = 0x11;
        public const int VK_MENU = 0x12;
    }
}
