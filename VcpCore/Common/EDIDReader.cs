using System;
using System.Collections.Generic;
using System.Text;

namespace VcpCore.Common
{
    /// <summary>
    /// Reads the fields of a 128-byte EDID base block (VESA E-EDID 1.3/1.4 layout).
    /// </summary>
    public static class EDIDReader
    {
        public static class Vendor_Product_Identification
        {
            /// <summary>
            /// The three-letter manufacturer ID of bytes 8-9, five bits a letter.
            /// </summary>
            public static string Manufacturer_Name(byte[] edid)
            {
                int id = (edid[8] << 8) | edid[9];
                return new string(new[] { (char)('A' - 1 + ((id >> 10) & 0x1F)), (char)('A' - 1 + ((id >> 5) & 0x1F)), (char)('A' - 1 + (id & 0x1F)) });
            }

            /// <summary>
            /// The product code of bytes 10-11 (little endian) as hex.
            /// </summary>
            public static string Product_Id(byte[] edid) => (edid[10] | (edid[11] << 8)).ToString("X");

            public static uint Serial_Number(byte[] edid) => BitConverter.ToUInt32(edid, 12);

            public static int Week(byte[] edid) => edid[16];

            public static int Year(byte[] edid) => 1990 + edid[17];
        }

        public static class Display_Parameters
        {
            /// <summary>
            /// Byte 21: the horizontal image size in centimetres, given here in millimetres.
            /// </summary>
            public static int Max_Horizontal_Image_Size(byte[] edid) => edid[21] * 10;

            public static int Max_Vertical_Image_Size(byte[] edid) => edid[22] * 10;

            /// <summary>
            /// The diagonal in inches, rounded to one decimal.
            /// </summary>
            public static double Max_Display_Size(byte[] edid) => Math.Round(Math.Sqrt(edid[21] * edid[21] + edid[22] * edid[22]) / 2.54, 1);
        }

        public static class Preferred_Detailed_Timing
        {
            /// <summary>
            /// Width and height in pixels and the refresh rate in Hz of the first detailed timing descriptor (bytes 54-71).
            /// </summary>
            public static (int, int, int) GetResolutionAndRefreshRate(byte[] edid)
            {
                int pixelClock = (edid[54] | (edid[55] << 8)) * 10000;
                int hActive = edid[56] | ((edid[58] & 0xF0) << 4);
                int hBlank = edid[57] | ((edid[58] & 0x0F) << 8);
                int vActive = edid[59] | ((edid[61] & 0xF0) << 4);
                int vBlank = edid[60] | ((edid[61] & 0x0F) << 8);
                int total = (hActive + hBlank) * (vActive + vBlank);
                int refresh = total == 0 ? 0 : (int)Math.Round((double)pixelClock / total);
                return (hActive, vActive, refresh);
            }

            public static string Active_Ratio(byte[] edid)
            {
                var (width, height, _) = GetResolutionAndRefreshRate(edid);
                if (width == 0 || height == 0)
                {
                    return "N/A";
                }
                int a = width, b = height;
                while (b != 0)
                {
                    (a, b) = (b, a % b);
                }
                return $"{width / a}:{height / a}";
            }
        }

        /// <summary>
        /// The text of the display descriptor with the given tag (0xFF serial, 0xFC name), or empty.
        /// </summary>
        public static string Descriptor_Text(byte[] edid, byte tag)
        {
            for (int offset = 54; offset <= 108; offset += 18)
            {
                if (edid[offset] == 0 && edid[offset + 1] == 0 && edid[offset + 3] == tag)
                {
                    return Encoding.ASCII.GetString(edid, offset + 5, 13).Split('\n')[0].Trim();
                }
            }
            return string.Empty;
        }
    }

    public static class CommonFun
    {
        public static EDID getEDID(byte[] edid)
        {
            return new EDID
            {
                Edid = Convert.ToHexString(edid, 0, Math.Min(edid.Length, 128)),
                ManufacturerID = EDIDReader.Vendor_Product_Identification.Manufacturer_Name(edid),
                ModelName = EDIDReader.Descriptor_Text(edid, 0xFC),
                ServiceTag = EDIDReader.Descriptor_Text(edid, 0xFF),
                SerialNumber = EDIDReader.Vendor_Product_Identification.Serial_Number(edid).ToString(),
                Week = EDIDReader.Vendor_Product_Identification.Week(edid),
                Year = EDIDReader.Vendor_Product_Identification.Year(edid),
            };
        }
    }

    public static class VcpCodeList
    {
        /// <summary>
        /// The codes that the display manager writes by function.
        /// </summary>
        public static readonly Dictionary<string, byte> VCPctr = new Dictionary<string, byte>
        {
            { "Brightness", 0x10 },
            { "Contrast", 0x12 },
            { "Input Select", 0x60 },
            { "Gaming", 0xF4 },
        };

        /// <summary>
        /// MCCS display controller type (VCP 0xC8, low byte) to its maker.
        /// </summary>
        public static readonly Dictionary<uint, string> VCPC8 = new Dictionary<uint, string>
        {
            { 0x01, "Conexant" }, { 0x02, "Genesis Microchip" }, { 0x03, "Macronix" }, { 0x04, "IDT" },
            { 0x05, "Mstar" }, { 0x06, "Myson" }, { 0x07, "Phillips" }, { 0x08, "PixelWorks" },
            { 0x09, "RealTek" }, { 0x0A, "Sage" }, { 0x0B, "Silicon Image" }, { 0x0C, "SmartASIC" },
            { 0x0D, "STMicroelectronics" }, { 0x0E, "Topro" }, { 0x0F, "Trumpion" }, { 0x10, "Welltrend" },
            { 0x11, "Samsung" }, { 0x12, "Novatek" }, { 0x13, "STK" }, { 0xFF, "Not defined" },
        };
    }
}
