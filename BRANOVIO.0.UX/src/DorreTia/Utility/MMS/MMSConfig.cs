/*
 * Defines the export file lengths and version and converts version 0 files to the version 1
 * layout. Import calls GetInputFileVersion and then UpgradeInputFile, which rebuilds version 0
 * bytes through UpgradeInputFile0to1 and recurses once with version 1 to copy the result.
 */
using System;
using System.Text;
using DDMExtension.Utility;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.Utility;

namespace BRANOVIO._0_UX.DorreTia.Utility.MMS
{
    internal class MMSConfig
    {
        /// <summary>
        /// Decides by length first: exactly 144 bytes means version 0 without reading any header,
        /// and any other length reads bytes 0 to 3 as an int. Null gives -1.
        /// </summary>
        internal static int GetInputFileVersion(byte[] input)
        {
            int version = -1;
            if (input != null)
            {
                if (input.Length == EXPORTED_FILE_LENGTH[0])
                {
                    version = 0;
                }
                else
                {
                    byte[] bVersion = new byte[4];
                    Buffer.BlockCopy(
                        input,
                        0,
                        bVersion,
                        0,
                        bVersion.Length
                        );
                    version = BitConverter.ToInt32(bVersion);
                }
            }
            return version;
        }

        /// <summary>
        /// Version 1 input is copied unchanged, and any other version except 0 leaves output null.
        /// Null or empty input returns false with output null.
        /// </summary>
        internal static bool UpgradeInputFile(byte[] input, out byte[] output, int version)
        {
            output = null;
            bool success = false;

            if (input is null || input.Length == 0)
            {
                return false;
            }

            if (version == 1)
            {
                int byteCount = input.Length;
                output = new byte[byteCount];
                Buffer.BlockCopy(
                    input,
                    0,
                    output,
                    0,
                    byteCount
                    );
                return true;
            }

            switch (version)
            {
                case 0:
                    byte[] tempInput;
                    UpgradeInputFile0to1(input, out tempInput);
                    UpgradeInputFile(tempInput, out output, 1);
                    break;
            }
            return success;
        }

        /// <summary>
        /// Builds the 154-byte layout: version 1 at bytes 0 to 3, the old first 32 bytes at 4 to
        /// 35, zeros at 36 to 41, the old 80 data bytes at 42 to 121, and a new checksum of bytes 0
        /// to 121 at 122 to 153.
        /// </summary>
        private static void UpgradeInputFile0to1(byte[] input, out byte[] output)
        {
            output = new byte[EXPORTED_FILE_LENGTH[1]];
            int byteCount = 4;
            int input_offset = 0;
            int output_offset = 0;

            byte[] version = BitConverter.GetBytes(1);
            Buffer.BlockCopy(
                version,
                input_offset,
                output,
                output_offset,
                byteCount
                );

            byteCount = 32;
            input_offset = 0;
            output_offset = version.Length;
            Buffer.BlockCopy(
                input,
                input_offset,
                output,
                output_offset,
                byteCount
                );

            byteCount = 80;
            input_offset = 32;
            output_offset = version.Length + 16 + 16 + 6;
            Buffer.BlockCopy(
                input,
                input_offset,
                output,
                output_offset,
                byteCount
                );

            byte[] data = new byte[EXPORTED_FILE_LENGTH[1] - 32];
            Buffer.BlockCopy(
                output,
                0,
                data,
                0,
                data.Length
                );

            byte[] checkSum = MISCEX.GetSHA256(data);
            Buffer.BlockCopy(
                checkSum,
                0,
                output,
                data.Length,
                checkSum.Length
                );
        }

        /// <summary>
        /// Indexed by version: [0] is the 144-byte version 0 length and [1] is the 154-byte version
        /// 1 length.
        /// </summary>
        public static int[] EXPORTED_FILE_LENGTH = new int[] { 144, 154 };

        public const int EXPORTED_FILE_VERSION = 1;
        public const string BIN_FILE_FILTER = "BIN files (*.bin)|*.bin";

        public const string NOTIFICATION_TAG = "84336428";

        internal static bool ACT_WITH_PRIVEVIO_DDCCI_BUFFER_20_BYTES { get; private set; } = true;

    }

    public class MMSImportMonitor
    {
        public MonitorInfo info;
        public string? serviceTag;
    }
}
