namespace BRANOVIO._0_UX.UI
{
    /// <summary>
    /// The windows' design sizes and the scale the resize logic last chose for them.
    /// </summary>
    internal static class UISetting
    {
        /// <summary>
        /// The main window's design size (876x768, as the main window's resize comment gives it).
        /// </summary>
        public const int MainUIWidth = 876;
        public const int MainUIHeight = 768;

        /// <summary>
        /// The basic window's design size, the rectangle a pop-up window is placed in.
        /// </summary>
        public const int BasicUIWidth = 480;
        public const int BasicUIHeight = 640;

        /// <summary>
        /// The scale rate of the window's monitor when the design size had to shrink; 1 otherwise.
        /// </summary>
        public static float Scale { get; set; } = 1;

        /// <summary>
        /// The size scale the main window was last resized by; dialogs scale their content by it.
        /// </summary>
        public static float ResizedScale { get; set; } = 1;

        /// <summary>
        /// The DPI scale of the monitor the main window was last resized for.
        /// </summary>
        public static float ScaleFactor { get; set; } = 1;

        /// <summary>
        /// Set when the window size must be worked out again on the next size change.
        /// </summary>
        public static bool ChangeUISize { get; set; }
    }
}
