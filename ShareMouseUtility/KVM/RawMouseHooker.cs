using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ShareMouseUtility.KVM
{
    /// <summary>
    /// Registers a window for raw mouse input and raises RawMouseMove with the relative motion of
    /// each WM_INPUT message the window passes to HandleHook.
    /// </summary>
    public class RawMouseHooker
    {
        public class RawMouseMoveEventArgs : EventArgs
        {
            public int DeltaX { get; }
            public int DeltaY { get; }

            public RawMouseMoveEventArgs(int deltaX, int deltaY)
            {
                DeltaX = deltaX;
                DeltaY = deltaY;
            }
        }

        public event EventHandler<RawMouseMoveEventArgs> RawMouseMove;

        private const int WM_INPUT = 0x00FF;
        private const uint RID_INPUT = 0x10000003;
        private const int RIM_TYPEMOUSE = 0;
        private const int RIDEV_INPUTSINK = 0x00000100;
        private const int RIDEV_REMOVE = 0x00000001;
        private const ushort MOUSE_MOVE_ABSOLUTE = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct RawInputDevice { public ushort UsagePage; public ushort Usage; public int Flags; public nint WindowHandle; }

        [StructLayout(LayoutKind.Sequential)]
        private struct RawInputHeader { public int Type; public int Size; public nint Device; public nint wParam; }

        [StructLayout(LayoutKind.Sequential)]
        private struct RawMouse { public ushort Flags; public ushort ButtonFlags; public ushort ButtonData; public uint RawButtons; public int LastX; public int LastY; public uint ExtraInformation; }

        [StructLayout(LayoutKind.Sequential)]
        private struct RawInputMouse { public RawInputHeader Header; public RawMouse Mouse; }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterRawInputDevices(RawInputDevice[] devices, int count, int size);

        [DllImport("user32.dll")]
        private static extern int GetRawInputData(nint hRawInput, uint command, out RawInputMouse data, ref int size, int headerSize);

        private nint _window;

        public bool SetHook(nint windowHandle)
        {
            _window = windowHandle;
            return Register(RIDEV_INPUTSINK, windowHandle);
        }

        public void UnHook()
        {
            if (_window == 0) return;
            Register(RIDEV_REMOVE, 0);
            _window = 0;
        }

        public void HandleHook(ref Message m)
        {
            if (m.Msg != WM_INPUT || _window == 0) return;
            int size = Marshal.SizeOf<RawInputMouse>();
            if (GetRawInputData(m.LParam, RID_INPUT, out var input, ref size, Marshal.SizeOf<RawInputHeader>()) <= 0)
                return;
            if (input.Header.Type != RIM_TYPEMOUSE || (input.Mouse.Flags & MOUSE_MOVE_ABSOLUTE) != 0)
                return;
            if (input.Mouse.LastX != 0 || input.Mouse.LastY != 0)
                RawMouseMove?.Invoke(this, new RawMouseMoveEventArgs(input.Mouse.LastX, input.Mouse.LastY));
        }

        private static bool Register(int flags, nint window)
        {
            var devices = new[] { new RawInputDevice { UsagePage = 0x01, Usage = 0x02, Flags = flags, WindowHandle = window } };
            return RegisterRawInputDevices(devices, 1, Marshal.SizeOf<RawInputDevice>());
        }
    }
}
