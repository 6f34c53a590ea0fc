/*
 * Validates and packs the integer values behind the VCP codes listed in GetVcpCodeValue. Several
 * codes pack more than one field into one integer. Each Divide or Get method is the inverse of its
 * Combine counterpart over the bits that counterpart keeps, so a value can be split, edited and
 * put back together. Validation checks membership in the Enums types, and the OrZero variants also
 * accept 0.
 */
using SoltarixJsonCommon;
using DorreTia;
using System;

namespace DdmCommon.VCP
{
    public static class VcpHelperMethods
    {
        public static bool ValidPipPbpMode(int mode)
        {
            // IsDefined compares the number with declared member values exactly, so combinations
            // of members are rejected.
            return Enum.IsDefined(typeof(Enums.PxPModeNames), mode);
        }

        public static bool ValidInputSource(int source)
        {
            return Enum.IsDefined(typeof(Enums.InputSelectName), source);
        }

        public static bool ValidPipPbpModeOrZero(int mode)
        {
            return (mode == 0 || ValidPipPbpMode(mode));
        }

        public static bool ValidInputSourceOrZero(int source)
        {
            return (source == 0 || ValidInputSource(source));
        }

        public static int PbpWindowCount(Enums.PxPModeNames mode)
        {
            switch(mode)
            {
                case Enums.PxPModeNames.PBP_2H:
                case Enums.PxPModeNames.PBP_2H_FILL:
                case Enums.PxPModeNames.PBP_2H_37:
                case Enums.PxPModeNames.PBP_2H_73:
                case Enums.PxPModeNames.PBP_2H_28:
                case Enums.PxPModeNames.PBP_2H_82:
                case Enums.PxPModeNames.PBP_2H_2575:
                case Enums.PxPModeNames.PBP_2H_7527:
                case Enums.PxPModeNames.PBP_2H_2674:
                case Enums.PxPModeNames.PBP_2H_7426:
                case Enums.PxPModeNames.PBP_2H_3367:
                case Enums.PxPModeNames.PBP_2H_6733:
                case Enums.PxPModeNames.PBP_2V:
                case Enums.PxPModeNames.PBP_2V_3367:
                    return 2;

                case Enums.PxPModeNames.PBP_3WIN_L1R2:
                case Enums.PxPModeNames.PBP_3WIN_L2R1:
                case Enums.PxPModeNames.PBP_3WIN_T1B2:
                case Enums.PxPModeNames.PBP_3WIN_3C:
                case Enums.PxPModeNames.PBP_3WIN_T2B1:
                case Enums.PxPModeNames.PBP_3WIN_3H_255025:
                case Enums.PxPModeNames.PBP_NEW_3WIN_L2R1:
                case Enums.PxPModeNames.PBP_NEW_3WIN_T2B1:
                    return 3;

                case Enums.PxPModeNames.PBP_4WIN_QR:
                case Enums.PxPModeNames.PBP_4WIN_4C:
                    return 4;            
            }

            // Every mode not listed above counts as one window.
            return 1;
        }

        /// <summary>
        /// The low byte is the main source and the next byte the second source; higher bits are
        /// discarded. Example: 0x1A0F gives (0x0F, 0x1A).
        /// </summary>
        public static (int, int) DivideInputSelect(int inputSelect)
        {
            int source_1 = (inputSelect >> 0) & 0xFF;
            int source_2 = (inputSelect >> 8) & 0xFF;
            return (source_1, source_2);
        }

        /// <summary>
        /// Holds three 5-bit fields, with the first source lowest. Example: 0x0C22 gives (2, 1, 3),
        /// and CombinePipPbpInput(2, 1, 3) rebuilds 0x0C22.
        /// </summary>
        public static (int, int, int) DividePipPbpInput(int pipPBPInput)
        {
            int source_1 = (pipPBPInput >> 0) & 0x1F;
            int source_2 = (pipPBPInput >> 5) & 0x1F;
            int source_3 = (pipPBPInput >> 10) & 0x1F;
            return (source_1, source_2, source_3);
        }

