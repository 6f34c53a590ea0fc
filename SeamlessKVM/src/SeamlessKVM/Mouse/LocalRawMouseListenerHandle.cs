using System.ComponentModel;
using System.Runtime.InteropServices;
using App.Kvm;

namespace SeamlessKVM.Mouse;

/// <summary>
/// Hidden form that exists only to own a window handle for raw input registration; it is
/// zero-opacity, minimized and kept out of the taskbar, so it never shows but still receives
/// WM_INPUT.
/// </summary>
public class LocalRawMouseListenerHandle : Form
{
    public class RawMouseMoveEventArgs : EventArgs
    {
        public int DeltaX;
        public int DeltaY;

        public RawMouseMoveEventArgs(int deltaX, int deltaY)
        {
            DeltaX = deltaX;
            DeltaY = deltaY;
        }
    }

    /// <summary>
    /// Raised on the window's message thread once per WM_INPUT mouse packet that carries a non-zero
    /// X or Y; handlers must not block that thread.
    /// </summary>
    public EventHandler<RawMouseMoveEventArgs> RawMouseMove;

    #region Win32API Constants
    private const int WM_INPUT = 0x00FF;

    [Flags]
    private enum RawMouseButtons : ushort
    {
        None = 0x0000,
        LeftDown = 0x0001,
        LeftUp = 0x0002,
        RightDown = 0x0004,
        RightUp = 0x0008,
        MiddleDown = 0x0010,
        MiddleUp = 0x0020,
        Button4Down = 0x0040,
        Button4Up = 0x0080,
        Button5Down = 0x0100,
        Button5Up = 0x0200,
        MouseWheel = 0x0400,
    }

    [Flags]
    private enum RawMouseFlags : ushort
    {
        /// <summary>
        /// Zero is the default, so a packet is relative unless MoveAbsolute is set; this listener
        /// reads LastX and LastY as deltas without checking which.
        /// </summary>
        MoveRelative = 0,
        MoveAbsolute = 1,
        VirtualDesktop = 2,
        AttributesChanged = 4
    }

    [Flags]
    private enum RawInputDeviceFlags
    {
        None = 0x00000000,  // No flags.
        Remove = 0x00000001,  // If set, this removes the top level collection from the inclusion list. This tells the operating system to stop reading from a device which matches the top level collection.
        Exclude = 0x00000010,  // If set, this specifies the top level collections to exclude when reading a complete usage page. This flag only affects a TLC whose usage page is already specified with PageOnly.
        PageOnly = 0x00000020,  // If set, this specifies all devices whose top level collection is from the specified UsagePage.  Note that Usage must be zero. To exclude a particular top level collection, use Exclude.
        /// <summary>
        /// This value is PageOnly and Exclude combined rather than its own bit; it is not used
        /// here.
        /// </summary>
        NoLegacy = 0x00000030,  // If set, this prevents any devices specified by UsagePage or Usage from generating legacy messages.
        InputSink = 0x00000100,  // If set, this enables the caller to receive the input even when the caller is not in the foreground.  Note that WindowHandle must be specified.
        CaptureMouse = 0x00000200,  // If set, the mouse button click does not activate the other window.
        /// <summary>
        /// Shares its value with CaptureMouse, so the two cannot be told apart once combined.
        /// </summary>
        NoHotKeys = 0x00000200,  // If set, the application-defined keyboard device hotkeys are not handled. However, the system hotkeys; for example, ALT+TAB and CTRL+ALT+DEL, are still handled. By default, all keyboard hotkeys are handled. NoHotKeys can be specified even if NoLegacy is not specified and WindowHandle is NULL.
        AppKeys = 0x00000400  // If set, the application key is enabled.
    }

    private enum RawInputCommand
    {
        Input = 0x10000003,
        Header = 0x10000005
    }

    private enum RawInputType
    {
        Mouse = 0,
        Keyboard = 1,
        HID = 2
    }

    private struct RawInputDevice
    {
        public ushort UsagePage;
        public ushort Usage;
        public RawInputDeviceFlags Flags;
        public IntPtr WindowHandle;
    }

    private struct RawInputHeader
    {
        public RawInputType Type;
        public int Size;
        public IntPtr Device;
        public IntPtr wParam;
    }

    private struct RawMouse
    {
        public RawMouseFlags Flags;
        public ushort ButtonData;
        public RawMouseButtons ButtonFlags;
        public uint RawButtons;
        public int LastX;
        public int LastY;
        public uint ExtraInformation;
    }

