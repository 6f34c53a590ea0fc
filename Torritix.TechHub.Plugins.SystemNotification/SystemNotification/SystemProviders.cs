using System.Diagnostics.Eventing.Reader;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins.SystemNotification.Providers;

/// <summary>
/// A provider that listens on the shared message window, which is registered for its notification while it is active.
/// </summary>
internal abstract class WindowNotificationProvider<T> : BaseEventNotificationProvider<T> where T : class
{
    private IntPtr _notification;

    /// <summary>
    /// Registers the window for the notification: its handle, or zero where that failed.
    /// </summary>
    protected abstract IntPtr Register(IntPtr window);

    protected abstract void Unregister(IntPtr notification);

    internal abstract void OnMessageReceived(object sender, Win32MessageArgument msg);

    public override void Activate()
    {
        lock (Win32EventCore.Instance.Sync)
        {
            IntPtr window = Win32EventCore.Instance.Handle;
            Win32EventCore.Instance.OnWin32MessagesReceived += OnMessageReceived;
            _notification = Register(window);
            if (_notification == IntPtr.Zero)
            {
                Shared.Log.Error($"{GetType().Name}: notification registration failed, error {Marshal.GetLastPInvokeError()}");
            }
        }
    }

    public override void Deactivate()
    {
        lock (Win32EventCore.Instance.Sync)
        {
            Win32EventCore.Instance.OnWin32MessagesReceived -= OnMessageReceived;
            if (_notification != IntPtr.Zero)
            {
                Unregister(_notification);
                _notification = IntPtr.Zero;
            }
        }
    }
}

/// <summary>
/// Device interfaces that arrive or leave: WM_DEVICECHANGE on the shared message window, registered for every
/// device interface class; the listeners' user arguments pick the classes and names they want.
/// </summary>
[DefaultProvider]
internal class DeviceChangeProvider : WindowNotificationProvider<DeviceChangeEvent>
{
    private const uint WM_DEVICECHANGE = 0x0219;
    private const uint DBT_DEVICEARRIVAL = 0x8000;
    private const uint DBT_DEVICEREMOVECOMPLETE = 0x8004;
    private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
    private const uint DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;

    /// <summary>
    /// DEV_BROADCAST_DEVICEINTERFACE: size, device type, reserved, class GUID, then the name in place.
    /// </summary>
    private const int ClassGuidOffset = 12;
    private const int NameOffset = 28;
    private const int FilterSize = 32;

    protected override IntPtr Register(IntPtr window)
    {
        IntPtr filter = Marshal.AllocHGlobal(FilterSize);
        try
        {
            Marshal.Copy(new byte[FilterSize], 0, filter, FilterSize);
            Marshal.WriteInt32(filter, 0, FilterSize);
            Marshal.WriteInt32(filter, 4, DBT_DEVTYP_DEVICEINTERFACE);
            return RegisterDeviceNotification(window, filter, DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
        }
        finally
        {
            Marshal.FreeHGlobal(filter);
        }
    }

    protected override void Unregister(IntPtr notification) => UnregisterDeviceNotification(notification);

    /// <summary>
    /// Turns the arrival or removal of a device interface into an event; other device messages are ignored.
    /// </summary>
    internal override void OnMessageReceived(object sender, Win32MessageArgument msg)
    {
        DeviceChangeEvent.EventType type = msg.WParam switch
        {
            DBT_DEVICEARRIVAL => DeviceChangeEvent.EventType.Insertion,
            DBT_DEVICEREMOVECOMPLETE => DeviceChangeEvent.EventType.Removal,
            _ => DeviceChangeEvent.EventType.Unknown,
        };
        IntPtr header = (IntPtr)msg.LParam;
        if (msg.Message != WM_DEVICECHANGE || type == DeviceChangeEvent.EventType.Unknown || header == IntPtr.Zero
            || Marshal.ReadInt32(header, 4) != DBT_DEVTYP_DEVICEINTERFACE)
        {
            return;
        }

        var classId = new byte[16];
        Marshal.Copy(header + ClassGuidOffset, classId, 0, classId.Length);
        DeliverEvent(new DeviceChangeEvent
        {
            Type = type,
            ClassId = new Guid(classId),
            DeviceName = Marshal.PtrToStringUni(header + NameOffset),
        });
    }

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr filter, uint flags);

