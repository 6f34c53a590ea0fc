using System.Collections.ObjectModel;
using System.Text.Json;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using SOLTARIX.SA.Common;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Common.Models;
using SOLTARIX.UI.Plugin.Common;
using Torritix.Client.Framework.Common;
using Torritix.TechHub.Commodity.Peripheral;

namespace SOLTARIX.UI.Plugin.ViewModels;

/// <summary>
/// The dongle page: the dongles the device manager reports, the one shown, the devices paired to
/// it and which of them plays audio. A dongle's properties carry "InstanceId", "PairedDeviceCount",
/// "ActiveDeviceId" and "ConnectedDeviceInfo" (a JSON array of { "Id", "Name", "IsConnected" }).
/// </summary>
public partial class DongleViewModel : PeripheralViewModel
{
    private readonly IDeviceManagerSA _deviceManager;

    private readonly List<Device_Peripherals> _dongles = new List<Device_Peripherals>();

    // Window is kept as object, so that the view model's logic runs where the UI's types don't load.
    private readonly List<object> _dialogs = new List<object>();

    private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

    private bool _isDonglePairedInfoVisible = true;

    [ObservableProperty]
    private string _connectionType;

    [ObservableProperty]
    private bool _isMultipleDevicesAlertVisible;

    [ObservableProperty]
    private bool _isAudioSwitchInfoAlertVisible = true;

    [ObservableProperty]
    private bool _isLearnOpened;

    [ObservableProperty]
    private bool _isPleaseWaitVisible;

    public DongleViewModel(ILog log, IConsole console = null, IDeviceManagerSA deviceManager = null)
        : base(log, console)
    {
        _deviceManager = deviceManager;
    }

    /// <summary>
    /// Raised when the shown dongle's values change.
    /// </summary>
    public event EventHandler UpdateDTPValueEvent;

    public string CurrentDeviceID { get; private set; }

    public int CurrentInstanceID { get; private set; }

    public Device_Peripherals CurrentDeviceInfo { get; private set; }

    public List<PairedDevice> ConnectedDeviceInfo { get; private set; } = new List<PairedDevice>();

    public ObservableCollection<PairedDevice> PairedDevices { get; } = new ObservableCollection<PairedDevice>();

    public ObservableCollection<PairedDevice> PairedDeviceList => PairedDevices;

    public Visibility DonglePairedInfoVisibility
    {
        get => _isDonglePairedInfoVisible ? Visibility.Visible : Visibility.Collapsed;
        set => SetProperty(ref _isDonglePairedInfoVisible, value == Visibility.Visible);
    }

    public void Reset()
    {
        VbarSelectedIndex = -1;
        SetLadningMode(true);
        IsLearnOpened = false;
        IsAudioSwitchInfoAlertVisible = true;
    }

    /// <summary>
    /// Keeps the dongles of the device list.
    /// </summary>
    public void PrepareDeviceInfo(List<Device_Peripherals> devices)
    {
        lock (_dongles)
        {
            _dongles.Clear();
            _dongles.AddRange((devices ?? new List<Device_Peripherals>()).Where(IsDongle));
        }
        if (CurrentDeviceID != null)
        {
            SetCurrentDevice(CurrentDeviceID);
        }
    }

    private static bool IsDongle(Device_Peripherals device) => device?.LogicalDeviceType?.Contains("Dongle", StringComparison.OrdinalIgnoreCase) == true;

    /// <summary>
    /// Shows the dongle of the id (the page's parameter), or the first one; its modules are told.
    /// </summary>
    public void SetCurrentDevice(string deviceId)
    {
        Device_Peripherals device;
        lock (_dongles)
        {
            device = _dongles.FirstOrDefault(d => d.ID == deviceId) ?? _dongles.FirstOrDefault();
        }
        CurrentDeviceInfo = device;
        CurrentDeviceID = device?.ID ?? deviceId;
        Model = device?.Name ?? string.Empty;
        CurrentInstanceID = int.TryParse(Property("InstanceId"), out int instance) ? instance : 0;
        LoadPairedDevices();
        SetSelectedHomeDevice(device == null ? null : new HomeDevice { ID = device.ID, Name = device.Name });
        UpdateDTPValueEvent?.Invoke(this, EventArgs.Empty);
    }

    private string Property(string name) => CurrentDeviceInfo?.Properties != null && CurrentDeviceInfo.Properties.TryGetValue(name, out string value) ? value : null;

    /// <summary>
    /// Fills the paired devices on the thread that created the view model (the page's).
    /// </summary>
    private void LoadPairedDevices()
    {
        if (_uiContext != null && SynchronizationContext.Current != _uiContext)
        {
            _uiContext.Send(_ => FillPairedDevices(), null);
        }
        else
        {
            FillPairedDevices();
        }
    }

    private void FillPairedDevices()
    {
        var connected = new List<PairedDevice>();
        string json = Property("ConnectedDeviceInfo");
        if (!string.IsNullOrEmpty(json))
        {
            try
            {
                connected = JsonSerializer.Deserialize<List<PairedDevice>>(json) ?? connected;
            }
            catch (JsonException ex)
            {
                _log?.Error(ex, $"[DongleViewModel] ConnectedDeviceInfo of {CurrentDeviceID} can't be read");
            }
        }
        string active = Property("ActiveDeviceId");
        foreach (PairedDevice paired in connected)
        {
            paired.IsAudioPlaybackDevice = paired.Id == active;
        }
        ConnectedDeviceInfo = connected.Where(paired => paired.IsConnected).ToList();
        PairedDevices.Clear();
        foreach (PairedDevice paired in connected)
        {
            PairedDevices.Add(paired);
        }
    }

