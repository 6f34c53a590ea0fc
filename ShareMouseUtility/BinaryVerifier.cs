using System.Runtime.InteropServices;
using Serilog;

namespace ShareMouseUtility
{
    /// <summary>
    /// Authenticode check of a file through WinVerifyTrust. Any failure counts as not valid.
    /// </summary>
    public static class BinaryVerifier
    {
        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public int StructSize;
            public string FilePath;
            public nint File;
            public nint KnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public int StructSize;
            public nint PolicyCallbackData;
            public nint SIPClientData;
            public int UIChoice;
            public int RevocationChecks;
            public int UnionChoice;
            public nint FileInfo;
            public int StateAction;
            public nint StateData;
            public nint URLReference;
            public int ProvFlags;
            public int UIContext;
            public nint SignatureSettings;
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(nint hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid action, ref WinTrustData data);

        public static bool SignatureValid(string filename)
        {
            if (!OperatingSystem.IsWindows() || !File.Exists(filename))
                return false;
            var fileInfo = new WinTrustFileInfo { StructSize = Marshal.SizeOf<WinTrustFileInfo>(), FilePath = filename };
            nint filePtr = Marshal.AllocHGlobal(fileInfo.StructSize);
            try
            {
                Marshal.StructureToPtr(fileInfo, filePtr, false);
                var data = new WinTrustData
                {
                    StructSize = Marshal.SizeOf<WinTrustData>(),
                    UIChoice = 2,          // no UI
                    RevocationChecks = 0,
                    UnionChoice = 1,       // file
                    FileInfo = filePtr,
                    StateAction = 0,
                };
                return WinVerifyTrust(-1, WINTRUST_ACTION_GENERIC_VERIFY_V2, ref data) == 0;
            }
            catch (Exception ex)
            {
                Log.Debug("BinaryVerifier: " + filename + " " + ex.Message);
                return false;
            }
            finally
            {
                Marshal.DestroyStructure<WinTrustFileInfo>(filePtr);
                Marshal.FreeHGlobal(filePtr);
            }
        }
    }
}
