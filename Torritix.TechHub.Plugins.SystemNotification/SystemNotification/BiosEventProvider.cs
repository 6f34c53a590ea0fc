using System.Management;
using Torritix.TechHub.Plugins.SystemNotification.Events;

namespace Torritix.TechHub.Plugins.SystemNotification.Providers;

/// <summary>
/// Events that the BIOS raises: the firmware's WMI event (<see cref="WmiEventClass"/> in root\WMI), with its event type
/// and raw data.
/// </summary>
[DefaultProvider]
internal class BiosEventProvider : BaseEventNotificationProvider<BiosEvent>
{
    internal const string WmiEventClass = "BIOSEvent";
    private ManagementEventWatcher _watcher;

    public override void Activate()
    {
        _watcher = new ManagementEventWatcher(new ManagementScope(@"root\WMI"), new WqlEventQuery($"SELECT * FROM {WmiEventClass}"));
        _watcher.EventArrived += OnEventArrived;
        _watcher.Start();
    }

    public override void Deactivate()
    {
        if (_watcher != null)
        {
            _watcher.Stop();
            _watcher.EventArrived -= OnEventArrived;
            _watcher.Dispose();
            _watcher = null;
        }
    }

    private void OnEventArrived(object sender, EventArrivedEventArgs e)
    {
        var type = (BiosEvent.EventType)Convert.ToInt32(e.NewEvent["EventType"]);
        DeliverEvent(new BiosEvent
        {
            Type = Enum.IsDefined(type) ? type : BiosEvent.EventType.Unknown,
            Data = e.NewEvent["Data"] as byte[] ?? [],
        });
    }
}
