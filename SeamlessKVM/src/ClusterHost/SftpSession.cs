/*
 * Serves a read-only SFTP session over a single SSH channel. ProcessPacket takes one client
 * packet, reads its length and type byte, and hands the reader to a per-request handler. Each
 * handler reads its request id and arguments, then replies through SendPacket, which prefixes the
 * body with its uint32 length and raises OnOutput. STAT, LSTAT, OPEN and OPENDIR first ask the
 * download server whether the path is whitelisted. Opened files and directories become random
 * handle strings, kept in three dictionaries shared by OPEN, OPENDIR, READ, READDIR, FSTAT and
 * CLOSE, so a handle must come from an OPEN or OPENDIR reply before the other four can use it.
 * Write, rename, remove, mkdir and rmdir requests are all answered as unsupported.
 */
using App.Kvm;
using Microsoft.DevTunnels.Ssh;
using Microsoft.DevTunnels.Ssh.IO;
using SeamlessKVM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using Buffer = Microsoft.DevTunnels.Ssh.Buffer;

namespace ClusterHost
{
    /// <summary>
    /// Holds the per-channel SFTP state: handle tables filled by OPEN and OPENDIR and emptied by
    /// CLOSE, by READDIR reaching the end of a listing, and by Dispose. It takes no locks, so the
    /// dictionaries stay consistent only if ProcessPacket calls don't overlap.
    /// </summary>
    internal class SftpSession : IDisposable
    {
        /// <summary>
        /// SSH channel id, used here only in log messages.
        /// </summary>
        private uint channel = 0;
        
        /// <summary>
        /// Root that REALPATH prepends to any path not starting with a drive letter, colon and
        /// backslash; it is set once in the constructor.
        /// </summary>
        private string UserRootDirectory = string.Empty;
        /// <summary>
        /// Receives every outgoing byte array, either length-framed by SendPacket or unframed from
        /// SendRaw; when nothing is subscribed, the output is dropped.
        /// </summary>
        internal EventHandler<byte[]> OnOutput;
        /// <summary>
        /// Maps every open handle, file or directory, to the path it was opened on. A handle counts
        /// as valid for FSTAT, CLOSE and READDIR only while it is a key here, and entries are added
        /// only after the whitelist check in OPEN and OPENDIR.
        /// </summary>
        private Dictionary<string, string> HandleToPathDictionary = null;
        /// <summary>
        /// For each directory handle, holds the entries READDIR hasn't sent yet, keyed by entry
        /// name; each READDIR call removes one entry.
        /// </summary>
        private Dictionary<string, Dictionary<string, FileInfo>> HandleToPathDirList = null;
        /// <summary>
        /// Only handles opened for plain reading get a stream here, and READ looks handles up in
        /// this table rather than in the path table.
        /// </summary>
        private Dictionary<string, FileStream> HandleToFileStreamDictionary = null;
        /// <summary>
        /// Decides for each client path whether it may be accessed. On refusal, its out value is
        /// cast straight to SftpStatusCode and returned to the client, so its numbers must match
        /// that enum.
        /// </summary>
        private SeamlessKVM.FileTransfer.IDownloadServer _downloadServer = null;
        // SFTP packet types
        public enum SftpPacketType : int
        {
            // requests
            SSH_FXP_INIT = 1,

            // responses
            SSH_FXP_VERSION =     2,

            // requests
            SSH_FXP_OPEN = 3,
            SSH_FXP_CLOSE = 4,          
            SSH_FXP_READ = 5,           
            SSH_FXP_WRITE = 6,          
            SSH_FXP_LSTAT = 7,          
            SSH_FXP_FSTAT = 8,          
            SSH_FXP_SETSTAT = 9,        
            SSH_FXP_FSETSTAT = 10,      
            SSH_FXP_OPENDIR = 11,
            SSH_FXP_READDIR = 12,       
            SSH_FXP_REMOVE = 13,        
            SSH_FXP_MKDIR = 14,
            SSH_FXP_RMDIR = 15,        
            SSH_FXP_REALPATH = 16,      
            SSH_FXP_STAT = 17,          
            SSH_FXP_RENAME = 18,        
            SSH_FXP_READLINK =    19,
            SSH_FXP_SYMLINK =   20,        

            // responses
            SSH_FXP_STATUS =  101,       
            SSH_FXP_HANDLE =  102,       
            SSH_FXP_DATA =            103,
            SSH_FXP_NAME =     104,      
            SSH_FXP_ATTRS =          105,
           
            // extended request and reply
            SSH_FXP_EXTENDED = 200,
            SSH_FXP_EXTENDED_REPLY =  201,
        }

        // Status codes
        public enum SftpStatusCode : int       
        {
            /// <summary>
            /// These numbers go on the wire in STATUS replies, and ReturnStatus also sends the
            /// member name as the message text, so renaming a member changes what clients see.
            /// </summary>
            SSH_FX_OK =                              0,
            SSH_FX_EOF =                             1,
            SSH_FX_NO_SUCH_FILE =                2,
            SSH_FX_PERMISSION_DENIED =   3,
            SSH_FX_FAILURE =                     4,
            SSH_FX_BAD_MESSAGE =                    5,
            SSH_FX_NO_CONNECTION =              6,
            SSH_FX_CONNECTION_LOST =         7,
            SSH_FX_OP_UNSUPPORTED =   8,
            SSH_FX_INVALID_HANDLE =               9,
            SSH_FX_NO_SUCH_PATH =                       10,
            SSH_FX_FILE_ALREADY_EXISTS =       11,
            SSH_FX_WRITE_PROTECT =                    12,
            SSH_FX_NO_MEDIA =                                13,
            SSH_FX_NO_SPACE_ON_FILESYSTEM =     14,
            SSH_FX_QUOTA_EXCEEDED =                    15,
            SSH_FX_UNKNOWN_PRINCIPAL =     16,
            SSH_FX_LOCK_CONFLICT =    17,
            SSH_FX_DIR_NOT_EMPTY =                         18,
            SSH_FX_NOT_A_DIRECTORY =                        19,
            SSH_FX_INVALID_FILENAME =       20,
            SSH_FX_LINK_LOOP =                                     21,
            SSH_FX_CANNOT_DELETE =               22,
            SSH_FX_INVALID_PARAMETER =                23,
            SSH_FX_FILE_IS_A_DIRECTORY =   24,
            SSH_FX_BYTE_RANGE_LOCK_CONFLICT =  25,
            SSH_FX_BYTE_RANGE_LOCK_REFUSED =   26,
            SSH_FX_DELETE_PENDING =                        27,
            SSH_FX_FILE_CORRUPT =                          28,
            SSH_FX_OWNER_INVALID =                        29,
            SSH_FX_GROUP_INVALID =                        30,
            SSH_FX_NO_MATCHING_BYTE_RANGE_LOCK =  31,
        }

