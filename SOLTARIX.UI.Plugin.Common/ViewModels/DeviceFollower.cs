using SOLTARIX.SA.Common;
using Torritix.Client.Framework.Common;

namespace SOLTARIX.UI.Plugin.ViewModels;

/// <summary>
/// Keeps a page on the device it shows, while it is shown, as the dongle page follows its dongle: on the device
/// manager's DeviceChanged, PropertyValues of the shown device show it again with its new values; when a device
/// is removed (a physical device, or a logical device from its physical device's ConnectedDeviceInfo) and the
/// shown device is no longer listed, the page goes back.
/// </summary>
public sealed class DeviceFollower
{
    private readonly ILog _log;

    private readonly Func<string> _shownId;

    private readonly Action<Device_Peripherals> _show;

    private readonly Action _goBack;

    private IDeviceManagerSA _deviceManager;

    public DeviceFollower(ILog log, Func<string> shownId, Action<Device_Peripherals> show, Action goBack)
    {
        _log = log;
        _shownId = shownId;
        _show = show;
        _goBack = goBack;
    }

    /// <summary>
    /// Follows the device manager's changes (once, however often the page is shown).
    /// </summary>
    public void Start(IDeviceManagerSA deviceManager)
    {
        Stop();
        _deviceManager = deviceManager;
        if (deviceManager != null)
        {
            deviceManager.DeviceChanged += DeviceManager_DeviceChanged;
        }
    }

    public void Stop()
    {
        if (_deviceManager != null)
        {
            _deviceManager.DeviceChanged -= DeviceManager_DeviceChanged;
            _deviceManager = null;
        }
    }

    private void DeviceManager_DeviceChanged(object sender, DeviceChangedEventArgs e)
    {
        string id = _shownId();
        IDeviceManagerSA deviceManager = _deviceManager;
        if (id == null || deviceManager == null || e?.device_peripherals == null)
        {
            return;
        }
        try
        {
            bool removal = e.type is DeviceChangedType.InstanceRemoved or DeviceChangedType.InstancePropertiesRemoved
                || (e.type == DeviceChangedType.PropertyValues && e.changedProperty == "ConnectedDeviceInfo");
            if (e.type == DeviceChangedType.PropertyValues && e.device_peripherals.ID == id)
            {
                _show(e.device_peripherals);
            }
            else if (removal && deviceManager.GetDevices().Result.deviceInfo.All(d => d.ID != id))
            {
                _goBack();
            }
        }
        catch (Exception ex)
        {
            _log?.Error(ex, $"[DeviceFollower] {e.type} {e.changedProperty} of {e.device_peripherals.ID} ... failed: {ex.Message}");
        }
    }
}
