/*
 * Frames discovery commands for UDP and parses received frames back, with a process-wide rate
 * limit on decoding. A frame is three fixed 32-bit magic values, a 32-bit payload length, then the
 * protobuf-serialized BaseDiscoveryCommand, giving a 16-byte header. Decode returns null for a
 * malformed frame and throws only when the flood limit is crossed.
 */
using App.Kvm;
using Google.Protobuf;
using SeamlessKVM.Common.Proto;
using static SeamlessKVM.Common.SKvmException;
using System;
using System.IO;

namespace ClusterHost
{
    class DiscoveryMessageCodec
    {
        private DiscoveryMessageCodec() { }

        /// <summary>
        /// These fields are static, so every caller of Decode in the process shares one flood
        /// counter and one window.
        /// </summary>
        static uint counter_exception = 0;
        static DateTime last_udp_handle_time = DateTime.Now;

        /// <summary>
        /// return null on bad protocol
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static BaseDiscoveryCommand? Decode(Byte[] data)
        {
            BaseDiscoveryCommand? cmd;
            try {
                // Starts a new window once more than UDP_FLOOD_LIMIT_TIME (60) seconds have passed
                // since the window start. Every call counts, valid or not, so the 2501st call
                // within one window resets the window and throws UDPFloodException.
                if ((DateTime.Now - last_udp_handle_time) > new TimeSpan(0, 0, DiscoveryConstants.UDP_FLOOD_LIMIT_TIME)) {
                    counter_exception = 0;
                    last_udp_handle_time = DateTime.Now;
                }
                counter_exception++;
                if (counter_exception > DiscoveryConstants.UDP_FLOOD_LIMIT) {
                    SKvmLogger.Error($"Discovery flood occurs, {DiscoveryConstants.UDP_FLOOD_LIMIT} occurrence since {last_udp_handle_time}");
                    counter_exception = 0;
                    last_udp_handle_time = DateTime.Now;
                    throw new UDPFloodException();
                }

                // Too short to hold the 16-byte header, so it is rejected before any read at
                // offsets 0 to 15.
                if (data.Length < 16) {
                    SKvmLogger.Error($"Discovery message data length too short, length={data.Length}");
                    return null;
                }

                if (!IsKVMDiscoveryMessage(data)) {
                    throw new BadProtocolException();
                }

                // Payload length is read from offset 12. A length running past the end of data, or
                // bytes that are not a valid command, fail in ParseFrom and end as null through
                // the general catch.
                var length = BitConverter.ToInt32(data, 12);
                cmd = BaseDiscoveryCommand.Parser.ParseFrom(data, 16, length);
            } catch (BadProtocolException e) {
                SKvmLogger.Error(e, "Discovery message parse failed");
                cmd = null;
            } catch (UDPFloodException) {
                // The flood exception propagates to the caller, whereas parse errors are turned
                // into null.
                throw new UDPFloodException();
            } catch (Exception e) {
                SKvmLogger.Error(e, "Discovery message parse failed");
                cmd = null;
            }
            return cmd;
        }

        private static Boolean IsKVMDiscoveryMessage(Byte[] data)
        {
            UInt32 magicPrefix1 = BitConverter.ToUInt32(data, 0);
            UInt32 magicPrefix2 = BitConverter.ToUInt32(data, sizeof(UInt32));
            UInt32 magicPrefix3 = BitConverter.ToUInt32(data, sizeof(UInt32) * 2);

            return magicPrefix1 == DiscoveryConstants.MAGIC_PREFIX1
                && magicPrefix2 == DiscoveryConstants.MAGIC_PREFIX2
                && magicPrefix3 == DiscoveryConstants.MAGIC_PREFIX3;
        }

        /// <summary>
        /// Writes the header, then the payload, with BinaryWriter; a 20-byte serialized command
        /// gives a 36-byte frame. Null input yields null.
        /// </summary>
        public static byte[]? Encode(BaseDiscoveryCommand? cmd)
        {
            if (cmd == null) return null;

            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var cmdArray = cmd.ToByteArray();
            writer.Write(DiscoveryConstants.MAGIC_PREFIX1);
            writer.Write(DiscoveryConstants.MAGIC_PREFIX2);
            writer.Write(DiscoveryConstants.MAGIC_PREFIX3);
            writer.Write(cmdArray.Length);
            writer.Write(cmdArray);
            return stream.ToArray();
        }
    }
}
