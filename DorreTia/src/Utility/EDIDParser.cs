/*
 * Reads fields from a monitor EDID held as a hex string in which every byte takes two characters,
 * so byte n starts at character 2n. Uppercase input is expected, as getEDIDV2 produces it. Most
 * getters slice fixed positions of the 128-byte base block and parse them with
 * NumberStyles.HexNumber. The data-block readers walk the extension blocks at characters 256 and
 * 512. GetInputCapability combines the version, video-input and extension readers into one label.
 * The readonly lengths are the only instance fields, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using System.Text;

namespace DorreTia.Utility;

public class EDIDParser
{
    /// <summary>
    /// These lengths count hex characters, not bytes: the 16-character header is the 8-byte EDID
    /// header, and adding the lengths gives the character offset of each later field.
    /// </summary>
    private readonly string EDID_HEADER = "00FFFFFFFFFFFF00";
    private readonly string EDID_SerivceTag_HEADER = "000000FF00";
    private readonly int Manufacturer_ID_LEN = 4;
    private readonly int VENDOR_ID_LEN = 4;
    private readonly int SerialNum_LEN = 8;
    private readonly int ManufactureDate_LEN = 4;
    private readonly int EDIDVer_LEN = 4;
    private readonly int VideoInputDef_LEN = 2;
    private readonly int ScreenSize_LEN = 4;

    public string GetServiceTag(string edid)
    {
        // Service tag (ABC1234_01) is normally stored in an 8 bit ASCII coded
        // string in display descriptor section of the EDID. If it contains
        // ABC1234_01(exactly 10 chars with checksum '\n'), then we need extract
        // it and return it as service tag, otherwise, it return a default value.

        // Search EDID from 0x6C to 0xFF for prefix of 000000FF00
        int index = edid.IndexOf(EDID_SerivceTag_HEADER, StringComparison.Ordinal);
        // No descriptor prefix gives "". If fewer than 26 hex characters follow the prefix, the
        // Substring below throws ArgumentOutOfRangeException.
        if (index < 0)
            return "";

        // Data Offset Range [17 to 31] for the Service tag (ABC1234_01)
        // Service tag is 10 bytes long(ABC1234_01), we check bytes 5 to 14
        // incase the Service tag takes atmost 18(5+13) - (13 = 10(data) + 13(header:5 bytes + footer 0x0A) of the 26 bytes
        string ServiceTagStr = edid.Substring(index + EDID_SerivceTag_HEADER.Length, 26);

        // Convert service tag from hex to char
        List<byte> bytes = [];
        byte[] byteArr;
        string ret;

        // Reads at most 13 bytes (26 characters) and stops at the first 0A line feed, so a shorter
        // tag ends early.
        for (int i = 0; i < 13; i++)
        {
            string hex = ServiceTagStr.Substring(2 * i, 2);

            // Found end of Service tag (LF: 0x0A)
            if (hex == "0A")
            {
                break;
            }

            int n = int.Parse(hex, NumberStyles.HexNumber);
            // GetBytes on an int yields four bytes, so three zero bytes come with each character.
            // They decode to NUL characters, which the filter below drops.
            byte[] b = BitConverter.GetBytes(n);
            bytes.AddRange(b);
        }

        byteArr = bytes.ToArray();

        ret = "";
        string decoded = Encoding.ASCII.GetString(byteArr);
        for (int i = 0; i < decoded.Length; i++)
        {
            char tmp = decoded[i];

            // remove non-alphanumeric char
            if (Convert.ToInt32(tmp) >= 0x30)
                ret += tmp;
        }

        return ret;
    }

    public string GetSerialNumber(string edid)
    {
        // |OFFSET|NO.OF BYTES |    DESCRIPTION      |
        // |  12  |      4     |         SERIAL NUMBER         |
        // |  13  |      1     | Serial Number.BYTE[12](LSB)   |
        // |  14  |      1     | Serial Number.BYTE[13]        |
        // |  15  |      1     | Serial Number.BYTE[14]        |
        // |  16  |      1     | Serial Number.BYTE[15](MSB)   |
        string tmpStr = edid.Substring(24, 8);
        int val = 0;

        // Character 24 is byte 12. The four bytes are combined least significant first, so
        // "01020304" gives 0x04030201 = 67305985.
        for (int i = 0; i < 4; i++)
        {
            int tmp = int.Parse(tmpStr.Substring(2 * i, 2), NumberStyles.HexNumber);
            val |= (tmp << (i * 8));
        }

        return val.ToString();
    }

    public int[] GetManufacturedDate(string edid)
    {
        int[] ret = new int[2];

        // The offset 16+4+4+8 = 32 characters is byte 16, the week, followed by the year counted
        // from 1990. For example, "0C1E" gives week 12 and 30 + 1990 = 2020.
        string tmpStr = edid.Substring((EDID_HEADER.Length + Manufacturer_ID_LEN + VENDOR_ID_LEN + SerialNum_LEN), ManufactureDate_LEN);
        int mWeek = 0;
        int mYear = 0;

        mWeek = int.Parse(tmpStr.Substring(0, 2), NumberStyles.HexNumber);
        ret[0] = mWeek;

        mYear = int.Parse(tmpStr.Substring(2, 2), NumberStyles.HexNumber);
        mYear += 1990;
        ret[1] = mYear;

        return ret;
    }

    public string GetVideoInputDefinition(string edid)
    {
        // Returns the two characters of byte 20 (characters 40-41), or "" for a null string or one
        // shorter than 43 characters.
        string video = "";

        if ((edid != null) && (edid.Length >= 43))
        {
            video = edid.Substring(40, 2);
        }

        return video;
    }

    public string GetColorBitDepth(string edid)
    {
        string ret = "";
        string Input = GetVideoInputDefinition(edid);
        // An empty input makes int.Parse throw FormatException. The high nibble selects the depth:
        // A5 gives 0xA and "8". Nibbles outside 9 to E leave "".
        int i = int.Parse(Input, NumberStyles.HexNumber);

        switch (i >> 4)
        {
            case 0x9:
                ret = "6";
                break;

            case 0xa:
                ret = "8";
                break;

            case 0xb:
                ret = "10";
                break;

            case 0xc:
                ret = "12";
                break;

            case 0xd:
                ret = "14";
                break;

            case 0xe:
                ret = "16";
                break;
        }

        return ret;
    }

    public string GetStandardSupported(string edid)
    {
        string ret = "";
        string Input = GetVideoInputDefinition(edid);
        // Uses the low nibble of the same byte: A5 gives 5 and "DisplayPort". Any other value
        // returns "".
        int i = int.Parse(Input, NumberStyles.HexNumber);

        switch (i & 0xf)
        {
            case 0x1:
                ret = "DVI";
                break;

            case 0x2:
                ret = "HDMI-a";
                break;

            case 0x3:
                ret = "HDMI-b";
                break;

            case 0x4:
                ret = "MDDI";
                break;

            case 0x5:
                ret = "DisplayPort";
                break;
        }

        return ret;
    }

    public int GetEdidMainVersion(string edid)
    {

        // Byte 18 (characters 36-37) is the major version and byte 19 the minor, so a 1.4 EDID
        // gives 1 and 4.
        return int.Parse(edid.Substring(36, 2), NumberStyles.HexNumber);
    }

    public int GetEdidSubVersion(string edid)
    {

        return int.Parse(edid.Substring(38, 2), NumberStyles.HexNumber);
    }

    public float GetScreenSize(string edid)
    {
        // The offset 16+4+4+8+4+4+2 = 42 characters is byte 21. The two bytes are combined as a
        // diagonal and divided by 2.54, turning centimetres into inches: 60 and 34 give sqrt(4756)
        // ≈ 68.96, and 68.96 / 2.54 ≈ 27.2.
        string tmpStr = edid.Substring((EDID_HEADER.Length + Manufacturer_ID_LEN + VENDOR_ID_LEN + SerialNum_LEN + ManufactureDate_LEN + EDIDVer_LEN + VideoInputDef_LEN), ScreenSize_LEN);
        int height = 0;
        int width = 0;
        double val = 0;

        height = int.Parse(tmpStr.Substring(0, 2), NumberStyles.HexNumber);
        width = int.Parse(tmpStr.Substring(2, 2), NumberStyles.HexNumber);

        val = Math.Sqrt((height * height) + (width * width)) / 2.54;

        return (float)val;
    }

    public int GetBlockCount(string edid)
    {
        int ret = 0;

        if(!string.IsNullOrEmpty(edid))
        {
            // 256 hex characters make one 128-byte block, so a 512-character string counts as 2.
            ret = edid.Length / 256;
        }

        return ret;
    }

    /// <summary>
    /// Covers everything from character 256 to the end of the string. It skips the 8-character
    /// (4-byte) header and reads consecutive data blocks until a zero tag, the end of the string or
    /// an exception. A failure is logged at Debug level, and the blocks found so far are returned.
    /// </summary>
    public List<DataBlock> GetAllDataBlocksFromBlock2(string edid)
    {
        List<DataBlock> result = new();
        try
        {
            if (edid == null || edid.Length <= 256) return result;
            var block2 = edid.Substring(256);
            var headerData = block2.Substring(0, 8);
            var blockData = block2.Substring(8);
            string target = blockData;
            DataBlock db = null;
            do
            {
                db = null;
                // A block's header byte holds the tag in its top three bits and the payload length
                // in its low five. The first hex character shifted right by one gives the tag; its
                // low bit plus the second character give the length. Adding one counts the header
                // byte, and doubling turns bytes into characters: "67" gives tag 3 and (7 + 1) × 2
                // = 16 characters.
                int tag = HexString2Int(target.Substring(0, 1)) >> 1;
                int length = ((HexString2Int(target.Substring(0, 1)) & 1) << 4);
                length |= HexString2Int(target.Substring(1, 1));
                length++;
                length <<= 1;
                string data = target.Substring(0, length);
                // A zero tag, as with 00 padding, is not added and ends the loop.
                if (tag != 0 && length != 0)
                {
                    db = new DataBlock();
                    db.TagCode = tag;
                    db.length = length;
                    db.data = data;
                    result.Add(db);
                }
                target = target.Substring(length);
            } while (db != null && db.length > 0 && target.Length>0);
        }
        catch (Exception ex)
        {
            Logger.LogLine(LogLevel.Debug, $"{GetType().Name} GetAllDataBlocksFromBlock2 exception, e = {ex.ToString()}");
        }
        return result;
    }

    public List<DataBlock> GetAllDataBlocksFromBlock3(string edid)
    {
        List<DataBlock> result = new();
        try
        {
            if (edid == null || edid.Length <= 512)
                return result;
            // Takes exactly characters 512-767, then decodes blocks as the block-2 reader does. A
            // string shorter than 768 characters throws here, is logged, and yields an empty list.
            string Block3 = edid.Substring(256 + 256, 256);
            string headerData = Block3.Substring(0, 8);
            string blockData = Block3[8..];
            string target = blockData;
            DataBlock db = null;
            do
            {
                db = null;
                int tag = HexString2Int(target.Substring(0, 1)) >> 1;
                int length = ((HexString2Int(target.Substring(0, 1)) & 1) << 4);
                length |= HexString2Int(target.Substring(1, 1));
                length++;
                length <<= 1;
                var data = target.Substring(0, length);
                if (tag != 0 && length != 0)
                {
                    db = new DataBlock()
                    {
                        TagCode = tag,
                        length = length,
                        data = data,
                    };
                    result.Add(db);
                }
                target = target.Substring(length);
            } while (db != null && db.length > 0 && target.Length > 0);
        }
        catch (Exception ex)
        {
            Logger.LogLine(LogLevel.Debug, $"{GetType().Name} GetAllDataBlocksFromBlock3 exception, e = {ex.ToString()}");
        }
        return result;
    }

    /// <summary>
    /// Decodes headers as the block readers do and returns the hex of the first block whose tag
    /// matches, recursing past each block that does not. With no match, recursion runs until a
    /// Substring call throws.
    /// </summary>
    private string recursiveFindDataBlock(int tag, string blockData)
    {
        string result = "";
        uint Ctag = this.HexString2Uint(blockData.Substring(0, 1)) >> 1;
        int length = ((this.HexString2Int(blockData.Substring(0, 1)) & 1) << 4);
        length |= this.HexString2Int(blockData.Substring(1, 1));
        length++;
        if (Ctag == tag)
        {
            result = blockData.Substring(0, length << 1);
        }
        else
        {
            result = recursiveFindDataBlock(tag, blockData.Substring(length << 1));
        }

        return result;
    }

    
    /// <summary>
    /// For EDID 1.4 the result is the interface and depth from byte 20, e.g. "DisplayPort 8 Bits".
    /// For 1.3 the block-2 data blocks are searched. Other versions or exceptions give "".
    /// </summary>
    public string GetInputCapability(string edid)
    {
        string ret = "";
        try
        {
            int mainVer = GetEdidMainVersion(edid);
            int subVer = GetEdidSubVersion(edid);

            if (mainVer == 1)
            {
                switch (subVer)
                {
                    case 0x4:
                        string dis = this.GetStandardSupported(edid);
                        string depth = this.GetColorBitDepth(edid);
                        ret = $"{dis} {depth} Bits";
                        break;

                    case 0x3:
                        // 0x100 characters is one full block, so this branch needs at least part
                        // of an extension block.
                        if (edid.Length > 0x100)
                        {
                            var db = GetAllDataBlocksFromBlock2(edid);
                            foreach (DataBlock data in db)
                            {
                                // A block containing D85DC4 decides the result and stops the scan.
                                // It uses hex character 14, the upper nibble of the block's eighth
                                // byte: nonzero means HDMI 2.1. A 030C00 block only sets HDMI 1.4,
                                // which a later D85DC4 block overrides.
                                if (data.data.Contains("D85DC4"))
                                {
                                    var maxTmdsCharacterRate = HexString2Int(data.data.Substring(14, 1));
                                    ret = (maxTmdsCharacterRate != 0) ? "HDMI 2.1" : "HDMI 2.0";
                                    break;
                                }
                                else if (data.data.Contains("030C00"))
                                {
                                    ret = "HDMI 1.4";
                                }
                            }
                        }
                        break;
                }

            }
        }
        catch (Exception ex)
        {
            Logger.LogLine(LogLevel.Debug, ex.ToString());
        }
        return ret;
    }

    public int HexString2Int(string s)
    {
        return int.Parse(s, NumberStyles.HexNumber);
    }

    public uint HexString2Uint(string s)
    {
        return uint.Parse(s, NumberStyles.HexNumber);
    }

    /// <summary>
    /// Returns "" unless the display-config path is found and a WMI monitor instance is accepted.
    /// Any exception is logged and also gives "".
    /// </summary>
    public string getEDIDV2(Monitor.MonitorInfo info)
    {
        string EDIDString = "";
        try
        {
            string MVID = info.MVID;
            DisplayConfigStructure.DisplayConfigPathInfo path = default(DisplayConfigStructure.DisplayConfigPathInfo);
            if (MISCLibrary.getDisplayConfigPathInfo(info, ref path))
            {
                // Queries WmiMonitorDescriptorMethods in the local machine's root\wmi namespace.
                // Only instances whose object path contains the monitor's MVID are read.
                ManagementClass mc = new ManagementClass(string.Format(@"\\{0}\root\wmi:WmiMonitorDescriptorMethods", Environment.MachineName));
                ManagementObjectCollection moc = mc?.GetInstances();
                if (moc != null)
                {
                    Logger.LogLine(LogLevel.Official, $"{this.GetType().Name} {System.Reflection.MethodInfo.GetCurrentMethod().Name}, mc.Count={moc.Count}");
                    foreach (ManagementObject mo in moc)
                    {
                        string ObjectPath = mo.Path.Path;
                        if (ObjectPath.Contains(MVID, StringComparison.OrdinalIgnoreCase))
                        {
                            string EDID = "";
                            // Requests block IDs 0 to 255 and appends each as uppercase hex
                            // without dashes. The first failing call ends the read, so the string
                            // holds only the blocks fetched before it.
                            for (int i = 0; i <= 255; i++)
                            {
                                ManagementBaseObject inParams = mo.GetMethodParameters("WmiGetMonitorRawEEdidV1Block");
                                inParams["BlockId"] = i;
                                ManagementBaseObject result = null;
                                try
                                {
                                    result = mo.InvokeMethod("WmiGetMonitorRawEEdidV1Block", inParams, null);
                                    var rawEdid = (byte[])result["BlockContent"];
                                    var hex = BitConverter.ToString(rawEdid).Replace("-", string.Empty);
                                    EDID += hex;
                                }
                                catch
                                {
                                    break;
                                }
                            }
                            // The instance is accepted if its decoded service tag matches
                            // info.ServiceTag ignoring case, or its path contains "UID" plus the
                            // target id. Otherwise the next instance is tried.
                            string ServiceTag = new EDIDParser().GetServiceTag(EDID);
                            if(ServiceTag.Equals(info.ServiceTag, StringComparison.OrdinalIgnoreCase) ||
                                ObjectPath.Contains("UID"+ path.targetInfo.id.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                Logger.LogLine(LogLevel.Official, $"{this.GetType().Name} {System.Reflection.MethodInfo.GetCurrentMethod().Name}, edid={EDID}");
                                EDIDString = EDID;
                                break;
                            }
                            
                        }
                    }
                }
            }

        }
        catch(Exception ex)
        {
            Logger.LogLine(LogLevel.Official, $"{this.GetType().Name} {System.Reflection.MethodInfo.GetCurrentMethod().Name} exception, e = {ex.Message}");
        }
        return EDIDString;
    }
}

/// <summary>
/// length counts hex characters including the header byte, and data holds exactly those characters,
/// starting with the header.
/// </summary>
public class DataBlock
{
    public int TagCode;
    public int length;
    public string data;
}

public static class Extensions
{
    /// <summary>
    /// Compares ignoring case with the invariant culture. A null sSelf throws inside the try, so
    /// the method returns false.
    /// </summary>
    public static bool IsEquals(this string sSelf, string sIn)
    {
        bool ret = false;
        try
        {
            ret = sSelf.Equals(sIn, StringComparison.InvariantCultureIgnoreCase);
        }
        catch { }
        return ret;
    }

    /// <summary>
    /// Returns true as soon as width, height or refresh rate falls outside its allowed range.
    /// </summary>
    public static bool IsAnyIllegal(this Monitor.DEVMODE d)
    {
        if (d.dmPelsWidth <= 0 || d.dmPelsWidth > 0xFFFF)    // 没必要大于2000了，规定65535之内的合法分辨率
            return true;
        if (d.dmPelsHeight <= 0 || d.dmPelsHeight > 0xFFFF)
            return true;
        if (d.dmDisplayFrequency <= 0 || d.dmDisplayFrequency > 2000)    // 一般刷新率没有超过2000的
            return true;

        return false;
    }
}
