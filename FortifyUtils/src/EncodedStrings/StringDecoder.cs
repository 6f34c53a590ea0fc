/*
 * Holds a table of UTF-8 text in masked form and hands out strings from it by fixed slot number,
 * decoding each slot only on its first request. The static constructor unmasks the whole byte
 * table once, before any member is used. After that, each public accessor looks in the cache array
 * and, on a miss, calls Decode with its own slot index, byte offset and byte count. Decode turns
 * that slice into a string and stores it, so later calls for the same slot return the stored
 * instance. Slots lie back to back in index order, and the Validator and Common classes read them
 * to build their character and path lists.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace EncodedStrings {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  internal class StringDecoder {
    /// <summary>
    /// The runtime runs this once, before the first access to any static member, so every accessor
    /// sees the table already unmasked and the cache already allocated.
    /// </summary>
    static StringDecoder() {
      // There is one cache slot for each accessor, StringEntry00 to StringEntry106, and the
      // accessor number doubles as the array index, so adding an accessor means enlarging this
      // array.
      DecodedStrings = new string[107];
      // Slices are read by the offset and count given in the accessors. Entries 00 to 07 fill the
      // first 381 bytes, the following entries take one or a few bytes each, and the last accessor
      // reads the byte at offset 508, so the table must reach at least 509 bytes.
      EncodedBytes = new byte[] {233,145,244,249,220,192,203,223,195,206,128,231,207,203,193,214,230,255,221,213,210,227,248,216,222,223,144,245,223,196,196,217,235,242,168,232,224,235,172,221,231,241,233,241,238,226,246,228,246,187,213,248,240,254,251,248,224,207,192,253,227,240,253,251,153,183,166,162,184,162,175,215,190,179,146,142,129,149,133,136,190,154,140,152,162,187,153,145,158,175,180,148,154,155,212,177,163,184,184,165,175,182,236,128,163,173,161,166,163,181,152,134,224,135,143,176,176,187,179,170,161,143,157,184,181,165,187,166,69,77,92,7,96,106,120,113,100,81,65,76,67,80,75,87,81,103,78,13,16,15,18,14,2,0,1,8,117,13,104,98,99,101,108,102,121,124,80,64,107,96,114,110,117,104,98,113,52,85,93,77,66,89,110,124,127,118,103,126,100,124,34,33,54,29,92,71,94,65,95,93,81,82,89,34,92,59,51,12,20,31,23,14,13,35,47,4,1,7,21,28,69,69,40,58,58,46,38,26,29,7,15,119,30,20,41,47,34,40,51,54,6,8,33,42,42,58,49,110,96,15,35,33,57,56,56,9,206,217,193,223,203,221,223,241,193,204,204,206,212,228,158,249,237,210,214,221,209,200,207,225,193,202,195,197,211,218,135,135,214,232,231,231,232,230,235,209,241,250,243,245,227,234,244,247,245,253,241,245,251,195,221,237,226,215,241,229,247,203,216,250,137,138,132,170,212,179,188,159,141,132,146,128,139,199,162,140,150,158,139,165,186,154,144,145,174,183,149,157,154,215,176,156,185,187,164,168,183,239,173,163,166,227,144,164,180,174,180,173,191,169,185,181,254,146,189,179,179,180,181,163,138,148,251,137,16,119,75,19,89,70,66,73,77,84,83,81,84,72,67,87,91,86,24,95,87,83,89,78,28,29,108,109,106,107,104,105,36,37,39,38,33,32,35,34,67,65,68,68,64,64,76,76,80,80,84,84,80,80,76,76,64,64,68,68,64,64,76,76,48,10,10,10,10,10,10,10,10,10,10,10,10,10,10,10,10,10,10,10,10,10,10,10,10,10,10,65,71,69,71,65,127,125,127,113,119,97,118,96,29,99,59,60,6,102,103,99,126,126,6,113,119,33,119,96,9,14,107,49,113};
      // Each byte is XORed with its own position and with 170, and the int result is cast to byte,
      // so only the low eight bits of the position count and the mask repeats every 256 positions.
      // At position 300 the combined value is 300 ^ 170 = 390, and after the cast only 134 is
      // applied, the same as at position 44. XOR undoes itself, so this loop must run exactly
      // once.
      for (int index = 0; index < EncodedBytes.Length; index++) EncodedBytes[index] = (byte)(EncodedBytes[index] ^ index ^ 170);
    }

    /// <summary>
    /// Decodes count bytes starting at offset as UTF-8 and stores the result in slot index, so the
    /// next accessor call for that slot returns without decoding. A zero count gives an empty
    /// string, which is non-null and so is cached as well.
    /// </summary>
    private static string Decode(int index, int offset, int count) {
      // Offset and count are not checked here. A slice past the end of the table makes GetString
      // throw ArgumentOutOfRangeException, and nothing is cached for that slot.
      string value = Encoding.UTF8.GetString(EncodedBytes, offset, count);
      // Two threads asking for the same slot at once may both decode it and both write here. Each
      // writes an equal string, and one of the two instances ends up cached.
      DecodedStrings[index] = value;
      return value;
    }

    /// <summary>
    /// Every accessor follows this pattern: it returns the cached string when the slot is non-null,
    /// and otherwise decodes its fixed slice. Entry 00 reads bytes 0 to 69, and entry 01 starts at
    /// 70, where this one ends.
    /// </summary>
    public static string StringEntry00() { return DecodedStrings[0] ?? Decode(0, 0, 70); }
    public static string StringEntry01() { return DecodedStrings[1] ?? Decode(1, 70, 41); }
    public static string StringEntry02() { return DecodedStrings[2] ?? Decode(2, 111, 45); }
    public static string StringEntry03() { return DecodedStrings[3] ?? Decode(3, 156, 47); }
    public static string StringEntry04() { return DecodedStrings[4] ?? Decode(4, 203, 27); }
    public static string StringEntry05() { return DecodedStrings[5] ?? Decode(5, 230, 39); }
    public static string StringEntry06() { return DecodedStrings[6] ?? Decode(6, 269, 54); }
    public static string StringEntry07() { return DecodedStrings[7] ?? Decode(7, 323, 58); }
    /// <summary>
    /// Entries 08, 09 and 10 are single bytes at 381, 382 and 383. Common uses 08 as its only
    /// blocked path, Validator uses 09 and 10 as a search and replacement pair, and all three are
    /// also keys in Validator's character list.
    /// </summary>
    public static string StringEntry08() { return DecodedStrings[8] ?? Decode(8, 381, 1); }
    public static string StringEntry09() { return DecodedStrings[9] ?? Decode(9, 382, 1); }
    public static string StringEntry10() { return DecodedStrings[10] ?? Decode(10, 383, 1); }
    /// <summary>
    /// This slot has a count of zero and shares offset 384 with the next slot, which is where the
    /// two-byte slice of entry 12 begins.
    /// </summary>
    public static string StringEntry11() { return DecodedStrings[11] ?? Decode(11, 384, 0); }
    public static string StringEntry12() { return DecodedStrings[12] ?? Decode(12, 384, 2); }
    public static string StringEntry13() { return DecodedStrings[13] ?? Decode(13, 386, 2); }
    /// <summary>
    /// Entries 13 to 21 are short slices, from two to thirteen bytes, that
    /// Validator.SecurityPathFilter uses as patterns to strip from paths.
    /// </summary>
    public static string StringEntry14() { return DecodedStrings[14] ?? Decode(14, 388, 7); }
    public static string StringEntry15() { return DecodedStrings[15] ?? Decode(15, 395, 13); }
    public static string StringEntry16() { return DecodedStrings[16] ?? Decode(16, 408, 3); }
    public static string StringEntry17() { return DecodedStrings[17] ?? Decode(17, 411, 3); }
    public static string StringEntry18() { return DecodedStrings[18] ?? Decode(18, 414, 2); }
    public static string StringEntry19() { return DecodedStrings[19] ?? Decode(19, 416, 3); }
    public static string StringEntry20() { return DecodedStrings[20] ?? Decode(20, 419, 3); }
    public static string StringEntry21() { return DecodedStrings[21] ?? Decode(21, 422, 2); }
    /// <summary>
    /// From here to the last accessor, each entry reads one byte, at offsets 424 to 508 in turn,
    /// and Validator uses these as its one-character list.
    /// </summary>
    public static string StringEntry22() { return DecodedStrings[22] ?? Decode(22, 424, 1); }
    public static string StringEntry23() { return DecodedStrings[23] ?? Decode(23, 425, 1); }
    public static string StringEntry24() { return DecodedStrings[24] ?? Decode(24, 426, 1); }
    public static string StringEntry25() { return DecodedStrings[25] ?? Decode(25, 427, 1); }
    public static string StringEntry26() { return DecodedStrings[26] ?? Decode(26, 428, 1); }
    public static string StringEntry27() { return DecodedStrings[27] ?? Decode(27, 429, 1); }
    public static string StringEntry28() { return DecodedStrings[28] ?? Decode(28, 430, 1); }
    public static string StringEntry29() { return DecodedStrings[29] ?? Decode(29, 431, 1); }
    public static string StringEntry30() { return DecodedStrings[30] ?? Decode(30, 432, 1); }
    public static string StringEntry31() { return DecodedStrings[31] ?? Decode(31, 433, 1); }
    public static string StringEntry32() { return DecodedStrings[32] ?? Decode(32, 434, 1); }
    public static string StringEntry33() { return DecodedStrings[33] ?? Decode(33, 435, 1); }
    public static string StringEntry34() { return DecodedStrings[34] ?? Decode(34, 436, 1); }
    public static string StringEntry35() { return DecodedStrings[35] ?? Decode(35, 437, 1); }
    public static string StringEntry36() { return DecodedStrings[36] ?? Decode(36, 438, 1); }
    public static string StringEntry37() { return DecodedStrings[37] ?? Decode(37, 439, 1); }
    public static string StringEntry38() { return DecodedStrings[38] ?? Decode(38, 440, 1); }
    public static string StringEntry39() { return DecodedStrings[39] ?? Decode(39, 441, 1); }
    public static string StringEntry40() { return DecodedStrings[40] ?? Decode(40, 442, 1); }
    public static string StringEntry41() { return DecodedStrings[41] ?? Decode(41, 443, 1); }
    public static string StringEntry42() { return DecodedStrings[42] ?? Decode(42, 444, 1); }
    public static string StringEntry43() { return DecodedStrings[43] ?? Decode(43, 445, 1); }
    public static string StringEntry44() { return DecodedStrings[44] ?? Decode(44, 446, 1); }
    public static string StringEntry45() { return DecodedStrings[45] ?? Decode(45, 447, 1); }
    public static string StringEntry46() { return DecodedStrings[46] ?? Decode(46, 448, 1); }
    public static string StringEntry47() { return DecodedStrings[47] ?? Decode(47, 449, 1); }
    public static string StringEntry48() { return DecodedStrings[48] ?? Decode(48, 450, 1); }
    public static string StringEntry49() { return DecodedStrings[49] ?? Decode(49, 451, 1); }
    public static string StringEntry50() { return DecodedStrings[50] ?? Decode(50, 452, 1); }
    public static string StringEntry51() { return DecodedStrings[51] ?? Decode(51, 453, 1); }
    public static string StringEntry52() { return DecodedStrings[52] ?? Decode(52, 454, 1); }
    public static string StringEntry53() { return DecodedStrings[53] ?? Decode(53, 455, 1); }
    public static string StringEntry54() { return DecodedStrings[54] ?? Decode(54, 456, 1); }
    public static string StringEntry55() { return DecodedStrings[55] ?? Decode(55, 457, 1); }
    public static string StringEntry56() { return DecodedStrings[56] ?? Decode(56, 458, 1); }
    public static string StringEntry57() { return DecodedStrings[57] ?? Decode(57, 459, 1); }
    public static string StringEntry58() { return DecodedStrings[58] ?? Decode(58, 460, 1); }
    public static string StringEntry59() { return DecodedStrings[59] ?? Decode(59, 461, 1); }
    public static string StringEntry60() { return DecodedStrings[60] ?? Decode(60, 462, 1); }
    public static string StringEntry61() { return DecodedStrings[61] ?? Decode(61, 463, 1); }
    public static string StringEntry62() { return DecodedStrings[62] ?? Decode(62, 464, 1); }
    public static string StringEntry63() { return DecodedStrings[63] ?? Decode(63, 465, 1); }
    public static string StringEntry64() { return DecodedStrings[64] ?? Decode(64, 466, 1); }
    public static string StringEntry65() { return DecodedStrings[65] ?? Decode(65, 467, 1); }
    public static string StringEntry66() { return DecodedStrings[66] ?? Decode(66, 468, 1); }
    public static string StringEntry67() { return DecodedStrings[67] ?? Decode(67, 469, 1); }
    public static string StringEntry68() { return DecodedStrings[68] ?? Decode(68, 470, 1); }
    public static string StringEntry69() { return DecodedStrings[69] ?? Decode(69, 471, 1); }
    public static string StringEntry70() { return DecodedStrings[70] ?? Decode(70, 472, 1); }
    public static string StringEntry71() { return DecodedStrings[71] ?? Decode(71, 473, 1); }
    public static string StringEntry72() { return DecodedStrings[72] ?? Decode(72, 474, 1); }
    public static string StringEntry73() { return DecodedStrings[73] ?? Decode(73, 475, 1); }
    public static string StringEntry74() { return DecodedStrings[74] ?? Decode(74, 476, 1); }
    public static string StringEntry75() { return DecodedStrings[75] ?? Decode(75, 477, 1); }
    public static string StringEntry76() { return DecodedStrings[76] ?? Decode(76, 478, 1); }
    public static string StringEntry77() { return DecodedStrings[77] ?? Decode(77, 479, 1); }
    public static string StringEntry78() { return DecodedStrings[78] ?? Decode(78, 480, 1); }
    public static string StringEntry79() { return DecodedStrings[79] ?? Decode(79, 481, 1); }
    public static string StringEntry80() { return DecodedStrings[80] ?? Decode(80, 482, 1); }
    public static string StringEntry81() { return DecodedStrings[81] ?? Decode(81, 483, 1); }
    public static string StringEntry82() { return DecodedStrings[82] ?? Decode(82, 484, 1); }
    public static string StringEntry83() { return DecodedStrings[83] ?? Decode(83, 485, 1); }
    public static string StringEntry84() { return DecodedStrings[84] ?? Decode(84, 486, 1); }
    public static string StringEntry85() { return DecodedStrings[85] ?? Decode(85, 487, 1); }
    public static string StringEntry86() { return DecodedStrings[86] ?? Decode(86, 488, 1); }
    public static string StringEntry87() { return DecodedStrings[87] ?? Decode(87, 489, 1); }
    public static string StringEntry88() { return DecodedStrings[88] ?? Decode(88, 490, 1); }
    public static string StringEntry89() { return DecodedStrings[89] ?? Decode(89, 491, 1); }
    public static string StringEntry90() { return DecodedStrings[90] ?? Decode(90, 492, 1); }
    public static string StringEntry91() { return DecodedStrings[91] ?? Decode(91, 493, 1); }
    public static string StringEntry92() { return DecodedStrings[92] ?? Decode(92, 494, 1); }
    public static string StringEntry93() { return DecodedStrings[93] ?? Decode(93, 495, 1); }
    public static string StringEntry94() { return DecodedStrings[94] ?? Decode(94, 496, 1); }
    public static string StringEntry95() { return DecodedStrings[95] ?? Decode(95, 497, 1); }
    public static string StringEntry96() { return DecodedStrings[96] ?? Decode(96, 498, 1); }
    public static string StringEntry97() { return DecodedStrings[97] ?? Decode(97, 499, 1); }
    public static string StringEntry98() { return DecodedStrings[98] ?? Decode(98, 500, 1); }
    public static string StringEntry99() { return DecodedStrings[99] ?? Decode(99, 501, 1); }
    public static string StringEntry100() { return DecodedStrings[100] ?? Decode(100, 502, 1); }
    public static string StringEntry101() { return DecodedStrings[101] ?? Decode(101, 503, 1); }
    public static string StringEntry102() { return DecodedStrings[102] ?? Decode(102, 504, 1); }
    public static string StringEntry103() { return DecodedStrings[103] ?? Decode(103, 505, 1); }
    public static string StringEntry104() { return DecodedStrings[104] ?? Decode(104, 506, 1); }
    public static string StringEntry105() { return DecodedStrings[105] ?? Decode(105, 507, 1); }
    public static string StringEntry106() { return DecodedStrings[106] ?? Decode(106, 508, 1); }

    /// <summary>
    /// Holds the table in masked form at build time; the static constructor unmasks it in place.
    /// The field is internal and writable, so any code in the assembly that changes it alters what
    /// later first-time decodes return.
    /// </summary>
    internal static byte[] EncodedBytes;
    /// <summary>
    /// Caches decoded strings by slot number; a null entry means that slot has not been decoded
    /// yet.
    /// </summary>
    internal static string[] DecodedStrings;
  }
}
