namespace SOLTARIX.SA.Common.Method
{
    public class InputInfo
    {
        public string InputName { get; set; } = string.Empty;
        public uint Code { get; set; }
        public string USBUpstream { get; set; } = string.Empty;
    }
}
