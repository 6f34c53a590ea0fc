using DorreTia.Monitor;
using VcpEnums = DdmCommon.VCP.Enums;

namespace DorreTia.Utility
{
    /// <summary>
    /// The UI's (071) names of the PIP/PBP modes (VCP 0xE9 values) that its video-swap panel lays
    /// out, one constant per mode of the VCP model's PxPModeNames.
    /// </summary>
    public static class DisplayMode_PIPPBP
    {
        public const int PIP3Wx14H_3Wx14H = (int)VcpEnums.PxPModeNames.PIP_SMALL;
        public const int PIP9Wx34H_9Wx34H = (int)VcpEnums.PxPModeNames.PIP_LARGE;
        public const int PBP2_H1_1 = (int)VcpEnums.PxPModeNames.PBP_2H;
        public const int PBP2_H1_1_Full = (int)VcpEnums.PxPModeNames.PBP_2H_FILL;
        public const int PBP2_H3_7 = (int)VcpEnums.PxPModeNames.PBP_2H_37;
        public const int PBP2_H7_3 = (int)VcpEnums.PxPModeNames.PBP_2H_73;
        public const int PBP2_H2_8 = (int)VcpEnums.PxPModeNames.PBP_2H_28;
        public const int PBP2_H8_2 = (int)VcpEnums.PxPModeNames.PBP_2H_82;
        public const int PBP2_H25_75 = (int)VcpEnums.PxPModeNames.PBP_2H_2575;
        public const int PBP2_H75_25 = (int)VcpEnums.PxPModeNames.PBP_2H_7527;
        public const int PBP2_H26_74 = (int)VcpEnums.PxPModeNames.PBP_2H_2674;
        public const int PBP2_H74_26 = (int)VcpEnums.PxPModeNames.PBP_2H_7426;
        public const int PBP2_H33_67 = (int)VcpEnums.PxPModeNames.PBP_2H_3367;
        public const int PBP2_H67_33 = (int)VcpEnums.PxPModeNames.PBP_2H_6733;
        public const int PBP2_V1_1 = (int)VcpEnums.PxPModeNames.PBP_2V;
        public const int PBP3_4L1HMax = (int)VcpEnums.PxPModeNames.PBP_3WIN_L1R2;
        public const int PBP3_4R1HMax = (int)VcpEnums.PxPModeNames.PBP_3WIN_L2R1;
        public const int PBP3_4L1HMin = (int)VcpEnums.PxPModeNames.PBP_3WIN_T1B2;
        public const int PBP3_4R1HMin = (int)VcpEnums.PxPModeNames.PBP_3WIN_T2B1;
        public const int PBP3_1P_LD = (int)VcpEnums.PxPModeNames.PBP_NEW_3WIN_L2R1;
        public const int PBP3_1P_RD = (int)VcpEnums.PxPModeNames.PBP_NEW_3WIN_T2B1;
        public const int H2_H1_1_Split = (int)VcpEnums.PxPModeNames.PBP_3WIN_3C;
        public const int PBP4_0x41 = (int)VcpEnums.PxPModeNames.PBP_4WIN_QR;
        public const int PBP4_Split = (int)VcpEnums.PxPModeNames.PBP_4WIN_4C;
    }

    /// <summary>
    /// The USB KVM page's names of the off and the two PIP modes (VCP 0xE9 values).
    /// </summary>
    public enum PIPPBPMode
    {
        Off = (int)VcpEnums.PxPModeNames.PXP_OFF,
        UpperLeft = (int)VcpEnums.PxPModeNames.PIP_SMALL,
        PixelByPixel_2 = (int)VcpEnums.PxPModeNames.PIP_LARGE,
    }

