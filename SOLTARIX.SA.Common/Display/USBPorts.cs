namespace SOLTARIX.SA.Common.Display
{
    /// <summary>
    /// An upstream USB port and its two-bit code in VCP 0xE7.
    /// </summary>
    public class USBPorts
    {
        public string USBName { get; set; } = string.Empty;
        public string USBPort { get; set; } = string.Empty;
    }

    /// <summary>
    /// Which upstream USB port an input uses.
    /// </summary>
    public class InputSource_USB
    {
        public string inputSource { get; set; } = string.Empty;
        public string USB { get; set; } = string.Empty;
    }
}
