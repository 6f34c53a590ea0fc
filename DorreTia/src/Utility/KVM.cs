namespace DorreTia.Utility.KVM
{
    public enum KVMType
    {
        USB = 0,
        Network = 1,
        // The network KVM page's (071) names.
        USBKVM = USB, NetowrkKVM = Network,
    }

    /// <summary>
    /// One PC of a USB KVM: the input it is on and the USB upstream port that goes with it.
    /// </summary>
    public class KVMPCParam
    {
        public int inputId { get; set; }
        public USBUpstreamPort usbUpStreamPort { get; set; }
    }
}

namespace DorreTia.Utility
{
    /// <summary>
    /// RegisterHotKey modifier flags.
    /// </summary>
    [Flags]
    public enum HotkeyModifiers
    {
        MOD_ALT = 0x1,
        MOD_CONTROL = 0x2,
        MOD_SHIFT = 0x4,
        MOD_WIN = 0x8,
    }

    /// <summary>
    /// Values written to VCP 0xE5 (PIP/PBP video swap); Zoom and UnderScan as the VCP model's
    /// PipPbpVideoSwapArgs.
    /// </summary>
    public enum PIPPBPVideoSwapUpLoadModelValue
    {
        SwapPIP = 0x01,
        Zoom = (int)DdmCommon.VCP.Enums.PipPbpVideoSwapArgs.Zoom,
        UnderScan = (int)DdmCommon.VCP.Enums.PipPbpVideoSwapArgs.UnderScan,
    }
}
