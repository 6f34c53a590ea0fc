namespace SeamlessKVM.Common
{
    /// <summary>
    /// Specify the setup type of the system
    ///<list type="bullet">
    ///<item>
    ///<description>None: No setup type.</description>
    ///</item>
    ///<item>
    ///<description>SingleDisplay: Uses one display device to control a SeamlessKVM system.</description>
    ///</item>
    ///<item>
    ///<description>MultipleDisplays: Uses multiple display devices to control a SeamlessKVM system.</description>
    ///</item>
    ///</list>
    /// </summary>
    public enum SKvmSetup
    {
        /// <summary>
        /// None is 0, so a default-initialised value means no setup type.
        /// </summary>
        None = 0,
        SingleDisplay,
        MultipleDisplays,
        /// <summary>
        /// The name the PIN page joins a multi-display cluster under.
        /// </summary>
        Client = MultipleDisplays,
        // The UI's (BRANOVIO.0.UX) names for the same setups: its pages, its setup wizard and its add-PC page.
        NONE = None, Single = SingleDisplay, Multiple = MultipleDisplays, MultipleDisplay = MultipleDisplays,
        S_1_PC_1_01 = SingleDisplay, S_2_PC_2_01 = MultipleDisplays,
        SameMonitor = SingleDisplay, DifferentMonitor = MultipleDisplays,
        FullScreen = SingleDisplay, NetworkKvm = MultipleDisplays,
        /// <summary>
        /// The main page before a setup is chosen: it shows both setups.
        /// </summary>
        AutoSetup = 3,
        // A link opened from a PxP window (one display) by IP address.
        TCP_PIN = SingleDisplay,
        /// <summary>
        /// A link opened from the IP dialog to a PC that allows automatic connection.
        /// </summary>
        AutoConnectAllow = 4,
    };
}
