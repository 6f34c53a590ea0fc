using System.Runtime.InteropServices;
using PInvoke;
using static PInvoke.RawInputStructures;

namespace Torritix.TechHub.Plugins.SystemNotification;

/// <summary>
/// A window message that the shared message window received.
/// </summary>
public class Win32MessageArgument(uint message, nuint wParam, nuint lParam) : EventArgs
{
    public uint Message { get; } = message;

    public nuint WParam { get; } = wParam;

    public nuint LParam { get; } = lParam;
}

/// <summary>
/// The message-only window that the providers share: its thread runs the message loop and raises each message to
/// <see cref="OnWin32MessagesReceived"/>; raw input is registered to it.
/// </summary>
public sealed class Win32EventCore
{
    [Flags]
    public enum RawInputListenTypes
    {
        None = 0,
        Keyboard = 1,
        Mouse = 2,
        Touchpad = 4,
        Touchscreen = 8,
    }

    private const uint WM_CLOSE = 0x0010;
    private static readonly IntPtr HWND_MESSAGE = new(-3);
    private static readonly Lazy<Win32EventCore> _instance = new(() => new Win32EventCore());

    private readonly WndProc _wndProc;
    private Thread _thread;
    private IntPtr _window;

    private Win32EventCore()
    {
        _wndProc = WindowProcedure;
    }

    public static Win32EventCore Instance => _instance.Value;

    public object Sync { get; } = new();

    public event EventHandler<Win32MessageArgument> OnWin32MessagesReceived;

    /// <summary>
    /// The message window (created on first use), which device notifications are registered to.
    /// </summary>
    public IntPtr Handle => EnsureWindow();

    public void RegisterRawInput(RawInputListenTypes types) => Register(types, RawInputDeviceFlags.RIDEV_INPUTSINK, EnsureWindow());

    public void UnRegisterRawInput(RawInputListenTypes types) => Register(types, RawInputDeviceFlags.RIDEV_REMOVE, IntPtr.Zero);

    /// <summary>
    /// Closes the window, which ends the message loop.
    /// </summary>
    public void Exit()
    {
        lock (Sync)
        {
            if (_window != IntPtr.Zero)
            {
                PostMessage(_window, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                _thread?.Join(TimeSpan.FromSeconds(5));
                _window = IntPtr.Zero;
                _thread = null;
            }
        }
    }

    private static void Register(RawInputListenTypes types, RawInputDeviceFlags flags, IntPtr window)
    {
        var usages = new List<(ushort Page, ushort Usage)>();
        if (types.HasFlag(RawInputListenTypes.Mouse)) usages.Add((0x01, 0x02));
        if (types.HasFlag(RawInputListenTypes.Keyboard)) usages.Add((0x01, 0x06));
        if (types.HasFlag(RawInputListenTypes.Touchscreen)) usages.Add((0x0D, 0x04));
        if (types.HasFlag(RawInputListenTypes.Touchpad)) usages.Add((0x0D, 0x05));
        var devices = usages.Select(u => new RAWINPUTDEVICE { usUsagePage = u.Page, usUsage = u.Usage, dwFlags = flags, hwndTarget = window }).ToArray();
        if (devices.Length > 0 && !User32.RegisterRawInputDevices(devices, (uint)devices.Length, (uint)Marshal.SizeOf<RAWINPUTDEVICE>()))
        {
            Shared.Log.Error($"{nameof(Win32EventCore)}: raw input registration failed, error {Marshal.GetLastPInvokeError()}");
        }
    }

    private IntPtr EnsureWindow()
    {
        lock (Sync)
        {
            if (_window != IntPtr.Zero)
            {
                return _window;
            }

            using var created = new ManualResetEventSlim();
            Exception failure = null;
            _thread = new Thread(() =>
            {
                try
                {
                    var windowClass = new WNDCLASSEX
                    {
                        cbSize = (uint)Marshal.SizeOf<WNDCLASSEX>(),
                        lpfnWndProc = Marshal.GetFunctionPointerForDelegate(_wndProc),
                        hInstance = Marshal.GetHINSTANCE(typeof(Win32EventCore).Module),
                        lpszClassName = "TorritixSystemNotification" + Environment.ProcessId,
                    };
                    RegisterClassEx(ref windowClass);
                    _window = CreateWindowEx(0, windowClass.lpszClassName, string.Empty, 0, 0, 0, 0, 0, HWND_MESSAGE, IntPtr.Zero, windowClass.hInstance, IntPtr.Zero);
                }
                catch (Exception ex)
                {
                    failure = ex;
                    return;
                }
                finally
                {
                    created.Set();
                }

                while (GetMessage(out MSG msg, IntPtr.Zero, 0, 0) > 0)
                {
                    TranslateMessage(ref msg);
                    DispatchMessage(ref msg);
                }
            }) { IsBackground = true, Name = nameof(Win32EventCore) };
            _thread.Start();
            created.Wait();
            if (failure != null)
            {
                _thread = null;
                throw failure;
            }

            return _window;
        }
    }

    private IntPtr WindowProcedure(IntPtr hWnd, uint message, IntPtr wParam, IntPtr lParam)
    {
        try
        {
            OnWin32MessagesReceived?.Invoke(this, new Win32MessageArgument(message, (nuint)wParam, (nuint)lParam));
        }
        catch (Exception ex)
        {
            Shared.Log.Error($"{nameof(Win32EventCore)}: a message handler failed").Debug(ex);
        }

        if (message == WM_CLOSE)
        {
            DestroyWindow(hWnd);
            PostQuitMessage(0);
            return IntPtr.Zero;
        }

        return DefWindowProc(hWnd, message, wParam, lParam);
    }

    private delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WNDCLASSEX
    {
        public uint cbSize;
        public uint style;
        public IntPtr lpfnWndProc;
        public int cbClsExtra;
        public int cbWndExtra;
        public IntPtr hInstance;
        public IntPtr hIcon;
        public IntPtr hCursor;
        public IntPtr hbrBackground;
        public string lpszMenuName;
        public string lpszClassName;
        public IntPtr hIconSm;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct MSG
    {
        public IntPtr hwnd;
        public uint message;
        public IntPtr wParam;
        public IntPtr lParam;
        public uint time;
        public int ptX;
        public int ptY;
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern ushort RegisterClassEx(ref WNDCLASSEX lpwcx);

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr CreateWindowEx(uint exStyle, string className, string windowName, uint style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

    [DllImport("user32.dll")]
    private static extern int GetMessage(out MSG msg, IntPtr hWnd, uint filterMin, uint filterMax);

    [DllImport("user32.dll")]
    private static extern bool TranslateMessage(ref MSG msg);

    [DllImport("user32.dll")]
    private static extern IntPtr DispatchMessage(ref MSG msg);

    [DllImport("user32.dll")]
    private static extern IntPtr DefWindowProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    private static extern void PostQuitMessage(int exitCode);

    [DllImport("user32.dll")]
    private static extern bool DestroyWindow(IntPtr hWnd);
}
