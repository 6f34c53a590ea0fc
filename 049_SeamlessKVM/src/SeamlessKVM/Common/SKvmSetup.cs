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
    };
}