    /// <summary>
    /// Input sources by the input grid's names (VCP 0x60 values; the inputs that the VCP model
    /// doesn't name take unused values after USB-C 4).
    /// </summary>
    public enum MonitorInput
    {
        VGA = VcpEnums.InputSelectName.VGA1,
        DP1 = VcpEnums.InputSelectName.DP1,
        MINIDP = VcpEnums.InputSelectName.mDP1,
        HDMI1 = VcpEnums.InputSelectName.HDMI1,
        HDMI2 = VcpEnums.InputSelectName.HDMI2,
        DP2 = VcpEnums.InputSelectName.DP2,
        HDMI3 = VcpEnums.InputSelectName.HDMI3,
        DP3 = VcpEnums.InputSelectName.DP3,
        USBC1 = VcpEnums.InputSelectName.USBC1,
        USBC2 = VcpEnums.InputSelectName.USBC2,
        USBC3 = VcpEnums.InputSelectName.USBC3,
        DP4 = 0x1F,
        DP5 = 0x20,
        DP6 = 0x21,
        MHL = 0x22,
        USBC1_ALT = 0x23,
    }

    /// <summary>
    /// The inputs that come over the network (RF and RJ45), whose USB port can't be changed.
    /// </summary>
    public enum INPUT_MODE
    {
        RF = 0x30,
        RJ45_Main = 0x31,
        RJ45_Sub = 0x32,
        RJ45_2 = 0x33,
        RJ45_3 = 0x34,
        RJ45_4 = 0x35,
    }

    /// <summary>
    /// The inputs that are a USB upstream port (the VCP model's hub inputs) or the USB
    /// disconnect mode.
    /// </summary>
    public enum InputSelectTypes
    {
        USB_Up1 = VcpEnums.InputSelectName.HHUSB1,
        USB_Up2 = VcpEnums.InputSelectName.HHUSB2,
        USB_Up3 = VcpEnums.InputSelectName.HHUSBC1,
        USB_Up4 = VcpEnums.InputSelectName.HHUSBC2,
        USB_Up5 = VcpEnums.InputSelectName.HHUSBC3,
        USBDisconnectMode = 0x86,
    }

    /// <summary>
    /// One entry of an input list: the input and the name shown for it.
    /// </summary>
    public class InputIDNameMapping
    {
        public int inputID { get; set; }
        public string displayName { get; set; }
    }

    /// <summary>
    /// The hybrid PBP entry of the network KVM's layout list (one fixed entry, no VCP mode).
    /// </summary>
    public class HybridPBPStructure : PIPPBPStructure
    {
        public HybridPBPStructure()
        {
            mode = -1;
            windowCount = 2;
            name = "HybridPBP";
        }
    }

    public static partial class InputSelectStructure
    {
        /// <summary>
        /// Default names of the USB upstream ports, by port value.
        /// </summary>
        public static Dictionary<int, string> GetUSBUpstreamNameDefault() =>
            Enum.GetValues(typeof(USBUpstreamPort)).Cast<USBUpstreamPort>()
                .GroupBy(v => (int)v).ToDictionary(g => g.Key, g => g.First().ToString());

        /// <summary>
        /// The inputs in the order the hotkey rows list them (the group order).
        /// </summary>
        public static List<int> getSupportInputListSortedByHotkeys(List<int> inputs) => getSupportInputListSortedByGroup(inputs);

        /// <summary>
        /// A layout number in the PIP/PBP table's numbering: a VCP 0xE9 mode stays as it is; a
        /// network KVM layout becomes the table's mode with as many windows (full screen is 0).
        /// </summary>
        public static VcpEnums.PxPModeNames ConvertPxPMode(PxPModeNames mode)
        {
            if (PIPPBPMode.ContainsKey((int)mode))
                return (VcpEnums.PxPModeNames)mode;
            int windows = mode == PxPModeNames.Full || mode == PxPModeNames.BYPASS ? 1 : (int)mode >> 4;
            var match = PIPPBPMode.Values.FirstOrDefault(p => p.windowCount == windows && p.mode >= (int)VcpEnums.PxPModeNames.PBP_2H);
            return windows <= 1 || match == null ? VcpEnums.PxPModeNames.PXP_OFF : (VcpEnums.PxPModeNames)match.mode;
        }
    }
}
