using App.Kvm;
using Google.Protobuf;
using SeamlessKVM.Common.Proto;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace ClusterHost {
    class MessageFramer {
        /// <summary>
        /// Size at or above which ReadBytes logs the message size and, when receive logging is
        /// verbose, the progress of each read.
        /// </summary>
        private const int TenMbBytes = 10485760;
        /// <summary>
        /// Upper bound for a frame payload; a larger or negative length prefix is treated as a
        /// corrupt stream and throws.
        /// </summary>
        private const int MaxMessageBytes = 26214400;
        /// <summary>
        /// Holds a link's buffer from when ParseCommands reads a header with the trimmed-move flag
        /// until that payload is consumed. Each receive loop keeps its own buffer, so the state is
        /// per link.
        /// </summary>
        private static readonly ConditionalWeakTable<List<byte>, object> trimMouseCommandBuffers = new();

        private MessageFramer() { }

        public static void WriteCommand(Stream stream, BaseClusterCommand command) {
            if (command == null) return;
            byte[] payload = command.ToByteArray();
            // The 4-byte prefix uses BitConverter, so it is in machine byte order; both ends have
            // to agree on it.
            byte[] header = BitConverter.GetBytes(payload.Length);
            byte[] frame = header.Concat(payload).ToArray();
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        /// <summary>
        /// When trimMouseMove is set, a move is sent as ASCII "dx,dy" instead of protobuf, and bit
        /// 6 of the fourth header byte tells the reader which form follows.
        /// </summary>
        public static void WriteCommandWithMouseOption(Stream stream, BaseClusterCommand command, bool trimMouseMove) {
            if (command == null) return;

            byte[] payload; byte[] frame;
            if (trimMouseMove &&
                command.Mouse != null && command.Mouse.Type == CommandMouse.Types.SubType.Move) {
                List<byte> trimmedCmd = new List<byte>();
                List<byte> writeOutCmd = new List<byte>();

                //TRIM the command using ASCII
                string coordinates = $"{command.Mouse.Dx},{command.Mouse.Dy}";
                trimmedCmd.AddRange(System.Text.Encoding.ASCII.GetBytes(coordinates));

                writeOutCmd.AddRange(BitConverter.GetBytes(trimmedCmd.Count));
                //set special bit to 1
                writeOutCmd[3] |= 0x40;

                writeOutCmd.AddRange(trimmedCmd);
                frame = writeOutCmd.ToArray();
            } else {
                payload = command.ToByteArray();
                byte[] len = BitConverter.GetBytes(payload.Length);
                frame = len.Concat(payload).ToArray();
            }

            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        public static BaseClusterCommand ReadCommand(Stream stream) {
            byte[] header = ReadBytes(stream, 4);
            int length = BitConverter.ToInt32(header, 0);
            byte[] payload = ReadBytes(stream, length);
            return BaseClusterCommand.Parser.ParseFrom(payload);
        }

        public delegate void CommandHandler(BaseClusterCommand command);

        /// <summary>
        /// buffer and pendingLength carry a partial frame over to the next call, so a frame split
        /// across TCP reads is still completed. pendingLength is -1 while the header has not been
        /// read yet.
        /// </summary>
        public static void ReadAndDispatch(Stream stream, CommandHandler handler, ref List<byte> buffer, ref int pendingLength, bool trimMouseMove) {
            var buf = new byte[4096];
            var cnt = stream.Read(buf);
            // A zero-byte read means end of stream; it throws, so the caller's receive loop closes
            // the link instead of reading again.
            if (cnt == 0) throw new EndOfStreamException("Read stream error(stream ended)");

            buffer.AddRange(buf.ToList().GetRange(0, cnt));

            List<BaseClusterCommand> mouseCommands = ParseCommands(handler, ref buffer, ref pendingLength, trimMouseMove);
            // The moves from one read are merged into one move that sums their deltas. For
            // example, (1,2) and (3,-1) become (4,1). The cluster id of the first move is used.
            if (mouseCommands.Count == 1) {
                handler(mouseCommands[0]);
            } else if (mouseCommands.Count > 1) {
                SKvmLogger.Debug($"mouseCommands.Count:{mouseCommands.Count},bytesCnt:{cnt}");
                int sumDx = 0, sumDy = 0, sumDelta = 0;
                foreach (var x in mouseCommands) {
                    sumDx += x.Mouse.Dx;
                    sumDy += x.Mouse.Dy;
                    sumDelta += x.Mouse.Delta;
                }
                var trimmedCmd = CommandFactory.CreateMouse(mouseCommands[0].Mouse.ClusterId, CommandMouse.Types.SubType.Move, sumDx, sumDy, sumDelta);

                handler(trimmedCmd);
            }

        }

        /// <summary>
        /// Returns the moves in arrival order. Every other command is handed to the handler on the
        /// thread pool, so its order relative to the moves and to other commands is not guaranteed.
        /// </summary>
        private static List<BaseClusterCommand> ParseCommands(CommandHandler handler, ref List<byte> buffer, ref int pendingLength, bool trimMouseMove) {
            List<BaseClusterCommand> moveCommands = new List<BaseClusterCommand>();
            // Loops while a full header is waiting (pendingLength < 0) or a full payload is
            // waiting (pendingLength >= 0).
            while (buffer.Count > 4 && pendingLength < 0 || buffer.Count >= pendingLength && pendingLength >= 0) {
                if (pendingLength < 0 && buffer.Count >= 4) {
                    if (trimMouseMove && (buffer[3] & 0x40) == 0x40) { //bit 6
                        // The flag byte is cleared before decoding so that the length reads as the
                        // real ASCII byte count.
                        buffer[3] = 0;
                        trimMouseCommandBuffers.AddOrUpdate(buffer, buffer);
                    }
                    pendingLength = BitConverter.ToInt32(buffer.GetRange(0, 4).ToArray(), 0);
                    if (pendingLength < 0 || pendingLength > MaxMessageBytes) {
                        SKvmLogger.Debug($"Read stream error(Length:{pendingLength} exceeds the limit)");
                        throw new Exception($"Read stream error(Length exceeds the limit)");
                    }
                    buffer.RemoveRange(0, 4);
                }
                if (pendingLength >= 0) {
                    if (buffer.Count >= pendingLength) {
                        BaseClusterCommand cmd = null;
                        if (trimMouseCommandBuffers.TryGetValue(buffer, out _)) {
                            string csv = System.Text.Encoding.ASCII.GetString(buffer.GetRange(0, pendingLength).ToArray());
                            string[] arrMouse = csv.Split(',');
                            if (arrMouse.Length >= 2) {
                                cmd = CommandFactory.CreateMouse("Mouse command", CommandMouse.Types.SubType.Move, int.Parse(arrMouse[0]), int.Parse(arrMouse[1]), 0);
                            }
                        } else {
                            cmd = BaseClusterCommand.Parser.ParseFrom(buffer.GetRange(0, pendingLength).ToArray());
                        }
                        if (cmd != null && cmd.Mouse != null && cmd.Mouse.Type == CommandMouse.Types.SubType.Move) moveCommands.Add(cmd);
                        else {
                            Task.Run(() => handler(cmd));
                        }

                        buffer.RemoveRange(0, pendingLength);
                        pendingLength = -1;
                        trimMouseCommandBuffers.Remove(buffer);

                    }
                }
            }
            return moveCommands;
        }

        public static BaseClusterCommand ReadCommandWithMouseOption(Stream stream, bool trimMouseMove) {
            byte[] bytes = ReadBytes(stream, 4);

            BaseClusterCommand res = null;
            if (trimMouseMove && (bytes[3] & 0x40) == 0x40) { //bit 6
                bytes[3] = 0;
                int len = BitConverter.ToInt32(bytes, 0);
                byte[] cmdBytes = ReadBytes(stream, len);
                string csv = System.Text.Encoding.ASCII.GetString(cmdBytes);
                string[] arrMouse = csv.Split(',');
                if (arrMouse.Length >= 2) {
                    res = CommandFactory.CreateMouse("Mouse command", CommandMouse.Types.SubType.Move, int.Parse(arrMouse[0]), int.Parse(arrMouse[1]), 0);
                }
            } else {
                int len = BitConverter.ToInt32(bytes, 0);
                byte[] cmdBytes = ReadBytes(stream, len);
                res = BaseClusterCommand.Parser.ParseFrom(cmdBytes);
            }
            return res;
        }

        /// <summary>
        /// Blocks until exactly length bytes arrive. A stream that ends early throws
        /// EndOfStreamException rather than returning a short array.
        /// </summary>
        private static byte[] ReadBytes(Stream stream, int length) {
            if (length < 0 || length > MaxMessageBytes) {
                SKvmLogger.Debug($"Read stream error(Length:{length} exceeds the limit)");
                throw new InvalidDataException("Read stream error(Length exceeds the limit)");
            }
            if (length >= TenMbBytes) SKvmLogger.Debug($"Reading message larger than 10MB, full length={length}");

            byte[] data = new byte[length];
            int offset = 0;

            while (offset < length) {
                int read = stream.Read(data, offset, RemainingChunk(length, offset));
                if (read <= 0) throw new EndOfStreamException("Read stream error(stream ended before the message was complete)");
                offset += read;

                if (length >= TenMbBytes && SKvmLogger.VERBOSE_RECEIVE) SKvmLogger.Verbose($"Reading message {offset} / {length}");
            }

            return data;
        }

        /// <summary>
        /// Caps one Read request at int.MaxValue; with MaxMessageBytes in place the whole remainder
        /// always fits.
        /// </summary>
        private static int RemainingChunk(long total, long read) => total - read > int.MaxValue ? int.MaxValue : (int)(total - read);

    }
}
