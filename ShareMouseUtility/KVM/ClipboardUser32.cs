using System.Runtime.InteropServices;

namespace ShareMouseUtility.KVM
{
    /// <summary>
    /// user32 calls for clipboard change notifications.
    /// </summary>
    public static class ClipboardUser32
    {
        public const int WM_CLIPBOARDUPDATE = 0x031D;

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool AddClipboardFormatListener(nint hwnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RemoveClipboardFormatListener(nint hwnd);

        public static int GetLastError() => Marshal.GetLastWin32Error();
    }
}