        public static int CombineInputSelect(int mainSource, int commandInputSource)
        {
            return ((commandInputSource & 0xFF) << 8) | (mainSource & 0xFF);
        }

        public static int CombinePipPbpInput(int source_1, int source_2, int source_3)
        {
            // Each source is masked to 5 bits, so values above 31 lose their high bits; 0x82, for
            // instance, would be stored as 0x02.
            return ((source_3 & 0x1F) << 10) | ((source_2 & 0x1F) << 5) | (source_1 & 0x1F);
        }

        /// <summary>
        /// Maps four source codes above 0x80 to values below 0x20, which fit the 5-bit PIP/PBP
        /// fields. Other values pass through unchanged, and only an actual change is logged.
        /// </summary>
        public static int ConvertSource(int source)
        {
            var ret = source;

            switch(source)
            {
                case 0x82:  ret = 0x19; break;  //USBB Type-C  -> Device_C
                case 0x83:  ret = 0x1A; break;  //USBC Type-C  -> Device_D
                case 0x84:  ret = 0x1D; break;  //USBD         -> Device_G
                case 0x85:  ret = 0x1E; break;  //USBE         -> Device_H
            }

            if(ret != source)
            Logger.LogLine(LogLevel.ERROR, $"[SKVM] ConvertSource: 0x{source:X} -> 0x{ret:X}");

            return ret;
        }

        public static bool ValidPbpPosition(int position)
        {
            return 0 <= position && position < 4;
        }

        /// <summary>
        /// A swap value has all four 0xF000 bits set, which CombineSwapPositions always adds.
        /// Example: CombineSwapPositions(1, 2) is 0xF012, and GetSwapPositions(0xF012) returns (1,
        /// 2).
        /// </summary>
        public static bool IsSwap(int value)
        {
            return (value & 0xF000) == 0xF000;
        }

        public static (int x, int y) GetSwapPositions(int value)
        {
            // x comes from bits 4-7 and y from bits 0-3, while bits 8-11 are ignored.
            return ((value & 0xF0) >> 4, (value & 0x0F));
        }

        public static int CombineSwapPositions(int x, int y)
        {
            var positions = ((x & 0x0F) << 4) | ((y & 0x0F));
            return 0xF000 | positions;
        }

        /// <summary>
        /// Tests bit 12 only. The on/off state itself is bit 6, which IsHybridPbp reads.
        /// </summary>
        public static bool IsHybridPbpSupported(int value)
        {
            return (value & 0x1000) == 0x1000;
        }

        public static bool IsHybridPbp(int value)
        {
            return (value & 0x0040) == 0x0040;
        }

        public static int CombineHybridPbp(int value, bool on)
        {
            // Only bit 6 changes, so other bits such as 0x1000 survive. Example: 0x1000 with
            // on=true gives 0x1040.
            var ret = (value & ~0x0040);    //clear
            if (on) ret |= 0x0040;
            return ret;
        }

        /// <summary>
        /// MultiMonitorSync is wrapped by HybridPbp. Codes not listed return null, and value
        /// defaults to 0.
        /// </summary>
        public static IVcpCodeValue? GetVcpCodeValue(Enums.VcpCode code, int value = 0)
        {
            switch (code)
            {
                case Enums.VcpCode.InputSelect:
                    return new InputSelect() { Value = value };
                case Enums.VcpCode.PIPPBPInput:
                    return new PipPbpInput() { Value = value };
                case Enums.VcpCode.PIPPBPMode:
                    return new PipPbpMode() { Value = value };
                case Enums.VcpCode.PIPPBPVideoSwap:
                    return new PipPbpVideoSwap() { Value = value };
                case Enums.VcpCode.MultiMonitorSync:
                    return new HybridPbp() { Value = value };
                default:
                    break;
            }
            return null;
        }
    }
}
