using System.Text;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// Reads the base block of an EDID (VESA E-EDID 1.3/1.4): the vendor and product header, the basic display parameters,
/// the feature support byte and the 18-byte descriptors (preferred timing, product name, serial text).
/// </summary>
public class EdidParser
{
    /// <summary>The three-letter PnP manufacturer id of the maker's own monitors.</summary>
    private const string TorritixManufacturerId = "TRX";

    private const int DescriptorsOffset = 54;
    private const int DescriptorLength = 18;
    private const byte SerialTextTag = 0xFF;
    private const byte ProductNameTag = 0xFC;

    public EdidParser(byte[] edid)
    {
        ArgumentNullException.ThrowIfNull(edid);
        if (edid.Length < 128 || edid[0] != 0x00 || edid[1] != 0xFF || edid[7] != 0x00)
        {
            throw new ArgumentException("Not an EDID base block.", nameof(edid));
        }

        ManufacturerId = DecodePnpId((ushort)((edid[8] << 8) | edid[9]));
        TorritixMonitor = ManufacturerId == TorritixManufacturerId;
        ManufactureWeek = edid[16];
        ManufactureYear = (uint)(edid[17] + 1990);
        ManufacturedWeekYear = $"{ManufactureWeek}/{ManufactureYear}";
        EdidVersion = new Version(edid[18], edid[19]);

        byte input = edid[20];
        IsDigital = (input & 0x80) != 0;
        if (IsDigital)
        {
            ColorBitDepthCode = (input >> 4) & 0x07;
            DviStandardSupportCode = input & 0x0F;
        }

        GammaValue = edid[23] == 0xFF ? 0 : (edid[23] + 100) / 100f;

        byte features = edid[24];
        IsStandbyModeSupported = (features & 0x80) != 0;
        IsSuspendModeSupported = (features & 0x40) != 0;
        IsActiveOffSupported = (features & 0x20) != 0;
        ColorEncodingFormatCode = (features >> 3) & 0x03;
        IsStandardSRgbColorSpace = (features & 0x04) != 0;
        IsPreferredTimingModeIncludesNativeInformation = (features & 0x02) != 0;
        IsDisplayContinuousFrequency = (features & 0x01) != 0;

        // The image size in centimetres, refined by the preferred timing's millimetres when it gives them.
        WidthInMillimeters = edid[21] * 10;
        HeightInMillimeters = edid[22] * 10;
        Serial = BitConverter.ToUInt32(edid, 12).ToString();

        for (int offset = DescriptorsOffset; offset + DescriptorLength <= 126; offset += DescriptorLength)
        {
            if (edid[offset] != 0 || edid[offset + 1] != 0)
            {
                // A detailed timing; the first one is the preferred mode.
                if (offset == DescriptorsOffset)
                {
                    int horizontal = edid[offset + 2] | ((edid[offset + 4] & 0xF0) << 4);
                    int vertical = edid[offset + 5] | ((edid[offset + 7] & 0xF0) << 4);
                    PreferredHorizontalVerticalPixels = $"{horizontal}x{vertical}";
                    int widthMm = edid[offset + 12] | ((edid[offset + 14] & 0xF0) << 4);
                    int heightMm = edid[offset + 13] | ((edid[offset + 14] & 0x0F) << 8);
                    if (widthMm > 0 && heightMm > 0)
                    {
                        WidthInMillimeters = widthMm;
                        HeightInMillimeters = heightMm;
                    }
                }

                continue;
            }

            byte tag = edid[offset + 3];
            if (tag == ProductNameTag)
            {
                ModelName = DescriptorText(edid, offset);
            }
            else if (tag == SerialTextTag)
            {
                Serial = DescriptorText(edid, offset);
                HasServiceTag = Serial.Length > 0;
            }
            else if (tag <= 0x0F)
            {
                // Manufacturer-specified descriptor.
                VendorData = Convert.ToHexString(edid, offset + 5, 13);
            }
        }

        DiagonalInInches = Math.Round(Math.Sqrt(WidthInMillimeters * WidthInMillimeters + HeightInMillimeters * HeightInMillimeters) / 25.4, 1);
    }

    public string ManufacturerId { get; }

    public bool TorritixMonitor { get; }

    public string ModelName { get; } = string.Empty;

    /// <summary>The serial text of the display serial descriptor, else the header's serial number.</summary>
    public string Serial { get; }

    public bool HasServiceTag { get; }

    public string VendorData { get; } = string.Empty;

    public int WidthInMillimeters { get; }

    public int HeightInMillimeters { get; }

    public double DiagonalInInches { get; }

    public uint ManufactureYear { get; }

    public uint ManufactureWeek { get; }

    public string ManufacturedWeekYear { get; }

    public string PreferredHorizontalVerticalPixels { get; } = string.Empty;

    public bool IsDigital { get; }

    public bool IsDisplayContinuousFrequency { get; }

    public bool IsPreferredTimingModeIncludesNativeInformation { get; }

    public bool IsStandardSRgbColorSpace { get; }

    public bool IsActiveOffSupported { get; }

    public bool IsSuspendModeSupported { get; }

    public bool IsStandbyModeSupported { get; }

    public Version EdidVersion { get; }

    public float GammaValue { get; }

    /// <summary>The digital interface standard (0 undefined, 1 DVI, 2 HDMI-a, 3 HDMI-b, 4 MDDI, 5 DisplayPort); null for analog input.</summary>
    public int? DviStandardSupportCode { get; }

    /// <summary>The color bit depth (0 undefined, 1 to 6 for 6 to 16 bits); null for analog input.</summary>
    public int? ColorBitDepthCode { get; }

    /// <summary>The display color type (analog) or the supported color encodings (digital), bits 4-3 of the feature byte.</summary>
    public int ColorEncodingFormatCode { get; }

    /// <summary>Decodes a PnP id: three letters of five bits each, 1 being 'A'.</summary>
    public static string DecodePnpId(ushort value) =>
        new string([(char)('A' - 1 + ((value >> 10) & 0x1F)), (char)('A' - 1 + ((value >> 5) & 0x1F)), (char)('A' - 1 + (value & 0x1F))]);

    private static string DescriptorText(byte[] edid, int offset)
    {
        var text = Encoding.ASCII.GetString(edid, offset + 5, 13);
        int end = text.IndexOf('\n');
        return (end >= 0 ? text[..end] : text).Trim();
    }
}
