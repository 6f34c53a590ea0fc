using Newtonsoft.Json;
using PInvoke;
using System.Runtime.InteropServices;
using static PInvoke.RawInputStructures;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Sdk.Enums;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using System.Linq;
using Microsoft.Win32;
using System.Diagnostics;

namespace Torritix.TechHub.Plugins.SystemNotification.Providers;

[DefaultProvider]
[UserProcess(OperationMode.Worker)]
internal class RawInputUsageProvider : BaseEventNotificationProvider<RawInputUsageEvent>
{
    private DeviceManager _deviceMgr;
    private readonly IDtpLog _log = Shared.Log;
    private readonly IUser32Wrapper _user32Wrapper;

    /// <summary>
    /// Initializes a new instance of the <see cref="RawInputUsageProvider"/> class.
    /// </summary>
    public RawInputUsageProvider() : this(new User32Wrapper())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RawInputUsageProvider"/> class.
    /// This is for unit test
    /// </summary>
    /// <param name="user32Wrapper">The wrapper required by provider for mockable purpose</param>
    public RawInputUsageProvider(IUser32Wrapper user32Wrapper)
    {
        _user32Wrapper = user32Wrapper;
        _deviceMgr = new(_user32Wrapper);

        _deviceMgr.OnUsageBroadcasted +=   
            (usage) =>
            {
                SendPrivateMessage(JsonConvert.SerializeObject(usage));
            };
    }

    /// <summary>
    /// When the private message is received, it is the broadcasted message about the device usage.
    /// </summary>
    /// <param name="message">the broadcasted message with event json format about the device input usage</param>
    public override void OnPrivateMessageReceived(string message)
    {
        RawInputUsageEvent MyEvent = JsonConvert.DeserializeObject<RawInputUsageEvent>(message)!;
        DeliverEvent(MyEvent);
    }

    /// <summary>
    /// Activates the provider to start listening for usage of RawInput devices for standard user process.
    /// </summary>
    public override void Activate()
    {
        // Registration changes the shared Win32EventCore, so it is done under the same lock the
        // core uses.
        lock (Win32EventCore.Instance.Sync)
        {
            _deviceMgr.Activate();
        }
    }

    /// <summary>
    /// Deactivates the provider to stop listening for usage of RawInput devices for standard user process.
    /// </summary>
    public override void Deactivate()
    {
        lock (Win32EventCore.Instance.Sync)
        {
            _deviceMgr.Deactivate();
        }
    }

    private void OnMessageReceived(object? sender, Win32MessageArgument msg)
    {
        if (msg.Message != (uint)PInvoke.User32.WindowMessage.WM_INPUT)
        {
            return;
        }

        _deviceMgr.HandleRawInput(msg.LParam);
    }

    public override void OnStop()
    {
        // The base stop runs before the timer is disposed and the shared message core is told to
        // exit.
        base.OnStop();
        _deviceMgr.Release();
        Win32EventCore.Instance.Exit();
    }

    /// <summary>
    /// Represents the basic Raw input device, like mouse, keyboard, pointing device, etc...
    /// </summary>
    public abstract class InputDevice : IInputDevice
    {
        /// <summary>
        /// This is a flag rather than a running total: it holds 0 or 1, so usage is either the
        /// whole interval or nothing.
        /// </summary>
        private double _deviceUsageData; // 1 means 100%
        /// <summary>
        /// Gets the definition of the supported input device type as defined in Event "RawInputUsageEvent"
        /// </summary>
        public abstract RawInputUsageEvent.DeviceType DeviceType { get; }

        /// <summary>
        /// handle the specific Raw input from Windows
        /// </summary>
        /// <param name="rawInput">structure of the raw input data</param>
        public abstract void HandleInput(PInvoke.RawInputStructures.RAWINPUT rawInput);

