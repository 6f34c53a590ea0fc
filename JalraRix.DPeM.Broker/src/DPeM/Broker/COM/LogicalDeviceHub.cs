/*
 * Wraps a late-bound COM object as an ILogicalDeviceHub and forwards every event subscription,
 * property read and method call to it through dynamic dispatch. The only state is that wrapped
 * object. Each query returns the COM result cast straight to byte[], except USBDeviceCount, which
 * is cast to int.
 */
using System;
using PelneVio;

namespace JalraRix.DPeM.Broker.COM;

internal class LogicalDeviceHub : ILogicalDeviceHub
{
    /// <summary>
    /// Never null-checked, so a null passed in only fails at the first member access, when dynamic
    /// binding hits a null reference.
    /// </summary>
    private readonly object _comObject;

    public LogicalDeviceHub(object comObject)
    {
        _comObject = comObject;
    }

    /// <summary>
    /// The handler is attached to the COM object's own event, so the COM side raises it. Removing
    /// it needs the same delegate instance that was added.
    /// </summary>
    public event Action<byte[]> PortInfoCallbackSettingsChanged
    {
        add
        {
            (this._comObject as dynamic).portInfoCallbackSettingsChanged += value;
        }
        remove
        {
            (this._comObject as dynamic).portInfoCallbackSettingsChanged -= value;
        }
    }

    public event Action<byte[]> ErrorCallbackSettingsChanged
    {
        add
        {
            (this._comObject as dynamic).errorCallbackSettingsChanged += value;
        }
        remove
        {
            (this._comObject as dynamic).errorCallbackSettingsChanged -= value;
        }
    }

    public event Action<int> USBDeviceCountChanged
    {
        add
        {
            (this._comObject as dynamic).usbDeviceCountChanged += value;
        }
        remove
        {
            (this._comObject as dynamic).usbDeviceCountChanged -= value;
        }
    }

    /// <summary>
    /// Read from the COM object on every access; nothing is cached here.
    /// </summary>
    public int USBDeviceCount => (int)((this._comObject as dynamic).usbDeviceCount);
    public byte[] GetData() => (byte[])((this._comObject as dynamic).getData());

    public byte[] GetCount() => (byte[])((this._comObject as dynamic).getCount());

    public byte[] GetPPID() => (byte[])((this._comObject as dynamic).getPPID());

    /// <summary>
    /// Forwards to the COM member named getType.
    /// </summary>
    public byte[] GetHubType() => (byte[])((this._comObject as dynamic).getType());

    public byte[] GetAPILibVersion() => (byte[])((this._comObject as dynamic).getApiLibraryVersion());

    public byte[] GetPKGFWVersion() => (byte[])((this._comObject as dynamic).getPKgFwVersion());

    public byte[] GetMode() => (byte[])((this._comObject as dynamic).getMode());

    public byte[] GetServiceTag() => (byte[])((this._comObject as dynamic).getServiceTag());

    public byte[] GetSerialNumber() => (byte[])((this._comObject as dynamic).getSerialNumber());

    public byte[] GetMacAddress() => (byte[])((this._comObject as dynamic).getMacAddress());

    public byte[] GetBoardID() => (byte[])((this._comObject as dynamic).getBoardID());

    public byte[] GetMonitorCount() => (byte[])((this._comObject as dynamic).getMonitorCount());

    public byte[] GetUSBDeviceCount() => (byte[])((this._comObject as dynamic).getUSBDeviceCount());

    public byte[] SetReboot() => (byte[])((this._comObject as dynamic).setReboot());

    public byte[] GetPortsInfo() => (byte[])((this._comObject as dynamic).getPortsInfo());

    public byte[] GetPower() => (byte[])((this._comObject as dynamic).getPower());

    /// <summary>
    /// The returned bytes are passed on without being parsed or checked.
    /// </summary>
    public byte[] GetError() => (byte[])((this._comObject as dynamic).getError());

    public byte[] GetMarketingName() => (byte[])((this._comObject as dynamic).getMarketingName());
}