        public enum FileAccessFlags : long       
        {
            Read =         1,
            Write =        2,
            Create =       4,
            Delete =       8,
            List =         16,
            All =          2047
        }

        /// <summary>
        /// Bits of the flags word that announces which fields follow in an attribute block;
        /// GetAttributes writes the fields in this bit order: size, uid/gid, permissions, times,
        /// then the extended count.
        /// </summary>
        public enum SftpAttributeFlags : uint       
        {
            SSH_FILEXFER_ATTR_SIZE =         0x00000001,
            SSH_FILEXFER_ATTR_UIDGID =       0x00000002,
            SSH_FILEXFER_ATTR_PERMISSIONS =  0x00000004,
            SSH_FILEXFER_ATTR_ACMODTIME =    0x00000008,
            SSH_FILEXFER_ATTR_EXTENDED =     0x80000000,
            /// <summary>
            /// 0x8000000F is the four field bits 0x1, 0x2, 0x4 and 0x8 plus the extended bit, so
            /// every field must be written, including a zero extended count.
            /// </summary>
            ALL_SSH_FILEXFER_ATTR =          0x8000000F
        }

        // See https://pubs.opengroup.org/onlinepubs/9699919799/functions/stat.html
        public enum UnixPermission : uint
        {
            S_IFMT = 0xF000,   /* type of file */
            S_IFSOCK = 0xC000,
            S_IFLNK = 0xA000,
            S_IFREG = 0x8000,
            S_IFBLK = 0x6000,
            S_IFDIR = 0x4000,
            S_IFCHR = 0x2000,
            S_IFIFO = 0x1000,
            S_ISUID = 0x0800,
            S_ISGID = 0x0400,
            S_ISVTX = 0x0200,
            // Visual Studio requests permissions as if running on a POSIX type filesystem
            // In general, Windows hosts will not be able to fulfill these, some are definetly included in the S_USR_GRP_RWX set... (e.g. S_ISUID, etc.)
            S_IRUSR = 0x0100,
            S_IWUSR = 0x0080,
            S_IXUSR = 0x0040,
            S_IRGRP = 0x0020,
            S_IWGRP = 0x0010,
            S_IXGRP = 0x0008,
            S_IROTH = 0x0004,
            S_IWOTH = 0x0002,
            S_IXOTH = 0x0001,
            /// <summary>
            /// 0x1FF is read, write and execute for user (0x1C0), group (0x038) and other (0x007).
            /// </summary>
            S_ALL_RWX = 0x01FF,
            /// <summary>
            /// 0x1F8 = 0x1C0 | 0x038, meaning full access for user and group and none for other;
            /// GetAttributes starts every mode from this value.
            /// </summary>
            S_USR_GRP_RWX = 0x01F8
        }

        /// <summary>
        /// Starts with empty handle tables. downloadServer is dereferenced by STAT, LSTAT, OPEN and
        /// OPENDIR, so those requests depend on it being set.
        /// </summary>
        public SftpSession(uint channelId, string userRootDirectory, SeamlessKVM.FileTransfer.IDownloadServer downloadServer)
        { 
            channel = channelId;
            UserRootDirectory = userRootDirectory;
            HandleToPathDictionary = new Dictionary<string, string>();
            HandleToFileStreamDictionary = new Dictionary<string, FileStream>();
            HandleToPathDirList = new Dictionary<string, Dictionary<string, FileInfo>>();
            _downloadServer = downloadServer;
        }



        /// <summary>
        /// Cleanup opened file handle
        /// </summary>
        public void Dispose()
        {
            // Closes every stream still open when the session ends, including files whose CLOSE
            // never arrived; directory handles hold only FileInfo snapshots, so no streams need
            // releasing for them.
            foreach (var entry in HandleToFileStreamDictionary.Values)
            {
                entry.Close();
                entry.Dispose();
            }
        }


