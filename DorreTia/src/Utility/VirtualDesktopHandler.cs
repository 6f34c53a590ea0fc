using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace DorreTia.Utility
{
    /// <summary>
    /// The Windows virtual desktops: the current one is read from Explorer's registry state, and
    /// windows are moved with the shell's IVirtualDesktopManager.
    /// </summary>
    public class VirtualDesktopHandler
    {
        private const string VirtualDesktopsKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\VirtualDesktops";

        [ComImport, Guid("a5cd92ff-29be-454c-8d04-d82879fb3f1b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IVirtualDesktopManager
        {
            [PreserveSig] int IsWindowOnCurrentVirtualDesktop(IntPtr topLevelWindow, out bool onCurrentDesktop);
            [PreserveSig] int GetWindowDesktopId(IntPtr topLevelWindow, out Guid desktopId);
            [PreserveSig] int MoveWindowToDesktop(IntPtr topLevelWindow, ref Guid desktopId);
        }

        private static readonly Guid CLSID_VirtualDesktopManager = new Guid("aa509086-5ca9-4c25-8f95-589d3c07b48a");

        public class Desktop
        {
            public Guid Id { get; }

            private Desktop(Guid id)
            {
                Id = id;
            }

            public static Desktop Current
            {
                get
                {
                    using var key = Registry.CurrentUser.OpenSubKey(VirtualDesktopsKey);
                    var bytes = key?.GetValue("CurrentVirtualDesktop") as byte[];
                    if (bytes == null || bytes.Length != 16)
                    {
                        var ids = DesktopIds();
                        return new Desktop(ids.Count > 0 ? ids[0] : Guid.Empty);
                    }
                    return new Desktop(new Guid(bytes));
                }
            }

            /// <summary>
            /// The desktop's position in Explorer's list, or -1.
            /// </summary>
            public static int FromDesktop(Desktop desktop) => desktop == null ? -1 : DesktopIds().IndexOf(desktop.Id);

            public void MoveActiveWindow(IntPtr hWnd)
            {
                var type = Type.GetTypeFromCLSID(CLSID_VirtualDesktopManager);
                var manager = (IVirtualDesktopManager)Activator.CreateInstance(type);
                try
                {
                    var id = Id;
                    Marshal.ThrowExceptionForHR(manager.MoveWindowToDesktop(hWnd, ref id));
                }
                finally
                {
                    Marshal.ReleaseComObject(manager);
                }
            }

            private static List<Guid> DesktopIds()
            {
                var result = new List<Guid>();
                using var key = Registry.CurrentUser.OpenSubKey(VirtualDesktopsKey);
                if (key?.GetValue("VirtualDesktopIDs") is byte[] all)
                {
                    for (int i = 0; i + 16 <= all.Length; i += 16)
                        result.Add(new Guid(all.AsSpan(i, 16)));
                }
                return result;
            }
        }
    }

    /// <summary>
    /// The same virtual-desktop access on Windows 11.
    /// </summary>
    public class VirtualDesktopHandler11 : VirtualDesktopHandler
    {
    }

    /// <summary>
    /// The same virtual-desktop access on Windows 11 21H2.
    /// </summary>
    public class VirtualDesktopHandler11_21H2 : VirtualDesktopHandler
    {
    }
}