    private struct RawKeyboard
    {
        public short MakeCode;
        public ushort Flags;
        public short Reserved;
        public ushort VirtualKey;
        public uint Message;
        public int ExtraInformation;
    }

    private struct RawInput
    {
        public RawInputHeader Header;

        public RawInputData Data;

        /// <summary>
        /// All three members start at offset zero because only one kind of device data is present
        /// per packet, chosen by Header.Type.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct RawInputData
        {
            [FieldOffset(0)]
            public RawMouse Mouse;

            [FieldOffset(0)]
            public RawKeyboard Keyboard;

            [FieldOffset(0)]
            public RawDeviceList HID;
        }
    }

    private struct RawDeviceList
    {
        public int Size;
        public int Count;
        public IntPtr Data;
    }

    #endregion

    private System.ComponentModel.IContainer components = null;

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    private static extern bool RegisterRawInputDevices([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] RawInputDevice[] pRawInputDevice, int uiNumDevices, int cbSize);

    [DllImport("user32.dll")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    private static extern int GetRawInputData(IntPtr hRawInput, RawInputCommand uiCommand, out RawInput pData, ref int pcbSize, int cbSizeHeader);

    public LocalRawMouseListenerHandle()
    {
        InitializeComponent();
    }

    private void LocalRawMouseListenerHandle_Load(object sender, EventArgs e)
    {
        var device = new RawInputDevice();
        device.WindowHandle = this.Handle;
        // Usage page 1 with usage 2 selects generic-desktop mice.
        device.UsagePage = 1;
        device.Usage = 2;
        // InputSink keeps WM_INPUT arriving while this hidden window is in the background, which
        // is always the case here.
        device.Flags = RawInputDeviceFlags.InputSink;
        if (RegisterRawInput(device))
        {
            SKvmLogger.Debug("Register Mouse Success");
        }
        else
        {
            SKvmLogger.Error("Register Mouse Failed");
        }
    }

    private static bool RegisterRawInput(RawInputDevice device)
    {
        return RegisterRawInputDevices(new RawInputDevice[] { device }, 1, Marshal.SizeOf(typeof(RawInputDevice)));
    }

    protected override void WndProc(ref System.Windows.Forms.Message m)
    {
        // The base handler runs first, so every message still gets default processing, WM_INPUT
        // included.
        base.WndProc(ref m);

        if (m.Msg != WM_INPUT)
            return;

        // Passed by ref as the buffer size the API may fill, so it starts at the full RawInput
        // size.
        var rawHeaderOffset = Marshal.SizeOf(typeof(RawInput));

        var error = GetRawInputData(m.LParam, RawInputCommand.Input, out var rawData, ref rawHeaderOffset, Marshal.SizeOf(typeof(RawInputHeader)));
        // -1 means the read failed; that packet is dropped silently.
        if (error != -1)
        {
            if (rawData.Header.Type == RawInputType.Mouse)
            {
                var dx = rawData.Data.Mouse.LastX;
                var dy = rawData.Data.Mouse.LastY;
                // Button-only or wheel-only packets have zero deltas and raise no event.
                var hasRelativeMove = dx != 0 || dy != 0;
                if (hasRelativeMove) RawMouseMove?.Invoke(this, new RawMouseMoveEventArgs(dx, dy));
            }
        }
    }

    private void LocalRawMouseListenerHandle_FormClosed(object sender, FormClosedEventArgs e)
    {
        var device = new RawInputDevice();
        // Removal needs a null window handle; the registration is matched by usage page and usage
        // alone.
        device.WindowHandle = nint.Zero;
        device.UsagePage = 1;
        device.Usage = 2;
        device.Flags = RawInputDeviceFlags.Remove;
        // Registration is sent twice here, and only the second result is logged.
        RegisterRawInput(device);
        if (RegisterRawInput(device))
        {
            SKvmLogger.Debug("Unregister Mouse Success");
        }
        else
        {
            SKvmLogger.Error("Unregister Mouse Failed");
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        SuspendLayout();
        // 
        // LocalRawMouseListenerHandle
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(800, 450);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        Name = "LocalRawMouseListenerHandle";
        Opacity = 0D;
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        this.Text = "RawMouseHandle";
        WindowState = FormWindowState.Minimized;
        FormClosed += this.LocalRawMouseListenerHandle_FormClosed;
        Load += this.LocalRawMouseListenerHandle_Load;
        ResumeLayout(false);
    }
}
