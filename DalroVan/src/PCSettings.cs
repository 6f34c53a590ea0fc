namespace DalroVan
{
    /// <summary>
    /// The network KVM's settings that the program answers a "Get" command line with.
    /// </summary>
    public static class PCSettings
    {
        /// <summary>
        /// Bits of the answer: automatic connection on, off or disabled (0 when unknown).
        /// </summary>
        [Flags]
        public enum DynastyEnum
        {
            Unknown = 0,
            AutoConnectOn = 16,
            AutoConnectOff = 32,
            AutoConnectDisabled = 64,
        }
    }
}
