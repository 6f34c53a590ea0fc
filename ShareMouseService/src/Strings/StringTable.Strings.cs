/*
 * Supplies 456 fixed strings, one per accessor from GetString0 to GetString455, out of a single
 * byte table that the static constructor unscrambles in place. It does this by XOR-ing each byte
 * with its own index and with 170. Each accessor owns one slot of CachedStrings and one fixed
 * slice of EncodedBytes. On the first call the slot is null, so Decode reads the slice as UTF-8,
 * stores the result and returns it; later calls return the stored string. The slices sit back to
 * back in slot order, so each offset must equal the previous offset plus the previous count. Both
 * arrays are shared by every accessor, and the static constructor completes before any accessor
 * runs.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Strings
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal class StringTable
    {
        /// <summary>
        /// Holds the scrambled table until the static constructor rewrites it in place; from then
        /// on it holds the UTF-8 bytes that Decode slices. Because the rewrite happens only once,
        /// the array must not be reloaded or run through the loop again, since a second pass of the
        /// same XOR would scramble it back.
        /// </summary>
        internal static byte[] EncodedBytes;

        /// <summary>
        /// One entry per accessor, indexed by the number in the accessor's name; null means the
        /// slice has not been decoded yet. The length set in the static constructor, 456, must
        /// cover the highest index, 455, so a new accessor also needs a larger array.
        /// </summary>
        internal static string[] CachedStrings;

        /// <summary>
        /// Turns the count bytes starting at offset into a string, stores it under index and
        /// returns it, so the caller's ?? check finds it next time. The count is a number of UTF-8
        /// bytes, not characters, so a slice with multi-byte sequences yields fewer characters than
        /// its count. An offset plus count beyond the array end makes GetString throw, and the slot
        /// then stays null.
        /// </summary>
        private static string Decode(int index, int offset, int count)
        {
            // Bytes that do not form valid UTF-8 are not rejected here; Encoding.UTF8 replaces
            // them with the replacement character.
            string value = Encoding.UTF8.GetString(EncodedBytes, offset, count);
            // Two threads reaching an empty slot at once both decode the same slice and both write
            // it, and the second write replaces an equal string, so callers see the same text
            // either way.
            CachedStrings[index] = value;
            return value;
        }

        /// <summary>
        /// Slot 0 reads bytes 0 to 23, 24 in all. If the slot is non-null, the stored string is
        /// returned without touching EncodedBytes; otherwise Decode fills it. Slot 1 begins at byte
        /// 24.
        /// </summary>
        public static string GetString0()
        {
            return CachedStrings[0] ?? Decode(0, 0, 24);
        }

        /// <summary>
        /// Bytes 24 to 43 (20 bytes); slot 2 begins at 44.
        /// </summary>
        public static string GetString1()
        {
            return CachedStrings[1] ?? Decode(1, 24, 20);
        }

        /// <summary>
        /// Bytes 44 to 47 (4 bytes); slot 3 begins at 48.
        /// </summary>
        public static string GetString2()
        {
            return CachedStrings[2] ?? Decode(2, 44, 4);
        }

        /// <summary>
        /// Bytes 48 to 120 (73 bytes); slot 4 begins at 121.
        /// </summary>
        public static string GetString3()
        {
            return CachedStrings[3] ?? Decode(3, 48, 73);
        }

        /// <summary>
        /// Bytes 121 to 131 (11 bytes); slot 5 begins at 132.
        /// </summary>
        public static string GetString4()
        {
            return CachedStrings[4] ?? Decode(4, 121, 11);
        }

        /// <summary>
        /// Bytes 132 to 138 (7 bytes); slot 6 begins at 139.
        /// </summary>
        public static string GetString5()
        {
            return CachedStrings[5] ?? Decode(5, 132, 7);
        }

        /// <summary>
        /// Bytes 139 to 166 (28 bytes); slot 7 begins at 167.
        /// </summary>
        public static string GetString6()
        {
            return CachedStrings[6] ?? Decode(6, 139, 28);
        }

        /// <summary>
        /// Bytes 167 to 193 (27 bytes); slot 8 begins at 194.
        /// </summary>
        public static string GetString7()
        {
            return CachedStrings[7] ?? Decode(7, 167, 27);
        }

        /// <summary>
        /// Bytes 194 to 201 (8 bytes); slot 9 begins at 202.
        /// </summary>
        public static string GetString8()
        {
            return CachedStrings[8] ?? Decode(8, 194, 8);
        }

        /// <summary>
        /// Bytes 202 to 226 (25 bytes); slot 10 begins at 227.
        /// </summary>
        public static string GetString9()
        {
            return CachedStrings[9] ?? Decode(9, 202, 25);
        }

        /// <summary>
        /// Bytes 227 to 256 (30 bytes); slot 11 begins at 257.
        /// </summary>
        public static string GetString10()
        {
            return CachedStrings[10] ?? Decode(10, 227, 30);
        }

        /// <summary>
        /// Bytes 257 to 261 (5 bytes); slot 12 begins at 262.
        /// </summary>
        public static string GetString11()
        {
            return CachedStrings[11] ?? Decode(11, 257, 5);
        }

        /// <summary>
        /// Bytes 262 to 281 (20 bytes); slot 13 begins at 282.
        /// </summary>
        public static string GetString12()
        {
            return CachedStrings[12] ?? Decode(12, 262, 20);
        }

        /// <summary>
        /// Bytes 282 to 295 (14 bytes); slot 14 begins at 296.
        /// </summary>
        public static string GetString13()
        {
            return CachedStrings[13] ?? Decode(13, 282, 14);
        }

        /// <summary>
        /// Bytes 296 to 328 (33 bytes); slot 15 begins at 329.
        /// </summary>
        public static string GetString14()
        {
            return CachedStrings[14] ?? Decode(14, 296, 33);
        }

        /// <summary>
        /// Bytes 329 to 333 (5 bytes); slot 16 begins at 334.
        /// </summary>
        public static string GetString15()
        {
            return CachedStrings[15] ?? Decode(15, 329, 5);
        }

        /// <summary>
        /// Bytes 334 to 353 (20 bytes); slot 17 begins at 354.
        /// </summary>
        public static string GetString16()
        {
            return CachedStrings[16] ?? Decode(16, 334, 20);
        }

        /// <summary>
        /// Bytes 354 to 388 (35 bytes); slot 18 begins at 389.
        /// </summary>
        public static string GetString17()
        {
            return CachedStrings[17] ?? Decode(17, 354, 35);
        }

        /// <summary>
        /// Bytes 389 to 391 (3 bytes); slot 19 begins at 392.
        /// </summary>
        public static string GetString18()
        {
            return CachedStrings[18] ?? Decode(18, 389, 3);
        }

        /// <summary>
        /// Bytes 392 to 418 (27 bytes); slot 20 begins at 419.
        /// </summary>
        public static string GetString19()
        {
            return CachedStrings[19] ?? Decode(19, 392, 27);
        }

        /// <summary>
        /// Bytes 419 to 480 (62 bytes); slot 21 begins at 481.
        /// </summary>
        public static string GetString20()
        {
            return CachedStrings[20] ?? Decode(20, 419, 62);
        }

        /// <summary>
        /// Bytes 481 to 494 (14 bytes); slot 22 begins at 495.
        /// </summary>
        public static string GetString21()
        {
            return CachedStrings[21] ?? Decode(21, 481, 14);
        }

        /// <summary>
        /// Bytes 495 to 524 (30 bytes); slot 23 begins at 525.
        /// </summary>
        public static string GetString22()
        {
            return CachedStrings[22] ?? Decode(22, 495, 30);
        }

        /// <summary>
        /// Bytes 525 to 566 (42 bytes); slot 24 begins at 567.
        /// </summary>
        public static string GetString23()
        {
            return CachedStrings[23] ?? Decode(23, 525, 42);
        }

        /// <summary>
        /// A count of 0 at offset 567 decodes to a zero-length string. That string is not null, so
        /// it is stored and returned from the cache on later calls. No byte is consumed, so slot 25
        /// starts at the same offset.
        /// </summary>
        public static string GetString24()
        {
            return CachedStrings[24] ?? Decode(24, 567, 0);
        }

        /// <summary>
        /// Single byte 567, shared as a start offset with the empty slot 24, so the result has at
        /// most one character; slot 26 begins at 568.
        /// </summary>
        public static string GetString25()
        {
            return CachedStrings[25] ?? Decode(25, 567, 1);
        }

        /// <summary>
        /// Bytes 568 to 572 (5 bytes); slot 27 begins at 573.
        /// </summary>
        public static string GetString26()
        {
            return CachedStrings[26] ?? Decode(26, 568, 5);
        }

        /// <summary>
        /// Bytes 573 to 604 (32 bytes); slot 28 begins at 605.
        /// </summary>
        public static string GetString27()
        {
            return CachedStrings[27] ?? Decode(27, 573, 32);
        }

        /// <summary>
        /// Bytes 605 to 629 (25 bytes); slot 29 begins at 630.
        /// </summary>
        public static string GetString28()
        {
            return CachedStrings[28] ?? Decode(28, 605, 25);
        }

        /// <summary>
        /// Bytes 630 to 661 (32 bytes); slot 30 begins at 662.
        /// </summary>
        public static string GetString29()
        {
            return CachedStrings[29] ?? Decode(29, 630, 32);
        }

        /// <summary>
        /// Bytes 662 to 682 (21 bytes); slot 31 begins at 683.
        /// </summary>
        public static string GetString30()
        {
            return CachedStrings[30] ?? Decode(30, 662, 21);
        }

        /// <summary>
        /// Bytes 683 to 697 (15 bytes); slot 32 begins at 698.
        /// </summary>
        public static string GetString31()
        {
            return CachedStrings[31] ?? Decode(31, 683, 15);
        }

        /// <summary>
        /// Bytes 698 to 707 (10 bytes); slot 33 begins at 708.
        /// </summary>
        public static string GetString32()
        {
            return CachedStrings[32] ?? Decode(32, 698, 10);
        }

        /// <summary>
        /// Bytes 708 to 711 (4 bytes); slot 34 begins at 712.
        /// </summary>
        public static string GetString33()
        {
            return CachedStrings[33] ?? Decode(33, 708, 4);
        }

        /// <summary>
        /// Bytes 712 to 719 (8 bytes); slot 35 begins at 720.
        /// </summary>
        public static string GetString34()
        {
            return CachedStrings[34] ?? Decode(34, 712, 8);
        }

        /// <summary>
        /// Bytes 720 to 763 (44 bytes); slot 36 begins at 764.
        /// </summary>
        public static string GetString35()
        {
            return CachedStrings[35] ?? Decode(35, 720, 44);
        }

        /// <summary>
        /// Bytes 764 to 797 (34 bytes); slot 37 begins at 798.
        /// </summary>
        public static string GetString36()
        {
            return CachedStrings[36] ?? Decode(36, 764, 34);
        }

        /// <summary>
        /// Bytes 798 to 820 (23 bytes); slot 38 begins at 821.
        /// </summary>
        public static string GetString37()
        {
            return CachedStrings[37] ?? Decode(37, 798, 23);
        }

        /// <summary>
        /// Bytes 821 to 850 (30 bytes); slot 39 begins at 851.
        /// </summary>
        public static string GetString38()
        {
            return CachedStrings[38] ?? Decode(38, 821, 30);
        }

        /// <summary>
        /// Bytes 851 and 852 (2 bytes); slot 40 begins at 853.
        /// </summary>
        public static string GetString39()
        {
            return CachedStrings[39] ?? Decode(39, 851, 2);
        }

        /// <summary>
        /// Bytes 853 to 888 (36 bytes); slot 41 begins at 889.
        /// </summary>
        public static string GetString40()
        {
            return CachedStrings[40] ?? Decode(40, 853, 36);
        }

        /// <summary>
        /// Bytes 889 to 892 (4 bytes); slot 42 begins at 893.
        /// </summary>
        public static string GetString41()
        {
            return CachedStrings[41] ?? Decode(41, 889, 4);
        }

        /// <summary>
        /// Bytes 893 to 921 (29 bytes); slot 43 begins at 922.
        /// </summary>
        public static string GetString42()
        {
            return CachedStrings[42] ?? Decode(42, 893, 29);
        }

        /// <summary>
        /// Single byte 922, so at most one character; slot 44 begins at 923.
        /// </summary>
        public static string GetString43()
        {
            return CachedStrings[43] ?? Decode(43, 922, 1);
        }

        /// <summary>
        /// Bytes 923 to 950 (28 bytes); slot 45 begins at 951.
        /// </summary>
        public static string GetString44()
        {
            return CachedStrings[44] ?? Decode(44, 923, 28);
        }

        /// <summary>
        /// Bytes 951 to 963 (13 bytes); slot 46 begins at 964.
        /// </summary>
        public static string GetString45()
        {
            return CachedStrings[45] ?? Decode(45, 951, 13);
        }

        /// <summary>
        /// Bytes 964 to 972 (9 bytes); slot 47 begins at 973.
        /// </summary>
        public static string GetString46()
        {
            return CachedStrings[46] ?? Decode(46, 964, 9);
        }

        /// <summary>
        /// Bytes 973 to 1015 (43 bytes); slot 48 begins at 1016.
        /// </summary>
        public static string GetString47()
        {
            return CachedStrings[47] ?? Decode(47, 973, 43);
        }

        /// <summary>
        /// Bytes 1016 to 1025 (10 bytes); slot 49 begins at 1026.
        /// </summary>
        public static string GetString48()
        {
            return CachedStrings[48] ?? Decode(48, 1016, 10);
        }

        /// <summary>
        /// Bytes 1026 to 1035 (10 bytes); slot 50 begins at 1036.
        /// </summary>
        public static string GetString49()
        {
            return CachedStrings[49] ?? Decode(49, 1026, 10);
        }

        /// <summary>
        /// Bytes 1036 to 1057 (22 bytes); slot 51 begins at 1058.
        /// </summary>
        public static string GetString50()
        {
            return CachedStrings[50] ?? Decode(50, 1036, 22);
        }

        /// <summary>
        /// Bytes 1058 to 1093 (36 bytes); slot 52 begins at 1094.
        /// </summary>
        public static string GetString51()
        {
            return CachedStrings[51] ?? Decode(51, 1058, 36);
        }

        /// <summary>
        /// Bytes 1094 to 1131 (38 bytes); slot 53 begins at 1132.
        /// </summary>
        public static string GetString52()
        {
            return CachedStrings[52] ?? Decode(52, 1094, 38);
        }

        /// <summary>
        /// Bytes 1132 to 1155 (24 bytes); slot 54 begins at 1156.
        /// </summary>
        public static string GetString53()
        {
            return CachedStrings[53] ?? Decode(53, 1132, 24);
        }

        /// <summary>
        /// Bytes 1156 to 1191 (36 bytes); slot 55 begins at 1192.
        /// </summary>
        public static string GetString54()
        {
            return CachedStrings[54] ?? Decode(54, 1156, 36);
        }

        /// <summary>
        /// Bytes 1192 to 1231 (40 bytes); slot 56 begins at 1232.
        /// </summary>
        public static string GetString55()
        {
            return CachedStrings[55] ?? Decode(55, 1192, 40);
        }

        /// <summary>
        /// Bytes 1232 to 1249 (18 bytes); slot 57 begins at 1250.
        /// </summary>
        public static string GetString56()
        {
            return CachedStrings[56] ?? Decode(56, 1232, 18);
        }

        /// <summary>
        /// Bytes 1250 to 1287 (38 bytes); slot 58 begins at 1288.
        /// </summary>
        public static string GetString57()
        {
            return CachedStrings[57] ?? Decode(57, 1250, 38);
        }

        /// <summary>
        /// Bytes 1288 to 1332 (45 bytes); slot 59 begins at 1333.
        /// </summary>
        public static string GetString58()
        {
            return CachedStrings[58] ?? Decode(58, 1288, 45);
        }

        /// <summary>
        /// Bytes 1333 to 1380 (48 bytes); slot 60 begins at 1381.
        /// </summary>
        public static string GetString59()
        {
            return CachedStrings[59] ?? Decode(59, 1333, 48);
        }

        /// <summary>
        /// Bytes 1381 to 1398 (18 bytes); slot 61 begins at 1399.
        /// </summary>
        public static string GetString60()
        {
            return CachedStrings[60] ?? Decode(60, 1381, 18);
        }

        /// <summary>
        /// Bytes 1399 to 1418 (20 bytes); slot 62 begins at 1419.
        /// </summary>
        public static string GetString61()
        {
            return CachedStrings[61] ?? Decode(61, 1399, 20);
        }

        /// <summary>
        /// Bytes 1419 to 1431 (13 bytes); slot 63 begins at 1432.
        /// </summary>
        public static string GetString62()
        {
            return CachedStrings[62] ?? Decode(62, 1419, 13);
        }

        /// <summary>
        /// Bytes 1432 to 1450 (19 bytes); slot 64 begins at 1451.
        /// </summary>
        public static string GetString63()
        {
            return CachedStrings[63] ?? Decode(63, 1432, 19);
        }

        /// <summary>
        /// Bytes 1451 to 1456 (6 bytes); slot 65 begins at 1457.
        /// </summary>
        public static string GetString64()
        {
            return CachedStrings[64] ?? Decode(64, 1451, 6);
        }

        /// <summary>
        /// Single byte 1457, so at most one character; slot 66 begins at 1458.
        /// </summary>
        public static string GetString65()
        {
            return CachedStrings[65] ?? Decode(65, 1457, 1);
        }

        /// <summary>
        /// Bytes 1458 to 1467 (10 bytes); slot 67 begins at 1468.
        /// </summary>
        public static string GetString66()
        {
            return CachedStrings[66] ?? Decode(66, 1458, 10);
        }

        /// <summary>
        /// Bytes 1468 to 1471 (4 bytes); slot 68 begins at 1472.
        /// </summary>
        public static string GetString67()
        {
            return CachedStrings[67] ?? Decode(67, 1468, 4);
        }

        /// <summary>
        /// Bytes 1472 to 1507 (36 bytes); slot 69 begins at 1508.
        /// </summary>
        public static string GetString68()
        {
            return CachedStrings[68] ?? Decode(68, 1472, 36);
        }

        /// <summary>
        /// Bytes 1508 to 1531 (24 bytes); slot 70 begins at 1532.
        /// </summary>
        public static string GetString69()
        {
            return CachedStrings[69] ?? Decode(69, 1508, 24);
        }

        /// <summary>
        /// Bytes 1532 to 1567 (36 bytes); slot 71 begins at 1568.
        /// </summary>
        public static string GetString70()
        {
            return CachedStrings[70] ?? Decode(70, 1532, 36);
        }

        /// <summary>
        /// Bytes 1568 to 1603 (36 bytes); slot 72 begins at 1604.
        /// </summary>
        public static string GetString71()
        {
            return CachedStrings[71] ?? Decode(71, 1568, 36);
        }

        /// <summary>
        /// Bytes 1604 to 1624 (21 bytes); slot 73 begins at 1625.
        /// </summary>
        public static string GetString72()
        {
            return CachedStrings[72] ?? Decode(72, 1604, 21);
        }

        /// <summary>
        /// Bytes 1625 to 1633 (9 bytes); slot 74 begins at 1634.
        /// </summary>
        public static string GetString73()
        {
            return CachedStrings[73] ?? Decode(73, 1625, 9);
        }

        /// <summary>
        /// Bytes 1634 to 1640 (7 bytes); slot 75 begins at 1641.
        /// </summary>
        public static string GetString74()
        {
            return CachedStrings[74] ?? Decode(74, 1634, 7);
        }

        /// <summary>
        /// Bytes 1641 to 1687 (47 bytes); slot 76 begins at 1688.
        /// </summary>
        public static string GetString75()
        {
            return CachedStrings[75] ?? Decode(75, 1641, 47);
        }

        /// <summary>
        /// Bytes 1688 to 1724 (37 bytes); slot 77 begins at 1725.
        /// </summary>
        public static string GetString76()
        {
            return CachedStrings[76] ?? Decode(76, 1688, 37);
        }

        /// <summary>
        /// Bytes 1725 to 1764 (40 bytes); slot 78 begins at 1765.
        /// </summary>
        public static string GetString77()
        {
            return CachedStrings[77] ?? Decode(77, 1725, 40);
        }

        /// <summary>
        /// Bytes 1765 to 1795 (31 bytes); slot 79 begins at 1796.
        /// </summary>
        public static string GetString78()
        {
            return CachedStrings[78] ?? Decode(78, 1765, 31);
        }

        /// <summary>
        /// Single byte 1796, so at most one character; slot 80 begins at 1797.
        /// </summary>
        public static string GetString79()
        {
            return CachedStrings[79] ?? Decode(79, 1796, 1);
        }

        /// <summary>
        /// Bytes 1797 to 1814 (18 bytes); slot 81 begins at 1815.
        /// </summary>
        public static string GetString80()
        {
            return CachedStrings[80] ?? Decode(80, 1797, 18);
        }

        /// <summary>
        /// Bytes 1815 to 1828 (14 bytes); slot 82 begins at 1829.
        /// </summary>
        public static string GetString81()
        {
            return CachedStrings[81] ?? Decode(81, 1815, 14);
        }

        /// <summary>
        /// Bytes 1829 to 1877 (49 bytes); slot 83 begins at 1878.
        /// </summary>
        public static string GetString82()
        {
            return CachedStrings[82] ?? Decode(82, 1829, 49);
        }

        /// <summary>
        /// Bytes 1878 to 1919 (42 bytes); slot 84 begins at 1920.
        /// </summary>
        public static string GetString83()
        {
            return CachedStrings[83] ?? Decode(83, 1878, 42);
        }

        /// <summary>
        /// Bytes 1920 to 1943 (24 bytes); slot 85 begins at 1944.
        /// </summary>
        public static string GetString84()
        {
            return CachedStrings[84] ?? Decode(84, 1920, 24);
        }

        /// <summary>
        /// Bytes 1944 to 1965 (22 bytes); slot 86 begins at 1966.
        /// </summary>
        public static string GetString85()
        {
            return CachedStrings[85] ?? Decode(85, 1944, 22);
        }

        /// <summary>
        /// Bytes 1966 to 1978 (13 bytes); slot 87 begins at 1979.
        /// </summary>
        public static string GetString86()
        {
            return CachedStrings[86] ?? Decode(86, 1966, 13);
        }

        /// <summary>
        /// Bytes 1979 to 1990 (12 bytes); slot 88 begins at 1991.
        /// </summary>
        public static string GetString87()
        {
            return CachedStrings[87] ?? Decode(87, 1979, 12);
        }

        /// <summary>
        /// Bytes 1991 to 2010 (20 bytes); slot 89 begins at 2011.
        /// </summary>
        public static string GetString88()
        {
            return CachedStrings[88] ?? Decode(88, 1991, 20);
        }

        /// <summary>
        /// Bytes 2011 to 2038 (28 bytes); slot 90 begins at 2039.
        /// </summary>
        public static string GetString89()
        {
            return CachedStrings[89] ?? Decode(89, 2011, 28);
        }

        /// <summary>
        /// Bytes 2039 to 2077 (39 bytes); slot 91 begins at 2078.
        /// </summary>
        public static string GetString90()
        {
            return CachedStrings[90] ?? Decode(90, 2039, 39);
        }

        /// <summary>
        /// Bytes 2078 to 2090 (13 bytes); slot 92 begins at 2091.
        /// </summary>
        public static string GetString91()
        {
            return CachedStrings[91] ?? Decode(91, 2078, 13);
        }

        /// <summary>
        /// Bytes 2091 to 2111 (21 bytes); slot 93 begins at 2112.
        /// </summary>
        public static string GetString92()
        {
            return CachedStrings[92] ?? Decode(92, 2091, 21);
        }

        /// <summary>
        /// Bytes 2112 to 2141 (30 bytes); slot 94 begins at 2142.
        /// </summary>
        public static string GetString93()
        {
            return CachedStrings[93] ?? Decode(93, 2112, 30);
        }

        /// <summary>
        /// Bytes 2142 to 2185 (44 bytes); slot 95 begins at 2186.
        /// </summary>
        public static string GetString94()
        {
            return CachedStrings[94] ?? Decode(94, 2142, 44);
        }

        /// <summary>
        /// Bytes 2186 to 2227 (42 bytes); slot 96 begins at 2228.
        /// </summary>
        public static string GetString95()
        {
            return CachedStrings[95] ?? Decode(95, 2186, 42);
        }

        /// <summary>
        /// Bytes 2228 to 2265 (38 bytes); slot 97 begins at 2266.
        /// </summary>
        public static string GetString96()
        {
            return CachedStrings[96] ?? Decode(96, 2228, 38);
        }

        /// <summary>
        /// Bytes 2266 to 2299 (34 bytes); slot 98 begins at 2300.
        /// </summary>
        public static string GetString97()
        {
            return CachedStrings[97] ?? Decode(97, 2266, 34);
        }

        /// <summary>
        /// Bytes 2300 to 2335 (36 bytes); slot 99 begins at 2336.
        /// </summary>
        public static string GetString98()
        {
            return CachedStrings[98] ?? Decode(98, 2300, 36);
        }

        /// <summary>
        /// Bytes 2336 to 2403 (68 bytes); slot 100 begins at 2404.
        /// </summary>
        public static string GetString99()
        {
            return CachedStrings[99] ?? Decode(99, 2336, 68);
        }

        /// <summary>
        /// Bytes 2404 to 2478 (75 bytes); slot 101 begins at 2479.
        /// </summary>
        public static string GetString100()
        {
            return CachedStrings[100] ?? Decode(100, 2404, 75);
        }

        /// <summary>
        /// Bytes 2479 to 2537 (59 bytes); slot 102 begins at 2538.
        /// </summary>
        public static string GetString101()
        {
            return CachedStrings[101] ?? Decode(101, 2479, 59);
        }

        /// <summary>
        /// Bytes 2538 to 2583 (46 bytes); slot 103 begins at 2584.
        /// </summary>
        public static string GetString102()
        {
            return CachedStrings[102] ?? Decode(102, 2538, 46);
        }

        /// <summary>
        /// Bytes 2584 to 2617 (34 bytes); slot 104 begins at 2618.
        /// </summary>
        public static string GetString103()
        {
            return CachedStrings[103] ?? Decode(103, 2584, 34);
        }

        /// <summary>
        /// Bytes 2618 to 2654 (37 bytes); slot 105 begins at 2655.
        /// </summary>
        public static string GetString104()
        {
            return CachedStrings[104] ?? Decode(104, 2618, 37);
        }

        /// <summary>
        /// Bytes 2655 to 2708 (54 bytes); slot 106 begins at 2709.
        /// </summary>
        public static string GetString105()
        {
            return CachedStrings[105] ?? Decode(105, 2655, 54);
        }

        /// <summary>
        /// Bytes 2709 to 2725 (17 bytes); slot 107 begins at 2726.
        /// </summary>
        public static string GetString106()
        {
            return CachedStrings[106] ?? Decode(106, 2709, 17);
        }

        /// <summary>
        /// Bytes 2726 to 2743 (18 bytes); slot 108 begins at 2744.
        /// </summary>
        public static string GetString107()
        {
            return CachedStrings[107] ?? Decode(107, 2726, 18);
        }

        /// <summary>
        /// Bytes 2744 to 2763 (20 bytes); slot 109 begins at 2764.
        /// </summary>
        public static string GetString108()
        {
            return CachedStrings[108] ?? Decode(108, 2744, 20);
        }

        /// <summary>
        /// Bytes 2764 to 2792 (29 bytes); slot 110 begins at 2793.
        /// </summary>
        public static string GetString109()
        {
            return CachedStrings[109] ?? Decode(109, 2764, 29);
        }

        /// <summary>
        /// Bytes 2793 to 2808 (16 bytes); slot 111 begins at 2809.
        /// </summary>
        public static string GetString110()
        {
            return CachedStrings[110] ?? Decode(110, 2793, 16);
        }

        /// <summary>
        /// Bytes 2809 to 2841 (33 bytes); slot 112 begins at 2842.
        /// </summary>
        public static string GetString111()
        {
            return CachedStrings[111] ?? Decode(111, 2809, 33);
        }

        /// <summary>
        /// Bytes 2842 to 2859 (18 bytes); slot 113 begins at 2860.
        /// </summary>
        public static string GetString112()
        {
            return CachedStrings[112] ?? Decode(112, 2842, 18);
        }

        /// <summary>
        /// Bytes 2860 to 2874 (15 bytes); slot 114 begins at 2875.
        /// </summary>
        public static string GetString113()
        {
            return CachedStrings[113] ?? Decode(113, 2860, 15);
        }

        /// <summary>
        /// Bytes 2875 to 2924 (50 bytes); slot 115 begins at 2925.
        /// </summary>
        public static string GetString114()
        {
            return CachedStrings[114] ?? Decode(114, 2875, 50);
        }

        /// <summary>
        /// Bytes 2925 to 2943 (19 bytes); slot 116 begins at 2944.
        /// </summary>
        public static string GetString115()
        {
            return CachedStrings[115] ?? Decode(115, 2925, 19);
        }

        /// <summary>
        /// Bytes 2944 to 2991 (48 bytes); slot 117 begins at 2992.
        /// </summary>
        public static string GetString116()
        {
            return CachedStrings[116] ?? Decode(116, 2944, 48);
        }

        /// <summary>
        /// Bytes 2992 to 3035 (44 bytes); slot 118 begins at 3036.
        /// </summary>
        public static string GetString117()
        {
            return CachedStrings[117] ?? Decode(117, 2992, 44);
        }

        /// <summary>
        /// Bytes 3036 and 3037 (2 bytes); slot 119 begins at 3038.
        /// </summary>
        public static string GetString118()
        {
            return CachedStrings[118] ?? Decode(118, 3036, 2);
        }

        /// <summary>
        /// Bytes 3038 to 3097 (60 bytes); slot 120 begins at 3098.
        /// </summary>
        public static string GetString119()
        {
            return CachedStrings[119] ?? Decode(119, 3038, 60);
        }

        /// <summary>
        /// Bytes 3098 to 3155 (58 bytes); slot 121 begins at 3156.
        /// </summary>
        public static string GetString120()
        {
            return CachedStrings[120] ?? Decode(120, 3098, 58);
        }

        /// <summary>
        /// Bytes 3156 to 3178 (23 bytes); slot 122 begins at 3179.
        /// </summary>
        public static string GetString121()
        {
            return CachedStrings[121] ?? Decode(121, 3156, 23);
        }

        /// <summary>
        /// Bytes 3179 to 3207 (29 bytes); slot 123 begins at 3208.
        /// </summary>
        public static string GetString122()
        {
            return CachedStrings[122] ?? Decode(122, 3179, 29);
        }

        /// <summary>
        /// Bytes 3208 to 3242 (35 bytes); slot 124 begins at 3243.
        /// </summary>
        public static string GetString123()
        {
            return CachedStrings[123] ?? Decode(123, 3208, 35);
        }

        /// <summary>
        /// Bytes 3243 to 3267 (25 bytes); slot 125 begins at 3268.
        /// </summary>
        public static string GetString124()
        {
            return CachedStrings[124] ?? Decode(124, 3243, 25);
        }

        /// <summary>
        /// Bytes 3268 to 3299 (32 bytes); slot 126 begins at 3300.
        /// </summary>
        public static string GetString125()
        {
            return CachedStrings[125] ?? Decode(125, 3268, 32);
        }

        /// <summary>
        /// Bytes 3300 to 3326 (27 bytes); slot 127 begins at 3327.
        /// </summary>
        public static string GetString126()
        {
            return CachedStrings[126] ?? Decode(126, 3300, 27);
        }

        /// <summary>
        /// Bytes 3327 to 3351 (25 bytes); slot 128 begins at 3352.
        /// </summary>
        public static string GetString127()
        {
            return CachedStrings[127] ?? Decode(127, 3327, 25);
        }

        /// <summary>
        /// Bytes 3352 to 3375 (24 bytes); slot 129 begins at 3376.
        /// </summary>
        public static string GetString128()
        {
            return CachedStrings[128] ?? Decode(128, 3352, 24);
        }

        /// <summary>
        /// Bytes 3376 to 3393 (18 bytes); slot 130 begins at 3394.
        /// </summary>
        public static string GetString129()
        {
            return CachedStrings[129] ?? Decode(129, 3376, 18);
        }

        /// <summary>
        /// Bytes 3394 to 3415 (22 bytes); slot 131 begins at 3416.
        /// </summary>
        public static string GetString130()
        {
            return CachedStrings[130] ?? Decode(130, 3394, 22);
        }

        /// <summary>
        /// Bytes 3416 to 3436 (21 bytes); slot 132 begins at 3437.
        /// </summary>
        public static string GetString131()
        {
            return CachedStrings[131] ?? Decode(131, 3416, 21);
        }

        /// <summary>
        /// Bytes 3437 to 3469 (33 bytes); slot 133 begins at 3470.
        /// </summary>
        public static string GetString132()
        {
            return CachedStrings[132] ?? Decode(132, 3437, 33);
        }

        /// <summary>
        /// Bytes 3470 to 3483 (14 bytes); slot 134 begins at 3484.
        /// </summary>
        public static string GetString133()
        {
            return CachedStrings[133] ?? Decode(133, 3470, 14);
        }

        /// <summary>
        /// Bytes 3484 to 3505 (22 bytes); slot 135 begins at 3506.
        /// </summary>
        public static string GetString134()
        {
            return CachedStrings[134] ?? Decode(134, 3484, 22);
        }

        /// <summary>
        /// Bytes 3506 to 3526 (21 bytes); slot 136 begins at 3527.
        /// </summary>
        public static string GetString135()
        {
            return CachedStrings[135] ?? Decode(135, 3506, 21);
        }

        /// <summary>
        /// Bytes 3527 to 3550 (24 bytes); slot 137 begins at 3551.
        /// </summary>
        public static string GetString136()
        {
            return CachedStrings[136] ?? Decode(136, 3527, 24);
        }

        /// <summary>
        /// Bytes 3551 to 3573 (23 bytes); slot 138 begins at 3574.
        /// </summary>
        public static string GetString137()
        {
            return CachedStrings[137] ?? Decode(137, 3551, 23);
        }

        /// <summary>
        /// Bytes 3574 to 3615 (42 bytes); slot 139 begins at 3616.
        /// </summary>
        public static string GetString138()
        {
            return CachedStrings[138] ?? Decode(138, 3574, 42);
        }

        /// <summary>
        /// Bytes 3616 to 3655 (40 bytes); slot 140 begins at 3656.
        /// </summary>
        public static string GetString139()
        {
            return CachedStrings[139] ?? Decode(139, 3616, 40);
        }

        /// <summary>
        /// Bytes 3656 to 3689 (34 bytes); slot 141 begins at 3690.
        /// </summary>
        public static string GetString140()
        {
            return CachedStrings[140] ?? Decode(140, 3656, 34);
        }

        /// <summary>
        /// Bytes 3690 to 3758 (69 bytes); slot 142 begins at 3759.
        /// </summary>
        public static string GetString141()
        {
            return CachedStrings[141] ?? Decode(141, 3690, 69);
        }

        /// <summary>
        /// Bytes 3759 to 3795 (37 bytes); slot 143 begins at 3796.
        /// </summary>
        public static string GetString142()
        {
            return CachedStrings[142] ?? Decode(142, 3759, 37);
        }

        /// <summary>
        /// Bytes 3796 to 3839 (44 bytes); slot 144 begins at 3840.
        /// </summary>
        public static string GetString143()
        {
            return CachedStrings[143] ?? Decode(143, 3796, 44);
        }

        /// <summary>
        /// Bytes 3840 to 3842 (3 bytes); slot 145 begins at 3843.
        /// </summary>
        public static string GetString144()
        {
            return CachedStrings[144] ?? Decode(144, 3840, 3);
        }

        /// <summary>
        /// Bytes 3843 to 3845 (3 bytes); slot 146 begins at 3846.
        /// </summary>
        public static string GetString145()
        {
            return CachedStrings[145] ?? Decode(145, 3843, 3);
        }

        /// <summary>
        /// Bytes 3846 to 3849 (4 bytes); slot 147 begins at 3850.
        /// </summary>
        public static string GetString146()
        {
            return CachedStrings[146] ?? Decode(146, 3846, 4);
        }

        /// <summary>
        /// Bytes 3850 to 3853 (4 bytes); slot 148 begins at 3854.
        /// </summary>
        public static string GetString147()
        {
            return CachedStrings[147] ?? Decode(147, 3850, 4);
        }

        /// <summary>
        /// Bytes 3854 to 3859 (6 bytes); slot 149 begins at 3860.
        /// </summary>
        public static string GetString148()
        {
            return CachedStrings[148] ?? Decode(148, 3854, 6);
        }

        /// <summary>
        /// Bytes 3860 to 3864 (5 bytes); slot 150 begins at 3865.
        /// </summary>
        public static string GetString149()
        {
            return CachedStrings[149] ?? Decode(149, 3860, 5);
        }

        /// <summary>
        /// Bytes 3865 to 3867 (3 bytes); slot 151 begins at 3868.
        /// </summary>
        public static string GetString150()
        {
            return CachedStrings[150] ?? Decode(150, 3865, 3);
        }

        /// <summary>
        /// Bytes 3868 to 3871 (4 bytes); slot 152 begins at 3872.
        /// </summary>
        public static string GetString151()
        {
            return CachedStrings[151] ?? Decode(151, 3868, 4);
        }

        /// <summary>
        /// Bytes 3872 to 3934 (63 bytes); slot 153 begins at 3935.
        /// </summary>
        public static string GetString152()
        {
            return CachedStrings[152] ?? Decode(152, 3872, 63);
        }

        /// <summary>
        /// Single byte 3935, so at most one character; slot 154 begins at 3936.
        /// </summary>
        public static string GetString153()
        {
            return CachedStrings[153] ?? Decode(153, 3935, 1);
        }

        /// <summary>
        /// Bytes 3936 and 3937 (2 bytes); slot 155 begins at 3938.
        /// </summary>
        public static string GetString154()
        {
            return CachedStrings[154] ?? Decode(154, 3936, 2);
        }

        /// <summary>
        /// Single byte 3938, so at most one character; slot 156 begins at 3939.
        /// </summary>
        public static string GetString155()
        {
            return CachedStrings[155] ?? Decode(155, 3938, 1);
        }

        /// <summary>
        /// Bytes 3939 to 3941 (3 bytes); slot 157 begins at 3942.
        /// </summary>
        public static string GetString156()
        {
            return CachedStrings[156] ?? Decode(156, 3939, 3);
        }

        /// <summary>
        /// Single byte 3942, so at most one character; slot 158 begins at 3943.
        /// </summary>
        public static string GetString157()
        {
            return CachedStrings[157] ?? Decode(157, 3942, 1);
        }

        /// <summary>
        /// Bytes 3943 and 3944 (2 bytes); slot 159 begins at 3945.
        /// </summary>
        public static string GetString158()
        {
            return CachedStrings[158] ?? Decode(158, 3943, 2);
        }

        /// <summary>
        /// Bytes 3945 to 4011 (67 bytes); slot 160 begins at 4012.
        /// </summary>
        public static string GetString159()
        {
            return CachedStrings[159] ?? Decode(159, 3945, 67);
        }

        /// <summary>
        /// Bytes 4012 and 4013 (2 bytes); slot 161 begins at 4014.
        /// </summary>
        public static string GetString160()
        {
            return CachedStrings[160] ?? Decode(160, 4012, 2);
        }

        /// <summary>
        /// Bytes 4014 and 4015 (2 bytes); slot 162 begins at 4016.
        /// </summary>
        public static string GetString161()
        {
            return CachedStrings[161] ?? Decode(161, 4014, 2);
        }

        /// <summary>
        /// Bytes 4016 and 4017 (2 bytes); slot 163 begins at 4018.
        /// </summary>
        public static string GetString162()
        {
            return CachedStrings[162] ?? Decode(162, 4016, 2);
        }

        /// <summary>
        /// Single byte 4018; slots 163 to 167 each take one byte, from 4018 through 4022.
        /// </summary>
        public static string GetString163()
        {
            return CachedStrings[163] ?? Decode(163, 4018, 1);
        }

        /// <summary>
        /// Single byte 4019; slot 165 begins at 4020.
        /// </summary>
        public static string GetString164()
        {
            return CachedStrings[164] ?? Decode(164, 4019, 1);
        }

        /// <summary>
        /// Single byte 4020; slot 166 begins at 4021.
        /// </summary>
        public static string GetString165()
        {
            return CachedStrings[165] ?? Decode(165, 4020, 1);
        }

        /// <summary>
        /// Single byte 4021; slot 167 begins at 4022.
        /// </summary>
        public static string GetString166()
        {
            return CachedStrings[166] ?? Decode(166, 4021, 1);
        }

        /// <summary>
        /// Single byte 4022; slot 168 begins at 4023.
        /// </summary>
        public static string GetString167()
        {
            return CachedStrings[167] ?? Decode(167, 4022, 1);
        }

        /// <summary>
        /// Bytes 4023 and 4024 (2 bytes); slot 169 begins at 4025.
        /// </summary>
        public static string GetString168()
        {
            return CachedStrings[168] ?? Decode(168, 4023, 2);
        }

        /// <summary>
        /// Bytes 4025 and 4026 (2 bytes); slot 170 begins at 4027.
        /// </summary>
        public static string GetString169()
        {
            return CachedStrings[169] ?? Decode(169, 4025, 2);
        }

        /// <summary>
        /// Bytes 4027 and 4028 (2 bytes); slot 171 begins at 4029.
        /// </summary>
        public static string GetString170()
        {
            return CachedStrings[170] ?? Decode(170, 4027, 2);
        }

        /// <summary>
        /// Bytes 4029 to 4074 (46 bytes); slot 172 begins at 4075.
        /// </summary>
        public static string GetString171()
        {
            return CachedStrings[171] ?? Decode(171, 4029, 46);
        }

        /// <summary>
        /// Bytes 4075 to 4078 (4 bytes); slot 173 begins at 4079.
        /// </summary>
        public static string GetString172()
        {
            return CachedStrings[172] ?? Decode(172, 4075, 4);
        }

        /// <summary>
        /// Bytes 4079 to 4083 (5 bytes); slot 174 begins at 4084.
        /// </summary>
        public static string GetString173()
        {
            return CachedStrings[173] ?? Decode(173, 4079, 5);
        }

        /// <summary>
        /// Bytes 4084 to 4133 (50 bytes); slot 175 begins at 4134.
        /// </summary>
        public static string GetString174()
        {
            return CachedStrings[174] ?? Decode(174, 4084, 50);
        }

        /// <summary>
        /// Single byte 4134, so at most one character; slot 176 begins at 4135.
        /// </summary>
        public static string GetString175()
        {
            return CachedStrings[175] ?? Decode(175, 4134, 1);
        }

        /// <summary>
        /// Bytes 4135 to 4151 (17 bytes); slot 177 begins at 4152.
        /// </summary>
        public static string GetString176()
        {
            return CachedStrings[176] ?? Decode(176, 4135, 17);
        }

        /// <summary>
        /// Bytes 4152 to 4179 (28 bytes); slot 178 begins at 4180.
        /// </summary>
        public static string GetString177()
        {
            return CachedStrings[177] ?? Decode(177, 4152, 28);
        }

        /// <summary>
        /// Bytes 4180 to 4207 (28 bytes); slot 179 begins at 4208.
        /// </summary>
        public static string GetString178()
        {
            return CachedStrings[178] ?? Decode(178, 4180, 28);
        }

        /// <summary>
        /// Bytes 4208 to 4231 (24 bytes); slot 180 begins at 4232.
        /// </summary>
        public static string GetString179()
        {
            return CachedStrings[179] ?? Decode(179, 4208, 24);
        }

        /// <summary>
        /// Bytes 4232 to 4255 (24 bytes); slot 181 begins at 4256.
        /// </summary>
        public static string GetString180()
        {
            return CachedStrings[180] ?? Decode(180, 4232, 24);
        }

        /// <summary>
        /// Bytes 4256 to 4259 (4 bytes); slot 182 begins at 4260.
        /// </summary>
        public static string GetString181()
        {
            return CachedStrings[181] ?? Decode(181, 4256, 4);
        }

        /// <summary>
        /// Single byte 4260, so at most one character; slot 183 begins at 4261.
        /// </summary>
        public static string GetString182()
        {
            return CachedStrings[182] ?? Decode(182, 4260, 1);
        }

        /// <summary>
        /// Bytes 4261 to 4296 (36 bytes); slot 184 begins at 4297.
        /// </summary>
        public static string GetString183()
        {
            return CachedStrings[183] ?? Decode(183, 4261, 36);
        }

        /// <summary>
        /// Bytes 4297 to 4314 (18 bytes); slot 185 begins at 4315.
        /// </summary>
        public static string GetString184()
        {
            return CachedStrings[184] ?? Decode(184, 4297, 18);
        }

        /// <summary>
        /// Bytes 4315 to 4319 (5 bytes); slot 186 begins at 4320.
        /// </summary>
        public static string GetString185()
        {
            return CachedStrings[185] ?? Decode(185, 4315, 5);
        }

        /// <summary>
        /// Bytes 4320 to 4346 (27 bytes); slot 187 begins at 4347.
        /// </summary>
        public static string GetString186()
        {
            return CachedStrings[186] ?? Decode(186, 4320, 27);
        }

        /// <summary>
        /// Bytes 4347 and 4348 (2 bytes); slot 188 begins at 4349.
        /// </summary>
        public static string GetString187()
        {
            return CachedStrings[187] ?? Decode(187, 4347, 2);
        }

        /// <summary>
        /// Bytes 4349 to 4356 (8 bytes); slot 189 begins at 4357.
        /// </summary>
        public static string GetString188()
        {
            return CachedStrings[188] ?? Decode(188, 4349, 8);
        }

        /// <summary>
        /// Bytes 4357 to 4402 (46 bytes); slot 190 begins at 4403.
        /// </summary>
        public static string GetString189()
        {
            return CachedStrings[189] ?? Decode(189, 4357, 46);
        }

        /// <summary>
        /// Bytes 4403 to 4483 (81 bytes); slot 191 begins at 4484.
        /// </summary>
        public static string GetString190()
        {
            return CachedStrings[190] ?? Decode(190, 4403, 81);
        }

        /// <summary>
        /// Single byte 4484, so at most one character; slot 192 begins at 4485.
        /// </summary>
        public static string GetString191()
        {
            return CachedStrings[191] ?? Decode(191, 4484, 1);
        }

        /// <summary>
        /// Bytes 4485 to 4569 (85 bytes); slot 193 begins at 4570.
        /// </summary>
        public static string GetString192()
        {
            return CachedStrings[192] ?? Decode(192, 4485, 85);
        }

        /// <summary>
        /// Bytes 4570 and 4571 (2 bytes); slot 194 begins at 4572.
        /// </summary>
        public static string GetString193()
        {
            return CachedStrings[193] ?? Decode(193, 4570, 2);
        }

        /// <summary>
        /// Bytes 4572 to 4693 (122 bytes); slot 195 begins at 4694.
        /// </summary>
        public static string GetString194()
        {
            return CachedStrings[194] ?? Decode(194, 4572, 122);
        }

        /// <summary>
        /// Bytes 4694 to 4718 (25 bytes); slot 196 begins at 4719.
        /// </summary>
        public static string GetString195()
        {
            return CachedStrings[195] ?? Decode(195, 4694, 25);
        }

        /// <summary>
        /// Bytes 4719 to 4813 (95 bytes); slot 197 begins at 4814.
        /// </summary>
        public static string GetString196()
        {
            return CachedStrings[196] ?? Decode(196, 4719, 95);
        }

        /// <summary>
        /// Bytes 4814 to 4911 (98 bytes); slot 198 begins at 4912.
        /// </summary>
        public static string GetString197()
        {
            return CachedStrings[197] ?? Decode(197, 4814, 98);
        }

        /// <summary>
        /// Bytes 4912 to 5032 (121 bytes); slot 199 begins at 5033.
        /// </summary>
        public static string GetString198()
        {
            return CachedStrings[198] ?? Decode(198, 4912, 121);
        }

        /// <summary>
        /// Single byte 5033, so at most one character; slot 200 begins at 5034.
        /// </summary>
        public static string GetString199()
        {
            return CachedStrings[199] ?? Decode(199, 5033, 1);
        }

        /// <summary>
        /// Bytes 5034 and 5035 (2 bytes); slot 201 begins at 5036.
        /// </summary>
        public static string GetString200()
        {
            return CachedStrings[200] ?? Decode(200, 5034, 2);
        }

        /// <summary>
        /// Single byte 5036, so at most one character; slot 202 begins at 5037.
        /// </summary>
        public static string GetString201()
        {
            return CachedStrings[201] ?? Decode(201, 5036, 1);
        }

        /// <summary>
        /// Bytes 5037 to 5077 (41 bytes); slot 203 begins at 5078.
        /// </summary>
        public static string GetString202()
        {
            return CachedStrings[202] ?? Decode(202, 5037, 41);
        }

        /// <summary>
        /// Bytes 5078 to 5147 (70 bytes); slot 204 begins at 5148.
        /// </summary>
        public static string GetString203()
        {
            return CachedStrings[203] ?? Decode(203, 5078, 70);
        }

        /// <summary>
        /// Bytes 5148 to 5188 (41 bytes); slot 205 begins at 5189.
        /// </summary>
        public static string GetString204()
        {
            return CachedStrings[204] ?? Decode(204, 5148, 41);
        }

        /// <summary>
        /// Bytes 5189 to 5233 (45 bytes); slot 206 begins at 5234.
        /// </summary>
        public static string GetString205()
        {
            return CachedStrings[205] ?? Decode(205, 5189, 45);
        }

        /// <summary>
        /// Bytes 5234 to 5280 (47 bytes); slot 207 begins at 5281.
        /// </summary>
        public static string GetString206()
        {
            return CachedStrings[206] ?? Decode(206, 5234, 47);
        }

        /// <summary>
        /// Bytes 5281 to 5307 (27 bytes); slot 208 begins at 5308.
        /// </summary>
        public static string GetString207()
        {
            return CachedStrings[207] ?? Decode(207, 5281, 27);
        }

        /// <summary>
        /// Bytes 5308 to 5346 (39 bytes); slot 209 begins at 5347.
        /// </summary>
        public static string GetString208()
        {
            return CachedStrings[208] ?? Decode(208, 5308, 39);
        }

        /// <summary>
        /// Bytes 5347 to 5400 (54 bytes); slot 210 begins at 5401.
        /// </summary>
        public static string GetString209()
        {
            return CachedStrings[209] ?? Decode(209, 5347, 54);
        }

        /// <summary>
        /// Bytes 5401 to 5458 (58 bytes); slot 211 begins at 5459.
        /// </summary>
        public static string GetString210()
        {
            return CachedStrings[210] ?? Decode(210, 5401, 58);
        }

        /// <summary>
        /// Bytes 5459 to 5496 (38 bytes); slot 212 begins at 5497.
        /// </summary>
        public static string GetString211()
        {
            return CachedStrings[211] ?? Decode(211, 5459, 38);
        }

        /// <summary>
        /// Bytes 5497 to 5542 (46 bytes); slot 213 begins at 5543.
        /// </summary>
        public static string GetString212()
        {
            return CachedStrings[212] ?? Decode(212, 5497, 46);
        }

        /// <summary>
        /// Bytes 5543 and 5544 (2 bytes); slot 214 begins at 5545.
        /// </summary>
        public static string GetString213()
        {
            return CachedStrings[213] ?? Decode(213, 5543, 2);
        }

        /// <summary>
        /// Bytes 5545 to 5618 (74 bytes); slot 215 begins at 5619.
        /// </summary>
        public static string GetString214()
        {
            return CachedStrings[214] ?? Decode(214, 5545, 74);
        }

        /// <summary>
        /// Bytes 5619 to 5632 (14 bytes); slot 216 begins at 5633.
        /// </summary>
        public static string GetString215()
        {
            return CachedStrings[215] ?? Decode(215, 5619, 14);
        }

        /// <summary>
        /// Bytes 5633 to 5643 (11 bytes); slot 217 begins at 5644.
        /// </summary>
        public static string GetString216()
        {
            return CachedStrings[216] ?? Decode(216, 5633, 11);
        }

        /// <summary>
        /// Bytes 5644 to 5684 (41 bytes); slot 218 begins at 5685.
        /// </summary>
        public static string GetString217()
        {
            return CachedStrings[217] ?? Decode(217, 5644, 41);
        }

        /// <summary>
        /// Bytes 5685 to 5712 (28 bytes); slot 219 begins at 5713.
        /// </summary>
        public static string GetString218()
        {
            return CachedStrings[218] ?? Decode(218, 5685, 28);
        }

        /// <summary>
        /// Bytes 5713 to 5736 (24 bytes); slot 220 begins at 5737.
        /// </summary>
        public static string GetString219()
        {
            return CachedStrings[219] ?? Decode(219, 5713, 24);
        }

        /// <summary>
        /// Bytes 5737 to 5748 (12 bytes); slot 221 begins at 5749.
        /// </summary>
        public static string GetString220()
        {
            return CachedStrings[220] ?? Decode(220, 5737, 12);
        }

        /// <summary>
        /// Bytes 5749 to 5758 (10 bytes); slot 222 begins at 5759.
        /// </summary>
        public static string GetString221()
        {
            return CachedStrings[221] ?? Decode(221, 5749, 10);
        }

        /// <summary>
        /// Bytes 5759 to 5769 (11 bytes); slot 223 begins at 5770.
        /// </summary>
        public static string GetString222()
        {
            return CachedStrings[222] ?? Decode(222, 5759, 11);
        }

        /// <summary>
        /// Single byte 5770, so at most one character; slot 224 begins at 5771.
        /// </summary>
        public static string GetString223()
        {
            return CachedStrings[223] ?? Decode(223, 5770, 1);
        }

        /// <summary>
        /// Bytes 5771 to 5808 (38 bytes); slot 225 begins at 5809.
        /// </summary>
        public static string GetString224()
        {
            return CachedStrings[224] ?? Decode(224, 5771, 38);
        }

        /// <summary>
        /// Bytes 5809 to 5829 (21 bytes); slot 226 begins at 5830.
        /// </summary>
        public static string GetString225()
        {
            return CachedStrings[225] ?? Decode(225, 5809, 21);
        }

        /// <summary>
        /// Bytes 5830 to 5882 (53 bytes); slot 227 begins at 5883.
        /// </summary>
        public static string GetString226()
        {
            return CachedStrings[226] ?? Decode(226, 5830, 53);
        }

        /// <summary>
        /// Bytes 5883 to 5904 (22 bytes); slot 228 begins at 5905.
        /// </summary>
        public static string GetString227()
        {
            return CachedStrings[227] ?? Decode(227, 5883, 22);
        }

        /// <summary>
        /// Bytes 5905 to 5958 (54 bytes); slot 229 begins at 5959.
        /// </summary>
        public static string GetString228()
        {
            return CachedStrings[228] ?? Decode(228, 5905, 54);
        }

        /// <summary>
        /// Bytes 5959 and 5960 (2 bytes); slot 230 begins at 5961.
        /// </summary>
        public static string GetString229()
        {
            return CachedStrings[229] ?? Decode(229, 5959, 2);
        }

        /// <summary>
        /// Bytes 5961 to 5967 (7 bytes); slot 231 begins at 5968.
        /// </summary>
        public static string GetString230()
        {
            return CachedStrings[230] ?? Decode(230, 5961, 7);
        }

        /// <summary>
        /// Bytes 5968 to 5980 (13 bytes); slot 232 begins at 5981.
        /// </summary>
        public static string GetString231()
        {
            return CachedStrings[231] ?? Decode(231, 5968, 13);
        }

        /// <summary>
        /// Bytes 5981 to 5983 (3 bytes); slot 233 begins at 5984.
        /// </summary>
        public static string GetString232()
        {
            return CachedStrings[232] ?? Decode(232, 5981, 3);
        }

        /// <summary>
        /// Bytes 5984 and 5985 (2 bytes); slot 234 begins at 5986.
        /// </summary>
        public static string GetString233()
        {
            return CachedStrings[233] ?? Decode(233, 5984, 2);
        }

        /// <summary>
        /// Bytes 5986 to 6011 (26 bytes); slot 235 begins at 6012.
        /// </summary>
        public static string GetString234()
        {
            return CachedStrings[234] ?? Decode(234, 5986, 26);
        }

        /// <summary>
        /// Single byte 6012. It opens a run of 76 one-byte slots, 235 to 310, where slot N reads
        /// byte 5777 plus N; for example, slot 300 reads byte 6077.
        /// </summary>
        public static string GetString235()
        {
            return CachedStrings[235] ?? Decode(235, 6012, 1);
        }

        /// <summary>
        /// Single byte 6013; slot 237 begins at 6014.
        /// </summary>
        public static string GetString236()
        {
            return CachedStrings[236] ?? Decode(236, 6013, 1);
        }

        /// <summary>
        /// Single byte 6014; slot 238 begins at 6015.
        /// </summary>
        public static string GetString237()
        {
            return CachedStrings[237] ?? Decode(237, 6014, 1);
        }

        /// <summary>
        /// Single byte 6015; slot 239 begins at 6016.
        /// </summary>
        public static string GetString238()
        {
            return CachedStrings[238] ?? Decode(238, 6015, 1);
        }

        /// <summary>
        /// Single byte 6016; slot 240 begins at 6017.
        /// </summary>
        public static string GetString239()
        {
            return CachedStrings[239] ?? Decode(239, 6016, 1);
        }

        /// <summary>
        /// Single byte 6017; slot 241 begins at 6018.
        /// </summary>
        public static string GetString240()
        {
            return CachedStrings[240] ?? Decode(240, 6017, 1);
        }

        /// <summary>
        /// Single byte 6018; slot 242 begins at 6019.
        /// </summary>
        public static string GetString241()
        {
            return CachedStrings[241] ?? Decode(241, 6018, 1);
        }

        /// <summary>
        /// Single byte 6019; slot 243 begins at 6020.
        /// </summary>
        public static string GetString242()
        {
            return CachedStrings[242] ?? Decode(242, 6019, 1);
        }

        /// <summary>
        /// Single byte 6020; slot 244 begins at 6021.
        /// </summary>
        public static string GetString243()
        {
            return CachedStrings[243] ?? Decode(243, 6020, 1);
        }

        /// <summary>
        /// Single byte 6021; slot 245 begins at 6022.
        /// </summary>
        public static string GetString244()
        {
            return CachedStrings[244] ?? Decode(244, 6021, 1);
        }

        /// <summary>
        /// Single byte 6022; slot 246 begins at 6023.
        /// </summary>
        public static string GetString245()
        {
            return CachedStrings[245] ?? Decode(245, 6022, 1);
        }

        /// <summary>
        /// Single byte 6023; slot 247 begins at 6024.
        /// </summary>
        public static string GetString246()
        {
            return CachedStrings[246] ?? Decode(246, 6023, 1);
        }

        /// <summary>
        /// Single byte 6024; slot 248 begins at 6025.
        /// </summary>
        public static string GetString247()
        {
            return CachedStrings[247] ?? Decode(247, 6024, 1);
        }

        /// <summary>
        /// Single byte 6025; slot 249 begins at 6026.
        /// </summary>
        public static string GetString248()
        {
            return CachedStrings[248] ?? Decode(248, 6025, 1);
        }

        /// <summary>
        /// Single byte 6026; slot 250 begins at 6027.
        /// </summary>
        public static string GetString249()
        {
            return CachedStrings[249] ?? Decode(249, 6026, 1);
        }

        /// <summary>
        /// Single byte 6027; slot 251 begins at 6028.
        /// </summary>
        public static string GetString250()
        {
            return CachedStrings[250] ?? Decode(250, 6027, 1);
        }

        /// <summary>
        /// Single byte 6028; slot 252 begins at 6029.
        /// </summary>
        public static string GetString251()
        {
            return CachedStrings[251] ?? Decode(251, 6028, 1);
        }

        /// <summary>
        /// Single byte 6029; slot 253 begins at 6030.
        /// </summary>
        public static string GetString252()
        {
            return CachedStrings[252] ?? Decode(252, 6029, 1);
        }

        /// <summary>
        /// Single byte 6030; slot 254 begins at 6031.
        /// </summary>
        public static string GetString253()
        {
            return CachedStrings[253] ?? Decode(253, 6030, 1);
        }

        /// <summary>
        /// Single byte 6031; slot 255 begins at 6032.
        /// </summary>
        public static string GetString254()
        {
            return CachedStrings[254] ?? Decode(254, 6031, 1);
        }

        /// <summary>
        /// Single byte 6032; slot 256 begins at 6033.
        /// </summary>
        public static string GetString255()
        {
            return CachedStrings[255] ?? Decode(255, 6032, 1);
        }

        /// <summary>
        /// Single byte 6033; slot 257 begins at 6034.
        /// </summary>
        public static string GetString256()
        {
            return CachedStrings[256] ?? Decode(256, 6033, 1);
        }

        /// <summary>
        /// Single byte 6034; slot 258 begins at 6035.
        /// </summary>
        public static string GetString257()
        {
            return CachedStrings[257] ?? Decode(257, 6034, 1);
        }

        /// <summary>
        /// Single byte 6035; slot 259 begins at 6036.
        /// </summary>
        public static string GetString258()
        {
            return CachedStrings[258] ?? Decode(258, 6035, 1);
        }

        /// <summary>
        /// Single byte 6036; slot 260 begins at 6037.
        /// </summary>
        public static string GetString259()
        {
            return CachedStrings[259] ?? Decode(259, 6036, 1);
        }

        /// <summary>
        /// Single byte 6037; slot 261 begins at 6038.
        /// </summary>
        public static string GetString260()
        {
            return CachedStrings[260] ?? Decode(260, 6037, 1);
        }

        /// <summary>
        /// Single byte 6038; slot 262 begins at 6039.
        /// </summary>
        public static string GetString261()
        {
            return CachedStrings[261] ?? Decode(261, 6038, 1);
        }

        /// <summary>
        /// Single byte 6039; slot 263 begins at 6040.
        /// </summary>
        public static string GetString262()
        {
            return CachedStrings[262] ?? Decode(262, 6039, 1);
        }

        /// <summary>
        /// Single byte 6040; slot 264 begins at 6041.
        /// </summary>
        public static string GetString263()
        {
            return CachedStrings[263] ?? Decode(263, 6040, 1);
        }

        /// <summary>
        /// Single byte 6041; slot 265 begins at 6042.
        /// </summary>
        public static string GetString264()
        {
            return CachedStrings[264] ?? Decode(264, 6041, 1);
        }

        /// <summary>
        /// Single byte 6042; slot 266 begins at 6043.
        /// </summary>
        public static string GetString265()
        {
            return CachedStrings[265] ?? Decode(265, 6042, 1);
        }

        /// <summary>
        /// Single byte 6043; slot 267 begins at 6044.
        /// </summary>
        public static string GetString266()
        {
            return CachedStrings[266] ?? Decode(266, 6043, 1);
        }

        /// <summary>
        /// Single byte 6044; slot 268 begins at 6045.
        /// </summary>
        public static string GetString267()
        {
            return CachedStrings[267] ?? Decode(267, 6044, 1);
        }

        /// <summary>
        /// Single byte 6045; slot 269 begins at 6046.
        /// </summary>
        public static string GetString268()
        {
            return CachedStrings[268] ?? Decode(268, 6045, 1);
        }

        /// <summary>
        /// Single byte 6046; slot 270 begins at 6047.
        /// </summary>
        public static string GetString269()
        {
            return CachedStrings[269] ?? Decode(269, 6046, 1);
        }

        /// <summary>
        /// Single byte 6047; slot 271 begins at 6048.
        /// </summary>
        public static string GetString270()
        {
            return CachedStrings[270] ?? Decode(270, 6047, 1);
        }

        /// <summary>
        /// Single byte 6048; slot 272 begins at 6049.
        /// </summary>
        public static string GetString271()
        {
            return CachedStrings[271] ?? Decode(271, 6048, 1);
        }

        /// <summary>
        /// Single byte 6049; slot 273 begins at 6050.
        /// </summary>
        public static string GetString272()
        {
            return CachedStrings[272] ?? Decode(272, 6049, 1);
        }

        /// <summary>
        /// Single byte 6050; slot 274 begins at 6051.
        /// </summary>
        public static string GetString273()
        {
            return CachedStrings[273] ?? Decode(273, 6050, 1);
        }

        /// <summary>
        /// Single byte 6051; slot 275 begins at 6052.
        /// </summary>
        public static string GetString274()
        {
            return CachedStrings[274] ?? Decode(274, 6051, 1);
        }

        /// <summary>
        /// Single byte 6052; slot 276 begins at 6053.
        /// </summary>
        public static string GetString275()
        {
            return CachedStrings[275] ?? Decode(275, 6052, 1);
        }

        /// <summary>
        /// Single byte 6053; slot 277 begins at 6054.
        /// </summary>
        public static string GetString276()
        {
            return CachedStrings[276] ?? Decode(276, 6053, 1);
        }

        /// <summary>
        /// Single byte 6054; slot 278 begins at 6055.
        /// </summary>
        public static string GetString277()
        {
            return CachedStrings[277] ?? Decode(277, 6054, 1);
        }

        /// <summary>
        /// Single byte 6055; slot 279 begins at 6056.
        /// </summary>
        public static string GetString278()
        {
            return CachedStrings[278] ?? Decode(278, 6055, 1);
        }

        /// <summary>
        /// Single byte 6056; slot 280 begins at 6057.
        /// </summary>
        public static string GetString279()
        {
            return CachedStrings[279] ?? Decode(279, 6056, 1);
        }

        /// <summary>
        /// Single byte 6057; slot 281 begins at 6058.
        /// </summary>
        public static string GetString280()
        {
            return CachedStrings[280] ?? Decode(280, 6057, 1);
        }

        /// <summary>
        /// Single byte 6058; slot 282 begins at 6059.
        /// </summary>
        public static string GetString281()
        {
            return CachedStrings[281] ?? Decode(281, 6058, 1);
        }

        /// <summary>
        /// Single byte 6059; slot 283 begins at 6060.
        /// </summary>
        public static string GetString282()
        {
            return CachedStrings[282] ?? Decode(282, 6059, 1);
        }

        /// <summary>
        /// Single byte 6060; slot 284 begins at 6061.
        /// </summary>
        public static string GetString283()
        {
            return CachedStrings[283] ?? Decode(283, 6060, 1);
        }

        /// <summary>
        /// Single byte 6061; slot 285 begins at 6062.
        /// </summary>
        public static string GetString284()
        {
            return CachedStrings[284] ?? Decode(284, 6061, 1);
        }

        /// <summary>
        /// Single byte 6062; slot 286 begins at 6063.
        /// </summary>
        public static string GetString285()
        {
            return CachedStrings[285] ?? Decode(285, 6062, 1);
        }

        /// <summary>
        /// Single byte 6063; slot 287 begins at 6064.
        /// </summary>
        public static string GetString286()
        {
            return CachedStrings[286] ?? Decode(286, 6063, 1);
        }

        /// <summary>
        /// Single byte 6064; slot 288 begins at 6065.
        /// </summary>
        public static string GetString287()
        {
            return CachedStrings[287] ?? Decode(287, 6064, 1);
        }

        /// <summary>
        /// Single byte 6065; slot 289 begins at 6066.
        /// </summary>
        public static string GetString288()
        {
            return CachedStrings[288] ?? Decode(288, 6065, 1);
        }

        /// <summary>
        /// Single byte 6066; slot 290 begins at 6067.
        /// </summary>
        public static string GetString289()
        {
            return CachedStrings[289] ?? Decode(289, 6066, 1);
        }

        /// <summary>
        /// Single byte 6067; slot 291 begins at 6068.
        /// </summary>
        public static string GetString290()
        {
            return CachedStrings[290] ?? Decode(290, 6067, 1);
        }

        /// <summary>
        /// Single byte 6068; slot 292 begins at 6069.
        /// </summary>
        public static string GetString291()
        {
            return CachedStrings[291] ?? Decode(291, 6068, 1);
        }

        /// <summary>
        /// Single byte 6069; slot 293 begins at 6070.
        /// </summary>
        public static string GetString292()
        {
            return CachedStrings[292] ?? Decode(292, 6069, 1);
        }

        /// <summary>
        /// Single byte 6070; slot 294 begins at 6071.
        /// </summary>
        public static string GetString293()
        {
            return CachedStrings[293] ?? Decode(293, 6070, 1);
        }

        /// <summary>
        /// Single byte 6071; slot 295 begins at 6072.
        /// </summary>
        public static string GetString294()
        {
            return CachedStrings[294] ?? Decode(294, 6071, 1);
        }

        /// <summary>
        /// Single byte 6072; slot 296 begins at 6073.
        /// </summary>
        public static string GetString295()
        {
            return CachedStrings[295] ?? Decode(295, 6072, 1);
        }

        /// <summary>
        /// Single byte 6073; slot 297 begins at 6074.
        /// </summary>
        public static string GetString296()
        {
            return CachedStrings[296] ?? Decode(296, 6073, 1);
        }

        /// <summary>
        /// Single byte 6074; slot 298 begins at 6075.
        /// </summary>
        public static string GetString297()
        {
            return CachedStrings[297] ?? Decode(297, 6074, 1);
        }

        /// <summary>
        /// Single byte 6075; slot 299 begins at 6076.
        /// </summary>
        public static string GetString298()
        {
            return CachedStrings[298] ?? Decode(298, 6075, 1);
        }

        /// <summary>
        /// Single byte 6076; slot 300 begins at 6077.
        /// </summary>
        public static string GetString299()
        {
            return CachedStrings[299] ?? Decode(299, 6076, 1);
        }

        /// <summary>
        /// Single byte 6077; slot 301 begins at 6078.
        /// </summary>
        public static string GetString300()
        {
            return CachedStrings[300] ?? Decode(300, 6077, 1);
        }

        /// <summary>
        /// Single byte 6078; slot 302 begins at 6079.
        /// </summary>
        public static string GetString301()
        {
            return CachedStrings[301] ?? Decode(301, 6078, 1);
        }

        /// <summary>
        /// Single byte 6079; slot 303 begins at 6080.
        /// </summary>
        public static string GetString302()
        {
            return CachedStrings[302] ?? Decode(302, 6079, 1);
        }

        /// <summary>
        /// Single byte 6080; slot 304 begins at 6081.
        /// </summary>
        public static string GetString303()
        {
            return CachedStrings[303] ?? Decode(303, 6080, 1);
        }

        /// <summary>
        /// Single byte 6081; slot 305 begins at 6082.
        /// </summary>
        public static string GetString304()
        {
            return CachedStrings[304] ?? Decode(304, 6081, 1);
        }

        /// <summary>
        /// Single byte 6082; slot 306 begins at 6083.
        /// </summary>
        public static string GetString305()
        {
            return CachedStrings[305] ?? Decode(305, 6082, 1);
        }

        /// <summary>
        /// Single byte 6083; slot 307 begins at 6084.
        /// </summary>
        public static string GetString306()
        {
            return CachedStrings[306] ?? Decode(306, 6083, 1);
        }

        /// <summary>
        /// Single byte 6084; slot 308 begins at 6085.
        /// </summary>
        public static string GetString307()
        {
            return CachedStrings[307] ?? Decode(307, 6084, 1);
        }

        /// <summary>
        /// Single byte 6085; slot 309 begins at 6086.
        /// </summary>
        public static string GetString308()
        {
            return CachedStrings[308] ?? Decode(308, 6085, 1);
        }

        /// <summary>
        /// Single byte 6086; slot 310 begins at 6087.
        /// </summary>
        public static string GetString309()
        {
            return CachedStrings[309] ?? Decode(309, 6086, 1);
        }

        /// <summary>
        /// Single byte 6087, which closes the one-byte run; slot 311 begins at 6088.
        /// </summary>
        public static string GetString310()
        {
            return CachedStrings[310] ?? Decode(310, 6087, 1);
        }

        /// <summary>
        /// Bytes 6088 to 6122 (35 bytes); slot 312 begins at 6123.
        /// </summary>
        public static string GetString311()
        {
            return CachedStrings[311] ?? Decode(311, 6088, 35);
        }

        /// <summary>
        /// Bytes 6123 to 6136 (14 bytes); slot 313 begins at 6137.
        /// </summary>
        public static string GetString312()
        {
            return CachedStrings[312] ?? Decode(312, 6123, 14);
        }

        /// <summary>
        /// Bytes 6137 to 6168 (32 bytes); slot 314 begins at 6169.
        /// </summary>
        public static string GetString313()
        {
            return CachedStrings[313] ?? Decode(313, 6137, 32);
        }

        /// <summary>
        /// Bytes 6169 to 6194 (26 bytes); slot 315 begins at 6195.
        /// </summary>
        public static string GetString314()
        {
            return CachedStrings[314] ?? Decode(314, 6169, 26);
        }

        /// <summary>
        /// Bytes 6195 to 6228 (34 bytes); slot 316 begins at 6229.
        /// </summary>
        public static string GetString315()
        {
            return CachedStrings[315] ?? Decode(315, 6195, 34);
        }

        /// <summary>
        /// Bytes 6229 to 6249 (21 bytes); slot 317 begins at 6250.
        /// </summary>
        public static string GetString316()
        {
            return CachedStrings[316] ?? Decode(316, 6229, 21);
        }

        /// <summary>
        /// Bytes 6250 to 6295 (46 bytes); slot 318 begins at 6296.
        /// </summary>
        public static string GetString317()
        {
            return CachedStrings[317] ?? Decode(317, 6250, 46);
        }

        /// <summary>
        /// Bytes 6296 to 6303 (8 bytes); slot 319 begins at 6304.
        /// </summary>
        public static string GetString318()
        {
            return CachedStrings[318] ?? Decode(318, 6296, 8);
        }

        /// <summary>
        /// Bytes 6304 to 6310 (7 bytes); slot 320 begins at 6311.
        /// </summary>
        public static string GetString319()
        {
            return CachedStrings[319] ?? Decode(319, 6304, 7);
        }

        /// <summary>
        /// Bytes 6311 to 6344 (34 bytes); slot 321 begins at 6345.
        /// </summary>
        public static string GetString320()
        {
            return CachedStrings[320] ?? Decode(320, 6311, 34);
        }

        /// <summary>
        /// Bytes 6345 to 6398 (54 bytes); slot 322 begins at 6399.
        /// </summary>
        public static string GetString321()
        {
            return CachedStrings[321] ?? Decode(321, 6345, 54);
        }

        /// <summary>
        /// Bytes 6399 to 6429 (31 bytes); slot 323 begins at 6430.
        /// </summary>
        public static string GetString322()
        {
            return CachedStrings[322] ?? Decode(322, 6399, 31);
        }

        /// <summary>
        /// Bytes 6430 to 6494 (65 bytes); slot 324 begins at 6495.
        /// </summary>
        public static string GetString323()
        {
            return CachedStrings[323] ?? Decode(323, 6430, 65);
        }

        /// <summary>
        /// Bytes 6495 to 6514 (20 bytes); slot 325 begins at 6515.
        /// </summary>
        public static string GetString324()
        {
            return CachedStrings[324] ?? Decode(324, 6495, 20);
        }

        /// <summary>
        /// Bytes 6515 to 6535 (21 bytes); slot 326 begins at 6536.
        /// </summary>
        public static string GetString325()
        {
            return CachedStrings[325] ?? Decode(325, 6515, 21);
        }

        /// <summary>
        /// Bytes 6536 to 6663, 128 bytes and the longest slice in the table; slot 327 begins at
        /// 6664.
        /// </summary>
        public static string GetString326()
        {
            return CachedStrings[326] ?? Decode(326, 6536, 128);
        }

        /// <summary>
        /// Bytes 6664 to 6681 (18 bytes); slot 328 begins at 6682.
        /// </summary>
        public static string GetString327()
        {
            return CachedStrings[327] ?? Decode(327, 6664, 18);
        }

        /// <summary>
        /// Bytes 6682 to 6703 (22 bytes); slot 329 begins at 6704.
        /// </summary>
        public static string GetString328()
        {
            return CachedStrings[328] ?? Decode(328, 6682, 22);
        }

        /// <summary>
        /// Bytes 6704 to 6767 (64 bytes); slot 330 begins at 6768.
        /// </summary>
        public static string GetString329()
        {
            return CachedStrings[329] ?? Decode(329, 6704, 64);
        }

        /// <summary>
        /// Bytes 6768 to 6797 (30 bytes); slot 331 begins at 6798.
        /// </summary>
        public static string GetString330()
        {
            return CachedStrings[330] ?? Decode(330, 6768, 30);
        }

        /// <summary>
        /// Bytes 6798 to 6816 (19 bytes); slot 332 begins at 6817.
        /// </summary>
        public static string GetString331()
        {
            return CachedStrings[331] ?? Decode(331, 6798, 19);
        }

        /// <summary>
        /// Bytes 6817 to 6843 (27 bytes); slot 333 begins at 6844.
        /// </summary>
        public static string GetString332()
        {
            return CachedStrings[332] ?? Decode(332, 6817, 27);
        }

        /// <summary>
        /// Bytes 6844 to 6878 (35 bytes); slot 334 begins at 6879.
        /// </summary>
        public static string GetString333()
        {
            return CachedStrings[333] ?? Decode(333, 6844, 35);
        }

        /// <summary>
        /// Bytes 6879 to 6902 (24 bytes); slot 335 begins at 6903.
        /// </summary>
        public static string GetString334()
        {
            return CachedStrings[334] ?? Decode(334, 6879, 24);
        }

        /// <summary>
        /// Bytes 6903 to 6926 (24 bytes); slot 336 begins at 6927.
        /// </summary>
        public static string GetString335()
        {
            return CachedStrings[335] ?? Decode(335, 6903, 24);
        }

        /// <summary>
        /// Bytes 6927 to 6956 (30 bytes); slot 337 begins at 6957.
        /// </summary>
        public static string GetString336()
        {
            return CachedStrings[336] ?? Decode(336, 6927, 30);
        }

        /// <summary>
        /// Bytes 6957 to 6970 (14 bytes); slot 338 begins at 6971.
        /// </summary>
        public static string GetString337()
        {
            return CachedStrings[337] ?? Decode(337, 6957, 14);
        }

        /// <summary>
        /// Bytes 6971 to 7002 (32 bytes); slot 339 begins at 7003.
        /// </summary>
        public static string GetString338()
        {
            return CachedStrings[338] ?? Decode(338, 6971, 32);
        }

        /// <summary>
        /// Bytes 7003 to 7023 (21 bytes); slot 340 begins at 7024.
        /// </summary>
        public static string GetString339()
        {
            return CachedStrings[339] ?? Decode(339, 7003, 21);
        }

        /// <summary>
        /// Bytes 7024 to 7058 (35 bytes); slot 341 begins at 7059.
        /// </summary>
        public static string GetString340()
        {
            return CachedStrings[340] ?? Decode(340, 7024, 35);
        }

        /// <summary>
        /// Bytes 7059 to 7067 (9 bytes); slot 342 begins at 7068.
        /// </summary>
        public static string GetString341()
        {
            return CachedStrings[341] ?? Decode(341, 7059, 9);
        }

        /// <summary>
        /// Bytes 7068 to 7075 (8 bytes); slot 343 begins at 7076.
        /// </summary>
        public static string GetString342()
        {
            return CachedStrings[342] ?? Decode(342, 7068, 8);
        }

        /// <summary>
        /// Bytes 7076 to 7105 (30 bytes); slot 344 begins at 7106.
        /// </summary>
        public static string GetString343()
        {
            return CachedStrings[343] ?? Decode(343, 7076, 30);
        }

        /// <summary>
        /// Bytes 7106 to 7133 (28 bytes); slot 345 begins at 7134.
        /// </summary>
        public static string GetString344()
        {
            return CachedStrings[344] ?? Decode(344, 7106, 28);
        }

        /// <summary>
        /// Bytes 7134 to 7156 (23 bytes); slot 346 begins at 7157.
        /// </summary>
        public static string GetString345()
        {
            return CachedStrings[345] ?? Decode(345, 7134, 23);
        }

        /// <summary>
        /// Bytes 7157 to 7180 (24 bytes); slot 347 begins at 7181.
        /// </summary>
        public static string GetString346()
        {
            return CachedStrings[346] ?? Decode(346, 7157, 24);
        }

        /// <summary>
        /// Bytes 7181 to 7186 (6 bytes); slot 348 begins at 7187.
        /// </summary>
        public static string GetString347()
        {
            return CachedStrings[347] ?? Decode(347, 7181, 6);
        }

        /// <summary>
        /// Bytes 7187 to 7199 (13 bytes); slot 349 begins at 7200.
        /// </summary>
        public static string GetString348()
        {
            return CachedStrings[348] ?? Decode(348, 7187, 13);
        }

        /// <summary>
        /// Bytes 7200 to 7220 (21 bytes); slot 350 begins at 7221.
        /// </summary>
        public static string GetString349()
        {
            return CachedStrings[349] ?? Decode(349, 7200, 21);
        }

        /// <summary>
        /// Bytes 7221 to 7245 (25 bytes); slot 351 begins at 7246.
        /// </summary>
        public static string GetString350()
        {
            return CachedStrings[350] ?? Decode(350, 7221, 25);
        }

        /// <summary>
        /// Bytes 7246 to 7282 (37 bytes); slot 352 begins at 7283.
        /// </summary>
        public static string GetString351()
        {
            return CachedStrings[351] ?? Decode(351, 7246, 37);
        }

        /// <summary>
        /// Bytes 7283 to 7301 (19 bytes); slot 353 begins at 7302.
        /// </summary>
        public static string GetString352()
        {
            return CachedStrings[352] ?? Decode(352, 7283, 19);
        }

        /// <summary>
        /// Bytes 7302 to 7324 (23 bytes); slot 354 begins at 7325.
        /// </summary>
        public static string GetString353()
        {
            return CachedStrings[353] ?? Decode(353, 7302, 23);
        }

        /// <summary>
        /// Bytes 7325 to 7359 (35 bytes); slot 355 begins at 7360.
        /// </summary>
        public static string GetString354()
        {
            return CachedStrings[354] ?? Decode(354, 7325, 35);
        }

        /// <summary>
        /// Bytes 7360 to 7376 (17 bytes); slot 356 begins at 7377.
        /// </summary>
        public static string GetString355()
        {
            return CachedStrings[355] ?? Decode(355, 7360, 17);
        }

        /// <summary>
        /// Bytes 7377 to 7400 (24 bytes); slot 357 begins at 7401.
        /// </summary>
        public static string GetString356()
        {
            return CachedStrings[356] ?? Decode(356, 7377, 24);
        }

        /// <summary>
        /// Bytes 7401 to 7423 (23 bytes); slot 358 begins at 7424.
        /// </summary>
        public static string GetString357()
        {
            return CachedStrings[357] ?? Decode(357, 7401, 23);
        }

        /// <summary>
        /// Bytes 7424 to 7455 (32 bytes); slot 359 begins at 7456.
        /// </summary>
        public static string GetString358()
        {
            return CachedStrings[358] ?? Decode(358, 7424, 32);
        }

        /// <summary>
        /// Bytes 7456 to 7467 (12 bytes); slot 360 begins at 7468.
        /// </summary>
        public static string GetString359()
        {
            return CachedStrings[359] ?? Decode(359, 7456, 12);
        }

        /// <summary>
        /// Bytes 7468 to 7483 (16 bytes); slot 361 begins at 7484.
        /// </summary>
        public static string GetString360()
        {
            return CachedStrings[360] ?? Decode(360, 7468, 16);
        }

        /// <summary>
        /// Bytes 7484 to 7554 (71 bytes); slot 362 begins at 7555.
        /// </summary>
        public static string GetString361()
        {
            return CachedStrings[361] ?? Decode(361, 7484, 71);
        }

        /// <summary>
        /// Bytes 7555 to 7570 (16 bytes); slot 363 begins at 7571.
        /// </summary>
        public static string GetString362()
        {
            return CachedStrings[362] ?? Decode(362, 7555, 16);
        }

        /// <summary>
        /// Bytes 7571 to 7645 (75 bytes); slot 364 begins at 7646.
        /// </summary>
        public static string GetString363()
        {
            return CachedStrings[363] ?? Decode(363, 7571, 75);
        }

        /// <summary>
        /// Bytes 7646 to 7751 (106 bytes); slot 365 begins at 7752.
        /// </summary>
        public static string GetString364()
        {
            return CachedStrings[364] ?? Decode(364, 7646, 106);
        }

        /// <summary>
        /// Bytes 7752 to 7829 (78 bytes); slot 366 begins at 7830.
        /// </summary>
        public static string GetString365()
        {
            return CachedStrings[365] ?? Decode(365, 7752, 78);
        }

        /// <summary>
        /// Bytes 7830 to 7938 (109 bytes); slot 367 begins at 7939.
        /// </summary>
        public static string GetString366()
        {
            return CachedStrings[366] ?? Decode(366, 7830, 109);
        }

        /// <summary>
        /// Bytes 7939 to 8049 (111 bytes); slot 368 begins at 8050.
        /// </summary>
        public static string GetString367()
        {
            return CachedStrings[367] ?? Decode(367, 7939, 111);
        }

        /// <summary>
        /// Bytes 8050 to 8125 (76 bytes); slot 369 begins at 8126.
        /// </summary>
        public static string GetString368()
        {
            return CachedStrings[368] ?? Decode(368, 8050, 76);
        }

        /// <summary>
        /// Bytes 8126 to 8217 (92 bytes); slot 370 begins at 8218.
        /// </summary>
        public static string GetString369()
        {
            return CachedStrings[369] ?? Decode(369, 8126, 92);
        }

        /// <summary>
        /// Bytes 8218 to 8310 (93 bytes); slot 371 begins at 8311.
        /// </summary>
        public static string GetString370()
        {
            return CachedStrings[370] ?? Decode(370, 8218, 93);
        }

        /// <summary>
        /// Bytes 8311 to 8344 (34 bytes); slot 372 begins at 8345.
        /// </summary>
        public static string GetString371()
        {
            return CachedStrings[371] ?? Decode(371, 8311, 34);
        }

        /// <summary>
        /// Bytes 8345 to 8404 (60 bytes); slot 373 begins at 8405.
        /// </summary>
        public static string GetString372()
        {
            return CachedStrings[372] ?? Decode(372, 8345, 60);
        }

        /// <summary>
        /// Bytes 8405 to 8443 (39 bytes); slot 374 begins at 8444.
        /// </summary>
        public static string GetString373()
        {
            return CachedStrings[373] ?? Decode(373, 8405, 39);
        }

        /// <summary>
        /// Bytes 8444 to 8490 (47 bytes); slot 375 begins at 8491.
        /// </summary>
        public static string GetString374()
        {
            return CachedStrings[374] ?? Decode(374, 8444, 47);
        }

        /// <summary>
        /// Bytes 8491 to 8505 (15 bytes); slot 376 begins at 8506.
        /// </summary>
        public static string GetString375()
        {
            return CachedStrings[375] ?? Decode(375, 8491, 15);
        }

        /// <summary>
        /// Bytes 8506 to 8575 (70 bytes); slot 377 begins at 8576.
        /// </summary>
        public static string GetString376()
        {
            return CachedStrings[376] ?? Decode(376, 8506, 70);
        }

        /// <summary>
        /// Bytes 8576 to 8649 (74 bytes); slot 378 begins at 8650.
        /// </summary>
        public static string GetString377()
        {
            return CachedStrings[377] ?? Decode(377, 8576, 74);
        }

        /// <summary>
        /// Bytes 8650 to 8754 (105 bytes); slot 379 begins at 8755.
        /// </summary>
        public static string GetString378()
        {
            return CachedStrings[378] ?? Decode(378, 8650, 105);
        }

        /// <summary>
        /// Bytes 8755 to 8831 (77 bytes); slot 380 begins at 8832.
        /// </summary>
        public static string GetString379()
        {
            return CachedStrings[379] ?? Decode(379, 8755, 77);
        }

        /// <summary>
        /// Bytes 8832 to 8939 (108 bytes); slot 381 begins at 8940.
        /// </summary>
        public static string GetString380()
        {
            return CachedStrings[380] ?? Decode(380, 8832, 108);
        }

        /// <summary>
        /// Bytes 8940 to 9049 (110 bytes); slot 382 begins at 9050.
        /// </summary>
        public static string GetString381()
        {
            return CachedStrings[381] ?? Decode(381, 8940, 110);
        }

        /// <summary>
        /// Bytes 9050 to 9124 (75 bytes); slot 383 begins at 9125.
        /// </summary>
        public static string GetString382()
        {
            return CachedStrings[382] ?? Decode(382, 9050, 75);
        }

        /// <summary>
        /// Bytes 9125 to 9215 (91 bytes); slot 384 begins at 9216.
        /// </summary>
        public static string GetString383()
        {
            return CachedStrings[383] ?? Decode(383, 9125, 91);
        }

        /// <summary>
        /// Bytes 9216 to 9307 (92 bytes); slot 385 begins at 9308.
        /// </summary>
        public static string GetString384()
        {
            return CachedStrings[384] ?? Decode(384, 9216, 92);
        }

        /// <summary>
        /// Bytes 9308 to 9340 (33 bytes); slot 386 begins at 9341.
        /// </summary>
        public static string GetString385()
        {
            return CachedStrings[385] ?? Decode(385, 9308, 33);
        }

        /// <summary>
        /// Bytes 9341 to 9399 (59 bytes); slot 387 begins at 9400.
        /// </summary>
        public static string GetString386()
        {
            return CachedStrings[386] ?? Decode(386, 9341, 59);
        }

        /// <summary>
        /// Bytes 9400 to 9437 (38 bytes); slot 388 begins at 9438.
        /// </summary>
        public static string GetString387()
        {
            return CachedStrings[387] ?? Decode(387, 9400, 38);
        }

        /// <summary>
        /// Bytes 9438 to 9483 (46 bytes); slot 389 begins at 9484.
        /// </summary>
        public static string GetString388()
        {
            return CachedStrings[388] ?? Decode(388, 9438, 46);
        }

        /// <summary>
        /// Bytes 9484 to 9520 (37 bytes); slot 390 begins at 9521.
        /// </summary>
        public static string GetString389()
        {
            return CachedStrings[389] ?? Decode(389, 9484, 37);
        }

        /// <summary>
        /// Bytes 9521 to 9595 (75 bytes); slot 391 begins at 9596.
        /// </summary>
        public static string GetString390()
        {
            return CachedStrings[390] ?? Decode(390, 9521, 75);
        }

        /// <summary>
        /// Bytes 9596 to 9674 (79 bytes); slot 392 begins at 9675.
        /// </summary>
        public static string GetString391()
        {
            return CachedStrings[391] ?? Decode(391, 9596, 79);
        }

        /// <summary>
        /// Bytes 9675 to 9784 (110 bytes); slot 393 begins at 9785.
        /// </summary>
        public static string GetString392()
        {
            return CachedStrings[392] ?? Decode(392, 9675, 110);
        }

        /// <summary>
        /// Bytes 9785 to 9866 (82 bytes); slot 394 begins at 9867.
        /// </summary>
        public static string GetString393()
        {
            return CachedStrings[393] ?? Decode(393, 9785, 82);
        }

        /// <summary>
        /// Bytes 9867 to 9979 (113 bytes); slot 395 begins at 9980.
        /// </summary>
        public static string GetString394()
        {
            return CachedStrings[394] ?? Decode(394, 9867, 113);
        }

        /// <summary>
        /// Bytes 9980 to 10094 (115 bytes); slot 396 begins at 10095.
        /// </summary>
        public static string GetString395()
        {
            return CachedStrings[395] ?? Decode(395, 9980, 115);
        }

        /// <summary>
        /// Bytes 10095 to 10174 (80 bytes); slot 397 begins at 10175.
        /// </summary>
        public static string GetString396()
        {
            return CachedStrings[396] ?? Decode(396, 10095, 80);
        }

        /// <summary>
        /// Bytes 10175 to 10194 (20 bytes); slot 398 begins at 10195.
        /// </summary>
        public static string GetString397()
        {
            return CachedStrings[397] ?? Decode(397, 10175, 20);
        }

        /// <summary>
        /// Bytes 10195 to 10220 (26 bytes); slot 399 begins at 10221.
        /// </summary>
        public static string GetString398()
        {
            return CachedStrings[398] ?? Decode(398, 10195, 26);
        }

        /// <summary>
        /// Bytes 10221 to 10229 (9 bytes); slot 400 begins at 10230.
        /// </summary>
        public static string GetString399()
        {
            return CachedStrings[399] ?? Decode(399, 10221, 9);
        }

        /// <summary>
        /// Bytes 10230 to 10243 (14 bytes); slot 401 begins at 10244.
        /// </summary>
        public static string GetString400()
        {
            return CachedStrings[400] ?? Decode(400, 10230, 14);
        }

        /// <summary>
        /// Bytes 10244 to 10253 (10 bytes); slot 402 begins at 10254.
        /// </summary>
        public static string GetString401()
        {
            return CachedStrings[401] ?? Decode(401, 10244, 10);
        }

        /// <summary>
        /// Bytes 10254 to 10265 (12 bytes); slot 403 begins at 10266.
        /// </summary>
        public static string GetString402()
        {
            return CachedStrings[402] ?? Decode(402, 10254, 12);
        }

        /// <summary>
        /// Bytes 10266 to 10273 (8 bytes); slot 404 begins at 10274.
        /// </summary>
        public static string GetString403()
        {
            return CachedStrings[403] ?? Decode(403, 10266, 8);
        }

        /// <summary>
        /// Bytes 10274 to 10285 (12 bytes); slot 405 begins at 10286.
        /// </summary>
        public static string GetString404()
        {
            return CachedStrings[404] ?? Decode(404, 10274, 12);
        }

        /// <summary>
        /// Bytes 10286 to 10297 (12 bytes); slot 406 begins at 10298.
        /// </summary>
        public static string GetString405()
        {
            return CachedStrings[405] ?? Decode(405, 10286, 12);
        }

        /// <summary>
        /// Bytes 10298 to 10306 (9 bytes); slot 407 begins at 10307.
        /// </summary>
        public static string GetString406()
        {
            return CachedStrings[406] ?? Decode(406, 10298, 9);
        }

        /// <summary>
        /// Bytes 10307 to 10327 (21 bytes); slot 408 begins at 10328.
        /// </summary>
        public static string GetString407()
        {
            return CachedStrings[407] ?? Decode(407, 10307, 21);
        }

        /// <summary>
        /// Bytes 10328 to 10352 (25 bytes); slots 408 to 412 are each 25 bytes long, so they start
        /// 25 apart.
        /// </summary>
        public static string GetString408()
        {
            return CachedStrings[408] ?? Decode(408, 10328, 25);
        }

        /// <summary>
        /// Bytes 10353 to 10377 (25 bytes); slot 410 begins at 10378.
        /// </summary>
        public static string GetString409()
        {
            return CachedStrings[409] ?? Decode(409, 10353, 25);
        }

        /// <summary>
        /// Bytes 10378 to 10402 (25 bytes); slot 411 begins at 10403.
        /// </summary>
        public static string GetString410()
        {
            return CachedStrings[410] ?? Decode(410, 10378, 25);
        }

        /// <summary>
        /// Bytes 10403 to 10427 (25 bytes); slot 412 begins at 10428.
        /// </summary>
        public static string GetString411()
        {
            return CachedStrings[411] ?? Decode(411, 10403, 25);
        }

        /// <summary>
        /// Bytes 10428 to 10452 (25 bytes); slot 413 begins at 10453.
        /// </summary>
        public static string GetString412()
        {
            return CachedStrings[412] ?? Decode(412, 10428, 25);
        }

        /// <summary>
        /// Bytes 10453 to 10459 (7 bytes); slot 414 begins at 10460.
        /// </summary>
        public static string GetString413()
        {
            return CachedStrings[413] ?? Decode(413, 10453, 7);
        }

        /// <summary>
        /// Bytes 10460 to 10487 (28 bytes); slot 415 begins at 10488.
        /// </summary>
        public static string GetString414()
        {
            return CachedStrings[414] ?? Decode(414, 10460, 28);
        }

        /// <summary>
        /// Bytes 10488 to 10501 (14 bytes); slot 416 begins at 10502.
        /// </summary>
        public static string GetString415()
        {
            return CachedStrings[415] ?? Decode(415, 10488, 14);
        }

        /// <summary>
        /// Bytes 10502 to 10519 (18 bytes); slot 417 begins at 10520.
        /// </summary>
        public static string GetString416()
        {
            return CachedStrings[416] ?? Decode(416, 10502, 18);
        }

        /// <summary>
        /// Bytes 10520 to 10553 (34 bytes); slot 418 begins at 10554.
        /// </summary>
        public static string GetString417()
        {
            return CachedStrings[417] ?? Decode(417, 10520, 34);
        }

        /// <summary>
        /// Bytes 10554 to 10567 (14 bytes); slot 419 begins at 10568.
        /// </summary>
        public static string GetString418()
        {
            return CachedStrings[418] ?? Decode(418, 10554, 14);
        }

        /// <summary>
        /// Bytes 10568 to 10575 (8 bytes); slot 420 begins at 10576.
        /// </summary>
        public static string GetString419()
        {
            return CachedStrings[419] ?? Decode(419, 10568, 8);
        }

        /// <summary>
        /// Bytes 10576 to 10604 (29 bytes); slot 421 begins at 10605.
        /// </summary>
        public static string GetString420()
        {
            return CachedStrings[420] ?? Decode(420, 10576, 29);
        }

        /// <summary>
        /// Bytes 10605 to 10610 (6 bytes); slot 422 begins at 10611.
        /// </summary>
        public static string GetString421()
        {
            return CachedStrings[421] ?? Decode(421, 10605, 6);
        }

        /// <summary>
        /// Bytes 10611 to 10625 (15 bytes); slot 423 begins at 10626.
        /// </summary>
        public static string GetString422()
        {
            return CachedStrings[422] ?? Decode(422, 10611, 15);
        }

        /// <summary>
        /// Bytes 10626 to 10642 (17 bytes); slot 424 begins at 10643.
        /// </summary>
        public static string GetString423()
        {
            return CachedStrings[423] ?? Decode(423, 10626, 17);
        }

        /// <summary>
        /// Bytes 10643 to 10655 (13 bytes); slot 425 begins at 10656.
        /// </summary>
        public static string GetString424()
        {
            return CachedStrings[424] ?? Decode(424, 10643, 13);
        }

        /// <summary>
        /// Bytes 10656 to 10667 (12 bytes); slot 426 begins at 10668.
        /// </summary>
        public static string GetString425()
        {
            return CachedStrings[425] ?? Decode(425, 10656, 12);
        }

        /// <summary>
        /// Bytes 10668 to 10705 (38 bytes); slot 427 begins at 10706.
        /// </summary>
        public static string GetString426()
        {
            return CachedStrings[426] ?? Decode(426, 10668, 38);
        }

        /// <summary>
        /// Bytes 10706 to 10741 (36 bytes); slot 428 begins at 10742.
        /// </summary>
        public static string GetString427()
        {
            return CachedStrings[427] ?? Decode(427, 10706, 36);
        }

        /// <summary>
        /// Bytes 10742 to 10823 (82 bytes); slot 429 begins at 10824.
        /// </summary>
        public static string GetString428()
        {
            return CachedStrings[428] ?? Decode(428, 10742, 82);
        }

        /// <summary>
        /// Bytes 10824 to 10844 (21 bytes); slot 430 begins at 10845.
        /// </summary>
        public static string GetString429()
        {
            return CachedStrings[429] ?? Decode(429, 10824, 21);
        }

        /// <summary>
        /// Bytes 10845 to 10879 (35 bytes); slot 431 begins at 10880.
        /// </summary>
        public static string GetString430()
        {
            return CachedStrings[430] ?? Decode(430, 10845, 35);
        }

        /// <summary>
        /// Bytes 10880 to 10915 (36 bytes); slot 432 begins at 10916.
        /// </summary>
        public static string GetString431()
        {
            return CachedStrings[431] ?? Decode(431, 10880, 36);
        }

        /// <summary>
        /// Bytes 10916 to 10982 (67 bytes); slot 433 begins at 10983.
        /// </summary>
        public static string GetString432()
        {
            return CachedStrings[432] ?? Decode(432, 10916, 67);
        }

        /// <summary>
        /// Bytes 10983 to 11004 (22 bytes); slot 434 begins at 11005.
        /// </summary>
        public static string GetString433()
        {
            return CachedStrings[433] ?? Decode(433, 10983, 22);
        }

        /// <summary>
        /// Bytes 11005 to 11039 (35 bytes); slot 435 begins at 11040.
        /// </summary>
        public static string GetString434()
        {
            return CachedStrings[434] ?? Decode(434, 11005, 35);
        }

        /// <summary>
        /// Bytes 11040 to 11120 (81 bytes); slot 436 begins at 11121.
        /// </summary>
        public static string GetString435()
        {
            return CachedStrings[435] ?? Decode(435, 11040, 81);
        }

        /// <summary>
        /// Bytes 11121 to 11152 (32 bytes); slot 437 begins at 11153.
        /// </summary>
        public static string GetString436()
        {
            return CachedStrings[436] ?? Decode(436, 11121, 32);
        }

        /// <summary>
        /// Bytes 11153 to 11183 (31 bytes); slot 438 begins at 11184.
        /// </summary>
        public static string GetString437()
        {
            return CachedStrings[437] ?? Decode(437, 11153, 31);
        }

        /// <summary>
        /// Bytes 11184 to 11242 (59 bytes); slot 439 begins at 11243.
        /// </summary>
        public static string GetString438()
        {
            return CachedStrings[438] ?? Decode(438, 11184, 59);
        }

        /// <summary>
        /// Bytes 11243 to 11253 (11 bytes); slot 440 begins at 11254.
        /// </summary>
        public static string GetString439()
        {
            return CachedStrings[439] ?? Decode(439, 11243, 11);
        }

        /// <summary>
        /// Bytes 11254 to 11276 (23 bytes); slot 441 begins at 11277.
        /// </summary>
        public static string GetString440()
        {
            return CachedStrings[440] ?? Decode(440, 11254, 23);
        }

        /// <summary>
        /// Bytes 11277 to 11359 (83 bytes); slot 442 begins at 11360.
        /// </summary>
        public static string GetString441()
        {
            return CachedStrings[441] ?? Decode(441, 11277, 83);
        }

        /// <summary>
        /// Bytes 11360 to 11380 (21 bytes); slot 443 begins at 11381.
        /// </summary>
        public static string GetString442()
        {
            return CachedStrings[442] ?? Decode(442, 11360, 21);
        }

        /// <summary>
        /// Bytes 11381 to 11387 (7 bytes); slot 444 begins at 11388.
        /// </summary>
        public static string GetString443()
        {
            return CachedStrings[443] ?? Decode(443, 11381, 7);
        }

        /// <summary>
        /// Bytes 11388 to 11396 (9 bytes); slot 445 begins at 11397.
        /// </summary>
        public static string GetString444()
        {
            return CachedStrings[444] ?? Decode(444, 11388, 9);
        }

        /// <summary>
        /// Bytes 11397 to 11401 (5 bytes); slot 446 begins at 11402.
        /// </summary>
        public static string GetString445()
        {
            return CachedStrings[445] ?? Decode(445, 11397, 5);
        }

        /// <summary>
        /// Bytes 11402 to 11406 (5 bytes); slot 447 begins at 11407.
        /// </summary>
        public static string GetString446()
        {
            return CachedStrings[446] ?? Decode(446, 11402, 5);
        }

        /// <summary>
        /// Bytes 11407 to 11454 (48 bytes); slot 448 begins at 11455.
        /// </summary>
        public static string GetString447()
        {
            return CachedStrings[447] ?? Decode(447, 11407, 48);
        }

        /// <summary>
        /// Bytes 11455 to 11465 (11 bytes); slot 449 begins at 11466.
        /// </summary>
        public static string GetString448()
        {
            return CachedStrings[448] ?? Decode(448, 11455, 11);
        }

        /// <summary>
        /// Bytes 11466 to 11487 (22 bytes); slot 450 begins at 11488.
        /// </summary>
        public static string GetString449()
        {
            return CachedStrings[449] ?? Decode(449, 11466, 22);
        }

        /// <summary>
        /// Bytes 11488 to 11511 (24 bytes); slot 451 begins at 11512.
        /// </summary>
        public static string GetString450()
        {
            return CachedStrings[450] ?? Decode(450, 11488, 24);
        }

        /// <summary>
        /// Bytes 11512 to 11530 (19 bytes); slot 452 begins at 11531.
        /// </summary>
        public static string GetString451()
        {
            return CachedStrings[451] ?? Decode(451, 11512, 19);
        }

        /// <summary>
        /// Bytes 11531 to 11550 (20 bytes); slot 453 begins at 11551.
        /// </summary>
        public static string GetString452()
        {
            return CachedStrings[452] ?? Decode(452, 11531, 20);
        }

        /// <summary>
        /// Bytes 11551 to 11561 (11 bytes); slot 454 begins at 11562.
        /// </summary>
        public static string GetString453()
        {
            return CachedStrings[453] ?? Decode(453, 11551, 11);
        }

        /// <summary>
        /// Single byte 11562, so at most one character; slot 455 begins at 11563.
        /// </summary>
        public static string GetString454()
        {
            return CachedStrings[454] ?? Decode(454, 11562, 1);
        }

        /// <summary>
        /// The last slot reads bytes 11563 to 11591 (29 bytes). The table therefore needs at least
        /// 11592 bytes, and a new slot appended after it would start at 11592.
        /// </summary>
        public static string GetString455()
        {
            return CachedStrings[455] ?? Decode(455, 11563, 29);
        }

        /// <summary>
        /// Runs once, before the first access to either static field or any accessor. That order
        /// guarantees CachedStrings exists and EncodedBytes is already unscrambled when Decode
        /// first reads it.
        /// </summary>
        static StringTable()
        {
            // Every slot starts as null, which the accessors' ?? checks read as not yet decoded.
            // The length 456 matches the accessor count, 0 through 455.
            CachedStrings = new string[456];
            // The scrambled table whose slices the accessors address by offset and count.
            // Inserting or removing bytes shifts every later slice, so each following offset must
            // move by the same amount.
            EncodedBytes = new byte[]{249, 228, 238, 253, 249, 238, 254, 232, 254, 231, 197, 205, 202, 251, 224, 225, 234, 246, 239, 148, 240, 244, 234,
            240, 251, 192, 254, 212, 194, 219, 213, 193, 239, 229, 235, 240, 207, 225, 237, 225, 251, 240, 233, 242, 210, 213, 209, 192, 217,
            243, 253, 250, 245, 214, 239, 211, 247, 231, 252, 240, 226, 242, 250, 246, 147, 170, 134, 136, 130, 150, 159, 132, 145, 195, 135,
            132, 146, 199, 146, 132, 150, 142, 157, 217, 152, 141, 147, 144, 210, 129, 149, 150, 159, 132, 128, 135, 179, 235, 174, 168, 167,
            163, 169, 169, 226, 239, 224, 162, 167, 178, 183, 160, 250, 185, 161, 227, 254, 255, 167, 237, 175, 154, 190, 162, 162, 182, 184,
            185, 122, 74, 92, 65, 85, 31, 81, 113, 89, 18, 93, 104, 72, 84, 80, 68, 86, 87, 104, 88, 74, 87, 28, 91, 64, 92, 93, 17, 100, 82,
            83, 92, 121, 127, 122, 112, 46, 53, 44, 65, 99, 118, 110, 98, 110, 39, 98, 119, 117, 118, 56, 112, 112, 105, 125, 113, 123, 119,
            48, 97, 119, 99, 124, 53, 80, 75, 45, 17, 7, 27, 76, 67, 76, 77, 44, 0, 19, 9, 7, 13, 90, 29, 10, 22, 19, 95, 10, 28, 30, 26, 20,
            81, 6, 22, 0, 29, 106, 113, 104, 0, 32, 111, 47, 37, 39, 32, 43, 97, 35, 63, 33, 38, 47, 47, 57, 48, 48, 56, 124, 45, 51, 39, 56,
            127, 118, 119, 47, 101, 215, 129, 134, 205, 194, 195, 140, 141, 130, 237, 213, 204, 134, 200, 194, 133, 222, 215, 212, 153, 215,
            204, 156, 198, 130, 206, 203, 129, 203, 151, 218, 218, 254, 171, 238, 230, 251, 225, 232, 172, 249, 179, 253, 161, 239, 244, 164,
            235, 245, 239, 184, 234, 247, 248, 242, 248, 246, 179, 231, 248, 226, 255, 180, 225, 152, 158, 155, 157, 139, 139, 204, 174, 163,
            201, 206, 132, 158, 130, 196, 197, 218, 181, 141, 148, 222, 144, 154, 221, 151, 139, 149, 209, 159, 132, 212, 142, 250, 182, 129,
            167, 238, 172, 164, 168, 161, 168, 224, 164, 190, 162, 167, 176, 174, 186, 177, 183, 185, 255, 176, 180, 176, 161, 177, 163, 191,
            178, 167, 251, 10, 11, 83, 25, 83, 84, 28, 80, 107, 77, 0, 66, 78, 66, 71, 78, 26, 75, 74, 86, 93, 90, 79, 78, 18, 67, 81, 69, 94,
            25, 20, 21, 113, 59, 117, 90, 65, 73, 88, 90, 67, 81, 69, 93, 75, 110, 103, 119, 117, 104, 119, 127, 106, 67, 75, 116, 124, 119,
            127, 102, 101, 75, 87, 96, 24, 25, 13, 7, 26, 57, 9, 31, 17, 10, 15, 15, 58, 50, 10, 12, 20, 8, 12, 24, 18, 19, 32, 57, 54, 35, 61,
            38, 91, 57, 63, 35, 7, 15, 33, 58, 62, 35, 45, 52, 20, 38, 50, 50, 47, 40, 42, 12, 52, 123, 59, 49, 59, 60, 55, 125, 54, 58, 35,
            33, 58, 54, 45, 117, 220, 206, 218, 218, 199, 192, 194, 131, 130, 131, 219, 145, 219, 244, 207, 204, 202, 155, 206, 216, 210, 214,
            216, 220, 198, 214, 144, 210, 211, 197, 192, 220, 236, 226, 235, 232, 250, 234, 255, 173, 235, 237, 160, 245, 238, 238, 247, 165,
            236, 254, 234, 234, 247, 240, 242, 218, 247, 253, 189, 196, 197, 212, 251, 227, 143, 153, 156, 201, 154, 128, 204, 137, 131, 151,
            133, 193, 146, 142, 137, 128, 218, 136, 140, 139, 151, 145, 155, 221, 151, 129, 130, 158, 132, 180, 155, 131, 175, 185, 188, 233,
            186, 160, 236, 169, 163, 183, 165, 225, 178, 174, 169, 160, 250, 190, 170, 171, 177, 173, 145, 178, 167, 160, 181, 146, 163, 165,
            167, 186, 88, 109, 71, 91, 67, 112, 106, 66, 80, 78, 99, 77, 73, 84, 77, 75, 93, 19, 67, 9, 67, 22, 24, 73, 90, 90, 67, 31, 116,
            86, 87, 94, 109, 121, 103, 124, 96, 107, 69, 96, 99, 100, 101, 76, 105, 114, 119, 96, 89, 110, 106, 106, 113, 109, 90, 114, 96,
            126, 67, 121, 119, 101, 113, 88, 5, 30, 27, 12, 34, 0, 11, 30, 14, 12, 7, 62, 72, 19, 28, 17, 1, 47, 17, 20, 27, 12, 8, 28, 31, 3,
            74, 60, 59, 90, 16, 17, 106, 3, 0, 115, 35, 34, 118, 62, 49, 109, 38, 39, 32, 58, 100, 30, 33, 23, 61, 47, 59, 51, 102, 40, 97,
            46, 13, 10, 11, 119, 47, 24, 207, 216, 219, 200, 201, 202, 150, 193, 200, 222, 219, 239, 195, 208, 232, 204, 212, 222, 197, 194,
            251, 199, 223, 216, 194, 199, 217, 222, 216, 202, 207, 225, 235, 236, 198, 232, 227, 234, 241, 173, 238, 236, 231, 230, 227, 245,
            164, 236, 244, 242, 236, 252, 250, 228, 200, 252, 245, 221, 241, 252, 243, 234, 180, 249, 133, 140, 143, 140, 156, 207, 133, 131,
            139, 151, 133, 133, 198, 129, 133, 140, 150, 158, 156, 195, 196, 190, 201, 207, 194, 178, 193, 176, 194, 218, 197, 194, 242, 251,
            229, 253, 136, 137, 250, 224, 128, 135, 241, 249, 235, 246, 242, 242, 233, 239, 235, 154, 235, 158, 154, 236, 228, 148, 133, 152,
            146, 148, 238, 137, 122, 89, 71, 78, 92, 78, 65, 105, 67, 87, 65, 125, 93, 23, 89, 121, 126, 127, 104, 116, 105, 18, 114, 118,
            100, 126, 48, 88, 88, 65, 85, 89, 99, 111, 40, 121, 124, 96, 111, 104, 113, 112, 101, 114, 38, 107, 97, 107, 125, 111, 112, 57,
            101, 47, 97, 91, 123, 125, 116, 49, 102, 101, 123, 118, 15, 24, 27, 73, 78, 9, 13, 4, 14, 6, 4, 77, 70, 33, 13, 11, 30, 91, 8, 11,
            17, 28, 25, 14, 1, 83, 11, 65, 11, 87, 27, 27, 106, 56, 45, 58, 61, 38, 35, 35, 98, 56, 113, 60, 102, 33, 37, 44, 54, 62, 60,
            117, 126, 36, 110, 32, 58, 58, 52, 52, 53, 34, 38, 38, 197, 217, 219, 193, 193, 216, 207, 216, 208, 208, 207, 211, 233, 215, 193,
            203, 234, 201, 215, 218, 219, 204, 207, 157, 192, 214, 196, 196, 196, 217, 148, 206, 186, 246, 217, 252, 235, 253, 245, 203, 247,
            239, 236, 209, 244, 232, 231, 224, 233, 232, 209, 244, 255, 248, 249, 211, 243, 254, 245, 177, 228, 242, 224, 224, 152, 133, 200,
            146, 222, 146, 183, 184, 149, 147, 181, 149, 143, 139, 141, 145, 131, 166, 216, 190, 155, 139, 172, 143, 157, 144, 149, 130, 133,
            177, 157, 153, 175, 165, 169, 164, 171, 239, 170, 172, 171, 175, 238, 225, 135, 183, 180, 169, 179, 184, 185, 173, 183, 176, 178,
            155, 160, 178, 189, 180, 158, 184, 167, 161, 4, 78, 80, 76, 117, 122, 91, 93, 119, 87, 73, 77, 79, 83, 93, 120, 26, 92, 93, 77,
            30, 79, 78, 82, 81, 86, 67, 66, 22, 89, 85, 88, 111, 43, 110, 104, 103, 99, 34, 45, 89, 70, 97, 114, 127, 74, 97, 104, 117, 105,
            97, 68, 62, 120, 121, 105, 50, 86, 81, 92, 54, 103, 102, 122, 9, 14, 27, 26, 78, 1, 13, 0, 7, 67, 6, 0, 15, 11, 74, 69, 42, 18, 8,
            28, 94, 17, 29, 16, 23, 83, 25, 2, 86, 18, 25, 5, 62, 50, 19, 25, 39, 63, 41, 14, 46, 42, 37, 47, 50, 26, 100, 22, 46, 52, 40,
            121, 37, 111, 33, 125, 38, 50, 35, 58, 122, 119, 39, 33, 203, 223, 221, 218, 142, 212, 157, 208, 249, 243, 201, 209, 195, 228,
            200, 204, 223, 213, 204, 228, 158, 232, 221, 212, 198, 147, 214, 222, 196, 151, 192, 212, 249, 224, 168, 236, 246, 230, 248, 232,
            230, 175, 160, 242, 242, 230, 240, 240, 233, 187, 227, 169, 227, 196, 204, 244, 226, 246, 211, 253, 255, 242, 250, 225, 183, 203,
            187, 157, 129, 159, 204, 150, 210, 158, 192, 149, 135, 148, 143, 197, 153, 148, 149, 137, 146, 154, 136, 152, 150, 223, 208, 130,
            130, 150, 128, 128, 185, 235, 179, 248, 179, 148, 156, 164, 178, 166, 131, 173, 175, 162, 170, 177, 135, 251, 143, 184, 183, 171,
            252, 253, 166, 178, 163, 186, 246, 178, 172, 188, 94, 78, 76, 9, 75, 93, 94, 66, 80, 15, 0, 122, 118, 78, 84, 64, 121, 87, 81,
            92, 80, 75, 97, 29, 18, 93, 95, 69, 22, 68, 64, 84, 120, 127, 109, 109, 47, 47, 97, 126, 101, 57, 32, 33, 117, 115, 101, 119,
            110, 53, 56, 124, 102, 124, 121, 109, 102, 122, 127, 127, 54, 114, 122, 113, 95, 94, 41, 42, 42, 46, 93, 92, 79, 80, 33, 82, 84,
            74, 80, 32, 72, 77, 85, 65, 71, 76, 68, 80, 52, 69, 50, 64, 65, 64, 65, 76, 9, 124, 113, 127, 3, 32, 57, 62, 39, 2, 46, 37, 13,
            34, 61, 32, 44, 62, 54, 45, 17, 49, 15, 36, 33, 39, 53, 60, 97, 110, 103, 97, 239, 157, 144, 159, 131, 233, 232, 157, 149, 142,
            148, 151, 147, 148, 137, 156, 143, 143, 140, 148, 248, 254, 139, 251, 129, 241, 243, 133, 128, 135, 129, 243, 206, 238, 228, 229,
            174, 203, 229, 254, 242, 239, 225, 248, 166, 202, 229, 235, 251, 252, 253, 235, 190, 209, 249, 233, 229, 252, 226, 250, 182, 196,
            241, 231, 156, 130, 139, 140, 160, 128, 152, 205, 131, 195, 150, 128, 138, 142, 128, 197, 138, 146, 136, 156, 222, 145, 157, 144,
            151, 183, 180, 161, 187, 218, 186, 190, 156, 134, 179, 249, 179, 144, 183, 252, 191, 152, 144, 168, 182, 162, 135, 169, 179, 190,
            182, 173, 131, 255, 155, 184, 166, 243, 191, 179, 165, 180, 161, 167, 79, 11, 70, 72, 67, 74, 12, 72, 90, 74, 84, 68, 66, 7, 69,
            86, 26, 72, 76, 86, 78, 79, 89, 89, 105, 99, 89, 65, 83, 116, 88, 92, 111, 101, 124, 84, 46, 72, 105, 121, 34, 108, 98, 114, 101,
            114, 118, 96, 58, 117, 121, 116, 123, 63, 121, 111, 96, 124, 98, 61, 54, 76, 68, 124, 26, 14, 43, 5, 7, 10, 2, 25, 63, 67, 64,
            55, 7, 11, 13, 1, 27, 15, 29, 41, 12, 16, 31, 24, 1, 0, 80, 33, 31, 7, 17, 59, 43, 38, 45, 105, 116, 20, 28, 36, 50, 38, 3, 45,
            47, 34, 42, 49, 7, 123, 120, 15, 63, 51, 53, 57, 51, 39, 53, 1, 36, 56, 55, 48, 217, 216, 136, 147, 241, 244, 252, 196, 210, 198,
            243, 196, 212, 209, 193, 215, 231, 155, 235, 205, 209, 207, 156, 157, 193, 214, 194, 199, 211, 197, 148, 193, 226, 249, 237, 232,
            234, 212, 220, 228, 242, 230, 211, 228, 244, 241, 225, 247, 199, 187, 203, 237, 255, 235, 233, 238, 178, 250, 227, 177, 237, 167,
            233, 185, 202, 159, 154, 144, 206, 155, 131, 205, 145, 151, 143, 145, 198, 207, 159, 212, 135, 212, 131, 203, 131, 214, 167, 173,
            155, 131, 149, 162, 147, 133, 130, 144, 184, 150, 232, 154, 171, 189, 186, 168, 176, 227, 174, 174, 178, 231, 167, 183, 191, 186,
            172, 188, 186, 243, 252, 177, 183, 178, 166, 180, 246, 249, 250, 251, 10, 88, 77, 91, 88, 74, 94, 13, 86, 75, 82, 68, 71, 67, 4,
            70, 85, 86, 72, 85, 91, 75, 89, 89, 18, 64, 85, 67, 64, 82, 70, 21, 126, 99, 122, 108, 111, 107, 44, 104, 112, 113, 111, 115, 42,
            39, 95, 85, 115, 107, 125, 74, 123, 109, 106, 120, 96, 78, 48, 49, 98, 127, 102, 112, 11, 15, 72, 12, 22, 6, 24, 35, 54, 67, 33,
            52, 50, 47, 43, 55, 51, 47, 33, 37, 48, 58, 40, 42, 61, 33, 59, 63, 34, 87, 53, 32, 30, 3, 7, 27, 7, 27, 21, 17, 3, 13, 15, 15,
            31, 10, 11, 16, 9, 123, 20, 22, 25, 16, 18, 6, 2, 58, 32, 52, 5, 50, 38, 35, 207, 217, 245, 137, 248, 206, 192, 196, 198, 194, 212,
            196, 246, 213, 203, 198, 223, 200, 203, 153, 238, 214, 204, 216, 252, 210, 221, 212, 140, 151, 193, 219, 225, 229, 231, 254, 224,
            175, 252, 228, 242, 230, 160, 244, 232, 243, 246, 240, 233, 239, 253, 253, 190, 252, 249, 239, 230, 250, 246, 248, 245, 246, 224,
            240, 177, 187, 129, 153, 139, 188, 137, 159, 148, 134, 146, 188, 198, 177, 133, 137, 147, 159, 153, 141, 155, 175, 142, 146, 145,
            150, 131, 130, 204, 215, 184, 144, 164, 172, 188, 161, 238, 170, 180, 189, 167, 160, 180, 164, 162, 231, 191, 245, 167, 251, 186,
            160, 170, 186, 175, 253, 176, 166, 164, 241, 173, 230, 169, 245, 72, 82, 92, 76, 93, 15, 94, 72, 67, 71, 100, 64, 82, 70, 4, 64,
            66, 75, 93, 90, 74, 90, 88, 29, 73, 3, 77, 17, 84, 78, 64, 80, 121, 43, 106, 124, 122, 47, 119, 60, 127, 35, 98, 120, 114, 98,
            119, 37, 104, 126, 121, 125, 69, 79, 117, 109, 119, 64, 117, 99, 96, 114, 102, 72, 74, 57, 13, 10, 11, 6, 26, 8, 32, 26, 20, 4,
            43, 2, 23, 22, 27, 28, 29, 10, 94, 12, 8, 28, 0, 7, 43, 33, 31, 7, 17, 38, 47, 57, 62, 44, 60, 18, 108, 31, 39, 32, 37, 40, 48,
            34, 6, 60, 46, 62, 21, 60, 45, 44, 61, 58, 55, 32, 106, 113, 13, 7, 61, 37, 207, 248, 205, 219, 216, 202, 222, 240, 130, 241, 197,
            194, 195, 206, 210, 192, 248, 194, 204, 220, 243, 218, 207, 206, 211, 212, 213, 194, 150, 210, 218, 209, 209, 219, 225, 249, 235,
            217, 237, 225, 235, 231, 225, 245, 233, 245, 217, 165, 221, 254, 236, 215, 255, 242, 249, 249, 194, 250, 224, 244, 213, 251, 253,
            240, 132, 159, 184, 155, 129, 140, 137, 158, 145, 170, 132, 193, 128, 134, 141, 137, 159, 159, 212, 217, 146, 158, 143, 137, 210,
            150, 130, 131, 153, 133, 212, 200, 234, 176, 248, 180, 149, 159, 165, 189, 167, 149, 161, 173, 175, 163, 165, 177, 181, 169, 133,
            249, 153, 186, 168, 147, 179, 190, 181, 181, 134, 190, 164, 176, 105, 71, 65, 76, 64, 91, 124, 95, 77, 64, 69, 82, 85, 110, 64,
            5, 92, 90, 81, 85, 91, 91, 16, 29, 97, 82, 86, 84, 102, 94, 68, 80, 66, 106, 102, 109, 98, 106, 44, 100, 108, 117, 97, 109, 111,
            99, 42, 94, 74, 114, 104, 124, 72, 126, 112, 116, 118, 114, 100, 126, 100, 74, 52, 82, 15, 31, 38, 8, 3, 10, 8, 61, 11, 19, 5,
            34, 10, 14, 1, 11, 14, 43, 10, 22, 29, 26, 15, 14, 59, 23, 80, 20, 14, 20, 17, 5, 62, 34, 39, 39, 98, 111, 41, 109, 127, 99, 19,
            42, 47, 55, 100, 51, 59, 55, 49, 61, 63, 43, 57, 125, 22, 23, 29, 113, 53, 50, 38, 33, 195, 205, 193, 202, 207, 219, 201, 141,
            203, 205, 128, 213, 206, 206, 215, 133, 204, 222, 202, 202, 215, 208, 210, 157, 233, 227, 217, 193, 211, 225, 213, 217, 227, 239,
            233, 253, 225, 253, 209, 173, 193, 235, 229, 226, 237, 167, 226, 236, 246, 254, 200, 248, 234, 247, 161, 230, 162, 238, 203, 193,
            255, 231, 241, 195, 139, 135, 129, 141, 143, 155, 131, 159, 191, 195, 163, 137, 131, 132, 143, 172, 137, 173, 153, 149, 151, 155,
            184, 185, 191, 211, 150, 144, 154, 132, 145, 166, 161, 162, 184, 233, 184, 174, 160, 164, 166, 162, 180, 164, 230, 131, 128, 136,
            250, 168, 189, 171, 168, 182, 191, 184, 242, 176, 181, 163, 162, 190, 178, 188, 73, 74, 92, 76, 14, 70, 66, 13, 86, 75, 73, 82,
            6, 81, 65, 87, 73, 82, 87, 87, 30, 79, 78, 82, 81, 86, 67, 66, 22, 89, 91, 65, 42, 109, 103, 124, 96, 107, 124, 127, 109, 96,
            101, 114, 117, 39, 106, 106, 110, 59, 109, 119, 119, 110, 105, 120, 85, 118, 100, 49, 102, 101, 123, 118, 15, 24, 27, 73, 12,
            22, 76, 3, 3, 14, 5, 65, 61, 55, 13, 21, 31, 45, 25, 21, 23, 27, 29, 9, 29, 1, 45, 81, 35, 25, 31, 27, 37, 60, 38, 105, 59, 60,
            41, 63, 98, 24, 16, 40, 54, 34, 18, 36, 54, 50, 60, 56, 42, 48, 46, 0, 114, 115, 51, 62, 56, 57, 49, 54, 222, 206, 204, 137, 199,
            193, 128, 141, 195, 192, 212, 200, 208, 194, 132, 198, 213, 213, 203, 214, 210, 218, 156, 212, 193, 147, 213, 220, 198, 195, 205,
            149, 227, 229, 251, 253, 239, 227, 224, 173, 242, 226, 244, 233, 239, 233, 242, 228, 246, 242, 252, 185, 238, 237, 243, 254, 247,
            224, 227, 202, 198, 254, 228, 240, 188, 138, 132, 128, 138, 142, 152, 130, 144, 190, 192, 168, 136, 148, 144, 132, 150, 151, 216,
            137, 159, 139, 148, 221, 137, 195, 141, 221, 214, 167, 134, 154, 169, 174, 187, 186, 238, 180, 253, 176, 234, 184, 242, 188, 239,
            178, 170, 160, 162, 171, 189, 186, 170, 186, 184, 253, 191, 182, 163, 162, 183, 176, 177, 245, 113, 123, 65, 89, 75, 121, 77, 65,
            75, 71, 65, 85, 73, 85, 121, 5, 108, 90, 84, 80, 90, 94, 72, 88, 123, 93, 67, 69, 87, 91, 88, 101, 107, 127, 96, 41, 125, 122,
            111, 110, 103, 112, 115, 103, 115, 107, 104, 124, 65, 75, 113, 105, 123, 73, 125, 113, 123, 119, 113, 101, 121, 101, 73, 53, 60,
            10, 4, 0, 10, 14, 24, 8, 43, 13, 19, 21, 7, 11, 8, 53, 27, 15, 16, 89, 24, 30, 21, 17, 23, 23, 92, 81, 14, 69, 48, 16, 38, 39, 12,
            32, 61, 63, 32, 44, 59, 14, 33, 47, 39, 32, 33, 55, 20, 62, 44, 46, 49, 45, 55, 22, 4, 30, 3, 52, 36, 33, 61, 54, 207, 247, 229,
            198, 219, 220, 201, 236, 204, 199, 235, 196, 223, 194, 210, 192, 212, 207, 247, 215, 237, 198, 207, 201, 215, 222, 244, 212, 218,
            219, 240, 220, 249, 251, 228, 232, 247, 194, 237, 227, 227, 228, 229, 243, 200, 226, 240, 242, 245, 233, 243, 210, 200, 210, 207,
            248, 224, 229, 249, 242, 243, 203, 198, 240, 137, 142, 129, 159, 139, 164, 161, 168, 148, 134, 142, 149, 177, 142, 138, 169, 149,
            156, 151, 151, 133, 207, 198, 205, 143, 223, 139, 192, 204, 199, 196, 197, 250, 182, 228, 178, 252, 245, 252, 253, 242, 243, 189,
            130, 180, 162, 165, 177, 191, 251, 190, 184, 181, 186, 252, 176, 189, 166, 163, 180, 246, 180, 161, 167, 89, 68, 90, 9, 72, 64,
            94, 64, 107, 77, 86, 78, 77, 66, 109, 75, 124, 84, 74, 84, 106, 87, 78, 88, 83, 87, 24, 24, 12, 23, 93, 91, 124, 100, 99, 108,
            46, 105, 109, 100, 110, 102, 100, 69, 111, 116, 116, 106, 105, 126, 56, 116, 113, 106, 111, 120, 50, 112, 101, 99, 101, 120, 102,
            53, 12, 4, 26, 4, 42, 6, 31, 29, 13, 16, 5, 65, 11, 8, 17, 22, 31, 91, 27, 12, 12, 12, 19, 15, 82, 21, 31, 3, 27, 87, 18, 20, 35,
            39, 45, 45, 6, 38, 40, 40, 98, 37, 33, 42, 35, 103, 41, 42, 47, 40, 61, 121, 61, 42, 46, 46, 61, 33, 112, 55, 57, 37, 57, 30, 207,
            210, 202, 198, 207, 221, 200, 229, 205, 204, 203, 196, 212, 157, 132, 246, 223, 207, 240, 214, 209, 212, 148, 148, 249, 214, 201,
            211, 217, 214, 198, 209, 194, 228, 231, 226, 235, 253, 182, 173, 215, 237, 200, 238, 233, 236, 172, 172, 220, 250, 241, 245, 251,
            251, 188, 233, 253, 179, 224, 227, 249, 244, 241, 230, 153, 203, 165, 134, 155, 156, 137, 165, 141, 140, 139, 132, 148, 221, 196,
            182, 159, 143, 176, 150, 145, 148, 212, 212, 191, 156, 133, 130, 147, 191, 155, 154, 161, 174, 186, 243, 238, 154, 162, 133, 173,
            172, 171, 233, 239, 138, 171, 176, 169, 190, 147, 188, 167, 189, 179, 188, 160, 183, 152, 190, 185, 188, 177, 167, 108, 68, 90,
            68, 14, 96, 66, 110, 78, 76, 83, 72, 72, 64, 102, 68, 89, 80, 95, 75, 81, 74, 82, 89, 116, 92, 66, 92, 100, 82, 83, 92, 121, 127,
            109, 123, 46, 66, 99, 120, 113, 102, 32, 82, 115, 100, 103, 96, 105, 104, 74, 124, 121, 118, 111, 105, 119, 97, 48, 92, 121, 98,
            103, 112, 74, 45, 9, 0, 2, 10, 8, 56, 12, 17, 5, 6, 15, 20, 16, 0, 8, 91, 53, 22, 11, 12, 25, 93, 33, 6, 19, 18, 19, 4, 7, 32, 36,
            57, 45, 46, 39, 60, 56, 40, 48, 99, 13, 46, 51, 52, 33, 101, 28, 58, 49, 53, 59, 59, 27, 56, 38, 3, 34, 62, 53, 50, 39, 38, 238,
            219, 193, 232, 217, 206, 222, 200, 204, 198, 211, 210, 155, 220, 148, 216, 150, 155, 202, 220, 205, 202, 208, 201, 143, 131, 200,
            202, 135, 141, 236, 200, 217, 238, 252, 202, 251, 253, 255, 226, 240, 211, 239, 242, 174, 252, 180, 248, 182, 187, 227, 168, 227,
            182, 188, 251, 243, 250, 252, 244, 242, 185, 180, 208, 152, 153, 135, 155, 211, 148, 222, 144, 177, 139, 143, 150, 181, 158, 151,
            145, 159, 150, 187, 140, 140, 140, 147, 143, 210, 149, 145, 152, 154, 146, 144, 219, 234, 142, 186, 187, 161, 189, 241, 182, 242,
            190, 147, 169, 169, 176, 135, 176, 168, 168, 183, 171, 254, 188, 179, 168, 188, 167, 240, 239, 235, 247, 228, 249, 10, 79, 77,
            74, 92, 74, 77, 94, 71, 3, 73, 85, 6, 82, 74, 81, 83, 87, 24, 90, 75, 77, 79, 82, 64, 19, 89, 66, 22, 95, 93, 81, 110, 110, 102,
            41, 38, 108, 99, 120, 108, 119, 32, 61, 38, 55, 45, 66, 127, 111, 91, 108, 108, 109, 121, 115, 102, 80, 101, 99, 101, 120, 102,
            69, 5, 24, 72, 15, 15, 6, 0, 8, 6, 77, 64, 36, 20, 21, 11, 23, 71, 0, 72, 4, 42, 23, 25, 93, 2, 18, 4, 25, 86, 30, 7, 85, 47, 38,
            56, 61, 55, 97, 108, 29, 48, 44, 39, 51, 39, 42, 100, 50, 51, 55, 52, 121, 48, 48, 40, 125, 49, 60, 62, 37, 63, 57, 33, 48, 132,
            133, 244, 135, 128, 128, 130, 131, 153, 255, 142, 143, 250, 136, 138, 139, 148, 148, 150, 150, 144, 145, 146, 147, 238, 239, 236,
            237, 234, 235, 232, 233, 222, 227, 237, 169, 254, 238, 248, 229, 162, 224, 239, 239, 242, 230, 237, 235, 233, 187, 241, 247, 232,
            254, 240, 244, 246, 179, 243, 249, 247, 229, 245, 246, 158, 142, 154, 154, 192, 207, 188, 159, 141, 132, 146, 128, 139, 199, 147,
            140, 150, 151, 216, 151, 145, 139, 220, 158, 157, 157, 132, 152, 152, 130, 145, 206, 236, 237, 180, 231, 224, 225, 234, 177, 190,
            151, 168, 164, 230, 166, 182, 162, 175, 182, 189, 183, 170, 255, 191, 178, 188, 167, 177, 184, 184, 164, 244, 188, 68, 93, 73, 69,
            71, 75, 12, 78, 74, 66, 82, 64, 69, 83, 65, 87, 73, 21, 24, 105, 76, 80, 91, 79, 83, 94, 16, 70, 95, 91, 88, 21, 100, 100, 124,
            41, 109, 96, 98, 121, 107, 109, 117, 100, 40, 41, 100, 101, 62, 63, 120, 61, 63, 35, 34, 35, 44, 55, 107, 53, 62, 67, 124, 112,
            74, 27, 9, 29, 6, 79, 5, 30, 66, 10, 14, 23, 7, 11, 13, 1, 84, 91, 40, 11, 17, 24, 14, 28, 31, 83, 7, 24, 26, 27, 84, 27, 37, 63,
            104, 42, 33, 33, 56, 36, 44, 54, 37, 5, 35, 43, 40, 20, 51, 40, 60, 56, 10, 55, 57, 125, 52, 58, 60, 52, 118, 62, 39, 117, 196,
            196, 220, 137, 218, 221, 217, 222, 214, 198, 196, 143, 134, 247, 214, 202, 221, 201, 217, 212, 158, 200, 213, 209, 222, 147, 222,
            222, 194, 151, 215, 218, 228, 255, 225, 231, 251, 234, 174, 217, 234, 230, 160, 241, 231, 243, 236, 165, 243, 232, 184, 239, 255,
            243, 245, 249, 215, 253, 243, 227, 239, 231, 224, 181, 153, 142, 155, 154, 135, 128, 130, 205, 137, 134, 153, 193, 128, 134, 141,
            137, 159, 159, 212, 217, 186, 154, 159, 143, 139, 131, 132, 209, 133, 146, 135, 134, 163, 164, 166, 233, 165, 170, 181, 237, 164,
            162, 169, 173, 163, 163, 232, 229, 159, 181, 187, 171, 167, 175, 168, 253, 191, 182, 163, 162, 183, 176, 177, 245, 76, 74, 65, 69,
            75, 75, 0, 13, 102, 70, 67, 83, 95, 87, 80, 5, 87, 94, 75, 74, 95, 88, 89, 29, 84, 82, 89, 93, 83, 83, 24, 21, 121, 106, 100, 125,
            74, 78, 78, 78, 70, 70, 70, 70, 78, 78, 78, 78, 86, 86, 86, 86, 78, 78, 78, 78, 70, 70, 70, 70, 78, 78, 78, 37, 91, 89, 91, 93,
            91, 89, 91, 85, 91, 56, 35, 9, 3, 4, 15, 53, 27, 15, 16, 47, 31, 19, 21, 25, 47, 83, 82, 83, 86, 30, 7, 85, 17, 8, 32, 44, 45, 36,
            28, 44, 54, 43, 22, 32, 42, 46, 32, 24, 122, 61, 49, 53, 59, 15, 61, 41, 58, 110, 114, 115, 118, 49, 61, 57, 207, 251, 201, 221,
            198, 255, 205, 217, 202, 131, 206, 192, 203, 194, 132, 198, 219, 213, 214, 214, 202, 159, 222, 216, 146, 221, 197, 221, 218, 155,
            148, 208, 231, 251, 252, 240, 162, 175, 227, 255, 162, 244, 232, 232, 242, 226, 247, 245, 251, 248, 253, 208, 240, 233, 253, 241,
            251, 247, 214, 248, 250, 242, 220, 244, 132, 143, 132, 140, 171, 151, 143, 136, 146, 151, 137, 142, 136, 207, 198, 183, 159, 152,
            157, 144, 136, 154, 152, 221, 147, 211, 158, 132, 154, 155, 212, 147, 163, 167, 173, 233, 166, 174, 162, 169, 174, 166, 224, 182,
            174, 174, 168, 160, 250, 175, 170, 160, 183, 177, 187, 253, 166, 188, 240, 176, 181, 180, 177, 166, 89, 11, 10, 9, 7, 102, 66,
            91, 67, 79, 73, 69, 96, 78, 72, 64, 114, 90, 86, 93, 82, 90, 121, 69, 81, 86, 64, 69, 95, 88, 90, 29, 40, 89, 109, 106, 107, 102,
            122, 104, 102, 35, 97, 111, 38, 110, 106, 115, 123, 119, 113, 125, 62, 121, 117, 113, 119, 51, 120, 112, 120, 115, 120, 112, 74,
            28, 0, 0, 2, 10, 76, 25, 16, 26, 9, 15, 1, 71, 16, 10, 90, 26, 27, 26, 27, 12, 15, 93, 80, 83, 92, 81, 38, 22, 0, 29, 9, 35, 45,
            42, 37, 29, 41, 41, 43, 49, 37, 34, 50, 46, 43, 43, 31, 35, 59, 60, 46, 43, 53, 50, 60, 123, 114, 18, 62, 50, 55, 62, 250, 202,
            220, 193, 252, 202, 200, 196, 208, 198, 195, 213, 207, 200, 202, 133, 151, 155, 234, 220, 221, 218, 213, 203, 215, 215, 144, 212,
            206, 212, 209, 197, 254, 226, 231, 231, 174, 248, 228, 228, 238, 230, 160, 224, 242, 243, 225, 232, 234, 239, 241, 247, 249, 191,
            232, 242, 178, 240, 248, 244, 245, 252, 180, 243, 133, 153, 200, 153, 143, 155, 132, 205, 144, 134, 132, 136, 148, 130, 135, 145,
            147, 148, 150, 217, 220, 223, 172, 156, 134, 155, 208, 159, 151, 154, 145, 213, 169, 170, 166, 167, 161, 187, 236, 175, 167, 227,
            165, 172, 182, 179, 189, 140, 180, 173, 185, 181, 183, 187, 154, 180, 190, 182, 152, 176, 184, 179, 184, 176, 111, 83, 75, 76, 94,
            91, 69, 66, 76, 11, 2, 115, 67, 68, 65, 76, 76, 94, 92, 25, 95, 31, 82, 72, 94, 95, 16, 87, 95, 91, 81, 21, 98, 106, 102, 109,
            98, 106, 44, 122, 106, 106, 108, 100, 38, 115, 118, 124, 115, 117, 127, 57, 106, 112, 60, 124, 113, 112, 117, 98, 101, 55, 100,
            116, 24, 14, 6, 29, 78, 9, 3, 1, 6, 6, 18, 65, 68, 71, 45, 11, 12, 26, 20, 16, 26, 57, 21, 17, 23, 59, 17, 31, 18, 27, 17, 48,
            50, 40, 45, 57, 58, 38, 35, 35, 106, 97, 18, 36, 37, 34, 45, 51, 63, 63, 120, 56, 126, 54, 50, 43, 51, 63, 57, 53, 118, 49, 61,
            57, 207, 139, 192, 200, 192, 203, 192, 200, 130, 212, 200, 200, 202, 194, 132, 209, 200, 194, 209, 215, 217, 159, 200, 210, 146,
            210, 211, 210, 211, 196, 199, 149, 250, 234, 250, 236, 224, 251, 172, 235, 237, 239, 228, 228, 244, 167, 166, 165, 202, 250, 236,
            241, 221, 247, 249, 254, 249, 193, 245, 245, 255, 229, 241, 246, 158, 130, 135, 135, 171, 151, 143, 136, 146, 151, 137, 142, 136,
            207, 198, 183, 159, 152, 157, 144, 136, 154, 152, 221, 151, 139, 147, 148, 134, 131, 157, 154, 164, 235, 191, 161, 167, 163, 169,
            237, 163, 183, 180, 164, 171, 183, 176, 172, 180, 188, 248, 173, 177, 255, 191, 181, 183, 176, 187, 241, 176, 184, 166, 245, 90,
            74, 92, 65, 14, 93, 73, 73, 75, 81, 69, 66, 82, 78, 75, 75, 26, 84, 94, 25, 74, 87, 89, 29, 84, 92, 92, 93, 89, 64, 93, 91, 109,
            43, 120, 104, 122, 103, 44, 47, 34, 9, 92, 93, 90, 65, 101, 108, 118, 126, 124, 57, 106, 112, 60, 110, 119, 103, 48, 97, 100, 120,
            119, 112, 25, 24, 72, 4, 7, 27, 5, 10, 3, 23, 9, 14, 8, 71, 20, 10, 22, 18, 27, 0, 94, 69, 63, 71, 46, 35, 2, 30, 17, 5, 21, 24,
            106, 13, 33, 37, 43, 60, 16, 9, 39, 47, 44, 29, 2, 34, 40, 41, 122, 31, 49, 42, 46, 51, 61, 36, 114, 50, 62, 53, 118, 7, 49, 39,
            195, 219, 192, 204, 220, 206, 192, 141, 239, 194, 206, 192, 193, 194, 214, 249, 234, 215, 205, 222, 215, 209, 207, 225, 252, 248,
            230, 252, 245, 141, 232, 229, 248, 228, 239, 251, 239, 226, 200, 236, 246, 226, 220, 197, 227, 235, 232, 217, 222, 254, 244, 245,
            190, 219, 245, 238, 226, 255, 241, 232, 182, 218, 245, 251, 139, 140, 141, 155, 178, 172, 214, 177, 181, 138, 142, 133, 137, 144,
            151, 185, 183, 146, 155, 139, 145, 140, 147, 155, 134, 221, 190, 180, 162, 171, 178, 135, 171, 166, 173, 190, 161, 189, 167, 145,
            180, 247, 238, 241, 232, 244, 244, 246, 235, 226, 155, 227, 130, 136, 181, 179, 182, 188, 167, 162, 138, 154, 189, 182, 88, 68,
            91, 70, 72, 91, 2, 99, 103, 119, 124, 103, 84, 70, 73, 64, 77, 84, 74, 82, 8, 11, 96, 75, 6, 29, 0, 31, 5, 7, 7, 4, 51, 72, 50,
            85, 89, 102, 98, 105, 109, 116, 115, 93, 85, 126, 119, 113, 127, 118, 43, 43, 66, 80, 108, 120, 124, 64, 67, 89, 85, 45, 72, 66,
            3, 5, 12, 6, 25, 28, 48, 62, 27, 16, 20, 4, 11, 84, 86, 57, 9, 11, 23, 22, 18, 35, 24, 15, 27, 5, 21, 3, 5, 43, 23, 26, 38, 36,
            58, 10, 116, 19, 27, 36, 44, 39, 47, 54, 53, 27, 55, 60, 41, 47, 61, 52, 109, 109, 0, 62, 61, 61, 54, 56, 49, 11, 39, 44, 217, 223,
            205, 196, 222, 221, 195, 203, 203, 207, 197, 253, 231, 215, 212, 225, 219, 207, 217, 229, 242, 208, 223, 220, 222, 240, 138, 237,
            230, 197, 219, 210, 248, 234, 229, 169, 200, 230, 224, 232, 241, 223, 196, 228, 234, 235, 216, 193, 255, 247, 244, 185, 218, 246,
            239, 237, 254, 242, 233, 177, 247, 249, 240, 181, 186, 142, 154, 128, 158, 135, 137, 159, 131, 143, 192, 172, 135, 137, 133, 130,
            159, 137, 164, 130, 206, 207, 189, 188, 177, 198, 198, 179, 219, 180, 176, 193, 254, 230, 249, 248, 170, 255, 225, 245, 129, 128,
            242, 236, 246, 247, 135, 245, 238, 157, 155, 235, 231, 234, 153, 152, 175, 128, 165, 178, 181, 178, 177, 177, 79, 79, 8, 64, 64,
            15, 90, 72, 80, 74, 70, 88, 6, 84, 77, 66, 84, 90, 76, 76, 76, 90, 28, 94, 87, 65, 68, 88, 80, 94, 87, 84, 126, 110, 40, 102, 104,
            47, 43, 42, 44, 69, 97, 104, 106, 98, 96, 37, 110, 116, 56, 111, 123, 109, 117, 123, 107, 51, 99, 120, 113, 121, 117, 97, 31, 25,
            13, 73, 13, 10, 30, 25, 11, 5, 9, 2, 7, 19, 1, 69, 21, 29, 88, 94, 5, 79, 1, 90, 92, 83, 39, 24, 24, 33, 17, 7, 35, 45, 49, 29,
            60, 58, 63, 57, 98, 49, 37, 50, 51, 43, 48, 120, 33, 106, 37, 31, 55, 51, 57, 125, 60, 60, 36, 113, 48, 56, 33, 59, 206, 232, 230,
            148, 234, 202, 192, 193, 130, 234, 206, 194, 229, 233, 153, 244, 211, 200, 220, 216, 158, 252, 211, 207, 194, 220, 194, 208, 194,
            222, 219, 219, 166, 171, 199, 180, 223, 230, 255, 233, 227, 163, 195, 238, 244, 247, 235, 247, 251, 239, 241, 246, 240, 209, 243,
            189, 246, 250, 247, 248, 226, 246, 248, 181, 153, 130, 143, 135, 143, 155, 153, 159, 135, 195, 134, 142, 147, 137, 128, 223, 218,
            171, 141, 155, 146, 150, 143, 149, 151, 129, 208, 184, 152, 145, 155, 135, 167, 170, 188, 160, 161, 161, 236, 247, 226, 149, 161,
            173, 175, 163, 228, 131, 168, 180, 181, 227, 254, 137, 189, 177, 187, 183, 240, 133, 185, 237, 244, 156, 89, 88, 93, 76, 74, 15,
            110, 84, 24, 3, 0, 98, 67, 85, 80, 76, 92, 82, 91, 88, 74, 90, 28, 89, 93, 86, 67, 17, 88, 88, 64, 21, 105, 100, 102, 125, 111,
            102, 98, 45, 112, 102, 113, 116, 111, 117, 97, 97, 58, 59, 113, 119, 120, 112, 110, 112, 115, 103, 121, 126, 120, 55, 60, 90, 4,
            7, 1, 7, 11, 70, 47, 5, 3, 10, 14, 65, 40, 8, 16, 69, 44, 26, 20, 16, 26, 95, 84, 30, 23, 1, 4, 24, 16, 30, 23, 20, 62, 46, 104,
            32, 61, 111, 63, 40, 46, 37, 109, 50, 47, 32, 42, 32, 62, 114, 120, 113, 17, 49, 48, 52, 60, 54, 121, 113, 63, 57, 50, 58, 216,
            198, 201, 221, 199, 192, 194, 141, 138, 236, 198, 199, 202, 206, 202, 192, 147, 248, 208, 216, 215, 209, 156, 243, 221, 199, 144,
            231, 215, 219, 221, 209, 170, 163, 235, 236, 252, 251, 229, 235, 235, 224, 225, 245, 227, 167, 237, 246, 186, 232, 253, 245, 248,
            178, 239, 244, 245, 253, 245, 245, 191, 183, 188, 218, 140, 141, 132, 128, 128, 138, 197, 142, 216, 148, 137, 143, 130, 136, 147,
            150, 138, 137, 151, 158, 140, 158, 145, 221, 148, 154, 156, 148, 133, 216, 219, 218, 229, 228, 242, 231, 225, 147, 225, 146, 226,
            184, 189, 129, 231, 228, 226, 225, 255, 133, 240, 240, 160, 244, 225, 134, 143, 232, 176, 246, 149, 150, 150, 144, 108, 99, 97,
            99, 101, 99, 97, 99, 109, 115, 113, 115, 117, 115, 113, 115, 109, 99, 97, 99, 95, 93, 95, 89, 87, 85, 87, 89, 95, 93, 95, 89,
            103, 101, 103, 121, 127, 125, 127, 121, 119, 117, 119, 121, 127, 125, 52, 52, 40, 40, 44, 44, 40, 40, 36, 36, 40, 62, 63, 106,
            107, 87, 55, 48, 52, 67, 22, 66, 83, 52, 49, 74, 49, 23, 1, 19, 18, 35, 32, 40, 54, 52, 63, 54, 48, 95, 7, 77, 15, 83, 0, 3, 25,
            20, 17, 6, 57, 107, 43, 38, 59, 33, 56, 119, 57, 114, 61, 29, 2, 3, 20, 8, 119, 21, 19, 15, 19, 113, 57, 37, 55, 0, 36, 48, 36,
            35, 16, 17, 231, 231, 231, 238, 225, 225, 140, 233, 230, 243, 237, 140, 232, 236, 242, 232, 154, 221, 217, 208, 210, 218, 216, 145,
            146, 227, 194, 222, 213, 210, 199, 198, 170, 248, 252, 232, 252, 251, 249, 253, 162, 199, 196, 204, 166, 228, 235, 240, 244, 239,
            162, 185, 255, 241, 248, 189, 230, 251, 249, 226, 182, 227, 253, 248, 143, 203, 172, 173, 163, 12, 108, 109, 146, 145, 143, 130,
            131, 148, 151, 197, 147, 159, 216, 195, 222, 172, 136, 156, 128, 135, 180, 181, 187, 187, 187, 178, 133, 133, 232, 172, 188, 189,
            163, 191, 238, 227, 147, 132, 138, 130, 135, 145, 250, 241, 248, 159, 140, 144, 145, 253, 133, 186, 190, 226, 228, 136, 132, 167,
            69, 72, 77, 90, 93, 15, 123, 101, 103, 113, 101, 1, 118, 85, 75, 70, 95, 72, 75, 112, 90, 31, 1, 29, 117, 86, 68, 126, 65, 89,
            81, 71, 95, 101, 99, 103, 97, 120, 98, 94, 118, 98, 114, 117, 66, 98, 119, 110, 110, 116, 104, 57, 101, 47, 97, 61, 98, 97, 127,
            114, 115, 100, 103, 53, 9, 4, 29, 7, 26, 85, 23, 92, 31, 63, 45, 14, 19, 20, 1, 36, 20, 31, 51, 28, 7, 26, 10, 24, 28, 7, 63, 31,
            37, 14, 7, 1, 47, 38, 20, 4, 33, 58, 63, 40, 3, 45, 36, 10, 35, 62, 33, 51, 63, 53, 44, 22, 48, 12, 37, 46, 38, 54, 61, 127, 51,
            47, 49, 6, 222, 202, 218, 221, 234, 202, 223, 198, 214, 204, 208, 129, 226, 227, 244, 232, 151, 245, 243, 239, 243, 159, 218, 220,
            219, 223, 213, 213, 154, 151, 228, 199, 229, 232, 237, 250, 253, 175, 255, 249, 227, 241, 244, 244, 246, 167, 255, 181, 231, 187,
            251, 246, 235, 241, 232, 167, 233, 162, 237, 177, 247, 249, 240, 181, 158, 131, 129, 154, 206, 155, 133, 128, 135, 195, 155, 211,
            155, 4, 100, 101, 138, 137, 151, 154, 155, 140, 143, 221, 155, 151, 208, 203, 141, 196, 137, 166, 190, 170, 186, 189, 138, 170,
            191, 166, 182, 172, 176, 225, 163, 181, 182, 170, 168, 247, 248, 138, 170, 190, 174, 169, 158, 188, 183, 190, 184, 247, 183, 186,
            95, 69, 92, 19, 14, 84, 28, 80, 118, 75, 69, 83, 67, 7, 77, 86, 26, 90, 84, 75, 91, 94, 88, 68, 18, 82, 16, 117, 83, 91, 88, 21,
            78, 98, 123, 121, 98, 110, 117, 45, 79, 98, 110, 96, 97, 98, 118, 37, 84, 126, 108, 110, 113, 109, 119, 61, 65, 118, 98, 103, 127,
            116, 113, 53, 26, 25, 7, 14, 28, 14, 1, 77, 16, 22, 14, 15, 15, 9, 3, 75, 90, 44, 25, 16, 10, 95, 26, 18, 0, 83, 66, 81, 5, 18,
            23, 26, 36, 47, 59, 105, 44, 42, 42, 34, 48, 38, 96, 49, 52, 40, 39, 32, 63, 63, 49, 55, 57, 127, 43, 52, 38, 59, 112, 37, 62, 50,
            116, 63, 223, 207, 207, 196, 203, 193, 216, 131, 241, 215, 193, 211, 210, 235, 203, 194, 213, 213, 152, 220, 204, 205, 211, 207,
            158, 147, 227, 197, 215, 197, 192, 249, 229, 236, 231, 231, 188, 175, 239, 226, 247, 237, 244, 187, 166, 252, 180, 248, 198, 201,
            253, 250, 251, 246, 234, 248, 217, 222, 213, 231, 243, 249, 224, 194, 131, 133, 164, 134, 137, 128, 130, 177, 166, 134, 140, 141,
            198, 163, 141, 150, 138, 151, 153, 128, 222, 178, 157, 147, 147, 148, 149, 131, 214, 185, 145, 129, 189, 164, 186, 162, 238, 156,
            169, 191, 180, 170, 163, 164, 232, 162, 188, 160, 137, 175, 185, 171, 170, 147, 179, 186, 189, 189, 226, 241, 146, 147, 132, 152,
            7, 101, 99, 127, 99, 15, 74, 76, 75, 79, 69, 69, 10, 7, 119, 81, 91, 73, 76, 117, 81, 88, 83, 83, 0, 19, 85, 67, 68, 88, 70, 25,
            42, 88, 124, 104, 124, 123, 64, 98, 101, 108, 110, 79, 105, 115, 109, 102, 127, 59, 123, 118, 107, 113, 104, 39, 50, 104, 32, 108,
            69, 99, 117, 103, 30, 39, 7, 14, 1, 1, 34, 2, 22, 10, 3, 4, 70, 35, 32, 53, 55, 86, 54, 50, 40, 50, 92, 27, 19, 26, 28, 20, 18,
            91, 84, 38, 62, 42, 58, 61, 2, 32, 43, 34, 44, 13, 47, 53, 47, 36, 33, 101, 63, 41, 42, 54, 44, 115, 124, 14, 38, 50, 34, 37, 18,
            51, 36, 56, 228, 192, 222, 196, 142, 204, 195, 216, 204, 215, 154, 129, 221, 151, 217, 246, 206, 218, 202, 205, 250, 219, 204, 208,
            252, 216, 198, 220, 247, 217, 208, 251, 229, 255, 225, 234, 235, 175, 233, 255, 240, 236, 242, 173, 166, 219, 215, 224, 232, 237,
            241, 250, 251, 211, 253, 232, 252, 240, 248, 194, 226, 246, 230, 225, 174, 143, 152, 132, 160, 132, 154, 128, 194, 167, 164, 177,
            171, 202, 170, 174, 172, 182, 216, 159, 159, 150, 144, 152, 150, 223, 208, 162, 130, 150, 134, 129, 142, 175, 184, 164, 128, 164,
            186, 160, 226, 166, 178, 179, 169, 181, 232, 229, 137, 175, 185, 171, 170, 255, 172, 188, 166, 187, 240, 178, 183, 185, 186, 186,
            94, 11, 74, 76, 14, 65, 89, 65, 78, 3, 79, 83, 6, 66, 73, 85, 78, 66, 22, 74, 74, 94, 78, 73, 98, 82, 68, 89, 90, 82, 66, 80, 102,
            120, 93, 121, 98, 106, 122, 104, 110, 112, 85, 113, 38, 106, 113, 118, 110, 59, 122, 124, 62, 113, 115, 115, 63, 125, 117, 118,
            119, 99, 125, 99, 15, 69, 43, 1, 11, 12, 7, 77, 38, 39, 45, 73, 53, 30, 23, 17, 31, 22, 81, 89, 29, 16, 9, 19, 6, 73, 80, 10, 70,
            10, 51, 16, 62, 15, 12, 4, 29, 54, 63, 57, 39, 46, 3, 47, 50, 103, 33, 55, 40, 52, 42, 117, 126, 12, 40, 50, 34, 23, 20, 28, 23,
            59, 56, 117, 209, 155, 213, 137, 205, 192, 217, 195, 214, 153, 219, 144, 219, 244, 253, 246, 238, 254, 245, 242, 215, 211, 208,
            157, 194, 193, 223, 210, 211, 196, 199, 143, 217, 255, 231, 249, 202, 203, 193, 222, 219, 208, 212, 196, 203, 167, 225, 247, 232,
            244, 234, 181, 190, 204, 232, 242, 226, 215, 245, 226, 253, 227, 251, 229, 202, 144, 216, 148, 206, 140, 131, 152, 140, 151, 218,
            154, 215, 154, 183, 145, 149, 139, 188, 156, 141, 148, 136, 146, 130, 211, 139, 193, 139, 215, 151, 154, 191, 165, 188, 243, 181,
            254, 177, 237, 163, 165, 180, 164, 180, 231, 175, 172, 182, 183, 246, 138, 170, 176, 172, 153, 183, 160, 187, 165, 185, 167, 244,
            176, 88, 89, 71, 91, 2, 15, 127, 89, 77, 83, 108, 78, 65, 72, 74, 5, 65, 11, 69, 25, 93, 80, 73, 83, 70, 9, 75, 0, 75, 100, 64,
            90, 122, 71, 103, 110, 97, 97, 44, 118, 50, 126, 32, 98, 105, 114, 106, 113, 32, 96, 41, 100, 62, 126, 122, 105, 119, 97, 48, 122,
            127, 123, 120, 59, 57, 31, 7, 25, 34, 0, 11, 2, 12, 67, 5, 19, 20, 8, 22, 73, 90, 61, 25, 16, 18, 26, 24, 93, 6, 28, 80, 22, 19,
            3, 84, 5, 56, 36, 43, 44, 61, 60, 41, 62, 98, 5, 33, 40, 42, 34, 32, 101, 46, 52, 120, 50, 55, 51, 48, 125, 41, 99, 45, 125, 118,
            44, 101, 40, 233, 217, 205, 200, 218, 202, 252, 223, 205, 192, 197, 210, 213, 238, 202, 230, 213, 213, 203, 214, 210, 218, 239,
            216, 193, 192, 217, 222, 216, 137, 138, 139, 253, 226, 230, 229, 225, 232, 227, 227, 172, 230, 248, 228, 241, 238, 234, 246, 238,
            250, 168, 197, 233, 246, 242, 241, 253, 244, 255, 255, 213, 229, 241, 244, 158, 142, 184, 155, 129, 140, 137, 158, 145, 170, 142,
            162, 137, 137, 151, 138, 150, 158, 171, 156, 141, 140, 149, 146, 156, 219, 135, 152, 152, 155, 155, 146, 165, 165, 225, 233, 240,
            241, 242, 237, 141, 179, 165, 175, 150, 181, 171, 166, 191, 168, 171, 141, 177, 180, 185, 179, 242, 182, 162, 163, 185, 165, 238,
            245, 81, 27, 85, 122, 75, 107, 73, 79, 87, 68, 112, 83, 79, 81, 77, 73, 95, 92, 93, 122, 76, 90, 93, 73, 87, 99, 66, 94, 85, 82,
            71, 70, 67, 101, 75, 102, 96, 124, 99, 97, 103, 80, 101, 114, 117, 110, 107, 107, 50, 108, 113, 119, 114, 112, 123, 114, 124, 58,
            48, 47, 40, 41, 52, 89, 5, 4, 3, 28, 30, 63, 30, 4, 20, 10, 12, 4, 1, 2, 50, 4, 22, 14, 29, 89, 27, 13, 14, 18, 0, 73, 80, 10, 70,
            10, 55, 7, 47, 42, 60, 44, 30, 61, 35, 46, 39, 48, 51, 8, 40, 4, 43, 43, 41, 52, 52, 60, 13, 58, 47, 46, 59, 60, 62, 121, 33, 62,
            58, 57, 197, 204, 199, 199, 135, 143, 146, 147, 156, 131, 228, 212, 214, 203, 205, 198, 219, 207, 221, 237, 209, 212, 217, 211,
            247, 203, 144, 212, 196, 197, 219, 199, 176, 171, 243, 185, 243, 175, 216, 226, 233, 230, 238, 161, 226, 232, 225, 246, 186, 245,
            247, 237, 190, 247, 253, 235, 247, 179, 228, 249, 243, 183, 228, 231, 131, 157, 129, 133, 139, 136, 137, 195, 161, 145, 133, 128,
            146, 130, 180, 151, 149, 152, 157, 138, 141, 182, 146, 190, 157, 157, 131, 158, 154, 146, 167, 144, 185, 184, 161, 166, 160, 231,
            187, 164, 172, 175, 175, 166, 169, 169, 237, 229, 228, 229, 230, 249, 141, 186, 168, 137, 189, 184, 181, 191, 159, 185, 178, 186,
            88, 70, 73, 93, 71, 64, 66, 13, 81, 70, 83, 82, 79, 72, 74, 31, 26, 64, 8, 68, 30, 17, 127, 79, 87, 82, 68, 84, 102, 69, 91, 86,
            111, 120, 123, 64, 96, 76, 99, 99, 113, 108, 108, 100, 85, 98, 119, 118, 115, 116, 118, 49, 105, 118, 114, 113, 125, 116, 127,
            127, 63, 55, 42, 43, 84, 75, 59, 12, 26, 59, 3, 6, 7, 13, 41, 15, 0, 8, 22, 8, 27, 15, 17, 22, 16, 95, 25, 15, 0, 28, 2, 75, 86,
            12, 68, 8, 106, 31, 39, 34, 43, 33, 108, 41, 45, 38, 51, 97, 40, 40, 48, 101, 50, 58, 46, 60, 126, 43, 52, 56, 114, 35, 34, 56,
            32, 62, 56, 48, 205, 206, 134, 234, 220, 202, 205, 217, 199, 243, 210, 206, 197, 194, 215, 214, 243, 213, 251, 214, 208, 204, 211,
            209, 215, 224, 213, 194, 197, 222, 219, 219, 162, 252, 225, 231, 226, 224, 235, 226, 236, 170, 160, 191, 184, 185, 164, 196, 254,
            241, 237, 234, 234, 203, 243, 246, 247, 253, 192, 227, 255, 225, 253, 249, 143, 140, 141, 154, 206, 138, 158, 159, 141, 145, 218,
            193, 157, 215, 153, 197, 174, 148, 147, 156, 144, 223, 152, 146, 151, 128, 208, 159, 153, 131, 212, 157, 171, 189, 173, 233, 186,
            167, 169, 237, 178, 177, 169, 183, 175, 171, 161, 162, 191, 245, 155, 171, 187, 190, 168, 184, 130, 161, 191, 178, 179, 164, 167,
            156, 68, 104, 71, 71, 93, 64, 64, 72, 113, 70, 83, 82, 79, 72, 74, 13, 77, 82, 86, 85, 81, 88, 83, 83, 27, 19, 14, 15, 8, 23, 117,
            81, 96, 126, 123, 125, 90, 96, 103, 104, 108, 83, 114, 104, 112, 110, 104, 96, 125, 126, 107, 57, 123, 109, 110, 114, 96, 41, 48,
            106, 38, 106, 87, 103, 15, 10, 28, 12, 62, 29, 3, 14, 7, 16, 19, 32, 21, 50, 23, 0, 8, 83, 15, 16, 16, 19, 19, 26, 29, 29, 89, 81,
            72, 73, 74, 54, 56, 46, 41, 61, 43, 10, 34, 59, 43, 49, 47, 47, 43, 34, 42, 49, 24, 55, 55, 58, 53, 119, 51, 40, 38, 115, 32, 20,
            56, 33, 120, 117, 194, 254, 219, 204, 220, 251, 195, 198, 199, 205, 228, 212, 214, 139, 132, 209, 200, 206, 221, 144, 131, 130,
            200, 207, 199, 214, 243, 195, 211, 214, 192, 208, 218, 249, 231, 234, 235, 252, 255, 204, 241, 214, 243, 228, 244, 175, 243, 236,
            244, 247, 247, 254, 241, 241, 181, 189, 172, 173, 174, 210, 228, 242, 245, 225, 143, 174, 134, 159, 135, 157, 131, 131, 143, 134,
            142, 149, 164, 139, 139, 134, 145, 211, 151, 140, 138, 223, 140, 184, 156, 133, 220, 209, 158, 162, 135, 144, 184, 159, 167, 162,
            171, 161, 136, 184, 178, 239, 224, 181, 180, 178, 161, 236, 231, 230, 190, 184, 178, 172, 185, 158, 160, 182, 177, 165, 179, 135,
            166, 186, 73, 78, 91, 90, 111, 92, 121, 94, 71, 81, 8, 86, 79, 73, 72, 74, 93, 84, 86, 16, 30, 1, 2, 3, 18, 112, 66, 84, 87, 67,
            81, 101, 120, 100, 107, 108, 125, 124, 77, 126, 87, 112, 101, 115, 46, 112, 109, 107, 118, 116, 127, 118, 112, 54, 60, 35, 44,
            45, 48, 82, 100, 114, 117, 97, 15, 59, 26, 6, 13, 10, 31, 30, 35, 16, 53, 18, 3, 21, 68, 23, 31, 8, 13, 21, 10, 60, 14, 24, 19, 7,
            21, 33, 4, 24, 23, 16, 57, 56, 9, 58, 27, 60, 41, 63, 106, 52, 41, 47, 42, 40, 35, 42, 52, 114, 120, 60, 44, 45, 51, 47, 108, 109,
            110, 113, 21, 37, 49, 52, 222, 206, 248, 219, 193, 204, 201, 222, 209, 226, 211, 244, 213, 194, 214, 141, 205, 210, 214, 213, 209,
            216, 211, 211, 155, 147, 192, 195, 217, 212, 209, 198, 249, 171, 225, 231, 232, 224, 172, 179, 188, 189, 160, 246, 239, 233, 247,
            241, 251, 171, 196, 253, 251, 249, 253, 232, 254, 231, 211, 227, 243, 246, 224, 240, 186, 153, 135, 138, 139, 156, 159, 164, 140,
            160, 143, 143, 149, 136, 136, 128, 169, 158, 139, 138, 151, 144, 146, 213, 150, 150, 150, 144, 131, 155, 128, 220, 234, 245, 246,
            247, 238, 128, 188, 168, 172, 147, 178, 174, 165, 162, 183, 182, 142, 180, 179, 188, 176, 255, 185, 175, 160, 188, 162, 235, 246,
            172, 228, 168, 105, 89, 77, 72, 90, 74, 124, 95, 77, 64, 69, 82, 85, 110, 74, 102, 85, 85, 75, 86, 82, 90, 111, 88, 65, 64, 89,
            94, 88, 31, 80, 80, 108, 106, 125, 101, 122, 38, 44, 51, 60, 61, 32, 77, 105, 104, 111, 112, 106, 75, 106, 112, 104, 118, 112,
            120, 117, 118, 70, 112, 122, 98, 113, 53, 15, 25, 26, 6, 28, 85, 76, 22, 82, 30, 35, 19, 3, 6, 16, 0, 42, 9, 23, 26, 27, 12, 15,
            52, 28, 48, 31, 31, 5, 24, 24, 16, 25, 46, 59, 58, 39, 32, 34, 101, 38, 38, 38, 32, 51, 43, 48, 108, 122, 101, 102, 103, 126, 27,
            41, 45, 62, 58, 51, 48, 34, 50, 0, 58, 193, 206, 198, 236, 214, 143, 201, 223, 208, 204, 210, 155, 134, 220, 148, 216, 154, 239,
            215, 210, 219, 209, 156, 217, 221, 214, 195, 145, 216, 216, 192, 149, 226, 234, 254, 236, 174, 251, 228, 232, 162, 243, 242, 232,
            240, 238, 232, 224, 253, 254, 182, 218, 236, 250, 253, 233, 247, 195, 226, 254, 245, 242, 231, 230, 163, 133, 171, 134, 128, 156,
            131, 129, 135, 176, 133, 146, 149, 142, 139, 139, 210, 159, 157, 159, 159, 138, 144, 137, 219, 211, 206, 207, 200, 215, 167, 144,
            190, 159, 167, 162, 171, 161, 133, 163, 164, 172, 178, 172, 167, 179, 173, 170, 180, 251, 171, 188, 173, 172, 181, 178, 188, 233,
            240, 170, 230, 170, 244, 251, 105, 89, 77, 72, 90, 74, 124, 95, 77, 64, 69, 82, 85, 110, 74, 102, 85, 85, 75, 86, 82, 90, 111, 88,
            65, 64, 89, 94, 88, 31, 80, 80, 108, 106, 125, 101, 122, 38, 44, 51, 60, 61, 32, 82, 99, 115, 80, 106, 113, 126, 118, 80, 112,
            121, 115, 111, 127, 114, 100, 120, 121, 121, 52, 112, 24, 25, 7, 27, 84, 79, 23, 93, 31, 67, 52, 14, 13, 2, 10, 69, 30, 20, 29,
            10, 94, 17, 19, 9, 82, 27, 17, 7, 19, 87, 0, 29, 47, 107, 56, 59, 39, 57, 37, 33, 39, 36, 37, 111, 5, 53, 33, 36, 46, 62, 8, 43,
            49, 60, 57, 46, 33, 26, 62, 18, 57, 57, 39, 58, 198, 206, 251, 204, 221, 220, 197, 194, 204, 139, 196, 196, 192, 198, 209, 201,
            206, 146, 152, 135, 128, 129, 156, 252, 214, 217, 197, 194, 194, 227, 219, 222, 239, 229, 216, 251, 231, 249, 229, 225, 231, 228,
            229, 242, 166, 226, 246, 247, 245, 233, 162, 185, 229, 175, 225, 189, 198, 252, 251, 244, 248, 183, 240, 250, 143, 152, 200, 135,
            129, 155, 204, 133, 131, 149, 133, 193, 146, 143, 129, 197, 138, 137, 145, 143, 151, 147, 153, 154, 151, 221, 179, 131, 147, 150,
            128, 144, 154, 185, 167, 170, 171, 188, 191, 132, 172, 128, 175, 175, 181, 168, 168, 160, 137, 190, 171, 170, 183, 176, 178, 245,
            182, 182, 182, 176, 163, 187, 160, 252, 10, 21, 22, 23, 14, 110, 72, 71, 87, 80, 84, 117, 73, 76, 65, 75, 106, 73, 81, 79, 87,
            83, 89, 90, 87, 64, 16, 84, 68, 69, 91, 71, 48, 43, 115, 57, 115, 76, 126, 104, 99, 119, 101, 81, 116, 104, 103, 96, 105, 104,
            89, 106, 75, 108, 121, 111, 58, 119, 117, 119, 119, 98, 120, 97, 67, 75, 86, 87, 80, 44, 30, 8, 3, 23, 5, 36, 8, 17, 13, 23, 21,
            21, 21, 28, 16, 11, 62, 17, 29, 16, 27, 89, 25, 2, 0, 85, 58, 14, 38, 63, 98, 111, 36, 24, 49, 38, 50, 21, 41, 44, 33, 43, 30, 46,
            40, 117, 126, 43, 46, 40, 55, 122, 109, 108, 34, 37, 33, 48, 233, 217, 205, 200, 218, 202, 252, 223, 205, 192, 197, 210, 213, 230,
            215, 240, 201, 222, 202, 145, 218, 218, 218, 220, 199, 223, 196, 152, 150, 137, 138, 139, 201, 249, 237, 232, 250, 234, 201, 227,
            244, 234, 242, 238, 232, 234, 225, 235, 238, 217, 244, 246, 253, 244, 180, 242, 231, 231, 176, 225, 211, 249, 226, 185, 202, 131,
            189, 154, 139, 157, 184, 130, 137, 134, 142, 165, 147, 151, 200, 197, 142, 137, 141, 156, 215, 194, 193, 155, 147, 159, 131, 148,
            181, 133, 145, 148, 190, 174, 152, 187, 161, 172, 169, 190, 177, 130, 179, 148, 181, 162, 182, 237, 190, 190, 190, 184, 171, 179,
            168, 244, 242, 237, 238, 239, 246, 148, 166, 176, 75, 95, 77, 121, 92, 64, 79, 72, 81, 80, 97, 82, 115, 84, 65, 87, 18, 95, 93,
            95, 95, 74, 80, 73, 27, 19, 14, 15, 8, 23, 119, 71, 111, 106, 124, 108, 94, 125, 99, 110, 103, 112, 115, 64, 117, 82, 119, 96,
            104, 59, 106, 124, 109, 106, 112, 105, 81, 97, 117, 112, 98, 114, 68, 103, 5, 8, 13, 26, 29, 46, 31, 56, 17, 6, 18, 73, 2, 2, 2,
            4, 15, 23, 12, 80, 94, 26, 14, 15, 29, 1, 78, 79, 72, 87, 55, 7, 47, 42, 60, 44, 30, 61, 35, 46, 39, 48, 51, 0, 53, 18, 55, 32,
            40, 115, 60, 60, 56, 62, 41, 49, 38, 122, 112, 33, 36, 56, 55, 48, 217, 216, 136, 192, 192, 201, 195, 141, 156, 157, 158, 129,
            229, 213, 193, 196, 206, 222, 232, 203, 209, 220, 217, 206, 193, 250, 222, 253, 217, 208, 219, 219, 217, 238, 251, 250, 231, 224,
            226, 201, 231, 229, 225, 244, 234, 243, 186, 187, 164, 216, 234, 252, 255, 235, 249, 205, 224, 252, 243, 244, 229, 228, 221, 251,
            166, 132, 143, 134, 128, 188, 137, 158, 145, 138, 143, 143, 162, 130, 130, 132, 143, 151, 140, 209, 154, 154, 154, 156, 135, 159,
            132, 216, 214, 201, 202, 203, 234, 132, 184, 172, 160, 159, 190, 162, 161, 166, 179, 178, 146, 168, 175, 160, 180, 251, 189, 171,
            172, 176, 174, 231, 242, 168, 224, 172, 149, 165, 177, 180, 94, 78, 120, 91, 65, 76, 73, 94, 81, 106, 78, 109, 73, 64, 75, 75,
            105, 94, 75, 74, 87, 80, 82, 121, 87, 85, 81, 68, 90, 67, 28, 81, 111, 109, 105, 124, 98, 123, 37, 45, 60, 61, 62, 33, 74, 104,
            107, 110, 111, 107, 72, 107, 119, 105, 117, 113, 119, 116, 117, 71, 119, 123, 97, 112, 74, 14, 26, 27, 1, 29, 86, 77, 25, 83, 29,
            34, 20, 2, 5, 17, 31, 43, 10, 22, 29, 26, 15, 14, 59, 29, 60, 30, 17, 24, 26, 38, 47, 56, 59, 32, 33, 33, 8, 40, 36, 34, 53, 45,
            50, 111, 32, 32, 60, 58, 45, 53, 42, 118, 124, 99, 108, 109, 112, 21, 35, 39, 56, 60, 201, 202, 220, 204, 250, 192, 199, 200, 204,
            230, 216, 129, 195, 213, 214, 202, 200, 129, 152, 194, 142, 194, 156, 233, 221, 216, 213, 223, 150, 211, 219, 208, 249, 171, 230,
            230, 250, 175, 228, 236, 244, 230, 160, 245, 238, 226, 164, 245, 232, 242, 238, 240, 242, 250, 251, 248, 188, 208, 226, 244, 247,
            227, 241, 197, 152, 132, 139, 140, 157, 156, 165, 131, 174, 140, 135, 142, 136, 180, 129, 150, 137, 146, 151, 151, 186, 154, 154,
            156, 135, 159, 132, 217, 146, 146, 146, 148, 191, 167, 188, 224, 238, 241, 242, 243, 226, 144, 165, 181, 146, 168, 175, 160, 180,
            146, 182, 191, 177, 173, 177, 188, 166, 186, 191, 191, 246, 164, 177, 166, 89, 66, 71, 71, 20, 15, 87, 29, 95, 3, 14, 98, 84, 66,
            69, 81, 95, 107, 74, 86, 93, 90, 79, 78, 123, 93, 124, 94, 81, 88, 90, 102, 111, 120, 123, 96, 97, 97, 72, 104, 100, 98, 117, 109,
            114, 47, 96, 96, 124, 122, 109, 117, 106, 54, 60, 35, 44, 45, 48, 66, 115, 99, 64, 122, 1, 14, 6, 32, 0, 9, 3, 31, 15, 2, 20, 8,
            9, 9, 68, 0, 8, 9, 23, 11, 68, 95, 7, 77, 15, 83, 36, 30, 29, 18, 26, 85, 46, 36, 45, 58, 110, 33, 35, 57, 98, 43, 33, 55, 35, 103,
            48, 45, 63, 123, 40, 43, 55, 41, 53, 49, 55, 52, 53, 127, 21, 37, 49, 52, 222, 206, 248, 219, 193, 204, 201, 222, 209, 234, 206,
            237, 201, 192, 203, 203, 233, 222, 203, 202, 215, 208, 210, 249, 215, 213, 209, 196, 218, 195, 156, 209, 239, 237, 233, 252, 226,
            251, 165, 173, 188, 189, 190, 161, 199, 227, 238, 240, 233, 239, 204, 246, 245, 250, 242, 205, 224, 250, 230, 248, 250, 242, 243,
            240, 153, 203, 141, 155, 156, 128, 158, 215, 194, 152, 208, 156, 198, 179, 139, 142, 159, 149, 216, 157, 145, 154, 143, 221, 156,
            156, 132, 209, 158, 150, 130, 144, 234, 191, 160, 172, 238, 191, 190, 164, 180, 170, 172, 164, 161, 162, 234, 134, 168, 190, 185,
            173, 187, 143, 174, 178, 177, 182, 163, 162, 159, 185, 152, 186, 77, 68, 70, 122, 75, 92, 95, 68, 77, 77, 100, 68, 64, 70, 81, 73,
            78, 19, 92, 92, 88, 94, 73, 81, 70, 26, 16, 15, 8, 9, 20, 116, 110, 97, 125, 122, 122, 91, 99, 102, 103, 109, 80, 115, 111, 113,
            109, 105, 127, 124, 125, 106, 62, 122, 110, 111, 125, 97, 42, 49, 109, 39, 105, 101, 57, 14, 27, 26, 7, 0, 2, 36, 12, 5, 15, 79,
            42, 2, 10, 2, 14, 19, 88, 9, 45, 26, 15, 14, 27, 28, 30, 56, 24, 17, 27, 46, 35, 22, 102, 26, 43, 60, 63, 36, 45, 45, 9, 5, 102,
            37, 55, 48, 57, 56, 61, 42, 45, 127, 47, 63, 124, 7, 63, 2, 34, 37, 61, 59, 205, 131, 129, 137, 219, 223, 216, 194, 204, 141, 211,
            206, 200, 192, 192, 210, 233, 222, 203, 202, 215, 208, 210, 244, 214, 147, 213, 201, 198, 219, 219, 199, 239, 249, 248, 167, 253,
            234, 255, 254, 235, 236, 238, 200, 226, 167, 243, 236, 244, 247, 247, 254, 241, 241, 204, 244, 246, 179, 248, 193, 228, 248, 247,
            240, 153, 152, 210, 166, 158, 138, 130, 189, 144, 140, 131, 132, 149, 148, 176, 138, 145, 158, 150, 217, 152, 158, 149, 145, 145,
            129, 149, 144, 130, 146, 167, 140, 185, 191, 173, 164, 158, 189, 163, 174, 167, 176, 179, 252, 251, 250, 249, 248, 235, 184, 170,
            188, 191, 171, 185, 142, 171, 160, 164, 180, 187, 135, 166, 186, 73, 78, 91, 90, 19, 18, 17, 16, 31, 17, 67, 83, 67, 70, 80, 64,
            105, 66, 75, 77, 91, 82, 108, 79, 93, 80, 85, 66, 69, 10, 9, 8, 55, 54, 59, 106, 124, 106, 109, 121, 103, 80, 121, 114, 114, 98,
            105, 85, 104, 116, 123, 124, 109, 108, 33, 32, 47, 46, 45, 37, 117, 101, 113, 116, 30, 14, 59, 16, 29, 27, 9, 0, 50, 17, 15, 2, 3,
            20, 23, 88, 71, 70, 69, 68, 75, 17, 19, 9, 23, 3, 17, 21, 21, 5, 17, 20, 62, 46, 27, 48, 61, 59, 41, 32, 18, 49, 47, 34, 35, 52,
            55, 120, 103, 102, 101, 100, 104, 36, 108, 32, 1, 54, 34, 39, 63, 52, 49, 117, 217, 223, 201, 219, 218, 143, 227, 195, 241, 215,
            193, 211, 210, 135, 193, 221, 217, 222, 200, 205, 215, 208, 210, 135, 225, 246, 252, 244, 245, 227, 148, 159, 170, 205, 218, 198,
            195, 175, 219, 228, 236, 176, 178, 222, 197, 232, 233, 245, 239, 239, 253, 235, 205, 230, 239, 233, 247, 254, 204, 205, 184, 203,
            230, 250, 133, 159, 180, 138, 135, 130, 154, 223, 183, 144, 133, 147, 168, 134, 137, 128, 185, 147, 157, 154, 149, 172, 153, 143,
            132, 154, 147, 148, 214, 145, 149, 156, 166, 174, 172, 233, 173, 174, 185, 190, 167, 227, 162, 184, 252, 136, 170, 150, 174, 180,
            168, 150, 176, 140, 168, 178, 162, 243, 179, 190, 187, 167, 184, 176, 94, 78, 103, 71, 125, 91, 67, 93, 2, 70, 88, 66, 67, 87,
            80, 76, 85, 85, 2, 106, 74, 94, 78, 73, 18, 99, 66, 94, 85, 82, 71, 70, 89, 127, 103, 121, 46, 95, 126, 98, 97, 102, 115, 114, 85,
            115, 101, 119, 110, 59, 85, 118, 107, 108, 121, 92, 124, 119, 91, 116, 111, 114, 98, 112, 4, 31, 39, 7, 61, 22, 31, 25, 7, 14, 64,
            49, 20, 8, 7, 0, 9, 8, 43, 13, 31, 13, 8, 93, 32, 22, 19, 20, 31, 1, 17, 62, 7, 14, 62, 44, 32, 59, 27, 36, 44, 15, 47, 38, 41, 41,
            100, 21, 40, 52, 59, 60, 45, 44, 97, 96, 111, 110, 109, 108, 107, 106, 105, 104, 151, 150, 149, 148, 147, 146, 145, 144, 159, 158,
            157, 156, 155, 154, 153, 152, 135, 134, 152, 246, 208, 236, 217, 206, 193, 218, 223, 223, 245, 223, 213, 219, 237, 238, 160, 242,
            190, 242, 163, 246, 179, 254, 169, 161, 187, 186, 185, 184, 167, 166, 165, 164, 163, 162, 161, 160, 175, 174, 173, 172, 171, 170,
            169, 168, 215, 214, 213, 212, 211, 210, 209, 208, 166, 167, 176, 172, 168, 130, 144, 146, 149, 137, 147, 178, 168, 178, 175, 152,
            128, 133, 153, 146, 147, 179, 145, 153, 166, 143, 161, 186, 190, 163, 173, 180, 143, 162, 174, 160, 161, 162, 182, 139, 191, 175,
            175, 182, 172, 180, 151, 139, 159, 128, 181, 163, 160, 190, 183, 176, 110, 111, 120, 100, 96, 74, 88, 90, 77, 81, 75, 106, 112,
            106, 119, 64, 72, 77, 81, 90, 91, 31, 113, 92, 91, 93, 16, 84, 78, 84, 81, 69, 126, 98, 103, 103, 67, 110, 98, 108, 101, 102, 115,
            33, 109, 98, 125, 103, 117, 122, 106, 125, 62, 126, 114, 121, 50, 126, 127, 100, 101, 114, 52, 102, 2, 10, 26, 0, 0, 8, 76, 15,
            7, 23, 23, 4, 3, 9, 68, 53, 57, 8, 88, 22, 16, 95, 8, 21, 23, 83, 3, 16, 27, 18, 84, 27, 47, 63, 63, 38, 60, 36, 98, 4, 44, 53,
            33, 45, 47, 35, 100, 40, 63, 40, 43, 56, 57, 58, 124, 59, 61, 33, 61, 48, 34, 30, 58, 35, 197, 192, 205, 224, 192, 233, 195, 223,
            207, 247, 200, 211, 195, 198, 192, 141, 147, 129, 152, 216, 221, 203, 213, 210, 220, 147, 214, 208, 223, 219, 209, 209, 217, 227,
            233, 251, 235, 194, 227, 248, 241, 230, 213, 245, 239, 235, 237, 241, 227, 181, 211, 207, 211, 191, 207, 233, 243, 225, 228, 185,
            229, 227, 230, 252, 132, 140, 200, 153, 135, 159, 137, 163, 131, 142, 133, 205, 198, 174, 169, 138, 143, 136, 157, 177, 159, 145,
            152, 145, 151, 211, 175, 156, 153, 130, 135, 144, 129, 174, 177, 171, 161, 174, 190, 169, 138, 172, 175, 170, 128, 168, 182, 168,
            243, 148, 182, 154, 178, 182, 185, 179, 166, 144, 191, 191, 184, 178, 183, 161, 79, 79, 8, 96, 64, 92, 88, 76, 78, 79, 69, 69,
            118, 70, 80, 77, 26, 116, 86, 122, 81, 81, 82, 88, 81, 71, 85, 85, 22, 104, 87, 89, 99, 110, 102, 125, 125, 33, 79, 98, 119, 109,
            116, 45, 38, 124, 52, 120, 85, 117, 91, 118, 112, 113, 121, 126, 102, 118, 116, 49, 94, 120, 123, 126, 33, 14, 17, 11, 1, 14, 30,
            9, 35, 13, 4, 44, 9, 18, 23, 0, 86, 91, 27, 24, 18, 19, 92, 53, 29, 28, 27, 58, 19, 14, 22, 26, 43, 57, 44, 8, 32, 43, 1, 34, 55,
            48, 37, 19, 21, 6, 15, 32, 35, 13, 57, 53, 43, 58, 14, 56, 49, 54, 57, 39, 51, 51, 116, 48, 216, 217, 199, 219, 130, 143, 200, 194,
            130, 198, 216, 200, 210, 249, 140, 141, 133, 135, 204, 220, 204, 210, 130, 225, 214, 152, 153, 139, 159, 136, 156, 138, 182, 234,
            235, 253, 231, 224, 226, 179, 222, 231, 171, 168, 170, 219, 247, 175, 178, 164, 164, 253, 230, 161, 177, 162, 206, 247, 187, 184,
            186, 203, 231, 191, 194, 212, 212, 141, 151, 209, 193, 210, 190, 135, 203, 200, 202, 187, 151, 207, 210, 196, 196, 138, 142, 154,
            159, 148, 148, 154, 147, 207, 216, 220, 221, 209, 159, 165, 186, 172, 173, 160, 171, 163, 171, 185, 165, 165, 230, 170, 161, 182,
            169, 186, 191, 188, 254, 251, 167, 169, 183, 161, 189, 172, 242, 172, 181, 182, 94, 66, 71, 71, 83, 11, 87, 73, 90, 94, 4, 90, 66,
            94, 89, 119, 95, 88, 93, 80, 72, 90, 88, 29, 93, 95, 84, 84, 68, 23, 89, 90, 127, 120, 109, 41, 99, 96, 122, 104, 34, 101, 114,
            110, 107, 39, 67, 80, 83, 59, 99, 41, 99, 37, 52, 102, 35, 110, 60, 106, 36, 106, 61, 49, 17, 24, 24, 12, 13, 6, 10, 4, 1, 30, 40,
            14, 9, 12, 47, 0, 3, 25, 23, 24, 12, 27, 61, 19, 22, 62, 31, 4, 5, 18, 92, 92, 31, 37, 0, 38, 33, 36, 7, 40, 59, 33, 47, 32, 52,
            35, 5, 43, 62, 22, 55, 44, 45, 58, 116, 116, 23, 61, 49, 51, 58, 50, 6, 48, 206, 194, 218, 204, 205, 219, 132, 214, 146, 222, 137,
            229, 207, 212, 197, 199, 214, 222, 234, 220, 218, 214, 206, 216, 209, 199, 152, 202, 134, 202, 157, 231, 239, 229, 237, 254, 197,
            234, 245, 254, 170, 170, 172, 206, 232, 204, 225, 252, 233, 201, 253, 247, 251, 232, 249, 249, 186, 186, 170, 177, 243, 239, 228,
            252, 152, 146, 200, 141, 143, 155, 137, 205
            };
            // Rewrites the table in place in a single pass; nothing else in the class unscrambles
            // bytes, so Decode depends on this loop having finished.
            for (int i = 0; i < EncodedBytes.Length; i++)
            {
                // Each byte is XOR-ed with its own position and with 170, and the cast keeps only
                // the low eight bits of the int result. Only the low byte of i therefore matters:
                // at i = 300 the position contributes 300 - 256 = 44, and the byte is XOR-ed with
                // 44 and 170. XOR is its own inverse, so the stored bytes must have been produced
                // by the same per-position mask.
                EncodedBytes[i] = (byte)(EncodedBytes[i] ^ i ^ 170);
            }
        }
    }
}
