namespace DorreTia.Utility
{
    public static partial class InputSelectStructure
    {
        /// <summary>
        /// The PIP/PBP layouts by name; the values with a VCP 0xE9 counterpart keep that value.
        /// </summary>
        public enum PxPModeNames
        {
            PxPOFF = 0x00, OFF = 0x00,
            P2H_50_50_LMR_L = 0x100, P2H_25_75_LMR_L, P2H_75_25_LMR_L, P2H_1_0_LMR_L, P2H_0_1_LMR_L,
            P2H_50_50_LMR_R, P2H_75_25_LMR_R, P2H_25_75_LMR_R, P2H_12_88_LMR_R,
            P2H_50_50_LM_R, P2H_75_25_LM_R, P2H_25_75_LM_R,
            P2V_50_50, P2V_75_25,
            P3_3_3_3A, P3_3_3_3H, P3_3_3_6A, P3_3_3_6B, NEW_P3_3_3_6A,
            P3_L1C_R2R_50_50_25, P3_L2C_R1L_25_50_50, NEW_P3_L2C_R1L_40_20_40,
            P4_L2C_R1R_20_40_20_20, P4_L4R1_R2R3R4R_40_20_20_20,
        }
    }
}