        /// <summary>
        /// Gets the usage data from this device
        /// The return is coveniently structured as a timespan.
        /// </summary>
        /// <param name="interval">the timespan to calculate the data</param>
        /// <returns></returns>
        public virtual TimeSpan GetUsageData(TimeSpan interval)
        {
            // With the flag at 1 and a one-minute interval this returns 00:01:00; with the flag at
            // 0 it returns zero, however many events arrived.
            return _deviceUsageData*interval;
        }

        /// <summary>
        /// Reset this device to brand new zero
        /// </summary>
        public virtual void ResetUsage()
        {
            _deviceUsageData = 0;
        }

        /// <summary>
        /// updates the usage of this specific device
        /// </summary>
        /// <param name="handle">from windows raw input</param>
        public virtual void UpdateDeviceUsage(nint handle)
        {
            // Every input sets the flag to 1 regardless of the handle, so one keystroke in a
            // minute counts the same as continuous use.
            _deviceUsageData = 1;
        }
    }

    /// <summary>
    /// Represents the Raw input of Touchpad device
    /// </summary>
    public class Touchpad : InputDevice
    {
        /// <inheritdoc/>
        public override RawInputUsageEvent.DeviceType DeviceType => RawInputUsageEvent.DeviceType.Touchpad;

        /// <inheritdoc/>
        public override void HandleInput(PInvoke.RawInputStructures.RAWINPUT rawInput)
        {
            UpdateDeviceUsage(rawInput.header.hDevice);
        }
    }

    /// <summary>
    /// Represents the Raw input of Mouse device
    /// </summary>
    public class Mouse : InputDevice
    {
        /// <inheritdoc/>
        public override RawInputUsageEvent.DeviceType DeviceType => RawInputUsageEvent.DeviceType.Mouse;

        /// <inheritdoc/>
        public override void HandleInput(PInvoke.RawInputStructures.RAWINPUT rawInput)
        {
            UpdateDeviceUsage(rawInput.header.hDevice);
        }
    }

    /// <summary>
    /// Represents the Raw input of Touchscreen device
    /// </summary>
    public class Touchscreen : InputDevice
    {
        /// <inheritdoc/>
        public override RawInputUsageEvent.DeviceType DeviceType => RawInputUsageEvent.DeviceType.Touchscreen;

        /// <inheritdoc/>
        public override void HandleInput(PInvoke.RawInputStructures.RAWINPUT rawInput)
        {
            UpdateDeviceUsage(rawInput.header.hDevice);
        }
    }

    /// <summary>
    /// Represents the Raw input of Keyboard device
    /// </summary>
    public class Keyboard : InputDevice
    {
        /// <inheritdoc/>
        public override RawInputUsageEvent.DeviceType DeviceType => RawInputUsageEvent.DeviceType.BuiltInKeyboard;

        /// <inheritdoc/>
        public override void HandleInput(PInvoke.RawInputStructures.RAWINPUT rawInput)
        {
            UpdateDeviceUsage(rawInput.header.hDevice);
        }
    }

    /// <summary>
    /// Represents the Raw input of Unclassified device
    /// </summary>
    public class Unclassified : InputDevice
    {
        /// <inheritdoc/>
        public override RawInputUsageEvent.DeviceType DeviceType => RawInputUsageEvent.DeviceType.Unknown;

        /// <inheritdoc/>
        public override void HandleInput(PInvoke.RawInputStructures.RAWINPUT rawInput)
        {
            UpdateDeviceUsage(rawInput.header.hDevice);
        }
    }

    /// <summary>
    /// Builds relationship with all types of raw input devices
    /// </summary>
    public class DeviceManager
    {
        private class TimerConfig
        {
            public TimeSpan Interval { get; init; }
            public TimerPurpose Purpose { get; init; }