    public int GetPairedDeviceCount() => int.TryParse(Property("PairedDeviceCount"), out int count) ? count : PairedDevices.Count;

    /// <summary>
    /// A device change from the device manager: an added dongle is listed, a removed one dropped
    /// (the page goes back when it is the one shown), new values are taken into the dongle.
    /// </summary>
    public void HandleNotification(DeviceChangedType type, Device_Peripherals device, string changedProperty)
    {
        if (device == null)
        {
            return;
        }
        _log?.Info($"[DongleViewModel] HandleNotification {type} {changedProperty}");
        lock (_dongles)
        {
            Device_Peripherals known = _dongles.FirstOrDefault(d => d.ID == device.ID);
            switch (type)
            {
                case DeviceChangedType.InstanceAdded:
                    if (known == null)
                    {
                        _dongles.Add(device);
                    }
                    break;
                case DeviceChangedType.InstanceRemoved:
                case DeviceChangedType.InstancePropertiesRemoved:
                    _dongles.Remove(known);
                    break;
                case DeviceChangedType.PropertyValues:
                    if (known == null)
                    {
                        _dongles.Add(device);
                    }
                    else if (!ReferenceEquals(known, device))
                    {
                        foreach (KeyValuePair<string, string> property in device.Properties)
                        {
                            known.Properties[property.Key] = property.Value;
                        }
                    }
                    break;
            }
        }

        if (device.ID != CurrentDeviceID)
        {
            return;
        }
        if (type == DeviceChangedType.InstanceRemoved || type == DeviceChangedType.InstancePropertiesRemoved)
        {
            OnGoBackClicked();
            return;
        }
        SetCurrentDevice(CurrentDeviceID);
    }

    /// <summary>
    /// Makes the paired device at the index the one that plays audio (the dongle commodity's
    /// ActiveDeviceId); the others stop. The device that plays stays on: only another device can
    /// take its place.
    /// </summary>
    public void ChangeAudioSwitchAfterClickButton(int index)
    {
        if (index < 0 || index >= PairedDevices.Count || !PairedDevices[index].IsConnected)
        {
            return;
        }
        for (int i = 0; i < PairedDevices.Count; i++)
        {
            PairedDevices[i].IsAudioPlaybackDevice = i == index;
        }
        string active = PairedDevices[index].Id;
        OnDevice<IDongleCommodity>("TorritixPeripheral.Dongle", CurrentDeviceID, dongle => dongle.DeviceItems, dongle => dongle.DeviceItemsEx, dongle => dongle.ActiveDeviceId = active);
        _log?.Info($"[DongleViewModel] audio switched to paired device {index}");
    }

    /// <summary>
    /// Shows the paired devices' loading state until the device manager has listed them.
    /// </summary>
    public async void Invoke_PleaseWaitAsync(string model, object viewModel)
    {
        if (_deviceManager == null)
        {
            return;
        }
        IsPleaseWaitVisible = true;
        try
        {
            DeviceHelper devices = await _deviceManager.GetDevices();
            PrepareDeviceInfo(devices?.deviceInfo);
        }
        catch (Exception ex)
        {
            _log?.Error(ex, $"[DongleViewModel] Invoke_PleaseWaitAsync {model}");
        }
        finally
        {
            IsPleaseWaitVisible = false;
        }
    }

    /// <summary>
    /// Asks before unpairing the paired devices; on yes they are unpaired.
    /// </summary>
    public void ShowUnpairModalDialog()
    {
        if (ShowDialog(new ConfirmModalDialog("Unpair", "Unpair the devices from this receiver?")) == true)
        {
            UnpairPairedDevices();
        }
    }

    /// <summary>
    /// Unpairs each paired device from the dongle through its own commodity's UnPair: earbuds through
    /// the earbuds commodity, a headset through the headset commodity.
    /// </summary>
    public void UnpairPairedDevices()
    {
        foreach (PairedDevice paired in PairedDevices.ToList())
        {
            if (!OnDevice<IAirAudioCommodity>("TorritixPeripheral.AirAudio", paired.Id, earbuds => earbuds.DeviceItems, earbuds => earbuds.DeviceItemsEx, earbuds => earbuds.UnPair = true))
            {
                OnDevice<IHeadsetCommodity>("TorritixPeripheral.Headset", paired.Id, headset => headset.DeviceItems, headset => headset.DeviceItemsEx, headset => headset.UnPair = true);
            }
        }
    }

    /// <summary>
    /// Tells how to pair a device with the dongle.
    /// </summary>
    public void ShowPairSelectionModalDialog()
    {
        ShowDialog(new LearnMorePage(Application.Current?.MainWindow?.ActualWidth ?? 600, Application.Current?.MainWindow?.ActualHeight ?? 400, "Pair a device", Model, Property("FirmwareVersion")));
    }

    private bool? ShowDialog(Window dialog)
    {
        dialog.Owner = Application.Current?.MainWindow;
        _dialogs.Add(dialog);
        try
        {
            return dialog.ShowDialog();
        }
        finally
        {
            _dialogs.Remove(dialog);
        }
    }

    public void CheckAndCloseAllDialogs()
    {
        foreach (Window dialog in _dialogs.OfType<Window>().ToList())
        {
            dialog.Close();
        }
    }

    /// <summary>
    /// The page no longer follows the dongle's values.
    /// </summary>
    public void UloadDongle_DTPNotify()
    {
        UpdateDTPValueEvent = null;
    }

    /// <summary>
    /// A device paired to the dongle.
    /// </summary>
    public partial class PairedDevice : ObservableObject
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool IsConnected { get; set; }

        [ObservableProperty]
        private bool _isAudioPlaybackDevice;
    }
}
