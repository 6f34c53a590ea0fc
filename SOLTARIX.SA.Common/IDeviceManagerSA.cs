using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLTARIX.SA.Common.Settings;
using Torritix.Client.Framework.Common;

namespace SOLTARIX.SA.Common
{
    public enum DeviceChangedType
    {
        InstanceAdded,
        InstanceRemoved,
        PropertyValues,
        InstancePropertiesRemoved
    }

    /// <summary>
    /// A peripheral as the device manager reports it.
    /// </summary>
    public class Device_Peripherals
    {
        public string ID { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string LogicalDeviceType { get; set; } = string.Empty;
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }

    public class DeviceChangedEventArgs : EventArgs
    {
        public DeviceChangedType type { get; set; }
        public Device_Peripherals device_peripherals { get; set; }
        public string changedProperty { get; set; }
    }

    /// <summary>
    /// The connected peripherals.
    /// </summary>
    public class DeviceHelper
    {
        public List<Device_Peripherals> deviceInfo { get; set; } = new List<Device_Peripherals>();
    }

    /// <summary>
    /// Settings that IT changed: setting name to its new value.
    /// </summary>
    public class ITSettingEventArgs : EventArgs
    {
        public Dictionary<string, object> ChangedSettings { get; set; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// The service side's device manager as the peripheral manager's UI uses it.
    /// </summary>
    public interface IDeviceManagerSA : IFrameworkPlugin
    {
        event EventHandler<DeviceChangedEventArgs> DeviceChanged;
        event EventHandler<ITSettingEventArgs> ITSettingsActionEvent;

        Task<DeviceHelper> GetDevices();

        Task<SOLTARIXSettings> ReloadAppConfigData(bool notify = true);
    }
}