        /// <summary>
        /// ProcessPacket parses any input received
        /// </summary>
        /// <param name="x"></param>
        internal void ProcessPacket(byte[] x)
        {
            // Each call must receive exactly one whole SFTP packet starting at its 4-byte length
            // field; fields are read from the same buffer in order.
            Buffer buff = Buffer.From(x);
            SshDataReader reader = new SshDataReader(buff);

            // Not enough to read off one uint32 and 1 byte command.
            if (reader.Available < 5)
            {
                return;
            }

            
            // The declared length is read only to move past it; it is not compared with the bytes
            // actually received.
            uint sftp_length = reader.ReadUInt32();
            // Any byte value casts to the enum, so unknown types don't throw here and instead
            // reach the default branch.
            SftpPacketType sftp_command = (SftpPacketType)reader.ReadByte();

            switch (sftp_command)
            {
                case SftpPacketType.SSH_FXP_INIT:
                    SKvmLogger.Debug($"sftp command {sftp_command.ToString()} on channel: {channel}");
                    HandleInit(reader);
                    break;
                case SftpPacketType.SSH_FXP_REALPATH:
                    SKvmLogger.Debug($"sftp command {sftp_command.ToString()} on channel: {channel}");
                    HandleRealPath(reader);
                    break;
                case SftpPacketType.SSH_FXP_READDIR:
                    HandleReadDir(reader);
                    break;
                case SftpPacketType.SSH_FXP_OPENDIR:
                    SKvmLogger.Debug($"sftp command {sftp_command.ToString()} on channel: {channel}");
                    HandleDirectoryOpen(reader);
                    break;
                case SftpPacketType.SSH_FXP_LSTAT:
                case SftpPacketType.SSH_FXP_STAT:
                    SKvmLogger.Debug($"sftp command {sftp_command.ToString()} on channel: {channel}");
                    HandleStat(reader);
                    break;
                case SftpPacketType.SSH_FXP_FSTAT:
                    SKvmLogger.Debug($"sftp command {sftp_command.ToString()} on channel: {channel}");
                    HandleFStat(reader);
                    break;
                case SftpPacketType.SSH_FXP_CLOSE:
                    SKvmLogger.Debug($"sftp command {sftp_command.ToString()} on channel: {channel}");
                    HandleCloseFile(reader);
                    break;
                case SftpPacketType.SSH_FXP_OPEN:
                    SKvmLogger.Debug($"sftp command {sftp_command.ToString()} on channel: {channel}");
                    HandleFileOpen(reader);
                    break;
                case SftpPacketType.SSH_FXP_READ:
                    HandleReadFile(reader);
                    break;
                case SftpPacketType.SSH_FXP_WRITE:
                    HandleWriteFile(reader);
                    break;
                // Not currently handle the below cases
                case SftpPacketType.SSH_FXP_REMOVE:
                    HandleRemoveFile(reader);
                    break;
                case SftpPacketType.SSH_FXP_MKDIR:
                    HandleMakeDir(reader);
                    break;
                case SftpPacketType.SSH_FXP_RMDIR:
                    HandleRemoveDir(reader);
                    break;
                case SftpPacketType.SSH_FXP_RENAME:
                    HandleRename(reader);
                    break;
                default:
                    // Logs the whole raw packet as ASCII, then reads the request id that follows
                    // the type byte, so the OP_UNSUPPORTED status carries an id the client can
                    // match.
                    String err = System.Text.Encoding.ASCII.GetString(x);
                    SKvmLogger.Debug($"Unsupported sftp command {sftp_command.ToString()} input: \"{err}\". on channel: {channel}");
                    uint reqid = reader.ReadUInt32();
                    ReturnStatus(reqid, SftpStatusCode.SSH_FX_OP_UNSUPPORTED);
                    break;
            };
        }

