using DorreTia.Monitor;
using VcpEnums = DdmCommon.VCP.Enums;

namespace DorreTia.Utility
{
    /// <summary>
    /// A PIP/PBP mode (VCP 0xE9 value) and the number of windows it shows.
    /// </summary>
    public class PIPPBPStructure
    {
        public int mode { get; set; }
        public int windowCount { get; set; }

        /// <summary>
        /// The label a layout list shows under the mode.
        /// </summary>
        public string percentHint { get; set; } = "";

        /// <summary>
        /// The mode's picture in a layout list; a mode without one is left out of the list.
        /// </summary>
        public string PIPPBPImageLocation { get; set; } = "";

        /// <summary>
        /// The corner of a PIP mode's small window.
        /// </summary>
        public PIPPosition PIPPosition { get; set; } = PIPPosition.RightDown;
        public string name { get; set; }
    }

    /// <summary>
    /// Default names of the input sources (VCP 0x60 values) and the PIP/PBP modes (0xE9), built
    /// from the VCP model's enums.
    /// </summary>
    public static partial class InputSelectStructure
    {
        public static readonly Dictionary<int, string> InputSelectNameDefault =
            Enum.GetValues(typeof(VcpEnums.InputSelectName)).Cast<VcpEnums.InputSelectName>()
                .GroupBy(v => (int)v).ToDictionary(g => g.Key, g => g.First().ToString());

        public static readonly Dictionary<int, PIPPBPStructure> PIPPBPMode =
            Enum.GetValues(typeof(VcpEnums.PxPModeNames)).Cast<VcpEnums.PxPModeNames>()
                .GroupBy(v => (int)v).ToDictionary(g => g.Key, g => new PIPPBPStructure
                {
                    mode = g.Key,
                    name = g.First().ToString(),
                    PIPPBPImageLocation = $"PxP_{g.Key:X2}.png",
                    windowCount = g.Key == 0x21 || g.Key == 0x22 ? 2 : g.Key < 0x21 ? 0 : DdmCommon.VCP.VcpHelperMethods.PbpWindowCount(g.First()),
                });

        /// <summary>
        /// The order of the input groups: DisplayPort, mini DisplayPort, HDMI, Thunderbolt, USB-C.
        /// </summary>
        private static readonly int[][] InputGroups =
        {
            new[] { 0x0F, 0x13, 0x17 },
            new[] { 0x10, 0x14, 0x18 },
            new[] { 0x11, 0x12, 0x15, 0x16 },
            new[] { 0x19, 0x1A },
            new[] { 0x1B, 0x1C, 0x1D, 0x1E },
        };

        public static List<int> parseSupportInputList(MonitorInfo info) => MISCLibrary.parseSupportInputList(info);

        /// <summary>
        /// The monitor's inputs with their default names.
        /// </summary>
        public static Dictionary<int, string> GetInputSourceNameDefault(MonitorInfo info)
        {
            var result = new Dictionary<int, string>();
            foreach (var id in parseSupportInputList(info))
                result[id] = InputSelectNameDefault.TryGetValue(id, out var name) ? name : $"0x{id:X2}";
            return result;
        }

        /// <summary>
        /// The inputs ordered by group, then by their order inside the group; unknown inputs last.
        /// </summary>
        public static List<int> getSupportInputListSortedByGroup(List<int> inputs)
        {
            if (inputs == null)
                return null;
            int Rank(int id)
            {
                for (int g = 0; g < InputGroups.Length; g++)
                {
                    int i = Array.IndexOf(InputGroups[g], id);
                    if (i >= 0)
                        return g * 16 + i;
                }
                return int.MaxValue;
            }
            return inputs.OrderBy(Rank).ThenBy(i => i).ToList();
        }

