namespace SeamlessKVM.Common
{
    public class SKvmFileDownloadForUi
    {
        /// <summary>
        /// Request id
        /// </summary>
        public uint RequestId { get; private set; }
        /// <summary>
        /// IP (for remote) and Client ID
        /// </summary>
        public string Host { get; private set; }
        /// <summary>
        /// Key Id for transfer the file
        /// </summary>
        public string KeyId { get; private set; }
        public bool IsPrimary { get; private set; }
        /// <summary>
        /// Source file path
        /// </summary>
        public string SrcPath { get; private set; }
        /// <summary>
        /// Destination file path
        /// </summary>
        public string DestPath { get; private set; }

        /// <summary>
        /// Size never goes below 1, so a progress ratio of Downloaded/Size cannot divide by zero.
        /// Example: a size of 0 is stored as 1.
        /// </summary>
        private long _size = 1;
        /// <summary>
        /// Size of the file
        /// </summary>
        public long Size
        {
            get { return _size; }
            private set
            {
                if (value > 0)
                    _size = value;
                else
                    _size = 1;
            }
        }

        private long _downloaded = 0;
        /// <summary>
        /// Downloaded size;
        /// </summary>
        public long Downloaded
        {
            get { return _downloaded; }
            // Capped at Size, so progress never goes past 100%. Example: Size 100 and a value of
            // 150 stores 100. Negative values are not clamped.
            private set
            {
                if (value > Size)
                    _downloaded = Size;
                else
                    _downloaded = value;
            }
        }

        public SKvmFileDownloadForUi(uint requestId, string host, string keyId, bool isPrimary, string srcPath, string destPath, long size, long downloaded, DownloadStatus status)
        {
            RequestId = requestId;
            Host = host;
            KeyId = keyId;
            IsPrimary = isPrimary;
            SrcPath = srcPath;
            DestPath = destPath;
            // Size must be set before Downloaded, because the cap reads Size.
            Size = size;
            Downloaded = downloaded;
            Status = status;
        }

        /// <summary>
        /// Status of the download
        /// </summary>
        public DownloadStatus Status { get; set; }

        /// <summary>
        /// status as in SftpFileTransferStatus
        /// https://learn.microsoft.com/en-us/dotnet/api/renci.sshnet.sftp.sftpfiletransferstatus?view=sshnet-2024.1.0#fields
        /// </summary>
        /// <param name="sftpStatus"></param>
        /// <returns></returns>
        public static DownloadStatus SftpStatusToDownloadStatus(string sftpStatus)
        {
            // Maps the text of an SFTP status. SSH_FX_FAILURE and any unknown text both become
            // Error.
            DownloadStatus status = DownloadStatus.Error;
            switch (sftpStatus)
            {
                case "SSH_FX_NO_SUCH_FILE":
                    status = DownloadStatus.NoSuchFile;
                    break;
                case "SSH_FX_PERMISSION_DENIED":
                    status = DownloadStatus.PermissionDenied;
                    break;
                case "SSH_FX_FAILURE":
                    status = DownloadStatus.Error;
                    break;
                case "SSH_FX_OP_UNSUPPORTED":
                    status = DownloadStatus.OpUnsupported;
                    break;
                case "SSH_FX_INVALID_HANDLE":
                    status = DownloadStatus.InvalidHandle;
                    break;
                case "SSH_FX_INVALID_FILENAME":
                    status = DownloadStatus.InvalidFileName;
                    break;
                case "SSH_FX_INVALID_PARAMETER":
                    status = DownloadStatus.InvalidParameter;
                    break;
                default:
                    status = DownloadStatus.Error;
                    break;
            }

            return status;
        }

        /// <summary>
        /// The values are uint and numbered in order; inserting a member would renumber every
        /// member after it.
        /// </summary>
        public enum DownloadStatus : uint
        {
            Invalid = 0,
            Running,
            Completed,
            Canceled,
            Disconnect,
            Error,
            InvalidFileName,
            ConcurrentWrite,
            PermissionDeniedLocal,
            NoSuchFile,
            PermissionDenied,
            OpUnsupported,
            InvalidHandle,
            InvalidParameter,
            Expired,
            ContentTransferDisabled,
            // The UI's (BRANOVIO.0.UX) names: a running download, and one whose cancel it has asked for.
            DOWNLOADING = Running,
            CANCELLING = ContentTransferDisabled + 1,
        }
    }

    /// <summary>
    /// The UI answers an overwrite prompt by setting Result. It starts at No, so an unanswered
    /// prompt does not overwrite.
    /// </summary>
    public class SKvmFileOverwritePromptArg
    {
        public string DestPath = string.Empty;
        public OverwriteResult Result = OverwriteResult.No;

        public enum OverwriteResult : uint
        {
            No = 0,
            Yes = 1,
            All = 2
        }
    }

    /// <summary>
    /// This class is for UI to set download option
    /// </summary>
    public class SKvmFileNotifyFromUI
    {
        /// <summary>
        /// Request id
        /// </summary>
        public uint RequestId = 0;
        /// <summary>
        /// IP (for remote) and Client ID
        /// </summary>
        public string Host = String.Empty;
        /// <summary>
        /// Source file path
        /// </summary>
        public string SrcPath = String.Empty;
        /// <summary>
        /// Destination file path
        /// </summary>
        public string DestPath = String.Empty;
        /// <summary>
        /// Status of the download
        /// </summary>
        public SKvmFileDownloadForUi.DownloadStatus Status = SKvmFileDownloadForUi.DownloadStatus.Invalid;
    }
}
