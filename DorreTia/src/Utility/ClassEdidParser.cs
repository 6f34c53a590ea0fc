namespace DorreTia.Utility
{
    /// <summary>
    /// Turns raw EDID bytes into the upper-case hex text that EDIDParser reads, and reads the
    /// product code from that text.
    /// </summary>
    public class ClassEdidParser
    {
        public string HexString { get; private set; } = "";

        public void Push(byte[] edid)
        {
            HexString = edid == null ? "" : Convert.ToHexString(edid);
        }

        /// <summary>
        /// The product code (EDID bytes 10 and 11, little-endian) as four hex digits, or "0".
        /// </summary>
        public string GetProductCode(string edid)
        {
            if (string.IsNullOrEmpty(edid) || edid.Length < 24)
                return "0";
            return edid.Substring(22, 2) + edid.Substring(20, 2);
        }
    }
}