        /// <summary>
        /// The PIP/PBP layouts (VCP 0xE9 values) by their layout names: two windows side by side
        /// (0x23..0x2E), two stacked (0x2F, 0x51), three (0x31..0x36, 0x132, 0x135) and four
        /// (0x41, 0x42).
        /// </summary>
        public enum PxPModeNames
        {
            PxPOFF = 0x00, OFF = 0x00,
            P2H_50_50_LMR_L = 0x23, P2H_50_50_LMR_R = 0x24, P2H_25_75_LMR_L = 0x25, P2H_75_25_LMR_L = 0x26,
            P2H_12_88_LMR_R = 0x27, P2H_1_0_LMR_L = 0x28, P2H_25_75_LMR_R = 0x29, P2H_75_25_LMR_R = 0x2A,
            P2H_0_1_LMR_L = 0x2B, P2H_50_50_LM_R = 0x2C, P2H_25_75_LM_R = 0x2D, P2H_75_25_LM_R = 0x2E,
            P2V_50_50 = 0x2F, P2V_75_25 = 0x51,
            P3_L1C_R2R_50_50_25 = 0x31, P3_L2C_R1L_25_50_50 = 0x32, NEW_P3_L2C_R1L_40_20_40 = 0x132,
            P3_3_3_6B = 0x33, P3_3_3_3A = 0x34, P3_3_3_6A = 0x35, NEW_P3_3_3_6A = 0x135, P3_3_3_3H = 0x36,
            P4_L4R1_R2R3R4R_40_20_20_20 = 0x41, P4_L2C_R1R_20_40_20_20 = 0x42,
            // The UI's (071) layouts: the network KVM's single-display layouts and its PBP modes, whose
            // high nibble is the window count (the layouts read it as value >> 4; Full is one window),
            // the 4K dual-cable modes above them all (the KVM control shows their name instead of a
            // swap button), and the PxP window view's layouts.
            None = 0x00, PXP_OFF = 0x00, Full = 0x10, BYPASS = 0x11,
            H50_H50 = 0x20, Multitask = 0x21, Full2Window = 0x22, Full_RightTop = 0x23, Full_RightDown = 0x24,
            Full_LeftTop = 0x25, Full_LeftDown = 0x26, Full2window1_2down = 0x27, Full2H2_1 = 0x28, Full2H1_2 =
            0x29, Full2window2_1right = 0x2A, Full2window1_2Right = 0x2B,
            H33_H33_H33 = 0x30, H40_H30_H30 = 0x31, H25_H50_H25 = 0x32, H30_H30_H40 = 0x33, Full3Window = 0x34,
            Full3window1upH2_1down = 0x35, Full3window2upH2_1down = 0x36, Full3window2up1down = 0x37,
            Quad = 0x40, H25_H25_H25_H25 = 0x41, Full4Window = 0x42,
            Full5Window4_1 = 0x50, Full5Window1_4_3 = 0x51, Full5Window1_4_1 = 0x52, Full5Window2 = 0x53,
            PBP2 = 0x20, PBP2_P2in1 = 0x21, PBP2_P3in1 = 0x22, PBP2_P4in1 = 0x23, PBP2_P5in1 = 0x24, PBP2_PCIP =
            0x25, PBP2_ADB = 0x26, PBP2_Haste = 0x27, PBP2_Torlato = 0x28,
            PBP3 = 0x30, PBP3_P2in1 = 0x31, PBP3_P3in1 = 0x32,
            PBP4 = 0x40, PBP4_P2in1 = 0x41, PBP4_P3in1 = 0x42, PBP4_P4in1 = 0x43, PBP4_PCIP = 0x44,
            PBP_DC_4K = 0x60, PBP_DC_4K_Top = 0x61, PBP_DC_4K_Bottom = 0x62,
            PXP_PBP_LR_SAP = 0x70, PXP_PBP_LR_SAP_EVEN = 0x71, PXP_PBP_LR_SAP_ODD = 0x72, PXP_PBP_LR_SAP_LR_50 =
            0x73, PXP_PBP_LR_SAP_LR_67 = 0x74, PXP_PBP_LR_SAP_LR_O = 0x75, PXP_PBP_LR_SAP_LR_O_CGK = 0x76,
            PXP_PBP_LR_SAP_LR_LR_O = 0x77, PXP_PBP_LR_SAP_PAP = 0x78, PXP_PBP_LR_SAP_PBP = 0x79,
            PXP_PBP_LR_SAP_PIP = 0x7A, PXP_PBP_LR_WAP = 0x7B, PXP_PBP_LR_WAP_LR_O = 0x7C, PXP_PBP_TB_SAP = 0x7D,
            PXP_PBP_TB_SAP_TB_67_0 = 0x7E, PXP_PBP_TB_SAP_TB_67_1 = 0x7F, PXP_PBP_TB_SAP_TB_LR_50 = 0x80,
            PXP_PBP_OVER = 0x81, PXP_PBP_PAR_PIP_EVEN = 0x82, PXP_PBP_PAR_PIP_ODD = 0x83, PXP_PBP_3N = 0x84,
            PXP_PBP_3_PIP_EVEN = 0x85, PXP_PBP_3_PIP_ODD = 0x86, PxP_PAP_LR = 0x87,
        }
    }
}
