using PInvoke;

namespace Torritix.TechHub.Plugins.SystemNotification.Providers;

/// <summary>
/// The user32 raw-input calls of the raw-input provider, so that a test hands in its own.
/// </summary>
public interface IUser32Wrapper
{
    uint GetRawInputData(IntPtr hRawInput, uint command, IntPtr pData, ref uint pcbSize, uint cbSizeHeader);

    uint GetRawInputDeviceInfo(IntPtr hDevice, uint command, IntPtr pData, ref uint pcbSize);

    void RegisterRawInputDevices(RawInputStructures.RAWINPUTDEVICE[] pRawInputDevices, uint uiNumDevices, uint cbSize);
}
