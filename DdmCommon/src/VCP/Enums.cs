namespace DdmCommon.VCP
{
    /// <summary>
    /// The constants used in VCP Code.
    /// </summary>
    public class Enums
    {
        /// <summary>
        /// Input sel VCP code(0x60) supported values. The representation of values is as follows:
        /// - the left byte of the value is the input source.
        /// - the right byte is the control number of the input source.
        /// For example,
        /// If the value is 0x0102, it means the input source is DP-2.
        /// If the value is 0x0001, it means the input source is VGA1
        /// </summary>
        public enum InputSelectName
        {
            /// <summary>
            /// VGA-1
            /// </summary>
            VGA1 = 0x01,
            /// <summary>
            /// VGA-2
            /// </summary>
            VGA2 = 0x02,
            /// <summary>
            /// DVI-1
            /// </summary>
            DVI1 = 0x03,
            /// <summary>
            /// DVI-2
            /// </summary>
            DVI2 = 0x04,
            /// <summary>
            /// composite-video-1, AV1
            /// </summary>
            AV1 = 0x05,
            /// <summary>
            /// composite-video-2, AV2
            /// </summary>
            AV2 = 0x06,
            /// <summary>
            /// SVideo-1
            /// </summary>
            Svideo1 = 0x07,
            /// <summary>
            /// SVideo-2
            /// </summary>
            Svideo2 = 0x08,
            /// <summary>
            /// Tuner-1
            /// </summary>
            Tuner1 = 0x09,
            /// <summary>
            /// Tuner-2
            /// </summary>
            Tuner2 = 0x0a,
            /// <summary>
            /// Tuner-3
            /// </summary>
            Tuner3 = 0x0b,
            /// <summary>
            /// Component-1
            /// </summary>
            Component1 = 0x0c,
            /// <summary>
            /// Component-2
            /// </summary>
            Component2 = 0x0d,
            /// <summary>
            /// Component-3
            /// </summary>
            Component3 = 0x0e,
            /// <summary>
            /// DisplayPort-1
            /// </summary>
            DP1 = 0x0f,
            /// <summary>
            /// Mini-DisplayPort-1
            /// </summary>
            mDP1 = 0x10,
            /// <summary>
            /// HDMI-1
            /// </summary>
            HDMI1 = 0x11,
            /// <summary>
            /// HDMI-2
            /// </summary>
            HDMI2 = 0x12,
            /// <summary>
            /// DisplayPort-2
            /// </summary>
            DP2 = 0x13,
            /// <summary>
            /// Mini-DisplayPort-2
            /// </summary>
            mDP2 = 0x14,
            /// <summary>
            /// HDMI-3
            /// </summary>
            HDMI3 = 0x15,
            /// <summary>
            /// HDMI-4
            /// </summary>
            HDMI4 = 0x16,
            /// <summary>
            /// DisplayPort-3
            /// </summary>
            DP3 = 0x17,
            /// <summary>
            /// Mini-DisplayPort-3
            /// </summary>
            mDP3 = 0x18,
            /// <summary>
            /// Thunderbolt 1
            /// </summary>
            Thunderbolt1 = 0x19,
            /// <summary>
            /// Thunderbolt 2
            /// </summary>
            Thunderbolt2 = 0x1a,
            /// <summary>
            /// USB Type C 1
            /// </summary>
            USBC1 = 0x1b,
            /// <summary>
            /// USB Type C 2
            /// </summary>
            USBC2 = 0x1c,
            /// <summary>
            /// USB Type C 3
            /// </summary>
            USBC3 = 0x1d,
            /// <summary>
            /// USB Type C 4
            /// </summary>
            USBC4 = 0x1e,
            /// <summary>
            /// Proprietary IDH hi-bandwidth HDMI. P2422H, there is no USB-C/Thunderbolt, the HHBW-1 is to replace USBC-1
            /// </summary>
            HHUSB1 = 0x80,
            /// <summary>
            /// Proprietary IDH hi-bandwidth HDMI
            /// </summary>
            HHUSB2 = 0x81,
            /// <summary>
            /// Proprietary IDH hi-bandwidth USB Type C
            /// </summary>
            HHUSBC1 = 0x82,
            /// <summary>
            /// Proprietary IDH hi-bandwidth USB Type C
            /// </summary>
            HHUSBC2 = 0x83,
            /// <summary>
            /// Proprietary IDH hi-bandwidth USB Type C
            /// </summary>
            HHUSBC3 = 0x84,
            /// <summary>
            /// Proprietary IDH hi-bandwidth USB Type C
            /// </summary>
            HHUSBC4 = 0x85,
        }

        /// <summary>
        /// Multi-monitor synchronization VCP values.
        /// </summary>
        public enum MultiMonitorSyncArgs
        {
            /// <summary>
            /// Turn HybridPbP(Panel by Panel) Reset 
            /// Turn HybridPbP(Panel by Panel) Setting
            /// </summary>
            HybridPbpOnOff = 0x0040,
            /// <summary>
            /// HybridPbP Supported
            /// </summary>
            HybridPbpSupported = 0x1000,
        }

        /// <summary>
        /// PiP/PbP and video swap control (VCP code E5h) 
       /// </summary>
        public enum PipPbpVideoSwapArgs
        {
            /// <summary>
            /// SwapHeader
            /// 0x0000 = No swap
            /// 0x1000 = interrupt primary video with input1
            /// 0x2000 = interrupt primary video with input2
            /// 0x3000 = interrupt primary video with input3
            /// 0x4000 = interrupt primary video with input4
            /// 0x5000 = interrupt primary video with input5
            /// 0x6000 = interrupt primary video with input6
            /// 0x7000 = interrupt primary video with input7
            /// 0x8000 = interrupt primary video with input8
            /// 0x9000 = interrupt primary video with input9
            /// </summary>
            SwapHeader = 0xF000,
            /// <summary>
            /// Scaler Zoom control (PiP/PbP-Only)
            /// </summary>
            Zoom = 0x02,
            /// <summary>
            /// Scaler Underscan control (PiP/PbP-Only)
            /// </summary>
            UnderScan = 0x03,
        }

        /// <summary>
        /// Display multi-window in different modes.
        /// </summary>
        public enum PxPModeNames
        {
            /// <summary>
            /// 0x00 = PXP_OFF
            /// </summary>
            PXP_OFF = 0x00,

            /// <summary>
            /// PIP.
            ///     Picture-in-Picture (PIP) Size and Location
            ///     0x01 = PIP Size Toggle Off->Small->Medium->Large->Off
            ///     0x02 = PIP Position Toggle BottomRight->TopRight->TopLeft->BottomLeft
            /// </summary>
            PIP_SIZE_TOGGLE = 0x01,
            /// <summary>
            /// Both 0x01 and 0x02 are covered by the summary above PIP_SIZE_TOGGLE.
            /// </summary>
            PIP_POSITION_TOGGLE = 0x02,
            PIP_SMALL = 0x21,
            PIP_LARGE = 0x22,

            /// <summary>
            /// PBP 2-Window side by side
            /// </summary>
            PBP_2H = 0x23,
            /// <summary>
            /// The values from PBP_2H through PBP_2H_6733 run contiguously from 0x23 to 0x2E.
            /// </summary>
            PBP_2H_FILL = 0x24,
            PBP_2H_37 = 0x25,
            PBP_2H_73 = 0x26,
            PBP_2H_28 = 0x27,
            PBP_2H_82 = 0x28,
            PBP_2H_2575 = 0x29,
            PBP_2H_7527 = 0x2A,
            PBP_2H_2674 = 0x2B,
            PBP_2H_7426 = 0x2C,
            PBP_2H_3367 = 0x2D,
            PBP_2H_6733 = 0x2E,

            /// <summary>
            /// Two - Window top bottom
            /// </summary>
            PBP_2V = 0x2F,

            /// <summary>
            /// Three-Window bottom dual
            /// </summary>
            PBP_3WIN_L1R2 = 0x31,

            /// <summary>
            /// Three-Window upper dual
            /// </summary>
            PBP_3WIN_L2R1 = 0x32,
            /// <summary>
            /// 0x132 is PBP_3WIN_L2R1 (0x32) plus 0x100. It does not fit in one byte, and its low
            /// byte equals PBP_3WIN_L2R1, so masking to a byte turns it into that value.
            /// </summary>
            PBP_NEW_3WIN_L2R1 = 0x132,

            /// <summary>
            /// Three-Window right dual
            /// </summary>
            PBP_3WIN_T1B2 = 0x33,

            /// <summary>
            /// Three-Window left dual
            /// </summary>
            PBP_3WIN_3C = 0x34,

            /// <summary>
            /// Three-Window left dual
            /// </summary>
            PBP_3WIN_T2B1 = 0x35,
            /// <summary>
            /// 0x135 relates to PBP_3WIN_T2B1 (0x35) the same way that 0x132 relates to 0x32.
            /// </summary>
            PBP_NEW_3WIN_T2B1 = 0x135,

            /// <summary>
            /// H3Split-255025
            /// </summary>
            PBP_3WIN_3H_255025 = 0x36,

            /// <summary>
            /// Quad-PBP
            /// </summary>
            PBP_4WIN_QR = 0x41,

            /// <summary>
            /// Triple-PBP
            /// </summary>
            PBP_4WIN_4C = 0x42,

            /// <summary>
            /// Dual-PBP
            /// </summary>
            PBP_2V_3367 = 0x51
        }

        /// <summary>
        /// The USB upstream port.
        /// </summary>
        public enum USBUpstreamPort
        {
            /// <summary>
            /// NONE is 0xFF, outside every other port value here.
            /// </summary>
            NONE = 0xFF,
            USB_B1 = 0x00,
            USB_B2 = 0x01,
            USB_C1 = 0x02,
            USB_C2 = 0x03,

            /// <summary>
            /// The values jump from 0x03 to 0x08; nothing in this enum uses 0x04 through 0x07.
            /// </summary>
            USB1 = 0x08,
            USB2 = 0x09,

            /// <summary>
            /// These four share their values with InputSelectName.HHUSBC1..HHUSBC4 (0x82 to 0x85),
            /// while InputSelectName.USBC1 is 0x1B. Converting between the enums by name rather
            /// than by value therefore gives a different number.
            /// </summary>
            USBC1 = 0x82,
            USBC2 = 0x83,
            USBC3 = 0x84,
            USBC4 = 0x85,
        }

        /// <summary>
        /// The supportted VCP code for KVM.
        /// </summary>
        public enum VcpCode : byte
        {
            /// <summary>
            /// None code
            /// </summary>
            None = 0,

            /// <summary>
            /// New control value. Allows the user to select the input source
            /// that will be displayed on the monitor.
            /// </summary>
            InputSelect = 0x60,

            /// <summary>
            /// PIP/PBP input
            /// </summary>
            PIPPBPInput = 0xE8,

            /// <summary>
            /// PIP/PBP mode.
            /// </summary>
            PIPPBPMode = 0xE9,

            /// <summary>
            /// PIP/PBP and video swap control (VCP code E5h)
            /// </summary>
            PIPPBPVideoSwap = 0xE5,

            /// <summary>
            /// Multi-monitor synchronization
            /// </summary>
            MultiMonitorSync = 0xEF,

            /// <summary>
            /// The support bits bit mask of monitor, luminance adjustment, color mode
            /// </summary>
            MiscBitSupport1 = 0xF1,

            /// <summary>
            /// Upstream port.
            /// </summary>
            USBUpstreamAssociation = 0xE7
        }
    }

}