            public enum TimerPurpose
            {
                Idle,
                Broadcast
            }
        }
        /// <summary>
        /// A missing key, a value that is not a DWORD, or any registry error all give 0, and 0
        /// turns idling off.
        /// </summary>
        static int IdleTimeInMinutes()
        {
            try
            {
                using var regkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\DTP.Instrumentation.SubAgent");
                if (regkey == null) return 0;
                return regkey?.GetValue("RawInputDetectingIdleTime") is int value ? value : 0;
               
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// The registry is read once per DeviceManager, when it is built, so changing the idle time
        /// needs a new instance.
        /// </summary>
        TimerConfig _idleTimerConfig = new TimerConfig {
            Interval = TimeSpan.FromMinutes(IdleTimeInMinutes()),
            Purpose = TimerConfig.TimerPurpose.Idle
        };
        TimerConfig _broadcastTimerConfig= new TimerConfig {
            Interval = TimeSpan.FromMinutes(1),
            Purpose = TimerConfig.TimerPurpose.Broadcast
        };

        private TimerConfig _currentTimerConfig;
        /// <summary>
        /// Static, so a second DeviceManager replaces the timer the first one created, and Release
        /// from either disposes whichever timer is current.
        /// </summary>
        private static System.Threading.Timer _timer;

        // Key - type of input device. Value - the device tracking its usage for broadcasting.
        private readonly Dictionary<RawInputUsageEvent.DeviceType, IInputDevice> _inputDevices;

        private DeviceClassifier _classfier;
        private readonly IUser32Wrapper _user32Wrapper;

        /// <summary>
        /// Services in session 0 have no interactive desktop to receive raw input from, so Activate
        /// and Deactivate do nothing there.
        /// </summary>
        private static bool _inSessionZero = Process.GetCurrentProcess().SessionId == 0;

        public delegate void UsageBroadcasted(RawInputUsageEvent usage);
        /// <summary>
        /// A public field, so the provider subscribes with += in its constructor; if it has no
        /// subscribers, Broadcast still resets the counts.
        /// </summary>
        public UsageBroadcasted OnUsageBroadcasted;

        public DeviceManager(IUser32Wrapper user32Wrapper)
        {
            _user32Wrapper = user32Wrapper;
            _classfier = new DeviceClassifier(user32Wrapper);
            _inputDevices = new()
            {
                {RawInputUsageEvent.DeviceType.Touchpad, new Touchpad()},
                {RawInputUsageEvent.DeviceType.Touchscreen, new Touchscreen()},
                {RawInputUsageEvent.DeviceType.Mouse, new Mouse()},
                {RawInputUsageEvent.DeviceType.BuiltInKeyboard, new Keyboard()},
                {RawInputUsageEvent.DeviceType.Unknown, new Unclassified()},
            };

            // The timer starts in broadcast mode but stays stopped (Infinite) until Activate sets
            // the period.
            _currentTimerConfig = _broadcastTimerConfig;
            _timer = new System.Threading.Timer(
                OnTimedEvent,   
                null,
                Timeout.Infinite,
                Timeout.Infinite);
            
        }

        /// <summary>
        /// Handles the received RAWINPUT from Wiwndows and identify the source device
        /// </summary>
        /// <param name="lParam">The lParam pointer received from Windows</param>
        public void HandleRawInput(nuint lParam)
        {
            // Determine required size of the RAWINPUT structure
            uint size = 0;
            // This first call passes a null buffer, so it only writes the required byte count into
            // size.
            _user32Wrapper.GetRawInputData(
                    (nint)lParam,
                    (uint)PInvoke.User32.RawInputCommand.RID_INPUT,
                    IntPtr.Zero,
                    ref size,
                    (uint)Marshal.SizeOf(typeof(PInvoke.RawInputStructures.RAWINPUTHEADER))
                    );
            
            // A zero size means there is no data to read, and the method returns before any memory
            // is allocated.
            if (size == 0) return;
            // Allocate memory to hold the RAWINPUT structure
            nint pBuffer = Marshal.AllocHGlobal((int)size);

            try
            {
                // Call GetRawInputData again to get the actual data
                var bytesCopied = _user32Wrapper.GetRawInputData(
                    (nint)lParam,
                    (uint)PInvoke.User32.RawInputCommand.RID_INPUT,
                    pBuffer,
                    ref size,
                    (uint)Marshal.SizeOf(typeof(PInvoke.RawInputStructures.RAWINPUTHEADER))
                );

                // Check for errors
                if (bytesCopied == 0 || bytesCopied == uint.MaxValue)
                {
                    // Handle error: GetRawInputData failed
                    return;
                }

                PInvoke.RawInputStructures.RAWINPUT rawInput = (RAWINPUT)Marshal.PtrToStructure(pBuffer, typeof(RAWINPUT))!;

                // A zero hDevice means the source device cannot be identified, so the event is
                // dropped and no type is counted.
                if (rawInput.header.hDevice == IntPtr.Zero)
                    return;

                var deviceType = _classfier.ClassifyDevice(rawInput.header.hDevice);
                // Every value ClassifyDevice returns has an entry in the dictionary, so this
                // lookup does not throw.
                _ = _inputDevices[deviceType];
                _inputDevices[deviceType].HandleInput(rawInput);
            }
            finally
            {
                Marshal.FreeHGlobal(pBuffer);
            }
        }

        /// <summary>
        /// Generates the RawInputUsageEvent which is supposed for broadcasting
        /// and resets the usage of all devices.
        /// </summary>
        /// <returns>RawInputUageEvnt</returns>
        public RawInputUsageEvent Report()
        {
            RawInputUsageEvent usageEvent = new RawInputUsageEvent();
            // Every type is scaled by the broadcast interval, even when the timer has just
            // finished an idle period.
            usageEvent.TotalTimeOfUsingDevice.Add((RawInputUsageEvent.DeviceType.Mouse, _inputDevices[RawInputUsageEvent.DeviceType.Mouse].GetUsageData(_broadcastTimerConfig.Interval)));
            usageEvent.TotalTimeOfUsingDevice.Add((RawInputUsageEvent.DeviceType.Touchpad, _inputDevices[RawInputUsageEvent.DeviceType.Touchpad].GetUsageData(_broadcastTimerConfig.Interval)));
            usageEvent.TotalTimeOfUsingDevice.Add((RawInputUsageEvent.DeviceType.Touchscreen, _inputDevices[RawInputUsageEvent.DeviceType.Touchscreen].GetUsageData(_broadcastTimerConfig.Interval)));
            usageEvent.TotalTimeOfUsingDevice.Add((RawInputUsageEvent.DeviceType.BuiltInKeyboard, _inputDevices[RawInputUsageEvent.DeviceType.BuiltInKeyboard].GetUsageData(_broadcastTimerConfig.Interval)));
            usageEvent.TotalTimeOfUsingDevice.Add((RawInputUsageEvent.DeviceType.Unknown, _inputDevices[RawInputUsageEvent.DeviceType.Unknown].GetUsageData(_broadcastTimerConfig.Interval)));
            usageEvent.Interval = _broadcastTimerConfig.Interval;
            // Reset happens after all values are read, so each report covers only the period since
            // the previous report.
            foreach (var item in _inputDevices)
            {
                item.Value.ResetUsage();
            }

            return usageEvent;
        }

        /// <summary>
        /// Main switch for starting to report the usage of input devices.
        /// In Session Zero, no registration into Windows is allowed, then the switch will be skipped.
        /// </summary>
        public void Activate()
        {
            // The session-0 check comes before the event subscription, so in that session nothing
            // is ever subscribed or registered.
            if (_inSessionZero) return;
            // Listening always starts a broadcast period, also when the provider resumes after a stop
            // that came while idling.
            _currentTimerConfig = _broadcastTimerConfig;
            Win32EventCore.Instance.OnWin32MessagesReceived += OnMessageReceived;

            Win32EventCore.Instance.RegisterRawInput(
                        Win32EventCore.RawInputListenTypes.Keyboard |
                        Win32EventCore.RawInputListenTypes.Mouse |
                        Win32EventCore.RawInputListenTypes.Touchpad |
                        Win32EventCore.RawInputListenTypes.Touchscreen);
            // The timer's due time and period both equal the one-minute broadcast interval.
            _timer.Change(_currentTimerConfig.Interval, _currentTimerConfig.Interval);

        }

        /// <summary>
        /// Main switch to stop reporting the Raw input usage.
        /// In Session Zero, no registration into Windows is allowed, then the switch will be skipped.
        /// </summary>
        public void Deactivate()
        {
            if (_inSessionZero) return;
            Win32EventCore.Instance.OnWin32MessagesReceived -= OnMessageReceived;
            Win32EventCore.Instance.UnRegisterRawInput(
                            Win32EventCore.RawInputListenTypes.Keyboard |
                            Win32EventCore.RawInputListenTypes.Mouse |
                            Win32EventCore.RawInputListenTypes.Touchpad |
                            Win32EventCore.RawInputListenTypes.Touchscreen);
            // The timer stops with the listening, and Activate starts it again; Broadcast rearms it
            // itself for an idle period.
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void Release()
        {
            _timer.Dispose();
        }
        private void OnMessageReceived(object? sender, Win32MessageArgument msg)
        {
            if (msg.Message != (uint)PInvoke.User32.WindowMessage.WM_INPUT)
            {
                return;
            }

            HandleRawInput(msg.LParam);
        }

        private void OnTimedEvent(Object? state)
        {
            Broadcast();
        }

        /// <summary>
        /// The public API to broadcast 
        /// </summary>
        public void Broadcast()
        {
            // The timer alternates two states. Broadcast reports and then switches to Idle; Idle
            // switches back to Broadcast and listens again.
            if (_currentTimerConfig.Purpose == TimerConfig.TimerPurpose.Broadcast)
            {
                if (OnUsageBroadcasted != null)
                {
                    OnUsageBroadcasted(Report());
                }

                // if idling time is zero, no idle should happen.
                if (_idleTimerConfig.Interval == TimeSpan.Zero)
                {
                    return;
                }

                // Deactivate stops the timer, so it is rearmed with the idle interval afterwards.
                // Example: an idle time of 5 gives a 1-minute report, then 5 minutes of no listening.
                _currentTimerConfig = _idleTimerConfig;
                Deactivate();
                _timer.Change(_currentTimerConfig.Interval, _currentTimerConfig.Interval);
                Shared.Log.Trace("Raw Input Device Manager Timer at " + DateTime.Now.ToString() + " and start idling");
            }
            else if (_currentTimerConfig.Purpose == TimerConfig.TimerPurpose.Idle)
            {
                // The config is set before Activate, so the timer is rearmed with the one-minute
                // broadcast interval.
                _currentTimerConfig = _broadcastTimerConfig;
                Activate();
                Shared.Log.Trace("Raw Input Device Manager Timer at " + DateTime.Now.ToString() + " and start broadcasting");
            }
        }
    }

    /// <summary>
    ///     Classifies the types of device based on information from Windows.
    /// </summary>
    public class DeviceClassifier
    {
        public DeviceClassifier(IUser32Wrapper user32Wrapper) {
            _user32Wrapper = user32Wrapper;
        }

        // HID usage pages and usages
        private const ushort UsagePageGeneric = 0x01;
        private const ushort UsagePageDigitizer = 0x0D;
        private const ushort UsageMouse = 0x02;
        private const ushort UsageTouchScreen = 0x04;
        private const ushort UsageTouchPad = 0x05;

        private IUser32Wrapper _user32Wrapper;
        private Dictionary<IntPtr, RawInputUsageEvent.DeviceType> handleToDeviceTypeCache = new Dictionary<IntPtr, RawInputUsageEvent.DeviceType>();

        /// <summary>
        /// Classifies the type of device based on its device handle.
        /// </summary>
        /// <param name="handle">The handle of the source input device from Windows</param>
        /// <returns>DeviceType</returns>
        public RawInputUsageEvent.DeviceType ClassifyDevice(IntPtr handle)
        {
            /* Apparently, various vendors name their TouchPad very differently,
             * and in existing Windows code, there is no defnitive approach to
             * classify input device to Touchscreen or Touchpad.
             * however in NoteBook world there is one de facto assumption that the input 
             * device with some veded names, say Synaptics, hapman, etc, are TouchPad hw.
            */
            bool CheckIfNameContainsAny(string name, string[] substrings)
            {
                return substrings.Any(substring => name.Contains(substring));
            }

            if (handle == IntPtr.Zero)
            {
                return RawInputUsageEvent.DeviceType.Unknown;
            }

            // Obtain device info.
            if(handleToDeviceTypeCache.ContainsKey(handle))
            {
                return handleToDeviceTypeCache[handle];
            }
            string name = GetDeviceName(handle);

            var deviceInfo = new RID_DEVICE_INFO();

            // cbSize must be set and copied into unmanaged memory before the call, because the API
            // reads it from the buffer.
            deviceInfo.cbSize = (uint)Marshal.SizeOf(deviceInfo);
            uint size = deviceInfo.cbSize;
            var ptrToDeviceInfo = Marshal.AllocHGlobal((int)size);

            RawInputUsageEvent.DeviceType handleType = RawInputUsageEvent.DeviceType.Unknown;
            try
            {
                Marshal.StructureToPtr(deviceInfo, ptrToDeviceInfo, false);
                var bytesCopied = _user32Wrapper.GetRawInputDeviceInfo(
                    handle,
                    RawInputStructures.RawInput.RIDI_DEVICEINFO,
                    ptrToDeviceInfo,
                    ref size);

                // Call GetRawInputDeviceInfo to get device information.
                if (bytesCopied == uint.MaxValue)
                {
                    return RawInputUsageEvent.DeviceType.Unknown;
                }

                deviceInfo = (RID_DEVICE_INFO)Marshal.PtrToStructure(ptrToDeviceInfo, typeof(PInvoke.RawInputStructures.RID_DEVICE_INFO))!;

                // this is a open-minded judgement.
                if (deviceInfo.dwType == (uint)RawInputDeviceType.RIM_TYPEMOUSE)
                {
                    var namelower = name.ToLower();
                    if (CheckIfNameContainsAny(namelower, DeviceClassifier.TouchpadManufacturers))
                    {
                        handleType = RawInputUsageEvent.DeviceType.Touchpad;
                    }
                    else if(CheckIfNameContainsAny(namelower, BluetoothIdentifiers)) 
                    { 
                        handleType = RawInputUsageEvent.DeviceType.Mouse;
                    }
                    else
                    {
                        handleType = RawInputUsageEvent.DeviceType.Mouse;

                    }
                }
                else if (deviceInfo.dwType == (uint)RawInputDeviceType.RIM_TYPEHID)
                {
                    var usUsagePage = deviceInfo.union.hid.usUsagePage;
                    var usUsage=deviceInfo.union.hid.usUsage;
                    if (usUsagePage == UsagePageDigitizer &&
                        usUsage== UsageTouchPad)
                    {
                        handleType = RawInputUsageEvent.DeviceType.Touchpad;
                    }
                    else if (usUsagePage == UsagePageDigitizer &&
                        usUsage == UsageTouchScreen)
                    {
                        handleType = RawInputUsageEvent.DeviceType.Touchscreen;
                    }
                    else if(usUsagePage== UsagePageGeneric &&
                        usUsage== UsageMouse)
                    {
                        string namelower = name.ToLower();
                        if(CheckIfNameContainsAny(namelower, TouchpadManufacturers))
                        {
                            handleType = RawInputUsageEvent.DeviceType.Touchpad;
                        }
                        else if (name.Contains("touch") && !name.Contains("pad"))
                        {
                            handleType = RawInputUsageEvent.DeviceType.Touchscreen;
                        }
                        else if(CheckIfNameContainsAny(namelower, BluetoothIdentifiers))
                        {
                            handleType = RawInputUsageEvent.DeviceType.Mouse;
                        }
                        else
                        {
                            // expected to be mouse even bluetooth, wireless mouse.
                            handleType = RawInputUsageEvent.DeviceType.Mouse;
                        }
                    }
                    else
                    {
                        // Other HID usages stay Unknown unless the name has "touch" but not "pad".
                        string namelower = name.ToLower();
                        if (namelower.Contains("touch")&&!namelower.Contains("pad"))
                        {
                            handleType = RawInputUsageEvent.DeviceType.Touchscreen;
                        }
                    }

                }
                else if (deviceInfo.dwType == (uint)RawInputDeviceType.RIM_TYPEKEYBOARD)
                {
                    // Only keyboards whose name contains "acpi" count as built-in; all other
                    // keyboards go to Unknown.
                    handleType = name.ToLower().Contains("acpi") 
                                        ? RawInputUsageEvent.DeviceType.BuiltInKeyboard 
                                        : RawInputUsageEvent.DeviceType.Unknown;
                }
            }
            catch (Exception)
            {
                return RawInputUsageEvent.DeviceType.Unknown;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrToDeviceInfo);
            }

            handleToDeviceTypeCache[handle] = handleType;
            return handleType;
        }

        // Method to get the device name using its handle
        private string GetDeviceName(IntPtr handle)
        {
            uint size = 0;
            _user32Wrapper.GetRawInputDeviceInfo(handle, RawInputStructures.RawInput.RIDI_DEVICENAME, IntPtr.Zero, ref size);
            // size is unsigned, so this only catches 0, which happens when the size query reports
            // nothing.
            if (size <= 0)
            {
                return string.Empty;
            }

            IntPtr namePtr = Marshal.AllocHGlobal((int)size);
            try
            {
                // Call GetRawInputDeviceInfo to get the actual device name
                _user32Wrapper.GetRawInputDeviceInfo(handle, RawInputStructures.RawInput.RIDI_DEVICENAME, namePtr, ref size);
                // The string is read as ANSI and lowercased, so every name-based match depends on
                // lowercase lists.
                return Marshal.PtrToStringAnsi(namePtr)?.ToLower() ?? string.Empty;
            }
            finally
            {
                Marshal.FreeHGlobal(namePtr);
            }
        }


        // Common touchpad manufacturers
        public static readonly string[] TouchpadManufacturers = new string[]
            {
                "synaptics", "elan", "alps", "apple","trackpad"
            };

        /// <summary>
        /// "bt" is matched as a substring, so any name containing those letters matches; this only
        /// affects branches that already produce Mouse.
        /// </summary>
        public static readonly string[] BluetoothIdentifiers = new string[]
            {
            "bluetooth","bt", "wireless"
            };
    }

    /// <summary>
    /// The Interface of all types of supported input Devices,
    /// which contains the methods about classifying the device 
    /// from device handle, tracking the usage of them and broadcsting
    /// the total usage of these devices since last broadcasting.
    /// </summary>
    public interface IInputDevice
    {
        /// <summary>
        /// Return the type of the device
        /// </summary>
        RawInputUsageEvent.DeviceType DeviceType { get; }

        /// <summary>
        /// Handles the input from user
        /// </summary>
        /// <param name="rawInput">The struct of RAWINPUT from Windows</param>
        void HandleInput(PInvoke.RawInputStructures.RAWINPUT rawInput);

        /// <summary>
        /// Marks the action of device usage into record
        /// </summary>
        /// <param name="handle">The handle of the source input device from Windows</param>
        void UpdateDeviceUsage(nint handle);
        /// <summary>
        /// Retrieve the accumulated usage since last broadcasting in the unit of TimeSpan
        /// </summary>
        /// <param name="interval">The interval between now and last broadcasting</param>
        TimeSpan GetUsageData(TimeSpan interval);

        /// <summary>
        /// Resets the device usage after broadcasting
        /// </summary>
        void ResetUsage();
    }
}