    [DllImport("user32.dll")]
    private static extern bool UnregisterDeviceNotification(IntPtr handle);
}

/// <summary>
/// Suspend and resume of the system: WM_POWERBROADCAST on the shared message window, which is registered for the
/// suspend and resume notifications (a message-only window gets no broadcasts). Every resume is first an automatic
/// one; a resume that the user starts follows it as a resume.
/// </summary>
[DefaultProvider]
internal class SuspendResumeNotificationProvider : WindowNotificationProvider<SuspendResumeNotificationEvent>
{
    private const uint WM_POWERBROADCAST = 0x0218;
    private const uint PBT_APMSUSPEND = 0x4;
    private const uint PBT_APMRESUMESUSPEND = 0x7;
    private const uint PBT_APMRESUMEAUTOMATIC = 0x12;
    private const uint DEVICE_NOTIFY_WINDOW_HANDLE = 0;

    protected override IntPtr Register(IntPtr window) => RegisterSuspendResumeNotification(window, DEVICE_NOTIFY_WINDOW_HANDLE);

    protected override void Unregister(IntPtr notification) => UnregisterSuspendResumeNotification(notification);

    internal override void OnMessageReceived(object sender, Win32MessageArgument msg)
    {
        SuspendResumeNotificationEvent.SuspendResumeType? type = msg.WParam switch
        {
            PBT_APMSUSPEND => SuspendResumeNotificationEvent.SuspendResumeType.Suspend,
            PBT_APMRESUMESUSPEND => SuspendResumeNotificationEvent.SuspendResumeType.Resume,
            PBT_APMRESUMEAUTOMATIC => SuspendResumeNotificationEvent.SuspendResumeType.ResumeAutomatic,
            _ => null,
        };
        if (msg.Message == WM_POWERBROADCAST && type != null)
        {
            DeliverEvent(new SuspendResumeNotificationEvent { Type = type.Value });
        }
    }

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr RegisterSuspendResumeNotification(IntPtr recipient, uint flags);

    [DllImport("user32.dll")]
    private static extern bool UnregisterSuspendResumeNotification(IntPtr handle);
}

/// <summary>
/// Every change of the system's power mode (resume, status change, suspend).
/// </summary>
[DefaultProvider]
internal class PowerModeChangedProvider : BaseEventNotificationProvider<PowerModeChangedEvent>
{
    public override void Activate() => SystemEvents.PowerModeChanged += OnPowerModeChanged;

    public override void Deactivate() => SystemEvents.PowerModeChanged -= OnPowerModeChanged;

    private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e) =>
        DeliverEvent(new PowerModeChangedEvent { Mode = (PowerModeChangedEvent.PowerMode)e.Mode });
}

/// <summary>
/// Entries written to the Application event log, watched as they arrive.
/// </summary>
[DefaultProvider]
internal class EventLogChangedProvider : BaseEventNotificationProvider<EventLogChangedEvent>
{
    private const string LogName = "Application";
    private EventLogWatcher _watcher;

    public override void Activate()
    {
        _watcher = new EventLogWatcher(new EventLogQuery(LogName, PathType.LogName));
        _watcher.EventRecordWritten += OnEventRecordWritten;
        _watcher.Enabled = true;
    }

    public override void Deactivate()
    {
        if (_watcher != null)
        {
            _watcher.Enabled = false;
            _watcher.EventRecordWritten -= OnEventRecordWritten;
            _watcher.Dispose();
            _watcher = null;
        }
    }

    private void OnEventRecordWritten(object sender, EventRecordWrittenEventArgs e)
    {
        using EventRecord record = e.EventRecord;
        if (record == null)
        {
            Shared.Log.Error($"{nameof(EventLogChangedProvider)}: reading an event failed").Debug(e.EventException);
            return;
        }

        DeliverEvent(new EventLogChangedEvent
        {
            EventId = record.Id,
            LogName = record.LogName,
            OccurrenceTime = record.TimeCreated?.ToUniversalTime() ?? DateTime.UtcNow,
        });
    }
}