        /// <summary>
        /// Rename file
        /// </summary>
        /// <param name="reader"></param>
        private void HandleRename(SshDataReader reader)
        {
            // Both paths are read only so they can be logged through the privacy helper; no file
            // is touched, and the client gets OP_UNSUPPORTED.
            var reqid = reader.ReadUInt32();
            var oldpath = reader.ReadString(Encoding.UTF8);
            var newpath = reader.ReadString(Encoding.UTF8);

            SKvmLogger.Debug("Unsupported HandleRename: oldpath=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, oldpath) }) + " newpath=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, newpath) }));
            ReturnStatus(reqid, SftpStatusCode.SSH_FX_OP_UNSUPPORTED);
        }

        /// <summary>
        /// Removes specified directory
        /// </summary>
        /// <param name="reader"></param>
        private void HandleRemoveDir(SshDataReader reader)
        {
            var reqid = reader.ReadUInt32();
            // The path is read only for the masked log line; nothing is deleted.
            var pathtoremove = reader.ReadString(Encoding.UTF8);

            SKvmLogger.Debug("Unsupported HandleRemoveDir: pathtoremove=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, pathtoremove) }));
            ReturnStatus(reqid, SftpStatusCode.SSH_FX_OP_UNSUPPORTED);
            return;
        }

        /// <summary>
        /// Create a directory
        /// </summary>
        /// <param name="reader"></param>
        private void HandleMakeDir(SshDataReader reader)
        {
            uint reqid = reader.ReadUInt32();
            // The path is read only for the masked log line, and any attribute block after it is
            // left unread; no directory is created.
            string newpath = reader.ReadString(Encoding.UTF8);
            SKvmLogger.Debug("Unsupported HandleMakeDir: newpath=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, newpath) }));
            ReturnStatus(reqid, SftpStatusCode.SSH_FX_OP_UNSUPPORTED);
            return;
        }

        /// <summary>
        /// Remove a single file
        /// </summary>
        /// <param name="reader"></param>
        private void HandleRemoveFile(SshDataReader reader)
        {
            var reqid = reader.ReadUInt32();
            // The name is read only for the masked log line; the file stays in place.
            var filename = reader.ReadString(Encoding.UTF8);

            SKvmLogger.Debug("Unsupported HandleRemoveFile: filename=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, filename) }));
            ReturnStatus(reqid, SftpStatusCode.SSH_FX_OP_UNSUPPORTED);
        }

        /// <summary>
        /// Get attributes for file
        /// </summary>
        /// <param name="reader"></param>
        private void HandleStat(SshDataReader reader)
        {
            // STAT and LSTAT both arrive here, so they get identical replies for the same path.
            var reqid = reader.ReadUInt32();
            var path = reader.ReadString(Encoding.UTF8);

            // The whitelist check runs on the raw client path before any attributes are read, and
            // a refused path gets the download server's own status number.
            if (!_downloadServer.IsInWhiteListPaths(path,out int lowerFlagsStatus))
            {
                SftpStatusCode status_code = (SftpStatusCode)lowerFlagsStatus;
                SKvmLogger.Debug($"HandleStat: {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, path) })} not in white list ({status_code})");
                ReturnStatus(reqid, status_code);
                return;
            }

            // Otherwise return atributes for requested file
            SendAttributes(reqid, path);
        }

        /// <summary>
        /// GetAttributes returns the attributes for the specified file
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns>byte[] containing the attributes</returns>
        private byte[] GetAttributes(string filepath)
        {
            // Returns only the attribute block, without a type byte or request id, so callers can
            // splice it into ATTRS replies and NAME entries; a path that is neither a directory
            // nor a file throws.
            SftpAttributeFlags attributeflags = SftpAttributeFlags.ALL_SSH_FILEXFER_ATTR; // We'll support all these flags
            UnixPermission file_mode = UnixPermission.S_USR_GRP_RWX; // Full CRUD for user and group. The SSH session is already vetted for required access above...

            SshDataWriter writer = CreateSshDataWriter();
           
            // Directories are tested first, so a path naming a directory never takes the file
            // branch; for a directory, size, uid and gid are all written as 0.
            if (Directory.Exists(filepath))
            {
                file_mode |= UnixPermission.S_IFDIR;
                var di = new DirectoryInfo(filepath);
                // The field order must follow the flags word: uint32 flags, uint64 size, uint32
                // uid, uint32 gid, uint32 permissions, uint32 atime, uint32 mtime, uint32 extended
                // count.
                writer.Write((uint)attributeflags);
                writer.Write((ulong)0);
                writer.Write((uint)0);
                writer.Write((uint)0);
                writer.Write((uint)file_mode);
                writer.Write(DateTimeToUnixSeconds(di.LastAccessTime));
                writer.Write(DateTimeToUnixSeconds(di.LastWriteTime));
                writer.Write((UInt32)0); // No extended flags
            }
            else if (File.Exists(filepath))
            {
                file_mode |= UnixPermission.S_IFREG;
                FileInfo fi = new FileInfo(filepath);
                writer.Write((uint)attributeflags);
                writer.Write((ulong)fi.Length);
                // Files report uid and gid as UInt32.MaxValue, whereas directories send 0.
                writer.Write(UInt32.MaxValue);
                writer.Write(UInt32.MaxValue);
                // clear writable flags for read-only files
                if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    file_mode &= ~(UnixPermission.S_IWUSR | UnixPermission.S_IWGRP | UnixPermission.S_IWOTH); // Clear write permission for user, group and other
                writer.Write((uint)file_mode);
                writer.Write(DateTimeToUnixSeconds(fi.LastAccessTime));
                writer.Write(DateTimeToUnixSeconds(fi.LastWriteTime));
                writer.Write((UInt32)0);
            }
            else
            {
                SKvmLogger.Debug("GetAttributes: " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, filepath) }) + " neither directory nor file");
                writer.Write((UInt32)0);
                // The partly written block is discarded by the throw; SendAttributes and
                // HandleRealPath turn FileNotFoundException into SSH_FX_NO_SUCH_FILE.
                throw new FileNotFoundException(filepath);
            }
            return writer.ToBuffer().ToArray();
        }

        /// <summary>
        /// Gets string of file mode and filesize
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns>Human readable string of object</returns>
        private string GetLongName(string filepath, bool isParentDir = false)
        {
            // Default values in case there's an issue...
            string longstring = "drwxr-x---   1 foo      foo             0 Mar 25 14:29 " + Path.GetFileName(filepath);
            // Overwrite for parent directory (fixed ened case)
            if (isParentDir)
            {
                // The parent entry keeps the literal name '..' instead of the parent folder's real
                // name; the permission text, link count, owner, group and timestamp are fixed text
                // in every branch.
                longstring = "drwxr-x---   1 foo      foo             0 Mar 25 14:29 ..";
            }
            else 
            if (Directory.Exists(filepath))
            {
                DirectoryInfo dir = new DirectoryInfo(filepath);
                // For directories only the name varies; the permission text doesn't reflect the
                // mode that GetAttributes reports.
                longstring = "drwxr-x---   1 foo      foo             0 Mar 25 14:29 " + dir.Name;
            } else if (File.Exists(filepath))
            {
                FileInfo file = new FileInfo(filepath);
                // {0,8} right-aligns the size in eight characters, so 1234 bytes becomes four
                // spaces followed by 1234; sizes longer than eight digits simply widen the line.
                longstring = "-rwxr-x---   1 foo      foo      " +
                    String.Format("{0,8}", file.Length)+" Mar 25 14:29 " + file.Name;
            }
            return longstring;
        }

        /// <summary>
        /// Returns command status to caller
        /// </summary>
        /// <param name="reqid"></param>
        /// <param name="errorcode"></param>
        private void ReturnStatus(uint reqid, SftpStatusCode errorcode)
        {
            // Builds an SFTP status body: type 101, request id, uint32 code, the enum member name
            // as the message and a language tag; SendPacket adds the length. Example: code 2 sends
            // the text SSH_FX_NO_SUCH_FILE.
            SshDataWriter writer = CreateSshDataWriter();
            writer.Write((byte)SftpPacketType.SSH_FXP_STATUS);
            writer.Write(reqid);
            writer.Write((uint)errorcode);
            writer.Write(errorcode.ToString(), System.Text.Encoding.UTF8);
            writer.Write("en-us", System.Text.Encoding.UTF8);

            SendPacket(writer.ToBuffer().ToArray());
        }

        /// <summary>
        /// Converts a DateTime to an unsigned int of unix epoch format
        /// <remarks>Unix time is defined as signed 32 bit integer seconds whereas the SFTP attributes use an unsigned 32 bit int, so dates stay valid until 2106. - https://en.wikipedia.org/wiki/Year_2038_problem  </remarks>
        /// </summary>
        /// <param name="dt"></param>
        /// <returns>uint representing unix time</returns>
        private UInt32 DateTimeToUnixSeconds(DateTime dt)
        {
            // Converting to UTC first makes local and UTC timestamps give the same count;
            // Math.Floor then drops fractions, so 1.9 seconds after the epoch becomes 1.
            TimeSpan span = (dt.ToUniversalTime() - DateTime.UnixEpoch);
            return (uint)Math.Floor(span.TotalSeconds);
        }

        /// <summary>
        /// Returns status to caller in case of succesfull file open
        /// </summary>
        /// <param name="reader"></param>
        private void HandleFStat(SshDataReader reader)
        {
            var reqid = reader.ReadUInt32();
            // The string read here is a handle, not a path. It is mapped back to the path stored
            // at open time, so no new whitelist check is needed, and it works for directory
            // handles and for handles opened without a stream.
            var path = reader.ReadString(Encoding.UTF8);
            
            if (HandleToPathDictionary.ContainsKey(path))
            {
                var thepath = HandleToPathDictionary[path];
                SendAttributes(reqid, thepath);
                return;
            }
            SKvmLogger.Debug($"HandleFStat: SSH_FX_INVALID_HANDLE");
            ReturnStatus(reqid, SftpStatusCode.SSH_FX_INVALID_HANDLE);
        }

        /// <summary>
        /// Closes a file descriptor
        /// </summary>
        /// <param name="reader"></param>
        private void HandleCloseFile(SshDataReader reader)
        {
            var reqid = reader.ReadUInt32();
            var handle = reader.ReadString(Encoding.UTF8);
            // The path entry is removed first and any stream is then closed; errors while closing
            // are swallowed, so the handle is forgotten either way.
            if (HandleToPathDictionary.ContainsKey(handle))
            {
                HandleToPathDictionary.Remove(handle);
                if (HandleToFileStreamDictionary.ContainsKey(handle))
                {
                    FileStream f = HandleToFileStreamDictionary[handle];
                    try
                    {
                        f.Close();
                        f.Dispose();
                    }
                    catch
                    {
                        // Do nothing
                    }
                    HandleToFileStreamDictionary.Remove(handle);
                }
            }
            // OK is sent for every CLOSE, including handles never opened and directory handles
            // already dropped when READDIR reached the end.
            ReturnStatus(reqid, SftpStatusCode.SSH_FX_OK);
        }

        /// <summary>
        /// Read data from an open file
        /// </summary>
        /// <param name="reader"></param>
        private void HandleReadFile(SshDataReader reader)
        {
            // A successful reply is type 103, request id, then the bytes as an SSH string.
            SshDataWriter writer = CreateSshDataWriter();
            var reqid = reader.ReadUInt32();
            var handle = reader.ReadString(Encoding.UTF8);
            // Only handles with a stream can be read; directory handles and handles opened with
            // write bits fall through to INVALID_HANDLE.
            if (HandleToFileStreamDictionary.ContainsKey(handle))
            {
                FileStream fs = HandleToFileStreamDictionary[handle];
                // Offset and length are read only once the handle is found. An offset of 2^63 or
                // more turns negative in this cast and is answered with INVALID_PARAMETER.
                long offset = (long)reader.ReadUInt64();
                uint length = reader.ReadUInt32();
                if (offset < 0)
                {
                    ReturnStatus(reqid, SftpStatusCode.SSH_FX_INVALID_PARAMETER);
                    return;
                }
                // Reading at or past the end gives EOF rather than an empty DATA packet; for
                // example, a 100-byte file read at offset 100 returns EOF.
                if ((fs.Length - offset) <= 0)
                {
                    ReturnStatus(reqid, SftpStatusCode.SSH_FX_EOF);
                    return;
                }
                try
                {
                    writer.Write((byte)SftpPacketType.SSH_FXP_DATA);
                    writer.Write(reqid);
                    long remaining = fs.Length - offset;
                    // Example: a 100-byte file, offset 90, length 32768 gives remaining 10, so 10
                    // bytes are read; Array.MaxLength caps the buffer size for huge requests.
                    long toRead = Math.Min(Math.Min(length, remaining), Array.MaxLength);
                    byte[] data = new byte[toRead];
                    // Seeks on every request because one stream serves the whole handle and each
                    // request carries its own absolute offset.
                    fs.Seek(offset, SeekOrigin.Begin);
                    fs.Read(data);
                    // WriteBinary writes a uint32 length followed by the bytes, which is the
                    // layout of the DATA payload string.
                    writer.WriteBinary(Buffer.From(data));
                    SendPacket(writer.ToBuffer().ToArray());
                    return;
                }
                catch (Exception e)
                {
                    SKvmLogger.Error(e, "HandleReadFile failed");
                    SftpStatusCode status_code = SftpStatusCode.SSH_FX_FAILURE;
                    // Maps stream errors to SFTP codes; for example, a handle whose stream was
                    // already disposed gets INVALID_HANDLE.
                    switch (e)
                    {
                        case IOException _: status_code = SftpStatusCode.SSH_FX_FAILURE; break;
                        case NotSupportedException _: status_code = SftpStatusCode.SSH_FX_PERMISSION_DENIED; break;
                        case ArgumentException _: status_code = SftpStatusCode.SSH_FX_INVALID_PARAMETER; break;
                        case ObjectDisposedException _: status_code = SftpStatusCode.SSH_FX_INVALID_HANDLE; break;
                        default: status_code = SftpStatusCode.SSH_FX_FAILURE; break;
                    }
                    ReturnStatus(reqid, status_code);
                    return;
                }
            }
            SKvmLogger.Debug($"HandleReadFile no handle");
            ReturnStatus(reqid, SftpStatusCode.SSH_FX_INVALID_HANDLE);
        }

        private void HandleWriteFile(SshDataReader reader)
        {
            SshDataWriter writer = CreateSshDataWriter();
            // The handle is read but not looked up; every write is refused with OP_UNSUPPORTED,
            // and its offset and data are left unread.
            var reqid = reader.ReadUInt32();
            var handle = reader.ReadString(Encoding.UTF8);

            SKvmLogger.Debug("Unsupported HandleWriteFile");
            ReturnStatus(reqid, SftpStatusCode.SSH_FX_OP_UNSUPPORTED);
            return;
        }

        /// <summary>
        /// Opens a directory for reading
        /// </summary>
        /// <param name="reader"></param>
        private void HandleDirectoryOpen(SshDataReader reader)
        {
            SshDataWriter writer = CreateSshDataWriter();
            var reqid = reader.ReadUInt32();
            var dirpath = reader.ReadString(Encoding.UTF8);
            // The handle is generated before the whitelist check and is simply discarded on
            // refusal.
            var guid = GetGUID();
            if (!_downloadServer.IsInWhiteListPaths(dirpath, out int lowerFlagsStatus))
            {
                SftpStatusCode status_code = (SftpStatusCode)lowerFlagsStatus;
                SKvmLogger.Debug($"HandleOpenDir: {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, dirpath) })} not in white list ({status_code})");
                ReturnStatus(reqid, status_code);
                return;
            }

            try
            {
                DirectoryInfo dir = new DirectoryInfo(dirpath);
                // Existence is checked after the whitelist, so a whitelisted folder that is
                // missing gets NO_SUCH_FILE.
                if (!dir.Exists)
                {
                    SKvmLogger.Debug("HandleOpenDir " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, dirpath) }) + " no found");
                    ReturnStatus(reqid, SftpStatusCode.SSH_FX_NO_SUCH_FILE);
                    return;
                }

                HandleToPathDictionary.Add(guid, dirpath);
                // The listing is captured now, so files added or removed later don't change what
                // READDIR returns for this handle.
                HandleToPathDirList.Add(guid, BuildFileInfoDictionary(dirpath));
                writer.Write((byte)SftpPacketType.SSH_FXP_HANDLE);
                writer.Write(reqid);
                writer.Write(guid, System.Text.Encoding.UTF8);
                SendPacket(writer.ToBuffer().ToArray());
            } 
            catch (Exception e)
            {
                SKvmLogger.Error(e, "HandleOpenDir " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, dirpath) }) + " failed");
                SftpStatusCode status_code = SftpStatusCode.SSH_FX_FAILURE;
                // Example: listing a protected folder raises UnauthorizedAccessException, which
                // becomes PERMISSION_DENIED.
                switch (e)
                {
                    case ArgumentNullException _:
                    case ArgumentException _:
                    case PathTooLongException _: 
                        status_code = SftpStatusCode.SSH_FX_INVALID_FILENAME; break;
                    case System.Security.SecurityException _:
                    case UnauthorizedAccessException _: 
                        status_code = SftpStatusCode.SSH_FX_PERMISSION_DENIED; break;
                    default: 
                        status_code = SftpStatusCode.SSH_FX_FAILURE; break;
                }
                ReturnStatus(reqid, status_code);
                return;
            }
        }

        /// <summary>
        /// Returns gloablly unique identifier with dashes removed
        /// </summary>
        /// <returns></returns>
        private static string GetGUID()
        {
            // Guid.ToString gives 36 characters in 8-4-4-4-12 form; removing the four dashes
            // leaves 32 hex digits, used as the opaque handle string.
            return Guid.NewGuid().ToString().Replace("-", "");
        }

        /// <summary>
        /// Opens a file for reading
        /// </summary>
        /// <param name="reader"></param>
        private void HandleFileOpen(SshDataReader reader)
        {
            SshDataWriter writer = CreateSshDataWriter();
            var reqid = reader.ReadUInt32();
            var filepath = reader.ReadString(Encoding.UTF8);
            if (!_downloadServer.IsInWhiteListPaths(filepath, out int lowerFlagsStatus))
            {
                SftpStatusCode status_code = (SftpStatusCode)lowerFlagsStatus;
                SKvmLogger.Debug($"HandleFileOpen: {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, filepath) })} not in white list ({status_code})");
                ReturnStatus(reqid, status_code);
                return;
            }

            // The handle is mapped to the path before the flags are read; the fallback failure
            // branch removes it again.
            var guid = GetGUID();
            HandleToPathDictionary.Add(guid, filepath);
            var bits = reader.ReadUInt32();
            // Only the attribute flags word is read; any attribute fields it announces are not
            // parsed.
            var fileflags = reader.ReadUInt32(); // Currently no 'support' for these file flags 

            // Example: pflags 1 opens a read stream; pflags 3 or 5 opens no stream but still
            // returns a handle, which FSTAT and CLOSE accept and READ rejects with INVALID_HANDLE.
            var mode_write = bits & 2;
            var mode_read = bits & 1;
            var mode_create = bits & 4;
            try
            {
                var fi = new FileInfo(filepath);
                if (mode_read > 0 && (mode_write == 0 && mode_create == 0))
                {
                    FileStream fs = fi.OpenRead();
                    
                    HandleToFileStreamDictionary.Add(guid, fs);
                }
            } 
            catch (IOException)
            {
                try
                {
                    FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    HandleToFileStreamDictionary.Add(guid, fs);
                }
                catch (Exception e)
                {
                    SKvmLogger.Error(e, "HandleFileOpen " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, filepath) }) + " failed");
                    HandleToPathDictionary.Remove(guid);
                    // A missing file still fails on the retry and is reported as NO_SUCH_FILE; any
                    // other failure becomes FAILURE.
                    ReturnStatus(reqid, e is FileNotFoundException ? SftpStatusCode.SSH_FX_NO_SUCH_FILE : SftpStatusCode.SSH_FX_FAILURE);
                    return;
                }
            } 
            catch (Exception e)
            {
                SKvmLogger.Error(e, "HandleFileOpen " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, filepath) }) + " failed");
                SftpStatusCode status_code = SftpStatusCode.SSH_FX_FAILURE;
                // Handles errors other than IOException, such as ArgumentException for bad path
                // characters or UnauthorizedAccessException for a denied file.
                switch (e)
                {
                    case ArgumentNullException _:
                    case ArgumentException _:
                    case PathTooLongException _: 
                    case NotSupportedException _:
                        status_code = SftpStatusCode.SSH_FX_INVALID_FILENAME; break;
                    case DirectoryNotFoundException _:
                        status_code = SftpStatusCode.SSH_FX_NO_SUCH_FILE; break;
                    case System.Security.SecurityException _:
                    case UnauthorizedAccessException _: 
                    case IOException _: 
                        status_code = SftpStatusCode.SSH_FX_PERMISSION_DENIED; break;
                    default: 
                        status_code = SftpStatusCode.SSH_FX_FAILURE; break;
                }
                ReturnStatus(reqid, status_code);
                return;
            }
            // Success reply: type 102, request id, then the handle as an SSH string.
            writer.Write((byte)SftpPacketType.SSH_FXP_HANDLE);
            writer.Write(reqid);
            writer.Write(guid, System.Text.Encoding.UTF8);
            SendPacket(writer.ToBuffer().ToArray());
        }
        
        private Dictionary<string, FileInfo> BuildFileInfoDictionary(string dirpath)
        {
            // Keys are bare entry names. Subdirectories are stored as FileInfo too; ReturnReadDir
            // later checks the live attributes to tell files from folders.
            var root = new DirectoryInfo(dirpath);
            var lkp = new Dictionary<string, FileInfo>();
            foreach (var file in root.GetFiles())
            {
                lkp.Add(file.Name, new FileInfo(file.FullName));
            }
            foreach (var subdir in root.GetDirectories())
            {
                lkp.Add(subdir.Name, new FileInfo(subdir.FullName));
            }
            // A drive root such as C:\ has no parent, so it gets no '..' entry; a '.' entry is
            // never added.
            if (root.Parent != null)
            {
                lkp.Add("..", new FileInfo(root.Parent.FullName));
            }
            return lkp;
        }

        /// <summary>
        /// Returns a file name from a directory
        /// </summary>
        /// <param name="reader"></param>
        private string HandleReadDir(SshDataReader reader)
         {
            // Each READDIR reply carries one entry, so the client repeats READDIR until it gets
            // EOF.
            var reqid = reader.ReadUInt32();
            var handle = reader.ReadString(Encoding.UTF8);

            if (HandleToPathDictionary.ContainsKey(handle))
            {
                var lookup = HandleToPathDirList[handle];
                // Takes whichever key the dictionary enumerates first; removing it after sending
                // ensures each name goes out once.
                var filename = lookup.Keys.FirstOrDefault();                
                if (filename is not null)
                { 
                    ReturnReadDir(lookup[filename].FullName, reqid, filename == "..");
                    // The entry is removed even when ReturnReadDir sent an error status instead of
                    // a name, so a failing entry is skipped on the next call.
                    lookup.Remove(filename);
                }    
                else
                {
                    // Once the listing is empty, the handle is dropped from the path table, so a
                    // later FSTAT on it gets INVALID_HANDLE, while CLOSE still answers OK.
                    HandleToPathDictionary.Remove(handle);
                    ReturnStatus(reqid, SftpStatusCode.SSH_FX_EOF);
                }
            } else
            {
                // Unknown handles are answered with EOF rather than INVALID_HANDLE.
                ReturnStatus(reqid, SftpStatusCode.SSH_FX_EOF);
            }
            // ProcessPacket ignores this return value.
            return handle;
        }

        private void ReturnReadDir(string dir, uint reqid, bool isParentDir)
        {
            // Reply layout: type 104, request id, a count fixed at 1, then one entry of name, long
            // listing text and attribute block.
            SshDataWriter writer = CreateSshDataWriter();
            writer.Write((byte)SftpPacketType.SSH_FXP_NAME);
            writer.Write(reqid);
            writer.Write((uint)1); // count
            try
            {
                // Reads live attributes, so an entry deleted since the snapshot throws here and is
                // reported as NO_SUCH_FILE.
                var fileAttributes = File.GetAttributes(dir);
                if ((fileAttributes & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    DirectoryInfo d = new DirectoryInfo(dir);
                    writer.Write(CreateDirectoryData(d, isParentDir));
                }
                else
                {
                    FileInfo f = new FileInfo(dir);
                    writer.Write(CreateFileData(f));
                }
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, "ReturnReadDir " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, dir) }) + " failed");
                SftpStatusCode status_code = SftpStatusCode.SSH_FX_FAILURE;
                switch (e)
                {
                    case ArgumentNullException _:
                    case ArgumentException _:
                    case PathTooLongException _: 
                    case NotSupportedException _:
                        {
                            status_code = SftpStatusCode.SSH_FX_INVALID_FILENAME; break;
                        }
                    case FileNotFoundException _:
                    case DirectoryNotFoundException _:
                        {
                            status_code = SftpStatusCode.SSH_FX_NO_SUCH_FILE; break;
                        }
                    case IOException _:
                    case UnauthorizedAccessException _:
                    case System.Security.SecurityException _:
                        {
                            status_code = SftpStatusCode.SSH_FX_PERMISSION_DENIED; break;
                        }
                    default:
                        {
                            status_code = SftpStatusCode.SSH_FX_FAILURE; break;
                        }
                }
                // On error, the half-built NAME writer is discarded and only the status is sent.
                ReturnStatus(reqid, status_code);
                return;
            }
            SendPacket(writer.ToBuffer().ToArray());
        }

        /// <summary>
        /// Returns the real path for a supplied file path
        /// </summary>
        /// <remarks>
        /// Relative paths are mapped below the user root directory
        /// </remarks>
        /// <param name="reader"></param>
        private void HandleRealPath(SshDataReader reader)
        {
            SshDataWriter writer = CreateSshDataWriter();
            var reqid = reader.ReadUInt32();
            var path = reader.ReadString(Encoding.UTF8);

            try
            {
                // We intentionally break with the sftp standard documentation to set the 'current' working directory since we're not handling manipulating it via chdir / pwd in any meaningful manner.

                // Absolute drive paths are kept, a prefixed '/' before a drive letter is removed
                Regex regex = new Regex("^[a-zA-Z]:\\\\");
                // Example with root D:\home: C:\data is kept as is, /C:\data loses its leading
                // slash, and docs becomes D:\home\docs. A path like C:/data has no backslash after
                // the colon, so it gets prefixed with the root.
                if (!regex.IsMatch(path))
                {
                    regex = new Regex("^/[a-zA-Z]:\\\\");
                    if (regex.IsMatch(path))
                    {
                        path = path.Substring(1);
                    } else
                    {
                        // A separator is added only when the root lacks a trailing one, so roots
                        // D:\home and D:\home\ both produce D:\home\docs.
                        if (UserRootDirectory.EndsWith(Path.DirectorySeparatorChar)) path = UserRootDirectory + path; else path = UserRootDirectory + Path.DirectorySeparatorChar + path;
                    }
                }
            } 
            catch (Exception e) 
            {
                SKvmLogger.Error(e, "HandleRealPath " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, path) }) + " parsing failed");
                ReturnStatus(reqid, SftpStatusCode.SSH_FX_INVALID_FILENAME);
                return;
            }

            try
            {
                DirectoryInfo dir = new DirectoryInfo(path);
                FileInfo fileinfo = new FileInfo(path);
                // FullName gives the absolute form that the reply sends back as the resolved path.
                if (dir.Exists)
                {
                    path = dir.FullName;
                }
                else if (fileinfo.Exists)
                {
                    path = fileinfo.FullName;
                }
                else
                {
                    SKvmLogger.Debug("HandleRealPath " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, path) }) + " not found");
                    // A path that is neither a folder nor a file is refused here instead of being
                    // resolved as text.
                    ReturnStatus(reqid, SftpStatusCode.SSH_FX_NO_SUCH_FILE);
                    return;
                }
                
                writer.Write((byte)SftpPacketType.SSH_FXP_NAME);
                writer.Write(reqid);
                writer.Write((uint)1); // count
                // The single NAME entry is the resolved path, its long listing text and its
                // attribute block; GetAttributes throws for a path deleted since the check, and
                // that becomes NO_SUCH_FILE below.
                writer.Write(path, System.Text.Encoding.UTF8); // path
                writer.Write(GetLongName(path), System.Text.Encoding.UTF8);
                writer.Write(GetAttributes(path));

                SendPacket(writer.ToBuffer().ToArray());
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, "HandleRealPath " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, path) }) + " opening failed");
                SftpStatusCode status_code = SftpStatusCode.SSH_FX_FAILURE;
                switch (e)
                {
                    case ArgumentNullException _:
                    case ArgumentException _:
                    case PathTooLongException _: 
                    case NotSupportedException _:
                        status_code = SftpStatusCode.SSH_FX_INVALID_FILENAME; break;
                    case System.Security.SecurityException _:
                    case UnauthorizedAccessException _:
                        status_code = SftpStatusCode.SSH_FX_PERMISSION_DENIED; break;
                    case FileNotFoundException _:
                        status_code = SftpStatusCode.SSH_FX_NO_SUCH_FILE; break;
                    default:
                        status_code = SftpStatusCode.SSH_FX_FAILURE; break;
                }
                ReturnStatus(reqid, status_code);
                return;
            }
        }

        /// <summary>
        /// Initializes the SFTP channel
        /// </summary>
        /// <param name="reader"></param>
        private void HandleInit(SshDataReader reader)
        {
            SshDataWriter writer = CreateSshDataWriter();
            var version = reader.ReadUInt32();
            writer.Write((byte)SftpPacketType.SSH_FXP_VERSION);
            // Answers with the lower of 3 and the client's version, so a client offering 6 gets 3
            // and a client offering 2 gets 2. Any extension pairs after the version are left
            // unread, and the reply carries none.
            uint server_version = Math.Min(3u, version);
            writer.Write(server_version);

            SendPacket(writer.ToBuffer().ToArray());
        }

        /// <summary>
        /// Sends attributes back to client based on specified filepath
        /// </summary>
        /// <param name="reqid"></param>
        /// <param name="filepath"></param>
        private void SendAttributes(uint reqid, string filepath)
        {
            try
            {
                // The writer is built inside the try, so a failure in GetAttributes sends only a
                // status and no partial ATTRS packet.
                SshDataWriter writer = CreateSshDataWriter();
                writer.Write((byte)SftpPacketType.SSH_FXP_ATTRS);
                writer.Write(reqid);
                writer.Write(GetAttributes(filepath));
                SendPacket(writer.ToBuffer().ToArray());
            } catch (Exception e)
            {
                SKvmLogger.Error(e, "SendAttributes " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, filepath) }) + " failed");
                SftpStatusCode status_code = SftpStatusCode.SSH_FX_FAILURE;
                switch (e)
                {
                    case ArgumentNullException _:
                    case ArgumentException _:
                    case PathTooLongException _: 
                    case NotSupportedException _:
                        status_code = SftpStatusCode.SSH_FX_INVALID_FILENAME; break;
                    case System.Security.SecurityException _:
                    case UnauthorizedAccessException _:
                        status_code = SftpStatusCode.SSH_FX_PERMISSION_DENIED; break;
                    case FileNotFoundException _:
                        status_code = SftpStatusCode.SSH_FX_NO_SUCH_FILE; break;
                    default:
                        status_code = SftpStatusCode.SSH_FX_FAILURE; break;
                }
                ReturnStatus(reqid, status_code);
                return;
            }
        }

        /// <summary>
        /// Returns string with attributes for file
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        private byte[] CreateFileData(FileInfo fi)
        {
            SshDataWriter writer = CreateSshDataWriter();
            // Writes one NAME entry of short name, long listing text and attribute block; the
            // caller supplies the type, request id and count.
            writer.Write(fi.Name, System.Text.Encoding.UTF8);
            writer.Write(GetLongName(fi.FullName), System.Text.Encoding.UTF8);
            writer.Write(GetAttributes(fi.FullName));
            return writer.ToBuffer().ToArray();
        }

        private byte[] CreateDirectoryData(DirectoryInfo d, bool isParentDir)
        {
            SshDataWriter writer = CreateSshDataWriter();

            // For the parent entry the literal '..' is sent instead of the parent's real name, so
            // clients see the usual parent marker.
            if (isParentDir) // Preserve original parent directory string to fix ugly paths...
            {
                writer.Write("..", System.Text.Encoding.UTF8);
            }    
            else
            {
                writer.Write(d.Name, System.Text.Encoding.UTF8);
            }
            writer.Write(GetLongName(d.FullName), System.Text.Encoding.UTF8);
            writer.Write(GetAttributes(d.FullName));
            return writer.ToBuffer().ToArray();
        }

        /// <summary>
        /// Creates a new SshDataWriter
        /// </summary>
        /// <param name="initialSize"></param>
        /// <returns>new SshDataWriter object</returns>
        private SshDataWriter CreateSshDataWriter(int initialSize = 512)
        {
            // Sizes below 512 are raised to 512; every call in this class uses the default.
            if (initialSize < 512) initialSize = 512;
            var Buff = new Buffer(initialSize);
            return new SshDataWriter(Buff);
        }

        /// <summary>
        /// SendPacket sends the response back over the ssh channel to the calling client
        /// </summary>
        /// <param name="ba"></param>
        internal void SendPacket(byte[] ba)
        {
            // Prepends the body length as a uint32 written by SshDataWriter in SSH wire order; for
            // example, a 9-byte body goes out as 00 00 00 09 followed by the nine bytes.
            List<byte> l = ba.ToList();
            int count = l.Count();

            SshDataWriter writer = CreateSshDataWriter();

            writer.Write((UInt32)count);
            l.InsertRange(0, writer.ToBuffer().ToArray());

            // The sender is this session, and the listener gets a fresh array holding the length
            // prefix plus the body.
            if (OnOutput != null)
                OnOutput(this, l.ToArray());
        }

        /// <summary>
        /// Writes specified byte arrray to channel output
        /// Can not be used to send well-formed ssh responses
        /// </summary>
        /// <param name="readBytes">Byte array to return over ssh session channel</param>
        internal void SendRaw(byte[] readBytes)
        {
            // The bytes go out exactly as given, with no length prefix, so they don't form a
            // framed SFTP reply.
            if (OnOutput != null)
                OnOutput(this, readBytes);
        }
    }
}
